using System;

partial class Module1
{
	unsafe static internal __POSITION * FindInPointerList(ATL.gz * h,void * element,__POSITION * posStartAfter)
	{
	    ATL.gz.CNode * p;
	    if ((posStartAfter == null))
	    {
	        p = h->_pHead;
	    }
	    else
	    {
	        p = ((ATL.gz.CNode *)posStartAfter)->_pNext;
	    }
	    while ((p != null))
	    {
	        if ((p->element == element))
	        {
	            return (__POSITION *)p;
	        }
	        p = p->_pNext;
	    }
	    return null;
	}

	unsafe static internal void DestroyPointerList(ATL.gz * h)
	{
	    RemoveAllFromPointerList(h);
	}

	unsafe static internal System.Boolean IsStringListEmpty(ATL.gk * h)
	{
	    return ((h->_nElements == 0) ? 1: 0) != 0;
	}

	unsafe static internal ATL.be * GetStringListNextConst(ATL.gk * h,__POSITION * * pos)
	{
	    ATL.gk.CNode * p;
	    p = (ATL.gk.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal __POSITION * FindInStringList(ATL.gk * h,System.Char * element,__POSITION * posStartAfter)
	{
	    ATL.gk.CNode * p;
	    if ((posStartAfter == null))
	    {
	        p = h->_pHead;
	    }
	    else
	    {
	        p = ((ATL.gk.CNode *)posStartAfter)->_pNext;
	    }
	    while ((p != null))
	    {
	        if ((_wcsicmp(p->element,element) == 0))
	        {
	            return (__POSITION *)p;
	        }
	        p = p->_pNext;
	    }
	    return null;
	}

	unsafe static internal ATL.gs * ConstructRulePointerList(ATL.gs * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal __POSITION * GetRulePointerListHeadPosition(ATL.gs * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	unsafe static internal BackupRule * * GetRulePointerListNext(ATL.gs * h,__POSITION * * pos)
	{
	    ATL.gs.CNode * p;
	    p = (ATL.gs.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void DestroyRulePointerList(ATL.gs * h)
	{
	    RemoveAllFromRulePointerList(h);
	}

	unsafe static internal ATL.gt * ConstructFourthMap(ATL.gt * h,UInt32 nBins,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,UInt32 nBlockSize)
	{
	    h->_pHashTable = null;
	    h->_nCount = 0;
	    h->_nBins = nBins;
	    h->_nElementsPick = 0;
	    h->_nBlockSize = nBlockSize;
	    h->_pBlocks = null;
	    h->_pFreeList = null;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)(System.Single)nBins * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)(System.Single)nBins * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    return h;
	}

	unsafe static internal ATL.gt.CPair * GetNextFourthMapPair(ATL.gt * h,__POSITION * * pos)
	{
	    ATL.gt.CNode * pNode;
	    pNode = (ATL.gt.CNode *)(*pos);
	    (*pos) = FindNextFourthMapNode(h,pNode);
	    return (ATL.gt.CPair *)pNode;
	}

	unsafe static internal ATL.gr * ConstructRuleList(ATL.gr * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal System.Boolean IsRuleListEmpty(ATL.gr * h)
	{
	    return ((h->_nElements == 0) ? 1: 0) != 0;
	}

	unsafe static internal __POSITION * GetRuleListHeadPosition(ATL.gr * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	unsafe static internal BackupRule * GetRuleListNext(ATL.gr * h,__POSITION * * pos)
	{
	    ATL.gr.CNode * p;
	    p = (ATL.gr.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal BackupRule * GetRuleListNextConst(ATL.gr * h,__POSITION * * pos)
	{
	    ATL.gr.CNode * p;
	    p = (ATL.gr.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void DestroyRuleList(ATL.gr * h)
	{
	    RemoveAllFromRuleList(h);
	}

	unsafe static internal ATL.gv * ConstructFifthMap(ATL.gv * h,UInt32 nBins,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,UInt32 nBlockSize)
	{
	    h->_pHashTable = null;
	    h->_nCount = 0;
	    h->_nBins = nBins;
	    h->_nElementsPick = 0;
	    h->_nBlockSize = nBlockSize;
	    h->_pBlocks = null;
	    h->_pFreeList = null;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)(System.Single)nBins * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)(System.Single)nBins * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    return h;
	}

	unsafe static internal System.Boolean IsFifthMapEmpty(ATL.gv * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal ATL.gv.CPair * GetNextFifthMapPair(ATL.gv * h,__POSITION * * pos)
	{
	    ATL.gv.CNode * pNode;
	    pNode = (ATL.gv.CNode *)(*pos);
	    (*pos) = FindNextFifthMapNode(h,pNode);
	    return (ATL.gv.CPair *)pNode;
	}

	unsafe static internal ATL.ha * ConstructStringArray(ATL.ha * h)
	{
	    h->_pData = null;
	    h->_nSize = 0;
	    h->_nMaxSize = 0;
	    h->_nGrowBy = 0;
	    return h;
	}

	unsafe static internal UInt32 GetStringArrayCount(ATL.ha * h)
	{
	    return h->_nSize;
	}

	unsafe static internal UInt32 AddToStringArray(ATL.ha * h,System.Char * element)
	{
	    UInt32 iElement;
	    ATL.be * pElement;
	    System.Boolean constructed;
	    iElement = h->_nSize;
	    if ((iElement >= h->_nMaxSize))
	    {
	        if (!GrowStringArrayBuffer(h,(iElement + 1)))
	        {
	            AtlThrow(-2147024882);
	        }
	    }
	    pElement = h->_pData + iElement;
	    constructed = false;
	    try 
	    {
	        if (pElement != null)
	        {
	            ConstructStringFromPsz(pElement,element);
	        }
	        constructed = true;
	    }
	    finally {
	        if (!constructed)
	        {
	            delete(pElement,h->_pData + iElement);
	        }
	    }
	    h->_nSize = (h->_nSize + 1);
	    return iElement;
	}

	unsafe static internal ATL.be * GetStringArrayAt(ATL.ha * h,UInt32 iElement)
	{
	    if ((iElement >= h->_nSize))
	    {
	        AtlThrow(-2147024809);
	    }
	    return h->_pData + iElement;
	}

	unsafe static internal void DestroyStringArray(ATL.ha * h)
	{
	    if ((h->_pData != null))
	    {
	        DestructStringArrayElements(h->_pData,h->_nSize);
	        free(h->_pData);
	    }
	}

	unsafe static internal ATL.gx.CPair * GetNextSixthMapPair(ATL.gx * h,__POSITION * * pos)
	{
	    ATL.gx.CNode * pNode;
	    pNode = (ATL.gx.CNode *)(*pos);
	    (*pos) = FindNextSixthMapNode(h,pNode);
	    return (ATL.gx.CPair *)pNode;
	}

	unsafe static internal ATL.hb * ConstructInt64List(ATL.hb * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal UInt32 GetInt64ListCount(ATL.hb * h)
	{
	    return h->_nElements;
	}

	unsafe static internal __POSITION * GetInt64ListHeadPosition(ATL.hb * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	unsafe static internal System.Int64 * GetInt64ListNext(ATL.hb * h,__POSITION * * pos)
	{
	    ATL.hb.CNode * p;
	    p = (ATL.hb.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void DestroyInt64List(ATL.hb * h)
	{
	    RemoveAllFromInt64List(h);
	}

	unsafe static internal System.Boolean ArePointersEqual(void * * element1,void * * element2)
	{
	    return ((*element1 == *element2) ? 1: 0) != 0;
	}

	unsafe static internal System.Boolean AreStringsEqualNoCase(System.Char * str1,System.Char * str2)
	{
	    return ((_wcsicmp(str1,str2) == 0) ? 1: 0) != 0;
	}

	unsafe static internal System.Boolean IsFirstMapEmpty(ATL.gq * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void EnableFirstMapAutoRehash(ATL.gq * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableFirstMapAutoRehash(ATL.gq * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void SetFirstMapOptimalLoad(ATL.gq * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
	{
	    UInt32 nCount;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    if (bRehashNow)
	    {
	        nCount = h->_nCount;
	        if ((nCount > h->_nHiRehashThreshold || nCount < h->_nLoRehashThreshold))
	        {
	            RehashFirstMap(h,PickFirstMapSize(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean IsFirstMapLocked(ATL.gq * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void FreeFirstMapNode(ATL.gq * h,ATL.gq.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructFirstMapPair((ATL.gq.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        RehashFirstMap(h,PickFirstMapSize(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        FreeFirstMapPlexes(h);
	    }
	}

	unsafe static internal void FreeFirstMapPlexes(ATL.gq * h)
	{
	    ATL.CAtlPlex * p;
	    ATL.CAtlPlex * pNext;
	    h->_pFreeList = null;
	    p = h->_pBlocks;
	    if ((p != null))
	    {
	        do
	        {
	            pNext = p->pBlockNext;
	            free(p);
	            p = pNext;
	        }
	        while (p != null);
	        h->_pBlocks = null;
	    }
	}

	unsafe static internal ATL.gq.CNode * CreateFirstMapNode(ATL.gq * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitFirstMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewFirstMapNode(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean IsSecondMapEmpty(ATL.gw * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void EnableSecondMapAutoRehash(ATL.gw * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableSecondMapAutoRehash(ATL.gw * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void SetSecondMapOptimalLoad(ATL.gw * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
	{
	    UInt32 nCount;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    if (bRehashNow)
	    {
	        nCount = h->_nCount;
	        if ((nCount > h->_nHiRehashThreshold || nCount < h->_nLoRehashThreshold))
	        {
	            RehashSecondMap(h,PickSecondMapSize(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean IsSecondMapLocked(ATL.gw * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void FreeSecondMapNode(ATL.gw * h,ATL.gw.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructSecondMapPair((ATL.gw.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        RehashSecondMap(h,PickSecondMapSize(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        FreeSecondMapPlexes(h);
	    }
	}

	unsafe static internal void FreeSecondMapPlexes(ATL.gw * h)
	{
	    ATL.CAtlPlex * p;
	    ATL.CAtlPlex * pNext;
	    h->_pFreeList = null;
	    p = h->_pBlocks;
	    if ((p != null))
	    {
	        do
	        {
	            pNext = p->pBlockNext;
	            free(p);
	            p = pNext;
	        }
	        while (p != null);
	        h->_pBlocks = null;
	    }
	}

	unsafe static internal ATL.gw.CNode * CreateSecondMapNode(ATL.gw * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitSecondMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewSecondMapNode(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean IsThirdMapEmpty(ATL.gy * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void EnableThirdMapAutoRehash(ATL.gy * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableThirdMapAutoRehash(ATL.gy * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void SetThirdMapOptimalLoad(ATL.gy * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
	{
	    UInt32 nCount;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    if (bRehashNow)
	    {
	        nCount = h->_nCount;
	        if ((nCount > h->_nHiRehashThreshold || nCount < h->_nLoRehashThreshold))
	        {
	            RehashThirdMap(h,PickThirdMapSize(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean IsThirdMapLocked(ATL.gy * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void FreeThirdMapNode(ATL.gy * h,ATL.gy.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructThirdMapPair((ATL.gy.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        RehashThirdMap(h,PickThirdMapSize(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        FreeThirdMapPlexes(h);
	    }
	}

	unsafe static internal void FreeThirdMapPlexes(ATL.gy * h)
	{
	    ATL.CAtlPlex * p;
	    ATL.CAtlPlex * pNext;
	    h->_pFreeList = null;
	    p = h->_pBlocks;
	    if ((p != null))
	    {
	        do
	        {
	            pNext = p->pBlockNext;
	            free(p);
	            p = pNext;
	        }
	        while (p != null);
	        h->_pBlocks = null;
	    }
	}

	unsafe static internal ATL.gy.CNode * CreateThirdMapNode(ATL.gy * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitThirdMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewThirdMapNode(h,key,iBin,nHash);
	}

	unsafe static internal void FreePointerListNode(ATL.gz * h,ATL.gz.CNode * pNode)
	{
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        RemoveAllFromPointerList(h);
	    }
	}

	unsafe static internal ATL.gz.CNode * PlacePointerListNode(ATL.gz.CNode * buf,UInt32 dwLen)
	{
	    return buf;
	}

	unsafe static internal ATL.gk.CNode * PlaceStringListNode(ATL.gk.CNode * buf,UInt32 dwLen)
	{
	    return buf;
	}

	unsafe static internal void FreeRulePointerListNode(ATL.gs * h,ATL.gs.CNode * pNode)
	{
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        RemoveAllFromRulePointerList(h);
	    }
	}

	unsafe static internal System.Boolean IsFourthMapEmpty(ATL.gt * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void EnableFourthMapAutoRehash(ATL.gt * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableFourthMapAutoRehash(ATL.gt * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void SetFourthMapOptimalLoad(ATL.gt * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
	{
	    UInt32 nCount;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    if (bRehashNow)
	    {
	        nCount = h->_nCount;
	        if ((nCount > h->_nHiRehashThreshold || nCount < h->_nLoRehashThreshold))
	        {
	            RehashFourthMap(h,PickFourthMapSize(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean IsFourthMapLocked(ATL.gt * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void FreeFourthMapNode(ATL.gt * h,ATL.gt.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructFourthMapPair((ATL.gt.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        RehashFourthMap(h,PickFourthMapSize(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        FreeFourthMapPlexes(h);
	    }
	}

	unsafe static internal void FreeFourthMapPlexes(ATL.gt * h)
	{
	    ATL.CAtlPlex * p;
	    ATL.CAtlPlex * pNext;
	    h->_pFreeList = null;
	    p = h->_pBlocks;
	    if ((p != null))
	    {
	        do
	        {
	            pNext = p->pBlockNext;
	            free(p);
	            p = pNext;
	        }
	        while (p != null);
	        h->_pBlocks = null;
	    }
	}

	unsafe static internal ATL.gt.CNode * CreateFourthMapNode(ATL.gt * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitFourthMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewFourthMapNode(h,key,iBin,nHash);
	}

	unsafe static internal void FreeRuleListNode(ATL.gr * h,ATL.gr.CNode * pNode)
	{
	    DestructRule(&pNode->element);
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        RemoveAllFromRuleList(h);
	    }
	}

	unsafe static internal void EnableFifthMapAutoRehash(ATL.gv * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableFifthMapAutoRehash(ATL.gv * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void SetFifthMapOptimalLoad(ATL.gv * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
	{
	    UInt32 nCount;
	    h->_fOptimalLoad = fOptimalLoad;
	    h->_fLoThreshold = fLoThreshold;
	    h->_fHiThreshold = fHiThreshold;
	    h->_nHiRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fHiThreshold));
	    h->_nLoRehashThreshold = (UInt32)(((Double)((System.Single)(h->_nBins)) * fLoThreshold));
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    if (bRehashNow)
	    {
	        nCount = h->_nCount;
	        if ((nCount > h->_nHiRehashThreshold || nCount < h->_nLoRehashThreshold))
	        {
	            RehashFifthMap(h,PickFifthMapSize(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean IsFifthMapLocked(ATL.gv * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void FreeFifthMapNode(ATL.gv * h,ATL.gv.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructFifthMapPair((ATL.gv.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        RehashFifthMap(h,PickFifthMapSize(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        FreeFifthMapPlexes(h);
	    }
	}

	unsafe static internal void FreeFifthMapPlexes(ATL.gv * h)
	{
	    ATL.CAtlPlex * p;
	    ATL.CAtlPlex * pNext;
	    h->_pFreeList = null;
	    p = h->_pBlocks;
	    if ((p != null))
	    {
	        do
	        {
	            pNext = p->pBlockNext;
	            free(p);
	            p = pNext;
	        }
	        while (p != null);
	        h->_pBlocks = null;
	    }
	}

	unsafe static internal ATL.gv.CNode * CreateFifthMapNode(ATL.gv * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitFifthMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewFifthMapNode(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean GrowStringArrayBuffer(ATL.ha * h,UInt32 nNewSize)
	{
	    ATL.be * pNewData;
	    UInt32 nGrowBy;
	    UInt32 nNewMaxSize;
	    void * pNewPtr;
	    UInt32 nMaxSize;
	    nMaxSize = h->_nMaxSize;
	    if ((nNewSize > nMaxSize))
	    {
	        if ((h->_pData == null))
	        {
	            nGrowBy = h->_nGrowBy;
	            if ((nGrowBy > nNewSize))
	            {
	                nNewMaxSize = nGrowBy;
	            }
	            else
	            {
	                nNewMaxSize = nNewSize;
	            }
	            pNewPtr = calloc(nNewMaxSize,4);
	            h->_pData = (ATL.be *)pNewPtr;
	            if ((pNewPtr == null))
	            {
	                return false;
	            }
	            h->_nMaxSize = nNewMaxSize;
	        }
	        else
	        {
	            nGrowBy = h->_nGrowBy;
	            if ((nGrowBy == 0))
	            {
	                nGrowBy = (h->_nSize >> 3);
	                if (nGrowBy < 4)
	                {
	                    nGrowBy = 4;
	                }
	                if (nGrowBy > 1024)
	                {
	                    nGrowBy = 1024;
	                }
	            }
	            nNewMaxSize = (nMaxSize + nGrowBy);
	            if (nNewSize >= nNewMaxSize)
	            {
	                nNewMaxSize = nNewSize;
	            }
	            pNewData = ((ATL.be *)calloc(nNewMaxSize,4));
	            if ((pNewData == null))
	            {
	                return false;
	            }
	            RelocateStringArrayElements(pNewData,h->_pData,h->_nSize);
	            free(h->_pData);
	            h->_pData = pNewData;
	            h->_nMaxSize = nNewMaxSize;
	        }
	    }
	    return true;
	}

	unsafe static internal System.Boolean IsSixthMapEmpty(ATL.gx * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal ATL.gx.CNode * CreateSixthMapNode(ATL.gx * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitSixthMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewSixthMapNode(h,key,iBin,nHash);
	}

	unsafe static internal __POSITION * GetInt64ListTailPosition(ATL.hb * h)
	{
	    return (__POSITION *)h->_pTail;
	}
}

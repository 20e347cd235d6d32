using System;

partial class Module1
{
	unsafe static internal __POSITION * bzp(ATL.gz * h,void * element,__POSITION * posStartAfter)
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

	unsafe static internal void bzq(ATL.gz * h)
	{
	    ccy(h);
	}

	unsafe static internal System.Boolean bzr(ATL.gk * h)
	{
	    return ((h->_nElements == 0) ? 1: 0) != 0;
	}

	unsafe static internal ATL.be * cxy(ATL.gk * h,__POSITION * * pos)
	{
	    ATL.gk.CNode * p;
	    p = (ATL.gk.CNode *)(*pos);
	    if ((p == null))
	    {
	        brt(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal __POSITION * bzs(ATL.gk * h,System.Char * element,__POSITION * posStartAfter)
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

	unsafe static internal ATL.gs * bzt(ATL.gs * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal __POSITION * bzw(ATL.gs * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	unsafe static internal BackupRule * * bzx(ATL.gs * h,__POSITION * * pos)
	{
	    ATL.gs.CNode * p;
	    p = (ATL.gs.CNode *)(*pos);
	    if ((p == null))
	    {
	        brt(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void bzy(ATL.gs * h)
	{
	    bzv(h);
	}

	unsafe static internal ATL.gt * bzz(ATL.gt * h,UInt32 nBins,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,UInt32 nBlockSize)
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

	unsafe static internal ATL.gt.CPair * cae(ATL.gt * h,__POSITION * * pos)
	{
	    ATL.gt.CNode * pNode;
	    pNode = (ATL.gt.CNode *)(*pos);
	    (*pos) = cdq(h,pNode);
	    return (ATL.gt.CPair *)pNode;
	}

	unsafe static internal ATL.gr * cag(ATL.gr * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal System.Boolean cah(ATL.gr * h)
	{
	    return ((h->_nElements == 0) ? 1: 0) != 0;
	}

	unsafe static internal __POSITION * cak(ATL.gr * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	unsafe static internal BackupRule * cal(ATL.gr * h,__POSITION * * pos)
	{
	    ATL.gr.CNode * p;
	    p = (ATL.gr.CNode *)(*pos);
	    if ((p == null))
	    {
	        brt(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal BackupRule * cxz(ATL.gr * h,__POSITION * * pos)
	{
	    ATL.gr.CNode * p;
	    p = (ATL.gr.CNode *)(*pos);
	    if ((p == null))
	    {
	        brt(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void cam(ATL.gr * h)
	{
	    caj(h);
	}

	unsafe static internal ATL.gv * can(ATL.gv * h,UInt32 nBins,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,UInt32 nBlockSize)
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

	unsafe static internal System.Boolean cao(ATL.gv * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal ATL.gv.CPair * cau(ATL.gv * h,__POSITION * * pos)
	{
	    ATL.gv.CNode * pNode;
	    pNode = (ATL.gv.CNode *)(*pos);
	    (*pos) = cee(h,pNode);
	    return (ATL.gv.CPair *)pNode;
	}

	unsafe static internal ATL.ha * caw(ATL.ha * h)
	{
	    h->_pData = null;
	    h->_nSize = 0;
	    h->_nMaxSize = 0;
	    h->_nGrowBy = 0;
	    return h;
	}

	unsafe static internal UInt32 cax(ATL.ha * h)
	{
	    return h->_nSize;
	}

	unsafe static internal UInt32 cay(ATL.ha * h,System.Char * element)
	{
	    UInt32 iElement;
	    ATL.be * pElement;
	    System.Boolean constructed;
	    iElement = h->_nSize;
	    if ((iElement >= h->_nMaxSize))
	    {
	        if (!cef(h,(iElement + 1)))
	        {
	            brt(-2147024882);
	        }
	    }
	    pElement = h->_pData + iElement;
	    constructed = false;
	    try 
	    {
	        if (pElement != null)
	        {
	            bbf(pElement,element);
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

	unsafe static internal ATL.be * caz(ATL.ha * h,UInt32 iElement)
	{
	    if ((iElement >= h->_nSize))
	    {
	        brt(-2147024809);
	    }
	    return h->_pData + iElement;
	}

	unsafe static internal void cba(ATL.ha * h)
	{
	    if ((h->_pData != null))
	    {
	        ceg(h->_pData,h->_nSize);
	        free(h->_pData);
	    }
	}

	unsafe static internal ATL.gx.CPair * cbe(ATL.gx * h,__POSITION * * pos)
	{
	    ATL.gx.CNode * pNode;
	    pNode = (ATL.gx.CNode *)(*pos);
	    (*pos) = cek(h,pNode);
	    return (ATL.gx.CPair *)pNode;
	}

	unsafe static internal ATL.hb * cbf(ATL.hb * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal UInt32 cbg(ATL.hb * h)
	{
	    return h->_nElements;
	}

	unsafe static internal __POSITION * cbj(ATL.hb * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	unsafe static internal System.Int64 * cbk(ATL.hb * h,__POSITION * * pos)
	{
	    ATL.hb.CNode * p;
	    p = (ATL.hb.CNode *)(*pos);
	    if ((p == null))
	    {
	        brt(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void cbl(ATL.hb * h)
	{
	    cem(h);
	}

	unsafe static internal System.Boolean cbm(void * * element1,void * * element2)
	{
	    return ((*element1 == *element2) ? 1: 0) != 0;
	}

	unsafe static internal System.Boolean cbn(System.Char * str1,System.Char * str2)
	{
	    return ((_wcsicmp(str1,str2) == 0) ? 1: 0) != 0;
	}

	unsafe static internal System.Boolean cbo(ATL.gq * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void cbq(ATL.gq * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void cbr(ATL.gq * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void cbs(ATL.gq * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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
	            cfy(h,cbu(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean cbt(ATL.gq * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void cbv(ATL.gq * h,ATL.gq.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        brt(-2147467259);
	    }
	    cfe((ATL.gq.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        cfy(h,cbu(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        cbw(h);
	    }
	}

	unsafe static internal void cbw(ATL.gq * h)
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

	unsafe static internal ATL.gq.CNode * cby(ATL.gq * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !cbp(h,h->_nBins,true)))
	    {
	        brt(-2147024882);
	    }
	    return cfz(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean cca(ATL.gw * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void ccc(ATL.gw * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void ccd(ATL.gw * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void cce(ATL.gw * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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
	            cgb(h,ccg(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean ccf(ATL.gw * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void cch(ATL.gw * h,ATL.gw.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        brt(-2147467259);
	    }
	    cff((ATL.gw.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        cgb(h,ccg(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        cci(h);
	    }
	}

	unsafe static internal void cci(ATL.gw * h)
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

	unsafe static internal ATL.gw.CNode * cck(ATL.gw * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !ccb(h,h->_nBins,true)))
	    {
	        brt(-2147024882);
	    }
	    return cgc(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean ccm(ATL.gy * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void cco(ATL.gy * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void ccp(ATL.gy * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void ccq(ATL.gy * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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
	            cge(h,ccs(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean ccr(ATL.gy * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void cct(ATL.gy * h,ATL.gy.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        brt(-2147467259);
	    }
	    cfg((ATL.gy.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        cge(h,ccs(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        ccu(h);
	    }
	}

	unsafe static internal void ccu(ATL.gy * h)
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

	unsafe static internal ATL.gy.CNode * ccw(ATL.gy * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !ccn(h,h->_nBins,true)))
	    {
	        brt(-2147024882);
	    }
	    return cgf(h,key,iBin,nHash);
	}

	unsafe static internal void cda(ATL.gz * h,ATL.gz.CNode * pNode)
	{
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        ccy(h);
	    }
	}

	unsafe static internal ATL.gz.CNode * cdb(ATL.gz.CNode * buf,UInt32 dwLen)
	{
	    return buf;
	}

	unsafe static internal ATL.gk.CNode * cdc(ATL.gk.CNode * buf,UInt32 dwLen)
	{
	    return buf;
	}

	unsafe static internal void cde(ATL.gs * h,ATL.gs.CNode * pNode)
	{
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        bzv(h);
	    }
	}

	unsafe static internal System.Boolean cdf(ATL.gt * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal void cdh(ATL.gt * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void cdi(ATL.gt * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void cdj(ATL.gt * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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
	            cgj(h,cdl(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean cdk(ATL.gt * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void cdm(ATL.gt * h,ATL.gt.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        brt(-2147467259);
	    }
	    cfh((ATL.gt.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        cgj(h,cdl(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        cdn(h);
	    }
	}

	unsafe static internal void cdn(ATL.gt * h)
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

	unsafe static internal ATL.gt.CNode * cdp(ATL.gt * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !cdg(h,h->_nBins,true)))
	    {
	        brt(-2147024882);
	    }
	    return cgk(h,key,iBin,nHash);
	}

	unsafe static internal void cds(ATL.gr * h,ATL.gr.CNode * pNode)
	{
	    bww(&pNode->element);
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        caj(h);
	    }
	}

	unsafe static internal void cdu(ATL.gv * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void cdv(ATL.gv * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	unsafe static internal void cdw(ATL.gv * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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
	            cgn(h,cdy(h,nCount));
	        }
	    }
	}

	unsafe static internal System.Boolean cdx(ATL.gv * h)
	{
	    return ((h->_nElementsPick == 0) ? 0: 1) != 0;
	}

	unsafe static internal void cdz(ATL.gv * h,ATL.gv.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        brt(-2147467259);
	    }
	    cfi((ATL.gv.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        cgn(h,cdy(h,nCount));
	    }
	    if ((h->_nCount == 0))
	    {
	        cea(h);
	    }
	}

	unsafe static internal void cea(ATL.gv * h)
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

	unsafe static internal ATL.gv.CNode * cec(ATL.gv * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !cdt(h,h->_nBins,true)))
	    {
	        brt(-2147024882);
	    }
	    return cgo(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean cef(ATL.ha * h,UInt32 nNewSize)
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
	            cfk(pNewData,h->_pData,h->_nSize);
	            free(h->_pData);
	            h->_pData = pNewData;
	            h->_nMaxSize = nNewMaxSize;
	        }
	    }
	    return true;
	}

	unsafe static internal System.Boolean ceh(ATL.gx * h)
	{
	    return ((h->_nCount == 0) ? 1: 0) != 0;
	}

	unsafe static internal ATL.gx.CNode * cej(ATL.gx * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !cgq(h,h->_nBins,true)))
	    {
	        brt(-2147024882);
	    }
	    return cgr(h,key,iBin,nHash);
	}

	unsafe static internal __POSITION * cen(ATL.hb * h)
	{
	    return (__POSITION *)h->_pTail;
	}
}

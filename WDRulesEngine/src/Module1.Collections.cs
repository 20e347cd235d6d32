/*
 * Provides unsafe helpers over caller-owned header structs, passed as h, for linked lists of
 * pointers, strings, rules and Int64 values, a growable string array, and several string-keyed
 * hash maps. Lists and maps hand out nodes as opaque __POSITION pointers: a caller takes a head
 * position, then repeatedly calls a Next helper, which returns the current element and moves the
 * position forward. Maps keep a live count, a free list of recycled nodes and a chain of allocated
 * blocks, and they release every block when the count drops to zero. While the _nElementsPick
 * counter is nonzero, the automatic shrink on removal is suppressed, so each Disable call needs a
 * matching Enable call. A Construct helper must set up a header's fields before the other helpers
 * read them.
 */
using System;

partial class Module1
{
	/// <summary>
	/// Returns the first node after posStartAfter whose stored pointer is identical to element; a
	/// null posStartAfter searches from the head. The match is on the address only, and null is
	/// returned when the chain runs out. To find every occurrence, feed each result back in as
	/// posStartAfter.
	/// </summary>
	unsafe static internal __POSITION * FindInPointerList(ATL.PointerList * h,void * element,__POSITION * posStartAfter)
	{
	    ATL.PointerList.CNode * p;
	    if ((posStartAfter == null))
	    {
	        p = h->_pHead;
	    }
	    else
	    {
	        // The position is the node itself, so a non-null posStartAfter must be a node of this
	        // list, or the walk follows a foreign _pNext chain.
	        p = ((ATL.PointerList.CNode *)posStartAfter)->_pNext;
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

	/// <summary>
	/// Delegates all teardown to RemoveAllFromPointerList; the list owns nothing beyond its nodes
	/// here.
	/// </summary>
	unsafe static internal void DestroyPointerList(ATL.PointerList * h)
	{
	    RemoveAllFromPointerList(h);
	}

	unsafe static internal System.Boolean IsStringListEmpty(ATL.StringList * h)
	{
	    return h->_nElements == 0;
	}

	/// <summary>
	/// Throws through AtlThrow if *pos is null, which ends iteration past the tail. Otherwise it
	/// advances *pos to the next node (null after the last one) and returns the address of the
	/// string stored inside the current node, valid while that node stays in the list.
	/// </summary>
	unsafe static internal ATL.CAtlString * GetStringListNextConst(ATL.StringList * h,__POSITION * * pos)
	{
	    ATL.StringList.CNode * p;
	    p = (ATL.StringList.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	/// <summary>
	/// Like FindInPointerList, but compares with _wcsicmp, so keys that differ only in letter case
	/// match, for example "Rule" and "RULE".
	/// </summary>
	unsafe static internal __POSITION * FindInStringList(ATL.StringList * h,System.Char * element,__POSITION * posStartAfter)
	{
	    ATL.StringList.CNode * p;
	    if ((posStartAfter == null))
	    {
	        p = h->_pHead;
	    }
	    else
	    {
	        p = ((ATL.StringList.CNode *)posStartAfter)->_pNext;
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

	/// <summary>
	/// Resets the header to an empty list; no node memory exists until elements are added, and
	/// nBlockSize is only stored for later block allocation.
	/// </summary>
	unsafe static internal ATL.RulePointerList * ConstructRulePointerList(ATL.RulePointerList * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal __POSITION * GetRulePointerListHeadPosition(ATL.RulePointerList * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	/// <summary>
	/// Returns a pointer to the BackupRule pointer held in the node, not the rule itself, so the
	/// caller can read or replace the stored pointer in place.
	/// </summary>
	unsafe static internal BackupRule * * GetRulePointerListNext(ATL.RulePointerList * h,__POSITION * * pos)
	{
	    ATL.RulePointerList.CNode * p;
	    p = (ATL.RulePointerList.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void DestroyRulePointerList(ATL.RulePointerList * h)
	{
	    RemoveAllFromRulePointerList(h);
	}

	/// <summary>
	/// Leaves _pHashTable null so the bucket array is allocated lazily by CreateFourthMapNode. Both
	/// rehash thresholds are bins times load factor, truncated to an integer. For example, nBins 17
	/// with fHiThreshold 2.25 gives 38, and fLoThreshold 0.25 gives 4, which is under 17 and
	/// becomes 0.
	/// </summary>
	unsafe static internal ATL.FourthMap * ConstructFourthMap(ATL.FourthMap * h,UInt32 nBins,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,UInt32 nBlockSize)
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
	    // A low threshold of 0 means the count can never fall below it, so small tables never
	    // shrink on removal.
	    if ((h->_nLoRehashThreshold < 17))
	    {
	        h->_nLoRehashThreshold = 0;
	    }
	    return h;
	}

	/// <summary>
	/// Moves *pos to the following node through FindNextFourthMapNode before returning the current
	/// one. This lets the caller free the returned pair without losing its place. A node starts
	/// with its CPair, so the cast needs no adjustment; *pos must not be null.
	/// </summary>
	unsafe static internal ATL.FourthMap.CPair * GetNextFourthMapPair(ATL.FourthMap * h,__POSITION * * pos)
	{
	    ATL.FourthMap.CNode * pNode;
	    pNode = (ATL.FourthMap.CNode *)(*pos);
	    (*pos) = FindNextFourthMapNode(h,pNode);
	    return (ATL.FourthMap.CPair *)pNode;
	}

	unsafe static internal ATL.RuleList * ConstructRuleList(ATL.RuleList * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal System.Boolean IsRuleListEmpty(ATL.RuleList * h)
	{
	    return h->_nElements == 0;
	}

	unsafe static internal __POSITION * GetRuleListHeadPosition(ATL.RuleList * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	/// <summary>
	/// GetRuleListNext and GetRuleListNextConst have the same body: both throw on a null position,
	/// advance it, and return the address of the rule embedded in the node.
	/// </summary>
	unsafe static internal BackupRule * GetRuleListNext(ATL.RuleList * h,__POSITION * * pos)
	{
	    ATL.RuleList.CNode * p;
	    p = (ATL.RuleList.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal BackupRule * GetRuleListNextConst(ATL.RuleList * h,__POSITION * * pos)
	{
	    ATL.RuleList.CNode * p;
	    p = (ATL.RuleList.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void DestroyRuleList(ATL.RuleList * h)
	{
	    RemoveAllFromRuleList(h);
	}

	/// <summary>
	/// Same set-up as ConstructFourthMap: no buckets until the first node is created, and a
	/// computed low threshold under 17 becomes 0.
	/// </summary>
	unsafe static internal ATL.FifthMap * ConstructFifthMap(ATL.FifthMap * h,UInt32 nBins,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,UInt32 nBlockSize)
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

	unsafe static internal System.Boolean IsFifthMapEmpty(ATL.FifthMap * h)
	{
	    return h->_nCount == 0;
	}

	/// <summary>
	/// Advances *pos first, then returns the node that was current, so removing that pair while
	/// iterating does not break the walk.
	/// </summary>
	unsafe static internal ATL.FifthMap.CPair * GetNextFifthMapPair(ATL.FifthMap * h,__POSITION * * pos)
	{
	    ATL.FifthMap.CNode * pNode;
	    pNode = (ATL.FifthMap.CNode *)(*pos);
	    (*pos) = FindNextFifthMapNode(h,pNode);
	    return (ATL.FifthMap.CPair *)pNode;
	}

	/// <summary>
	/// A zero _nGrowBy makes GrowStringArrayBuffer pick the step from the current size; no buffer
	/// exists until the first add.
	/// </summary>
	unsafe static internal ATL.StringArray * ConstructStringArray(ATL.StringArray * h)
	{
	    h->_pData = null;
	    h->_nSize = 0;
	    h->_nMaxSize = 0;
	    h->_nGrowBy = 0;
	    return h;
	}

	unsafe static internal UInt32 GetStringArrayCount(ATL.StringArray * h)
	{
	    return h->_nSize;
	}

	/// <summary>
	/// Returns the index of the new element. When the buffer is full it grows to hold at least one
	/// more. For example, with size 3 and capacity 3 it grows, builds the string in slot 3, sets
	/// the size to 4 and returns 3.
	/// </summary>
	unsafe static internal UInt32 AddToStringArray(ATL.StringArray * h,System.Char * element)
	{
	    UInt32 iElement;
	    ATL.CAtlString * pElement;
	    System.Boolean constructed;
	    iElement = h->_nSize;
	    if ((iElement >= h->_nMaxSize))
	    {
	        // A failed allocation leaves the array unchanged and throws through AtlThrow before
	        // any slot is touched.
	        if (!GrowStringArrayBuffer(h,(iElement + 1)))
	        {
	            AtlThrow(-2147024882);
	        }
	    }
	    pElement = h->_pData + iElement;
	    constructed = false;
	    // The string is built in place in memory that calloc zeroed. If construction throws, the
	    // finally block calls delete on the slot and the exception propagates, so _nSize is never
	    // raised for a slot that failed.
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
	    // The count rises only after construction succeeds, so DestroyStringArray never destructs
	    // a half-built slot.
	    h->_nSize = (h->_nSize + 1);
	    return iElement;
	}

	/// <summary>
	/// Throws through AtlThrow, with a different code from the list helpers, for an index at or
	/// past _nSize. The returned pointer aims into _pData, which GrowStringArrayBuffer moves to a
	/// new buffer, so it becomes invalid after any add that grows the array.
	/// </summary>
	unsafe static internal ATL.CAtlString * GetStringArrayAt(ATL.StringArray * h,UInt32 iElement)
	{
	    if ((iElement >= h->_nSize))
	    {
	        AtlThrow(-2147024809);
	    }
	    return h->_pData + iElement;
	}

	/// <summary>
	/// Destructs exactly _nSize constructed strings and then frees the whole buffer, including
	/// unused capacity; an array that never allocated does nothing.
	/// </summary>
	unsafe static internal void DestroyStringArray(ATL.StringArray * h)
	{
	    if ((h->_pData != null))
	    {
	        DestructStringArrayElements(h->_pData,h->_nSize);
	        free(h->_pData);
	    }
	}

	/// <summary>
	/// Same pattern as the other map iterators: the next position is computed before the current
	/// pair is handed back.
	/// </summary>
	unsafe static internal ATL.SixthMap.CPair * GetNextSixthMapPair(ATL.SixthMap * h,__POSITION * * pos)
	{
	    ATL.SixthMap.CNode * pNode;
	    pNode = (ATL.SixthMap.CNode *)(*pos);
	    (*pos) = FindNextSixthMapNode(h,pNode);
	    return (ATL.SixthMap.CPair *)pNode;
	}

	unsafe static internal ATL.Int64List * ConstructInt64List(ATL.Int64List * h,UInt32 nBlockSize)
	{
	    h->_pHead = null;
	    h->_pTail = null;
	    h->_nElements = 0;
	    h->_nBlocks = 0;
	    h->_pFree = null;
	    h->_nBlockSize = nBlockSize;
	    return h;
	}

	unsafe static internal UInt32 GetInt64ListCount(ATL.Int64List * h)
	{
	    return h->_nElements;
	}

	unsafe static internal __POSITION * GetInt64ListHeadPosition(ATL.Int64List * h)
	{
	    return (__POSITION *)h->_pHead;
	}

	/// <summary>
	/// Returns the address of the value stored inside the node, so writing through it changes the
	/// list element; a null position throws.
	/// </summary>
	unsafe static internal System.Int64 * GetInt64ListNext(ATL.Int64List * h,__POSITION * * pos)
	{
	    ATL.Int64List.CNode * p;
	    p = (ATL.Int64List.CNode *)(*pos);
	    if ((p == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    (*pos) = (__POSITION *)p->_pNext;
	    return &p->element;
	}

	unsafe static internal void DestroyInt64List(ATL.Int64List * h)
	{
	    RemoveAllFromInt64List(h);
	}

	/// <summary>
	/// Compares the two pointer values stored at the given addresses, not the bytes they refer to.
	/// </summary>
	unsafe static internal System.Boolean ArePointersEqual(void * * element1,void * * element2)
	{
	    return *element1 == *element2;
	}

	/// <summary>
	/// Equal means _wcsicmp returned 0, so the comparison ignores letter case.
	/// </summary>
	unsafe static internal System.Boolean AreStringsEqualNoCase(System.Char * str1,System.Char * str2)
	{
	    return _wcsicmp(str1,str2) == 0;
	}

	unsafe static internal System.Boolean IsFirstMapEmpty(ATL.FirstMap * h)
	{
	    return h->_nCount == 0;
	}

	/// <summary>
	/// Decrements the lock counter that DisableFirstMapAutoRehash increments; the map is unlocked
	/// only when every Disable call has been matched.
	/// </summary>
	unsafe static internal void EnableFirstMapAutoRehash(ATL.FirstMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableFirstMapAutoRehash(ATL.FirstMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	/// <summary>
	/// Stores new load factors and recomputes both thresholds from the current _nBins. When
	/// bRehashNow is set and the count lies outside the low-to-high band, the map is rehashed at
	/// once to the size PickFirstMapSize chooses. For example, with 17 bins and a high factor of
	/// 2.25 the high threshold is 38, so a count of 40 triggers the rehash.
	/// </summary>
	unsafe static internal void SetFirstMapOptimalLoad(ATL.FirstMap * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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

	/// <summary>
	/// Locked means at least one DisableFirstMapAutoRehash call has not yet been matched by an
	/// Enable call.
	/// </summary>
	unsafe static internal System.Boolean IsFirstMapLocked(ATL.FirstMap * h)
	{
	    return h->_nElementsPick != 0;
	}

	/// <summary>
	/// Destructs the pair, then recycles the node by pushing it on the free list through pNextFree.
	/// If the new count is under the low threshold and the map is unlocked, the map shrinks by
	/// rehashing. A null node throws before anything changes.
	/// </summary>
	unsafe static internal void FreeFirstMapNode(ATL.FirstMap * h,ATL.FirstMap.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructFirstMapPair((ATL.FirstMap.CPair *)pNode);
	    pNode->pNextFree = h->_pFreeList;
	    h->_pFreeList = pNode;
	    h->_nCount = (h->_nCount - 1);
	    nCount = h->_nCount;
	    if ((nCount < h->_nLoRehashThreshold && h->_nElementsPick == 0))
	    {
	        RehashFirstMap(h,PickFirstMapSize(h,nCount));
	    }
	    // When the last node goes, every block is released. The free list then points into freed
	    // memory, which is why FreeFirstMapPlexes clears _pFreeList before freeing.
	    if ((h->_nCount == 0))
	    {
	        FreeFirstMapPlexes(h);
	    }
	}

	/// <summary>
	/// Walks the block chain, reading pBlockNext before each free so the link is not read from
	/// released memory, then nulls both the free list and the chain head.
	/// </summary>
	unsafe static internal void FreeFirstMapPlexes(ATL.FirstMap * h)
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

	/// <summary>
	/// Allocates the bucket array on first insert using the stored _nBins and throws if that fails.
	/// Any later call goes straight to NewFirstMapNode with the caller's bin index and hash.
	/// </summary>
	unsafe static internal ATL.FirstMap.CNode * CreateFirstMapNode(ATL.FirstMap * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitFirstMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewFirstMapNode(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean IsSecondMapEmpty(ATL.SecondMap * h)
	{
	    return h->_nCount == 0;
	}

	unsafe static internal void EnableSecondMapAutoRehash(ATL.SecondMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableSecondMapAutoRehash(ATL.SecondMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	/// <summary>
	/// Same logic as SetFirstMapOptimalLoad: it recomputes both thresholds, and a low threshold
	/// under 17 is forced to 0, which disables shrinking.
	/// </summary>
	unsafe static internal void SetSecondMapOptimalLoad(ATL.SecondMap * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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

	unsafe static internal System.Boolean IsSecondMapLocked(ATL.SecondMap * h)
	{
	    return h->_nElementsPick != 0;
	}

	/// <summary>
	/// Order matters: the count drops before the shrink test, and the shrink happens before the
	/// zero-count block release.
	/// </summary>
	unsafe static internal void FreeSecondMapNode(ATL.SecondMap * h,ATL.SecondMap.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructSecondMapPair((ATL.SecondMap.CPair *)pNode);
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

	/// <summary>
	/// Clears the free list first because every recycled node lives inside the blocks freed below.
	/// </summary>
	unsafe static internal void FreeSecondMapPlexes(ATL.SecondMap * h)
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

	/// <summary>
	/// Lazy bucket allocation as for the other maps; a failed allocation throws rather than
	/// returning null.
	/// </summary>
	unsafe static internal ATL.SecondMap.CNode * CreateSecondMapNode(ATL.SecondMap * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitSecondMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewSecondMapNode(h,key,iBin,nHash);
	}

	unsafe static internal System.Boolean IsThirdMapEmpty(ATL.ThirdMap * h)
	{
	    return h->_nCount == 0;
	}

	unsafe static internal void EnableThirdMapAutoRehash(ATL.ThirdMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableThirdMapAutoRehash(ATL.ThirdMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	/// <summary>
	/// Recomputes the thresholds and, on request, rehashes right away when the count is above the
	/// high threshold or below the low one.
	/// </summary>
	unsafe static internal void SetThirdMapOptimalLoad(ATL.ThirdMap * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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

	unsafe static internal System.Boolean IsThirdMapLocked(ATL.ThirdMap * h)
	{
	    return h->_nElementsPick != 0;
	}

	/// <summary>
	/// Only the removal path checks the lock counter; while a Disable call is outstanding, the
	/// count can fall far below the low threshold without a rehash.
	/// </summary>
	unsafe static internal void FreeThirdMapNode(ATL.ThirdMap * h,ATL.ThirdMap.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructThirdMapPair((ATL.ThirdMap.CPair *)pNode);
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

	/// <summary>
	/// Releases every block of the map; the header stays usable, since a later insert allocates new
	/// blocks.
	/// </summary>
	unsafe static internal void FreeThirdMapPlexes(ATL.ThirdMap * h)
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

	/// <summary>
	/// Creates the map's first bucket array if needed, then delegates node creation to
	/// NewThirdMapNode.
	/// </summary>
	unsafe static internal ATL.ThirdMap.CNode * CreateThirdMapNode(ATL.ThirdMap * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitThirdMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewThirdMapNode(h,key,iBin,nHash);
	}

	/// <summary>
	/// Pushes the node onto the free list by overwriting its _pNext, so the node must already be
	/// out of the live chain. When the count reaches zero, RemoveAllFromPointerList takes over the
	/// rest of the cleanup.
	/// </summary>
	unsafe static internal void FreePointerListNode(ATL.PointerList * h,ATL.PointerList.CNode * pNode)
	{
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        RemoveAllFromPointerList(h);
	    }
	}

	/// <summary>
	/// Returns the buffer unchanged; dwLen is not used.
	/// </summary>
	unsafe static internal ATL.PointerList.CNode * PlacePointerListNode(ATL.PointerList.CNode * buf,UInt32 dwLen)
	{
	    return buf;
	}

	unsafe static internal ATL.StringList.CNode * PlaceStringListNode(ATL.StringList.CNode * buf,UInt32 dwLen)
	{
	    return buf;
	}

	/// <summary>
	/// Same recycling as FreePointerListNode; the stored BackupRule pointer is dropped without
	/// being destructed.
	/// </summary>
	unsafe static internal void FreeRulePointerListNode(ATL.RulePointerList * h,ATL.RulePointerList.CNode * pNode)
	{
	    pNode->_pNext = h->_pFree;
	    h->_pFree = pNode;
	    h->_nElements = (h->_nElements - 1);
	    if ((h->_nElements == 0))
	    {
	        RemoveAllFromRulePointerList(h);
	    }
	}

	unsafe static internal System.Boolean IsFourthMapEmpty(ATL.FourthMap * h)
	{
	    return h->_nCount == 0;
	}

	/// <summary>
	/// Each Enable call undoes one earlier Disable call; the counter is unsigned, so an unmatched
	/// Enable call wraps it and leaves the map locked.
	/// </summary>
	unsafe static internal void EnableFourthMapAutoRehash(ATL.FourthMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableFourthMapAutoRehash(ATL.FourthMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	/// <summary>
	/// Thresholds are truncated products, for example 16 bins times a factor of 0.75 gives 12; any
	/// low value under 17 is stored as 0.
	/// </summary>
	unsafe static internal void SetFourthMapOptimalLoad(ATL.FourthMap * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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

	unsafe static internal System.Boolean IsFourthMapLocked(ATL.FourthMap * h)
	{
	    return h->_nElementsPick != 0;
	}

	/// <summary>
	/// The pair is destructed before its memory goes back on the free list, so later reuse starts
	/// from raw storage.
	/// </summary>
	unsafe static internal void FreeFourthMapNode(ATL.FourthMap * h,ATL.FourthMap.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructFourthMapPair((ATL.FourthMap.CPair *)pNode);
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

	unsafe static internal void FreeFourthMapPlexes(ATL.FourthMap * h)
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

	unsafe static internal ATL.FourthMap.CNode * CreateFourthMapNode(ATL.FourthMap * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitFourthMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewFourthMapNode(h,key,iBin,nHash);
	}

	/// <summary>
	/// Unlike the pointer lists, this list owns its rules, so each rule is destructed before its
	/// node is recycled.
	/// </summary>
	unsafe static internal void FreeRuleListNode(ATL.RuleList * h,ATL.RuleList.CNode * pNode)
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

	unsafe static internal void EnableFifthMapAutoRehash(ATL.FifthMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick - 1);
	}

	unsafe static internal void DisableFifthMapAutoRehash(ATL.FifthMap * h)
	{
	    h->_nElementsPick = (h->_nElementsPick + 1);
	}

	/// <summary>
	/// Recomputes the thresholds from the current bin count; with bRehashNow false, only the stored
	/// factors and thresholds change.
	/// </summary>
	unsafe static internal void SetFifthMapOptimalLoad(ATL.FifthMap * h,System.Single fOptimalLoad,System.Single fLoThreshold,System.Single fHiThreshold,System.Boolean bRehashNow)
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

	unsafe static internal System.Boolean IsFifthMapLocked(ATL.FifthMap * h)
	{
	    return h->_nElementsPick != 0;
	}

	/// <summary>
	/// Rehashes to a smaller table only when the map is unlocked, then releases all blocks once the
	/// map is empty.
	/// </summary>
	unsafe static internal void FreeFifthMapNode(ATL.FifthMap * h,ATL.FifthMap.CNode * pNode)
	{
	    UInt32 nCount;
	    if ((pNode == null))
	    {
	        AtlThrow(-2147467259);
	    }
	    DestructFifthMapPair((ATL.FifthMap.CPair *)pNode);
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

	/// <summary>
	/// Frees the map's block chain one block at a time and leaves the map with no blocks and an
	/// empty free list.
	/// </summary>
	unsafe static internal void FreeFifthMapPlexes(ATL.FifthMap * h)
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

	/// <summary>
	/// Throws if the first bucket allocation fails; otherwise it returns the node built by
	/// NewFifthMapNode for the given bin and hash.
	/// </summary>
	unsafe static internal ATL.FifthMap.CNode * CreateFifthMapNode(ATL.FifthMap * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitFifthMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewFifthMapNode(h,key,iBin,nHash);
	}

	/// <summary>
	/// Returns true with nothing done when capacity already covers nNewSize, and returns false on
	/// allocation failure.
	/// </summary>
	unsafe static internal System.Boolean GrowStringArrayBuffer(ATL.StringArray * h,UInt32 nNewSize)
	{
	    ATL.CAtlString * pNewData;
	    UInt32 nGrowBy;
	    UInt32 nNewMaxSize;
	    void * pNewPtr;
	    UInt32 nMaxSize;
	    nMaxSize = h->_nMaxSize;
	    if ((nNewSize > nMaxSize))
	    {
	        // The first allocation takes the larger of _nGrowBy and nNewSize. _pData is assigned
	        // before the null check, so on failure it simply stays null.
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
	            h->_pData = (ATL.CAtlString *)pNewPtr;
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
	                // With no fixed step, the array grows by an eighth of its current size,
	                // clamped to the range 4 to 1024. For example, size 40 gives 5, so capacity 40
	                // becomes 45; size 10 gives 1, raised to 4; size 16000 gives 2000, capped at
	                // 1024.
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
	            // A request larger than one step is honoured exactly.
	            if (nNewSize >= nNewMaxSize)
	            {
	                nNewMaxSize = nNewSize;
	            }
	            pNewData = ((ATL.CAtlString *)calloc(nNewMaxSize,4));
	            if ((pNewData == null))
	            {
	                return false;
	            }
	            // The elements are moved into the new buffer before the old one is freed, so the
	            // strings survive the move without being destructed; the old buffer is freed
	            // without running destructors.
	            RelocateStringArrayElements(pNewData,h->_pData,h->_nSize);
	            free(h->_pData);
	            h->_pData = pNewData;
	            h->_nMaxSize = nNewMaxSize;
	        }
	    }
	    return true;
	}

	unsafe static internal System.Boolean IsSixthMapEmpty(ATL.SixthMap * h)
	{
	    return h->_nCount == 0;
	}

	/// <summary>
	/// Allocates the map's bucket array on first use, then delegates to NewSixthMapNode.
	/// </summary>
	unsafe static internal ATL.SixthMap.CNode * CreateSixthMapNode(ATL.SixthMap * h,System.Char * key,UInt32 iBin,UInt32 nHash)
	{
	    if ((h->_pHashTable == null && !InitSixthMapHashTable(h,h->_nBins,true)))
	    {
	        AtlThrow(-2147024882);
	    }
	    return NewSixthMapNode(h,key,iBin,nHash);
	}

	/// <summary>
	/// Returns the tail node as a position, or null for an empty list.
	/// </summary>
	unsafe static internal __POSITION * GetInt64ListTailPosition(ATL.Int64List * h)
	{
	    return (__POSITION *)h->_pTail;
	}
}

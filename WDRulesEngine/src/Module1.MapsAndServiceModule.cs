/*
 * Supplies the low-level pieces behind ATL-style hash maps and linked lists, and behind a COM
 * server that runs as a Windows service, all working on raw unmanaged structures passed in by
 * pointer. For the collections, nodes come from plex blocks that are carved into a singly linked
 * free list, and freed nodes go back on that list. Each map keeps a high and a low element count
 * derived from its bin count, so a rehash can be triggered as elements are added or removed. For
 * the service, module lock counts are tied to the COM server process reference count, and reaching
 * zero ends the main thread's message loop, either directly or through a shutdown event. The other
 * routines register class objects, query the service control manager and report service status.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe long* GetInt64ListNextConst(ATL.Int64List* h, __POSITION** pos)
    {
        // The opaque position is really a node pointer. *pos must not be null. It moves to the
        // next node, and becomes null after the last one, while the address of the current node's
        // element is returned.
        ATL.Int64List.CNode* ptr = (ATL.Int64List.CNode*)*pos;
        *pos = (__POSITION*)ptr->pNext;
        return &ptr->element;
    }

    internal static unsafe void* DeleteFirstMapNode(ATL.FirstMap.CNode* h, uint p)
    {
        // The pair destructor always runs, but the node's memory is released only when bit 0 of p
        // is set. h is returned in both cases. The other Delete*Node helpers follow the same
        // pattern.
        DestructFirstMapPair((ATL.FirstMap.CPair*)h);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeleteSecondMapNode(ATL.SecondMap.CNode* h, uint p)
    {
        DestructSecondMapPair((ATL.SecondMap.CPair*)h);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeleteThirdMapNode(ATL.ThirdMap.CNode* h, uint p)
    {
        DestructThirdMapPair((ATL.ThirdMap.CPair*)h);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeletePointerListNode(ATL.PointerList.CNode* h, uint p)
    {
        // Pointer elements own nothing, so unlike the map variants there is no destructor step
        // before the optional free.
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeleteRulePointerListNode(ATL.RulePointerList.CNode* h, uint p)
    {
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeleteFourthMapNode(ATL.FourthMap.CNode* h, uint p)
    {
        DestructFourthMapPair((ATL.FourthMap.CPair*)h);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeleteRuleListNode(ATL.RuleList.CNode* h, uint p)
    {
        // Rule elements are destroyed in place, matching the copy construction done in
        // ConstructRuleListNode.
        DestructRule(&h->data);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void* DeleteFifthMapNode(ATL.FifthMap.CNode* h, uint p)
    {
        DestructFifthMapPair((ATL.FifthMap.CPair*)h);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void DestructFirstMapNode(ATL.FirstMap.CNode* h)
    {
        // Runs only the pair destructor, and the node's memory stays where it is. The cast relies
        // on the pair sitting at the start of the node.
        DestructFirstMapPair((ATL.FirstMap.CPair*)h);
    }

    internal static unsafe void DestructSecondMapNode(ATL.SecondMap.CNode* h)
    {
        DestructSecondMapPair((ATL.SecondMap.CPair*)h);
    }

    internal static unsafe void DestructThirdMapNode(ATL.ThirdMap.CNode* h)
    {
        DestructThirdMapPair((ATL.ThirdMap.CPair*)h);
    }

    internal static unsafe void DestructFourthMapNode(ATL.FourthMap.CNode* h)
    {
        DestructFourthMapPair((ATL.FourthMap.CPair*)h);
    }

    internal static unsafe void DestructFifthMapNode(ATL.FifthMap.CNode* h)
    {
        DestructFifthMapPair((ATL.FifthMap.CPair*)h);
    }

    internal static unsafe uint HashStringNoCase(char* str)
    {
        uint sum;
        char* p;
        char ch;
        sum = 0;
        p = str;
        // A null string is reported as 0x80004005 through AtlThrow rather than hashed.
        if (str == null)
        {
            AtlThrow(unchecked((int)0x80004005));
        }
        ch = *str;
        if (ch != 0)
        {
            do
            {
                // Each character is folded to upper case before mixing, so "ab" and "AB" hash
                // alike. For "ab": sum = 65, then 65 * 33 + 66 = 2211.
                sum = towupper(ch) + sum * 33;
                p++;
                ch = *p;
            } while (ch != 0);
        }
        return sum;
    }

    internal static unsafe void RelocateStringArrayElements(ATL.CAtlString* pDest, ATL.CAtlString* pSrc, uint nElements)
    {
        uint n;
        // The byte count assumes 4 bytes per string element, so 5 elements move 20 bytes. The same
        // value is used as both the destination size and the copy length.
        n = nElements * 4;
        // memmove_s copies raw bytes and allows the regions to overlap. An errno of 0 or 80 counts
        // as success, 12 becomes E_OUTOFMEMORY, 22 or 34 becomes E_INVALIDARG, and anything else
        // becomes E_FAIL.
        switch (memmove_s(pDest, n, pSrc, n))
        {
            case 0:
            case 80:
                break;
            case 12:
                AtlThrow(unchecked((int)0x8007000E));
                break;
            case 22:
            case 34:
                AtlThrow(unchecked((int)0x80070057));
                break;
            default:
                AtlThrow(unchecked((int)0x80004005));
                break;
        }
    }

    internal static unsafe uint GetFirstMapNodeHash(ATL.FirstMap.CNode* h)
    {
        // Returns the hash stored in the node when it was inserted. The key is not hashed again.
        return h->m_nHashVal;
    }

    internal static unsafe uint GetSecondMapNodeHash(ATL.SecondMap.CNode* h)
    {
        return h->m_nHashVal;
    }

    internal static unsafe uint GetThirdMapNodeHash(ATL.ThirdMap.CNode* h)
    {
        return h->m_nHashVal;
    }

    internal static unsafe ATL.PointerList.CNode* ConstructPointerListNode(ATL.PointerList.CNode* h, void* element)
    {
        // Stores the pointer value itself, so the list does not own what it points to.
        h->data = element;
        return h;
    }

    internal static unsafe void DestructPointerListNode(ATL.PointerList.CNode* h)
    {
    }

    internal static unsafe ATL.RulePointerList.CNode* ConstructRulePointerListNode(ATL.RulePointerList.CNode* h, BackupRule** element)
    {
        // The element arrives by address, and the BackupRule pointer it holds is what gets stored.
        h->data = *element;
        return h;
    }

    internal static unsafe void DestructRulePointerListNode(ATL.RulePointerList.CNode* h)
    {
    }

    internal static unsafe uint GetFourthMapNodeHash(ATL.FourthMap.CNode* h)
    {
        return h->m_nHashVal;
    }

    internal static unsafe ATL.RuleList.CNode* ConstructRuleListNode(ATL.RuleList.CNode* h, BackupRule* element)
    {
        // Unlike the pointer lists, this list keeps its own copy of the rule.
        CopyConstructRule(&h->data, element);
        return h;
    }

    internal static unsafe void DestructRuleListNode(ATL.RuleList.CNode* h)
    {
        DestructRule(&h->data);
    }

    internal static unsafe uint GetFifthMapNodeHash(ATL.FifthMap.CNode* h)
    {
        return h->m_nHashVal;
    }

    internal static unsafe uint GetSixthMapNodeHash(ATL.SixthMap.CNode* h)
    {
        return h->m_nHashVal;
    }

    internal static unsafe ATL.Int64List.CNode* ConstructInt64ListNode(ATL.Int64List.CNode* h, long element)
    {
        h->element = element;
        return h;
    }

    internal static unsafe void UpdateFirstMapRehashThresholds(ATL.FirstMap* h)
    {
        uint prime;
        float optimalSize;
        optimalSize = (float)(double)h->m_nBins;
        // The thresholds scale with the bin count. With 17 bins, a high threshold of 2.25 and a
        // low one of 0.75, the high point is 38 (38.25 truncated), and the low point is 12.
        h->m_dwHiPoint = (uint)((double)h->m_fHiThreshold * (double)optimalSize);
        prime = (uint)((double)h->m_fLoThreshold * (double)optimalSize);
        h->m_dwLoPoint = prime;
        // A low point below 17 is zeroed. Because the element count is unsigned, nothing can ever
        // fall below 0, so shrinking is effectively turned off for small tables.
        if (prime < 17)
        {
            h->m_dwLoPoint = 0;
        }
    }

    internal static unsafe void UpdateSecondMapRehashThresholds(ATL.SecondMap* h)
    {
        uint prime;
        float optimalSize;
        optimalSize = (float)(double)h->m_nBins;
        h->m_dwHiPoint = (uint)((double)h->m_fHiThreshold * (double)optimalSize);
        prime = (uint)((double)h->m_fLoThreshold * (double)optimalSize);
        h->m_dwLoPoint = prime;
        if (prime < 17)
        {
            h->m_dwLoPoint = 0;
        }
    }

    internal static unsafe void UpdateThirdMapRehashThresholds(ATL.ThirdMap* h)
    {
        uint prime;
        float optimalSize;
        optimalSize = (float)(double)h->m_nBins;
        h->m_dwHiPoint = (uint)((double)h->m_fHiThreshold * (double)optimalSize);
        prime = (uint)((double)h->m_fLoThreshold * (double)optimalSize);
        h->m_dwLoPoint = prime;
        if (prime < 17)
        {
            h->m_dwLoPoint = 0;
        }
    }

    internal static unsafe void GrowPointerListFreeNodes(ATL.PointerList* h)
    {
        int node;
        ATL.PointerList.CNode* node3;
        uint m_nBlockSize;
        // New nodes are made only when the free list is empty. Otherwise the call does nothing.
        if (h->m_pFreeList == null)
        {
            ATL.CAtlPlex* _new = CreatePlex(&h->m_pBlocks, h->m_nBlockSize, 12);
            if (_new == null)
            {
                AtlThrow(unchecked((int)0x8007000E));
            }
            m_nBlockSize = h->m_nBlockSize;
            // Nodes are 12 bytes and begin after the block's 4-byte next link, so the last node
            // sits at blockSize * 12 - 8. With 10 nodes that is offset 112, which equals 4 + 9 *
            // 12.
            node3 = (ATL.PointerList.CNode*)(((byte*)_new) + (int)((m_nBlockSize * 12) - 8));
            // Walking backwards and pushing each node onto the front leaves the lowest-addressed
            // node at the head of the free list.
            for (node = (int)m_nBlockSize - 1; node >= 0; node = node - 1)
            {
                node3->pNext = h->m_pFreeList;
                h->m_pFreeList = node3;
                node3 = (ATL.PointerList.CNode*)(((byte*)node3) - 12);
            }
        }
    }

    internal static unsafe void GrowRulePointerListFreeNodes(ATL.RulePointerList* h)
    {
        int node;
        ATL.RulePointerList.CNode* node3;
        uint m_nBlockSize;
        if (h->m_pFreeList == null)
        {
            ATL.CAtlPlex* _new = CreatePlex(&h->m_pBlocks, h->m_nBlockSize, 12);
            if (_new == null)
            {
                AtlThrow(unchecked((int)0x8007000E));
            }
            m_nBlockSize = h->m_nBlockSize;
            node3 = (ATL.RulePointerList.CNode*)(((byte*)_new) + (int)((m_nBlockSize * 12) - 8));
            for (node = (int)m_nBlockSize - 1; node >= 0; node = node - 1)
            {
                node3->pNext = h->m_pFreeList;
                h->m_pFreeList = node3;
                node3 = (ATL.RulePointerList.CNode*)(((byte*)node3) - 12);
            }
        }
    }

    internal static unsafe void UpdateFourthMapRehashThresholds(ATL.FourthMap* h)
    {
        uint prime;
        float optimalSize;
        optimalSize = (float)(double)h->m_nBins;
        h->m_dwHiPoint = (uint)((double)h->m_fHiThreshold * (double)optimalSize);
        prime = (uint)((double)h->m_fLoThreshold * (double)optimalSize);
        h->m_dwLoPoint = prime;
        if (prime < 17)
        {
            h->m_dwLoPoint = 0;
        }
    }

    internal static unsafe void GrowRuleListFreeNodes(ATL.RuleList* h)
    {
        int node;
        ATL.RuleList.CNode* node3;
        uint m_nBlockSize;
        if (h->m_pFreeList == null)
        {
            ATL.CAtlPlex* _new = CreatePlex(&h->m_pBlocks, h->m_nBlockSize, 56);
            if (_new == null)
            {
                AtlThrow(unchecked((int)0x8007000E));
            }
            m_nBlockSize = h->m_nBlockSize;
            // Rule nodes are 56 bytes, so the last one starts at blockSize * 56 - 52, which is 4 +
            // (blockSize - 1) * 56.
            node3 = (ATL.RuleList.CNode*)(((byte*)_new) + (int)((m_nBlockSize * 56) - 52));
            for (node = (int)m_nBlockSize - 1; node >= 0; node = node - 1)
            {
                node3->pNext = (ATL.RuleList.CNode*)h->m_pFreeList;
                h->m_pFreeList = node3;
                node3 = (ATL.RuleList.CNode*)(((byte*)node3) - 56);
            }
        }
    }

    internal static unsafe void UpdateFifthMapRehashThresholds(ATL.FifthMap* h)
    {
        uint prime;
        float optimalSize;
        optimalSize = (float)(double)h->m_nBins;
        h->m_dwHiPoint = (uint)((double)h->m_fHiThreshold * (double)optimalSize);
        prime = (uint)((double)h->m_fLoThreshold * (double)optimalSize);
        h->m_dwLoPoint = prime;
        if (prime < 17)
        {
            h->m_dwLoPoint = 0;
        }
    }

    internal static unsafe void GrowInt64ListFreeNodes(ATL.Int64List* h)
    {
        int node;
        ATL.Int64List.CNode* node3;
        uint m_nBlockSize;
        if (h->m_pFreeList == null)
        {
            ATL.CAtlPlex* _new = CreatePlex(&h->m_pBlocks, h->m_nBlockSize, 16);
            if (_new == null)
            {
                AtlThrow(unchecked((int)0x8007000E));
            }
            m_nBlockSize = h->m_nBlockSize;
            // Int64 nodes are 16 bytes, so the last one starts at blockSize * 16 - 12.
            node3 = (ATL.Int64List.CNode*)(((byte*)_new) + (int)((m_nBlockSize * 16) - 12));
            for (node = (int)m_nBlockSize - 1; node >= 0; node = node - 1)
            {
                node3->pNext = (ATL.Int64List.CNode*)h->m_pFreeList;
                h->m_pFreeList = node3;
                node3 = (ATL.Int64List.CNode*)(((byte*)node3) - 16);
            }
        }
    }

    internal static unsafe void FreeInt64ListNode(ATL.Int64List* h, ATL.Int64List.CNode* pNode)
    {
        // The node is pushed onto the head of the free list for reuse. A long element needs no
        // destruction.
        pNode->pNext = (ATL.Int64List.CNode*)h->m_pFreeList;
        h->m_pFreeList = pNode;
        // The node has already been pushed onto the free list, so it is not touched again once
        // RemoveAllFromInt64List runs for an empty list.
        h->m_nCount = h->m_nCount - 1;
        if (h->m_nCount == 0)
        {
            RemoveAllFromInt64List(h);
        }
    }

    internal static unsafe void* DeleteInt64ListNode(ATL.Int64List.CNode* h, uint p)
    {
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void DestructInt64ListNode(ATL.Int64List.CNode* h)
    {
    }

    internal static unsafe ATL.SixthMap* ConstructSixthMap(ATL.SixthMap* h, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
    {
        uint optimalSize;
        float optimalSize2;
        // No bin array is allocated here, and the element count, lock count, blocks and free list
        // all start empty.
        h->m_ppBins = null;
        h->m_nElements = 0;
        h->m_nBins = nBins;
        h->m_nLockCount = 0;
        h->m_nBlockSize = nBlockSize;
        h->m_pBlocks = null;
        h->m_pFreeList = null;
        h->m_fOptimalLoad = fOptimalLoad;
        h->m_fLoThreshold = fLoThreshold;
        h->m_fHiThreshold = fHiThreshold;
        optimalSize2 = (float)(double)nBins;
        // The same threshold formula as the Update*RehashThresholds helpers, including zeroing a
        // low point below 17.
        h->m_dwHiPoint = (uint)((double)optimalSize2 * (double)fHiThreshold);
        optimalSize = (uint)((double)optimalSize2 * (double)fLoThreshold);
        h->m_dwLoPoint = optimalSize;
        if (optimalSize < 17)
        {
            h->m_dwLoPoint = 0;
        }
        return h;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSixthMapLocked(ATL.SixthMap* h)
    {
        // A nonzero lock count means automatic rehashing is suspended. FreeSixthMapNode checks the
        // same field before it shrinks the table.
        return h->m_nLockCount != 0;
    }

    internal static unsafe void UpdateSixthMapRehashThresholds(ATL.SixthMap* h)
    {
        uint prime;
        float optimalSize;
        optimalSize = (float)(double)h->m_nBins;
        h->m_dwHiPoint = (uint)((double)h->m_fHiThreshold * (double)optimalSize);
        prime = (uint)((double)h->m_fLoThreshold * (double)optimalSize);
        h->m_dwLoPoint = prime;
        if (prime < 17)
        {
            h->m_dwLoPoint = 0;
        }
    }

    internal static unsafe void EnableSixthMapAutoRehash(ATL.SixthMap* h)
    {
        // Enable and Disable adjust a counter rather than a flag, so every Disable needs a
        // matching Enable before automatic rehashing resumes.
        h->m_nLockCount = h->m_nLockCount - 1;
    }

    internal static unsafe void DisableSixthMapAutoRehash(ATL.SixthMap* h)
    {
        h->m_nLockCount = h->m_nLockCount + 1;
    }

    internal static unsafe void SetSixthMapOptimalLoad(ATL.SixthMap* h, float fOptimalLoad, float fLoThreshold, float fHiThreshold, [MarshalAs(UnmanagedType.U1)] bool bRehashNow)
    {
        uint dwHiPoint;
        uint dwLoPoint;
        uint dwloPoint = 0;
        uint nElements;
        float bins;
        h->m_fOptimalLoad = fOptimalLoad;
        h->m_fLoThreshold = fLoThreshold;
        h->m_fHiThreshold = fHiThreshold;
        bins = (float)(double)h->m_nBins;
        dwHiPoint = (uint)((double)bins * (double)fHiThreshold);
        h->m_dwHiPoint = dwHiPoint;
        dwLoPoint = (uint)((double)bins * (double)fLoThreshold);
        h->m_dwLoPoint = dwLoPoint;
        if (dwLoPoint < 17)
        {
            // dwloPoint is always 0 here, so this has the same effect as the zeroing in the other
            // threshold helpers.
            h->m_dwLoPoint = dwloPoint;
        }
        if (bRehashNow)
        {
            nElements = (uint)h->m_nElements;
            // A rehash happens only when bRehashNow is set and the count is outside the range from
            // the low point to the high point. This path does not check m_nLockCount. With 17 bins
            // and a high threshold of 2.25, 40 elements exceed 38 and trigger PickSixthMapSize(h,
            // 40).
            if (nElements > dwHiPoint || nElements < (uint)h->m_dwLoPoint)
            {
                RehashSixthMap(h, PickSixthMapSize(h, nElements));
            }
        }
    }

    internal static unsafe void FreeSixthMapNode(ATL.SixthMap* h, ATL.SixthMap.CNode* pNode)
    {
        uint nElements;
        if (pNode == null)
        {
            AtlThrow(unchecked((int)0x80004005));
        }
        // The order is: destroy the pair, push the node onto the free list, then decrement the
        // count. The shrink test then uses the new count.
        DestructSixthMapPair((ATL.SixthMap.CPair*)pNode);
        pNode->pNext = h->m_pFreeList;
        h->m_pFreeList = pNode;
        h->m_nElements = h->m_nElements - 1;
        nElements = (uint)h->m_nElements;
        if (nElements < (uint)h->m_dwLoPoint)
        {
            // Shrinking is skipped while the map is locked, and it cannot happen when the low
            // point was zeroed.
            if (h->m_nLockCount == 0)
            {
                RehashSixthMap(h, PickSixthMapSize(h, nElements));
            }
        }
        // Once the last element is gone, every block is released, along with the node that was
        // just pushed onto the free list.
        if (h->m_nElements == 0)
        {
            FreeSixthMapPlexes(h);
        }
    }

    internal static unsafe void FreeSixthMapPlexes(ATL.SixthMap* h)
    {
        ATL.CAtlPlex* pBlocks;
        ATL.CAtlPlex* next;
        // The free list is cleared first because its nodes live inside the blocks about to be
        // freed.
        h->m_pFreeList = null;
        pBlocks = h->m_pBlocks;
        if (pBlocks != null)
        {
            // The loop follows each block's next link until it reaches the end of the chain,
            // freeing every block on the way. An empty chain is left unchanged.
            do
            {
                next = pBlocks->next;
                free(pBlocks);
                pBlocks = next;
            } while (next != null);
            h->m_pBlocks = null;
        }
    }

    internal static unsafe void* DeleteSixthMapNode(ATL.SixthMap.CNode* h, uint p)
    {
        DestructSixthMapPair((ATL.SixthMap.CPair*)h);
        if ((p & 1) != 0)
        {
            delete(h);
        }
        return h;
    }

    internal static unsafe void DestructSixthMapNode(ATL.SixthMap.CNode* h)
    {
        DestructSixthMapPair((ATL.SixthMap.CPair*)h);
    }

    internal static unsafe void MemmoveChecked(void* _S1, uint _S1max, void* _S2, uint _N)
    {
        // Same errno-to-HRESULT mapping as RelocateStringArrayElements, but with a separate
        // destination size and copy length.
        switch (memmove_s(_S1, _S1max, _S2, _N))
        {
            case 0:
            case 80:
                break;
            case 12:
                AtlThrow(unchecked((int)0x8007000E));
                break;
            case 22:
            case 34:
                AtlThrow(unchecked((int)0x80070057));
                break;
            default:
                AtlThrow(unchecked((int)0x80004005));
                break;
        }
    }

    [return: MarshalAs(UnmanagedType.U2)]
    internal static char ToUpperChar([MarshalAs(UnmanagedType.U2)] char x)
    {
        // towupper returns a wide int, which is narrowed back to a char.
        return (char)towupper(x);
    }

    internal static void InitTypeLibraryId()
    {
        afv = LIBID_TorvaRa;
    }

    internal static unsafe void DestroyServiceModule(ATL.ServiceModule* h)
    {
        // Treats the service module as an exe module, which relies on the service module starting
        // with the exe module's layout.
        DestroyExeModule((ATL.ExeModule*)h);
    }

    internal static unsafe int PreMessageLoop(CTorvaRa* h, int nShowCmd)
    {
        int hr;
        hr = BasePreMessageLoop((ATL.ServiceModule*)h, nShowCmd);
        // cil runs only after BasePreMessageLoop succeeds; a failure code is passed back unchanged.
        if (hr >= 0)
        {
            cil(h);
        }
        return hr;
    }

    internal static void SetUnhandledExceptionDelegate()
    {
        // Every call adds another subscription, so calling this twice would run ExceptionHandler
        // twice for a single exception.
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ExceptionHandler);
    }

    internal static unsafe int ModifyPrivilege(char* szPrivilege, int fEnable)
    {
        return ServiceHelper.ModifyPrivilege(szPrivilege, fEnable);
    }

    internal static unsafe int UnlockServiceModule(ATL.ServiceModule* h)
    {
        int num;
        // With delayed shutdown, only the module's own lock count is decremented and returned, and
        // the COM server process count is not released. Otherwise the exe-module path is used.
        if (h->m_bDelayShutdown != 0)
        {
            num = InterlockedDecrement(&h->m_nLockCnt);
            return num;
        }
        return UnlockExeModule((ATL.ExeModule*)h);
    }

    internal static unsafe int LockExeModule(ATL.ExeModule* h)
    {
        // h is not used. The result is the process-wide count returned by CoAddRefServerProcess.
        return (int)CoAddRefServerProcess();
    }

    internal static unsafe int UnlockExeModule(ATL.ExeModule* h)
    {
        int num;
        num = (int)CoReleaseServerProcess();
        // When the process reference count reaches zero, delayed shutdown marks activity and
        // signals the shutdown event that MonitorShutdownProc waits on. Otherwise, message 18
        // (WM_QUIT) is posted straight to the main thread to end its loop.
        if (num == 0)
        {
            if (h->m_bDelayShutdown != 0)
            {
                h->m_bActivity = 1;
                SetEvent(h->m_hEventShutdown);
            }
            else
            {
                PostThreadMessageW(h->m_dwMainThreadID, 18, 0, 0);
            }
        }
        return num;
    }

    internal static unsafe void cjd(ATL.ho* h)
    {
        clw((ATL.CAtlModule*)h);
    }

    internal static unsafe void SetServiceModuleStatus(ATL.ServiceModule* h, uint dwState)
    {
        h->m_status.dwCurrentState = dwState;
        // Only dwCurrentState changes. The rest of m_status is reported exactly as it is stored.
        SetServiceStatus(h->m_hServiceStatus, &h->m_status);
    }

    internal static unsafe int RunServiceModule(ATL.ServiceModule* h, int nShowCmd)
    {
        int hr;
        // Repeats PreMessageLoop's steps inline, with the module cast to CTorvaRa for cil.
        hr = BasePreMessageLoop(h, nShowCmd);
        if (hr >= 0)
        {
            cil((CTorvaRa*)h);
        }
        // Only S_OK from BasePreMessageLoop starts RunMessageLoop. A positive success such as
        // S_FALSE goes straight to PostMessageLoop, and a failure returns before PostMessageLoop.
        if (hr == 0)
        {
            RunMessageLoop((ATL.ExeModule*)h);
        }
        else if (hr < 0)
        {
            return hr;
        }
        return PostMessageLoop((CTorvaRa*)h);
    }

    internal static unsafe int IsServiceInstalled(ATL.ServiceModule* h)
    {
        SC_HANDLE__* hSCManager;
        SC_HANDLE__* hService;
        int result;
        result = 0;
        // If the service control manager cannot be opened, the result is 0, the same as when the
        // service is not installed.
        hSCManager = OpenSCManagerW(null, null, 983103);
        if (hSCManager != null)
        {
            // Opening the service only proves it exists. The handle is closed at once, and then
            // the manager handle is closed.
            hService = OpenServiceW(hSCManager, &h->m_szServiceName, 1);
            if (hService != null)
            {
                result = 1;
                CloseServiceHandle(hService);
            }
            CloseServiceHandle(hSCManager);
        }
        return result;
    }

    internal static unsafe void StaticServiceMain(uint dwArgc, char** lpszArgv)
    {
        // A static entry point has no instance argument, so it reaches the module through agc.
        ServiceMain((ATL.ServiceModule*)agc, dwArgc, lpszArgv);
    }

    internal static unsafe uint MonitorShutdownProc(void* pv)
    {
        ATL.ExeModule* ptr = (ATL.ExeModule*)pv;
        // Waits with no timeout until the event is signaled, for example by UnlockExeModule. It
        // then closes the event and posts WM_QUIT to the main thread.
        WaitForSingleObject(ptr->m_hEventShutdown, unchecked((uint)(-1)));
        CloseHandle(ptr->m_hEventShutdown);
        PostThreadMessageW(ptr->m_dwMainThreadID, 18, 0, 0);
        return 0;
    }

    internal static unsafe void MonitorShutdown(ATL.ExeModule* h)
    {
        // Does the same work as MonitorShutdownProc, but blocks the calling thread and returns
        // nothing.
        WaitForSingleObject(h->m_hEventShutdown, unchecked((uint)(-1)));
        CloseHandle(h->m_hEventShutdown);
        PostThreadMessageW(h->m_dwMainThreadID, 18, 0, 0);
    }

    internal static unsafe int InitializeCom()
    {
        // A flag value of 0 asks for the multithreaded apartment. A successful result should be
        // balanced by UninitializeCom.
        return CoInitializeEx(null, 0);
    }

    internal static void UninitializeCom()
    {
        CoUninitialize();
    }

    internal static unsafe void OnServiceStop(ATL.ServiceModule* h)
    {
        // State 3 is SERVICE_STOP_PENDING. It is reported before the quit message goes to the
        // thread stored in m_dwThreadID, which is a different field from m_dwMainThreadID.
        h->m_status.dwCurrentState = 3;
        SetServiceStatus(h->m_hServiceStatus, &h->m_status);
        PostThreadMessageW(h->m_dwThreadID, 18, 0, 0);
    }

    /// <summary>
    /// Pause and continue requests leave the service state unchanged.
    /// </summary>
    internal static unsafe void OnServicePause(ATL.ServiceModule* h)
    {
    }

    internal static unsafe void OnServiceContinue(ATL.ServiceModule* h)
    {
    }

    internal static unsafe void OnServiceInterrogate(ATL.ServiceModule* h)
    {
    }

    internal static unsafe void OnServiceShutdown(ATL.ServiceModule* h)
    {
    }

    internal static unsafe int GetModuleLockCount(ATL.CAtlModule* h)
    {
        return h->m_nLockCnt;
    }

    internal static unsafe int DispatchMessage(tagMSG* lpMsg)
    {
        return DispatchMessageW(lpMsg);
    }

    internal static unsafe int GetMessage(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
    {
        return GetMessageW(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax);
    }

    internal static unsafe int RevokeClassObject(ATL._ATL_OBJMAP_ENTRY30* h)
    {
        uint dw;
        dw = h->dw;
        // A cookie of 0 means the class object was never registered, so S_OK is returned without
        // calling COM.
        if (dw == 0)
        {
            return 0;
        }
        return CoRevokeClassObject(dw);
    }

    internal static unsafe int RegisterClassObjects(ATL._ATL_COM_MODULE70* pComModule, uint dwClsContext, uint dwFlags)
    {
        int hr;
        if (pComModule == null)
        {
            return unchecked((int)0x80070057);
        }
        ATL._ATL_OBJMAP_ENTRY30** i;
        // hr starts at S_FALSE, so an empty object map returns S_FALSE. Null entries are skipped,
        // and the loop stops after the first failure. For entries A (succeeds), null, B (fails),
        // C, the entry C is never tried and B's code is returned.
        hr = 1;
        for (i = pComModule->m_pObjMapSaved; i < pComModule->m_pObjMapEnd && hr >= 0; i += 1)
        {
            ATL._ATL_OBJMAP_ENTRY30* entry;
            entry = *i;
            if (entry != null)
            {
                hr = RegisterClassObject(entry, dwClsContext, dwFlags);
            }
        }
        return hr;
    }

    internal static unsafe int MessageBox(HWND__* hWnd, char* lpText, char* lpCaption, uint uType)
    {
        return MessageBoxW(hWnd, lpText, lpCaption, uType);
    }

    internal static unsafe void cko(ATL._ATL_MODULE70* h)
    {
    }

    internal static unsafe void ckp(ATL.CAtlModule* h)
    {
        clw(h);
    }

    internal static unsafe int RegisterComServer(ATL.CAtlComModule* h, int bRegTypeLib, _GUID* pCLSID)
    {
        return ComModuleRegisterServer((ATL._ATL_COM_MODULE70*)h, bRegTypeLib, pCLSID);
    }

    internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        byte* lhs = (byte*)rguid1;
        byte* rhs = (byte*)rguid2;
        // The two GUIDs are compared byte by byte over all 16 bytes. The result is 1 if they are
        // equal and 0 if not.
        for (uint num = 0; num < 16; num++)
        {
            if (lhs[num] != rhs[num])
            {
                return 0;
            }
        }
        return 1;
    }

    internal static unsafe ATL.CatRegisterPtr* ConstructCatRegisterPtr(ATL.CatRegisterPtr* h)
    {
        h->m_pUnk = null;
        return h;
    }

    internal static unsafe ATL.hw* ConstructComPtr(ATL.hw* h)
    {
        h->m_p = null;
        return h;
    }

    internal static unsafe ICatRegister** GetCatRegisterPtrAddress(ATL.CatRegisterPtr* h)
    {
        // The cast works because the interface pointer is the first field, so a call can write the
        // pointer straight into it.
        return (ICatRegister**)h;
    }

    internal static unsafe ATL.hx* GetCatRegisterPtr(ATL.CatRegisterPtr* h)
    {
        return h->m_pUnk;
    }

    internal static unsafe char* OLE2T_EX(char* lp, uint __unnamed001)
    {
        // The text is already wide, so it is returned unchanged and the second argument is
        // ignored.
        return lp;
    }

    internal static unsafe ATL.CRegKey* ConstructRegKeyWithHandle(ATL.CRegKey* h, HKEY__* hKey)
    {
        // Wraps the handle that is passed in. The key starts with no key names and no flags set.
        h->m_hKey = hKey;
        h->m_pKeyNames = null;
        h->m_nFlags = 0;
        return h;
    }
}

/*
 * Provides raw-pointer helpers that read and write native ATL structures at fixed byte offsets:
 * registry key wrappers, reference-counted strings and BSTR data, linked lists fed from malloc'ed
 * blocks, hash map headers and backup rule records. The layouts live only in these offsets. For
 * example, a rule holds a 64-bit id at 0, five string pointers 4 bytes apart from 8 to 24, flag
 * bytes at 28 to 32 and 40, and an int at 36, so every reader and writer, including
 * CopyConstructRule, must change together if a layout moves. CRT error results and failed checks
 * go to AtlThrow with HRESULT codes. Rule-level operations defer to FileFolderBlacklist and the
 * locked BackupRulesDB, and log through EventLogger.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;

internal partial class Module1
{
    internal static int CheckCrtError(int nError)
    {
        // Codes 0 and 80 come back unchanged with no AtlThrow call. Codes 12, 22 and 34 are reported
        // through AtlThrow and also returned.
        switch (nError)
        {
            case 0:
            case 80:
                return nError;
            case 12:
                AtlThrow(-2147024882);
                AtlThrow(-2147024809);
                return nError;
            case 22:
            case 34:
                AtlThrow(-2147024809);
                return nError;
            // Any other code goes to AtlThrow with a generic code, and 0 is returned instead of
            // the input.
            default:
                AtlThrow(-2147467259);
                return 0;
        }
    }

    /// <summary>
    /// Copies at most _Count chars with wcsncpy_s into a buffer of _SizeInChars, then maps the
    /// result exactly as CheckCrtError does; the switch is written out again here, so the two
    /// mappings must be changed together.
    /// </summary>
    internal unsafe static int CopyStringChecked(char* _Dest, uint _SizeInChars, char* _Source, uint _Count)
    {
        int error = wcsncpy_s(_Dest, _SizeInChars, _Source, _Count);
        switch (error)
        {
            case 0:
            case 80:
                return error;
            case 12:
                AtlThrow(-2147024882);
                AtlThrow(-2147024809);
                return error;
            case 22:
            case 34:
                AtlThrow(-2147024809);
                return error;
            default:
                AtlThrow(-2147467259);
                return 0;
        }
    }

    /// <summary>
    /// A CRegKey is read as the key handle at offset 0, an int at 4 and a transaction manager
    /// pointer at 8; every registry helper below uses this layout.
    /// </summary>
    internal unsafe static HKEY__* GetRegKeyHandle(CRegKey* key)
    {
        return *(HKEY__**)key;
    }

    internal unsafe static CRegKey* ConstructRegKey(CRegKey* key, CAtlTransactionManager* pTM)
    {
        *(HKEY__**)key = null;
        *(int*)((byte*)key + 4) = 0;
        *(CAtlTransactionManager**)((byte*)key + 8) = pTM;
        return key;
    }

    /// <summary>
    /// Closes the handle only when one is held and returns RegCloseKey's status; with no handle it
    /// returns 0. The int at offset 4 is zeroed either way, while the transaction manager pointer
    /// at 8 is kept.
    /// </summary>
    internal unsafe static int CloseRegKey(CRegKey* key)
    {
        int result = 0;
        HKEY__* handle = *(HKEY__**)key;
        if (handle != null)
        {
            result = RegCloseKey(handle);
            *(HKEY__**)key = null;
        }
        *(int*)((byte*)key + 4) = 0;
        return result;
    }

    /// <summary>
    /// Same cleanup as CloseRegKey, but the RegCloseKey status is discarded.
    /// </summary>
    internal unsafe static void DestroyRegKey(CRegKey* key)
    {
        HKEY__* handle = *(HKEY__**)key;
        if (handle != null)
        {
            RegCloseKey(handle);
            *(HKEY__**)key = null;
        }
        *(int*)((byte*)key + 4) = 0;
    }

    /// <summary>
    /// Takes over hKey as is, with no transaction manager; whatever key held before is overwritten
    /// without being closed.
    /// </summary>
    internal unsafe static void ConstructRegKeyFromHandle(CRegKey* key, HKEY__* hKey)
    {
        *(HKEY__**)key = hKey;
        *(int*)((byte*)key + 4) = 0;
        *(CAtlTransactionManager**)((byte*)key + 8) = null;
    }

    /// <summary>
    /// Hands the handle to the caller without closing it and resets all three fields, so a later
    /// CloseRegKey or DestroyRegKey on key leaves that handle open.
    /// </summary>
    internal unsafe static HKEY__* DetachRegKey(CRegKey* key)
    {
        HKEY__* handle = *(HKEY__**)key;
        *(HKEY__**)key = null;
        *(int*)((byte*)key + 4) = 0;
        *(CAtlTransactionManager**)((byte*)key + 8) = null;
        return handle;
    }

    internal static int HResultFromWin32(uint nError)
    {
        uint result;
        // Zero and any value that is negative as an int come back unchanged, so an existing
        // HRESULT passes through.
        if ((int)nError <= 0)
        {
            result = nError;
        }
        else
        {
            // Positive codes keep their low 16 bits and gain the 0x80070000 prefix (2147942400): 5
            // becomes 0x80070005, read back as -2147024891, and 0x10005 gives the same value
            // because the upper bits are masked off.
            result = (nError & 65535U | 2147942400U);
        }
        return (int)result;
    }

    internal unsafe static int RegParserGenerateError(CRegParser* parser, uint errorId)
    {
        return -2147352567;
    }

    /// <summary>
    /// Only tab, line feed, carriage return and space count; other whitespace, such as form feed,
    /// returns 0.
    /// </summary>
    internal unsafe static int RegParserIsSpace(CRegParser* parser, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        switch (ch)
        {
            case '\t':
            case '\n':
            case '\r':
            case ' ':
                return 1;
        }
        return 0;
    }

    internal unsafe static char* GetConvertedString(fw* converter)
    {
        return *(char**)converter;
    }

    internal unsafe static long GetRuleId(BackupRule* rule)
    {
        return *(long*)rule;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetRuleFlag32(BackupRule* rule)
    {
        return *((byte*)rule + 32) != 0;
    }

    /// <summary>
    /// The five string fields sit 4 bytes apart from offset 8 to 24, so this layout uses 4-byte
    /// pointers; the field at 24 is the one ApplyRuleToDestination compares.
    /// </summary>
    internal unsafe static char* GetRuleString8(BackupRule* rule)
    {
        return *(char**)((byte*)rule + 8);
    }

    internal unsafe static char* GetRuleString12(BackupRule* rule)
    {
        return *(char**)((byte*)rule + 12);
    }

    internal unsafe static char* GetRuleString16(BackupRule* rule)
    {
        return *(char**)((byte*)rule + 16);
    }

    internal unsafe static char* GetRuleString20(BackupRule* rule)
    {
        return *(char**)((byte*)rule + 20);
    }

    internal unsafe static char* GetRuleDestination(BackupRule* rule)
    {
        return *(char**)((byte*)rule + 24);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetRuleFlag28(BackupRule* rule)
    {
        return *((byte*)rule + 28) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetRuleFlag29(BackupRule* rule)
    {
        return *((byte*)rule + 29) != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetRuleFlag30(BackupRule* rule)
    {
        return *((byte*)rule + 30) != 0;
    }

    internal unsafe static CategoryFlags GetRuleCategories(BackupRule* rule)
    {
        return (CategoryFlags)(*(int*)((byte*)rule + 36));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetRuleFlag40(BackupRule* rule)
    {
        return *((byte*)rule + 40) != 0;
    }

    /// <summary>
    /// Reads the byte at offset 31, and any nonzero value counts as enabled; SetRuleEnabled writes
    /// the same byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsRuleEnabled(BackupRule* rule)
    {
        return *((byte*)rule + 31) != 0;
    }

    internal unsafe static void SetRuleEnabled(BackupRule* rule, [MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        *(bool*)((byte*)rule + 31) = enabled;
    }

    /// <summary>
    /// Ignores rule and returns true when Attributes carries any of Hidden, System, ReparsePoint or
    /// Temporary; Archive plus Hidden gives true, Archive alone gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasSpecialAttributes(BackupRule* rule, FileAttributes Attributes)
    {
        if ((Attributes & FileAttributes.Hidden) == FileAttributes.None && (Attributes & FileAttributes.System) == FileAttributes.None && (Attributes & FileAttributes.ReparsePoint) == FileAttributes.None && (Attributes & FileAttributes.Temporary) == FileAttributes.None)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Starts from AccessDenied, which is returned whenever the rule's destination at offset 24
    /// differs from destination under a case-insensitive comparison; only a match hands the call on
    /// to bub.
    /// </summary>
    internal unsafe static WorkflowResult ApplyRuleToDestination(BackupRule* rule, CAtlString* sourcePath, CAtlString* sourceFile, FileAttributes Attributes, CAtlString* destination)
    {
        WorkflowResult workFlowResult = WorkflowResult.AccessDenied;
        char* ptr = *(char**)destination;
        // A null destination pointer goes to AtlThrow before the comparison reads it.
        if (ptr == null)
        {
            AtlThrow(-2147467259);
        }
        if (_wcsicmp(*(char**)((byte*)rule + 24), ptr) == 0)
        {
            workFlowResult = bub(rule, sourcePath, sourceFile, Attributes);
        }
        return workFlowResult;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsFileBlacklisted(BackupRule* rule, CAtlString* sourcePath, CAtlString* sourceFile, FileAttributes Attributes)
    {
        char* ptr = *(char**)sourceFile;
        char* ptr2 = *(char**)sourcePath;
        // Path and file are joined directly with no separator added, so a path "C:\Data\" and a
        // file "a.txt" give "C:\Data\a.txt".
        string fileToCheck = string.Format("{0}{1}", new string(ptr2), new string(ptr));
        return FileFolderBlacklist.Singleton.IsBlacklisted(fileToCheck, (int)Attributes);
    }

    internal unsafe static void SetRuleFlag28(BackupRule* rule, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((byte*)rule + 28) = value;
    }

    internal unsafe static void SetRuleFlag29(BackupRule* rule, [MarshalAs(UnmanagedType.U1)] bool value)
    {
        *(bool*)((byte*)rule + 29) = value;
    }

    [SpecialName]
    internal unsafe static CAtlString* CopyConstructString(CAtlString* str, CAtlString* strSrc)
    {
        // The reference-counted string header sits 16 bytes before the character pointer; bva
        // receives that header, and the address 16 bytes past the header it returns becomes the
        // new string's pointer.
        CStringData* data = bva((CStringData*)(*(byte**)strSrc - 16));
        *(byte**)str = (byte*)data + 16;
        return str;
    }

    internal unsafe static CAtlString* AssignString(CAtlString* str, CAtlString* strSrc)
    {
        bjk((CSimpleString*)str, (CSimpleString*)strSrc);
        return str;
    }

    /// <summary>
    /// A null psz goes to AtlThrow before _wcsicmp reads it, while CollateNoCase below passes psz
    /// straight to _wcsicoll with no such check.
    /// </summary>
    internal unsafe static int CompareNoCase(CAtlString* str, char* psz)
    {
        if (psz == null)
        {
            AtlThrow(-2147467259);
        }
        return _wcsicmp(*(char**)str, psz);
    }

    internal unsafe static int CollateNoCase(CAtlString* str, char* psz)
    {
        return _wcsicoll(*(char**)str, psz);
    }

    internal unsafe static int ReverseFind(CAtlString* str, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        char* text = *(char**)str;
        char* found = wcsrchr(text, ch);
        if (found == null)
        {
            return -1;
        }
        // The pointer difference is a char index: searching "a\b\c" for '\' finds the last
        // backslash and returns 3, and no match returns -1.
        return (int)(found - text);
    }

    internal unsafe static gn* GetFirstNode(gm* map)
    {
        return *(gn**)map;
    }

    [SpecialName]
    internal unsafe static CSimpleString* CopyConstructSimpleString(CSimpleString* str, CSimpleString* strSrc)
    {
        CStringData* data = bva((CStringData*)(*(byte**)strSrc - 16));
        *(byte**)str = (byte*)data + 16;
        return str;
    }

    internal unsafe static int StringCompareNoCase(char* pszA, char* pszB)
    {
        return _wcsicmp(pszA, pszB);
    }

    internal unsafe static int StringCollateNoCase(char* pszA, char* pszB)
    {
        return _wcsicoll(pszA, pszB);
    }

    internal unsafe static char* StringFindNoCase(char* pszBlock, char* pszMatch)
    {
        // Matches by .NET invariant-culture ignore-case rules rather than _wcsicmp, then turns the
        // managed index back into a pointer into pszBlock; both count UTF-16 units, so searching
        // "Backup" for "UP" gives index 4 and returns pszBlock + 4.
        int index = new string(pszBlock).IndexOf(new string(pszMatch), StringComparison.InvariantCultureIgnoreCase);
        if (-1 != index)
        {
            return pszBlock + index;
        }
        return null;
    }

    internal unsafe static char* StringFindLastChar(char* psz, [MarshalAs(UnmanagedType.U2)] char ch)
    {
        return wcsrchr(psz, ch);
    }

    internal unsafe static int StringSpanIncluding(char* pszBlock, char* pszSet)
    {
        // wcsspn counts leading chars that are in pszSet, so "  abc" with set " " gives 2; the
        // size_t result is narrowed to int.
        return (int)wcsspn(pszBlock, pszSet);
    }

    internal unsafe static int StringSpanExcluding(char* pszBlock, char* pszSet)
    {
        // wcscspn counts leading chars not in pszSet, so "abc\def" with set "\" gives 3.
        return (int)wcscspn(pszBlock, pszSet);
    }

    internal unsafe static CAtlString* ConstructString(CAtlString* str, char* pch, int nLength, IAtlStringMgr* pStringMgr)
    {
        bmn((CSimpleString*)str, pch, nLength, pStringMgr);
        return str;
    }

    /// <summary>
    /// Zeroes five ints and stores nBlockSize at offset 20; the other helpers read the head
    /// position at 0, the count at 8, the block chain at 12 and the free node list at 16.
    /// </summary>
    internal unsafe static StringList* ConstructStringList(StringList* list, uint nBlockSize)
    {
        *(int*)list = 0;
        *(int*)((byte*)list + 4) = 0;
        *(int*)((byte*)list + 8) = 0;
        *(int*)((byte*)list + 12) = 0;
        *(int*)((byte*)list + 16) = 0;
        *(int*)((byte*)list + 20) = (int)nBlockSize;
        return list;
    }

    internal unsafe static uint GetStringListCount(StringList* list)
    {
        return *(uint*)((byte*)list + 8);
    }

    internal unsafe static __POSITION* GetStringListHeadPosition(StringList* list)
    {
        return *(__POSITION**)list;
    }

    /// <summary>
    /// The first field of a node is its next link and the element string starts at offset 8. A null
    /// position is passed to AtlThrow before it is dereferenced.
    /// </summary>
    internal unsafe static CAtlString* GetStringListNext(StringList* list, __POSITION** pos)
    {
        StringList.CNode* node = (StringList.CNode*)*pos;
        if (node == null)
        {
            AtlThrow(-2147467259);
        }
        *pos = *(__POSITION**)node;
        return (CAtlString*)((byte*)node + 8);
    }

    internal unsafe static void DestroyStringList(StringList* list)
    {
        // Only empties the list through RemoveAllFromStringList; the list header itself is not
        // freed here.
        RemoveAllFromStringList(list);
    }

    internal static int AddOrThrow(int tLeft, int tRight)
    {
        int result = 0;
        // The sum must fit in an int. For example, 2147483600 + 100 goes to AtlThrow instead of
        // wrapping.
        if (int.MaxValue - tLeft >= tRight)
        {
            result = tLeft + tRight;
        }
        else
        {
            AtlThrow(-2147024362);
        }
        return result;
    }

    internal unsafe static int GetFormattedLength(char* pszFormat, sbyte* args)
    {
        return _vscwprintf(pszFormat, args);
    }

    internal unsafe static int FormatToBuffer(char* pszBuffer, uint nLength, char* pszFormat, sbyte* args)
    {
        return vswprintf_s(pszBuffer, nLength, pszFormat, args);
    }

    internal unsafe static int TryAddInt(int* ptResult, int tLeft, int tRight)
    {
        int result;
        // Same bound as AddOrThrow, but overflow comes back as the return code and *ptResult is
        // left untouched, so callers must check the result before reading it.
        if (int.MaxValue - tLeft < tRight)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }

    internal unsafe static StringList.CNode* ConstructStringListNode(StringList.CNode* node, char* element)
    {
        // Builds the element string in place at offset 8; the node's link field at offset 0 is not
        // touched here.
        ConstructStringFromPsz((CAtlString*)((byte*)node + 8), element);
        return node;
    }

    internal unsafe static void GrowStringListFreeNodes(StringList* list)
    {
        // Nothing is allocated while the free list at offset 16 still holds nodes.
        if (*(int*)((byte*)list + 16) == 0)
        {
            // Each block holds the block-size count of 12-byte nodes; a null block means the size
            // overflowed or malloc failed, and goes to AtlThrow.
            CAtlPlex* block = CreatePlex((CAtlPlex**)((byte*)list + 12), *(uint*)((byte*)list + 20), 12U);
            if (block == null)
            {
                AtlThrow(-2147024882);
            }
            uint blockSize = *(uint*)((byte*)list + 20);
            // Starts at the last node after the 4-byte block link: with a block size of 10 the
            // nodes sit at block+4 through block+112, and 10*12-8 lands on block+112.
            StringList.CNode* node = (StringList.CNode*)((byte*)block + (int)(blockSize * 12U) - 8);
            // Walking down by 12 and pushing each node onto the free list leaves the
            // lowest-addressed node, block+4, at the head.
            for (int index = (int)blockSize - 1; index >= 0; index--)
            {
                *(StringList.CNode**)node = *(StringList.CNode**)((byte*)list + 16);
                *(StringList.CNode**)((byte*)list + 16) = node;
                node = (StringList.CNode*)((byte*)node - 12);
            }
        }
    }

    /// <summary>
    /// Element storage starts after the 4-byte link that CreatePlex writes at the start of the
    /// block.
    /// </summary>
    internal unsafe static void* GetPlexData(CAtlPlex* plex)
    {
        return (byte*)plex + 4;
    }

    internal unsafe static int TryAddUInt(uint* ptResult, uint tLeft, uint tRight)
    {
        int result;
        // Unsigned form of TryAddInt: 4294967290 + 10 returns the error code and leaves *ptResult
        // unchanged.
        if (uint.MaxValue - tLeft < tRight)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }

    internal unsafe static CAtlPlex* CreatePlex(CAtlPlex** head, uint nMax, uint cbElement)
    {
        // The product is formed in 64 bits, so nMax 400000000 with cbElement 12 (4800000000) is
        // rejected instead of wrapping.
        ulong size = (ulong)nMax * (ulong)cbElement;
        if (size <= uint.MaxValue)
        {
            uint bytes = (uint)size;
            if (uint.MaxValue - bytes >= 4U)
            {
                // The extra 4 bytes hold the link to the previous block; for nMax 10 and cbElement
                // 12 this allocates 124 bytes.
                bytes += 4U;
                CAtlPlex* plex = (CAtlPlex*)malloc(bytes);
                if (plex == null)
                {
                    return null;
                }
                *(CAtlPlex**)plex = *head;
                *head = plex;
                return plex;
            }
        }
        // Size overflow and malloc failure both return null; the caller decides what to do with
        // it.
        return null;
    }

    internal unsafe static void delete(void* pointer, void* place)
    {
    }

    /// <summary>
    /// Placement form: returns _Where without allocating, and the matching delete above does
    /// nothing.
    /// </summary>
    internal unsafe static void* @new(uint size, void* _Where)
    {
        return _Where;
    }

    internal unsafe static void FreePlexChain(CAtlPlex* plex)
    {
        // Each block's link is read before the block is freed, because the link lives inside that
        // block; a null plex frees nothing.
        CAtlPlex* current = plex;
        while (current != null)
        {
            CAtlPlex* next = *(CAtlPlex**)current;
            free(current);
            current = next;
        }
    }

    internal unsafe static void AddRefStringData(CStringData* data)
    {
        // The string data's reference count is the int at offset 12, and it is incremented
        // atomically.
        Interlocked.Increment(ref *(int*)((byte*)data + 12));
    }

    internal unsafe static int GetSafeStringLength(char* psz, uint sizeInXChar)
    {
        // A null psz yields 0; otherwise wcsnlen stops at the terminator or at sizeInXChar,
        // whichever comes first.
        if (psz == null)
        {
            return 0;
        }
        return (int)wcsnlen(psz, sizeInXChar);
    }

    internal unsafe static int IsStringPresent(char* psz, uint nMaxLength)
    {
        int result;
        // Returns 1 for any non-null psz and 0 for null, without reading any characters.
        if (psz != null)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    internal unsafe static uint AddRefBstrData(_bstr_t.Data_t* data)
    {
        // The BSTR data's count is the int at offset 8; the value returned is read back after the
        // atomic increment.
        int* refCount = (int*)((byte*)data + 8);
        Interlocked.Increment(ref *refCount);
        return (uint)(*refCount);
    }

    internal unsafe static void AddRefBstr(_bstr_t* bstr)
    {
        byte* data = *(byte**)bstr;
        // A null data pointer is left alone, so an empty _bstr_t can be passed.
        if (data != null)
        {
            Interlocked.Increment(ref *(int*)(data + 8));
        }
    }

    [SpecialName]
    internal unsafe static _bstr_t* CopyConstructBstr(_bstr_t* bstr, _bstr_t* s)
    {
        // The copy shares the source's data block instead of duplicating it: a shared block's
        // count rises by one, and an empty source leaves both empty.
        byte* data = *(byte**)s;
        *(byte**)bstr = data;
        if (data != null)
        {
            Interlocked.Increment(ref *(int*)(data + 8));
        }
        return bstr;
    }

    internal unsafe static void RegisterExitHandler1()
    {
        // Registers bwe with _atexit_m; the four methods below do the same for bwg, bwi, bwk and
        // bwm.
        _atexit_m(&bwe);
    }

    internal unsafe static void RegisterExitHandler2()
    {
        _atexit_m(&bwg);
    }

    internal unsafe static void RegisterExitHandler3()
    {
        _atexit_m(&bwi);
    }

    internal unsafe static void RegisterExitHandler4()
    {
        _atexit_m(&bwk);
    }

    internal unsafe static void RegisterExitHandler5()
    {
        _atexit_m(&bwm);
    }

    internal unsafe static void* DeleteRule(BackupRule* rule, uint flags)
    {
        DestructRule(rule);
        // Bit 0 of flags decides whether the rule's own memory is released. The cleanup in DestructRule
        // always runs first.
        if ((flags & 1U) != 0)
        {
            delete(rule);
        }
        return rule;
    }

    internal unsafe static BackupRule* CopyConstructRule(BackupRule* rule, BackupRule* source)
    {
        *(long*)rule = *(long*)source;
        bjk((CSimpleString*)((byte*)rule + 8), (CSimpleString*)((byte*)source + 8));
        bjk((CSimpleString*)((byte*)rule + 12), (CSimpleString*)((byte*)source + 12));
        bjk((CSimpleString*)((byte*)rule + 16), (CSimpleString*)((byte*)source + 16));
        bjk((CSimpleString*)((byte*)rule + 20), (CSimpleString*)((byte*)source + 20));
        bjk((CSimpleString*)((byte*)rule + 24), (CSimpleString*)((byte*)source + 24));
        *((byte*)rule + 28) = *((byte*)source + 28);
        *((byte*)rule + 29) = *((byte*)source + 29);
        *((byte*)rule + 30) = *((byte*)source + 30);
        *((byte*)rule + 31) = *((byte*)source + 31);
        *((byte*)rule + 32) = *((byte*)source + 32);
        *(int*)((byte*)rule + 36) = *(int*)((byte*)source + 36);
        *((byte*)rule + 40) = *((byte*)source + 40);
        return rule;
    }

    internal unsafe static void ReleaseRules(BackupRules* rules)
    {
        // The three FifthMap headers lie 48 bytes apart, which is the span of the map header
        // fields written by the map constructors below.
        RemoveAllFromFifthMap((FifthMap*)((byte*)rules + 188));
        RemoveAllFromFifthMap((FifthMap*)((byte*)rules + 236));
        RemoveAllFromFifthMap((FifthMap*)((byte*)rules + 284));
        // The event handle is the first field of rules, and it is signaled only after all three
        // maps have been emptied.
        SetEvent(*(void**)rules);
        bxj();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasRules(BackupRules* rules)
    {
        // Reads the int 4 bytes into the first FifthMap at offset 188, so the answer depends on
        // that field alone.
        return *(int*)((byte*)rules + 192) != 0;
    }

    internal unsafe static WorkflowResult DeleteDestinationRules(BackupRules* rules, CAtlString* destination)
    {
        // Failed is replaced only once the database call returns; if the call throws, Unlock still
        // runs in finally and the exception propagates without reaching bxk.
        WorkflowResult workFlowResult = WorkflowResult.Failed;
        BackupRulesDB backupRulesDB = BackupRulesDB.Lock();
        try
        {
            backupRulesDB.DeleteDestinationRules(destination);
            workFlowResult = WorkflowResult.Success;
        }
        finally
        {
            BackupRulesDB.Unlock(backupRulesDB);
        }
        bxk();
        return workFlowResult;
    }

    internal unsafe static WorkflowResult StopAllBackupsToDestination(BackupRules* rules, CAtlString* destination)
    {
        // Success is the only value this method returns; failures surface only as exceptions,
        // after the lock is released.
        BackupRulesDB backupRulesDB = BackupRulesDB.Lock();
        try
        {
            backupRulesDB.StopAllBackupsToDestination(destination);
        }
        finally
        {
            BackupRulesDB.Unlock(backupRulesDB);
        }
        bxk();
        char* ptr = *(char**)destination;
        // The log line is written only after the lock is released and bxk has run.
        global::MIVIRIO.EventLogger.Singleton.LogInformation("BackupRules::StopAllBackupsToDestination", string.Format("Stopped all backups to {0}", new string(ptr)));
        return WorkflowResult.Success;
    }

    internal unsafe static CAtlString* ConstructStringFromPsz(CAtlString* str, char* pszSrc)
    {
        // The length comes from scanning to the terminator, so "abc" gives 3; a null pszSrc
        // reaches buh with length 0.
        int length = 0;
        if (pszSrc != null)
        {
            char* end = pszSrc;
            while (*end != '\0')
            {
                end++;
            }
            length = (int)(end - pszSrc);
        }
        buh((CSimpleString*)str, pszSrc, length);
        return str;
    }

    internal unsafe static int CompareStringNoCase(CAtlString* str, char* psz)
    {
        // Same as CompareNoCase, including the AtlThrow on a null psz.
        if (psz == null)
        {
            AtlThrow(-2147467259);
        }
        return _wcsicmp(*(char**)str, psz);
    }

    internal unsafe static gu* ConstructGcRoot(gu* root, string t)
    {
        *(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(t));
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void FreeGcRoot(gu* root)
    {
        // Frees the handle and zeroes the stored value; freeing it again, or reading through
        // GetGcRootString afterwards, makes GCHandle.FromIntPtr throw because the value is zero.
        GCHandle.FromIntPtr(*(IntPtr*)root).Free();
        *(IntPtr*)root = IntPtr.Zero;
    }

    [SecuritySafeCritical]
    internal unsafe static string GetGcRootString(gu* root)
    {
        GCHandle gchandle = GCHandle.FromIntPtr(*(IntPtr*)root);
        return (string)gchandle.Target;
    }

    internal unsafe static CSimpleString* ConstructSimpleStringFromPsz(CSimpleString* str, char* pszSrc)
    {
        // Same scan and null handling as ConstructStringFromPsz, applied to a CSimpleString;
        // SetSimpleString below repeats it.
        int length = 0;
        if (pszSrc != null)
        {
            char* end = pszSrc;
            while (*end != '\0')
            {
                end++;
            }
            length = (int)(end - pszSrc);
        }
        buh(str, pszSrc, length);
        return str;
    }

    internal unsafe static int CompareNoCaseRaw(char* pszA, char* pszB)
    {
        return _wcsicmp(pszA, pszB);
    }

    internal unsafe static void SetSimpleString(CSimpleString* str, char* pszSrc)
    {
        int length = 0;
        if (pszSrc != null)
        {
            char* end = pszSrc;
            while (*end != '\0')
            {
                end++;
            }
            length = (int)(end - pszSrc);
        }
        buh(str, pszSrc, length);
    }

    /// <summary>
    /// Header layout: bin count at 8, the three load factors at 12 to 20, the high and low element
    /// thresholds at 24 and 28, and the block size at 36, with the remaining ints zeroed.
    /// </summary>
    internal unsafe static FirstMap* ConstructFirstMap(FirstMap* map, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
    {
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
        *(int*)((byte*)map + 8) = (int)nBins;
        *(int*)((byte*)map + 32) = 0;
        *(int*)((byte*)map + 36) = (int)nBlockSize;
        *(int*)((byte*)map + 40) = 0;
        *(int*)((byte*)map + 44) = 0;
        *(float*)((byte*)map + 12) = fOptimalLoad;
        *(float*)((byte*)map + 16) = fLoThreshold;
        *(float*)((byte*)map + 20) = fHiThreshold;
        float bins = (float)nBins;
        *(uint*)((byte*)map + 24) = (uint)((double)bins * (double)fHiThreshold);
        uint loThreshold = (uint)((double)bins * (double)fLoThreshold);
        *(uint*)((byte*)map + 28) = loThreshold;
        // Low thresholds under 17 are stored as 0: with nBins 17, fLoThreshold 0.75 and
        // fHiThreshold 2.25, the high count is 38 (38.25 truncated) and the low count of 12
        // becomes 0.
        if (loThreshold < 17U)
        {
            *(uint*)((byte*)map + 28) = 0;
        }
        return map;
    }

    internal unsafe static FirstMap.CPair* GetNextFirstMapPair(FirstMap* map, __POSITION** pos)
    {
        // Returns the node *pos points at and moves *pos on with FindNextFirstMapNode; the node is
        // returned as the pair, so the pair data starts at the node's first byte. Unlike the list
        // iterators, a null *pos is not checked.
        FirstMap.CNode* node = (FirstMap.CNode*)*pos;
        *pos = FindNextFirstMapNode(map, node);
        return (FirstMap.CPair*)node;
    }

    /// <summary>
    /// Built exactly like ConstructFirstMap, including the rule that low thresholds under 17 become
    /// 0.
    /// </summary>
    internal unsafe static SecondMap* ConstructSecondMap(SecondMap* map, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
    {
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
        *(int*)((byte*)map + 8) = (int)nBins;
        *(int*)((byte*)map + 32) = 0;
        *(int*)((byte*)map + 36) = (int)nBlockSize;
        *(int*)((byte*)map + 40) = 0;
        *(int*)((byte*)map + 44) = 0;
        *(float*)((byte*)map + 12) = fOptimalLoad;
        *(float*)((byte*)map + 16) = fLoThreshold;
        *(float*)((byte*)map + 20) = fHiThreshold;
        float bins = (float)nBins;
        *(uint*)((byte*)map + 24) = (uint)((double)bins * (double)fHiThreshold);
        uint loThreshold = (uint)((double)bins * (double)fLoThreshold);
        *(uint*)((byte*)map + 28) = loThreshold;
        if (loThreshold < 17U)
        {
            *(uint*)((byte*)map + 28) = 0;
        }
        return map;
    }

    internal unsafe static SecondMap.CPair* GetNextSecondMapPair(SecondMap* map, __POSITION** pos)
    {
        // Same stepping as GetNextFirstMapPair, using FindNextSecondMapNode, with no null check.
        SecondMap.CNode* node = (SecondMap.CNode*)*pos;
        *pos = FindNextSecondMapNode(map, node);
        return (SecondMap.CPair*)node;
    }

    /// <summary>
    /// Built exactly like ConstructFirstMap, including the rule that low thresholds under 17 become
    /// 0.
    /// </summary>
    internal unsafe static ThirdMap* ConstructThirdMap(ThirdMap* map, uint nBins, float fOptimalLoad, float fLoThreshold, float fHiThreshold, uint nBlockSize)
    {
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
        *(int*)((byte*)map + 8) = (int)nBins;
        *(int*)((byte*)map + 32) = 0;
        *(int*)((byte*)map + 36) = (int)nBlockSize;
        *(int*)((byte*)map + 40) = 0;
        *(int*)((byte*)map + 44) = 0;
        *(float*)((byte*)map + 12) = fOptimalLoad;
        *(float*)((byte*)map + 16) = fLoThreshold;
        *(float*)((byte*)map + 20) = fHiThreshold;
        float bins = (float)nBins;
        *(uint*)((byte*)map + 24) = (uint)((double)bins * (double)fHiThreshold);
        uint loThreshold = (uint)((double)bins * (double)fLoThreshold);
        *(uint*)((byte*)map + 28) = loThreshold;
        if (loThreshold < 17U)
        {
            *(uint*)((byte*)map + 28) = 0;
        }
        return map;
    }

    internal unsafe static ThirdMap.CPair* GetNextThirdMapPair(ThirdMap* map, __POSITION** pos)
    {
        // Same stepping as GetNextFirstMapPair, using FindNextThirdMapNode, with no null check.
        ThirdMap.CNode* node = (ThirdMap.CNode*)*pos;
        *pos = FindNextThirdMapNode(map, node);
        return (ThirdMap.CPair*)node;
    }

    /// <summary>
    /// Same header layout as ConstructStringList: count at 8, block chain at 12, free list at 16
    /// and block size at 20.
    /// </summary>
    internal unsafe static PointerList* ConstructPointerList(PointerList* list, uint nBlockSize)
    {
        *(int*)list = 0;
        *(int*)((byte*)list + 4) = 0;
        *(int*)((byte*)list + 8) = 0;
        *(int*)((byte*)list + 12) = 0;
        *(int*)((byte*)list + 16) = 0;
        *(int*)((byte*)list + 20) = (int)nBlockSize;
        return list;
    }

    internal unsafe static __POSITION* GetPointerListHeadPosition(PointerList* list)
    {
        return *(__POSITION**)list;
    }

    internal unsafe static void** GetPointerListNext(PointerList* list, __POSITION** pos)
    {
        // Same walk as GetStringListNext: the node's first field is the next position, the element
        // sits at offset 8, and a null position goes to AtlThrow.
        PointerList.CNode* node = (PointerList.CNode*)*pos;
        if (node == null)
        {
            AtlThrow(-2147467259);
        }
        *pos = *(__POSITION**)node;
        return (void**)((byte*)node + 8);
    }
}

/*
 * Provides static helpers that work on native MFC, ATL, COM and grid objects through raw pointers,
 * reading and writing their fields at fixed byte offsets and storing pointers as 4-byte ints. One
 * group copies, moves, attaches and detaches handle-holding wrappers (handles, registry keys,
 * BSTRs, variants), zeroing the source field when ownership moves. Another group turns grid
 * command Execute calls into editor-grid calls by stepping back from the embedded grid core to its
 * enclosing CMethodEditorGrid. The dialog-page helpers bind control IDs to page fields with DDX
 * calls and drive combo boxes and buttons by sending messages to the window handle each wrapper
 * holds 32 bytes in. They also show, enable or range-limit per-channel controls based on combo
 * selections.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Copies the two 4-byte fields of the selection data and returns target, so calls can be
    /// chained like an assignment operator.
    /// </summary>
    internal unsafe static CGXBCurrencyEdit.tagSelData* AssignSelData(CGXBCurrencyEdit.tagSelData* target, CGXBCurrencyEdit.tagSelData* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((nint)target + 4) = *(int*)((nint)source + 4);
        return target;
    }

    /// <summary>
    /// Returns target without copying anything from source.
    /// </summary>
    internal unsafe static std._Container_base_aux* AssignContainerBaseAux(std._Container_base_aux* target, std._Container_base_aux* source)
    {
        return target;
    }

    /// <summary>
    /// Accepts every row for every id and grid.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool EditorGridAcceptsRow(CMethodEditorGrid* grid, uint id, uint nRow)
    {
        return true;
    }

    internal unsafe static void EditorGridEmptyHandlerA(CMethodEditorGrid* grid)
    {
    }

    internal unsafe static void EditorGridEmptyHandlerB(CMethodEditorGrid* grid)
    {
    }

    /// <summary>
    /// Moves ownership of the handle. The value is read from source, then source is zeroed before
    /// target receives it, so afterwards only target holds the handle.
    /// </summary>
    internal unsafe static ATL.CHandle* MoveConstructHandle(ATL.CHandle* target, ATL.CHandle* source)
    {
        *(int*)target = 0;
        void* value = (void*)(*(int*)source);
        *(int*)source = 0;
        *(int*)target = (int)value;
        return target;
    }

    /// <summary>
    /// Overwrites the stored handle with value without reading or releasing whatever was stored
    /// before.
    /// </summary>
    internal unsafe static void AttachHandle(ATL.CHandle* handle, void* value)
    {
        *(int*)handle = (int)value;
    }

    /// <summary>
    /// Returns the stored handle and zeroes the field, so the wrapper no longer refers to it and
    /// the caller becomes its holder.
    /// </summary>
    internal unsafe static void* DetachHandle(ATL.CHandle* handle)
    {
        void* value = (void*)(*(int*)handle);
        *(int*)handle = 0;
        return value;
    }

    /// <summary>
    /// Returns factories unchanged; no fields are initialized.
    /// </summary>
    internal unsafe static ATL.CAtlReleaseManagedClassFactories* InitReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* factories)
    {
        return factories;
    }

    /// <summary>
    /// Passes the address of bjw to _atexit_m.
    /// </summary>
    internal unsafe static void RegisterStaticCleanup1()
    {
        _atexit_m(&bjw);
    }

    /// <summary>
    /// Moves the registry key handle from key to target. The offset-4 field is copied first, but
    /// the last step resets it to 0, so target ends up with the handle and 0 at offset 4. Key ends
    /// up with 0 in both fields.
    /// </summary>
    internal unsafe static ATL.CRegKey* MoveConstructRegKey(ATL.CRegKey* target, ATL.CRegKey* key)
    {
        *(int*)target = 0;
        *(int*)((nint)target + 4) = *(int*)((nint)key + 4);
        HKEY__* value = (HKEY__*)(*(int*)key);
        *(int*)key = 0;
        *(int*)((nint)key + 4) = 0;
        *(int*)target = (int)value;
        *(int*)((nint)target + 4) = 0;
        return target;
    }

    /// <summary>
    /// Returns the key handle and zeroes both 4-byte fields, so the wrapper is left empty and the
    /// caller takes over the handle.
    /// </summary>
    internal unsafe static HKEY__* DetachRegKey(ATL.CRegKey* regKey)
    {
        HKEY__* value = (HKEY__*)(*(int*)regKey);
        *(int*)regKey = 0;
        *(int*)((nint)regKey + 4) = 0;
        return value;
    }

    /// <summary>
    /// Stores hKey and zeroes the second field without releasing any handle held before.
    /// </summary>
    internal unsafe static void AttachRegKey(ATL.CRegKey* regKey, HKEY__* hKey)
    {
        *(int*)regKey = (int)hKey;
        *(int*)((nint)regKey + 4) = 0;
    }

    /// <summary>
    /// Negative HRESULTs are failures. Zero and positive success codes, such as 1, pass through
    /// with no call.
    /// </summary>
    internal static void CheckComError(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    /// <summary>
    /// Shares rather than duplicates the string. Target gets the same data pointer, and the
    /// reference count 8 bytes into that data block is raised atomically. A null data pointer is
    /// copied as null with no increment.
    /// </summary>
    internal unsafe static _bstr_t* CopyConstructBstr(_bstr_t* target, _bstr_t* source)
    {
        *(int*)target = *(int*)source;
        if (*(int*)target != 0)
        {
            InterlockedIncrement(*(int*)target + 8);
        }
        return target;
    }

    /// <summary>
    /// Raises the shared data block's reference count 8 bytes in, but only when the wrapper holds
    /// data.
    /// </summary>
    internal unsafe static void AddRefBstr(_bstr_t* bstr)
    {
        if (*(int*)bstr != 0)
        {
            InterlockedIncrement(*(int*)bstr + 8);
        }
    }

    /// <summary>
    /// Returns the count by reading it again after the atomic increment, not by using
    /// InterlockedIncrement's own return value.
    /// </summary>
    internal unsafe static uint AddRefBstrData(_bstr_t.Data_t* data)
    {
        InterlockedIncrement((int*)((nint)data + 8));
        return (uint)(*(int*)((nint)data + 8));
    }

    /// <summary>
    /// VariantInit must come first because VariantCopy clears its destination before copying, and
    /// target may hold uninitialized memory.
    /// </summary>
    internal unsafe static _variant_t* CopyConstructVariant(_variant_t* target, _variant_t* varSrc)
    {
        VariantInit((tagVARIANT*)target);
        int hr = VariantCopy((tagVARIANT*)target, (tagVARIANT*)varSrc);
        // On a negative HRESULT, target stays in its initialized state and the code is passed to
        // _com_issue_error.
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
        return target;
    }

    /// <summary>
    /// Each command's GetRuntimeClass helper returns GXCommandGetThisClass, so all seven command
    /// types report the same runtime class.
    /// </summary>
    internal unsafe static CRuntimeClass* ClearTableCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    /// <summary>
    /// Each Execute helper in this run follows the same pattern. It receives the grid core,
    /// recovers the enclosing editor grid, and passes ctType and the command to the matching
    /// EditorGrid method.
    /// </summary>
    internal unsafe static int ClearTableCmdExecute(CClearTableCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        // Subtracting 84 reverses the offset used in EditorGridOnClickedRowCol. The null check
        // keeps a null core null instead of turning it into the address -84.
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridClearTable((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* CopyTableCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int CopyTableCmdExecute(CCopyTableCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridCopyTable((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* PasteTableCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int PasteTableCmdExecute(CPasteTableCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridPasteTable((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* DeleteRowCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int DeleteRowCmdExecute(CDeleteRowCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridDeleteRow((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* AppendRowCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int AppendRowCmdExecute(CAppendRowCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridAppendRow((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* InsertRowCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int InsertRowCmdExecute(CInsertRowCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridInsertRow((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* CutRowCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int CutRowCmdExecute(CCutRowCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridCutRow((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static CRuntimeClass* PasteRowCmdGetRuntimeClass()
    {
        return GXCommandGetThisClass();
    }

    internal unsafe static int PasteRowCmdExecute(CPasteRowCmd* command, CGXGridCore* pGrid, GXCmdType ctType)
    {
        nint editorGrid;
        if (pGrid != null)
        {
            editorGrid = (nint)pGrid - 84;
        }
        else
        {
            editorGrid = 0;
        }
        return EditorGridPasteRow((CMethodEditorGrid*)editorGrid, ctType, command);
    }

    internal unsafe static void InsertRowCmdDestruct(CInsertRowCmd* command)
    {
        GXCommandDestruct((CGXCommand*)command);
    }

    internal unsafe static void AppendRowCmdDestruct(CAppendRowCmd* command)
    {
        GXCommandDestruct((CGXCommand*)command);
    }

    /// <summary>
    /// Checks an edited cell value as a plain decimal number. This modifies newValue in place:
    /// trailing whitespace is removed and each '.' is replaced with the locale decimal point, so
    /// the caller sees the normalized text.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ValidateNumericValue(CMethodEditorGrid* grid, ATL.CStringT* newValue)
    {
        sbyte* cursor;
        bool valid;
        sbyte decimalPoint;
        int separatorCount = 0;
        StringTrimRight(newValue);
        decimalPoint = LocaleDecimalPoint();
        StringReplace(newValue, 46, decimalPoint);
        cursor = StringGetPointer((ATL.CSimpleStringT*)newValue);
        // An empty string, including one that became empty after trimming, is rejected.
        if (*cursor == 0)
        {
            return false;
        }
        // Skips one leading '+' or '-'. A lone sign leaves an empty remainder, which passes with
        // zero separators.
        if (*cursor == 43 || *cursor == 45)
        {
            cursor = (sbyte*)((nint)cursor + 1);
        }
        while (*cursor != 0)
        {
            // Any character that is neither a digit '0'-'9' nor the locale decimal point rejects
            // the value. Leading spaces are not trimmed, so " 12" fails.
            if ((*cursor < 48 || *cursor > 57) && *cursor != decimalPoint)
            {
                return false;
            }
            if (*cursor == decimalPoint)
            {
                separatorCount++;
            }
            cursor = (sbyte*)((nint)cursor + 1);
        }
        // At most one decimal point is allowed. For example, "-12.5" passes with a count of 1,
        // while "1.2.3" counts 2 and fails.
        if (separatorCount <= 1)
        {
            valid = true;
        }
        else
        {
            valid = false;
        }
        return valid;
    }

    /// <summary>
    /// When bit 4 of flags is set, the click is not forwarded and 0 is returned. Otherwise the grid
    /// core handles the click and 1 is returned.
    /// </summary>
    internal unsafe static int EditorGridOnClickedRowCol(CMethodEditorGrid* grid, uint nRow, uint nCol, uint flags, CPoint point)
    {
        int result;
        if ((flags & 4U) != 0U)
        {
            result = 0;
        }
        else
        {
            // The grid core sits 84 bytes inside CMethodEditorGrid.
            GridCoreOnLButtonClickedRowCol((CGXGridCore*)((nint)grid + 84), nRow, nCol, flags, point);
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// True exactly when StringCompare returns 0 against str2's character buffer.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringEquals(ATL.CStringT* str1, ATL.CStringT* str2)
    {
        int equal;
        if (StringCompare(str1, StringGetPointer((ATL.CSimpleStringT*)str2)) == 0)
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        return equal != 0;
    }

    /// <summary>
    /// Same test as above, but compares against a raw character pointer.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringEquals(ATL.CStringT* str1, sbyte* psz2)
    {
        int equal;
        if (StringCompare(str1, psz2) == 0)
        {
            equal = 1;
        }
        else
        {
            equal = 0;
        }
        return equal != 0;
    }

    /// <summary>
    /// Uses the int 32 bytes into the wrapper as the window handle passed to EnableWindow, with 1
    /// to enable. DisableWnd passes 0.
    /// </summary>
    internal unsafe static void EnableWnd(CWnd* wnd)
    {
        EnableWindow(*(int*)((nint)wnd + 32), 1);
    }

    internal unsafe static void DisableWnd(CWnd* wnd)
    {
        EnableWindow(*(int*)((nint)wnd + 32), 0);
    }

    internal unsafe static void WndDoDataExchange(CWnd* wnd, CDataExchange* pDX)
    {
    }

    /// <summary>
    /// Reads the instance handle from the field 8 bytes into the module state.
    /// </summary>
    internal unsafe static HINSTANCE__* AfxGetInstanceHandle()
    {
        return (HINSTANCE__*)(*(int*)((nint)AfxGetModuleState() + 8));
    }

    /// <summary>
    /// Uses the menu handle stored 4 bytes into the CMenu wrapper and returns ModifyMenuA's result.
    /// </summary>
    internal unsafe static int ModifyMenuItem(CMenu* menu, uint nPosition, uint nFlags, uint nIDNewItem, sbyte* lpszNewItem)
    {
        return ModifyMenuA(*(int*)((nint)menu + 4), nPosition, nFlags, nIDNewItem, lpszNewItem);
    }

    /// <summary>
    /// Follows the pointer at offset 4 and returns the address 8 bytes into that node. No check is
    /// made for an empty list.
    /// </summary>
    internal unsafe static CObject** ObListGetHead(CObList* list)
    {
        return (CObject**)(*(int*)((nint)list + 4) + 8);
    }

    /// <summary>
    /// Returns 1 when the count field at offset 12 is zero, and 0 otherwise.
    /// </summary>
    internal unsafe static int ObListIsEmpty(CObList* list)
    {
        int empty;
        if (*(int*)((nint)list + 12) == 0)
        {
            empty = 1;
        }
        else
        {
            empty = 0;
        }
        return empty;
    }

    /// <summary>
    /// Valid indexes run from 0 to the count at offset 8 minus one. With a count of 3, index 3 or
    /// -1 goes to AfxThrowInvalidArgException. Index 2 returns the data pointer at offset 4 plus 8
    /// bytes.
    /// </summary>
    internal unsafe static uint* DWordArrayElementAt(CDWordArray* array, int nIndex)
    {
        if (nIndex < 0 || nIndex >= *(int*)((nint)array + 8))
        {
            AfxThrowInvalidArgException();
        }
        return (uint*)(*(int*)((nint)array + 4) + nIndex * 4);
    }

    /// <summary>
    /// Performs the same bounds check and address calculation as DWordArrayElementAt.
    /// </summary>
    internal unsafe static uint* DWordArrayItem(CDWordArray* array, int nIndex)
    {
        if (nIndex < 0 || nIndex >= *(int*)((nint)array + 8))
        {
            AfxThrowInvalidArgException();
        }
        return (uint*)(*(int*)((nint)array + 4) + nIndex * 4);
    }

    internal unsafe static void ObjectSerialize(CObject* obj, CArchive* ar)
    {
    }

    internal unsafe static void ObjectAssertValid(CObject* obj)
    {
    }

    internal unsafe static void ObjectDump(CObject* obj, CDumpContext* dc)
    {
    }

    /// <summary>
    /// Returns null for a null BSTR. Otherwise it allocates a new BSTR with the same byte length,
    /// which preserves embedded nulls and odd byte counts, and the caller owns the copy.
    /// </summary>
    internal unsafe static char* ComBstrCopy(ATL.CComBSTR* bstr)
    {
        int isNull;
        if (*(int*)bstr == 0)
        {
            isNull = 1;
        }
        else
        {
            isNull = 0;
        }
        char* copy;
        if (isNull != 0)
        {
            copy = null;
        }
        else if (*(int*)bstr != 0)
        {
            copy = SysAllocStringByteLen(*(int*)bstr, SysStringByteLen(*(int*)bstr));
        }
        else
        {
            copy = SysAllocStringByteLen(null, 0U);
        }
        return copy;
    }

    /// <summary>
    /// Skips all work when both wrappers already hold the same pointer, so self-assignment does not
    /// free the string it is about to copy. Two nulls are also treated as equal.
    /// </summary>
    internal unsafe static ATL.CComBSTR* ComBstrAssign(ATL.CComBSTR* target, ATL.CComBSTR* src)
    {
        if (*(int*)target != *(int*)src)
        {
            // Frees the old string before copying, so target's previous content is lost even if
            // the copy then fails.
            SysFreeString(*(int*)target);
            *(int*)target = (int)ComBstrCopy(src);
            int sourceIsNull;
            if (*(int*)src == 0)
            {
                sourceIsNull = 1;
            }
            else
            {
                sourceIsNull = 0;
            }
            // A null copy from a non-null source means allocation failed. ThrowHResult routes this
            // value to AfxThrowMemoryException. A null source producing a null copy is not an
            // error.
            if (sourceIsNull == 0)
            {
                int targetIsNull;
                if (*(int*)target == 0)
                {
                    targetIsNull = 1;
                }
                else
                {
                    targetIsNull = 0;
                }
                if (targetIsNull != 0)
                {
                    ThrowHResult(-2147024882);
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Returns the raw BSTR without copying, so target still owns it.
    /// </summary>
    internal unsafe static char* ComBstrGetPointer(ATL.CComBSTR* bstr)
    {
        return (char*)(*(int*)bstr);
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ComBstrIsNull(ATL.CComBSTR* bstr)
    {
        int isNull;
        if (*(int*)bstr == 0)
        {
            isNull = 1;
        }
        else
        {
            isNull = 0;
        }
        return isNull != 0;
    }

    /// <summary>
    /// Frees the string but leaves the freed pointer in the field.
    /// </summary>
    internal unsafe static void ComBstrFree(ATL.CComBSTR* bstr)
    {
        SysFreeString(*(int*)bstr);
    }

    /// <summary>
    /// Zeroes the pointer so the wrapper starts empty, and a later ComBstrFree or ComBstrAssign
    /// then sees null.
    /// </summary>
    internal unsafe static ATL.CComBSTR* ComBstrInit(ATL.CComBSTR* bstr)
    {
        *(int*)bstr = 0;
        return bstr;
    }

    internal static int _AfxInitManaged()
    {
        return 0;
    }

    /// <summary>
    /// Deletes the critical section and always reports 0.
    /// </summary>
    internal unsafe static int CriticalSectionTerm(ATL.CComCriticalSection* section)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return 0;
    }

    internal unsafe static void* AllocateObject(uint nSize)
    {
        return @new(nSize);
    }

    internal unsafe static void ObjectDestruct(CObject* obj)
    {
    }

    internal unsafe static CObject* ObjectConstruct(CObject* obj)
    {
        return obj;
    }

    internal unsafe static void FreeObject(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// Only this one HRESULT value becomes a memory exception. Every other value, including
    /// non-negative ones, goes to AfxThrowOleException.
    /// </summary>
    internal static void ThrowHResult(int hr)
    {
        if (hr == -2147024882)
        {
            AfxThrowMemoryException();
        }
        else
        {
            AfxThrowOleException(hr);
        }
    }

    /// <summary>
    /// Returns the message held in the std string 12 bytes into the exception object.
    /// RuntimeErrorWhat reads the same offset.
    /// </summary>
    internal unsafe static sbyte* LogicErrorWhat(std.logic_error* error)
    {
        return StdStringCStr((std.basic_string*)((nint)error + 12));
    }

    internal unsafe static sbyte* RuntimeErrorWhat(std.runtime_error* error)
    {
        return StdStringCStr((std.basic_string*)((nint)error + 12));
    }

    internal unsafe static void RegisterStaticCleanup2()
    {
        _atexit_m(&bqm);
    }

    /// <summary>
    /// Binds dialog IDs 380, 381 and 271 to the string fields at offsets 116, 120 and 124. Per the
    /// pDX direction, data moves either into those strings or out to the controls.
    /// </summary>
    internal unsafe static void AboutBoxDoDataExchange(CAboutBoxDlg* dialog, CDataExchange* pDX)
    {
        DDX_Text(pDX, 380, (ATL.CStringT*)((nint)dialog + 116));
        DDX_Text(pDX, 381, (ATL.CStringT*)((nint)dialog + 120));
        DDX_Text(pDX, 271, (ATL.CStringT*)((nint)dialog + 124));
    }

    internal unsafe static AFX_MSGMAP* AboutBoxGetMessageMap(CAboutBoxDlg* dialog)
    {
        return AboutBoxGetThisMessageMap();
    }

    /// <summary>
    /// The ID is narrowed to 16 bits, so a value above 65535 wraps. For example, 65541 becomes 5.
    /// </summary>
    internal unsafe static int CreateDialogFromId(CDialog* dialog, uint nIDTemplate, CWnd* pParentWnd)
    {
        return DialogCreate(dialog, (ushort)nIDTemplate, pParentWnd);
    }

    internal unsafe static void RegisterStaticCleanup3()
    {
        _atexit_m(&bqy);
    }

    /// <summary>
    /// The parent dialog pointer is stored 136 bytes into the page. ChannelPageGetParentDlg reads
    /// the same offset.
    /// </summary>
    internal unsafe static CMethodEditDlg* AnalogOutPageGetParentDlg(CAnalogOutPage* page)
    {
        return (CMethodEditDlg*)(*(int*)((nint)page + 136));
    }

    internal unsafe static CoreFLRXmlMethod* MethodEditDlgGetMethod(CMethodEditDlg* dialog)
    {
        return (CoreFLRXmlMethod*)(*(int*)((nint)dialog + 792));
    }

    internal unsafe static int MethodEditDlgGetMode(CMethodEditDlg* dialog)
    {
        return *(int*)((nint)dialog + 796);
    }

    /// <summary>
    /// Returns 1 when the int at offset 660 is zero, and 0 otherwise.
    /// </summary>
    internal unsafe static int MethodEditDlgIsUnmodified(CMethodEditDlg* dialog)
    {
        int clear;
        if (*(int*)((nint)dialog + 660) == 0)
        {
            clear = 1;
        }
        else
        {
            clear = 0;
        }
        return clear;
    }

    /// <summary>
    /// Binds two parallel control groups. IDs 387, 331, 333, 337, 339 and 341 map to values at
    /// 676–696, and IDs 388, 332, 334, 338, 340 and 342 map to values at 700–720. Each ID is also
    /// bound to a control wrapper, and these wrappers are spaced 84 bytes apart from offset 424
    /// onward.
    /// </summary>
    internal unsafe static void AnalogOutPageDoDataExchange(CAnalogOutPage* page, CDataExchange* pDX)
    {
        DDX_Control(pDX, 329, (CWnd*)((nint)page + 192));
        DDX_Control(pDX, 384, (CWnd*)((nint)page + 424));
        DDX_Control(pDX, 385, (CWnd*)((nint)page + 508));
        DDX_Control(pDX, 386, (CWnd*)((nint)page + 592));
        DDX_CBIndex(pDX, 387, (int*)((nint)page + 676));
        DDX_TalrelorXmlInt(pDX, 331, (int*)((nint)page + 680));
        DDX_CBIndex(pDX, 333, (int*)((nint)page + 684));
        DDX_TalrelorXmlInt(pDX, 337, (int*)((nint)page + 688));
        DDX_Check(pDX, 339, (int*)((nint)page + 692));
        DDX_Text(pDX, 341, (ATL.CStringT*)((nint)page + 696));
        DDX_Control(pDX, 387, (CWnd*)((nint)page + 724));
        DDX_Control(pDX, 331, (CWnd*)((nint)page + 808));
        DDX_Control(pDX, 333, (CWnd*)((nint)page + 892));
        DDX_Control(pDX, 337, (CWnd*)((nint)page + 976));
        DDX_Control(pDX, 339, (CWnd*)((nint)page + 1060));
        DDX_Control(pDX, 341, (CWnd*)((nint)page + 1144));
        DDX_CBIndex(pDX, 388, (int*)((nint)page + 704));
        DDX_TalrelorXmlInt(pDX, 332, (int*)((nint)page + 700));
        DDX_CBIndex(pDX, 334, (int*)((nint)page + 708));
        DDX_TalrelorXmlInt(pDX, 338, (int*)((nint)page + 712));
        DDX_Check(pDX, 340, (int*)((nint)page + 716));
        DDX_Text(pDX, 342, (ATL.CStringT*)((nint)page + 720));
        DDX_Control(pDX, 388, (CWnd*)((nint)page + 1228));
        DDX_Control(pDX, 332, (CWnd*)((nint)page + 1312));
        DDX_Control(pDX, 334, (CWnd*)((nint)page + 1396));
        DDX_Control(pDX, 338, (CWnd*)((nint)page + 1480));
        DDX_Control(pDX, 340, (CWnd*)((nint)page + 1564));
        DDX_Control(pDX, 342, (CWnd*)((nint)page + 1648));
        DDX_Control(pDX, 487, (CWnd*)((nint)page + 1732));
        DDX_Control(pDX, 247, (CWnd*)((nint)page + 1816));
        DDX_Control(pDX, 488, (CWnd*)((nint)page + 1900));
        DDX_Control(pDX, 489, (CWnd*)((nint)page + 1984));
        DDX_Control(pDX, 391, (CWnd*)((nint)page + 2068));
    }

    internal unsafe static AFX_MSGMAP* AnalogOutPageGetMessageMap(CAnalogOutPage* page)
    {
        return AnalogOutPageGetThisMessageMap();
    }

    /// <summary>
    /// UpdateData with 1 copies the current control contents into the page's bound fields through
    /// the DDX map above.
    /// </summary>
    internal unsafe static void AnalogOutPageSetModifiedA(CAnalogOutPage* page)
    {
        WndUpdateData((CWnd*)page, 1);
    }

    internal unsafe static void AnalogOutPageSetModifiedB(CAnalogOutPage* page)
    {
        WndUpdateData((CWnd*)page, 1);
    }

    internal unsafe static void AnalogOutPageEmptyHandler(CAnalogOutPage* page)
    {
    }

    /// <summary>
    /// Each combo and button helper sends its message to the window handle stored 32 bytes into the
    /// wrapper and returns SendMessageA's result.
    /// </summary>
    internal unsafe static int ComboSetCurSel(CComboBox* combo, int nSelect)
    {
        return SendMessageA(*(int*)((nint)combo + 32), 334U, (uint)nSelect, 0);
    }

    internal unsafe static int ComboAddString(CComboBox* combo, sbyte* lpszString)
    {
        return SendMessageA(*(int*)((nint)combo + 32), 323U, 0U, lpszString);
    }

    internal unsafe static void ComboResetContent(CComboBox* combo)
    {
        SendMessageA(*(int*)((nint)combo + 32), 331U, 0U, 0);
    }

    internal unsafe static int ComboGetCurSel(CComboBox* combo)
    {
        return SendMessageA(*(int*)((nint)combo + 32), 327U, 0U, 0);
    }

    /// <summary>
    /// Returns the SendMessageA result, reinterpreted as an icon handle.
    /// </summary>
    internal unsafe static HICON__* ButtonSetIcon(CButton* button, HICON__* hIcon)
    {
        return SendMessageA(*(int*)((nint)button + 32), 247U, 1U, hIcon);
    }

    internal unsafe static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        return SendMessageA(hWnd, Msg, wParam, lParam);
    }

    internal unsafe static void RegisterStaticCleanup4()
    {
        _atexit_m(&bsm);
    }

    internal unsafe static CMethodEditDlg* ChannelPageGetParentDlg(CChannelPage* page)
    {
        return (CMethodEditDlg*)(*(int*)((nint)page + 136));
    }

    /// <summary>
    /// Binds the channel page. Combo IDs 394, 307, 314, 297 and 294 get wrappers at 2924–3260, and
    /// 307, 314, 297 and 294 also get selection indexes at 3448–3436.
    /// ChannelPageGetTimeConstantRange reads the combos at 2924 and 3092. IDs 376–379 bind the
    /// wrappers at 1032–1284 that ChannelPageUpdateChannelControls shows for channels 2 and 3.
    /// </summary>
    internal unsafe static void ChannelPageDoDataExchange(CChannelPage* page, CDataExchange* pDX)
    {
        DDX_Control(pDX, 296, (CWnd*)((nint)page + 192));
        DDX_Control(pDX, 295, (CWnd*)((nint)page + 276));
        DDX_Control(pDX, 301, (CWnd*)((nint)page + 360));
        DDX_Control(pDX, 300, (CWnd*)((nint)page + 444));
        DDX_Control(pDX, 299, (CWnd*)((nint)page + 528));
        DDX_Control(pDX, 298, (CWnd*)((nint)page + 612));
        DDX_Control(pDX, 366, (CWnd*)((nint)page + 696));
        DDX_Control(pDX, 370, (CWnd*)((nint)page + 780));
        DDX_Control(pDX, 371, (CWnd*)((nint)page + 864));
        DDX_Control(pDX, 372, (CWnd*)((nint)page + 948));
        DDX_Control(pDX, 329, (CWnd*)((nint)page + 1368));
        DDX_Control(pDX, 330, (CWnd*)((nint)page + 1600));
        DDX_Control(pDX, 316, (CWnd*)((nint)page + 3520));
        DDX_Control(pDX, 288, (CWnd*)((nint)page + 1832));
        DDX_Control(pDX, 293, (CWnd*)((nint)page + 1916));
        DDX_Control(pDX, 292, (CWnd*)((nint)page + 2000));
        DDX_Control(pDX, 291, (CWnd*)((nint)page + 2084));
        DDX_Control(pDX, 290, (CWnd*)((nint)page + 2168));
        DDX_Control(pDX, 324, (CWnd*)((nint)page + 2252));
        DDX_Control(pDX, 323, (CWnd*)((nint)page + 2336));
        DDX_Control(pDX, 322, (CWnd*)((nint)page + 2420));
        DDX_Control(pDX, 321, (CWnd*)((nint)page + 2504));
        DDX_Control(pDX, 328, (CWnd*)((nint)page + 2588));
        DDX_Control(pDX, 327, (CWnd*)((nint)page + 2672));
        DDX_Control(pDX, 326, (CWnd*)((nint)page + 2756));
        DDX_Control(pDX, 325, (CWnd*)((nint)page + 2840));
        DDX_Control(pDX, 394, (CWnd*)((nint)page + 2924));
        DDX_Control(pDX, 307, (CWnd*)((nint)page + 3008));
        DDX_Control(pDX, 314, (CWnd*)((nint)page + 3092));
        DDX_Control(pDX, 297, (CWnd*)((nint)page + 3176));
        DDX_Control(pDX, 294, (CWnd*)((nint)page + 3260));
        DDX_Check(pDX, 302, (int*)((nint)page + 3432));
        DDX_CBIndex(pDX, 294, (int*)((nint)page + 3436));
        DDX_CBIndex(pDX, 297, (int*)((nint)page + 3440));
        DDX_CBIndex(pDX, 314, (int*)((nint)page + 3444));
        DDX_CBIndex(pDX, 307, (int*)((nint)page + 3448));
        DDX_Check(pDX, 290, (int*)((nint)page + 3452));
        DDX_Check(pDX, 291, (int*)((nint)page + 3456));
        DDX_Check(pDX, 292, (int*)((nint)page + 3460));
        DDX_Check(pDX, 293, (int*)((nint)page + 3464));
        DDX_Check(pDX, 277, (int*)((nint)page + 3468));
        DDX_TalrelorXmlInt(pDX, 325, (int*)((nint)page + 3472));
        DDX_TalrelorXmlInt(pDX, 326, (int*)((nint)page + 3476));
        DDX_TalrelorXmlInt(pDX, 327, (int*)((nint)page + 3480));
        DDX_TalrelorXmlInt(pDX, 328, (int*)((nint)page + 3484));
        DDX_TalrelorXmlInt(pDX, 321, (int*)((nint)page + 3488));
        DDX_TalrelorXmlInt(pDX, 322, (int*)((nint)page + 3492));
        DDX_TalrelorXmlInt(pDX, 323, (int*)((nint)page + 3496));
        DDX_TalrelorXmlInt(pDX, 324, (int*)((nint)page + 3500));
        DDX_TalrelorXmlFloat(pDX, 316, (float*)((nint)page + 3504));
        DDX_TalrelorXmlFloat(pDX, 288, (ATL.CStringT*)((nint)page + 3508));
        DDX_CBIndex(pDX, 295, (int*)((nint)page + 3512));
        DDX_CBIndex(pDX, 296, (int*)((nint)page + 3516));
        DDX_Text(pDX, 298, (ATL.CStringT*)((nint)page + 3688));
        DDX_Text(pDX, 299, (ATL.CStringT*)((nint)page + 3692));
        DDX_Text(pDX, 300, (ATL.CStringT*)((nint)page + 3696));
        DDX_Text(pDX, 301, (ATL.CStringT*)((nint)page + 3700));
        DDX_Control(pDX, 376, (CWnd*)((nint)page + 1032));
        DDX_Control(pDX, 377, (CWnd*)((nint)page + 1116));
        DDX_Control(pDX, 378, (CWnd*)((nint)page + 1200));
        DDX_Control(pDX, 379, (CWnd*)((nint)page + 1284));
        DDX_Control(pDX, 391, (CWnd*)((nint)page + 3604));
    }

    internal unsafe static AFX_MSGMAP* ChannelPageGetMessageMap(CChannelPage* page)
    {
        return ChannelPageGetThisMessageMap();
    }

    /// <summary>
    /// Each channel has a 48-byte block starting at offset 3704. Its six handles sit at +4 through
    /// +24; for channel 2 the block starts at 3800, so the handles are at 3804–3824. Enabling
    /// follows `enabled` alone, so a hidden control can still be enabled.
    /// </summary>
    internal unsafe static void ChannelPageUpdateChannelControls(CChannelPage* page, int channel, [MarshalAs(UnmanagedType.U1)] bool visible, [MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        int showSixth, showFifth, showFourth, showThird, showSecond, showFirst, enableFirst;
        // The first slot is enabled and shown only for a visible channel above 0, so channel 0's
        // first slot is always disabled and hidden.
        if (visible && channel > 0)
        {
            enableFirst = 1;
        }
        else
        {
            enableFirst = 0;
        }
        WndEnableWindow(*(int*)((nint)page + 3704 + channel * 48 + 4), enableFirst);
        WndEnableWindow(*(int*)((nint)page + 3704 + channel * 48 + 8), enabled ? 1 : 0);
        WndEnableWindow(*(int*)((nint)page + 3704 + channel * 48 + 12), enabled ? 1 : 0);
        WndEnableWindow(*(int*)((nint)page + 3704 + channel * 48 + 16), enabled ? 1 : 0);
        WndEnableWindow(*(int*)((nint)page + 3704 + channel * 48 + 20), enabled ? 1 : 0);
        WndEnableWindow(*(int*)((nint)page + 3704 + channel * 48 + 24), enabled ? 1 : 0);
        if (visible && channel > 0)
        {
            showFirst = 5;
        }
        else
        {
            showFirst = 0;
        }
        // Each slot gets show value 5 when visible and 0 otherwise. The extra controls below use 1
        // or 0 instead.
        WndShowWindow(*(int*)((nint)page + 3704 + channel * 48 + 4), showFirst);
        if (visible)
        {
            showSecond = 5;
        }
        else
        {
            showSecond = 0;
        }
        WndShowWindow(*(int*)((nint)page + 3704 + channel * 48 + 8), showSecond);
        if (visible)
        {
            showThird = 5;
        }
        else
        {
            showThird = 0;
        }
        WndShowWindow(*(int*)((nint)page + 3704 + channel * 48 + 12), showThird);
        if (visible)
        {
            showFourth = 5;
        }
        else
        {
            showFourth = 0;
        }
        WndShowWindow(*(int*)((nint)page + 3704 + channel * 48 + 16), showFourth);
        if (visible)
        {
            showFifth = 5;
        }
        else
        {
            showFifth = 0;
        }
        WndShowWindow(*(int*)((nint)page + 3704 + channel * 48 + 20), showFifth);
        if (visible)
        {
            showSixth = 5;
        }
        else
        {
            showSixth = 0;
        }
        WndShowWindow(*(int*)((nint)page + 3704 + channel * 48 + 24), showSixth);
        // Channels 2 and 3 each have two extra controls outside the per-channel table. Their
        // visibility follows `visible`.
        if (channel == 2)
        {
            WndShowWindow((CWnd*)((nint)page + 1032), visible ? 1 : 0);
            WndShowWindow((CWnd*)((nint)page + 1116), visible ? 1 : 0);
        }
        if (channel == 3)
        {
            WndShowWindow((CWnd*)((nint)page + 1200), visible ? 1 : 0);
            WndShowWindow((CWnd*)((nint)page + 1284), visible ? 1 : 0);
        }
    }

    /// <summary>
    /// The check handlers pass zero-based channel numbers 0 to 3, with `true`, to
    /// ChannelPageOnChannelCheck.
    /// </summary>
    internal unsafe static void ChannelPageOnCheckChannel1(CChannelPage* page)
    {
        ChannelPageOnChannelCheck(page, 0, true);
    }

    internal unsafe static void ChannelPageOnCheckChannel2(CChannelPage* page)
    {
        ChannelPageOnChannelCheck(page, 1, true);
    }

    internal unsafe static void ChannelPageOnCheckChannel3(CChannelPage* page)
    {
        ChannelPageOnChannelCheck(page, 2, true);
    }

    internal unsafe static void ChannelPageOnCheckChannel4(CChannelPage* page)
    {
        ChannelPageOnChannelCheck(page, 3, true);
    }

    /// <summary>
    /// The select handlers map each button to the zero-based channel passed to
    /// ChannelPageSelectChannel.
    /// </summary>
    internal unsafe static void ChannelPageOnSelectChannel1(CChannelPage* page)
    {
        ChannelPageSelectChannel(page, 0);
    }

    internal unsafe static void ChannelPageOnSelectChannel2(CChannelPage* page)
    {
        ChannelPageSelectChannel(page, 1);
    }

    internal unsafe static void ChannelPageOnSelectChannel3(CChannelPage* page)
    {
        ChannelPageSelectChannel(page, 2);
    }

    internal unsafe static void ChannelPageOnSelectChannel4(CChannelPage* page)
    {
        ChannelPageSelectChannel(page, 3);
    }

    /// <summary>
    /// Starts at 0 to 5 and keeps that range when the combo at 2924 has selection 3. Otherwise the
    /// selection of the combo at 3092 decides the range.
    /// </summary>
    internal unsafe static void ChannelPageGetTimeConstantRange(CChannelPage* page, float* minTC, float* maxTC)
    {
        *minTC = 0f;
        *maxTC = 5f;
        if (SendMessageA(*(int*)((nint)page + 2924 + 32), 327U, 0U, 0) != 3)
        {
            switch (SendMessageA(*(int*)((nint)page + 3092 + 32), 327U, 0U, 0))
            {
            // Selections 0 to 3 share 0.1 to 5. From selection 4 on, each step halves both limits,
            // so selection 5 gives 0.025 to 1.25. Any other selection, including -1, keeps 0 to 5.
            case 0:
                *minTC = 0.1f;
                *maxTC = 5f;
                break;
            case 1:
                *minTC = 0.1f;
                *maxTC = 5f;
                break;
            case 2:
                *minTC = 0.1f;
                *maxTC = 5f;
                break;
            case 3:
                *minTC = 0.1f;
                *maxTC = 5f;
                break;
            case 4:
                *minTC = 0.05f;
                *maxTC = 2.5f;
                break;
            case 5:
                *minTC = 0.025f;
                *maxTC = 1.25f;
                break;
            case 6:
                *minTC = 0.0125f;
                *maxTC = 0.625f;
                break;
            default:
                break;
            }
        }
    }

    internal unsafe static void ChannelPageSetModifiedA(CChannelPage* page)
    {
        WndUpdateData((CWnd*)page, 1);
    }

    internal unsafe static void ChannelPageSetModifiedB(CChannelPage* page)
    {
        WndUpdateData((CWnd*)page, 1);
    }

    internal unsafe static void ChannelPageSetModifiedC(CChannelPage* page)
    {
        WndUpdateData((CWnd*)page, 1);
    }

    /// <summary>
    /// True whenever StringCompare returns any nonzero value against str2's buffer.
    /// </summary>
    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringNotEquals(ATL.CStringT* str1, ATL.CStringT* str2)
    {
        int different;
        if (StringCompare(str1, StringGetPointer((ATL.CSimpleStringT*)str2)) != 0)
        {
            different = 1;
        }
        else
        {
            different = 0;
        }
        return different != 0;
    }

    [return:MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool StringNotEquals(ATL.CStringT* str1, sbyte* psz2)
    {
        int different;
        if (StringCompare(str1, psz2) != 0)
        {
            different = 1;
        }
        else
        {
            different = 0;
        }
        return different != 0;
    }

    internal unsafe static void ButtonSetCheck(CButton* button, int nCheck)
    {
        SendMessageA(*(int*)((nint)button + 32), 241U, (uint)nCheck, 0);
    }

    internal unsafe static int ButtonGetCheck(CButton* button)
    {
        return SendMessageA(*(int*)((nint)button + 32), 240U, 0U, 0);
    }

    internal unsafe static int ComboGetCount(CComboBox* combo)
    {
        return SendMessageA(*(int*)((nint)combo + 32), 326U, 0U, 0);
    }

    /// <summary>
    /// Forwards to the three-argument GXInit, with 2304 as the first argument.
    /// </summary>
    internal unsafe static void GXInit(sbyte* pszLang, sbyte* pszPath)
    {
        GXInit(2304U, pszLang, pszPath);
    }

    internal unsafe static void RegisterStaticCleanup5()
    {
        _atexit_m(&buk);
    }

    /// <summary>
    /// Atomically raises the lock count 8 bytes into the module and returns the new count.
    /// AtlModuleUnlock lowers the same field.
    /// </summary>
    internal unsafe static int AtlModuleLock(ATL.CAtlModule* module)
    {
        return InterlockedIncrement((int*)((nint)module + 8));
    }

    internal unsafe static int AtlModuleUnlock(ATL.CAtlModule* module)
    {
        return InterlockedDecrement((int*)((nint)module + 8));
    }
}

// Stands in for the native types of the method editor's headers (Win32, MFC, ATL, COM support,
// the Objective Grid library, the C++ runtime and the editor's own classes): layout only, sized
// from the offsets Module1 reads, so the stand-ins can allocate them in low memory.
using System.Runtime.InteropServices;

/// <summary>
/// Every struct given only a size here has an empty body in this stub, unlike MFC's CWnd and the
/// other library classes, which have fields and methods. Only the byte size is kept, and code
/// reaches the fields by offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct CWnd { }
[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct CComboBox { }
[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct CButton { }
[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct CEdit { }
[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct CToolTipCtrl { }
[StructLayout(LayoutKind.Sequential, Size = 116)] internal struct CDialog { }
[StructLayout(LayoutKind.Sequential, Size = 128)] internal struct CAboutBoxDlg { }
[StructLayout(LayoutKind.Sequential, Size = 800)] internal struct CMethodEditDlg { }
[StructLayout(LayoutKind.Sequential, Size = 1816)] internal struct CModeControlDlg { }
[StructLayout(LayoutKind.Sequential, Size = 908)] internal struct CEventPage { }
[StructLayout(LayoutKind.Sequential, Size = 3896)] internal struct CChannelPage { }
[StructLayout(LayoutKind.Sequential, Size = 4684)] internal struct CScanPage { }
[StructLayout(LayoutKind.Sequential, Size = 2152)] internal struct CAnalogOutPage { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDataExchange { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CMenu { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CObList { }
[StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CDWordArray { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CObject { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CRuntimeClass { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CArchive { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDumpContext { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AFX_MSGMAP { }
/// <summary>
/// CRect has no fields in this stub, unlike MFC's CRect, which derives from tagRECT and has left,
/// top, right and bottom. Its sides are read as ints at offsets 0 to 12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CRect { }
internal struct CPoint { public int x, y; }
internal struct tagPOINT { public int x, y; }
internal struct tagRECT { public int left, top, right, bottom; }
[StructLayout(LayoutKind.Sequential, Size = 28)] internal struct tagMSG { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct tagCREATESTRUCTA { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _variant_t { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HWND__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HICON__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HKEY__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct HINSTANCE__ { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct dh { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ui { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _bstr_t
{
    /// <summary>
    /// Data_t is empty here, unlike the one inside the library's _bstr_t, which holds the wide
    /// string, a narrow copy and a reference count. The count is read as the int at offset 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Data_t { }
}
internal struct CGXBCurrencyEdit
{
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct tagSelData { }
}
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CGXCommand { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CClearTableCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CCopyTableCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CPasteTableCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CDeleteRowCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAppendRowCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CInsertRowCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CCutRowCmd { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CPasteRowCmd { }
[StructLayout(LayoutKind.Sequential, Size = 84)] internal struct CGXGridCore { }
[StructLayout(LayoutKind.Sequential, Size = 168)] internal struct CMethodEditorGrid { }
[StructLayout(LayoutKind.Sequential, Size = 6800)] internal struct CoreFLRXmlMethod { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct TalrelorXmlFloat { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct TalrelorXmlEnum { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct PostDllMain { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PostRawDllMain { }
internal enum GXCmdType { gxDo, gxUndo, gxRedo, gxRollback }
internal enum __enative_startup_state { __uninitialized, __initializing, __initialized }

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CHandle { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CRegKey { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComBSTR { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CComVariant { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CFileTimeSpan { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CAtlModule { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlReleaseManagedClassFactories { }
    /// <summary>CString: one pointer to its null-terminated ANSI text.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CStringT { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CSimpleStringT { }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _Container_base_aux { }
    /// <summary>basic_string: 16-byte buffer or pointer, size at 16, capacity at 20.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct basic_string { }
    [StructLayout(LayoutKind.Sequential, Size = 36)] internal struct logic_error { }
    [StructLayout(LayoutKind.Sequential, Size = 36)] internal struct runtime_error { }
}

namespace b
{
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LanguageSupport { }
    internal static class Progress
    {
        internal enum State { NotStarted, Started, Finished }
    }
}

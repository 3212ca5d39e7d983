// Stands in for the MFC library under the method editor: CWnd members (FromHandle, ShowWindow,
// EnableWindow, Default, UpdateData), CDialog::Create, the DDX_* data exchange (and the editor's
// DDX_TalrelorXml*), CString and std::string helpers, module state, message maps, runtime
// classes, operator new/delete and the Afx exceptions. A class "vtable" is one slot at offset 0
// naming the class's DoDataExchange, so UpdateData reaches the right dialog.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal const int ModuleInstance = 0x400000;
    static readonly List<nint> classes = new List<nint> { 0 };
    static readonly Dictionary<string, nint> statics = new Dictionary<string, nint>();
    static readonly Dictionary<int, nint> menuObjects = new Dictionary<int, nint>();

    /// <summary>Constructs a native object; ddx is its class's DoDataExchange (may be null).</summary>
    internal unsafe static T* New<T>(delegate*<T*, CDataExchange*, void> ddx = null) where T : unmanaged
    {
        T* obj = LowMemory.New<T>();
        if (ddx != null)
        {
            if (!classes.Contains((nint)ddx))
            {
                classes.Add((nint)ddx);
            }
            *(int*)obj = classes.IndexOf((nint)ddx);
        }
        return obj;
    }

    /// <summary>A named static block (runtime class, message map): the name pointer at offset 0.</summary>
    unsafe static void* Static(string name)
    {
        if (!statics.TryGetValue(name, out nint p))
        {
            p = (nint)LowMemory.Alloc(24);
            *(int*)p = (int)LowMemory.Ansi(name);
            statics[name] = p;
        }
        return (void*)p;
    }

    internal unsafe static string Text(sbyte* psz) => psz == null ? "" : new string(psz);

    internal unsafe static string Text(ATL.CStringT* str) => Text((sbyte*)*(int*)str);

    internal unsafe static void SetText(ATL.CStringT* str, string text) => *(int*)str = (int)LowMemory.Ansi(text);

    // CWnd::FromHandle: the attached object, else a temporary CWnd for the handle.
    internal unsafe static CWnd* WndFromHandle(int hWnd)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        if (w == null)
        {
            return null;
        }
        if (w.Object == 0)
        {
            w.Object = (nint)LowMemory.New<CWnd>();
            *(int*)(w.Object + 32) = hWnd;
        }
        return (CWnd*)w.Object;
    }

    // CMenu::FromHandle: m_hMenu at offset 4.
    internal unsafe static CMenu* MenuFromHandle(int hMenu)
    {
        if (hMenu == 0)
        {
            return null;
        }
        if (!menuObjects.TryGetValue(hMenu, out nint m))
        {
            m = (nint)LowMemory.New<CMenu>();
            *(int*)(m + 4) = hMenu;
            menuObjects[hMenu] = m;
        }
        return (CMenu*)m;
    }

    // CWnd::ShowWindow
    internal unsafe static int WndShowWindow(CWnd* wnd, int nCmdShow) => ShowWindow(*(int*)((nint)wnd + 32), nCmdShow);

    internal unsafe static int WndShowWindow(int wnd, int nCmdShow) => WndShowWindow((CWnd*)wnd, nCmdShow);

    // CWnd::EnableWindow
    internal unsafe static int WndEnableWindow(int wnd, int bEnable) => EnableWindow(*(int*)((nint)wnd + 32), bEnable);

    // CWnd::Default: the default window procedure, which does nothing here.
    internal unsafe static int WndDefault(CWnd* wnd)
    {
        NativeWindow.Of(*(int*)((nint)wnd + 32))?.Note("Default");
        return 0;
    }

    // CWnd::DefWindowProc for the current message.
    internal unsafe static int WndDefWindowProc(CWnd* wnd, uint wParam, int lParam) => WndDefault(wnd);

    // CDialog::PreTranslateMessage: no dialog keys are pending, so the message is not eaten.
    internal unsafe static int DialogPreTranslateMessage(CDialog* dialog, tagMSG* pMsg) => 0;

    // CWnd::UpdateWindow
    internal unsafe static void WndUpdateWindow(CWnd* wnd)
    {
        NativeWindow.Of(*(int*)((nint)wnd + 32))?.Note("UpdateWindow");
    }

    // CWnd::UpdateData: runs the class's DoDataExchange in the asked direction.
    internal unsafe static int WndUpdateData(CWnd* wnd, int bSaveAndValidate)
    {
        nint ddx = classes[*(int*)wnd];
        if (ddx != 0)
        {
            int* dx = stackalloc int[2];
            dx[0] = bSaveAndValidate;
            dx[1] = (int)wnd;
            ((delegate*<void*, CDataExchange*, void>)ddx)(wnd, (CDataExchange*)dx);
        }
        return 1;
    }

    // CDialog::Create: the dialog's window under the parent's, template id kept as its id.
    internal unsafe static int DialogCreate(CDialog* dialog, ushort nIDTemplate, CWnd* pParentWnd)
    {
        NativeWindow w = NativeWindow.Create(pParentWnd == null ? 0 : *(int*)((nint)pParentWnd + 32), nIDTemplate);
        w.Object = (nint)dialog;
        *(int*)((nint)dialog + 32) = w.Handle;
        return 1;
    }

    unsafe static NativeWindow Item(CDataExchange* pDX, int nIDC) => NativeWindow.Child(*(int*)(*(int*)((nint)pDX + 4) + 32), nIDC);

    unsafe static bool Saving(CDataExchange* pDX) => *(int*)pDX != 0;

    internal unsafe static void DDX_Control(CDataExchange* pDX, int nIDC, CWnd* rControl)
    {
        if (*(int*)((nint)rControl + 32) == 0)
        {
            NativeWindow w = Item(pDX, nIDC);
            w.Object = (nint)rControl;
            *(int*)((nint)rControl + 32) = w.Handle;
        }
    }

    internal unsafe static void DDX_Text(CDataExchange* pDX, int nIDC, ATL.CStringT* value)
    {
        NativeWindow w = Item(pDX, nIDC);
        if (Saving(pDX))
        {
            SetText(value, w.Text);
        }
        else
        {
            w.Text = Text(value);
        }
    }

    internal unsafe static void DDX_CBIndex(CDataExchange* pDX, int nIDC, int* index)
    {
        NativeWindow w = Item(pDX, nIDC);
        if (Saving(pDX))
        {
            *index = w.CurSel;
        }
        else
        {
            Send(w.Handle, 334, (uint)*index, 0);
        }
    }

    internal unsafe static void DDX_Check(CDataExchange* pDX, int nIDC, int* value)
    {
        NativeWindow w = Item(pDX, nIDC);
        if (Saving(pDX))
        {
            *value = w.Check;
        }
        else
        {
            w.Check = *value;
        }
    }

    /// <summary>An int as text; text that is not a number leaves the field as it was.</summary>
    internal unsafe static void DDX_TalrelorXmlInt(CDataExchange* pDX, int nIDC, int* value)
    {
        NativeWindow w = Item(pDX, nIDC);
        if (!Saving(pDX))
        {
            w.Text = (*value).ToString(CultureInfo.InvariantCulture);
        }
        else if (int.TryParse(w.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
        {
            *value = v;
        }
    }

    internal unsafe static void DDX_TalrelorXmlFloat(CDataExchange* pDX, int nIDC, float* value)
    {
        NativeWindow w = Item(pDX, nIDC);
        if (!Saving(pDX))
        {
            w.Text = (*value).ToString(CultureInfo.InvariantCulture);
        }
        else if (float.TryParse(w.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
        {
            *value = v;
        }
    }

    /// <summary>A float kept as its text.</summary>
    internal unsafe static void DDX_TalrelorXmlFloat(CDataExchange* pDX, int nIDC, ATL.CStringT* value) => DDX_Text(pDX, nIDC, value);

    // CString::TrimRight
    internal unsafe static void StringTrimRight(ATL.CStringT* str) => SetText(str, Text(str).TrimEnd());

    // CString::Empty
    internal unsafe static void StringEmpty(ATL.CStringT* str) => SetText(str, "");

    // CString::Replace(char, char): the number of characters replaced.
    internal unsafe static int StringReplace(ATL.CStringT* str, sbyte chOld, sbyte chNew)
    {
        string s = Text(str);
        int count = s.Split((char)chOld).Length - 1;
        SetText(str, s.Replace((char)chOld, (char)chNew));
        return count;
    }

    // CString::operator LPCSTR
    internal unsafe static sbyte* StringGetPointer(ATL.CSimpleStringT* str)
    {
        if (*(int*)str == 0)
        {
            SetText((ATL.CStringT*)str, "");
        }
        return (sbyte*)*(int*)str;
    }

    // CString::Compare: strcmp's sign.
    internal unsafe static int StringCompare(ATL.CStringT* str, sbyte* psz) => Math.Sign(string.CompareOrdinal(Text(str), Text(psz)));

    // The locale's decimal point.
    internal static sbyte LocaleDecimalPoint() => (sbyte)CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

    // std::string::c_str: the 16-byte buffer in place, or a pointer once the capacity (offset 20) outgrows it.
    internal unsafe static sbyte* StdStringCStr(std.basic_string* str) => *(int*)((nint)str + 20) >= 16 ? (sbyte*)*(int*)str : (sbyte*)str;

    internal unsafe static void* AfxGetModuleState()
    {
        var state = (int*)Static("AFX_MODULE_STATE");
        state[2] = ModuleInstance;
        return state;
    }

    internal unsafe static HINSTANCE__* AfxGetInstanceHandleHelper() => (HINSTANCE__*)ModuleInstance;

    internal static int AfxIsModuleDll() => 1;

    internal static void AfxThrowInvalidArgException() => throw new ArgumentException("CInvalidArgException");

    internal static void AfxThrowMemoryException() => throw new OutOfMemoryException("CMemoryException");

    internal static void AfxThrowOleException(int sc) => throw new COMException("COleException", sc);

    internal unsafe static void* @new(uint size) => LowMemory.Alloc(size);

    // operator delete: the low block is never reused, so there is nothing to give back.
    internal unsafe static void delete(void* p)
    {
    }

    internal unsafe static AFX_MSGMAP* MethodEditDlgGetThisMessageMap() => (AFX_MSGMAP*)Static("CMethodEditDlg::messageMap");

    internal unsafe static AFX_MSGMAP* ModeControlDlgGetThisMessageMap() => (AFX_MSGMAP*)Static("CModeControlDlg::messageMap");

    internal unsafe static AFX_MSGMAP* ScanPageGetThisMessageMap() => (AFX_MSGMAP*)Static("CScanPage::messageMap");

    internal unsafe static AFX_MSGMAP* AnalogOutPageGetThisMessageMap() => (AFX_MSGMAP*)Static("CAnalogOutPage::messageMap");

    internal unsafe static AFX_MSGMAP* AboutBoxGetThisMessageMap() => (AFX_MSGMAP*)Static("CAboutBoxDlg::messageMap");

    internal unsafe static AFX_MSGMAP* ChannelPageGetThisMessageMap() => (AFX_MSGMAP*)Static("CChannelPage::messageMap");

    // CGXCommand's runtime class.
    internal unsafe static CRuntimeClass* GXCommandGetThisClass() => (CRuntimeClass*)Static("CGXCommand");
}

// Stands in for the Win32 user and kernel calls Module1 makes (SendMessageA, PostMessageA,
// EnableWindow, GetParent, window rectangles, the system menu, Interlocked*, critical sections).
// Window handles are small numbers into the window table below; each window keeps what the
// messages set (text, combo items and selection, check state, enabled, shown, parent, rectangle).
using System.Collections.Generic;
using System.Threading;

internal sealed class NativeWindow
{
    internal static readonly List<NativeWindow> All = new List<NativeWindow>();
    internal static readonly List<(int hwnd, uint msg, uint wParam, nint lParam)> Posted = new List<(int, uint, uint, nint)>();
    internal static readonly List<List<(uint id, string text)>> Menus = new List<List<(uint, string)>>();
    internal int Handle, Parent, Id, Menu, CurSel = -1, Check;
    internal nint Object;
    internal bool Enabled = true, Shown = true;
    internal string Text = "";
    internal tagRECT Rect;
    internal readonly List<string> Items = new List<string>();
    /// <summary>Last wParam and lParam of every other message, and how often each came.</summary>
    internal readonly Dictionary<uint, (uint wParam, nint lParam)> Sent = new Dictionary<uint, (uint, nint)>();
    internal readonly Dictionary<string, int> Calls = new Dictionary<string, int>();

    internal static NativeWindow Of(int hwnd) => hwnd > 0 && hwnd <= All.Count ? All[hwnd - 1] : null;

    internal static NativeWindow Create(int parent, int id)
    {
        var w = new NativeWindow { Handle = All.Count + 1, Parent = parent, Id = id };
        All.Add(w);
        return w;
    }

    /// <summary>The dialog item with this id; the dialog template creates it on first use.</summary>
    internal static NativeWindow Child(int parent, int id) => All.Find(w => w.Parent == parent && w.Id == id) ?? Create(parent, id);

    internal int Count(string call) => Calls.TryGetValue(call, out int n) ? n : 0;

    internal void Note(string call) => Calls[call] = Count(call) + 1;
}

internal partial class Module1
{
    internal static int SendMessageA(int hWnd, uint Msg, uint wParam, int lParam) => Send(hWnd, Msg, wParam, lParam);

    internal unsafe static int SendMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam) => Send((int)hWnd, Msg, wParam, lParam);

    internal unsafe static int SendMessageA(int hWnd, uint Msg, uint wParam, void* lParam) => Send(hWnd, Msg, wParam, (nint)lParam);

    internal unsafe static HICON__* SendMessageA(int hWnd, uint Msg, uint wParam, HICON__* lParam) => (HICON__*)Send(hWnd, Msg, wParam, (nint)lParam);

    unsafe static int Send(int hWnd, uint msg, uint wParam, nint lParam)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        if (w == null)
        {
            return 0;
        }
        switch (msg)
        {
        case 323: // CB_ADDSTRING
            w.Items.Add(new string((sbyte*)lParam));
            return w.Items.Count - 1;
        case 326: // CB_GETCOUNT
            return w.Items.Count;
        case 327: // CB_GETCURSEL
            return w.CurSel;
        case 331: // CB_RESETCONTENT
            w.Items.Clear();
            w.CurSel = -1;
            return 0;
        case 334: // CB_SETCURSEL: out of range clears the selection and gives CB_ERR
            w.CurSel = (int)wParam >= 0 && (int)wParam < w.Items.Count ? (int)wParam : -1;
            return w.CurSel;
        case 240: // BM_GETCHECK
            return w.Check;
        case 241: // BM_SETCHECK
            w.Check = (int)wParam;
            return 0;
        }
        // Setters (icons, tooltip, selection, redraw) hand back the previous value.
        int previous = w.Sent.TryGetValue(msg, out var last) ? (int)last.lParam : 0;
        w.Sent[msg] = (wParam, lParam);
        w.Note("msg" + msg);
        return previous;
    }

    internal static int PostMessageA(int hWnd, uint Msg, uint wParam, int lParam)
    {
        NativeWindow.Posted.Add((hWnd, Msg, wParam, lParam));
        return 1;
    }

    internal unsafe static int PostMessageA(int hWnd, uint Msg, uint wParam, HWND__* lParam) => PostMessageA(hWnd, Msg, wParam, (int)lParam);

    internal static int EnableWindow(int hWnd, int bEnable)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        bool wasDisabled = w != null && !w.Enabled;
        if (w != null)
        {
            w.Enabled = bEnable != 0;
        }
        return wasDisabled ? 1 : 0;
    }

    internal static int ShowWindow(int hWnd, int nCmdShow)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        bool wasShown = w != null && w.Shown;
        if (w != null)
        {
            w.Shown = nCmdShow != 0;
        }
        return wasShown ? 1 : 0;
    }

    internal static int GetParent(int hWnd) => NativeWindow.Of(hWnd)?.Parent ?? 0;

    /// <summary>Screen rectangle: the window's rectangle moved by every parent's origin.</summary>
    internal unsafe static int GetWindowRect(int hWnd, tagRECT* lpRect)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        if (w == null)
        {
            return 0;
        }
        *lpRect = w.Rect;
        for (NativeWindow p = NativeWindow.Of(w.Parent); p != null; p = NativeWindow.Of(p.Parent))
        {
            lpRect->left += p.Rect.left;
            lpRect->right += p.Rect.left;
            lpRect->top += p.Rect.top;
            lpRect->bottom += p.Rect.top;
        }
        return 1;
    }

    internal unsafe static int GetClientRect(int hWnd, tagRECT* lpRect)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        if (w == null)
        {
            return 0;
        }
        *lpRect = new tagRECT { right = w.Rect.right - w.Rect.left, bottom = w.Rect.bottom - w.Rect.top };
        return 1;
    }

    internal unsafe static int InvalidateRect(int hWnd, tagRECT* lpRect, int bErase)
    {
        NativeWindow.Of(hWnd)?.Note("InvalidateRect");
        return 1;
    }

    /// <summary>The child whose rectangle holds the point (client coordinates), else the window
    /// itself when the point is inside it, else 0.</summary>
    internal static int ChildWindowFromPoint(int hWnd, tagPOINT point)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        if (w == null || point.x < 0 || point.y < 0 || point.x >= w.Rect.right - w.Rect.left || point.y >= w.Rect.bottom - w.Rect.top)
        {
            return 0;
        }
        NativeWindow child = NativeWindow.All.Find(c => c.Parent == hWnd && point.x >= c.Rect.left && point.x < c.Rect.right && point.y >= c.Rect.top && point.y < c.Rect.bottom);
        return child?.Handle ?? hWnd;
    }

    /// <summary>Menu handles are 0x10000 plus an index into the menu table. bRevert restores the
    /// default menu and gives 0, as Win32 does.</summary>
    internal static int GetSystemMenu(int hWnd, int bRevert)
    {
        NativeWindow w = NativeWindow.Of(hWnd);
        if (w == null)
        {
            return 0;
        }
        if (w.Menu == 0 || bRevert != 0)
        {
            NativeWindow.Menus.Add(new List<(uint, string)> { (0xF120, "&Restore"), (0xF010, "&Move"), (0xF000, "&Size"), (0xF020, "Mi&nimize"), (0xF030, "Ma&ximize"), (0xF060, "&Close") });
            w.Menu = 0x10000 + NativeWindow.Menus.Count - 1;
        }
        return bRevert != 0 ? 0 : w.Menu;
    }

    internal unsafe static int ModifyMenuA(int hMnu, uint uPosition, uint uFlags, uint uIDNewItem, sbyte* lpNewItem)
    {
        int m = hMnu - 0x10000;
        if (m < 0 || m >= NativeWindow.Menus.Count)
        {
            return 0;
        }
        List<(uint id, string text)> items = NativeWindow.Menus[m];
        int i = (uFlags & 0x400) != 0 ? (int)uPosition : items.FindIndex(it => it.id == uPosition);
        if (i < 0 || i >= items.Count)
        {
            return 0;
        }
        items[i] = (uIDNewItem, lpNewItem == null ? "" : new string(lpNewItem));
        return 1;
    }

    internal unsafe static int InterlockedIncrement(int* addend) => Interlocked.Increment(ref *addend);

    internal unsafe static int InterlockedIncrement(int addend) => InterlockedIncrement((int*)addend);

    internal unsafe static int InterlockedDecrement(int* addend) => Interlocked.Decrement(ref *addend);

    /// <summary>Releases the section: it reads as never initialized afterwards.</summary>
    internal unsafe static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection)
    {
        *lpCriticalSection = default(_RTL_CRITICAL_SECTION);
    }
}

/*
 * Handles messages and data exchange for several MFC dialogs: an event page, a method edit dialog,
 * a mode control dialog and a scan page. It also wraps Win32 calls on the window handle stored at
 * offset 32 of each CWnd, builds COM and ATL values such as BSTRs, VARIANTs and pointers, and
 * tracks native module startup and shutdown state. Edits pull control values in with WndUpdateData
 * and report back to the owning CMethodEditDlg through MethodEditDlgSetModified. The mode control
 * dialog reaches that dialog through its parent window and asks MethodEditDlgChangeMode before it
 * updates its own controls. Shutdown runs through NativeExitCallback and DomainUnload, which share
 * the startup flags, UnloadRegistered, UnloadHandled and LoadedDomains.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool EventPageProcessChild(CEventPage* self)
    {
        bool result;
        // A zero at offset 904 means there is no child to process, so the method returns false
        // without calling EditorGridTransferCurrentCell.
        if (*(int*)((nint)self + 904) != 0)
        {
            // The same int at offset 904 is passed to EditorGridEnableGrid by EventPageOnChange,
            // so both methods act on one grid value.
            EditorGridTransferCurrentCell(*(int*)((nint)self + 904));
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal unsafe static int EventPageOnNcActivate(CEventPage* self, int bActive)
    {
        int result;
        // When GXDiscardNcActivate returns nonzero, the method returns 1 without default
        // processing. Otherwise WndDefault's result is returned. bActive is never read.
        if (GXDiscardNcActivate() != 0)
        {
            result = 1;
        }
        else
        {
            result = WndDefault((CWnd*)self);
        }
        return result;
    }

    /// <summary>
    /// Passes wParam and lParam unchanged to WndDefWindowProc, with the page viewed as a CWnd.
    /// </summary>
    internal unsafe static int EventPageDefWindowProc(CEventPage* self, uint wParam, int lParam)
    {
        return WndDefWindowProc((CWnd*)self, wParam, lParam);
    }

    /// <summary>
    /// The flag at offset 816 is read only after WndUpdateData runs, so EditorGridEnableGrid
    /// receives the value as it stands after that call.
    /// </summary>
    internal unsafe static void EventPageOnChange(CEventPage* self)
    {
        WndUpdateData((CWnd*)self, 1);
        bool enabled;
        if (*(int*)((nint)self + 816) != 0)
        {
            enabled = true;
        }
        else
        {
            enabled = false;
        }
        EditorGridEnableGrid(*(int*)((nint)self + 904), enabled);
        // Offset 136 holds the owning dialog pointer, the same offset ScanPageGetMethodEditDlg
        // reads on a scan page. Passing 1 marks that dialog modified after every change.
        MethodEditDlgSetModified((CMethodEditDlg*)*(int*)((nint)self + 136), 1);
    }

    /// <summary>
    /// Unlike EventPageOnChange, this only calls WndUpdateData with 1. It neither enables the grid
    /// nor marks the owning dialog modified.
    /// </summary>
    internal unsafe static void EventPageUpdateData(CEventPage* self)
    {
        WndUpdateData((CWnd*)self, 1);
    }

    /// <summary>
    /// Offset 32 of a CWnd is the handle that every Win32 wrapper in this file passes on, and these
    /// wrappers add nothing beyond reading it.
    /// </summary>
    internal unsafe static void WndGetWindowRect(CWnd* self, tagRECT* lpRect)
    {
        GetWindowRect(*(int*)((nint)self + 32), lpRect);
    }

    /// <summary>
    /// This handler and WndOnSize both ignore their arguments and delegate to WndDefault.
    /// </summary>
    internal unsafe static int WndOnNcActivate(CWnd* self, int bActive)
    {
        return WndDefault(self);
    }

    internal unsafe static void WndOnSize(CWnd* self, uint nType, int cx, int cy)
    {
        WndDefault(self);
    }

    /// <summary>
    /// Registers cmx with _atexit_m so that it runs at exit. RegisterSecondCleanup does the same
    /// for cps.
    /// </summary>
    internal unsafe static void RegisterFirstCleanup()
    {
        _atexit_m(&cmx);
    }

    /// <summary>
    /// Offsets 4 and 8 are set to 0 and 1 before the allocation, so they are already in place if
    /// _com_issue_error is reached.
    /// </summary>
    internal unsafe static _bstr_t.Data_t* BstrDataConstruct(_bstr_t.Data_t* self, char* text)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 1;
        *(int*)self = SysAllocString(text);
        // Because of the text check, a null text never raises the error and simply leaves 0 at
        // offset 0. Only a non-null string whose allocation returned 0 raises it.
        if (*(int*)self == 0 && text != null)
        {
            _com_issue_error(-2147024882);
        }
        return self;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool MethodEditDlgQuery(CMethodEditDlg* self)
    {
        // Always returns false, and self is not read.
        return false;
    }

    internal unsafe static void MethodEditDlgDoDataExchange(CMethodEditDlg* self, CDataExchange* pDX)
    {
        // MethodEditDlgOnUpdateControl stores a control id at offset 664 for the length of its
        // WndUpdateData call. Exchange then goes to MethodEditDlgUpdateControl for that id alone,
        // and the bindings below are skipped.
        if (*(int*)((nint)self + 664) != 0)
        {
            MethodEditDlgUpdateControl(self, (uint)(*(int*)((nint)self + 664)));
        }
        else
        {
            DDX_Control(pDX, 268, (CWnd*)((nint)self + 124));
            DDX_Control(pDX, 253, (CWnd*)((nint)self + 208));
            DDX_Control(pDX, 375, (CWnd*)((nint)self + 292));
            // Control 268 is both bound as a control at 124 and exchanged as a float with offset
            // 608, the value MethodEditDlgApplyChanges compares against the method.
            DDX_TalrelorXmlFloat(pDX, 268, (float*)((nint)self + 608));
            DDX_Control(pDX, 393, (CWnd*)((nint)self + 376));
        }
    }

    internal unsafe static void MethodEditDlgSaveMethod(CMethodEditDlg* self, _bstr_t* dest)
    {
        // The method at offset 792 is written to dest, then MethodEditDlgSetModified is called
        // with 0, while edit paths call it with 1.
        AssignBstr(dest, CoreFLRXmlMethodGetXml(*(int*)((nint)self + 792)));
        MethodEditDlgSetModified(self, 0);
    }

    /// <summary>
    /// Both the float and the enum are compared first. Both are written back together only if
    /// either differs, so an unchanged method is left untouched and
    /// MethodEditDlgSetModified(self, 1) is not called. For example, if only the mode at offset
    /// 796 changed, the float is rewritten with its current value as well.
    /// </summary>
    internal unsafe static void MethodEditDlgApplyChanges(CMethodEditDlg* self)
    {
        bool changed = false;
        // Offset 792 holds the edited method, the same object MethodEditDlgSaveMethod serializes.
        // Its float lives at offset 80 and its enum at offset 208.
        CoreFLRXmlMethod* method = (CoreFLRXmlMethod*)*(int*)((nint)self + 792);
        if (XmlFloatNotEquals((TalrelorXmlFloat*)((nint)method + 80), *(float*)((nint)self + 608)))
        {
            changed = true;
        }
        if (XmlEnumGetValue((TalrelorXmlEnum*)((nint)method + 208)) != *(int*)((nint)self + 796))
        {
            changed = true;
        }
        if (changed)
        {
            XmlFloatAssign((TalrelorXmlFloat*)((nint)method + 80), *(float*)((nint)self + 608));
            XmlEnumAssign((TalrelorXmlEnum*)((nint)method + 208), *(int*)((nint)self + 796));
            MethodEditDlgSetModified(self, 1);
        }
    }

    internal unsafe static AFX_MSGMAP* MethodEditDlgGetMessageMap(CMethodEditDlg* self)
    {
        return MethodEditDlgGetThisMessageMap();
    }

    /// <summary>
    /// Work is done only when hwndCaller equals this dialog's own window handle. Any other caller
    /// gets 0 and nothing changes.
    /// </summary>
    internal unsafe static int MethodEditDlgOnUpdateControl(CMethodEditDlg* self, uint id, int hwndCaller)
    {
        HWND__* hwnd;
        if (self == null)
        {
            hwnd = null;
        }
        else
        {
            hwnd = (HWND__*)*(int*)((nint)self + 32);
        }
        // hwndCaller goes through uint before widening, so it is zero-extended and compares bit
        // for bit with the stored handle.
        if ((nint)(nuint)(uint)hwndCaller == (nint)hwnd)
        {
            *(int*)((nint)self + 664) = (int)id;
            // The id is stored before the exchange so MethodEditDlgDoDataExchange sees it. It is
            // cleared right after, so a later WndUpdateData takes the normal binding path.
            WndUpdateData((CWnd*)self, 1);
            *(int*)((nint)self + 664) = 0;
        }
        return 0;
    }

    /// <summary>
    /// Posts rather than sends, so the message is handled after the current handler returns. wParam
    /// is 268, the number MethodEditDlgDoDataExchange binds as a control id, and lParam is the
    /// dialog's own handle.
    /// </summary>
    internal unsafe static void MethodEditDlgPostUpdate(CMethodEditDlg* self)
    {
        HWND__* hwnd;
        if (self == null)
        {
            hwnd = null;
        }
        else
        {
            hwnd = (HWND__*)*(int*)((nint)self + 32);
        }
        PostMessageA(*(int*)((nint)self + 32), 1074u, 268u, hwnd);
    }

    /// <summary>
    /// InToolTipRelay is set before the tooltip calls, so a nested call made while they run skips
    /// the relay. The tooltip at offset 668 is used only if it has a window. Default dialog
    /// processing's result is returned.
    /// </summary>
    internal unsafe static int MethodEditDlgPreTranslateMessage(CMethodEditDlg* self, tagMSG* pMsg)
    {
        int result;
        if (!InToolTipRelay)
        {
            InToolTipRelay = true;
            // Unlike ModeControlDlgPreTranslateMessage, this path checks the tooltip handle at 668
            // + 32 and guards against reentry before sending the two messages.
            if (*(int*)((nint)self + 668 + 32) != 0)
            {
                SendMessageA(*(int*)((nint)self + 668 + 32), 1025u, 1u, 0);
                SendMessageA(*(int*)((nint)self + 668 + 32), 1031u, 0u, pMsg);
            }
            InToolTipRelay = false;
        }
        result = DialogPreTranslateMessage((CDialog*)self, pMsg);
        return result;
    }

    /// <summary>
    /// Both arguments are ignored. WndUpdateWindow is called and 0 is returned.
    /// </summary>
    internal unsafe static int MethodEditDlgOnUserMessage(CMethodEditDlg* self, uint wParam, int lParam)
    {
        WndUpdateWindow((CWnd*)self);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool MethodEditDlgProcessEventPage(CMethodEditDlg* self)
    {
        bool result;
        // Offset 632 holds the event page pointer. With no page, false is returned, just as
        // EventPageProcessChild returns false with no child, so a caller sees false in both empty
        // cases.
        if (*(int*)((nint)self + 632) != 0)
        {
            result = EventPageProcessChild((CEventPage*)*(int*)((nint)self + 632));
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal unsafe static AFX_MSGMAP* ModeControlDlgGetMessageMap(CModeControlDlg* self)
    {
        return ModeControlDlgGetThisMessageMap();
    }

    /// <summary>
    /// Binds ten controls. The members at 116, 200 and 284 are the three mode controls that the
    /// SelectMode handlers message through the handle at member offset + 32.
    /// </summary>
    internal unsafe static void ModeControlDlgDoDataExchange(CModeControlDlg* self, CDataExchange* pDX)
    {
        DDX_Control(pDX, 516, (CWnd*)((nint)self + 1612));
        DDX_Control(pDX, 317, (CWnd*)((nint)self + 116));
        DDX_Control(pDX, 318, (CWnd*)((nint)self + 200));
        DDX_Control(pDX, 445, (CWnd*)((nint)self + 284));
        DDX_Control(pDX, 451, (CWnd*)((nint)self + 368));
        DDX_Control(pDX, 452, (CWnd*)((nint)self + 600));
        DDX_Control(pDX, 453, (CWnd*)((nint)self + 832));
        DDX_Control(pDX, 454, (CWnd*)((nint)self + 1064));
        DDX_Control(pDX, 501, (CWnd*)((nint)self + 1296));
        DDX_Control(pDX, 502, (CWnd*)((nint)self + 1528));
    }

    /// <summary>
    /// Offset 1812 holds the current mode, 1 to 3, and choosing the mode already in place does
    /// nothing. MethodEditDlgSetModified(methodEditDlg, 1) runs before MethodEditDlgChangeMode,
    /// even when the change is then refused.
    /// </summary>
    internal unsafe static void ModeControlDlgSelectMode1(CModeControlDlg* self)
    {
        if (*(int*)((nint)self + 1812) != 1)
        {
            int mode;
            // The method edit dialog is found through the parent of this dialog's window and
            // WndFromHandle, not through a stored pointer.
            var methodEditDlg = (CMethodEditDlg*)WndFromHandle(GetParent(*(int*)((nint)self + 32)));
            MethodEditDlgSetModified(methodEditDlg, 1);
            // On acceptance only the other two buttons are unchecked, and the stored mode is
            // updated before MethodEditDlgRefreshPages runs.
            if (MethodEditDlgChangeMode(methodEditDlg, 1))
            {
                *(int*)((nint)self + 1812) = 1;
                SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                MethodEditDlgRefreshPages(methodEditDlg);
            }
            else
            {
                // On refusal all three controls are set again from the stored mode. For example,
                // with stored mode 2, control 116 gets 0, 200 gets 1 and 284 gets 0. A stored
                // value outside 1 to 3 matches no case, and nothing is sent.
                mode = *(int*)((nint)self + 1812);
                switch (mode)
                {
                    case 1:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 1u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                        break;
                    case 2:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 1u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                        break;
                    case 3:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 1u, 0);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Follows the same sequence as ModeControlDlgSelectMode1 for mode 2. On acceptance the
    /// controls at 116 and 284 get 0, and the one at 200 is left as it is.
    /// </summary>
    internal unsafe static void ModeControlDlgSelectMode2(CModeControlDlg* self)
    {
        if (*(int*)((nint)self + 1812) != 2)
        {
            int mode;
            var methodEditDlg = (CMethodEditDlg*)WndFromHandle(GetParent(*(int*)((nint)self + 32)));
            MethodEditDlgSetModified(methodEditDlg, 1);
            if (MethodEditDlgChangeMode(methodEditDlg, 2))
            {
                *(int*)((nint)self + 1812) = 2;
                SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                MethodEditDlgRefreshPages(methodEditDlg);
            }
            else
            {
                mode = *(int*)((nint)self + 1812);
                switch (mode)
                {
                    case 1:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 1u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                        break;
                    case 2:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 1u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                        break;
                    case 3:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 1u, 0);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Follows the same sequence for mode 3. On acceptance the controls at 116 and 200 get 0, and
    /// the one at 284 is left as it is.
    /// </summary>
    internal unsafe static void ModeControlDlgSelectMode3(CModeControlDlg* self)
    {
        if (*(int*)((nint)self + 1812) != 3)
        {
            int mode;
            var methodEditDlg = (CMethodEditDlg*)WndFromHandle(GetParent(*(int*)((nint)self + 32)));
            MethodEditDlgSetModified(methodEditDlg, 1);
            if (MethodEditDlgChangeMode(methodEditDlg, 3))
            {
                *(int*)((nint)self + 1812) = 3;
                SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                MethodEditDlgRefreshPages(methodEditDlg);
            }
            else
            {
                mode = *(int*)((nint)self + 1812);
                switch (mode)
                {
                    case 1:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 1u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                        break;
                    case 2:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 1u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 0u, 0);
                        break;
                    case 3:
                        SendMessageA(*(int*)((nint)self + 116 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 200 + 32), 241u, 0u, 0);
                        SendMessageA(*(int*)((nint)self + 284 + 32), 241u, 1u, 0);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// An empty handler; value is discarded.
    /// </summary>
    internal unsafe static void ModeControlDlgIgnore(CModeControlDlg* self, int value)
    {
    }

    /// <summary>
    /// The two tooltip messages go to the handle at 1700 + 32 on every call, with no InToolTipRelay
    /// guard or handle check, and then DialogPreTranslateMessage's result is returned.
    /// </summary>
    internal unsafe static int ModeControlDlgPreTranslateMessage(CModeControlDlg* self, tagMSG* pMsg)
    {
        SendMessageA(*(int*)((nint)self + 1700 + 32), 1025u, 1u, 0);
        SendMessageA(*(int*)((nint)self + 1700 + 32), 1031u, 0u, pMsg);
        return DialogPreTranslateMessage((CDialog*)self, pMsg);
    }

    /// <summary>
    /// A null pointer is stored first, so the object holds 0 even if _com_issue_error is reached.
    /// Any nonzero argument reaches that call.
    /// </summary>
    internal unsafe static dh* ComPtrConstructNull(dh* self, int @null)
    {
        *(int*)self = 0;
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        return self;
    }

    /// <summary>
    /// The argument must be 0, or _com_issue_error is called. The two flag steps invert twice: a
    /// stored 0 gives isNull 1, then notNull 0, then false, and any nonzero pointer gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ComPtrNotEqualsNull(dh* self, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        byte isNull;
        if (*(int*)self == 0)
        {
            isNull = 1;
        }
        else
        {
            isNull = 0;
        }
        bool result;
        byte nullFlag = isNull;
        int notNull;
        if (nullFlag == 0)
        {
            notNull = 1;
        }
        else
        {
            notNull = 0;
        }
        result = notNull != 0;
        return result;
    }

    /// <summary>
    /// Makes the same argument check, then returns true exactly when the pointer at offset 0 is 0,
    /// the inverse of ComPtrNotEqualsNull.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool ComPtrEqualsNull(dh* self, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }
        int isNull;
        if (*(int*)self == 0)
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
    /// Message 177 carries the start in wParam and the end in lParam. Message 183 follows only when
    /// bNoScroll is 0.
    /// </summary>
    internal unsafe static void EditSetSel(CEdit* self, int nStartChar, int nEndChar, int bNoScroll)
    {
        SendMessageA(*(int*)((nint)self + 32), 177u, (uint)nStartChar, nEndChar);
        if (bNoScroll == 0)
        {
            SendMessageA(*(int*)((nint)self + 32), 183u, 0u, 0);
        }
    }

    internal unsafe static void WndOnMouseMove(CWnd* self, uint nFlags, CPoint point)
    {
        WndDefault(self);
    }

    internal unsafe static int WndOnCreate(CWnd* self, tagCREATESTRUCTA* lpCreateStruct)
    {
        return WndDefault(self);
    }

    /// <summary>
    /// Sends 1031 with the message pointer as lParam, the same message both PreTranslateMessage
    /// handlers send directly.
    /// </summary>
    internal unsafe static void ToolTipRelayEvent(CToolTipCtrl* self, tagMSG* lpMsg)
    {
        SendMessageA(*(int*)((nint)self + 32), 1031u, 0u, lpMsg);
    }

    /// <summary>
    /// The child handle from ChildWindowFromPoint is mapped back to a CWnd through WndFromHandle.
    /// </summary>
    internal unsafe static CWnd* WndChildWindowFromPoint(CWnd* self, tagPOINT point)
    {
        return WndFromHandle(ChildWindowFromPoint(*(int*)((nint)self + 32), point));
    }

    /// <summary>
    /// Stores x at offset 0 and y at offset 4. For example, PointConstruct(p, 3, 7) leaves 3 and
    /// then 7.
    /// </summary>
    internal unsafe static CPoint* PointConstruct(CPoint* self, int initX, int initY)
    {
        *(int*)self = initX;
        *(int*)((nint)self + 4) = initY;
        return self;
    }

    internal unsafe static void WndOnSysCommand(CWnd* self, uint nID, int lParam)
    {
        WndDefault(self);
    }

    /// <summary>
    /// bRedraw is passed unchanged as the wParam of message 11.
    /// </summary>
    internal unsafe static void WndSetRedraw(CWnd* self, int bRedraw)
    {
        SendMessageA(*(int*)((nint)self + 32), 11u, (uint)bRedraw, 0);
    }

    /// <summary>
    /// Width is the value at offset 8 minus the value at offset 0. Left 10 and right 50 give 40,
    /// and a reversed rect gives a negative width.
    /// </summary>
    internal unsafe static int RectWidth(CRect* self)
    {
        return *(int*)((nint)self + 8) - *(int*)self;
    }

    /// <summary>
    /// Height is the value at offset 12 minus the value at offset 4. Top 5 and bottom 25 give 20.
    /// </summary>
    internal unsafe static int RectHeight(CRect* self)
    {
        return *(int*)((nint)self + 12) - *(int*)((nint)self + 4);
    }

    internal unsafe static int WndPostMessage(CWnd* self, uint message, uint wParam, int lParam)
    {
        return PostMessageA(*(int*)((nint)self + 32), message, wParam, lParam);
    }

    internal unsafe static CMenu* WndGetSystemMenu(CWnd* self, int bRevert)
    {
        return MenuFromHandle(GetSystemMenu(*(int*)((nint)self + 32), bRevert));
    }

    /// <summary>
    /// The flag goes in wParam and the icon in lParam, and SendMessageA's result is returned as an
    /// HICON__*.
    /// </summary>
    internal unsafe static HICON__* WndSetIcon(CWnd* self, HICON__* hIcon, int bBigIcon)
    {
        return SendMessageA(*(int*)((nint)self + 32), 128u, (uint)bBigIcon, hIcon);
    }

    /// <summary>
    /// Reinterprets the same memory and makes no copy, so writes through the result change this
    /// CRect.
    /// </summary>
    internal unsafe static tagRECT* RectToTagRect(CRect* self)
    {
        return (tagRECT*)self;
    }

    internal unsafe static CRect* RectSelf(CRect* self)
    {
        return self;
    }

    internal unsafe static void ToolTipActivate(CToolTipCtrl* self, int bActivate)
    {
        SendMessageA(*(int*)((nint)self + 32), 1025u, (uint)bActivate, 0);
    }

    /// <summary>
    /// Only the low 16 bits of iTime reach lParam. 70000 becomes 4464, and -1 becomes 65535.
    /// </summary>
    internal unsafe static void ToolTipSetDelayTime(CToolTipCtrl* self, uint dwDuration, int iTime)
    {
        SendMessageA(*(int*)((nint)self + 32), 1027u, dwDuration, (ushort)(iTime & 65535));
    }

    internal unsafe static CWnd* WndGetParent(CWnd* self)
    {
        return WndFromHandle(GetParent(*(int*)((nint)self + 32)));
    }

    /// <summary>
    /// Unlike the other wrappers, which read offset 32 directly, this one accepts a null self and
    /// returns a null handle for it.
    /// </summary>
    internal unsafe static HWND__* WndGetSafeHwnd(CWnd* self)
    {
        int handle;
        if (self == null)
        {
            handle = 0;
        }
        else
        {
            handle = *(int*)((nint)self + 32);
        }
        return (HWND__*)handle;
    }

    internal unsafe static void WndGetClientRect(CWnd* self, tagRECT* lpRect)
    {
        GetClientRect(*(int*)((nint)self + 32), lpRect);
    }

    internal unsafe static void WndInvalidateRect(CWnd* self, tagRECT* lpRect, int bErase)
    {
        InvalidateRect(*(int*)((nint)self + 32), lpRect, bErase);
    }

    internal unsafe static void RegisterSecondCleanup()
    {
        _atexit_m(&cps);
    }

    /// <summary>
    /// Reads the owning dialog pointer at offset 136, the same offset EventPageOnChange uses for
    /// its MethodEditDlgSetModified call.
    /// </summary>
    internal unsafe static CMethodEditDlg* ScanPageGetMethodEditDlg(CScanPage* self)
    {
        return (CMethodEditDlg*)*(int*)((nint)self + 136);
    }

    /// <summary>
    /// Several ids are both bound as controls and exchanged as values. Ids 353 to 355, 457, 458,
    /// 460 and 461 map to ints at offsets 200 to 236, and the combos 459, 462, 314 and 307 map to
    /// indexes at 228, 240, 248 and 252.
    /// </summary>
    internal unsafe static void ScanPageDoDataExchange(CScanPage* self, CDataExchange* pDX)
    {
        DDX_Control(pDX, 351, (CWnd*)((nint)self + 2540));
        DDX_Control(pDX, 352, (CWnd*)((nint)self + 2624));
        DDX_Control(pDX, 353, (CWnd*)((nint)self + 2708));
        DDX_Control(pDX, 354, (CWnd*)((nint)self + 2792));
        DDX_Control(pDX, 355, (CWnd*)((nint)self + 2876));
        DDX_Control(pDX, 330, (CWnd*)((nint)self + 2960));
        DDX_Control(pDX, 457, (CWnd*)((nint)self + 3044));
        DDX_Control(pDX, 458, (CWnd*)((nint)self + 3128));
        DDX_Control(pDX, 459, (CWnd*)((nint)self + 3212));
        DDX_Control(pDX, 460, (CWnd*)((nint)self + 3296));
        DDX_Control(pDX, 461, (CWnd*)((nint)self + 3380));
        DDX_Control(pDX, 462, (CWnd*)((nint)self + 3464));
        DDX_Control(pDX, 483, (CWnd*)((nint)self + 3548));
        DDX_Control(pDX, 214, (CWnd*)((nint)self + 3632));
        DDX_Control(pDX, 356, (CWnd*)((nint)self + 3716));
        DDX_Control(pDX, 359, (CWnd*)((nint)self + 3948));
        DDX_Control(pDX, 288, (CWnd*)((nint)self + 4180));
        DDX_Control(pDX, 314, (CWnd*)((nint)self + 4264));
        DDX_Control(pDX, 307, (CWnd*)((nint)self + 4348));
        DDX_Control(pDX, 394, (CWnd*)((nint)self + 4432));
        DDX_Control(pDX, 316, (CWnd*)((nint)self + 4516));
        DDX_Check(pDX, 277, (int*)((nint)self + 268));
        DDX_TalrelorXmlInt(pDX, 353, (int*)((nint)self + 200));
        DDX_TalrelorXmlInt(pDX, 354, (int*)((nint)self + 204));
        DDX_TalrelorXmlInt(pDX, 355, (int*)((nint)self + 208));
        DDX_TalrelorXmlInt(pDX, 457, (int*)((nint)self + 220));
        DDX_TalrelorXmlInt(pDX, 458, (int*)((nint)self + 224));
        DDX_CBIndex(pDX, 459, (int*)((nint)self + 228));
        DDX_TalrelorXmlInt(pDX, 460, (int*)((nint)self + 232));
        DDX_TalrelorXmlInt(pDX, 461, (int*)((nint)self + 236));
        DDX_CBIndex(pDX, 462, (int*)((nint)self + 240));
        DDX_Check(pDX, 302, (int*)((nint)self + 244));
        DDX_CBIndex(pDX, 314, (int*)((nint)self + 248));
        DDX_CBIndex(pDX, 307, (int*)((nint)self + 252));
        DDX_TalrelorXmlFloat(pDX, 316, (float*)((nint)self + 256));
        DDX_TalrelorXmlFloat(pDX, 288, (ATL.CStringT*)((nint)self + 260));
        DDX_Text(pDX, 214, (ATL.CStringT*)((nint)self + 264));
        DDX_Control(pDX, 391, (CWnd*)((nint)self + 4600));
        DDX_Control(pDX, 467, (CWnd*)((nint)self + 272));
        DDX_Control(pDX, 466, (CWnd*)((nint)self + 356));
        DDX_Control(pDX, 480, (CWnd*)((nint)self + 440));
        DDX_Control(pDX, 465, (CWnd*)((nint)self + 524));
        DDX_Control(pDX, 477, (CWnd*)((nint)self + 608));
        DDX_Control(pDX, 478, (CWnd*)((nint)self + 692));
        DDX_Control(pDX, 357, (CWnd*)((nint)self + 776));
        DDX_Control(pDX, 358, (CWnd*)((nint)self + 860));
        DDX_Control(pDX, 455, (CWnd*)((nint)self + 944));
        DDX_Control(pDX, 456, (CWnd*)((nint)self + 1028));
        DDX_Control(pDX, 476, (CWnd*)((nint)self + 1112));
        DDX_Control(pDX, 479, (CWnd*)((nint)self + 1196));
        DDX_Control(pDX, 463, (CWnd*)((nint)self + 1280));
        DDX_Control(pDX, 486, (CWnd*)((nint)self + 1364));
        DDX_Control(pDX, 464, (CWnd*)((nint)self + 1448));
        DDX_Control(pDX, 471, (CWnd*)((nint)self + 1532));
        DDX_Control(pDX, 472, (CWnd*)((nint)self + 1616));
        DDX_Control(pDX, 470, (CWnd*)((nint)self + 1700));
        DDX_Control(pDX, 473, (CWnd*)((nint)self + 1784));
        DDX_Control(pDX, 475, (CWnd*)((nint)self + 1868));
        DDX_Control(pDX, 474, (CWnd*)((nint)self + 1952));
        DDX_Control(pDX, 481, (CWnd*)((nint)self + 2036));
        DDX_Control(pDX, 482, (CWnd*)((nint)self + 2120));
        DDX_Control(pDX, 468, (CWnd*)((nint)self + 2204));
        DDX_Control(pDX, 469, (CWnd*)((nint)self + 2288));
        DDX_Control(pDX, 484, (CWnd*)((nint)self + 2372));
        DDX_Control(pDX, 485, (CWnd*)((nint)self + 2456));
    }

    internal unsafe static AFX_MSGMAP* ScanPageGetMessageMap(CScanPage* self)
    {
        return ScanPageGetThisMessageMap();
    }

    /// <summary>
    /// Each enum of the method fills a combo bound in ScanPageDoDataExchange: 6660 fills control
    /// 314 at 4264, 6532 fills 307 at 4348, 4400 fills 462 at 3464 and 4024 fills 459 at 3212, all
    /// with 0 and false.
    /// </summary>
    internal unsafe static void ScanPageFillCombos(CScanPage* self)
    {
        CoreFLRXmlMethod* method = ScanPageGetMethod(self);
        XmlEnumFillCombo((TalrelorXmlEnum*)((nint)method + 6660), (CComboBox*)((nint)self + 4264), 0, false);
        XmlEnumFillCombo((TalrelorXmlEnum*)((nint)method + 6532), (CComboBox*)((nint)self + 4348), 0, false);
        XmlEnumFillCombo((TalrelorXmlEnum*)((nint)method + 4400), (CComboBox*)((nint)self + 3464), 0, false);
        XmlEnumFillCombo((TalrelorXmlEnum*)((nint)method + 4024), (CComboBox*)((nint)self + 3212), 0, false);
    }

    /// <summary>
    /// Both outputs are zeroed first, so any unmatched path leaves the range at 0 to 0. If control
    /// 394 at 4432 answers 3, control 314 is never asked. Otherwise a selection of 0 or 1 gives 1
    /// to 5.
    /// </summary>
    internal unsafe static void ScanPageGetTimeConstantRange(CScanPage* self, float* minTC, float* maxTC)
    {
        *minTC = 0f;
        *maxTC = 0f;
        if (SendMessageA(*(int*)((nint)self + 4432 + 32), 327u, 0u, 0) != 3)
        {
            int selection = SendMessageA(*(int*)((nint)self + 4264 + 32), 327u, 0u, 0);
            switch (selection)
            {
                case 0:
                    *minTC = 1f;
                    *maxTC = 5f;
                    break;
                case 1:
                    *minTC = 1f;
                    *maxTC = 5f;
                    break;
            }
        }
    }

    /// <summary>
    /// Edit changes and combo changes only pull control values into members. Neither marks the
    /// owning dialog modified, unlike EventPageOnChange.
    /// </summary>
    internal unsafe static void ScanPageOnEditChange(CScanPage* self)
    {
        WndUpdateData((CWnd*)self, 1);
    }

    internal unsafe static void ScanPageOnComboChange(CScanPage* self)
    {
        WndUpdateData((CWnd*)self, 1);
    }

    /// <summary>
    /// The copy comes from bpk(src). AtlThrow is reached only when the source is non-null and the
    /// copy is 0, so copying a null source gives null without error.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static ATL.CComBSTR* ComBstrCopyConstruct(ATL.CComBSTR* self, ATL.CComBSTR* src)
    {
        *(int*)self = bpk(src);
        int sourceIsNull;
        if (*(int*)src == 0)
        {
            sourceIsNull = 1;
        }
        else
        {
            sourceIsNull = 0;
        }
        if (sourceIsNull == 0)
        {
            int copyIsNull;
            if (*(int*)self == 0)
            {
                copyIsNull = 1;
            }
            else
            {
                copyIsNull = 0;
            }
            if (copyIsNull != 0)
            {
                AtlThrow(-2147024882);
            }
        }
        return self;
    }

    /// <summary>
    /// The type is cleared to 0 first so VariantCopy sees an empty destination. On failure the
    /// destination records type 10 and the HRESULT at offset 8 before AtlThrow is called.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static ATL.CComVariant* ComVariantCopyConstruct(ATL.CComVariant* self, ATL.CComVariant* varSrc)
    {
        *(short*)self = 0;
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0)
        {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
            AtlThrow(hr);
        }
        return self;
    }

    /// <summary>
    /// Returns VariantCopy's HRESULT unchecked and leaves failure to the caller.
    /// ComVariantCopyOrThrow is the form that throws.
    /// </summary>
    internal unsafe static int ComVariantInternalCopy(ATL.CComVariant* self, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)self, pSrc);
    }

    /// <summary>
    /// The type is not cleared first, unlike in ComVariantCopyConstruct, so self must already hold
    /// a variant that VariantCopy can release before copying.
    /// </summary>
    internal unsafe static void ComVariantCopyOrThrow(ATL.CComVariant* self, tagVARIANT* pSrc)
    {
        int hr = VariantCopy((tagVARIANT*)self, pSrc);
        if (hr < 0)
        {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = hr;
            AtlThrow(hr);
        }
    }

    /// <summary>
    /// Copies the whole span as one 64-bit value.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static ATL.CFileTimeSpan* FileTimeSpanAssign(ATL.CFileTimeSpan* self, ATL.CFileTimeSpan* span)
    {
        *(long*)self = *(long*)span;
        return self;
    }

    /// <summary>
    /// Only the string at offset 20 of self is emptied. arSrc is not read, and self is returned.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static CArchive* ArchiveAssign(CArchive* self, CArchive* arSrc)
    {
        StringEmpty((ATL.CStringT*)((nint)self + 20));
        return self;
    }

    /// <summary>
    /// Returns self unchanged, and dcSrc is not read.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal unsafe static CDumpContext* DumpContextAssign(CDumpContext* self, CDumpContext* dcSrc)
    {
        return self;
    }

    /// <summary>
    /// Offset 0 ends up with AfxIsModuleDll's result and offset 4 with the instance handle.
    /// InternalDllMain is called with 1 only when offset 0 is nonzero.
    /// </summary>
    internal unsafe static PostDllMain* PostDllMainConstruct(PostDllMain* self)
    {
        *(int*)self = 0;
        *(int*)self = AfxIsModuleDll();
        HINSTANCE__* instance = AfxGetInstanceHandleHelper();
        *(int*)((nint)self + 4) = (int)instance;
        if (*(int*)self != 0)
        {
            InternalDllMain(instance, 1u, 0);
        }
        return self;
    }

    /// <summary>
    /// Mirrors the constructor: the saved instance is passed with 0 only under the same flag, so
    /// destruction reaches InternalDllMain exactly when construction did.
    /// </summary>
    internal unsafe static void PostDllMainDestruct(PostDllMain* self)
    {
        if (*(int*)self != 0)
        {
            InternalDllMain(*(int*)((nint)self + 4), 0u, 0);
        }
    }

    /// <summary>
    /// RawDllMain is called with 1 here and with 0 in PostRawDllMainDestruct, in both cases
    /// unconditionally.
    /// </summary>
    internal unsafe static PostRawDllMain* PostRawDllMainConstruct(PostRawDllMain* self)
    {
        RawDllMain(0, 1u, 0);
        return self;
    }

    internal unsafe static void PostRawDllMainDestruct(PostRawDllMain* self)
    {
        RawDllMain(0, 0u, 0);
    }

    /// <summary>
    /// The detach is registered with _atexit_m right after the attach call, so RawDllMainDetach
    /// runs at exit.
    /// </summary>
    internal unsafe static void RawDllMainAttach()
    {
        RawDllMain(0, 1u, 0);
        _atexit_m(&RawDllMainDetach);
    }

    internal unsafe static void RawDllMainDetach()
    {
        RawDllMain(0, 0u, 0);
    }

    /// <summary>
    /// uint.MaxValue in __native_dllmain_reason gives false. Any other value, including 0 and 1,
    /// gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInDllMain()
    {
        int state;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            state = 0;
        }
        else
        {
            state = 1;
        }
        return state != 0;
    }

    /// <summary>
    /// True only for reason 1. IsInProcessDetach is true only for 0, and uint.MaxValue gives false
    /// in both.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInProcessAttach()
    {
        return __native_dllmain_reason == 1u;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInProcessDetach()
    {
        return __native_dllmain_reason == 0u;
    }

    /// <summary>
    /// Applies the same test as IsInDllMain, to __native_vcclrit_reason.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInVcclrit()
    {
        int state;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            state = 0;
        }
        else
        {
            state = 1;
        }
        return state != 0;
    }

    /// <summary>
    /// True when outside DllMain or when __native_vcclrit_reason is set; otherwise true only if the
    /// DllMain reason is neither 1 nor 0. Reason 1 with vcclrit at uint.MaxValue gives false, and
    /// reason 2 gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSafeForManagedCode()
    {
        int inDllMain;
        if (__native_dllmain_reason == uint.MaxValue)
        {
            inDllMain = 0;
        }
        else
        {
            inDllMain = 1;
        }
        if (inDllMain == 0)
        {
            return true;
        }
        int inVcclrit;
        if (__native_vcclrit_reason == uint.MaxValue)
        {
            inVcclrit = 0;
        }
        else
        {
            inVcclrit = 1;
        }
        if (inVcclrit != 0)
        {
            return true;
        }
        int state;
        if (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u)
        {
            state = 1;
        }
        else
        {
            state = 0;
        }
        return state != 0;
    }

    /// <summary>
    /// cookie is ignored, and 0 is returned after the GC.KeepAlive call.
    /// </summary>
    internal unsafe static int KeepAliveCallback(void* cookie)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so the startup-state test belongs only to the cts()
    /// branch. ctr() true with bih false gives true whatever the startup state is, and cts() is
    /// then not called.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        int state;
        if (ctr() && !bih || cts() && !bij && __native_startup_state == default(__enative_startup_state))
        {
            state = 1;
        }
        else
        {
            state = 0;
        }
        return state != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetInitializedFlag()
    {
        return bii;
    }

    /// <summary>
    /// Clearing UnloadRegistered makes DomainUnload skip its body until the flag is set again.
    /// </summary>
    internal static void ResetUnloadRegistered()
    {
        UnloadRegistered = 0;
    }

    internal static void ResetUnloadHandled()
    {
        UnloadHandled = 0;
    }

    internal static void ResetStartupFlag()
    {
        bhu = false;
    }

    /// <summary>
    /// Each of the four resets stores the default b.Progress.State in a different field.
    /// </summary>
    internal static void ResetProgressState1()
    {
        bic = default(b.Progress.State);
    }

    internal static void ResetProgressState2()
    {
        bhx = default(b.Progress.State);
    }

    internal static void ResetProgressState3()
    {
        bif = default(b.Progress.State);
    }

    internal static void ResetProgressState4()
    {
        bhs = default(b.Progress.State);
    }

    internal static unsafe void InitializeDefaultAppDomain(b.LanguageSupport* self)
    {
        // The message is set before ctv runs, so it is already in place during that step.
        SetFailureMessage((ui*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ctv();
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(b.LanguageSupport* self)
    {
        SetFailureMessage((ui*)self, "The C++ module failed to load during registration for the unload events.\n");
        // Registers DomainUnload, whose UnloadRegistered and UnloadHandled guards decide whether
        // it does any work.
        ModuleUninitializerAddHandler(new System.EventHandler(DomainUnload));
    }

    internal static void RunAppExitCallback()
    {
        // Calls _app_exit_callback directly, without DomainUnload's UnloadRegistered,
        // UnloadHandled or LoadedDomains checks.
        _app_exit_callback();
    }

    internal unsafe static int NativeExitCallback(void* cookie)
    {
        // _exit_callback runs before any flag is cleared. cookie is ignored, and 0 is always
        // returned.
        _exit_callback();
        bih = false;
        // _cexit and the startup-state reset run only while DefaultDomainInitialized is set.
        // Clearing it keeps a second call from repeating them, while bih and bij are cleared
        // every time.
        if (DefaultDomainInitialized)
        {
            _cexit();
            __native_startup_state = default(__enative_startup_state);
            DefaultDomainInitialized = false;
        }
        bij = false;
        return 0;
    }

    [System.Runtime.ConstrainedExecution.PrePrepareMethod]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    internal unsafe static void DomainUnload(object source, System.EventArgs arguments)
    {
        // Runs only if unload handling was registered (UnloadRegistered nonzero) and at most once.
        // Interlocked.Exchange sets UnloadHandled to 1, so only the first caller sees 0.
        // ResetUnloadHandled must clear UnloadHandled before this can run again.
        if (UnloadRegistered != 0 && System.Threading.Interlocked.Exchange(ref UnloadHandled, 1) == 0)
        {
            // Every caller that gets past the guard runs _app_exit_callback. Only the one whose
            // decrement brings LoadedDomains to 0 also runs cum, and only after that callback.
            bool isLast = System.Threading.Interlocked.Decrement(ref LoadedDomains) == 0;
            // The decrement happens before this call, so LoadedDomains already counts this unload
            // while _app_exit_callback runs.
            _app_exit_callback();
            if (isLast)
            {
                cum();
            }
        }
    }
}

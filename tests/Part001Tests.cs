// Part 001: Module1's method-editor helpers on the native stand-ins.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class Part001Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this constructor runs before every one. It
    /// resets Module1's static flags, counters, unload handler and logs, because the tests share
    /// those statics and a value left by one test would change another's result.
    /// </summary>
    public Part001Tests()
    {
        Module1.RefuseModeChange = Module1.HasNativeInitializers = false;
        Module1.__native_startup_state = default;
        Module1.InToolTipRelay = Module1.DefaultDomainInitialized = Module1.bih = Module1.bij = false;
        Module1.UnloadRegistered = Module1.UnloadHandled = 0;
        Module1.LoadedDomains = 1;
        Module1.__native_dllmain_reason = Module1.__native_vcclrit_reason = uint.MaxValue;
        Module1.AppExitCalls = Module1.CexitCalls = 0;
        Module1.UnloadHandlers = null;
        Module1.AtExit.Clear();
        Module1.Log.Clear();
    }

    /// <summary>A dialog created under parent, its controls bound by one UpdateData(FALSE).</summary>
    static T* Dialog<T>(delegate*<T*, CDataExchange*, void> ddx, void* parent = null) where T : unmanaged
    {
        // New keeps the data-exchange function with the object, so the UpdateData call below runs
        // it for this type.
        T* dialog = Module1.New<T>(ddx);
        Module1.CreateDialogFromId((CDialog*)dialog, 100, (CWnd*)parent);
        Module1.WndUpdateData((CWnd*)dialog, 0);
        return dialog;
    }

    /// <summary>
    /// Reads the window handle kept 32 bytes past obj, or past a member at offset. For example,
    /// Win(page, 1032) reads the int at page + 1064 and looks up the window with that handle.
    /// </summary>
    static NativeWindow Win(void* obj, int offset = 0) => NativeWindow.Of(*(int*)((nint)obj + offset + 32));

    static NativeWindow NewWindow(CWnd* wnd, int parent = 0)
    {
        NativeWindow w = NativeWindow.Create(parent, 0);
        // Links both ways: the window records the object's address, and the handle is written at
        // offset 32, the slot Win reads, so wrapper calls on wnd reach this window.
        w.Object = (nint)wnd;
        *(int*)((nint)wnd + 32) = w.Handle;
        return w;
    }

    static ATL.CStringT* Str(string text)
    {
        // Allocated in low memory so its address fits the 32-bit ints in which the code stores
        // pointers.
        var str = LowMemory.New<ATL.CStringT>();
        Module1.SetText(str, text);
        return str;
    }

    static int Bstr(string text)
    {
        fixed (char* s = text)
        {
            // The byte length is twice the char count, so the whole UTF-16 text goes into the
            // BSTR, embedded NULs included; "a\0b" gives 6 bytes.
            return (int)Module1.SysAllocStringByteLen(s, (uint)text.Length * 2);
        }
    }

    static void Fill(CComboBox* combo, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Items are named "item 0", "item 1" and so on; the tests depend only on how many
            // there are.
            Module1.ComboAddString(combo, LowMemory.Ansi("item " + i));
        }
    }

    static CMethodEditDlg* EditDialog(out CoreFLRXmlMethod* method)
    {
        method = LowMemory.New<CoreFLRXmlMethod>();
        // The method pointer is written at offset 792 before the dialog is created and bound, so
        // the first data exchange already sees it.
        CMethodEditDlg* dialog = Module1.New<CMethodEditDlg>(&Module1.MethodEditDlgDoDataExchange);
        *(int*)((nint)dialog + 792) = (int)method;
        Module1.CreateDialogFromId((CDialog*)dialog, 100, null);
        Module1.WndUpdateData((CWnd*)dialog, 0);
        return dialog;
    }

    [Fact]
    public void RowCommandsActOnTheClickedRowAndUndo()
    {
        CMethodEditorGrid* editor = LowMemory.New<CMethodEditorGrid>();
        // The grid core sits 84 bytes into the editor, and EditorGrid.Of keys its fake rows by
        // that address. Every command is given the core, not the editor.
        var core = (CGXGridCore*)((nint)editor + 84);
        EditorGrid grid = EditorGrid.Of((nint)core);
        grid.Rows.AddRange(new[] { "a", "b", "c" });
        // Rows are counted from 1: clicking row 2 picks "b", the row the delete below removes, and
        // the click handler returns 1.
        Assert.Equal(1, Module1.EditorGridOnClickedRowCol(editor, 2, 1, 0, default));

        var delete = LowMemory.New<CDeleteRowCmd>();
        Assert.Equal(1, Module1.DeleteRowCmdExecute(delete, core, GXCmdType.gxDo));
        Assert.Equal(new[] { "a", "c" }, grid.Rows);
        // Undo puts the deleted row back in the same place, so the command object must keep what
        // it removed.
        Assert.Equal(1, Module1.DeleteRowCmdExecute(delete, core, GXCmdType.gxUndo));
        Assert.Equal(new[] { "a", "b", "c" }, grid.Rows);

        // Trace: cut takes "b" from the current row 2, leaving a, c. Clicking row 1 makes it
        // current. Paste puts "b" before it (b, a, c), insert adds an empty row before it ("", b,
        // a, c), and append adds one at the end, giving the five rows asserted.
        Module1.CutRowCmdExecute(LowMemory.New<CCutRowCmd>(), core, GXCmdType.gxDo);
        Module1.EditorGridOnClickedRowCol(editor, 1, 1, 0, default);
        Module1.PasteRowCmdExecute(LowMemory.New<CPasteRowCmd>(), core, GXCmdType.gxDo);
        Module1.InsertRowCmdExecute(LowMemory.New<CInsertRowCmd>(), core, GXCmdType.gxDo);
        var append = LowMemory.New<CAppendRowCmd>();
        Module1.AppendRowCmdExecute(append, core, GXCmdType.gxDo);
        Assert.Equal(new[] { "", "b", "a", "c", "" }, grid.Rows);

        // Copy keeps all five rows, so after clear empties the grid, paste table brings five back.
        Module1.CopyTableCmdExecute(LowMemory.New<CCopyTableCmd>(), core, GXCmdType.gxDo);
        Module1.ClearTableCmdExecute(LowMemory.New<CClearTableCmd>(), core, GXCmdType.gxDo);
        Assert.Empty(grid.Rows);
        Module1.PasteTableCmdExecute(LowMemory.New<CPasteTableCmd>(), core, GXCmdType.gxDo);
        Assert.Equal(5, grid.Rows.Count);

        // A destroyed command has nothing left to undo; every command shares CGXCommand's runtime class.
        Module1.AppendRowCmdDestruct(append);
        Assert.Equal(0, Module1.AppendRowCmdExecute(append, core, GXCmdType.gxUndo));
        Assert.True(Module1.ClearTableCmdGetRuntimeClass() == Module1.PasteRowCmdGetRuntimeClass());
        Assert.True(Module1.EditorGridAcceptsRow(editor, 1, 7));
    }

    [Theory]
    [InlineData(0u, 1, 3)]
    [InlineData(4u, 0, 1)]
    [InlineData(5u, 0, 1)]
    public void ClickWithShiftBitIsNotForwarded(uint flags, int result, int currentRow)
    {
        CMethodEditorGrid* editor = LowMemory.New<CMethodEditorGrid>();
        var core = (CGXGridCore*)((nint)editor + 84);
        EditorGrid.Of((nint)core).Row = 1;
        // Flags 4 and 5 both have bit value 4 set. The click then returns 0 and the current row
        // stays 1. With 0 the click returns 1 and row 3 becomes current.
        Assert.Equal(result, Module1.EditorGridOnClickedRowCol(editor, 3, 2, flags, default));
        Assert.Equal(currentRow, EditorGrid.Of((nint)core).Row);
    }

    [Fact]
    public void CommandWithoutGridOrRowFails()
    {
        // A null grid core gives 0. The next case has a grid but no clicked row, which also gives
        // 0.
        Assert.Equal(0, Module1.DeleteRowCmdExecute(LowMemory.New<CDeleteRowCmd>(), null, GXCmdType.gxDo));
        var core = (CGXGridCore*)((nint)LowMemory.New<CMethodEditorGrid>() + 84);
        Assert.Equal(0, Module1.CutRowCmdExecute(LowMemory.New<CCutRowCmd>(), core, GXCmdType.gxDo));
    }

    [Theory]
    [InlineData("-12.5", true)]
    [InlineData(".5", true)]
    [InlineData("+7", true)]
    [InlineData("3 ", true)]
    [InlineData("1.2.3", false)]
    [InlineData("1e5", false)]
    [InlineData(" 5", false)]
    [InlineData("", false)]
    [InlineData("--1", false)]
    public void ValidateNumericValue(string text, bool valid)
    {
        // Accepted: an optional leading sign, digits with at most one point, and trailing spaces.
        // Rejected: a second point or sign, an exponent, a leading space and the empty string. The
        // first argument is null, so the check must not depend on it.
        Assert.Equal(valid, Module1.ValidateNumericValue(null, Str(text)));
    }

    [Fact]
    public void EditedValueIsAppliedAndSaved()
    {
        CMethodEditDlg* dialog = EditDialog(out CoreFLRXmlMethod* method);
        // Control 268 is a child of the dialog's window. Setting its text and then calling
        // UpdateData(1) moves "2.5" into the dialog.
        NativeWindow value = NativeWindow.Child(Win(dialog).Handle, 268);
        value.Text = "2.5";
        Module1.WndUpdateData((CWnd*)dialog, 1);
        *(int*)((nint)dialog + 796) = 2;

        // Apply copies the dialog's value and the mode written at offset 796 into the method. It
        // stores 2.5 as a float at method + 80 and 2 as an int at method + 208, and marks the
        // dialog modified, so IsUnmodified returns 0.
        Module1.MethodEditDlgApplyChanges(dialog);
        Assert.Equal(2.5f, *(float*)((nint)method + 80));
        Assert.Equal(2, *(int*)((nint)method + 208));
        Assert.Equal(0, Module1.MethodEditDlgIsUnmodified(dialog));

        var saved = LowMemory.New<_bstr_t>();
        // Saving writes the XML into saved, whose first int points to a block whose first int is
        // the BSTR. It also clears the modified mark.
        Module1.MethodEditDlgSaveMethod(dialog, saved);
        Assert.Equal("<Method value=\"2.5\" mode=\"2\"/>", Module1.BstrText(*(int*)*(int*)saved));
        Assert.Equal(1, Module1.MethodEditDlgIsUnmodified(dialog));

        // Nothing changed: the method is left alone and not marked modified.
        Module1.MethodEditDlgApplyChanges(dialog);
        Assert.Equal(1, Module1.MethodEditDlgIsUnmodified(dialog));
    }

    [Fact]
    public void PostedUpdateReachesOnlyItsOwnDialog()
    {
        CMethodEditDlg* dialog = EditDialog(out _);
        int hwnd = Win(dialog).Handle;
        // The update is posted, not sent, so it is read back from the posted-message record. It
        // goes to the dialog's own window with message 1074, control ID 268 as wParam and the
        // dialog's handle as lParam.
        Module1.MethodEditDlgPostUpdate(dialog);
        var posted = NativeWindow.Posted.Last();
        Assert.Equal((hwnd, 1074u, 268u, (nint)hwnd), posted);

        // An lParam naming a different window (hwnd + 1) is ignored: the handler returns 0 and
        // control 268 gets no UpdateControl call. Replaying the posted wParam and lParam reaches
        // the control exactly once.
        Assert.Equal(0, Module1.MethodEditDlgOnUpdateControl(dialog, 268, hwnd + 1));
        Assert.Equal(0, NativeWindow.Child(hwnd, 268).Count("UpdateControl"));
        Module1.MethodEditDlgOnUpdateControl(dialog, posted.wParam, (int)posted.lParam);
        Assert.Equal(1, NativeWindow.Child(hwnd, 268).Count("UpdateControl"));
        // The int at offset 664 is expected back at 0 once the posted update has been handled.
        Assert.Equal(0, *(int*)((nint)dialog + 664));
    }

    [Fact]
    public void ToolTipGetsMessagesOnceItHasAWindow()
    {
        CMethodEditDlg* dialog = EditDialog(out _);
        var msg = LowMemory.New<tagMSG>();
        // The tooltip member at offset 668 has no window yet, so nothing is relayed and the call
        // returns 0.
        Assert.Equal(0, Module1.MethodEditDlgPreTranslateMessage(dialog, msg));

        // The guard does not stay set after a call without a tooltip window.
        NativeWindow tip = NewWindow((CWnd*)((nint)dialog + 668), Win(dialog).Handle);
        // Each of the two calls relays the message once, with the message's address as lParam. The
        // tooltip also gets message 1025 with wParam 1.
        Module1.MethodEditDlgPreTranslateMessage(dialog, msg);
        Module1.MethodEditDlgPreTranslateMessage(dialog, msg);
        Assert.Equal(2, tip.Count("msg1031"));
        Assert.Equal((nint)msg, tip.Sent[1031].lParam);
        Assert.Equal(1u, tip.Sent[1025].wParam);
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void EventPageChangeEnablesGridAndMarksDialog(int flag, bool enabled)
    {
        CMethodEditDlg* dialog = EditDialog(out _);
        var page = LowMemory.New<CEventPage>();
        var grid = LowMemory.New<CMethodEditorGrid>();
        NativeWindow gridWindow = NewWindow((CWnd*)grid);
        *(int*)((nint)page + 136) = (int)dialog;
        *(int*)((nint)page + 904) = (int)grid;
        *(int*)((nint)page + 816) = flag;

        // The page finds its dialog at offset 136 and its grid at 904. The flag at 816 decides the
        // grid's state: 1 enables it and 0 disables it. Either way the dialog is marked modified.
        Module1.EventPageOnChange(page);
        Assert.Equal(enabled, gridWindow.Enabled);
        Assert.Equal(0, Module1.MethodEditDlgIsUnmodified(dialog));

        // With no page pointer at dialog offset 632, processing returns false. Once the page is
        // linked it returns true, and the grid's data is transferred once.
        Assert.False(Module1.MethodEditDlgProcessEventPage(dialog));
        *(int*)((nint)dialog + 632) = (int)page;
        Assert.True(Module1.MethodEditDlgProcessEventPage(dialog));
        Assert.Equal(1, EditorGrid.Of((nint)grid + 84).Transfers);
    }

    static void SelectMode(CModeControlDlg* dialog, int mode)
    {
        if (mode == 1) Module1.ModeControlDlgSelectMode1(dialog);
        else if (mode == 2) Module1.ModeControlDlgSelectMode2(dialog);
        else Module1.ModeControlDlgSelectMode3(dialog);
    }

    /// <summary>
    /// Reads the checks of the three mode buttons at offsets 116, 200 and 284 as a string such as
    /// "100", with mode 1 first.
    /// </summary>
    static string Buttons(CModeControlDlg* dialog) =>
        string.Concat(new[] { 116, 200, 284 }.Select(o => Module1.ButtonGetCheck((CButton*)((nint)dialog + o))));

    [Theory]
    [InlineData(1, 2, false, 1, "100")]
    [InlineData(2, 3, false, 2, "010")]
    [InlineData(3, 1, false, 3, "001")]
    [InlineData(1, 3, true, 3, "001")]
    [InlineData(3, 2, true, 2, "010")]
    public void SelectModeAcceptedOrRefused(int stored, int chosen, bool accept, int modeAfter, string buttons)
    {
        CMethodEditDlg* editor = EditDialog(out _);
        CModeControlDlg* dialog = Dialog<CModeControlDlg>(&Module1.ModeControlDlgDoDataExchange, editor);
        *(int*)((nint)dialog + 1812) = stored;
        // All three buttons start checked, so the expected strings show that selecting unchecks
        // every button except the one for the mode kept.
        foreach (int o in new[] { 116, 200, 284 })
        {
            Module1.ButtonSetCheck((CButton*)((nint)dialog + o), 1);
        }
        // When the change is refused, the stored mode at 1812 and the buttons stay on the old
        // mode, and the editor's mode reads 0. When it is accepted, both follow the chosen mode.
        // The editor is marked modified in both cases. For example, stored 1, chosen 2, refused
        // gives mode 1 and buttons "100".
        Module1.RefuseModeChange = !accept;

        SelectMode(dialog, chosen);
        Assert.Equal(modeAfter, *(int*)((nint)dialog + 1812));
        Assert.Equal(buttons, Buttons(dialog));
        Assert.Equal(accept ? chosen : 0, Module1.MethodEditDlgGetMode(editor));
        Assert.Equal(0, Module1.MethodEditDlgIsUnmodified(editor));
    }

    [Fact]
    public void CurrentModeAgainDoesNothing()
    {
        CMethodEditDlg* editor = EditDialog(out _);
        CModeControlDlg* dialog = Dialog<CModeControlDlg>(&Module1.ModeControlDlgDoDataExchange, editor);
        *(int*)((nint)dialog + 1812) = 2;
        // Choosing the mode already stored at offset 1812 must leave the editor unmodified, unlike
        // the real changes in the theory above.
        Module1.ModeControlDlgSelectMode2(dialog);
        Assert.Equal(1, Module1.MethodEditDlgIsUnmodified(editor));
    }

    static CChannelPage* ChannelPage()
    {
        CChannelPage* page = Dialog<CChannelPage>(&Module1.ChannelPageDoDataExchange);
        // There are four channels with six controls each. The pointer for control i of a channel
        // sits at 3704 + channel * 48 + i * 4, with i from 1 to 6; channel 2, control 3 is at
        // offset 3812. Each control gets a window under the page so that Shown and Enabled can be
        // read.
        for (int channel = 0; channel < 4; channel++)
        {
            for (int i = 1; i <= 6; i++)
            {
                var control = LowMemory.New<CWnd>();
                NewWindow(control, Win(page).Handle);
                *(int*)((nint)page + 3704 + channel * 48 + i * 4) = (int)control;
            }
        }
        return page;
    }

    static NativeWindow BlockControl(CChannelPage* page, int channel, int i) => Win((void*)*(int*)((nint)page + 3704 + channel * 48 + i * 4));

    [Theory]
    [InlineData(0, 0, 0.1f, 5f)]
    [InlineData(1, 3, 0.1f, 5f)]
    [InlineData(0, 4, 0.05f, 2.5f)]
    [InlineData(0, 5, 0.025f, 1.25f)]
    [InlineData(0, 6, 0.0125f, 0.625f)]
    [InlineData(0, 7, 0f, 5f)]
    [InlineData(0, -1, 0f, 5f)]
    [InlineData(3, 4, 0f, 5f)]
    public void TimeConstantRangePerSelection(int mode, int filter, float min, float max)
    {
        CChannelPage* page = ChannelPage();
        Fill((CComboBox*)((nint)page + 2924), 8);
        Fill((CComboBox*)((nint)page + 3092), 8);
        Module1.ComboSetCurSel((CComboBox*)((nint)page + 2924), mode);
        Module1.ComboSetCurSel((CComboBox*)((nint)page + 3092), filter);
        float minTC, maxTC;
        // The mode comes from the combo at 2924 and the filter from the one at 3092. Filters 0 and
        // 3 give 0.1 to 5. Each of filters 4 to 6 halves both ends: 0.05 to 2.5, then 0.025 to
        // 1.25, then 0.0125 to 0.625. Filter 7, no selection (-1) or mode 3 give 0 to 5.
        Module1.ChannelPageGetTimeConstantRange(page, &minTC, &maxTC);
        Assert.Equal(min, minTC);
        Assert.Equal(max, maxTC);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void ChannelControlsShownAndEnabledPerChannel(int channel)
    {
        CChannelPage* page = ChannelPage();
        // With true, false, controls 2 to 6 are shown but disabled. Control 1 is shown and enabled
        // only for channels 1 to 3, and stays hidden and disabled for channel 0.
        Module1.ChannelPageUpdateChannelControls(page, channel, true, false);
        Assert.Equal(channel > 0, BlockControl(page, channel, 1).Shown);
        Assert.Equal(channel > 0, BlockControl(page, channel, 1).Enabled);
        for (int i = 2; i <= 6; i++)
        {
            Assert.True(BlockControl(page, channel, i).Shown);
            Assert.False(BlockControl(page, channel, i).Enabled);
        }

        // With false, true, all six are hidden, and the windows at page offsets 1032 and 1200 are
        // both shown only for channels 0 and 1.
        Module1.ChannelPageUpdateChannelControls(page, channel, false, true);
        Assert.All(Enumerable.Range(1, 6), i => Assert.False(BlockControl(page, channel, i).Shown));
        Assert.Equal(channel < 2, Win(page, 1032).Shown && Win(page, 1200).Shown);
    }

    [Fact]
    public void SelectAndCheckChannelHandlers()
    {
        CChannelPage* page = ChannelPage();
        NativeWindow.Child(Win(page).Handle, 291).Check = 1;
        // With child 291 checked, selecting channel 2 shows control 2 only in the block at index 1
        // and enables it.
        Module1.ChannelPageOnSelectChannel2(page);
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(c => BlockControl(page, c, 2).Shown));
        Assert.True(BlockControl(page, 1, 2).Enabled);

        NativeWindow.Child(Win(page).Handle, 291).Check = 0;
        // With the box unchecked, the check handler keeps that control shown but disables it, and
        // leaves 0 at offset 3456.
        Module1.ChannelPageOnCheckChannel2(page);
        Assert.True(BlockControl(page, 1, 2).Shown);
        Assert.False(BlockControl(page, 1, 2).Enabled);
        Assert.Equal(0, *(int*)((nint)page + 3456));
    }

    [Theory]
    [InlineData(0, 0, 1f, 5f)]
    [InlineData(2, 1, 1f, 5f)]
    [InlineData(0, 2, 0f, 0f)]
    [InlineData(3, 0, 0f, 0f)]
    public void ScanPageCombosAndTimeConstantRange(int mode, int selection, float min, float max)
    {
        CMethodEditDlg* editor = EditDialog(out CoreFLRXmlMethod* method);
        var page = Module1.New<CScanPage>(&Module1.ScanPageDoDataExchange);
        *(int*)((nint)page + 136) = (int)editor;
        Module1.CreateDialogFromId((CDialog*)page, 100, (CWnd*)editor);
        Module1.WndUpdateData((CWnd*)page, 0);
        // The enums at these method offsets supply the combo contents: the three names at 6660 are
        // expected in the combo at 4264, and the two at 6532 in the one at 3212.
        Module1.XmlEnumInit((TalrelorXmlEnum*)((nint)method + 6660), 0, "1 s", "2 s", "slow");
        Module1.XmlEnumInit((TalrelorXmlEnum*)((nint)method + 6532), 0, "a", "b");
        Module1.XmlEnumInit((TalrelorXmlEnum*)((nint)method + 4400), 0, "x");
        Module1.XmlEnumInit((TalrelorXmlEnum*)((nint)method + 4024), 0, "y", "z");
        // The combo at 4432 gets four items so that mode indexes 0 to 3 can be selected below.
        Fill((CComboBox*)((nint)page + 4432), 4);

        Module1.ScanPageFillCombos(page);
        Assert.Equal(new[] { "1 s", "2 s", "slow" }, Win(page, 4264).Items);
        Assert.Equal(2, Module1.ComboGetCount((CComboBox*)((nint)page + 3212)));

        Module1.ComboSetCurSel((CComboBox*)((nint)page + 4432), mode);
        Module1.ComboSetCurSel((CComboBox*)((nint)page + 4264), selection);
        float minTC, maxTC;
        // Mode 0 or 2 with selection 0 or 1 gives 1 to 5. Selection 2 or mode 3 gives 0 to 0.
        Module1.ScanPageGetTimeConstantRange(page, &minTC, &maxTC);
        Assert.Equal((min, max), (minTC, maxTC));

        // Data exchange both ways: field to control, control edit back to field.
        *(int*)((nint)page + 200) = 7;
        // UpdateData(0) shows the int at offset 200 as text in child 353. The edit-change handler
        // reads the new text back into the same int.
        Module1.WndUpdateData((CWnd*)page, 0);
        NativeWindow scans = NativeWindow.Child(Win(page).Handle, 353);
        Assert.Equal("7", scans.Text);
        scans.Text = "9";
        Module1.ScanPageOnEditChange(page);
        Assert.Equal(9, *(int*)((nint)page + 200));
    }

    [Fact]
    public void AnalogOutAndAboutBoxExchangeData()
    {
        CAnalogOutPage* page = Dialog<CAnalogOutPage>(&Module1.AnalogOutPageDoDataExchange);
        int hwnd = Win(page).Handle;
        *(int*)((nint)page + 692) = 1;
        Module1.SetText((ATL.CStringT*)((nint)page + 720), "1000");
        // The int at 692 drives the check of child 339 and the CString at 720 the text of child
        // 342. The control member at 1648 is bound to that same child window.
        Module1.WndUpdateData((CWnd*)page, 0);
        Assert.Equal(1, NativeWindow.Child(hwnd, 339).Check);
        Assert.Equal("1000", NativeWindow.Child(hwnd, 342).Text);
        Assert.Equal(NativeWindow.Child(hwnd, 342).Handle, Win(page, 1648).Handle);

        NativeWindow.Child(hwnd, 331).Text = "-250";
        NativeWindow.Child(hwnd, 340).Check = 1;
        // SetModifiedA pulls the controls back: "-250" from child 331 into the int at 680, and
        // child 340's check into the int at 716.
        Module1.AnalogOutPageSetModifiedA(page);
        Assert.Equal(-250, *(int*)((nint)page + 680));
        Assert.Equal(1, *(int*)((nint)page + 716));

        var about = Module1.New<CAboutBoxDlg>(&Module1.AboutBoxDoDataExchange);
        // Template 102 is created with the analog page as parent and returns 1. The CString at 116
        // is then shown in child 380.
        Assert.Equal(1, Module1.CreateDialogFromId((CDialog*)about, 102, (CWnd*)page));
        Module1.SetText((ATL.CStringT*)((nint)about + 116), "CoreFLR 1.0");
        Module1.WndUpdateData((CWnd*)about, 0);
        Assert.Equal("CoreFLR 1.0", NativeWindow.Child(Win(about).Handle, 380).Text);
        Assert.Equal(hwnd, Module1.GetParent(Win(about).Handle));
    }

    [Fact]
    public void ControlWrappersRoundTrip()
    {
        var combo = LowMemory.New<CComboBox>();
        NewWindow((CWnd*)combo);
        Fill(combo, 3);
        // SetCurSel returns the index it selected. Passing -1 clears the selection and returns -1
        // as well. ResetContent leaves no items.
        Assert.Equal(2, Module1.ComboSetCurSel(combo, 2));
        Assert.Equal(2, Module1.ComboGetCurSel(combo));
        Assert.Equal(-1, Module1.ComboSetCurSel(combo, -1));
        Assert.Equal(-1, Module1.ComboGetCurSel(combo));
        Module1.ComboResetContent(combo);
        Assert.Equal(0, Module1.ComboGetCount(combo));

        var button = LowMemory.New<CButton>();
        NativeWindow b = NewWindow((CWnd*)button);
        Module1.ButtonSetCheck(button, 1);
        Assert.Equal(1, Module1.ButtonGetCheck(button));
        // SetIcon returns the icon set before it, which is null on the first call. The handles 11
        // and 12 are only compared.
        Assert.True(Module1.ButtonSetIcon(button, (HICON__*)11) == null);
        Assert.True(Module1.ButtonSetIcon(button, (HICON__*)12) == (HICON__*)11);
        Module1.DisableWnd((CWnd*)button);
        Assert.False(b.Enabled);
        Module1.EnableWnd((CWnd*)button);
        Assert.True(b.Enabled);

        var tip = LowMemory.New<CToolTipCtrl>();
        NativeWindow t = NewWindow((CWnd*)tip);
        // The delay is kept to its low 16 bits: 70000 − 65536 = 4464. It is sent as message 1027
        // with 3 as wParam.
        Module1.ToolTipSetDelayTime(tip, 3, 70000);
        Assert.Equal((3u, (nint)4464), t.Sent[1027]);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 0)]
    public void EditSetSelScrollsUnlessAsked(int noScroll, int scrolls)
    {
        var edit = LowMemory.New<CEdit>();
        NativeWindow e = NewWindow((CWnd*)edit);
        // The selection 2 to 5 is sent every time. A second message, 183, is sent once, and only
        // when noScroll is 0.
        Module1.EditSetSel(edit, 2, 5, noScroll);
        Assert.Equal((2u, (nint)5), e.Sent[177]);
        Assert.Equal(scrolls, e.Count("msg183"));
    }

    [Fact]
    public void WindowGeometryMenuAndLists()
    {
        var parent = LowMemory.New<CWnd>();
        var child = LowMemory.New<CWnd>();
        NativeWindow p = NewWindow(parent);
        NativeWindow c = NewWindow(child, p.Handle);
        // The child's rectangle is set relative to the parent. GetWindowRect is expected at the
        // sum: left 100 + 10 = 110 and top 50 + 20 = 70, with width 110 − 10 = 100 and height 50 −
        // 20 = 30. The point (50, 30) lies inside the child's 10 to 110 by 20 to 50 area.
        p.Rect = new tagRECT { left = 100, top = 50, right = 400, bottom = 250 };
        c.Rect = new tagRECT { left = 10, top = 20, right = 110, bottom = 50 };
        var rect = LowMemory.New<CRect>();
        Module1.WndGetWindowRect(child, (tagRECT*)rect);
        Assert.Equal((110, 70, 100, 30), (*(int*)rect, *(int*)((nint)rect + 4), Module1.RectWidth(rect), Module1.RectHeight(rect)));
        Assert.True(Module1.WndChildWindowFromPoint(parent, new tagPOINT { x = 50, y = 30 }) == child);
        Assert.True(Module1.WndGetParent(child) == parent);

        // The system-menu handle is read at offset 4 of the CMenu. The test subtracts 0x10000 from
        // it to find the fake menu's items and checks that item 5 took the new text.
        CMenu* menu = Module1.WndGetSystemMenu(parent, 0);
        Assert.Equal(1, Module1.ModifyMenuItem(menu, 5, 0x400, 0xF060, LowMemory.Ansi("&Close editor")));
        Assert.Equal("&Close editor", NativeWindow.Menus[*(int*)((nint)menu + 4) - 0x10000][5].text);

        var list = LowMemory.New<CObList>();
        Assert.Equal(1, Module1.ObListIsEmpty(list));
        // A node of three ints holds the data in the third. The head pointer goes at list offset 4
        // and the count at 12. GetHead returns a pointer to that data, 77.
        var node = (int*)LowMemory.Alloc(12);
        node[2] = 77;
        *(int*)((nint)list + 4) = (int)node;
        *(int*)((nint)list + 12) = 1;
        Assert.Equal(0, Module1.ObListIsEmpty(list));
        Assert.Equal(77, *(int*)Module1.ObListGetHead(list));
    }

    [Theory]
    [InlineData(-1, false)]
    [InlineData(0, true)]
    [InlineData(2, true)]
    [InlineData(3, false)]
    public void DWordArrayIndexChecked(int index, bool inRange)
    {
        var array = LowMemory.New<CDWordArray>();
        var data = (uint*)LowMemory.Alloc(12);
        data[2] = 0xCAFE;
        *(int*)((nint)array + 4) = (int)data;
        *(int*)((nint)array + 8) = 3;
        // The data pointer is at offset 4 and the size, 3, at offset 8. Indexes 0 to 2 give the
        // element's address, while -1 and 3 make the item accessor throw ArgumentException.
        if (inRange)
        {
            Assert.True(Module1.DWordArrayElementAt(array, index) == data + index);
        }
        else
        {
            Assert.Throws<ArgumentException>(() => Module1.DWordArrayItem(array, index));
        }
    }

    [Fact]
    public void ComBstrAssignSelfKeepsNullGivesNull()
    {
        var target = LowMemory.New<ATL.CComBSTR>();
        var source = LowMemory.New<ATL.CComBSTR>();
        *(int*)target = Bstr("gain");
        int kept = *(int*)target;
        // Assigning a CComBSTR to itself keeps the same BSTR and leaves it live.
        Module1.ComBstrAssign(target, target);
        Assert.Equal(kept, *(int*)target);
        Assert.Contains(kept, Module1.LiveBstrs);

        // A null source frees the old BSTR and leaves the target null.
        Module1.ComBstrAssign(target, source);
        Assert.True(Module1.ComBstrIsNull(target));
        Assert.DoesNotContain(kept, Module1.LiveBstrs);

        *(int*)source = Bstr("a\0b");
        // A string with an embedded NUL is copied whole into a new BSTR that is not shared with
        // the source.
        Module1.ComBstrAssign(target, source);
        Assert.Equal("a\0b", Module1.BstrText(*(int*)target));
        Assert.NotEqual(*(int*)source, *(int*)target);
    }

    [Fact]
    public void BstrAndVariantCopies()
    {
        var data = LowMemory.New<_bstr_t.Data_t>();
        fixed (char* s = "lamp")
        {
            // Construction from "lamp" leaves a count of 1 at offset 8, so the copy constructor
            // below makes it 2 and AddRef returns 3.
            Module1.BstrDataConstruct(data, s);
        }
        var first = LowMemory.New<_bstr_t>();
        var second = LowMemory.New<_bstr_t>();
        *(int*)first = (int)data;
        Module1.CopyConstructBstr(second, first);
        Assert.Equal(2, *(int*)((nint)data + 8));
        Assert.Equal(3u, Module1.AddRefBstrData(data));

        var src = LowMemory.New<_variant_t>();
        *(short*)src = 8;
        *(int*)((nint)src + 8) = Bstr("FLR");
        var copy = LowMemory.New<_variant_t>();
        // The copy keeps type 8 at offset 0 and gets its own BSTR at offset 8 with the same text.
        Module1.CopyConstructVariant(copy, src);
        Assert.Equal(8, *(short*)copy);
        Assert.Equal("FLR", Module1.BstrText(*(int*)((nint)copy + 8)));
        Assert.NotEqual(*(int*)((nint)src + 8), *(int*)((nint)copy + 8));
    }

    [Fact]
    public void FailedVariantCopyRecordsErrorAndThrows()
    {
        var src = LowMemory.New<ATL.CComVariant>();
        *(short*)src = 99;
        var target = LowMemory.New<ATL.CComVariant>();
        // Type 99 makes the copy fail. The constructor throws COMException with 0x80020008 and
        // leaves the target with type 10 and that code at offset 8. InternalCopy returns the same
        // code instead of throwing, and the _variant_t copy throws too.
        var e = Assert.Throws<COMException>(() => Module1.ComVariantCopyConstruct(target, src));
        Assert.Equal(unchecked((int)0x80020008), e.ErrorCode);
        Assert.Equal(10, *(short*)target);
        Assert.Equal(e.ErrorCode, *(int*)((nint)target + 8));
        Assert.Equal(e.ErrorCode, Module1.ComVariantInternalCopy(target, (tagVARIANT*)src));
        Assert.Throws<COMException>(() => Module1.CopyConstructVariant(LowMemory.New<_variant_t>(), (_variant_t*)src));
    }

    [Theory]
    [InlineData(-2147024882, typeof(OutOfMemoryException))]
    [InlineData(-2147467259, typeof(COMException))]
    public void ThrowHResultKinds(int hr, Type kind)
    {
        // The first code gives OutOfMemoryException and the other gives COMException.
        // CheckComError returns on 1 and throws COMException carrying the negative code.
        Assert.IsType(kind, Record.Exception(() => Module1.ThrowHResult(hr)));
        Module1.CheckComError(1);
        Assert.Equal(hr, Assert.Throws<COMException>(() => Module1.CheckComError(hr)).ErrorCode);
    }

    [Fact]
    public void OwnershipHelpers()
    {
        var ptr = LowMemory.New<dh>();
        // Constructing from 0 gives a null pointer. A nonzero argument throws COMException, in a
        // comparison as well as in construction, and after the failed construction the pointer
        // holds 0.
        Assert.True(Module1.ComPtrEqualsNull(Module1.ComPtrConstructNull(ptr, 0), 0));
        *(int*)ptr = 0x1234;
        Assert.True(Module1.ComPtrNotEqualsNull(ptr, 0));
        Assert.Throws<COMException>(() => Module1.ComPtrEqualsNull(ptr, 1));
        Assert.Throws<COMException>(() => Module1.ComPtrConstructNull(ptr, 1));
        Assert.Equal(0, *(int*)ptr);

        var key = LowMemory.New<ATL.CRegKey>();
        var moved = LowMemory.New<ATL.CRegKey>();
        Module1.AttachRegKey(key, (HKEY__*)0x1234);
        *(int*)((nint)key + 4) = 0x100;
        // Moving clears both ints of the source. The target gets the handle but 0 in its second
        // int.
        Module1.MoveConstructRegKey(moved, key);
        Assert.Equal((0, 0, 0x1234, 0), (*(int*)key, *(int*)((nint)key + 4), *(int*)moved, *(int*)((nint)moved + 4)));
        Assert.True(Module1.DetachRegKey(moved) == (HKEY__*)0x1234);

        var module = LowMemory.New<ATL.CAtlModule>();
        // Lock and Unlock return the count after the change: 1, 2, then 1.
        Assert.Equal(1, Module1.AtlModuleLock(module));
        Assert.Equal(2, Module1.AtlModuleLock(module));
        Assert.Equal(1, Module1.AtlModuleUnlock(module));
    }

    [Theory]
    [InlineData(uint.MaxValue, uint.MaxValue, true)]
    [InlineData(0u, uint.MaxValue, false)]
    [InlineData(1u, uint.MaxValue, false)]
    [InlineData(2u, uint.MaxValue, true)]
    [InlineData(3u, uint.MaxValue, true)]
    [InlineData(1u, 1u, true)]
    public void IsSafeForManagedCodePerReason(uint reason, uint vcclrit, bool safe)
    {
        Module1.__native_dllmain_reason = reason;
        Module1.__native_vcclrit_reason = vcclrit;
        // Expected results: unsafe for reasons 0 and 1, and safe for 2, 3 and uint.MaxValue.
        // Reason 1 is safe again when the vcclrit reason is also 1.
        Assert.Equal(safe, Module1.IsSafeForManagedCode());
    }

    [Fact]
    public void ExitCallbackRunsCleanupsOnceInReverse()
    {
        Module1.RegisterFirstCleanup();
        Module1.RegisterStaticCleanup1();
        Module1.RegisterStaticCleanup5();
        // Three cleanups are registered, then the raw attach logs "RawDllMain 1". With
        // initializers present and the startup state initialized, NeedsInitialization is false.
        Module1.RawDllMainAttach();
        var support = LowMemory.New<b.LanguageSupport>();
        Module1.InitializeDefaultAppDomain(support);
        Module1.HasNativeInitializers = Module1.bij = true;
        Module1.__native_startup_state = __enative_startup_state.__initialized;
        Assert.False(Module1.NeedsInitialization());

        // Called twice, the exit callback does its work once. The log gains the detach line and
        // the three cleanup names once, CexitCalls is 1, and afterwards the module needs
        // initialization again.
        Module1.NativeExitCallback(null);
        Module1.NativeExitCallback(null);
        Assert.Equal(new[] { "RawDllMain 1", "RawDllMain 0", "buk", "bjw", "cmx" }, Module1.Log);
        Assert.Equal(1, Module1.CexitCalls);
        Assert.True(Module1.NeedsInitialization());
    }

    [Fact]
    public void DomainUnloadHandledOnceAfterRegistration()
    {
        // Before any handler is registered, DomainUnload does nothing, so AppExitCalls stays 0.
        Module1.DomainUnload(null, EventArgs.Empty);
        Assert.Equal(0, Module1.AppExitCalls);

        Module1.InitializeUninitializer(LowMemory.New<b.LanguageSupport>());
        Module1.RegisterSecondCleanup();
        // Raising the registered handler twice runs the exit work once, so "cps" is logged once.
        Module1.UnloadHandlers(null, EventArgs.Empty);
        Module1.UnloadHandlers(null, EventArgs.Empty);
        Assert.Equal(1, Module1.AppExitCalls);
        Assert.Equal(new[] { "cps" }, Module1.Log);

        // After the handled flag is reset, constructing and then destroying PostDllMain logs
        // InternalDllMain with 1 and then with 0.
        Module1.ResetUnloadHandled();
        Module1.PostDllMainDestruct(Module1.PostDllMainConstruct(LowMemory.New<PostDllMain>()));
        Assert.Equal(new[] { "cps", "InternalDllMain 400000 1", "InternalDllMain 400000 0" }, Module1.Log);
    }
}

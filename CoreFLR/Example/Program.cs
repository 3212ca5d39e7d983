// Drives a few of Module1's method-editor helpers on the native stand-ins and prints what came back.
using System;
using System.Globalization;

/// <summary>
/// Unsafe because the objects are read and written through raw pointers at fixed byte offsets.
/// </summary>
internal static unsafe class Program
{
    static void Main()
    {
        // Invariant culture makes the floats printed below use a dot on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // Numeric entry validation.
        var grid = Module1.New<CMethodEditorGrid>();
        var text = LowMemory.New<ATL.CStringT>();
        // Every entry is written into the same string before the check. They cover a sign, a
        // missing leading digit, trailing and leading spaces, two points, an exponent and empty
        // text.
        foreach (string entry in new[] { "-12.5", ".5", "42 ", "1.2.3", "1e5", " 5", "" })
        {
            Module1.SetText(text, entry);
            Console.WriteLine($"ValidateNumericValue(\"{entry}\") = {Module1.ValidateNumericValue(grid, text)}");
        }

        // Cut row 2 and paste it before row 1, then undo the paste.
        var core = (CGXGridCore*)((nint)grid + 84);
        // rows is looked up from the same core address the commands receive, and is printed after
        // the paste and after its undo.
        EditorGrid rows = EditorGrid.Of((nint)core);
        rows.Rows.AddRange(new[] { "step A", "step B", "step C" });
        // Each click chooses the row the next command acts on: row 2 for the cut, row 1 for the
        // paste. The same paste command object is later passed to the undo.
        Module1.EditorGridOnClickedRowCol(grid, 2, 1, 0, default);
        Module1.CutRowCmdExecute(LowMemory.New<CCutRowCmd>(), core, GXCmdType.gxDo);
        Module1.EditorGridOnClickedRowCol(grid, 1, 1, 0, default);
        var paste = LowMemory.New<CPasteRowCmd>();
        Module1.PasteRowCmdExecute(paste, core, GXCmdType.gxDo);
        Console.WriteLine("after cut row 2, paste at row 1: " + string.Join(", ", rows.Rows));
        Module1.PasteRowCmdExecute(paste, core, GXCmdType.gxUndo);
        Console.WriteLine("after undoing the paste:        " + string.Join(", ", rows.Rows));

        // Mode control dialog under its method edit dialog; mode 2 accepted, mode 3 refused.
        var editDlg = Module1.New<CMethodEditDlg>(&Module1.MethodEditDlgDoDataExchange);
        Module1.DialogCreate((CDialog*)editDlg, 200, null);
        var modeDlg = Module1.New<CModeControlDlg>(&Module1.ModeControlDlgDoDataExchange);
        Module1.CreateDialogFromId((CDialog*)modeDlg, 201, (CWnd*)editDlg);
        Module1.WndUpdateData((CWnd*)modeDlg, 0);
        *(int*)((nint)modeDlg + 1812) = 1;
        // With the stored mode set to 1 just above and the first two buttons checked, the printout
        // shows what selecting mode 2 does to the stored mode, the editor's mode and the check
        // states.
        Module1.ButtonSetCheck((CButton*)((nint)modeDlg + 116), 1);
        Module1.ButtonSetCheck((CButton*)((nint)modeDlg + 200), 1);
        Module1.ModeControlDlgSelectMode2(modeDlg);
        Console.WriteLine($"select mode 2: stored mode {*(int*)((nint)modeDlg + 1812)}, editor mode {Module1.MethodEditDlgGetMode(editDlg)}, buttons {Checks(modeDlg)}");
        // RefuseModeChange is set so the mode 3 selection is refused, as the printout says. The
        // third button is checked first, so the printout shows what a refused change leaves
        // checked.
        Module1.RefuseModeChange = true;
        Module1.ButtonSetCheck((CButton*)((nint)modeDlg + 284), 1);
        Module1.ModeControlDlgSelectMode3(modeDlg);
        Console.WriteLine($"select mode 3 refused: stored mode {*(int*)((nint)modeDlg + 1812)}, buttons {Checks(modeDlg)}");

        // Channel page time-constant range for each filter selection.
        var page = Module1.New<CChannelPage>(&Module1.ChannelPageDoDataExchange);
        Module1.DialogCreate((CDialog*)page, 202, (CWnd*)editDlg);
        Module1.WndUpdateData((CWnd*)page, 0);
        var filter = (CComboBox*)((nint)page + 3092);
        for (int i = 0; i < 8; i++)
        {
            Module1.ComboAddString(filter, LowMemory.Ansi("filter " + i));
        }
        // sel starts one below the first index, then runs over the eight filter entries added
        // above, 0 to 7.
        for (int sel = -1; sel < 8; sel++)
        {
            float min, max;
            Module1.ComboSetCurSel(filter, sel);
            Module1.ChannelPageGetTimeConstantRange(page, &min, &max);
            Console.WriteLine($"time-constant range, selection {sel}: {min} to {max}");
        }

        // CComBSTR assignment.
        var a = LowMemory.New<ATL.CComBSTR>();
        var b = LowMemory.New<ATL.CComBSTR>();
        // fixed pins the literal while SysAllocString reads it; the value it returns is stored as
        // a's content.
        fixed (char* s = "emission 450 nm")
        {
            *(int*)a = Module1.SysAllocString(s);
        }
        Module1.ComBstrAssign(b, a);
        // Comparing the two stored values shows whether the assignment gave b its own string
        // rather than a's.
        Console.WriteLine($"ComBstrAssign copy: \"{Module1.BstrText(*(int*)b)}\", a new string: {*(int*)b != *(int*)a}");

        // IsSafeForManagedCode for each DllMain reason.
        foreach (uint reason in new[] { uint.MaxValue, 0u, 1u, 2u, 3u })
        {
            Module1.__native_dllmain_reason = reason;
            Console.WriteLine($"IsSafeForManagedCode, DllMain reason {(int)reason}: {Module1.IsSafeForManagedCode()}");
        }
    }

    /// <summary>
    /// Joins the three buttons' check states in order with no separator; states 1, 1 and 0 print as
    /// "110".
    /// </summary>
    static string Checks(CModeControlDlg* dlg) =>
        $"{Module1.ButtonGetCheck((CButton*)((nint)dlg + 116))}{Module1.ButtonGetCheck((CButton*)((nint)dlg + 200))}{Module1.ButtonGetCheck((CButton*)((nint)dlg + 284))}";
}

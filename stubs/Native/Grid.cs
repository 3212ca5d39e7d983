// Stands in for the Objective Grid library (GXInit, GXDiscardNcActivate, CGXGridCore's row/col
// click, CGXCommand's destructor) and the native CMethodEditorGrid of the method editor: its
// rows, current cell and clipboard, and the table and row commands (EditorGridClearTable ...
// EditorGridPasteRow) with undo.
// Grid state is found by the grid core's address (the editor grid plus 84).
using System;
using System.Collections.Generic;

internal sealed class EditorGrid
{
    internal static readonly Dictionary<nint, EditorGrid> All = new Dictionary<nint, EditorGrid>();
    internal static readonly Dictionary<nint, List<string>> Undo = new Dictionary<nint, List<string>>();
    internal List<string> Rows = new List<string>(), Clipboard = new List<string>();
    /// <summary>Current cell, 1-based as in the grid (row 0 is the header).</summary>
    internal int Row, Col, Transfers;

    internal static EditorGrid Of(nint core)
    {
        if (!All.TryGetValue(core, out EditorGrid g))
        {
            All[core] = g = new EditorGrid();
        }
        return g;
    }
}

internal partial class Module1
{
    internal static int GXInitVersion;
    internal static string GXInitLanguage, GXInitPath;
    internal static int DiscardNcActivate;

    internal unsafe static void GXInit(uint version, sbyte* pszLang, sbyte* pszPath)
    {
        GXInitVersion = (int)version;
        GXInitLanguage = Text(pszLang);
        GXInitPath = Text(pszPath);
    }

    internal static int GXDiscardNcActivate() => DiscardNcActivate;

    // CGXGridCore::OnLButtonClickedRowCol: the clicked cell becomes current.
    internal unsafe static int GridCoreOnLButtonClickedRowCol(CGXGridCore* core, uint nRow, uint nCol, uint flags, CPoint point)
    {
        EditorGrid g = EditorGrid.Of((nint)core);
        g.Row = (int)nRow;
        g.Col = (int)nCol;
        return 1;
    }

    // CGXCommand::~CGXCommand: its undo record goes, and so does its vtable.
    internal unsafe static void GXCommandDestruct(CGXCommand* command)
    {
        EditorGrid.Undo.Remove((nint)command);
        *(int*)command = 0;
    }

    // CMethodEditorGrid::TransferCurrentCell (commits the cell being edited).
    internal unsafe static void EditorGridTransferCurrentCell(int grid) => EditorGrid.Of(grid + 84).Transfers++;

    // CMethodEditorGrid::EnableGrid
    internal unsafe static void EditorGridEnableGrid(int grid, bool enable) => WndEnableWindow(grid, enable ? 1 : 0);

    /// <summary>Runs one command: undo puts back the rows the command saw; do and redo act and
    /// keep those rows. No grid, or nothing to act on, gives 0.</summary>
    unsafe static int GridCommand(CMethodEditorGrid* grid, GXCmdType ctType, void* command, Func<EditorGrid, bool> act)
    {
        if (grid == null)
        {
            return 0;
        }
        EditorGrid g = EditorGrid.Of((nint)grid + 84);
        if (ctType == GXCmdType.gxUndo || ctType == GXCmdType.gxRollback)
        {
            if (!EditorGrid.Undo.TryGetValue((nint)command, out List<string> rows))
            {
                return 0;
            }
            g.Rows = new List<string>(rows);
            return 1;
        }
        var before = new List<string>(g.Rows);
        if (!act(g))
        {
            return 0;
        }
        EditorGrid.Undo[(nint)command] = before;
        return 1;
    }

    static bool HasRow(EditorGrid g) => g.Row >= 1 && g.Row <= g.Rows.Count;

    /// <summary>Removes the current row, onto the clipboard when cutting.</summary>
    static bool TakeRow(EditorGrid g, bool cut)
    {
        if (!HasRow(g))
        {
            return false;
        }
        if (cut)
        {
            g.Clipboard = new List<string> { g.Rows[g.Row - 1] };
        }
        g.Rows.RemoveAt(g.Row - 1);
        return true;
    }

    internal unsafe static int EditorGridClearTable(CMethodEditorGrid* grid, GXCmdType ctType, CClearTableCmd* command) => GridCommand(grid, ctType, command, g => { g.Rows.Clear(); return true; });

    internal unsafe static int EditorGridCopyTable(CMethodEditorGrid* grid, GXCmdType ctType, CCopyTableCmd* command) => GridCommand(grid, ctType, command, g => { g.Clipboard = new List<string>(g.Rows); return true; });

    internal unsafe static int EditorGridPasteTable(CMethodEditorGrid* grid, GXCmdType ctType, CPasteTableCmd* command) => GridCommand(grid, ctType, command, g => { g.Rows = new List<string>(g.Clipboard); return g.Clipboard.Count > 0; });

    internal unsafe static int EditorGridDeleteRow(CMethodEditorGrid* grid, GXCmdType ctType, CDeleteRowCmd* command) => GridCommand(grid, ctType, command, g => TakeRow(g, false));

    internal unsafe static int EditorGridAppendRow(CMethodEditorGrid* grid, GXCmdType ctType, CAppendRowCmd* command) => GridCommand(grid, ctType, command, g => { g.Rows.Add(""); return true; });

    internal unsafe static int EditorGridInsertRow(CMethodEditorGrid* grid, GXCmdType ctType, CInsertRowCmd* command) => GridCommand(grid, ctType, command, g => { g.Rows.Insert(HasRow(g) ? g.Row - 1 : g.Rows.Count, ""); return true; });

    internal unsafe static int EditorGridCutRow(CMethodEditorGrid* grid, GXCmdType ctType, CCutRowCmd* command) => GridCommand(grid, ctType, command, g => TakeRow(g, true));

    internal unsafe static int EditorGridPasteRow(CMethodEditorGrid* grid, GXCmdType ctType, CPasteRowCmd* command) => GridCommand(grid, ctType, command, g =>
    {
        g.Rows.InsertRange(HasRow(g) ? g.Row - 1 : g.Rows.Count, g.Clipboard);
        return g.Clipboard.Count > 0;
    });
}

/*
 * Drives the main window through its private handlers and ribbon items, which the tests reach by
 * reflection through TestBase's Get and Call, and checks the grid, the status captions and the
 * rule list that result. Most tests open a form with a log written by WriteLog. They then wait
 * with WaitFor or Pump, because lines only reach the grid after the form's reading work has been
 * posted back to this thread's message loop. The helpers below look up designer fields by name, so
 * renaming a field breaks them at run time, not at compile time.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using SimpleWindowsTail.Models;
using SimpleWindowsTail.Services;
using Xunit;

namespace SimpleWindowsTail.Tests;

/// <summary>The jobs of the main window, driven through its own handlers as a user drives them.</summary>
public class MainFormTests : TestBase
{
    /// <summary>
    /// Every row count and row read in these tests goes through the private gridView field.
    /// </summary>
    private static GridView View(MainForm form) => Get<GridView>(form, "gridView");
    private static string Caption(MainForm form, string item) => Get<BarItem>(form, item).Caption;
    /// <summary>
    /// PerformClick(null) raises the item's click as a user's click would, so the form's own item
    /// handler runs.
    /// </summary>
    private static void Click(MainForm form, string item) => Get<BarItem>(form, item).PerformClick(null);
    /// <summary>
    /// The key handler is called directly with the form as sender, bypassing the usual key routing,
    /// so any check on which control has focus must happen inside the handler.
    /// </summary>
    private static void Key(MainForm form, Keys keys) => Call(form, "MainForm_KeyDown", form, new KeyEventArgs(keys));
    private static LogEntry Row(MainForm form, int handle) => (LogEntry)View(form).GetRow(handle)!;

    /// <summary>
    /// Adds the file through the public AddFile and blocks until exactly the given number of rows
    /// is shown. The failure message names both counts, so a timeout shows how far the read got.
    /// </summary>
    private MainForm OpenWithFile(string path, int rows)
    {
        var form = OpenMainForm();
        form.AddFile(path);
        Assert.True(WaitFor(() => View(form).RowCount == rows), $"expected {rows} rows, got {View(form).RowCount}");
        return form;
    }

    [Fact]
    public void OpeningFiles_ShowsTheirLinesByDropAndReportsAMissingFile()
    {
        // Writes three lines: one with a parseable timestamp, an empty one and one without a
        // timestamp. Only two of them become rows.
        var path = WriteLog("app.log", "2026-03-19 10:49:23.456 [INFO] started", "", "no time here");
        var form = OpenMainForm();

        // Builds a FileDrop data object that holds the path as a one-element string array, as a
        // drop from the shell carries it.
        var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
        Call(form, "MainForm_DragDrop", form, drop);

        Assert.True(WaitFor(() => View(form).RowCount == 2));
        // The file list shows the bare file name, not the full path.
        Assert.Equal(new[] { "app.log" }, Get<ListBoxControl>(form, "listBoxFiles").Items.Cast<string>());
        Assert.Equal(("app.log", 1, "2026-03-19 10:49:23.456"), (Row(form, 0).FileDisplayName, Row(form, 0).LineNumber, Row(form, 0).ParsedTimestampDisplay));
        // The blank line is counted but not shown.
        Assert.Equal((3, ""), (Row(form, 1).LineNumber, Row(form, 1).ParsedTimestampDisplay));
        // A line without its own time still gets a full timestamp of the form yyyy-MM-dd
        // HH:mm:ss.fff, while its parsed display stays empty.
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$", Row(form, 1).TimestampFull);

        // The answerer is armed before AddFile, because the message box runs its own loop and
        // blocks AddFile until the timer answers it.
        var seen = AnswerMessageBox(DialogResult.OK);
        form.AddFile(Path.Combine(LogDir, "missing.log"));
        // seen gives "caption: text", so this check means the box caption is "Fehler" and its text
        // starts with "Datei nicht gefunden".
        Assert.StartsWith("Fehler: Datei nicht gefunden", seen());
    }

    [Fact]
    public void TailingFile_ShowsAppendedLines_RereadsATruncatedFile_AndReportsReadErrors()
    {
        var path = WriteLog("app.log", "first");
        var form = OpenWithFile(path, 1);

        Append(path, "second");
        Assert.True(WaitFor(() => View(form).RowCount == 2, 1000));
        Assert.Equal((2, "second"), (Row(form, 1).LineNumber, Row(form, 1).Content));

        // Overwriting with shorter content counts as truncation: the file is read again from the
        // start, the old rows stay, and the new row is numbered 1.
        File.WriteAllText(path, "new\n");
        Assert.True(WaitFor(() => View(form).RowCount == 3, 1000));
        Assert.Equal((1, "new"), (Row(form, 2).LineNumber, Row(form, 2).Content));

        // A line is shown once its newline is written, not before.
        File.AppendAllText(path, "half");
        // The pause gives the watcher time to see the partial write. No row may appear for "half"
        // on its own.
        Pump(300);
        File.AppendAllText(path, " line\n");
        Assert.True(WaitFor(() => View(form).RowCount == 4, 1000));
        Pump(300);
        // After a further pause the count is still 4, so the partial write made no extra row, and
        // the completed line is numbered 2 in the rewritten file.
        Assert.Equal((4, 2, "half line"), (View(form).RowCount, Row(form, 3).LineNumber, Row(form, 3).Content));

        // With the file gone, a refresh makes the read fail, and the status caption starts with
        // "Fehler: ".
        File.Delete(path);
        Click(form, "barBtnRefresh");
        Assert.True(WaitFor(() => Caption(form, "barStaticItemStatus").StartsWith("Fehler: ")));
    }

    [Fact]
    public void RemovingAFile_TakesItOffTheListAndStopsWatchingIt()
    {
        var first = WriteLog("first.log", "a");
        var second = WriteLog("second.log", "b");
        var form = OpenWithFile(first, 1);
        form.AddFile(second);
        Assert.True(WaitFor(() => View(form).RowCount == 2));

        var files = Get<ListBoxControl>(form, "listBoxFiles");
        // The list item is found by its displayed name, "first.log".
        files.SetSelected(files.Items.IndexOf("first.log"), true);
        Click(form, "barBtnRemoveFile");

        Assert.Equal(new[] { "second.log" }, files.Items.Cast<string>());
        Assert.Equal("Dateien: 1", Caption(form, "barStaticItemFileCount"));
        // A line appended to the removed file is still not shown after 800 ms, so its watcher is
        // gone. The row already read from it stays, which keeps the count at 2.
        Append(first, "after removal");
        Pump(800);
        Assert.Equal(2, View(form).RowCount);
    }

    [Fact]
    public void PauseAndResume_HoldBackLinesUntilResumed()
    {
        var path = WriteLog("app.log", "a");
        var form = OpenWithFile(path, 1);

        // Space toggles pause from the key handler when the search box lacks focus. The button
        // caption switches to the resume text and the status to "Pausiert".
        Key(form, Keys.Space);
        Assert.Equal(("Fortsetzen", "Pausiert"), (Caption(form, "barBtnStartStop"), Caption(form, "barStaticItemStatus")));
        // A line appended while paused is held back.
        Append(path, "written while paused");
        Pump(800);
        Assert.Equal(1, View(form).RowCount);

        // Resuming catches up with the held-back line.
        Click(form, "barBtnStartStop");
        Assert.True(WaitFor(() => View(form).RowCount == 2));
        Assert.Equal(("Pausieren", "Überwacht"), (Caption(form, "barBtnStartStop"), Caption(form, "barStaticItemStatus")));
    }

    [Fact]
    public void Space_InTheSearchBox_DoesNotPause()
    {
        var form = OpenMainForm();
        var search = Get<SearchControl>(form, "searchControl");
        // The form must be active for Focus to take effect. Waiting for ContainsFocus ensures the
        // handler will see the search control as focused.
        form.Activate();
        search.Focus();
        Assert.True(WaitFor(() => search.ContainsFocus));

        Key(form, Keys.Space);

        // The private flag is read directly because pause state is the thing under test.
        Assert.False(Get<bool>(form, "_isPaused"));
    }

    [Fact]
    public void ClearingTheView_EmptiesTheGrid()
    {
        var form = OpenWithFile(WriteLog("app.log", "a", "b"), 2);

        // Ctrl+L empties both the grid and the line-count caption.
        Key(form, Keys.Control | Keys.L);

        Assert.Equal(0, View(form).RowCount);
        Assert.Equal("Zeilen: 0", Caption(form, "barStaticItemLineCount"));
    }

    [Fact]
    public void Refresh_ReadsLinesNotYetRead()
    {
        var path = WriteLog("app.log", "a");
        var form = OpenWithFile(path, 1);
        // Clicking start/stop pauses, so the appended "b" is not picked up by the tail. F5 reads
        // it anyway.
        Click(form, "barBtnStartStop");
        Append(path, "b");

        Key(form, Keys.F5);

        Assert.True(WaitFor(() => View(form).RowCount == 2));
    }

    [Fact]
    public void DisplayOptions_SwitchAutoScrollWrappingColumnsAndGroupPanel()
    {
        var path = WriteLog("app.log", "a", "b");
        var form = OpenWithFile(path, 2);
        var view = View(form);
        // With auto-scroll on, focus sits on the last row, which is handle 1 of 2.
        Assert.Equal(1, view.FocusedRowHandle);

        // Each click flips one option from its default. With auto-scroll now off, the new row "c"
        // does not move focus, which stays on handle 1.
        Click(form, "barCheckAutoScroll");
        Click(form, "barCheckWordWrap");
        Click(form, "barCheckLineNumbers");
        Click(form, "barCheckTimestamp");
        Click(form, "barCheckFileName");
        Click(form, "barCheckGrouping");
        Append(path, "c");
        Assert.True(WaitFor(() => view.RowCount == 3));

        Assert.Equal(1, view.FocusedRowHandle);
        // Word wrap shows as RowAutoHeight, and the grouping check hides the group panel. Only the
        // content column stays visible.
        Assert.True(view.OptionsView.RowAutoHeight);
        Assert.False(view.OptionsView.ShowGroupPanel);
        Assert.All(new[] { "colLineNumber", "colTimestamp", "colFileName" }, c => Assert.False(Get<GridColumn>(form, c).Visible));
        Assert.True(Get<GridColumn>(form, "colContent").Visible);
    }

    [Fact]
    public void FontSize_GrowsAndShrinksWithinItsBounds_RowsFollow()
    {
        var form = OpenMainForm();
        var view = View(form);

        // Twenty steps overshoot the range, so the size stops at 24 going up and at 8 going down.
        // Row height is the font height times 1.4, truncated: a font height of 20 gives 28.
        for (int i = 0; i < 20; i++) Click(form, "barBtnFontIncrease");
        Assert.Equal(24f, view.Appearance.Row.Font.Size);
        Assert.Equal((int)(view.Appearance.Row.Font.Height * 1.4), view.RowHeight);

        for (int i = 0; i < 20; i++) Click(form, "barBtnFontDecrease");
        Assert.Equal(8f, view.Appearance.Row.Font.Size);
        Assert.Equal((int)(view.Appearance.Row.Font.Height * 1.4), view.RowHeight);
    }

    [Fact]
    public void Search_ShowsOnlyRowsContainingTheText()
    {
        var form = OpenWithFile(WriteLog("app.log", "[ERROR] disk full", "all good", "another Error"), 3);
        var search = Get<SearchControl>(form, "searchControl");

        // "error" matches "[ERROR] disk full" and "another Error" regardless of case but not "all
        // good", which leaves 2 rows.
        search.Text = "error";
        Assert.True(WaitFor(() => View(form).RowCount == 2));
        Assert.All(Enumerable.Range(0, 2), h => Assert.Contains("error", Row(form, h).Content, StringComparison.OrdinalIgnoreCase));

        // Empty search text removes the filter and brings all 3 rows back.
        search.Text = "";
        Assert.True(WaitFor(() => View(form).RowCount == 3));
    }

    [Fact]
    public void StatusBar_CountsFilesAndLines_AndTheGridKeepsOnlyTheNewestLines()
    {
        var form = OpenMainForm();
        // A shown form with no files reports "Überwacht" with both counts at zero.
        Assert.Equal(("Überwacht", "Dateien: 0", "Zeilen: 0"),
            (Caption(form, "barStaticItemStatus"), Caption(form, "barStaticItemFileCount"), Caption(form, "barStaticItemLineCount")));
        Get<AppSettings>(form, "_settings").MaxLogEntries = 3;

        form.AddFile(WriteLog("app.log", "1", "2", "3", "4", "5"));

        Assert.True(WaitFor(() => Caption(form, "barStaticItemLineCount") == "Zeilen: 3"));
        Assert.Equal(new[] { 3, 4, 5 }, Enumerable.Range(0, View(form).RowCount).Select(h => Row(form, h).LineNumber));
        Assert.Equal("Dateien: 1", Caption(form, "barStaticItemFileCount"));
    }

    [Fact]
    public void Highlighting_ColoursRowsByTheMatchingRule_AndTheRulesListDrawsEachRule()
    {
        var form = OpenWithFile(WriteLog("app.log", "[ERROR] disk full", "plain"), 2);
        var view = View(form);
        var content = Get<GridColumn>(form, "colContent");

        // The style handlers are called with fresh appearance objects so that what they set for
        // row 0 can be read back.
        var row = new DevExpress.Utils.AppearanceObject();
        Call(form, "GridView_RowStyle", view, new RowStyleEventArgs(0, row));
        var cell = new DevExpress.Utils.AppearanceObject();
        Call(form, "GridView_RowCellStyle", view, new RowCellStyleEventArgs(0, content, cell));
        // The Error rule sets the row background, the cell foreground and a bold font.
        Assert.Equal((Themes.AppTheme.ErrorBackground, Themes.AppTheme.ErrorColor, true), (row.BackColor, cell.ForeColor, cell.Font.Bold));
        var repainted = new DevExpress.Utils.AppearanceObject();
        Call(form, "GridView_RowCellStyle", view, new RowCellStyleEventArgs(0, content, repainted));
        // A second paint of the same cell receives the identical Font object, so the handler
        // reuses one bold font instead of creating one per paint.
        Assert.Same(cell.Font, repainted.Font);

        var plainRow = new DevExpress.Utils.AppearanceObject();
        Call(form, "GridView_RowStyle", view, new RowStyleEventArgs(1, plainRow));
        var plainCell = new DevExpress.Utils.AppearanceObject();
        Call(form, "GridView_RowCellStyle", view, new RowCellStyleEventArgs(1, content, plainCell));
        // An unmatched row keeps an empty BackColor and gets the TextPrimary foreground.
        Assert.Equal((Color.Empty, Themes.AppTheme.TextPrimary), (plainRow.BackColor, plainCell.ForeColor));

        var rules = Get<ListBoxControl>(form, "listBoxRules");
        var warning = rules.Items.Cast<HighlightRule>().Single(r => r.Name == "Warning");
        // The rule is drawn into a 200×20 bitmap. The pixel at (150,2) must be the rule's
        // background, and the one at (6,10) near the left edge must be its foreground.
        using var bitmap = new Bitmap(200, 20);
        using (var graphics = Graphics.FromImage(bitmap))
            Call(form, "ListBoxRules_DrawItem", rules, new ListBoxDrawItemEventArgs(warning, new Rectangle(0, 0, 200, 20), graphics));
        Assert.Equal(warning.BackgroundColor.ToArgb(), bitmap.GetPixel(150, 2).ToArgb());
        Assert.Equal(warning.ForegroundColor.ToArgb(), bitmap.GetPixel(6, 10).ToArgb());
    }

    [Fact]
    public void ManagingRules_AddsARuleThatColoursTheGridAndIsSaved()
    {
        var form = OpenWithFile(WriteLog("app.log", "custom marker"), 1);
        // The rules dialog is modal. A timer on this message loop edits it while the Click below
        // is blocked in the dialog.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            var dialog = Application.OpenForms.OfType<HighlightRulesForm>().FirstOrDefault(f => f.Visible);
            if (dialog == null) return;
            timer.Stop();
            // Adding a rule opens a visible in-place TextBox editor in the dialog's grid, and
            // typing into it sets the name.
            Call(dialog, "BtnAdd_Click", dialog, EventArgs.Empty);
            var editor = Get<DevExpress.XtraGrid.GridControl>(dialog, "gridControl").Controls.OfType<TextBox>().Single(t => t.Visible);
            editor.Text = "Marker";
            // The focused row is the new rule. Its pattern and priority are set on the view model
            // directly.
            var rule = (RuleViewModel)Get<GridView>(dialog, "gridView").GetFocusedRow()!;
            rule.Pattern = "marker";
            // With priority 500, the new rule appears first in the main window's list, which is
            // why First() finds it below.
            rule.Priority = 500;
            dialog.Close();
        };
        timer.Start();

        Click(form, "barBtnManageRules");

        var marker = Get<ListBoxControl>(form, "listBoxRules").Items.Cast<HighlightRule>().First();
        Assert.Equal("Marker", marker.Name);
        // The service now matches row 0, "custom marker", to the very same rule object that the
        // list shows.
        Assert.Same(marker, Get<HighlightingService>(form, "_highlightingService").GetMatchingRule(Row(form, 0)));
        // Load reads from disk, so the new rule has been saved by the time the dialog returns.
        Assert.Contains(AppSettings.Load().CustomRules, r => r.Name == "Marker" && r.Pattern == "marker");
    }

    [Fact]
    public void ResettingRules_AfterConfirmation_BringsTheDefaultsBack()
    {
        var form = OpenMainForm();
        var service = Get<HighlightingService>(form, "_highlightingService");
        // The Error rule is removed through the service, bypassing the UI.
        service.RemoveRule("Error");

        // Answering Yes confirms the reset. A non-null seen proves the confirmation box was shown.
        var seen = AnswerMessageBox(DialogResult.Yes);
        Click(form, "barBtnResetRules");

        Assert.NotNull(seen());
        Assert.Contains(service.Rules, r => r.Name == "Error");
        // The list box is refilled to match the service's rules.
        Assert.Equal(service.Rules.Count, Get<ListBoxControl>(form, "listBoxRules").Items.Count);
    }
}

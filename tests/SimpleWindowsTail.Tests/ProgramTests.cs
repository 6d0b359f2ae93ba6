/*
 * Runs the program's entry point and its error dialog by reflection, finding Program by name in
 * MainForm's assembly. One test starts Main on its own STA thread and watches the window from the
 * test thread. Another builds MainForm without showing it to read its first captions. The last
 * reads the error box through AnswerMessageBox and the clipboard.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace SimpleWindowsTail.Tests;

/// <summary>The program's start and its error dialog, through Program itself.</summary>
public class ProgramTests : TestBase
{
    /// <summary>
    /// The null-forgiving lookup means a renamed Program fails at its first use.
    /// </summary>
    private static readonly Type Program = typeof(MainForm).Assembly.GetType("SimpleWindowsTail.Program")!;

    [Fact]
    public void Start_OpensTheMainWindowWithTheFilesNamedOnTheCommandLine()
    {
        var path = WriteLog("app.log", "2026-03-19 10:49:23 [INFO] started", "second");
        // Windows Forms needs an STA thread. Main gets one existing path and one missing path, and
        // only the existing file ends up counted.
        var ui = new Thread(() => CallStatic(Program, "Main", (object)new[] { path, Path.Combine(LogDir, "missing.log") }));
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();

        MainForm? form = null;
        // The window is found through Application.OpenForms. The wait allows up to ten seconds for
        // both lines of app.log to show.
        Assert.True(WaitFor(() => (form = Application.OpenForms.OfType<MainForm>().FirstOrDefault()) != null
            && Get<GridView>(form, "gridView").RowCount == 2, 10000));
        var ribbon = Get<RibbonControl>(form!, "ribbonControl");
        Assert.Equal(new[] { "Datei", "Ansicht", "Hervorhebung" }, new[] { "ribbonPageFile", "ribbonPageView", "ribbonPageHighlighting" }.Select(p => Get<RibbonPage>(form!, p).Text));
        Assert.Same(ribbon, form!.Ribbon);
        Assert.Equal("Dateien: 1", Get<BarItem>(form, "barStaticItemFileCount").Caption);
        Assert.Equal("SimpleWindowsTail", form.Text);

        // The form belongs to the other thread, so Close goes through Invoke. The Join then shows
        // that Main returns once the window closes.
        form.Invoke(new Action(form.Close));
        Assert.True(ui.Join(5000));
    }

    [Fact]
    public void Start_ShowsBereitUntilTheWindowIsShown()
    {
        // Before the window is shown, the status caption reads "Bereit" rather than the watching
        // status.
        using var form = new MainForm();
        Assert.Equal(("Bereit", "Dateien: 0", "Zeilen: 0"), (Get<BarItem>(form, "barStaticItemStatus").Caption,
            Get<BarItem>(form, "barStaticItemFileCount").Caption, Get<BarItem>(form, "barStaticItemLineCount").Caption));
    }

    [Fact]
    public void ErrorDialog_ShowsTheMessageAndPutsTheStackTraceOnTheClipboard()
    {
        Exception error;
        // Throwing and catching gives the exception a stack trace, so ToString carries more than
        // the message.
        try { throw new InvalidOperationException("broken state"); }
        catch (Exception ex) { error = ex; }

        var seen = AnswerMessageBox(DialogResult.OK);
        CallStatic(Program, "ShowErrorDialog", error);

        Assert.Contains("broken state", seen());
        // The clipboard holds the full ToString, message and trace together.
        Assert.Equal(error.ToString(), Clipboard.GetText());
    }
}

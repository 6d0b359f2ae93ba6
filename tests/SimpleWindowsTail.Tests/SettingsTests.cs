/*
 * Checks that settings left by one main window come back in the next one, and checks AppSettings'
 * loading, defaults and recent-files list. TestBase points the application-data folder at a
 * temporary folder and deletes it before each test, so every test starts without a settings file.
 * A form writes its settings when closed through CloseForm, and a newly opened form or
 * AppSettings.Load reads them back.
 */
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using SimpleWindowsTail.Models;
using SimpleWindowsTail.Services;
using Xunit;

namespace SimpleWindowsTail.Tests;

/// <summary>Settings kept between runs, through AppSettings and the main window that uses them.</summary>
public class SettingsTests : TestBase
{
    /// <summary>
    /// This path lies under the temporary config home set by TestBase. The broken-file test writes
    /// here to feed Load unreadable content.
    /// </summary>
    private static string SettingsFile =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SimpleWindowsTail", "settings.json");

    [Fact]
    public void Settings_ComeBackAtTheNextStart()
    {
        var path = WriteLog("app.log", "a");
        var first = OpenMainForm();
        first.AddFile(path);
        first.Bounds = new Rectangle(40, 30, 900, 640);
        Get<BarItem>(first, "barCheckLineNumbers").PerformClick(null);
        Get<BarItem>(first, "barCheckWordWrap").PerformClick(null);
        // Two steps from the default size of 10 give the 12 expected after restart.
        Get<BarItem>(first, "barBtnFontIncrease").PerformClick(null);
        Get<BarItem>(first, "barBtnFontIncrease").PerformClick(null);
        // A removed default rule must stay removed after restart, so removals are saved too.
        Get<HighlightingService>(first, "_highlightingService").RemoveRule("GUID");
        CloseForm(first);

        var second = OpenMainForm();

        Assert.Equal(new Rectangle(40, 30, 900, 640), second.Bounds);
        Assert.Equal(12f, Get<GridView>(second, "gridView").Appearance.Row.Font.Size);
        Assert.False(Get<GridColumn>(second, "colLineNumber").Visible);
        Assert.False(Get<BarCheckItem>(second, "barCheckLineNumbers").Checked);
        Assert.True(Get<GridView>(second, "gridView").OptionsView.RowAutoHeight);
        Assert.DoesNotContain(Get<HighlightingService>(second, "_highlightingService").Rules, r => r.Name == "GUID");
        Assert.True(WaitFor(() => Get<GridView>(second, "gridView").RowCount == 1));
        // The settings keep the full path, while the recent-files menu shows only the file name.
        Assert.Equal(new[] { Path.GetFullPath(path) }, Get<AppSettings>(second, "_settings").RecentFiles);
        Assert.Equal(new[] { "app.log" }, Get<BarSubItem>(second, "barBtnRecentFiles").ItemLinks.Items.Select(i => i.Caption));
    }

    [Fact]
    public void SavedFontSize_IsAppliedAtStart_AndBiggerStepsFromIt()
    {
        var settings = AppSettings.Load();
        // Saves 16 directly. One step from it gives 17, so a step is one point.
        settings.FontSize = 16f;
        settings.Save();

        var form = OpenMainForm();
        var view = Get<GridView>(form, "gridView");
        Assert.Equal(16f, view.Appearance.Row.Font.Size);

        Get<BarItem>(form, "barBtnFontIncrease").PerformClick(null);
        Assert.Equal(17f, view.Appearance.Row.Font.Size);
    }

    [Fact]
    public void UnreadableSettingsFile_GivesTheDefaults()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile)!);
        // Content that is not valid JSON must make Load fall back to defaults rather than throw.
        File.WriteAllText(SettingsFile, "{ not json");

        var settings = AppSettings.Load();

        Assert.Equal((true, 10f, false, true, true, true, true), (settings.AutoScroll, settings.FontSize, settings.WordWrap,
            settings.ShowLineNumbers, settings.ShowTimestamp, settings.ShowFileName, settings.ShowGroupPanel));
        Assert.Empty(settings.CustomRules);
        Assert.Empty(settings.LastOpenedFiles);
    }

    [Fact]
    public void RecentFiles_PutTheNewestFirstWithoutDuplicates_AndClickingOneOpensIt()
    {
        // Twelve files go into a list capped at 10. After f0 to f11 the list holds f11 down to f2,
        // and adding f5 again moves it to the front with no duplicate, still 10 entries.
        var paths = Enumerable.Range(0, 12).Select(i => WriteLog($"f{i}.log", "line")).ToList();
        var settings = new AppSettings();
        foreach (var path in paths) settings.AddRecentFile(path);
        settings.AddRecentFile(paths[5]);

        Assert.Equal(10, settings.RecentFiles.Count);
        Assert.Equal(Path.GetFullPath(paths[5]), settings.RecentFiles[0]);
        Assert.Single(settings.RecentFiles, p => p == Path.GetFullPath(paths[5]));
        // A file's colour comes from its path alone, so a fresh instance gives the same colour.
        Assert.Equal(settings.GetFileColor(paths[0]), new AppSettings().GetFileColor(paths[0]));

        settings.Save();
        var form = OpenMainForm();
        // Item 1 of the menu is f11, the newest entry after f5, and clicking it opens that file.
        Get<BarSubItem>(form, "barBtnRecentFiles").ItemLinks.Items[1].PerformClick(null);
        Assert.True(WaitFor(() => Get<GridView>(form, "gridView").RowCount == 1));
        Assert.Equal(Path.GetFullPath(paths[11]), ((LogEntry)Get<GridView>(form, "gridView").GetRow(0)!).FilePath);
    }
}

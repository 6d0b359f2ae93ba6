using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using SimpleWindowsTail.Models;
using SimpleWindowsTail.Services;
using Xunit;

namespace SimpleWindowsTail.Tests;

/// <summary>Level detection, the rules and their matching, and the rules dialog.</summary>
public class HighlightingTests : TestBase
{
    /// <summary>An entry as FileTailService makes it for a line read.</summary>
    private static LogEntry Entry(HighlightingService service, string line)
    {
        // The entry gets the level, stack-trace and date flags from detection, so matching sees
        // what a line read from a file would carry.
        var detection = service.DetectLogLevel(line);
        return new LogEntry("/logs/app.log", 1, line) { Level = detection.Level, IsStackTrace = detection.IsStackTrace, HasDateTime = detection.HasDateTime };
    }

    private static string? Match(HighlightingService service, string line) => service.GetMatchingRule(Entry(service, line))?.Name;

    [Fact]
    public void DetectLogLevel_FindsLevelsExceptionsStackFramesAndDates()
    {
        var service = new HighlightingService();

        Assert.Equal(LogLevel.Error, service.DetectLogLevel("2026-03-19 10:49:23 [ERROR] failed").Level);
        Assert.Equal(LogLevel.Warning, service.DetectLogLevel("WARN retry").Level);
        Assert.Equal(LogLevel.Info, service.DetectLogLevel("[info] started").Level);
        Assert.Equal(LogLevel.Debug, service.DetectLogLevel("DEBUG cache hit").Level);
        Assert.Equal(LogLevel.Exception, service.DetectLogLevel("System.IO.IOException: disk full").Level);
        // A level word late in plain prose gives None, while "[info]" at the start gives Info.
        Assert.Equal(LogLevel.None, service.DetectLogLevel("see the docs for more info").Level);
        Assert.True(service.DetectLogLevel("   at App.Main() in C:\\src\\Program.cs:line 3").IsStackTrace);
        Assert.True(service.DetectLogLevel("2026-03-19 10:49:23 x").HasDateTime);
        Assert.False(service.DetectLogLevel("no date").HasDateTime);
    }

    [Fact]
    public void GetMatchingRule_TakesTheLevelRuleOrTheContentRule_HighestPriorityFirst()
    {
        var service = new HighlightingService();

        // The line has both an error level and a URL, and Error wins, so the level rule ranks
        // above the URL content rule.
        Assert.Equal("Error", Match(service, "2026-03-19 10:49:23 [ERROR] GET https://example.com/x failed"));
        Assert.Equal("HTTP-Methoden", Match(service, "2026-03-19 10:49:23 GET /api/users/123 200 OK"));
        Assert.Equal("URL", Match(service, "fetching https://10.0.0.1/data"));
        Assert.Null(Match(service, "nothing special here"));
    }

    [Fact]
    public void GetMatchingRule_SkipsDisabledRules_TextAndCaseOptions_AndInvalidRegexMatchesNothing()
    {
        var service = new HighlightingService();
        service.Rules.Single(r => r.Name == "Error").IsEnabled = false;
        // "([" is not a valid regex, so this rule must match nothing rather than throw. At
        // priority 900 it is tried first on every line below.
        service.AddRule(new HighlightRule { Name = "Broken", Pattern = "([", IsRegex = true, Priority = 900 });
        service.AddRule(new HighlightRule { Name = "Exact", Pattern = "Disk", IsCaseSensitive = true, Priority = 800 });
        // The same "([" as plain text is searched literally.
        service.AddRule(new HighlightRule { Name = "Any", Pattern = "([", Priority = 700 });

        // With Error disabled, no other rule takes this line.
        Assert.Null(Match(service, "[ERROR] failed"));
        // Lowercase "disk" fails the case-sensitive "Disk".
        Assert.Null(Match(service, "disk full"));
        // The line also holds "([", but Broken at 900 matches nothing, so Exact at 800 wins.
        Assert.Equal("Exact", Match(service, "Disk full (["));
        Assert.Equal("Any", Match(service, "text with (["));
    }

    [Fact]
    public void Rules_SavedAndLoadedBack_AreTheSame()
    {
        var service = new HighlightingService();
        // A fresh service starts with GUID, so the equality below holds only if the saved rules
        // also carry this removal.
        service.RemoveRule("GUID");
        service.AddRule(new HighlightRule { Name = "Mine", Pattern = "x", Priority = 7, ForegroundColor = Color.FromArgb(1, 2, 3), IsItalic = true });
        new AppSettings { CustomRules = service.GetCustomRulesForSave() }.Save();

        var loaded = new HighlightingService();
        loaded.LoadCustomRules(AppSettings.Load().CustomRules);

        // Each rule's saved properties become a value tuple, because the loaded rules are separate
        // instances.
        static object Key(HighlightRule r) => (r.Name, r.Pattern, r.IsRegex, r.IsCaseSensitive, r.IsEnabled, r.IsBold, r.IsItalic,
            r.Priority, r.ForegroundColor, r.BackgroundColor, r.AssociatedLevel);
        Assert.Equal(service.Rules.Select(Key), loaded.Rules.Select(Key));
        // A transparent background must come back as Transparent after the round trip.
        Assert.Contains(loaded.Rules, r => r.BackgroundColor == Color.Transparent);
    }

    [Fact]
    public void EachDefaultRule_MatchesThePreviewLineTheRulesDialogShowsForIt()
    {
        var service = new HighlightingService();
        var dialog = new HighlightRulesForm(service);
        dialog.Show();
        var view = Get<GridView>(dialog, "gridView");
        var label = Get<LabelControl>(dialog, "labelPreview");

        // Focusing each row updates the preview label. Its line is tested against a service
        // holding only that rule, so a higher-priority rule cannot take it.
        for (int handle = 0; handle < view.RowCount; handle++)
        {
            view.FocusedRowHandle = handle;
            var name = ((RuleViewModel)view.GetFocusedRow()!).Name;
            var line = label.Text.Substring("Vorschau: ".Length);
            var alone = new HighlightingService();
            // The names are copied to a list first, because the loop removes rules from the
            // collection it walks.
            foreach (var other in alone.Rules.Where(r => r.Name != name).ToList()) alone.RemoveRule(other.Name);
            Assert.True(Match(alone, line) == name, $"{name} does not match \"{line}\"");
        }
        dialog.Close();
    }

    [Fact]
    public void LogTime_IsParsedFromTheLineStart_OrLeftEmpty()
    {
        // The milliseconds are kept as written.
        Assert.Equal("2026-03-19 10:49:23.456", new LogEntry("a.log", 1, "2026-03-19 10:49:23.456 Request").ParsedTimestampDisplay);
        // The brackets and the "T" separator give way to the plain form.
        Assert.Equal("2026-03-19 10:49:23", new LogEntry("a.log", 1, "[2026-03-19T10:49:23] x").ParsedTimestampDisplay);
        // A time that is not at the start of the line is ignored.
        Assert.Equal("", new LogEntry("a.log", 1, "started at 2026-03-19 10:49:23").ParsedTimestampDisplay);
        // Month 13 and day 45 are no date, so the field stays empty.
        Assert.Equal("", new LogEntry("a.log", 1, "2026-13-45 10:49:23 bad date").ParsedTimestampDisplay);
    }
}

/// <summary>The rules dialog's buttons on a grid sorted by priority.</summary>
public class RulesDialogTests : TestBase
{
    private readonly HighlightingService _service = new();
    private readonly HighlightRulesForm _dialog;
    private readonly GridView _view;

    public RulesDialogTests()
    {
        _dialog = new HighlightRulesForm(_service);
        _dialog.Show();
        _view = Get<GridView>(_dialog, "gridView");
    }

    private RuleViewModel Shown(int handle) => (RuleViewModel)_view.GetRow(handle)!;
    private int HandleOf(string name) => Enumerable.Range(0, _view.RowCount).Single(h => Shown(h).Name == name);

    [Fact]
    public void Add_FocusesTheNewRuleAndOpensItsNameEditor()
    {
        Call(_dialog, "BtnAdd_Click", _dialog, EventArgs.Empty);

        Assert.Equal("Neue Regel", ((RuleViewModel)_view.GetFocusedRow()!).Name);
        Assert.Equal("Name", _view.FocusedColumn.FieldName);
        _dialog.Close();
        // This is checked after Close, so the dialog must have handed the rule to the service by
        // then.
        Assert.Contains(_service.Rules, r => r.Name == "Neue Regel");
    }

    [Fact]
    public void MoveUpAndDown_SwapPriorityWithTheRowShownAboveOrBelow()
    {
        Call(_dialog, "BtnAdd_Click", _dialog, EventArgs.Empty);
        _view.CloseEditor();
        // The neighbours are held as row objects, not handles, because a priority swap re-sorts
        // the grid and moves handles.
        var above = Shown(HandleOf("Erfolg") - 1);
        var below = Shown(HandleOf("Erfolg") + 1);
        var (abovePriority, ownPriority, belowPriority) = (above.Priority, Shown(HandleOf("Erfolg")).Priority, below.Priority);

        _view.FocusedRowHandle = HandleOf("Erfolg");
        Call(_dialog, "BtnMoveUp_Click", _dialog, EventArgs.Empty);
        Assert.Equal((ownPriority, abovePriority), (above.Priority, Shown(HandleOf("Erfolg")).Priority));

        _view.FocusedRowHandle = HandleOf("Erfolg");
        // The first move down undoes the swap, and the second swaps Erfolg with the row below it.
        Call(_dialog, "BtnMoveDown_Click", _dialog, EventArgs.Empty);
        Call(_dialog, "BtnMoveDown_Click", _dialog, EventArgs.Empty);
        Assert.Equal((abovePriority, belowPriority), (above.Priority, Shown(HandleOf("Erfolg")).Priority));
        Assert.Equal(ownPriority, below.Priority);

        // The new rule shares its priority with "HTTP-Fehler" shown above it, and still moves.
        _view.FocusedRowHandle = HandleOf("Neue Regel");
        Call(_dialog, "BtnMoveUp_Click", _dialog, EventArgs.Empty);
        // The rule lands directly above HTTP-Fehler and keeps the focus.
        Assert.Equal((HandleOf("HTTP-Fehler") - 1, "Neue Regel"), (HandleOf("Neue Regel"), Shown(_view.FocusedRowHandle).Name));
    }

    [Fact]
    public void Remove_AfterConfirmation_TakesTheFocusedRuleOut()
    {
        _view.FocusedRowHandle = HandleOf("GUID");
        // The confirmation is answered Yes, and its text is returned so the test can check that it
        // names the rule.
        var seen = AnswerMessageBox(DialogResult.Yes);

        Call(_dialog, "BtnRemove_Click", _dialog, EventArgs.Empty);
        _dialog.Close();

        Assert.Contains("GUID", seen());
        Assert.DoesNotContain(_service.Rules, r => r.Name == "GUID");
    }
}

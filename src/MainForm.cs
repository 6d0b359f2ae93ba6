/*
 * Hosts a log viewer that tails several files at once and shows their lines in one DevExpress
 * grid. The constructor builds the themed controls, creates a HighlightingService and passes it to
 * a FileTailService. It then binds a BindingList of LogEntry objects to the grid, wires the events
 * and applies the saved AppSettings. FileTailService events are posted through the
 * SynchronizationContext captured in the constructor, so only the UI thread touches the list and
 * the grid. While the grid paints, each row asks the HighlightingService for its matching rule to
 * choose colours and font style. Watched files are reopened when the form is shown, and settings
 * are saved when it closes.
 */
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using SimpleWindowsTail.Models;
using SimpleWindowsTail.Services;
using SimpleWindowsTail.Themes;
using BarItem = DevExpress.XtraBars.BarItem;
using Control = System.Windows.Forms.Control;
using DragEventArgs = System.Windows.Forms.DragEventArgs;
using EventArgs = System.EventArgs;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using Keys = System.Windows.Forms.Keys;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace SimpleWindowsTail;

public partial class MainForm : RibbonForm
{
    /// <summary>
    /// Shared with the FileTailService and the rules dialog, and queried for every row and content
    /// cell the grid paints, so rule edits show up in the grid without copying anything.
    /// </summary>
    private readonly HighlightingService _highlightingService;
    private readonly FileTailService _fileTailService;
    /// <summary>
    /// Data source of the grid. New entries are added only inside callbacks posted to the UI
    /// thread, and the list is trimmed there to at most MaxLogEntries.
    /// </summary>
    private readonly BindingList<LogEntry> _logEntries;
    private readonly AppSettings _settings;
    /// <summary>
    /// When this is null, the ?.Post calls in the service handlers post nothing, so new entries,
    /// errors and file changes never reach the screen.
    /// </summary>
    private readonly SynchronizationContext? _syncContext;
    private bool _autoScroll = true;
    private bool _isPaused;
    /// <summary>
    /// Point size of the grid's monospace font, kept between 8 and 24 by ChangeFontSize.
    /// </summary>
    private float _currentFontSize = AppTheme.FontSizeNormal;
    /// <summary>
    /// Cache of bold or italic variants, keyed by the base font and the style, so painting does not
    /// build a new Font for every cell.
    /// </summary>
    private readonly Dictionary<(Font, FontStyle), Font> _styledFonts = new();

    public MainForm()
    {
        // Runs before InitializeComponent, so the skin is already the default when the controls
        // are created.
        ApplyTerminalNoirTheme();

        InitializeComponent();

        // Load window icon from executable directory
        var iconPath = Path.Combine(AppContext.BaseDirectory, "app.ico");
        // The icon file is optional; if app.ico is missing the form keeps its default icon.
        if (File.Exists(iconPath)) { Icon = new Icon(iconPath); }

        // Captured here because the constructor runs on the UI thread; the service event handlers
        // post their work back to this context.
        _syncContext = SynchronizationContext.Current;
        _settings = AppSettings.Load();

        _highlightingService = new HighlightingService();
        // The tail service gets the same highlighting instance the grid uses to colour rows.
        _fileTailService = new FileTailService(_highlightingService);
        _logEntries = new BindingList<LogEntry>();

        // SetupGrid needs _logEntries, and SetupEvents needs the services, so both run after the
        // fields are created. LoadSettings follows so that the saved font size and column choices
        // override the defaults set here.
        SetupGrid();
        SetupEvents();
        LoadSettings();
        SetupDragDrop();
    }

    private void ApplyTerminalNoirTheme()
    {
        UserLookAndFeel.Default.SetSkinStyle(SkinStyle.Office2019Black);
    }

    private void SetupGrid()
    {
        // Binding the BindingList means list changes reach the grid without further calls. The
        // bulk path in FileTailService_NewLogEntries turns change events off and resets once
        // instead.
        gridControl.DataSource = _logEntries;

        var monoFont = AppTheme.GetMonoFont(_currentFontSize);
        gridView.Appearance.Row.Font = monoFont;
        gridView.Appearance.FocusedRow.Font = monoFont;
        gridView.Appearance.SelectedRow.Font = monoFont;
        // The row height gets 40 percent of the font height as padding. Example: a 15 px font
        // gives (int)21.0 = 21 px. SetupGrid runs before LoadSettings, so the grid starts at 10
        // points until LoadSettings applies the saved font size through ChangeFontSize.
        gridView.RowHeight = (int)(monoFont.Height * 1.4);

        // Enable highlighting
        gridView.RowStyle += GridView_RowStyle;
        // RowStyle sets the row background, and RowCellStyle sets per-column text colour and font.
        gridView.RowCellStyle += GridView_RowCellStyle;

        // Keyboard shortcuts
        gridControl.KeyDown += GridControl_KeyDown;

        // Set column widths
        colTimestamp.Width = 100;
        // These widths are only starting values; BestFitColumns below recalculates them while the
        // list is still empty.
        colFileName.Width = 120;
        colLineNumber.Width = 60;
        colContent.Width = 1000;

        gridView.BestFitColumns();
    }

    private void SetupEvents()
    {
        // These handlers may be raised off the UI thread; each of them only posts work through
        // _syncContext.
        _fileTailService.NewLogEntries += FileTailService_NewLogEntries;
        _fileTailService.FileError += FileTailService_FileError;
        _fileTailService.FileAdded += FileTailService_FileAdded;
        _fileTailService.FileRemoved += FileTailService_FileRemoved;

        FormClosing += MainForm_FormClosing;
        Shown += MainForm_Shown;
        // KeyPreview lets the form see keys before the focused control does. Space is left to
        // the search box while it has the focus.
        KeyPreview = true;
        KeyDown += MainForm_KeyDown;

        // Rules ListBox custom drawing
        listBoxRules.DrawItem += ListBoxRules_DrawItem;
        // Double-clicking a rule opens the same dialog as the ribbon button; the handler never
        // reads its event args, so null is passed.
        listBoxRules.DoubleClick += (_, _) => barBtnManageRules_ItemClick(this, null!);
    }

    private void SetupDragDrop()
    {
        // DragEnter grants the Copy effect only for file drops, and DragDrop passes each dropped
        // path to AddFile.
        AllowDrop = true;
        DragEnter += MainForm_DragEnter;
        DragDrop += MainForm_DragDrop;
    }

    private void LoadSettings()
    {
        // Window position; a saved place replaces the designer's centring on the screen.
        if (_settings.WindowWidth > 0 && _settings.WindowHeight > 0)
        {
            StartPosition = FormStartPosition.Manual;
            Width = _settings.WindowWidth;
            Height = _settings.WindowHeight;
            Left = _settings.WindowX;
            Top = _settings.WindowY;
        }

        // Maximizing is applied after the normal bounds, so restoring the window returns to the
        // saved size and place.
        if (_settings.WindowMaximized) { WindowState = FormWindowState.Maximized; }

        // UI settings
        _autoScroll = _settings.AutoScroll;
        _currentFontSize = _settings.FontSize;
        // A delta of zero applies the saved size with the 8 to 24 clamp. For example, a saved 30
        // becomes 24 and is written back on the next save.
        ChangeFontSize(0);
        barCheckAutoScroll.Checked = _autoScroll;
        barCheckWordWrap.Checked = _settings.WordWrap;
        barCheckLineNumbers.Checked = _settings.ShowLineNumbers;
        barCheckTimestamp.Checked = _settings.ShowTimestamp;
        barCheckFileName.Checked = _settings.ShowFileName;
        barCheckGrouping.Checked = _settings.ShowGroupPanel;

        // Column and group-panel visibility is set straight from the settings as well as through
        // the check items, so the grid matches the settings from the start.
        colLineNumber.Visible = _settings.ShowLineNumbers;
        colTimestamp.Visible = _settings.ShowTimestamp;
        colFileName.Visible = _settings.ShowFileName;
        gridView.OptionsView.ShowGroupPanel = _settings.ShowGroupPanel;

        // Highlighting rules
        _highlightingService.LoadCustomRules(_settings.CustomRules);
        RefreshRulesList();

        // Recent files
        UpdateRecentFilesMenu();
    }

    private void SaveSettings()
    {
        // Window
        if (WindowState == FormWindowState.Normal)
        {
            _settings.WindowX = Left;
            _settings.WindowY = Top;
            _settings.WindowWidth = Width;
            _settings.WindowHeight = Height;
        }

        _settings.WindowMaximized = WindowState == FormWindowState.Maximized;

        // UI
        _settings.AutoScroll = _autoScroll;
        _settings.FontSize = _currentFontSize;
        _settings.WordWrap = barCheckWordWrap.Checked;
        _settings.ShowLineNumbers = barCheckLineNumbers.Checked;
        _settings.ShowTimestamp = barCheckTimestamp.Checked;
        _settings.ShowFileName = barCheckFileName.Checked;
        _settings.ShowGroupPanel = barCheckGrouping.Checked;

        // Files
        _settings.LastOpenedFiles = _fileTailService.WatchedFiles.Select(f => f.FilePath).ToList();

        // Rules
        _settings.CustomRules = _highlightingService.GetCustomRulesForSave();

        _settings.Save();
    }

    private void UpdateRecentFilesMenu()
    {
        // The submenu is rebuilt from scratch each time and shows at most the first ten recent
        // files.
        barBtnRecentFiles.ItemLinks.Clear();
        foreach (var file in _settings.RecentFiles.Take(10))
        {
            var item = new BarButtonItem
            {
                Caption = Path.GetFileName(file),
                Tag = file,
                Hint = file
            };
            item.ItemClick += (s, e) =>
            {
                // Existence is checked again at click time; a path that has disappeared is ignored
                // silently here instead of reaching AddFile's error box.
                if (e.Item.Tag is string filePath && File.Exists(filePath)) { AddFile(filePath); }
            };
            barBtnRecentFiles.ItemLinks.Add(item);
        }
    }

    private void UpdateStatusBar()
    {
        barStaticItemFileCount.Caption = $"Dateien: {_fileTailService.WatchedFiles.Count}";
        // N0 adds group separators from the current culture, e.g. 12345 shows as 12.345 under a
        // German culture.
        barStaticItemLineCount.Caption = $"Zeilen: {_logEntries.Count:N0}";
        barStaticItemStatus.Caption = _isPaused ? "Pausiert" : "Überwacht";
    }

    private void RefreshFilesListBox()
    {
        // The list box rows are rebuilt in WatchedFiles order. RemoveSelectedFiles relies on this,
        // since it maps selected indices straight to positions in WatchedFiles.
        listBoxFiles.Items.Clear();
        foreach (var file in _fileTailService.WatchedFiles)
        {
            listBoxFiles.Items.Add(file.DisplayName);
        }
    }

    private void RefreshRulesList()
    {
        listBoxRules.Items.Clear();
        foreach (var rule in _highlightingService.Rules)
        {
            listBoxRules.Items.Add(rule);
        }
    }

    private void ListBoxRules_DrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
        // Only HighlightRule items are drawn here; any other item falls through to the default
        // painting.
        if (e.Item is not HighlightRule rule) { return; }

        // Marking the event handled stops the list box from painting the item again over this
        // drawing.
        e.Handled = true;
        var bounds = e.Bounds;
        var graphics = e.Graphics;

        // Background
        using var bgBrush = new SolidBrush(rule.BackgroundColor != Color.Transparent
            ? rule.BackgroundColor
            : AppTheme.Background);
        graphics.FillRectangle(bgBrush, bounds);

        // Color indicator
        var indicatorRect = new Rectangle(bounds.X + 4, bounds.Y + 4, 8, bounds.Height - 8);
        using (var fgBrush = new SolidBrush(rule.IsEnabled ? rule.ForegroundColor : AppTheme.TextMuted))
        {
            graphics.FillRectangle(fgBrush, indicatorRect);
        }

        // Text with formatting
        var fontStyle = FontStyle.Regular;
        if (rule.IsBold) { fontStyle |= FontStyle.Bold; }
        if (rule.IsItalic) { fontStyle |= FontStyle.Italic; }

        // A new font is created for each item paint and disposed when the method ends.
        using var font = new Font(AppTheme.FontFamilyUI, 8.5f, fontStyle);
        using var textBrush = new SolidBrush(rule.IsEnabled ? rule.ForegroundColor : AppTheme.TextMuted);

        // The text starts 18 px in, which is the 4 px inset plus the 8 px strip and a 6 px gap,
        // and is cut with an ellipsis when too long.
        var textRect = new Rectangle(bounds.X + 18, bounds.Y, bounds.Width - 20, bounds.Height);
        using var format = new StringFormat
        {
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter
        };
        graphics.DrawString(rule.Name, font, textBrush, textRect, format);
    }

    internal void AddFile(string filePath)
    {
        // Every entry path (dialog, drag and drop, shortcut, startup) comes through here, so a
        // missing file always produces this message box.
        if (!File.Exists(filePath))
        {
            XtraMessageBox.Show($"Datei nicht gefunden: {filePath}", "Fehler",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // The tag colour comes from the settings for this path and is used later by RowCellStyle
        // for the file column.
        var color = _settings.GetFileColor(filePath);
        var watchedFile = _fileTailService.AddFile(filePath, color);
        // The recent list, menu, file list and status are updated only when the service returns a
        // watched file.
        if (watchedFile != null)
        {
            _settings.AddRecentFile(filePath);
            UpdateRecentFilesMenu();
            RefreshFilesListBox();
            UpdateStatusBar();
        }
    }

    private void RemoveSelectedFiles()
    {
        // Snapshots of both the selection and the watched files are taken before removing, so an
        // index keeps pointing at the same file while the service list shrinks.
        var selectedIndices = listBoxFiles.SelectedIndices.Cast<int>().ToList();
        var watchedFiles = _fileTailService.WatchedFiles.ToList();

        // Indices are handled highest first; with files 0 and 2 selected, file 2 is removed, then
        // file 0. The range check skips indices beyond the snapshot.
        foreach (var index in selectedIndices.OrderByDescending(i => i))
        {
            if (index >= 0 && index < watchedFiles.Count)
            {
                _fileTailService.RemoveFile(watchedFiles[index].FilePath);
            }
        }

        RefreshFilesListBox();
        UpdateStatusBar();
    }

    #region Grid Events

    private void GridView_RowStyle(object? sender, RowStyleEventArgs e)
    {
        if (sender is not GridView view) { return; }
        // Negative handles are not data rows (group rows, for example), so they get no rule
        // styling.
        if (e.RowHandle < 0) { return; }

        if (view.GetRow(e.RowHandle) is not LogEntry entry) { return; }

        // The rule is looked up on every row paint; only a non-transparent background overrides
        // the skin colour.
        var rule = _highlightingService.GetMatchingRule(entry);
        if (rule != null && rule.BackgroundColor != Color.Transparent)
        {
            e.Appearance.BackColor = rule.BackgroundColor;
        }
    }

    private void GridView_RowCellStyle(object? sender, RowCellStyleEventArgs e)
    {
        if (sender is not GridView view) { return; }
        if (e.RowHandle < 0) { return; }

        if (view.GetRow(e.RowHandle) is not LogEntry entry) { return; }

        // Highlighted content
        if (e.Column == colContent)
        {
            // Rule colours and font style apply only to the content column; the other columns get
            // fixed theme colours below.
            var rule = _highlightingService.GetMatchingRule(entry);
            if (rule != null)
            {
                e.Appearance.ForeColor = rule.ForegroundColor;
                if (rule.IsBold || rule.IsItalic)
                {
                    var style = rule.GetFontStyle();
                    // The styled Font is built once for each font the cell appearance carries and
                    // each style, then reused for every styled content cell painted.
                    var key = (e.Appearance.Font, style);
                    if (!_styledFonts.TryGetValue(key, out var font)) _styledFonts[key] = font = new Font(key.Item1, style);
                    e.Appearance.Font = font;
                }
            }
            else
            {
                // Content with no matching rule is painted in the primary text colour.
                e.Appearance.ForeColor = AppTheme.TextPrimary;
            }
        }
        // Timestamp and parsed timestamp - DateTimeColor
        else if (e.Column == colTimestamp || e.Column == colParsedTimestamp)
        {
            e.Appearance.ForeColor = AppTheme.DateTimeColor;
        }
        // File - TagColor
        else if (e.Column == colFileName)
        {
            // The file's tag colour is found by a linear search over the watched files for each
            // painted cell. Lines from a file no longer watched keep the skin's colour.
            var watchedFile = _fileTailService.WatchedFiles.ToList()
                .FirstOrDefault(f => f.FilePath == entry.FilePath);
            if (watchedFile != null)
            {
                e.Appearance.ForeColor = watchedFile.TagColor;
            }
        }
        // Line number - muted color
        else if (e.Column == colLineNumber)
        {
            e.Appearance.ForeColor = AppTheme.TextMuted;
        }
    }

    private void GridControl_KeyDown(object sender, KeyEventArgs e)
    {
        // Ctrl+F = Focus search
        if (e.Control && e.KeyCode == Keys.F)
        {
            searchControl.Focus();
            e.Handled = true;
        }
    }

    #endregion

    #region FileTailService Events

    private void FileTailService_NewLogEntries(object? sender, LogEntriesEventArgs e)
    {
        // Posting queues the update on the UI thread and returns at once, so the service thread
        // never waits for the grid.
        _syncContext?.Post(_ =>
        {
            gridView.BeginDataUpdate();
            // Change events are turned off so adding a batch does not refresh the grid once per
            // entry. The finally block turns them back on and sends one reset, even if adding
            // fails.
            _logEntries.RaiseListChangedEvents = false;

            try
            {
                foreach (var entry in e.Entries)
                {
                    _logEntries.Add(entry);
                }

                // Memory limit
                while (_logEntries.Count > _settings.MaxLogEntries)
                {
                    // Oldest entries go first. With MaxLogEntries at 100000 and 100250 entries,
                    // removeCount is 250, and entries 250 to 100249 are kept and re-added in
                    // order.
                    var removeCount = _logEntries.Count - _settings.MaxLogEntries;
                    var keep = new List<LogEntry>(_settings.MaxLogEntries);
                    for (int i = removeCount; i < _logEntries.Count; i++)
                    {
                        keep.Add(_logEntries[i]);
                    }

                    _logEntries.Clear();
                    foreach (var entry in keep)
                    {
                        _logEntries.Add(entry);
                    }

                    // The break ends the loop after one pass, since the rebuild already leaves
                    // exactly MaxLogEntries entries.
                    break;
                }
            }
            finally
            {
                _logEntries.RaiseListChangedEvents = true;
                _logEntries.ResetBindings();
                gridView.EndDataUpdate();
            }

            // Auto-scroll
            if (_autoScroll) { gridView.MoveLast(); }

            UpdateStatusBar();
        }, null);
    }

    private void FileTailService_FileError(object? sender, FileErrorEventArgs e)
    {
        _syncContext?.Post(_ =>
        {
            // The error stays in the status bar until the next UpdateStatusBar call overwrites it
            // with the normal state.
            barStaticItemStatus.Caption = $"Fehler: {e.Message}";
        }, null);
    }

    private void FileTailService_FileAdded(object? sender, WatchedFile e)
    {
        _syncContext?.Post(_ =>
        {
            // Refresh after a service-side add or remove, posted to the UI thread like the other
            // handlers.
            RefreshFilesListBox();
            UpdateStatusBar();
        }, null);
    }

    private void FileTailService_FileRemoved(object? sender, WatchedFile e)
    {
        _syncContext?.Post(_ =>
        {
            RefreshFilesListBox();
            UpdateStatusBar();
        }, null);
    }

    #endregion

    #region Bar Button Events

    private void barBtnAddFile_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Several files may be picked; each goes through AddFile with its own existence check.
        using var dialog = new OpenFileDialog
        {
            Filter = "Log-Dateien|*.log;*.txt;*.json|Alle Dateien|*.*",
            Multiselect = true,
            Title = "Log-Dateien zur Überwachung auswählen"
        };

        if (dialog.ShowDialog() == DialogResult.OK)
        {
            foreach (var file in dialog.FileNames)
            {
                AddFile(file);
            }
        }
    }

    private void barBtnRemoveFile_ItemClick(object sender, ItemClickEventArgs e)
    {
        RemoveSelectedFiles();
    }

    private void barBtnStartStop_ItemClick(object sender, ItemClickEventArgs e)
    {
        // _isPaused drives the service, the button caption and icon, and the status text together.
        _isPaused = !_isPaused;

        if (_isPaused)
        {
            _fileTailService.Pause();
            barBtnStartStop.Caption = "Fortsetzen";
            barBtnStartStop.ImageOptions.SvgImage = GetSvgImagePlay();
        }
        else
        {
            _fileTailService.Resume();
            barBtnStartStop.Caption = "Pausieren";
            barBtnStartStop.ImageOptions.SvgImage = GetSvgImagePause();
        }

        UpdateStatusBar();
    }

    private void barBtnClear_ItemClick(object sender, ItemClickEventArgs e)
    {
        // Change events are on at this point, so clearing refreshes the grid directly.
        _logEntries.Clear();
        UpdateStatusBar();
    }

    private void barBtnRefresh_ItemClick(object sender, ItemClickEventArgs e)
    {
        _fileTailService.RefreshAll();
    }

    private void barCheckAutoScroll_CheckedChanged(object sender, ItemClickEventArgs e)
    {
        _autoScroll = barCheckAutoScroll.Checked;
    }

    private void barCheckWordWrap_CheckedChanged(object sender, ItemClickEventArgs e)
    {
        // Word wrap works by letting rows grow to fit their content instead of keeping the fixed
        // RowHeight.
        gridView.OptionsView.RowAutoHeight = barCheckWordWrap.Checked;
    }

    private void barCheckLineNumbers_CheckedChanged(object sender, ItemClickEventArgs e)
    {
        colLineNumber.Visible = barCheckLineNumbers.Checked;
    }

    private void barCheckTimestamp_CheckedChanged(object sender, ItemClickEventArgs e)
    {
        colTimestamp.Visible = barCheckTimestamp.Checked;
    }

    private void barCheckFileName_CheckedChanged(object sender, ItemClickEventArgs e)
    {
        colFileName.Visible = barCheckFileName.Checked;
    }

    private void barCheckGrouping_CheckedChanged(object sender, ItemClickEventArgs e)
    {
        gridView.OptionsView.ShowGroupPanel = barCheckGrouping.Checked;
    }

    private void barBtnFontIncrease_ItemClick(object sender, ItemClickEventArgs e)
    {
        ChangeFontSize(1);
    }

    private void barBtnFontDecrease_ItemClick(object sender, ItemClickEventArgs e)
    {
        ChangeFontSize(-1);
    }

    private void ChangeFontSize(float delta)
    {
        // The size is clamped after adding the delta, e.g. 24 + 1 stays 24 and 8 - 1 stays 8.
        _currentFontSize = Math.Max(8f, Math.Min(24f, _currentFontSize + delta));
        var monoFont = AppTheme.GetMonoFont(_currentFontSize);

        gridView.Appearance.Row.Font = monoFont;
        gridView.Appearance.FocusedRow.Font = monoFont;
        gridView.Appearance.SelectedRow.Font = monoFont;
        // Row height follows the new font with the same 1.4 factor as SetupGrid, and LayoutChanged
        // then redraws the grid.
        gridView.RowHeight = (int)(monoFont.Height * 1.4);
        gridView.LayoutChanged();
    }

    private void barBtnManageRules_ItemClick(object sender, ItemClickEventArgs e)
    {
        // The dialog edits the shared service directly, so the grid and list box are refreshed
        // whatever the dialog returns.
        using var dialog = new HighlightRulesForm(_highlightingService);
        dialog.ShowDialog(this);

        // Refresh grid with new rules
        gridView.RefreshData();

        // Always refresh ListBox (rules may have been toggled even if Cancel was pressed)
        RefreshRulesList();

        // Custom rules are saved right away here. A reset is stored only later, by SaveSettings
        // when the form closes.
        _settings.CustomRules = _highlightingService.GetCustomRulesForSave();
        _settings.Save();
    }

    private void barBtnResetRules_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (XtraMessageBox.Show("Alle Hervorhebungsregeln auf Standard zurücksetzen?",
            "Zurücksetzen bestätigen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            _highlightingService.ResetToDefaults();
            gridView.RefreshData();
            RefreshRulesList();
        }
    }

    private void PositionLogo()
    {
        if (pictureLogo != null && ribbonControl != null)
        {
            // The logo is centred vertically in the ribbon area below the tab strip. With a 158 px
            // ribbon the area is 102 px, so the 52 px logo sits at y = 56 + 25 = 81, with x 20 px
            // in from the right edge.
            const int tabStripHeight = 56;
            var logoAreaHeight = ribbonControl.Height - tabStripHeight;
            pictureLogo.Location = new Point(
                ribbonControl.Width - pictureLogo.Width - 20,
                tabStripHeight + (logoAreaHeight - pictureLogo.Height) / 2);
        }
    }

    /// <summary>
    /// Shown fires after the form is on screen, so the logo is placed against the final ribbon size
    /// and resize handlers are attached only then.
    /// </summary>
    private void MainForm_Shown(object? sender, EventArgs e)
    {
        // Position the logo after form is shown
        PositionLogo();

        // Reposition logo on resize
        Resize += (_, _) => PositionLogo();
        ribbonControl.SizeChanged += (_, _) => PositionLogo();

        // Load files after form is fully loaded
        foreach (var filePath in _settings.LastOpenedFiles)
        {
            // Missing files from the last session are skipped without a message.
            if (File.Exists(filePath))
            {
                AddFile(filePath);
            }
        }

        UpdateStatusBar();
    }

    #endregion

    #region Form Events

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Settings are saved before the service is disposed, so WatchedFiles still lists the open
        // files for LastOpenedFiles.
        SaveSettings();
        _fileTailService.Dispose();
    }

    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Control)
        {
            // Ctrl+F, Ctrl+L and Ctrl+O call the same handlers as the ribbon buttons; those
            // handlers never read their event args, so null is passed.
            switch (e.KeyCode)
            {
                case Keys.F:
                    searchControl.Focus();
                    e.Handled = true;
                    break;
                case Keys.L:
                    barBtnClear_ItemClick(this, null!);
                    e.Handled = true;
                    break;
                case Keys.O:
                    barBtnAddFile_ItemClick(this, null!);
                    e.Handled = true;
                    break;
            }
        }
        else
        {
            switch (e.KeyCode)
            {
                case Keys.F5:
                    barBtnRefresh_ItemClick(this, null!);
                    e.Handled = true;
                    break;
                // Without this guard, typing a space into the search box would pause or resume
                // tailing.
                case Keys.Space when !searchControl.ContainsFocus:
                    barBtnStartStop_ItemClick(this, null!);
                    e.Handled = true;
                    break;
            }
        }
    }

    private void MainForm_DragEnter(object sender, DragEventArgs e)
    {
        // Without the Copy effect the drop is refused, so only file drops ever reach
        // MainForm_DragDrop.
        if (e.Data?.GetDataPresent(DataFormats.FileDrop) == true)
        {
            e.Effect = DragDropEffects.Copy;
        }
    }

    private void MainForm_DragDrop(object sender, DragEventArgs e)
    {
        // Every dropped path goes through AddFile; one that is not an existing file, such as a
        // folder, shows the not-found message.
        if (e.Data?.GetData(DataFormats.FileDrop) is string[] files)
        {
            foreach (var file in files)
            {
                AddFile(file);
            }
        }
    }

    #endregion

}

/*
 * Shows an editable grid of highlight rules, copied from a HighlightingService into RuleViewModel
 * objects held in a BindingList that backs the grid. The grid sorts by descending priority, so row
 * handles and list indexes differ and the handlers convert between them. Moving a row works by
 * swapping priorities. Edits, color picks and focus changes refresh the rows and a preview label
 * that draws a sample line in the focused rule's colors and font style. The service is changed
 * only on reset and when the form closes, when every service rule is removed and the list is added
 * back.
 */
using System.ComponentModel;
using System.Drawing;
using SimpleWindowsTail.Models;
using SimpleWindowsTail.Services;
using SimpleWindowsTail.Themes;

namespace SimpleWindowsTail;

/// <summary>
/// Dialog for managing highlight rules — add, edit, delete, reorder, preview.
/// </summary>
public class HighlightRulesForm : DevExpress.XtraEditors.XtraForm
{
    /// <summary>
    /// Read when rules are loaded, at construction and after a reset, and written only by reset and
    /// by ApplyRules on close.
    /// </summary>
    private readonly HighlightingService _highlightingService;
    private DevExpress.XtraGrid.GridControl gridControl = null!;
    private DevExpress.XtraGrid.Views.Grid.GridView gridView = null!;
    private DevExpress.XtraEditors.PanelControl panelButtons = null!;
    private DevExpress.XtraEditors.SimpleButton btnAdd = null!;
    private DevExpress.XtraEditors.SimpleButton btnRemove = null!;
    private DevExpress.XtraEditors.SimpleButton btnMoveUp = null!;
    private DevExpress.XtraEditors.SimpleButton btnMoveDown = null!;
    private DevExpress.XtraEditors.SimpleButton btnReset = null!;
    private DevExpress.XtraEditors.SimpleButton btnClose = null!;
    private DevExpress.XtraEditors.PanelControl panelPreview = null!;
    private DevExpress.XtraEditors.LabelControl labelPreview = null!;
    /// <summary>
    /// Data source of the grid. Its order is insertion order, which the grid shows only among rows
    /// of equal priority, because the view sorts by priority.
    /// </summary>
    private readonly System.ComponentModel.BindingList<RuleViewModel> _ruleViewModels = new();
    /// <summary>
    /// Cache of bold or italic fonts keyed by base font and style, so RowCellStyle, which runs for
    /// each painted cell, does not create a new Font every time.
    /// </summary>
    private readonly Dictionary<(Font, FontStyle), Font> _styledFonts = new();

    /// <summary>
    /// Takes the service whose rules are edited. The form copies the rules at once and writes them
    /// back on close.
    /// </summary>
    public HighlightRulesForm(HighlightingService highlightingService)
    {
        _highlightingService = highlightingService;
        InitializeComponent();
        // Runs after InitializeComponent because it fills the list the grid is bound to, and
        // UpdatePreview reads the grid and the label, which exist only after setup.
        LoadRules();
    }

    /// <summary>
    /// Initializes all controls and event handlers.
    /// </summary>
    private void InitializeComponent()
    {
        // Apply Office2019Black skin for dark theme
        DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(DevExpress.LookAndFeel.SkinStyle.Office2019Black);

        Text = "Hervorhebungsregeln verwalten";
        Size = new Size(950, 620);
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        MinimumSize = new Size(750, 450);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
        ShowInTaskbar = false;
        BackColor = AppTheme.Background;

        // ── Buttons panel (right) ──
        panelButtons = new DevExpress.XtraEditors.PanelControl
        {
            Dock = System.Windows.Forms.DockStyle.Right,
            Width = 140,
            Padding = new System.Windows.Forms.Padding(8),
            BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder,
        };

        int btnWidth = 120;
        int btnHeight = 32;
        int gap = 6;
        int verticalSpacing = 12;

        int y = 12;

        btnAdd = CreateButton("Hinzufügen", y, btnWidth, btnHeight);
        btnAdd.Click += BtnAdd_Click; y += btnHeight + gap;
        btnRemove = CreateButton("Entfernen", y, btnWidth, btnHeight);
        btnRemove.Click += BtnRemove_Click; y += btnHeight + gap + verticalSpacing;
        btnMoveUp = CreateButton("Nach oben", y, btnWidth, btnHeight);
        btnMoveUp.Click += BtnMoveUp_Click; y += btnHeight + gap;
        btnMoveDown = CreateButton("Nach unten", y, btnWidth, btnHeight);
        btnMoveDown.Click += BtnMoveDown_Click; y += btnHeight + gap + verticalSpacing;
        btnReset = CreateButton("Zurücksetzen", y, btnWidth, btnHeight);
        btnReset.Click += BtnReset_Click;

        btnClose = CreateButton("Schließen", 0, btnWidth, btnHeight);
        btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        btnClose.Location = new System.Drawing.Point(8, panelButtons.Height - btnHeight - 12);
        btnClose.Click += (_, _) => Close();

        panelButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
            btnAdd, btnRemove, btnMoveUp, btnMoveDown, btnReset, btnClose
        });

        // ── Preview panel (bottom) ──
        panelPreview = new DevExpress.XtraEditors.PanelControl
        {
            Dock = System.Windows.Forms.DockStyle.Bottom,
            Height = 50,
            BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder,
            Padding = new System.Windows.Forms.Padding(8, 4, 8, 8),
        };
        labelPreview = new DevExpress.XtraEditors.LabelControl
        {
            Dock = System.Windows.Forms.DockStyle.Fill,
            Text = "Vorschau: Wählen Sie eine Regel aus",
            AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None,
        };
        labelPreview.Appearance.Font = AppTheme.GetMonoFont(AppTheme.FontSizeMedium, FontStyle.Regular);
        labelPreview.Appearance.ForeColor = AppTheme.TextMuted;
        panelPreview.Controls.Add(labelPreview);

        // ── Grid (center/fill) ──
        gridControl = new DevExpress.XtraGrid.GridControl
        {
            Dock = System.Windows.Forms.DockStyle.Fill,
        };
        gridView = new DevExpress.XtraGrid.Views.Grid.GridView(gridControl);
        gridControl.MainView = gridView;
        gridControl.DataSource = _ruleViewModels;

        SetupGrid();

        // Add controls in order (fill first so the docked panels claim their edges)
        Controls.Add(gridControl);
        Controls.Add(panelButtons);
        Controls.Add(panelPreview);
    }

    /// <summary>
    /// Creates a styled button with the specified text and dimensions.
    /// </summary>
    private DevExpress.XtraEditors.SimpleButton CreateButton(string text, int top, int width, int height)
    {
        // Every button sits 8 pixels from the panel's left edge, matching the panel padding, at
        // the given top. The top-left anchor keeps it in place on resize, and the close button
        // overrides this with a bottom anchor.
        return new DevExpress.XtraEditors.SimpleButton
        {
            Text = text,
            Location = new System.Drawing.Point(8, top),
            Size = new System.Drawing.Size(width, height),
            Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left,
        };
    }

    /// <summary>
    /// Configures the grid columns and appearance.
    /// </summary>
    private void SetupGrid()
    {
        // Grid view options
        gridView.OptionsView.ShowGroupPanel = false;
        // These options hide the row indicator and stretch columns to the grid width. Cells are
        // edited in place, while rows are added and removed only through the buttons.
        gridView.OptionsView.ShowIndicator = false;
        gridView.OptionsView.ColumnAutoWidth = true;
        gridView.OptionsView.RowAutoHeight = false;
        gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        gridView.OptionsDetail.EnableMasterViewMode = false;
        gridView.OptionsBehavior.Editable = true;
        gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
        gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
        // A fixed height, since RowAutoHeight is turned off above.
        gridView.RowHeight = 28;

        // ── Columns ──

        // Enabled checkbox (bound to the IsEnabled property)
        var colEnabled = gridView.Columns.AddVisible("IsEnabled", "Aktiv");
        // MaxWidth keeps ColumnAutoWidth from stretching this narrow check column. The other check
        // columns do the same.
        colEnabled.Width = 50;
        colEnabled.MaxWidth = 50;
        // The column stays bound, so the check box shows and edits the IsEnabled property.
        colEnabled.UnboundType = DevExpress.Data.UnboundColumnType.Bound;
        var chkEnabled = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        colEnabled.ColumnEdit = chkEnabled;

        // Name
        var colName = gridView.Columns.AddVisible("Name", "Name");
        colName.Width = 120;

        // Pattern
        var colPattern = gridView.Columns.AddVisible("Pattern", "Muster");
        colPattern.Width = 250;

        // Regex checkbox
        var colRegex = gridView.Columns.AddVisible("IsRegex", "Regex");
        colRegex.Width = 50;
        colRegex.MaxWidth = 50;
        var chkRegex = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        colRegex.ColumnEdit = chkRegex;

        // Bold checkbox
        var colBold = gridView.Columns.AddVisible("IsBold", "Fett");
        colBold.Width = 50;
        colBold.MaxWidth = 50;
        var chkBold = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        colBold.ColumnEdit = chkBold;

        // Italic checkbox
        var colItalic = gridView.Columns.AddVisible("IsItalic", "Kursiv");
        colItalic.Width = 50;
        colItalic.MaxWidth = 50;
        var chkItalic = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        colItalic.ColumnEdit = chkItalic;

        // Priority (spin editor)
        var colPriority = gridView.Columns.AddVisible("Priority", "Priorität");
        colPriority.Width = 60;
        colPriority.MaxWidth = 80;
        // While editing, priority is limited to whole numbers from 0 to 999. BtnAdd gives new
        // rules 50, inside this range.
        var spinPriority = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit
        {
            MinValue = 0,
            MaxValue = 999,
            IsFloatValue = false,
        };
        colPriority.ColumnEdit = spinPriority;

        // ForegroundHex
        var colFgHex = gridView.Columns.AddVisible("ForegroundHex", "Vordergrund");
        // The two hex columns have no custom editor. GridView_ShownEditor replaces in-place
        // editing of them with a color dialog.
        colFgHex.Width = 90;
        colFgHex.MaxWidth = 90;

        // BackgroundHex
        var colBgHex = gridView.Columns.AddVisible("BackgroundHex", "Hintergrund");
        colBgHex.Width = 90;
        colBgHex.MaxWidth = 90;

        // Sort by priority descending by default
        colPriority.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;

        // Events
        gridView.RowCellStyle += GridView_RowCellStyle;
        // RowCellStyle paints the cells. The other three handlers keep the colors and the preview
        // in step with the rows.
        gridView.FocusedRowChanged += GridView_FocusedRowChanged;
        gridView.CellValueChanged += GridView_CellValueChanged;
        gridView.ShownEditor += GridView_ShownEditor;
    }

    /// <summary>
    /// Paints ForegroundHex and BackgroundHex cells with their actual colors.
    /// </summary>
    private void GridView_RowCellStyle(object? sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
    {
        // Cells whose row is not a RuleViewModel keep the default look.
        var row = gridView.GetRow(e.RowHandle) as RuleViewModel;
        if (row == null) return;

        // The color cell is filled with the color itself, and its hex text is drawn in black or
        // white for contrast.
        if (e.Column.FieldName == "ForegroundHex")
        {
            // Fill entire cell with foreground color, text in contrast
            e.Appearance.BackColor = row.ForegroundColor;
            e.Appearance.ForeColor = GetContrastColor(row.ForegroundColor);
        }
        else if (e.Column.FieldName == "BackgroundHex")
        {
            // A transparent background leaves the cell in the grid's own colors.
            if (row.BackgroundColor != Color.Transparent)
            {
                e.Appearance.BackColor = row.BackgroundColor;
                e.Appearance.ForeColor = GetContrastColor(row.BackgroundColor);
            }
        }
        else if (e.Column.FieldName == "Name" || e.Column.FieldName == "Pattern")
        {
            // Color the name and pattern text with the rule's actual foreground color
            e.Appearance.ForeColor = row.ForegroundColor;
            if (row.BackgroundColor != Color.Transparent)
            {
                e.Appearance.BackColor = row.BackgroundColor;
            }
            // Apply bold/italic via font
            var fontStyle = FontStyle.Regular;
            if (row.IsBold) fontStyle |= FontStyle.Bold;
            if (row.IsItalic) fontStyle |= FontStyle.Italic;
            // Regular rows keep the appearance font, so only bold or italic rows use the cache.
            // For example, every cell of a rule with both flags on the same base font shares one
            // Bold|Italic Font.
            if (fontStyle != FontStyle.Regular)
            {
                // The styled Font is made once for each base font and style and then reused, taking
                // the current appearance font, or the row font when that is null, as its base.
                var key = (e.Appearance.Font ?? gridView.Appearance.Row.Font, fontStyle);
                if (!_styledFonts.TryGetValue(key, out var font)) _styledFonts[key] = font = new Font(key.Item1, fontStyle);
                e.Appearance.Font = font;
            }
        }
    }

    /// <summary>
    /// Updates the preview when selection changes.
    /// </summary>
    private void GridView_FocusedRowChanged(object? sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
    {
        UpdatePreview();
    }

    /// <summary>
    /// Handles cell value changes — triggers preview refresh.
    /// </summary>
    private void GridView_CellValueChanged(object? sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
    {
        // Only the hex columns need syncing. The Color properties are not bound to any column and
        // would otherwise keep their old value.
        var rule = gridView.GetFocusedRow() as RuleViewModel;
        if (rule != null)
        {
            if (e.Column.FieldName == "ForegroundHex")
            {
                rule.SyncForegroundFromHex();
            }
            else if (e.Column.FieldName == "BackgroundHex")
            {
                rule.SyncBackgroundFromHex();
            }
        }

        // RefreshData re-sorts the rows, so a changed priority moves its row. It also repaints
        // them, which the Color properties cannot trigger because they raise no PropertyChanged.
        gridView.RefreshData();
        UpdatePreview();
    }

    /// <summary>
    /// Opens a ColorDialog when editing ForegroundHex or BackgroundHex cells.
    /// </summary>
    private void GridView_ShownEditor(object? sender, System.EventArgs e)
    {
        // FocusedColumn may be null, so the name is read with ?. before comparing.
        var fieldName = gridView.FocusedColumn?.FieldName;
        if (fieldName != "ForegroundHex" && fieldName != "BackgroundHex") return;

        // Close the in-place editor so we can show the color dialog immediately
        gridView.CloseEditor();

        var rule = gridView.GetFocusedRow() as RuleViewModel;
        if (rule == null) return;

        bool isForeground = gridView.FocusedColumn.FieldName == "ForegroundHex";
        Color currentColor = isForeground ? rule.ForegroundColor : rule.BackgroundColor;
        // A rule without a background color opens the dialog on the theme background instead of
        // Transparent.
        if (currentColor == Color.Transparent) currentColor = AppTheme.Background;

        using var colorDialog = new System.Windows.Forms.ColorDialog
        {
            Color = currentColor,
            FullOpen = true,
        };

        // Cancel leaves the rule unchanged. On OK, both the Color and its hex text are set, so
        // they agree without the Sync methods. For example, picking (255, 153, 85) stores
        // "#FF9955".
        if (colorDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
        {
            var color = colorDialog.Color;
            if (isForeground)
            {
                rule.ForegroundColor = color;
                rule.ForegroundHex = ColorToHex(color);
            }
            else
            {
                rule.BackgroundColor = color;
                rule.BackgroundHex = ColorToHex(color);
            }

            gridView.RefreshData();
            UpdatePreview();
        }
    }

    /// <summary>
    /// Updates the bottom preview panel to show the currently selected rule's appearance.
    /// </summary>
    private void UpdatePreview()
    {
        // Called on load, on focus change, after cell edits and after a color pick.
        var rule = gridView.GetFocusedRow() as RuleViewModel;
        if (rule == null)
        {
            // With no focused rule, the placeholder text and the muted color are restored.
            labelPreview.Text = "Vorschau: Wählen Sie eine Regel aus";
            labelPreview.Appearance.ForeColor = AppTheme.TextMuted;
            labelPreview.BackColor = Color.Transparent;
            return;
        }

        // Generate appropriate sample text based on the rule name
        var sampleText = rule.Name switch
        {
            "Error" => "2026-03-19 10:49:23 [ERROR] Connection to database failed",
            "Warning" => "2026-03-19 10:49:23 [WARNING] Retry attempt 3 of 5",
            "Info" => "2026-03-19 10:49:23 [INFO] Application started successfully",
            "Debug" => "2026-03-19 10:49:23 [DEBUG] Loading configuration from disk",
            "Exception" => "System.NullReferenceException: Object reference not set to an instance of an object",
            "Stack Trace" => "   at MyApp.Services.DataService.GetData() in D:\\src\\DataService.cs:line 42",
            "DateTime" => "2026-03-19 10:49:23.456 Request processed",
            "Erfolg" => "2026-03-19 10:49:23 [INFO] Deployment COMPLETED successfully",
            "HTTP-Fehler" => "2026-03-19 10:49:23 HTTP 500 Internal Server Error",
            "HTTP-Methoden" => "2026-03-19 10:49:23 GET /api/users/123 200 OK (45ms)",
            "IP-Adressen" => "2026-03-19 10:49:23 Connection from 192.168.1.100:8080",
            "GUID" => "2026-03-19 10:49:23 Request ID: a1b2c3d4-e5f6-7890-abcd-ef1234567890",
            "URL" => "2026-03-19 10:49:23 Fetching https://api.example.com/v2/data",
            "Dateipfade" => "2026-03-19 10:49:23 Loading config from C:\\App\\config.json",
            _ => $"2026-03-19 10:49:23 Beispieltext für Regel \"{rule.Name}\"",
        };

        // The sample is chosen by exact, case-sensitive match on the rule name. A renamed rule
        // falls to the generic line that quotes its name.
        labelPreview.Text = $"Vorschau: {sampleText}";
        labelPreview.Appearance.ForeColor = rule.ForegroundColor;
        labelPreview.BackColor = rule.BackgroundColor != Color.Transparent
            ? rule.BackgroundColor
            : Color.Transparent;

        var fontStyle = FontStyle.Regular;
        if (rule.IsBold) fontStyle |= FontStyle.Bold;
        if (rule.IsItalic) fontStyle |= FontStyle.Italic;
        // The font comes from AppTheme.GetMonoFont with the rule's style, not from the styled-font
        // cache the grid uses.
        labelPreview.Appearance.Font = AppTheme.GetMonoFont(AppTheme.FontSizeMedium, fontStyle);
    }

    /// <summary>
    /// Loads rules from the highlighting service into the grid.
    /// </summary>
    private void LoadRules()
    {
        // Clearing first lets reset reuse this method. Each rule is copied into a new view model,
        // so grid edits do not touch the service's rules until ApplyRules.
        _ruleViewModels.Clear();
        foreach (var rule in _highlightingService.Rules)
        {
            _ruleViewModels.Add(RuleViewModel.FromRule(rule));
        }
        // The list has just changed, so the preview is redone for whichever row is focused now, or
        // shows the placeholder if none is.
        UpdatePreview();
    }

    /// <summary>
    /// Applies grid changes back to the highlighting service.
    /// </summary>
    private void ApplyRules()
    {
        // ToList takes a snapshot, so RemoveRule does not change the collection being looped over.
        // Rules are removed by name.
        foreach (var rule in _highlightingService.Rules.ToList())
        {
            _highlightingService.RemoveRule(rule.Name);
        }

        // Rules are added back in list order, not in the sorted grid order. Each one carries its
        // own Priority.
        foreach (var viewModel in _ruleViewModels)
        {
            _highlightingService.AddRule(viewModel.ToRule());
        }
    }

    /// <summary>
    /// Determines whether text on a given background color should be black or white.
    /// </summary>
    private static Color GetContrastColor(Color bg)
    {
        // Weighted sum of the channels, with weights adding to 1000, so the result runs from 0 to
        // 255. For example, pure red gives 255*299/1000 = 76, so white text; yellow gives
        // (76245+149685)/1000 = 225, so black text.
        int luminance = (bg.R * 299 + bg.G * 587 + bg.B * 114) / 1000;
        // Values above 128 count as light backgrounds and get black text.
        return luminance > 128 ? Color.Black : Color.White;
    }

    /// <summary>Converts a Color to its hex string representation.</summary>
    private static string ColorToHex(Color color)
    {
        // Alpha is dropped. For example, (255, 153, 85) gives "#FF9955".
        if (color == Color.Transparent) return "transparent";
        return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    #region Toolbar Event Handlers

    /// <summary>
    /// Adds a rule with default values and opens the Name editor on it.
    /// </summary>
    private void BtnAdd_Click(object? sender, System.EventArgs e)
    {
        var newRule = new RuleViewModel
        {
            Name = "Neue Regel",
            Pattern = "",
            IsRegex = false,
            IsEnabled = true,
            IsBold = false,
            IsItalic = false,
            Priority = 50,
            ForegroundColor = AppTheme.TextPrimary,
            ForegroundHex = "#CDD6F4",
            BackgroundColor = Color.Transparent,
            BackgroundHex = "transparent",
        };
        // The rule is appended to the list. Its grid position then follows from priority 50 in the
        // sort.
        _ruleViewModels.Add(newRule);
        // The grid is sorted by priority, so the new rule's row is looked up among the shown rows.
        gridView.FocusedRowHandle = Enumerable.Range(0, gridView.RowCount).First(h => gridView.GetRow(h) == newRule);
        // Focus moves to the Name cell and its editor opens, so the name can be typed at once.
        gridView.FocusedColumn = gridView.Columns["Name"];
        gridView.ShowEditor();
    }

    private void BtnRemove_Click(object? sender, System.EventArgs e)
    {
        // The grid is sorted, so the focused row handle is mapped to its list index. For example,
        // with the list [A 10, B 90] sorted descending, B has handle 0 but index 1.
        int focusedIndex = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
        // With no focused data row the index is out of range, so nothing is removed.
        if (focusedIndex < 0 || focusedIndex >= _ruleViewModels.Count) return;

        var rule = _ruleViewModels[focusedIndex];
        var result = DevExpress.XtraEditors.XtraMessageBox.Show(
            $"Regel \"{rule.Name}\" wirklich entfernen?",
            "Regel entfernen",
            System.Windows.Forms.MessageBoxButtons.YesNo,
            System.Windows.Forms.MessageBoxIcon.Question);
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
            // Removing through the BindingList drops the row from the grid at once. The service
            // changes only on close.
            _ruleViewModels.RemoveAt(focusedIndex);
        }
    }

    private void BtnMoveUp_Click(object? sender, System.EventArgs e)
    {
        // The rows are taken by row handle, so the rule swaps with the row shown above it in the
        // priority-sorted grid. Swapping priorities then re-sorts the grid, and that is how the
        // row moves.
        int focusedHandle = gridView.FocusedRowHandle;
        // Handle 0 is the top row, and negative handles mean no data row is focused.
        if (focusedHandle <= 0) return;

        var current = (RuleViewModel)gridView.GetRow(focusedHandle)!;
        var prev = (RuleViewModel)gridView.GetRow(focusedHandle - 1)!;

        // Swap priorities; rows of equal priority are shown in list order, so those swap places in it
        (current.Priority, prev.Priority) = (prev.Priority, current.Priority);
        // For example, with A 80 above B 50, moving B up gives B 80 and A 50, and the refresh
        // sorts B on top. With A 50 and B 50 the priority swap changes nothing, so the list swap
        // reverses their order instead.
        if (current.Priority == prev.Priority) SwapInList(current, prev);

        gridView.RefreshData();
    }

    private void BtnMoveDown_Click(object? sender, System.EventArgs e)
    {
        // The rows are taken by row handle as in the move-up handler. The last row has no next
        // neighbour, so it returns early.
        int focusedHandle = gridView.FocusedRowHandle;
        // A negative handle also returns. For example, with 5 rows, handle 4 is the last row and
        // returns.
        if (focusedHandle < 0 || focusedHandle >= gridView.RowCount - 1) return;

        var current = (RuleViewModel)gridView.GetRow(focusedHandle)!;
        var next = (RuleViewModel)gridView.GetRow(focusedHandle + 1)!;

        // Swap priorities; rows of equal priority swap places in the list, as in the move-up handler
        (current.Priority, next.Priority) = (next.Priority, current.Priority);
        if (current.Priority == next.Priority) SwapInList(current, next);

        gridView.RefreshData();
    }

    /// <summary>Swaps two rules' places in the list, which orders rows of equal priority.</summary>
    private void SwapInList(RuleViewModel first, RuleViewModel second)
    {
        // The grid is refreshed once by the caller, with the focus still on the moved rule.
        _ruleViewModels.RaiseListChangedEvents = false;
        (_ruleViewModels[_ruleViewModels.IndexOf(first)], _ruleViewModels[_ruleViewModels.IndexOf(second)]) = (second, first);
        // Both IndexOf calls in the swap above run before either slot is written, so each finds
        // its rule's old index. Events are turned back on for later changes.
        _ruleViewModels.RaiseListChangedEvents = true;
    }

    /// <summary>
    /// Resets the service at once, not on close. List edits made earlier are discarded, and the
    /// reloaded list is written back by ApplyRules when the form closes.
    /// </summary>
    private void BtnReset_Click(object? sender, System.EventArgs e)
    {
        var result = DevExpress.XtraEditors.XtraMessageBox.Show(
            "Alle Regeln auf Standard zurücksetzen?",
            "Zurücksetzen bestätigen",
            System.Windows.Forms.MessageBoxButtons.YesNo,
            System.Windows.Forms.MessageBoxIcon.Question);
        if (result == System.Windows.Forms.DialogResult.Yes)
        {
            _highlightingService.ResetToDefaults();
            LoadRules();
        }
    }

    /// <summary>
    /// CloseEditor commits a value still being typed, so that ApplyRules sees it. The list is
    /// written back to the service however the form is closed.
    /// </summary>
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
    {
        gridView.CloseEditor();
        ApplyRules();
        base.OnFormClosing(e);
    }

    #endregion
}

/// <summary>
/// View model for a highlight rule, bindable to the grid.
/// </summary>
public class RuleViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Raised by the setters of the editable properties, so the BindingList can tell the grid a row
    /// changed. ForegroundColor, BackgroundColor and AssociatedLevel do not raise it.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    public string Name
    {
        get => _name;
        set { _name = value; OnPropertyChanged(nameof(Name)); }
    }

    public string Pattern
    {
        get => _pattern;
        set { _pattern = value; OnPropertyChanged(nameof(Pattern)); }
    }

    public bool IsRegex
    {
        get => _isRegex;
        set { _isRegex = value; OnPropertyChanged(nameof(IsRegex)); }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set { _isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
    }

    public bool IsBold
    {
        get => _isBold;
        set { _isBold = value; OnPropertyChanged(nameof(IsBold)); }
    }

    public bool IsItalic
    {
        get => _isItalic;
        set { _isItalic = value; OnPropertyChanged(nameof(IsItalic)); }
    }

    public int Priority
    {
        get => _priority;
        set { _priority = value; OnPropertyChanged(nameof(Priority)); }
    }

    /// <summary>
    /// Not bound to a column. It is kept in step with ForegroundHex by SyncForegroundFromHex or by
    /// setting both together.
    /// </summary>
    public Color ForegroundColor { get; set; } = Color.White;

    /// <summary>Hex string representation of ForegroundColor.</summary>
    public string ForegroundHex
    {
        get => _foregroundHex;
        set { _foregroundHex = value; OnPropertyChanged(nameof(ForegroundHex)); }
    }

    public Color BackgroundColor { get; set; } = Color.Transparent;

    /// <summary>Hex string representation of BackgroundColor.</summary>
    public string BackgroundHex
    {
        get => _backgroundHex;
        set { _backgroundHex = value; OnPropertyChanged(nameof(BackgroundHex)); }
    }

    /// <summary>
    /// Not shown in the grid. FromRule and ToRule copy it through unchanged.
    /// </summary>
    public LogLevel? AssociatedLevel { get; set; }

    /// <summary>
    /// Backing fields. A new view model starts enabled, with hex texts that match the white and
    /// transparent defaults of the Color properties.
    /// </summary>
    private string _name = string.Empty;
    private string _pattern = string.Empty;
    private bool _isRegex;
    private bool _isEnabled = true;
    private bool _isBold;
    private bool _isItalic;
    private int _priority;
    private string _foregroundHex = "#FFFFFF";
    private string _backgroundHex = "transparent";

    /// <summary>Syncs ForegroundColor from ForegroundHex.</summary>
    public void SyncForegroundFromHex()
    {
        // Text that is empty, "transparent" or unparseable falls back to white, not to the
        // previous color.
        ForegroundColor = ParseColor(ForegroundHex, Color.White);
    }

    /// <summary>Syncs BackgroundColor from BackgroundHex.</summary>
    public void SyncBackgroundFromHex()
    {
        // Text that is empty, "transparent" or unparseable clears the background to Transparent.
        BackgroundColor = ParseColor(BackgroundHex, Color.Transparent);
    }

    /// <summary>Creates a RuleViewModel from a HighlightRule.</summary>
    public static RuleViewModel FromRule(HighlightRule rule)
    {
        // Both hex strings are built from the colors, so text and Color start in agreement.
        return new RuleViewModel
        {
            Name = rule.Name,
            Pattern = rule.Pattern,
            IsRegex = rule.IsRegex,
            IsEnabled = rule.IsEnabled,
            IsBold = rule.IsBold,
            IsItalic = rule.IsItalic,
            Priority = rule.Priority,
            ForegroundColor = rule.ForegroundColor,
            BackgroundColor = rule.BackgroundColor,
            ForegroundHex = ColorToHex(rule.ForegroundColor),
            BackgroundHex = rule.BackgroundColor == Color.Transparent ? "transparent" : ColorToHex(rule.BackgroundColor),
            AssociatedLevel = rule.AssociatedLevel,
        };
    }

    /// <summary>Converts back to a HighlightRule.</summary>
    public HighlightRule ToRule()
    {
        // IsCaseSensitive is always false here, since the view model has no field for it.
        return new HighlightRule
        {
            Name = Name,
            Pattern = Pattern,
            IsRegex = IsRegex,
            IsCaseSensitive = false,
            IsEnabled = IsEnabled,
            IsBold = IsBold,
            IsItalic = IsItalic,
            Priority = Priority,
            ForegroundColor = ForegroundColor,
            BackgroundColor = BackgroundColor,
            AssociatedLevel = AssociatedLevel,
        };
    }

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>Converts a Color to its hex string representation (e.g. "#FF9955").</summary>
    private static string ColorToHex(Color color)
    {
        if (color == Color.Transparent) return "transparent";
        return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    /// <summary>Parses a hex string to a Color. Returns defaultColor if parsing fails.</summary>
    private static Color ParseColor(string hex, Color defaultColor)
    {
        // Empty text and the word "transparent" both give the caller's default without parsing.
        if (string.IsNullOrEmpty(hex) || hex == "transparent") return defaultColor;
        try
        {
            // The leading # is optional: "FF9955" and "#FF9955" both give (255, 153, 85), fully
            // opaque.
            if (hex.StartsWith("#")) hex = hex.Substring(1);
            // Only six digits are accepted. For example, "#F95" has three and returns the default.
            if (hex.Length == 6)
            {
                int r = System.Convert.ToInt32(hex.Substring(0, 2), 16);
                int g = System.Convert.ToInt32(hex.Substring(2, 2), 16);
                int b = System.Convert.ToInt32(hex.Substring(4, 2), 16);
                return Color.FromArgb(r, g, b);
            }
        }
        catch { }
        // Non-hex digits such as "GG0000" make Convert.ToInt32 throw, and the empty catch sends
        // them here too.
        return defaultColor;
    }
}

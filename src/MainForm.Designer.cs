using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace SimpleWindowsTail;

partial class MainForm
{
    private System.ComponentModel.IContainer? components = null;
    private RibbonControl ribbonControl;
    private RibbonPage ribbonPageFile;
    private RibbonPage ribbonPageView;
    private RibbonPage ribbonPageHighlighting;
    private RibbonPageGroup ribbonGroupFiles;
    private RibbonPageGroup ribbonGroupMonitoring;
    private RibbonPageGroup ribbonGroupDisplay;
    private RibbonPageGroup ribbonGroupFont;
    private RibbonPageGroup ribbonGroupRules;

    // Ribbon buttons
    private BarButtonItem barBtnAddFile;
    private BarButtonItem barBtnRemoveFile;
    private BarSubItem barBtnRecentFiles;
    private BarButtonItem barBtnStartStop;
    private BarButtonItem barBtnClear;
    private BarButtonItem barBtnRefresh;
    private BarCheckItem barCheckAutoScroll;
    private BarCheckItem barCheckWordWrap;
    private BarCheckItem barCheckLineNumbers;
    private BarCheckItem barCheckTimestamp;
    private BarCheckItem barCheckFileName;
    private BarCheckItem barCheckGrouping;
    private BarButtonItem barBtnFontIncrease;
    private BarButtonItem barBtnFontDecrease;
    private BarEditItem barEditFontSize;
    private BarButtonItem barBtnManageRules;
    private BarButtonItem barBtnResetRules;
    private RibbonStatusBar ribbonStatusBar;
    private BarStaticItem barStaticItemStatus;
    private BarStaticItem barStaticItemFileCount;
    private BarStaticItem barStaticItemLineCount;

    // Main Content
    private GridControl gridControl;
    private GridView gridView;
    private GridColumn colTimestamp;
    private GridColumn colParsedTimestamp;
    private GridColumn colFileName;
    private GridColumn colLineNumber;
    private GridColumn colContent;
    private GridColumn colLevel;

    // Left panel controls
    private SplitContainerControl splitContainer;
    private SplitContainerControl splitFiles;
    private PanelControl panelFiles;
    private ListBoxControl listBoxFiles;
    private PanelControl panelRules;
    private ListBoxControl listBoxRules;
    private LabelControl labelRulesHeader;
    private LabelControl labelFilesHeader;

    // Right panel: Search
    private SearchControl searchControl;
    private PanelControl panelSearch;
    private LabelControl labelSearchIcon;

    // Grid panel
    private PanelControl panelGrid;

    // Logo
    private System.Windows.Forms.PictureBox pictureLogo;


    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) { components.Dispose(); }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();

        // Ribbon
        ribbonControl = new RibbonControl();
        ribbonPageFile = new RibbonPage();
        ribbonPageView = new RibbonPage();
        ribbonPageHighlighting = new RibbonPage();
        ribbonGroupFiles = new RibbonPageGroup();
        ribbonGroupMonitoring = new RibbonPageGroup();
        ribbonGroupDisplay = new RibbonPageGroup();
        ribbonGroupFont = new RibbonPageGroup();
        ribbonGroupRules = new RibbonPageGroup();

        // Bar items
        barBtnAddFile = new BarButtonItem();
        barBtnRemoveFile = new BarButtonItem();
        barBtnRecentFiles = new BarSubItem();
        barBtnStartStop = new BarButtonItem();
        barBtnClear = new BarButtonItem();
        barBtnRefresh = new BarButtonItem();
        barCheckAutoScroll = new BarCheckItem();
        barCheckWordWrap = new BarCheckItem();
        barCheckLineNumbers = new BarCheckItem();
        barCheckTimestamp = new BarCheckItem();
        barCheckFileName = new BarCheckItem();
        barCheckGrouping = new BarCheckItem();
        barBtnFontIncrease = new BarButtonItem();
        barBtnFontDecrease = new BarButtonItem();
        barEditFontSize = new BarEditItem();
        barBtnManageRules = new BarButtonItem();
        barBtnResetRules = new BarButtonItem();

        // Status bar
        ribbonStatusBar = new RibbonStatusBar();
        barStaticItemStatus = new BarStaticItem();
        barStaticItemFileCount = new BarStaticItem();
        barStaticItemLineCount = new BarStaticItem();

        // Content
        gridControl = new GridControl();
        gridView = new GridView();
        colTimestamp = new GridColumn();
        colParsedTimestamp = new GridColumn();
        colFileName = new GridColumn();
        colLineNumber = new GridColumn();
        colContent = new GridColumn();
        colLevel = new GridColumn();

        // Left panel controls
        panelFiles = new PanelControl();
        listBoxFiles = new ListBoxControl();
        panelRules = new PanelControl();
        listBoxRules = new ListBoxControl();
        labelRulesHeader = new LabelControl();
        labelFilesHeader = new LabelControl();
        splitFiles = new SplitContainerControl();

        // Main panels
        splitContainer = new SplitContainerControl();
        searchControl = new SearchControl();
        panelSearch = new PanelControl();
        labelSearchIcon = new LabelControl();
        panelGrid = new PanelControl();
        pictureLogo = new System.Windows.Forms.PictureBox();

        ((System.ComponentModel.ISupportInitialize)ribbonControl).BeginInit();
        ((System.ComponentModel.ISupportInitialize)searchControl.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)panelSearch).BeginInit();
        ((System.ComponentModel.ISupportInitialize)panelGrid).BeginInit();
        ((System.ComponentModel.ISupportInitialize)gridControl).BeginInit();
        ((System.ComponentModel.ISupportInitialize)gridView).BeginInit();
        ((System.ComponentModel.ISupportInitialize)panelFiles).BeginInit();
        ((System.ComponentModel.ISupportInitialize)listBoxFiles).BeginInit();
        ((System.ComponentModel.ISupportInitialize)panelRules).BeginInit();
        ((System.ComponentModel.ISupportInitialize)listBoxRules).BeginInit();
        ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
        ((System.ComponentModel.ISupportInitialize)splitFiles).BeginInit();
        splitContainer.SuspendLayout();
        splitFiles.SuspendLayout();
        SuspendLayout();

        // RibbonControl
        ribbonControl.ExpandCollapseItem.Id = 0;
        ribbonControl.Items.AddRange(new BarItem[] {
            ribbonControl.ExpandCollapseItem,
            barBtnAddFile, barBtnRemoveFile, barBtnRecentFiles,
            barBtnStartStop, barBtnClear, barBtnRefresh,
            barCheckAutoScroll, barCheckWordWrap, barCheckLineNumbers, barCheckTimestamp, barCheckFileName,
            barCheckGrouping,
            barBtnFontIncrease, barBtnFontDecrease,
            barEditFontSize,
            barBtnManageRules, barBtnResetRules,
            barStaticItemStatus, barStaticItemFileCount, barStaticItemLineCount
        });
        ribbonControl.Location = new System.Drawing.Point(0, 0);
        ribbonControl.MaxItemId = 21;
        ribbonControl.Name = "ribbonControl";
        ribbonControl.Pages.AddRange(new RibbonPage[] {
            ribbonPageFile,
            ribbonPageView,
            ribbonPageHighlighting
        });
        ribbonControl.Size = new System.Drawing.Size(1400, 158);
        ribbonControl.StatusBar = ribbonStatusBar;
        ribbonControl.RibbonStyle = RibbonControlStyle.Office365;

        // Ribbon Pages
        ribbonPageFile.Groups.AddRange(new RibbonPageGroup[] { ribbonGroupFiles, ribbonGroupMonitoring });
        ribbonPageFile.Name = "ribbonPageFile";
        ribbonPageFile.Text = "Datei";

        ribbonGroupFiles.ItemLinks.Add(barBtnAddFile);
        ribbonGroupFiles.ItemLinks.Add(barBtnRemoveFile);
        ribbonGroupFiles.ItemLinks.Add(barBtnRecentFiles);
        ribbonGroupFiles.Name = "ribbonGroupFiles";
        ribbonGroupFiles.Text = "Dateien";

        ribbonGroupMonitoring.ItemLinks.Add(barBtnStartStop);
        ribbonGroupMonitoring.ItemLinks.Add(barBtnRefresh);
        ribbonGroupMonitoring.ItemLinks.Add(barBtnClear);
        ribbonGroupMonitoring.Name = "ribbonGroupMonitoring";
        ribbonGroupMonitoring.Text = "Überwachung";

        ribbonPageView.Groups.AddRange(new RibbonPageGroup[] { ribbonGroupDisplay, ribbonGroupFont });
        ribbonPageView.Name = "ribbonPageView";
        ribbonPageView.Text = "Ansicht";

        ribbonGroupDisplay.ItemLinks.Add(barCheckAutoScroll);
        ribbonGroupDisplay.ItemLinks.Add(barCheckWordWrap);
        ribbonGroupDisplay.ItemLinks.Add(barCheckLineNumbers);
        ribbonGroupDisplay.ItemLinks.Add(barCheckTimestamp);
        ribbonGroupDisplay.ItemLinks.Add(barCheckFileName);
        ribbonGroupDisplay.ItemLinks.Add(barCheckGrouping);
        ribbonGroupDisplay.Name = "ribbonGroupDisplay";
        ribbonGroupDisplay.Text = "Anzeige";

        ribbonGroupFont.ItemLinks.Add(barBtnFontIncrease);
        ribbonGroupFont.ItemLinks.Add(barBtnFontDecrease);
        ribbonGroupFont.Name = "ribbonGroupFont";
        ribbonGroupFont.Text = "Schrift";

        ribbonPageHighlighting.Groups.AddRange(new RibbonPageGroup[] { ribbonGroupRules });
        ribbonPageHighlighting.Name = "ribbonPageHighlighting";
        ribbonPageHighlighting.Text = "Hervorhebung";

        ribbonGroupRules.ItemLinks.Add(barBtnManageRules);
        ribbonGroupRules.ItemLinks.Add(barBtnResetRules);
        ribbonGroupRules.Name = "ribbonGroupRules";
        ribbonGroupRules.Text = "Regeln";

        // Bar items - Files (using SVG images)
        barBtnAddFile.Caption = "Hinzufügen";
        barBtnAddFile.Id = 1;
        barBtnAddFile.ImageOptions.SvgImage = GetSvgImageAddFile();
        barBtnAddFile.Name = "barBtnAddFile";
        barBtnAddFile.RibbonStyle = RibbonItemStyles.Large;
        barBtnAddFile.ItemClick += barBtnAddFile_ItemClick;

        barBtnRemoveFile.Caption = "Entfernen";
        barBtnRemoveFile.Id = 2;
        barBtnRemoveFile.ImageOptions.SvgImage = GetSvgImageRemove();
        barBtnRemoveFile.Name = "barBtnRemoveFile";
        barBtnRemoveFile.RibbonStyle = RibbonItemStyles.Large;
        barBtnRemoveFile.ItemClick += barBtnRemoveFile_ItemClick;

        barBtnRecentFiles.Caption = "Zuletzt";
        barBtnRecentFiles.Id = 3;
        barBtnRecentFiles.ImageOptions.SvgImage = GetSvgImageRecent();
        barBtnRecentFiles.Name = "barBtnRecentFiles";
        barBtnRecentFiles.RibbonStyle = RibbonItemStyles.Large;

        // Monitoring
        barBtnStartStop.Caption = "Pausieren";
        barBtnStartStop.Id = 4;
        barBtnStartStop.ImageOptions.SvgImage = GetSvgImagePause();
        barBtnStartStop.Name = "barBtnStartStop";
        barBtnStartStop.RibbonStyle = RibbonItemStyles.Large;
        barBtnStartStop.ItemClick += barBtnStartStop_ItemClick;

        barBtnClear.Caption = "Leeren";
        barBtnClear.Id = 5;
        barBtnClear.ImageOptions.SvgImage = GetSvgImageClear();
        barBtnClear.Name = "barBtnClear";
        barBtnClear.RibbonStyle = RibbonItemStyles.Large;
        barBtnClear.ItemClick += barBtnClear_ItemClick;

        barBtnRefresh.Caption = "Aktualisieren";
        barBtnRefresh.Id = 6;
        barBtnRefresh.ImageOptions.SvgImage = GetSvgImageRefresh();
        barBtnRefresh.Name = "barBtnRefresh";
        barBtnRefresh.RibbonStyle = RibbonItemStyles.Large;
        barBtnRefresh.ItemClick += barBtnRefresh_ItemClick;

        // Display options
        barCheckAutoScroll.Caption = "Auto-Scroll";
        barCheckAutoScroll.Id = 7;
        barCheckAutoScroll.Name = "barCheckAutoScroll";
        barCheckAutoScroll.Checked = true;
        barCheckAutoScroll.ImageOptions.SvgImage = GetSvgImageAutoScroll();
        barCheckAutoScroll.RibbonStyle = RibbonItemStyles.Large;
        barCheckAutoScroll.CheckedChanged += barCheckAutoScroll_CheckedChanged;

        barCheckWordWrap.Caption = "Umbruch";
        barCheckWordWrap.Id = 8;
        barCheckWordWrap.Name = "barCheckWordWrap";
        barCheckWordWrap.ImageOptions.SvgImage = GetSvgImageWordWrap();
        barCheckWordWrap.RibbonStyle = RibbonItemStyles.Large;
        barCheckWordWrap.CheckedChanged += barCheckWordWrap_CheckedChanged;

        barCheckLineNumbers.Caption = "Zeilen-Nr.";
        barCheckLineNumbers.Id = 9;
        barCheckLineNumbers.Name = "barCheckLineNumbers";
        barCheckLineNumbers.Checked = true;
        barCheckLineNumbers.ImageOptions.SvgImage = GetSvgImageLineNumbers();
        barCheckLineNumbers.RibbonStyle = RibbonItemStyles.Large;
        barCheckLineNumbers.CheckedChanged += barCheckLineNumbers_CheckedChanged;

        barCheckTimestamp.Caption = "Zeit";
        barCheckTimestamp.Id = 10;
        barCheckTimestamp.Name = "barCheckTimestamp";
        barCheckTimestamp.Checked = true;
        barCheckTimestamp.ImageOptions.SvgImage = GetSvgImageTimestamp();
        barCheckTimestamp.RibbonStyle = RibbonItemStyles.Large;
        barCheckTimestamp.CheckedChanged += barCheckTimestamp_CheckedChanged;

        barCheckFileName.Caption = "Datei";
        barCheckFileName.Id = 11;
        barCheckFileName.Name = "barCheckFileName";
        barCheckFileName.Checked = true;
        barCheckFileName.ImageOptions.SvgImage = GetSvgImageFileName();
        barCheckFileName.RibbonStyle = RibbonItemStyles.Large;
        barCheckFileName.CheckedChanged += barCheckFileName_CheckedChanged;

        barCheckGrouping.Caption = "Gruppierung";
        barCheckGrouping.Id = 20;
        barCheckGrouping.Name = "barCheckGrouping";
        barCheckGrouping.Checked = true;
        barCheckGrouping.ImageOptions.SvgImage = GetSvgImageGrouping();
        barCheckGrouping.RibbonStyle = RibbonItemStyles.Large;
        barCheckGrouping.CheckedChanged += barCheckGrouping_CheckedChanged;

        // Font size
        barBtnFontIncrease.Caption = "Größer";
        barBtnFontIncrease.Id = 12;
        barBtnFontIncrease.Name = "barBtnFontIncrease";
        barBtnFontIncrease.ImageOptions.SvgImage = GetSvgImageFontIncrease();
        barBtnFontIncrease.RibbonStyle = RibbonItemStyles.Large;
        barBtnFontIncrease.ItemClick += barBtnFontIncrease_ItemClick;

        barBtnFontDecrease.Caption = "Kleiner";
        barBtnFontDecrease.Id = 13;
        barBtnFontDecrease.Name = "barBtnFontDecrease";
        barBtnFontDecrease.ImageOptions.SvgImage = GetSvgImageFontDecrease();
        barBtnFontDecrease.RibbonStyle = RibbonItemStyles.Large;
        barBtnFontDecrease.ItemClick += barBtnFontDecrease_ItemClick;

        // Rules
        barBtnManageRules.Caption = "Regeln verwalten";
        barBtnManageRules.Id = 15;
        barBtnManageRules.ImageOptions.SvgImage = GetSvgImageRules();
        barBtnManageRules.Name = "barBtnManageRules";
        barBtnManageRules.RibbonStyle = RibbonItemStyles.Large;
        barBtnManageRules.ItemClick += barBtnManageRules_ItemClick;

        barBtnResetRules.Caption = "Zurücksetzen";
        barBtnResetRules.Id = 16;
        barBtnResetRules.ImageOptions.SvgImage = GetSvgImageReset();
        barBtnResetRules.Name = "barBtnResetRules";
        barBtnResetRules.RibbonStyle = RibbonItemStyles.Large;
        barBtnResetRules.ItemClick += barBtnResetRules_ItemClick;

        // Status bar
        ribbonStatusBar.ItemLinks.Add(barStaticItemStatus);
        ribbonStatusBar.ItemLinks.Add(barStaticItemFileCount);
        ribbonStatusBar.ItemLinks.Add(barStaticItemLineCount);
        ribbonStatusBar.Location = new System.Drawing.Point(0, 870);
        ribbonStatusBar.Name = "ribbonStatusBar";
        ribbonStatusBar.Ribbon = ribbonControl;
        ribbonStatusBar.Size = new System.Drawing.Size(1400, 30);

        barStaticItemStatus.Caption = "Bereit";
        barStaticItemStatus.Id = 17;
        barStaticItemStatus.Name = "barStaticItemStatus";

        barStaticItemFileCount.Caption = "Dateien: 0";
        barStaticItemFileCount.Id = 18;
        barStaticItemFileCount.Name = "barStaticItemFileCount";
        barStaticItemFileCount.Alignment = BarItemLinkAlignment.Right;

        barStaticItemLineCount.Caption = "Zeilen: 0";
        barStaticItemLineCount.Id = 19;
        barStaticItemLineCount.Name = "barStaticItemLineCount";
        barStaticItemLineCount.Alignment = BarItemLinkAlignment.Right;

        // Grid Control
        gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
        gridControl.MainView = gridView;
        gridControl.Name = "gridControl";

        // Grid columns
        gridView.Columns.AddRange(new GridColumn[] {
            colTimestamp, colParsedTimestamp, colFileName, colLineNumber, colContent, colLevel
        });
        gridView.GridControl = gridControl;
        gridView.Name = "gridView";
        gridView.OptionsFind.AlwaysVisible = false;
        gridView.OptionsFind.HighlightFindResults = true;
        gridView.OptionsFind.Behavior = DevExpress.XtraEditors.FindPanelBehavior.Filter;
        gridView.OptionsView.ShowGroupPanel = true;
        gridView.OptionsView.RowAutoHeight = false;
        gridView.OptionsView.ColumnAutoWidth = true;
        gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        gridView.OptionsSelection.MultiSelect = true;
        gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
        gridView.OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.False;

        // Columns
        colParsedTimestamp.Caption = "Log-Zeit";
        colParsedTimestamp.FieldName = "ParsedTimestampDisplay";
        colParsedTimestamp.Name = "colParsedTimestamp";
        colParsedTimestamp.Visible = true;
        colParsedTimestamp.VisibleIndex = 0;
        colParsedTimestamp.Width = 160;
        colParsedTimestamp.OptionsColumn.AllowEdit = false;

        colFileName.Caption = "Datei";
        colFileName.FieldName = "FileDisplayName";
        colFileName.Name = "colFileName";
        colFileName.Visible = true;
        colFileName.VisibleIndex = 1;
        colFileName.Width = 120;
        colFileName.OptionsColumn.AllowEdit = false;

        colLineNumber.Caption = "#";
        colLineNumber.FieldName = "LineNumber";
        colLineNumber.Name = "colLineNumber";
        colLineNumber.Visible = true;
        colLineNumber.VisibleIndex = 2;
        colLineNumber.Width = 60;
        colLineNumber.OptionsColumn.AllowEdit = false;
        colLineNumber.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
        colLineNumber.DisplayFormat.FormatString = "N0";

        colTimestamp.Caption = "Eingang";
        colTimestamp.FieldName = "TimestampFull";
        colTimestamp.Name = "colTimestamp";
        colTimestamp.Visible = true;
        colTimestamp.VisibleIndex = 3;
        colTimestamp.Width = 160;
        colTimestamp.OptionsColumn.AllowEdit = false;

        colContent.Caption = "Inhalt";
        colContent.FieldName = "Content";
        colContent.Name = "colContent";
        colContent.Visible = true;
        colContent.VisibleIndex = 4;
        colContent.OptionsColumn.AllowEdit = false;
        colContent.OptionsColumn.AllowSize = true;

        colLevel.Caption = "Stufe";
        colLevel.FieldName = "Level";
        colLevel.Name = "colLevel";
        colLevel.Visible = false;
        colLevel.VisibleIndex = -1;

        // Files Panel - Header
        labelFilesHeader.Text = "Dateien";
        labelFilesHeader.Dock = System.Windows.Forms.DockStyle.Top;
        labelFilesHeader.AutoSizeMode = LabelAutoSizeMode.Horizontal;
        labelFilesHeader.Height = 24;
        labelFilesHeader.Padding = new System.Windows.Forms.Padding(6, 4, 0, 2);
        labelFilesHeader.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        labelFilesHeader.Appearance.ForeColor = System.Drawing.Color.FromArgb(166, 173, 200);

        // Files Panel
        panelFiles.Dock = System.Windows.Forms.DockStyle.Fill;
        panelFiles.Name = "panelFiles";
        panelFiles.Padding = new System.Windows.Forms.Padding(2);
        panelFiles.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelFiles.Controls.Add(listBoxFiles);
        panelFiles.Controls.Add(labelFilesHeader);

        listBoxFiles.Dock = System.Windows.Forms.DockStyle.Fill;
        listBoxFiles.Name = "listBoxFiles";
        listBoxFiles.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;

        // Rules Panel - Header
        labelRulesHeader.Text = "Hervorhebungsregeln";
        labelRulesHeader.Dock = System.Windows.Forms.DockStyle.Top;
        labelRulesHeader.AutoSizeMode = LabelAutoSizeMode.Horizontal;
        labelRulesHeader.Height = 24;
        labelRulesHeader.Padding = new System.Windows.Forms.Padding(6, 4, 0, 2);
        labelRulesHeader.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
        labelRulesHeader.Appearance.ForeColor = System.Drawing.Color.FromArgb(166, 173, 200);

        // Rules Panel
        panelRules.Dock = System.Windows.Forms.DockStyle.Fill;
        panelRules.Name = "panelRules";
        panelRules.Padding = new System.Windows.Forms.Padding(2);
        panelRules.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelRules.Controls.Add(listBoxRules);
        panelRules.Controls.Add(labelRulesHeader);

        listBoxRules.Dock = System.Windows.Forms.DockStyle.Fill;
        listBoxRules.Name = "listBoxRules";
        listBoxRules.SelectionMode = System.Windows.Forms.SelectionMode.One;
        listBoxRules.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrack;

        // SplitFiles (files + rules)
        splitFiles.Dock = System.Windows.Forms.DockStyle.Fill;
        splitFiles.Horizontal = false;
        splitFiles.Name = "splitFiles";
        splitFiles.Panel1.Controls.Add(panelFiles);
        splitFiles.Panel2.Controls.Add(panelRules);
        splitFiles.FixedPanel = SplitFixedPanel.None;
        splitFiles.Panel1.MinSize = 80;
        splitFiles.Panel2.MinSize = 80;

        // SearchControl
        panelSearch.Dock = System.Windows.Forms.DockStyle.Top;
        panelSearch.Name = "panelSearch";
        panelSearch.Height = 52;
        panelSearch.Padding = new System.Windows.Forms.Padding(12, 8, 12, 8);
        panelSearch.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelSearch.Appearance.BackColor = System.Drawing.Color.FromArgb(24, 24, 37);
        panelSearch.Appearance.Options.UseBackColor = true;

        // Search Icon
        labelSearchIcon.Name = "labelSearchIcon";
        labelSearchIcon.Text = "🔍";
        labelSearchIcon.Dock = System.Windows.Forms.DockStyle.Left;
        labelSearchIcon.AutoSizeMode = LabelAutoSizeMode.Horizontal;
        labelSearchIcon.Width = 40;
        labelSearchIcon.Appearance.Font = new System.Drawing.Font("Segoe UI", 16F);
        labelSearchIcon.Appearance.ForeColor = System.Drawing.Color.FromArgb(137, 180, 250);
        labelSearchIcon.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
        labelSearchIcon.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

        // SearchControl
        searchControl.Client = gridControl;
        searchControl.Dock = System.Windows.Forms.DockStyle.Fill;
        searchControl.Name = "searchControl";
        searchControl.Properties.NullValuePrompt = "Logs durchsuchen...  (Strg+F)";
        searchControl.Properties.NullValuePromptShowForEmptyValue = true;
        searchControl.Properties.ShowClearButton = true;
        searchControl.Properties.ShowSearchButton = false;
        searchControl.Properties.ShowMRUButton = false;
        searchControl.Properties.FindDelay = 250;
        searchControl.TabIndex = 0;
        // Style
        searchControl.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 12F);
        searchControl.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(205, 214, 244);
        searchControl.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(49, 50, 68);
        searchControl.Properties.Appearance.Options.UseFont = true;
        searchControl.Properties.Appearance.Options.UseForeColor = true;
        searchControl.Properties.Appearance.Options.UseBackColor = true;
        searchControl.Properties.AppearanceFocused.BorderColor = System.Drawing.Color.FromArgb(137, 180, 250);
        searchControl.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;

        panelSearch.Controls.Add(searchControl);
        panelSearch.Controls.Add(labelSearchIcon);

        // Grid Panel
        panelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        panelGrid.Name = "panelGrid";
        panelGrid.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        panelGrid.Controls.Add(gridControl);
        panelGrid.Controls.Add(panelSearch);

        // Main SplitContainer
        splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        splitContainer.Location = new System.Drawing.Point(0, 158);
        splitContainer.Name = "splitContainer";
        splitContainer.Size = new System.Drawing.Size(1400, 712);
        splitContainer.SplitterPosition = 200;
        splitContainer.Panel1.Controls.Add(splitFiles);
        splitContainer.Panel2.Controls.Add(panelGrid);
        splitContainer.FixedPanel = SplitFixedPanel.Panel1;
        splitContainer.CollapsePanel = SplitCollapsePanel.Panel1;

        // PictureBox for logo in the ribbon header (empty area above column headers)
        pictureLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
        pictureLogo.BackColor = System.Drawing.Color.Transparent;
        pictureLogo.Size = new System.Drawing.Size(220, 52);
        pictureLogo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        pictureLogo.Name = "pictureLogo";
        pictureLogo.TabStop = false;
        pictureLogo.Cursor = System.Windows.Forms.Cursors.Default;

        // Load logo from embedded resource
        var stream = typeof(MainForm).Assembly.GetManifestResourceStream("SimpleWindowsTail.logo.png");
        if (stream != null)
        {
            pictureLogo.Image = System.Drawing.Image.FromStream(stream);
        }

        // MainForm
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(1400, 900);
        Controls.Add(splitContainer);
        Controls.Add(ribbonStatusBar);
        Controls.Add(ribbonControl);
        ribbonControl.Controls.Add(pictureLogo);
        pictureLogo.BringToFront();
        KeyPreview = true;
        Name = "MainForm";
        Ribbon = ribbonControl;
        StatusBar = ribbonStatusBar;
        Text = "SimpleWindowsTail";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

        ((System.ComponentModel.ISupportInitialize)ribbonControl).EndInit();
        ((System.ComponentModel.ISupportInitialize)gridControl).EndInit();
        ((System.ComponentModel.ISupportInitialize)gridView).EndInit();
        ((System.ComponentModel.ISupportInitialize)panelFiles).EndInit();
        ((System.ComponentModel.ISupportInitialize)listBoxFiles).EndInit();
        ((System.ComponentModel.ISupportInitialize)panelRules).EndInit();
        ((System.ComponentModel.ISupportInitialize)listBoxRules).EndInit();
        ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
        ((System.ComponentModel.ISupportInitialize)splitFiles).EndInit();
        ((System.ComponentModel.ISupportInitialize)searchControl.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)panelSearch).EndInit();
        ((System.ComponentModel.ISupportInitialize)panelGrid).EndInit();
        splitContainer.ResumeLayout(false);
        splitFiles.ResumeLayout(false);
        panelSearch.ResumeLayout(false);
        panelGrid.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    // Load SVG from string content
    private static SvgImage? LoadSvgFromString(string svgContent)
    {
        try
        {
            using var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(svgContent));
            return SvgImage.FromStream(ms);
        }
        catch
        {
            return null;
        }
    }

    // SVG Icons using DevExpress.Utils.Svg.SvgImage with proper format
    private static SvgImage? GetSvgImageAddFile()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M14 2H6C5.46957 2 4.96086 2.21071 4.58579 2.58579C4.21071 2.96086 4 3.46957 4 4V20C4 20.5304 4.21071 21.0391 4.58579 21.4142C4.96086 21.7893 5.46957 22 6 22H18C18.5304 22 19.0391 21.7893 19.4142 21.4142C19.7893 21.0391 20 20.5304 20 20V8L14 2Z' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M14 2V8H20' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M12 18V12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M9 15H15' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageRemove()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M14 2H6C5.46957 2 4.96086 2.21071 4.58579 2.58579C4.21071 2.96086 4 3.46957 4 4V20C4 20.5304 4.21071 21.0391 4.58579 21.4142C4.96086 21.7893 5.46957 22 6 22H18C18.5304 22 19.0391 21.7893 19.4142 21.4142C19.7893 21.0391 20 20.5304 20 20V8L14 2Z' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M14 2V8H20' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M9 15H15' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageRecent()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <circle cx='12' cy='12' r='10' stroke='#CDD6F4' stroke-width='2'/>
            <path d='M12 6V12L16 14' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImagePause()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <rect x='6' y='4' width='4' height='16' rx='1' fill='#CDD6F4'/>
            <rect x='14' y='4' width='4' height='16' rx='1' fill='#CDD6F4'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImagePlay()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M8 5V19L19 12L8 5Z' fill='#CDD6F4'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageClear()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M3 6H5H21' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M8 6V4C8 3.46957 8.21071 2.96086 8.58579 2.58579C8.96086 2.21071 9.46957 2 10 2H14C14.5304 2 15.0391 2.21071 15.4142 2.58579C15.7893 2.96086 16 3.46957 16 4V6M19 6V20C19 20.5304 18.7893 21.0391 18.4142 21.4142C18.0391 21.7893 17.5304 22 17 22H7C6.46957 22 5.96086 21.7893 5.58579 21.4142C5.21071 21.0391 5 20.5304 5 20V6H19Z' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageRefresh()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M23 4V10H17' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M1 20V14H7' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M3.51 9C4.01717 7.56678 4.87913 6.2854 6.01547 5.27542C7.1518 4.26543 8.52547 3.55976 10.0083 3.22426C11.4911 2.88875 13.0348 2.93434 14.4952 3.35677C15.9556 3.77921 17.2853 4.56471 18.36 5.64L23 10M1 14L5.64 18.36C6.71475 19.4353 8.04437 20.2208 9.50481 20.6432C10.9652 21.0657 12.5089 21.1112 13.9917 20.7757C15.4745 20.4402 16.8482 19.7346 17.9845 18.7246C19.1209 17.7146 19.9828 16.4332 20.49 15' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageRules()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M12 2L2 7L12 12L22 7L12 2Z' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M2 17L12 22L22 17' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M2 12L12 17L22 12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageReset()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M1 4V10H7' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M3.51 15C4.15839 16.8404 5.38734 18.4202 7.01166 19.5014C8.63598 20.5826 10.5677 21.1066 12.5157 20.9945C14.4637 20.8824 16.3226 20.1402 17.8121 18.8798C19.3017 17.6193 20.3413 15.9089 20.7742 14.0064C21.2072 12.1038 21.0101 10.112 20.2126 8.33111C19.4152 6.55025 18.0605 5.07682 16.3528 4.13277C14.6451 3.18872 12.6769 2.82527 10.7447 3.09712C8.81245 3.36897 7.02091 4.26142 5.64 5.64L1 10' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageAutoScroll()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M12 5V19M12 19L5 12M12 19L19 12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageWordWrap()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M3 6H21M3 12H18C19.6569 12 21 13.3431 21 15C21 16.6569 19.6569 18 18 18H14M14 18L17 15M14 18L17 21M3 18H10' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageLineNumbers()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M4 7V4H6V7H4ZM4 14V8H6V11H5V12H6V14H4ZM4 20V15H6V16H5V17H6V20H4ZM9 6H20M9 12H20M9 18H20' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageTimestamp()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <circle cx='12' cy='12' r='10' stroke='#CDD6F4' stroke-width='2'/>
            <path d='M12 6V12L16 14' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageFileName()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M14 2H6C5.46957 2 4.96086 2.21071 4.58579 2.58579C4.21071 2.96086 4 3.46957 4 4V20C4 20.5304 4.21071 21.0391 4.58579 21.4142C4.96086 21.7893 5.46957 22 6 22H18C18.5304 22 19.0391 21.7893 19.4142 21.4142C19.7893 21.0391 20 20.5304 20 20V8L14 2Z' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M14 2V8H20' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M16 13H8M16 17H8' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageFontIncrease()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M4 7V4H8' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M4 4L9 12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M14 4L9 12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M6 10H12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M18 14V22M14 18H22' stroke='#CDD6F4' stroke-width='2.5' stroke-linecap='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageFontDecrease()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M4 7V4H8' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round' stroke-linejoin='round'/>
            <path d='M4 4L9 12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M14 4L9 12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M6 10H12' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M14 18H22' stroke='#CDD6F4' stroke-width='2.5' stroke-linecap='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }

    private static SvgImage? GetSvgImageGrouping()
    {
        const string svg = @"<svg viewBox='0 0 24 24' fill='none' xmlns='http://www.w3.org/2000/svg'>
            <path d='M3 6H21M3 6V8M21 6V8' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M6 10H21' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M6 14H21' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
            <path d='M3 18H21M3 18V16M21 18V16' stroke='#CDD6F4' stroke-width='2' stroke-linecap='round'/>
        </svg>";
        return LoadSvgFromString(svg);
    }
}

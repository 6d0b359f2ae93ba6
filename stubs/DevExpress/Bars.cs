// Stand-in for DevExpress bar items, ribbon and status bar: our own code, written from the
// program's calls, built on System.Windows.Forms. Items show their captions; SVG icons and skins
// are not drawn.
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) => Item = item;

        public BarItem Item { get; }
    }

    public enum BarItemLinkAlignment { Right = 1 }

    public class BarItemImageOptions
    {
        public SvgImage? SvgImage { get; set; }
    }

    /// <summary>
    /// A command shown as a button in the ribbon or as text in the status bar. Changed tells every
    /// control showing the item to show its new caption, hint or state.
    /// </summary>
    public abstract class BarItem
    {
        private string _caption = string.Empty, _name = string.Empty, _hint = string.Empty;
        private BarItemLinkAlignment _alignment;

        public string Caption { get => _caption; set { _caption = value ?? string.Empty; OnChanged(); } }
        public int Id { get; set; }
        public string Name { get => _name; set { _name = value ?? string.Empty; OnChanged(); } }
        public object? Tag { get; set; }
        public string Hint { get => _hint; set { _hint = value ?? string.Empty; OnChanged(); } }
        public BarItemImageOptions ImageOptions { get; } = new();
        public RibbonItemStyles RibbonStyle { get; set; }
        public BarItemLinkAlignment Alignment { get => _alignment; set { _alignment = value; OnChanged(); } }

        public event ItemClickEventHandler? ItemClick;

        internal event EventHandler? Changed;

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>What a click does; source is the control clicked, null when not from the UI.</summary>
        internal virtual void PerformClick(Control? source) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem { }

    public class BarEditItem : BarItem { }

    public class BarCheckItem : BarItem
    {
        private bool _checked;

        /// <summary>Every change, by a click or by code, raises CheckedChanged.</summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                OnChanged();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this));
            }
        }

        public event ItemClickEventHandler? CheckedChanged;

        internal override void PerformClick(Control? source)
        {
            Checked = !Checked;
            base.PerformClick(source);
        }
    }

    /// <summary>A button that opens a drop-down of its ItemLinks, built anew each time it opens.</summary>
    public class BarSubItem : BarItem
    {
        private ContextMenuStrip? _dropDown;

        public BarItemLinkCollection ItemLinks { get; } = new();

        internal ContextMenuStrip CreateDropDown()
        {
            _dropDown?.Dispose();
            _dropDown = new ContextMenuStrip
            {
                ShowItemToolTips = true, Font = AppearanceObject.DefaultFont, BackColor = SkinColors.Panel, ForeColor = SkinColors.Fore,
            };
            foreach (var entry in ItemLinks.Items)
            {
                var menuItem = new ToolStripMenuItem(entry.Caption) { ToolTipText = entry.Hint, ForeColor = SkinColors.Fore };
                menuItem.Click += (_, _) => entry.PerformClick(null);
                _dropDown.Items.Add(menuItem);
            }

            if (ItemLinks.Items.Count == 0) _dropDown.Items.Add(new ToolStripMenuItem("—") { Enabled = false });
            return _dropDown;
        }

        internal override void PerformClick(Control? source)
        {
            var dropDown = CreateDropDown();
            if (source != null) dropDown.Show(source, new Point(0, source.Height));
        }
    }

    /// <summary>The items of a group, status bar or sub item, in the order they were added.</summary>
    public class BarItemLinkCollection
    {
        private readonly List<BarItem> _items = new();

        internal IReadOnlyList<BarItem> Items => _items;

        /// <summary>Raised when items are added or removed.</summary>
        internal event EventHandler? ListChanged;

        /// <summary>Raised when an item's caption, hint, state or alignment changes.</summary>
        internal event EventHandler? ItemChanged;

        public void Add(BarItem item)
        {
            _items.Add(item);
            item.Changed += OnItemChanged;
            ListChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            foreach (var item in _items) item.Changed -= OnItemChanged;
            _items.Clear();
            ListChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnItemChanged(object? sender, EventArgs e) => ItemChanged?.Invoke(sender, e);
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonItemStyles { Large = 1 }

    public enum RibbonControlStyle { Office365 = 1 }

    public class RibbonForm : Form
    {
        public RibbonForm() => SkinColors.Apply(this);

        public RibbonControl? Ribbon { get; set; }
        public RibbonStatusBar? StatusBar { get; set; }
    }

    /// <summary>Pages, groups or items, filled with AddRange; Added tells the owner about each one.</summary>
    public class RibbonCollection<T>
    {
        private readonly List<T> _list = new();

        internal IReadOnlyList<T> List => _list;

        internal event Action<T>? Added;

        public void AddRange(T[] items)
        {
            foreach (var item in items)
            {
                _list.Add(item);
                Added?.Invoke(item);
            }
        }
    }

    public class RibbonPage
    {
        private string _text = string.Empty;

        public RibbonPage() => Groups.Added += group => { group.Changed += (_, _) => OnChanged(); OnChanged(); };

        public string Text { get => _text; set { _text = value ?? string.Empty; OnChanged(); } }
        public string Name { get; set; } = string.Empty;
        public RibbonCollection<RibbonPageGroup> Groups { get; } = new();

        internal event EventHandler? Changed;

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class RibbonPageGroup
    {
        private string _text = string.Empty;

        public RibbonPageGroup() => ItemLinks.ListChanged += (_, _) => OnChanged();

        public string Text { get => _text; set { _text = value ?? string.Empty; OnChanged(); } }
        public string Name { get; set; } = string.Empty;
        public BarItemLinkCollection ItemLinks { get; } = new();

        internal event EventHandler? Changed;

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A strip of page tabs over a row of groups, each a row of caption buttons. The tabs and rows
    /// are rebuilt whenever pages, groups or their items change (once at EndInit while
    /// initializing); a changed caption or check state only updates its button. Every page's row
    /// exists, hidden unless its tab is selected, so each item's button can be found by the item's
    /// Name (Controls.Find); its Tag is the item. Like ribbon items, the buttons never take the
    /// focus (so Button.PerformClick does nothing; BarItem.PerformClick is the click path).
    /// </summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly FlowLayoutPanel _tabs = new() { Dock = DockStyle.Top, Height = 28, WrapContents = false, Padding = new Padding(4, 2, 0, 0) };
        private readonly Panel _body = new() { Dock = DockStyle.Fill };
        private readonly ToolTip _toolTip = new();
        private RibbonPage? _selected;
        private bool _initializing;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            Height = 150;
            Font = AppearanceObject.DefaultFont;
            SkinColors.Apply(this);
            _tabs.BackColor = SkinColors.Back;
            Controls.Add(_body);
            Controls.Add(_tabs);
            Pages.Added += page => { page.Changed += (_, _) => Rebuild(); Rebuild(); };
        }

        public RibbonCollection<BarItem> Items { get; } = new();
        public RibbonCollection<RibbonPage> Pages { get; } = new();
        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public int MaxItemId { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public RibbonStatusBar? StatusBar { get; set; }

        void ISupportInitialize.BeginInit() => _initializing = true;

        void ISupportInitialize.EndInit()
        {
            _initializing = false;
            Rebuild();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTip.Dispose();
            base.Dispose(disposing);
        }

        private void Rebuild()
        {
            if (_initializing) return;
            DisposeChildren(_tabs);
            DisposeChildren(_body);
            if (_selected == null || !Pages.List.Contains(_selected)) _selected = Pages.List.FirstOrDefault();
            foreach (var page in Pages.List)
            {
                var tab = new RibbonButton { Text = page.Text, Tag = page, Margin = new Padding(0, 0, 2, 0) };
                tab.Click += (_, _) => SelectPage(page);
                _tabs.Controls.Add(tab);

                var row = new FlowLayoutPanel { Dock = DockStyle.Fill, Tag = page, WrapContents = false, Padding = new Padding(4) };
                foreach (var group in page.Groups.List) row.Controls.Add(CreateGroup(group));
                _body.Controls.Add(row);
            }

            SelectPage(_selected);
        }

        private void SelectPage(RibbonPage? page)
        {
            _selected = page;
            foreach (Control tab in _tabs.Controls) tab.BackColor = tab.Tag == page ? SkinColors.Panel : SkinColors.Back;
            foreach (Control row in _body.Controls) row.Visible = row.Tag == page;
        }

        private Control CreateGroup(RibbonPageGroup group)
        {
            var box = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = new Padding(0, 0, 6, 0), Padding = new Padding(0, 0, 6, 0),
            };
            var buttons = new FlowLayoutPanel { WrapContents = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = Padding.Empty };
            foreach (var item in group.ItemLinks.Items) buttons.Controls.Add(new ItemButton(item, _toolTip));
            var caption = new Label { Text = group.Text, Height = 18, Anchor = AnchorStyles.Left | AnchorStyles.Right, TextAlign = ContentAlignment.MiddleCenter, ForeColor = SkinColors.Fore };
            box.Controls.Add(buttons);
            box.Controls.Add(caption);
            box.Paint += (_, e) =>
            {
                using var pen = new Pen(SkinColors.Header);
                e.Graphics.DrawLine(pen, box.Width - 1, 4, box.Width - 1, box.Height - 4);
            };
            return box;
        }

        private static void DisposeChildren(Control parent)
        {
            foreach (var child in parent.Controls.Cast<Control>().ToArray()) child.Dispose();
        }
    }

    /// <summary>A flat caption button that, like a ribbon item, never takes the focus.</summary>
    internal class RibbonButton : Button
    {
        public RibbonButton()
        {
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            AutoSize = true;
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseOverBackColor = SkinColors.Header;
            ForeColor = SkinColors.Fore;
        }
    }

    /// <summary>A ribbon button that shows its item's caption, hint and check state as they change.</summary>
    internal sealed class ItemButton : RibbonButton
    {
        private readonly BarItem _item;
        private readonly ToolTip _toolTip;

        public ItemButton(BarItem item, ToolTip toolTip)
        {
            _item = item;
            _toolTip = toolTip;
            Tag = item;
            MinimumSize = new Size(64, 70);
            Margin = new Padding(2);
            item.Changed += OnItemChanged;
            OnItemChanged(item, EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            _item.PerformClick(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _item.Changed -= OnItemChanged;
            base.Dispose(disposing);
        }

        private void OnItemChanged(object? sender, EventArgs e)
        {
            Text = _item.Caption;
            Name = _item.Name;
            BackColor = _item is BarCheckItem { Checked: true } ? SkinColors.Selection : SkinColors.Panel;
            _toolTip.SetToolTip(this, _item.Hint);
        }
    }

    /// <summary>
    /// A strip at the bottom of the form that paints its items' captions: left-aligned ones from
    /// the left, Right ones at the right in the order they were added.
    /// </summary>
    public class RibbonStatusBar : Control
    {
        private const int Spacing = 24;

        public RibbonStatusBar()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Dock = DockStyle.Bottom;
            Height = 26;
            Font = AppearanceObject.DefaultFont;
            SkinColors.Apply(this);
            ItemLinks.ListChanged += (_, _) => Invalidate();
            ItemLinks.ItemChanged += (_, _) => Invalidate();
        }

        public BarItemLinkCollection ItemLinks { get; } = new();
        public RibbonControl? Ribbon { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(SkinColors.Header)) e.Graphics.DrawLine(pen, 0, 0, Width, 0);

            int left = 8, right = Width - 8;
            foreach (var item in ItemLinks.Items.Where(i => i.Alignment != BarItemLinkAlignment.Right))
                left += DrawCaption(e.Graphics, item.Caption, left) + Spacing;
            foreach (var item in ItemLinks.Items.Where(i => i.Alignment == BarItemLinkAlignment.Right).Reverse())
                right -= DrawCaption(e.Graphics, item.Caption, right - TextWidth(e.Graphics, item.Caption)) + Spacing;
        }

        private int TextWidth(Graphics graphics, string text) => TextRenderer.MeasureText(graphics, text, Font).Width;

        private int DrawCaption(Graphics graphics, string text, int x)
        {
            var width = TextWidth(graphics, text);
            TextRenderer.DrawText(graphics, text, Font, new Rectangle(x, 0, width, Height), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.NoPrefix);
            return width;
        }
    }
}

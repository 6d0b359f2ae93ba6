// Stand-in for DevExpress editors, panels, labels, list boxes and split containers: our own code,
// written from the program's calls, built on System.Windows.Forms.
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Horizontal, None }

    public enum HotTrackSelectMode { SelectItemOnHotTrack }

    public enum SplitFixedPanel { None, Panel1 }

    public enum SplitCollapsePanel { Panel1 }

    public class XtraForm : Form
    {
        public XtraForm() => SkinColors.Apply(this);
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Font = AppearanceObject.DefaultFont;
            FlatStyle = FlatStyle.Flat;
            BackColor = SkinColors.Header;
            ForeColor = SkinColors.Fore;
            FlatAppearance.BorderColor = SkinColors.Panel;
        }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(text, caption, buttons, icon);
    }

    /// <summary>A panel with the skin's colours; Appearance.BackColor wins when UseBackColor is set.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public PanelControl()
        {
            SkinColors.Apply(this);
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Appearance.Changed += (_, _) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new();

        /// <summary>NoBorder draws none; any other style a thin line.</summary>
        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        private void ApplyAppearance()
        {
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
        }
    }

    /// <summary>
    /// A label whose Appearance font, colour and alignment apply at once. Horizontal auto-size makes
    /// an undocked label as wide as its text.
    /// </summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;

        public LabelControl()
        {
            Font = AppearanceObject.DefaultFont;
            Appearance.Changed += (_, _) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new();

        public LabelAutoSizeMode AutoSizeMode { get => _autoSizeMode; set { _autoSizeMode = value; FitWidth(); } }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            FitWidth();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitWidth();
        }

        private void ApplyAppearance()
        {
            if (Appearance.HasFont) Font = Appearance.Font;
            if (!Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            var center = Appearance.TextOptions.HAlignment == HorzAlignment.Center;
            var middle = Appearance.TextOptions.VAlignment == VertAlignment.Center;
            TextAlign = (center, middle) switch
            {
                (true, true) => ContentAlignment.MiddleCenter,
                (true, false) => ContentAlignment.TopCenter,
                (false, true) => ContentAlignment.MiddleLeft,
                _ => ContentAlignment.TopLeft,
            };
        }

        private void FitWidth()
        {
            if (_autoSizeMode == LabelAutoSizeMode.Horizontal && Dock == DockStyle.None) Width = PreferredWidth;
        }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(object? item, Rectangle bounds, Graphics graphics)
        {
            Item = item;
            Bounds = bounds;
            Graphics = graphics;
        }

        public object? Item { get; }
        public Rectangle Bounds { get; }
        public Graphics Graphics { get; }

        /// <summary>Set by a handler that drew the item itself; otherwise the default drawing follows.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>An owner-drawn list box that raises DrawItem for every item it paints.</summary>
    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public ListBoxControl()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            IntegralHeight = false;
            BorderStyle = System.Windows.Forms.BorderStyle.None;
            Font = AppearanceObject.DefaultFont;
            ItemHeight = Font.Height + 6;
            SkinColors.Apply(this, content: true);
        }

        public HotTrackSelectMode HotTrackSelectMode { get; set; }

        public new event ListBoxDrawItemEventHandler? DrawItem;

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ItemHeight = Font.Height + 6;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            var item = Items[e.Index];
            var args = new ListBoxDrawItemEventArgs(item, e.Bounds, e.Graphics);
            DrawItem?.Invoke(this, args);
            if (args.Handled) return;

            var selected = (e.State & DrawItemState.Selected) != 0;
            using (var brush = new SolidBrush(selected ? SkinColors.Selection : BackColor)) e.Graphics.FillRectangle(brush, e.Bounds);
            var textBounds = new Rectangle(e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width - 8, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, GetItemText(item), Font, textBounds, selected ? Color.White : ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }

    /// <summary>One side of a SplitContainerControl.</summary>
    public class SplitPanel : Panel
    {
        private int _minSize;

        internal SplitPanel()
        {
            SkinColors.Apply(this);
            Cursor = Cursors.Default;
        }

        /// <summary>The least width (side by side) or height (stacked) the splitter leaves this panel.</summary>
        public int MinSize { get => _minSize; set { _minSize = value; Parent?.PerformLayout(); } }
    }

    /// <summary>
    /// Two panels side by side (Horizontal) or stacked, with a bar between them that the mouse drags.
    /// SplitterPosition is Panel1's size; until set, the panels share the space equally. With
    /// FixedPanel None the position follows the container's size in proportion.
    /// </summary>
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private const int BarSize = 5;
        private bool _horizontal = true, _dragging;
        private int _position = -1, _lastTotal;

        public SplitContainerControl()
        {
            BackColor = SkinColors.Header;
            Cursor = Cursors.VSplit;
            Controls.Add(Panel1);
            Controls.Add(Panel2);
        }

        public SplitPanel Panel1 { get; } = new();
        public SplitPanel Panel2 { get; } = new();
        public SplitFixedPanel FixedPanel { get; set; }
        public SplitCollapsePanel CollapsePanel { get; set; }

        public bool Horizontal
        {
            get => _horizontal;
            set
            {
                _horizontal = value;
                Cursor = value ? Cursors.VSplit : Cursors.HSplit;
                PerformLayout();
            }
        }

        public int SplitterPosition
        {
            get => _position < 0 ? (Total - BarSize) / 2 : _position;
            set { _position = value; PerformLayout(); }
        }

        private int Total => _horizontal ? ClientSize.Width : ClientSize.Height;

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var total = Total;
            if (FixedPanel == SplitFixedPanel.None && _position >= 0 && _lastTotal > 0 && total > 0 && total != _lastTotal)
                _position = (int)Math.Round(_position * (double)total / _lastTotal);
            if (total > 0) _lastTotal = total;

            var pos = Math.Max(Math.Min(SplitterPosition, total - BarSize - Panel2.MinSize), Panel1.MinSize);
            pos = Math.Max(0, Math.Min(pos, total - BarSize));
            var rest = Math.Max(0, total - pos - BarSize);
            var size = ClientSize;
            if (_horizontal)
            {
                Panel1.SetBounds(0, 0, pos, size.Height);
                Panel2.SetBounds(pos + BarSize, 0, rest, size.Height);
            }
            else
            {
                Panel1.SetBounds(0, 0, size.Width, pos);
                Panel2.SetBounds(0, pos + BarSize, size.Width, rest);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left) _dragging = Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragging) SplitterPosition = (_horizontal ? e.X : e.Y) - BarSize / 2;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragging = Capture = false;
        }
    }
}

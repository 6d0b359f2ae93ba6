// Stand-in for DevExpress look-and-feel, appearance and data enums: our own code, written from the
// program's calls, built on System.Drawing and System.Windows.Forms.
namespace DevExpress.LookAndFeel
{
    public enum SkinStyle { Office2019Black }

    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new();

        public SkinStyle? Skin { get; private set; }

        /// <summary>True while a dark skin is set; the stand-in's controls then paint dark.</summary>
        internal bool IsDark => Skin == SkinStyle.Office2019Black;

        public void SetSkinStyle(SkinStyle skin) => Skin = skin;
    }

    /// <summary>The colours the stand-in's controls take from the current skin.</summary>
    internal static class SkinColors
    {
        public static Color Back => UserLookAndFeel.Default.IsDark ? Color.FromArgb(37, 37, 38) : SystemColors.Window;
        public static Color Panel => UserLookAndFeel.Default.IsDark ? Color.FromArgb(45, 45, 48) : SystemColors.Control;
        public static Color Fore => UserLookAndFeel.Default.IsDark ? Color.FromArgb(241, 241, 241) : SystemColors.ControlText;
        public static Color Header => UserLookAndFeel.Default.IsDark ? Color.FromArgb(62, 62, 66) : SystemColors.ControlLight;
        public static Color Selection => UserLookAndFeel.Default.IsDark ? Color.FromArgb(0, 90, 158) : SystemColors.Highlight;

        /// <summary>The colour a fraction t of the way from a to b (opaque).</summary>
        public static Color Blend(Color a, Color b, double t) =>
            Color.FromArgb((int)(a.R + (b.R - a.R) * t), (int)(a.G + (b.G - a.G) * t), (int)(a.B + (b.B - a.B) * t));

        /// <summary>Gives a control the skin's background (panel or content) and text colour.</summary>
        public static void Apply(Control control, bool content = false)
        {
            control.BackColor = content ? Back : Panel;
            control.ForeColor = Fore;
        }
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True = 1, False = 2 }

    public enum FormatType { Numeric = 1 }

    public enum HorzAlignment { Center = 1 }

    public enum VertAlignment { Center = 1 }

    public class AppearanceOptions
    {
        internal event EventHandler? Changed;
        private bool _useFont, _useForeColor, _useBackColor;

        public bool UseFont { get => _useFont; set { _useFont = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool UseForeColor { get => _useForeColor; set { _useForeColor = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool UseBackColor { get => _useBackColor; set { _useBackColor = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class TextOptions
    {
        internal event EventHandler? Changed;
        private HorzAlignment _hAlignment;
        private VertAlignment _vAlignment;

        public HorzAlignment HAlignment { get => _hAlignment; set { _hAlignment = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public VertAlignment VAlignment { get => _vAlignment; set { _vAlignment = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    /// <summary>
    /// Font and colours of a control or of a painted cell. An unset colour is Color.Empty; the Font
    /// falls back to DefaultFont. Controls listen to Changed to show a new value at once.
    /// </summary>
    public class AppearanceObject
    {
        private static Font? _defaultFont;
        private Font? _font;
        private Color _foreColor, _backColor, _borderColor;

        public AppearanceObject()
        {
            Options.Changed += (_, _) => OnChanged();
            TextOptions.Changed += (_, _) => OnChanged();
        }

        public static Font DefaultFont
        {
            get => _defaultFont ??= SystemFonts.DefaultFont;
            set => _defaultFont = value;
        }

        internal event EventHandler? Changed;

        public AppearanceOptions Options { get; } = new();
        public TextOptions TextOptions { get; } = new();

        /// <summary>True once a font was set on this appearance.</summary>
        internal bool HasFont => _font != null;

        public Font Font { get => _font ?? DefaultFont; set { _font = value; OnChanged(); } }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; OnChanged(); } }
        public Color BackColor { get => _backColor; set { _backColor = value; OnChanged(); } }
        public Color BorderColor { get => _borderColor; set { _borderColor = value; OnChanged(); } }

        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>How a column's value is turned into text (e.g. Numeric with "N0").</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;

        internal string Format(object? value)
        {
            if (value == null) return string.Empty;
            if (FormatType == FormatType.Numeric && FormatString.Length > 0 && value is IFormattable formattable)
                return formattable.ToString(FormatString, null);
            return value.ToString() ?? string.Empty;
        }
    }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>Keeps an SVG document's text. The stand-in renders no SVG: items show captions.</summary>
    public class SvgImage
    {
        private SvgImage(string text) => Text = text;

        internal string Text { get; }

        public static SvgImage FromStream(Stream stream)
        {
            using var reader = new StreamReader(stream);
            return new SvgImage(reader.ReadToEnd());
        }
    }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Boolean }

    public enum ColumnSortOrder { None, Descending }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { NoBorder = 1, HotFlat = 2 }
}

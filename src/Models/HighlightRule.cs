using SimpleWindowsTail.Themes;

namespace SimpleWindowsTail.Models;

/// <summary>
/// A highlighting rule: which lines it matches and how they are drawn. Serialised with the
/// settings, so it keeps plain settable properties.
/// </summary>
public class HighlightRule
{
    public string Name { get; set; } = string.Empty;
    /// <summary>Text or regex matched against the line; for rules with an
    /// <see cref="AssociatedLevel"/> it is only shown, the level decides.</summary>
    public string Pattern { get; set; } = string.Empty;
    public bool IsRegex { get; set; }
    public bool IsCaseSensitive { get; set; }
    public bool IsEnabled { get; set; } = true;
    public bool IsBold { get; set; }
    public bool IsItalic { get; set; }
    /// <summary>Higher wins when several rules match a line.</summary>
    public int Priority { get; set; }
    public Color ForegroundColor { get; set; } = AppTheme.TextPrimary;
    /// <summary><see cref="Color.Transparent"/> leaves the row colour as it is.</summary>
    public Color BackgroundColor { get; set; } = Color.Transparent;
    /// <summary>When set, the rule matches lines detected with this level.</summary>
    public LogLevel? AssociatedLevel { get; set; }

    public FontStyle GetFontStyle() =>
        (IsBold ? FontStyle.Bold : FontStyle.Regular) | (IsItalic ? FontStyle.Italic : FontStyle.Regular);
}

namespace SimpleWindowsTail.Themes;

/// <summary>
/// Centralized theme configuration for SimpleWindowsTail.
/// Implements "Modern Dark Console" theme with Catppuccin Mocha palette.
/// </summary>
public static class AppTheme
{
    #region Typography
    
    /// <summary>
    /// Primary font family for UI elements
    /// </summary>
    public const string FontFamilyUI = "Segoe UI";
    
    /// <summary>
    /// Monospace font for log content display
    /// </summary>
    public const string FontFamilyMono = "Cascadia Code";
    
    /// <summary>
    /// Fallback monospace font if Cascadia Code is not available
    /// </summary>
    public const string FontFamilyMonoFallback = "Consolas";
    
    /// <summary>
    /// Font sizes for different UI contexts
    /// </summary>
    public const float FontSizeSmall = 9f;
    /// <summary>
    /// All sizes are in points, matching the Font constructor's default unit.
    /// </summary>
    public const float FontSizeNormal = 10f;
    public const float FontSizeMedium = 11f;
    public const float FontSizeLarge = 12f;
    public const float FontSizeHeader = 14f;
    
    /// <summary>
    /// Gets the monospace font, falling back to Consolas if Cascadia Code is unavailable
    /// </summary>
    public static Font GetMonoFont(float size = FontSizeNormal, FontStyle style = FontStyle.Regular)
    {
        // The caller owns the returned Font and must dispose it.
        try
        {
            var font = new Font(FontFamilyMono, size, style);
            // GDI+ substitutes a default family instead of throwing when a font is not installed.
            // Comparing Name detects that, and the substitute is disposed because only the
            // returned font reaches the caller.
            if (string.Equals(font.Name, FontFamilyMono, StringComparison.OrdinalIgnoreCase))
                return font;
            font.Dispose();
            return new Font(FontFamilyMonoFallback, size, style);
        }
        catch
        {
            // Construction can still throw for an unusable size or style, so the fallback family
            // is tried once more without protection.
            return new Font(FontFamilyMonoFallback, size, style);
        }
    }
    
    /// <summary>
    /// Gets the UI font
    /// </summary>
    public static Font GetUIFont(float size = FontSizeNormal, FontStyle style = FontStyle.Regular)
    {
        // A new Font is created on every call and is owned by the caller.
        return new Font(FontFamilyUI, size, style);
    }
    
    #endregion

    #region Base Palette (Catppuccin Mocha)
    
    /// <summary>
    /// Main background color - Deep space
    /// </summary>
    public static readonly Color Background = Color.FromArgb(0x1E, 0x1E, 0x2E);
    
    /// <summary>
    /// Alternative background for panels - Deeper space  
    /// </summary>
    public static readonly Color BackgroundAlt = Color.FromArgb(0x24, 0x27, 0x3A);
    
    /// <summary>
    /// Surface color for controls and cards
    /// </summary>
    public static readonly Color Surface = Color.FromArgb(0x31, 0x32, 0x44);
    
    /// <summary>
    /// Surface hover state - Soft contrast
    /// </summary>
    public static readonly Color SurfaceHover = Color.FromArgb(0x45, 0x47, 0x5A);
    
    /// <summary>
    /// Overlay color for tooltips, dropdowns - High contrast
    /// </summary>
    public static readonly Color Overlay = Color.FromArgb(0x58, 0x5B, 0x70);
    
    /// <summary>
    /// Primary text color - Legibility priority
    /// </summary>
    public static readonly Color TextPrimary = Color.FromArgb(0xCD, 0xD6, 0xF4);
    
    /// <summary>
    /// Secondary text color
    /// </summary>
    public static readonly Color TextSecondary = Color.FromArgb(0xA6, 0xAD, 0xC8);
    
    /// <summary>
    /// Muted text color - Visual hierarchy
    /// </summary>
    public static readonly Color TextMuted = Color.FromArgb(0x93, 0x99, 0xB2);

    #endregion

    #region Accent Colors
    
    /// <summary>
    /// Primary accent - Electric blue for CTAs
    /// </summary>
    public static readonly Color AccentPrimary = Color.FromArgb(0x89, 0xB4, 0xFA);
    
    /// <summary>
    /// Secondary accent - Lavender for interactions
    /// </summary>
    public static readonly Color AccentSecondary = Color.FromArgb(0xB4, 0xBE, 0xFE);
    
    /// <summary>
    /// Tertiary accent - Teal for success states
    /// </summary>
    public static readonly Color AccentTertiary = Color.FromArgb(0x94, 0xE2, 0xD5);

    #endregion

    #region Log Level Colors
    
    /// <summary>
    /// Error level - Red/salmon for critical attention
    /// </summary>
    public static readonly Color ErrorColor = Color.FromArgb(0xF3, 0x8B, 0xA8);
    /// <summary>
    /// Each background is a dark tint of its foreground colour, so a level stays recognisable when
    /// only the row background is painted.
    /// </summary>
    public static readonly Color ErrorBackground = Color.FromArgb(0x3C, 0x23, 0x2D);
    
    /// <summary>
    /// Warning level - Yellow for attention without urgency
    /// </summary>
    public static readonly Color WarnColor = Color.FromArgb(0xF9, 0xE2, 0xAF);
    public static readonly Color WarnBackground = Color.FromArgb(0x37, 0x32, 0x23);
    
    /// <summary>
    /// Info level - Green for positive information
    /// </summary>
    public static readonly Color InfoColor = Color.FromArgb(0xA6, 0xE3, 0xA1);
    public static readonly Color InfoBackground = Color.FromArgb(0x23, 0x32, 0x28);
    
    /// <summary>
    /// Debug level - Gray/muted for development info
    /// </summary>
    public static readonly Color DebugColor = Color.FromArgb(0x93, 0x99, 0xB2);
    public static readonly Color DebugBackground = Color.FromArgb(0x28, 0x2A, 0x36);
    
    /// <summary>
    /// Exception level - Dark red for critical problems
    /// </summary>
    public static readonly Color ExceptionColor = Color.FromArgb(0xEB, 0xA0, 0xAC);
    public static readonly Color ExceptionBackground = Color.FromArgb(0x37, 0x1E, 0x28);
    
    /// <summary>
    /// Stack trace - Purple for debug information
    /// </summary>
    public static readonly Color StackTraceColor = Color.FromArgb(0xCB, 0xA6, 0xF7);
    public static readonly Color StackTraceBackground = Color.FromArgb(0x2D, 0x23, 0x37);

    #endregion

    #region Content Highlighting Colors
    
    /// <summary>
    /// Date/Time highlight
    /// </summary>
    public static readonly Color DateTimeColor = Color.FromArgb(0x74, 0xC7, 0xEC);
    
    /// <summary>
    /// Success indicators
    /// </summary>
    public static readonly Color SuccessColor = Color.FromArgb(0xA6, 0xE3, 0xA1);
    
    /// <summary>
    /// HTTP Method highlight
    /// </summary>
    public static readonly Color HttpMethodColor = Color.FromArgb(0x89, 0xB4, 0xFA);
    
    /// <summary>
    /// IP Address highlight
    /// </summary>
    public static readonly Color IpAddressColor = Color.FromArgb(0xF5, 0xC2, 0xE7);
    
    /// <summary>
    /// Guid/UUID highlight
    /// </summary>
    public static readonly Color GuidColor = Color.FromArgb(0x93, 0x99, 0xB2);
    
    /// <summary>
    /// URL highlight
    /// </summary>
    public static readonly Color UrlColor = Color.FromArgb(0x89, 0xDC, 0xEB);
    
    /// <summary>
    /// File path highlight
    /// </summary>
    public static readonly Color FilePathColor = Color.FromArgb(0xFA, 0xB3, 0x87);

    #endregion

    #region UI Elements
    
    /// <summary>
    /// Ribbon background
    /// </summary>
    public static readonly Color RibbonBackground = Color.FromArgb(0x18, 0x18, 0x25);
    
    /// <summary>
    /// Ribbon border/accent
    /// </summary>
    public static readonly Color RibbonBorder = Color.FromArgb(0x45, 0x47, 0x5A);
    
    /// <summary>
    /// Button hover state
    /// </summary>
    public static readonly Color ButtonHover = Color.FromArgb(0x58, 0x5B, 0x70);
    
    /// <summary>
    /// Selection highlight
    /// </summary>
    public static readonly Color Selection = Color.FromArgb(0x28, 0x89, 0xB4, 0xFA);
    
    /// <summary>
    /// Grid lines
    /// </summary>
    public static readonly Color GridLine = Color.FromArgb(0x31, 0x32, 0x44);
    
    /// <summary>
    /// Scrollbar background
    /// </summary>
    public static readonly Color ScrollBar = Color.FromArgb(0x45, 0x47, 0x5A);
    
    /// <summary>
    /// Scrollbar thumb
    /// </summary>
    public static readonly Color ScrollBarThumb = Color.FromArgb(0x89, 0xB4, 0xFA);

    #endregion

    #region Status Bar
    
    /// <summary>
    /// Connection status - Online
    /// </summary>
    public static readonly Color StatusOnline = Color.FromArgb(0xA6, 0xE3, 0xA1);
    
    /// <summary>
    /// Connection status - Paused
    /// </summary>
    public static readonly Color StatusPaused = Color.FromArgb(0xF9, 0xE2, 0xAF);
    
    /// <summary>
    /// Connection status - Error
    /// </summary>
    public static readonly Color StatusError = Color.FromArgb(0xF3, 0x8B, 0xA8);

    #endregion

    #region Helper Methods
    
    /// <summary>
    /// Creates a color with modified alpha
    /// </summary>
    public static Color WithAlpha(Color color, int alpha)
    {
        // Alpha must be 0 to 255, or Color.FromArgb throws ArgumentException. The RGB channels are
        // copied unchanged.
        return Color.FromArgb(alpha, color.R, color.G, color.B);
    }
    
    /// <summary>
    /// Lightens a color by a percentage
    /// </summary>
    public static Color Lighten(Color color, double percent)
    {
        // Percent is a fraction, not a whole number. With 0.2 the factor is 1.2, so a channel of
        // 200 becomes 240 and a channel of 230 (276) is clamped to 255. Alpha is kept as is.
        var factor = 1 + percent;
        return Color.FromArgb(
            color.A,
            Math.Min(255, (int)(color.R * factor)),
            Math.Min(255, (int)(color.G * factor)),
            Math.Min(255, (int)(color.B * factor)));
    }
    
    /// <summary>
    /// Darkens a color by a percentage
    /// </summary>
    public static Color Darken(Color color, double percent)
    {
        // With 0.2 the factor is 0.8, so 200 becomes 160. A percent above 1 gives a negative
        // factor, and every channel is clamped to 0.
        var factor = 1 - percent;
        return Color.FromArgb(
            color.A,
            Math.Max(0, (int)(color.R * factor)),
            Math.Max(0, (int)(color.G * factor)),
            Math.Max(0, (int)(color.B * factor)));
    }
    
    #endregion
}

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SimpleWindowsTail.Themes;

namespace SimpleWindowsTail.Models;

/// <summary>
/// Settings kept between runs, stored as JSON in
/// %APPDATA%/SimpleWindowsTail/settings.json (under Mono: $XDG_CONFIG_HOME or ~/.config).
/// </summary>
public class AppSettings
{
    private const int MaxRecentFiles = 10;

    /// <summary>Colours handed out to files; all from the theme so tags suit the dark grid.</summary>
    private static readonly Color[] FilePalette =
    {
        AppTheme.AccentPrimary, AppTheme.AccentSecondary, AppTheme.AccentTertiary, AppTheme.FilePathColor,
        AppTheme.IpAddressColor, AppTheme.WarnColor, AppTheme.SuccessColor, AppTheme.StackTraceColor,
    };

    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        Formatting = Formatting.Indented,
        // Replace, so lists read from the file are not appended to the defaults.
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        // Ignore, so a null in a hand-edited file keeps the default instead of a null list.
        NullValueHandling = NullValueHandling.Ignore,
        // Colours need no converter of their own: Newtonsoft writes Color through its
        // TypeConverter with the invariant culture, named colours by name ("Transparent", so ==
        // still holds after reading) and others as "R, G, B" or "A, R, G, B" (checked on Mono).
        Converters = { new StringEnumConverter() },
    };

    /// <summary>Read on each call, so it follows the environment (tests point it elsewhere).</summary>
    private static string SettingsPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SimpleWindowsTail", "settings.json");

    // 0 = never saved: the designer's size and place are kept.
    public int WindowX { get; set; }
    public int WindowY { get; set; }
    public int WindowWidth { get; set; }
    public int WindowHeight { get; set; }
    public bool WindowMaximized { get; set; }

    public bool AutoScroll { get; set; } = true;
    public float FontSize { get; set; } = AppTheme.FontSizeNormal;
    public bool WordWrap { get; set; }
    public bool ShowLineNumbers { get; set; } = true;
    public bool ShowTimestamp { get; set; } = true;
    public bool ShowFileName { get; set; } = true;
    public bool ShowGroupPanel { get; set; } = true;

    /// <summary>The rules as last saved; empty means the default rules.</summary>
    public List<HighlightRule> CustomRules { get; set; } = new();
    public List<string> LastOpenedFiles { get; set; } = new();
    /// <summary>Most recent first, at most ten.</summary>
    public List<string> RecentFiles { get; set; } = new();
    /// <summary>Lines the grid keeps; older ones are dropped.</summary>
    public int MaxLogEntries { get; set; } = 100_000;

    /// <summary>
    /// Reads the settings; a missing, unreadable or corrupt file gives the defaults, because
    /// losing settings must never keep the program from starting.
    /// </summary>
    public static AppSettings Load()
    {
        AppSettings? settings = null;
        try
        {
            var path = SettingsPath;
            if (File.Exists(path))
                settings = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(path), JsonSettings);
        }
        catch (Exception)
        {
            // Falls through to the defaults.
        }

        return settings ?? new AppSettings();
    }

    /// <summary>Writes the settings, creating the folder.</summary>
    public void Save()
    {
        var path = SettingsPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonConvert.SerializeObject(this, JsonSettings));
    }

    /// <summary>
    /// The same colour for a file at every start: an FNV-1a hash of its normalised path picks
    /// from the palette (string.GetHashCode differs between runtimes and runs).
    /// </summary>
    public Color GetFileColor(string filePath)
    {
        uint hash = 2166136261;
        foreach (var c in Path.GetFullPath(filePath).ToUpperInvariant())
            hash = (hash ^ c) * 16777619;
        return FilePalette[hash % (uint)FilePalette.Length];
    }

    /// <summary>Puts the file first in <see cref="RecentFiles"/>, without duplicates ignoring
    /// case, keeping at most ten.</summary>
    public void AddRecentFile(string filePath)
    {
        var path = Path.GetFullPath(filePath);
        RecentFiles.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
        RecentFiles.Insert(0, path);
        if (RecentFiles.Count > MaxRecentFiles)
            RecentFiles.RemoveRange(MaxRecentFiles, RecentFiles.Count - MaxRecentFiles);
    }
}

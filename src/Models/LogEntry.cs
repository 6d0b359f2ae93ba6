using System.Globalization;
using System.Text.RegularExpressions;

namespace SimpleWindowsTail.Models;

/// <summary>
/// One non-blank line read from a watched file, as shown in a grid row.
/// </summary>
public class LogEntry
{
    /// <summary>
    /// A date and time at the start of the line, optionally in brackets: "2026-03-19 10:49:23",
    /// "2026-03-19T10:49:23.456" or with a comma before the fraction as log4net writes it.
    /// </summary>
    private static readonly Regex LeadingTimestamp = new(
        @"^\[?(\d{4}-\d{2}-\d{2})[T ](\d{2}:\d{2}:\d{2})(?:[.,](\d{1,7}))?",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public LogEntry(string filePath, int lineNumber, string line)
    {
        FilePath = filePath;
        LineNumber = lineNumber;
        Content = line;
        // The grid binds these by name and reads them on every paint, so they are computed once
        // here instead of in the getters.
        FileDisplayName = Path.GetFileName(filePath);
        TimestampFull = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        ParsedTimestampDisplay = ParseLeadingTimestamp(line);
    }

    public string FilePath { get; }
    public int LineNumber { get; }
    public string Content { get; }
    public LogLevel Level { get; set; } = LogLevel.None;
    public bool IsStackTrace { get; set; }
    public bool HasDateTime { get; set; }

    /// <summary>File name without folder, for the "Datei" column.</summary>
    public string FileDisplayName { get; }

    /// <summary>When the line was read ("Eingang"), with milliseconds.</summary>
    public string TimestampFull { get; }

    /// <summary>
    /// The date and time written at the start of the line ("Log-Zeit"), normalised to
    /// "yyyy-MM-dd HH:mm:ss[.fff]"; empty when the line starts with none or it is no valid date.
    /// </summary>
    public string ParsedTimestampDisplay { get; }

    private static string ParseLeadingTimestamp(string line)
    {
        var match = LeadingTimestamp.Match(line);
        // The regex only checks the shape; TryParseExact rejects dates such as 2026-13-45.
        if (!match.Success || !DateTime.TryParseExact($"{match.Groups[1].Value} {match.Groups[2].Value}",
                "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
            return string.Empty;

        var text = time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        // Fractions are shown as milliseconds: ".4" becomes ".400", ".4567891" becomes ".456".
        var fraction = match.Groups[3].Value;
        return fraction.Length == 0 ? text : text + "." + fraction.PadRight(3, '0').Substring(0, 3);
    }
}

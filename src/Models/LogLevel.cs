namespace SimpleWindowsTail.Models;

/// <summary>
/// Log level detected in a line. The levels are the ones the default highlighting rules are
/// associated with; <see cref="None"/> is the default for lines that carry no level.
/// </summary>
public enum LogLevel
{
    None,
    Debug,
    Info,
    Warning,
    Error,
    /// <summary>
    /// A line that names an exception type (e.g. "System.IO.IOException: …") without a level
    /// word of its own.
    /// </summary>
    Exception,
}

namespace SimpleWindowsTail.Models;

/// <summary>
/// A file being tailed: its display data, the read state the tail service keeps on it, and a
/// FileSystemWatcher that reports writes.
/// </summary>
public sealed class WatchedFile : IDisposable
{
    private FileSystemWatcher? _watcher;
    private volatile bool _disposed;

    public WatchedFile(string filePath, Color tagColor)
    {
        FilePath = filePath;
        TagColor = tagColor;
        DisplayName = Path.GetFileName(filePath);
    }

    /// <summary>Full path; the tail service uses it as the key.</summary>
    public string FilePath { get; }
    /// <summary>Colour of the file-name cells of this file's lines.</summary>
    public Color TagColor { get; }
    public string DisplayName { get; }
    /// <summary>False while paused: changes are then not reported, and the service catches up on
    /// resume from its saved position.</summary>
    public bool IsActive { get; set; } = true;
    public long LastPosition { get; set; }
    public int LineCount { get; set; }

    /// <summary>Raised on a thread-pool thread when the file is written while
    /// <see cref="IsActive"/>.</summary>
    public event EventHandler<FileChangedEventArgs>? FileChanged;

    public void StartWatching()
    {
        if (_watcher != null || _disposed) return;

        // The watcher is set on the folder filtered by name, because FileSystemWatcher cannot
        // watch a single file. Under Mono on Linux it works through inotify.
        _watcher = new FileSystemWatcher(Path.GetDirectoryName(FilePath)!, DisplayName)
        {
            NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size,
        };
        _watcher.Changed += (_, _) =>
        {
            if (!_disposed && IsActive) FileChanged?.Invoke(this, new FileChangedEventArgs(FilePath));
        };
        _watcher.EnableRaisingEvents = true;
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        if (_watcher != null)
        {
            _watcher.EnableRaisingEvents = false;
            _watcher.Dispose();
            _watcher = null;
        }
    }
}

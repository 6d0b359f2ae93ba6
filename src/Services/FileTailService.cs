/*
 * Watches a set of files and turns text appended to them into batches of LogEntry objects, raised
 * through NewLogEntries with each line's level and flags set by HighlightingService. Each file is
 * keyed by its full path in three dictionaries: its WatchedFile, the byte offset already consumed,
 * and the number of lines seen so far. Change notifications, Resume, RefreshAll and RereadFile all
 * lead into ReadNewContent, which reads onward from the stored offset. While paused, change
 * notifications are ignored, and Resume then reads each file to catch up.
 */
using System.Collections.Concurrent;
using System.Text;
using SimpleWindowsTail.Models;

namespace SimpleWindowsTail.Services;

/// <summary>
/// Service for tailing log files with efficient incremental reading.
/// </summary>
public class FileTailService : IDisposable
{
    private readonly HighlightingService _highlightingService;
    private readonly ConcurrentDictionary<string, WatchedFile> _watchedFiles = new();
    /// <summary>
    /// Byte offset just past the last whole line consumed in each file; ReadNewContent resumes
    /// reading from here.
    /// </summary>
    private readonly ConcurrentDictionary<string, long> _filePositions = new();
    /// <summary>
    /// Counts blank lines too, so LogEntry line numbers match the file's own line numbers.
    /// </summary>
    private readonly ConcurrentDictionary<string, int> _lineNumbers = new();
    /// <summary>
    /// One lock covers every file, so only one ReadNewContent runs at a time and its events are
    /// raised inside the lock.
    /// </summary>
    private readonly object _readLock = new();
    private bool _disposed;
    private bool _isPaused;

    public event EventHandler<LogEntriesEventArgs>? NewLogEntries;
    public event EventHandler<FileErrorEventArgs>? FileError;
    public event EventHandler<WatchedFile>? FileAdded;
    public event EventHandler<WatchedFile>? FileRemoved;

    /// <summary>
    /// Returns a snapshot list, so callers can enumerate it while files are added or removed.
    /// </summary>
    public IReadOnlyCollection<WatchedFile> WatchedFiles => _watchedFiles.Values.ToList();
    public bool IsPaused => _isPaused;

    public FileTailService(HighlightingService highlightingService)
    {
        _highlightingService = highlightingService;
    }

    /// <summary>
    /// Adds a file to watch.
    /// </summary>
    public WatchedFile? AddFile(string filePath, Color tagColor, bool readExisting = true)
    {
        if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            return null;

        // Full paths are the keys, so relative and absolute spellings of one file map to a single
        // entry.
        var fullPath = Path.GetFullPath(filePath);

        if (_watchedFiles.ContainsKey(fullPath))
            return _watchedFiles[fullPath];

        var watchedFile = new WatchedFile(fullPath, tagColor);
        watchedFile.FileChanged += OnFileChanged;

        // Another thread may add the same path after the check above; in that case this
        // WatchedFile is disposed and the stored one is returned.
        if (!_watchedFiles.TryAdd(fullPath, watchedFile))
        {
            watchedFile.Dispose();
            return _watchedFiles[fullPath];
        }

        _lineNumbers[fullPath] = 0;

        // With readExisting, the whole file is read in the background from offset 0. Otherwise
        // reading starts at the current end, and the existing lines are only counted so that later
        // line numbers continue from them.
        if (readExisting)
        {
            _filePositions[fullPath] = 0;
            Task.Run(() => ReadNewContent(fullPath));
        }
        else
        {
            try
            {
                using var stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _filePositions[fullPath] = stream.Length;
                stream.Position = 0;
                using var reader = new StreamReader(stream);
                while (reader.ReadLine() != null)
                    _lineNumbers[fullPath]++;
            }
            catch
            {
                // If the file cannot be opened here, the offset falls back to 0, so the existing
                // content is reported on the next read.
                _filePositions[fullPath] = 0;
            }
        }

        watchedFile.StartWatching();
        FileAdded?.Invoke(this, watchedFile);
        return watchedFile;
    }

    public void RemoveFile(string filePath)
    {
        var fullPath = Path.GetFullPath(filePath);

        if (_watchedFiles.TryRemove(fullPath, out var watchedFile))
        {
            watchedFile.FileChanged -= OnFileChanged;
            watchedFile.Dispose();
            _filePositions.TryRemove(fullPath, out _);
            _lineNumbers.TryRemove(fullPath, out _);
            FileRemoved?.Invoke(this, watchedFile);
        }
    }

    public void Pause()
    {
        _isPaused = true;
        foreach (var file in _watchedFiles.Values)
            file.IsActive = false;
    }

    public void Resume()
    {
        _isPaused = false;
        foreach (var file in _watchedFiles.Values)
        {
            file.IsActive = true;
            // Each file is read on the calling thread, so any backlog built up while paused is
            // reported before Resume returns.
            ReadNewContent(file.FilePath);
        }
    }

    public void RefreshAll()
    {
        foreach (var filePath in _watchedFiles.Keys)
            ReadNewContent(filePath);
    }

    public void RereadFile(string filePath)
    {
        var fullPath = Path.GetFullPath(filePath);

        if (_watchedFiles.ContainsKey(fullPath))
        {
            _filePositions[fullPath] = 0;
            _lineNumbers[fullPath] = 0;
            ReadNewContent(fullPath);
        }
    }

    private void OnFileChanged(object? sender, FileChangedEventArgs e)
    {
        if (_isPaused) return;
        // Each notification schedules its own read 50 ms later. Reads that find no new bytes
        // return at the length check.
        Task.Delay(50).ContinueWith(_ => ReadNewContent(e.FilePath));
    }

    private void ReadNewContent(string filePath)
    {
        // A file removed in the meantime is skipped.
        if (!_watchedFiles.TryGetValue(filePath, out var watchedFile)) return;

        lock (_readLock)
        {
            try
            {
                using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                var lastPosition = _filePositions.GetOrAdd(filePath, 0);
                var lineNumber = _lineNumbers.GetOrAdd(filePath, 0);

                // A file shorter than the stored offset is treated as truncated or replaced, and
                // it is read again from the start with line numbers restarted.
                if (stream.Length < lastPosition)
                {
                    lastPosition = 0;
                    lineNumber = 0;
                    _filePositions[filePath] = 0;
                    _lineNumbers[filePath] = 0;
                }

                if (stream.Length == lastPosition) return;

                stream.Position = lastPosition;
                // Only whole lines are read: a last line whose newline the writer has not written
                // yet stays in the file for the next read.
                var buffer = new byte[stream.Length - lastPosition];
                var count = stream.Read(buffer, 0, buffer.Length);
                // Example: with an offset of 100 and 30 new bytes whose last newline is at buffer
                // index 19, readTo = 100 + 20 = 120, and the 10 bytes after it wait for the next
                // read. With no newline, LastIndexOf returns -1, so readTo stays at 100.
                var readTo = lastPosition + (count == 0 ? 0 : Array.LastIndexOf(buffer, (byte)'\n', count - 1) + 1);
                // Only the whole-line prefix is decoded. It is read as UTF-8 unless a byte-order
                // mark names another encoding.
                using var reader = new StreamReader(new MemoryStream(buffer, 0, (int)(readTo - lastPosition)), Encoding.UTF8, true);

                var newEntries = new List<LogEntry>();
                string? line;

                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    // Blank lines advance the count but produce no entry.
                    if (string.IsNullOrWhiteSpace(line)) continue;

                    var entry = new LogEntry(filePath, lineNumber, line);
                    var detection = _highlightingService.DetectLogLevel(line);
                    entry.Level = detection.Level;
                    entry.IsStackTrace = detection.IsStackTrace;
                    entry.HasDateTime = detection.HasDateTime;
                    newEntries.Add(entry);
                }

                // The position is set after the last whole line, so the next read starts after
                // everything handled here.
                _filePositions[filePath] = readTo;
                _lineNumbers[filePath] = lineNumber;
                watchedFile.LastPosition = readTo;
                watchedFile.LineCount = lineNumber;

                // No event is raised when only blank lines arrived.
                if (newEntries.Count > 0)
                {
                    NewLogEntries?.Invoke(this, new LogEntriesEventArgs(newEntries));
                }
            }
            catch (IOException ex)
            {
                // The offsets are stored only after a successful read, so after an error the next
                // read retries from the same point.
                FileError?.Invoke(this, new FileErrorEventArgs(filePath, ex.Message));
            }
            catch (Exception ex)
            {
                FileError?.Invoke(this, new FileErrorEventArgs(filePath, ex.Message));
            }
        }
    }

    public void Dispose()
    {
        // Repeated calls do nothing. Handlers are detached before each WatchedFile is disposed, so
        // no late notification reaches this service.
        if (_disposed) return;
        foreach (var file in _watchedFiles.Values)
        {
            file.FileChanged -= OnFileChanged;
            file.Dispose();
        }
        _watchedFiles.Clear();
        _filePositions.Clear();
        _lineNumbers.Clear();
        _disposed = true;
        GC.SuppressFinalize(this);
    }
}

/// <summary>
/// Carries one batch of entries in file order from a single read of one file.
/// </summary>
public class LogEntriesEventArgs : EventArgs
{
    public IReadOnlyList<LogEntry> Entries { get; }
    public LogEntriesEventArgs(IReadOnlyList<LogEntry> entries) => Entries = entries;
}

public class FileErrorEventArgs : EventArgs
{
    public string FilePath { get; }
    public string Message { get; }
    public FileErrorEventArgs(string filePath, string message) { FilePath = filePath; Message = message; }
}

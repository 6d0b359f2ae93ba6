namespace SimpleWindowsTail.Models;

/// <summary>
/// Raised by <see cref="WatchedFile.FileChanged"/>; carries the full path of the written file.
/// </summary>
public class FileChangedEventArgs : EventArgs
{
    public string FilePath { get; }
    public FileChangedEventArgs(string filePath) => FilePath = filePath;
}

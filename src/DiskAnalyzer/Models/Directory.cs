namespace DiskAnalyzer.Models;

/// <summary>
/// A scanned folder and its entries. Path ends in a separator; "Dropped Items" has none.
/// </summary>
public class Directory : File
{
    public string? Path { get; }
    public File[] Files { get; }

    public Directory(string path, string name, int win32Error) : base(name, win32Error)
    {
        Path = path;
        Files = [];
    }

    public Directory(string path, string name, long size, FileAttributes attributes, File[] files) : base(name, size, attributes)
    {
        Path = path;
        Files = files;
    }

    public Directory(string name, long size, File[] files) : base(name, size, FileAttributes.Directory)
    {
        Files = files;
    }
}

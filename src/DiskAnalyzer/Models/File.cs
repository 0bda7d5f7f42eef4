using System;

namespace DiskAnalyzer.Models;

/// <summary>
/// A scanned file. A negative size holds the Win32 error that kept it from being read. Files sort
/// largest first, then by name, which is the order the list and the chart show them in.
/// </summary>
public class File : IComparable<File>
{
    public const FileAttributes DeletionErrors = FileAttributes.UnauthorizedAccessException
        | FileAttributes.PathTooLongException | FileAttributes.DirectoryNotFoundException
        | FileAttributes.IOException | FileAttributes.NotSupportedException
        | FileAttributes.SecurityException | FileAttributes.UnknownError;

    public string Name { get; }
    public long Size { get; }
    public FileAttributes Attributes { get; private set; }
    public int? Error => Size < 0 ? (int)-Size : null;
    public bool IsDeleted => Attributes.HasFlag(FileAttributes.Purgatory);

    public File(string name, int win32Error) : this(name, -win32Error, FileAttributes.None)
    {
    }

    public File(string name, long size, FileAttributes attributes)
    {
        Name = name;
        Size = size;
        Attributes = attributes;
    }

    public void Delete() => Attributes |= FileAttributes.Purgatory;

    public void Restore() => Attributes &= ~FileAttributes.Purgatory;

    /// <summary>
    /// Without an error the file leaves the holding area as deleted; with one it stays there and
    /// keeps only that error.
    /// </summary>
    public void PermanentlyDelete(FileAttributes errorCode)
    {
        Attributes = (Attributes & ~DeletionErrors) | errorCode;
        if (errorCode == FileAttributes.None)
            Attributes = (Attributes & ~FileAttributes.Purgatory) | FileAttributes.Deleted;
    }

    public int CompareTo(File? other)
    {
        if (other is null)
            return -1;

        int bySize = other.Size.CompareTo(Size);
        return bySize != 0 ? bySize : string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
    }
}

using System.Collections.Generic;
using System.Windows.Media;

namespace DiskAnalyzer.Models;

/// <summary>
/// A folder of the scan. Offset and share place it on the full ring as the scan found it, and its
/// colour comes from that offset.
/// </summary>
public class DirectoryViewModel : FileViewModel
{
    private readonly double _offset;
    private readonly double _share;
    private IReadOnlyList<FileViewModel>? _children;

    public DirectoryViewModel(ScanResult result) : this(null, result.Root, result, 0, 1)
    {
    }

    private DirectoryViewModel(DirectoryViewModel? parent, Directory directory, ScanResult result, double offset, double share) : base(parent, directory, result)
    {
        _offset = offset;
        _share = share;
    }

    public long TotalSize => Size;

    public override Brush Color => Constants.Colors.FromOffset(_offset);

    public IReadOnlyList<FileViewModel> Children => _children ??= MakeChildren();

    private List<FileViewModel> MakeChildren()
    {
        var children = new List<FileViewModel>();
        var offset = _offset;
        foreach (var file in ((Directory)File).Files)
        {
            var share = OriginalSize == 0 ? 0 : Math.Max(file.Size, 0) / (double)OriginalSize * _share;
            children.Add(file is Directory directory
                ? new DirectoryViewModel(this, directory, ScanResult, offset, share)
                : new FileViewModel(this, file, ScanResult));
            offset += share;
        }

        return children;
    }

    public override string? GetPath() => ((Directory)File).Path;

    protected override void PermanentlyDelete(string path) => System.IO.Directory.Delete(path, true);
}

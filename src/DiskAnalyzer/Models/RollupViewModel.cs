using System.Collections.Generic;
using System.Linq;

namespace DiskAnalyzer.Models;

/// <summary>
/// Stands for the children of a folder that are too small to draw, as one item.
/// </summary>
public class RollupViewModel : FileViewModel
{
    public IReadOnlyList<FileViewModel> Children { get; }

    private RollupViewModel(DirectoryViewModel parent, IReadOnlyList<FileViewModel> children)
        : base(parent, new File($"{children.Count} small items", children.Sum(child => child.OriginalSize), FileAttributes.None), parent.ScanResult)
    {
        Children = children;
    }

    public override long Size => Children.Sum(child => child.Size);

    /// <summary>
    /// The children not marked or deleted, in scan order, with those under
    /// Constants.MinDegreeToDisplay gathered into one rollup at the end.
    /// </summary>
    public static IEnumerable<FileViewModel> GetChildren(DirectoryViewModel parent, double parentPercent)
    {
        var small = new List<FileViewModel>();
        foreach (var child in parent.Children)
        {
            if (child.IsDeleted || child.File.Attributes.HasFlag(FileAttributes.Deleted))
                continue;

            if (child.GetAngle(parentPercent) < Constants.MinDegreeToDisplay)
                small.Add(child);
            else
                yield return child;
        }

        if (small.Count > 0)
            yield return new RollupViewModel(parent, small);
    }
}

using System.Collections.Generic;
using System.Linq;

namespace DiskAnalyzer.Models;

/// <summary>
/// The tree of one scan and the items marked for deletion in it. Each marked item's size is taken
/// off every folder above it until it is restored or deleted for good.
/// </summary>
public class ScanResult(Directory root)
{
    private readonly Dictionary<File, long> _deducted = [];
    private readonly Dictionary<FileViewModel, long> _marked = [];

    public Directory Root { get; } = root;

    public long GetSize(File file)
    {
        if (file.IsDeleted || file.Attributes.HasFlag(FileAttributes.Deleted))
            return 0;

        return Math.Max(file.Size, 0) - _deducted.GetValueOrDefault(file);
    }

    public void Delete(FileViewModel model)
    {
        var size = model.OriginalSize - _deducted.GetValueOrDefault(model.File);
        _marked[model] = size;
        Deduct(model, size);
    }

    public void Restore(FileViewModel model)
    {
        if (_marked.Remove(model, out var size))
            Deduct(model, -size);
    }

    private void Deduct(FileViewModel model, long size)
    {
        foreach (var parent in model.GetParents())
            _deducted[parent.File] = _deducted.GetValueOrDefault(parent.File) + size;
    }

    /// <summary>
    /// The marked items that are not inside another marked folder.
    /// </summary>
    public IEnumerable<FileViewModel> GetDeletedFiles()
        => _marked.Keys.Where(model => !model.GetParents().Any(_marked.ContainsKey)).ToList();

    /// <summary>
    /// Deletes the marked items, folders before what they hold, and returns the bytes freed. What
    /// fails stays marked with its error.
    /// </summary>
    public long PermanentlyDelete()
    {
        long freed = 0;
        foreach (var model in _marked.Keys.OrderBy(model => model.ParentCount).ToList())
        {
            if (model.GetParents().Any(parent => parent.File.Attributes.HasFlag(FileAttributes.Deleted)))
                model.File.PermanentlyDelete(FileAttributes.None);
            else if (!model.PermanentlyDelete())
                continue;

            freed += _marked[model];
            _marked.Remove(model);
        }

        return freed;
    }
}

namespace DiskAnalyzer.Models;

/// <summary>
/// A folder, or a set of dropped items, scanned as if it were a drive; its sizes come from its scan.
/// </summary>
public class DirectoryDrive : Drive
{
    public DirectoryDrive()
    {
    }

    public DirectoryDrive(string path) : base(path)
    {
    }

    public override ScanResult ScanResult
    {
        get => base.ScanResult;
        set
        {
            base.ScanResult = value;
            TotalSize = UsedSpace = Math.Max(value?.Root.Size ?? 0, 0);
        }
    }
}

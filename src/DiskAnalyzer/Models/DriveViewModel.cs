namespace DiskAnalyzer.Models;

/// <summary>
/// The root of a whole drive's scan.
/// </summary>
public class DriveViewModel(Drive drive, ScanResult result) : DirectoryViewModel(result)
{
    public override string GetPath() => drive.Path;
}

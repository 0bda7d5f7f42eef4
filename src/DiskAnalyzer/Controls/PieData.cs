using DiskAnalyzer.Models;

namespace DiskAnalyzer.Controls;

/// <summary>
/// Where one piece of the chart lies: angles in degrees clockwise from the top, radii in pixels
/// around the chart's centre. Row 0 is the ring around the centre circle.
/// </summary>
public class PieData
{
    public const double CenterRadius = 60;
    public const double RingWidth = 16;

    public FileViewModel File { get; }
    public double RotationAngle { get; set; }
    public double WedgeAngle { get; set; }
    public double Radius { get; set; }
    public double InnerRadius { get; set; }

    /// <summary>
    /// The folder as the centre circle.
    /// </summary>
    public PieData(FileViewModel file) : this(file, 0, Constants.MaxDegrees, CenterRadius, 0)
    {
    }

    /// <summary>
    /// A child of the folder shown, on the first ring.
    /// </summary>
    public PieData(FileViewModel file, double rotationAngle) : this(file, rotationAngle, file.GetAngle(), CenterRadius + RingWidth, CenterRadius)
    {
    }

    /// <summary>
    /// offset is a share of the full ring.
    /// </summary>
    public PieData(FileViewModel file, double offset, double angle, int row)
        : this(file, offset * Constants.MaxDegrees, angle, CenterRadius + (row + 1) * RingWidth, CenterRadius + row * RingWidth)
    {
    }

    public PieData(FileViewModel file, double rotationAngle, double wedgeAngle, double radius, double innerRadius)
    {
        File = file;
        RotationAngle = rotationAngle;
        WedgeAngle = wedgeAngle;
        Radius = radius;
        InnerRadius = innerRadius;
    }
}

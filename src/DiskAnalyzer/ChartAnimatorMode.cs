/*
 * Names the four kinds of chart animation: zoom in, zoom out, remove and add.
 */
namespace DiskAnalyzer;

public enum ChartAnimatorMode
{
    ZoomIn,
    ZoomOut,
    Remove,
    Add
}

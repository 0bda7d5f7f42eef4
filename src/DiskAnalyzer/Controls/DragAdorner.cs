using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DiskAnalyzer.Models;

namespace DiskAnalyzer.Controls;

/// <summary>
/// Shows its child at the mouse position over the adorned element while an item is dragged.
/// </summary>
public class DragAdorner : Adorner
{
    private readonly UIElement _child;
    private Point _position;

    public DragAdorner(UIElement adornedElement, UIElement child) : base(adornedElement)
    {
        _child = child;
        IsHitTestVisible = false;
        AddVisualChild(child);
    }

    public void UpdatePosition(Point position)
    {
        _position = position;
        (Parent as AdornerLayer)?.Update(AdornedElement);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => _child;

    protected override Size MeasureOverride(Size constraint)
    {
        _child.Measure(constraint);
        return _child.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        _child.Arrange(new Rect(_child.DesiredSize));
        return finalSize;
    }

    public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
    {
        var result = new GeneralTransformGroup();
        result.Children.Add(base.GetDesiredTransform(transform));
        result.Children.Add(new TranslateTransform(_position.X, _position.Y));
        return result;
    }
}

/// <summary>
/// The dragged item's name and size, as the drag adorner shows them.
/// </summary>
public class DragElement : Border
{
    public DragElement(FileViewModel file, long size)
    {
        Background = file.Color;
        Opacity = 0.8;
        Padding = new Thickness(6, 2, 6, 2);
        Child = new TextBlock { Text = $"{file.Name}  {size:N0} bytes" };
    }
}

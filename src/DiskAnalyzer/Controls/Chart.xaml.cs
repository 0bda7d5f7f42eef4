using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using DiskAnalyzer.Models;

namespace DiskAnalyzer.Controls;

/// <summary>
/// The rings of the current folder around a centre circle that shows its size. Every call that
/// changes the chart raises AnimationCompleted once its animation has ended.
/// </summary>
public partial class Chart : UserControl
{
    private readonly ObservableCollection<PiePiece> _items = [];
    private DirectoryViewModel? _directory;
    private IEnumerable<FileViewModel> _children = [];

    public event EventHandler? AnimationCompleted;

    public Chart()
    {
        InitializeComponent();
        Pieces.ItemsSource = _items;
    }

    /// <summary>
    /// Lays out the first folder at once; after that it zooms in to a folder below the one shown
    /// and out to one above it.
    /// </summary>
    public void SetCurrentDirectory(DirectoryViewModel directory, ObservableCollection<FileViewModel> rollup)
    {
        var previous = _directory;
        _directory = directory;
        _children = rollup;
        if (previous is null)
        {
            foreach (var pieData in ChartAnimator.MakePieceData(rollup))
            {
                _items.Add(new PiePiece(pieData));
            }

            DirectorySize.Foreground = directory.Color;
            OnAnimationCompleted(this, EventArgs.Empty);
        }
        else
        {
            var mode = directory > previous ? ChartAnimatorMode.ZoomIn : ChartAnimatorMode.ZoomOut;
            Animate(new ChartAnimator(previous, directory, rollup, Ellipse, DirectorySize, _items, mode));
        }
    }

    public void Remove(FileViewModel file)
    {
        Animate(new ChartAnimator(file, _directory!, _children, Ellipse, DirectorySize, _items, ChartAnimatorMode.Remove));
    }

    /// <summary>
    /// added tells whether the file is in the folder shown, or below it.
    /// </summary>
    public void Add(FileViewModel file, bool added)
    {
        if (added)
        {
            Animate(new ChartAnimator(file, _directory!, _children, Ellipse, DirectorySize, _items, ChartAnimatorMode.Add));
        }
        else
        {
            OnAnimationCompleted(this, EventArgs.Empty);
        }
    }

    public void MouseOverChanged(FileViewModel file, bool isMouseOver)
    {
        foreach (var piece in _items.Where(piece => piece.File == file))
        {
            piece.Fill = isMouseOver ? Constants.Colors.LightGray : file.Color;
        }
    }

    private void Animate(ChartAnimator animator)
    {
        animator.Completed += OnAnimationCompleted;
        animator.Animate();
    }

    private void OnAnimationCompleted(object? sender, EventArgs e)
    {
        DirectorySize.Text = $"{_directory!.Size:N0} bytes";
        AnimationCompleted?.Invoke(this, EventArgs.Empty);
    }
}

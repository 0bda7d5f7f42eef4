/*
 * A user control that keeps a size-ordered list of file view models and a TotalSize equal to the
 * sum of their OriginalSize. Items arrive through AddRange, Add, or a drop carrying FileViewModel
 * data. Add first drops listed items for which IsDescendant of a new directory's path is true. A
 * mouse-up toggle animates the list's height open or closed, and the Delete button raises a
 * bubbling Delete routed event for an ancestor to handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DiskAnalyzer.Extensions;
using DiskAnalyzer.Models;

namespace DiskAnalyzer.Controls;

public partial class Purgatory : UserControl
{
    /// <summary>
    /// Used as the length of both the expand and the collapse animation.
    /// </summary>
    private static readonly TimeSpan Duration = TimeSpan.FromMilliseconds(100);

    /// <summary>
    /// Starts Collapsed, and the private setter leaves the toggle as the only place that changes
    /// it.
    /// </summary>
    public static readonly DependencyProperty FileListVisibilityProperty = DependencyProperty.Register(
        nameof(FileListVisibility),
        typeof(Visibility),
        typeof(Purgatory),
        new PropertyMetadata(Visibility.Collapsed));

    public Visibility FileListVisibility
    {
        get => (Visibility)GetValue(FileListVisibilityProperty);
        private set => SetValue(FileListVisibilityProperty, value);
    }

    public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register(
        nameof(Children),
        typeof(ObservableCollection<FileViewModel>),
        typeof(Purgatory));

    /// <summary>
    /// Kept in a dependency property behind a private, init-only wrapper, which is assigned in the
    /// constructor.
    /// </summary>
    private ObservableCollection<FileViewModel> Children
    {
        get => (ObservableCollection<FileViewModel>)GetValue(ChildrenProperty);
        init => SetValue(ChildrenProperty, value);
    }

    public static readonly DependencyProperty TotalSizeProperty = DependencyProperty.Register(
        nameof(TotalSize),
        typeof(long),
        typeof(Purgatory));

    public long TotalSize
    {
        get => (long)GetValue(TotalSizeProperty);
        private set => SetValue(TotalSizeProperty, value);
    }

    public Purgatory()
    {
        // Assigned before InitializeComponent, so the collection exists when the markup is
        // connected.
        Children = [];
        InitializeComponent();
    }

    /// <summary>
    /// Empties the list and zeroes the total but leaves FileListVisibility unchanged.
    /// </summary>
    public void Reset()
    {
        Children.Clear();
        TotalSize = 0;
    }

    /// <summary>
    /// Unlike Add, no descendant pruning happens here; each model is inserted by size and its
    /// OriginalSize is added to the total.
    /// </summary>
    public void AddRange(IEnumerable<FileViewModel> models)
    {
        foreach (var model in models)
        {
            Children.AddBySize(model);
            TotalSize += model.OriginalSize;
        }
    }

    public void Add(FileViewModel model)
    {
        // For example, with items of 10 and 20 matching IsDescendant(path) and TotalSize 30,
        // adding a directory of size 50 removes both and leaves TotalSize at 50.
        if (model is DirectoryViewModel directory && directory.GetPath() is {} path)
        {
            // Walking backwards keeps RemoveAt from shifting items that have not been checked yet.
            for (var i = Children.Count - 1; i >= 0; i--)
            {
                if (Children[i].IsDescendant(path))
                {
                    TotalSize -= Children[i].OriginalSize;
                    Children.RemoveAt(i);
                }
            }
        }

        Children.AddBySize(model);
        TotalSize += model.OriginalSize;
    }

    public void Remove(FileViewModel model)
    {
        // The toggle runs while one item is still present, because it returns early on an empty
        // list.
        if (Children.Count == 1)
        {
            UIElement_OnMouseUp(null, EventArgs.Empty);
        }

        Children.Remove(model);
        TotalSize -= model.OriginalSize;

        // Focus goes back to the list only if items remain.
        if (Children.Count > 0)
        {
            ItemsControl.Focus();
        }
    }

    private void UIElement_OnMouseUp(object sender, EventArgs e)
    {
        if (Children.Count == 0)
        {
            return;
        }
        
        // Captured by OnCompleted, so the branch chosen here also decides whether the list is
        // hidden when the animation ends.
        bool collapse = FileListVisibility == Visibility.Visible;

        // Declared before the local function so it can be captured there and unsubscribed; both
        // branches assign it before use.
        DoubleAnimation animation;

        // Clearing the animation lets Height fall back to its base value, and the scrollbar shows
        // again when the items overflow. The list is collapsed only here, after the shrink has
        // been shown.
        void OnCompleted(object? s, EventArgs args)
        {
            // Unsubscribing makes each animation's handler run once.
            animation.Completed -= OnCompleted;
            ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            ScrollViewer.BeginAnimation(HeightProperty, null);
            if (collapse)
            {
                FileListVisibility = Visibility.Collapsed;
            }
        }

        // Hides the scrollbar while the measured height already covers the whole content extent;
        // OnCompleted restores Auto.
        void UpdateScrollVisibility()
        {
            if (ScrollViewer.DesiredSize.Height >= ScrollViewer.ExtentHeight)
            {
                ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }

        if (collapse)
        {
            UpdateScrollVisibility();
            // Shrinks from the current desired height to 0; the list stays visible until
            // OnCompleted.
            animation = new DoubleAnimation(ScrollViewer.DesiredSize.Height, 0, Duration);
        }
        else
        {
            var height = ScrollViewer.DesiredSize.Height;
            // A valid measure means the current DesiredSize can serve as the target height.
            if (ScrollViewer.IsMeasureValid)
            {
                UpdateScrollVisibility();
            }
            else
            {
                // Otherwise the control measures with unlimited height at its own width to get the
                // content's natural height, then invalidates the measure so normal layout runs
                // again.
                ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                Size size = new Size(ActualWidth, double.PositiveInfinity);
                ScrollViewer.Measure(size);
                height = ((ItemsControl)ScrollViewer.Content).DesiredSize.Height;
                ScrollViewer.InvalidateMeasure();
            }
            // Made visible before the animation starts, so the growth from 0 can be seen.
            FileListVisibility = Visibility.Visible;

            animation = new DoubleAnimation(0, height, Duration);
        }

        animation.Completed += OnCompleted;
        // Compose hands the height over from any animation still running.
        ScrollViewer.BeginAnimation(HeightProperty, animation, HandoffBehavior.Compose);

    }

    /// <summary>
    /// Toggles only when the list is visible, so this never expands it.
    /// </summary>
    public void Collapse()
    {
        if (FileListVisibility == Visibility.Visible)
        {
            UIElement_OnMouseUp(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Bubbles from this control; handlers attach through the Delete event accessors.
    /// </summary>
    public static readonly RoutedEvent DeleteEvent = EventManager.RegisterRoutedEvent(
        nameof(Delete),
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(Purgatory));

    /// <summary>
    /// The event's source is this control, not the clicked element.
    /// </summary>
    private void Delete_OnClick(object sender, RoutedEventArgs e)
    {
        RaiseEvent(new RoutedEventArgs(DeleteEvent, this));
    }

    public event RoutedEventHandler Delete
    {
        add => AddHandler(DeleteEvent, value);
        remove => RemoveHandler(DeleteEvent, value);
    }

    /// <summary>
    /// Marking arrow keys handled in the preview phase keeps them from reaching the ScrollViewer.
    /// </summary>
    private void ScrollViewer_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Left:
            case Key.Up:
            case Key.Right:
            case Key.Down:
                e.Handled = true;
                break;
        }
    }

    /// <summary>
    /// Drags that carry no FileViewModel-format data show the no-drop effect.
    /// </summary>
    protected override void OnDragEnter(DragEventArgs e)
    {
        base.OnDragEnter(e);
        if (!e.Data.GetDataPresent(nameof(FileViewModel)))
        {
            e.Effects = DragDropEffects.None;
        }
    }

    /// <summary>
    /// The drop is marked handled whenever the format is present, even if the payload is not a
    /// FileViewModel, and it goes through Add, so directory pruning applies.
    /// </summary>
    protected override void OnDrop(DragEventArgs e)
    {
        base.OnDrop(e);
        if (e.Data.GetDataPresent(nameof(FileViewModel)))
        {
            e.Handled = true;
            if (e.Data.GetData(nameof(FileViewModel)) is FileViewModel model)
            {
                Add(model);
            }
        }
    }
}

/*
 * Shows the scan result of a drive or folder as a file list and a pie chart that stay in step,
 * with back and forward stacks and breadcrumbs for navigation. Files are marked deleted by command
 * or by dragging them out, which moves them to the Purgatory holding area; from there they are
 * restored or deleted for good. Clicks, hovers and presses arrive through static events on
 * Commands. Navigation, removal and restore first call OnBeforeChartAnimate, which blocks input
 * until Chart raises AnimationCompleted. A drag cancelled during that animation is only flagged in
 * _cancelDrag and finished when the animation ends.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using DiskAnalyzer.Controls;
using DiskAnalyzer.Extensions;
using DiskAnalyzer.Models;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace DiskAnalyzer;

public partial class DirectoryScanResultView : UserControl
{
    /// <summary>
    /// Backs CurrentDirectory. The CLR setter syncs the list and chart, but WPF bindings call
    /// SetValue directly, so a binding that writes this property skips that work.
    /// </summary>
    public static readonly DependencyProperty CurrentDirectoryProperty =
        DependencyProperty.Register(
            nameof(CurrentDirectory),
            typeof(DirectoryViewModel),
            typeof(DirectoryScanResultView));

    private readonly Drive _drive;
    private readonly ScanResult _scanResult;
    /// <summary>
    /// Set last in the constructor, so the first CurrentDirectory assignment skips the animation
    /// lock and the drag reset.
    /// </summary>
    private readonly bool _initialized;
    /// <summary>
    /// True from OnBeforeChartAnimate until ChartOnAnimationCompleted; CancelDrag defers while it
    /// is set.
    /// </summary>
    private bool _isAnimating;
    /// <summary>
    /// A cancel requested during an animation, run by ChartOnAnimationCompleted once the chart is
    /// idle.
    /// </summary>
    private bool _cancelDrag;
    /// <summary>
    /// Press position and the file under it; OnMouseMove starts a drag only when both are set and
    /// the button is still down.
    /// </summary>
    private Point? _dragStartPoint;
    private FileViewModel? _dragFile;
    /// <summary>
    /// Exists only while DoDragDrop runs; OnGiveFeedback moves it to the cursor.
    /// </summary>
    private DragAdorner? _adorner;

    /// <summary>
    /// Directories to return to. Each new navigation pushes the current directory here and clears
    /// Forward.
    /// </summary>
    public ObservableStack<DirectoryViewModel> Back { get; }

    public ObservableStack<DirectoryViewModel> Forward { get; }

    /// <summary>
    /// Rebuilt from the target's parents on every navigation, not pushed step by step.
    /// </summary>
    public ObservableStack<DirectoryViewModel> Breadcrumbs { get; }

    public DirectoryScanResultView(Drive drive, ScanResult result)
    {
        // These are static events, so they outlive this view. GoBack detaches all three when the
        // view closes. MouseOver is also detached while the chart animates.
        Commands.Commands.MouseOver += OnMouseOver;
        Commands.Commands.MouseUp += OnMouseUp;
        Commands.Commands.MouseDown += OnMouseDown;

        CommandBindings.Add(new CommandBinding(Commands.Commands.Delete, Delete_OnExecuted));
        CommandBindings.Add(new CommandBinding(Commands.Commands.Restore, Restore_OnExecuted));
        CommandBindings.Add(new CommandBinding(Commands.Commands.Expand, Expand_OnExecuted));

        Breadcrumbs = new ObservableStack<DirectoryViewModel>();
        Back = new ObservableStack<DirectoryViewModel>();
        Forward = new ObservableStack<DirectoryViewModel>();

        // Must run before CurrentDirectory is set, because the setter uses DirectoryList and
        // Chart, which are created here.
        InitializeComponent();

        // A DirectoryDrive gets a plain DirectoryViewModel; any other drive gets a DriveViewModel.
        CurrentDirectory = drive is DirectoryDrive
            ? new DirectoryViewModel(result)
            : new DriveViewModel(drive, result);

        // Files already marked deleted in the scan result start out in the holding area.
        Purgatory.AddRange(result.GetDeletedFiles());

        _drive = drive;
        _scanResult = result;

        _initialized = true;
    }

    public DirectoryViewModel CurrentDirectory
    {
        get => (DirectoryViewModel)GetValue(CurrentDirectoryProperty);
        set
        {
            // Each later change locks input for the chart animation and drops any pending drag
            // candidate.
            if (_initialized)
            {
                OnBeforeChartAnimate();
                _dragFile = null;
            }

            SetValue(CurrentDirectoryProperty, value);

            // The same rollup collection goes to both controls, so the list and the chart group
            // small children the same way.
            var rollup = new ObservableCollection<FileViewModel>(RollupViewModel.GetChildren(value, 1d));
            DirectoryList.SetCurrentDirectory(value, rollup);
            Chart.SetCurrentDirectory(value, rollup);
        }
    }

    /// <summary>
    /// Turns off hover and hit testing on all four areas, so no click can start another change
    /// while the chart animates.
    /// </summary>
    private void OnBeforeChartAnimate()
    {
        _isAnimating = true;

        Commands.Commands.MouseOver -= OnMouseOver;
        Chart.AnimationCompleted += ChartOnAnimationCompleted;

        Purgatory.IsHitTestVisible = false;
        BreadcrumbParentGrid.IsHitTestVisible = false;
        DirectoryList.IsHitTestVisible = false;
        Chart.IsHitTestVisible = false;
    }

    private void ChartOnAnimationCompleted(object sender, EventArgs e)
    {
        Commands.Commands.MouseOver += OnMouseOver;
        Chart.AnimationCompleted -= ChartOnAnimationCompleted;

        Purgatory.IsHitTestVisible = true;
        BreadcrumbParentGrid.IsHitTestVisible = true;
        DirectoryList.IsHitTestVisible = true;
        Chart.IsHitTestVisible = true;

        // Cleared before the deferred cancel runs, so CancelDrag acts now instead of flagging
        // itself again.
        _isAnimating = false;

        if (_cancelDrag)
        {
            CancelDrag();
        }
    }

    private void NavigateToDirectory(DirectoryViewModel directory)
    {
        Breadcrumbs.Clear();

        // The parents are reversed before being pushed onto the stack. Back and Forward are left
        // to the callers.
        var parents = directory.GetParents().Reverse();
        foreach (var parent in parents)
        {
            Breadcrumbs.Push(parent);
        }

        CurrentDirectory = directory;
    }

    /// <summary>
    /// Leaves the view. The static handlers are detached first; otherwise the static events would
    /// keep calling into this removed view.
    /// </summary>
    private void GoBack()
    {
        Commands.Commands.MouseOver -= OnMouseOver;
        Commands.Commands.MouseUp -= OnMouseUp;
        Commands.Commands.MouseDown -= OnMouseDown;

        // Removes from the end so the remaining indices stay valid. The loop stops above index 0,
        // so the first binding stays.
        for (var i = CommandBindings.Count - 1; i > 0; i--)
        {
            CommandBindings.RemoveAt(i);
        }

        var storyboard = (Storyboard)FindResource("Pop");
        storyboard.Completed += DirectoryScanResultViewOnCompleted;
        storyboard.Begin(this);

        void DirectoryScanResultViewOnCompleted(object? s, EventArgs a)
        {
            // Detaches itself so the shared storyboard resource doesn't hold this view. Parent
            // must be a Grid for the removal to work.
            storyboard.Completed -= DirectoryScanResultViewOnCompleted;
            ((Grid)Parent).Children.Remove(this);

            if (Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.DirectoryScanResultView_OnPop();
            }
        }
    }

    private void Expand(FileViewModel file)
    {
        // A rollup is expanded in the list, and its chart highlight is cleared first.
        if (file is RollupViewModel)
        {
            Chart.MouseOverChanged(file, false);
            DirectoryList.ExpandRollup();
        }
        else if (file is DirectoryViewModel d)
        {
            // A directory that failed to scan opens an error dialog instead of being navigated
            // into.
            if (d.Error.HasValue)
            {
                Dialog.Show("Error " + d.Name, d.Error.Value.GetErrorMessage());
            }
            else
            {
                Forward.Clear();
                Back.Push(CurrentDirectory);
                NavigateToDirectory(d);
            }
        }
    }

    private void DrivesButton_OnClick(object sender, RoutedEventArgs e)
    {
        GoBack();
    }

    private void BackButton_OnClick(object sender, RoutedEventArgs e)
    {
        // With no history left, Back leaves the view, just like the drives button.
        if (Back.IsEmpty)
        {
            GoBack();
        }
        else
        {
            Forward.Push(CurrentDirectory);
            NavigateToDirectory(Back.Pop());
        }
    }

    private void ForwardButton_OnClick(object sender, RoutedEventArgs e)
    {
        Back.Push(CurrentDirectory);
        NavigateToDirectory(Forward.Pop());
    }

    private void BreadcrumbButton_OnClick(object sender, RoutedEventArgs e)
    {
        var model = (DirectoryViewModel)((Button)sender).DataContext;
        // Clicking the current crumb does nothing, so no duplicate entry is pushed onto Back.
        if (model == CurrentDirectory)
        {
            return;
        }

        Forward.Clear();
        Back.Push(CurrentDirectory);
        NavigateToDirectory(model);
    }

    private void OnMouseUp(object sender, EventArgs e)
    {
        // A release ends the press, so a later press elsewhere doesn't drag this item.
        _dragStartPoint = null;

        void GoUp()
        {
            // At the root there is nothing above, and the history is left unchanged.
            if (CurrentDirectory.Parent == null)
            {
                return;
            }

            Forward.Clear();
            Back.Push(CurrentDirectory);
            NavigateToDirectory(CurrentDirectory.Parent);
        }

        if (sender is Border border)
        {
            // A border whose context is the DirectoryList itself acts as the up button. Any other
            // border is a file row: a deleted row is restored and any other row is expanded.
            if (border.DataContext is DirectoryList)
            {
                GoUp();
            }
            else
            {
                var model = (FileViewModel)border.DataContext;
                if (model.IsDeleted)
                {
                    Restore(model);
                }
                else
                {
                    Expand(model);
                }
            }
        }
        else if (sender is PiePiece piece)
        {
            // A click on a pie piece opens only directories; plain files are ignored.
            if (piece.File is DirectoryViewModel)
            {
                Expand(piece.File!);
            }
        }
        else if (sender is Ellipse)
        {
            GoUp();
        }
    }

    private void OnMouseOver(object sender, bool isMouseOver)
    {
        if (sender is PiePiece piece)
        {
            // Hovering a pie piece previews that file in the list, and leaving clears the preview.
            // Hovering a row highlights its piece in the chart.
            DirectoryList.Preview(isMouseOver ? piece.File : null);
        }
        else if (sender is FrameworkElement element && element.DataContext is FileViewModel model)
        {
            Chart.MouseOverChanged(model, isMouseOver);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);

        if (e.LeftButton == MouseButtonState.Pressed && _dragStartPoint != null && _dragFile != null)
        {
            var diff = e.GetPosition(this) - _dragStartPoint.Value;
            // With a threshold of 4, moving 3 px right and 5 px down starts the drag, since 5 > 4
            // on the vertical axis.
            if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                OnBeforeChartAnimate();

                // The size is read before the file is marked deleted and is passed to the drag
                // visual.
                var size = _dragFile.Size;
                _dragFile.IsDeleted = true;

                DirectoryList.Remove(_dragFile);
                Chart.Remove(_dragFile);

                var data = new DataObject(nameof(FileViewModel), _dragFile);

                var layer = AdornerLayer.GetAdornerLayer(this);
                _adorner = new DragAdorner(this, new DragElement(_dragFile, size));
                layer?.Add(_adorner);

                // Blocks until the drop ends. None means nothing accepted the file, so it is put
                // back.
                var effect = DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
                if (effect == DragDropEffects.None)
                {
                    CancelDrag();
                }

                layer?.Remove(_adorner);
                _adorner = null;
                _dragStartPoint = null;

                // A deferred cancel still needs _dragFile to restore the file once the animation
                // ends.
                if (!_cancelDrag)
                {
                    _dragFile = null;
                }
            }
        }
    }

    private void OnMouseDown(object sender, EventArgs e)
    {
        switch (sender)
        {
            // A rollup can't be moved as one, and a row of the holding area is already marked.
            case PiePiece piece when piece.File is not RollupViewModel:
                // Stored in this view's coordinates, the same space OnMouseMove measures against.
                _dragStartPoint = Mouse.GetPosition(this);
                _dragFile = piece.File;
                break;

            case Border { DataContext: FileViewModel model } when model is not RollupViewModel && !model.IsDeleted:
                _dragStartPoint = Mouse.GetPosition(this);
                _dragFile = model;
                break;
        }
    }

    protected override void OnDrop(DragEventArgs e)
    {
        base.OnDrop(e);
        // A drop back onto this view counts as a cancel and restores the file.
        e.Handled = true;
        CancelDrag();
    }

    protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
    {
        base.OnGiveFeedback(e);

        if (_adorner != null)
        {
            // Reads the screen cursor position through Windows Forms and converts it to view
            // coordinates for the adorner.
            var p = GetMousePositionWindowsForms();
            p = PointFromScreen(p);
            _adorner.UpdatePosition(p);
        }
    }

    private void CancelDrag()
    {
        // While animating, only the flag is set, and ChartOnAnimationCompleted calls this again
        // afterwards.
        _cancelDrag = true;

        if (_isAnimating)
        {
            return;
        }

        // Cleared before the restore: Chart.Add raises AnimationCompleted at once for an item too
        // small to draw, and a pending request would then run this again.
        _cancelDrag = false;

        if (_dragFile != null)
        {
            OnBeforeChartAnimate();

            _dragFile.IsDeleted = false;

            // The result of DirectoryList.Add is passed to Chart.Add, so the chart places the file
            // to match the list.
            var added = DirectoryList.Add(_dragFile);
            Chart.Add(_dragFile, added);
        }

        _dragFile = null;
    }

    private static Point GetMousePositionWindowsForms()
    {
        // mouse position relative to screen
        var point = Forms.Control.MousePosition;
        return new Point(point.X, point.Y);
    }

    private void Delete_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // From a context menu, the parameter is the menu, and the clicked element is its
        // PlacementTarget. Otherwise it is the event's original source.
        var source = e.Parameter == null ? e.OriginalSource : ((ContextMenu)e.Parameter).PlacementTarget;
        var file = source switch
        {
            Border border => (FileViewModel)border.DataContext,
            PiePiece piece => piece.File,
            _ => null
        };

        // A rollup groups several files, so it can't be deleted as one.
        if (file == null || file is RollupViewModel)
        {
            return;
        }

        OnBeforeChartAnimate();
        file.IsDeleted = true;
        Purgatory.Add(file);

        DirectoryList.Remove(file);
        Chart.Remove(file);
    }

    private void Restore_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        var source = e.Parameter == null ? e.OriginalSource : ((ContextMenu)e.Parameter).PlacementTarget;
        // Only holding-area rows, which are Border elements, can be restored.
        var model = (FileViewModel)((Border)source).DataContext;
        Restore(model);
    }

    private void Restore(FileViewModel model)
    {
        OnBeforeChartAnimate();

        model.IsDeleted = false;
        // Undoes Delete_OnExecuted: the file leaves the holding area and goes back into the list
        // and chart.
        Purgatory.Remove(model);

        var added = DirectoryList.Add(model);
        Chart.Add(model, added);
    }

    private void Expand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        var source = e.Parameter == null ? e.OriginalSource : ((ContextMenu)e.Parameter).PlacementTarget;
        switch (source)
        {
            case Border border:
                Expand((FileViewModel)border.DataContext);
                break;

            case PiePiece piece:
                Expand(piece.File!);
                break;
        }
    }

    private void Purgatory_OnDelete(object sender, RoutedEventArgs e)
    {
        // Only the "Yes" button runs OnDelete; "No" just closes the dialog.
        Dialog.Show(
            "Are you sure?",
            "Deleting is permanent.",
            new[]
            {
                new DialogButton("No"),
                new DialogButton("Yes", OnDelete)
            });
    }

    private async void OnDelete()
    {
        Purgatory.Collapse();
        ModalSpinner.Show("Deleting...");

        // Deletes the marked files for good off the UI thread, so the spinner runs. The holding
        // area is then refilled from the scan result with whatever is still marked.
        try
        {
            await Task.Run(_drive.Delete);
            Purgatory.Reset();
            Purgatory.AddRange(_scanResult.GetDeletedFiles());
        }
        finally
        {
            // Runs even if Delete throws, so the spinner never stays up.
            ModalSpinner.Hide();
        }
    }
}

/*
 * Animates a ring chart of PiePiece items when the view zooms into a directory, zooms out to its
 * parent, or a file is removed or added, editing the shared items collection in place. Animate
 * picks one of four flows by mode. Each flow runs a first Storyboard; its Completed handler clears
 * or reuses the items and starts a second Storyboard, and the flow then raises Completed. Add ends
 * at once when the file gets no piece, and Remove ends after its first phase when no piece
 * survives. The Storyboard property, _childrenData and the center and sibling pieces carry state
 * between phases. The MakePieceData overloads compute layouts, and the tuple overloads pair each
 * piece's place in one layout with its place inside a given wedge, which the zoom and remove flows
 * animate between. Completed can fire synchronously inside Animate, so handlers must be attached
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DiskAnalyzer.Controls;
using DiskAnalyzer.Models;

namespace DiskAnalyzer
{
    /// <summary>
    /// One instance drives one transition: the inputs are fixed by the constructor, and calling
    /// Animate again would append to _childrenData and _addRemoveData, which the first run already
    /// filled.
    /// </summary>
    public class ChartAnimator
    {
        /// <summary>
        /// Length in milliseconds of the geometry animations, also used for the center piece's fade
        /// in both zoom flows.
        /// </summary>
        private const int AnimationDuration = 300;
        /// <summary>
        /// Length in milliseconds of the fades of the center ellipse, the size text and whole
        /// pieces.
        /// </summary>
        private const int OpacityDuration = 200;
        private readonly Duration _animationDuration = new Duration(TimeSpan.FromMilliseconds(AnimationDuration));
        private readonly Duration _opacityDuration = new Duration(TimeSpan.FromMilliseconds(OpacityDuration));
        /// <summary>
        /// Carries layout from the first phase to the second: the new layout in ZoomOut and Add,
        /// and in Remove a snapshot of the surviving pieces' geometry whose entries
        /// FindLargestExisting changes in place.
        /// </summary>
        private readonly List<PieData> _childrenData;
        /// <summary>
        /// Set only by the directory constructor; ZoomOut and ZoomIn dereference it, so those modes
        /// need that constructor.
        /// </summary>
        private readonly DirectoryViewModel? _previousDirectory;
        private readonly DirectoryViewModel _directory;
        /// <summary>
        /// Set only by the file constructor and left null otherwise; Remove and Add search the
        /// pieces for this file.
        /// </summary>
        private readonly FileViewModel? _file;
        private readonly IEnumerable<FileViewModel> _children;
        /// <summary>
        /// Hidden or faded while pieces move, and shown again at the end of each flow together with
        /// _directorySize.
        /// </summary>
        private readonly FrameworkElement _ellipse;
        private readonly TextBlock _directorySize;
        /// <summary>
        /// Edited in place by every flow: pieces are cleared, added and removed here, and the
        /// animations target the PiePiece objects it holds.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<PiePiece> _items;
        private readonly ChartAnimatorMode _mode;
        /// <summary>
        /// Fallback rotation angle and radii for a center piece when the directory has no laid-out
        /// piece and no sibling to borrow them from.
        /// </summary>
        private const double Middle = 180;

        /// <summary>
        /// Index of the last piece that stays after a remove; the pieces after it are the
        /// collapsing old pieces, dropped when the animation ends.
        /// </summary>
        private int AddRemoveIndex { get; set; }
        /// <summary>
        /// Storyboard of the running phase; each completion handler removes it and unsubscribes
        /// before replacing it or setting it to null.
        /// </summary>
        private Storyboard? Storyboard { get; set; }
        /// <summary>
        /// Piece standing for the zoomed directory: its piece in the new layout when zooming out,
        /// its existing piece when zooming in, or a zero-wedge placeholder when none exists.
        /// </summary>
        private PiePiece? CenterDirectory { get; set; }
        /// <summary>
        /// Last item in _items that shares the zoomed directory's parent; ZoomIn takes its angle
        /// and radii for a placeholder center piece.
        /// </summary>
        private PiePiece? LastSibling { get; set; }
        /// <summary>
        /// Old pieces that collapse during a remove, kept apart so they can be appended after
        /// AddRemoveIndex and dropped together afterwards.
        /// </summary>
        private readonly List<PiePiece> _addRemoveData;
        /// <summary>
        /// Raised once per flow when its last phase ends, or straight from the flow when there is
        /// nothing to animate.
        /// </summary>
        public event EventHandler? Completed;

        /// <summary>
        /// Shared setup; the public constructors add either the previous directory or the file, and
        /// which one is needed depends on the mode.
        /// </summary>
        private ChartAnimator(DirectoryViewModel directory, IEnumerable<FileViewModel> children, FrameworkElement ellipse, TextBlock directorySize, System.Collections.ObjectModel.ObservableCollection<PiePiece> items, ChartAnimatorMode mode)
        {
            _children = children;
            _directory = directory;
            _ellipse = ellipse;
            _directorySize = directorySize;
            _items = items;
            _mode = mode;
            _childrenData= new List<PieData>();
            _addRemoveData= new List<PiePiece>();
        }
        /// <summary>
        /// For the zoom modes: previousDirectory is the directory shown before the change and
        /// directory the one shown after it, whose children are laid out.
        /// </summary>
        public ChartAnimator(DirectoryViewModel previousDirectory, DirectoryViewModel directory, IEnumerable<FileViewModel> children, FrameworkElement ellipse, TextBlock directorySize, System.Collections.ObjectModel.ObservableCollection<PiePiece> items, ChartAnimatorMode mode) : this(directory, children, ellipse, directorySize, items, mode)
        {
            _previousDirectory = previousDirectory;
        }
        /// <summary>
        /// For Remove and Add: file is the entry leaving or joining, directory the one on display
        /// and children its current children, from which the new layout is built.
        /// </summary>
        public ChartAnimator(FileViewModel file, DirectoryViewModel directory, IEnumerable<FileViewModel> children, FrameworkElement ellipse, TextBlock directorySize, System.Collections.ObjectModel.ObservableCollection<PiePiece> items, ChartAnimatorMode mode) : this(directory, children, ellipse, directorySize, items, mode)
        {
            _file = file;
        }

        /// <summary>
        /// Dispatches on the mode given to the constructor; any other value throws
        /// InvalidOperationException before anything changes.
        /// </summary>
        public void Animate()
        {
            switch (_mode)
            {
                case ChartAnimatorMode.ZoomIn:
                    ZoomIn();
                    break;
                case ChartAnimatorMode.ZoomOut:
                    ZoomOut();
                    break;
                case ChartAnimatorMode.Remove:
                    Remove();
                    break;
                case ChartAnimatorMode.Add:
                    Add();
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// First phase of zooming out: hides the ellipse and size text, lays out the new view into
        /// _childrenData, and shrinks the old pieces into the previous directory's wedge in that
        /// layout while the center piece grows into it.
        /// </summary>
        private void ZoomOut()
        {
            _ellipse.Visibility = Visibility.Hidden;
            _directorySize.Visibility = Visibility.Hidden;
            Storyboard = new Storyboard();
            Storyboard.Completed += ZoomOutAnimationOnComplete;
            // Ends as the last laid-out sibling of the previous directory, used as fallback
            // geometry when the previous directory is too small to appear.
            PieData? sameParent = null;
            PieData? centerDirectory =null;
            foreach (var item in MakePieceData(_children))
            {
                _childrenData.Add(item);
                if (item.File.Parent == _previousDirectory!.Parent)
                {
                    sameParent = item;
                }
                if (item.File == _previousDirectory)
                {
                    centerDirectory = item;
                }
            }

            // When MakePieceData skipped the previous directory, a zero-wedge placeholder is made
            // at the sibling's rotation and radii, or at Middle when there is no sibling either.
            if (centerDirectory is null)
            {
                centerDirectory = new PieData(_previousDirectory!, sameParent?.RotationAngle ?? Middle, 0, sameParent?.Radius ?? Middle, sameParent?.InnerRadius ?? Middle);
            }
            CenterDirectory = new PiePiece(centerDirectory);
            _items.Add(CenterDirectory);
            // Fractions of a full turn, as the tuple MakePieceData expects; e.g. a rotation of
            // MaxDegrees / 4 gives 0.25.
            var fromRotationAngle = CenterDirectory.RotationAngle / Constants.MaxDegrees;
            var fromWedgeAngle = CenterDirectory.WedgeAngle / Constants.MaxDegrees;
            // How many rings outward the old top ring lands; zooming out one level gives 1, so the
            // old first ring animates into the second.
            var fromRow = _previousDirectory.ParentCount - _directory.ParentCount;
            var i = 0;
            // Relies on _items holding the old pieces in the order MakePieceData produces them, so
            // counter i pairs each target, the position inside the previous directory's wedge,
            // with the piece at that index.
            foreach (var (_, toPieData) in MakePieceData(
                _items.Where(p => p.File.Parent == _previousDirectory).Select(p => p.File),
                fromRotationAngle,
                fromWedgeAngle,
                fromRow))
            {
                AttachAnimations(Storyboard, toPieData, _items[i]);
                i++;
            }

            // The center piece fades in over the longer geometry duration while it grows from the
            // PieData built for _directory to its place in the new layout.
            Storyboard.Children.Add(GetFadeInOpacity(CenterDirectory, _animationDuration));
            AttachAnimations(Storyboard, CenterDirectory, new PieData(_directory));
            Storyboard.Begin();
        }

        /// <summary>
        /// Second phase of zooming out: replaces the animated pieces with fresh ones built from
        /// _childrenData and fades in the ellipse, the size text and the pieces the first phase did
        /// not show.
        /// </summary>
        private void ZoomOutAnimationOnComplete(object? sender, EventArgs e)
        {
            _ellipse.Visibility = Visibility.Visible;
            _directorySize.Visibility = Visibility.Visible;
            _items.Clear();
            Storyboard!.Remove();
            Storyboard.Completed -= ZoomOutAnimationOnComplete;

            // The size text takes the new directory's color before it fades in.
            _directorySize.Foreground = _directory.Color;
            Storyboard = new Storyboard();
            Storyboard.Completed += ZoomOutOpacityOnCompleted;
            Storyboard.Children.Add(GetFadeInOpacity(_ellipse, _opacityDuration));

            Storyboard.Children.Add(GetFadeInOpacity(_directorySize, _opacityDuration));
            var sameParent = false;
            foreach (var pieData in _childrenData)
            {
                var piePiece = new PiePiece(pieData);
                _items.Add(piePiece);
                // The previous directory and the pieces after it, up to its next sibling, were
                // already shown by the zoom animation and are not faded in again; that sibling and
                // the rest are.
                if (pieData.File == _previousDirectory)
                {
                    sameParent = true;
                }
                else if (sameParent && piePiece.File.Parent == _previousDirectory!.Parent)
                {
                    sameParent = false;
                    Storyboard.Children.Add(GetFadeInOpacity(piePiece, _opacityDuration));
                }
                else if (!sameParent)
                {
                    Storyboard.Children.Add(GetFadeInOpacity(piePiece, _opacityDuration));
                }
            }

            Storyboard.Begin();
        }

        /// <summary>
        /// Ends zooming out: removes and unsubscribes the fade storyboard, then raises Completed.
        /// </summary>
        private void ZoomOutOpacityOnCompleted(object? sender, EventArgs e)
        {
            Storyboard!.Remove();
            Storyboard.Completed -= ZoomOutOpacityOnCompleted;
            Storyboard = null;
            OnCompleted();
        }

        /// <summary>
        /// First phase of zooming in: fades out the ellipse, the size text and every piece except
        /// the target directory's piece and the run right after it, recording the center and last
        /// sibling pieces for the second phase.
        /// </summary>
        private void ZoomIn()
        {
            Storyboard = new Storyboard();
            Storyboard.Completed += ZoomInOpacityOnCompleted;
            Storyboard.Children.Add(GetFadeOutOpacity(_ellipse, _opacityDuration));
            Storyboard.Children.Add(GetFadeOutOpacity(_directorySize, _opacityDuration));

            for (var i = 0; i < _items.Count; i++)
            {
                if (_items[i].File.Parent == _directory.Parent)
                {
                    LastSibling = _items[i];
                }

                if (_items[i].File == _directory)
                {
                    CenterDirectory = _items[i];
                    var j = i + 1;
                    // Skips the following pieces whose File compares greater than the directory by
                    // FileViewModel's > operator, so they are not faded; the outer loop resumes at
                    // the first piece that does not.
                    for (; j < _items.Count && _items[j].File > _directory; j++) ;
                    i = j - 1;
                }
                else
                {
                    Storyboard.Children.Add(GetFadeOutOpacity(_items[i], _opacityDuration));
                }
            }

            Storyboard.Begin();
        }

        /// <summary>
        /// Second phase of zooming in: clears the chart and builds the new children's pieces, each
        /// starting inside the center piece's old wedge and growing to its new place, while the
        /// center piece fades out and turns into the PieData built for _directory.
        /// </summary>
        private void ZoomInOpacityOnCompleted(object? sender, EventArgs e)
        {
            _ellipse.Visibility = Visibility.Hidden;
            _directorySize.Visibility = Visibility.Hidden;
            _items.Clear();
            Storyboard!.Remove();
            Storyboard.Completed -= ZoomInOpacityOnCompleted;
            // Resets the base opacity, since the ellipse and text were faded to zero and must be
            // opaque when made visible again.
            _ellipse.Opacity = 1;
            _directorySize.Opacity = 1;
            Storyboard = new Storyboard();
            Storyboard.Completed += ZoomInAnimationOnComplete;
            // If the directory had no piece, the center becomes a zero-wedge placeholder at the
            // last sibling's angle and radii, or at Middle.
            CenterDirectory ??= new PiePiece(new PieData(_directory, LastSibling?.RotationAngle ?? Middle, 0, LastSibling?.Radius ?? Middle, LastSibling?.InnerRadius ?? Middle));
            var fromRotationAngle = CenterDirectory.RotationAngle / Constants.MaxDegrees;
            var fromWedgeAngle = CenterDirectory.WedgeAngle / Constants.MaxDegrees;
            // Positive when zooming deeper; e.g. one level down gives 1, so the starting positions
            // are one ring further out than the new first ring.
            var fromRow = _directory.ParentCount - _previousDirectory!.ParentCount;
            // fromPieData is the new layout and toPieData the position inside the old wedge; each
            // piece is created at the former and animated from the latter.
            foreach (var (fromPieData, toPieData) in MakePieceData(_children, fromRotationAngle, fromWedgeAngle, fromRow))
            {
                var piePiece = new PiePiece(fromPieData);
                _items.Add(piePiece);
                AttachAnimations(Storyboard, piePiece, toPieData);
            }
            // Added last so the completion handler can drop it by removing the final item.
            _items.Add(CenterDirectory);

            Storyboard.Children.Add(GetFadeOutOpacity(CenterDirectory, _animationDuration));
            AttachAnimations(Storyboard, new PieData(_directory), CenterDirectory);
            Storyboard.Begin();
        }

        /// <summary>
        /// Removes the center piece, which the second phase appended last, then shows the ellipse
        /// and size text again and raises Completed.
        /// </summary>
        private void ZoomInAnimationOnComplete(object? sender, EventArgs e)
        {
            _items.RemoveAt(_items.Count-1);
            Storyboard!.Remove();
            Storyboard.Completed -= ZoomInAnimationOnComplete;
            Storyboard = null;
            _directorySize.Foreground = _directory.Color;
            _ellipse.Visibility = Visibility.Visible;
            _directorySize.Visibility = Visibility.Visible;

            OnCompleted();
        }

        /// <summary>
        /// First phase of removing: fades out the removed file's piece with the run of pieces after
        /// it, and copies every other piece's geometry into _childrenData as the starting layout
        /// for the second phase.
        /// </summary>
        private void Remove()
        {
            Storyboard = new Storyboard();
            Storyboard.Completed += RemoveOpacityOnCompleted;
            Storyboard.Children.Add(GetFadeOutOpacity(_ellipse, _opacityDuration));
            Storyboard.Children.Add(GetFadeOutOpacity(_directorySize, _opacityDuration));

            for (var i = 0; i < _items.Count; i++)
            {
                if (_items[i].File == _file)
                {
                    Storyboard.Children.Add(GetFadeOutOpacity(_items[i], _opacityDuration));
                    var j = i + 1;
                    // The run lasts while File compares greater than the removed file; the outer
                    // loop continues at the first piece after it.
                    for (; j < _items.Count && _items[j].File > _file; j++)
                    {
                        Storyboard.Children.Add(GetFadeOutOpacity(_items[j], _opacityDuration));
                    }
                    i = j - 1;
                }
                else
                {
                    // A copy, so FindLargestExisting can later change these entries without
                    // touching the live pieces.
                    _childrenData.Add(new PieData(_items[i].File, _items[i].RotationAngle, _items[i].WedgeAngle, _items[i].Radius, _items[i].InnerRadius));
                }
            }

            Storyboard.Begin();
        }

        /// <summary>
        /// Second phase of removing: rebuilds the chart in the new layout by merging old geometry
        /// with new, animating kept pieces, growing new ones and collapsing vanished ones; with no
        /// surviving pieces it ends at once.
        /// </summary>
        private void RemoveOpacityOnCompleted(object? sender, EventArgs e)
        {
            _ellipse.Visibility = Visibility.Hidden;
            _directorySize.Visibility = Visibility.Hidden;
            _items.Clear();
            Storyboard!.Remove();
            Storyboard.Completed -= RemoveOpacityOnCompleted;
            _ellipse.Opacity = 1;
            _directorySize.Opacity = 1;
            if (_childrenData.Count> 0)
            {
                Storyboard = new Storyboard();
                Storyboard.Completed += RemoveAnimationOnComplete;
                // Item1 is the new layout; the second element, placed inside the directory's own
                // wedge at row 0, is used only by FindLargestNew as starting data, after it
                // overwrites the angles.
                var toItems = MakePieceData(_children, 0, _directory.Percent, 0).ToList();
                var i = 0;
                var j = 0;
                // Merges the old pieces (the snapshot in _childrenData) with the new layout (Item1
                // of toItems). Both lists are walked in order until both are used up, and each
                // pass advances i, j or both. Once one list ends, only the helpers' end-of-list
                // branches apply.
                while (i < _childrenData.Count || j < toItems.Count)
                {
                    var both = i < _childrenData.Count && j < toItems.Count;
                    // Same entry on both sides, or two rollups of the same parent: the new piece
                    // animates from the old geometry and both lists advance.
                    if (both && (_childrenData[i].File == toItems[j].Item1.File && toItems[j].Item1.File is not RollupViewModel ||
                        _childrenData[i].File is RollupViewModel 
                        && toItems[j].Item1.File is RollupViewModel 
                        && _childrenData[i].File.Parent == toItems[j].Item1.File.Parent))
                    {
                        var piePiece = new PiePiece(toItems[j].Item1);
                        _items.Add(piePiece);
                        AttachAnimations(Storyboard, piePiece, _childrenData[i]);
                        i++;
                        j++;
                        continue;
                    }

                    // An old rollup whose parent now shows a real child: that child grows out of
                    // the rollup's geometry, and only the new list advances so the rollup can feed
                    // further children.
                    if (both && _childrenData[i].File is RollupViewModel
                        && toItems[j].Item1.File is not RollupViewModel 
                        && _childrenData[i].File.Parent == toItems[j].Item1.File.Parent)
                    {
                        var (piePiece, data) = FindLargestNew(_childrenData, i, toItems, j);
                        _items.Add(piePiece);
                        j++;
                        AttachAnimations(Storyboard, piePiece, data);
                        continue;
                    }

                    // Otherwise an unmatched old piece collapses first if FindLargestExisting
                    // finds where to put it; if not, the next new piece is grown by
                    // FindLargestNew.
                    var (piece, fromData) = FindLargestExisting(_childrenData, i, toItems, j);
                    if (piece is null)
                    {
                        (piece, fromData) = FindLargestNew(_childrenData, i, toItems, j);
                        _items.Add(piece);
                        j++;
                    }
                    else
                    {
                        // Collapsing pieces go to a side list so they can be appended after every
                        // kept piece.
                        _addRemoveData.Add(piece);
                        i++;
                    }

                    AttachAnimations(Storyboard, piece, fromData);
                }

                // Everything added so far stays; e.g. with 5 kept pieces this is 4, and the
                // completion handler removes the indices above it.
                AddRemoveIndex = _items.Count - 1;
                foreach (var piePiece in _addRemoveData)
                {
                    _items.Add(piePiece);
                }

                Storyboard.Begin();
            }
            else
            {
                Storyboard = null;
                _ellipse.Visibility = Visibility.Visible;
                _directorySize.Visibility = Visibility.Visible;
                OnCompleted();
            }
        }

        /// <summary>
        /// Ends removing: drops the collapsed pieces above AddRemoveIndex from the end backwards,
        /// shows the ellipse and size text and raises Completed.
        /// </summary>
        private void RemoveAnimationOnComplete(object? sender, EventArgs e)
        {
            Storyboard!.Remove();
            Storyboard.Completed -= RemoveAnimationOnComplete;
            Storyboard = null;

            // Remove the animation items
            for (var i = _items.Count - 1; i > AddRemoveIndex; i--)
            {
                _items.RemoveAt(i);
            }
            _ellipse.Visibility = Visibility.Visible;
            _directorySize.Visibility = Visibility.Visible;
            OnCompleted();
        }

        /// <summary>
        /// First phase of adding: lays out the children with the new file into _childrenData and,
        /// if some piece of that layout is for the file, animates the existing pieces toward it;
        /// otherwise Completed is raised at once.
        /// </summary>
        private void Add()
        {
            var found = false;
            foreach (var pieData in MakePieceData(_children))
            {
                _childrenData.Add(pieData);
                if (pieData.File == _file)
                {
                    found = true;
                }
            }

            if (found)
            {
                _ellipse.Visibility = Visibility.Hidden;
                _directorySize.Visibility = Visibility.Hidden;
                Storyboard = new Storyboard();
                Storyboard.Completed += AddOpacityOnCompleted;
                var i = 0;
                var j = 0;
                // Walks both lists together and stops when either ends; existing pieces past that
                // point get no animation.
                while (i < _childrenData.Count && j < _items.Count)
                {
                    if (_childrenData[i].File == _items[j].File)
                    {
                        AttachAnimations(Storyboard, _childrenData[i], _items[j]);
                        i++;
                        j++;
                        continue;
                    }

                    // A new rollup covering an existing non-rollup piece of the same parent: the
                    // piece shrinks into the rollup's geometry and only the existing list
                    // advances, so several pieces can fold into one rollup.
                    if (_childrenData[i].File is RollupViewModel && _items[j].File is not RollupViewModel && _childrenData[i].File.Parent == _items[j].File.Parent)
                    {
                        AttachAnimations(Storyboard, _childrenData[i], _items[j]);
                        j++;
                        continue;
                    }

                    // When the new entry compares less than the existing piece by FileViewModel's
                    // < operator, that piece is animated to the entry's geometry and the next
                    // piece is tried; otherwise the new entry is passed over.
                    if (_childrenData[i].File < _items[j].File)
                    {
                        AttachAnimations(Storyboard, _childrenData[i], _items[j]);
                        j++;
                    }
                    else
                    {
                        i++;
                    }
                }

                Storyboard.Begin();
            }
            else
            {
                OnCompleted();
            }
        }

        /// <summary>
        /// Second phase of adding: replaces the animated pieces with fresh ones from _childrenData
        /// and fades in the ellipse, the size text, the new file's piece and the run right after
        /// it; the rest appear at once.
        /// </summary>
        private void AddOpacityOnCompleted(object? sender, EventArgs e)
        {
            _ellipse.Visibility = Visibility.Visible;
            _directorySize.Visibility = Visibility.Visible;
            _items.Clear();
            Storyboard!.Remove();
            Storyboard.Completed -= AddOpacityOnCompleted;

            Storyboard = new Storyboard();
            Storyboard.Completed += AddAnimationOnComplete;
            Storyboard.Children.Add(GetFadeInOpacity(_ellipse, _opacityDuration));
            Storyboard.Children.Add(GetFadeInOpacity(_directorySize, _opacityDuration));

            var add = false;
            foreach (var pieData in _childrenData)
            {
                var piePiece = new PiePiece(pieData);
                _items.Add(piePiece);
                if (pieData.File == _file)
                {
                    add = true;
                    Storyboard.Children.Add(GetFadeInOpacity(piePiece, _opacityDuration));
                }
                else if (add && pieData.File <= _file)
                {
                    add = false;
                }
                else if (add)
                {
                    Storyboard.Children.Add(GetFadeInOpacity(piePiece, _opacityDuration));
                }
            }

            Storyboard.Begin();
        }

        /// <summary>
        /// Ends adding: removes and unsubscribes the storyboard, then raises Completed.
        /// </summary>
        private void AddAnimationOnComplete(object? sender, EventArgs e)
        {
            Storyboard!.Remove();
            Storyboard.Completed -= AddAnimationOnComplete;
            Storyboard = null;

            OnCompleted();
        }

        private void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Animates Opacity to 0 with no From value, so the fade starts from the target's current
        /// opacity.
        /// </summary>
        private static DoubleAnimation GetFadeOutOpacity(DependencyObject piece, Duration duration)
        {
            var animation = new DoubleAnimation(0, duration);
            Storyboard.SetTarget(animation, piece);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            return animation;
        }

        /// <summary>
        /// Animates Opacity from 0 to 1, so the target turns transparent when its storyboard
        /// begins, whatever its opacity was.
        /// </summary>
        private static DoubleAnimation GetFadeInOpacity(DependencyObject piece, Duration duration)
        {
            var animation = new DoubleAnimation(0, 1, duration);
            Storyboard.SetTarget(animation, piece);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            return animation;
        }

        /// <summary>
        /// Animates the piece's four geometry properties from fromData's values to the values the
        /// piece already holds, so a piece created at its final place is drawn out of fromData; the
        /// doubles are copied here, so later changes to fromData have no effect.
        /// </summary>
        private void AttachAnimations(TimelineGroup timeline, PiePiece piece, PieData fromData)
        {
            var rotationAngleAnimation = new DoubleAnimation(fromData.RotationAngle, piece.RotationAngle, _animationDuration);
            Storyboard.SetTarget(rotationAngleAnimation, piece);
            Storyboard.SetTargetProperty(rotationAngleAnimation, new PropertyPath(PiePiece.RotationAngleProperty));
            timeline.Children.Add(rotationAngleAnimation);
            var wedgeAngleAnimation = new DoubleAnimation(fromData.WedgeAngle, piece.WedgeAngle, _animationDuration);
            Storyboard.SetTarget(wedgeAngleAnimation, piece);
            Storyboard.SetTargetProperty(wedgeAngleAnimation, new PropertyPath(PiePiece.WedgeAngleProperty));
            timeline.Children.Add(wedgeAngleAnimation);
            var radiusAnimation = new DoubleAnimation(fromData.Radius, piece.Radius, _animationDuration);
            Storyboard.SetTarget(radiusAnimation, piece);
            Storyboard.SetTargetProperty(radiusAnimation, new PropertyPath(PiePiece.RadiusProperty));
            timeline.Children.Add(radiusAnimation);
            var innerRadiusAnimation = new DoubleAnimation(fromData.InnerRadius, piece.InnerRadius, _animationDuration);
            Storyboard.SetTarget(innerRadiusAnimation, piece);
            Storyboard.SetTargetProperty(innerRadiusAnimation, new PropertyPath(PiePiece.InnerRadiusProperty));
            timeline.Children.Add(innerRadiusAnimation);
        }

        /// <summary>
        /// Mirror of the other overload: animates the piece from its current values to toData's.
        /// </summary>
        private void AttachAnimations(TimelineGroup timeline, PieData toData, PiePiece piece)
        {
            var rotationAngleAnimation = new DoubleAnimation(piece.RotationAngle, toData.RotationAngle, _animationDuration);
            Storyboard.SetTarget(rotationAngleAnimation, piece);
            Storyboard.SetTargetProperty(rotationAngleAnimation, new PropertyPath(PiePiece.RotationAngleProperty));
            timeline.Children.Add(rotationAngleAnimation);
            var wedgeAngleAnimation = new DoubleAnimation(piece.WedgeAngle, toData.WedgeAngle, _animationDuration);
            Storyboard.SetTarget(wedgeAngleAnimation, piece);
            Storyboard.SetTargetProperty(wedgeAngleAnimation, new PropertyPath(PiePiece.WedgeAngleProperty));
            timeline.Children.Add(wedgeAngleAnimation);
            var radiusAnimation = new DoubleAnimation(piece.Radius, toData.Radius, _animationDuration);
            Storyboard.SetTarget(radiusAnimation, piece);
            Storyboard.SetTargetProperty(radiusAnimation, new PropertyPath(PiePiece.RadiusProperty));
            timeline.Children.Add(radiusAnimation);
            var innerRadiusAnimation = new DoubleAnimation(piece.InnerRadius, toData.InnerRadius, _animationDuration);
            Storyboard.SetTarget(innerRadiusAnimation, piece);
            Storyboard.SetTargetProperty(innerRadiusAnimation, new PropertyPath(PiePiece.InnerRadiusProperty));
            timeline.Children.Add(innerRadiusAnimation);
        }

        /// <summary>
        /// Lays out the top ring and, through the nested overload, the rings below it depth first:
        /// each directory's piece is followed by its descendants' pieces before its next sibling.
        /// </summary>
        public static IEnumerable<PieData> MakePieceData(IEnumerable<FileViewModel> children)
        {
            var offset = 0.0;
            foreach (var child in children)
            {
                // Children below Constants.MinDegreeToDisplay are skipped and take no space, so the
                // next child starts where they would have been.
                if (child.GetAngle(1.0) >= Constants.MinDegreeToDisplay)
                {
                    yield return new PieData(child, offset * Constants.MaxDegrees);
                    if (child is DirectoryViewModel d)
                    {
                        foreach (var pieData in MakePieceData(d, offset, d.Percent, 1))
                        {
                            yield return pieData;
                        }
                    }

                    // Offsets are fractions of the circle; e.g. visible children of Percent 0.25
                    // and 0.75 start at 0 and at 0.25 × MaxDegrees.
                    offset += child.Percent;
                }
            }
        }

        /// <summary>
        /// Lays out a directory's children in the ring given by row, inside a wedge that starts at
        /// parentOffset and spans parentPercent of the circle, recursing while rows remain.
        /// </summary>
        private static IEnumerable<PieData> MakePieceData(DirectoryViewModel parent, double parentOffset, double parentPercent, int row)
        {
            var offset = parentOffset;
            int children = 0;
            foreach (var child in RollupViewModel.GetChildren(parent, parentPercent))
            {
                var angle = child.GetAngle(parentPercent);
                if (angle >= Constants.MinDegreeToDisplay)
                {
                    // A rollup is skipped while no other child of this parent has been laid out;
                    // skipped entries take no space.
                    if (children != 0 || child is not RollupViewModel)
                    {
                        yield return new(child, offset, angle, row);
                        children++;
                        // Only rows below Constants.MaxRows are laid out, so directories in the last
                        // row are not expanded.
                        if (row + 1 < Constants.MaxRows)
                        {
                            if (child is DirectoryViewModel d)
                            {
                                foreach (var pieData in MakePieceData(d, offset, parentPercent * d.Percent, row + 1))
                                {
                                    yield return pieData;
                                }
                            }
                        }
                        // Advances by the child's share of the whole circle; e.g. Percent 0.4
                        // inside a parent spanning 0.5 moves the offset by 0.2.
                        offset += child.Percent * parentPercent;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the same pieces in the same order as the single-layout overload, pairing each with
        /// a second layout of the same children inside a wedge at originalParentOffset spanning
        /// originalParentPercent, starting at ring originalRow.
        /// </summary>
        private static IEnumerable<(PieData, PieData)> MakePieceData(IEnumerable<FileViewModel> children, double originalParentOffset, double originalParentPercent, int originalRow)
        {
            var offset = 0.0;
            var originalOffset = originalParentOffset;
            foreach (var child in children)
            {
                if (child.GetAngle(1.0) >= Constants.MinDegreeToDisplay)
                {
                    // Which pieces appear is decided by the first layout's angle only, so both
                    // layouts hold the same entries even where a piece is narrower than the
                    // minimum in the second.
                    yield return (new PieData(child, offset * Constants.MaxDegrees), new PieData(child, originalOffset, child.GetAngle(originalParentPercent), originalRow));
                    if (child is DirectoryViewModel d)
                    {
                        foreach (var item in MakePieceData(d, offset, d.Percent, 1, originalOffset, originalParentPercent * d.Percent, originalRow + 1))
                        {
                            yield return item;
                        }
                    }

                    offset += child.Percent;
                    // Both offsets advance for the same child; e.g. Percent 0.5 in a second wedge
                    // of 0.2 moves originalOffset by 0.1 while offset moves by 0.5.
                    originalOffset += child.Percent * originalParentPercent;
                }
            }
        }

        /// <summary>
        /// Nested counterpart: lays out a directory's children in both layouts with rows and shares
        /// scaled separately; recursion stops on the first layout's row limit, whatever originalRow
        /// has reached.
        /// </summary>
        private static IEnumerable<(PieData, PieData)> MakePieceData(DirectoryViewModel parent, double parentOffset, double parentPercent, int row, double originalParentOffset, double originalParentPercent, int originalRow)
        {
            var offset = parentOffset;
            var originalOffset = originalParentOffset;
            int children = 0;
            foreach (var child in RollupViewModel.GetChildren(parent, parentPercent))
            {
                var angle = child.GetAngle(parentPercent);
                if (angle >= Constants.MinDegreeToDisplay)
                {
                    if (children != 0 || child is not RollupViewModel)
                    {
                        yield return (new(child, offset, angle, row), new(child, originalOffset, child.GetAngle(originalParentPercent), originalRow));
                        children++;
                        if (row + 1 < Constants.MaxRows)
                        {
                            if (child is DirectoryViewModel d)
                            {
                                foreach (var item in MakePieceData(d, offset, parentPercent * d.Percent, row + 1, originalOffset, originalParentPercent * d.Percent, originalRow + 1))
                                {
                                    yield return item;
                                }
                            }
                        }

                        offset += child.Percent * parentPercent;
                        originalOffset += child.Percent * originalParentPercent;
                    }
                }
            }
        }

        /// <summary>
        /// Decides how old piece i vanishes: returns (null, null) when the old list is used up,
        /// when the piece reappears further on in the new list, or when no rule applies; otherwise
        /// it moves the old entry in place to a zero wedge at a chosen angle and returns a piece
        /// built from it, plus a copy of its former geometry to animate from.
        /// </summary>
        private static (PiePiece? piePiece, PieData? pieData) FindLargestExisting(IReadOnlyList<PieData> originalData, int i, IReadOnlyList<(PieData, PieData)> updatedData, int j)
        {
            if (i == originalData.Count)
            {
                return (null, null);
            }

            // No new pieces remain, so it collapses at the end of the last new piece; this reads
            // updatedData[j - 1] and needs j above zero.
            if (j == updatedData.Count)
            {
                var data = new PieData(originalData[i].File, originalData[i].RotationAngle, originalData[i].WedgeAngle, originalData[i].Radius, originalData[i].InnerRadius);
                originalData[i].RotationAngle = updatedData[j - 1].Item1.RotationAngle + updatedData[j - 1].Item1.WedgeAngle;
                originalData[i].WedgeAngle = 0;
                return (new PiePiece(originalData[i]), data);
            }

            // Scans forward through new pieces, stopping once the old piece's parent compares
            // greater than the new piece's parent.
            for (var k = j; k < updatedData.Count; k++)
            {
                if (originalData[i].File == updatedData[k].Item1.File)
                {
                    return (null, null);
                }
                // A non-rollup old piece whose parent still has a new child collapses at the end
                // of the nearest new sibling before position j, or at rotation 0 if there is none.
                if (originalData[i].File is not RollupViewModel && originalData[i].File.Parent == updatedData[k].Item1.File.Parent)
                {
                    var data = new PieData(originalData[i].File, originalData[i].RotationAngle, originalData[i].WedgeAngle, originalData[i].Radius, originalData[i].InnerRadius);
                    originalData[i].RotationAngle = 0;
                    originalData[i].WedgeAngle = 0;
                    j--;
                    for (; j >= 0; j--)
                    {
                        if (originalData[i].File.Parent == updatedData[j].Item1.File.Parent)
                        {
                            originalData[i].RotationAngle = updatedData[j].Item1.RotationAngle + updatedData[j].Item1.WedgeAngle;
                            break;
                        }
                    }

                    return (new PiePiece(originalData[i]), data);
                }

                if (originalData[i].File.Parent > updatedData[k].Item1.File.Parent)
                {
                    break;
                }
            }

            // Searches back from j for a new piece with the same parent and collapses at its end,
            // giving up once the new piece's parent compares greater than or equal to the old
            // one's.
            for (; j >= 0; j--)
            {
                if (originalData[i].File.Parent == updatedData[j].Item1.File.Parent)
                {
                    var data = new PieData(originalData[i].File, originalData[i].RotationAngle, originalData[i].WedgeAngle, originalData[i].Radius, originalData[i].InnerRadius);
                    originalData[i].RotationAngle = updatedData[j].Item1.RotationAngle + updatedData[j].Item1.WedgeAngle;
                    originalData[i].WedgeAngle = 0;
                    return (new PiePiece(originalData[i]), data);
                }

                if (originalData[i].File.Parent <= updatedData[j].Item1.File.Parent)
                {
                    break;
                }
            }

            // Last rule: an old piece that IsDescendant of the preceding old entry collapses at
            // that entry's rotation angle, which an earlier call may already have changed in
            // place.
            if (i > 0 && originalData[i].File.IsDescendant(originalData[i - 1].File))
            {
                var data = new PieData(originalData[i].File, originalData[i].RotationAngle, originalData[i].WedgeAngle, originalData[i].Radius, originalData[i].InnerRadius);
                originalData[i].RotationAngle = originalData[i - 1].RotationAngle;
                originalData[i].WedgeAngle = 0;
                return (new PiePiece(originalData[i]), data);
            }
            return (null, null);
        }

        /// <summary>
        /// Decides where new piece j grows from: returns a piece at its new layout with the data to
        /// animate from, or (null, null) when no new pieces remain or no rule applies. When it
        /// borrows a neighbour's angles, it overwrites rotation and wedge in the tuple's second
        /// entry and keeps that entry's radii.
        /// </summary>
        private static (PiePiece? piePiece, PieData? pieData) FindLargestNew(IReadOnlyList<PieData> originalData, int i, IReadOnlyList<(PieData, PieData)> updatedData, int j)
        {
            if (j == updatedData.Count)
            {
                return (null, null);
            }

            // Old pieces are used up, so it grows from the last old entry's angles; this needs i
            // above zero.
            if (i == originalData.Count)
            {
                var (fromData, toData) = updatedData[j];
                toData.RotationAngle = originalData[i - 1].RotationAngle;
                toData.WedgeAngle = originalData[i - 1].WedgeAngle;
                return (new PiePiece(fromData), toData);
            }

            // Same parent as old entry i: grows from that entry's full geometry, radii included.
            if (updatedData[j].Item1.File.Parent == originalData[i].File.Parent)
            {
                return (new PiePiece(updatedData[j].Item1), originalData[i]);
            }

            // Compares greater than an old rollup: grows from the rollup's angles.
            if (updatedData[j].Item1.File > originalData[i].File && originalData[i].File is RollupViewModel)
            {
                var (fromData, toData) = updatedData[j];
                toData.RotationAngle = originalData[i].RotationAngle;
                toData.WedgeAngle = originalData[i].WedgeAngle;
                return (new PiePiece(fromData), toData);
            }

            // Compares greater than old entry i: grows from the previous old entry's angles, which
            // needs i above zero.
            if (updatedData[j].Item1.File > originalData[i].File)
            {
                var (fromData, toData) = updatedData[j];
                toData.RotationAngle = originalData[i - 1].RotationAngle;
                toData.WedgeAngle = originalData[i - 1].WedgeAngle;
                return (new PiePiece(fromData), toData);
            }

            return (null, null);
        }
    }
}

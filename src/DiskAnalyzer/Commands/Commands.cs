/*
 * Declares the app's routed commands and three mouse-gesture ICommand classes that also host
 * attached properties. Setting MouseDownCommand, MouseOverCommand or MouseUpCommand on a UIElement
 * hooks the matching routed mouse event on it. When that event fires, a static handler reads
 * whatever command is attached at that moment and executes it with the element, or with an
 * element-and-state pair for mouse over. The static instances in Commands wrap private methods
 * that re-raise static MouseOver, MouseUp and MouseDown events, so subscribers hear from every
 * element those instances are attached to.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DiskAnalyzer.Extensions;

namespace DiskAnalyzer.Commands;

public static class Commands
{
    public static readonly RoutedCommand View = new(nameof(View), typeof(Commands));
    public static readonly RoutedCommand Scan = new(nameof(Scan), typeof(Commands));
    public static readonly RoutedCommand Rescan = new(nameof(Rescan), typeof(Commands));
    public static readonly RoutedCommand Delete = new(nameof(Delete), typeof(Commands));
    public static readonly RoutedCommand Restore = new(nameof(Restore), typeof(Commands));
    public static readonly RoutedCommand Expand = new(nameof(Expand), typeof(Commands));
    public static readonly RoutedCommand Open = new(nameof(Open), typeof(Commands));
    public static readonly RoutedCommand PowerShell = new(nameof(PowerShell), typeof(Commands));
    public static readonly RoutedCommand Properties = new(nameof(Properties), typeof(Commands));
    public static readonly RoutedCommand ForgetScanResults = new(nameof(ForgetScanResults), typeof(Commands));
    public static readonly RoutedCommand Star = new(nameof(Star), typeof(Commands));

    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check and does nothing
    /// harmful when nobody has subscribed.
    /// </summary>
    public static event EventHandler<bool> MouseOver = delegate { };
    public static event EventHandler MouseUp = delegate { };
    public static event EventHandler MouseDown = delegate { };

    /// <summary>
    /// Called through MouseOverCommandProperty's Execute path; sender is the element the mouse
    /// entered or left.
    /// </summary>
    private static void OnMouseOver(UIElement sender, bool isMouseOver)
    {
        MouseOver(sender, isMouseOver);
    }

    private static void OnMouseUp(UIElement sender)
    {
        MouseUp(sender, EventArgs.Empty);
    }

    private static void OnMouseDown(UIElement sender)
    {
        MouseDown(sender, EventArgs.Empty);
    }

    /// <summary>
    /// These instances pass the private raisers as their actions, so attaching one to an element
    /// forwards that element's mouse events to the static events above.
    /// </summary>
    public static readonly MouseOverCommand MouseOverCommand = new(OnMouseOver);

    public static readonly MouseUpCommand MouseUpCommand = new(OnMouseUp);

    public static readonly MouseDownCommand MouseDownCommand = new(OnMouseDown);
}

/// <summary>
/// The primary-constructor action receives the element that got the left button press.
/// </summary>
public class MouseDownCommand(Action<UIElement> action) : ICommand
{
    /// <summary>
    /// Handlers are accepted and dropped; with CanExecute always true there is never a change to
    /// announce.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
        add { }
        remove { }
    }

    /// <summary>
    /// ExecuteCommand passes the element itself; a parameter of another type throws
    /// InvalidCastException here.
    /// </summary>
    public void Execute(object parameter)
    {
        action((UIElement)parameter);
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    /// <summary>
    /// The old handler is removed before the new one is added, so switching from one command to
    /// another leaves exactly one registration, and setting null unhooks the element. The command
    /// itself is not captured; it is read again when the event fires.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is UIElement element)
        {
            if (args.OldValue is not null)
            {
                element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, (RoutedEventHandler)MouseDown);
            }

            if (args.NewValue is not null)
            {
                element.AddHandler(UIElement.MouseLeftButtonDownEvent, (RoutedEventHandler)MouseDown);
            }
        }
    }

    private static void ExecuteCommand(object sender)
    {
        if (sender is UIElement element)
        {
            // Reading the attached value at event time means a command swapped in later is used
            // without rehooking; CanExecute receives the sender, Execute the element.
            if (element.GetValue(MouseDownCommandProperty) is ICommand command && command.CanExecute(sender))
            {
                command.Execute(element);
            }
        }
    }

    private static void MouseDown(object sender, RoutedEventArgs e)
    {
        ExecuteCommand(sender);
    }

    /// <summary>
    /// Defaults to null, so an element has no mouse hook until a command is set.
    /// </summary>
    public static readonly DependencyProperty MouseDownCommandProperty = DependencyProperty.RegisterAttached(
        "MouseDownCommand",
        typeof(ICommand),
        typeof(MouseDownCommand),
        new PropertyMetadata(null, PropertyChangedCallback));

    public static void SetMouseDownCommand(DependencyObject o, ICommand value) => o.SetValue(MouseDownCommandProperty, value);
    public static ICommand GetMouseDownCommand(DependencyObject o) => o.GetValue(MouseDownCommandProperty) as ICommand;
}

public class MouseOverCommand(Action<UIElement, bool> action) : ICommand
{
    public event EventHandler CanExecuteChanged
    {
        add { }
        remove { }
    }

    public void Execute(object parameter)
    {
        // A null parameter gives a null sender and false; any type other than MouseOverCommandArgs
        // throws on the cast.
        var args = (MouseOverCommandArgs)parameter;
        action(args?.Sender, args?.IsMouseOver ?? false);
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    /// <summary>
    /// Bundles the element and its enter/leave state because ICommand.Execute takes a single
    /// parameter.
    /// </summary>
    private class MouseOverCommandArgs(UIElement sender, bool isMouseOver)
    {
        public UIElement Sender { get; } = sender;
        public bool IsMouseOver { get; } = isMouseOver;
    }

    /// <summary>
    /// Enter and leave are hooked and unhooked together, so an attached command sees both
    /// transitions.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is UIElement element)
        {
            if (args.OldValue is not null)
            {
                element.RemoveHandler(UIElement.MouseLeaveEvent, (RoutedEventHandler)MouseLeave);
                element.RemoveHandler(UIElement.MouseEnterEvent, (RoutedEventHandler)MouseEnter);
            }

            if (args.NewValue is not null)
            {
                element.AddHandler(UIElement.MouseLeaveEvent, (RoutedEventHandler)MouseLeave);
                element.AddHandler(UIElement.MouseEnterEvent, (RoutedEventHandler)MouseEnter);
            }
        }
    }

    private static void ExecuteCommand(object sender, bool isMouseOver)
    {
        if (sender is UIElement element)
        {
            // CanExecute gets the boxed bool, while Execute gets the element-and-state pair.
            if (element.GetValue(MouseOverCommandProperty) is ICommand command && command.CanExecute(isMouseOver))
            {
                command.Execute(new MouseOverCommandArgs(element, isMouseOver));
            }
        }
    }

    /// <summary>
    /// Enter maps to true and leave to false; ExecuteCommand does the lookup and dispatch for both.
    /// </summary>
    private static void MouseEnter(object sender, RoutedEventArgs e)
    {
        ExecuteCommand(sender, true);
    }

    private static void MouseLeave(object sender, RoutedEventArgs e)
    {
        ExecuteCommand(sender, false);
    }

    public static readonly DependencyProperty MouseOverCommandProperty = DependencyProperty.RegisterAttached(
        "MouseOverCommand",
        typeof(ICommand),
        typeof(MouseOverCommand),
        new PropertyMetadata(null, PropertyChangedCallback));

    public static void SetMouseOverCommand(DependencyObject o, ICommand value) => o.SetValue(MouseOverCommandProperty, value);
    public static ICommand GetMouseOverCommand(DependencyObject o) => o.GetValue(MouseOverCommandProperty) as ICommand;
}

/// <summary>
/// Same pattern as MouseDownCommand, but hooked to the left button release.
/// </summary>
public class MouseUpCommand(Action<UIElement> action) : ICommand
{
    public event EventHandler CanExecuteChanged
    {
        add { }
        remove { }
    }

    public void Execute(object parameter)
    {
        action((UIElement)parameter);
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
        if (dependencyObject is UIElement element)
        {
            if (args.OldValue is not null)
            {
                element.RemoveHandler(UIElement.MouseLeftButtonUpEvent, (RoutedEventHandler)MouseUp);
            }

            if (args.NewValue is not null)
            {
                element.AddHandler(UIElement.MouseLeftButtonUpEvent, (RoutedEventHandler)MouseUp);
            }
        }
    }

    private static void ExecuteCommand(object sender)
    {
        if (sender is UIElement element)
        {
            // Same lookup as on press: the command attached at event time is used, and the element
            // is passed to Execute.
            if (element.GetValue(MouseUpCommandProperty) is ICommand command && command.CanExecute(sender))
            {
                command.Execute(element);
            }
        }
    }

    private static void MouseUp(object sender, RoutedEventArgs e)
    {
        ExecuteCommand(sender);
    }

    public static readonly DependencyProperty MouseUpCommandProperty = DependencyProperty.RegisterAttached(
        "MouseUpCommand",
        typeof(ICommand),
        typeof(MouseUpCommand),
        new PropertyMetadata(null, PropertyChangedCallback));

    public static void SetMouseUpCommand(DependencyObject o, ICommand value) => o.SetValue(MouseUpCommandProperty, value);
    public static ICommand GetMouseUpCommand(DependencyObject o) => o.GetValue(MouseUpCommandProperty) as ICommand;
}

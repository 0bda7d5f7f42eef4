using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DiskAnalyzer.Controls;
using DiskAnalyzer.Models;

namespace DiskAnalyzer;

/// <summary>
/// Lists the ready drives; a scan, or folders and files dropped on the window, open in a
/// DirectoryScanResultView over the list.
/// </summary>
public partial class MainWindow : Window
{
    private const uint ShopFilePath = 2;

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern bool SHObjectProperties(IntPtr hwnd, uint shopObjectType, string objectName, string? propertyPage);

    public MainWindow()
    {
        InitializeComponent();
        Drives.ItemsSource = DriveInfo.GetDrives().Where(info => info.IsReady).Select(info => new Drive(info)).ToList();
    }

    private async Task ScanAndShow(Drive drive, string text, Func<ScanResult> scan)
    {
        ModalSpinner.Show(text);
        drive.ScanResult = await Task.Run(scan);
        ModalSpinner.Hide();
        CommandManager.InvalidateRequerySuggested();
        ShowScanResult(drive);
    }

    private void ShowScanResult(Drive drive)
    {
        Drives.Visibility = Visibility.Collapsed;
        Grid.Children.Add(new DirectoryScanResultView(drive, drive.ScanResult));
    }

    public void DirectoryScanResultView_OnPop()
    {
        Drives.Visibility = Visibility.Visible;
    }

    private async void Scan_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        var drive = (Drive)e.Parameter;
        await ScanAndShow(drive, "Scanning " + drive.Name + "...", () => Scanner.Scan(drive));
    }

    private void HasScanResult_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = e.Parameter is Drive { ScanResult: not null };
    }

    private void View_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        ShowScanResult((Drive)e.Parameter);
    }

    private void ForgetScanResults_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        ((Drive)e.Parameter).ScanResult = null!;
    }

    private async void MainWindow_OnDrop(object sender, DragEventArgs e)
    {
        if (e.Data.GetData(DataFormats.FileDrop) is not string[] paths)
        {
            // An item of a scan result let go here was dropped nowhere: None has its drag put it back.
            e.Effects = DragDropEffects.None;
            return;
        }

        if (paths.Length == 1 && System.IO.Directory.Exists(paths[0]))
        {
            var drive = new DirectoryDrive(paths[0]);
            await ScanAndShow(drive, "Scanning " + drive.Name + "...", () => Scanner.Scan(drive));
        }
        else
        {
            await ScanAndShow(new DirectoryDrive(), "Scanning dropped items...", () => Scanner.Scan(paths));
        }
    }

    /// <summary>
    /// The item whose context menu ran the command. A rollup groups several items and has no path
    /// of its own, so it gives null.
    /// </summary>
    private static FileViewModel? GetFile(ExecutedRoutedEventArgs e) => ((ContextMenu)e.Parameter).PlacementTarget switch
    {
        PiePiece piece => piece.File,
        FrameworkElement { DataContext: FileViewModel model } => model,
        _ => null
    } is { } file and not RollupViewModel ? file : null;

    private void Open_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (GetFile(e)?.GetPath() is { } path)
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
    }

    private void PowerShell_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        var file = GetFile(e);
        if (file?.GetPath() is not { } path)
            return;

        var folder = file is DirectoryViewModel ? path : System.IO.Path.GetDirectoryName(path);
        Process.Start(new ProcessStartInfo("powershell.exe") { WorkingDirectory = folder, UseShellExecute = true });
    }

    private void Properties_OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (GetFile(e)?.GetPath() is { } path)
            SHObjectProperties(IntPtr.Zero, ShopFilePath, path, null);
    }
}

using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DiskAnalyzer.Extensions;
using DiskAnalyzer.Models;

namespace DiskAnalyzer.Controls;

/// <summary>
/// The items of the current folder as rows, under a row that goes up a level.
/// </summary>
public partial class DirectoryList : UserControl
{
    private DirectoryViewModel? _directory;
    private ObservableCollection<FileViewModel> _items = [];

    public DirectoryList()
    {
        InitializeComponent();
        UpBorder.DataContext = this;
    }

    public void SetCurrentDirectory(DirectoryViewModel directory, ObservableCollection<FileViewModel> rollup)
    {
        _directory = directory;
        _items = rollup;
        Items.ItemsSource = rollup;
        DirectoryName.Text = "\u2191 " + directory.Name;
        Preview(null);
    }

    /// <summary>
    /// Puts the items of the rollup in its place.
    /// </summary>
    public void ExpandRollup()
    {
        if (_items.OfType<RollupViewModel>().FirstOrDefault() is not { } rollup)
            return;

        var index = _items.IndexOf(rollup);
        _items.RemoveAt(index);
        foreach (var child in rollup.Children)
        {
            _items.Insert(index++, child);
        }
    }

    /// <summary>
    /// Shows the item under the mouse in the chart above the rows, or nothing for null.
    /// </summary>
    public void Preview(FileViewModel? file)
    {
        PreviewItem.Content = file;
        PreviewItem.Visibility = file is null ? Visibility.Collapsed : Visibility.Visible;
    }

    public void Remove(FileViewModel file)
    {
        _items.Remove(file);
        SizesChanged();
    }

    /// <summary>
    /// Returns whether the file belongs in the folder shown, as a row or below one.
    /// </summary>
    public bool Add(FileViewModel file)
    {
        SizesChanged();
        if (file.Parent == _directory)
        {
            _items.AddBySize(file);
            return true;
        }

        return file.IsDescendant(_directory!);
    }

    private void SizesChanged()
    {
        foreach (var item in _items)
        {
            item.SizeChanged();
        }
    }
}

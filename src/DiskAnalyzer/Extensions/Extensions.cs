using System.Collections.ObjectModel;
using System.ComponentModel;
using DiskAnalyzer.Models;
using FileAttributes = DiskAnalyzer.Models.FileAttributes;

namespace DiskAnalyzer.Extensions;

public static class Extensions
{
    public static bool EndsInDirectorySeparator(this string path) => Path.EndsInDirectorySeparator(path);

    public static string? GetFileDeletionErrorMessage(this FileAttributes attributes) => (attributes & Models.File.DeletionErrors) switch
    {
        FileAttributes.UnauthorizedAccessException => "Access is denied.",
        FileAttributes.PathTooLongException => "The path is too long.",
        FileAttributes.DirectoryNotFoundException => "The folder was not found.",
        FileAttributes.IOException => "The item is in use or could not be removed.",
        FileAttributes.NotSupportedException => "The path is not supported.",
        FileAttributes.SecurityException => "Permission is missing.",
        FileAttributes.UnknownError => "The item could not be deleted.",
        _ => null
    };

    public static string GetErrorMessage(this int win32Error) => new Win32Exception(win32Error).Message;

    /// <summary>
    /// Inserts the model after every item at least as large, keeping the largest first.
    /// </summary>
    public static void AddBySize(this ObservableCollection<FileViewModel> collection, FileViewModel model)
    {
        var index = 0;
        while (index < collection.Count && collection[index].OriginalSize >= model.OriginalSize)
            index++;

        collection.Insert(index, model);
    }
}

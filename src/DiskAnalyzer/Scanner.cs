/*
 * Builds an in-memory tree of file and directory sizes by walking directories through the Win32
 * find and file-information APIs. Each public Scan wraps one root in a ScanResult. The root is a
 * drive, a single directory, or the paths dropped in, gathered under one synthetic root. The
 * private recursive Scan lists one directory, totals its file sizes, recurses into subdirectories
 * and sorts the children. Only the top level hands its subdirectories to parallel tasks. Failures
 * are kept in the tree as Win32 error codes, not thrown.
 */
using DiskAnalyzer.Models;
using System.Runtime.InteropServices;
using Directory = DiskAnalyzer.Models.Directory;

namespace DiskAnalyzer;

public static class Scanner
{
    /// <summary>
    /// INVALID_FILE_ATTRIBUTES is all bits set, which reads as -1 once the result is marshalled
    /// into an int.
    /// </summary>
    const int InvalidFileAttributes = -1;
    /// <summary>
    /// INVALID_HANDLE_VALUE, the failure result of both CreateFileW and FindFirstFileW.
    /// </summary>
    static readonly IntPtr InvalidHandleValue = new IntPtr(-1);
    /// <summary>
    /// A listing reports these entries for the directory itself and its parent, so the scan skips
    /// them to avoid recursing into itself.
    /// </summary>
    const string Dot = ".";
    const string DoubleDot = "..";

    /// <summary>
    /// Mirrors the Win32 record filled by GetFileInformationByHandle, so field order and sizes must
    /// stay as they are for marshalling to line up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    struct BY_HANDLE_FILE_INFORMATION
    {
        public Models.FileAttributes dwFileAttributes;
        internal System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
        internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
        internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
        public uint dwVolumeSerialNumber;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint nNumberOfLinks;
        public uint nFileIndexHigh;
        public uint nFileIndexLow;
    }

    /// <summary>
    /// Mirrors the Win32 find record. The name buffers are fixed inline Unicode arrays of 260 and
    /// 14 characters, and ByValTStr turns them into strings ending at the first null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct WIN32_FIND_DATAW
    {
        public Models.FileAttributes dwFileAttributes;
        internal System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
        internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
        internal System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string cAlternateFileName;
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern int GetFileAttributesW([MarshalAs(UnmanagedType.LPWStr)] string filename);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern IntPtr CreateFileW([MarshalAs(UnmanagedType.LPWStr)] string filename, [MarshalAs(UnmanagedType.U4)] FileAccess access, [MarshalAs(UnmanagedType.U4)] FileShare share, IntPtr securityAttributes, [MarshalAs(UnmanagedType.U4)] FileMode creationDisposition, [MarshalAs(UnmanagedType.U4)] Models.FileAttributes flagsAndAttributes, IntPtr templateFile);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern bool GetFileInformationByHandle(IntPtr hFindFile, out BY_HANDLE_FILE_INFORMATION lpFileInformation);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern IntPtr FindFirstFileW([MarshalAs(UnmanagedType.LPWStr)] string filename, out WIN32_FIND_DATAW lpFindFileData);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATAW lpFindFileData);

    [DllImport("kernel32.dll")]
    static extern bool FindClose(IntPtr hFindFile);

    [DllImport("kernel32.dll")]
    static extern bool CloseHandle(IntPtr hFindFile);

    /// <summary>
    /// A drive root is scanned with no attributes of its own and with its subdirectories in
    /// parallel.
    /// </summary>
    public static ScanResult Scan(Drive drive)
    {
        return new ScanResult(Scan(drive.Path, drive.Name, Models.FileAttributes.None, true));
    }

    public static ScanResult Scan(DirectoryDrive drive)
    {
        // Attributes are read first so that an unreadable directory becomes an error node. The
        // last error is fetched right after the failing call, before another call can overwrite
        // it.
        int attributes = GetFileAttributesW(drive.Path);
        return new ScanResult((attributes == InvalidFileAttributes) ? new Directory(drive.Path, drive.Name, Marshal.GetLastWin32Error()) : Scan(drive.Path, drive.Name, (Models.FileAttributes)attributes, true));
    }

    /// <summary>
    /// Each dropped path becomes one child of a synthetic root. Only entries whose size was
    /// measured add to the root's total.
    /// </summary>
    public static ScanResult Scan(string[] filePaths)
    {
        Models.File[] files = new Models.File[filePaths.Length];
        long size = 0L;
        for (int i = 0; i < filePaths.Length; i++)
        {
            string path = filePaths[i];
            string name = System.IO.Path.GetFileName(path);
            // The trailing backslash lets the directory scan append "*" straight onto the path. A
            // file's path can't end in one, so attributes are read from the path as dropped.
            string canonicalPath = path + @"\";
            int attributes = GetFileAttributesW(path);
            if (attributes == InvalidFileAttributes)
            {
                int win32Error = Marshal.GetLastWin32Error();
                // When attributes can't be read, the entry is still typed as a directory if .NET
                // sees one, and it keeps the error code either way.
                files[i] = System.IO.Directory.Exists(canonicalPath) ? new Directory(canonicalPath, name, win32Error) : new Models.File(name, win32Error);
            }
            else
            {
                Models.FileAttributes fileAttributes = (Models.FileAttributes)attributes;
                if (fileAttributes.HasFlag(Models.FileAttributes.Directory))
                {
                    // A dropped directory gets its own top-level scan, with its subdirectories run
                    // in parallel.
                    Directory directory = Scan(canonicalPath, name, fileAttributes, true);
                    size += directory.Size;
                    files[i] = directory;
                }
                else
                {
                    long fileSize;
                    // The file is opened only to read its size. The share mode lets other
                    // processes keep reading and writing it meanwhile.
                    IntPtr fileHandle = CreateFileW(path, FileAccess.Read, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, Models.FileAttributes.None, IntPtr.Zero);
                    if (fileHandle == InvalidHandleValue)
                    {
                        // A negative size carries the Win32 error code; for example, error 5
                        // becomes -5. Such sizes are not added to the total.
                        fileSize = -Marshal.GetLastWin32Error();
                    }
                    else
                    {
                        if (GetFileInformationByHandle(fileHandle, out BY_HANDLE_FILE_INFORMATION info))
                        {
                            // The high and low halves combine into a 64-bit size: high 1 and low 5
                            // give 4,294,967,301 bytes.
                            fileSize = info.nFileSizeHigh;
                            fileSize <<= 32;
                            fileSize += info.nFileSizeLow;
                            size += fileSize;
                        }
                        else
                        {
                            fileSize = -Marshal.GetLastWin32Error();
                        }
                        CloseHandle(fileHandle);
                    }
                    files[i] = new Models.File(name, fileSize, fileAttributes);
                }
            }
        }

        // Children are ordered by the element type's own comparison, as in the directory scan.
        Array.Sort(files);

        return new ScanResult(new Directory("Dropped Items", size, files));
    }

    /// <summary>
    /// The path must end with a backslash, because '*' is appended directly to list its contents.
    /// </summary>
    private static Directory Scan(string path, string name, Models.FileAttributes attributes, bool runParallel)
    {
        WIN32_FIND_DATAW findFileData;
        IntPtr directoryHandle = FindFirstFileW(path + '*', out findFileData);
        if (directoryHandle == InvalidHandleValue)
        {
            int win32Error = Marshal.GetLastWin32Error();
            // A directory that can't be listed becomes an error node with no children and is still
            // returned to the caller.
            return new Directory(path, name, win32Error);
        }

        var files = new List<Models.File>();
        long size = 0;
        List<Task<Directory>> tasks = [];

        do
        {
            // Reparse points such as junctions and symbolic links are skipped, so their targets
            // are neither followed nor counted.
            if (findFileData.cFileName == Dot || findFileData.cFileName == DoubleDot || findFileData.dwFileAttributes.HasFlag(Models.FileAttributes.ReparsePoint))
                continue;

            if (findFileData.dwFileAttributes.HasFlag(Models.FileAttributes.Directory))
            {
                string fullPath = path + findFileData.cFileName + @"\";
                if (runParallel)
                {
                    // The name and attributes are copied to locals because findFileData is
                    // overwritten by the next FindNextFile before the task runs.
                    string namePart = findFileData.cFileName;
                    Models.FileAttributes attribute = findFileData.dwFileAttributes;
                    // Child scans pass false, so only this directory's immediate subdirectories
                    // run as tasks. Recursion below each one stays on that task's thread.
                    tasks.Add(Task.Run(() => Scan(fullPath, namePart, attribute, false)));
                }
                else
                {
                    Directory directory = Scan(fullPath, findFileData.cFileName, findFileData.dwFileAttributes, false);
                    size += directory.Size;
                    files.Add(directory);
                }
            }
            else
            {
                // The size comes from the listing itself, without opening the file.
                long fileSize = findFileData.nFileSizeHigh;
                fileSize <<= 32;
                fileSize += findFileData.nFileSizeLow;

                size += fileSize;
                files.Add(new Models.File(findFileData.cFileName, fileSize, findFileData.dwFileAttributes));
            }
        } while (FindNextFile(directoryHandle, out findFileData));

        // Reading each Result blocks until every subdirectory scan has finished. Their nodes are
        // appended after the files and reordered by the sort below.
        if (runParallel)
        {
            foreach (var task in tasks)
            {
                Directory directory = task.Result;
                size += directory.Size;
                files.Add(directory);
            }
        }

        if (directoryHandle != InvalidHandleValue)
        {
            FindClose(directoryHandle);
        }

        // Sorting after the parallel results are merged keeps the order independent of when each
        // task finished.
        files.Sort();

        return new Directory(path, name, size, attributes, files.ToArray());
    }

    /// <summary>
    /// Creates a file of the given length under parent by setting the stream length, without
    /// writing any content.
    /// </summary>
    private static void CreateFile(FileSystemInfo parent, string name, long size)
    {
        using (var fileStream = System.IO.File.Create(System.IO.Path.Combine(parent.FullName, name)))
        {
            fileStream.SetLength(size);
        }
    }
}

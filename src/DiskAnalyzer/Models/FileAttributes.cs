/*
 * Flags enum whose lower members share bit values with System.IO.FileAttributes. Bits 22 and 23
 * mark items placed in purgatory or deleted, and bits 24 to 30 record which exception type, or an
 * unknown error, happened while reading an item.
 */
using System;

namespace DiskAnalyzer.Models;

[Flags]
public enum FileAttributes
{
    None                         = 0,
    ReadOnly                     = (1 << 0),
    Hidden                       = (1 << 1),
    System                       = (1 << 2),
    Directory                    = (1 << 4),
    Archive                      = (1 << 5),
    Device                       = (1 << 6),
    Normal                       = (1 << 7),
    Temporary                    = (1 << 8),
    SparseFile                   = (1 << 9),
    ReparsePoint                 = (1 << 10),
    Compressed                   = (1 << 11),
    Offline                      = (1 << 12),
    NotContentIndexed            = (1 << 13),
    Encrypted                    = (1 << 14),
    IntegrityStream              = (1 << 15),
    NoScrubData                  = (1 << 17),
    /// <summary>
    /// Purgatory and Deleted are app-specific states with no System.IO counterpart.
    /// </summary>
    Purgatory                    = (1 << 22),
    Deleted                      = (1 << 23),

    // Custom attributes based on exception type, custom attributes use the upper 8 bits
    UnauthorizedAccessException  = (1 << 24),
    PathTooLongException         = (1 << 25),
    DirectoryNotFoundException   = (1 << 26),
    IOException                  = (1 << 27),
    NotSupportedException        = (1 << 28),
    SecurityException            = (1 << 29),
    /// <summary>
    /// Bit 30 is the highest member; bit 31 is left unused.
    /// </summary>
    UnknownError                 = (1 << 30),
}

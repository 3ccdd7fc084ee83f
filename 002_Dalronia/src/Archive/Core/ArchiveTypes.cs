/*
 * Declares shared types for the archive layer: enums for record and element kinds, result codes,
 * member flags, and load, stream and part modes, plus one part-load delegate. It also declares
 * three contracts: a package part with a read or write mode, an opener that turns an archive entry
 * into a stream, and a plain stream source.
 */
using System;
using System.IO;

namespace Archive.Core {

    /// <summary>
    /// The values are not contiguous: 0, 8, 9, 11 and 99. Unknown is 99 here and in ElementKind.
    /// </summary>
    public enum RecordType {
        Empty = 0,
        Header = 8,
        Footer = 9,
        Trailer = 11,
        Unknown = 99
    }

    public enum ResultCode {
        None = 0,
        Success = 1,
        Timeout = 26113,
        Cancelled = 26114,
        Denied = 26115,
        NotFound = 26121,
        Conflict = 26126,
        Corrupt = 26127,
        Locked = 26128,
        Busy = 26370,
        Offline = 26625,
        Overflow = 65535
    }

    /// <summary>
    /// Method is 6, which is bits 2 and 4 together. Neither bit has a member of its own, so
    /// HasFlag(Method) is true only when both bits are set.
    /// </summary>
    [Flags]
    internal enum MemberFlags {
        Read = 1,
        Method = 6,
        Write = 8,
        Execute = 16,
        Hidden = 32,
        Shared = 64,
        Temporary = 4096,
        Archive = 8192
    }

    public enum ElementKind {
        Root = 0,
        Sheet = 1,
        Row = 2,
        Cell = 3,
        Shape = 4,
        Chart = 5,
        Image = 6,
        Comment = 7,
        Link = 8,
        Table = 9,
        Range = 10,
        Name = 11,
        Style = 12,
        Theme = 13,
        Font = 14,
        Border = 15,
        Fill = 16,
        Format = 17,
        Property = 18,
        Setting = 19,
        Unknown = 99
    }

    public enum LoadMode {
        Open,
        Create
    }

    public enum PartKind {
        Core = 0,
        Extended = 1,
        Custom = 2,
        Thumbnail = 3,
        Printer = 4,
        Legacy = 5
    }

    public delegate void PartLoadHandler(PartContext context, string name);

    public enum StreamMode {
        Read,
        Write
    }

    public interface IPackagePart {
        StreamMode Mode { get; }
        Stream GetStream();
        Stream OpenRead();
        Stream SetStream(Stream stream);
        void Dispose();
    }

    public interface IPackageOpener {
        Stream OpenStream(ArchiveEntry entry, string name);
    }

    public interface IStreamSource {
        Stream OpenStream();
    }
}

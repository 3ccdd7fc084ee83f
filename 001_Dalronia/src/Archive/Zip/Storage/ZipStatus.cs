/*
 * Status codes where the failure members pack a letter into the high byte and a number into the
 * low byte.
 */
namespace Archive.Zip.Storage {
    internal enum ZipStatus {
        None = 0,
        Deflated = 1,

        Unknown = 0xffff,

        /// <summary>
        /// 'f' is 0x66 and shifts bind tighter than |, so 'f' &lt;&lt; 8 | 1 evaluates to 0x6601.
        /// </summary>
        ArchiveCorrupt = 'f' << 8 | 1,
        Truncated = 'f' << 8 | 2,
        BadHeader = 'f' << 8 | 3,
        BadChecksum = 'f' << 8 | 9,
        BadCrc = 'f' << 8 | 14,
        BadEncoding = 'f' << 8 | 15,
        BadPassword = 'f' << 8 | 16,
        EntryNotFound = 'g' << 8 | 2,
        Encrypted = 'h' << 8 | 1,
    }
}

/*
 * Four compression kinds numbered 0 to 3, with None at 0 and so the default value.
 */
namespace Dalronia.Filters {
    internal enum Compression {
        None = 0,
        Deflate   = 1,
        Rle = 2,
        Lzw    = 3,
    }
}

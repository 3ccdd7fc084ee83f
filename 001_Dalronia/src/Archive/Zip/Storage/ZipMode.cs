/*
 * Two modes, with Create at 0 and so the default value and Append at 1.
 */
namespace Archive.Zip.Storage {
    internal enum ZipMode {
        Create = 0,

        Append = 1,
    }

}

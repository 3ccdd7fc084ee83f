/*
 * Two source kinds, used as the type of IZipStorage.Source, with Stream at 0 and so the default
 * value.
 */
namespace Archive.Zip.Storage {
    internal enum ZipEntrySource {
        Stream = 0,
        File = 1,
    }
}

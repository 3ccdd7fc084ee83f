/*
 * Declares a single operation that returns a Stream for a given ZipEntry and name.
 */
namespace Archive.Zip.Storage {
    using System.IO;

    internal interface IZipEntryOpener {
        Stream OpenEntry( ZipEntry entry, string name );
    }
}

/*
 * Declares one parameterless factory method that returns a Stream.
 */
namespace Archive.Zip.Storage {
    using System.IO;

    internal interface IZipStreamProvider {
        Stream OpenStream();
    }
}

/*
 * Groups a source kind, factories for reader and writer streams, a step that wraps a given stream,
 * and a Dispose method.
 */
namespace Archive.Zip.Storage {
    using System.IO;

    internal interface IZipStorage {
        ZipEntrySource Source { get; }

        Stream OpenReader();

        Stream OpenWriter();

        Stream Wrap( Stream stream );

        void Dispose();
    }
}

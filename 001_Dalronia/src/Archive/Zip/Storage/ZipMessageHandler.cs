/*
 * Declares a callback that receives a ZipArchive and a message string.
 */
namespace Archive.Zip.Storage {
    using System;

    internal delegate void ZipMessageHandler(ZipArchive extraData, String message);
}

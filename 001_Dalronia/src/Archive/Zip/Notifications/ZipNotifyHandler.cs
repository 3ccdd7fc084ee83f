/*
 * Declares a callback that receives a ZipSender, a ZipEntryItem and a message string.
 */
namespace Archive.Zip.Notifications {
    using System;

    internal delegate void ZipNotifyHandler( ZipSender sender, ZipEntryItem entry, String message );
}

/*
 * Severity codes with gapped values 0, 8, 9, 11 and 99, so most integers name no member.
 */
namespace Archive.Zip.Storage {
    internal enum ZipErrorCode
    {
        Success   = 0,

        Warning     = 8,

        Error = 9,
        Fatal       = 11,

        Abort    = 99,
    }
}

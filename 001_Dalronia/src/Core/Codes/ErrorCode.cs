/*
 * Severity codes with the same gapped values as ZipErrorCode: 0, 8, 9, 11 and 99.
 */
namespace Dalronia.Core.Codes {
    internal enum ErrorCode
    {
        Success   = 0,

        Warning     = 8,

        Error = 9,
        Fatal       = 11,

        Abort    = 99,
    }
}

/*
 * Three kinds numbered 0 to 2, with Process as the default value.
 */
namespace Dalronia.Pdf {
    internal enum ProcessKind
    {
        Process = 0x0,
        Service   = 0x1,
        Thread   = 0x2
    }
}

/*
 * Four access states numbered 0 to 3, with None at 0 and so the default value.
 */
namespace Dalronia.Pdf {
    internal enum Access
    {
        None = 0,
        Open = 1,
        Locked = 2,
        Sealed = 3,
    }
}

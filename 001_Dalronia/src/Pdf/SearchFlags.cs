/*
 * Flags where Wrap is 3, which equals Forward | Backward.
 */
namespace Dalronia.Pdf {
    [System.Flags]
    internal enum SearchFlags
    {
        Forward = 1,
        Backward = 2,
        Wrap = 3
    }
}

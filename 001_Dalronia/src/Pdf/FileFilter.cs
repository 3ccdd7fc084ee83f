/*
 * Flags where Both equals Filter | Include, since 1 | 2 = 3.
 */
namespace Dalronia.Pdf {
    [System.Flags]
    internal enum FileFilter {
        Filter     = 1,
        Include = 2,
        Both      = 3,
        Exclude = 4,
    }
}

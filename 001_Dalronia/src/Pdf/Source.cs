/*
 * Two sources, with Memory at 0 and so the default value and File at 1.
 */
namespace Dalronia.Pdf {
    internal enum Source
    {
        Memory = 0,
        File = 1
    }
}

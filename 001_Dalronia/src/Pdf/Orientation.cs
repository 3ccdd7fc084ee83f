/*
 * Two orientations, with Portrait at 0 and so the default value.
 */
namespace Dalronia.Pdf {
    internal enum Orientation
    {
        Portrait = 0,
        Landscape = 1,
    }
}

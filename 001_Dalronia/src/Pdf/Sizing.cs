/*
 * Four sizing modes numbered 0 to 3, with Fixed as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Sizing {
        Fixed = 0,
        Fit     = 1,
        Stretch  = 2,
        Fill  = 3,
    }
}

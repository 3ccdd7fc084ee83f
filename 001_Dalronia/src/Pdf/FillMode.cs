/*
 * Four fill modes numbered 0 to 3, with None as the default value.
 */
namespace Dalronia.Pdf {
    internal enum FillMode {
        None = 0,
        Solid = 1,
        Hatched = 2,
        Gradient = 3,
    }
}

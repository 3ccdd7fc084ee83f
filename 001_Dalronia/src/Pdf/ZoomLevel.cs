/*
 * Three zoom levels numbered 0 to 2, with Fit as the default value.
 */
namespace Dalronia.Pdf {
    internal enum ZoomLevel {
        Fit = 0,
        Actual = 1,
        Wide = 2,
    }
}

/*
 * Four layers numbered 0 to 3, with Base as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Layer {
        Base = 0,
        Overlay = 1,
        TopLayer      = 2,
        Background  = 3,
    }
}

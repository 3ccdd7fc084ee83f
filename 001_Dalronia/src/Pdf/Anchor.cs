/*
 * Three anchor modes numbered 0 to 2, with Auto as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Anchor {
        Auto = 0,
        Manual = 1,
        Forced = 2,
    }
}

/*
 * Three states numbered 0 to 2, with Off as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Tristate
    {
        Off = 0,
        On = 1,
        Indeterminate = 2
    }
}

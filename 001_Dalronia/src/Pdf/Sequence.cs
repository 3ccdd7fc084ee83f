/*
 * Three positions numbered 0 to 2, with First as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Sequence
    {
        First    = 0x0,
        Second = 0x1,
        Third    = 0x2
    }
}

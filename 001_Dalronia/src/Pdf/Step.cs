/*
 * Six steps numbered 0 to 5, with First as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Step
    {
        First     = 0x0,
        Second     = 0x1,
        Third     = 0x2,
        Fourth     = 0x3,
        Fifth = 0x4,
        Sixth    = 0x5
    }
}

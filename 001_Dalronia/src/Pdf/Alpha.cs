/*
 * Three values numbered 0 to 2, with Unknown at 0 and so the default value.
 */
namespace Dalronia.Pdf {
    internal enum Alpha
    {
        Unknown = 0x0,
        Beta   = 0x1,
        Gamma   = 0x2
    }
}

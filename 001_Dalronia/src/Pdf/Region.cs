/*
 * Four regions numbered 0 to 3, with Outer as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Region
    {
        Outer = 0,
        Inner = 1,
        Header = 2,
        Footer = 3,
    }
}

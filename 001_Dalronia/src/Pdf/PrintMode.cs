/*
 * Three modes numbered 0 to 2, with View as the default value.
 */
namespace Dalronia.Pdf {
    internal enum PrintMode
    {
        View = 0,
        Print = 1,
        Preview = 2
    }
}

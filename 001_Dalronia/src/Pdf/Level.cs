/*
 * Three levels numbered 0 to 2, with Low as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Level
    {
        Low = 0,
        Mid = 1,
        High = 2
    }
}

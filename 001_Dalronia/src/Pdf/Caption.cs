/*
 * Three caption places numbered 0 to 2, with None as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Caption
    {
        None = 0,
        Title = 1,
        Footer   = 2,
    }
}

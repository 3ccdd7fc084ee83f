/*
 * Because Forward is 0, Forward | Reverse equals Reverse, so Both is a separate value.
 */
namespace Dalronia.Pdf {
    internal enum Direction
    {
        Forward         = 0x0,
        Reverse     = 0x1,
        Both = 0x2
    }
}

/*
 * Three corners numbered from 1, so zero names no member.
 */
namespace Dalronia.Pdf {
    internal enum Corner {
        TopLeft = 1,
        TopRight = 2,
        BottomLeft   = 3,
    }
}

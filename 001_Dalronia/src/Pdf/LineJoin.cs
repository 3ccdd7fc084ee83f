/*
 * Three join styles numbered 0 to 2, with Miter as the default value.
 */
namespace Dalronia.Pdf {
    internal enum LineJoin
    {
        Miter = 0,
        Round = 1,
        Bevel = 2
    }
}

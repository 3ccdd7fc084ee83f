/*
 * Values start at 1, so the zero of a default instance names no member.
 */
namespace Dalronia.Pdf {
    internal enum Binding
    {
        None = 0x1,
        Forms  = 0x2,
        Registry     = 0x3
    }
}

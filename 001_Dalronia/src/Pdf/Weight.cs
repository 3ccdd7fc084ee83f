/*
 * Gapped values 1, 5, 6, 10 and 16, so zero names no member.
 */
namespace Dalronia.Pdf {
    internal enum Weight {
        Thin    = 1,
        Small = 5,
        Medium        = 6,
        Large  = 10,
        Huge  = 16,
    }
}

/*
 * Only the values 1 and 3 are named, so 0 and 2 have no member.
 */
namespace Dalronia.Pdf {
    internal enum Rotation
    {
        Quarter = 1,
        ThreeQuarter = 3
    }
}

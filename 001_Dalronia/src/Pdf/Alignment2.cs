/*
 * Nine alignment values numbered consecutively from 0 to 8; the type is not a flags type, so its
 * members are not meant to be combined.
 */
namespace Dalronia.Pdf {
    internal enum Alignment2 {
        Left          = 0,
        Right     = 1,
        Top = 2,
        Bottom  = 3,
        Center        = 4,
        Justify   = 5,
        Baseline    = 6,
        Middle   = 7,
        Start    = 8,
    }
}

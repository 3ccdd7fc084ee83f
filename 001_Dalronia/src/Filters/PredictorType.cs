/*
 * Codes with a gap: None and Tiff are 1 and 2, and the Png members run from 10 to 15.
 */
namespace Dalronia.Filters {
    internal enum PredictorType {
        None = 1,
        Tiff = 2,
        PngNone   = 10,
        PngSub    = 11,
        PngUp = 12,
        PngAverage   = 13,
        PngPaeth = 14,
        PngOptimum = 15,
    }
}

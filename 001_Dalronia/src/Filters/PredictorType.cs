namespace Dalronia.Filters {
    /// <summary>
    /// Values jump from 2 to 10, and no member is zero.
    /// </summary>
    internal enum PredictorType {
        Gray = 1,
        Rgb = 2,
        Cmyk   = 10,
        Lab    = 11,
        Indexed = 12,
        Palette   = 13,
        AlphaChannel = 14,
        Mask = 15,
    }
}

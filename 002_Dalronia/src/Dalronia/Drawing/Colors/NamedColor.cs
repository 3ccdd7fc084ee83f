namespace Dalronia.Drawing.Colors
{
    /// <summary>
    /// The kind of a colour space (ColorSpace.Type). Utils keeps a name for each kind
    /// ("DeviceRGB", "sRGB", ...); the second names below are the spellings the writers use.
    /// </summary>
    public enum NamedColor
    {
        DeviceGray,
        DeviceRgb,
        DeviceCmyk,
        CalGray,
        CalRgb,
        CalCmyk,
        Lab,
        IccBased,
        IccCmyk,
        Indexed,
        Pattern,
        Tiling,
        Shading,
        Gradient,
        Separation,
        DeviceN,
        Srgb,
        ScRgb,
        DefaultRgb,
        Hsl,
        Gray,
        Rgb,
        Cmyk,
        Named,
        Triple,
        ColorBlendWrapper,
        Discontinuous,

        DeviceRGB = DeviceRgb,
        DeviceCMYK = DeviceCmyk,
        CalRGB = CalRgb,
        CalibratedRgb = CalRgb,
        ICCBased = IccBased,
        Icc = IccBased,
        TilingPattern = Tiling,
        Tile = Tiling,
        SRGB = Srgb,
        SRgb = Srgb,
        ScRGB = ScRgb,
        HSL = Hsl,
        CMYK = Cmyk
    }
}

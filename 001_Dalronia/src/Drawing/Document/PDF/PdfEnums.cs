namespace Dalronia.Drawing.Document.PDF {
    /// <summary>
    /// How the image stream writer encodes samples: DeviceRgb writes them as they are (no
    /// filter), the others through the DCT, Flate or CCITT fax encoder.
    /// </summary>
    internal enum PdfLineCap {
        DeviceRgb = 0,
        DctDecode = 1,
        FlateDecode = 2,
        CcittFaxDecode = 3,
    }

    /// <summary>
    /// Default is 0, so an unset value means no PDF/X or PDF/A conformance is requested.
    /// </summary>
    internal enum PdfBlendMode {
        Default = 0,
        PdfX1a2003 = 1,
        PdfX32003 = 2,
        PdfA1a = 3,
        PdfA1b = 4,
    }

    /// <summary>
    /// None and None2 are separate values; code matching on None misses None2.
    /// </summary>
    internal enum PdfSpacing {
        None = 0,
        Outlines = 1,
        Thumbnails = 2,
        None2 = 3,
    }
}

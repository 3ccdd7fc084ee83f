namespace Dalronia.Drawing.Document.PDF {
    /// <summary>
    /// None is 0 and sits ahead of Butt, so any numeric mapping to PDF cap styles must allow for
    /// that offset.
    /// </summary>
    internal enum PdfLineCap {
        None = 0,
        Butt = 1,
        Round = 2,
        Square = 3,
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

namespace Dalronia.Publisher
{
    /// <summary>
    /// Kind of document the engine reads. Xml is plain XML that needs a stylesheet, XmlXslt the
    /// same with its stylesheet chosen, DynamicXML XML whose format is known only from its content,
    /// Url a document named by an absolute URI.
    /// </summary>
    public enum TransformSourceKind
    {
        Unknown,
        Xml,
        XmlXslt,
        DynamicXML,
        Url,
        XslFo,
        Svg,
        Html,
        Xhtml,
        Mhtml,
        Rtf,
        Text,
        Wml,
        // The names PublishDocument's Append uses; the last five are kinds of their own.
        XSLFO = XslFo,
        SVG = Svg,
        HTML = Html,
        Office2003Xml = Wml,
        SVGZ = Wml + 1,
        Word2003Doc,
        Word2007DocX,
        Office2007Xml,
        ALT,
    }

    /// <summary>
    /// Kind of output the engine writes. XSLFO1 to XSLFO6 are the grouped XSL-FO outputs of a
    /// transformation.
    /// </summary>
    public enum OutputFormatFlag
    {
        Pdf,
        Xps,
        OpenXps,
        Tiff,
        Png,
        Bmp,
        Jpeg,
        Gif,
        Gdi,
        Svg,
        Alt,
        XSLFO1,
        XSLFO2,
        XSLFO3,
        XSLFO4,
        XSLFO5,
        XSLFO6,
        // The names PublishDocument uses; EMF is the GDI+ metafile output, XAML a kind of its own.
        PDF = Pdf,
        XPS = Xps,
        TIFF = Tiff,
        PNG = Png,
        BMP = Bmp,
        JPG = Jpeg,
        GIF = Gif,
        EMF = Gdi,
        SVG = Svg,
        ALT = Alt,
        XAML = XSLFO6 + 1,
    }
}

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
    }
}

namespace Dalronia.Publisher.Layout
{
    /// <summary>
    /// The input kind a document is checked against (Document2.Process casts its
    /// TransformSourceKind to it, so the two keep the same numeric values). The name of a kind is
    /// the name its input format is registered under.
    /// </summary>
    public enum TransformKind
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
        SVGZ,
        Word2003Doc,
        Word2007DocX,
        Office2007Xml,
        ALT,
    }
}

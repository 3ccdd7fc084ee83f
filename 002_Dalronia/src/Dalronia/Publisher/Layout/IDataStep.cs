using Dalronia.IO;
using Dalronia.Xml;
using Dalronia.Xml.Styles;
using Dalronia.Collections;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Layout
{
    using PageBounds = Dalronia.BoundingBox;

    /// <summary>
    /// An input format read from a stream (images, WMF, DOCX, SVGZ ...): DocumentPublisher picks it
    /// by MIME type or extension, or tries it in turn. Process returns null when the format does
    /// not take the input.
    /// </summary>
    public interface IDataStep : INamed
    {
        string[] Extensions { get; }

        string[] MimeTypes { get; }

        PageBuilder Process(DataSource source, IProcessingContext context, Log log, PageBounds bounds);
    }

    /// <summary>
    /// An XML input format (XSL-FO, SVG, MathML, XHTML, WordML, VML ...): DocumentPublisher picks
    /// it by the parsed root element (Handlers); TagMap2 maps its tags for the shared parser.
    /// </summary>
    public interface ITransformStep : INamed
    {
        QualifiedName[] Handlers { get; }

        ChainedDictionary<Tag, Tag> TagMap2 { get; }

        PageBuilder Process(IXmlNode root, StyleSheet styleSheet, IProcessingContext context, Log log, PageBounds bounds);
    }
}

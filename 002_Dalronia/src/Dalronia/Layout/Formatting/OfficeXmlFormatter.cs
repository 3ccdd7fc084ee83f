/*
 * Builds one DocumentFormat from the context's n3369 and an HtmlProcessor, then hands that same
 * loaded format to each publisher and converter it creates, so they all share one format state.
 * Process wraps the incoming node in an OpcPackage via n1632 and passes it to the WordDocX
 * publisher, whose PageSet is the result. The constructor also registers a "pkg" tag mapped to the
 * Office 2006 xmlPackage namespace.
 */
using Dalronia.Collections;
namespace Dalronia.Layout.Formatting
{
    using Dalronia.Charting;
    using Dalronia.Diagrams.Shapes;
    using Dalronia.PresentationExport;
    using Dalronia.MathConversion;
    using Dalronia.Packaging;
    using Dalronia.Publisher;
    using Dalronia.Publisher.Paging;
    using Dalronia.Xml;
    using Dalronia.Xml.Css;
    using Dalronia.Xml.Html;
    using System.Xml;
    using Dalronia.Publisher.Rendering;
    internal class OfficeXmlFormatter : IProcessor, INamedItem
    {
        /// <summary>
        /// Holds a single entry after construction, the "pkg" tag paired with the xmlPackage
        /// namespace tag.
        /// </summary>
        private readonly TagMap<Tag, Tag> mappings;
        /// <summary>
        /// Read from loader.n8097 only after Load has run, so it reflects the loaded format.
        /// </summary>
        private readonly ElementDefinition[] attachments;
        private readonly DocumentFormat loader;
        /// <summary>
        /// These helpers are not readonly; RelationshipResolver and PartBuilder expose setters that
        /// can replace their instances.
        /// </summary>
        private WordDocXPublisher partProcessor;
        private Office2003XmlPublisher packageWriter;
        private Word2003DocPublisher packageReader;
        private DrawingMlConverter relationshipResolver;
        private OmmlProcessor partBuilder;
        private ContentSerializer contentSerializer;
        private PptxExporter markupSerializer;
        private readonly PublisherContext context;
        public OfficeXmlFormatter(PublisherContext context, HtmlProcessor htmlProcessor)
        {
            this.context = context;
            loader = new DocumentFormat();
            // Load has to come first, because every helper built below takes this loader in its
            // constructor.
            loader.Load(context.n3369,htmlProcessor);
            partProcessor = new WordDocXPublisher(context,loader);
            packageWriter = new Office2003XmlPublisher(context,loader);
            packageReader = new Word2003DocPublisher(context,loader);
            contentSerializer = new ContentSerializer(context,loader);
            markupSerializer = new PptxExporter(context,loader);
            // The DrawingML and OMML converters take the loader first and the context second, the
            // reverse of the publishers' argument order.
            relationshipResolver = new DrawingMlConverter(loader, context);
            attachments = loader.n8097;
            partBuilder = new OmmlProcessor(loader, context);
            mappings = new TagMap<Tag, Tag>();
            // The tag is built from the "pkg" prefix and the number 4060 through the context's
            // n3369.
            Tag packageTag = context.n3369.n3378("pkg", 4060);
            mappings.Add(packageTag, context.n3369.n3384("http://schemas.microsoft.com/office/2006/xmlPackage"));
        }

        public DocumentFormat Loader
        {
            get
            {
                return loader;
            }
        }

        public TagMap<Tag, Tag> Mappings
        {
            get
            {
                return mappings;
            }
        }

        public ElementDefinition[] Attachments
        {
            get
            {
                return attachments;
            }
        }

        /// <summary>
        /// The styleSheet argument is not passed on; the tree's n3426 is given to the publisher in
        /// its place.
        /// </summary>
        public PageSet Process(IXmlNode node, StyleSheet styleSheet, IRenderContext renderContext,
            Log log, BoundingBox bounds)
        {
            // The package is built fresh on each call from the node, the shared loader and the
            // context.
            return this.PartProcessor.Process(OpcPackage.n1632(node, loader,context), node.Tree.n3426, renderContext, log, bounds);
        }

        public string Name
        {
            get
            {
                return "OfficeXml";
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Always reports false, whatever the state of the helpers.
                return false;
            }
        }

        public WordDocXPublisher PartProcessor
        {
            get
            {
                return partProcessor;
            }
        }

        public Office2003XmlPublisher PackageWriter
        {
            get
            {
                return packageWriter;
            }
        }

        public Word2003DocPublisher PackageReader
        {
            get
            {
                return packageReader;
            }
        }

        public ContentSerializer ContentSerializer
        {
            get
            {
                return contentSerializer;
            }
        }

        public PptxExporter MarkupSerializer
        {
            get
            {
                return markupSerializer;
            }
        }

        public DrawingMlConverter RelationshipResolver
        {
            get
            {
                return relationshipResolver;
            }
            set
            {
                // Replacing this changes what the getter returns.
                this.relationshipResolver = value;
            }
        }

        public OmmlProcessor PartBuilder
        {
            get
            {
                return partBuilder;
            }
            set
            {
                partBuilder = value;
            }
        }

        public string [] Aliases
        {
            // Returns null rather than an empty array, so callers reading aliases must handle
            // null.
            get { return null; }
        }
    }
}

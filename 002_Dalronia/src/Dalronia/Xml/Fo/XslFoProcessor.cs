using System.Diagnostics.CodeAnalysis;
using Dalronia.Collections;
using Dalronia.Core.Codes;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Layout;
using Dalronia.Xml;
using Dalronia.Xml.Document.Elements;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Fo
{
	using FoLayoutBuilder = Dalronia.Xml.Layout.Formatting.XslFoFormatter;
	using PageBounds = Dalronia.BoundingBox;
	using FieldMarker = Dalronia.CodeMarkers.TrackedAttribute;
    /// <summary>
    /// Transform step for XSL-FO input. It handles documents whose root is the schema's root
    /// element and does not export.
    /// </summary>
    public class XslFoProcessor : ITransformStep, INamed
    {
        private readonly XslFoSchema schema;
        private readonly ChainedDictionary<Tag, Tag> namespaces;
        private readonly QualifiedName[] handlers;
        private readonly DocumentPublisher publisher;

        public XslFoProcessor([FieldMarker] DocumentPublisher publisher)
        {
            var nameTable = publisher.NodeCache;

            this.schema = new XslFoSchema(nameTable, publisher);
            this.publisher = publisher;

            // Maps the "fo" prefix to the XSL-FO namespace. Both strings are interned in the
            // publisher's node cache, so tags can be compared against it.
            this.namespaces = new ChainedDictionary<Tag, Tag> {
				{ nameTable.Intern("fo"), nameTable.Intern("http://www.w3.org/1999/XSL/Format") },
			};

            this.handlers = new[] {
				this.schema.Root,
			};
        }

        public string Name { get { return "XSL-FO"; } }

        public bool CanExport { get { return false; } }

        public QualifiedName[] Handlers { get { return this.handlers; } }

        public ChainedDictionary<Tag, Tag> TagMap2 { get { return this.namespaces; } }

        /// <summary>
        /// The root must be an FoElement, or the cast throws. Prepare has to run before LayoutPages. The
        /// builder itself is returned as the resulting pages.
        /// </summary>
        public PageBuilder Process(IXmlNode root, StyleSheet styles, IProcessingContext context, Log log, PageBounds bounds) 
        {
            var pageSequenceImporter = new FoLayoutBuilder(
                (FoElement)root, 
                this.schema, 
                (Publisher.Configuration.FoInput) context.Factory.Configuration[Dalronia.Configuration.PageSetting.FoInput], 
                this.publisher, 
                context, 
                bounds
                );
            pageSequenceImporter.Prepare();
            // The bookmark tree goes into the document's outline before the pages are laid out, as
            // the older publisher of this step did (BeginRender between formatting and LayoutPages).
            pageSequenceImporter.BeginRender(context.Factory, context.Factory.Sections);
            pageSequenceImporter.LayoutPages();
            return pageSequenceImporter;
        }
    }
}

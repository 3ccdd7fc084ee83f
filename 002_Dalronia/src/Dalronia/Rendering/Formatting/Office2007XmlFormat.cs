/*
 * Top-level format for packaged documents. Its constructor loads one PackageContext from the given
 * source and builds every sub-processor over that same context, so they all read the same loaded
 * schemas and rules. Process loads the package for the root through PackageLoader and hands it,
 * with the root's source, to the word processor, which produces the result. The other processors
 * are only exposed through properties, and two of them can be replaced from outside.
 */
using Dalronia.Collections;
using Dalronia.Diagrams;
using Dalronia.Formatting.DrawingShapes;
using Dalronia.Layout.Tables;
using Dalronia.Packaging;
using Dalronia.Publisher;
using Dalronia.Publisher.Documents;
using Dalronia.Publisher.Formats;
using Dalronia.Xml;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.Html;

namespace Dalronia.Rendering.Formatting
{
	internal class Office2007XmlFormat : IXmlFormat, IPackageFormat
	{
		readonly KeyValueMap<Tag, Tag> namespaceMap;
		readonly SchemaNode[] relationships;
		readonly PackageContext packageContext;
		WordProcessor wordProcessor;
		Office2003XmlFormat wordmlProcessor;
		ContentProcessor contentProcessor;
		DrawingMlFormat drawingMl;
		DiagramRenderer diagramProcessor;
		VmlRenderer vmlProcessor;
		ThemeRenderer themeProcessor;
		readonly PublishContext2 context;

		public Office2007XmlFormat(PublishContext2 context, PackageSource source)
		{
			this.context = context;
			// The context must be loaded before the processors below are built, because some of
			// them read its schemas in their constructors, such as the drawing format and the
			// Office2003 format.
			packageContext = new PackageContext();
			packageContext.Load(context.Names, source);
			wordProcessor = new WordProcessor(context, packageContext);
			wordmlProcessor = new Office2003XmlFormat(context, packageContext);
			contentProcessor = new ContentProcessor(context, packageContext);
			vmlProcessor = new VmlRenderer(context, packageContext);
			themeProcessor = new ThemeRenderer(context, packageContext);
			// Building the drawing format parses its embedded preset-shape resource, so that work
			// happens once per instance.
			drawingMl = new DrawingMlFormat(packageContext, context);
			relationships = packageContext.OfficeSchemas;
			diagramProcessor = new DiagramRenderer(packageContext, context);
			namespaceMap = new KeyValueMap<Tag, Tag>();
			// The prefix tag created here maps to the package namespace URI and is the only entry.
			Tag def_ns = context.Names.CreateTag("pkg", 3196);
			namespaceMap.Add(def_ns, context.Names.GetTag("http://schemas.microsoft.com/office/2006/xmlPackage"));
		}

		public PackageContext Package
		{
			get { return packageContext; }
		}

		public KeyValueMap<Tag, Tag> NamespaceMap
		{
			get { return namespaceMap; }
		}

		public SchemaNode[] Relationships
		{
			get { return relationships; }
		}
		
		/// <param name="root">This is a <b>root</b> node.</param>
		public RenderOptions Process(XmlNode root, FormattingContext formatting, IPublisherCanvas canvas, Log log, ExportOptions options)
		{
            // Goes through the WordProcessor property, so it uses the instance built in the
            // constructor; the formatting argument is not used.
            return WordProcessor.Process(PackageLoader.Load(root, packageContext, context), root.Document.Source, canvas, log, options);
		}

		public string Name
		{
			get { return "Office2007Xml"; }
		}

		public bool SupportsStreaming
		{
			get { return false; }
		}

		public WordProcessor WordProcessor
		{
			get { return wordProcessor; }
		}

		public Office2003XmlFormat WordmlProcessor
		{
			get { return wordmlProcessor; }
		}

		public ContentProcessor ContentProcessor
		{
			get { return contentProcessor; }
		}

		public VmlRenderer VmlProcessor
		{
			get { return vmlProcessor; }
		}

		public ThemeRenderer ThemeProcessor
		{
			get { return themeProcessor; }
		}

		/// <summary>
		/// Settable, so another drawing format can be put in place after construction.
		/// </summary>
		public DrawingMlFormat DrawingMl
		{
			get { return drawingMl; }
			set { drawingMl = value; }
		}

		public DiagramRenderer DiagramProcessor
		{
			get { return diagramProcessor; }
			set { diagramProcessor = value; }
		}

		public string[] AdditionalContentTypes
		{
			get
			{
				return null;
			}
		}
	}
}

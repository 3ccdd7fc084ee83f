/*
 * Turns an HTML source into a laid-out page builder in two stages. The first Process parses the
 * source into an XmlTree and hands the parser a default style sheet taken from the assembly's
 * embedded resources. It then parses the document and passes the root element and the tree's owner
 * to the second Process. That overload resolves CSS styles for the media named in the HTML input
 * settings, then builds a TableFormatter and runs its Prepare and Layout steps. The schema, parser
 * and tag map are created once in the constructor from the publisher's node cache and document
 * reader, and are reused by every call.
 */
using System;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;
using System.Reflection;
using Dalronia.Publisher.Configuration;
using Dalronia.Xml.Collections;
using Dalronia.Xml.Formatting.Layout;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Layout;
using Dalronia.Formatting;
using Dalronia.Collections;
using Dalronia.Formatting.Layout;
using Dalronia.Text;
using Dalronia.IO;

namespace Dalronia.Xml.Dom
{
	using PageBounds = Dalronia.BoundingBox;
	using Logging = Dalronia;
	public class HtmlProcessor: IDataStep, ITransformStep, INamed
	{
		readonly string[] extensions = new string[]
			{
				".html",
				".htm",
			};
		readonly string[] mimeTypes = new string[]
			{
				"text/html"
			};

		public HtmlProcessor(DocumentPublisher publisher)
		{
			tags = publisher.NodeCache;
			schema = new HtmlSchema(tags);
			tagMap = new ChainedDictionary<Tag, Tag>();
			// Only the HTML root name is listed as a handled element.
			handlers = new QualifiedName[] { schema.HtmlRoot };

			registry = publisher.DocumentReader;
			this.publisher = publisher;
			parser = new HtmlParser(schema.HtmlRoot, tags, schema.HtmlRoots, registry.Names, registry.Entries);
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public string[] MimeTypes
		{
			get { return mimeTypes; }
		}

		public PageBuilder Process(DataSource source, IProcessingContext context, Logging.Log log, PageBounds bounds)
		{
			XmlTree tree = parser.CreateTree(source, log);
			// A null tree from CreateTree stops processing before any style sheet is loaded.
			if (tree == null)
				return null;

			tree.UserData = schema;
			// Resource names are scanned for the first one ending in default.css, and its whole
			// text goes to ParseCss before Parse runs. The break means at most one such resource
			// is read, while a null stream moves on to the next matching name.
			foreach (string res in Assembly.GetExecutingAssembly().GetManifestResourceNames())
				if (res.EndsWith("default.css"))
				{
					using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(res))
					{
						if (stream == null)
							continue;
						System.IO.StreamReader sr = new System.IO.StreamReader(stream);
						parser.ParseCss(sr.ReadToEnd());
					}
					break;
				}
			parser.Parse();

			// Parsing can leave the tree without a root element, and then null is returned, just
			// as for a failed CreateTree.
			if (tree.Element == null)
				return null;

			return Process(tree.Element, tree.Owner, context, log, bounds);
		}

		#region INamed Members

		public string Name
		{
			get { return "HTML"; }
		}

		public bool CanExport
		{
			get { return false; }
		}

		#endregion
		#region ITransformStep Members

		public ChainedDictionary<Tag, Tag> TagMap2
		{
			get { return tagMap; }
		}

		public QualifiedName[] Handlers
		{
			get { return handlers; }
		}

		public PageBuilder Process(IXmlNode node, StyleSheet styles, IProcessingContext context, Logging.Log log, PageBounds bounds)
		{
			CssParser cssParser = new CssParser(registry.Names, tags, registry.Entries);
			StyleResolver resolver = new StyleResolver(node.Content.Owner, schema.StyleSheetAttribute, cssParser);
			// The cast throws InvalidCastException if the configuration entry is of another type.
			// The media string it holds is parsed into PrintFlags that are passed to ApplyStyles.
			HtmlInputSettings settings = (HtmlInputSettings)context.Factory.Configuration[Dalronia.Configuration.PageSetting.HtmlInputSettings];
			PrintFlags flags = cssParser.ParseMediaTypes(ParseContext.Create(settings.Media));
			resolver.ApplyStyles(node, flags);

			// Styles are applied to the whole tree before the formatter is built. The cast throws
			// if node is not an ElementNode. Prepare runs before Layout, and the formatter itself
			// is returned as the page builder.
			TableFormatter formatter = new TableFormatter((ElementNode)node, schema, registry, publisher, context, bounds);
			formatter.Prepare();
			formatter.Layout();
			return formatter;
		}

		#endregion
		readonly HtmlSchema schema;
		readonly PropertyRegistry registry;
		readonly DocumentPublisher publisher;
		readonly HtmlParser parser;
		readonly ChainedDictionary<Tag, Tag> tagMap;
		readonly TagTable tags;
		readonly QualifiedName[] handlers;
	}
}

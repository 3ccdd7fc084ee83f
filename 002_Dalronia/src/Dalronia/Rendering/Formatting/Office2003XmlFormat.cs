/*
 * Formats a document through a style pass and a section builder, with embedded parts served from
 * an archive reader. Process opens the reader over the root's document and applies the package's
 * style rules to the whole tree. It then attaches an input resolver to the document, so references
 * beginning with "wordml:" are answered from the reader's streams. Only after that does a
 * BorderResolver build the section from the root and complete; that resolver is itself the
 * returned RenderOptions.
 */
using System;
using System.IO;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Documents;
using Dalronia.Publisher.Formats;
using Dalronia.Xml;
using Dalronia.Xml.Formatting;

namespace Dalronia.Rendering.Formatting
{
	internal class Office2003XmlFormat : IXmlFormat, IPackageFormat
	{
		readonly PackageContext packageContext;
		readonly KeyValueMap<Tag, Tag> namespaceMap;
		readonly SchemaNode[] relationships;
		readonly PublishContext2 context;

		public Office2003XmlFormat(PublishContext2 context, PackageContext packageContext)
		{
			this.context = context;
			this.packageContext = packageContext;
            relationships = packageContext.WordmlSchemas;
			// The only mapping is the tag for prefix "w" to the namespace URI named here.
			namespaceMap = new KeyValueMap<Tag, Tag>();
            namespaceMap.Add(context.Names.GetTag("w"), context.Names.GetTag("http://schemas.microsoft.com/office/word/2003/wordml"));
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
            // The reader is captured by the resolver below, so its streams stay reachable for as
            // long as the document keeps that handler.
            WordmlArchive.Reader x = new WordmlArchive.Reader(root.Document, packageContext);
            GC.Collect();
            PropertyTable reader = context.Properties;
            PropertyResolver c = new PropertyResolver(context.Names, reader.Entries);
            // Styles are applied to the whole tree before anything is built.
            StyleApplier p = new StyleApplier(root.Document.Schemas, packageContext.StyleRules, c);
            p.Apply(root, ApplyScope.All, true);
            // Attached anew on each call to Process. An empty or null source throws, and any
            // source not starting with "wordml:" yields null.
            root.Document.ResolveInput += new ParseContext.InputResolver(delegate(string source, string style, ResourceResolver c2, ParseContext doc, XmlNode node)
            {
                if (string.IsNullOrEmpty(source))
                {
                    throw new IOException("source cannot be empty!");
                }
                if (source.StartsWith("wordml:"))
                {
                    Stream stream;
                    // The lookup uses the full source string, prefix included, and a missing
                    // stream yields null rather than an error.
                    x.Streams.TryGetValue(source, out stream);
                    if (stream == null)
                    {
                        return null;
                    }
                    // Rewound because the same stream may be handed out more than once.
                    stream.Position = 0;
                    InputFile rst = InputFile.Create(stream, doc.Source.Uri, style, doc.Source, doc.Source.Uri + "#" + source.Substring(9), false, c2);
                    // Without an explicit style, the extension comes from that same part
                    // ("pic.png" gives ".png") and is marked as guessed.
                    if (rst != null && string.IsNullOrEmpty(style))
                    {
                        rst.Extension = Path.GetExtension(source.Substring(9));
                        rst.ExtensionGuessed = true;
                    }
                    return rst;
                }
                return null;
            });

            // The section is built and completed only after the resolver is attached, so inputs
            // resolved while building can reach the archive streams.
            BorderResolver pixConverter = new BorderResolver(root.Document.Source, context, canvas, options, packageContext);
            pixConverter.BuildSection((FormatElement)root);
            pixConverter.Complete();
            return pixConverter;
        }

		public string Name
		{
			get { return "Office2003Xml"; }
		}

		public bool SupportsStreaming
		{
			get
			{
				return false;
			}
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

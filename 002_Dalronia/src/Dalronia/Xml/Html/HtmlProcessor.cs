/*
 * Turns an HTML resource into laid-out pages. The first Process parses the resource with an
 * HtmlReader, attaches the shared RenderContext2 to the tree, and feeds the embedded default.css
 * through ParseFragment before calling Parse. It then hands the root to the second Process, which
 * applies styles for the configured media type. That method drives a DocumentFormatter through
 * Prepare, Layout and Finish, and returns the formatter itself as the PageSet. One RenderContext2,
 * built in the constructor, serves every document.
 */
using System;
using System.IO;
using System.Reflection;
using Dalronia.Collections;
using Dalronia.Configuration;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Css;
using Dalronia.Xml.Elements;
using Dalronia.Xml.Formatting;
using Dalronia.Xml.Layout;
using Dalronia.Xml.MathML;

namespace Dalronia.Xml.Html
{
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using ParseInput = Dalronia.Xml.ParseContext;
    internal class HtmlProcessor : IStreamProcessor, IProcessor, INamedItem
    {

        private readonly RenderContext2 context;
        private readonly AttributeNameTable config;
        private readonly PublisherContext provider;
        private readonly HtmlReader sharedReader;

        private readonly TagMap<Tag, Tag> queries;
        private readonly TagTable nameTable;
        private readonly ElementDefinition[] elementNames;

        private readonly string[] mime_types;

        private readonly string[] matching = new string[] { ".html", ".htm", ".xhtml" };

        public HtmlProcessor(PublisherContext provider)
        {
            this.nameTable = provider.TagTable;
            // Both processors are looked up by language name and cast with as, so a processor of
            // another type reaches RenderContext2 as null.
            INamedItem mathProcessor = provider.GetProcessor(MathMLProcessor.LanguageName);
            INamedItem svgImporter = provider.GetProcessor(SvgImporter.LanguageName);

            context = new RenderContext2(this.nameTable, mathProcessor as MathMLProcessor, svgImporter as SvgImporter);
            queries = new TagMap<Tag, Tag>();

            elementNames = new ElementDefinition[] { context.RootElement };
            mime_types = new string[] { "text/html", "application/xhtml+xml" };

            config = provider.AttributeNames;
            this.provider = provider;
            // When the provider is not Synchronized, one reader is built here and reused by every
            // call. Otherwise CreateReader builds a fresh reader for each call.
            if (!provider.Synchronized)
            {
                sharedReader = new HtmlReader(context.RootElement, this.nameTable, context.HtmlNamespace, config.NameTable);
            }
        }

        public string[] Extensions
        {
            get { return matching; }
        }

        public string[] Aliases
        {
            get { return mime_types; }
        }

        public PageSet Process(Resource source, IRenderContext renderer, Log log, BoundingBox variables)
        {
            HtmlReader parser = CreateReader();

            XmlTree document = parser.LoadDocument(source, log);
            if (document == null) return null;
            // ElementNode2 reads this entry back from AttachedData to get its marker,
            // pseudo-element and text-parser objects. It therefore has to be added before any
            // styling or formatting runs.
            document.AttachedData.Add(NodeKind.RenderContext2, context);
            // default.css must be embedded in this assembly under exactly that name. If the stream
            // is missing, an InvalidOperationException is thrown rather than continuing without
            // the default rules.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("default.css"))
            {
                if (stream == null) throw new InvalidOperationException("Lost Embedded resources");
                StreamReader reader = new StreamReader(stream);
                parser.ParseFragment(reader.ReadToEnd());
            }

            parser.Parse();

            // A document without a root yields null rather than an empty page set.
            if (document.RootNode == null) return null;

            return Process(document.RootNode, document.Store, renderer, log, variables);
        }

        private HtmlReader CreateReader()
        {
            if (!this.provider.Synchronized)
            {
                return sharedReader;
            }

            return new HtmlReader(context.RootElement, nameTable, context.HtmlNamespace, config.NameTable);
        }

        public string Name
        {
            get { return "HTML"; }
        }

        public bool IsEnabled
        {
            get { return false; }
        }

        public TagMap<Tag, Tag> Mappings
        {
            get { return queries; }
        }

        public ElementDefinition[] Attachments
        {
            get { return elementNames; }
        }

        public PageSet Process(IXmlNode root, StyleSheet styles, IRenderContext renderer, Log log, BoundingBox variables)
        {
            ContentParser pname = new ContentParser(this.nameTable, config.NameTable);
            ContentWriter transformer = new ContentWriter(root.Tree.Store, context.DefaultStyles, pname);

            // The entry stored under PageSetting.Footer must be an HtmlInputSettings, or the cast
            // throws. Its Media value, "print" by default, selects the parse scope.
            HtmlInputSettings settings = (HtmlInputSettings)renderer.Target.Settings[PageSetting.Footer];

            ParseScope ns = pname.CreateScope(ParseInput.Create(settings.Media));

            transformer.Apply(root, ns, true);

            // The root must be an ElementNode2. Prepare, Layout and Finish are called in that
            // order, and the formatter is returned as the page set.
            DocumentFormatter formatter = new DocumentFormatter((ElementNode2)root, context, config, this.provider, renderer, variables);
            formatter.Prepare();
            formatter.Layout(renderer.Target, renderer.Target.PageSettings);
            formatter.Finish();
            return formatter;
        }

        public RenderContext2 Converter
        {
            get { return context; }
        }
    }
}

/*
 * A format handler that renders a VML tree as a single page of a Document. Process resolves styles
 * onto the tree and makes sure the owner has a parser factory service. It then builds a render
 * context from the caller's bounds and opens a page on the layout. After drawing the root frame
 * into the layout's destination, it closes the page and adds it to the returned document.
 */
namespace Dalronia.Layout.TextPaths
{
    using Dalronia.Collections;
    using Dalronia.IO;
    using Dalronia.Publisher;
    using Dalronia.Publisher.Layouts;
    using Dalronia.Publisher.Formats;
    using Dalronia.Xml;
    using Dalronia.Xml.Styles;
    using System;
    
    internal class VmlProcessor : IXmlFormat, IImageFormat
    {
        private readonly VmlContext context;
        
        private readonly FormatRegistry registry;
        
        private readonly ElementContext[] shapes;
        
        private readonly OutputStream streams;
        
        private readonly OrderedMap<Tag, Tag> tagMap = new OrderedMap<Tag, Tag>();
        
        public VmlProcessor(VmlContext context, FormatRegistry registry)
        {
            this.context = context;
            this.registry = registry;
            this.streams = registry.Streams;
            this.shapes = context.Shapes;
        }
        
        public string Name
        {
            get
            {
                return "VML";
            }
        }
        
        public bool IsMultiPage
        {
            get
            {
                return true;
            }
        }
        
        public OrderedMap<Tag, Tag> TagMap
        {
            get
            {
                return this.tagMap;
            }
        }
        
        public ElementContext[] Shapes
        {
            get
            {
                return this.shapes;
            }
        }
        
        public Document Process(XmlNode root, XmlContext xmlContext, ILayout layout, Log log, Rectangle2 bounds)
        {
            Document document = new Document(root.Owner.Source);
            NameResolver resolver = new NameResolver(this.registry.Names, this.registry.ParserFactory.Namespaces);
            StyleResolver styleResolver = new StyleResolver(root.Owner.Styles, this.context.StyleSheet, resolver);
            styleResolver.Apply(root, StyleScope.All, true);
            // The parser factory is registered only when absent, so repeated calls on the same
            // owner add it once.
            if (!root.Owner.Services.Keys.Contains(DocumentKey.ParserFactory))
            {
                root.Owner.Services.Add(DocumentKey.ParserFactory, this.registry.ParserFactory);
            }
            RenderContext renderContext = new RenderContext(root.Owner, bounds, this.context, this.streams, layout.Options.Fonts, layout.Log);
            // The render context keeps the caller's bounds, while the page itself is given
            // unbounded extent.
            bounds = Rectangle2.Infinite();
            PageContext page = new PageContext(document, bounds);
            int pageIndex = layout.BeginPage(bounds, page);
            // With no destination, the page is still opened, closed and added, but stays empty.
            if (layout.Dest != null)
            {
                // Drawing goes to the layout's destination on this page, with the root treated as
                // an ElementFrame.
                renderContext.Target = layout.Dest;
                renderContext.SetPage(page);
                ((ElementFrame) root).Draw(renderContext);
            }
            layout.EndPage(pageIndex);
            document.Pages.Add(page);
            return document;
        }
        
        public string[] Resources
        {
            get
            {
                return null;
            }
        }
    }
}

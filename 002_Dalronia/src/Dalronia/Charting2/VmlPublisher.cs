/*
 * A processor named "VML" that renders a chart node into a PageSet holding one page. The
 * constructor captures options and context. Process writes the node content through ContentWriter,
 * registers the publisher styles on the tree if they are not already there, builds a
 * ShapeRenderer, and draws the chart into the render context's destination when one exists.
 */
namespace Dalronia.Charting2 {
    using System;
    using System.Diagnostics;
    using System.Security;
    using System.Xml;
    using Dalronia.Publisher.Paging;
    using Dalronia.Xml;
    using Dalronia.Xml.Css;
    
    internal class VmlPublisher : IProcessor, INamedItem {
        
        private readonly RenderOptions renderOptions;
        
        private readonly Dalronia.Publisher.PublisherContext publisherContext;
        
        private readonly Dalronia.Xml.QualifiedName[] attachments;
        
        private readonly Dalronia.IO.ResourceResolver resolver;
        
        /// <summary>
        /// Starts empty, and nothing shown here adds to it; it is exposed through Mappings.
        /// </summary>
        private readonly Dalronia.Collections.TagMap<Tag, Tag> mappings = new Dalronia.Collections.TagMap<Tag, Tag>();
        
        public VmlPublisher(RenderOptions renderOptions, Dalronia.Publisher.PublisherContext publisherContext) {
            this.renderOptions = renderOptions;
            this.publisherContext = publisherContext;
            this.resolver = publisherContext.Resolver;
            this.attachments = renderOptions.Attachments;
        }
        
        public string Name {
            get {
                return "VML";
            }
        }
        
        public bool IsEnabled {
            get {
                return true;
            }
        }
        
        public Dalronia.Collections.TagMap<Tag, Tag> Mappings {
            get {
                return this.mappings;
            }
        }
        
        public Dalronia.Xml.QualifiedName[] Attachments {
            get {
                return this.attachments;
            }
        }
        
        /// <summary>
        /// The incoming box sizes the renderer and is then replaced with an empty box for the page
        /// and the item. The node must be a ChartElement whenever Dest is non-null. The begun item
        /// is always skipped, and a page is added even when nothing was drawn.
        /// </summary>
        public PageSet Process(IXmlNode node, StyleSheet styleSheet, Dalronia.Publisher.Rendering.IRenderContext renderContext, Log log, BoundingBox box) {
            PageSet pageSet = new PageSet(node.Tree.Source);
            ContentParser parser = new ContentParser(this.publisherContext.Settings, this.publisherContext.Styles.Factory);
            ContentWriter writer = new ContentWriter(node.Tree.Root, this.renderOptions.Namespaces, parser);
            writer.Write(node, ParseScope.All, true);
            // Styles are added only once per tree, so an existing entry is left as it is.
            if (!node.Tree.Resources.Keys.Contains(NodeKind.Styles)) {
                node.Tree.Resources.Add(NodeKind.Styles, this.publisherContext.Styles);
            }
            ShapeRenderer renderer = new ShapeRenderer(node.Tree, box, this.renderOptions, this.resolver, renderContext.Target.Device, renderContext.Log);
            // The renderer was built with the original box before this reset.
            box = BoundingBox.Empty();
            PageContext page = new PageContext(pageSet, box);
            int item = renderContext.BeginItem(box, page);
            // With no destination, Prepare is never called.
            if ((renderContext.Dest != null)) {
                renderer.Context = renderContext.Dest;
                renderer.SetDocument(page);
                ((ChartElement)node).Prepare(renderer);
            }
            renderContext.SkipItem(item);
            pageSet.Pages.Add(page);
            return pageSet;
        }
        
        /// <summary>
        /// Null means no alternative names.
        /// </summary>
        public string[] Aliases {
            get {
                return null;
            }
        }
    }
}

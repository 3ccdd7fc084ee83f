/*
 * Turns an SVG element tree into a PageBuilder as one transform step of a DocumentPublisher. The
 * constructor takes the tag table, property registry and file provider from the publisher and maps
 * the svg prefix to the SVG namespace URI. Process resolves CSS styles onto the node, renders it
 * through a RenderContext over the context's source, and returns a page holding one
 * PropertyBinding block.
 */
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Svg.Elements;

namespace Dalronia.Xml.Svg {
	using PageBounds = Dalronia.BoundingBox;
	using ElementHandler = Dalronia.Xml.QualifiedName;
	using ElementNode = Dalronia.Xml.IXmlNode;
  public class SvgProcessor : ITransformStep, INamed {
    private readonly SvgSchema schema;
    private readonly TagTable tags;
    private readonly PropertyRegistry properties;
    private readonly FileProvider fileProvider;
    private readonly ChainedDictionary<Tag, Tag> namespaces;
    private readonly ElementHandler[] handlers;

    public SvgProcessor(DocumentPublisher publisher) {
      tags = publisher.NodeCache;
      schema = new SvgSchema(tags);
      properties = publisher.DocumentReader;
      namespaces = new ChainedDictionary<Tag, Tag>();
      namespaces.Add(tags.Intern("svg"), tags.Intern("http://www.w3.org/2000/svg"));
      // The only element name this step reports through Handlers.
      handlers = new ElementHandler[] { schema.SvgElement };
      fileProvider = publisher.InputOptions;
    }

    public string Name {
      get { return "SVG"; }
    }

    public bool CanExport {
      get { return true; }
    }

    public ElementHandler[] Handlers {
      get { return handlers; }
    }

    ChainedDictionary<Tag, Tag> ITransformStep.TagMap2 {
      get { return namespaces; }
    }

    public PageBuilder Process(ElementNode node, StyleSheet styleSheet, IProcessingContext context, Log log, PageBounds bounds) {
      CssParser parser = new CssParser(properties.Names, tags, properties.Entries);
      StyleResolver resolver = new StyleResolver(node.Content.Owner, schema.Style, parser);
      resolver.ApplyStyles(node, PrintFlags.All);

      // The cast throws InvalidCastException if the node is not an SvgTextElement.
      SvgTextElement root = (SvgTextElement)node;
      root.CreateTextCategoryBuilder(context.Factory.Configuration);

      // Without caller bounds, rendering uses a default box built from 0, 0, 600 and 800.
      if(bounds == null)
        bounds = new PageBounds(0d, 0d, 600d, 800d);

      PageBuilder page = new PageBuilder(node.Content.Source);
      PropertyBinding binding = new PropertyBinding(page, (PageBounds)null);
      page.Blocks.Add(binding);

      // The scope opened here is closed after rendering. When there is no source, nothing is
      // rendered and the page comes back with a binding that has no default value.
      int scope = context.Open(null, binding);
      if(context.Source != null) {
        // The source's state is saved before the visit and restored after it, so rendering leaves
        // the source as it was.
        int state = context.Source.SaveState();
        RenderContext renderContext = new RenderContext(context.Source, bounds, log, fileProvider, node.Content.Source, 0, schema);
        root.TextCategoryBuilder.Resolver = renderContext;
        root.Accept(renderContext);
        context.Source.RestoreDepth(state);

        // If rendering set no default value, the source's bounds are used instead.
        if(page.Blocks[0].DefaultValue == null)
          binding.DefaultValue = context.Source.Bounds;
      }
      context.Close(scope);

      return page;
    }
  }
}

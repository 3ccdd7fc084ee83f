/*
 * Publishes document elements through a DocumentPublisher, giving each new request its own
 * ImageLayout as the processing context. Pages built from XML nodes are kept in a string-keyed
 * cache, so asking again for the same node returns the same PageBuilder instead of publishing it
 * twice. The font resolver is built once, in the constructor, from the context's font settings and
 * the publisher's pipeline.
 */
namespace Dalronia.Publisher {
  using PageBounds = Dalronia.BoundingBox;
  public class ElementPublisher {
    private readonly Dalronia.Publisher.Rendering.PublishingContext context;
    private readonly Dalronia.Publisher.DocumentPublisher publisher;
    private readonly Dalronia.Fonts.Callbacks.FontResolver resolver;
    private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Publisher.Layout.PageBuilder> cache;

    public ElementPublisher(Dalronia.Publisher.Rendering.PublishingContext context, Dalronia.Publisher.DocumentPublisher publisher) {
      this.context = context;
      this.publisher = publisher;
      // The configuration entry is cast directly, so a value that is not a FontSettings throws
      // InvalidCastException here.
      resolver = new Dalronia.Fonts.Callbacks.FontResolver((Dalronia.Publisher.Configuration.FontSettings)context.configuration[Dalronia.Configuration.PageSetting.FontSettings], publisher.Pipeline);
      cache = new Dalronia.Collections.StringKeyDictionary<Dalronia.Publisher.Layout.PageBuilder>(false, new Dalronia.Collections.CacheSegment<Dalronia.Publisher.Layout.PageBuilder>[0]);
    }

    public Dalronia.Fonts.Callbacks.FontResolver Resolver { get { return resolver; } }

    public Dalronia.Publisher.Layout.PageBuilder GetOrAppend(Dalronia.IO.DataSource source, Log log, PageBounds bounds) {
      Dalronia.Publisher.Layout.PageBuilder cached;
      // A null source skips the cache lookup and is published with a fresh layout.
      if (source != null && cache.TryGetValue(source.Location, out cached)) {
        return cached;
      }
      Dalronia.Publisher.Rendering.ImageLayout layout = new Dalronia.Publisher.Rendering.ImageLayout(bounds, context, log);
      return Append(source, (Dalronia.Publisher.Rendering.IProcessingContext)layout, log, bounds);
    }

    public Dalronia.Publisher.Layout.PageBuilder GetOrAppend(Dalronia.Xml.IXmlNode node, Dalronia.Xml.Styles.StyleSheet styleSheet, Log log, PageBounds bounds, Dalronia.Publisher.Layout.PageBuilder parent) {
      // The key joins location, line and position, for example "a.xml#12#5", so two elements in
      // one file get separate entries.
      string key = string.Format("{0}#{1}#{2}", node.Content.Source.Location, node.LineNumber, node.LinePosition);
      Dalronia.Publisher.Layout.PageBuilder cached;
      if (cache.TryGetValue(key, out cached)) {
        return cached;
      }
      Dalronia.Publisher.Rendering.ImageLayout layout = new Dalronia.Publisher.Rendering.ImageLayout(bounds, context, log);
      // The parent is set before publishing so the new layout is tied to the enclosing page.
      layout.Parent = parent;
      Dalronia.Publisher.Layout.PageBuilder page = publisher.Append(node, styleSheet, (Dalronia.Publisher.Rendering.IProcessingContext)layout, log, bounds);
      // The indexer overwrites any existing entry, and later calls for the same node position
      // return this page.
      cache[key] = page;
      return page;
    }

    /// <summary>
    /// The adapter is passed on as the processing context, together with an explicit format.
    /// </summary>
    internal Dalronia.Publisher.Layout.PageBuilder Append(Dalronia.IO.DataSource source, string format, Dalronia.Publisher.Layout.PageSourceAdapter adapter, Log log, PageBounds bounds) {
      return publisher.Append(source, format, (Dalronia.Publisher.Rendering.IProcessingContext)adapter, log, bounds);
    }

    public Dalronia.Publisher.Layout.PageBuilder Append(Dalronia.IO.DataSource source, Dalronia.Publisher.Rendering.IProcessingContext processingContext, Log log, PageBounds bounds) {
      return publisher.Append(source, processingContext, log, bounds);
    }

    /// <summary>
    /// The result comes from the publisher's MIME format check, and this cache is not consulted.
    /// </summary>
    public bool IsCached(string format) {
      return publisher.HasMimeFormat(format);
    }
  }
}

/*
 * Turns an XML node tree of the word-processing 2003 kind into laid-out pages. Process resolves
 * styles onto the tree, then hooks a resolver onto the tree so that URIs with the wordml: prefix
 * are served from the document's media store. After that it formats the root element and lays out
 * pages through a SectionFormatter, which it returns as the page set. The processor is registered
 * under one fixed name, with no aliases.
 */
using System;
using System.IO;
using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Css;

namespace Dalronia.Layout.Formatting
{
    internal class Office2003XmlPublisher : IProcessor, INamedItem
    {
        private readonly DocumentFormat options;
        private readonly TagMap<Tag, Tag> mappings;
        private readonly ElementDefinition[] attachments;
        private readonly PublisherContext context;

        public Office2003XmlPublisher(PublisherContext context, DocumentFormat options)
        {
            this.context = context;
            this.options = options;
            this.attachments = options.Attachments;
            this.mappings = new TagMap<Tag, Tag>();
            // The map is seeded with one pair: the tag for the w prefix, keyed to the tag for the
            // namespace URI given here.
            this.mappings.Add(context.TagTable.GetTag("w"), context.TagTable.GetTag("http://schemas.microsoft.com/office/word/2003/wordml"));
        }

        public DocumentFormat Options
        {
            get { return options; }
        }

        public TagMap<Tag, Tag> Mappings
        {
            get { return mappings; }
        }

        public ElementDefinition[] Attachments
        {
            get { return attachments; }
        }

        public PageSet Process(IXmlNode node, StyleSheet styles, IRenderContext renderContext, Log log, BoundingBox bounds)
        {
            // The media store is built from the tree before any formatting, because the resolver
            // registered below reads its streams during layout.
            var media = new Docx2.MediaStore(node.Tree, options);
            GC.Collect();
            AttributeNameTable names = context.Attributes;
            ContentParser parser = new ContentParser(context.TagTable, names.Properties);
            ContentWriter writer = new ContentWriter(node.Tree.Store, options.Styles, parser);
            writer.Apply(node, ParseScope.All, true);
            // The resolver is added to the tree's Resolving event before the formatter runs, so
            // resources referenced while formatting go through the media store.
            node.Tree.Resolving += new XmlTree.UriResolver(new WordmlUriResolver(media).Resolve);
            SectionFormatter formatter = new SectionFormatter(node.Tree.Source, context, renderContext, bounds, options);
            //Добавляем контент к документу
            formatter.FormatSection((ElementNode)node);
            formatter.LayoutPages();
            return formatter;
        }

        public string Name
        {
            get { return "Office2003Xml"; }
        }

        public bool IsEnabled
        {
            get { return false; }
        }

        public string[] Aliases
        {
            get { return null; }
        }

        private class WordmlUriResolver
        {
            private Docx2.MediaStore media;

            public WordmlUriResolver(Docx2.MediaStore media)
            {
                this.media = media;
            }

            internal Resource Resolve(string uri, string contentType, ResourceResolver resolver, XmlTree tree, IXmlNode node)
            {
                // A null or empty URI is an error rather than a miss, while any URI that does not
                // have the wordml: prefix just gives null.
                if (string.IsNullOrEmpty(uri))
                    throw new IOException("source cannot be empty!");

                //check if package provides media item
                if (uri.StartsWith("wordml:"))
                {
                    Stream stream;
                    // The full URI, prefix included, is the key for the media stream.
                    media.Streams.TryGetValue(uri, out stream);
                    if (stream == null)
                        return null;
                    // The stream is rewound because the same stream can be handed out for more
                    // than one resolve.
                    stream.Position = 0;
                    Resource resource = Resource.Create(
                        stream, tree.Source.Location,
                        contentType, tree.Source,
                        string.Format("{0}#{1}", tree.Source.Location, uri.Substring(9)), false, resolver);

                    // With no content type given, the extension is taken from the URI and the
                    // resource is marked cacheable.
                    if (resource != null && string.IsNullOrEmpty(contentType))
                    {
                        resource.Extension = Path.GetExtension(uri.Substring(9));
                        resource.IsCacheable = true;
                    }
                    return resource;
                }

                return null;
            }
        }
    }
}

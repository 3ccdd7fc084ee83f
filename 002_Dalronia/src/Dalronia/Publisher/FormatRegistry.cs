/*
 * Routes an input to a format that turns it into a Document drawn through an ILayout. Stream
 * formats are indexed by name, lower-cased extension and lower-cased mime type. XML formats are
 * indexed by their root elements, whose lists and tag maps feed the parser from CreateParser. The
 * Append overload without a format name tries the mime type, then the extension, then an XML
 * parse, then every registered format in order; the named overload tries one format, and the node
 * overload dispatches on the element name. A route that finds nothing ends in NotFoundFormat.
 */
namespace Dalronia.Publisher
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Dalronia;
    using Dalronia.Collections;
    using Dalronia.IO;
    using Dalronia.Fonts;
    using Dalronia.Publisher.Formats;

    internal class FormatRegistry
    {
        /// <summary>
        /// Matches only a whole value: a type/subtype pair of letters, digits and hyphens,
        /// optionally followed by exactly "; charset=" and a name. For "text/html; charset=utf-8"
        /// the groups give "text/html" and "utf-8"; "application/xhtml+xml" fails on the plus sign.
        /// </summary>
        private static readonly Regex contentTypePattern = new Regex("^(?<mime>[A-Za-z0-9\\-]+/[A-Za-z0-9\\-]+)(; charset=(?<charset>[A-Za-z0-9\\-]+))?$", RegexOptions.Compiled);
        private readonly NameLookup names;
        private readonly Dalronia.Xml.Styles.XmlParserFactory parserFactory;
        private Dalronia.Xml.XmlParser sharedParser;
        private readonly Dalronia.Text.LocaleTable locales;
        private readonly OutputStream outputStream;
        private readonly FontCache fontCache;
        private readonly Dalronia.Publisher.Formats.NotFoundFormat notFoundFormat;
        private readonly List<Dalronia.Xml.ElementContext> rootElements;
        private readonly OrderedMap<Tag, Tag> tagMap;
        private readonly bool synchronized;
        private readonly Dalronia.Collections.OrderedMap<string, Dalronia.Publisher.Formats.FormatBase> formatsByExtension = new Dalronia.Collections.OrderedMap<string, Dalronia.Publisher.Formats.FormatBase>();
        /// <summary>
        /// Keys are stored lower-cased, and Append looks them up with the mime type as
        /// SplitContentType returns it, without changing its case.
        /// </summary>
        private readonly Dalronia.Collections.OrderedMap<string, Dalronia.Publisher.Formats.FormatBase> formatsByMimeType = new Dalronia.Collections.OrderedMap<string, Dalronia.Publisher.Formats.FormatBase>();
        /// <summary>
        /// Holds every FormatBase registration in order, duplicates included; this order decides
        /// the last fallback pass of the auto-detecting Append.
        /// </summary>
        private readonly List<Dalronia.Publisher.Formats.FormatBase> formats = new List<Dalronia.Publisher.Formats.FormatBase>();
        private readonly OrderedMap<Dalronia.Xml.ElementContext, Dalronia.Publisher.Formats.IXmlFormat> xmlFormatsByElement = new OrderedMap<Dalronia.Xml.ElementContext, Dalronia.Publisher.Formats.IXmlFormat>();
        internal NamedSet<Dalronia.Xml.ElementContext> ElementsByName = new NamedSet<Dalronia.Xml.ElementContext>();
        internal OrderedMap<string, Dalronia.Publisher.Formats.IImageFormat> FormatsByName = new OrderedMap<string, Dalronia.Publisher.Formats.IImageFormat>();
        /// <summary>
        /// Mime types of XML formats, kept as given and not lower-cased; only IsKnownType reads
        /// them, so they do not route Append.
        /// </summary>
        private readonly List<string> xmlMimeTypes = new List<string>();

        public FormatRegistry(bool synchronized, OutputStream outputStream, FontCache fontCache)
        {
            this.synchronized = synchronized;
            this.notFoundFormat = new Dalronia.Publisher.Formats.NotFoundFormat();
            this.names = new NameLookup(0x12fd, true) { n35A7 = true };
            this.parserFactory = new Dalronia.Xml.Styles.XmlParserFactory(this.names);
            this.rootElements = new List<Dalronia.Xml.ElementContext>(7);
            this.tagMap = new OrderedMap<Tag, Tag>();
            this.sharedParser = null;
            // The locale table comes from the embedded resource locales.xml. A missing resource
            // stops construction, and the finally block disposes the stream whether or not
            // LocaleTable.Create throws.
            Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("locales.xml");
            XmlReader reader;
            try
            {
                if (manifestResourceStream == null)
                {
                    throw new InvalidOperationException("Resources don't contain locales.xml");
                }
                reader = XmlReader.Create(manifestResourceStream);
                this.locales = Dalronia.Text.LocaleTable.Create(reader);
            }
            finally
            {
                if (manifestResourceStream != null)
                {
                    manifestResourceStream.Dispose();
                }
            }
            this.outputStream = outputStream ?? new OutputStream(synchronized);
            // Only a cache built here gets the two ResolverFactory resolvers, added in this order;
            // a cache passed in is used as it is.
            if (fontCache == null)
            {
                fontCache = new FontCache();
                fontCache.n0216(ResolverFactory.n3E99(outputStream, fontCache));
                fontCache.n0216(ResolverFactory.n3EA0(fontCache));
            }
            this.fontCache = fontCache;
        }
        public bool Synchronized
        {
            get
            {
                return this.synchronized;
            }
        }
        public FontCache Resolvers
        {
            get
            {
                return this.fontCache;
            }
        }
        public OutputStream Streams
        {
            get
            {
                return this.outputStream;
            }
        }
        public NameLookup Names
        {
            get
            {
                return this.names;
            }
        }
        public Dalronia.Xml.Styles.XmlParserFactory ParserFactory
        {
            get
            {
                return this.parserFactory;
            }
        }
        public Dalronia.Text.LocaleTable Locales
        {
            get
            {
                return this.locales;
            }
        }
        public void Register(FormatBase format)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }
            // The first format registered under a name keeps it. A later one with the same name is
            // still indexed by extension and mime type and added to the ordered list, but
            // FindFormat and the named Append never reach it.
            if (!this.FormatsByName.ContainsKey(format.Name))
            {
                this.FormatsByName.Add(format.Name, format);
            }
            this.formats.Add(format);
            if (format.Extensions != null)
            {
                foreach (string extension in format.Extensions)
                {
                    string key = extension.ToLowerInvariant();
                    // A key claimed by two formats is set to null rather than left with the first
                    // one. The lookup then yields null, and Append skips such a result.
                    if (this.formatsByExtension.ContainsKey(key))
                    {
                        this.formatsByExtension[key] = null;
                        continue;
                    }
                    this.formatsByExtension.Add(key, format);
                }
            }
            if (format.MimeTypes != null)
            {
                foreach (string mimeType in format.MimeTypes)
                {
                    string key = mimeType.ToLowerInvariant();
                    if (this.formatsByMimeType.ContainsKey(key))
                    {
                        this.formatsByMimeType[key] = null;
                        continue;
                    }
                    this.formatsByMimeType.Add(key, format);
                }
            }
        }
        public IImageFormat FindFormat(string name)
        {
            IImageFormat format;
            this.FormatsByName.TryGetValue(name, out format);
            return format;
        }
        /// <summary>
        /// Unlike the FormatBase overload this adds nothing to the extension or mime maps, so the
        /// auto-detecting Append reaches an XML format through the XML parse.
        /// </summary>
        public void Register(IXmlFormat format)
        {
            if (format.RootElements == null)
            {
                throw new InvalidOperationException("IXmlInputFormat should have root elements.");
            }
            if (!this.FormatsByName.ContainsKey(format.Name))
            {
                this.FormatsByName.Add(format.Name, format);
            }
            // Each root element is mapped to this format for the node overload of Append, added to
            // the list the parser is created with, and set in ElementsByName under its n41E5.
            foreach (Dalronia.Xml.ElementContext element in format.RootElements)
            {
                this.xmlFormatsByElement.Add(element, format);
                this.rootElements.Add(element);
                this.ElementsByName.Set(element.n41E5, element);
            }
            foreach (KeyValuePair<Tag, Tag> pair in format.TagMap)
            {
                this.tagMap.Add(pair.Key, pair.Value);
            }
            if (format.MimeTypes != null)
            {
                foreach (string mimeType in format.MimeTypes)
                {
                    this.xmlMimeTypes.Add(mimeType);
                }
            }
        }
        /// <summary>
        /// Both outputs are null for a null or empty input. A value the pattern rejects, such as
        /// "text/html;charset=utf-8" with no space, comes back whole as the mime type with a null
        /// charset.
        /// </summary>
        public static void SplitContentType(string contentType, out string mimeType, out string charset)
        {
            mimeType = charset = null;
            if (!string.IsNullOrEmpty(contentType))
            {
                Match match = contentTypePattern.Match(contentType);
                if (match.Success)
                {
                    mimeType = match.Groups["mime"].Value;
                    charset = match.Groups["charset"].Value;
                }
                else
                {
                    mimeType = contentType;
                }
            }
        }
        /// <summary>
        /// A null source goes straight to NotFoundFormat, and an unknown name throws. A format that
        /// is neither FormatBase nor IXmlFormat is never run, and the call ends in NotFoundFormat.
        /// </summary>
        public Document Append(Dalronia.IO.InputSource source, string formatName, Layouts.ILayout layout, Log log, Rectangle2 bbox)
        {
            if (source == null)
            {
                return this.notFoundFormat.Process(source, layout, log, bbox);
            }
            if (!this.FormatsByName.TryGetValue(formatName, out IImageFormat format))
            {
                throw new InvalidOperationException("Unknown input format.");
            }
            if (format is FormatBase)
            {
                // When the stream from n03B9 can seek, its position goes back to 0 before an XML
                // format's Process reads it.
                if (format is IXmlFormat && source.n03B9().CanSeek)
                {
                    source.n03B9().Position = 0L;
                }
                // A null result is not final: an XML format gets a second try by parsing below,
                // and any other format ends in NotFoundFormat.
                Document result = ((FormatBase) format).Process(source, layout, log, bbox);
                if (result != null)
                {
                    return result;
                }
            }
            if (format is IXmlFormat)
            {
                Dalronia.Xml.ParseContext parsed;
                if (format is FormatBase)
                {
                    source.n428D();
                }
                Dalronia.Xml.XmlParser parser = this.CreateParser();
                try
                {
                    // Any parse exception is swallowed and treated as no result, so a malformed
                    // document ends in NotFoundFormat.
                    parsed = parser.Parse(source, log);
                }
                catch
                {
                    parsed = null;
                }
                // The parse is accepted only when its root element maps to the requested format; a
                // root that belongs to another XML format is not handed over to that one.
                if ((parsed != null) && (this.xmlFormatsByElement[parsed.n4219.Name] == format))
                {
                    return this.Append(parsed.n4219, parsed.n4243, layout, log, bbox);
                }
            }
            return this.notFoundFormat.Process(source, layout, log, bbox);
        }
        /// <summary>
        /// When a mime or extension format returns null, detection goes on only if source.n42F4 is
        /// true; otherwise the result is NotFoundFormat.
        /// </summary>
        public Document Append(InputSource source, Layouts.ILayout layout, Log log, Rectangle2 bbox)
        {
            if (source == null)
            {
                return this.notFoundFormat.Process(source, layout, log, bbox);
            }
            string charset;
            string mimeType;
            SplitContentType(source.ContentType, out mimeType, out charset);
            if (!(string.IsNullOrEmpty(mimeType) || !this.formatsByMimeType.TryGetValue(mimeType, out FormatBase byMimeType) || byMimeType == null))
            {
                Document result = byMimeType.Process(source, layout, log, bbox);
                if (result != null)
                {
                    return result;
                }
                if (!source.n42F4)
                {
                    return this.notFoundFormat.Process(source, layout, log, bbox);
                }
            }
            // This is reached when no mime format ran, or when that format returned null and n42F4
            // allowed going on. The same format may run again here and in the fallback loop.
            if (source.HasExtension && this.formatsByExtension.TryGetValue(source.n34DA, out FormatBase byExtension) && byExtension != null)
            {
                Document result = byExtension.Process(source, layout, log, bbox);
                if (result != null)
                {
                    return result;
                }
                if (!source.n42F4)
                {
                    return this.notFoundFormat.Process(source, layout, log, bbox);
                }
            }
            source.n428D();
            // An empty stream ends in NotFoundFormat without trying the parser or the fallback
            // formats.
            if (source.n03B9().Length == 0L)
            {
                return this.notFoundFormat.Process(source, layout, log, bbox);
            }
            Dalronia.Xml.XmlParser parser = this.CreateParser();
            Dalronia.Xml.ParseContext parsed;
            try
            {
                parsed = parser.Parse(source, log);
            }
            catch
            {
                parsed = null;
            }
            // A successful parse is final: a root that no XML format owns goes to NotFoundFormat
            // without the stream formats below being tried.
            if (parsed != null)
            {
                return this.Append(parsed.n4219, parsed.n4243, layout, log, bbox);
            }
            // Candidates run in registration order until one returns non-null; GdiFormat, for
            // example, returns null for data it cannot decode, which moves on to the next
            // candidate.
            foreach (FormatBase candidate in this.formats)
            {
                source.n428D();
                Document result = candidate.Process(source, layout, log, bbox);
                if (result != null)
                {
                    return result;
                }
            }
            return this.notFoundFormat.Process(source, layout, log, bbox);
        }
        /// <summary>
        /// Also true for mime keys cleared to null by a conflict, which Append then does not route.
        /// The argument is compared as given, so an upper-case value misses the lower-cased mime
        /// keys.
        /// </summary>
        internal bool IsKnownType(string contentType)
        {
            return this.xmlMimeTypes.Contains(contentType)||formatsByMimeType.ContainsKey(contentType);
        }
        /// <summary>
        /// In synchronized mode every call gets its own parser. Otherwise the first call creates
        /// one parser, and every later call returns that same instance.
        /// </summary>
        public Dalronia.Xml.XmlParser CreateParser()
        {
            if (this.synchronized)
            {
                return new Dalronia.Xml.XmlParser(this.rootElements, this.names, this, this.tagMap, this.parserFactory.n42F6);
            }
            if (this.sharedParser == null)
            {
                this.sharedParser = new Dalronia.Xml.XmlParser(this.rootElements, this.names, this, this.tagMap, this.parserFactory.n42F6);
            }
            return this.sharedParser;
        }
        /// <summary>
        /// Without a match the call goes to NotFoundFormat's node overload, which throws unless the
        /// layout is an ImageLayout.
        /// </summary>
        public Dalronia.Publisher.Formats.Document Append(Dalronia.Xml.XmlNode node, Dalronia.Xml.Styles.XmlContext context, Dalronia.Publisher.Layouts.ILayout layout, Log log, Rectangle2 bbox)
        {
            if (this.xmlFormatsByElement.TryGetValue(node.Name, out IXmlFormat xmlFormat))
            {
                return xmlFormat.Process(node, context, layout, log, bbox);
            }
            return this.notFoundFormat.Process(node, context, layout, log, bbox);
        }
    }
}

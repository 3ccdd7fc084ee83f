/*
 * Registers input formats and dispatches data sources to them, producing PageBuilder results. The
 * constructor loads hyphenation locales from an embedded resource ending in locales.xml and fills
 * in a default file provider and font setup when none are given. RegisterFormat indexes binary
 * formats by name, extension and MIME type. RegisterXmlFormat indexes XML formats by name and by
 * root element name, and merges their tag mappings. The Append overloads try formats either by
 * explicit name or in turn by MIME type, extension, XML root and then every binary format. If
 * nothing produces a result, they fall back to a not-found placeholder format.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Fonts.Callbacks;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher {
    using PageBounds = Dalronia.BoundingBox;
    /// <summary>
    /// Publication sections.
    /// </summary>
    public class DocumentPublisher {

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentPublisher"/> class.
        /// </summary>
        /// <param name="concurrent">if set to <c>true</c> publication possibly will be
        /// used in concurrent system.</param>
        /// <param name="fileProvider">The stream provider.</param>
        /// <param name="faceOptions">The font source.</param>
        public DocumentPublisher(bool concurrent, FileProvider fileProvider, FaceOptions faceOptions) {
            this.concurrent = concurrent;
            this.notFoundFormat = new NotFoundPlaceholderFormat();

            // This one tag table is passed to the property registry here and to every parser that
            // CreateParser builds.
            this.tags = new TagTable(1000, true);
            this.propertyRegistry = new Dalronia.Xml.Styles.PropertyRegistry(tags);

            this.rootNames = new List<QualifiedName>(7);

            this.tagMap = new ChainedDictionary<Tag, Tag>();

            // Left null until the first CreateParser call in non-concurrent mode.
            this.sharedParser = null;

            string resourceName = string.Empty;

            // Resource names usually carry a namespace prefix, so they are matched by suffix. The
            // first name that matches is used.
            foreach (string name in Assembly.GetExecutingAssembly().GetManifestResourceNames())
                if (name.EndsWith("locales.xml")) {
                    resourceName = name;
                    break;
                }

            // Without the locales resource the constructor cannot finish, so it throws here.
            if (string.IsNullOrEmpty(resourceName))
                throw new NotImplementedException("Resources don't contain locales.xml");

                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
                    if (stream == null)
                        throw new NotImplementedException("Resources don't contain locales.xml");

                    // MoveToContent skips the XML declaration and whitespace so that
                    // HyphenationDictionary.Create starts at the root element.
                    XmlReader xmlReader = XmlReader.Create(stream);
                    xmlReader.MoveToContent();
                    this.locales = HyphenationDictionary.Create(xmlReader);
                }

                // A null provider is replaced by one built with the same concurrent flag. This has
                // to happen before the font setup below, which uses this.fileProvider.
                this.fileProvider = fileProvider ?? new FileProvider(concurrent);
                // With no font options given, the system font folder is added first and the
                // standard fonts folder second.
                if (faceOptions == null) {
                    faceOptions = new FaceOptions();
                    faceOptions.AddFolder(FontFolder.LoadSystemFonts(this.fileProvider, faceOptions));
                    faceOptions.AddFolder(FontFolder.CreateStandardFonts(faceOptions));
                }

                this.faceOptions = faceOptions;
        }

        /// <summary>
        /// Gets the font manager.
        /// </summary>
        /// <value>The font manager.</value>
        public FaceOptions Pipeline {
            get {
                return faceOptions;
            }
        }

        /// <summary>
        /// Gets the stream provider.
        /// </summary>
        /// <value>The stream provider.</value>
        public FileProvider InputOptions {
            get {
                return fileProvider;
            }
        }

        /// <summary>
        /// Gets the string repository.
        /// </summary>
        /// <value>The string repository.</value>
        public TagTable NodeCache {
            get { return tags; }
        }

        public Dalronia.Xml.Styles.PropertyRegistry DocumentReader {
            get { return propertyRegistry; }
        }

        public HyphenationDictionary Locales {
            get { return locales; }
        }

        /// <summary>
        /// Registers an <see cref="IDataStep"/>.
        /// </summary>
        /// <param name="format">The <see cref="IDataStep"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="format"/> is <see langword="null"/>.</exception>
        public void RegisterFormat(IDataStep format) {
            if (format == null) throw new ArgumentNullException("format");

            // For a given name the first registration wins. A later format with the same name is
            // still added to binaryFormats and to the extension and MIME maps.
            if (!formatsByName.ContainsKey(format.Name))
                formatsByName.Add(format.Name, format);


            // Keeps registration order, which is the order the Append fallback tries. A format
            // registered twice appears twice.
            binaryFormats.Add(format);

            if (format.Extensions != null) {
                string key;
                foreach (string value in format.Extensions) {
                    key = value.ToLowerInvariant();

                    // An extension claimed by more than one format is marked ambiguous with a null
                    // entry, and the null stays for any further claims. For example, two formats
                    // both listing "PNG" and "png" leave key "png" as null, so Append skips
                    // extension dispatch for it.
                    if (formatsByExtension.ContainsKey(key))
                        formatsByExtension[key] = null;
                    else
                        formatsByExtension.Add(key, format);
                }
            }

            if (format.MimeTypes != null) {
                string key;
                foreach (string value in format.MimeTypes) {
                    key = value.ToLowerInvariant();

                    // MIME types are handled the same way: a MIME type shared by several formats
                    // maps to null.
                    if (formatsByMime.ContainsKey(key))
                        formatsByMime[key] = null;
                    else
                        formatsByMime.Add(key, format);
                }
            }
        }

        /// <summary>
        /// Registers an <see cref="ITransformStep"/>.
        /// </summary>
        /// <param name="format">The <see cref="ITransformStep"/>.</param>
        public void RegisterXmlFormat(ITransformStep format) {
            // Check Root Elements.
            if (format.Handlers == null)
                throw new InvalidOperationException("IXmlInputFormat should have root elements.");

            // The first registration under a name is kept in formatsByName.
            if (!formatsByName.ContainsKey(format.Name))
                formatsByName.Add(format.Name, format);

            // Each root name is recorded in three places: the root-to-format map used by Append,
            // the list handed to parsers, and rootIndex keyed by the root's HashKey.
            foreach (QualifiedName root in format.Handlers) {
                xmlFormatsByRoot.Add(root, format);
                rootNames.Add(root);
                rootIndex.Set(root.HashKey, root);
            }

            // Tag mappings from every XML format are merged into the single shared tagMap.
            foreach (KeyValuePair<Tag, Tag> pair in format.TagMap2)
                tagMap.Add(pair.Key, pair.Value);
        }

        private readonly TagTable tags;
        private readonly Dalronia.Xml.Styles.PropertyRegistry propertyRegistry;
        /// <summary>
        /// Reused across calls when concurrent is false.
        /// </summary>
        private XmlTreeParser sharedParser;
        private HyphenationDictionary locales;

        private readonly FileProvider fileProvider;
        private readonly FaceOptions faceOptions;

        private readonly NotFoundPlaceholderFormat notFoundFormat;
        private readonly List<QualifiedName> rootNames;
        private readonly ChainedDictionary<Tag, Tag> tagMap;
        private readonly bool concurrent;

        /// <summary>
        /// A null value marks an extension claimed by several formats; formatsByMime uses the same
        /// convention.
        /// </summary>
        private readonly ChainedDictionary<string, IDataStep> formatsByExtension = new ChainedDictionary<string, IDataStep>();
        private readonly ChainedDictionary<string, IDataStep> formatsByMime = new ChainedDictionary<string, IDataStep>();
        private readonly List<IDataStep> binaryFormats = new List<IDataStep>();
        private readonly ChainedDictionary<QualifiedName, ITransformStep> xmlFormatsByRoot = new ChainedDictionary<QualifiedName, ITransformStep>();

        internal Cache<QualifiedName> rootIndex = new Cache<QualifiedName>();
        internal ChainedDictionary<string, INamed> formatsByName = new ChainedDictionary<string, INamed>();

        /// <summary>
        /// Matches "type/subtype", optionally followed by exactly "; charset=name". For example,
        /// "text/html; charset=utf-8" gives mime "text/html" and charset "utf-8".
        /// "text/html;charset=utf-8" has no space, so the whole match fails.
        /// </summary>
        private static readonly Regex contentTypeRegex = new Regex("^(?<mime>[A-Za-z0-9\\-]+/[A-Za-z0-9\\-]+)(; charset=(?<charset>[A-Za-z0-9\\-]+))?$", RegexOptions.Compiled);

        public static void ParseContentType(string contentType, out string mime, out string charset) {
            // Both outputs stay null for empty input or a failed match. On a match without a
            // charset, charset becomes the empty string, because that is the Value of an unmatched
            // group.
            mime = charset = null;

            if (string.IsNullOrEmpty(contentType)) return;

            Match match = contentTypeRegex.Match(contentType);

            if (match.Success) {
                mime = match.Groups["mime"].Value;
                charset = match.Groups["charset"].Value;
            }
        }

        /// <summary>
        /// Appends the input to this <see cref="DocumentPublisher"/> instance.
        /// </summary>
        /// <param name="source">The stream to be appended.</param>
        /// <param name="formatName">The name of input format that should be used to parse stream.</param>
        /// <param name="context">The processing context.</param>
        /// <param name="log">The log.</param>
        /// <param name="bounds">The page bounds.</param>
        /// <returns>Appended <see cref="PageBuilder"/> instance.</returns>
        /// <exception cref="InvalidOperationException">Specified <paramref name="formatName"/> doesn't exist.</exception>
        public PageBuilder Append(DataSource source, string formatName, IProcessingContext context, Log log, PageBounds bounds) {
            // A null source goes straight to the placeholder format, and the null is passed
            // through to it.
            if (source == null) return this.notFoundFormat.Process(source, context, log, bounds);

            INamed format;

            // An unknown format name throws instead of falling back to the placeholder.
            if (!this.formatsByName.TryGetValue(formatName, out format))
                throw new InvalidOperationException("Unknown input format.");

            // A format may implement both interfaces, and its binary path is tried first. For a
            // format that can also read XML, a seekable stream is rewound to 0 before that
            // attempt.
            if (format is IDataStep) {
                if (format is ITransformStep && source.GetStream().CanSeek)
                    source.GetStream().Position = 0;

                PageBuilder result = ((IDataStep)format).Process(source, context, log, bounds);

                // A null result means the format declined, so control falls through to the XML
                // path.
                if (result != null)
                    return result;
            }

            if (format is ITransformStep) {
                if (format is IDataStep) {
                    // The binary attempt may have consumed the stream, so it is rewound before
                    // parsing.
                    source.ResetPosition();
                }

                XmlTreeParser parser = CreateParser();

                XmlTree xmlDocument;
                // Parse exceptions are swallowed and treated like a missing document, which leads
                // to the placeholder.
                try {
                    xmlDocument = parser.Parse(source, log);
                }
                catch {
                    xmlDocument = null;
                }

                if (xmlDocument != null) {
                    // The parsed document is accepted only when its root element is registered to
                    // the requested format. A root that belongs to another format ends at the
                    // placeholder.
                    if (this.xmlFormatsByRoot[xmlDocument.Element.Name] == format) {
                        return Append(xmlDocument.Element, xmlDocument.Owner, context, log, bounds);
                    }
                }
            }
            return this.notFoundFormat.Process(source, context, log, bounds);
        }

        /// <summary>
        /// Appends the input to this <see cref="DocumentPublisher"/> instance.
        /// </summary>
        /// <param name="source">The stream to be appended.</param>
        /// <param name="context">The processing context.</param>
        /// <param name="log">The log.</param>
        /// <param name="bounds">The page bounds.</param>
        /// <returns>Appended <see cref="PageBuilder"/> instance.</returns>        
        public PageBuilder Append(DataSource source, IProcessingContext context, Log log, PageBounds bounds) {
            if (source == null)
                return this.notFoundFormat.Process(source, context, log, bounds);

            IDataStep format;
            string mime, charset;

            ParseContentType(source.ContentType, out mime, out charset);


            // Dispatch order is MIME type, then extension, then XML sniffing, then every binary
            // format. Ambiguous null entries are skipped.
            if (!string.IsNullOrEmpty(mime) && formatsByMime.TryGetValue(mime, out format) && format != null) {
                PageBuilder result = format.Process(source, context, log, bounds);

                if (result != null)
                    return result;

                // The format declined, but the source cannot be rewound. Later attempts would read
                // an already-consumed stream, so the placeholder is returned at once.
                if (!source.CanReset)
                    return this.notFoundFormat.Process(source, context, log, bounds);
            }

            if (source.HasExtension && formatsByExtension.TryGetValue(source.Extension, out format) && format != null) {
                PageBuilder result = format.Process(source, context, log, bounds);

                if (result != null)
                    return result;

                if (!source.CanReset)
                    return this.notFoundFormat.Process(source, context, log, bounds);
            }

            XmlTreeParser parser = CreateParser();
            // The MIME and extension attempts may have read from the source, so it is rewound
            // before XML parsing.
            source.ResetPosition();

            // Unlike the named overload, this path does not catch parse exceptions.
            XmlTree xmlDocument = parser.Parse(source, log);

            if (xmlDocument != null) {
                // A root element with no registered format still reaches the placeholder, through
                // the IXmlNode overload.
                return Append(xmlDocument.Element, xmlDocument.Owner, context, log, bounds);
            }

            // Each binary format gets the stream set to position 0 through Position directly, and
            // the first non-null result wins.
            foreach (IDataStep binaryFormat in this.binaryFormats) {
                source.GetStream().Position = 0;
                PageBuilder result = binaryFormat.Process(source, context, log, bounds);

                if (result != null)
                    return result;
            }

            return this.notFoundFormat.Process(source, context, log, bounds);
        }

        internal bool HasMimeFormat(string mime) {
            // RegisterFormat stored the keys lowercased, so a mixed-case argument will not match.
            return formatsByMime.ContainsKey(mime);
        }

        public XmlTreeParser CreateParser() {
            // With concurrent set, every call builds a fresh parser. Otherwise the first call
            // creates sharedParser and every later call returns that same instance.
            if (concurrent)
                return new XmlTreeParser(this.rootNames, this.tags, this.tagMap, this.propertyRegistry.Names, this.propertyRegistry.Entries);
            else if (this.sharedParser == null) {
                this.sharedParser = new XmlTreeParser(this.rootNames, this.tags, this.tagMap, this.propertyRegistry.Names, this.propertyRegistry.Entries);
                return this.sharedParser;
            } else {
                return this.sharedParser;
            }
        }

        /// <summary>
        /// Appends the input to this <see cref="DocumentPublisher"/> instance.
        /// </summary>
        /// <param name="root">The root element of XML Document.</param>
        /// <param name="styleSheet">The style sheet of XML Document.</param>
        /// <param name="context">The processing context.</param>
        /// <param name="log">The log.</param>
        /// <param name="bounds">The page bounds.</param>
        /// <returns>Appended <see cref="PageBuilder"/> instance.</returns>
        public PageBuilder Append(IXmlNode root, Dalronia.Xml.Styles.StyleSheet styleSheet, IProcessingContext context, Log log, PageBounds bounds) {
            ITransformStep input;

            // Chooses the XML format by the root element's name. An unregistered root goes to the
            // placeholder.
            if (this.xmlFormatsByRoot.TryGetValue(root.Name, out input))
                return input.Process(root, styleSheet, context, log, bounds);

            return this.notFoundFormat.Process(root, styleSheet, context, log, bounds);
        }

        /// <summary>
        /// Whether the source reads as the input format registered under the kind's name; for an
        /// XML format the parsed root element must belong to that format as well.
        /// </summary>
        public bool Process(DataSource source, TransformKind kind, Log log) {
            INamed format;

            // The format is looked up by kind.ToString(), so the enum value's name must equal a
            // registered format name. A null source or an unknown name gives false.
            if (source == null || !this.formatsByName.TryGetValue(kind.ToString(), out format))
                return false;

            // A non-XML format is accepted on its name alone, without reading the source.
            if (!(format is ITransformStep))
                return true;

            // The source is rewound and parsed; parse exceptions propagate to the caller. The
            // result is true only when the root element maps back to this same format.
            source.ResetPosition();
            XmlTree xmlDocument = CreateParser().Parse(source, log);

            return xmlDocument != null && this.xmlFormatsByRoot[xmlDocument.Element.Name] == format;
        }

    }
}

/*
 * Holds a package's parts in a Hashtable keyed by part name. The table is built from an archive
 * (by path or stream), from a list of named streams, or from an XML node tree whose children each
 * describe a part. The archive and stream loaders first build a ContentTypesPart and go on only
 * when its LoadRelationships returns true. They then turn each entry name into a part name with a
 * leading slash, choose the part class by content type and skip names already present. Every
 * loader ends by calling LoadRelationships on each part except the content types part, over a copy
 * of the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

using Dalronia.Components;
using Dalronia.Publisher;
using Dalronia.Xml;


namespace Dalronia.Packaging
{
    public class PackageModel : System.Collections.IEnumerable
    {
        /// <summary>
        /// Set only by Load(IXmlNode, ...); LoadFromXml builds parts from its children.
        /// </summary>
        private Dalronia.Xml.IXmlNode document;
        /// <summary>
        /// Set only by FromStreams; maps entry names to their content streams.
        /// </summary>
        private Dictionary<string, Stream> streams;
        /// <summary>
        /// Set by Open(Stream, ...) and FromStreams; the other factories leave it null.
        /// </summary>
        private Dalronia.Xml.XmlTreeParser xmlParser;
        internal Dalronia.Components.ComponentGroup components;
        private n2366.n2367.n27E3.PackageArchive archive;
        private Uri baseUri;
        private ContentTypesPart contentTypes;
        private Dalronia.Publisher.DocumentPublisher publisher;
        private Dalronia.IO.FileProvider fileProvider;

        /// <summary>
        /// Part table keyed by part name. It is replaced by a new table when content types load;
        /// otherwise it keeps its earlier contents.
        /// </summary>
        private Hashtable parts = new Hashtable();
        /// <summary>
        /// Starts as PartRelationships.Empty and is not assigned anywhere in this class.
        /// </summary>
        internal PartRelationships relationships = PartRelationships.Empty;

        internal PackageModel()
        {

        }

        /// <summary>
        /// Sets baseUri to the file's full path with "//" appended; components, publisher, file
        /// provider and parser all stay null on this path.
        /// </summary>
        public static PackageModel Open(string path)
        {
            PackageModel model = new PackageModel();

            model.baseUri = new Uri(new FileInfo(path).FullName + "//");

            model.archive = new n2366.n2367.n27E3.PackageArchive(path);
            model.LoadFromArchive();

            return model;
        }
        public static PackageModel Open(Stream stream, bool leaveOpen, Dalronia.Components.ComponentGroup components, Dalronia.Collections.TagTable tagTable, Dalronia.IO.FileProvider fileProvider, Dalronia.Publisher.DocumentPublisher publisher)
        {
            PackageModel model = new PackageModel();

            // A FileStream supplies its file name as the base URI, without the trailing "//" used
            // elsewhere. Other streams get a new temporary file name; Path.GetTempFileName also
            // creates an empty file on disk.
            if (stream is FileStream)
            {
                model.baseUri = new Uri(((FileStream)stream).Name);
            }
            else
            {
                model.baseUri = new Uri(Path.GetTempFileName() + "//");
            }

            // leaveOpen is passed to the archive, which decides whether the caller's stream is
            // closed with it.
            model.archive = new n2366.n2367.n27E3.PackageArchive(stream, leaveOpen);
            model.components = components;
            model.FileProvider = fileProvider;
            model.publisher = publisher;

            // The parser is built from the components, the tag table and the publisher's
            // DocumentReader, so components and publisher must not be null here.
            model.xmlParser = new Dalronia.Xml.XmlTreeParser(
                components.Components
                , tagTable
                , null
                , publisher.DocumentReader.Names
                , publisher.DocumentReader.Entries);

            model.LoadFromArchive();

            return model;
        }

        /// <summary>
        /// document stays null on this path, so LoadFromXml skips part building and only runs the
        /// relationship pass over the empty table.
        /// </summary>
        public static PackageModel Load(string path)
        {
            PackageModel model = new PackageModel();

            model.baseUri = new Uri(new FileInfo(path).FullName + "//");
            model.LoadFromXml();

            return model;
        }
        /// <summary>
        /// As with Load(path), document stays null, so no parts are built.
        /// </summary>
        public static PackageModel Load(Stream stream)
        {
            PackageModel model = new PackageModel();
            model.baseUri = new Uri(Path.GetTempFileName() + "//");
            model.LoadFromXml();

            return model;
        }
        /// <summary>
        /// The only factory that sets document. LoadFromXml reads styles through publisher and
        /// attribute keys through components, so both must be set.
        /// </summary>
        public static PackageModel Load(IXmlNode document, ComponentGroup components, Dalronia.Publisher.DocumentPublisher publisher)
        {
            PackageModel model = new PackageModel();
            model.baseUri = new Uri(Path.GetTempFileName() + "//");
            model.document = document;
            model.components = components;
            model.publisher = publisher;
            model.LoadFromXml();

            return model;
        }

        public static PackageModel FromStreams(List<KeyValuePair<string, System.IO.Stream>> streams, ComponentGroup components, Dalronia.Collections.TagTable tagTable, Dalronia.IO.FileProvider fileProvider, Dalronia.Publisher.DocumentPublisher publisher)
        {
            PackageModel model = new PackageModel();

            model.baseUri = new Uri(Path.GetTempFileName() + "//");
            model.publisher = publisher;
            model.components = components;
            model.FileProvider = fileProvider;

            model.xmlParser = new Dalronia.Xml.XmlTreeParser(
                components.Components
                , tagTable
                , null
                , publisher.DocumentReader.Names
                , publisher.DocumentReader.Entries);

            // If a key repeats, the first stream is kept. Each kept stream is rewound to 0 so
            // parts read from its start; a non-seekable stream throws NotSupportedException on the
            // Position set.
            model.streams = new Dictionary<string, Stream>(streams.Count);
            foreach (KeyValuePair<string, System.IO.Stream> entry in streams)
            {
                if (!model.streams.ContainsKey(entry.Key))
                {
                    model.streams.Add(entry.Key, entry.Value);
                    entry.Value.Position = 0;
                }
            }

            model.LoadFromStreams();

            return model;
        }

        private void LoadFromStreams()
        {
            try
            {
                // "[Content_Types].xml" must be among the stream keys; if it is missing, the
                // KeyNotFoundException is wrapped by the catch below.
                contentTypes = new ContentTypesPart(this, streams["[Content_Types].xml"]);
                // When relationships fail to load, parts keeps its earlier table and no stream
                // becomes a part.
                if (contentTypes.LoadRelationships())
                {
                    parts = new Hashtable();
                    parts[contentTypes.Name] = contentTypes;

                    foreach (KeyValuePair<string, System.IO.Stream> entry in streams)
                    {
                        // Backslashes become slashes and a leading slash is added, so key
                        // "word\document.xml" becomes "/word/document.xml".
                        string partName = "/" + entry.Key.Replace('\\', '/');
                        // A name already in the table keeps its existing part, so the first part
                        // registered under a name wins.
                        PackagePart part = parts[partName] as PackagePart;
                        if (part == null)
                        {
                            ContentType contentType = contentTypes.GetContentType(partName);

                            // Sheet content gets a PartRelationships. Every other content type,
                            // listed or default, gets a plain PackagePart in this loader.
                            switch (contentType)
                            {
                                case ContentType.Sheet:
                                    part = new PartRelationships(partName, entry.Value, this, contentType);
                                    break;
                                case ContentType.Themes:
                                case ContentType.OlePresentation:
                                case ContentType.MicrosoftDocument:
                                case ContentType.Document:
                                case ContentType.Remote:
                                case ContentType.Vba:
                                case ContentType.StyleSheet:
                                case ContentType.OfficeUserdefinedProperty:
                                    part = new PackagePart(partName, entry.Value, this, contentType);
                                    break;
                                default:
                                    part = new PackagePart(partName, entry.Value, this, contentType);
                                    break;
                            }
                            parts[part.Name] = part;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building content types or parts is rethrown as a plain
                // Exception, with the original as InnerException.
                throw new Exception("Error loading .doc file", ex);
            }

            {
                // Iterating a copy lets the table change during LoadRelationships without breaking
                // the Hashtable enumerator.
                Hashtable snapshot = new Hashtable(parts);
                foreach (PackagePart part in snapshot.Values)
                {
                    if (part != contentTypes)
                        part.LoadRelationships();
                }
            }
        }

        private void LoadFromXml()
        {
            // document is null unless Load(IXmlNode, ...) set it; when it is null, the
            // part-building block is skipped.
            if (Document != null)
            {
                // Styles from the document's stylesheets and the component defaults are resolved
                // onto the whole tree with every print flag before parts are read.
                Dalronia.Xml.Styles.PropertyRegistry registry = Publisher.DocumentReader;
                Dalronia.Xml.Styles.CssParser cssParser = new Dalronia.Xml.Styles.CssParser(
                    registry.Names,
                    Publisher.NodeCache,
                    registry.Entries);

                Dalronia.Xml.Styles.StyleResolver resolver = new Dalronia.Xml.Styles.StyleResolver(Document.Content.Stylesheets, components.DefaultStyles, cssParser);
                resolver.ApplyStyles(Document, Dalronia.Xml.Styles.PrintFlags.All);

                foreach (IXmlNode node in Document.Children)
                {
                    // Each child node gives its content type and part name through attributes
                    // whose keys come from components.
                    ContentType contentType = ContentType.Create(node.Attributes[components.TypeAttribute].ToString());
                    string partName = node.Attributes[components.NameAttribute].ToString();

                    PackagePart part = null;

                    switch (contentType)
                    {
                        case ContentType.Sheet:
                            // Parts here get no entry name, because their content comes from the
                            // tree.
                            part = new PartRelationships(partName, (string)null, this, contentType);
                            break;
                        case ContentType.Themes:
                        case ContentType.OlePresentation:
                        case ContentType.MicrosoftDocument:
                        case ContentType.Document:
                        case ContentType.Remote:
                        case ContentType.Vba:
                        case ContentType.StyleSheet:
                        case ContentType.OfficeUserdefinedProperty:

                            part = new PackagePart(partName, (string)null, this, contentType);
                            // For the listed types, the first BinData child's text is
                            // base64-decoded into an in-memory ContentStream, and later BinData
                            // children are ignored. A malformed string throws FormatException.
                            foreach (IXmlNode child in node.Children)
                            {
                                if (child.Name.LocalName.Tag == Tag.BinData)
                                {
                                    part.ContentStream = new MemoryStream(Convert.FromBase64String(((TextNode)child.Children[0]).Text));
                                    break;
                                }
                            }
                            break;
                        default:
                            part = new PackagePart(partName, (string)null, this, contentType);
                            break;
                    }
                    // The part's XmlDocument is the node's first grandchild when there is one,
                    // otherwise null.
                    if (node.Children.Count > 0 && node.Children[0].Children.Count > 0)
                    {
                        part.XmlDocument = node.Children[0].Children[0];
                    }
                    else
                    {
                        part.XmlDocument = null;
                    }
                    // A repeated part name replaces the earlier part, unlike the archive and
                    // stream loaders, where the first part wins.
                    parts[part.Name] = part;
                }
            }

            {
                Hashtable snapshot = new Hashtable(parts);
                foreach (PackagePart part in snapshot.Values)
                {
                    if (part != contentTypes)
                        part.LoadRelationships();
                }
            }
        }
        private void LoadFromArchive()
        {
            try
            {
                // Built from the model alone, unlike the stream loader, which passes the content
                // types stream.
                contentTypes = new ContentTypesPart(this);
                if (contentTypes.LoadRelationships())
                {
                    parts = new Hashtable();
                    parts[contentTypes.Name] = contentTypes;

                    foreach (n2366.n2367.n27E3.ArchiveEntry entry in archive)
                    {
                        // Folders and deleted entries are skipped.
                        if (entry.IsFile == false || entry.IsDeleted == true)
                        {
                            continue;
                        }
                        // Entry names are normalized the same way as in LoadFromStreams:
                        // backslashes become slashes and a leading slash is added.
                        string partName = "/" + entry.Name.Replace('\\', '/');
                        PackagePart part = parts[partName] as PackagePart;
                        if (part == null)
                        {
                            ContentType contentType = contentTypes.GetContentType(partName);

                            switch (contentType)
                            {
                                case ContentType.Sheet:
                                    part = new PartRelationships(partName, entry.Name, this, contentType);
                                    break;
                                case ContentType.Themes:
                                case ContentType.OlePresentation:
                                case ContentType.MicrosoftDocument:
                                case ContentType.Document:
                                case ContentType.Remote:
                                case ContentType.Vba:
                                case ContentType.StyleSheet:
                                case ContentType.OfficeUserdefinedProperty:

                                    part = new PackagePart(partName, entry.Name, this, contentType);
                                    // For the listed types, the entry is found again by name and
                                    // opened as the part's ContentStream; other types get no
                                    // stream here.
                                    n2366.n2367.n27E3.ArchiveEntry found = archive.FindEntry(entry.Name);
                                    part.ContentStream = archive.OpenEntry(found);
                                    break;
                                default:
                                    part = new PackagePart(partName, entry.Name, this, contentType);
                                    break;
                            }
                            // Stored under part.Name; a later entry that maps to the same name is
                            // skipped by the lookup above.
                            parts[part.Name] = part;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error loading .doc file", ex);
            }

            {
                // Reached once the archive has been read, so relationships load for the parts
                // that were gathered.
                Hashtable snapshot = new Hashtable(parts);
                foreach (PackagePart part in snapshot.Values)
                {
                    if (part != contentTypes)
                        part.LoadRelationships();
                }
            }
        }

        /// <summary>
        /// Null for the Open(path) and Load factories, which build no parser.
        /// </summary>
        public XmlTreeParser Parser
        {
            get
            {
                return xmlParser;
            }
        }

        public Dalronia.Publisher.DocumentPublisher Publisher
        {
            get
            {
                return publisher;
            }
        }

        public n2366.n2367.n27E3.PackageArchive Archive
        {
            get
            {
                return archive;
            }
        }

        public Uri BaseUri
        {
            get
            {
                return baseUri;
            }
        }

        public ContentTypesPart ContentTypes
        {
            get
            {
                return contentTypes;
            }
        }

        public Dalronia.IO.FileProvider FileProvider
        {
            get
            {
                return fileProvider;
            }
            set
            {
                fileProvider = value;
            }
        }

        /// <summary>
        /// Returns null for an unknown name, or when the stored value is not a PackagePart.
        /// </summary>
        public PackagePart this[string partName]
        {
            get
            {
                return parts[partName] as PackagePart;
            }
        }

        public PartRelationships Relationships
        {
            get
            {
                return relationships;
            }
        }

        public IXmlNode Document
        {
            get
            {
                return document;
            }
        }

        /// <summary>
        /// Enumerates the Hashtable, so callers receive DictionaryEntry items of name and part, not
        /// bare parts.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return parts.GetEnumerator();
        }
    }
}

/*
 * Models a document package whose parts come either from a zip archive or from one flat XML
 * document, and tags each part with a shared content type. ContentType keeps two static tables
 * that map MIME strings and integer ids to one value, so parts with the same MIME string compare
 * equal by id. For an archive, Package first parses the content-types part to learn MIME types by
 * extension or part name, then creates one part per zip entry. For a flat document it takes each
 * pkg:part element directly. After the part table is built, parts other than the content-types
 * part get Init, and GetStream later returns bytes from inline text, the archive entry or the flat
 * XML element.
 */
namespace Dalronia.Packaging.Flat {
    using System;
    using System.Collections;

    /// <summary>
    /// A value wrapping an id and a MIME string. Equality, hashing and the == operators look only
    /// at the id, so default(ContentType), with a null MIME string and id 0, equals the registered
    /// Unknown entry.
    /// </summary>
    internal struct ContentType {
        public const int Unknown = 0;
        public const int Text = 1;
        public const int Rtf = 2;
        public const int Html = 3;
        public const int XML = 4;
        public const int Theme = 5;
        public const int ThemeOverride = 6;
        public const int DigitalSignatureOrigin = 7;
        public const int DigitalSignatureXmlSignature = 8;
        public const int OleObject = 9;
        public const int EmbeddedPackage = 10;
        public const int CoreProperties = 11;
        public const int CustomProperties = 12;
        public const int ExtendedProperties = 13;
        public const int FontData = 14;
        public const int FontTtf = 15;
        public const int VmlDrawing = 16;
        public const int Relationships = 17;
        public const int DigitalSignatureCertificate = 18;
        /// <summary>
        /// Extra is not registered in the static constructor, so converting 19 to ContentType
        /// yields the id 0 entry.
        /// </summary>
        public const int Extra = 19;
        /// <summary>
        /// Plain shares id 1 with Text, so the two are interchangeable everywhere ids are compared.
        /// </summary>
        public const int Plain = 1;
        private string mimeType;
        private int id;
        /// <summary>
        /// Tables shared by every instance and thread: byMimeType maps each MIME string to its
        /// value, and byId maps each id to that same value.
        /// </summary>
        private static Hashtable byMimeType;
        private static Hashtable byId;

        private ContentType(string uri, int id) {
            mimeType = uri;
            this.id = id;
        }

        /// <summary>
        /// Stores the new value under both keys. A repeated id or MIME string overwrites the
        /// earlier entry in that one table only.
        /// </summary>
        private static ContentType Register(int id, string uri) {
            ContentType type = new ContentType(uri, id);
            byId[(object) id] = (byMimeType[(object) uri] = (object) type);
            return type;
        }

        /// <summary>
        /// Registers 33 fixed types: ids 0 to 18 for package-level types and 0x65 to 0x72 for the
        /// WordML constants below. Because Create numbers new types from the table size, this count
        /// sets the first dynamic id.
        /// </summary>
        static ContentType() {
            byMimeType = new Hashtable();
            byId = new Hashtable();
            Register(0, "");
            Register(1, "application/txt");
            Register(2, "application/rtf");
            Register(3, "application/html");
            Register(4, "application/xml");
            Register(5, "application/vnd.openxmlformats-officedocument.theme+xml");
            Register(6, "application/vnd.openxmlformats-officedocument.themeOverride+xml");
            Register(7, "application/vnd.openxmlformats-package.digital-signature-origin");
            Register(8, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml");
            Register(9, "application/vnd.openxmlformats-officedocument.oleObject");
            Register(EmbeddedPackage,
                    "application/vnd.openxmlformats-officedocument.package");
            Register(CoreProperties,
                    "application/vnd.openxmlformats-package.core-properties+xml");
            Register(CustomProperties,
                    "application/vnd.openxmlformats-officedocument.custom-properties+xml");
            Register(ExtendedProperties,
                    "application/vnd.openxmlformats-officedocument.extended-properties+xml");
            Register(FontData, "application/x-fontdata");
            Register(FontTtf, "application/x-font-ttf");
            Register(VmlDrawing, "application/vnd.openxmlformats-officedocument.vmlDrawing");
            Register(ContentType.Relationships, "application/vnd.openxmlformats-package.relationships+xml");
            Register(DigitalSignatureCertificate, "application/vnd.openxmlformats-package.digital-signaturecertificate");
            Register(0x65,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml");
            Register(0x66,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml");
            Register(0x67,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml");
            Register(0x68,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml");
            Register(0x69,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml");
            Register(0x6a,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml");
            Register(0x6b,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.document.glossary+xml");
            Register(0x6c,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml");
            Register(0x6d,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.main+xml");
            Register(0x6e,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.template.main+xml");
            Register(0x6f,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml");
            Register(0x71,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.webSettings+xml");
            Register(0x70,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml");
            Register(0x72,
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.printerSettings");
        }

        /// <summary>
        /// Returns the shared value for a MIME string, registering an unknown string under 0x3e8
        /// plus the current table size. Example: after the 33 static registrations the first new
        /// string gets 1000 + 33 = 1033 and the next gets 1034. Lookup is case-sensitive, so
        /// strings that differ only in case get separate ids, and a null name throws from the
        /// Hashtable lookup.
        /// </summary>
        public static ContentType Create(string name) {
            // Holding the lock across the lookup and the size-based id keeps two concurrent
            // callers from giving the same id to different strings.
            lock (byMimeType) {
                object existing = byMimeType[name];
                if (existing != null) {
                    return (ContentType) existing;
                }
                return Register(0x3e8 + byMimeType.Count, name);
            }
        }

        public string MimeType {
            get { return this.mimeType; }
        }

        /// <summary>
        /// Matches another ContentType or a boxed int by id, so Equals(17) is true for the
        /// Relationships type. Any other object, including null, is unequal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj != null) {
                if (!(obj is ContentType)) {
                    if (!(obj is int)) {
                        return false;
                    }
                    return this.id == ((int) obj);
                }
                return this.id == ((ContentType) obj).id;
            }
            return false;
        }

        /// <summary>
        /// Hashing by id keeps GetHashCode consistent with Equals.
        /// </summary>
        public override int GetHashCode() {
            return this.id;
        }

        public override string ToString() {
            return this.mimeType;
        }

        /// <summary>
        /// Lets a type be compared as its int id, as Package does against
        /// ContentType.Relationships.
        /// </summary>
        public static implicit operator int(ContentType type) {
            return type.id;
        }

        /// <summary>
        /// An id that was never registered, such as 500, falls back to the id 0 entry instead of
        /// failing.
        /// </summary>
        public static implicit operator ContentType(int id) {
            object found = byId[id];
            return (ContentType) (found ?? byId[0]);
        }

        /// <summary>
        /// Compares ids only, so separately obtained values are equal whenever their ids match.
        /// </summary>
        public static bool operator ==(ContentType left, ContentType right) {
            return left.id == right.id;
        }

        public static bool operator !=(ContentType left, ContentType right) {
            return left.id != right.id;
        }

        /// <summary>
        /// Named ids for the wordprocessing types registered in the static constructor. The private
        /// constructor leaves the class usable only for its constants.
        /// </summary>
        public sealed class WordML {
            public const int Comments = 0x65;
            public const int Settings = 0x66;
            public const int Endnotes = 0x67;
            public const int FontTable = 0x68;
            public const int Footer = 0x69;
            public const int Footnotes = 0x6a;
            public const int Glossary = 0x6b;
            public const int Header = 0x6c;
            public const int Main = 0x6d;
            /// <summary>
            /// Written in decimal. 110 is 0x6e, the id registered for the template main type.
            /// </summary>
            public const int Template = 110;
            public const int Numbering = 0x6f;
            public const int Styles = 0x70;
            public const int WebSettings = 0x71;
            public const int PrinterSettings = 0x72;

            private WordML() {
            }
        }
    }
}


namespace Dalronia.Packaging.Flat {
    using System;
    using System.IO;
    using System.Xml;

    using global::Zip.Archive;

    /// <summary>
    /// One named part of a package. Package passes an entry name for archive parts and sets
    /// XmlContent for flat-package parts, and GetStream picks among these sources.
    /// </summary>
    internal class PackagePart {
        internal XmlElement XmlContent;
        private Package package;
        private string entryName;
        private string inlineContent;
        private string name;
        private Uri uri;
        private ContentType type;
        internal RelationshipsPart relationships;

        /// <summary>
        /// The name field keeps any leading slash because it is assigned before the local copy is
        /// trimmed. Only the Uri is resolved from the trimmed name against the package base, so
        /// "/word/document.xml" resolves as "word/document.xml". A null name leaves Uri null.
        /// </summary>
        public PackagePart(string name, string entryName, Package package, ContentType type) {
            inlineContent = null;
            this.entryName = entryName;
            this.name = name;
            this.package = package;
            this.type = type;
            if (name != null) {
                if (name.StartsWith("/")) {
                    name = name.Substring(1);
                }
                uri = new Uri(package.BaseUri, name);
            }
        }

        public Package Package {
            get { return package; }
        }

        public string Name {
            get { return name; }
        }

        public Uri Uri {
            get { return uri; }
        }

        public ContentType Type {
            get { return type; }
        }

        public RelationshipsPart Relationships {
            get { return relationships; }
        }

        /// <summary>
        /// Ensures Relationships is not null afterwards by substituting RelationshipsPart.Empty,
        /// and reports success. Package calls this once per part after the part table is complete.
        /// </summary>
        public virtual bool Init() {
            if (relationships == null) {
                relationships = RelationshipsPart.Empty;
            }
            return true;
        }

        /// <summary>
        /// When set, this takes precedence over every other source in GetStream and is returned as
        /// UTF-8 bytes.
        /// </summary>
        public string InlineContent {
            get { return inlineContent; }
            set { inlineContent = value; }
        }

        /// <summary>
        /// Callers close the returned stream, as ContentTypesPart.Init does. Sources are checked in
        /// order: inline text, then the archive entry, then the flat XML element.
        /// </summary>
        public Stream GetStream() {
            if (inlineContent != null) {
                return
                        new MemoryStream(System.Text.Encoding.UTF8.GetBytes(inlineContent));
            }
            // When the package has an archive, a missing entry yields null without trying
            // XmlContent.
            if (package.Archive != null) {
                ZipEntry entry = package.Archive.GetEntry(entryName);
                if (entry != null) {
                    return package.Archive.GetInputStream(entry);
                }
                return null;
            }
            // A flat part element holds either an xmlData child, whose inner XML is re-serialized,
            // or a binaryData child holding base64. All children are searched for xmlData before
            // any binaryData is considered.
            if (XmlContent != null) {
                foreach (XmlElement child in XmlContent.ChildNodes) {
                    if (child.LocalName == "xmlData") {
                        MemoryStream stream = new MemoryStream();
                        XmlTextWriter writer = new XmlTextWriter(stream,
                                System.Text.Encoding.UTF8);
                        // WriteContentTo writes the children of xmlData, not the wrapper element
                        // itself.
                        child.WriteContentTo(writer);
                        writer.Flush();
                        // Rewinds so the reader starts at the first written byte.
                        stream.Position = 0L;
                        return stream;
                    }
                }
                foreach (XmlElement child in XmlContent.ChildNodes) {
                    if (child.LocalName == "binaryData") {
                        // Malformed base64 makes Convert.FromBase64String throw a FormatException
                        // to the caller.
                        return
                                new MemoryStream(Convert.FromBase64String(child.InnerText))
                            ;
                    }
                }
                // A flat part with neither child yields null.
                return null;
            }
            return null;
        }
    }
}



namespace Dalronia.Packaging.Flat {
    using System.Collections;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Parses the package's [Content_Types].xml into two lookup tables: Default entries keyed by
    /// file extension and Override entries keyed by exact part name. It is built with type 0, the
    /// Unknown entry.
    /// </summary>
    internal class ContentTypesPart : PackagePart {
        private Hashtable byExtension;
        private Hashtable byPartName;

        public ContentTypesPart(Package package)
            : base("/[Content_Types].xml", "[Content_Types].xml", package, 0) {
        }

        public ContentType GetContentType(PackagePart part) {
            return this.GetContentType(part.Name);
        }

        /// <summary>
        /// Looks up by exact part name first, then by extension. Example: "/word/document.xml" with
        /// no Override falls back to ".xml", since Path.GetExtension includes the dot, as the
        /// stored keys do. A name without an extension yields an empty string, which never matches
        /// because every stored key starts with a dot, so the result is Unknown.
        /// </summary>
        public ContentType GetContentType(string partName) {
            if (partName == null) {
                return 0;
            }
            // Override keys are compared with the name exactly as given, leading slash included,
            // before the slash is stripped for the extension lookup.
            object found = this.byPartName[partName];
            if (found != null) {
                return (ContentType) found;
            }
            if (partName.StartsWith("/")) {
                partName = partName.Substring(1);
            }
            string extension = Path.GetExtension(partName);
            if (extension == null) {
                return 0;
            }
            found = this.byExtension[extension];
            if (found != null) {
                return (ContentType) found;
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds both tables from scratch. Returns false when the stream is missing, the first
        /// element is not Types, or any exception occurs while reading, and closes any opened
        /// stream in every case. Relationships is set to Empty directly instead of through the base
        /// Init.
        /// </summary>
        public override bool Init() {
            Stream stream = this.GetStream();
            this.relationships = RelationshipsPart.Empty;
            this.byExtension = new Hashtable();
            this.byPartName = new Hashtable();
            try {
                if (stream == null) {
                    return false;
                }
                XmlTextReader reader = new XmlTextReader(stream);
                // A null resolver stops the reader from fetching external DTDs or entities.
                reader.XmlResolver = null;
                // Advances past the declaration, comments and whitespace to the first element. A
                // document with no element returns false.
                while (reader.NodeType != XmlNodeType.Element) {
                    if (!reader.Read()) {
                        reader.Close();
                        return false;
                    }
                }
                // Only the local name is checked, so a Types root in any namespace is accepted.
                if (reader.LocalName != "Types") {
                    reader.Close();
                    return false;
                }
                // Walks the direct children of Types. Each child element is consumed whole, so
                // nested elements never reach this loop and the first EndElement seen is the
                // closing Types tag.
                bool more = reader.Read();
                while (more) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Element: {
                            switch (reader.LocalName) {
                                case "Default": {
                                    string extension = null;
                                    string mimeType = null;
                                    // Attributes may come in any order. Unknown ones are ignored,
                                    // and an element missing either attribute adds nothing.
                                    if (reader.MoveToFirstAttribute()) {
                                        do {
                                            switch (reader.LocalName) {
                                                case "Extension":
                                                    extension = reader.Value;
                                                    break;
                                                case "ContentType":
                                                    mimeType = reader.Value;
                                                    break;
                                            }
                                        } while (reader.MoveToNextAttribute());
                                        // Returning to the element is needed before IsEmptyElement
                                        // and Skip below, which act on the element node, not on an
                                        // attribute.
                                        reader.MoveToElement();
                                        if ((extension != null) && (mimeType != null)) {
                                            // Keys gain a leading dot to match Path.GetExtension
                                            // output, so Extension "rels" is stored as ".rels". A
                                            // repeated extension keeps the last mapping.
                                            this.byExtension["." + extension] =
                                                    ContentType.Create(mimeType);
                                        }
                                    }
                                    break;
                                }

                                case "Override": {
                                    string partName = null;
                                    string mimeType = null;
                                    if (reader.MoveToFirstAttribute()) {
                                        do {
                                            switch (reader.LocalName) {
                                                case "PartName":
                                                    partName = reader.Value;
                                                    break;
                                                case "ContentType":
                                                    mimeType = reader.Value;
                                                    break;
                                            }
                                        } while (reader.MoveToNextAttribute());
                                        reader.MoveToElement();
                                        if ((partName != null) && (mimeType != null)) {
                                            // PartName is stored verbatim, so it matches only
                                            // names passed to GetContentType in exactly the same
                                            // form and case.
                                            this.byPartName[partName] = ContentType.Create(mimeType);
                                        }
                                    }
                                    break;
                                }
                            }
                            // Skip already moves to the node after the element, so only an
                            // empty element needs a Read.
                            if (!reader.IsEmptyElement) {
                                reader.Skip();
                                more = !reader.EOF;
                            } else {
                                more = reader.Read();
                            }
                            break;
                        }

                        // Reaching the closing Types tag ends parsing. Anything after it is
                        // ignored.
                        case XmlNodeType.EndElement: {
                            reader.Read();
                            more = false;
                            break;
                        }

                        // Text, whitespace and comments between children are stepped over.
                        default: {
                            more = reader.Read();
                            break;
                        }
                    }
                }
            }
            catch {
                // Any parse error, including malformed XML, is reported as false rather than
                // thrown. The tables may then be partly filled.
                return false;
            }
            finally {
                if (stream != null) {
                    stream.Close();
                }
            }
            return true;
        }
    }
}


namespace Dalronia.Packaging.Flat {
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;

    using global::Zip.Archive;

    /// <summary>
    /// Holds the part table keyed by part name and the source it was read from: a zip archive for
    /// Create, or a parsed XmlDocument for Open.
    /// </summary>
    internal class Package {
        internal XmlDocument Xml;
        private ZipArchive archive;
        private Uri baseUri;
        private ContentTypesPart contentTypes;
        /// <summary>
        /// Maps part name to PackagePart. LoadArchive replaces it with a fresh table once the
        /// content types parse succeeds.
        /// </summary>
        private Hashtable parts = new Hashtable();
        internal RelationshipsPart relationships = RelationshipsPart.Empty;

        internal Package() {
        }

        /// <summary>
        /// The base URI is the archive's full path followed by "//", so part URIs resolve under the
        /// file path. The archive is opened before LoadArchive reads any entries.
        /// </summary>
        public static Package Create(string path) {
            Package package = new Package();
            package.baseUri =
                    new Uri(new FileInfo(path).FullName + "//");
            package.archive = new ZipArchive(path);
            package.LoadArchive();
            return package;
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty temporary file and returns its path, which here
        /// gives part URIs a unique base.
        /// </summary>
        public static Package Create(Stream stream) {
            Package package = new Package();
            package.baseUri =
                    new Uri(Path.GetTempFileName() + "//");
            package.archive = new ZipArchive(stream);
            package.LoadArchive();
            return package;
        }

        /// <summary>
        /// Loads the whole flat XML document into memory with external resolution disabled, then
        /// builds parts from its elements. Archive stays null, so GetStream reads each part from
        /// its XmlContent.
        /// </summary>
        public static Package Open(string path) {
            Package package = new Package();
            package.baseUri =
                    new Uri(new FileInfo(path).FullName + "//");
            package.Xml = new XmlDocument();
            package.Xml.XmlResolver = null;
            package.Xml.Load(path);
            package.LoadFlatPackage();
            return package;
        }

        /// <summary>
        /// Same as the path overload, but with a temporary-file base URI as in Create(Stream).
        /// </summary>
        public static Package Open(Stream stream) {
            Package package = new Package();
            package.baseUri =
                    new Uri(Path.GetTempFileName() + "//");
            package.Xml = new XmlDocument();
            package.Xml.XmlResolver = null;
            package.Xml.Load(stream);
            package.LoadFlatPackage();
            return package;
        }

        /// <summary>
        /// Creates one part per pkg:part child of the pkg:package root, reading its name and
        /// contentType attributes in the package namespace. contentTypes is not set on this path,
        /// so ContentTypes stays null and the exclusion check in the Init loop matches no part.
        /// </summary>
        private void LoadFlatPackage() {
            XmlNamespaceManager namespaces =
                    new XmlNamespaceManager(this.Xml.NameTable);
            namespaces.AddNamespace("pkg", "http://schemas.microsoft.com/office/2006/xmlPackage");
            XmlElement root =
                    this.Xml.SelectSingleNode("/pkg:package", namespaces) as XmlElement
                    ;
            foreach (XmlElement element in root.ChildNodes) {
                ContentType type;
                if (element.LocalName == "part") {
                    // Registers the MIME string if needed, so a type outside the static list still
                    // gets a stable id for this process.
                    type = ContentType.Create(element.Attributes["contentType",
                            "http://schemas.microsoft.com/office/2006/xmlPackage"].Value);
                    string name =
                            element.Attributes["name",
                                    "http://schemas.microsoft.com/office/2006/xmlPackage"].Value;
                    PackagePart part = null;
                    int id = type;
                    // Parts whose type id is 17 become RelationshipsPart. All others are plain
                    // parts.
                    if (id == ContentType.Relationships) {
                        part = new RelationshipsPart(name, null, this, type);
                    } else {
                        part = new PackagePart(name, null, this, type);
                    }
                    // GetStream reads the xmlData or binaryData child of this element.
                    part.XmlContent = element;
                    // A repeated name replaces the earlier part.
                    this.parts[part.Name] = part;
                }
            }
            // Init runs over a copy of the table, so changes to parts during Init cannot disturb
            // the enumeration.
            Hashtable snapshot =
                    new Hashtable(this.parts);
            foreach (PackagePart part in snapshot.Values) {
                if (!object.ReferenceEquals(part, this.contentTypes)) {
                    part.Init();
                }
            }
        }

        /// <summary>
        /// Parses [Content_Types].xml first because every other entry's type is looked up from it.
        /// It then adds one part per zip entry and initializes all of them except the content-types
        /// part, whose Init already ran.
        /// </summary>
        private void LoadArchive() {
            try {
                this.contentTypes = new ContentTypesPart(this);
                // If the content types cannot be read, parts stays at its empty initial table and
                // no entries are loaded.
                if (this.contentTypes.Init()) {
                    this.parts = new Hashtable();
                    // The content-types part goes in first, so its own zip entry, which maps to
                    // the same name, is found below and not added twice.
                    this.parts[this.contentTypes.Name] = this.contentTypes;
                    foreach (ZipEntry entry in this.archive) {
                        // Example: entry word\document.xml becomes "/word/document.xml", the exact
                        // form that Override PartName keys are compared with.
                        string name =
                                '/' + entry.Name.Replace('\\', '/');
                        PackagePart part =
                                this.parts[name] as PackagePart;
                        // An entry whose name is already present keeps the first part created.
                        if (part == null) {
                            ContentType type = this.contentTypes.GetContentType(name);
                            int id = type;
                            if (id == ContentType.Relationships) {
                                // The raw entry name is kept so GetStream can look the entry up in
                                // the archive unchanged.
                                part = new RelationshipsPart(name, entry.Name, this, type);
                            } else {
                                part = new PackagePart(name, entry.Name, this, type);
                            }
                            this.parts[part.Name] = part;
                        }
                    }
                }
            }
            catch {
            }
            // Exceptions during loading are swallowed above, so Init still runs on whatever parts
            // were added before the failure.
            Hashtable snapshot =
                    new Hashtable(this.parts);
            foreach (PackagePart part in snapshot.Values) {
                if (!object.ReferenceEquals(part, this.contentTypes)) {
                    part.Init();
                }
            }
        }

        public ZipArchive Archive {
            get { return this.archive; }
        }

        public Uri BaseUri {
            get { return this.baseUri; }
        }

        public ContentTypesPart ContentTypes {
            get { return this.contentTypes; }
        }

        /// <summary>
        /// Exact, case-sensitive lookup by part name. Archive parts carry a leading slash, flat
        /// parts use the name attribute as written, and an unknown name gives null.
        /// </summary>
        public PackagePart this[string name] {
            get { return (this.parts[name] as PackagePart); }
        }

        /// <summary>
        /// Starts as RelationshipsPart.Empty. Neither loader in this class assigns it.
        /// </summary>
        public RelationshipsPart Relationships {
            get { return this.relationships; }
        }
    }
}

/*
 * Reads the XML document format whose root element is document into an AltDocument: pages with
 * layered shapes, links, named destinations, attachments and document info, plus the fonts, colors
 * and other resources they refer to. Load walks the tree with one forward-only XmlReader. Every
 * Read* helper is entered on a start tag, consumes that whole element and returns whether nodes
 * remain, so the container loops only chain these results. Resources are stored under braced ids
 * in numbered tables in resourceTables, and later elements resolve their references against those
 * tables while they are being read, so a resource must appear in the input before anything that
 * names it. The number-list and color parsers share the numbers buffer.
 */
namespace Dalronia.Drawing.Document.AltXml {
using Quadrilateral = Dalronia.Core.Quadrilateral;
    internal partial class AltDocumentFormat : Faces.IDocumentFormat {
        public string Name {
            get {
                return "ALT Document";
            }
        }
        /// <summary>
        /// Returns the extensions array itself, so a caller that writes into it changes what
        /// CanRead matches.
        /// </summary>
        public string[] Extensions {
            get {
                return extensions;
            }
        }
        public void Configure(Core.ConfigNode config, bool isDefault, string options) {
        }
        /// <summary>
        /// Decides by the kind of source. For Unknown, only the extension of a file source is
        /// checked. For Xml, the header is read and the root element must be named document. Every
        /// other kind is refused. The progress tracker is not used.
        /// </summary>
        public bool CanRead(Core.Source source, Faces.SourceKind kind, Core.ProgressTracker progress) {
            bool result = false;
            string extension;
            switch (kind) {
            case Faces.SourceKind.Unknown:
                // Only file sources carry a path to test, so any other source of unknown kind
                // falls through to false.
                if (source is Core.Source.FileSource) {
                    extension = System.IO.Path.GetExtension((source as Core.Source.FileSource).Text);
                    foreach (string candidate in extensions) {
                        // Both sides are lowercased, so .ALT and .Alt match the .alt entry;
                        // GetExtension keeps the leading dot, which the table entries also have.
                        if (candidate.ToLower().Equals(extension.ToLower())) {
                            return true;
                        }
                    }
                }
                break;
            case Faces.SourceKind.Xml:
                // Any exception while reading the header, such as malformed XML, counts as not
                // readable instead of propagating to the caller.
                try {
                    source.ReadHeader();
                    if ("document".Equals(source.RootName)) {
                        result = true;
                    }
                } catch {
                    result = false;
                }
                break;
            default:
                result = false;
                break;
            }
            return result;
        }
        public bool SupportsStreaming {
            get {
                return true;
            }
        }
        /// <summary>
        /// Builds the reader through the source so that progress is reported, and uses the
        /// context's resources as the font provider. It then places the loaded document into the
        /// context and the page output before returning it.
        /// </summary>
        public IDocumentNode Load2(Core.Source source, DocumentContext context, Core.ProgressTracker progress, Core.ConfigNode config, Faces.PageOutput output) {
            System.Xml.XmlReader reader = source.CreateReader(progress);
            AltDocument document = Load(reader, context.Resources, progress);
            document.PlaceDocument(context, output);
            return document;
        }
        /// <summary>
        /// Loads directly from a file path. With XmlResolver set to null, the text reader does not
        /// fetch external DTDs or entities that the file names.
        /// </summary>
        public AltDocument Load(string path, FontProvider fontProvider, Core.ProgressTracker progress) {
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(path);
            reader.XmlResolver = null;
            return Load(reader, fontProvider, progress);
        }
        public bool SupportsPreview {
            get {
                return false;
            }
        }
        /// <summary>
        /// An ALT document has no preview (SupportsPreview is false), so the image registry gets
        /// no image from this format and asks the next one.
        /// </summary>
        public Image CreateThumbnail(Core.Source source, DocumentContext document) {
            return null;
        }
        public System.Collections.IDictionary Metadata {
            get {
                return null;
            }
        }
        /// <summary>
        /// Both helpers build an exception for the caller to throw, as in throw
        /// DuplicateElement(name).
        /// </summary>
        private System.Exception DuplicateElement(string name) {
            return new System.Exception(string.Format("Child element {0} is duplicated", name));
        }
        private System.Exception RequiredAttribute(string name) {
            return new System.Exception(string.Format("{0} is required attribute", name));
        }
        /// <summary>
        /// Advances to the first element, which must be named document, then reads its children in
        /// document order. Each known section may appear once, and a second copy throws. Unknown
        /// elements are skipped whole. The first end tag met at this level is taken as the end of
        /// document, and the filled document is returned.
        /// </summary>
        public AltDocument Load(System.Xml.XmlReader reader, FontProvider fontProvider, Core.ProgressTracker progress) {
            bool hasResources = false;
            bool hasPages = false;
            bool hasNamedDestinations = false;
            bool hasAttachments = false;
            bool hasDocInfo = false;
            // Steps over the XML declaration, comments and whitespace before the root; running out
            // of nodes first means there was no element at all.
            while (reader.NodeType != System.Xml.XmlNodeType.Element) {
                if (!reader.Read()) {
                    throw new System.Exception("Empty xml.");
                }
            }
            // Matched on LocalName, so a namespace prefix on the root is accepted.
            if (reader.LocalName != "document") {
                throw new System.Exception("Invalid root element.");
            }
            // The document starts empty and is filled by the section readers in the order the
            // sections occur, so resources placed after pages are not yet known while the pages
            // are read.
            AltDocument document = new AltDocument(fontProvider, new DocumentMerger());
            // Moves off the root start tag. Each branch below leaves more holding the result of
            // the last Read, which is false once the input is exhausted.
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    switch (reader.LocalName) {
                    case "resources":
                        if (hasResources) {
                            throw DuplicateElement("resources");
                        }
                        hasResources = true;
                        // Each section reader returns with the reader already past the section's
                        // end tag, so the loop resumes at the next sibling without another Read.
                        more = ReadResources(reader, document);
                        break;
                    case "pages":
                        if (hasPages) {
                            throw DuplicateElement("pages");
                        }
                        hasPages = true;
                        more = ReadPages(reader, document);
                        break;
                    case "named-destinations":
                        if (hasNamedDestinations) {
                            throw DuplicateElement("named-destinations");
                        }
                        hasNamedDestinations = true;
                        more = ReadNamedDestinations(reader, document);
                        break;
                    case "attachments":
                        if (hasAttachments) {
                            throw DuplicateElement("attachments");
                        }
                        hasAttachments = true;
                        more = ReadAttachments(reader, document);
                        break;
                    case "doc-info":
                        if (hasDocInfo) {
                            throw DuplicateElement("doc-info");
                        }
                        hasDocInfo = true;
                        more = ReadDocInfo(reader, document);
                        break;
                    default:
                        // Unknown top-level elements are skipped together with all of their
                        // content.
                        more = SkipElement(reader);
                        break;
                    }
                    break;
                // Only the root's end tag can arrive here, because every child element is consumed
                // entirely by its own reader.
                case System.Xml.XmlNodeType.EndElement:
                    more = false;
                    reader.Read();
                    break;
                // Text, whitespace and comments between sections are stepped over one node at a
                // time.
                default:
                    more = reader.Read();
                    break;
                }
            }
            return document;
        }
        /// <summary>
        /// Collects five text fields from the child elements. Once the doc-info end tag is reached,
        /// each non-empty field is added to document.Attributes under its own name. Returns whether
        /// nodes remain after that end tag. If the input ends first, the result is false, and the
        /// fields collected so far are still added.
        /// </summary>
        private bool ReadDocInfo(System.Xml.XmlReader reader, AltDocument document) {
            string title = null;
            string author = null;
            string subject = null;
            string keywords = null;
            string producer = null;
            bool hasCustomEntries = false;
            bool result = false;
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    switch (reader.LocalName) {
                    case "title":
                        // An empty element such as <title/> leaves the field null; the shared Read
                        // after the switch steps past it.
                        if (reader.IsEmptyElement) {
                            break;
                        }
                        // ReadString leaves the reader on the element's end tag, which the shared
                        // Read after the switch consumes.
                        title = reader.ReadString();
                        break;
                    case "author":
                        if (reader.IsEmptyElement) {
                            break;
                        }
                        author = reader.ReadString();
                        break;
                    case "subject":
                        if (reader.IsEmptyElement) {
                            break;
                        }
                        subject = reader.ReadString();
                        break;
                    case "keywords":
                        if (reader.IsEmptyElement) {
                            break;
                        }
                        keywords = reader.ReadString();
                        break;
                    case "producer":
                        if (reader.IsEmptyElement) {
                            break;
                        }
                        producer = reader.ReadString();
                        break;
                    case "custom-entries":
                        if (hasCustomEntries) {
                            throw DuplicateElement("custom-entries");
                        }
                        hasCustomEntries = true;
                        more = ReadCustomEntries(reader, document);
                        // continue bypasses the shared Read, because ReadCustomEntries has already
                        // moved past the custom-entries end tag.
                        continue;
                    default:
                        more = SkipElement(reader);
                        // SkipElement has already moved past the unknown element, so the shared
                        // Read must not run again for it.
                        continue;
                    }
                    // Reached only for the five text fields; it steps past their end tag, or past
                    // the element itself when it was empty.
                    more = reader.Read();
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    result = reader.Read();
                    more = false;
                    break;
                default:
                    more = reader.Read();
                    break;
                }
            }
            // Empty strings are dropped as well as missing ones, so <title></title> adds nothing.
            // A repeated title element keeps the text of the last one.
            if (IsValid(title)) {
                document.Attributes.Add("title", title);
            }
            if (IsValid(author)) {
                document.Attributes.Add("author", author);
            }
            if (IsValid(subject)) {
                document.Attributes.Add("subject", subject);
            }
            if (IsValid(keywords)) {
                document.Attributes.Add("keywords", keywords);
            }
            if (IsValid(producer)) {
                document.Attributes.Add("producer", producer);
            }
            return result;
        }
        /// <summary>
        /// Same loop shape as the other list readers. Matching children go to their reader,
        /// anything else is skipped, and the closing tag is consumed before returning whether input
        /// remains.
        /// </summary>
        private bool ReadCustomEntries(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "custom-entry") {
                        more = ReadCustomEntry(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        private bool ReadCustomEntry(System.Xml.XmlReader reader, AltDocument document) {
            throw new System.Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Hands each attachment child to ReadAttachment and skips other elements. The end tag of
        /// attachments is consumed, and the following Read decides the return value; false means
        /// the input has ended.
        /// </summary>
        private bool ReadAttachments(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "attachment") {
                        more = ReadAttachment(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds one attachment from the name, description and path attributes. The data comes
        /// from the element's text when it has content, and from path only when the element is
        /// empty. The entry is appended to document.Children as a three-item array of name, source
        /// and description, in that order, and readers of Children depend on that order.
        /// </summary>
        private bool ReadAttachment(System.Xml.XmlReader reader, AltDocument document) {
            string name = null;
            string description = null;
            string path = null;
            Core.Source source;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "name":
                        name = reader.Value.Trim();
                        break;
                    case "description":
                        description = reader.Value.Trim();
                        break;
                    case "path":
                        path = reader.Value.Trim();
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            // Content wins over path: <attachment name="a" path="x">text</attachment> uses the
            // inline text and ignores x.
            if (!reader.IsEmptyElement) {
                // After ReadString the reader sits on the end tag, so the final Read moves past
                // it; for an empty element, that same Read steps past the element itself.
                source = new Core.Source.DataSource(reader.ReadString(), 0, 0, document.Source);
            } else {
                source = Core.Source.Parse(path, document.Source);
            }
            // Whichever way the source was obtained, a null result ends the load here, before the
            // name is checked.
            if (source == null) {
                throw new System.Exception("Binary data or path required in attachment.");
            }
            // The name is checked after the source, so a nameless attachment that also lacks data
            // reports the data error first.
            if (!IsValid(name)) {
                throw RequiredAttribute("name");
            }
            System.Collections.ArrayList children = document.Children;
            object[] attachment = new object[3];
            attachment[0] = name;
            attachment[1] = source;
            attachment[2] = description;
            children.Add(attachment);
            return reader.Read();
        }
        /// <summary>
        /// True only for a non-null string with at least one character. Whitespace counts, but
        /// callers trim most attribute values before testing them.
        /// </summary>
        private static bool IsValid(string value) {
            return value != null && value.Length > 0;
        }
        /// <summary>
        /// Consumes the current element and everything inside it. Skip moves past the matching end
        /// tag, so the result is whether the reader still has input. An empty element has no end
        /// tag, so a plain Read moves past it, and its return value means the same.
        /// </summary>
        private bool SkipElement(System.Xml.XmlReader reader) {
            if (!reader.IsEmptyElement) {
                reader.Skip();
                return !reader.EOF;
            }
            return reader.Read();
        }
        /// <summary>
        /// Dispatches each child of resources to its reader. Unlike the top-level sections, these
        /// sub-sections may repeat. Their order matters: ReadFont looks up font files in table 1 at
        /// the time it reads, so font-files, and icc-profiles, which share that table, must come
        /// before fonts.
        /// </summary>
        private bool ReadResources(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    switch (reader.LocalName) {
                    case "font-files":
                        more = ReadFontFiles(reader, document);
                        break;
                    case "fonts":
                        more = ReadFonts(reader, document);
                        break;
                    case "icc-profiles":
                        more = ReadIccProfiles(reader, document);
                        break;
                    case "colors":
                        more = ReadColors(reader, document);
                        break;
                    case "images":
                        more = ReadImages(reader, document);
                        break;
                    case "forms":
                        more = ReadForms(reader, document);
                        break;
                    default:
                        more = SkipElement(reader);
                        break;
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        private bool ReadForms(System.Xml.XmlReader reader, AltDocument document) {
            throw new System.Exception("The method or operation is not implemented.");
        }
        private bool ReadImages(System.Xml.XmlReader reader, AltDocument document) {
            throw new System.Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Gradients and patterns are registered here in tables 4 and 5, which ParseColor searches
        /// when a fill or stroke names {id}, so colors must be defined before the pages that use
        /// them.
        /// </summary>
        private bool ReadColors(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    switch (reader.LocalName) {
                    case "gradient":
                        more = ReadGradient(reader, document);
                        break;
                    case "pattern":
                        more = ReadPattern(reader, document);
                        break;
                    case "icc-based":
                        more = ReadIccBased(reader, document);
                        break;
                    case "spot-color":
                        more = ReadSpotColor(reader, document);
                        break;
                    default:
                        more = SkipElement(reader);
                        break;
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        private bool ReadSpotColor(System.Xml.XmlReader reader, AltDocument document) {
            throw new System.Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Defines a pattern color over an image that is already registered, looked up first in
        /// table 3 and then in table 8. With no transform the matrix 1 0 0 1 0 0 is used, and
        /// opacity defaults to 1. The result is registered in table 5 under the braced id.
        /// </summary>
        private bool ReadPattern(System.Xml.XmlReader reader, AltDocument document) {
            string id = null;
            string imageId = null;
            double opacity = 1d;
            AffineMatrix matrix = null;
            Page2 image;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "id":
                        id = reader.Value.Trim();
                        break;
                    case "transform":
                        matrix = ParseMatrix(reader.Value.Trim());
                        break;
                    case "opacity":
                        opacity = ParseDouble(reader.Value.Trim());
                        break;
                    case "image":
                        imageId = reader.Value.Trim();
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (IsValid(id)) {
                RequiredAttribute("id");
            }
            if (IsValid(imageId)) {
                RequiredAttribute("a");
            }
            // The image attribute is used as the lookup key exactly as written, so it must carry
            // the braces, as in image="{img1}".
            image = FindResource(3, imageId) as Page2;
            if (image == null) {
                image = FindResource(8, imageId) as Page2;
            }
            if (image == null) {
                throw new System.Exception("There is no image with given ID");
            }
            if (matrix == null) {
                matrix = new AffineMatrix(1d, 0d, 0d, 1d, 0d, 0d);
            }
            RegisterResource(5, id, new Colors.PatternColor(new Colors.PatternColor.PatternColorSpace(image, matrix), opacity));
            // Any content inside the pattern element is skipped.
            return SkipElement(reader);
        }
        /// <summary>
        /// Reads the gradient geometry from attributes. a and b are points of two numbers or
        /// circles of three; spread-mode picks Pad, Repeat or Reflect; opacity stays NaN when
        /// absent. The gradient-stop children are collected in document order. The fill is
        /// registered in table 4 only when the gradient's end tag is reached.
        /// </summary>
        private bool ReadGradient(System.Xml.XmlReader reader, AltDocument document) {
            string id = null;
            double opacity = double.NaN;
            AffineMatrix matrix = null;
            Dalronia.Core.Point start = null;
            Dalronia.Core.Point end = null;
            Colors.GradientFill.GradientKind kind = Colors.GradientFill.GradientKind.Pad;
            Colors.GradientFill.GradientStop stop = null;
            System.Collections.ArrayList stops = new System.Collections.ArrayList();
            bool more;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "id":
                        id = reader.Value.Trim();
                        break;
                    case "transform":
                        matrix = ParseMatrix(reader.Value.Trim());
                        break;
                    case "a":
                        start = ParsePoint(reader.Value.Trim());
                        break;
                    case "b":
                        end = ParsePoint(reader.Value.Trim());
                        break;
                    case "opacity":
                        opacity = ParseDouble(reader.Value.Trim());
                        break;
                    case "spread-mode":
                        kind = ParseSpreadMode(reader.Value.Trim());
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (IsValid(id)) {
                RequiredAttribute("id");
            }
            if (start == null) {
                RequiredAttribute("a");
            }
            if (end == null) {
                RequiredAttribute("b");
            }
            more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "gradient-stop") {
                        more = ReadGradientStop(reader, document, out stop);
                        // A stop whose reading exhausted the input is not added, and the loop then
                        // ends without registering the gradient.
                        if (more) {
                            stops.Add(stop);
                        }
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    // The stops list is handed over as built; a matrix still null means no
                    // transform was given.
                    RegisterResource(4, id, new Colors.GradientFill(new Colors.GradientFill.GradientGeometry(start, end, kind, stops, matrix), opacity));
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the factor and the in and out colors from attributes. A factor of -1 marks a
        /// missing value and is passed on unchanged; in may stay null. The stop is returned through
        /// the out parameter, and the element body is skipped afterwards.
        /// </summary>
        private bool ReadGradientStop(System.Xml.XmlReader reader, AltDocument document, out Colors.GradientFill.GradientStop stop) {
            Colors.IColor inColor = null;
            Colors.IColor outColor = null;
            double factor = -1d;
            if (reader.MoveToFirstAttribute()) {
                do {
                    bool isDevice;
                    switch (reader.LocalName) {
                    case "factor":
                        factor = ParseDouble(reader.Value.Trim());
                        break;
                    case "in":
                        // isDevice is not used here; stop colors are kept as plain IColor values,
                        // either literal colors or colors resolved from {id} references.
                        inColor = ParseColor(reader.Value.Trim(), out isDevice);
                        break;
                    case "out":
                        outColor = ParseColor(reader.Value.Trim(), out isDevice);
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (factor == -1d) {
                RequiredAttribute("factor");
            }
            if (outColor == null) {
                RequiredAttribute("out");
            }
            stop = new Colors.GradientFill.GradientStop(factor, inColor, outColor);
            return SkipElement(reader);
        }
        /// <summary>
        /// Any value other than repeat or reflect, including an unknown one, gives Pad, the same
        /// result as when the attribute is absent.
        /// </summary>
        private Colors.GradientFill.GradientKind ParseSpreadMode(string value) {
            switch (value) {
            case "repeat":
                return Colors.GradientFill.GradientKind.Repeat;
            case "reflect":
                return Colors.GradientFill.GradientKind.Reflect;
            }
            return Colors.GradientFill.GradientKind.Pad;
        }
        /// <summary>
        /// Two numbers give a Point, and a third number makes it a Circle with that radius. "10 20"
        /// is the point (10,20), and "10 20 5" is a circle of radius 5 at (10,20). Fewer than two
        /// readable numbers give null.
        /// </summary>
        private Dalronia.Core.Point ParsePoint(string value) {
            double x, y, radius;
            int position = 0;
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            if (text.TryReadDouble(ref position, out x) && text.TryReadDouble(ref position, out y)) {
                if (text.TryReadDouble(ref position, out radius)) {
                    return new Dalronia.Core.Circle(x, y, radius);
                }
                return new Dalronia.Core.Point(x, y);
            }
            return null;
        }
        private bool ReadIccBased(System.Xml.XmlReader reader, AltDocument document) {
            if (reader.MoveToFirstAttribute()) {
                do {
                    bool isDevice;
                    switch (reader.LocalName) {
                    case "id":
                        reader.Value.Trim();
                        break;
                    case "icc-name":
                        reader.Value.Trim();
                        break;
                    case "icc-profile":
                        reader.Value.Trim();
                        break;
                    case "opacity":
                        ParseDouble(reader.Value.Trim());
                        break;
                    case "icc-def":
                        ParseNumbers(reader.Value.Trim());
                        break;
                    case "fallback":
                        ParseColor(reader.Value.Trim(), out isDevice);
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            return SkipElement(reader);
        }
        /// <summary>
        /// Hands each icc-profile child to ReadIccProfile and skips other elements, returning
        /// whether input remains after the closing tag.
        /// </summary>
        private bool ReadIccProfiles(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "icc-profile") {
                        more = ReadIccProfile(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Registers an ICC profile source in table 1, the same table used for font files, so one
        /// id cannot be used by both. Without a path, the element's text becomes the profile
        /// through Source.Create. With a path, the path is resolved against the document's own
        /// source and the body is skipped.
        /// </summary>
        private bool ReadIccProfile(System.Xml.XmlReader reader, AltDocument document) {
            string id = null;
            string path = null;
            Core.Source source;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "id":
                        id = reader.Value.Trim();
                        break;
                    case "path":
                        path = reader.Value.Trim();
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (id == null) {
                RequiredAttribute("id");
            }
            if (path == null) {
                // ReadElementString reads the text and also consumes the end tag, which is why the
                // return below differs between the two branches.
                source = Core.Source.Create(reader.ReadElementString());
            } else {
                source = Core.Source.Parse(path, document.Source);
            }
            RegisterResource(1, id, source);
            if (path == null) {
                // ReadElementString has already moved past the element's end tag.
                return !reader.EOF;
            }
            return SkipElement(reader);
        }
        /// <summary>
        /// Hands each font child to ReadFont and skips other elements, returning whether input
        /// remains after the closing tag.
        /// </summary>
        private bool ReadFonts(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "font") {
                        more = ReadFont(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Only the exact value horizontal gives false. Any other value, including a misspelling,
        /// gives true, which matches ReadFont's default when the attribute is absent.
        /// </summary>
        private bool ParseFontMode(string value) {
            if (value.Equals("horizontal")) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds a FontMatchEntry from the font attributes. Either that entry or a font resolved
        /// from it is registered in table 0 under the braced id, where ReadFontRun finds it through
        /// a text element's font attribute.
        /// </summary>
        private bool ReadFont(System.Xml.XmlReader reader, AltDocument document) {
            string id = null;
            string path = null;
            string fontFile = null;
            Drawing.Fonts.FontFamily family = null;
            // A style of -1, a stretch of -1 and a weight of 0 mean not given. The converters
            // receive these by reference, and the checks below replace any value still at its
            // marker.
            Drawing.Fonts.FontStyle style = (Drawing.Fonts.FontStyle)(-1);
            float stretch = -1f;
            ushort weight = 0;
            bool vertical = true;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "id":
                        id = reader.Value.Trim();
                        break;
                    case "path":
                        path = reader.Value.Trim();
                        break;
                    case "font-file":
                        fontFile = reader.Value.Trim();
                        break;
                    case "font-family":
                        family = Drawing.Fonts.FontFamily.Create(reader.Value.Trim());
                        break;
                    case "font-style":
                        Drawing.Fonts.FontValueConverter.ParseFontStyle(reader.Value.Trim(), ref style);
                        break;
                    case "font-stretch":
                        Drawing.Fonts.FontValueConverter.ParseStretch(reader.Value.Trim(), ref stretch);
                        break;
                    case "font-weight":
                        Drawing.Fonts.FontValueConverter.ParseWeight(reader.Value.Trim(), ref weight);
                        break;
                    case "font-mode":
                        vertical = ParseFontMode(reader.Value.Trim());
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (id == null) {
                RequiredAttribute("id");
            }
            Drawing.Fonts.FontMatchEntry entry = new Drawing.Fonts.FontMatchEntry();
            Core.Source source;
            if (family != null) {
                entry.families = new Drawing.Fonts.FontFamily[] { family };
            } else {
                // When there is no font-family attribute, the entry falls back to one fixed family
                // name.
                entry.families = new Drawing.Fonts.FontFamily[] { Drawing.Fonts.FontFamily.Create("Arial") };
            }
            // Each unset value gets a default and is flagged as inherited: style Normal, size 100
            // taken from stretch, weight 400. For example, font-weight="700" keeps 700, and
            // weightInherited stays false.
            if (style == (Drawing.Fonts.FontStyle)(-1)) {
                entry.style = Drawing.Fonts.FontStyle.Normal;
                entry.styleInherited = true;
            } else {
                entry.style = style;
            }
            if (stretch == -1f) {
                entry.size = 100f;
                entry.sizeInherited = true;
            } else {
                entry.size = stretch;
            }
            if (weight == 0) {
                entry.weight = 400;
                entry.weightInherited = true;
            } else {
                entry.weight = weight;
            }
            source = null;
            // font-file is used as the lookup key as written, so it must include the braces of the
            // registered id. Table 1 holds both font files and ICC profiles.
            if (IsValid(fontFile)) {
                source = FindResource(1, fontFile) as Dalronia.Core.Source;
            }
            // A path, when present, replaces whatever the font-file lookup found.
            if (IsValid(path)) {
                source = Core.Source.Parse(path, document.Source);
            }
            // Without any source, the bare match entry is stored. Otherwise the document's
            // resources build a font from the source, the entry and the vertical flag, and that
            // object is stored instead.
            if (source == null) {
                RegisterResource(0, id, entry);
            } else {
                RegisterResource(0, id, document.Resources.GetFont(source, entry, vertical));
            }
            return SkipElement(reader);
        }
        /// <summary>
        /// Hands each font-file child to ReadFontFile and skips other elements, returning whether
        /// input remains after the closing tag.
        /// </summary>
        private bool ReadFontFiles(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "font-file") {
                        more = ReadFontFile(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Registers the element's text as a DataSource in table 1. An empty element registers null
        /// under its id, so later lookups of that id behave as if it were missing.
        /// </summary>
        private bool ReadFontFile(System.Xml.XmlReader reader, AltDocument document) {
            string id = null;
            Core.Source source;
            if (reader.MoveToFirstAttribute()) {
                do {
                    if (reader.LocalName == "id") {
                        id = reader.Value.Trim();
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (id == null) {
                RequiredAttribute("id");
            }
            source = null;
            if (!reader.IsEmptyElement) {
                source = new Core.Source.DataSource(reader.ReadString(), 0, 0, document.Source);
            }
            RegisterResource(1, id, source);
            // After ReadString the reader is on the end tag; this Read steps past it, or past the
            // element when it was empty.
            return reader.Read();
        }
        /// <summary>
        /// Hands each page child to ReadPage and skips other elements, returning whether input
        /// remains after the closing tag.
        /// </summary>
        private bool ReadPages(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "page") {
                        more = ReadPage(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads one number from the start of the text and returns the value TryReadDouble
        /// produced; any text after the first number is ignored.
        /// </summary>
        private double ParseDouble(string value) {
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            double result = double.NaN;
            int position = 0;
            text.TryReadDouble(ref position, out result);
            return result;
        }
        /// <summary>
        /// Needs four numbers in the order x1 y1 x2 y2, for example "0 0 100 200". Fewer numbers
        /// give null, and extra ones are ignored.
        /// </summary>
        private Dalronia.Core.Rectangle2 ParseRectangle(string value) {
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            double x1, y1, x2, y2;
            int position = 0;
            if (text.TryReadDouble(ref position, out x1) && text.TryReadDouble(ref position, out y1) && text.TryReadDouble(ref position, out x2) && text.TryReadDouble(ref position, out y2)) {
                return new Core.Rectangle2(x1, y1, x2, y2);
            }
            return null;
        }
        /// <summary>
        /// Adds a page with the given media box to the document, stores page-label as Label and the
        /// id in pageLabel, and registers the page in table 2 so that destination positions can
        /// find it. Attribute values are taken untrimmed here. The layers and links children are
        /// then read into this page.
        /// </summary>
        private bool ReadPage(System.Xml.XmlReader reader, AltDocument document) {
            Core.Rectangle2 mediaBox = null;
            string id = null;
            string label = null;
            AltPage page;
            bool more;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "id":
                        id = reader.Value;
                        break;
                    case "media-box":
                        mediaBox = ParseRectangle(reader.Value);
                        break;
                    case "page-label":
                        label = reader.Value;
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (mediaBox == null) {
                RequiredAttribute("media-box");
            }
            if (id == null) {
                RequiredAttribute("id");
            }
            // The cast to AltPage throws InvalidCastException if AddPage returns any other type.
            page = (AltPage)document.AddPage(mediaBox);
            page.Label = label;
            page.pageLabel = id;
            // Because the id is stored in braced form, a destination refers to this page as {id};
            // a second page with the same id throws here.
            RegisterResource(2, id, page);
            more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "layers") {
                        more = ReadLayers(reader, document, page);
                    } else if (reader.LocalName == "links") {
                        more = ReadLinks(reader, document, page);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Hands each layer child to ReadLayer, together with the page, and skips other elements.
        /// </summary>
        private bool ReadLayers(System.Xml.XmlReader reader, AltDocument document, AltPage page) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "layer") {
                        more = ReadLayer(reader, document, page);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// A level is the list of numbers in the attribute; "1 2" gives an OutlineLevel over the
        /// values 1 and 2.
        /// </summary>
        private OutlineLevel ParseLevel(string value) {
            return new OutlineLevel(ParseNumbers(value));
        }
        /// <summary>
        /// Gets the layer's recorder from the page indexer for the parsed level. Group, text, path
        /// and image children are appended to that recorder's current group in document order, and
        /// other elements are skipped.
        /// </summary>
        private bool ReadLayer(System.Xml.XmlReader reader, AltDocument document, AltPage page) {
            OutlineLevel level = null;
            AltGraphicsRecorder recorder;
            bool more;
            if (reader.MoveToFirstAttribute()) {
                do {
                    if (reader.LocalName == "level") {
                        level = ParseLevel(reader.Value.Trim());
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (level == null) {
                RequiredAttribute("level");
            }
            // The indexer result is cast to AltGraphicsRecorder, and any other type throws
            // InvalidCastException.
            recorder = (AltGraphicsRecorder)page[level];
            more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    switch (reader.LocalName) {
                    case "group":
                        more = ReadGroup(reader, document, recorder.currentGroup);
                        break;
                    case "text":
                        more = ReadText(reader, document, recorder.currentGroup);
                        break;
                    case "path":
                        more = ReadPath(reader, document, recorder.currentGroup);
                        break;
                    case "image":
                        more = ReadImage(reader, document, recorder.currentGroup);
                        break;
                    default:
                        more = SkipElement(reader);
                        break;
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Hands each link child to ReadLink, together with the page, and skips other elements.
        /// </summary>
        private bool ReadLinks(System.Xml.XmlReader reader, AltDocument document, AltPage page) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "link") {
                        more = ReadLink(reader, document, page);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Collects up to eight numbers in reading order and passes them as four corner pairs.
        /// Numbers not given stay 0, so "0 0 10 0" yields the corners (0,0), (10,0), (0,0) and
        /// (0,0). No numbers at all gives null.
        /// </summary>
        private Core.Quadrilateral ParseQuadrilateral(string value) {
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            int position = 0;
            int count = 0;
            double number;
            double[] values = new double[8];
            while (!text.SkipWhitespace(ref position)) {
                // count advances only when a number was actually read.
                if (text.TryReadDouble(ref position, out number)) {
                    values[count++] = number;
                }
            }
            if (count == 0) {
                return null;
            }
            return new Core.Quadrilateral(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7]);
        }
        /// <summary>
        /// Adds a Destination for the quadrilateral position and the optional level to the page's
        /// elements. It then stores the name under the ID key and the uri under the URI key.
        /// Attribute values are used untrimmed.
        /// </summary>
        private bool ReadLink(System.Xml.XmlReader reader, AltDocument document, AltPage page) {
            OutlineLevel level = null;
            Core.Quadrilateral position = null;
            string name = null;
            string uri = null;
            Destination destination;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "position":
                        position = ParseQuadrilateral(reader.Value);
                        break;
                    case "level":
                        level = ParseLevel(reader.Value);
                        break;
                    case "name":
                        name = reader.Value;
                        break;
                    case "uri":
                        uri = reader.Value;
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (position == null) {
                RequiredAttribute("position");
            }
            destination = new Destination(page, position, level);
            page.Elements.Add(destination);
            if (name != null) {
                destination.Attributes["ID"] = name;
            }
            if (uri != null) {
                destination.Attributes["URI"] = uri;
            }
            return SkipElement(reader);
        }
        /// <summary>
        /// Hands each named-destination child to ReadNamedDestination and skips other elements.
        /// </summary>
        private bool ReadNamedDestinations(System.Xml.XmlReader reader, AltDocument document) {
            bool more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "named-destination") {
                        more = ReadNamedDestination(reader, document);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Creates an anchor for the name and adds every position child that points at a known
        /// page. At the end tag, an anchor with no positions produces only a warning. Otherwise the
        /// anchor is stored in document.Properties under the name, replacing any earlier anchor
        /// with the same name.
        /// </summary>
        private bool ReadNamedDestination(System.Xml.XmlReader reader, AltDocument document) {
            string name = null;
            NamedAnchor anchor;
            bool more;
            if (reader.MoveToFirstAttribute()) {
                do {
                    if (reader.LocalName == "name") {
                        name = reader.Value;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (name == null) {
                RequiredAttribute("name");
            }
            anchor = new NamedAnchor(document, name);
            more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    if (reader.LocalName == "position") {
                        more = ReadDestinationPosition(reader, document, anchor);
                    } else {
                        more = SkipElement(reader);
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    if (anchor.Positions.Count == 0) {
                        document.Tracker.Warnings.Add(new Core.Warning("Named destination has no valid positions.", "PDFP", name));
                    } else {
                        document.Properties[name] = anchor;
                    }
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Looks the page up in table 2 using the page attribute as written, so it must be in
        /// braced form: page="{p1}" for a page with id p1. Because the lookup happens while
        /// reading, the pages section must come before named-destinations. An unknown page adds a
        /// warning instead of failing, and the rectangle may be null if it did not parse.
        /// </summary>
        private bool ReadDestinationPosition(System.Xml.XmlReader reader, AltDocument document, NamedAnchor anchor) {
            Core.Rectangle2 position = null;
            string pageId = null;
            AltPage page;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "page":
                        pageId = reader.Value.Trim();
                        break;
                    case "position":
                        position = ParseRectangle(reader.Value.Trim());
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (!IsValid(pageId)) {
                RequiredAttribute("page");
            }
            page = FindResource(2, pageId) as AltPage;
            if (page == null) {
                document.Tracker.Warnings.Add(new Core.Warning("Page references by position of named destination is not found.", "PDFP", anchor.Name));
            } else {
                anchor.Positions.Add(page, position);
            }
            return SkipElement(reader);
        }
        /// <summary>
        /// Collects up to six numbers in the order AffineMatrix takes them. Missing trailing values
        /// are 0, and no numbers at all give null, which callers treat as no transform.
        /// </summary>
        private AffineMatrix ParseMatrix(string value) {
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            int position = 0;
            int count = 0;
            double number;
            double[] values = new double[6];
            while (!text.SkipWhitespace(ref position)) {
                if (text.TryReadDouble(ref position, out number)) {
                    values[count++] = number;
                }
            }
            if (count == 0) {
                return null;
            }
            return new AffineMatrix(values[0], values[1], values[2], values[3], values[4], values[5]);
        }
        /// <summary>
        /// Resolves the image attribute to an ImageEntry, then adds an ImageElement for the
        /// position rectangle and the optional transform to the group.
        /// </summary>
        private bool ReadImage(System.Xml.XmlReader reader, AltDocument document, Graphics.ShapeGroup group) {
            AffineMatrix matrix = null;
            Core.Rectangle2 position = null;
            string imageId = null;
            OutlineLevel level = null;
            Resources.ImageEntry entry;
            System.Drawing.Image image;
            AltLayer layer;
            Graphics.ImageElement element;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "transform":
                        matrix = ParseMatrix(reader.Value.Trim());
                        break;
                    case "position":
                        position = ParseRectangle(reader.Value.Trim());
                        break;
                    case "image":
                        imageId = ParseImageReference(reader.Value.Trim(), out level);
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (imageId == null) {
                RequiredAttribute("image");
            }
            if (position == null) {
                RequiredAttribute("position");
            }
            entry = null;
            // Without a level, the id is first tried as a System.Drawing.Image in table 3. With a
            // level, or when that lookup fails, it is tried as an AltLayer in table 8, and the
            // level is carried into the entry.
            if (level == null) {
                image = FindResource(3, imageId) as System.Drawing.Image;
                if (image != null) {
                    entry = new Resources.ImageEntry(document.resources, image, level);
                }
            }
            if (entry == null) {
                layer = FindResource(8, imageId) as AltLayer;
                if (layer != null) {
                    entry = new Resources.ImageEntry(document.resources, layer, level);
                }
            }
            if (entry == null) {
                throw new System.Exception("It is impossible to get reference to the image");
            }
            element = Graphics.ImageElement.Create(entry, position, matrix);
            group.items.Add(element);
            return SkipElement(reader);
        }
        /// <summary>
        /// Splits the value at the first colon: "pic:2" returns pic with the level OutlineLevel(2).
        /// Without a colon, the whole value is the id and level stays null. The part after the
        /// colon goes through double.Parse with the current culture, which throws if it is not a
        /// number.
        /// </summary>
        private string ParseImageReference(string value, out OutlineLevel level) {
            level = null;
            int separator;
            if ((separator = value.IndexOf(':')) == -1) {
                return value;
            }
            level = new OutlineLevel(double.Parse(value.Substring(separator + 1)));
            return value.Remove(separator, value.Length - separator);
        }
        /// <summary>
        /// Two numbers give the point; otherwise both coordinates are NaN instead of a null result.
        /// </summary>
        private Dalronia.Core.Point2D ParsePoint2D(string value) {
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            double x, y;
            int position = 0;
            if (text.TryReadDouble(ref position, out x) && text.TryReadDouble(ref position, out y)) {
                return new Dalronia.Core.Point2D(x, y);
            }
            return new Dalronia.Core.Point2D(double.NaN, double.NaN);
        }
        /// <summary>
        /// Parses a parenthesised list of hex components into numbers[0..count], each scaled to
        /// 0..1. Either count or count+1 values are accepted. The extra value lands in
        /// numbers[count], which is preset to 1 when absent. The closing parenthesis must be the
        /// last character. With count 3, "(FF,80,00)" gives 1, 0.502, 0, 1; "(FF,80,00,80)" gives
        /// 1, 0.502, 0, 0.502; "(FF,80)" fails at the second value.
        /// </summary>
        private bool ParseComponents(string text, ref int position, int count) {
            numbers[count] = 1d;
            if (text[position++] != '(') {
                return false;
            }
            Dalronia.Core.UnitConverter.SkipWhitespace(text, ref position);
            for (int index = 0; index <= count; index++) {
                // A negative result means the first digit was not 0-9 or A-F.
                if ((numbers[index] = ParseHexByte(text, ref position)) < 0d) {
                    return false;
                }
                Dalronia.Core.UnitConverter.SkipWhitespace(text, ref position);
                if (text[position] != ',') {
                    // A missing comma is accepted only after the last required value (index
                    // count-1) or after the optional extra value (index count).
                    if (index >= count - 1) {
                        break;
                    }
                    return false;
                }
                // A comma after the optional extra value would begin a value with no slot, so it
                // fails.
                if (index == count) {
                    return false;
                }
                position++;
            }
            Dalronia.Core.UnitConverter.SkipWhitespace(text, ref position);
            return text[position++] == ')' && position == text.Length;
        }
        /// <summary>
        /// Reads one or two uppercase hex digits and divides the value by 255. "FF" gives 255/255 =
        /// 1, and "80" gives 128/255 ≈ 0.502. A single digit followed by another character, as in
        /// "A,", gives 10/255 and leaves the reader on the comma. A bad first digit starts the
        /// value at -255, so the result stays negative whatever follows; lowercase digits count as
        /// bad.
        /// </summary>
        private double ParseHexByte(string text, ref int position) {
            int result = -255;
            char digit = text[position++];
            switch (digit) {
            case '0':
            case '1':
            case '2':
            case '3':
            case '4':
            case '5':
            case '6':
            case '7':
            case '8':
            case '9':
                result = digit - '0';
                break;
            case 'A':
            case 'B':
            case 'C':
            case 'D':
            case 'E':
            case 'F':
                result = digit - 'A' + 10;
                break;
            }
            digit = text[position++];
            switch (digit) {
            case '0':
            case '1':
            case '2':
            case '3':
            case '4':
            case '5':
            case '6':
            case '7':
            case '8':
            case '9':
                result = result * 16 + digit - '0';
                break;
            case 'A':
            case 'B':
            case 'C':
            case 'D':
            case 'E':
            case 'F':
                result = result * 16 + digit - 'A' + 10;
                break;
            default:
                // Not a hex digit, so the reader steps back and the caller sees this character as
                // the separator.
                position--;
                break;
            }
            return result / 255d;
        }
        /// <summary>
        /// Wraps a parsed color in a resource entry. Literal colors become device entries, {id}
        /// references become cached entries, and unparsable text returns null, so the caller leaves
        /// the fill or stroke unset.
        /// </summary>
        private Resources.ColorSpaceEntry ParseColorSpace(string value, AltDocument document) {
            bool isDevice;
            Colors.IColor color = ParseColor(value, out isDevice);
            if (color == null) {
                return null;
            }
            if (isDevice) {
                return new Resources.ColorSpaceEntry.DeviceColorSpaceEntry(document.resources, color);
            }
            return new Resources.ColorSpaceEntry.CachedColorSpaceEntry(document.resources, color);
        }
        /// <summary>
        /// Chooses the color model from the first character and the prefix: RGB, Gray, HSL or CMYK
        /// followed by hex components, as in Gray(80) or CMYK(00,FF,FF,00), each allowing one
        /// optional extra value. A braced id is looked up in tables 4 to 7 in turn. isDevice is
        /// false only for braced references, and every other input returns null.
        /// </summary>
        private Colors.IColor ParseColor(string value, out bool isDevice) {
            isDevice = true;
            if (value == null || value.Length == 0) {
                return null;
            }
            int position = 0;
            Colors.IColor color;
            switch (value[position]) {
            case 'R':
                if (value.StartsWith("RGB")) {
                    position = 3;
                    if (ParseComponents(value, ref position, 3)) {
                        // numbers[3] is the fourth value given, or 1 when only three values were
                        // given.
                        return new Colors.RgbColor(numbers[0], numbers[1], numbers[2], numbers[3]);
                    }
                }
                return null;
            case 'G':
                if (value.StartsWith("Gray")) {
                    position = 4;
                    if (ParseComponents(value, ref position, 1)) {
                        return new Colors.GrayColor(numbers[0], numbers[1]);
                    }
                }
                return null;
            case 'H':
                if (value.StartsWith("HSL")) {
                    position = 3;
                    if (ParseComponents(value, ref position, 3)) {
                        return new Colors.HslColor(numbers[0], numbers[1], numbers[2], numbers[3]);
                    }
                }
                return null;
            case 'C':
                if (value.StartsWith("CMYK")) {
                    position = 4;
                    if (ParseComponents(value, ref position, 4)) {
                        return new Colors.CmykColor(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4]);
                    }
                }
                return null;
            case '{':
                if (value[value.Length - 1] != '}') {
                    return null;
                }
                isDevice = false;
                // The whole braced text is the key, matching how RegisterResource stores ids, so
                // {g1} finds a gradient registered with the id g1.
                color = FindResource(4, value) as Colors.IColor;
                if (color == null) {
                    color = FindResource(5, value) as Colors.IColor;
                }
                if (color == null) {
                    color = FindResource(6, value) as Colors.IColor;
                }
                if (color == null) {
                    color = FindResource(7, value) as Colors.IColor;
                }
                return color;
            default:
                return null;
            }
        }
        /// <summary>
        /// An unknown value gives MiterClipped, while an absent attribute leaves the readers'
        /// default of Miter.
        /// </summary>
        private System.Drawing.Drawing2D.LineJoin ParseLineJoin(string value) {
            switch (value) {
            case "miter":
                return System.Drawing.Drawing2D.LineJoin.Miter;
            case "round":
                return System.Drawing.Drawing2D.LineJoin.Round;
            case "bevel":
                return System.Drawing.Drawing2D.LineJoin.Bevel;
            }
            return System.Drawing.Drawing2D.LineJoin.MiterClipped;
        }
        /// <summary>
        /// An unknown value gives NoAnchor, the same as no-anchor and the readers' default.
        /// </summary>
        private System.Drawing.Drawing2D.LineCap ParseLineCap(string value) {
            switch (value) {
            case "square":
                return System.Drawing.Drawing2D.LineCap.Square;
            case "round":
                return System.Drawing.Drawing2D.LineCap.Round;
            case "no-anchor":
                return System.Drawing.Drawing2D.LineCap.NoAnchor;
            }
            return System.Drawing.Drawing2D.LineCap.NoAnchor;
        }
        /// <summary>
        /// lr-tb, rl-tb and tb-rl map to RightUp, LeftUp and UpLeft; anything else falls back to
        /// RightUp.
        /// </summary>
        private Dalronia.Core.Orientation ParseWritingMode(string value) {
            switch (value) {
            case "lr-tb":
                return Dalronia.Core.Orientation.RightUp;
            case "rl-tb":
                return Dalronia.Core.Orientation.LeftUp;
            case "tb-rl":
                return Dalronia.Core.Orientation.UpLeft;
            }
            return Dalronia.Core.Orientation.RightUp;
        }
        /// <summary>
        /// Reads numbers until the first token that is not a number, staging them in the shared
        /// numbers buffer, and returns a new array of exactly that many values: "2 4 6" gives 2, 4
        /// and 6. No numbers give null.
        /// </summary>
        private double[] ParseNumbers(string value) {
            Dalronia.Core.TextSlice text = (Dalronia.Core.TextSlice)value;
            int position = 0;
            int count = 0;
            double number;
            while (!text.SkipWhitespace(ref position)) {
                if (!text.TryReadDouble(ref position, out number)) {
                    break;
                }
                // Growing the shared field keeps the larger buffer for later calls.
                // ParseComponents also writes into this buffer, so the values are copied out
                // before returning.
                if (count == numbers.Length) {
                    System.Array.Resize(ref numbers, count * 2);
                }
                numbers[count++] = number;
            }
            if (count == 0) {
                return null;
            }
            double[] result = new double[count];
            for (int index = 0; index < count; index++) {
                result[index] = numbers[index];
            }
            return result;
        }
        /// <summary>
        /// Works like the string overload but continues from position in an existing slice and
        /// leaves position after the last number, so ParsePath can resume reading commands from
        /// there.
        /// </summary>
        private double[] ParseNumbers(Dalronia.Core.TextSlice value, ref int position) {
            int count = 0;
            double number;
            while (!value.SkipWhitespace(ref position)) {
                if (!value.TryReadDouble(ref position, out number)) {
                    break;
                }
                if (count == numbers.Length) {
                    System.Array.Resize(ref numbers, count * 2);
                }
                numbers[count++] = number;
            }
            if (count == 0) {
                return null;
            }
            double[] result = new double[count];
            for (int index = 0; index < count; index++) {
                result[index] = numbers[index];
            }
            return result;
        }
        /// <summary>
        /// Reads one run, in the form value:repeat; or value;, starting at position. A value
        /// without :repeat covers one character, and a value that ends the text covers all
        /// remaining characters (repeat int.MaxValue). For glyphs "12:3;7;40", 12 applies to three
        /// characters, 7 to one, then 40 to the rest. Anything other than the ; terminator after a
        /// run throws.
        /// </summary>
        private int ReadIntRun(Dalronia.Core.TextSlice value, ref int position, out int repeat) {
            int result;
            value.TryReadInt(ref position, out result);
            if (position == value.Length) {
                repeat = int.MaxValue;
                return result;
            }
            if (value[position] == ':') {
                position++;
                value.TryReadInt(ref position, out repeat);
            } else {
                repeat = 1;
            }
            if (value.ExpectChar(';', ref position)) {
                return result;
            }
            throw new System.Exception("Incorrect data format");
        }
        /// <summary>
        /// Uses the same run grammar as ReadIntRun with a number value. For em, "12" sets size 12
        /// for every character, and "12:2;9" gives 12, 12, then 9 for the rest.
        /// </summary>
        private double ReadDoubleRun(Dalronia.Core.TextSlice value, ref int position, out int repeat) {
            double result;
            value.TryReadDouble(ref position, out result);
            if (position == value.Length) {
                repeat = int.MaxValue;
                return result;
            }
            if (value[position] == ':') {
                position++;
                value.TryReadInt(ref position, out repeat);
            } else {
                repeat = 1;
            }
            if (value.ExpectChar(';', ref position)) {
                return result;
            }
            throw new System.Exception("Incorrect data format");
        }
        /// <summary>
        /// Uses the same run grammar with a braced font id as the value. The text from the next {
        /// to the following } is the key into table 0, where ReadFont registers fonts, so
        /// "{f1}:5;{f2}" uses f1 for five characters and f2 for the rest. An unknown id yields null
        /// for that run.
        /// </summary>
        private Resources.ResourceKeyEntry ReadFontRun(Dalronia.Core.TextSlice value, ref int position, out int repeat) {
            Resources.ResourceKeyEntry result;
            int start = value.IndexOf('{', position);
            int end = value.IndexOf('}', start);
            result = FindResource(0, value.Substring(start, end - start + 1).ToString()) as Resources.ResourceKeyEntry;
            position = end + 1;
            if (position == value.Length) {
                repeat = int.MaxValue;
                return result;
            }
            if (value[position] == ':') {
                position++;
                value.TryReadInt(ref position, out repeat);
            } else {
                repeat = 1;
            }
            if (value.ExpectChar(';', ref position)) {
                return result;
            }
            throw new System.Exception("Incorrect data format");
        }
        /// <summary>
        /// Builds a TextShape from per-character attribute strings. unicodes supplies one entry per
        /// character. glyphs, font, em, rise, kerning, word-spacing and char-spacing are run lists
        /// read in step with it. Paint and line settings are handled as in ReadPath, the shape is
        /// appended to the group, and the element body is skipped.
        /// </summary>
        private bool ReadText(System.Xml.XmlReader reader, AltDocument document, Graphics.ShapeGroup group) {
            AffineMatrix matrix = null;
            Resources.ColorSpaceEntry fill = null;
            Resources.ColorSpaceEntry stroke = null;
            double lineWidth = 1d;
            double miterLimit = 10d;
            byte glyphOrientation = 0;
            System.Drawing.Drawing2D.LineCap lineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
            System.Drawing.Drawing2D.LineJoin lineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
            Dalronia.Core.Orientation writingMode = Dalronia.Core.Orientation.RightUp;
            double[] dashPattern = null;
            Dalronia.Core.TextSlice glyphs = null;
            Dalronia.Core.TextSlice unicodes = null;
            Dalronia.Core.TextSlice fonts = null;
            Dalronia.Core.TextSlice sizes = null;
            Dalronia.Core.TextSlice rises = null;
            Dalronia.Core.TextSlice kernings = null;
            Dalronia.Core.TextSlice wordSpacings = null;
            Dalronia.Core.TextSlice charSpacings = null;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "transform":
                        matrix = ParseMatrix(reader.Value.Trim());
                        break;
                    case "origin":
                        ParsePoint2D(reader.Value.Trim());
                        break;
                    case "fill":
                        fill = ParseColorSpace(reader.Value.Trim(), document);
                        break;
                    case "stroke":
                        stroke = ParseColorSpace(reader.Value.Trim(), document);
                        break;
                    case "line-width":
                        lineWidth = ParseDouble(reader.Value.Trim());
                        break;
                    case "miter-limit":
                        miterLimit = ParseDouble(reader.Value.Trim());
                        break;
                    case "line-cap":
                        lineCap = ParseLineCap(reader.Value.Trim());
                        break;
                    case "line-join":
                        lineJoin = ParseLineJoin(reader.Value.Trim());
                        break;
                    case "line-dash":
                        dashPattern = ParseNumbers(reader.Value.Trim());
                        break;
                    case "writing-mode":
                        writingMode = ParseWritingMode(reader.Value.Trim());
                        break;
                    case "glyph-orientation":
                        // byte.Parse throws for non-numeric text or values outside 0..255.
                        glyphOrientation = byte.Parse(reader.Value.Trim());
                        break;
                    case "glyphs":
                        glyphs = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "font":
                        fonts = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "em":
                        sizes = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "rise":
                        rises = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "unicodes":
                        unicodes = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "kerning":
                        kernings = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "word-spacing":
                        wordSpacings = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    case "char-spacing":
                        charSpacings = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (unicodes == null) {
                RequiredAttribute("unicodes");
            }
            if (fonts == null) {
                RequiredAttribute("font");
            }
            if (sizes == null) {
                RequiredAttribute("em");
            }
            // The run is created for the number of characters in unicodes, and its Length grows by
            // one for each character in the loop below.
            Dalronia.Drawing.Document.AltXml.Graphics.TextShape.GlyphRun run = new Dalronia.Drawing.Document.AltXml.Graphics.TextShape.GlyphRun(unicodes.Length);
            Dalronia.Drawing.Document.AltXml.Graphics.TextShape.GlyphRun.Cursor cursor = new Dalronia.Drawing.Document.AltXml.Graphics.TextShape.GlyphRun.Cursor(run);
            // Each *Left counter holds how many more characters the current run value covers; at
            // 0, the next run is read before the character is written.
            int count = unicodes.Length;
            int glyphLeft = 0;
            int glyphPosition = 0;
            int fontLeft = 0;
            int fontPosition = 0;
            int sizeLeft = 0;
            int sizePosition = 0;
            int riseLeft = 0;
            int risePosition = 0;
            int kerningLeft = 0;
            int kerningPosition = 0;
            int wordSpacingLeft = 0;
            int wordSpacingPosition = 0;
            int charSpacingLeft = 0;
            int charSpacingPosition = 0;
            byte flags = 0;
            // When an optional list is absent, its property is set to 0 once before the loop and
            // its counter is set to count, so its run reader is never called. Because flags is
            // cleared only after the first PushFlags, these setters count toward the first
            // character's flags.
            if (glyphs == null) {
                cursor.SetGlyphIndex(ref flags, 0);
                glyphLeft = count;
            }
            if (rises == null) {
                cursor.SetAdvance(ref flags, 0d);
                riseLeft = count;
            }
            if (kernings == null) {
                cursor.SetOriginX(ref flags, 0d);
                kerningLeft = count;
            }
            if (wordSpacings == null) {
                cursor.SetSpacing(ref flags, 0d);
                wordSpacingLeft = count;
            }
            if (charSpacings == null) {
                cursor.SetOriginY(ref flags, 0d);
                charSpacingLeft = count;
            }
            // For each character, the unicode is set first, then every property whose run has run
            // out takes its next value. The counters are decremented on every character, so a
            // repeat of 3 covers this character and the next two.
            for (int index = 0; index < count; index++) {
                cursor.SetUnicode(ref flags, unicodes[index]);
                if (glyphLeft <= 0) {
                    cursor.SetGlyphIndex(ref flags, ReadIntRun(glyphs, ref glyphPosition, out glyphLeft));
                }
                glyphLeft--;
                if (sizeLeft <= 0) {
                    cursor.SetSize(ref flags, ReadDoubleRun(sizes, ref sizePosition, out sizeLeft));
                }
                sizeLeft--;
                // Values from rise go to SetAdvance, kerning to SetOriginX and char-spacing to
                // SetOriginY.
                if (riseLeft <= 0) {
                    cursor.SetAdvance(ref flags, ReadDoubleRun(rises, ref risePosition, out riseLeft));
                }
                riseLeft--;
                if (kerningLeft <= 0) {
                    cursor.SetOriginX(ref flags, ReadDoubleRun(kernings, ref kerningPosition, out kerningLeft));
                }
                kerningLeft--;
                if (wordSpacingLeft <= 0) {
                    cursor.SetSpacing(ref flags, ReadDoubleRun(wordSpacings, ref wordSpacingPosition, out wordSpacingLeft));
                }
                wordSpacingLeft--;
                if (charSpacingLeft <= 0) {
                    cursor.SetOriginY(ref flags, ReadDoubleRun(charSpacings, ref charSpacingPosition, out charSpacingLeft));
                }
                charSpacingLeft--;
                if (fontLeft <= 0) {
                    cursor.SetFont(ref flags, ReadFontRun(fonts, ref fontPosition, out fontLeft));
                }
                fontLeft--;
                // PushFlags stores the flags gathered for this character, and flags is then reset,
                // so each later character carries only what its own setters touched.
                cursor.PushFlags(flags);
                run.Length++;
                flags = 0;
            }
            Dalronia.Drawing.Document.AltXml.Graphics.TextShape text = new Dalronia.Drawing.Document.AltXml.Graphics.TextShape();
            text.Glyphs = run;
            // Fill and stroke are attached only when their attributes parsed. Line width, miter
            // limit, cap, join and dash reach the shape only through the StrokeStyle, so they have
            // no effect without a stroke.
            if (fill != null) {
                Dalronia.Drawing.Document.AltXml.Graphics.ColorSpaceScope fillScope = new Dalronia.Drawing.Document.AltXml.Graphics.ColorSpaceScope();
                fillScope.colorSpace = fill;
                text.Fill = fillScope;
            }
            if (stroke != null) {
                Dalronia.Drawing.Document.AltXml.Graphics.StrokeStyle strokeStyle = new Dalronia.Drawing.Document.AltXml.Graphics.StrokeStyle();
                strokeStyle.Paint = stroke;
                strokeStyle.CapStyle = lineCap;
                strokeStyle.JoinStyle = lineJoin;
                strokeStyle.MiterLimit = miterLimit;
                strokeStyle.Width = lineWidth;
                strokeStyle.DashPattern = dashPattern;
                text.Stroke = strokeStyle;
            }
            // glyph-orientation goes to Options, the writing mode to RenderMode, and the
            // transform, when present, to Outline.
            text.Options = glyphOrientation;
            if (matrix != null) {
                text.Outline = matrix;
            }
            text.RenderMode = writingMode;
            group.items.Add(text);
            return SkipElement(reader);
        }
        /// <summary>
        /// Turns path text into PathData, where each command letter is followed by its numbers. "m
        /// 0 0 l 10 0 l 10 10 h" gives a move, two lines and a close. A command whose numbers
        /// cannot all be read is left out, and a path with no operations returns null.
        /// </summary>
        private Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathData ParsePath(Dalronia.Core.TextSlice value) {
            int position = 0;
            double x1, y1, x2, y2, x3, y3;
            Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathData path = new Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathData();
            while (value.SkipWhitespace(ref position)) {
                switch (ParsePathOperation(value, ref position)) {
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.MoveTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1)) {
                        path.AddMove(x1, y1);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.LineTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1)) {
                        path.AddLine(x1, y1);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.ArcTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1) && value.TryReadDouble(ref position, out x2) && value.TryReadDouble(ref position, out y2)) {
                        path.AddArc(x1, y1, x2, y2);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.RectTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1) && value.TryReadDouble(ref position, out x2) && value.TryReadDouble(ref position, out y2)) {
                        path.AddRect(x1, y1, x2, y2);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.CircleTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1) && value.TryReadDouble(ref position, out x2)) {
                        path.AddCircle(x1, y1, x2);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.EllipseTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1) && value.TryReadDouble(ref position, out x2) && value.TryReadDouble(ref position, out y2)) {
                        path.AddEllipse(x1, y1, x2, y2);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.CurveTo:
                    if (value.TryReadDouble(ref position, out x1) && value.TryReadDouble(ref position, out y1) && value.TryReadDouble(ref position, out x2) && value.TryReadDouble(ref position, out y2) && value.TryReadDouble(ref position, out x3) && value.TryReadDouble(ref position, out y3)) {
                        path.AddCurve(x1, y1, x2, y2, x3, y3);
                    }
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.CloseFigure:
                    path.AddClose();
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.PolyStart:
                    // L+ takes a whole number list, read up to the first non-number, and position
                    // is left after it.
                    path.AddPolyline(ParseNumbers(value, ref position));
                    break;
                case Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.EndPath:
                    path.AddEnd();
                    break;
                }
            }
            if (path.Operations.Length == 0) {
                return null;
            }
            return path;
        }
        /// <summary>
        /// Maps command letters: m move, l line, L arc, L+ poly start, r rect, h close, e ellipse,
        /// eo end, c curve, ci circle. For a two-letter command, the next character is checked and
        /// the reader steps back when it does not match. Any other character is consumed and
        /// reported as PolyContinue, for which ParsePath adds nothing.
        /// </summary>
        private Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation ParsePathOperation(Dalronia.Core.TextSlice value, ref int position) {
            char command = value[position++];
            switch (command) {
            case 'l':
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.LineTo;
            case 'm':
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.MoveTo;
            case 'r':
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.RectTo;
            case 'h':
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.CloseFigure;
            case 'e':
                if (value[position++] == 'o') {
                    return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.EndPath;
                }
                position--;
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.EllipseTo;
            case 'L':
                if (value[position++] == '+') {
                    return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.PolyStart;
                }
                position--;
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.ArcTo;
            case 'c':
                if (value[position++] == 'i') {
                    return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.CircleTo;
                }
                position--;
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.CurveTo;
            default:
                return Dalronia.Drawing.Document.AltXml.Graphics.PathShape.PathOperation.PolyContinue;
            }
        }
        /// <summary>
        /// Reads a path shape. The path attribute holds the commands, fill and stroke are colors as
        /// in ParseColor, and the line settings default to width 1, miter limit 10, cap NoAnchor
        /// and join Miter. The shape is appended to the group even when ParsePath returns null.
        /// </summary>
        private bool ReadPath(System.Xml.XmlReader reader, AltDocument document, Dalronia.Drawing.Document.AltXml.Graphics.ShapeGroup group) {
            Resources.ColorSpaceEntry fill = null;
            Resources.ColorSpaceEntry stroke = null;
            double lineWidth = 1d;
            double miterLimit = 10d;
            System.Drawing.Drawing2D.LineCap lineCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
            System.Drawing.Drawing2D.LineJoin lineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
            double[] dashPattern = null;
            Dalronia.Core.TextSlice pathText = null;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "fill":
                        fill = ParseColorSpace(reader.Value.Trim(), document);
                        break;
                    case "stroke":
                        stroke = ParseColorSpace(reader.Value.Trim(), document);
                        break;
                    case "line-width":
                        lineWidth = ParseDouble(reader.Value.Trim());
                        break;
                    case "miter-limit":
                        miterLimit = ParseDouble(reader.Value.Trim());
                        break;
                    case "line-cap":
                        lineCap = ParseLineCap(reader.Value.Trim());
                        break;
                    case "line-join":
                        lineJoin = ParseLineJoin(reader.Value.Trim());
                        break;
                    case "line-dash":
                        dashPattern = ParseNumbers(reader.Value.Trim());
                        break;
                    case "path":
                        pathText = (Dalronia.Core.TextSlice)reader.Value.Trim();
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            if (pathText == null) {
                RequiredAttribute("path");
            }
            Dalronia.Drawing.Document.AltXml.Graphics.PathShape shape = new Dalronia.Drawing.Document.AltXml.Graphics.PathShape();
            shape.Path = ParsePath(pathText);
            if (fill != null) {
                Dalronia.Drawing.Document.AltXml.Graphics.ColorSpaceScope fillScope = new Dalronia.Drawing.Document.AltXml.Graphics.ColorSpaceScope();
                fillScope.colorSpace = fill;
                shape.Fill = fillScope;
            }
            if (stroke != null) {
                Dalronia.Drawing.Document.AltXml.Graphics.StrokeStyle strokeStyle = new Dalronia.Drawing.Document.AltXml.Graphics.StrokeStyle();
                strokeStyle.Paint = stroke;
                strokeStyle.CapStyle = lineCap;
                strokeStyle.JoinStyle = lineJoin;
                strokeStyle.MiterLimit = miterLimit;
                strokeStyle.Width = lineWidth;
                strokeStyle.DashPattern = dashPattern;
                shape.Stroke = strokeStyle;
            }
            group.items.Add(shape);
            return SkipElement(reader);
        }
        /// <summary>
        /// Reads a nested group whose children go into a new ShapeGroup. The group is appended to
        /// parent only at its end tag, so it already contains all its children when added and
        /// follows any sibling added before it. If the input ends first, it is never attached.
        /// </summary>
        private bool ReadGroup(System.Xml.XmlReader reader, AltDocument document, Dalronia.Drawing.Document.AltXml.Graphics.ShapeGroup parent) {
            Dalronia.Drawing.Document.AltXml.Graphics.ShapeGroup group;
            bool more;
            if (reader.MoveToFirstAttribute()) {
                do {
                    switch (reader.LocalName) {
                    case "transform":
                        ParseMatrix(reader.Value.Trim());
                        break;
                    case "ocg":
                        reader.Value.Trim();
                        break;
                    case "mask":
                        reader.Value.Trim();
                        break;
                    case "font":
                        reader.Value.Trim();
                        break;
                    case "em":
                        reader.Value.Trim();
                        break;
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            group = new Dalronia.Drawing.Document.AltXml.Graphics.ShapeGroup();
            more = reader.Read();
            while (more) {
                switch (reader.NodeType) {
                case System.Xml.XmlNodeType.Element:
                    switch (reader.LocalName) {
                    case "group":
                        more = ReadGroup(reader, document, group);
                        break;
                    case "text":
                        more = ReadText(reader, document, group);
                        break;
                    case "path":
                        more = ReadPath(reader, document, group);
                        break;
                    case "image":
                        more = ReadImage(reader, document, group);
                        break;
                    default:
                        more = SkipElement(reader);
                        break;
                    }
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    parent.items.Add(group);
                    return reader.Read();
                default:
                    more = reader.Read();
                    break;
                }
            }
            return false;
        }
        /// <summary>
        /// Stores resource under "{" + id + "}" in the table for its type, creating that table on
        /// first use. Lookups must pass the braced form, and registering the same id twice in one
        /// table throws. A null id is stored as "{}".
        /// </summary>
        private void RegisterResource(int type, string id, object resource) {
            System.Collections.Hashtable table = resourceTables[type] as System.Collections.Hashtable;
            if (table == null) {
                resourceTables[type] = table = new System.Collections.Hashtable();
            }
            id = "{" + id + "}";
            if (table.ContainsKey(id)) {
                throw new System.Exception("Resource with given ID already exists.");
            }
            table[id] = resource;
        }
        /// <summary>
        /// Returns the resource stored under key in the table for type, or null when either the
        /// table or the key is missing; key must already be in braced form.
        /// </summary>
        private object FindResource(int type, string key) {
            System.Collections.Hashtable table = resourceTables[type] as System.Collections.Hashtable;
            if (table == null) {
                return null;
            }
            return table[key];
        }
        /// <summary>
        /// The extensions reported by Extensions and matched by CanRead, each with the leading dot
        /// that Path.GetExtension returns.
        /// </summary>
        private readonly string[] extensions = new string[] {
                ".alt"};
        /// <summary>
        /// Scratch buffer shared by ParseNumbers and ParseComponents; ParseColor reads its first
        /// entries right after ParseComponents fills them. It starts with 255 slots and only grows.
        /// </summary>
        private double[] numbers = new double[255];
        /// <summary>
        /// Maps a table number to a Hashtable keyed by braced ids. It belongs to the format
        /// instance and nothing here clears it, so ids registered by one Load remain for the next
        /// Load on the same instance.
        /// </summary>
        private readonly System.Collections.Hashtable resourceTables = new System.Collections.Hashtable();
    }
}

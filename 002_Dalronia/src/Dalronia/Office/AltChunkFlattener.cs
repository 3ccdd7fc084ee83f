/*
 * Flattens a Word package whose main document uses altChunk elements to embed other Word packages.
 * When the main document part has at least one AltChunk relationship, the package is rebuilt so
 * that each chunk's body content is written inline where its altChunk element stood; otherwise the
 * input package is returned unchanged. Process runs DocxMerger in a fixed order: InitializeParts
 * opens the shared document, styles and numbering writers, WriteBody walks the relationship tree
 * and streams XML into them, FinalizeContentTypes writes the content types part and closes every
 * writer, and BuildPackage zips the in-memory parts. Each processed package gets a random id
 * prefix, which is applied to its copied part names, relationship ids and chunk style ids.
 * Numbering ids are renumbered through lookup tables shared by all packages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using Dalronia.Publisher;
using Dalronia.Packaging;

namespace Dalronia.Office
{
    /// <summary>
    /// Holds no state of its own; all per-run state lives in the DocxMerger instance that Process
    /// creates.
    /// </summary>
    static class AltChunkFlattener
    {
        /// <summary>
        /// Returns the same package instance when no flattening is needed, or else a newly parsed
        /// package built from the merged parts. Throws InvalidOperationException when the root
        /// relationships contain no OfficeDocument relationship.
        /// </summary>
        public static OpcPackage Process(OpcPackage document, ConverterContext xmlWorker, Log log)
        {
            bool hasDocx = false;
            PackagePart packageModele = null;

            // Finds the main document part; if there are several OfficeDocument relationships, the
            // last one enumerated wins.
            foreach (KeyValuePair<string, PackageRelationship> part in document.RootRelationships)
            {
                switch (part.Value.Type)
                {
                    case RelationshipType.OfficeDocument:
                        packageModele = part.Value.ResolveModule();
                        break;

                    default:
                        break;
                }
            }

            // Without a main document part there is nothing to inspect or rebuild.
            if (packageModele == null)
            {
                throw new InvalidOperationException();
            }

            // Only the main document's direct relationships are checked, so an AltChunk referenced
            // only from a header, footer or other part does not start the merge.
            foreach (KeyValuePair<string, PackageRelationship> part in packageModele.Relationships)
            {
                if (part.Value.Type == RelationshipType.AltChunk)
                {
                    hasDocx = true;
                    break;
                }
            }

            if (hasDocx)
            {
                PublisherContext pub = document.Publisher;
                DocxMerger worker = new DocxMerger(xmlWorker, pub, log);

                // The order matters: the writers must exist before WriteBody streams into them,
                // and FinalizeContentTypes ends and flushes every writer, so BuildPackage sees
                // complete XML only after it has run.
                worker.InitializeParts();
                worker.WriteBody(document);
                worker.FinalizeContentTypes();

                // The merged stream is parsed again with the same converter and publisher
                // settings, so callers get an OpcPackage just as they would for an ordinary input.
                return OpcPackage.Process(worker.BuildPackage(), false, xmlWorker, pub.CodePageId, pub.Encoding, pub, xmlWorker.SecureMode);
            }
            else
            {
                return document;
            }
        }

        /// <summary>
        /// Merges one outer package and any number of nested chunk packages into a single set of
        /// in-memory parts. The outer package is processed with writeContent true, which also
        /// copies its theme, settings, notes and other ancillary parts. Each chunk is processed
        /// with writeContent false, which drops those parts and prefixes its style references. All
        /// packages share one styles part, one numbering part and each relationships part that was
        /// opened first.
        /// </summary>
        class DocxMerger
        {
            const int BUFFER_SIZE = 1024;
            /// <summary>
            /// Number of random letters in an id from GenerateId; the full id has one more
            /// character for the trailing underscore.
            /// </summary>
            const int ID_LENGTH = 6;

            const string CONTENT_TYPES_PART_NAME = "/[content_types].xml";
            const string MAIN_DOCUMENT = "/word/document.xml";
            const string MAIN_STYLES = "/word/styles.xml";
            const string MAIN_NUMBERING = "/word/numbering.xml";
            const string wordprocessingml_document_mainXml = "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml";
            const string wordprocessingml_styles = "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml";
            const string wordprocessingml_numbering = "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml";
            const string xsd_content_types = "http://schemas.openxmlformats.org/package/2006/content-types";
            const string xsd_relationships = "http://schemas.openxmlformats.org/package/2006/relationships";
            const string xsd_main = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            const string xsd_relationships_doc = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            /// <summary>
            /// Local name of the attribute that ProcessElementContent overwrites on copied
            /// elements, or adds to them.
            /// </summary>
            const string rsidDel = "rsidDel";

            private ConverterContext xmlWorker;
            private PublisherContext pub;
            private Log log;

            /// <summary>
            /// Every output part, keyed by its absolute part name with a leading slash;
            /// BuildPackage zips exactly these entries, and CopyPart uses the keys to spot a part
            /// that was already copied.
            /// </summary>
            private Dictionary<string, MemoryStream> content = new Dictionary<string, MemoryStream>();
            /// <summary>
            /// XML writers over the streams in content, for parts that are generated rather than
            /// copied byte for byte; FinalizeContentTypes ends and flushes each one.
            /// </summary>
            private Dictionary<string, XmlTextWriter> xmlWriters = new Dictionary<string, XmlTextWriter>();

            /// <summary>
            /// Wraps an XmlTextWriter and writes namespace declarations itself. A namespace URI
            /// gets an xmlns attribute the first time it is used inside the currently open chain of
            /// elements, and its prefix is reused after that. Prefixed declarations from the source
            /// are dropped, so the output declares namespaces where they are first used.
            /// </summary>
            private class PrefixedXmlWriter
            {
                private XmlTextWriter xmlWriter;

                private struct Namespace
                {
                    public string NamespaceUri;
                    public string Prefix;

                    public Namespace(string Prefix, string NS)
                    {
                        this.NamespaceUri = NS;
                        this.Prefix = Prefix;
                    }
                }

                /// <summary>
                /// Depth of the elements now open; WriteStartElement raises it and WriteEndElement
                /// lowers it, so calls must be balanced.
                /// </summary>
                private int uriCount;
                /// <summary>
                /// Namespaces declared at each open depth, keyed 0 to uriCount-1; a null entry
                /// means that element declared none. Entries above the current depth linger until a
                /// new element opens at that depth and resets them to null.
                /// </summary>
                private Dictionary<int, List<Namespace>> uris = new Dictionary<int, List<Namespace>>();

                public PrefixedXmlWriter(XmlTextWriter writer)
                {
                    this.xmlWriter = writer;
                }

                /// <summary>
                /// Returns the prefix to use for NS. It searches every open depth for the same URI
                /// and returns the prefix found there, which may differ from the requested one.
                /// Otherwise it records the requested prefix at the innermost depth and sets newNS
                /// so that the caller writes the xmlns attribute. At least one element must be
                /// open, because uris[uriCount - 1] must exist.
                /// </summary>
                private string HandleNamespacePrefix(string Prefix, string NS, out bool newNS)
                {
                    newNS = false;

                    // The xml prefix is bound without a declaration and must never be declared.
                    if (Prefix == "xml")
                    {
                        return Prefix;
                    }

                    for (int i = 0; i < uriCount; i++)
                    {
                        if (uris[i] != null)
                        {
                            foreach (Namespace ns in uris[i])
                            {
                                if (ns.NamespaceUri == NS)
                                {
                                    Prefix = ns.Prefix;
                                    return Prefix;
                                }
                            }
                        }
                    }

                    newNS = true;
                    if (uris[uriCount - 1] == null)
                    {
                        uris[uriCount - 1] = new List<Namespace>();
                    }
                    uris[uriCount - 1].Add(new Namespace(Prefix, NS));
                    return Prefix;
                }

                public void WriteStartDocument()
                {
                    xmlWriter.WriteStartDocument(true);
                }

                public void WriteStartElement(string prefix, string localName, string NS)
                {
                    // A depth slot is opened even for unqualified elements, so each
                    // WriteEndElement decrement stays paired with an increment.
                    uris[uriCount++] = null;

                    if (string.IsNullOrEmpty(NS))
                    {
                        xmlWriter.WriteStartElement(localName);
                        return;
                    }

                    bool newNS;
                    prefix = HandleNamespacePrefix(prefix, NS, out newNS);
                    xmlWriter.WriteStartElement(prefix + ":" + localName);

                    // Written right after the start tag, so the declaration sits on the element
                    // that first uses the namespace and stops being found once that element ends.
                    if (newNS)
                    {
                        xmlWriter.WriteAttributeString("xmlns:" + prefix, NS);
                    }
                }

                public void WriteAttributeString(string prefix, string localName, string NS, string value)
                {
                    // Source namespace declarations are discarded; HandleNamespacePrefix writes
                    // the ones that are needed.
                    if (prefix == "xmlns")
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(NS))
                    {
                        xmlWriter.WriteAttributeString(localName, value);
                        return;
                    }

                    bool newNS;
                    prefix = HandleNamespacePrefix(prefix, NS, out newNS);
                    xmlWriter.WriteAttributeString(prefix + ":" + localName, value);

                    if (newNS)
                    {
                        xmlWriter.WriteAttributeString("xmlns:" + prefix, NS);
                    }
                }

                /// <summary>
                /// Does not clear this depth's entry; the next WriteStartElement at the same depth
                /// sets it to null instead.
                /// </summary>
                public void WriteEndElement()
                {
                    uriCount--;
                    xmlWriter.WriteEndElement();
                }

                public void WriteString(string value)
                {
                    xmlWriter.WriteString(value);
                }

                public void WriteCData(string value)
                {
                    xmlWriter.WriteCData(value);
                }

                /// <summary>
                /// Copies the current node and its subtree straight through, without the prefix
                /// tracking, and leaves the reader on the node after it. Callers must therefore not
                /// call Read before they examine the reader again.
                /// </summary>
                public void WriteNode(XmlReader reader)
                {
                    xmlWriter.WriteNode(reader, false);
                }

            }

            private PrefixedXmlWriter MainDocument;
            private PrefixedXmlWriter Styles;
            private PrefixedXmlWriter Numbering;

            // To store content types of [Content_Types]
            private Dictionary<string, string> contentTypesMain = new Dictionary<string, string>();
            // To store content types of overriden parts
            private Dictionary<string, string> overridenTypes = new Dictionary<string, string>();

            /// <summary>
            /// Both flags start true and are cleared once the first package's numbering or styles
            /// relationship is written, so later packages add to the shared part without a second
            /// relationship.
            /// </summary>
            private bool IsContentWrittenNumbering = true;
            private bool IsContentWrittenStyles = true;

            /// <summary>
            /// Running counters for the renumbered numPicBullet, abstractNum and num ids across all
            /// packages. Each advances whenever such an element is met, even a duplicate that is
            /// then skipped, so ids can have gaps. num starts at 1, which keeps remapped numIds
            /// apart from the "0" written for unresolved references.
            /// </summary>
            private int numPicBulletCounter;
            private int abstractNum = 0;
            private int num = 1;

            /// <summary>
            /// Map a (package prefix, original id) pair to the renumbered id, so that equal ids
            /// from different packages stay distinct. For example, numId 3 in the main package and
            /// numId 3 in a chunk are two keys with different values.
            /// </summary>
            private Dictionary<KeyValuePair<string, string>, string> numPicBulletReferences = new Dictionary<KeyValuePair<string, string>, string>();
            private Dictionary<KeyValuePair<string, string>, string> abstractNumReferences = new Dictionary<KeyValuePair<string, string>, string>();
            private Dictionary<KeyValuePair<string, string>, string> numReferences = new Dictionary<KeyValuePair<string, string>, string>();
            /// <summary>
            /// The first abstractNum, by renumbered id, seen for each nsid value across all
            /// packages.
            /// </summary>
            private Dictionary<string, string> nsidDict = new Dictionary<string, string>();
            /// <summary>
            /// Pairs of renumbered num id and the renumbered abstractNum id it points to, in the
            /// order met; RemoveNum searches this list.
            /// </summary>
            private List<KeyValuePair<string, string>> numToAbstractNum = new List<KeyValuePair<string, string>>();
            /// <summary>
            /// Pairs of a renumbered abstractNum id and the earlier abstractNum id with the same
            /// nsid; added only for the second and later abstractNums that share an nsid.
            /// </summary>
            private List<KeyValuePair<string, string>> abstractNumToNsid = new List<KeyValuePair<string, string>>();

            /// <summary>
            /// Set while the reader is on a w:body node or a closing w:sectPr and cleared by the
            /// next element, so it tells whether the current element comes right after one of
            /// those.
            /// </summary>
            private bool body;
            /// <summary>
            /// Set when an altChunk comes right after that point. It is used up by the next chunk
            /// w:sectPr that has attributes but no rsidDel, which then gets rsidDel "FFFFFE"
            /// instead of "FFFFFF".
            /// </summary>
            private bool waitChunksRels;

            public DocxMerger(ConverterContext xmlWorker, PublisherContext pub, Log log)
            {
                this.xmlWorker = xmlWorker;
                this.pub = pub;
                this.log = log;
            }

            /// <summary>
            /// Creates the three shared parts and leaves their root elements open; later packages
            /// append children to them, and FinalizeContentTypes closes them through
            /// WriteEndDocument.
            /// </summary>
            public void InitializeParts()
            {
                // Init document, styles and numbering XML parts
                MainDocument = new PrefixedXmlWriter(createPart(MAIN_DOCUMENT));
                Styles = new PrefixedXmlWriter(createPart(MAIN_STYLES));
                Numbering = new PrefixedXmlWriter(createPart(MAIN_NUMBERING));

                // Init XML parts
                MainDocument.WriteStartDocument();

                MainDocument.WriteStartElement("w", "document", xsd_main);

                Styles.WriteStartDocument();

                Styles.WriteStartElement("w", "styles", xsd_main);

                Numbering.WriteStartDocument();

                Numbering.WriteStartElement("w", "numbering", xsd_main);
            }

            /// <summary>
            /// Processes the outer package with writeContent true; chunks reached through altChunk
            /// elements are merged recursively inside this call.
            /// </summary>
            public void WriteBody(OpcPackage document)
            {
                ProcessPart(document, MainDocument, true);
            }

            /// <summary>
            /// Writes [Content_Types].xml from three sources: the Default entries collected from
            /// every package, the Overrides recorded for copied parts whose type differs from their
            /// extension's default, and fixed Overrides for the three shared parts. It must run
            /// after all packages are processed and before BuildPackage, because it also ends and
            /// flushes every generated part, this one included.
            /// </summary>
            public void FinalizeContentTypes()
            {
                //Content types of [Content_Types].xml
                XmlTextWriter xmlContent = createPart(CONTENT_TYPES_PART_NAME);

                xmlContent.WriteStartDocument();
                xmlContent.WriteStartElement("Types", xsd_content_types);

                foreach (KeyValuePair<string, string> pair in contentTypesMain)
                {
                    xmlContent.WriteStartElement("Default");
                    xmlContent.WriteAttributeString("Extension", pair.Key);
                    xmlContent.WriteAttributeString("ContentType", pair.Value);
                    xmlContent.WriteEndElement();
                }

                foreach (KeyValuePair<string, string> pair in overridenTypes)
                {
                    Override(xmlContent, pair.Key, pair.Value);
                }

                // The shared parts are always declared, even when no package supplied styles or
                // numbering, because InitializeParts always creates them.
                Override(xmlContent, MAIN_DOCUMENT, wordprocessingml_document_mainXml);
                Override(xmlContent, MAIN_STYLES, wordprocessingml_styles);
                Override(xmlContent, MAIN_NUMBERING, wordprocessingml_numbering);


                foreach (KeyValuePair<string, XmlTextWriter> pair in xmlWriters)
                {
                    pair.Value.WriteEndDocument();
                    pair.Value.Flush();
                }
            }

            private void Relationship(XmlTextWriter xml, string rId, string type, string target)
            {
                xml.WriteStartElement("Relationship");
                xml.WriteAttributeString("Id", rId);
                xml.WriteAttributeString("Type", type);
                xml.WriteAttributeString("Target", target);
                xml.WriteEndElement();
            }

            private void RelationshipExternal(XmlTextWriter xml, string rId, string type, string target)
            {
                xml.WriteStartElement("Relationship");
                xml.WriteAttributeString("Id", rId);
                xml.WriteAttributeString("Type", type);
                xml.WriteAttributeString("Target", target);
                xml.WriteAttributeString("TargetMode", "External");
                xml.WriteEndElement();
            }

            private void Override(XmlTextWriter xml, string partName, string contentType)
            {
                xml.WriteStartElement("Override");
                xml.WriteAttributeString("PartName", partName);
                xml.WriteAttributeString("ContentType", contentType);
                xml.WriteEndElement();
            }

            /// <summary>
            /// Zips every part in content into a new stream; entry names drop the leading slash, so
            /// "/word/document.xml" becomes "word/document.xml".
            /// </summary>
            public Stream BuildPackage()
            {
                MemoryStream mem = new MemoryStream();

                PackageWriter zip = new PackageWriter(mem);

                foreach (KeyValuePair<string, MemoryStream> item in content)
                {
                    zip.PutNextEntry(new PackagePartName(item.Key.Substring(1)));
                    Copy(item.Value, zip);
                    zip.CloseEntry();
                }

                zip.Close();

                return mem;
            }

            /// <summary>
            /// Seekable sources are rewound first, because the streams in content are left at their
            /// end after writing or copying.
            /// </summary>
            private static void Copy(Stream src, Stream dest)
            {
                if (src.CanSeek)
                {
                    src.Seek(0, SeekOrigin.Begin);
                }

                byte[] buffer = new byte[BUFFER_SIZE];
                int bytesRead;
                while ((bytesRead = src.Read(buffer, 0, BUFFER_SIZE)) > 0)
                {
                    dest.Write(buffer, 0, bytesRead);
                }
                dest.Flush();
            }

            private static MemoryStream CopyMem(Stream src)
            {
                MemoryStream mem = new MemoryStream();
                Copy(src, mem);
                return mem;
            }

            /// <summary>
            /// Puts prefix before the file name of partName and makes sure there is a leading
            /// slash. For example, "word/media/image1.png" with prefix "ABCDEF_" gives
            /// "/word/media/ABCDEF_image1.png"; an empty prefix only adds the slash when it is
            /// missing.
            /// </summary>
            private static string GetPrefixedPartName(string partName, string prefix)
            {
                int nameStart = partName.LastIndexOf('/') + 1;
                if (partName.StartsWith("/"))
                {
                    return partName.Substring(0, nameStart) + prefix + partName.Substring(nameStart, partName.Length - nameStart);
                }

                return "/" + partName.Substring(0, nameStart) + prefix + partName.Substring(nameStart, partName.Length - nameStart);
            }

            /// <summary>
            /// Builds the name of the relationships part for partName: "/word/document.xml" gives
            /// "/word/_rels/document.xml.rels", and the package root "/" gives "/_rels/.rels".
            /// </summary>
            private static string GetRelationshipName(string partName)
            {
                int nameStart = partName.LastIndexOf('/') + 1;
                return partName.Substring(0, nameStart) + "_rels/" + partName.Substring(nameStart, partName.Length - nameStart) + ".rels";
            }

            private static Random rnd = new Random();
            /// <summary>
            /// Returns six random capital letters followed by an underscore, such as "QWERTY_".
            /// This is used as the per-package prefix for part names, relationship ids and style
            /// ids. The Random instance is static and shared by all calls.
            /// </summary>
            static string GenerateId()
            {
                char[] id = new char[7];
                for (int i = 0; i < ID_LENGTH; i++)
                {
                    id[i] = (char)('A' + rnd.Next(26));
                }

                id[ID_LENGTH] = '_';

                return new string(id);
            }

            /// <summary>
            /// Gives the package a new prefix, merges its Default content types and walks its
            /// relationship tree from the package root.
            /// </summary>
            private void ProcessPart(OpcPackage part, PrefixedXmlWriter xmlParent, bool writeContent)
            {
                string w = GenerateId();
                string path = "/";
                ProcessContentTypes(part.ContentTypes);
                ProcessParts(part.RootRelationships, xmlParent, path, w, writeContent);
            }

            /// <summary>
            /// Loads the content types of the part with all its Content_Types
            /// </summary>
            private void ProcessContentTypes(ContentTypesPart contentTypes)
            {
                // Only Default entries are read, and the first content type seen for an extension
                // wins, so the outer package's mapping takes precedence over any chunk's.
                // Overrides are rebuilt later from the parts actually copied.
                XmlTextReader reader = new XmlTextReader(contentTypes.PartStream);
                // Stops the reader from resolving external resources such as DTDs.
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Default")
                        {
                            string extension = reader.GetAttribute("Extension");
                            string contentType = reader.GetAttribute("ContentType");
                            if (!contentTypesMain.ContainsKey(extension))
                            {
                                contentTypesMain[extension] = contentType;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Creates or replaces the stream and UTF-8 writer for partName; an existing entry with
            /// the same name is overwritten.
            /// </summary>
            private XmlTextWriter createPart(string partName)
            {
                content[partName] = new MemoryStream();
                xmlWriters[partName] = new XmlTextWriter(content[partName], Encoding.UTF8);
                return xmlWriters[partName];
            }

            /// <summary>
            /// Returns the existing writer when the relationships part already exists, so a chunk's
            /// relationships are appended to the same .rels part as the outer package's, for
            /// example "/word/_rels/document.xml.rels". Otherwise it opens a new part and leaves
            /// its Relationships root open.
            /// </summary>
            private XmlTextWriter createRelationshipsPart(string partName)
            {
                if (xmlWriters.ContainsKey(partName))
                {
                    return xmlWriters[partName];
                }

                XmlTextWriter xmlRelationships = createPart(partName);
                xmlRelationships.WriteStartDocument(true);
                xmlRelationships.WriteStartElement("Relationships", xsd_relationships);
                return xmlRelationships;
            }

            /// <summary>
            /// Copies or rewrites the targets in parts and records each one in the .rels part for
            /// path, with the id w plus the original id; this matches the prefixed r: attributes
            /// that ProcessElementContent writes. It makes three passes over the same collection:
            /// first everything except styles and the main document, then styles, then the main
            /// document. This way numbering ids and nested parts exist before styles and body
            /// content refer to them.
            /// </summary>
            private void ProcessParts(RelationshipCollection parts, PrefixedXmlWriter xmlParent, string path, string w, bool writeContent)
            {
                // A part with no relationships produces no .rels part.
                if (parts == null || parts.Count == 0)
                {
                    return;
                }

                string partRelsName = GetRelationshipName(path);
                XmlTextWriter xmlRelationships = createRelationshipsPart(partRelsName);
                foreach (KeyValuePair<string, PackageRelationship> part in parts)
                {
                    // External targets are not copied; only their id is prefixed.
                    if (part.Value.IsExternal)
                    {
                        RelationshipExternal(xmlRelationships, w + part.Key, part.Value.Type.Name, part.Value.TargetPath);
                        continue;
                    }

                    PackagePart resolvedModule = part.Value.ResolveModule();
                    switch (part.Value.Type)
                    {
                        // These are never copied here. AltChunk targets are merged where their
                        // element appears, the main document is handled in the third pass and
                        // styles in the second; thumbnails and glossary documents are dropped.
                        case RelationshipType.AltChunk:
                        case RelationshipType.Thumbnail:
                        case RelationshipType.OfficeDocument:
                        case RelationshipType.Styles:
                        case RelationshipType.GlossaryDocument:
                            continue;

                        // Images are copied for every package, chunks included, under a name
                        // prefixed with w, so equal names from different packages do not collide.
                        case RelationshipType.Image:
                            Relationship(xmlRelationships, w + part.Key, part.Value.Type.Name, CopyPart(resolvedModule, xmlParent, w, writeContent));
                            continue;

                        // Headers and footers are rewritten rather than copied, so their content
                        // gets the same id rewriting and altChunk flattening as the body.
                        case RelationshipType.Header:
                        case RelationshipType.Footer:
                            Relationship(xmlRelationships, w + part.Key, part.Value.Type.Name, ProcessAlternativeDocument(resolvedModule, w, writeContent));
                            continue;

                        // Copied under their original names and only for the outer package; a
                        // chunk's parts of these types are dropped.
                        case RelationshipType.Theme:
                        case RelationshipType.Settings:
                        case RelationshipType.CustomXml:
                            if (!writeContent)
                            {
                                continue;
                            }

                            Relationship(xmlRelationships, w + part.Key, part.Value.Type.Name, CopyPart(resolvedModule, xmlParent, writeContent));
                            continue;

                        // The numbering part's own relationships are processed first, and then its
                        // definitions are renumbered into the shared numbering part.
                        case RelationshipType.Numbering:
                            ProcessParts(resolvedModule.Relationships, xmlParent, MAIN_NUMBERING, w, writeContent);
                            ProcessNumbering(resolvedModule, w, writeContent);
                            // The relationship keeps its original unprefixed id. It is written
                            // only while IsContentWrittenNumbering is still true.
                            if (!IsContentWrittenNumbering)
                            {
                                continue;
                            }
                            Relationship(xmlRelationships, part.Key, part.Value.Type.Name, MAIN_NUMBERING);
                            IsContentWrittenNumbering = false;
                            continue;

                        // As with theme and settings, these are copied only for the outer package.
                        case RelationshipType.Footnotes:
                        case RelationshipType.Endnotes:
                        case RelationshipType.Comments:
                            if (!writeContent)
                            {
                                continue;
                            }

                            Relationship(xmlRelationships, w + part.Key, part.Value.Type.Name, CopyPart(resolvedModule, xmlParent, writeContent));
                            continue;

                        // Any other relationship type is copied without a prefix for the outer
                        // package and ignored for chunks.
                        case RelationshipType.CoreProperties:
                        case RelationshipType.ExtendedProperties:
                        case RelationshipType.CustomProperties:
                        case RelationshipType.FontTable:
                        case RelationshipType.WebSettings:
                        default:
                            if (!writeContent)
                            {
                                continue;
                            }

                            Relationship(xmlRelationships, w + part.Key, part.Value.Type.Name, CopyPart(resolvedModule, xmlParent, writeContent));
                            continue;
                    }
                }

                // This runs after the numbering pass, because styles remap numIds through
                // numReferences. Only the first package adds the styles relationship, under its
                // original id.
                foreach (KeyValuePair<string, PackageRelationship> part in parts)
                {
                    PackagePart resolvedModule = part.Value.ResolveModule();
                    switch (part.Value.Type)
                    {
                        // ProcessStyle looks up numReferences for each w:numId inside a chunk
                        // style's paragraph properties, and the lookup throws when the numbering
                        // pass has not filled the key.
                        case RelationshipType.Styles:
                            ProcessStyles(resolvedModule, w, writeContent);
                            if (IsContentWrittenStyles)
                            {
                                Relationship(xmlRelationships, part.Key, part.Value.Type.Name, MAIN_STYLES);
                            }
                            IsContentWrittenStyles = false;
                            break;
                    }
                }

                // The main document comes last, so that its own numbering, styles and related
                // parts, handled by the recursive ProcessParts call, are in place before its body
                // is streamed.
                foreach (KeyValuePair<string, PackageRelationship> part in parts)
                {
                    PackagePart resolvedModule = part.Value.ResolveModule();
                    switch (part.Value.Type)
                    {
                        case RelationshipType.OfficeDocument:
                            // The main document's relationships go to
                            // "/word/_rels/document.xml.rels", with this package's prefix on each
                            // id.
                            ProcessParts(resolvedModule.Relationships, xmlParent, MAIN_DOCUMENT, w, writeContent);
                            ProcessDocument(resolvedModule, xmlParent, w, writeContent);
                            // A chunk's OfficeDocument relationship is not recorded, because its
                            // body has already been written inline into the parent.
                            if (writeContent)
                            {
                                Relationship(xmlRelationships, w + part.Key, part.Value.Type.Name, MAIN_DOCUMENT);
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Copies without a name prefix; used for parts that are kept only from the outer
            /// package.
            /// </summary>
            private string CopyPart(PackagePart module, PrefixedXmlWriter xmlParent, bool writeContent)
            {
                return CopyPart(module, xmlParent, string.Empty, writeContent);
            }

            /// <summary>
            /// Copies module's bytes once under its prefixed name and returns that name as the
            /// relationship target; a part reached again under the same name is neither copied nor
            /// scanned again. For example, "/word/media/image1.png" with prevId "ABCDEF_" is stored
            /// as "/word/media/ABCDEF_image1.png", and its relationships go to
            /// "/word/media/_rels/ABCDEF_image1.png.rels".
            /// </summary>
            private string CopyPart(PackagePart module, PrefixedXmlWriter xmlParent, string prevId, bool writeContent)
            {
                string partPath = GetPrefixedPartName(module.Name, prevId);
                if (!content.ContainsKey(partPath))
                {
                    content[partPath] = CopyMem(module.PartStream);

                    // Takes the text after the last dot as the extension, such as "png". The
                    // lookup into contentTypesMain needs a Default entry for that extension and
                    // throws KeyNotFoundException without one.
                    string ext = partPath.Substring(partPath.LastIndexOf('.') + 1, partPath.Length - partPath.LastIndexOf('.') - 1);
                    ContentType moduleType = module.Type;
                    // An Override is recorded only when the part's type differs from its
                    // extension's default, which covers all other parts.
                    if (moduleType.Name != contentTypesMain[ext])
                    {
                        overridenTypes[partPath] = module.Type.Name;
                    }

                    ProcessParts(module.Relationships, xmlParent, partPath, prevId, writeContent);
                }

                return partPath;
            }

            /// <summary>
            /// Streams the children of w:body into xmlParent. For the outer package the w:body
            /// element itself is written too; for a chunk only its children are, so they land
            /// inside whatever element was being written at the altChunk.
            /// </summary>
            private void ProcessDocument(PackagePart module, PrefixedXmlWriter xmlParent, string prevId, bool writeContent)
            {
                XmlTextReader reader = new XmlTextReader(module.PartStream);
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Only w:body is taken from the document part; attributes on w:document
                        // are not carried over, because InitializeParts already opened the shared
                        // root.
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "body")
                        {
                            if (writeContent)
                            {
                                xmlParent.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            }

                            ProcessElementContent(reader, xmlParent, xsd_main, "body", module, prevId, writeContent);

                            if (writeContent)
                            {
                                xmlParent.WriteEndElement();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Appends this package's numPicBullet, abstractNum and num definitions to the shared
            /// numbering part under new ids, skipping any whose (prevId, original id) pair was seen
            /// before. Each map entry is added before the element's children are copied. So the
            /// lvlPicBulletId and abstractNumId lookups in ProcessNumberingPart find their keys
            /// only when definitions come before their users in the source part.
            /// </summary>
            private void ProcessNumbering(PackagePart module, string prevId, bool writeContent)
            {
                XmlTextReader reader = new XmlTextReader(module.PartStream);
                reader.XmlResolver = null;

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "numPicBullet")
                        {
                            // The counter advances before the duplicate check, so a skipped
                            // element still uses up an id.
                            string id = (numPicBulletCounter++).ToString();
                            string numPicId = reader.GetAttribute("numPicBulletId", xsd_main);

                            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(prevId, numPicId);
                            if (!numPicBulletReferences.ContainsKey(pair))
                            {
                                numPicBulletReferences.Add(pair, id);
                                Numbering.WriteStartElement("w", "numPicBullet", xsd_main);
                                Numbering.WriteAttributeString("w", "numPicBulletId", xsd_main, id);
                                // An empty parentId is passed because picture bullets take no part
                                // in the num-to-abstractNum or nsid tables.
                                ProcessNumberingPart(reader, Numbering, xsd_main, "numPicBullet", module, prevId, writeContent, "");
                                Numbering.WriteEndElement();
                            }
                            else
                            {
                                // Skip leaves the reader on the next sibling, which the checks
                                // below still examine in this same pass.
                                reader.Skip();
                            }
                        }

                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "abstractNum")
                        {
                            string id = (abstractNum++).ToString();
                            string absNumId = reader.GetAttribute("abstractNumId", xsd_main);

                            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(prevId, absNumId);
                            if (!abstractNumReferences.ContainsKey(pair))
                            {
                                abstractNumReferences.Add(pair, id);
                                Numbering.WriteStartElement("w", "abstractNum", xsd_main);
                                Numbering.WriteAttributeString("w", "abstractNumId", xsd_main, id);
                                ProcessNumberingPart(reader, Numbering, xsd_main, "abstractNum", module, prevId, writeContent, id);
                                Numbering.WriteEndElement();
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }

                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "num")
                        {
                            string id = (num++).ToString();
                            string numId = reader.GetAttribute("numId", xsd_main);

                            KeyValuePair<string, string> pair = new KeyValuePair<string, string>(prevId, numId);
                            if (!numReferences.ContainsKey(pair))
                            {
                                numReferences.Add(pair, id);
                                Numbering.WriteStartElement("w", "num", xsd_main);
                                Numbering.WriteAttributeString("w", "numId", xsd_main, id);
                                ProcessNumberingPart(reader, Numbering, xsd_main, "num", module, prevId, writeContent, id);
                                Numbering.WriteEndElement();
                            }
                            else
                            {
                                reader.Skip();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Rewrites a header or footer into a new part named with the package prefix and
            /// returns that name as the relationship target. Its content goes through
            /// ProcessElementContent like the body, so relationship ids, numbering and nested
            /// altChunks are handled. Its own relationships are written afterwards under the new
            /// name.
            /// </summary>
            private string ProcessAlternativeDocument(PackagePart module, string prevId, bool writeContent)
            {
                string partPath = GetPrefixedPartName(module.Name, prevId);
                XmlTextReader reader = new XmlTextReader(module.PartStream);
                reader.XmlResolver = null;
                // This writer stays open until FinalizeContentTypes ends every generated part.
                PrefixedXmlWriter xmlWriter = new PrefixedXmlWriter(createPart(partPath));
                // Recorded as an Override every time, unlike CopyPart, which first compares the
                // type with the extension's default.
                overridenTypes[partPath] = module.Type.Name;
                xmlWriter.WriteStartDocument();

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.NamespaceURI == xsd_main)
                    {
                        // The hdr or ftr end tag is written here because ProcessElementContent
                        // consumes that tag without writing it.
                        if (reader.LocalName == "hdr" || reader.LocalName == "ftr")
                        {
                            xmlWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            ProcessElementContent(reader, xmlWriter, xsd_main, reader.LocalName, module, prevId, writeContent);
                            xmlWriter.WriteEndElement();
                        }
                    }
                }

                // Relationships are processed after the content and keyed under the prefixed name,
                // such as "/word/_rels/ABCDEF_header1.xml.rels".
                ProcessParts(module.Relationships, xmlWriter, partPath, prevId, writeContent);

                return partPath;
            }

            /// <summary>
            /// Copies nodes from the reader into xmlParent until the end tag given by parentNS and
            /// parentLocalName, which is consumed but not written; the caller writes the matching
            /// end. On the way, altChunk elements are replaced by the chunk's body content, r:
            /// attribute values get prevId put in front, w:numId values are remapped, and chunk
            /// style references and sectPr elements are adjusted. Comments and processing
            /// instructions are not copied.
            /// </summary>
            private void ProcessElementContent(XmlTextReader reader, PrefixedXmlWriter xmlParent, string parentNS, string parentLocalName, PackagePart module, string prevId, bool writeContent)
            {
                while (reader.Read())
                {
                    if (reader.NamespaceURI == xsd_main)
                    {
                        if (reader.LocalName == "body" || (reader.LocalName == "sectPr" && reader.NodeType == XmlNodeType.EndElement))
                        {
                            body = true;
                        }
                    }

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // An altChunk that comes right after a body node or a closing sectPr marks
                        // the next chunk section properties.
                        if (reader.NamespaceURI == xsd_main && body && reader.LocalName == "altChunk")
                        {
                            waitChunksRels = true;
                        }
                        // Any element clears the flag, so only the very first element after that
                        // point can set waitChunksRels.
                        body = false;
                        // The altChunk element itself is not written. Its target is parsed as a
                        // full package, and its body content is written into the current parent,
                        // which flattens any altChunks inside it as well.
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "altChunk")
                        {
                            string h = reader.GetAttribute("id", xsd_relationships_doc);
                            // The r:id is resolved through this part's relationships, not through
                            // the package root.
                            PackagePart chunk = module.Relationships[h].ResolveModule();
                            // The chunk part's bytes are copied to a memory stream and parsed as a
                            // complete package of their own.
                            OpcPackage doc = OpcPackage.Process(CopyMem(chunk.PartStream), false, xmlWorker, pub.CodePageId, pub.Encoding, pub, xmlWorker.SecureMode);
                            ProcessPart(doc, xmlParent, false);
                        }
                        else if (reader.NamespaceURI == xsd_main && !writeContent && (reader.LocalName == "tblStyle" || reader.LocalName == "pStyle" || reader.LocalName == "rStyle"))
                        {
                            // Only in chunk content, style references get the package prefix so
                            // they match the style ids that ProcessStyle renames. For example,
                            // pStyle val "Heading1" with prefix "ABCDEF_" becomes
                            // "ABCDEF_Heading1". The element is written and closed at once.
                            xmlParent.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.NamespaceURI == xsd_main && reader.LocalName == "val")
                                    {
                                        xmlParent.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, prevId + reader.Value);
                                    }
                                    else
                                    {
                                        xmlParent.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                    }
                                }
                                reader.MoveToElement();
                            }
                            xmlParent.WriteEndElement();
                            continue;
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "numId")
                        {
                            // Looks up the renumbered num id for this package's original value and
                            // passes it through RemoveNum, so a list whose definition shares an
                            // nsid with an earlier one continues that earlier list.
                            string val = reader.GetAttribute("val", xsd_main);

                            KeyValuePair<string, string> initialNumber = new KeyValuePair<string, string>(prevId, val);
                            if (numReferences.ContainsKey(initialNumber))
                            {
                                string nId = numReferences[initialNumber];
                                xmlParent.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                xmlParent.WriteAttributeString("w", "val", xsd_main, RemoveNum(nId));
                                xmlParent.WriteEndElement();
                            }
                            else
                            {
                                xmlParent.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                // A numId with no match is written as "0" and logged as a warning
                                // instead of failing.
                                xmlParent.WriteAttributeString("w", "val", xsd_main, "0");
                                xmlParent.WriteEndElement();
                                log.Warning(Dalronia.Publisher.Events.LogLevel.Element2, "Invalid <w:numId> reference.", module);
                            }
                            reader.MoveToElement();
                        }
                        else
                        {
                            // Outside the main document part, as in headers and footers, non-empty
                            // sectPr elements are dropped together with their whole subtree.
                            bool storeSectPr = (reader.NamespaceURI == xsd_main && reader.LocalName == "sectPr" && xmlParent != MainDocument);

                            if (storeSectPr && !reader.IsEmptyElement)
                            {
                                // Skips to the sectPr's own end tag by counting depth. For
                                // example, <w:sectPr><w:pgSz/><w:cols><w:col/></w:cols></w:sectPr>
                                // goes to 1 at cols, back to 0 at its end tag, then to -1 at the
                                // sectPr end tag, which stops the loop.
                                int levels = 0;
                                while (reader.Read())
                                {
                                    if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                                    {
                                        levels++;
                                    }
                                    else if (reader.NodeType == XmlNodeType.EndElement)
                                    {
                                        levels--;
                                        if (levels < 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // Skips the rest of this pass so that the sectPr end tag does not
                                // trigger a stray WriteEndElement.
                                continue;
                            }

                            xmlParent.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                            bool addRsidDel = false;
                            bool revisionFound = false;

                            // Section properties from chunk content that carry attributes get an
                            // rsidDel attribute if they lack one.
                            if (reader.NamespaceURI == xsd_main && reader.LocalName == "sectPr" && !writeContent)
                            {
                                addRsidDel = true;
                            }

                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    // Prefixed the same way ProcessParts prefixes relationship
                                    // ids, so the value still points at the renamed relationship.
                                    if (reader.NamespaceURI == xsd_relationships_doc)
                                    {
                                        xmlParent.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, prevId + reader.Value);
                                    }
                                    else
                                    {
                                        string attrValue = reader.Value;
                                        // An existing rsidDel is replaced with "FFFFFF" in every
                                        // package.
                                        if (reader.LocalName == rsidDel)
                                        {
                                            attrValue = "FFFFFF";
                                            revisionFound = true;
                                        }
                                        xmlParent.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, attrValue);
                                    }
                                }

                                // The first qualifying chunk sectPr after a marked altChunk gets
                                // "FFFFFE" and clears the flag; later ones fall through and get
                                // "FFFFFF" below.
                                if (waitChunksRels)
                                {
                                    if (addRsidDel && !revisionFound)
                                    {
                                        xmlParent.WriteAttributeString(reader.Prefix, rsidDel, reader.NamespaceURI, "FFFFFE");
                                        waitChunksRels = false;
                                        revisionFound = true;
                                    }
                                }

                                if (addRsidDel && !revisionFound)
                                {
                                    xmlParent.WriteAttributeString(reader.Prefix, rsidDel, reader.NamespaceURI, "FFFFFF");
                                }
                                reader.MoveToElement();
                            }

                            // Empty elements never produce an EndElement node, so they are closed
                            // here; non-empty ones are closed when their end tag arrives.
                            if (reader.IsEmptyElement)
                            {
                                xmlParent.WriteEndElement();
                            }
                        }
                    }

                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Reaching the parent's end tag ends the copy.
                        if (reader.NamespaceURI == parentNS && reader.LocalName == parentLocalName)
                        {
                            return;
                        }

                        // Closes the element opened for the matching start tag, which keeps the
                        // writer's depth in step with the reader's.
                        xmlParent.WriteEndElement();
                    }

                    if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)
                    {
                        xmlParent.WriteString(reader.Value);
                    }

                    if (reader.NodeType == XmlNodeType.CDATA)
                    {
                        xmlParent.WriteCData(reader.Value);
                    }
                }
            }

            /// <summary>
            /// Copies the children of one numPicBullet, abstractNum or num element into the shared
            /// numbering part until its end tag. Picture bullet and abstractNum references are
            /// remapped through the maps that ProcessNumbering fills. parentId is the renumbered id
            /// of the enclosing element and is used to record num-to-abstractNum links and nsid
            /// matches.
            /// </summary>
            private void ProcessNumberingPart(XmlTextReader reader, PrefixedXmlWriter writer, string parentNS, string parentLocalName, PackagePart module, string prevId, bool writeContent, string parentId)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "lvlPicBulletId")
                        {
                            string val = reader.GetAttribute("val", xsd_main);
                            // The referenced numPicBullet from the same package must already be
                            // renumbered, or the dictionary indexer throws.
                            string id = numPicBulletReferences[new KeyValuePair<string, string>(prevId, val)];
                            Numbering.WriteStartElement("w", "lvlPicBulletId", xsd_main);
                            Numbering.WriteAttributeString("w", "val", xsd_main, id);
                            Numbering.WriteEndElement();
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "abstractNumId")
                        {
                            string val = reader.GetAttribute("val", xsd_main);
                            // Likewise, the abstractNum from the same package must already be
                            // renumbered, which holds when abstractNum definitions come before num
                            // elements in the source part.
                            string id = abstractNumReferences[new KeyValuePair<string, string>(prevId, val)];
                            Numbering.WriteStartElement("w", "abstractNumId", xsd_main);
                            Numbering.WriteAttributeString("w", "val", xsd_main, id);
                            // Records, for example, num 2 pointing to abstractNum 1, for RemoveNum
                            // to search.
                            numToAbstractNum.Add(new KeyValuePair<string, string>(parentId, id));
                            Numbering.WriteEndElement();
                        }
                        else
                        {
                            // The first abstractNum with a given nsid is remembered, and each
                            // later one with the same nsid is linked to it; the nsid element
                            // itself is still copied unchanged.
                            if (reader.NamespaceURI == xsd_main && reader.LocalName == "nsid")
                            {
                                string val = reader.GetAttribute("val", xsd_main);
                                if (!nsidDict.ContainsKey(val))
                                {
                                    nsidDict.Add(val, parentId);
                                }
                                else
                                {
                                    string id;
                                    nsidDict.TryGetValue(val, out id);
                                    abstractNumToNsid.Add(new KeyValuePair<string, string>(parentId, id));
                                }
                            }

                            writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    // As in ProcessElementContent, relationship ids get the
                                    // package prefix.
                                    if (reader.NamespaceURI == xsd_relationships_doc)
                                    {
                                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, prevId + reader.Value);
                                    }
                                    else
                                    {
                                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                    }
                                }
                                reader.MoveToElement();
                            }

                            if (reader.IsEmptyElement)
                            {
                                writer.WriteEndElement();
                            }
                        }
                    }

                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        if (reader.NamespaceURI == parentNS && reader.LocalName == parentLocalName)
                        {
                            return;
                        }

                        writer.WriteEndElement();
                    }

                    if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace)
                    {
                        writer.WriteString(reader.Value);
                    }

                    if (reader.NodeType == XmlNodeType.CDATA)
                    {
                        writer.WriteCData(reader.Value);
                    }
                }
            }

            /// <summary>
            /// Merges one package's styles into the shared styles part. The outer package's
            /// docDefaults and styles are copied verbatim. A chunk's defaults become ordinary
            /// styles through ProcessDefaults, and its styles get prefixed ids through
            /// ProcessStyle. Latent styles are copied from every package, and any other child of
            /// w:styles is skipped.
            /// </summary>
            private void ProcessStyles(PackagePart module, string prevId, bool writeContent)
            {
                XmlTextReader reader = new XmlTextReader(module.PartStream);
                reader.XmlResolver = null;

                // Read is not called when the reader is already on an element, because WriteNode
                // and Skip leave it on the next node, and that node may itself be an element that
                // must not be skipped.
                while (reader.NodeType == XmlNodeType.Element || reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Steps into the root so its children are visited; InitializeParts has
                        // already written the root itself.
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "styles")
                        {
                            reader.Read();
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "docDefaults")
                        {
                            if (writeContent)
                            {
                                Styles.WriteNode(reader);
                            }
                            else
                            {
                                ProcessDefaults(reader, prevId);
                            }
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "latentStyles")
                        {
                            Styles.WriteNode(reader);
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "style")
                        {
                            if (writeContent)
                            {
                                Styles.WriteNode(reader);
                            }
                            else
                            {
                                // ProcessStyle leaves the reader on the style's end tag, so the
                                // loop's next Read moves past it.
                                ProcessStyle(reader, prevId);
                            }
                        }
                        else
                        {
                            // Any other child is skipped with its subtree, and the reader lands on
                            // the next sibling.
                            reader.Skip();
                        }
                    }
                }
            }

            /// <summary>
            /// Writes a renamed copy of the w:style element at the reader for the current package.
            /// The styleId and basedOn values get prevId put in front, numIds inside paragraph
            /// properties are remapped, and a style without basedOn gets one pointing at the
            /// package's default style. For example, with prevId "ABCDEF_", a paragraph style
            /// "Title" without basedOn becomes "ABCDEF_Title" based on "ABCDEF_pPrDefault". The
            /// reader is left on the closing w:style tag.
            /// </summary>
            private void ProcessStyle(XmlTextReader reader, string prevId)
            {
                string styleType = string.Empty;

                Styles.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                // Copy the attributes and appends the current part id to the w:styleId value 
                reader.MoveToFirstAttribute();
                string attrValue;
                do
                {
                    // The w:default attribute is not copied; continue jumps to the loop condition,
                    // which still moves on to the next attribute.
                    if (reader.NamespaceURI == xsd_main && reader.LocalName == "default")
                    {
                        continue;
                    }
                    else if (reader.NamespaceURI == xsd_main && reader.LocalName == "styleId")
                    {
                        attrValue = prevId + reader.Value;
                    }
                    else
                    {
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "type")
                        {
                            styleType = reader.Value;
                        }
                        attrValue = reader.Value;
                    }

                    Styles.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, attrValue);

                } while (reader.MoveToNextAttribute());

                // Copy the child nodes and appends the current part id to the w:basedOn values or create one for each type (paragraph and character) 
                reader.MoveToElement();
                // Moves to the first child node.
                reader.Read();

                // Records whether basedOn was met, so that a default basedOn can be added after
                // the children.
                bool foundBasedOn = false;
                while (!(reader.NodeType == XmlNodeType.EndElement && reader.NamespaceURI == xsd_main && reader.LocalName == "style"))
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "basedOn")
                        {
                            Styles.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                            // The first attribute is taken as the value, so basedOn is expected to
                            // carry only w:val.
                            reader.MoveToFirstAttribute();
                            Styles.WriteAttributeString(reader.Prefix, "val", reader.NamespaceURI, prevId + reader.Value);
                            Styles.WriteEndElement();
                            foundBasedOn = true;
                            reader.Read();
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "pPr")
                        {
                            // When copyPPr is false, the reader is already on the next node, after
                            // WriteNode or after the numPr end tag, so the next Read must be
                            // skipped; the flag is reset to true on every pass.
                            bool copyPPr = true;
                            Styles.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                            // Stops at the first w end tag, which is the pPr end tag, because
                            // child subtrees are consumed whole by WriteNode or by the numPr loop.
                            while (!(reader.NodeType == XmlNodeType.EndElement && reader.NamespaceURI == xsd_main))
                            {
                                if (copyPPr)
                                {
                                    reader.Read();
                                }
                                copyPPr = true;

                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    if (reader.NamespaceURI == xsd_main && reader.LocalName == "numPr")
                                    {
                                        Styles.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);

                                        while (!(reader.NodeType == XmlNodeType.EndElement && reader.NamespaceURI == xsd_main))
                                        {
                                            if (copyPPr)
                                            {
                                                reader.Read();
                                            }
                                            copyPPr = true;

                                            if (reader.NodeType == XmlNodeType.Element)
                                            {
                                                if (reader.NamespaceURI == xsd_main && reader.LocalName == "numId")
                                                {
                                                    Styles.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                                    reader.MoveToFirstAttribute();
                                                    // Renumbered the same way as w:numId in the body,
                                                    // through numReferences and RemoveNum; the key must
                                                    // exist or the lookup throws.
                                                    string num = numReferences[new KeyValuePair<string, string>(prevId, reader.Value)];
                                                    Styles.WriteAttributeString(reader.Prefix, "val", reader.NamespaceURI, RemoveNum(num));
                                                    Styles.WriteEndElement();
                                                }
                                                else
                                                {
                                                    // WriteNode has already moved the reader on, so the
                                                    // next Read is skipped.
                                                    copyPPr = false;
                                                    Styles.WriteNode(reader);
                                                }
                                            }
                                        }
                                        copyPPr = false;
                                        Styles.WriteEndElement();

                                        // Moves past the numPr end tag so the pPr loop does not
                                        // take it for its own end.
                                        reader.Read();
                                    }
                                    else
                                    {
                                        copyPPr = false;
                                        Styles.WriteNode(reader);
                                    }
                                }
                            }
                            Styles.WriteEndElement();
                        }
                        else
                        {
                            // Any other child of w:style is copied with its subtree; WriteNode
                            // leaves the reader on the next node, so no Read follows.
                            Styles.WriteNode(reader);
                        }
                    }
                    else
                    {
                        // Non-element nodes between children, such as whitespace, are skipped and
                        // not copied.
                        reader.Read();
                    }
                }


                // If w:style doesn't have a basedOn element create one for each w:style type {paragraph, character} appending the current part Id
                if (!foundBasedOn)
                {
                    // Only paragraph and character styles get an implicit basedOn; other style
                    // types are left without one.
                    string styleBasedOn = string.Empty;

                    if (styleType == "paragraph")
                    {
                        styleBasedOn = prevId + "pPrDefault";
                    }
                    else if (styleType == "character")
                    {
                        styleBasedOn = prevId + "rPrDefault";
                    }

                    if (!string.IsNullOrEmpty(styleBasedOn))
                    {
                        Styles.WriteStartElement(reader.Prefix, "basedOn", reader.NamespaceURI);
                        Styles.WriteAttributeString(reader.Prefix, "val", reader.NamespaceURI, styleBasedOn);
                        Styles.WriteEndElement();
                    }
                }

                Styles.WriteEndElement();
            }

            /// <summary>
            /// Maps a renumbered num id to the num that should be used in its place. It finds the
            /// abstractNum the id points to. If that abstractNum shares its nsid with an earlier
            /// one, the result is the first num pointing at the earlier abstractNum; otherwise id
            /// is returned unchanged. For example, a main package abstractNum with nsid X becomes 0
            /// and its num becomes 1, while a chunk abstractNum with the same nsid becomes 1 and
            /// its num 2. RemoveNum("2") finds abstractNum 1, follows its link to 0, and returns
            /// "1".
            /// </summary>
            private string RemoveNum(string id)
            {
                string parentId = "";
                string abstractId = "";
                // Find its parent <w:num w:numId="x">
                foreach (KeyValuePair<string, string> pair in numToAbstractNum)
                {
                    if (pair.Key == id)
                    {
                        abstractId = pair.Value;
                        break;
                    }
                }

                // If the abstractNum has several links, the last one decides; when no num points
                // at the earlier abstractNum, the result is an empty string.
                foreach (KeyValuePair<string, string> pair in abstractNumToNsid)
                {
                    if (pair.Key == abstractId)
                    {
                        foreach (KeyValuePair<string, string> pair2 in numToAbstractNum)
                        {
                            if (pair2.Value == pair.Value)
                            {
                                parentId = pair2.Key;
                                break;
                            }
                        }
                        id = parentId;
                    }
                }

                return id;
            }

            /// <summary>
            /// Turns a chunk's w:docDefaults into styles: run defaults become a character style
            /// with id prevId plus "rPrDefault", and paragraph defaults become a paragraph style
            /// with id prevId plus "pPrDefault". These are the targets of the basedOn values
            /// ProcessStyle adds. Reading stops at the docDefaults end tag.
            /// </summary>
            private void ProcessDefaults(XmlTextReader reader, string prevId)
            {
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.NamespaceURI == xsd_main && reader.LocalName == "docDefaults"))
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.NamespaceURI == xsd_main && reader.LocalName == "rPrDefault")
                        {
                            ProcessDefaultStyle(reader, prevId, "rPrDefault", "w:rPr", "character");
                        }
                        else if (reader.NamespaceURI == xsd_main && reader.LocalName == "pPrDefault")
                        {
                            ProcessDefaultStyle(reader, prevId, "pPrDefault", "w:pPr", "paragraph");
                        }
                    }
                }
            }

            /// <summary>
            /// Writes one style for the w:rPrDefault or w:pPrDefault at the reader by scanning
            /// forward from it. An empty default element gives an empty style; otherwise the first
            /// w:rPr or w:pPr inside is copied into the style. If the default's end tag comes
            /// first, nothing is written.
            /// </summary>
            private void ProcessDefaultStyle(XmlTextReader reader, string prevId, string defaultName, string nodeName, string styleType)
            {
                while (true)
                {
                    // In this case w:rPrDefault or w:pPrDefault are replaced by w:style combining the namespace of the parent
                    if (reader.IsEmptyElement && reader.LocalName == defaultName)
                    {
                        Styles.WriteStartElement(reader.Prefix, "style", reader.NamespaceURI);
                        Styles.WriteAttributeString(reader.Prefix, "styleId", reader.NamespaceURI, prevId + defaultName);
                        Styles.WriteAttributeString(reader.Prefix, "type", reader.NamespaceURI, styleType);
                        Styles.WriteEndElement();
                        return;
                    }

                    // Matches by qualified name, such as "w:rPr", so it relies on the source using
                    // the w prefix.
                    if (reader.Name == nodeName)
                    {
                        Styles.WriteStartElement(reader.Prefix, "style", reader.NamespaceURI);
                        Styles.WriteAttributeString(reader.Prefix, "styleId", reader.NamespaceURI, prevId + defaultName);
                        Styles.WriteAttributeString(reader.Prefix, "type", reader.NamespaceURI, styleType);
                        // The whole rPr or pPr element is nested inside the new style. For
                        // example, <w:rPrDefault><w:rPr><w:b/></w:rPr></w:rPrDefault> becomes
                        // <w:style w:styleId="ABCDEF_rPrDefault"
                        // w:type="character"><w:rPr><w:b/></w:rPr></w:style>.
                        Styles.WriteNode(reader);
                        Styles.WriteEndElement();
                        return;
                    }

                    if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "w:" + defaultName)
                    {
                        return;
                    }

                    reader.Read();
                }
            }
        }
    }

}

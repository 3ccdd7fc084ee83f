/*
 * Represents one part of a package: its name, content type, owning PackageModel, Uri and an
 * optional input or content stream. The constructors build the Uri from Package.n2374 plus the
 * name. LoadRelationships fills the part's relationships from its matching _rels entry.
 * XmlDocument parses the part's stream, applies CSS styles and hooks ResolveReference, so that
 * references inside the tree resolve through this part's package and relationships. ResolvedStream
 * hands back the raw stream, and SerializeNode writes a node tree out as UTF-8 XML.
 */
using System;
using System.IO;
using Dalronia.Xml;
using Dalronia.IO;
using Dalronia.Xml.Fo;

namespace Dalronia.Packaging
{
    public class PackagePart
    {
        private Stream inputStream;
        private IXmlNode document;
        private string mode;
        private string sourcePath;
        private string name;
        private Uri uri;
        private ContentType contentType;
        /// <summary>
        /// Null until LoadRelationships runs; ResolveReference reads it through Relationships.
        /// </summary>
        internal PartRelationships relationships;
        private FileProvider fileProvider;
        private Stream contentStream;
        private PackageModel package;
        /// <summary>
        /// Name keeps src as given, but the Uri drops one leading slash. For example,
        /// "/parts/a.xml" stays the name, while "parts/a.xml" is appended after the package base
        /// and a "/". A null src leaves uri null.
        /// </summary>
        public PackagePart(string src, string mode, PackageModel p, ContentType contentType)
        {
            sourcePath = null;
            this.mode = mode;
            name = src;
            package = p;
            this.contentType = contentType;
            if (src != null)
            {
                if (src.StartsWith("/"))
                {
                    src = src.Substring(1);
                }
                uri = new Uri(package.n2374 + "/" + src);
            }
        }
        /// <summary>
        /// Works like the other constructor, except that content is kept as the input stream and
        /// mode is left unset.
        /// </summary>
        public PackagePart(string src, Stream content, PackageModel p, ContentType contentType)
        {
            inputStream = content;
            name = src;
            package = p;
            this.contentType = contentType;
            if (src != null)
            {
                if (src.StartsWith("/"))
                {
                    src = src.Substring(1);
                }
                uri = new Uri(package.n2374 + "/" + src);
            }
        }
        public PackageModel Package { get { return package; } }
        public string Name { get { return name; }
            set { name = value; }

        }
        public Uri Uri
        {
            get { return uri; }
        }
        public ContentType Type { get { return contentType; } }
        public PartRelationships Relationships { get { return relationships; } }

        /// <summary>
        /// Builds the relationships path from the part's folder and file name, so "/parts/a.xml"
        /// gives "/parts/_rels/a.xml.rels". A Name with no directory part at all, such as "a.xml",
        /// makes Substring(1) throw. A missing entry yields PartRelationships.Empty, the result is
        /// cached, and the method always returns true.
        /// </summary>
        public virtual bool LoadRelationships()
        {
            if (relationships == null)
            {

                if (Package["/" + Path.GetDirectoryName(Name).Substring(1) + "/_rels/" + Path.GetFileName(Name) + ".rels"] != null)
                    relationships = (PartRelationships)Package["/" + Path.GetDirectoryName(Name).Substring(1) + "/_rels/" + Path.GetFileName(Name) + ".rels"];
                else
                    relationships = PartRelationships.Empty;

            }
            return true;

        }
        public Stream InputStream
        {
            get { return inputStream; }
            set { inputStream = value; }
        }
        public string SourcePath
        {
            get { return sourcePath; }
            set { sourcePath = value; }
        }
        /// <summary>
        /// Handler for SourceResolving on this part's tree. It turns a reference into a DataSource,
        /// or returns null when none is found. It keeps options for later DataSource calls and
        /// tries, in order, an inline wordml: attribute, an absolute package path, and then a
        /// relationship lookup.
        /// </summary>
        internal DataSource ResolveReference(string src, string joinedParams, FileProvider options, XmlTree p, IXmlNode owner)
        {
            fileProvider = options;
            if (src.StartsWith("wordml:"))
                return DataSource.n3B44(((Dalronia.Components.TextNode)p.Attributes[src].Children[0]).Text, joinedParams, Package.n2374.AbsolutePath + "#" + src.Substring(9), null, fileProvider);

            else if (src.StartsWith("/") && Package[src].ContentStream != null)
            {
                // Absolute paths go straight to that package part's ContentStream; the fragment
                // after # is the path without its leading slash.
                return DataSource.Create(Package[src].ContentStream, (Package.n2374.AbsolutePath), joinedParams, (DataSource)null, Package.n2374.AbsolutePath + "#" + src.Substring(1), false, fileProvider);

            }
            var relations = Relationships;
            // With no n29DC, relationships come from an ancestor-named part instead of this one;
            // when n29DC is set, this part's own relationships are used.
            if (Package.n29DC == null)

            {
                // Climbs from owner toward the root until it finds a node whose local name has an
                // n22AB of 4575.
                while (owner.Name.LocalName.n22AB != 4575)
                {
                    owner = owner.Parent;
                    if (owner == null)
                    {
                        // Reaching the root without such a node falls back to this part's own
                        // relationships, and reads the target's InputStream rather than its
                        // ContentStream.
                        if (relations[src] != null)
                        {
                            var part = relations[src].n5EEA();
                            return DataSource.Create(part.InputStream, Package.n2374.AbsolutePath, part.Type.n5EEC, (DataSource)null, Package.n2374.AbsolutePath + "#" + src.Substring(1), false, fileProvider);
                        }
                        return null;
                    }

                }
                // The matched node's attribute names another package part, and that part's
                // relationships replace this part's.
                var masterName = owner.Attributes[Package.n5EC6.n73DE].ToString();
                relations = Package[masterName].Relationships;
            }

            if (relations[src] != null)
            {
                var parentPart = relations[src].n5EEA();
                // The related part's Type.n5EEC is passed along with its ContentStream.
                return DataSource.Create(parentPart.ContentStream, Package.n2374.AbsolutePath, parentPart.Type.n5EEC, (DataSource)null, Package.n2374.AbsolutePath + "#" + src.Substring(1), false, fileProvider);
            }
            return null;
        }
        public IXmlNode XmlDocument
        {
            get
            {
                if (document != null)
                {
                    document.Content.SourceResolving += ResolveReference;
                    document.Content.Context = this;
                    return document;
                }
                // A part with an explicit ContentStream is not parsed as XML.
                if (ContentStream != null)
                    return null;
                // Drops one leading slash from Name itself, so later reads of Name see the
                // shortened form.
                if (Name != null && Name.StartsWith("/"))
                {
                    Name = Name.Substring(1);
                }
                if (Package.n29DC == null && inputStream == null)
                    return null;
                Stream stream1;
                n2366.n2367.n27E3.n2923 pkp;

                // Without an input stream, the part is looked up in n29DC by name and then retried
                // with backslashes in place of slashes. If both lookups fail, the result is null
                // and nothing is cached.
                if (this.InputStream == null)
                {
                    pkp = Package.n29DC.n2A03(Name);
                    if (pkp == null)
                    {
                        Name = Name.Replace("/", @"\");
                        pkp = Package.n29DC.n2A03(Name);
                        if (pkp == null)
                            return null;
                    }
                    stream1 = Package.n29DC.n2A04(pkp);
                }
                else
                    stream1 = InputStream;
                var x = DataSource.Create(stream1, (Package.n2374.AbsolutePath), Type.n5EEC, (DataSource)null, Name, false, new FileProvider(true));
                Log p = new Log();
                var result = (Package.n88F0.Parse(x, p));
                var TL = Package.n2206.n3148;
                // The parsed tree is styled with a CSS parser and a StyleResolver built from
                // Package.n2206, before the handler and context are attached.
                var XL = new Dalronia.Xml.Styles.CssParser(Package.n2206.n3148.Names, this.Package.n2206.n220A, TL.Entries);
                Dalronia.Xml.Styles.StyleResolver ex = new Dalronia.Xml.Styles.StyleResolver(result.Owner, Package.n5EC6.n6136, XL);
                ex.ApplyStyles(result.Element, Dalronia.Xml.Styles.PrintFlags.All);
                result.SourceResolving += ResolveReference;
                result.Context = this;
                result.Annotation = this;
                // Caches the root element so later reads skip parsing.
                return document = result.Element;
            }
            set { document = value; }
        }
        public Stream ResolvedStream
        {
            get
            {
                if (Name != null && Name.StartsWith("/"))
                {
                    Name = Name.Substring(1);
                }
                // Unlike XmlDocument, an n29DC lookup takes priority here, and inputStream is
                // returned only when n29DC is null.
                if (Package.n29DC != null || inputStream != null)
                {
                    Stream stream;
                    n2366.n2367.n27E3.n2923 pkp;
                    if (Package.n29DC == null)
                        return inputStream;
                    pkp = Package.n29DC.n2A03(Name);
                    if (pkp == null)
                    {
                        Name = Name.Replace("/", @"\");
                        pkp = Package.n29DC.n2A03(Name);
                        if (pkp == null)
                            return null;
                    }
                    stream = Package.n29DC.n2A04(pkp);
                    if (stream != null)
                        return stream;
                }
                return null;
            }
        }
        /// <summary>
        /// Writes the node tree into a MemoryStream. The stream is left positioned at its end, so a
        /// reader must seek to 0 first, and the writer is not closed, which keeps the stream open.
        /// </summary>
        private Stream SerializeNode(IXmlNode e)
        {
            Stream result = new System.IO.MemoryStream();
            System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(result, System.Text.Encoding.UTF8);
            WriteNode(e, xw);
            xw.Flush();
            return result;
        }
        /// <summary>
        /// Writes text as escaped string content, elements with their attributes and then their
        /// children recursively, and attribute nodes as attributes. Prefixes come from
        /// NamespacePrefixes.Prefixes keyed by namespace name, and any other node type throws
        /// NotImplementedException.
        /// </summary>
        private void WriteNode(Dalronia.Xml.IXmlNode e, System.Xml.XmlTextWriter writer)
        {
            if (e is Dalronia.Components.TextNode)
            {
                writer.WriteString(e.ToString());
                return;
            }
            if (e is Dalronia.Components.ElementNode)
            {
                writer.WriteStartElement(Docx.Packaging.NamespacePrefixes.Prefixes[e.Name.n30D0.Name], e.Name.LocalName.Name, e.Name.n30D0.Name);
                foreach (var item in e.Attributes)
                {
                    if (item.Key.n30D0 != null)
                        writer.WriteAttributeString(Docx.Packaging.NamespacePrefixes.Prefixes[item.Key.n30D0.Name], item.Key.LocalName.Name, item.Key.n30D0.Name, item.Value.ToString());
                    else
                        writer.WriteAttributeString("", item.Key.LocalName.Name, item.Value.ToString());
                }
                foreach (IXmlNode k in e.Children)
                {
                    WriteNode(k, writer);
                }
                writer.WriteEndElement();
                return;
            }
            if (e is Dalronia.Components.AttributeNode)
            {
                if (e.Name.n30D0 != null)
                    writer.WriteAttributeString(Docx.Packaging.NamespacePrefixes.Prefixes[e.Name.n30D0.Name], e.Name.LocalName.Name, e.Name.n30D0.Name, e.ToString());
                else
                    writer.WriteAttributeString("", e.Name.LocalName.Name, e.ToString());
                return;
            }
            throw new NotImplementedException("Undefined type of node");
        }
        public Stream ContentStream
        {
            get
            {
                // Only an explicitly assigned stream is returned; a loaded document does not
                // produce one, so every other case gives null.
                if (contentStream != null)
                    return contentStream;
                if (document != null)
                    return null;
                return null;
            }
            set
            {
                contentStream = value;
            }
        }
    }

}

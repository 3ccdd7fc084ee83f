/*
 * Represents one part of an OpcPackage: its name, URI, content type, related .rels part, and its
 * bytes or parsed XML. A part gets its content either from an archive entry looked up by name or
 * from a supplied stream. XmlContent parses that content lazily on first access, through the
 * package's parser and styles. ResolveReference is hooked onto each parsed tree so that references
 * inside it become DataSource objects, found through this part's relationships or direct part
 * names. SaveTo writes the parsed XML back, or the raw bytes when there is no XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Xml;

namespace Dalronia.Packaging
{
	internal class PackagePart
	{
		private Guid id = Guid.Empty;
		private Stream contentStream;
		private Dalronia.Xml.IXmlNode xmlContent;
		private Stream compressedStream;
		private OpcPackage package;
		private string entryName;
		private string key;
		private string name;
		private Uri uri;
		private ContentType type;
		/// <summary>
		/// Null until LoadRelationships runs; afterwards it holds the matching .rels part or
		/// RelationshipCollection.Empty.
		/// </summary>
		internal RelationshipCollection relationshipsPart;
		private Dalronia.IO.FileProvider resolver;

		/// <summary>
		/// Used for archive entries, whose content is found later by name in the package archive.
		/// The URI joins the base URI and the name minus its leading slash, so "/word/document.xml"
		/// gives BaseUri + "/word/document.xml".
		/// </summary>
		public PackagePart(string name, string entryName, OpcPackage package, ContentType type)
		{
			this.key = null;
			this.entryName = entryName;
			this.name = name;
			this.package = package;
			this.type = type;
			if (name != null)
			{
				if (name.StartsWith("/"))
				{
					name = name.Substring("/".Length);
				}

				uri = new Uri(package.BaseUri + "/" + name);
			}

			// Every part gets a new Id, and ResolveReference puts it into data-source locations to
			// tell referencing parts apart.
			this.id = Guid.NewGuid();
		}

		/// <summary>
		/// Used when content comes from a caller's stream rather than from the archive.
		/// </summary>
		public PackagePart(string name, Stream contentStream, OpcPackage package, ContentType type)
		{
			this.contentStream = contentStream;
			this.name = name;
			this.package = package;
			this.type = type;
			if (name != null)
			{
				if (name.StartsWith("/"))
				{
					name = name.Substring("/".Length);
				}
				uri = new Uri(package.BaseUri + "/" + name);
			}
			this.id = Guid.NewGuid();
		}

		public Guid Id
		{
			get
			{
				return this.id;
			}
		}

		public OpcPackage Package
		{
			get
			{
				return this.package;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public Uri Uri
		{
			get
			{
				return this.uri;
			}
		}

		public ContentType Type
		{
			get
			{
				return this.type;
			}
		}

		public RelationshipCollection Relationships
		{
			get
			{
				return this.relationshipsPart;
			}
		}

		/// <summary>
		/// Finds the .rels part by OPC naming, so "/word/document.xml" maps to
		/// "/word/_rels/document.xml.rels". Substring(1) drops the first character of the
		/// directory, whichever separator the platform returns. It runs only once; a value already
		/// set is kept.
		/// </summary>
		public virtual bool LoadRelationships()
		{
			if (relationshipsPart == null)
			{
				
				if (Package["/" + System.IO.Path.GetDirectoryName(this.Name).Substring(1) + "/_rels/" + System.IO.Path.GetFileName(this.Name) + ".rels"] != null)
				{
					this.relationshipsPart = (RelationshipCollection)Package["/" + System.IO.Path.GetDirectoryName(this.Name).Substring(1) + "/_rels/" + System.IO.Path.GetFileName(this.Name) + ".rels"];
				}
				else
				{
					this.relationshipsPart = RelationshipCollection.Empty;
				}
			}
			return true;
		}

		public Stream ContentStream
		{
			get
			{
				return this.contentStream;
			}
			set
			{
				this.contentStream = value;
			}
		}

		public string Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
			}
		}

		/// <summary>
		/// Turns a reference from this part's XML into a DataSource. It tries, in order: an
		/// embedded data reference in the tree, a part name with its own CompressedStream, then a
		/// relationship id. It returns null when nothing resolves.
		/// </summary>
		internal Dalronia.IO.DataSource ResolveReference(string reference, string contentType, Dalronia.IO.FileProvider resolver, Dalronia.Xml.XmlTree tree, Dalronia.Xml.IXmlNode node)
		{
			this.resolver = resolver;
			if (reference.StartsWith("wordml:") || reference.StartsWith("xPath:"))
			{
				return Dalronia.IO.DataSource.LoadDataUri(((Dalronia.Components.TextNode)tree.Attributes[reference].Children[0]).Text, contentType, string.Format("{0}#{1}", Package.BaseUri.AbsolutePath, reference.Substring(9)), tree.Source, resolver);
			}
			if (reference.StartsWith("/") && this.Package["" + reference].CompressedStream != null)
			{
				return Dalronia.IO.DataSource.Create(this.Package["" + reference].CompressedStream, this.Package.BaseUri.AbsolutePath, contentType, null, string.Format("{0}#{1}", Package.BaseUri.AbsolutePath, reference.Substring("/".Length)), false, resolver);
			}
			RelationshipCollection relationships = this.Relationships;
			
			// With no archive, the walk climbs to the nearest ancestor with element id 3957 and
			// uses the relationships of the part named in that node's attribute. If the root is
			// passed first, this part's own relationships are used instead.
			if (this.Package.Archive == null)
			{

				while (node.Name.LocalName.Id != 3957)
				{
					node = node.Parent;
					if (node == null)
					{
						string relativePath;
						PackagePart linkedPart = relationships[reference].GetTargetPart(out relativePath);
						if(relationships[reference] != null)
							return Dalronia.IO.DataSource.Create(linkedPart.ContentStream, this.Package.BaseUri.AbsolutePath, linkedPart.Type.Name, null , string.Format("{0}#{1}", Package.BaseUri.AbsolutePath, reference.Substring("/".Length)), false, resolver);

						return null;
					}
				}
				string partName = node.Attributes[0x8000DD1].ToString();
				relationships = this.Package[partName].Relationships;
			}

			string targetPath;
			// External targets are resolved against the package base URI and opened through the
			// tree's cache.
			if (relationships[reference].IsExternal)
			{
				targetPath = relationships[reference].TargetPath;

				Uri targetUri = new Uri(this.Package.BaseUri, targetPath);
				return Dalronia.IO.DataSource.TryCreate(targetUri.AbsolutePath, string.Empty, null, reference, tree.Source.Cache, tree.Log);
			}

			// An internal target that is not a registered part still gets a load attempt by its
			// path when one is known.
			PackagePart target = relationships[reference].GetTargetPart(out targetPath);
			if (target == null)
			{
				if (!string.IsNullOrEmpty(targetPath))
					return Dalronia.IO.DataSource.TryCreate(targetPath, string.Empty, null, targetPath, tree.Source.Cache, tree.Log);

				return null;
			}


			if (relationships[reference] != null)
			{
				string location ;
				// The location includes Id, so the same target referenced from two parts gets two
				// distinct locations.
				if (this.Package.Archive != null)
					location = string.Format("{0}#{1}", target.Uri.AbsolutePath, Id);
				else
					location = string.Format("{0}#{1}#{2}", target.Uri.AbsolutePath, reference.Substring("/".Length), Id);

				return Dalronia.IO.DataSource.Create(target.CompressedStream, this.Package.BaseUri.AbsolutePath, target.Type.Name, null, location, false, resolver);
			}


			return null;
		}

		/// <summary>
		/// Parsed once, then cached. Stripping the leading slash from Name is permanent, because
		/// archive lookups use names without it.
		/// </summary>
		public Dalronia.Xml.IXmlNode XmlContent
		{
			get
			{
				if (xmlContent != null)
				{
					// A cached tree, including one set from outside, is hooked to this part on
					// every read so that its references resolve here.
					xmlContent.Content.SourceResolving += ResolveReference;
					xmlContent.Content.UserData = this;
					return this.xmlContent;
				}

				if (this.Name != null && this.Name.StartsWith("/"))
				{
					this.Name = Name.Substring("/".Length);
				}

				if (this.Package.Archive != null || this.contentStream != null)
				{
					global::Zip.Archive.ZipEntry entry;
					Stream stream;
					if (this.ContentStream == null)
					{
						// Tries the name with slashes, then with backslashes, since archive
						// entries may be stored either way; returns null if neither exists.
						entry = this.Package.Archive.GetEntry(this.Name);
						if (entry == null)
						{
							this.Name = Name.Replace("/", "\\");
							entry = this.Package.Archive.GetEntry(this.Name);
							if (entry == null)
								return null;
						}

						stream = this.Package.Archive.GetInputStream(entry);
					}
					else
					{
						stream = this.ContentStream;
					}


					// Parsed through the package's parser, then styled from the format's CSS data,
					// before the tree is hooked to this part.
					Dalronia.IO.DataSource resource = Dalronia.IO.DataSource.Create(stream, this.Package.BaseUri.AbsolutePath, this.Type.Name, null, this.Name, false, new Dalronia.IO.FileProvider(true));
					Log log = new Log();
					Dalronia.Xml.XmlTree tree = this.Package.XmlParser.Parse(resource, log);
					Dalronia.Xml.Styles.PropertyRegistry attributeNames = this.Package.Publisher.DocumentReader;
					
					Dalronia.Xml.Styles.CssParser parser = new Dalronia.Xml.Styles.CssParser(attributeNames.Names, this.Package.Publisher.NodeCache, attributeNames.Entries);
					Dalronia.Xml.Styles.StyleResolver writer = new Dalronia.Xml.Styles.StyleResolver(tree.Owner, this.Package.docFormat.CssData, parser);
					writer.ApplyStyles(tree.Element, Dalronia.Xml.Styles.PrintFlags.All);
					
					tree.SourceResolving += this.ResolveReference;
					tree.UserData = this;
					tree.Context = this;

					return this.xmlContent = tree.Element;
				}

				return null;

			}
			set
			{
				this.xmlContent = value;
			}

		}

		/// <summary>
		/// The part's parsed XML (the name the Word formatters read XmlContent by).
		/// </summary>
		public Dalronia.Xml.IXmlNode XmlDocument
		{
			get { return XmlContent; }
		}

		/// <summary>
		/// Opens a fresh input stream on the archive entry on each call, with the same slash and
		/// backslash lookup as XmlContent.
		/// </summary>
		public Stream PartStream
		{
			get
			{
				if (this.Name != null && this.Name.StartsWith("/"))
				{
					this.Name = Name.Substring("/".Length);
				}
				if (this.Package.Archive != null || this.contentStream != null)
				{
					global::Zip.Archive.ZipEntry entry = this.Package.Archive.GetEntry(this.Name);
					if (entry == null)
					{
						this.Name = Name.Replace("/", "\\");
						entry = this.Package.Archive.GetEntry(this.Name);
						if (entry == null)
							return null;
					}
					Stream stream = this.Package.Archive.GetInputStream(entry);
					if (stream != null)
						return stream;
				}
				return null;
			}
		}

		public Stream CompressedStream
		{
			get
			{
				if (this.compressedStream != null)
				{
					return this.compressedStream;
				}
				if (this.xmlContent != null)
				{
					return null;
				}
				return null;
			}
			set
			{
				// The stored value comes from SectionFormatter.EnsureSeekableStream, not the raw
				// stream passed in.
				this.compressedStream = Dalronia.Layout.Formatting.SectionFormatter.EnsureSeekableStream(value);
			}
		}

		/// <summary>
		/// Prefers XML, and reading XmlContent here may parse the part first. XML is written as
		/// UTF-8 without a byte-order mark, with a standalone declaration and a newline. Otherwise
		/// the compressed stream is copied as is, and a part with neither writes nothing.
		/// </summary>
		internal void SaveTo(Stream output, IDictionary<string, string> namespacePrefixes)
		{
			if (XmlContent != null)
			{
				XmlTextWriter xmlw = new XmlTextWriter(output, new UTF8Encoding(false));
				xmlw.WriteStartDocument(true);
				xmlw.WriteWhitespace("\n");
				XmlContent.WriteTo(xmlw, namespacePrefixes);
				xmlw.Flush();

			}
			else if (CompressedStream != null)
				CopyStream(CompressedStream, output);

		}

		/// <summary>
		/// Copies from the source's current position to its end in 32 KB chunks, stopping when Read
		/// returns zero or less.
		/// </summary>
		public static void CopyStream(Stream source, Stream destination)
		{
			int count;
			byte[] buffer = new byte[0x8000];
			while (true)
			{
				count = source.Read(buffer, 0, buffer.Length);
				if (count <= 0)
				{
					return;
				}
				destination.Write(buffer, 0, count);
			}
		}
	}
}

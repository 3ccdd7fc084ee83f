/*
 * Loads an OPC-style zip package into a table of PackagePart objects keyed by absolute part name,
 * and writes that table back out as a zip. Each loader (archive, named streams, or a pre-parsed
 * XML tree) first builds ContentTypesPart and registers one part per entry with the type it
 * reports. It then runs a second pass that calls LoadRelationships on every part except the
 * content-types part. That pass needs every part registered first, because a part finds its .rels
 * part by name through the indexer. When parts parse lazily, they read the archive, parser,
 * publisher and base URI back through this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using Zip.Archive;

using Dalronia.Collections;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Charting;
using System.Xml;


namespace Dalronia.Packaging
{
	using DocumentFormat = Dalronia.Components.ComponentGroup;
	using PackagePartName = global::Zip.Archive.ZipEntry;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using PackageWriter = Dalronia.Filters.Zip.ZipOutputStream;
	using CompressionMethod = Dalronia.Filters.Zip.CompressionMethod;
	internal class OpcPackage:IEnumerable
	{
		/// <summary>
		/// Set only by the Load overload that takes a tree; LoadFromXml builds parts from its
		/// children only when this is non-null.
		/// </summary>
		private Dalronia.Xml.IXmlNode rootXml;
		/// <summary>
		/// Filled only by FromStreams; keys are entry names without a leading slash.
		/// </summary>
		private Dictionary<string, Stream> streams;
		private SourceKind sourceKind;
		private XmlTreeParser xmlParser;
		internal DocumentFormat docFormat;
		private ZipArchive archive;
		private Uri baseUri;
		private ContentTypesPart contentTypes; // '[Content_Types].xml' - Content types wrapper
		/// <summary>
		/// Maps names such as "/word/document.xml" to parts; the loaders replace it with a fresh
		/// table once the content types load.
		/// </summary>
		private Hashtable parts = new Hashtable();
		private Dalronia.Publisher.DocumentPublisher publisher;
		internal RelationshipCollection rootRelationships = RelationshipCollection.Empty;
		private Dalronia.IO.FileProvider resolver;

		#region Constructors

		internal OpcPackage() { }

		public static OpcPackage Open(string path)
		{
			OpcPackage package = new OpcPackage();
			package.baseUri = new Uri(new FileInfo(path).FullName + "//");
			package.archive = new ZipArchive(path);
			
			package.LoadFromArchive();
			return package;
		}

		public static OpcPackage Open(Stream stream, bool ownsStream, DocumentFormat format, Dalronia.Collections.TagTable tagTable, Dalronia.IO.FileProvider resolver, Dalronia.Publisher.DocumentPublisher publisher, ElementDefinition[] definitions)
		{
			return Open(stream, ownsStream, format, tagTable, resolver, publisher, definitions , SourceKind.Default);
		}

		/// <summary>
		/// The parser and publisher are assigned before LoadFromArchive because ContentTypesPart
		/// parses its XML through them while loading.
		/// </summary>
		public static OpcPackage Open(Stream stream, bool ownsStream, DocumentFormat format, Dalronia.Collections.TagTable tagTable, Dalronia.IO.FileProvider resolver, Dalronia.Publisher.DocumentPublisher publisher, ElementDefinition[] definitions,SourceKind kind)
		{
			OpcPackage package = new OpcPackage();
			package.sourceKind = kind;
			// A FileStream gives the base URI its file name; any other stream falls back to the
			// temporary directory so part URIs can still be built.
			if (stream is FileStream)
			{
				package.baseUri = new Uri(((FileStream)stream).Name);
			}
			else
			{
				package.baseUri = new Uri(System.IO.Path.GetTempPath());
			}
			package.archive = new ZipArchive(stream);
			package.docFormat = format;
			package.Options = resolver;
			package.publisher = publisher;
			package.xmlParser = new XmlTreeParser(definitions , tagTable, new ChainedDictionary<Tag, Tag>(), publisher.DocumentReader.Names, publisher.DocumentReader.Entries);
			package.LoadFromArchive();
			return package;
		}

		public static OpcPackage Load(string path)
		{
			OpcPackage package = new OpcPackage();
			package.baseUri = new Uri(new FileInfo(path).FullName + "//");
			package.LoadFromXml();
			return package;
		}

		public static OpcPackage Load(Stream stream)
		{
			OpcPackage package = new OpcPackage();
			package.baseUri = new Uri(System.IO.Path.GetTempPath());
			package.LoadFromXml();
			return package;
		}

		public static OpcPackage Load(Dalronia.Xml.IXmlNode root, DocumentFormat format, Dalronia.Publisher.DocumentPublisher publisher)
		{
			OpcPackage package = new OpcPackage();
			package.baseUri = new Uri(System.IO.Path.GetTempPath());
			package.rootXml = root;
			package.docFormat = format;
			package.publisher = publisher;
			package.LoadFromXml();
			return package;
		}

		public static OpcPackage FromStreams(List<KeyValuePair<string, Stream>> streams, DocumentFormat format, Dalronia.Collections.TagTable tagTable, Dalronia.IO.FileProvider resolver, Dalronia.Publisher.DocumentPublisher publisher)
		{
			OpcPackage package = new OpcPackage();
			package.baseUri = new Uri(System.IO.Path.GetTempPath());
			package.publisher = publisher;
			
			package.docFormat = format;
			package.Options = resolver;
			package.xmlParser = new XmlTreeParser(format.ElementDefinitions, tagTable, null, publisher.DocumentReader.Names, publisher.DocumentReader.Entries);

			package.streams = new Dictionary<string, Stream>(streams.Count);
			// When a name repeats, the first stream wins and later ones are left untouched; only
			// kept streams are rewound, so parsing starts at their first byte.
			foreach (KeyValuePair<string, Stream> entry in streams)
			{
				if (package.streams.ContainsKey(entry.Key) == false)
				{
					package.streams.Add(entry.Key, entry.Value);
					entry.Value.Position = 0;
				}
			}
			package.LoadFromStreams();
			return package;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The content-types stream must be present under the exact key "[Content_Types].xml". A
		/// missing key or any other failure inside the try is rethrown wrapped as "Error loading
		/// .doc file". That entry is met again in the loop, but its name "/[Content_Types].xml" is
		/// already registered, so it is skipped.
		/// </summary>
		private void LoadFromStreams()
		{

			try
			{
				contentTypes = new ContentTypesPart(this, streams["[Content_Types].xml"]);
				if (contentTypes.LoadRelationships())
				{
					parts = new Hashtable();
					parts[contentTypes.Name] = contentTypes;

					string partName;
					PackagePart part;
					ContentType type;
					foreach (KeyValuePair<string, Stream> entry in streams)
					{
						// Backslashes become slashes and a leading slash is added, so
						// "word\document.xml" is registered as "/word/document.xml".
						partName = "/" + entry.Key.Replace('\\', '/');
						part = (PackagePart)parts[partName];
						if (part == null)
						{
							type = contentTypes.GetContentType(partName);
							switch (type)
							{
									
								case ContentType.Relationships:
									// .rels entries become RelationshipCollection parts so that
									// other parts can find them by name in the later pass;
									// everything else is a plain PackagePart reading from its
									// stream.
									part = new RelationshipCollection(partName, entry.Value, this, type);
									break;
								default:
									part = new PackagePart(partName, entry.Value, this, type);
									break;
							}
							parts[part.Name] = part;
						}
					}

				}
			}
			
			catch (Exception ex)
			{
				throw new Exception("Error loading .doc file", ex);
			}
			// This pass runs outside the try, so exceptions from linking relationships are not
			// wrapped. Iterating a copy keeps the enumeration independent of any change made to
			// parts during the pass.
			Hashtable snapshot = new Hashtable(parts);
			foreach (PackagePart part in snapshot.Values)
			{
				// The content-types part is skipped because its LoadRelationships rebuilds the
				// type tables from its XML.
				if (part != contentTypes)
				{
					part.LoadRelationships();
				}
			}
		}

		/// <summary>
		/// Builds parts from a tree in which each child of the root describes one part, with
		/// attributes that give its content type and part name. Styles are applied to the whole
		/// tree first, the same step XmlContent applies to each part it parses.
		/// </summary>
		private void LoadFromXml()
		{
			if (this.rootXml != null)
			{
				Dalronia.Xml.Styles.PropertyRegistry attributeNames = Publisher.DocumentReader;
				Dalronia.Xml.Styles.CssParser parser = new Dalronia.Xml.Styles.CssParser(attributeNames.Names, Publisher.NodeCache, attributeNames.Entries);
				Dalronia.Xml.Styles.StyleResolver writer = new Dalronia.Xml.Styles.StyleResolver(this.rootXml.Content.Owner, this.docFormat.CssData, parser);
				writer.ApplyStyles(this.rootXml, Dalronia.Xml.Styles.PrintFlags.All);

				foreach (Dalronia.Xml.IXmlNode node in this.rootXml.Children)
				{
					ContentType type = ContentType.Create(node.Attributes[0x8000440].ToString());
					string partName = node.Attributes[0x8000DD1].ToString();
					PackagePart part;
					
					switch (type)
					{
						case ContentType.Relationships:
							part = new RelationshipCollection(partName, (string)null, this, type);
							break;
						case ContentType.Bmp:
						case ContentType.Gif:
						case ContentType.Jpg:
						case ContentType.Jpg1:
						case ContentType.Jpg2:
						case ContentType.Jpg3:
						case ContentType.Jpg4:
						case ContentType.Jpg5:
						case ContentType.Jpg6:
						case ContentType.Png:
							part = new PackagePart(partName, (string)null, this, type);
							// Only the first base64 child is used; its text is decoded into the
							// part's CompressedStream, so image bytes exist without any archive.
							foreach (Dalronia.Xml.IXmlNode child in node.Children)
							{
								if (child.Name.LocalName.Id == 0x1d4 /* base64*/)
								{
									part.CompressedStream = new System.IO.MemoryStream(Convert.FromBase64String(((Dalronia.Components.TextNode)(child.Children[0])).Text));
									
									break;
								}
							}
							break;
						default:
                            part = new PackagePart(partName, (string)null, this, type);
							break;
					}
                    // The part's XML is the first grandchild of the part node. With no such node,
                    // XmlContent stays null, and the getter then finds no archive or stream to
                    // parse.
                    if (node.Children.Count > 0 && node.Children[0].Children.Count > 0)
					{
						part.XmlContent = node.Children[0].Children[0];
					}
					else
					{
						part.XmlContent = null;
					}
					parts[part.Name] = part;

				}
			}

			Hashtable snapshot = new Hashtable(parts);
			foreach (PackagePart part in snapshot.Values)
			{
				if (part != contentTypes)
				{
					part.LoadRelationships();
				}
			}
		}

		/// <summary>
		/// Uses the same two-pass scheme as LoadFromStreams, but parts read their bytes from
		/// archive entries by name.
		/// </summary>
		private void LoadFromArchive()
		{


			try
			{
				contentTypes = new ContentTypesPart(this);
				
				if (contentTypes.LoadRelationships())
				{
					parts = new Hashtable();
					parts[contentTypes.Name] = contentTypes;


					string partName;
					PackagePart part;
					ContentType type;
					foreach (PackagePartName entry in archive)
					{
						// Directory entries and encrypted entries are never registered as parts.
						if (entry.IsFile && entry.IsCrypted==false)
						{
							partName = "/" + entry.Name.Replace('\\', '/');
							// This part was already registered before the loop.
							if (partName == "/[Content_Types].xml") continue;

							part = (PackagePart)parts[partName];
							if (part == null)
							{
								type = contentTypes.GetContentType(partName);
								switch (type)
								{
									case ContentType.Relationships:
										part = new RelationshipCollection(partName, entry.Name, this , type);
										break;
									case ContentType.Bmp:
									case ContentType.Gif:
									case ContentType.Jpg:
									case ContentType.Jpg1:
									case ContentType.Jpg2:
									case ContentType.Jpg3:
									case ContentType.Jpg4:
									case ContentType.Jpg5:
									case ContentType.Jpg6:
									case ContentType.Tiff:
									case ContentType.Png:

										// Image parts open their entry stream at once and keep it
										// as CompressedStream, which ResolveReference and SaveTo
										// read; other parts parse their entry lazily through
										// XmlContent.
										part = new PackagePart(partName, entry.Name, this, type);
										{
											PackagePartName archiveEntry = this.archive.GetEntry(entry.Name);
											part.CompressedStream = archive.GetInputStream(archiveEntry);
										}
										break;
									default:
										part = new PackagePart(partName, entry.Name, this, type);
										break;
								}
								parts[part.Name] = part;
							}

						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Error loading .doc file", ex);
			}

			Hashtable snapshot = new Hashtable(parts);
			foreach (PackagePart part in snapshot.Values)
			{
				if (part != contentTypes)
				{
					part.LoadRelationships();
				}
			}
		}
		#endregion

		#region Public Members

		/// <summary>
		/// Returns the SourceKind passed to Open, or SourceKind.Default through the shorter
		/// overload; the other factories leave it at the field's default.
		/// </summary>
		public SourceKind Settings
		{
			get
			{
				return this.sourceKind;
			}
		}

		/// <summary>
		/// The name table the package was opened with (the format's element and attribute names).
		/// </summary>
		public DocumentFormat Names
		{
			get
			{
				return this.docFormat;
			}
		}

		public XmlTreeParser XmlParser
		{
			get
			{
				return this.xmlParser;
			}
		}

        public Dalronia.Publisher.DocumentPublisher Publisher
        {
            get
            {
                return publisher;
            }
        }

		public ZipArchive Archive
		{
			get
			{
				return this.archive;
			}
		}

		public Uri BaseUri
		{
			get
			{
				return this.baseUri;
			}
		}

		public ContentTypesPart ContentTypes
		{
			get
			{
				return this.contentTypes;
			}
		}

		public Dalronia.IO.FileProvider Options
		{
			get { return resolver; }
			set { resolver = value; }
		}

		/// <summary>
		/// Returns null for a name that is not registered; a name must match the stored key
		/// exactly, including its leading slash.
		/// </summary>
		public PackagePart this[string name]
		{
			get
			{
				return parts[name] as PackagePart;
			}
		}

		public RelationshipCollection RootRelationships
		{
			get
			{
				return this.rootRelationships;
			}
		}

		public Dalronia.Xml.IXmlNode RootXml
		{
			get
			{
				return this.rootXml;
			}
		}

		/// <summary>
		/// Yields DictionaryEntry items whose values are the PackagePart objects, in hash-table
		/// order.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.parts.GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Writes every registered part as a deflated zip entry named without its leading slash.
		/// Each part serializes into a memory buffer first, and that buffer is then copied into the
		/// entry.
		/// </summary>
		internal void Save(string path)
		{
			FileStream file = new FileStream(path, FileMode.Create);
			
			PackageWriter writer = new PackageWriter(file);
			writer.SetLevel(5);
			// The writer does not own the file stream, so the file is flushed and closed
			// explicitly after the writer finishes.
			writer.IsStreamOwner = false;

			// This namespace-to-prefix map is handed to each part's SaveTo.
			Dictionary<string, string> prefixes = new Dictionary<string, string>();
			prefixes.Add("http://schemas.openxmlformats.org/package/2006/metadata/core-properties", "cp");
			prefixes.Add("http://purl.org/dc/elements/1.1/", "dc");
			prefixes.Add("http://purl.org/dc/terms/", "dcterms");
			prefixes.Add("http://purl.org/dc/dcmitype/", "dcmitype");
			prefixes.Add("http://www.w3.org/2001/XMLSchema-instance", "xsi");
			prefixes.Add("http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes", "vt");
			prefixes.Add("http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing", "xdr");
			prefixes.Add("http://schemas.openxmlformats.org/drawingml/2006/main", "a");
			prefixes.Add("http://schemas.openxmlformats.org/officeDocument/2006/relationships", "r");

			string name;
			Dalronia.Filters.Zip.ZipEntry partName;
			MemoryStream buffer;
			foreach (DictionaryEntry entry in parts)
			{
				name = entry.Key.ToString();
				if (name.StartsWith("/"))
				{
					name = name.Substring("/".Length);
				}
				partName = new Dalronia.Filters.Zip.ZipEntry(name);
				partName.CompressionMethod = CompressionMethod.Deflated;
				writer.PutNextEntry(partName);

				// A fresh buffer per part is rewound before copying, so the entry receives every
				// byte the part wrote.
				buffer = new MemoryStream();
				((PackagePart)entry.Value).SaveTo(buffer, prefixes);

				buffer.Seek(0, SeekOrigin.Begin);
				buffer.WriteTo(writer);

				writer.CloseEntry();
			}
			writer.Finish();
			writer.Close();

			file.Flush();
			file.Close();
		}
	}
}

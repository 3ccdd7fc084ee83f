/*
 * Builds a package of parts, either from a zip archive (Create) or from one flat XML document
 * (Load), and keeps each part in a table keyed by its slash-prefixed name. In the archive path,
 * the content-types part is read first, and its mappings decide each entry's ContentType. In the
 * XML path, each pkg:part element carries its own contentType and name. Both paths build a
 * RelationshipsPart for the Relationships type and a plain PackagePart otherwise, then call Init
 * on every other part. BaseUri is set before any part is built, because each part resolves its Uri
 * against it.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Dalronia.n34E0.n34E1.n00F9;

namespace Dalronia.Packaging.Flat {
	class Package {
		internal XmlDocument Xml;

        private ZipArchive archive;

		private Uri baseUri;

		private ContentTypesPart contentTypes;

		private Hashtable parts = new Hashtable();

		internal RelationshipsPart relationships = RelationshipsPart.Empty;

		internal Package()
		{}

		public static Package Create(string path){
			Package pkg = new Package();

			// The trailing slashes make the file path act as a folder, so part names resolve
			// beneath it rather than beside it.
			pkg.baseUri = new Uri(new FileInfo(path).FullName + "//");
			pkg.archive = new ZipArchive(path);

			pkg.LoadArchiveParts();

			return pkg;
		}

		public static Package Create(Stream stream)
		{
			Package pkg = new Package();

			// Path.GetTempFileName also creates an empty temporary file; that path becomes the
			// base for part URIs.
			pkg.baseUri = new Uri(Path.GetTempFileName() + "//");
			pkg.archive = new ZipArchive(stream);

			pkg.LoadArchiveParts();

			return pkg;
		}


		public static Package Load (string path){
			Package pkg = new Package();

			pkg.baseUri = new Uri(new FileInfo(path).FullName + "//");

			pkg.Xml = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the document are not
			// fetched.
			pkg.Xml.XmlResolver = null;
			pkg.Xml.Load(path);

			pkg.LoadXmlParts();

			return pkg;
		}

		public static Package Load (Stream stream)
		{
			Package pkg = new Package();

			pkg.baseUri = new Uri(Path.GetTempFileName() + "//");

			pkg.Xml = new XmlDocument();
			pkg.Xml.XmlResolver = null;
			pkg.Xml.Load(stream);

			pkg.LoadXmlParts();

			return pkg;
}


		private void LoadXmlParts()
		{
			XmlNamespaceManager nt = new XmlNamespaceManager(Xml.NameTable);
			nt.AddNamespace("pkg", "http://schemas.microsoft.com/office/2006/xmlPackage");

			XmlElement r = Xml.SelectSingleNode("/pkg:package", nt) as XmlElement;

			foreach(XmlElement e in r.ChildNodes)
			{
				if(e.LocalName == "part")
				{
					// Both attributes are read in the package namespace with no null check, so
					// every part element must carry them.
					ContentType type = ContentType.Create(e.Attributes["contentType", "http://schemas.microsoft.com/office/2006/xmlPackage"].Value);
					string name = e.Attributes["name", "http://schemas.microsoft.com/office/2006/xmlPackage"].Value;

					PackagePart part = null;

					switch (type)
					{
						case ContentType.Relationships :
							part = new RelationshipsPart(name, null, this, type);
							break;
						default:
							part = new PackagePart(name, null, this, type);
							break;
					}

					part.SourceElement = e;

					this.parts[part.Name] = part;
				}
			}

			{ // Пройти по всем элементам
				// Iterate over a copy of the values, so the table can change during a part's Init
				// without breaking the enumeration.
				PackagePart[] parts = new PackagePart[this.parts.Values.Count];
				this.parts.Values.CopyTo(parts, 0);

				foreach(PackagePart part in parts)
					if(part != this.contentTypes) // кроме Types
						part.Init();
			}

		}

		private void LoadArchiveParts()
		{
			try
			{
				this.contentTypes = new ContentTypesPart(this);

				// If the content-types XML is missing or unreadable, no archive entry becomes a
				// part, and the table stays empty.
				if(this.contentTypes.Init() == false) return;

				this.parts = new Hashtable();
				// Registering it first means the zip entry "[Content_Types].xml", which maps to
				// "/[Content_Types].xml", is found below and is not created a second time.
				this.parts[this.contentTypes.Name] = this.contentTypes;

				foreach(ZipEntry z in this.archive) {
                    // Backslashes become slashes and a leading slash is added, so
                    // "word\document.xml" becomes "/word/document.xml"; the raw entry name is kept
                    // for reading the data.
                    string name = "/" + z.Name.Replace('\\', '/');

					// When two entries map to the same part name, the first one stays.
					PackagePart part = this.parts[name] as PackagePart;
					if(part == null)
					{
						ContentType type = this.contentTypes.GetContentType(name);

						switch (type)
						{
							case ContentType.Relationships :
								part = new RelationshipsPart(name, z.Name, this, type);
								break;
							default:
								part = new PackagePart(name, z.Name, this, type);
								break;
						}

						this.parts[part.Name] = part;
					}

				}

			}
			catch
			{
				throw;
			}

			{ // Пройти по всем элементам
				PackagePart[] parts = new PackagePart[this.parts.Values.Count];
				this.parts.Values.CopyTo(parts, 0);

				foreach(PackagePart part in parts)
					if(part != this.contentTypes) // кроме Types
						part.Init();
			}
		}

		public ZipArchive Archive {
			get { return archive; }
		}
		
        public Uri BaseUri
		{
			get { return baseUri; }
		}

        public ContentTypesPart ContentTypes
		{
			get { return contentTypes; }
		}

		/// <summary>
		/// Names must include the leading slash; an unknown name yields null.
		/// </summary>
		public PackagePart this[string name]{
			get { return this.parts[name] as PackagePart; }
		}

        public RelationshipsPart Relationships {
			get { return relationships; }
		}
	}
}

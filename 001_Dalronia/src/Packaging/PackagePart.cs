/*
 * Represents one part of a package and serves its content. GetStream tries its sources in order:
 * ContentOverride text first, then the zip entry named by fileName when the package has an
 * archive, then an xmlData or binaryData child of SourceElement from a flat XML package.
 */
using System;
using System.IO;
using System.Xml;
using Dalronia.n34E0.n34E1.n00F9;

namespace Dalronia.Packaging.Flat
{
	/// <summary>
	/// Summary description for Part.
	/// </summary>
	class PackagePart
	{
		internal XmlElement SourceElement;

		private Package package;

		private string fileName;
		private string contentOverride;

		private string name;
		private Uri uri;

		private ContentType type;

		internal RelationshipsPart relationships;

		public PackagePart(string name, string fileName, Package package, ContentType type)
		{
			contentOverride = null;
			this.fileName = fileName;

			this.name = name;

			this.package = package;

			this.type = type;

			if(name != null)
			{
				// The slash is dropped only when building the Uri, so the part resolves under
				// BaseUri instead of at its root; Name keeps the slash.
				if(name.StartsWith("/"))
					name = name.Substring(1);

				uri = new Uri(package.BaseUri, name);
			}
		}

        public Package Package
		{
			get { return package; }
		}

		public string Name
		{
			get { return name; }
		}

		public Uri Uri
		{
			get { return uri; }
		}
		
		public ContentType Type
		{
			get { return type; }
		}

        public RelationshipsPart Relationships
		{
			get { return relationships; }
		}

		/// <summary>
		/// Supplies the empty relationship set when none was assigned, and always reports success.
		/// </summary>
		public virtual bool Init()
		{
			if (relationships == null)
				relationships = RelationshipsPart.Empty;

			return true;
		}

		public string ContentOverride
		{
			get { return contentOverride; }
			set { contentOverride = value; }
		}


		public Stream GetStream()
		{
			if(contentOverride != null)
				return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(contentOverride));


			// With an archive present, a missing entry returns null; there is no fallback to
			// SourceElement.
			if(package.Archive != null)
			{
				ZipEntry z = package.Archive.n34F8(fileName);
				if(z != null)
					return package.Archive.n34F9(z);
				else
					return null;
			}

			if(SourceElement != null)
			{
				// An xmlData child anywhere takes priority over a binaryData child.
				foreach(XmlElement e in SourceElement.ChildNodes)
				{
					if(e.LocalName == "xmlData")
					{
						MemoryStream buff = new MemoryStream();
						XmlTextWriter wr = new XmlTextWriter(buff, System.Text.Encoding.UTF8);
						// Only the children are written, not the xmlData wrapper itself, and the
						// buffer is rewound so readers start at the beginning.
						e.WriteContentTo(wr);
						wr.Flush();

						buff.Position = 0;

						return buff;
					}
				}

				foreach(XmlElement e in SourceElement.ChildNodes)
				{
					if(e.LocalName == "binaryData")
					{
						return new MemoryStream(
							Convert.FromBase64String(e.InnerText)
							);
					}
				}


			}

			return null;
		}

	}
}

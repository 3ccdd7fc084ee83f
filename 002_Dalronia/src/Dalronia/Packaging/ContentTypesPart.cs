/*
 * Reads the package's content-type table and answers which ContentType a part has.
 * LoadRelationships fills two lookup tables from the parsed XML, so it must run before any
 * GetContentType call. GetContentType checks an exact part-name override first, then falls back to
 * a default per extension, and returns Unknown when neither matches.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;

namespace Dalronia.Packaging
{
	internal class ContentTypesPart:PackagePart
	{
		/// <summary>
		/// Keyed by the lower-cased extension without its dot, taken from Default entries.
		/// </summary>
		private Hashtable defaultTypes;
		/// <summary>
		/// Keyed by the part name exactly as written in the Override entry, with no case folding.
		/// </summary>
		private Hashtable overrideTypes;

		public ContentTypesPart(OpcPackage package)
			: base("/[Content_Types].xml", "[Content_Types].xml", package,Dalronia.Packaging.ContentType.Unknown)
		{

		}

		public ContentTypesPart(OpcPackage package, Stream stream)
			: base("/[Content_Types].xml", stream, package, Dalronia.Packaging.ContentType.Unknown)
		{

		}

		public ContentType GetContentType(PackagePart part)
		{
			return this.GetContentType(part.Name);
		}

		public ContentType GetContentType(string partName)
		{
			if (partName == null)
			{
				return Dalronia.Packaging.ContentType.Unknown;
			}
			// Example: "/word/media/Image1.PNG" is looked up here unchanged. If it is absent, the
			// slash is dropped and the extension "PNG" becomes "png" for the defaults table.
			object found = overrideTypes[partName];
			if (found != null)
			{
				return (ContentType)found;
			}
			if (partName.StartsWith("/"))
			{
				partName = partName.Substring("/".Length);
			}
			string extension = System.IO.Path.GetExtension(partName).TrimStart('.');
			if (extension != null)
			{
				extension = extension.ToLower();
			}
			
			if (extension == null)
			{
				return Dalronia.Packaging.ContentType.Unknown;
			}

			found = defaultTypes[extension];
			if (found != null)
			{
				return (ContentType)found;
			}
			return Dalronia.Packaging.ContentType.Unknown;
		}

		public override bool LoadRelationships()
		{
			// This part has no .rels of its own, so it gets the empty collection instead of a
			// lookup by name.
			relationshipsPart = RelationshipCollection.Empty;
			
			defaultTypes = new Hashtable();
			overrideTypes = new Hashtable();
			
			// Reading XmlContent parses the part on first access, so the package's parser and
			// publisher must already be set.
			Dalronia.Xml.IXmlNode root = this.XmlContent;
			foreach (Dalronia.Xml.IXmlNode child in root.Children)
			{
				switch (child.Name.LocalName.Id)
				{
					case 0x58A: // Default
						defaultTypes[((Dalronia.Xml.Attributes.StringAttribute)child.Attributes[this.Package.docFormat.ExtensionAttribute]).Value.ToLower()] = Dalronia.Packaging.ContentType.Create(((Dalronia.Xml.Attributes.StringAttribute)child.Attributes[0x441]).Value);
						break;
					case 0xF20: // Override
						overrideTypes[((Dalronia.Xml.Attributes.StringAttribute)child.Attributes[this.Package.docFormat.PartNameAttribute]).Value] = Dalronia.Packaging.ContentType.Create(((Dalronia.Xml.Attributes.StringAttribute)child.Attributes[0x441]).Value);
						break;
				}
			}
			
			return true;
			
		}
	}
}

/*
 * Replaces an element that points, through its r:id relationship, at another package entry with
 * that entry's body content. OpenRelatedContent resolves the relationship, buffers the entry in
 * memory and classes it by extension. InsertExternalContent then loads it, directly for xml or
 * after flattening for docx. It imports each child of w:body before the element and removes the
 * element. Any other extension leaves the element in place.
 */
using System;
using System.IO;
using System.Xml;
namespace Dalronia.WordML
{
	internal class ExternalContentImporter : XmlPartBase
	{
		/// <summary>
		/// Content type codes set by OpenRelatedContent; 0 means the extension was not recognized.
		/// </summary>
		private const int _Docx = 1;
		private const int _Xml = 2;
		
		public static void InsertExternalContent(XmlNode node, Packaging.Flat.PackagePart part)
		{
			string relationshipId = ((XmlElement)node).GetAttribute("id","http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			int contentType = 0;
			Stream content = OpenRelatedContent(relationshipId, part, out contentType);
			switch (contentType)
			{
					#region docx
				case _Docx:
					XmlPackageFlattener flattener = new XmlPackageFlattener();
                    
					Stream flattened = new MemoryStream();
					flattener.LoadStream(content, ref flattened);
					XmlDocument flatDocument = new XmlDocument();
					// A null resolver keeps the loaded document from fetching external resources
					// such as DTDs.
					flatDocument.XmlResolver = null;
					
					flatDocument.Load(flattened);
					XmlNode docxBody = flatDocument.DocumentElement["w:body"];
					foreach (XmlNode bodyChild in docxBody.ChildNodes)
					{		
						node.ParentNode.InsertBefore(node.OwnerDocument.ImportNode(bodyChild,true), node);
					}
					node.ParentNode.RemoveChild(node);
					break;
					#endregion
					#region xml
				case _Xml:
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;

					xmlDocument.Load(content);
					XmlNode xmlBody = xmlDocument.DocumentElement["w:body"];
					foreach (XmlNode bodyChild in xmlBody.ChildNodes)
					{		
						node.ParentNode.InsertBefore(node.OwnerDocument.ImportNode(bodyChild,true), node);
					}
					node.ParentNode.RemoveChild(node);
					break;
					#endregion 
				default:
					break;
			}

		}

		private static Stream OpenRelatedContent(string relationshipId, Packaging.Flat.PackagePart part, out int contentType)
		{
			Packaging.Flat.PackageRelationship relationship = part.Relationships[relationshipId];
			string target = relationship.Target;

			// Archive entry names carry no leading separator, so '/word/sub.xml' becomes
			// 'word/sub.xml'.
			if (target.StartsWith("/") || target.StartsWith("\\"))
			{
				target = target.Substring(1);
			}

            contentType = 0;

            // The checks are case-sensitive: 'part.docx' gives 1, 'part.xml' gives 2 and
            // 'part.DOCX' gives 0.
            if (target.EndsWith("docx"))
                contentType = _Docx;
            if (target.EndsWith("xml"))
                contentType = _Xml;
		
		
            global::Zip.Archive.ZipEntry entry = part.Package.Archive.GetEntry(target);
			
			Stream entryStream = part.Package.Archive.GetInputStream(entry);
			MemoryStream buffer = new MemoryStream();
			CopyStream(entryStream,buffer);
			// Rewinds so the loader reads the copied bytes from the start.
			buffer.Position = 0;
			return buffer;
		}
		protected static void CopyStream(Stream source, Stream destination)
		{
			// Copies in 4096-byte chunks until Read returns 0 at end of stream.
			byte[] chunk = new byte[4096];
			int bytesRead;
			while ((bytesRead =source.Read(chunk, 0, chunk.Length)) > 0) 
			{
				destination.Write(chunk, 0, bytesRead);
			}
		}
	
	
	}
}

/*
 * Writes a DOCX zip package. DocxPackage keeps package parts and extension/content-type pairs;
 * Pack writes each part's markup as an entry, then a .rels entry for each relationship part that
 * has relationships, then [Content_Types].xml, and finally closes the package. DocxWriter loads a
 * WordML document, turns its images into media parts and walks the tree. During the walk it cuts
 * out elements that become parts and links each one from its enclosing part by rId. BuildParts()
 * must run before Pack, which writes only what parts holds.
 */
using Dalronia.Collections;
using io = System.IO;
namespace Docx.Packaging {
	using Dalronia.Publisher.Rendering;
	using Dalronia.Publisher.Configuration;
	using Dalronia.Xml;

	using System.Xml;

	using System;
	using System.Collections.Generic;
	using ion = Dalronia.Xml.Attributes;

	public class DocxPackage : PackageWriter {
		protected Dalronia.Compression.Deflate.CompressionSettings packageInfo;

		private XmlTextWriter writer;

		protected PartFactory partFactory = new PartFactory();

		protected List<PackagePart> parts =
				new List<PackagePart>(16);

		/// <summary>
		/// Flat list: even indices hold extensions and odd indices hold content types.
		/// </summary>
		private List<string> contentTypes
				= new List<string>();
		private void AddContentType(string extension, string contentType) {
			contentTypes.Add(extension);
			contentTypes.Add(contentType);
		}

		protected void AddDefaultContentTypes() {
			AddContentTypes(
				"rels", "application/vnd.openxmlformats-package.relationships+xml",
				"xml", "application/xml",
				"jpg", "image/jpeg",
				"jpeg", "image/jpeg");
		}

		/// <summary>
		/// Five arguments give two pairs, because integer division drops the odd one.
		/// </summary>
		private void AddContentTypes(params string[] pairs) {
			for (int i = 0; i < pairs.Length / 2; i++) {
				AddContentType(pairs[2 * i], pairs[2 * i + 1]);
			}
		}

		/// <summary>
		/// Writes one Default element per pair, then one override per part, so parts must be
		/// complete first.
		/// </summary>
		protected void WriteContentTypes() {
			writer = base.CreateEntryWriter("[Content_Types].xml", null);
			writer.WriteStartDocument();
			writer.WriteStartElement("Types");
			writer.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/content-types");
			for (int i = 0; i < contentTypes.Count / 2; i++) {
				writer.WriteStartElement("Default");
				writer.WriteAttributeString("Extension", contentTypes[2 * i]);
				writer.WriteAttributeString("ContentType", contentTypes[2 * i + 1]);
				writer.WriteEndElement();
			}
			foreach (PackagePart o in parts) {
				o.WriteOverrideElement(writer);
			}
			writer.WriteEndElement();
			CloseEntry();
		}

		/// <summary>
		/// Counts part entries and .rels entries, but not the content types entry.
		/// </summary>
		public int Pack() {

			int count = 0;
			foreach (PackagePart o in parts) {
				// Image part names are built with a leading slash, and Substring(1) drops the
				// first character to form the entry name.
				writer = base.CreateEntryWriter(o.Name.Substring(1), null);
				o.WriteMarkup(writer);
				CloseEntry();
				count++;
				// The companion entry is named from the part's directory, a _rels folder, and the
				// file name plus .rels; PackageRelationshipsPart is excluded.
				if (o is RelationshipPart && ((RelationshipPart)o).RelationshipCount > 0 && !(o is PackageRelationshipsPart)) {
					string str2 = System.IO.Path.GetDirectoryName(o.Name) + "/_rels/" + System.IO.Path.GetFileName(o.Name) + ".rels";
					writer = CreateEntryWriter(str2.Substring(1), null);
					((RelationshipPart)o).WriteRelationships(writer);
					CloseEntry();
					count++;
				}
			}
			WriteContentTypes();
			Close();
			return count;
		}

		/// <summary>
		/// The default types are registered first, so they come before any added later.
		/// </summary>
		public DocxPackage(System.IO.Stream stream) : base(stream, (PdfSecurity)null, false) {
			AddDefaultContentTypes();
		}
	}

	public class DocxWriter : DocxPackage {
		protected XmlTree rootElement;

		protected WordMlDocument document;

		protected Dalronia.Components.ComponentGroup namespaceInfo;

		protected Stack<PackagePart> partStack = new Stack<PackagePart>(4);

		protected Dictionary<string, int> elementTypeIndices
		    = new Dictionary<string, int>(16);

		protected Dictionary<string, PackagePart> partsByImage
		    = new Dictionary<string, PackagePart>();

		public DocxWriter(string sourcePath, string outputPath)
				: base(
				new io.FileStream(outputPath, System.IO.FileMode.Create))
		{
			document = new WordMlDocument(sourcePath);
			rootElement = document.Content;
			namespaceInfo = WordMlDocument.Names;
		}

		/// <summary>
		/// Depth-first walk: a node that becomes a part is pushed so its descendants add
		/// relationships to it, then popped and linked from the part beneath it. Returns true when
		/// the node became a part.
		/// </summary>
		bool BuildParts(IXmlNode node) {
			bool ret = false;
			PackagePart o = CreatePart(node);
			if (o != null) {
				partStack.Push(o);
				ret = true;
			}
			// A child that became a part was removed from Children, so i-- revisits the same
			// index, which now holds the next child.
			for (int i = 0; i < node.Children.Count; i++) {
				if (BuildParts((IXmlNode)node.Children[i]))
					i--;
			}
			if (ret) {
				PackagePart o2 = (PackagePart)partStack.Pop();
				// Peek relies on the main part pushed by BuildParts() staying at the bottom of the
				// stack.
				if (partStack.Peek() is RelationshipPart) {
					((RelationshipPart)partStack.Peek()).AddRelationship(o2);
				}
			}

			if (o != null)
				return true;
			return false;
		}

		protected PackagePart CreatePart(IXmlNode node) {
			PackagePart ret = null;
			int footerId;
			Dalronia.Components.ElementNode footerReference;
			int headerId;
			Dalronia.Components.ElementNode headerReference;
			string imageKey;
			PackagePart imagePart;
			int imageId;
			string fillKey;
			PackagePart fillPart;
			int fillId;
			switch (node.Name.LocalName.Name) {
				case "fonts":
					ret = partFactory.Create(9);
					break;
				case "endnotes":
					ret = partFactory.Create(8);
					break;
				case "ftr":
					ret = partFactory.Create(6);
					// If AddRelationship returns 3, a reference element carrying rId3 and the
					// footer's type attribute is appended to the footer's parent in its place;
					// headers below follow the same steps.
					footerId = ((RelationshipPart)partStack.Peek()).AddRelationship(ret);
					footerReference = new Dalronia.Components.ElementNode(namespaceInfo.FooterReference, node.Parent, node.Content);
					footerReference.Attributes[namespaceInfo.RelationshipId] = new ion.StringAttribute(string.Format("rId{0}", footerId));
					footerReference.Attributes[namespaceInfo.HeaderFooterType] = node.Attributes[namespaceInfo.HeaderFooterType];
					node.Parent.Children.Add(footerReference);
					break;
				case "hdr":
					ret = partFactory.Create(5);
					headerId = ((RelationshipPart)partStack.Peek()).AddRelationship(ret);
					headerReference = new Dalronia.Components.ElementNode(namespaceInfo.HeaderReference, node.Parent, node.Content);
					headerReference.Attributes[namespaceInfo.RelationshipId] = new ion.StringAttribute(string.Format("rId{0}", headerId));
					headerReference.Attributes[namespaceInfo.HeaderFooterType] = node.Attributes[namespaceInfo.HeaderFooterType];
					node.Parent.Children.Add(headerReference);
					break;
				case "footnotes":
					ret = partFactory.Create(7);
					break;
				case "numbering":
					ret = partFactory.Create(4);
					break;
				case "webSettings":
					ret = partFactory.Create(10);
					break;
				case "styles":
					ret = partFactory.Create(3);
					break;
				case "document":
					ret = partFactory.Create(0);
					break;
			}

			// The part takes the element as its markup, and the element is removed from its
			// parent's children.
			if (ret != null) {
				ret.Markup = node;
				if (node.Parent != null)
					node.Parent.Children.Remove(node);
				parts.Add(ret);
			}

			// Only sources that have a media part are rewritten: the enclosing part gains a
			// relationship, and the source attribute is swapped for its rId.
			switch (node.Name.LocalName.Name) {
				case "imagedata":
					imageKey = node.Attributes[WordMlDocument.Names.ImageSource].ToString();
					if (partsByImage.ContainsKey(imageKey)) {
						imagePart = partsByImage[imageKey];
						imageId = ((RelationshipPart)partStack.Peek()).AddRelationship(imagePart);
						node.Attributes.Remove(namespaceInfo.ImageSource);
						node.Attributes[namespaceInfo.RelationshipId] = new ion.StringAttribute(string.Format("rId{0}", imageId));
					}
					break;
				case "fill":
					if (node.Attributes[WordMlDocument.Names.ImageSource] != null) {
						fillKey = node.Attributes[WordMlDocument.Names.ImageSource].ToString();
						if (partsByImage.ContainsKey(fillKey)) {
							fillPart = partsByImage[fillKey];
							fillId = ((RelationshipPart)partStack.Peek()).AddRelationship(fillPart);
							node.Attributes.Remove(namespaceInfo.ImageSource);
							node.Attributes[namespaceInfo.RelationshipId] = new ion.StringAttribute(string.Format("rId{0}", fillId));
						}
					}
					break;
			}
			return ret;
		}

		/// <summary>
		/// Each image location loses any prefix up to '://' and is placed under /word/media/. The
		/// part is still keyed by the original location, which CreatePart matches against source
		/// attributes.
		/// </summary>
		public void BuildParts() {
			DocxTransformer transformer = new DocxTransformer(rootElement, namespaceInfo);
			foreach (KeyValuePair<string, System.IO.Stream> image in transformer.Images) {
				var location = image.Key;

				if (location.IndexOf("://") != -1)
					location = location.Substring(location.IndexOf("://") + 3);

				location = "/word/media/" + location;

				var file = partFactory.CreateImagePart(location, image.Value);

				partsByImage.Add(image.Key, file);
				parts.Add(file);
			}

			Parts.SharedPart sharedPart;

			// The template-12 part holds the root element and sits at the bottom of the stack
			// during the walk; it is added to parts after every part found inside it.
			PackagePart mainPart = partFactory.Create(12);
			mainPart.Markup = rootElement.Element;
			partStack.Push(mainPart);
			BuildParts(rootElement.Element);
			if (partStack.Count > 0) {
				mainPart = (PackagePart)partStack.Pop();
				parts.Add(mainPart);
			}

			// partCount is fixed before shared parts are appended, so only earlier parts are
			// scanned. Each relationship part whose content type matches the owner template given
			// by Owners[name][1] gets a relationship to the shared part.
			PackagePart[] sharedParts = partFactory.CreateSharedParts();
			int partCount = parts.Count;
			foreach (PackagePart o in sharedParts) {
				sharedPart = (Parts.SharedPart)o;

				for (int i = 0; i < partCount; i++) {
					if (parts[i].PartContentType.Value == partFactory.Templates[Parts.SharedPart.Owners[sharedPart.Name][1]].ContentType.Value && parts[i] is RelationshipPart) {
						((RelationshipPart)parts[i]).AddRelationship(sharedPart);
					}
				}
				parts.Add(sharedPart);
			}
		}
	}
}

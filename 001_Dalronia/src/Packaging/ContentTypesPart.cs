/*
 * Reads the package's content-types XML and answers which ContentType a part name has. Init must
 * run before GetContentType, because Init creates and fills both lookup tables: Override entries
 * keyed by full part name, and Default entries keyed by a dotted extension. GetContentType checks
 * the exact-name override first and falls back to the extension default, returning 0 when neither
 * matches.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using Dalronia.n34E0.n34E1.n00F9;

namespace Dalronia.Packaging.Flat {
	class ContentTypesPart : PackagePart {
		private Hashtable defaults;
		private Hashtable overrides;

		/// <summary>
		/// The entry name lacks the leading slash, matching the raw entry name that GetStream looks
		/// up; the type is 0.
		/// </summary>
		public ContentTypesPart(Package package) : base("/[Content_Types].xml", "[Content_Types].xml", package, 0) {
		}

		public ContentType GetContentType(PackagePart part){
			return GetContentType(part.Name);
		}

		public ContentType GetContentType(string name){
			if(name == null)
				return 0;

			// Override keys keep the leading slash, so the name is used as given;
			// "/word/document.xml" matches only an Override whose PartName is exactly that.
			object t = this.overrides[name];
			if(t != null)
				return (ContentType) t;

			if(name.StartsWith("/"))
				name = name.Substring(1);

			// For "/word/document.xml" this gives ".xml", the same dotted form Init uses for
			// defaults keys; the Hashtable lookup is case-sensitive.
			string ext = Path.GetExtension(name);
			if(ext == null)
				return 0;

			t = this.defaults[ext];
			if(t != null)
				return (ContentType) t;

			return 0;
		}

		public override bool Init() {
			Stream xmlStream = GetStream();
			// This part gets the empty relationship set rather than one read from the package.
			relationships = RelationshipsPart.Empty;

			this.defaults = new Hashtable();
			this.overrides = new Hashtable();

			try {
				if(xmlStream == null) return false;

				XmlTextReader rd = new XmlTextReader(xmlStream);
				rd.XmlResolver = null;

				// Advance past the declaration and any leading nodes to the root element; a stream
				// with no element makes Init fail.
				while(rd.NodeType != XmlNodeType.Element) {
					if (!rd.Read())
						{ rd.Close(); return false; }
				}

				if(rd.LocalName == "Types") {
					for(bool flag = rd.Read(); flag;) {
						switch(rd.NodeType) {
							case XmlNodeType.Element:
								switch(rd.LocalName) {
									case "Default": {
										string extension = null, contentType = null;

										if(rd.MoveToFirstAttribute())
										{
											do
											{
												switch(rd.LocalName)
												{
													case "Extension":
														extension = rd.Value;
														break;
													case "ContentType":
														contentType = rd.Value;
														break;
												}
											} while(rd.MoveToNextAttribute());

											// Return from the attributes to the element, so that
											// IsEmptyElement and Skip below act on the element
											// itself.
											rd.MoveToElement();

											if (extension != null && contentType != null)
												this.defaults["." + extension] = ContentType.Create(contentType);
										}

										break;
									}
									case "Override": {
										string partName = null, contentType = null;

										if(rd.MoveToFirstAttribute()) {
											do {
												switch(rd.LocalName) {
													case "PartName":
														partName = rd.Value;
														break;
													case "ContentType":
														contentType = rd.Value;
														break;
												}
											} while(rd.MoveToNextAttribute());

											rd.MoveToElement();

											if(partName != null && contentType != null)
												this.overrides[partName] = ContentType.Create(contentType);
										}

										break;
									}
								}

								// Skip moves past the whole element and its end tag, leaving the
								// reader on the next node; an empty element needs only one Read.
								if(!rd.IsEmptyElement) {
									rd.Skip();
									flag = !rd.EOF;
								}
								else
									flag = rd.Read();
								break;
							// Child elements are skipped whole, so the only end tag reached here
							// is the root's, and it ends the loop.
							case XmlNodeType.EndElement:
								rd.Read();
								flag = false;
								break;
							default:
								flag = rd.Read();
								break;
						}
					}
				}
				else {
					rd.Close();
					return false;
				}

			}
			catch { return false; }
			finally { if(xmlStream != null) xmlStream.Close(); }

			return true;
		}



	}
}

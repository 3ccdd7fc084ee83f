using System.Collections.Generic;
using System.Xml;
using Dalronia.Packaging;

namespace Dalronia.Formatting.CustomXml {
	internal class CustomXmlReader {
		private List<CustomXmlPart> parts = new List<CustomXmlPart>();
		
		public CustomXmlReader(){}
		
		/// <summary>
		/// Loads every related part of the custom-properties type; each load reads that part's own
		/// properties to get its ID.
		/// </summary>
		internal void LoadParts(PackagePart mainPart) {

			//Load custom xml parts associated with part main
			foreach (var operation in mainPart.Relationships) {
				if (operation.Value.Type == RelationshipType.WordTypes.CustomXml) {
					CustomXmlPart doc = new CustomXmlPart();
					doc.PreserveWhitespace = true;
					
					doc.Load(operation.Value.GetTargetPart());
					parts.Add(doc);
				}
			}
		}
		/// <summary>
		/// Parts whose ID matches are searched first, then all parts; returns null when no element
		/// or attribute matches.
		/// </summary>
		public string GetData(string xpath, string ID, XmlNamespaceManager namespaceManager) {
			string data = null;

			foreach (var doc in parts) {
				//1st Search in docs having given ID
				if (doc.ID == ID) {
					XmlNode node = namespaceManager == null ? doc.SelectSingleNode(xpath) : doc.SelectSingleNode(xpath, namespaceManager);
					data = GetNodeText(node);

					if (data != null) return data;
				}
			}

			//if data not found then search all pades
			if (data == null) {
				foreach (var doc in parts) {
					XmlNode node = namespaceManager == null ? doc.SelectSingleNode(xpath) : doc.SelectSingleNode(xpath, namespaceManager);
					data = GetNodeText(node);

					if (data != null) return data;
				}
			}

			return data;
		}

		/// <summary>
		/// Elements give their inner text and attributes their value; every other node kind gives
		/// null.
		/// </summary>
		protected string GetNodeText(XmlNode node) {
			string data = null;

			if (node != null) {
				switch (node.NodeType) {
					case XmlNodeType.Element:
						data = node.InnerText;
						break;
					case XmlNodeType.Attribute:
						data = node.Value;
						break;
					default:
						break;
				}
			}

			return data;
		}
	}

	class CustomXmlPart : XmlDocument {

		public virtual void Load(PackagePart part) {
			// Clearing the resolver prevents external entities and DTDs from being fetched while
			// loading.
			XmlResolver = null;

			var stream = part.PartStream;

			if (stream != null) {
				this.Load(part.PartStream);

				foreach (var extenderMediaType in part.Relationships) {

					// Targets under /customxml, and targets with no second slash, are used as they
					// are; any other target has its first path segment removed, e.g. "/a/b.xml"
					// gives "/b.xml".
					string relType = extenderMediaType.Value.TargetPath.ToLower().StartsWith("/customxml") || extenderMediaType.Value.TargetPath.LastIndexOf('/') <= 0 ? extenderMediaType.Value.TargetPath : extenderMediaType.Value.TargetPath.Substring(extenderMediaType.Value.TargetPath.IndexOf("/", 1));
					//search relationship of its properties
					if (!string.IsNullOrEmpty(relType)) {
						PackagePart propsPart = part.Package[relType];

						if (propsPart != null) {

							var props = new XmlDocument();
							props.XmlResolver = null;
							props.Load(propsPart.PartStream);

							foreach (XmlAttribute attribute in props.DocumentElement.Attributes) {
								if (attribute.LocalName == "itemID") {
									//attach itemid to this part
									ID = attribute.Value;
									// Stops at the first itemID found; if none is found, ID stays
									// empty and only the fallback search in GetData can find this
									// part.
									return;
								}
							}
						}
					}
				}
			}
		}

		public string ID = "";
	}
}

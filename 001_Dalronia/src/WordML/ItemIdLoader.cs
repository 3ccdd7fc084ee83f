namespace Dalronia.WordML {
	using System.Xml;
	using Dalronia.Packaging.Flat;

	/// <summary>
	/// Xml document that also reads the item id from the parts related to a package part.
	/// </summary>
	internal class ItemIdLoader : XmlDocument {
		/// <summary>
		/// Stays empty when no related part carries an itemID attribute.
		/// </summary>
		public string ItemId = "";

		/// <summary>
		/// Load
		/// </summary>
		public virtual void Load(PackagePart part) {
			// Set before loading so that no external DTD or entity is fetched while the part is
			// parsed.
			XmlResolver = null;
			Load(part.GetStream());
			// relationships
			foreach (PackageRelationship func in part.Relationships) {
				// item
				PackagePart entry = part.Package[func.Target];
				if (entry != null) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(entry.GetStream());
					// Only attributes of the root element are checked; the first related part with
					// an itemID wins and ends the search.
					for (int i = 0, len = xdoc.DocumentElement.Attributes.Count; i < len; i++) {
						XmlAttribute a = xdoc.DocumentElement.Attributes[i];
						if (a.LocalName == "itemID") {
							ItemId = a.Value;
							return;
						}
					}
				}
			}
		}
	}
}

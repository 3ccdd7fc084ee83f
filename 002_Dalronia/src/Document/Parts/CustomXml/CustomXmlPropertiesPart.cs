/*
 * Describes the custom XML properties part, supplying its content type, relationship type and
 * numbered name in the customXml folder.
 */
namespace Document.Parts.CustomXml {

	internal class CustomXmlPropertiesPart: PartBase {

		public CustomXmlPropertiesPart( PackageContext context, int index ) :
			base( context, index ) { }

		public override string ContentType {
			get { return "application/vnd.openxmlformats-officedocument.customXmlProperties+xml"; }
		}
		
		public override string RelationshipType {
			get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXmlProps"; }
		}
		
		public override string PartName {
			// The "itemProps" prefix keeps these names apart from CustomXmlPart's "item" names in
			// the same folder; Number 1 gives "itemProps1".
			get { return "itemProps" + Number; }
		}
		
		public override string FolderName {
			get { return "customXml"; }
		}
	}
}

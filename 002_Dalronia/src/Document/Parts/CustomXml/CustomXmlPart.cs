/*
 * Describes a custom XML part by supplying its content type, relationship type, folder and a name
 * built from the inherited Number.
 */
namespace Document.Parts.CustomXml {

	internal class CustomXmlPart: PartBase {

		public CustomXmlPart( CustomXmlContext context, int index ) :
			base( context, index ) { }

		public override string ContentType {
			get { return "application/xml"; }
		}
		
		public override string RelationshipType {
			get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/customXml"; }
		}
		
		public override string PartName {
			// Number 2 yields "item2".
			get { return "item" + Number; }
		}
		
		public override string FolderName {
			get { return "customXml"; }
		}
	}
}

/*
 * Describes a theme part: its content type, relationship type, and a name from the inherited
 * Number placed in the theme folder.
 */
namespace Document.Parts {

	internal class ThemePart: PartBase {

		public ThemePart( PackageContext context, int index ) :
			base( context, index ) { }

		public override string ContentType {
			get { return "application/vnd.openxmlformats-officedocument.theme+xml"; }
		}
		
		public override string RelationshipType {
			get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme"; }
		}
		
		public override string PartName {
			// Number 1 gives "theme1".
			get { return "theme" + Number; }
		}
		
		public override string FolderName {
			get { return "theme"; }
		}
	}
}

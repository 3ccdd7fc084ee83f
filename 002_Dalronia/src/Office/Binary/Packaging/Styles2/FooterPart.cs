/*
 * Describes a WordprocessingML footer part within a package, giving its content type, footer
 * relationship type and a file name built from its number.
 */
namespace  Office.Binary.Packaging.Styles2 {
	
	internal class FooterPart : PartBase {
		
		public FooterPart(Package package, int number) : 
				base(package, number) {
		}
		
		public override string ContentType {
			get {
				return "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml";
			}
		}
		
		public override string RelationshipType {
			get {
				return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer";
			}
		}
		
		public override string FileName {
			get {
				// With number 2 this yields "footer2"; no extension is appended here.
				return "footer" + Number;
			}
		}
		
		public override string Prefix {
			get {
				return "";
			}
		}
	}
}

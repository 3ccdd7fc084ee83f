/*
 * Supplies the WordprocessingML styles part: the content type and relationship type that identify
 * it in the package, and the part name styles. It returns an empty string for the folder, whereas
 * the extended-properties part uses docProps.
 */
using App.Packaging;

namespace App.Packaging.Parts
{
	public class StylesPart : CorePartBase
	{
		public StylesPart(PackageContainer package) : base(package, 0) { }
		public override string ContentType
		{
			get { return "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml"; }
		}

		public override string RelationshipType
		{
			get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles"; }
        }

        public override string PartName
        {
            get { return "styles"; }
        }
        public override string Folder
        {
            get { return ""; }
        }
	}
}

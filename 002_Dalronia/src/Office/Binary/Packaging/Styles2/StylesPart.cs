/*
 * Describes the styles part of a WordprocessingML package: its content type, relationship type,
 * folder name and an empty suffix, with 0 passed to the base constructor.
 */
namespace Office.Binary.Packaging.Styles2
{
    class StylesPart : XmlPackagePart
    {

        public StylesPart(PackageContainer owner)
            : base(owner, 0) {
        }


        public override string ContentType
        {
            // Package readers match this and the relationship URI exactly, so both strings must
            // stay exactly as the standard gives them.
            get { return "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml"; }
        }


        public override string RelationshipType
        {
            get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles"; }
        }


        public override string FolderName
        {
            get { return "styles"; }
        }
   
        public override string Suffix
        {
            get { return @""; }
        }
    }
}

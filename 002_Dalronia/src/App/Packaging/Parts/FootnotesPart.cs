/*
 * Describes the footnotes part of a WordprocessingML package. It is built on PackagePartBase with
 * the owning PackageContainer and 0 as the second argument. It returns a fixed content type, a
 * fixed relationship type, the file name "footnotes" and an empty folder.
 */
namespace App.Packaging.Parts
{
    public class FootnotesPart : PackagePartBase
    {
        public FootnotesPart(PackageContainer package)
           : base(package, 0)
        {
        }

        public override string ContentType
        {
            get { return "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml"; }
        }
        public override string RelationshipType
        {
            get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes"; }
        }
        public override string FileName
        {
            get { return "footnotes"; }
        }
        public override string Folder
        {
            get { return ""; }
        }
    }
}

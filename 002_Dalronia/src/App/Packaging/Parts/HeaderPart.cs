/*
 * Describes a WordprocessingML header part, giving the package its fixed content type, its
 * relationship type URI, and a part name built from its index.
 */
namespace App.Packaging.Parts
{
    public class HeaderPart : XmlPartBase
    {
        /// <summary>
        /// The header index goes to the base constructor, which makes it available as PartIndex for
        /// PartName.
        /// </summary>
        public HeaderPart(PackageContainer bstrucParentDoc, int nHdrIndex)
            : base(bstrucParentDoc, nHdrIndex)
        {
        }

        #region Properties

        public override string ContentType
        {
            get
            {
                return "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml";
            }
        }

        public override string RelationshipType
        {
            get
            {
                return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
            }
        }

        public override string PartName
        {
            get
            {
                // An index of 1 gives "header1", so each header needs its own index to get a
                // distinct name.
                return "header" + PartIndex;
            }
        }

        public override string FileNameSuffix
        {
            get 
            {
                return "";
            }

        }
        #endregion
    }
}

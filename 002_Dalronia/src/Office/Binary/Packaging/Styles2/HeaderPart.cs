/*
 * Describes a word-processing header part for the package base class, supplying its fixed content
 * type, relationship type and a file name built from the part's index.
 */
namespace Office.Binary.Packaging.Styles2
{
    internal class HeaderPart : Office.Binary.Packaging.PartBase
    {
        public HeaderPart(Package package, int index) : base(package, index)
        {
        }

        public override string ContentType
        {
            get
            {
                return @"application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml";
            }
        }

        /// <summary>
        /// The relationship value is the Open XML header relationship URI, which is separate from
        /// the content type string above.
        /// </summary>
        public override string RelationshipType
        {
            get
            {
                return @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/header";
            }
        }

        /// <summary>
        /// For example, a PartIndex of 2 gives the name header2.
        /// </summary>
        public override string FileName
        {
            get
            {
                // PartIndex is appended with no separator.
                return @"header" + PartIndex;
            }
        }

        public override string Extension
        {
            get
            {
                return "";
            }
        }
    }
}

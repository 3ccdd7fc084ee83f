/*
 * Describes an Office theme part to its base class by supplying the content type, the relationship
 * type and names built from the part's index.
 */
namespace Office.Binary.Packaging {
    internal class ThemePart : CustomXmlPartBase {
        public ThemePart(Package package, int partIndex) : base(package, partIndex) {
        }
        public override string ContentType {
            get {
                return "application/vnd.openxmlformats-officedocument.theme+xml";
            }
        }
        public override string RelationshipType {
            get {
                return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
            }
        }
        public override string TargetFileName {
            get {
                // Appends the index with no separator, so index 2 gives "theme2".
                return string.Concat("theme", PartIndex);
            }
        }
        /// <summary>
        /// Unlike TargetFileName, this name does not vary with the index.
        /// </summary>
        public override string PartBaseName {
            get {
                return "theme";
            }
        }
    }
}

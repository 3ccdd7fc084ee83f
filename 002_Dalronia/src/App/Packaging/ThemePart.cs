namespace App.Packaging
{
    /// <summary> Represents theme part for the package </summary>
    /// <remarks>This part type can be the target of the relationship type="http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme".</remarks>
    public class ThemePart : CorePartBase
    {
        // Methods 
        /// <summary>Initialize a new instance of ThemePart class.</summary>
        public ThemePart(PackageContainer package, int relation)
            : base(package, relation)
        {
        }
        /// <summary> Content type for this part </summary>
        public override string ContentType
        {
            // Readers match parts by this exact string.
            get { return "application/vnd.openxmlformats-officedocument.theme+xml"; }
        }
        /// <summary>Relationship type for the theme part.</summary>        
        public override string RelationshipType
        {
            get
            {
                return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
            }
        }
        /// <summary>Default file name for this part</summary>
        public override string FileName
        {
            get
            {
                // The part number keeps several theme parts apart, so number 1 gives "theme1"; no
                // extension is added here.
                return "theme" + PartNumber;
            }
        }
        /// <summary>Folder type of this part</summary>
        public override string NamePrefix
        {
            get
            {
                // Unlike FileName this carries no number, so every theme part shares the same
                // "theme" folder.
                return "theme";
            }
        }
    }
}

/*
 * Describes an embedded OLE object as a package item. The object type given to the constructor
 * selects both the content type and the file extension. The relationship type, the folder and the
 * name pattern are the same for every type.
 */
namespace Office.Binary.Packaging
{
    internal class OleObjectPart : PackageItem
    {
        /// <summary>
        /// Binary maps to the generic OLE object content type and to the .bin extension.
        /// </summary>
        public enum OleObjectType 
        {
            Excel = 0,
            Word = 1,
            PowerPoint = 2,
            Binary = 3
        }

        #region Members

        private OleObjectPart.OleObjectType objectType; // OfficeObject type

        #endregion Members

        #region Constructor

        public OleObjectPart(OleObjectType type, PackageDocument owner, int number)
            : base(owner, number)
        {
            this.objectType = type;
        }

        #endregion Constructor

        #region Properties

        public override string ContentType
        {
            get 
            {
                // Values outside the enum, such as a cast integer, reach the default and get the
                // same content type as Binary.
                switch (this.objectType)
                {
                    case OleObjectPart.OleObjectType.Excel:
                        return "application/vnd.ms-excel";
                    case OleObjectPart.OleObjectType.Word:
                        return "application/msword";
                    case OleObjectPart.OleObjectType.PowerPoint:
                        return "application/vnd.ms-powerpoint";
                    case OleObjectPart.OleObjectType.Binary:
                        return "application/vnd.openxmlformats-officedocument.oleObject";
                    default:
                        return "application/vnd.openxmlformats-officedocument.oleObject";
                }
            }
        }

        public override string RelationshipType 
        {
            get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject"; }
        }

        public override string PartName 
        {
            // The name is the prefix plus the part index, with no extension; for example, index 3
            // gives "oleObject3".
            get { return "oleObject" + PartIndex; }
        }

        public override string FolderName
        {
            get { return "embeddings"; }
        }

        public override string FileExtension 
        {
            get 
            {
                // Mirrors the content type switch, and unknown values fall back to ".bin" like
                // Binary.
                switch (this.objectType)
                {
                    case OleObjectPart.OleObjectType.Excel:
                        return ".xls";
                    case OleObjectPart.OleObjectType.Word:
                        return ".doc";
                    case OleObjectPart.OleObjectType.PowerPoint:
                        return ".ppt";
                    case OleObjectPart.OleObjectType.Binary:
                        return ".bin";
                    default:
                        return ".bin";
                }
            }
        }

        #endregion Properties 

    }
}

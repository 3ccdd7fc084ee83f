/*
 * Describes the package part that holds attached toolbars as a binary blob: its content type,
 * relationship type, short name and a .bin file extension. Being internal, the constructor lets
 * only this assembly create the part, passing the package and 0 to the base.
 */
namespace App.Packaging.Parts
{
    public class AttachedToolbarsPart : App.Packaging.PackagePartBase
    {
        #region Public Properties

        public override string ContentType
        {
            get
            {
                return "application/vnd.ms-word.attachedToolbars";
            }
        }

        public override string RelationshipType
        {
            get
            {
                return "http://schemas.microsoft.com/office/2006/relationships/attachedToolbars";
            }
        }

        public override string ShortName
        {
            get
            {
                return "attachedToolbars";
            }
        }

        public override string FileExtension
        {
            get
            {
                return ".bin";
            }
        }

        public override string FolderName
        {
            get
            {
                // An empty folder name places the part with no subfolder of its own, unlike
                // docProps for the core properties part.
                return "";
            }
        }

        #endregion Public Properties

        #region Constructor(s)

        internal AttachedToolbarsPart(PackageContainer package)
            : base(package, 0)
        {
        }

        #endregion Constructor(s)
    }
}

/*
 * Describes the package part for core document properties: its content type, the relationship type
 * that links it, the short name core and the docProps folder it is stored in. The fixed strings
 * come from the Open Packaging Conventions.
 */
namespace App.Packaging
{
    public class CorePropertiesPart : App.Packaging.CorePartBase
    {
        #region Public Properties

        public override string ContentType
        {
            get
            {
                return "application/vnd.openxmlformats-package.core-properties+xml";
            }
        }

        public override string RelationshipType
        {
            get
            {
                return "http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties";
            }
        }

        public override string ShortName
        {
            get
            {
                return "core";
            }
        }

        public override string FolderName
        {
            get
            {
                return "docProps";
            }
        }

        #endregion Public Properties

        #region Constructor(s)

        /// <summary>
        /// Only code in this assembly can create the part; it passes its package and 0 to the base
        /// constructor.
        /// </summary>
        internal CorePropertiesPart(PackageContainer package)
            : base(package, 0)
        {
        }

        #endregion Constructor(s)
    }
}

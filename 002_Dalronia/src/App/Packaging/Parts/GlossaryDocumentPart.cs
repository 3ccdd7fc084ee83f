/*
 * Describes a glossary document part in a package by supplying a fixed relationship type URI and
 * kind string to its OpenXmlPart2 base.
 */
namespace App.Packaging.Parts
{
    /// <summary>
    /// Реализация отношения к документу-словарю.
    /// </summary>
    public class GlossaryDocumentPart : OpenXmlPart2
    {
        #region Constructor

        public GlossaryDocumentPart(PackageContainer package, string name)
            : base(package, name)
        {
        }

        #endregion // Constructor

        /// <summary>
        /// The Office Open XML relationship type URI that marks a part as a glossary document.
        /// </summary>
        public override string RelationshipType
        {
            get { return "http://schemas.openxmlformats.org/officeDocument/2006/relationships/glossaryDocument"; }
        }

        public override string DocumentKind
        {
            // The same short kind label is returned for every instance.
            get { return "glossary"; }
        }
    }
}

/*
 * Represents a glossary document part in a package by supplying the relationship type URI and
 * folder name that the RelationshipPart base class exposes.
 */
namespace Office.Binary.Packaging.Styles2
{
    internal class GlossaryDocumentPart : RelationshipPart
    {
        public GlossaryDocumentPart(Package package, string partName)
            : base(package, partName)
        {
        }

        /// <summary>
        /// The URI is the standard Open XML relationship type for glossary documents.
        /// </summary>
        public override string RelationshipType => "http://schemas.openxmlformats.org/officeDocument/2006/relationships/glossaryDocument";

        public override string FolderName => "glossary";
    }
}

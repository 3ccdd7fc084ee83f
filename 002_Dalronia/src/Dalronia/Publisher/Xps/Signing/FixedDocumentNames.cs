/*
 * Adds the element and attribute names of a fixed-document package to the markup names it
 * inherits. The additions cover the document sequence, documents, pages, relationships, content
 * types and link targets, so one class reaches both sets.
 */
using Dalronia.Publisher.Rendering.Xaml;

namespace Dalronia.Publisher.Xps.Signing
{
    using MarkupNames = Dalronia.Publisher.Rendering.Xaml.MarkupNames;

    public class FixedDocumentNames : MarkupNames
    {
        public const string FixedDocumentSequenceName = "FixedDocumentSequence";
        public const string DocumentReferenceName = "DocumentReference";
        public const string SourceName = "Source";

        public const string RelationshipsName = "Relationships";
        public const string RelationshipName = "Relationship";
        public const string TargetName = "Target";
        public const string IdName = "Id";
        /// <summary>
        /// ContentType is a different string from the inherited ContentTypeAttrName, which is
        /// lower-case contentType.
        /// </summary>
        public const string Type = "Type";
        public const string FixedDocumentName = "FixedDocument";
        public const string PageContentName = "PageContent";
        public const string FixedPageName = "FixedPage";

        public const string Types = "Types";
        public const string Default = "Default";
        public const string ExtensionName = "Extension";
        public const string ContentType = "ContentType";

        public const string FixedPageResourcesName = "FixedPage.Resources";

        public const string LinkTargetName = "LinkTarget";
        public const string PageContentLinkTargetsName = "PageContent.LinkTargets";
    }
}

/*
 * Extends the markup names with the XPS packaging names: the fixed document sequence, the document
 * and page-content structure, relationship parts and the content-types part. Because it derives
 * from XpsMarkupNames, both sets can be reached through this one class name.
 */
using Dalronia.Publisher.Xps.Markup;
using System;

namespace Dalronia.Publisher.Xps.Packaging
{
	internal class XpsPackageNames : XpsMarkupNames
	{
		public const string FixedDocumentSequenceElement = "FixedDocumentSequence";

		public const string DocumentReferenceElement = "DocumentReference";

		public const string SourceAttribute = "Source";

		/// <summary>
		/// Relationships, Relationship, Target, Id and Type are the names used in Open Packaging
		/// Conventions relationship parts.
		/// </summary>
		public const string RelationshipsElement = "Relationships";

		public const string RelationshipElement = "Relationship";

		public const string TargetAttribute = "Target";

		public const string IdAttribute = "Id";

		public const string Type = "Type";

		public const string FixedDocumentElement = "FixedDocument";

		public const string PageContentElement = "PageContent";

		public const string FixedPageElement = "FixedPage";

		/// <summary>
		/// Types, Default, Extension and ContentType make up the package's content-types part.
		/// </summary>
		public const string Types = "Types";

		public const string Default = "Default";

		public const string ExtensionAttribute = "Extension";

		public const string ContentType = "ContentType";

		public const string FixedPageResourcesKey = "FixedPage.Resources";

		public const string LinkTargetElement = "LinkTarget";

		public const string PageContentLinkTargetsKey = "PageContent.LinkTargets";
	}
}

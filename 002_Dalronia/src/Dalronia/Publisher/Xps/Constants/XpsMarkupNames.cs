/*
 * Collects the element and attribute names of the XPS package markup: the fixed document sequence
 * and its document references, fixed documents, pages and their resources and link targets,
 * package relationships, and content type entries. It extends XamlNames, so the XAML names can be
 * reached through this same type.
 */
namespace Dalronia.Publisher.Xps.Constants
{
	using System;
	using System.Drawing.Imaging;
	using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
	using Dalronia.Fonts;
	using Dalronia.XML2PDF;
	using Dalronia.Text;
	using Dalronia.Drawing.Graphics;
	using Dalronia.Drawing.Text;
	using Dalronia.Publisher.Integration;
	using Dalronia.Publisher.Configuration;
	using Dalronia.Publisher.Rendering.Graphics;
	using Dalronia.Publisher.Rendering.Xaml;

	internal class XpsMarkupNames : XamlNames
	{
		public const string FixedDocumentSequenceTag = "FixedDocumentSequence";
		public const string DocumentReferenceTag = "DocumentReference";
		public const string SourceAttribute = "Source";

		/// <summary>
		/// Names used in package relationship parts: each Relationship carries a Target, an Id and
		/// a Type.
		/// </summary>
		public const string RelationshipsTag = "Relationships";
		public const string RelationshipTag = "Relationship";
		public const string TargetAttribute  = "Target";
		public const string IdAttribute = "Id";
		public const string Type = "Type";

		public const string FixedDocumentTag 
								= "FixedDocument";
		public const string PageContentTag 
								= "PageContent";
		public const string FixedPageTag
								= "FixedPage";

		/// <summary>
		/// Names used in the content types part: a Types root holding Default entries that pair an
		/// Extension with a ContentType.
		/// </summary>
		public const string Types 
							= "Types";
		public const string Default
							= "Default";
		public const string ExtensionAttribute 
							= "Extension";
		public const string ContentType
							= "ContentType";

		public const string FixedPageResourcesTag 
							= "FixedPage.Resources";

		/// <summary>
		/// Names used for the link targets declared under a page's PageContent entry.
		/// </summary>
		public const string LinkTargetTag
							= "LinkTarget";
		public const string PageContentLinkTargetsTag
							= "PageContent.LinkTargets";
	}
}

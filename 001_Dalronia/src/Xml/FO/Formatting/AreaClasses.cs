/*
 * Declares a fixed set of named area classes in one shared registry, each registered with a name,
 * a previously declared class and either Temp or null, so together they form a tree rooted at
 * AnyArea with layout, block and inline branches. The fields are static and readonly; the registry
 * can also be looked up by name through Registry, which debug filters use to resolve area-name
 * attributes.
 */
using AreaRegistry = Dalronia.Xml.NameTable;
using Area = Dalronia.Xml.PropertyName;
using System;

namespace Dalronia.Xml.FO.Formatting {
	internal sealed class AreaClasses {
		/// <summary>
		/// Declared first because static field initializers run in textual order; every line below
		/// indexes this registry, and moving it down would leave it null when they run.
		/// </summary>
		private static AreaRegistry registry = new AreaRegistry();
		/// <summary>
		/// Registered through the one-argument indexer and kept private; it is only passed as the
		/// third argument of other entries.
		/// </summary>
		private static readonly Area Temp = registry["tmp"];
		/// <summary>
		/// Root of the tree: it passes null for both the second and third arguments.
		/// </summary>
		public static readonly Area AnyArea = registry["any", null, null];
		/// <summary>
		/// Each entry may only refer to classes declared above it, since a reference to a later
		/// field would read null during initialization. The indentation groups the layout, block
		/// and inline branches.
		/// </summary>
		public static readonly Area LayoutArea = registry["layout-area", AnyArea, Temp];
			public static readonly Area Page = registry["page", LayoutArea, Temp];
			/// <summary>
			/// Several entries, such as this viewport, pass null instead of Temp as the third
			/// argument.
			/// </summary>
			public static readonly Area PageViewport = registry["page-viewport", Page, null];
			public static readonly Area PageReference = registry["page-reference", LayoutArea, Temp];
			public static readonly Area Region = registry["region", LayoutArea, Temp];
			public static readonly Area RegionViewport = registry["region-viewport", Region, null];
			public static readonly Area SideRegion = registry["side-region", RegionViewport, Temp];
			public static readonly Area SideRegionViewport = registry["side-region-viewport", SideRegion, null];
			public static readonly Area RegionBody = registry["region-body", RegionViewport, Temp];
			public static readonly Area RegionBodyViewport = registry["region-body-viewport", RegionViewport, null];
			public static readonly Area RegionReference = registry["region-reference", LayoutArea, Temp];
			public static readonly Area SideRegionReference = registry["side-region-reference", RegionReference, null];
			public static readonly Area RegionBodyReference = registry["region-body-reference", RegionReference, null];
			public static readonly Area SeparatorRegion = registry["separator-region", RegionReference, Temp];
			public static readonly Area BeforeFloatSeparator = registry["before-float-separator", RegionReference, Temp];
			public static readonly Area FootnoteSeparator = registry["footnote-separator", RegionReference, Temp];
			public static readonly Area BeforeFloatReference = registry["before-float-reference", LayoutArea, Temp];
			public static readonly Area MainReference = registry["main-reference", LayoutArea, Temp];
			public static readonly Area FootnoteReference = registry["footnote-reference", LayoutArea, Temp];
			public static readonly Area Span = registry["span", LayoutArea, Temp];
			public static readonly Area SpanReference = registry["span-reference", Span, null];
			public static readonly Area NormalFlow = registry["normal-flow", LayoutArea, Temp];
			public static readonly Area NormalFlowReference = registry["normal-flow-reference", NormalFlow, null];
		public static readonly Area BlockArea = registry["block-area", AnyArea, Temp];
			public static readonly Area Block = registry["block", BlockArea, Temp];
			public static readonly Area BlockContainer = registry["block-container", BlockArea, Temp];
			public static readonly Area BlockContainerViewport = registry["block-container-viewport", BlockContainer, null];
			/// <summary>
			/// Registered directly under AnyArea rather than under BlockContainer;
			/// InlineContainerReference does the same.
			/// </summary>
			public static readonly Area BlockContainerReference = registry["block-container-reference", AnyArea, Temp];
			public static readonly Area List = registry["list", BlockArea, Temp];
			public static readonly Area ListBlock = registry["list-block", List, null];
			public static readonly Area ListItem = registry["list-item", BlockArea, Temp];
			public static readonly Area TableAndCaption = registry["table-and-caption", BlockArea, Temp];
			public static readonly Area TableCaption = registry["table-caption", BlockArea, Temp];
			public static readonly Area Table = registry["table", BlockArea, Temp];
			public static readonly Area TableCell = registry["table-cell", BlockArea, Temp];
			public static readonly Area TableCellIe = registry["table-cell-ie", BlockArea, Temp];
			public static readonly Area FootnoteBody = registry["footnote-body", BlockArea, Temp];
			public static readonly Area Float = registry["float", BlockArea, Temp];
			public static readonly Area SideFloat = registry["side-float", Float, Temp];
			public static readonly Area BeforeFloat = registry["before-float", Float, Temp];
			public static readonly Area Line = registry["line", BlockArea, Temp];
		public static readonly Area InlineArea = registry["inline-area", AnyArea, Temp];
			public static readonly Area Character = registry["character", InlineArea, Temp];
			public static readonly Area Image = registry["image", InlineArea, Temp];
			public static readonly Area Inline = registry["inline", InlineArea, Temp];
			public static readonly Area InlineContainer = registry["inline-container", InlineArea, Temp];
			public static readonly Area InlineContainerViewport = registry["inline-container-viewport", InlineContainer, null];
			public static readonly Area InlineContainerReference = registry["inline-container-reference", AnyArea, Temp];
			public static readonly Area Footnote = registry["footnote", Inline, Temp];
			public static readonly Area Leader = registry["leader", InlineArea, Temp];
		/// <summary>
		/// Also a child of InlineArea, though written at the outer indentation.
		/// </summary>
		public static readonly Area Text = registry["text", InlineArea, Temp];
		/// <summary>
		/// Private constructor: the class only serves its static members.
		/// </summary>
		private AreaClasses() {}
		/// <summary>
		/// Exposes the shared registry for lookups by name, as done for the area-name filter
		/// attribute.
		/// </summary>
		public static AreaRegistry Registry { get { return registry; } }
	}
}

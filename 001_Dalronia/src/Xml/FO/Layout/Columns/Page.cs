/*
 * Builds the page-level area tree for formatted output. A Page owns one NamedRegionSet, which keys
 * Region objects by name, and each Region creates its column area the first time it formats
 * content. Page counts names registered through RegisterName, and while any remain, TryLayout and
 * ApplyChange refuse non-final passes. Completion runs top-down: Page.Complete adds any regions
 * the page layout lists that the set lacks (on non-final passes only), the set completes every
 * region, and each region completes its column area. Rendering goes through Process or RenderPage,
 * which pass the graphics state from the constructor's BeginPage back to EndPage and record a
 * PageVisit.
 */
using PageParameter = Dalronia.Drawing.Document.Faces.PageParameter;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Dalronia.Core;
	using Dalronia.Xml.FO.Borders;
	using Dalronia.Xml.FO.Core.PageMasters;
	using Dalronia.Xml.FO.Formatting;
	using Dalronia.Xml.FO.Formatting.Elements;
	using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
	using Dalronia.Xml.FO.Flow.Iterators;
	using Dalronia.Drawing;
	using Dalronia.Drawing.Document;
	using Dalronia.Drawing.Document.Faces;
	using Dalronia.Drawing.Fonts;
	using Dalronia.Drawing.Document.Content;

	/// <summary>
	/// Root of the area tree for one output page; it has no parent, and its only child is the
	/// region set built in the constructor.
	/// </summary>
	internal class Page : AlignmentContext, IDocumentView
	{
		private PageLayout pageLayout;
		private int index;
		private FoElement element;
		private FlowBox extent;
		/// <summary>
		/// These back the public CanBreak and CanStretch: CanBreak reads and writes keepTogether,
		/// CanStretch reads and writes keepWithNext, and child regions forward to these values.
		/// </summary>
		private bool keepTogether, keepWithNext;
		private BlockProperties properties;
		/// <summary>
		/// Holds only the region set added in the constructor; it is what AlignmentContext.Children
		/// returns.
		/// </summary>
		private ArrayList children;
		private AlignmentContext regionSet;
		/// <summary>
		/// Maps a parameter name to how many RegisterName calls for it are still unmatched; any
		/// entry here makes TryLayout and ApplyChange decline a non-final pass.
		/// </summary>
		private Hashtable nameCounts = new Hashtable();
		private string name;
		/// <summary>
		/// Value returned by BeginPage in the constructor; Process and RenderPage pass it to
		/// EndPage, and RenderPage also passes it to ResumePage first.
		/// </summary>
		private object graphicsState;
		/// <summary>
		/// Negated start and cross-start of the page extent, returned as RelativeOffset.
		/// </summary>
		private Offset origin;
		private AffineMatrix layout;
		private Page2 ownerPage;
		private Rectangle2 pageBounds;
		private IVisibilityRule visibility;
		private OutlineLevel style;
		private ArrayList elements = new ArrayList();
		/// <summary>
		/// Gets one PageVisit for each Process or RenderPage call made while the output has a
		/// current document.
		/// </summary>
		private ArrayList visits = new ArrayList();

		/// <summary>
		/// Opens the output page straight away and keeps the returned state, bounds, owning page,
		/// context matrix, style and canvas from the renderer's output for later rendering and for
		/// the IDocumentView members.
		/// </summary>
		public Page (FlowBox pageExtent, FlowBox regionExtent, FoElement pageElement, FoDocumentRenderer renderer, PageLayout layoutMaster)
		{
			element = pageElement;
			extent = pageExtent;
			properties = new BlockProperties (this, renderer);
			regionSet = new NamedRegionSet (this, regionExtent, renderer);
			children = new ArrayList ();
			children.Add (regionSet);
			index = renderer.AbsolutePageNumber;
			pageLayout = layoutMaster;
			name = renderer.PageNumberString;
			graphicsState = renderer.renderer.Output.BeginPage (pageExtent.GetBoundsAt (new Point2D (0, 0)));
			pageBounds = renderer.renderer.Output.Bounds;
			ownerPage = renderer.renderer.Output.CurrentDocument.Parent;
			layout = renderer.renderer.Output.Context;
			// The layout matrix starts from the output's context and is multiplied by a matrix
			// built from the page extent's rectangle at (0, 0) and the output bounds.
			layout.Multiply (AffineMatrix.FromRectangles (pageExtent.GetBoundsAt (new Point2D (0, 0)), pageBounds));
			style = renderer.renderer.Output.PageStyle;
			visibility = renderer.renderer.Output.Canvas;
			// For example, an extent with Start 20 and CrossStart 30 gives an offset holding -20
			// and -30.
			origin = new Offset (-extent.Start, -extent.CrossStart);
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

		/// <summary>
		/// Removes the whole entry rather than decrementing it, so a name registered three times
		/// stops blocking layout after a single Changed event.
		/// </summary>
		private void OnNameChanged (PageParameter item)
		{
			if (nameCounts.ContainsKey (item.Name))
			{
				nameCounts.Remove (item.Name);
			}
		}

		/// <summary>
		/// The Changed handler is attached only when a name is first seen; for two items with the
		/// same name, the second call just raises the count to 2 and its item gets no handler.
		/// </summary>
		public void RegisterName (PageParameter item)
		{
			if (!nameCounts.ContainsKey (item.Name))
			{
				nameCounts[item.Name] = 1;
				item.Changed += OnNameChanged;
			}
			else
			{
				nameCounts[item.Name] = (int) nameCounts[item.Name] + 1;
			}
		}

		/// <summary>
		/// Names that are not tracked are ignored; a count of 2 drops to 1 and stays, while a count
		/// of 1 removes the entry.
		/// </summary>
		public void UnregisterName (PageParameter item)
		{
			if (nameCounts.ContainsKey (item.Name))
			{
				int count = (int) nameCounts[item.Name] - 1;
				if (count > 0)
				{
					nameCounts[item.Name] = count;
				}
				else
				{
					nameCounts.Remove (item.Name);
				}
			}
		}

		public AlignmentContext RegionSet
		{
			get
			{
				return regionSet;
			}
		}

		public FlowBox Extent
		{
			get
			{
				return extent;
			}
		}

		#region AlignmentContext Members

		/// <summary>
		/// The page is the tree root, so the getter always returns null and the setter discards its
		/// value.
		/// </summary>
		AlignmentContext AlignmentContext.Parent
		{
			get
			{
				return null;
			}
			set
			{}
		}

		IAreaBehavior AlignmentContext.Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		AreaKind AlignmentContext.Display
		{
			get
			{
				return AreaClasses.PageViewport;
			}
		}

		Orientation AlignmentContext.BlockProgression
		{
			get
			{
				return extent.WritingMode;
			}
		}

		bool AlignmentContext.IsFloating
		{
			get
			{
				return false;
			}
		}

		bool AlignmentContext.IsRelative
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.IsPositioned
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Getter and setter share keepTogether; NamedRegionSet and Region forward their CanBreak
		/// to their parent.
		/// </summary>
		public bool CanBreak
		{
			get
			{
				return keepTogether;
			}
			set
			{
				keepTogether = value;
			}
		}


		/// <summary>
		/// Getter and setter share keepWithNext; child contexts forward CanStretch to their parent.
		/// </summary>
		public bool CanStretch
		{
			get
			{
				return keepWithNext;
			}
			set
			{
				keepWithNext = value;
			}
		}

		BoxEdges AlignmentContext.Edges
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The content area, flow range and clip range of a page are all its unchanged extent.
		/// </summary>
		FlowBox AlignmentContext.ContentArea
		{
			get
			{
				return extent;
			}
		}

		FlowBox AlignmentContext.FlowRange
		{
			get
			{
				return extent;
			}
		}

		FoElement AlignmentContext.Element
		{
			get
			{
				return element;
			}
		}

		FlowBox AlignmentContext.ClipRange
		{
			get
			{
				return extent;
			}
		}

		BlockProperties AlignmentContext.Properties
		{
			get
			{
				return properties;
			}
		}

		/// <summary>
		/// A page does not take part in cursor-driven formatting: calling this through the
		/// interface throws, as do Format and Width.
		/// </summary>
		ContentCursor AlignmentContext.CreateCursor (LayoutState state, ContentCursor cursor)
		{
			throw new Exception ("Invalid call");
		}

		BreakFlag AlignmentContext.Format (LayoutState state, ContentCursor cursor)
		{
			throw new Exception ("Invalid call");
		}

		public bool TryLayout (FoDocumentRenderer renderer, bool isFinal)
		{
			// Outstanding names block every non-final pass so a later pass can retry once the
			// names resolve; the final pass lays out regardless.
			if (nameCounts.Count > 0)
			{
				if (!isFinal)
				{
					return false;
				}
			}

			// The state is built from the renderer passed in; ApplyChange builds the same kind of
			// state from properties.Context instead.
			LayoutState state = new LayoutState (renderer);

			state.Leading = extent.Clone ();
			state.Trailing = extent.Clone ();
			// All three run bounds start at negative infinity.
			state.Run = new FloatBounds (float.NegativeInfinity,
				float.NegativeInfinity, float.NegativeInfinity);
			// Returns whatever Complete returns, so a true result needs every region to complete
			// successfully.
			return ((AlignmentContext) this).Complete (state, isFinal);
		}

		bool AlignmentContext.Complete (LayoutState state, bool isFinal)
		{
			// Missing regions are added only on non-final passes; a final pass completes only the
			// regions already present.
			if ((!isFinal) && (pageLayout != null && regionSet != null))
			{
				ICollection regionNames = pageLayout.RegionNames;
				IDictionary existing = new Hashtable ();

				if (regionNames != null)
				{
					// Records which region names the set already holds, keyed by the region's
					// AreaKind name, so each listed region is created at most once across passes.
					foreach (Region region in regionSet.Children)
					{
						existing[region.Name] = true;
					}

					foreach (AreaKind regionName in regionNames)
					{
						// AddRegion keys the set by Name.Name through Hashtable.Add, which throws
						// on a duplicate key.
						if (!existing.Contains (regionName))
						{
							RegionPlacement placement = pageLayout.GetRegion (regionName);
							(regionSet as NamedRegionSet).AddRegion (new Region (regionSet, placement.Area, placement.Source, properties.Context, placement.Name));
						}
					}
				}
			}

			// Completion of the page is decided entirely by the region set.
			return regionSet.Complete (state, isFinal);
		}

		bool AlignmentContext.Width (LayoutState state, ContentCursor cursor, bool strict)
		{
			throw new Exception ("Invalid call");
		}

		/// <summary>
		/// Builds a new Placement on every read, arranged over the full page extent.
		/// </summary>
		Placement AlignmentContext.Placement
		{
			get
			{
				Placement result = Placement.CreateEmpty ();
				result.Arrange (extent, this);
				return result;
			}
		}

		/// <summary>
		/// Renders the page while the output has a current document, then ends the page with the
		/// state from the constructor; EndPage runs even when there is no current document.
		/// </summary>
		public void Process (AreaRenderer renderer, Point2D offset)
		{
			if (renderer.Output.CurrentDocument != null)
			{
				renderer.Output.Layout = this;

				renderer.Output.CurrentPage.PushState (this);

				// The visit is captured before Render runs, so it records the transform, level and
				// state snapshot from before this page's content is drawn.
				PageVisit visit = new PageVisit (
					renderer.Output.CurrentDocument.Parent,
					renderer.Output.CurrentDocument.State.Transform,
					renderer.Output.CurrentDocument.Level,
					renderer.Output.CurrentPage.StateSnapshot);
				renderer.Render(this, offset);

				visits.Add (visit);
				// Only the first visit to a PageBase with no label is added to its entries, and
				// that page takes this page's name as its label; later visits are kept only in
				// visits.
				PageBase page = renderer.Output.CurrentDocument.Parent as PageBase;
				if (page != null)
				{
					if (page.Label == null)
					{
						page.Entries.Add (visit);
						page.Label = name;
					}
				}

				renderer.Output.CurrentPage.PopState (this);
			}

			renderer.Output.EndPage (graphicsState);
		}

		/// <summary>
		/// Same steps as Process, except that the page stored in graphicsState is resumed first;
		/// ApplyChange uses this to redraw a page after it has been laid out again.
		/// </summary>
		public void RenderPage (AreaRenderer renderer, Point2D offset)
		{
			renderer.Output.ResumePage (graphicsState);

			if (renderer.Output.CurrentDocument != null)
			{
				renderer.Output.Layout = this;

				renderer.Output.CurrentPage.PushState (this);

				PageVisit visit = new PageVisit (
					renderer.Output.CurrentDocument.Parent,
					renderer.Output.CurrentDocument.State.Transform,
					renderer.Output.CurrentDocument.Level,
					renderer.Output.CurrentPage.StateSnapshot);
				renderer.Render(this, offset);

				visits.Add (visit);
				PageBase page = renderer.Output.CurrentDocument.Parent as PageBase;
				if (page != null)
				{
					if (page.Label == null)
					{
						page.Entries.Add (visit);
						page.Label = name;
					}
				}

				renderer.Output.CurrentPage.PopState (this);
			}

			renderer.Output.EndPage (graphicsState);
		}

		void AlignmentContext.PaintBackground (BackgroundPainter painter, Point2D offset)
		{}

		void AlignmentContext.DrawCellBorder (BorderRenderer painter, Point2D offset)
		{}

		ICollection AlignmentContext.Children
		{
			get
			{
				return children;
			}
		}

		/// <summary>
		/// Computed from the page element, using the default font size from the configuration's
		/// font settings.
		/// </summary>
		double AlignmentContext.FontSize
		{
			get
			{
				return element.ComputeFontSize (properties.Configuration.Fonts.FontSize);
			}
		}

		IFont AlignmentContext.Font
		{
			get
			{
				return element.Font2;
			}
		}

		int AlignmentContext.ChildCount
		{
			get
			{
				return 0;
			}
		}

		Offset AlignmentContext.RelativeOffset
		{
			get
			{
				return origin;
			}
		}

		FlowBox AlignmentContext.ToOuter (FlowBox box)
		{
			return box;
		}

		FlowBox AlignmentContext.ToInner (FlowBox box)
		{
			return box;
		}

		#endregion

		#region IDocumentView Members

		public IDocumentNode Node
		{
			get
			{
				return properties.Context;
			}
		}

		public Page2 Renderer
		{
			get
			{
				return ownerPage;
			}
		}

		public Rectangle2 Bounds
		{
			get
			{
				return extent.GetBoundsAt (new Point2D (0, 0));
			}
		}

		public IList Elements
		{
			get
			{
				return elements;
			}
		}

		public AffineMatrix Layout
		{
			get
			{
				return layout;
			}
		}

		public OutlineLevel Style
		{
			get
			{
				return style;
			}
		}

		public IVisibilityRule Visibility
		{
			get
			{
				return visibility;
			}
		}

		/// <summary>
		/// Pages stack by absolute number: page 1 gives 0 and page 3 gives 2.
		/// </summary>
		public int ZOrder
		{
			get
			{
				return index - 1;
			}
		}

		/// <summary>
		/// Lays out and redraws the page only on a final pass or when no names are outstanding; the
		/// result of Complete is ignored, so true means the page was rendered, not that layout
		/// succeeded.
		/// </summary>
		public bool ApplyChange (bool isFinal)
		{
			if (isFinal || (nameCounts.Count == 0))
			{
				LayoutState state = new LayoutState (properties.Context);

				state.Leading = extent.Clone ();
				state.Trailing = extent.Clone ();
				state.Run = new FloatBounds (float.NegativeInfinity,
					float.NegativeInfinity, float.NegativeInfinity);
				((AlignmentContext) this).Complete (state, isFinal);

				// The context's current page is set before RenderPage, so the rendering that
				// follows has it set to this page.
				properties.Context.currentPage = this;

				RenderPage (properties.Context.renderer, new Point2D (0, 0));

				return true;
			}

			return false;
		}

		#endregion
	}

	/// <summary>
	/// Holds the regions of one page keyed by name and completes them as a group; it takes its
	/// breaking and font behaviour from the owning page.
	/// </summary>
	internal class NamedRegionSet : AlignmentContext
	{
		private AlignmentContext parent;
		private FlowBox extent;
		private BlockProperties properties;
		/// <summary>
		/// Keyed by the string from each region's Name.Name; its Values are what Children returns
		/// and what Complete iterates.
		/// </summary>
		internal IDictionary regions;

		public NamedRegionSet (
			Page owner,
			FlowBox regionExtent,
			FoDocumentRenderer renderer)
		{
			parent = owner;
			extent = regionExtent;
			regions = new Hashtable ();
			properties = new BlockProperties (this, renderer);
		}

		public IDictionary GetRegions ()
		{
			return regions;
		}

		/// <summary>
		/// Hashtable.Add throws if a region with the same name is already present.
		/// </summary>
		public void AddRegion (Region region)
		{
			regions.Add (region.Name.Name, region);
		}

		#region AlignmentContext Members

		AlignmentContext AlignmentContext.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		IAreaBehavior AlignmentContext.Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		AreaKind AlignmentContext.Display
		{
			get
			{
				return AreaClasses.PageReference;
			}
		}

		Orientation AlignmentContext.BlockProgression
		{
			get
			{
				return extent.WritingMode;
			}
		}

		bool AlignmentContext.IsFloating
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.IsRelative
		{
			get
			{
				return false;
			}
		}

		bool AlignmentContext.IsPositioned
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Forwards to the parent; for a Page this is its keepTogether flag.
		/// </summary>
		bool AlignmentContext.CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
		}

		bool AlignmentContext.CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
		}

		BoxEdges AlignmentContext.Edges
		{
			get
			{
				return null;
			}
		}

		FlowBox AlignmentContext.ContentArea
		{
			get
			{
				return extent;
			}
		}

		FlowBox AlignmentContext.FlowRange
		{
			get
			{
				return extent;
			}
		}

		FoElement AlignmentContext.Element
		{
			get
			{
				return parent.Element;
			}
		}

		/// <summary>
		/// The set reports no clip range, unlike Page, which clips to its extent.
		/// </summary>
		FlowBox AlignmentContext.ClipRange
		{
			get
			{
				return null;
			}
		}

		BlockProperties AlignmentContext.Properties
		{
			get
			{
				return properties;
			}
		}

		ContentCursor AlignmentContext.CreateCursor (LayoutState state, ContentCursor cursor)
		{
			throw new Exception ("Invalid call");
		}

		BreakFlag AlignmentContext.Format (LayoutState state, ContentCursor cursor)
		{
			throw new Exception ("Invalid call");
		}

		Placement AlignmentContext.Placement
		{
			get
			{
				Placement result = Placement.CreateEmpty ();
				result.Arrange (extent, this);
				return result;
			}
		}

		/// <summary>
		/// Every region is completed even after one fails, so that each one gets its pass; the
		/// Hashtable gives no fixed order among regions.
		/// </summary>
		bool AlignmentContext.Complete (LayoutState state, bool isFinal)
		{
			bool success = true;

			foreach (AlignmentContext region in regions.Values)
			{
				if (!region.Complete (state, isFinal))
				{
					success = false;
				}
			}

			return success;
		}

		bool AlignmentContext.Width (LayoutState state, ContentCursor cursor, bool strict)
		{
			throw new Exception ("Invalid call");
		}

		void AlignmentContext.Process (AreaRenderer renderer, Point2D offset)
		{
			renderer.Render(this, offset);
		}

		void AlignmentContext.PaintBackground (BackgroundPainter painter, Point2D offset)
		{}

		void AlignmentContext.DrawCellBorder (BorderRenderer painter, Point2D offset)
		{}

		ICollection AlignmentContext.Children
		{
			get
			{
				return regions.Values;
			}
		}

		double AlignmentContext.FontSize
		{
			get
			{
				return parent.FontSize;
			}
		}

		IFont AlignmentContext.Font
		{
			get
			{
				return parent.Font;
			}
		}

		int AlignmentContext.ChildCount
		{
			get
			{
				return 0;
			}
		}

		Offset AlignmentContext.RelativeOffset
		{
			get
			{
				// Returns null, whereas Page returns its negated extent origin.
				return null;
			}
		}

		FlowBox AlignmentContext.ToOuter (FlowBox box)
		{
			return box;
		}

		FlowBox AlignmentContext.ToInner (FlowBox box)
		{
			return box;
		}

		#endregion
	}

	/// <summary>
	/// One named region of a page: from its border, padding and spacing it works out an inset
	/// content area, and on first use it creates the column area that formats its content.
	/// </summary>
	internal class Region : AlignmentContext
	{
		private AreaKind name;
		private AlignmentContext parent;
		private FoElement element;
		private FlowBox extent;
		private Orientation writingMode;
		private BoxEdges borders;
		private Placement placement;
		private BlockProperties properties;
		private ArrayList children;
		private bool isLaidOut;
		/// <summary>
		/// Created on the first call to the public Format; a body region gets a BalancedColumnArea,
		/// any other region a plain ColumnArea.
		/// </summary>
		private ColumnArea layout;

		/// <summary>
		/// The region's writing mode is copied from the owner, so the owner must already report its
		/// block progression when this runs.
		/// </summary>
		public Region (
			AlignmentContext owner,
			FlowBox regionExtent,
			FoElement regionElement,
			FoDocumentRenderer renderer,
			AreaKind regionName)
		{
			parent = owner;
			properties = new BlockProperties (this, renderer);
			extent = regionExtent;
			writingMode = parent.BlockProgression;
			element = regionElement;
			borders = new BoxEdges (writingMode, regionElement);
			placement = Placement.Create (this, (FoElement) null);
			children = new ArrayList ();
			name = regionName;

			// Works on a clone so that the stored extent stays the full region extent.
			FlowBox area = extent.Clone ();

			// The first Arrange resolves the lengths and spacing that the insets below are taken
			// from.
			placement.Arrange (area, this);
			BoxSpacing lengths = placement.ResolvedLengths;
			SideSet spacing = placement.ResolvedSpacing;
			Dimension.DimensionType startType = borders.Start.Type;
			// An Indent start edge subtracts only its indent length; otherwise space minimum,
			// length and spacing width are added up, so 2, 1 and 3 move a Start of 10 to 4.
			if (startType == Dimension.DimensionType.Indent)
			{
				area.Start -= borders.Start.Length;
			}
			else
			{
				area.Start -= borders.Start.Space.Minimum +
					lengths.Start.Length + spacing.Start.Width;
			}
			Dimension.DimensionType endType = borders.End.Type;
			if (endType == Dimension.DimensionType.Indent)
			{
				area.End -= borders.End.Length;
			}
			else
			{
				area.End -= borders.End.Space.Minimum +
					lengths.End.Length + spacing.End.Width;
			}

			// Before and after are always inset by space minimum, length and spacing width, with
			// no Indent case.
			area.CrossStart -= borders.BeforeEdge.Space.Minimum +
				lengths.Before.Length + spacing.BlockBefore.Width;
			area.CrossEnd -= borders.AfterEdge.Space.Minimum +
				lengths.After.Length + spacing.BlockAfter.Width;

			// The second Arrange fixes the placement on the inset area, which then gives
			// ContentArea, FlowRange and ClipRange.
			placement.Arrange (area, this);
		}

		public FoElement Element
		{
			get
			{
				return element;
			}
		}

		public bool IsLaidOut
		{
			get
			{
				return isLaidOut;
			}
			set
			{
				isLaidOut = value;
			}
		}

		public ColumnArea Layout
		{
			get
			{
				return layout;
			}
		}

		public FlowBox Extent
		{
			get
			{
				return extent;
			}
		}

		public AreaKind Name
		{
			get
			{
				return name;
			}
		}

		#region AlignmentContext Members

		AlignmentContext AlignmentContext.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
			}
		}

		IAreaBehavior AlignmentContext.Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		AreaKind AlignmentContext.Display
		{
			get
			{
				return AreaClasses.RegionViewport;
			}
		}

		Orientation AlignmentContext.BlockProgression
		{
			get
			{
				return writingMode;
			}
		}

		bool AlignmentContext.IsFloating
		{
			get
			{
				return false;
			}
		}

		bool AlignmentContext.IsRelative
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.IsPositioned
		{
			get
			{
				return true;
			}
		}

		bool AlignmentContext.CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
		}

		bool AlignmentContext.CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
		}

		BoxEdges AlignmentContext.Edges
		{
			get
			{
				return borders;
			}
		}

		FlowBox AlignmentContext.ContentArea
		{
			get
			{
				return placement.FinalArea;
			}
		}

		FlowBox AlignmentContext.FlowRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		/// <summary>
		/// Through the interface this reports the parent's element, while the public Element
		/// property returns the region's own element.
		/// </summary>
		FoElement AlignmentContext.Element
		{
			get
			{
				return parent.Element;
			}
		}

		FlowBox AlignmentContext.ClipRange
		{
			get
			{
				return placement.PaddedArea;
			}
		}

		BlockProperties AlignmentContext.Properties
		{
			get
			{
				return properties;
			}
		}

		ContentCursor AlignmentContext.CreateCursor (LayoutState state, ContentCursor cursor)
		{
			throw new Exception ("Invalid call");
		}

		/// <summary>
		/// Through the interface, formatting does nothing and returns null; the public Format with
		/// a ref cursor does the real work.
		/// </summary>
		BreakFlag AlignmentContext.Format (LayoutState state, ContentCursor cursor)
		{
			return null;
		}

		Placement AlignmentContext.Placement
		{
			get
			{
				return placement;
			}
		}

		/// <summary>
		/// Creates the column area on the first call and hands formatting to it.
		/// </summary>
		public BreakFlag Format (LayoutState state, ref ContentCursor cursor)
		{
			if (layout == null)
			{
				// On the first call the caller's state is replaced by a fresh one spanning the
				// placement's outer area; this parameter is not passed by ref, so the caller keeps
				// its own state.
				state = new LayoutState (properties.Context);
				state.Trailing = placement.OuterArea.Clone ();
				state.Leading = placement.OuterArea.Clone ();
				state.Run = new FloatBounds (float.NegativeInfinity,
					float.NegativeInfinity, float.NegativeInfinity);
				state.IsPending = false;
				state.Initial = state.Working = state.Final = new SpaceSpecifier ();
				state.Current = new SpaceSpecifier ();

				if (element.Name == ElementNames.RegionBodyElement)
				{
					layout = new BalancedColumnArea (this, properties.Context, element);
				}
				else
				{
					layout = new ColumnArea (this, properties.Context, element);
				}
				// Adding the column area to children is what lets Complete reach it.
				children.Add (layout);
			}

			return layout.Format (state, cursor);
		}

		/// <summary>
		/// Completes every child, continuing after a failure; before the first Format, children is
		/// empty and this returns true.
		/// </summary>
		bool AlignmentContext.Complete (LayoutState state, bool isFinal)
		{
			bool success = true;

			foreach (AlignmentContext child in children)
			{
				if (!child.Complete (state, isFinal))
				{
					success = false;
				}
			}

			return success;
		}

		bool AlignmentContext.Width (LayoutState state, ContentCursor cursor, bool strict)
		{
			throw new Exception ("Invalid call");
		}

		void AlignmentContext.Process (AreaRenderer renderer, Point2D offset)
		{
			renderer.Render(this, offset);
		}

		/// <summary>
		/// The background fills the border area of the placement, using the region's own element.
		/// </summary>
		void AlignmentContext.PaintBackground (BackgroundPainter painter, Point2D offset)
		{
			painter.PaintBackground (offset, placement.BorderArea, element);
		}

		/// <summary>
		/// Borders are drawn between the border area and the padded area using the placement's
		/// resolved lengths.
		/// </summary>
		void AlignmentContext.DrawCellBorder (BorderRenderer painter, Point2D offset)
		{
			painter.DrawCellBorder (offset, placement.BorderArea, placement.PaddedArea, placement.Lengths);
		}

		ICollection AlignmentContext.Children
		{
			get
			{
				return children;
			}
		}

		double AlignmentContext.FontSize
		{
			get
			{
				return parent.FontSize;
			}
		}

		IFont AlignmentContext.Font
		{
			get
			{
				return parent.Font;
			}
		}

		public int ChildCount
		{
			get
			{
				return 0;
			}
		}

		public Offset RelativeOffset
		{
			get
			{
				return null;
			}
		}

		FlowBox AlignmentContext.ToOuter (FlowBox box)
		{
			return box;
		}

		FlowBox AlignmentContext.ToInner (FlowBox box)
		{
			return box;
		}

		#endregion
	}
}

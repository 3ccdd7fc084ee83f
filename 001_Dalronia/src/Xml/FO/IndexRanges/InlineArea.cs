/*
 * Lays out and renders a cell-like area inside a table row: Display reports a table cell, Process
 * needs its parent to be a Row, and Complete reads spacing from the TableLayout three levels up.
 * Width narrows the incoming inline range by borders, spacing and lengths, arranges the offsets
 * and then walks the child cursors with a cloned state. Format records the floats added while this
 * area formats so that Complete can later hand them to LayoutHelper.DistributeHeight. Begin sets
 * segment, which Process positions around the computed center before rendering. Split moves
 * trailing children into a clone, and the clone takes over the retained flag.
 */
using BreakChain = Dalronia.Xml.FO.Flow.Iterators.BreakChain;
using FormatResult = Dalronia.Xml.FO.Flow.Iterators.BreakFlag;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
namespace Dalronia.Xml.FO.IndexRanges
{
    using AreaKind = Dalronia.Xml.PropertyName;
	using System;

	using Dalronia.Core;

	using Dalronia.Xml.FO.Formatting;
	using Dalronia.Xml.FO.Formatting.Elements;
	using Dalronia.Xml.FO.Borders;
	using Dalronia.Xml.FO.Attributes;
	using Dalronia.Xml.FO.Core.Formatting.Backgrounds;

	using Dalronia.Xml.FO.Core.PageMasters;

	using Dalronia.Xml.FO.Flow.Iterators;


	internal class InlineArea : FlowContainer
	{
		/// <summary>
		/// Relative offset exposed through RelativeOffset: the negated start and before edge set in
		/// Begin, repositioned around center in Process.
		/// </summary>
		private Offset segment;
		private BreakChain layoutContext;
		protected double stretch;
		protected bool fixedWidth;
		public TableLayout.TableGrid.GridCell Owner;
		protected Point2D center;
		private Dalronia.Xml.FO.Layout.Markers.ItemList floatItems;
		/// <summary>
		/// Starts true and holds the last result of Complete or CommitAndCheck, which XOR it with
		/// is_first to decide when heights are redistributed.
		/// </summary>
		private bool lastResult = true;

		protected InlineArea(FoElement el, 
			             FoDocumentRenderer ev, 
			             IArea parent) : base(el, ev, parent)
		{
			// Unlike the public constructor, this one reads the writing mode from the element's
			// own attribute and falls back to the parent's block progression.
			writingMode = WritingModeParser.Parse(element[XslFoSchema.WritingModeAttribute], parent.BlockProgression);
			borders = new BoxEdges(writingMode);
		}

		public InlineArea(IArea parent, FoElement new_el, FoDocumentRenderer new_ev) : base(parent, 
			                        new_el, new_ev)
		{
			// When no parent is set, RightUp is used as the writing mode.
			writingMode = (this.parent == null) ? Orientation.RightUp : this.parent.BlockProgression;
			borders = new BoxEdges(writingMode);
		}

		/// <summary>
		/// Left empty so that no placement is built here; offsets are supplied through
		/// CreateInnerArea instead.
		/// </summary>
		protected override void CreatePlacement() {}

		public static IArea Create(FoElement el, 
			                       IArea parent, 
			                       LayoutState fObj) 
		{
			return new InlineArea(parent, el, fObj.State);
		}

		protected override FlowContainer Clone()
		{
			// Goes through the protected constructor, so the clone re-parses its writing mode from
			// the element, whereas CloneWithParent inherits it from the new parent.
			InlineArea clone = new InlineArea(element, tracker.Context, parent);
			clone.IsFixedWidth = fixedWidth;
			clone.Stretch = stretch;
			clone.Owner = Owner;
			clone.segment = new Offset(segment);
			return clone;
		}

		public virtual InlineArea CloneWithParent(IArea parent)
		{
			InlineArea clone = new InlineArea(parent, element, tracker.Context);
			clone.IsFixedWidth = fixedWidth;
			clone.Stretch = stretch;
			clone.Owner = Owner;
			return clone;
		}

		public FlowBox InnerArea
		{
			get {return offsets.FinalArea;}
		}

		/// <summary>
		/// This area never accepts a break.
		/// </summary>
		protected override bool AcceptsBreak(BorderSpecification cond, Spacing range) 
		{
			return false;
		}
		public override bool Width(LayoutState area, ContentCursor parentIter, bool is_conref) 
		{
			ExpandableSpan maxRange = area.Trailing as ExpandableSpan;
			ExpandableSpan newRange = area.Leading as ExpandableSpan;
			double maximum;
			double minimum;
			
			// The is_conref path applies no maximum and only widens to the minimum; the other path
			// also caps the range when a maximum is defined.
			if (is_conref) {
				newRange = new ExpandableSpan(newRange, maxRange, borders.Start, borders.End);
				// Both edges are pulled in by spacing width plus length, e.g. Start 10 with
				// spacing 2 and length 3 becomes 5.
				newRange.Start -= offsets.Spacing.Start.Width + offsets.Lengths.Start.Length;
				newRange.End -= offsets.Spacing.End.Width + offsets.Lengths.End.Length;
				ExpandToMinimum (newRange);
			} else {
				maximum = tracker.InlineProgressionDimension.Maximum;
				if (Double.IsNaN(maximum))
					newRange = new ExpandableSpan(newRange, maxRange, borders.Start, borders.End);
				else
					newRange = new ExpandableSpan.LimitedSpan(newRange, maxRange,
					                                          borders.Start, borders.End, maximum);

				newRange.Start -= offsets.Spacing.Start.Width + offsets.Lengths.Start.Length;
				newRange.End -= offsets.Spacing.End.Width + offsets.Lengths.End.Length;
				minimum = tracker.InlineProgressionDimension.Minimum;
				// Widens a short range up to the minimum, e.g. extent 80 with minimum 100 expands
				// by 20.
				if (newRange.MainExtent < minimum)
					newRange.Expand(minimum - newRange.MainExtent);
			}

			// Arrange gets a clone rather than newRange itself, which is also handed to the
			// children through newArea.
			offsets.Arrange(newRange.Clone(), this);

			// Children receive a cloned state whose leading and trailing ranges are both the
			// narrowed range, instead of the caller's area.
			LayoutState newArea = area.Clone();
			newArea.Leading = newRange;
			newArea.Trailing = newRange;

			if (parentIter.IsFinished())
			{
				while (parentIter.IsFinished())
				{
					ContentCursor iter = parentIter.Next(area);

					IArea areap = iter.CreateBox(this, area);
					// When CreateBox yields no area, the cursor skips that item.
					if (areap != null)
						areap.Width(newArea, iter, is_conref) ;
					else
						parentIter.Skip();
				}
			}
			else
			{
				// With no children, the cursor is moved past this item.
				parentIter.Skip();
			}
			// Width always reports false, whichever branch ran.
			return false;
		}
		protected virtual void ExpandToMinimum(ExpandableSpan new_range)
		{
			double minimum = tracker.InlineProgressionDimension.Minimum;
			if (new_range.MainExtent < minimum)
				new_range.Expand(minimum - new_range.MainExtent);
		}
		/// <summary>
		/// Repeats the non-conref range computation from Width and returns the narrowed, clamped
		/// range without arranging offsets.
		/// </summary>
		protected virtual ExpandableSpan BuildBox(ExpandableSpan new_range,
			                                          ExpandableSpan maxRange)
		{
			ExpandableSpan newRange = new_range;
			double maximum = tracker.InlineProgressionDimension.Maximum;
			if (Double.IsNaN(maximum))
				newRange = new ExpandableSpan(newRange, maxRange,
				                                        borders.Start, borders.End);
			else
				newRange = new ExpandableSpan.LimitedSpan(newRange, maxRange,
				                                          borders.Start, borders.End, maximum);


			newRange.Start -= offsets.Spacing.Start.Width + offsets.Lengths.Start.Length;
			newRange.End -= offsets.Spacing.End.Width + offsets.Lengths.End.Length;

			double minimum = tracker.InlineProgressionDimension.Minimum;
			if (newRange.MainExtent < minimum)
				newRange.Expand(minimum - newRange.MainExtent);

			return newRange;
		}
		public override Offset RelativeOffset
		{
			get {return segment;}
		}
		/// <summary>
		/// Adjusting is never applied here; the call always reports false.
		/// </summary>
		public override bool Adjust(bool start, FuzzyNumber cond, bool is_conref) 
		{
			return false;
		}
		public void CreateInnerArea(BoxSpacing new_prop)
		{
			offsets = Placement.Create(this, element, new_prop);
		}

		public BreakChain LayoutContext
		{
		  get { return layoutContext; }
		  set { layoutContext = value; }
		}

		public double Stretch
		{
		  get { return stretch; }
		  set { stretch = value; }
		}


		public bool IsFixedWidth
		{
		  get { return fixedWidth; }
		  set { fixedWidth = value; }
		}

		public override AreaKind Display
		{
			get {return AreaClasses.TableCell;}
		}
		public override void Process(
		  AreaRenderer set, 
			                                            Point2D state) {
			LayoutHelper.ApplyPositionOffset(ref state, element, this);
			// Sums this area's block offset with the parent's and grandparent's offsets and the
			// before edges of three ancestors, so the parent chain must be at least three deep and
			// its first two levels must be AreaBase.
			double br = blockOffset + ((AreaBase)parent).Offset + parent.Placement.BeforeEdge
			                  + ((AreaBase)parent.Parent).Offset - parent.Parent.Placement.BeforeEdge
			                  - parent.Parent.Parent.Placement.BeforeEdge
			                 ;
			// Center lies br units along the parent's block-progression end vector from the offset
			// state.
			center = state + parent.BlockProgression.EndVector * br;
			if (segment != null)
				segment.Position = center + segment * writingMode;

			((Row)parent).SetPosition(state);

			set.Render(this, center);
		}
		public Point2D Center
		{
		  get { return center; }
		}
		/// <summary>
		/// Always reports the area as floating.
		/// </summary>
		public override bool IsFloating
		{
			get { return true; }
		}
		protected override FormatResult Begin(LayoutState area) 
		{
			FormatResult space_adj = base.Begin(area);

			// Negating start and before edge makes the segment point back from the content corner
			// to the outer corner.
			segment = new Offset(-offsets.Start, 
			                        -offsets.BeforeEdge);

			return space_adj;
		}


		public override FormatResult Format(LayoutState area, ContentCursor parentIter) 
		{
			int firstEl;
			// Count of floats before formatting, so only floats added by base.Format are captured;
			// e.g. 3 before and 5 after copies items 3 and 4.
			firstEl = area.Floats.Items.Count;
			area.IsPending = true;
			FormatResult space_adj = base.Format(area, parentIter);

			double maximum = Properties.BlockProgressionDimension.Value;
			// A defined block-progression dimension larger than the padded extent grows the after
			// edge, e.g. 50 against 40 adds 10.
			if (!Double.IsNaN(maximum) && maximum > offsets.PaddedArea.CrossExtent)
				offsets.AfterEdge += maximum - offsets.PaddedArea.CrossExtent;

			// Uses Last, so the formatting pass is expected to have left at least one float.
			area.Floats.Last.Destination = this;
			floatItems = new Dalronia.Xml.FO.Layout.Markers.ItemList();

			floatItems.AddRange(area.Floats.Items, firstEl, 
			                area.Floats.Items.Count-firstEl,
			                false);

			return space_adj;
		}
		public override void OnPaintPass(SpaceSpecifier propMgr, bool is_set_call, bool bpd) 
		{
			// With an undefined block-progression dimension, the base pass is skipped when a set
			// call can break or another call can stretch.
			if (tracker.BlockProgressionDimension.IsUndefined)
				if ((is_set_call && CanBreak) ||
				    (!is_set_call && CanStretch))
					return;
			
			base.OnPaintPass(propMgr, is_set_call, bpd);
		}
		public override AreaBase Split(IArea nd, IArea nodeEnd, int index) 
		{
			// Splitting at a different InlineArea is refused with null.
			if (nodeEnd is InlineArea && nodeEnd != this)
				return null;

			InlineArea clone = Clone() as InlineArea;
			
			clone.currentArea = currentArea.Clone(writingMode);
			clone.needsBreak = needsBreak;
			clone.isLayoutPending = false;
			
			
			clone.isRetained = isRetained;
			// Retention passes to the clone; the original no longer keeps it.
			isRetained = false;
			
			clone.blockOffset = blockOffset;
			clone.offsets = offsets.Clone();
			clone.borders = borders.Clone();
			
			clone.children = new System.Collections.ArrayList();
			
			clone.startLength = startLength;
			clone.endLength = endLength;
			
			if ( nodeEnd != this )
			{
				// An end node not yet among the children is inserted right after nd before
				// splitting.
				if ( children.IndexOf(nodeEnd) == -1 )
					children.Insert( children.IndexOf(nd)+1,nodeEnd);
				
				// Children from nodeEnd onward move to the clone with their parent reset, e.g.
				// [a,b,c,d] split at c leaves [a,b] and gives the clone [c,d].
				for (int i = children.IndexOf(nodeEnd); i < children.Count; i++)
				{
					IArea iChild = children[i] as IArea;
				
					iChild.Parent = clone;
					clone.children.Add(iChild);
				}
				
				children.RemoveRange( children.IndexOf(nodeEnd),children.Count - children.IndexOf(nodeEnd) );
			}

			return clone;
		}
		public override bool Complete(LayoutState area, bool is_first) 
		{
			TableLayout currArea;
			
			if (!IsFixedWidth)
			{
				// Assumes the great-grandparent is a TableLayout; its half spacing bounds the
				// offset and the height.
				currArea = Parent.Parent.Parent as TableLayout;
				
				if (Offset > offsets.FinalArea.CrossStart + currArea.HalfSpacing)
				{
					Offset = offsets.FinalArea.CrossStart + currArea.HalfSpacing;
				}
				
				// Stretches to the parent's outer extent less both half spacings, e.g. outer 100,
				// final 80, half spacing 5 adds 10.
				offsets.AfterEdge += Parent.Placement.OuterArea.CrossExtent - offsets.FinalArea.CrossExtent - 2d * currArea.HalfSpacing;
			}
			
			bool isOk = base.Complete (area, is_first);
			
			// Because lastResult starts true, a first call with is_first true skips
			// redistribution, and a later call with is_first false performs it.
			if (isOk && lastResult ^ is_first)
			{
				LayoutHelper.DistributeHeight(this, element, floatItems);
			}
			
			lastResult = isOk;
			return isOk;
		}
		/// <summary>
		/// Same as Complete, except that the width and offset adjustment is skipped while
		/// resolving; both methods share lastResult.
		/// </summary>
		public bool CommitAndCheck(LayoutState area, bool is_first, bool resolving) 
		{
			TableLayout currArea;
			if (!IsFixedWidth && !resolving)
			{
				currArea = Parent.Parent.Parent as TableLayout;
				
				if (Offset > offsets.FinalArea.CrossStart + currArea.HalfSpacing)
				{
					Offset = offsets.FinalArea.CrossStart + currArea.HalfSpacing;
				}
				
				offsets.AfterEdge += Parent.Placement.OuterArea.CrossExtent - offsets.FinalArea.CrossExtent - 2d * currArea.HalfSpacing;
			}
			
			bool isOk = base.Complete (area, is_first);
			
			if (isOk && lastResult ^ is_first)
			{
				LayoutHelper.DistributeHeight(this, element, floatItems);
			}
			
			lastResult = isOk;
			return isOk;
		}
	}
}

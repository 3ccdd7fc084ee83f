/*
 * Static layout helpers that area types call while flowing formatting objects into pages and
 * columns. Most of them read and rewrite the shared LayoutState: its float list (Floats), its
 * space specifiers (Current, Initial, Working, Final), its leading and trailing boxes, and its
 * IsPending flag. LayoutInline sets these up for an area before its children are placed.
 * PlaceSegment then lays out each block child, moving collapsed space between the child, its
 * earlier siblings and the area. The other helpers handle break markers, id and index
 * registration, vertical alignment, exclusion fitting, balancing break points across parallel
 * columns, and enumerators that yield only block items.
 */
using ListBlockBase = Dalronia.Xml.FO.Flow.Iterators.IColumnArea;
using SegmentList = Dalronia.Xml.FO.IndexRanges.LineArea.SegmentList;
using PropertyAttribute = Dalronia.Xml.FO.IAttributeValue;
using KeywordAttribute = Dalronia.Xml.IStringAttribute;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ISplittableArea = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using System;
using System.Collections;

using Dalronia.Core;

using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.IndexRanges;
using Dalronia.Xml.FO.Layout.Markers;

namespace Dalronia.Xml.FO.Flow.Iterators
{
	#region Base

	/// <summary>
	/// Holds no fields of its own; all state lives in the LayoutState, AlignmentContext and item
	/// objects passed in, plus the nested balancer and enumerator types.
	/// </summary>
	internal class LayoutHelper
	{
		/// <summary>
		/// Shifts offset for a relatively positioned element. Left and right resolve against the
		/// outer area's width, and top and bottom against its height. The result is a FlowBox in
		/// the parent's block progression, whose EndVector and StartVector move the point.
		/// </summary>
		public static void ApplyPositionOffset(ref Point2D offset, FoElement element, AlignmentContext area)
		{
			// Elements with no attribute collection are left where they are.
			if (element.Attributes == null)
				return;

			PropertyAttribute position = element.Attributes[XslFoSchema.RelativePositionAttribute];
			if (position != null && position.Type == (int) ShiftType.Relative)
			{
				FlowBox shifts;

				LengthValue left = element[XslFoSchema.Left].ToLength(area.Properties, area.Placement.OuterArea.Width);
				shifts = FlowBox.Create(left.GetPoints(),
					element[XslFoSchema.Right].ToLength(area.Properties, area.Placement.OuterArea.Width).GetPoints(),
					element[XslFoSchema.Bottom].ToLength(area.Properties, area.Placement.OuterArea.Height).GetPoints(),
					element[XslFoSchema.Top].ToLength(area.Properties, area.Placement.OuterArea.Height).GetPoints(),
					area.Parent.BlockProgression);

				// NaN marks a side that was not given. CrossStart takes precedence over CrossEnd,
				// so one value of each opposing pair is applied. For example, with CrossStart NaN
				// and CrossEnd 5, the point moves back by 5 along EndVector.
				if (!Double.IsNaN(shifts.CrossStart))
				{
					offset = offset + area.Parent.BlockProgression.EndVector*shifts.CrossStart;
				}
				else if (!Double.IsNaN(shifts.CrossEnd))
				{
					offset = offset - area.Parent.BlockProgression.EndVector*shifts.CrossEnd;
				}

				// Same precedence on the other axis: Start wins over End, and End moves the point
				// against StartVector.
				if (!Double.IsNaN(shifts.Start))
				{
					offset = offset + area.Parent.BlockProgression.StartVector*shifts.Start;
				}
				else if (!Double.IsNaN(shifts.End))
				{
					offset = offset - area.Parent.BlockProgression.StartVector*shifts.End;
				}
			}
		}

		/// <summary>
		/// Runs when an area opens. If the area may break here, a Display value of 2 to 5 sets the
		/// column, page, even-page or odd-page break flag on the last float's constraint. Its
		/// markers are then appended as Start markers, or as Middle markers when it cannot break.
		/// </summary>
		public static void AddStartChildren(LayoutState context,AlignmentContext area)
		{
			// Floats.Last must exist whenever a break flag is set here.
			if (area.CanBreak)
			{
				switch (area.Properties.Display)
				{
				case 2:
					context.Floats.Last.Constraint.ColumnBreak = true;
					break;
				case 3:
					context.Floats.Last.Constraint.PageBreak = true;
					break;
				case 4:
					context.Floats.Last.Constraint.EvenPageBreak = true;
					break;
				case 5:
					context.Floats.Last.Constraint.OddPageBreak = true;
					break;
				}
			}


			// Any value that is not an ArrayList reads as null, and no markers are added.
			ArrayList markers = area.Element.Get(XslFoSchema.MarkersAttribute) as ArrayList;
			if (markers != null)
				foreach(FoElement e in markers)
					context.Floats.AppendItem(new MarkerItem(e, (area.CanBreak ? MarkerItem.MarkerKind.Start : MarkerItem.MarkerKind.Middle)));
		}
		/// <summary>
		/// Mirror of AddStartChildren for the closing edge. It is gated by CanStretch, reads the
		/// break kind from Properties.Visibility rather than Display, and appends the markers
		/// through AppendItemPositioned as End or Middle.
		/// </summary>
		public static void AddEndChildren(LayoutState context,AlignmentContext area)
		{
			if (area.CanStretch)
			{
				switch (area.Properties.Visibility)
				{
				case 2:
					context.Floats.Last.Constraint.ColumnBreak = true;
					break;
				case 3:
					context.Floats.Last.Constraint.PageBreak = true;
					break;
				case 4:
					context.Floats.Last.Constraint.EvenPageBreak = true;
					break;
				case 5:
					context.Floats.Last.Constraint.OddPageBreak = true;
					break;
				}
			}


			ArrayList markers = area.Element.Get(XslFoSchema.MarkersAttribute) as ArrayList;
			if (markers != null)
				foreach(FoElement e in markers)
					context.Floats.AppendItemPositioned(new MarkerItem(e, (area.CanStretch ? MarkerItem.MarkerKind.End : MarkerItem.MarkerKind.Middle)));
		}


		/// <summary>
		/// Same marker step as AddStartChildren, without touching break flags.
		/// </summary>
		public static void AddStartChildrenOnly(LayoutState context,AlignmentContext area)
		{
			ArrayList markers = area.Element.Get(XslFoSchema.MarkersAttribute) as ArrayList;
			if (markers != null)
				foreach(FoElement e in markers)
					context.Floats.AppendItem(new MarkerItem(e, (area.CanBreak ? MarkerItem.MarkerKind.Start : MarkerItem.MarkerKind.Middle)));
		}
		/// <summary>
		/// Same marker step as AddEndChildren, without touching break flags.
		/// </summary>
		public static void AddEndChildrenOnly(LayoutState context,AlignmentContext area)
		{
			ArrayList markers = area.Element.Get(XslFoSchema.MarkersAttribute) as ArrayList;
			if (markers != null)
				foreach(FoElement e in markers)
					context.Floats.AppendItemPositioned(new MarkerItem(e, (area.CanStretch ? MarkerItem.MarkerKind.End : MarkerItem.MarkerKind.Middle)));
		}

		/// <summary>
		/// Decides whether the area's space and edges may run on to the end of the page or column.
		/// It returns false at once when runToEnd is false. It also returns false when the area is
		/// mixed horizontal and vertical with its parent, when a border or padding edge must be
		/// kept, or when any block child in travel order refuses Adjust.
		/// </summary>
		public static Boolean CanPlaceSegment(AlignmentContext area, IList children, Boolean runToEnd, FuzzyNumber space, Boolean forward, SideKind before, SideKind after)
		{
			//! if running does not need go to end of page.
			if (!runToEnd)
				return false;

			// The incoming space is combined with the edge facing the direction of travel: the
			// before edge going forward, the after edge going backward.
			if (forward)
				space = FuzzyNumber.Combine(space, area.Edges[before].Space, runToEnd);
			else
				space = FuzzyNumber.Combine(space, area.Edges[after].Space, runToEnd);

			SideKind swap;

			if (area.Parent != null)
			{
				// Exactly one of the two being vertical means the axes cross, and nothing can run
				// through.
				if (area.BlockProgression.IsVertical ^ area.Parent.BlockProgression.IsVertical)
					return false;

				// Same axis but a different Orientation instance: the direction is inverted and
				// before and after are swapped, so the checks below read the sides as the parent
				// sees them.
				if (!Object.ReferenceEquals(area.BlockProgression, area.Parent.BlockProgression))
				{
					forward = !forward;
					swap = before;
					before = after;
					after = swap;
				}
			}

			// When page ends, and this element has support for "run to end of page", it get condition.
			Boolean conditional = forward ? !area.CanBreak : !area.CanStretch;

			//! if this or parent element has margin border or padding if it doesn't need stop
			if (
				(!area.Placement.Lengths[before].ShouldKeep(!runToEnd|| !space.IsNormal ? false : conditional)) ||
				(!area.Placement.Spacing[before].AllowsCollapse(!runToEnd || !space.IsNormal ? false : conditional)))
				return false;

			// The trailing edge is always checked as non-conditional.
			if (!area.Placement.Lengths[after].ShouldKeep(false) ||
				(!area.Placement.Spacing[after].AllowsCollapse(false)))
				return false;

			if (area.IsRelative)
				runToEnd = true; //allow run to end even if linelikearea is not end

			//! If any child is an element it doesn't need run end.
			if (children != null)
			{
				// Visits children first to last when forward and last to first otherwise; with
				// Count 3 backward it checks 2, 1, 0. Children that are not block ISplittableArea
				// instances are skipped.
				for (Int32 i = forward ? 0:children.Count-1; forward ? i < children.Count : i > -1; i += forward ? 1:-1)
					if (children[i] is ISplittableArea && ((ISplittableArea)children[i]).Behavior.IsBlock && !((ISplittableArea)children[i]).Adjust(runToEnd, space, forward))
						return false;
			}

			return true;
		}

		/// <summary>
		/// Places one child of area. A block child that can split is laid out twice: once from
		/// context.Initial into the given item, and once from context.Final into the current last
		/// float. Its edge spaces are then either merged into context.Current, or collapsed into
		/// area's edges with the box moved up. Every non-null child is recorded in placed, so later
		/// calls see it as a previous sibling.
		/// </summary>
		public static void PlaceSegment(AlignmentContext area,
			AlignmentContext child, LayoutState context, LayoutItem item, FloatBounds bounds, IList placed,
			SideKind before, SideKind after, Boolean keepSpace)
		{
			if (child != null)
			{
				//! if this has pp-child element then prev child need move to next area if that is need to move
				Orientation rotated = Orientation.Rotate(area.BlockProgression, area.ChildCount);
				ISplittableArea box = child as ISplittableArea;
				if (box != null && child.Behavior.IsBlock)
				{
					// Resets the item's constraint from bounds before the first layout pass writes
					// into it.
					item.Constraint.Restore(ref bounds);	// restore page position

					box.Layout(context.Initial, ref item.Constraint, true, ref item.MaximumLength, true, context);

					// If the first pass added no float, a new one is started for this child;
					// otherwise the float the pass created is pointed at the box.
					if (context.Floats.Last == item)
						context.Floats.Add(context.Run, child, null);
					else
						context.Floats.Last.Source = box;

					context.Floats.Last.Constraint.Restore(ref context.Run);
					box.Layout(context.Final, ref context.Floats.Last.Constraint, true, ref context.Floats.Last.ResolvedLength, false, context);
					// Adjust returning true means the box can take the pending space: it is marked
					// dirty, its before and after spaces move into context.Current, and its own
					// edges are cleared.
					if (box.Adjust(context.Current.IsConditional,context.Current.Value,true))
					{
						// end this area
						box.IsDirty = true;
						context.Current.MergeLengths(child.Edges[before].Space, child.Edges[after].Space);
						box.Edges[before] = Dimension.None;
						box.Edges[after] = Dimension.None;
					}
					else
					{
						// Space is collapsed only when nothing is pending and the caller did not
						// ask to keep space.
						if (!context.IsPending && !keepSpace)
						{
							// remove space of this element
							FuzzyNumber space = child.Edges[before].Space;
							child.Edges[before] = Dimension.None;
							// remove space of previous (this is not really only previous but now there is only this)
							foreach (AlignmentContext previous in placed)
							{
								if (previous.Behavior.IsBlock)
								{
									// Each earlier block sibling's before and after spaces are
									// folded into one collapsed value and then cleared, so no
									// space is counted twice.
									space = FuzzyNumber.Combine(context.Current.IsConditional,space, previous.Edges[before].Space, previous.Edges[after].Space);
									previous.Edges[before] = previous.Edges[after] = Dimension.None;
								}
							}

							Double shift;
							// When the rotated child progression is the parent's, the gap above
							// the content becomes the shift and the space joins area's before
							// edge. Otherwise the after edge's minimum is used and the space joins
							// the after edge. Example: Offset 12 and ContentArea[before] 4 give
							// shift 8.
							if (area.Parent == null || Object.ReferenceEquals(rotated, area.Parent.BlockProgression))
							{
								shift = box.Offset - box.ContentArea[before];
								area.Edges[before] = Dimension.Create(
									FuzzyNumber.Combine(space, area.Edges[before].Space,context.Current.IsConditional));
							}
							else
							{
								shift = area.Edges[after].Space.Minimum;
								area.Edges[after] = Dimension.Create(
									FuzzyNumber.Combine(space, area.Edges[after].Space,context.Current.IsConditional));
							}

							// The shift is taken off the box and added to the Working and Final
							// running totals. With shift 8 the box offset drops to 4 and both Add
							// values grow by 8.
							box.Offset -= shift;
							context.Working.Add += shift;
							context.Final.Add += shift;

							FlowBox leading = context.Leading;
							leading[before] -= shift;
							// A block area that can split moves by the same amount, so the child
							// keeps its position on the page.
							if (area is ISplittableArea && area.Behavior.IsBlock)
								((ISplittableArea)area).Offset += shift;
						}

						// From here on the child's after edge is pending, and the next child
						// measures from the end of this one.
						context.IsPending = true;
						context.Current.Add = box.Offset + child.ContentArea[after];

						// start next element
						context.Current.IsConditional = false;
						context.Current.Value = child.Edges[after].Space;
						// The next child's first layout pass starts from the working specifier.
						context.Initial = context.Working;
					}
				}

				placed.Add(child);
			}
		}


		//! this need to call only for one result tree element so it find if any child change id reference
		public static Boolean RegisterIndexEntries(AlignmentContext area, LayoutState context, Boolean skip)
		{
			// When the area opens here and registration is not skipped, the page element and page
			// number are recorded for the id of the area's element and of each enclosing
			// ContainerElement. Slot 2 holds the page element and slot 1 the number. Slot 2 is
			// written only while empty, so the first page seen for an id is kept.
			if (area.CanBreak && !skip)
			{
				FoElement element = area.Element;
				do
				{
					ImageMarker marker = element[XslFoSchema.IdAttribute] as ImageMarker;
					if (marker != null && context.State.PageInfo[marker.ToString(), 2] == null)
					{
						context.State.PageInfo[marker.ToString(), 2] = ((AlignmentContext)context.State.CurrentPage).Element;
						context.State.PageInfo[marker.ToString(), 1] = context.State.PageNumber;
					}

					element = element.Parent as FoElement;
				}
				while (element is ContainerElement);
			}

			// Walks from the area's element up to, but not including, the parent area's element.
			// Each index-key element other than the range begin and end markers gets a start Index
			// when the area opens. When the area closes, that start is paired with a new end
			// Index. An area that opens and closes on the same page does both.
			if (area != null && area.Element != null && !skip)
			{
				FoElement element = area.Element;
				FoElement stop = area.Parent == null ? null : area.Parent.Element;
				while (Object.ReferenceEquals(element, stop) == false && element != null)
				{
					KeywordAttribute key = element[XslFoSchema.IndexKeyAttribute] as KeywordAttribute;
					if (key != null && !element.Name.Name.Equals("index-range-begin") && !element.Name.Name.Equals("index-range-end"))
					{
						Info.IndexGroup group = context.State.PageInfo[key.Value];
						if (area.CanBreak && !group.byElement.Contains(element))
							group.byElement.Add(element, new Info.Index(context, element));
						if (area.CanStretch && group.byElement.Contains(element))
							//! when this is really ending
							group.Add(((Info.Index)group.byElement[element]), new Info.Index(context, element), element);
					}

					element = element.Parent as FoElement;
				}
			}

			// Every child's Complete is called, even after one returns false. The result is true
			// only when all of them report finished, and also when there are no children.
			Boolean finished = true;
			if (area.Children != null)
			{
				foreach (AlignmentContext childArea in area.Children)
				{
					if (!childArea.Complete(context, skip)) //! if this element start still at after page ends it don't have to go to after page check
						finished = false; //! if not all child element is over, element return not end.
				}
			}

			return finished;
		}

		/// <summary>
		/// Prepares the context for laying out area's content. It narrows the inline start and end
		/// edges, resolves the before space against border and padding into context.Current, and
		/// rebuilds the Initial, Working and Final specifiers around the resulting offset. It also
		/// updates the last float and arranges the content box. bounds returns the area's own edge
		/// positions, which are wider than the content edges left in context.Leading.
		/// </summary>
		public static void LayoutInline(LayoutState context,AlignmentContext area, out FlowBox bounds,Boolean forcePending)
		{
			FlowBox offsets = FlowBox.Create(area.BlockProgression, 0,0,0,0);
			area.Placement.Arrange(offsets, area);

			BoxSpacing borders = area.Placement.Lengths;
			SideSet padding = area.Placement.Spacing;

			// bounds starts from the leading box as it was before this area narrowed it.
			bounds = context.Leading.Clone();

			// An indent is measured from the trailing edge. A margin is subtracted from the
			// current edge: with margin minimum 6, padding 2 and border 1, bounds.Start drops by 6
			// and Leading.Start by 9.
			if (area.Edges.Start.Type == Dimension.DimensionType.Indent)
			{
				context.Leading.Start = context.Trailing.Start - area.Edges.Start.Length;
				bounds.Start = context.Leading.Start + padding.Start.Width + borders.Start.Length;
			}
			else
			{
				FuzzyNumber margin = area.Edges.Start.Space;
				bounds.Start -= margin.Minimum;
				context.Leading.Start -= margin.Minimum + padding.Start.Width + borders.Start.Length;
			}

			if (area.Edges.End.Type == Dimension.DimensionType.Indent)
			{
				context.Leading.End = context.Trailing.End - area.Edges.End.Length;
				bounds.End = context.Leading.End + padding.End.Width + borders.End.Length;
			}
			else
			{
				FuzzyNumber margin = area.Edges.End.Space;
				bounds.End -= margin.Minimum;
				context.Leading.End -= margin.Minimum + padding.End.Width + borders.End.Length;
			}

			FuzzyNumber spaceBefore = area.Edges.BeforeEdge.Space;

			// allocate padding.
			SpaceSpecifier current = new SpaceSpecifier(context.Current);
			// Combine receives the border and padding by reference and may change them, so the
			// results are written back to borders and padding below.
			BorderSpecification border = borders.Before;
			Spacing pad = padding.BlockBefore;

			// The collapse flag is !CanBreak, so an area that cannot break at its start treats its
			// before space as non-conditional.
			Double offset = context.Current.Add + current.Combine(ref pad, ref border, spaceBefore, !area.CanBreak);
			borders.Before = border;
			padding.BlockBefore = pad;

			// Any surviving border or padding, or a forced request, stops further collapse. The
			// remaining space is consumed into offset and the area is marked pending; otherwise
			// pending is cleared.
			if (!BorderSpecification.IsEmpty(border) || !Spacing.IsZeroWidth(pad) || forcePending)
			{
				context.IsPending = true; //! move to next area
				offset += current.ConsumeLength(-1);
			}
			else
				context.IsPending = false;

			// Cross-start and the running Add restart at zero for this area's children.
			context.Leading.CrossStart = 0;
			current.Add = 0;

			// add min size for border etc.
			context.Current = current;

			context.Initial = new SpaceSpecifier(context.Initial);
			// Each of the three specifiers is rebuilt around its predecessor and its Add shifted
			// by offset less the space its own Combine yields. Initial collapses with !CanBreak,
			// Working always with true.
			context.Initial.Add += offset - context.Initial.Combine(padding.BlockBefore, borders.Before, spaceBefore,!area.CanBreak);

			context.Working = new SpaceSpecifier(context.Working);
			context.Working.Add += offset - context.Working.Combine(padding.BlockBefore, borders.Before, spaceBefore, true);

			// The last float may grow up to the initial running length less the minimum of the
			// initial space.
			context.Floats.Last.MaximumLength = context.Initial.Add - context.Initial.Value.Minimum;

			// An existing Destination is kept, so the first area laid out into this float stays
			// its target.
			if (context.Floats.Last.Destination == null)
				context.Floats.Last.Destination = area;

			context.Final = new SpaceSpecifier(context.Final);
			// Final adds the after side's padding, border and space rather than subtracting them.
			context.Final.Add += offset + context.Final.Combine(padding.BlockAfter, borders.After, area.Edges.AfterEdge.Space, true);

			// Set lineheight space before element
			if (area.Behavior.IsBlock)
				((ISplittableArea)area).Offset = offset;

			// A relatively placed area gets a rotated leading box for its own progression, and the
			// trailing box restarts equal to it.
			if (area.IsRelative)
			{
				context.Leading = context.Leading.Clone(area.BlockProgression, area.ChildCount);
				context.Trailing = context.Leading.Clone();
			}

			FlowBox content = context.Leading.Clone();
			// A NaN CrossEnd leaves the content's cross extent open for Arrange.
			content.CrossEnd = Double.NaN;
			area.Placement.Arrange(content, area);
		}

		/// <summary>
		/// Raises ascent and descent for one inline area on a line. Modes 1 and 4 use the final
		/// area's cross start and end around the shift. Mode 3 also adds half of the spare line
		/// height to both sides. Mode 2 and any other value change nothing. Baseline 2 drops the
		/// shift.
		/// </summary>
		public static void UpdateVerticalExtents(AlignmentContext area,Double shift,Alignment alignment,Int32 mode,Int32 baseline,ref Double ascent,ref Double descent)
		{
			// The caller's shift is extended by the alignment's own shift plus its font size.
			shift += alignment.Shift + alignment.FontSize;
			//! calulate each align point value of this element
			switch (mode)
			{
			case 1:
			case 4:
				if (baseline == 2)
					shift = 0;

				ascent = Math.Max(ascent,area.Placement.FinalArea.CrossStart + shift);
				descent = Math.Max(descent,area.Placement.FinalArea.CrossEnd - shift);
				break;
			case 3:
				//! case margin top auto and margin bottom auto it middle align it factor become 
				//! space before and after to be one space that is half of line height
				Double half = (area.Properties.LineHeight.ToDouble(-1) - area.ContentArea.CrossExtent) / 2;
				// Example: line height 14 and content extent 10 give half 2, added to both ascent
				// and descent. Content taller than the line clamps half to 0 instead of shrinking
				// the extents.
				if (half < 0)
					half = 0;

				if (baseline == 2)
					shift = 0;

				ascent = Math.Max(ascent, area.Placement.FinalArea.CrossStart + shift + half);
				descent = Math.Max(descent, area.Placement.FinalArea.CrossEnd - shift + half);
				break;
			case 2:
				break;
			}
		}

		/// <summary>
		/// Applies display-align to an area's block children unless the element is marked
		/// alignment-blocked. It sums the minimum lengths the children need, lets markers widen the
		/// space before and after, and then moves every block child and marker by the leftover
		/// space: none for start, auto and other values, half for middle, all of it for end.
		/// </summary>
		public static void DistributeHeight(AlignmentContext area, FoElement element, ItemList markers)
		{
			Object blocked = element.Get(XslFoSchema.AlignmentBlockedAttribute);
			// A missing attribute counts as not blocked.
			if (blocked == null || !(Boolean)blocked)
			{
				LevelTable table = new LevelTable();
				// Level 0 starts with the border and padding extent (final box minus outer box). It then gathers
				// collapsed spaces between unresolved block children.
				table[0] += new LengthSpec(area.Placement.FinalArea.CrossExtent - area.Placement.OuterArea.CrossExtent);

				// trailing carries the after space of the last sibling, so it can collapse with
				// the next sibling's before space.
				FuzzyNumber trailing = FuzzyNumber.None;
				foreach (AlignmentContext child in area.Children)
				{
					if (child.Behavior.IsBlock)
					{
						ISplittableArea box = child as ISplittableArea;
						// Dirty boxes took their space elsewhere, and only fold their edges into
						// trailing. Other boxes add the collapsed gap to level 0 and fill their
						// own levels.
						if (!box.IsDirty)
						{
							table[0] += FuzzyNumber.Combine(trailing, box.Edges.BeforeEdge.Space,false);
							box.FillLevels(table);
							trailing = box.Edges.AfterEdge.Space;
						}
						else
							trailing = FuzzyNumber.Combine(false, trailing, box.Edges.BeforeEdge.Space, box.Edges.AfterEdge.Space);
					}
				}

				table[0] += trailing;

				Double available = area.Placement.FinalArea.CrossExtent;
				Double used = 0;
				foreach (LengthSpec spec in table.Values)
					used += spec.Minimum;

				// get vertical align.
				PropertyAttribute align = element[XslFoSchema.DisplayAlignAttribute];

				// In this case the position is already decided.
				Double before = area.FlowRange.CrossStart;
				// Example: available 100, used 60 and FlowRange.CrossStart 0, with no marker
				// change, give before 0, after 60 and shift 40. Middle alignment halves this to
				// 20, added to each block child's Offset.
				Double after = used - before;

				if (markers != null)
				{
					foreach (Dalronia.Xml.FO.Layout.Markers.LayoutItem marker in markers)
					{
						marker.Measure(area, ref before, ref after);
					}
				}

				Double shift = available - before - after;
				switch ((ShiftType) align.Type)
				{
				case ShiftType.Auto:
				case ShiftType.Start:
					shift = 0;
					break;
				case ShiftType.Middle:
					shift /= 2;
					break;
				case ShiftType.End:
					break;
				case ShiftType.Inherit:
				default:
					shift = 0;
					break;
				}

				foreach (AlignmentContext child in area.Children)
				{
					if (child.Behavior.IsBlock)
					{
						// Shift down the area by the space
						((ISplittableArea)child).Offset += shift + before - area.FlowRange.CrossStart;
					}
				}

				if (markers != null)
				{
					foreach (Dalronia.Xml.FO.Layout.Markers.LayoutItem marker in markers)
					{
						marker.Apply(area, shift + before - area.FlowRange.CrossStart);
					}
				}
			}
		}

		/// <summary>
		/// Fits box at position among the floats' exclusions, starting from the anchor for a
		/// RelativePosition area and from the parent otherwise. clear 1, 2 and 7 select ClearEnd,
		/// ClearStart and ClearBoth; any other value clears nothing.
		/// </summary>
		public static SegmentList ResolveBreakPosition(ISplittableArea area ,LayoutState context ,Double position ,FlowBox box ,Int32 clear)
		{
			Exclusions exclusions;
			if (area is RelativePosition)
			{
				exclusions = context.CollectExclusions(((RelativePosition)area).Anchor);
			}
			else
			{
				exclusions = context.CollectExclusions(area.Parent);
			}

			Double start = position;
			
			Boolean fits;
			Exclusions.ExclusionFlags flags = Exclusions.ExclusionFlags.None;
			switch (clear)
			{
			case 1:
				flags = Exclusions.ExclusionFlags.ClearEnd;
				break;
			case 2:
				flags = Exclusions.ExclusionFlags.ClearStart;
				break;
			case 7:
				flags = Exclusions.ExclusionFlags.ClearBoth;
				break;
			}

			SegmentList segments = exclusions.FitArea(box,ref position,0.1,flags,out fits,true);

			// FitArea may push position onward, and Clear records the distance. A start of 50
			// pushed to 80 gives Clear 30.
			area.Clear = position - start;
			return segments;
		}

		/// <summary>
		/// This function obtains the space between the top
		/// of the containing block and the first line of the
		/// child block, which is used to account for the space
		/// between the children block and the parent contain
		/// block, which is used when a line is split in between
		/// a child and it's parent.
		/// </summary>
		public static Double FindLeadingOffset(AlignmentContext area)
		{
			// Descends through the first splittable child at each level while its rotated
			// progression matches this area's. It sums each level's gap between the parent's flow
			// start and the child's offset, then adds the baseline once a LineArea is reached. A
			// non-block first child, a turn in direction or running out of children gives NaN.
			ICollection children = area.Children;

			Double offset = 0;
			while (children!= null && children.Count > 0)
			{
				ISplittableArea first = null;
				// The loop's update step assigns the cast, so it stops at the first child that is
				// an ISplittableArea and skips the others.
				for (IEnumerator i = children.GetEnumerator(); first == null && i.MoveNext(); first = i.Current as ISplittableArea);

				if (first != null && first.Behavior.IsBlock)
				{
					offset += first.Parent.FlowRange.CrossStart - first.Offset;
					if (Object.ReferenceEquals(Orientation.Rotate(first.BlockProgression, first.ChildCount), area.BlockProgression))
					{
						if (first is LineArea)
							return offset + ((LineArea)first).BaselineOffset;
						else
							children = first.Children;
					}
					else
						return Double.NaN;
				}
				else
					children = null;
			}

			return Double.NaN;
		}

		/// <summary>
		/// Lazy: each enumeration walks items again, yielding the block ISplittableArea entries. A
		/// null source yields nothing.
		/// </summary>
		public static IEnumerable FilterBlocks(IEnumerable items)
		{
			return new FilteredBlockEnumerable(items);
		}

		/// <summary>
		/// Like FilterBlocks, but keeps block FormattingObject entries.
		/// </summary>
		public static IEnumerable FilterNodes(IEnumerable items)
		{
			return new FilteredNodeEnumerable(items);
		}

		/// <summary>
		/// Yields the block FormattingObject entries of items from last to first.
		/// </summary>
		public static IEnumerable ReverseNodes(ArrayList items)
		{
			return new ReverseNodeEnumerable(items);
		}
		#endregion

		#region LayoutHelper.ColumnBalancer
		/// <summary>
		/// Aligns break points of parallel columns, such as cells in a row, into one BreakChain.
		/// Each Column records its candidate points with their offsets. BalanceColumns steps
		/// through all columns together, producing a merged point whenever their positions agree.
		/// MergeColumns builds a chain from the layouts of several RelativePosition areas.
		/// </summary>
		public class ColumnBalancer
		{
			/// <summary>
			/// positions and Points are parallel lists indexed 0 to Count-1, and layout accumulates
			/// all items added to the column.
			/// </summary>
			public class Column
			{
				public ArrayList positions = new ArrayList();
				public ArrayList Points = new ArrayList();
				public BreakChain layout = new BreakChain.MultiWidthChain(Double.NaN); //! result items
				public Int32 Count;

				/// <summary>
				/// Copies the item list of the last item's Parent into layout. It then renumbers
				/// the given items by the earlier item count, so their Index points into layout:
				/// with 5 items already present, Index 0 and 1 become 5 and 6. Empty arrays still
				/// record an offset and increase Count.
				/// </summary>
				public void Add(Double offset, LayoutItem[] items)
				{
					if (items.Length > 0)
					{
						Int32 start = layout.Items.Count;
						layout.Items.AddRange(items[items.Length - 1].Parent.Items,false);

						foreach (LayoutItem item in items)
						{
							item.Index += start;
							item.ParentBox = layout;
						}
					}

					++Count;

					positions.Add(offset);
					Points.Add(items);
				}

				/// <summary>
				/// Flattens the recorded rows into one list of points. Outside the root, each row's
				/// first item is not emitted; with joinFirst its length, destination, constraint
				/// and resolved flag merge into the previous emitted point, which is marked Forced.
				/// The other items are shifted by their row offset and emitted unless they fall
				/// behind the last emitted point or have an infinite column constraint.
				/// </summary>
				public ArrayList SelectPoints(Boolean isRoot,Boolean joinFirst)
				{
					ArrayList result = new ArrayList();
					LayoutItem look = null;
					Double lookOffset = 0;

					for (Int32 i = 0; i < Count; i++)
					{
						Boolean first = true;

						LayoutItem[] items = (LayoutItem[]) Points[i];
						Double offset = (Double) positions[i];

						foreach (LayoutItem item in items)
						{
							if (first && !isRoot)
							{
								//! If this is not root, one element form one point process is ok.
								//! so other element need be connect only once with root element
								if (result.Count > 0)
									if (joinFirst)
									{
										LayoutItem previous = result[result.Count - 1] as LayoutItem;
										previous.MaximumLength = item.MaximumLength;
										previous.Destination = item.Destination;
										((BreakChain.ConstrainedChain.Point)previous).Forced = true;
										previous.Constraint.MergeWith(ref item.Constraint);
										previous.IsResolved |= item.IsResolved;
									}

								first = false;
							}
							else
							{
								first = false;

								//! Do the align, multiple case.
								if ((look == null || !(look.ResolvedLength + lookOffset > item.ResolvedLength + offset + 0.001)))
								{
									if (!Single.IsPositiveInfinity(item.Constraint.Column))
									{
										// A first emitted item with ResolvedLength 25 in a row at
										// offset 10 becomes 35, and its MaximumLength rises by the
										// same 10.
										item.ResolvedLength += offset;
										item.MaximumLength += offset;
										result.Add(item);

										look = item;
										lookOffset = offset;
									}
								}
							}
						}
					}

					// The final emitted point is never left Forced.
					if (look != null && look is BreakChain.ConstrainedChain.Point)
						((BreakChain.ConstrainedChain.Point)look).Forced = false;
					return result;
				}
			}

			/// <summary>
			/// Gathers one Split per column for a merged break point. Next turns the distinct,
			/// non-null splits into one split of the area, in Hashtable key order.
			/// </summary>
			public class SplitCollector : Split
			{
				private ArrayList items = new ArrayList();

				/// <summary>
				/// splitIndex -1 and isTrailing true are passed through to the column area's Split
				/// unchanged unless set.
				/// </summary>
				public AlignmentContext splitLimit;
				public Int32 splitIndex = -1;
				public Boolean isTrailing = true;

				public SplitCollector(ISplittableArea area)
					: base(area)
				{
				}

				public override Split Next()
				{
					Hashtable unique = new Hashtable();

					foreach(Split split in items)
						if (split != null)
							unique[split] = true;

					ListBlockBase list = Box as ListBlockBase;
					// Areas that are not column areas give no next split.
					if (list != null)
						return new AreaSplit(Box, (ISplittableArea)list.Split(unique.Keys, splitIndex, splitLimit, isTrailing, SplitOrder), SplitOrder);

					return null;
				}

				public ArrayList Items
				{
					get {return items;}
				}

				public void AddItem(Split split)
				{
					items.Add(split);
				}
			}

			/// <summary>
			/// Builds the chain by walking every column's selected points in step. If no column has
			/// more than one point and this is not the root, the columns' items are copied as they
			/// are. Otherwise each round merges the current point of every non-empty column. The
			/// merged point uses the highest resolved length, the lowest maximum length and the
			/// merged bounds, and is added only if the columns agree on its index.
			/// </summary>
			public static void BalanceColumns(Column[] columns, BreakChain chain, Boolean isRoot,ISplittableArea area, Boolean joinFirst)
			{
				ArrayList[] points = new ArrayList[columns.Length];
				Boolean single = true;
				//! create points
				for (Int32 i = 0; i < columns.Length; i++)
				{
					points[i] = columns[i].SelectPoints(isRoot,joinFirst);
					//! if items for cell on any row is move than one not all the row can merge (than use 2 dimension)
					if (points[i].Count > 1)
						single = false;
				}
				//! if cells has only one point ang nothing is accross one result point.
				if (single && !isRoot)
				{
					foreach (Column column in columns)
						chain.Items.AddRange(column.layout.Items,false);

					return;
				}


				// look holds the index of each column's previous point, -1 before the first, and
				// next its current one.
				Int32[] look = new Int32[columns.Length];
				//! initialize edge elements
				for (Int32 i = 0; i < columns.Length; i++)
					look[i] = -1;


				Int32[] next = new Int32[columns.Length];

				while (true)
				{
					double lowest = Double.PositiveInfinity;
					double highest = Double.NegativeInfinity;				
					FloatBounds bounds = new FloatBounds(Single.NegativeInfinity,Single.NegativeInfinity,Single.NegativeInfinity);
					SplitCollector parent = new SplitCollector(area);
					SplitCollector child = new SplitCollector(area);

					Boolean resolved = false;
					Int32 index = -1;
					Boolean aligned = true;
					for (Int32 i = 0; i < columns.Length; i++)
					{
						if (points[i].Count > 0)
						{
							LayoutItem item = points[i][next[i]] as LayoutItem;
							
							// NaN lengths are ignored, so a column without a value does not pull
							// the merged point.
							if (!Double.IsNaN(item.ResolvedLength))
								highest = Math.Max(highest,item.ResolvedLength);

							if (!Double.IsNaN(item.MaximumLength))
								lowest = Math.Min(lowest,item.MaximumLength);

							bounds.MergeWith(ref item.Constraint);

							//! keep parent and child each cell point element list in case the cell has anything over the cell
							parent.AddItem(Split.Create(item));
							child.AddItem(Split.Create(item));

							resolved |= item.IsResolved;

							// Children between the previous point and this one are appended to the
							// chain before the merge.
							item.AppendChildren(chain, look[i] == -1 ? null : points[i][look[i]] as LayoutItem);

							// Columns reporting different positions for the parent split clear
							// aligned, and that round adds no merged point.
							Int32 position = item.IndexOf(parent);
							if (position != -1)
							{
								if (index == -1)
									index = position;
								else if (index != position)
									aligned = false;
							}

							item.IndexOf(child);
						}
					}
					//! case that spanned down to next table
					if (Double.IsPositiveInfinity(lowest))
						lowest = Double.NaN;

					if (aligned)
					{
						LayoutItem merged = chain.Add(bounds, parent, child);
						merged.ResolvedLength = highest;
						merged.MaximumLength = lowest;
						merged.IsResolved = resolved;
					}

					//! if can not merge yet
					highest = Double.PositiveInfinity;
					//! in case that same number of applies are applied for each row.
					for (Int32 i = 0; i < columns.Length; i++)
					{
						// Finds the smallest resolved length among all columns' following points;
						// when no column has one left, balancing is done.
						if (next[i] < points[i].Count - 1)
						{
							LayoutItem following = points[i][next[i] + 1] as LayoutItem;

							if (following.ResolvedLength < highest + 0.0001)
								highest = following.ResolvedLength;
						}
					}

					if (Double.IsPositiveInfinity(highest))
						return;

					// Columns whose following point is within 0.0001 of that smallest length
					// advance, and the others wait. With following lengths 12 and 20, the first
					// column advances and the second is reused in the next round.
					for (Int32 i = 0; i < columns.Length; i++)
					{
						look[i] = next[i];

						if (next[i] < points[i].Count - 1)
						{
							LayoutItem following = points[i][next[i] + 1] as LayoutItem;

							//! keeps align cells.
							if (following.ResolvedLength <= highest + 0.0001)
								next[i]++;
						}
					}
				}
			}

			/// <summary>
			/// Merges the layout chains of several RelativePosition areas into one chain. It
			/// repeatedly advances every column whose next point lies at the nearest resolved
			/// length, and emits one item for the group.
			/// </summary>
			public static BreakChain MergeColumns(ArrayList positions, ISplittableArea area)
			{
				BreakChain result = new BreakChain.MultiWidthChain(Double.NaN);
				if (positions.Count > 0)
				{
					Int32[] indices = new Int32[positions.Count];
					LayoutItem[][] columns = new LayoutItem[positions.Count][];
					for (Int32 i = 0; i < columns.Length; i++)
						columns[i] = (positions[i] as RelativePosition).Layout.ToArray();

					// The opening item starts with ResolvedLength NaN and the smallest first-point
					// MaximumLength that is set across all columns, or NaN when none is set. The
					// bounds are all negative infinity so that later merges only tighten them.
					LayoutItem item = result.Add(new FloatBounds(Single.NegativeInfinity, Single.NegativeInfinity, Single.NegativeInfinity), null, area);
					item.ResolvedLength = Double.NaN;
					item.MaximumLength = Double.PositiveInfinity;
					for (Int32 i = 0; i < columns.Length; i++)
						if (!Double.IsNaN(columns[i][0].MaximumLength))
							item.MaximumLength = Math.Min(item.MaximumLength, columns[i][0].MaximumLength);
					if (Double.IsPositiveInfinity(item.MaximumLength))
						item.MaximumLength = Double.NaN;

					while (true)
					{
						//! find the nearest following point of all columns
						Double nearest = Double.PositiveInfinity;
						for (Int32 i = 0; i < columns.Length; i++)
						{
							if (indices[i] < columns[i].Length - 1)
								nearest = Math.Min(nearest, columns[i][indices[i] + 1].ResolvedLength);
						}

						// Stops once every column is on its last point, or a next length is NaN.
						if (Double.IsPositiveInfinity(nearest) || Double.IsNaN(nearest))
							break;

						Double top = Double.NegativeInfinity;
						for (Int32 i = 0; i < columns.Length; i++)
						{
							// With next lengths 10, 10.0005 and 15, the first two columns advance,
							// top becomes 10.0005, and the third waits.
							if (indices[i] < columns[i].Length - 1 && columns[i][indices[i] + 1].ResolvedLength < nearest + 0.001)
							{
								indices[i]++;
								top = Math.Max(top, columns[i][indices[i]].ResolvedLength);
							}
						}

						item = null;
						ArrayList sources = new ArrayList();
						for (Int32 i = 0; i < columns.Length; i++)
						{
							// The first column's point supplies the new item's constraint. Later
							// columns merge their constraints into it and narrow MaximumLength
							// with Math.Min.
							LayoutItem point = columns[i][indices[i]];
							if (item == null)
							{
								item = result.Add(point.Constraint, sources, sources);
								item.ResolvedLength = top;
								if (!Double.IsNaN(point.MaximumLength))
								{
									if (Double.IsNaN(item.MaximumLength))
										item.MaximumLength = point.MaximumLength;
									else
										item.MaximumLength = Math.Min(item.MaximumLength, point.MaximumLength);
								}
								else
									item.MaximumLength = Double.PositiveInfinity;
							}
							else
							{
								item.ResolvedLength = top;
								if (!Double.IsNaN(point.MaximumLength))
								{
									if (Double.IsNaN(item.MaximumLength))
										item.MaximumLength = point.MaximumLength;
									else
										item.MaximumLength = Math.Min(item.MaximumLength, point.MaximumLength);
								}
								else
									item.MaximumLength = Math.Min(item.MaximumLength, Double.PositiveInfinity);

								item.Constraint.MergeWith(ref point.Constraint);
							}

							// A column still on its opening point contributes no source.
							if (indices[i] > 0)
								sources.Add(point);
						}

						// A point without a maximum pushes the limit to infinity, which is stored
						// as NaN like the opening item's.
						if (Double.IsPositiveInfinity(item.MaximumLength))
							item.MaximumLength = Double.NaN;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Wraps a sequence so enumeration skips anything that is not a block ISplittableArea.
		/// </summary>
		private class FilteredBlockEnumerable : IEnumerable
		{
			private IEnumerable source;

			public FilteredBlockEnumerable(IEnumerable items)
			{
				this.source = items;
			}
			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new FilteredBlockEnumerator(source==null ? null:source.GetEnumerator());
			}

			private class FilteredBlockEnumerator : IEnumerator
			{
				private IEnumerator source;
				public FilteredBlockEnumerator(IEnumerator enumerator)
				{
					this.source = enumerator;
				}
				# region IEnumerator Members

				public Object Current
				{
					get 
					{
						return source.Current;
					}
				}

				/// <summary>
				/// Pulls from the source until a block area turns up; a null source ends
				/// immediately.
				/// </summary>
				public Boolean MoveNext()
				{
					if (source != null)
					{
						while (source.MoveNext())
						{
							ISplittableArea area = source.Current as ISplittableArea;
							if (area != null && area.Behavior.IsBlock)
								return true;
						}

						return false;
					}
					return false;
				}

				public void Reset()
				{
					if (source != null)
						source.Reset();
				}

				#endregion
			}
			# endregion
		}
		#endregion

		/// <summary>
		/// Same filter as FilteredBlockEnumerable, but for block FormattingObject nodes.
		/// </summary>
		private class FilteredNodeEnumerable : IEnumerable
		{
			private IEnumerable source;

			public FilteredNodeEnumerable(IEnumerable items)
			{
				this.source = items;
			}
			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new FilteredNodeEnumerator(source==null ? null:source.GetEnumerator());
			}

			private class FilteredNodeEnumerator : IEnumerator
			{
				private IEnumerator source;
				public FilteredNodeEnumerator(IEnumerator enumerator)
				{
					this.source = enumerator;
				}
				# region IEnumerator Members

				public Object Current
				{
					get 
					{
						return source.Current;
					}
				}

				public Boolean MoveNext()
				{
					if (source != null)
					{
						while (source.MoveNext())
						{
							FormattingObject node = source.Current as FormattingObject;

							if (node != null && node.Behavior.IsBlock)
								return true;
						}

						return false;
					}
					return false;
				}

				public void Reset()
				{
					if (source != null)
						source.Reset();
				}

				#endregion
			}
			# endregion
		}

		/// <summary>
		/// Enumerates an ArrayList backwards, yielding block FormattingObject nodes only.
		/// </summary>
		private class ReverseNodeEnumerable : IEnumerable
		{
			private ArrayList source;

			public ReverseNodeEnumerable(ArrayList items)
			{
				this.source = items;
			}
			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new ReverseNodeEnumerator(source);
			}

			private class ReverseNodeEnumerator : IEnumerator
			{
				private ArrayList source;
				/// <summary>
				/// Starts one past the end; MoveNext decrements before reading, so with Count 3 it
				/// visits 2, 1, 0.
				/// </summary>
				private Int32 index = 0;

				public ReverseNodeEnumerator(ArrayList items)
				{
					this.source = items;
					index = source == null ? 0:source.Count;
				}
				# region IEnumerator Members

				public Object Current
				{
					get 
					{
						// Valid only after MoveNext has returned true.
						return source[index];
					}
				}

				public Boolean MoveNext()
				{
					if (source != null)
					{
						// At index 0 the post-decrement leaves -1 and fails. The first test keeps
						// later calls from going below -1.
						while (index > -1 && index-- > 0)
						{
							FormattingObject node = source[index] as FormattingObject;

							if (node != null && node.Behavior.IsBlock)
								return true;
						}
						return false;
					}
					return false;
				}

				public void Reset()
				{
					index = source == null ? 0:source.Count;
				}

				#endregion
			}
			# endregion
		}
	}

}

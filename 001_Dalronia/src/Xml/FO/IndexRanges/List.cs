/*
 * Lays out a list block. The constructor reads the provisional distance between starts and the
 * label separation, and each Width pass derives startOffset and endOffset from the list's leading
 * and trailing spans. Begin runs a Width pass on a cloned state before normal layout starts. The
 * nested EndSpaceAdjust and StartSpaceAdjust spans wrap an existing span; when it expands by less
 * than asked, they push the shortfall back into the owning list's offsets.
 */
using AreaIterator = Dalronia.Xml.FO.Flow.Iterators.ContentCursor;
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;

namespace Dalronia.Xml.FO.IndexRanges {
    using AreaKind = Dalronia.Xml.PropertyName;
	
	internal class List : FlowContainer {

		/// <summary>
		/// startOffset and endOffset are meaningful only after Width has run, and the adjust spans
		/// below change them in place.
		/// </summary>
		private double startOffset, endOffset, distanceBetweenStarts, labelSeparation;
	
		protected List( Dalronia.Xml.FO.Formatting.Elements.FoElement listElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer, Area parentArea ) : 
								 base( parentArea, listElement, renderer ) {}

		public List( Area parentArea, Dalronia.Xml.FO.Formatting.Elements.FoElement listElement, Dalronia.Xml.FO.Core.PageMasters.FoDocumentRenderer renderer ) : 
										base( parentArea, listElement, renderer ) {
			// Both distances are resolved to absolute lengths, using the parent block's
			// inline-progression dimension as the basis.
			distanceBetweenStarts = element[XslFoSchema.ProvisionalDistanceBetweenStartsAttribute].GetAbsolute(tracker, BlockProperties.InlineProgressionDimOfParentBlock);
			labelSeparation = element[XslFoSchema.ProvisionalLabelSeparationAttribute].GetAbsolute(tracker, BlockProperties.InlineProgressionDimOfParentBlock);
		}

		public static Area Create( Dalronia.Xml.FO.Formatting.Elements.FoElement listElement, Area parentArea, LayoutState state ) {
			return new List( parentArea, listElement, state.State );
		}

		public override AreaKind Display {
			get {
				return AreaClasses.ListBlock;
			}
		}

		protected override BreakFlag Begin( LayoutState state ) {
			// The measuring pass works on a clone wrapped in fresh spans with no border
			// dimensions, so the original state reaches base.Begin unchanged.
			LayoutState copy = state.Clone();
			Borders.ExpandableSpan outer = new Borders.ExpandableSpan( state.Trailing, state.Trailing );
			Borders.ExpandableSpan inner = new Borders.ExpandableSpan( outer, outer, Borders.Dimension.None, Borders.Dimension.None );
			inner.Start = state.Leading.Start;
			inner.End = state.Leading.End;
			copy.Trailing = outer;
			copy.Leading = inner;
			Width( copy, element.CreateLayoutItem(state, null), true );
			return base.Begin(state);
		}

		/// <summary>
		/// Width expects Leading and Trailing to be ExpandableSpans, as Begin sets them up, and it
		/// always returns true.
		/// </summary>
		public override bool Width( LayoutState state, AreaIterator items, bool force ) {
			Borders.ExpandableSpan outer = state.Trailing as Borders.ExpandableSpan;
			Borders.ExpandableSpan inner = state.Leading as Borders.ExpandableSpan;
			inner = new Borders.ExpandableSpan( inner, outer, borders.Start, borders.End );
			inner.Start -= offsets.Spacing.Start.Width+offsets.Lengths.Start.Length;
			inner.End -= offsets.Spacing.End.Width+offsets.Lengths.End.Length;
			// This widens the inner span so it can hold at least one distance between starts.
			if ( inner.MainExtent < distanceBetweenStarts ) {
				inner.Expand( distanceBetweenStarts-inner.MainExtent );
			}
			// This raises the stored field, so the change persists into later passes and into
			// clones.
			if ( distanceBetweenStarts < labelSeparation ) {
				distanceBetweenStarts = labelSeparation;
			}
			endOffset = outer.Start+inner.End;
			// For example, outer.End 0, inner.Start 10, a distance of 24 and a separation of 6
			// give startOffset 0+10-24+6 = -8.
			startOffset = outer.End+inner.Start-distanceBetweenStarts+labelSeparation;

			LayoutState copy = state.Clone();
			copy.Leading = inner;
			copy.Trailing = outer;
			if ( items.IsFinished() ) {
				AreaIterator item;
				while( items.IsFinished() ) {
					item = items.Next(state);
					Area area = item.CreateBox(this, state);
					if ( area != null ) {
						area.Width( copy, item, force );
					}
				}
			} else {
				items.Skip();
			}
			// endOffset is capped here; with an outer extent of 400, startOffset -8 and separation
			// 6, it may be at most 414.
			if ( endOffset > outer.MainExtent-startOffset+labelSeparation ) {
				endOffset = outer.MainExtent-startOffset+labelSeparation;
			}
			return true;
		}

		/// <summary>
		/// The clone keeps the resolved distances but not the computed offsets, which its next
		/// Width pass sets.
		/// </summary>
		protected override FlowContainer Clone() {
			List clone = new List( element, tracker.Context, parent );
			clone.distanceBetweenStarts = distanceBetweenStarts;
			clone.labelSeparation = labelSeparation;
			return clone;
		}

		public double StartOffset { 
			get { return startOffset; } 
		}

		public double EndOffset { 
			get { return endOffset; } 
		}

		public class EndSpaceAdjust : Borders.ExpandableSpan {

			private List list;
			private Borders.ExpandableSpan limit;
			private bool active = true;

			/// <summary>
			/// The new box ends startOffset before the limit's end. The loop marks this adjuster
			/// inactive if an ancestor span below the limit already adjusts for the same list, so a
			/// shortfall changes the list only once.
			/// </summary>
			private EndSpaceAdjust( Borders.ExpandableSpan span, Borders.ExpandableSpan limitSpan, Borders.FlowBox box, List owner ) : base(box,span) {
				list = owner;
				limit = limitSpan;
				EndNeighbor = span.Parent; StartNeighbor = span; StartOffset = 0.0; EndOffset = 0.0;
				for ( Borders.ExpandableSpan current=StartNeighbor; current!=null&&current!=limit; current=current.Parent )
					if ( current is EndSpaceAdjust && ((EndSpaceAdjust)current).list == list ) {
						active = false; break;
					}
			}
			
			public static EndSpaceAdjust Create( List owner, Borders.ExpandableSpan span, Borders.ExpandableSpan limitSpan ) {
				Borders.FlowBox box = span.Clone();
				box.End = limitSpan.End-owner.startOffset;

				return new EndSpaceAdjust( span, limitSpan, box, owner );
			}
			protected override Double ExpandEnd( Double value, Int32 level, Borders.ExpandableSpan origin ) {
				// The shortfall is value minus retVal; for example, 10 asked and 4 granted gives
				// 6. It lowers startOffset when level is under this span's depth below the limit,
				// and it raises endOffset when level is above zero. Both can apply.
				EndOffset = list.EndOffset+list.StartOffset-limit.MainExtent-list.labelSeparation;
				Double retVal = base.ExpandEnd(value, level, origin);
				if ( level < Depth-limit.Depth && active ) {
					list.startOffset -= (value-retVal);
				}
				if ( level > 0 && active ) {
					list.endOffset += (value-retVal);
				}
				return retVal;
			}

		}

		/// <summary>
		/// This mirrors EndSpaceAdjust on the start side. The offsets swap roles: the box starts
		/// endOffset before the limit's start, and a shortfall lowers endOffset and raises
		/// startOffset.
		/// </summary>
		public class StartSpaceAdjust : Borders.ExpandableSpan {

			private List list;
			private Borders.ExpandableSpan limit;
			private bool active = true;

			private StartSpaceAdjust( Borders.ExpandableSpan span, Borders.ExpandableSpan limitSpan, Borders.FlowBox box, List owner ) : base(box,span) {
				list = owner;
				limit = limitSpan;
				EndNeighbor = span; StartNeighbor = span.Parent; StartOffset = 0.0; EndOffset = 0.0;
				for ( Borders.ExpandableSpan current=StartNeighbor; current!=null&&current!=limit; current=current.Parent )
					if ( current is StartSpaceAdjust && ((StartSpaceAdjust)current).list == list ) {
						active = false; break;
					}
			}
			
			public static StartSpaceAdjust Create( List owner, Borders.ExpandableSpan span, Borders.ExpandableSpan limitSpan ) {
				Borders.FlowBox box = span.Clone();
				box.Start = limitSpan.Start-owner.endOffset;

				return new StartSpaceAdjust( span, limitSpan, box, owner );
			}
			protected override Double ExpandStart( Double value, Int32 level, Borders.ExpandableSpan origin ) {
				StartOffset = list.StartOffset+list.EndOffset-limit.MainExtent-list.labelSeparation;
				Double retVal = base.ExpandStart(value, level, origin);
				if ( level < Depth-limit.Depth && active ) {
					list.endOffset -= (value-retVal);
				}
				if ( level > 0 && active ) {
					list.startOffset += (value-retVal);
				}
				return retVal;
			}

		}

	}

}

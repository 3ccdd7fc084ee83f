/*
 * Lays out one run of flow content that shares a span setting as a set of columns inside the
 * nearest enclosing BalancedColumnArea. Position wraps a buffered content iterator and records the
 * span value of the first element it sees, so the run ends when a different span begins. Format
 * picks the column geometry through GetColumns and formats the content into one InlineArea. It
 * then cuts that area at the splits found by the ColumnChain, keeps the pieces as children, and
 * moves the shared iterator past the consumed content. blockOffset, captured in Format, later
 * shifts rendering and the box conversions in Process, ToOuter and ToInner.
 */
using ContentMarkerState = Dalronia.Xml.FO.Core.PageMasters.MarkerState.ContentMarkerState;
using ElementNames = Dalronia.Xml.FO.Formatting.XslFoSchema;
using ElementType = Dalronia.Xml.PropertyName;
using System;
using System.Collections;

using Dalronia.Core;
using Dalronia.Drawing.Fonts;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.IndexRanges;

namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;
	internal class ColumnSetFormatter : AlignmentContext
	{
		#region Position
		/// <summary>
		/// Cursor over one span group. It delegates movement to the shared buffered iterator but
		/// decides on its own when the group ends, by comparing span values.
		/// </summary>
		public class Position : ContentCursor
		{
			ContentIterator.BufferedContentIterator iterator;
			int spanType;
			FoElement spanElement;
			LayoutState layoutState;
			System.Collections.ArrayList pendingItems = new System.Collections.ArrayList();
			public Position( ContentIterator.BufferedContentIterator sequence, LayoutState state )
			{
				iterator = sequence;
				// Peeks through a clone so the real sequence is not advanced; if there is no next
				// element, spanType stays 0 and spanElement stays null.
				ContentCursor next = sequence.Clone(null).Next(state);
				if(next != null)
				{
					spanType = next.Element[ElementNames.SpanAttribute].Type;
					spanElement = next.Element;
				}

				layoutState = state;
			}

			public int ElementType { get { return spanType; } }
			public ContentIterator.BufferedContentIterator Sequence { get { return iterator; } }
			public System.Collections.ArrayList Items { get { return iterator.Pending; } }

			#region ContentCursor Members

			bool ContentCursor.IsPositioned { get {return true;} }

			bool ContentCursor.IsFinished()
			{
				// The group counts as finished only when the iterator clone is finished and the
				// element it yields next has the same span value. For span value 3, that element
				// must also be the same span element object; otherwise a new group starts and this
				// returns false.
				ContentCursor copy = iterator.Clone( null );
				if( copy.IsFinished() )
				{
					ContentCursor next = copy.Next( layoutState );

					if( next.Element[ElementNames.SpanAttribute].Type != spanType || (spanType == 3 && (object)next.Element != (object)spanElement) )
						return false;
					else
						return true;
				}
				else
					return false;
			}

			void ContentCursor.Reset()
			{
			}

			ContentCursor ContentCursor.Next( LayoutState state )
			{
				return iterator.Next( state );
			}

			/// <summary>
			/// Every box created from this cursor is a fresh ColumnSetFormatter under the given
			/// parent.
			/// </summary>
			AlignmentContext ContentCursor.CreateBox( AlignmentContext parent, LayoutState state )
			{
				return new ColumnSetFormatter( parent, state.State );
			}

			ContentCursor ContentCursor.Clone( ContentCursor source )
			{
				// MemberwiseClone is shallow, so the copy shares the same iterator and advancing
				// one advances the other.
				return MemberwiseClone() as ContentCursor;
			}

			/// <summary>
			/// Callers must not ask this cursor for HasNext; it always throws.
			/// </summary>
			bool ContentCursor.HasNext()
			{
				throw new Exception( "Invalid call" );
			}

			void ContentCursor.Skip()
			{
				iterator.Skip();
			}

			FoElement ContentCursor.Element { get { return iterator.Element; } }
			void ContentCursor.SetElement(FoElement element) {}
			#endregion
		}
		#endregion
		AlignmentContext parent;
		BlockProperties properties;
		FoElement element;
		Placement placement;
		Orientation writingMode;
		BoxEdges borders;
		System.Collections.ArrayList children;
		/// <summary>
		/// Distance already used in the block direction when Format ran. Process, ToOuter and
		/// ToInner shift by it relative to the parent's flow range.
		/// </summary>
		double blockOffset;


		/// <summary>
		/// Takes element and writing mode from the parent, so the parent must already be set up.
		/// The placement starts empty until Format arranges it.
		/// </summary>
		public ColumnSetFormatter( AlignmentContext parent, FoDocumentRenderer renderer )
		{
			this.parent = parent;
			properties = new BlockProperties( this, renderer );
			element = this.parent.Element;
			writingMode = this.parent.BlockProgression;
			children = new System.Collections.ArrayList();
			borders = new BoxEdges( writingMode );
			placement = Placement.CreateEmpty();
		}

		#region AlignmentContext

		public AlignmentContext Parent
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

		public IAreaBehavior Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		public AreaKind Display
		{
			get
			{
				return AreaClasses.SpanReference;
			}
		}

		public Orientation BlockProgression
		{
			get
			{
				return writingMode;
			}
		}

		public bool IsRelative
		{
			get
			{
				return true;
			}
		}

		public bool IsFloating
		{
			get
			{
				return false;
			}
		}

		public bool IsPositioned
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Breaking and stretching are left to the parent.
		/// </summary>
		public bool CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
		}

		public bool CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
		}

		public BoxEdges Edges
		{
			get
			{
				return borders;
			}
		}

		public FlowBox ContentArea
		{
			get
			{
				return placement.FinalArea;
			}
		}

		public FlowBox FlowRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		public Placement Placement
		{
			get
			{
				return placement;
			}
		}

		public FoElement Element
		{
			get
			{
				return element;
			}
		}

		public FlowBox ClipRange
		{
			get
			{
				return placement.OuterArea;
			}
		}

		public BlockProperties Properties
		{
			get
			{
				return properties;
			}
		}

		/// <summary>
		/// Always returns null; content enters only through a Position passed to Format.
		/// </summary>
		public ContentCursor CreateCursor( LayoutState state, ContentCursor cursor )
		{
			return null;
		}

		#endregion

		/// <summary>
		/// Walks up from the parent to the first BalancedColumnArea and returns null when there is
		/// none. Span value 2 reuses that area's columns, value 3 builds its own columns from the
		/// span element's attributes, and any other value gives one full-width column.
		/// </summary>
		ColumnInfo GetColumns( int spanType, LayoutState state, ColumnSetFormatter.Position position )
		{
			AlignmentContext area = parent;
			while( area != null && !(area as BalancedColumnArea != null) )
				area = area.Parent;
			if( area != null )
			{
				ColumnInfo available = (area as BalancedColumnArea).Columns;

				ColumnInfo result = new ColumnInfo();
				result.IsBalanced = true;
				if( spanType == 2 )
				{
					result.Columns = new FlowBox[available.Columns.Length];
					for( int i = 0; i < available.Columns.Length; i++ )
					{
						FlowBox column = available.Columns[i].Clone();
						column.CrossStart -= available.ColumnGap;
						result.Columns[i] = column;
					}
				}
				else if( spanType == 3 )
				{
					FoElement spanElement = position.Sequence.Clone( null ).Next(null).Element;
					// The column count is at least 1, so a missing or zero count still yields one
					// column.
					int count = Math.Max( 1, (int)spanElement[ElementNames.ColumnCountAttribute].ToLength( properties, double.NaN ).ToNumber( properties ) );

					double gap = spanElement[ElementNames.ColumnGapAttribute].ToLength( properties, state.Leading.MainExtent ).GetPoints();
					if( double.IsNaN(gap) )
					{
						properties.Diagnostics.Warnings.Add( new Warning(
							"Invalid attribute value.",
							"FO",
							ErrorLocation.Create( element, ElementNames.ColumnGapAttribute, element )
						) );
						// An unresolvable gap logs a warning and falls back to 12.
						gap = 12;
					}

					// Example: main extent 300, count 3, gap 12 gives a width of (300-24)/3 = 92,
					// so each later column is offset by 104.
					double columnWidth = (state.Leading.MainExtent - (count-1)*gap)/count;
					result.Columns = new FlowBox[count];
					for( int i = 0; i < count; i++ )
					{
						FlowBox column = state.Leading.Clone();
						// For i = 1 of 3, Start drops by 104 and End drops by 104, leaving a
						// 92-wide band; column 0 keeps Start, column 2 keeps End.
						column.Start -= i*(gap + columnWidth);
						column.End -= (count-i-1)*(gap + columnWidth);
						column.CrossStart -= available.ColumnGap;
						result.Columns[i] = column;
					}
					result.IsBalanced = true;
				}
				else
				{
					result.Columns = new FlowBox[1];
					FlowBox column = state.Leading.Clone();
					column.CrossStart -= available.ColumnGap;
					result.Columns[0] = column;
				}
				return result;
			}
			else
				return null;
		}

		/// <summary>
		/// Merges the space before the leading block children of a column. Once a child cannot
		/// absorb the accumulated space, the whole column is shifted up by the surplus, limited by
		/// the room that floats leave.
		/// </summary>
		static void CollapseSpaceBefore( InlineArea area )
		{
			SpaceSpecifier space = new SpaceSpecifier();
			double shift = 0;

			IList items = area.Children as IList;
			for( int i = 0; i < items.Count; i++ )
			{
				AreaBase child = items[i] as AreaBase;
				if( child != null && child.Behavior.IsBlock )
				{
					child.ApplySpace( space, true );
					// When the child absorbs the space, its before and after space join the
					// specifier and the child is flagged for re-layout; the loop then carries on
					// to the next block.
					if( child.Adjust( space.IsConditional, space.Value, true ) )
					{
						space.MergeLengths( new FuzzyNumber[] { child.Edges.BeforeEdge.Space, child.Edges.AfterEdge.Space } );
						child.IsDirty = true;
					}
					else
					{
						// Surplus is the child's distance from the content start minus the
						// smallest combined space. If no child stops the loop, shift stays 0.
						shift = child.Offset - child.ContentArea.CrossStart - FuzzyNumber.Combine( child.Edges.BeforeEdge.Space, space.Value, space.IsConditional ).Minimum;
						break;
					}
				}
			}

			double start = -area.FlowRange.CrossEnd;
			double end = area.FlowRange.CrossEnd;

			foreach( RelativePosition floating in area.Floats )
				floating.AdjustSpan( area, ref start, ref end );

			// Clamps the shift to the gap between the flow start and the float-adjusted start, so
			// content never moves past floats.
			shift = Math.Min( shift, area.FlowRange.CrossStart - start );
			for( int i = 0; i < area.Children.Count; i++ )
			{
				AreaBase child = items[i] as AreaBase;
				if( child != null && child.Behavior.IsBlock )
				{
					child.Offset -= shift;
				}
			}

			area.RelativeOffset.Y -= shift;
			area.Placement.AfterEdge -= shift;

			area.ApplyFloatOffsets();
		}

		public BreakFlag Format( LayoutState state, ContentCursor cursor )
		{
			Position position = cursor as Position;
			ColumnInfo columns = GetColumns(position.ElementType, state, position);
			if( columns == null )
				throw new Exception("Can not find columns in parent RegionBodyReferecne");

			// Works on a clone so the normalized leading box and new float chain do not leak back
			// to the caller.
			state = state.Clone();

			FlowBox area = state.Leading.Clone();
			// Folds CrossStart into CrossEnd and zeroes it, so the layout box begins at 0 in the
			// block direction.
			area.CrossEnd += area.CrossStart;
			area.CrossStart = 0;
			placement.Arrange(area, this);
			state.Leading.CrossEnd += state.Leading.CrossStart;
			state.Leading.CrossStart = 0;
			state.Leading.End = columns.Columns[0].End;
			blockOffset = state.Current.Add;
			// The chain tracks floats across the columns. The last flag is true only when space is
			// already used and the parent already has children.
			state.Floats = new BreakChain.ColumnChain( parent.Parent as BalancedColumnArea, state.Leading.CrossExtent - blockOffset, columns.Columns.Length, (state.Current.Add > 0 && parent.Children.Count > 0) );


			InlineArea flow = new InlineArea( this, element, properties.Context, cursor.Element );
			BreakFlag result = flow.Format( state, position );

			// While content remains, the last chain entry's column and page constraints are reset
			// to negative infinity.
			if( position.Sequence.IsFinished() == false )
			{
				state.Floats.Last.Constraint.Column = Single.NegativeInfinity;
				state.Floats.Last.Constraint.Page = Single.NegativeInfinity;
				state.Floats.Last.Constraint.Unbounded = false;
			}

			float breakPosition = (parent.Parent as BalancedColumnArea).TargetWidth;
			// The flag passed on is true when the iterator is exhausted but the span group itself
			// still continues.
			Split[] splits = state.Floats.FindSplits( out breakPosition, position.Sequence.IsFinished() && !((ContentCursor)position).IsFinished(), flow );
			bool handled = false;
			bool forced = false;
			if( splits != null )
			{
				// Walks splits from last to first. The first usable one met becomes the pending
				// split and decides where the iterator resumes.
				for( int i = splits.Length-1; i >= 0; i-- )
				{
					if( splits[i] != Split.Terminal )
					{
						if( splits[i] != null )
						{
							if( handled == false )
								(parent.Parent as BalancedColumnArea).PendingSplit = splits[i] as BreakChain.ColumnChain.WrappedSplit;

							BreakChain.ColumnChain.WrappedSplit wrapped = splits[i] as BreakChain.ColumnChain.WrappedSplit;
							if( wrapped.inner.Owner == null )
								wrapped.inner.Owner = flow;
							if( wrapped.Owner == null )
								wrapped.Owner = flow;
							flow.PendingFloats = wrapped.PendingItems;

							double width = Split.MeasureWidth( flow, ref splits[i] );
							AreaSplit areaSplit = splits[i] as AreaSplit;
							if( handled == false )
							{
								handled = true;
								// Points the shared sequence at the content left after the split,
								// so the next Format call resumes there. Floats moved into the
								// second part are detached from their parents.
								ContentIterator.BufferedContentIterator rest = areaSplit.SecondArea.CreateCursor( state, null ) as ContentIterator.BufferedContentIterator;

								position.Sequence.SetChild( rest.Child, rest.Element.Contents[rest.ChildIndex] as FoElement );
								position.Sequence.Pending = new System.Collections.ArrayList( rest.Pending );
								foreach( AlignmentContext moved in (areaSplit.SecondArea as InlineArea).Floats )
									(moved.Parent.Children as System.Collections.ArrayList).Remove( moved );

								position.Sequence.IsCompleted = rest.IsCompleted;
								
								if( properties.Context.CurrentFlow is ContentMarkerState )
									(properties.Context.CurrentFlow as ContentMarkerState).state = (parent.Parent as BalancedColumnArea).PendingSplit.SplitKind;
							}

							// Makes the first part's extent equal the measured width. Example:
							// width 200 with BeforeEdge 20 sets AfterEdge to 180.
							areaSplit.FirstArea.Placement.AfterEdge = width - areaSplit.FirstArea.Placement.BeforeEdge;
							// A second part only becomes a visible column when a non-terminal
							// split follows it; it is shifted across to line up with column i+1.
							if( i < splits.Length-1 && splits[i+1] != Split.Terminal && areaSplit.SecondArea != null )
							{
								InlineArea column = areaSplit.SecondArea as InlineArea;
								CollapseSpaceBefore( column );
								column.Shift = columns.Columns[0].Start - columns.Columns[i+1].Start;
								children.Add( column );
							}
						}
						else
						{
							forced = true;
							handled = true;
						}
					}
				}
			}
			// The main flow is added last, after any split-off columns.
			CollapseSpaceBefore( flow );

			children.Add( flow );

			(parent.Parent as BalancedColumnArea).TargetWidth = breakPosition;

			// The set is as tall as its tallest child.
			double height = 0;
			foreach( AlignmentContext child in children )
				height = Math.Max( height, child.ContentArea.CrossExtent );

			placement.AfterEdge = height - state.Leading.CrossStart;
			placement.BeforeEdge = state.Leading.CrossStart;

			// A forced split (null entry) keeps the result from being marked Last even when the
			// group is finished.
			if( !forced && cursor.IsFinished() )
				result.Type = FormatResultType.Last;

			// Hands floats to the column area, stopping at the pending split's order so floats
			// after the cut stay for the next pass.
			BreakChain.ColumnChain.WrappedSplit lastSplit = (parent.Parent as BalancedColumnArea).PendingSplit;
			(parent.Parent as ColumnArea).Items.AddRange( state.Floats.Items, 0, lastSplit == null ? state.Floats.Items.Count : lastSplit.SplitOrder, false );

			return result;
		}

		public bool Complete( LayoutState state, bool force )
		{
			bool result = true;
			// Calls Complete on every child, even after one fails, and reports false if any
			// failed.
			foreach( AlignmentContext child in children )
				if( child.Complete(state, force ) == false )
					result = false;
			return result;
		}

		public bool Width( LayoutState state, ContentCursor cursor, bool exact )
		{
			return false;
		}

		public void Process( AreaRenderer renderer, Point2D origin )
		{
			// Shifts the render origin along the writing mode's end vector by blockOffset minus
			// the parent's flow start.
			renderer.Render( this, origin + (blockOffset - parent.FlowRange.CrossStart)*writingMode.EndVector );
		}

		public void PaintBackground( BackgroundPainter painter, Point2D origin )
		{
		}

		public void DrawCellBorder( BorderRenderer painter, Point2D origin )
		{
		}

		public ICollection Children { get { return children; }}

		public double FontSize { get {return element.ComputeFontSize(properties.Configuration.Fonts.FontSize);} }
		public IFont Font { get {return element.Font2;} }
		public int ChildCount { get{ return 0;} }

		public Offset RelativeOffset	{ get { return null; } }

		/// <summary>
		/// Example: blockOffset 30 and parent CrossStart 10 give offset 20, raising CrossStart by
		/// 20 and lowering CrossEnd by 20.
		/// </summary>
		public FlowBox ToOuter( FlowBox box )
		{
			double offset = (blockOffset - parent.FlowRange.CrossStart);
			box = box.Clone();
			box.CrossStart += offset;
			box.CrossEnd -= offset;

			return box;
		}

		/// <summary>
		/// Exact inverse of ToOuter for the same offset.
		/// </summary>
		public FlowBox ToInner( FlowBox box )
		{
			double offset = (blockOffset - parent.FlowRange.CrossStart);
			box = box.Clone();
			box.CrossStart -= offset;
			box.CrossEnd += offset;

			return box;
		}

	}
}

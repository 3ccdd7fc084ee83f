/*
 * Lays out child areas in a box derived from the parent's box minus borders, padding and spacing,
 * keeping its own LayoutState for the children. Each Format call reruns PrepareLayout and formats
 * the children through the base class with that inner state. On a clearing result it runs
 * ApplySplit once, which finds a split in the float chain and points the cursor at the content
 * after it. Split moves children into a new ColumnArea, and Complete may redistribute height
 * inside a Region that is not yet laid out.
 */
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.FO.Layout.Markers;
using XslFoSchema = Dalronia.Xml.FO.Formatting.XslFoSchema;
using AreaClasses = Dalronia.Xml.FO.Formatting.AreaClasses;

namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;

	/// <summary>
	///  Area
	/// </summary>		

	internal class ColumnArea : ContainerAreaBase
	{		

		#region private vars

		protected bool isFormatted;
		protected int referenceOrientation;
		protected FoElement element;
		protected Offset segment;
		/// <summary>
		/// State given to the children. PrepareLayout rebuilds its Leading and Trailing boxes on
		/// every Format call.
		/// </summary>
		protected internal LayoutState innerState;
		/// <summary>
		/// Makes ApplySplit run once, whether Format or Complete reaches it first.
		/// </summary>
		protected bool splitApplied;
		protected ItemList items = new ItemList();
		/// <summary>
		/// Fit result of the previous Complete call, compared with isLast to decide on height
		/// distribution.
		/// </summary>
		protected bool lastFit = true;

		#endregion
		#region ctor

		public ColumnArea( AlignmentContext parentArea, FoDocumentRenderer renderer, FoElement foElement ) : base( parentArea, parentArea.Element, renderer )
		{
			this.element = foElement;
			if ( element != null )
			{
				writingMode = WritingModeParser.Parse( element[ XslFoSchema.WritingModeAttribute ] );
				// Normalizes the orientation for inputs from -360 upward: -90 gives 270, and 90
				// stays 90.
				referenceOrientation = ( ( int ) element[ XslFoSchema.ReferenceOrientationAttribute ].ToLength( this.tracker, Double.NaN ).ToNumber( null ) + 360 ) % 360;
				offsets = Placement.Create( this, foElement );
			}
			else
			{
				writingMode = parent.BlockProgression;
				referenceOrientation = 0;
				offsets = Placement.Create( this, ( FoElement ) null );
			}
			borders = new BoxEdges( writingMode );
			innerState = new LayoutState( renderer );
			// The inner state starts pending, with fresh space specifiers and a run whose bounds
			// are all negative infinity.
			innerState.IsPending = true;
			innerState.Initial = new SpaceSpecifier();
			innerState.Working = new SpaceSpecifier();
			innerState.Final = new SpaceSpecifier();
			innerState.Current = new SpaceSpecifier();
			innerState.Run = new FloatBounds( Single.NegativeInfinity, Single.NegativeInfinity, Single.NegativeInfinity );
		}

		#endregion
		#region Properties

		public override Offset RelativeOffset
		{
			get
			{
				return segment;
			}
		}

		public ItemList Items
		{
			get
			{
				return items;
			}
		}


		public override IAreaBehavior Behavior
		{
			get
			{
				return BreakKind.Absolute;
			}
		}

		public override AreaKind Display
		{
			get
			{
				return AreaClasses.RegionReference;
			}
		}

		public override bool IsFloating
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Follows the parent; assignments are ignored.
		/// </summary>
		public override bool CanBreak
		{
			get
			{
				return parent.CanBreak;
			}
			set
			{
			}

		}

		public override bool CanStretch
		{
			get
			{
				return parent.CanStretch;
			}
			set
			{
			}

		}

		/// <summary>
		/// Граничные параметры
		/// </summary>
		public override FlowBox ClipRange
		{
			get
			{
				return this.offsets.PaddedArea;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// The new area copies offsets, borders and start/end lengths, then takes over second and
		/// every child after it. Example: children a, b, c with first b and a new second x become
		/// a, b, x, c. Then x and c move to the returned area, and this area keeps a and b.
		/// </summary>
		public override AreaBase Split( AlignmentContext first, AlignmentContext second, int order )
		{
			ColumnArea area = new ColumnArea( parent, tracker.Context, element );
			area.offsets = offsets.Clone();
			area.borders = borders.Clone();
			area.children = new ArrayList();
			area.startLength = startLength;
			area.endLength = endLength;

			if ( children.IndexOf( second ) == -1 )
			{
				children.Insert( children.IndexOf( first ) + 1, second );
			}

			for ( int i = children.IndexOf( second ); i < children.Count; i++ )
			{
				AlignmentContext child = children[ i ] as AlignmentContext;
				child.Parent = area;
				area.children.Add( child );
			}
			children.RemoveRange( children.IndexOf( second ), children.Count - children.IndexOf( second ) );
			return area;
		}

		public override BreakFlag Format( LayoutState state, ContentCursor cursor )
		{
			PrepareLayout( state );
			if ( isFormatted )
			{
				return BreakFlag.Create( true, FormatResultType.Completed );
			}

			// Children are formatted with innerState, not with the caller's state.
			BreakFlag result = base.Format( innerState, cursor );
			if ( result.IsClearing )
			{
				ApplySplit( cursor );
				isFormatted = true;
			}
			return result;
		}

		protected virtual void PrepareLayout( LayoutState state )
		{
			if ( state != null )
			{
				offsets.Arrange( state.Leading.Clone( writingMode, -referenceOrientation ), this );

				
				BoxSpacing lengths = offsets.ResolvedLengths;
				SideSet spacing = offsets.ResolvedSpacing;
				
				FuzzyNumber space;	
				Dimension.DimensionType startType = borders.Start.Type;
				if ( startType == Dimension.DimensionType.Indent  )
				{
					state.Leading.Start = state.Trailing.Start - borders.Start.Length;
				}
				else
				{
					space = borders.Start.Space;
					state.Leading.Start -= space.Minimum + spacing.Start.Width + lengths.Start.Length;
				}
				Dimension.DimensionType endType = borders.End.Type;
				if ( endType == Dimension.DimensionType.Indent )
				{
					state.Leading.End = state.Trailing.End - borders.End.Length;
				}
				else
				{
					space = borders.End.Space;
					state.Leading.End -= space.Minimum + spacing.End.Width + lengths.End.Length;
				}
				state.Leading.CrossStart -= borders.BeforeEdge.Space.Minimum + lengths.Before.Length + spacing.BlockBefore.Width;
				state.Leading.CrossEnd -= borders.AfterEdge.Space.Minimum + lengths.After.Length + spacing.BlockAfter.Width;

				offsets.Arrange( state.Leading.Clone( writingMode, -referenceOrientation ), this );

				
				segment = new Offset( -offsets.Start, -offsets.BeforeEdge );
				innerState.Leading = offsets.OuterArea.Clone();
				innerState.Trailing = offsets.OuterArea.Clone();
				
				// For one overflow value type, the float chain is limited to the outer cross
				// extent; for any other, its limit is NaN. The run is then added as the chain's
				// first entry.
				if ( element != null && element[ XslFoSchema.OverflowAttribute ].Type == 7 )
				{
					innerState.Floats = new BreakChain.MultiWidthChain( offsets.OuterArea.CrossExtent );
				}
				else
				{
					innerState.Floats = new BreakChain.MultiWidthChain( Double.NaN );
				}
				innerState.Floats.Add(innerState.Run, null, this);

			} 
		}

		protected virtual void ApplySplit( ContentCursor cursor )
		{
			if ( splitApplied )
			{
				return;
			}
			splitApplied = true;

			float cost;
			// Only the first split found is measured and used.
			Split[] splits = innerState.Floats.FindSplits( out cost, false, null );
			if ( splits != null )
			{
				Dalronia.Xml.FO.Flow.Iterators.Split.MeasureWidth( this, ref splits[ 0 ] );
				if ( cursor != null )
				{
					// When the first split is an AreaSplit with a second area, the cursor gets a
					// child cursor for that area's first child, so formatting continues there.
					AreaSplit areaSplit = splits[ 0 ] as AreaSplit;
					if ( areaSplit !=null && areaSplit.SecondArea != null )
					{
					( cursor as ContentIterator ).SetChild( ( ( areaSplit.SecondArea.Children as IList )[ 0 ] as AlignmentContext ).CreateCursor( innerState, cursor ), ( ( areaSplit.SecondArea.Children as IList )[ 0 ] as AlignmentContext ).Element );
					}
				
				}
			}
		}

		public override bool Complete( LayoutState state, bool isLast )
		{
			// Passing null applies the split without moving any cursor. If Format has already
			// applied it, this call returns at once.
			ApplySplit( null );

			bool fits = base.Complete( state, isLast );
			Region region = parent as Region;
			if ( element  != null && region != null && !region.IsLaidOut )
			{
				// Height is distributed only when the area fits and lastFit ^ isLast is true. The
				// result is stored as lastFit for the next call.
				if ( fits && lastFit ^ isLast )
				{
					LayoutHelper.DistributeHeight( this, element, items );
				}
			}
			lastFit = fits;
			return fits;
		}

	
		/// <summary>
		/// This area has no begin break flag and no end step.
		/// </summary>
		protected override BreakFlag Begin( LayoutState state )
		{
			return null;
		}

		protected override void End( LayoutState state )
		{
		}

		#endregion

		#region Visitor support
		
		public override void Process( AreaRenderer renderer, Point2D origin )
		{
			// Stores the absolute position as origin plus segment transformed by the writing mode,
			// before rendering.
			segment.Position = origin + segment * writingMode;
			renderer.Render( this, origin );
		}

		public override void PaintBackground( BackgroundPainter painter, Point2D origin )
		{
			painter.PaintBackground( origin, offsets.BorderArea, element );
		}

		public override void DrawCellBorder( BorderRenderer painter, Point2D origin )
		{
			painter.DrawCellBorder( origin, offsets.BorderArea, offsets.PaddedArea, offsets.Lengths );
		}

		#endregion
		public override int ChildCount
		{
			get
			{
				return referenceOrientation;
			}
		}

		
	}

}

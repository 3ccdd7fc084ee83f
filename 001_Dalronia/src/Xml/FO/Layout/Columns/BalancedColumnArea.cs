/*
 * Lays out a multi-column region body. A LayoutContainer made in the constructor holds the main
 * flow, and before-float and footnote areas are created on first access and appended to the same
 * children list. Each Format call first runs PrepareLayout, which shrinks the parent's box by
 * borders, padding and spacing, moves queued markers from the current flow into the float areas,
 * and builds the column boxes. When the main area returns a clearing result, ApplySplit trims both
 * float areas back to PendingSplit and splits them to fit the remaining height.
 */
using Area = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting.Elements;
using XslFoSchema = Dalronia.Xml.FO.Formatting.XslFoSchema;
using AreaClasses = Dalronia.Xml.FO.Formatting.AreaClasses;

namespace Dalronia.Xml.FO.Layout.Columns
{
    using AreaKind = Dalronia.Xml.PropertyName;

	/// <summary>
	/// Область, создаваемая для многоколоночных блоков
	/// </summary>

	internal class BalancedColumnArea : ColumnArea
	{

		#region private vars

		private BeforeFloatArea beforeFloatArea;
		private FootnoteArea footnoteArea;
		private LayoutContainer mainArea;
		private ColumnInfo columns;
		/// <summary>
		/// When set, ApplySplit uses its column and line positions to trim the footnote and
		/// before-float lists.
		/// </summary>
		public BreakChain.ColumnChain.WrappedSplit PendingSplit;
		public float TargetWidth = float.NegativeInfinity;

		#endregion
		#region ctor

		public BalancedColumnArea( AlignmentContext parentArea, FoDocumentRenderer renderer, FoElement foElement )
			: base( parentArea, renderer, foElement )
		{
			borders = new BoxEdges( writingMode );
			mainArea = new LayoutContainer( this, renderer, element );
			this.children.Add( mainArea );
		}

		#endregion
		#region Properties

		/// <summary>
		/// Reading this property creates the area and adds it to children. Use HasBeforeFloat to
		/// test without creating it.
		/// </summary>
		public BeforeFloatArea BeforeFloat
		{
			get
			{
				if ( beforeFloatArea == null )
				{
					beforeFloatArea = new BeforeFloatArea( this, tracker.Context );
					children.Add( beforeFloatArea );
				}
				return beforeFloatArea;
			}
		}

		public bool HasBeforeFloat
		{
			get
			{
				return !(beforeFloatArea == null);
			}
		}

		/// <summary>
		/// Created lazily, like BeforeFloat. Use HasFootnote to test without creating it.
		/// </summary>
		public FootnoteArea Footnote
		{
			get
			{
				if ( footnoteArea == null )
				{
					footnoteArea = new FootnoteArea( this, tracker.Context );
					children.Add( footnoteArea );
				}
				return footnoteArea;
			}
		}

		public bool HasFootnote
		{
			get
			{
				return !( footnoteArea == null );
			}
		}
		#endregion
		#region public methods

		/// <summary>
		/// PrepareLayout runs on every call, even after formatting has finished. After that, a
		/// completed flag is returned without formatting again.
		/// </summary>
		public override BreakFlag Format( LayoutState state, ContentCursor cursor )
		{
			PrepareLayout( state );
			if ( isFormatted )
			{
				return BreakFlag.Create( true, FormatResultType.Completed );
			}

			BreakFlag result = mainArea.Format( innerState, cursor );
			if ( result.IsClearing )
			{
				ApplySplit( cursor );
				isFormatted = true;
			}
			return result;
		}


		public override bool Complete( LayoutState state, bool isLast )
		{
			// When before-floats exist, the Offset of every block-level child is increased by the
			// before-float content cross extent.
			if ( beforeFloatArea != null )
			{
				foreach ( AlignmentContext child in children )
				{
					AreaBase area = child as AreaBase;
					if ( area != null && area.Behavior.IsBlock )
					{
						area.Offset += ( ( ( AlignmentContext ) beforeFloatArea ).ContentArea.CrossExtent );
					}
				}
			}
			// lastFit is set equal to isLast before ColumnArea.Complete runs, so its lastFit ^
			// isLast test compares two equal values at that point.
			lastFit = isLast;
			return base.Complete( state, isLast );
		}

		public override AreaKind Display
		{
			get
			{
				return AreaClasses.RegionBodyReference;
			}
		}

		#endregion
		#region protected methods

		protected override void PrepareLayout( LayoutState state )
		{
			if ( state != null )
			{
				// The first Arrange resolves the lengths and spacing used below to shrink
				// state.Leading. The second Arrange repeats it on the shrunk box.
				offsets.Arrange( state.Leading.Clone( writingMode, -referenceOrientation ), this );

				
				BoxSpacing lengths = offsets.ResolvedLengths;
				SideSet spacing = offsets.ResolvedSpacing;
				
				FuzzyNumber space;	
				Dimension.DimensionType startType = borders.Start.Type;
				// With an indent-type edge, the leading side is the trailing side minus the border
				// length. Otherwise the minimum space, spacing width and resolved length are
				// subtracted. The end edge follows the same rule.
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
				// Queued markers are consumed once: leading ones go to the footnote area and
				// trailing ones to the before-float area. Each field is nulled so later calls do
				// not lay them out again.
				MarkerState.ContentMarkerState markers = tracker.Context.CurrentFlow as MarkerState.ContentMarkerState;
				if ( markers != null )
				{
					if ( markers.leadingMarker != null )
					{
						Footnote.LayoutContent( markers.leadingMarker );
						markers.leadingMarker = null;
					}
					if ( markers.leadingContent != null )
					{
						foreach ( FoElement content in markers.leadingContent )
						{
							Footnote.LayoutContent( content.CreateLayoutItem( innerState, null ) );
						}
						markers.leadingContent = null;
					}

					if ( markers.trailingMarker != null )
					{
						BeforeFloat.LayoutContent( markers.trailingMarker );
						markers.trailingMarker = null;
					}
					if ( markers.trailingContent != null )
					{
						foreach ( FoElement content in markers.trailingContent )
						{
							BeforeFloat.LayoutContent(new IndexRanges.PositionNodes.Position( content ));
						}
						markers.trailingContent = null;
					}
				}

				{
					// Column count values below 1 are raised to 1.
					int columnCount = System.Math.Max( 1, (int)element[ XslFoSchema.ColumnCountAttribute ].ToLength( tracker, Double.NaN ).ToNumber( tracker ) );
					
					//Column gap
					double columnGap=element[ XslFoSchema.ColumnGapAttribute ].ToLength( tracker, innerState.Leading.MainExtent ).GetPoints();
					// An unusable gap is reported as a warning and replaced by 12.
					if(Double.IsNaN(columnGap))
					{
						tracker.Diagnostics.Warnings.Add(new Warning("Invalid attribute value.","FO",ErrorLocation.Create(element,XslFoSchema.ColumnGapAttribute,element)));
						columnGap=12;
					}
					//Column width
					double columnWidth = (  innerState.Leading.MainExtent - ( columnCount - 1 ) * columnGap ) / columnCount ;
					
					columns = new ColumnInfo();
					columns.Columns=new  FlowBox[columnCount];
					
					{
					  
						// Start is lowered by i steps of gap plus width, and End by the steps
						// remaining after column i. With the numbers above, column 1 has both
						// lowered by 170.67.
						for ( int i = 0; i < columnCount; i++ )
						{
							FlowBox column = innerState.Leading.Clone();
							column.Start = column.Start - i * ( columnGap + columnWidth );
							column.End = column.End - ( columnCount - i - 1 ) * ( columnGap + columnWidth );
							columns.Columns[ i ] = column;
						}
						columns.IsBalanced = true;
					}
				}
			} 
		}

		public ColumnInfo Columns
		{
			get
			{
				return columns;
			}
		}

		protected override void ApplySplit( ContentCursor cursor )
		{
			if ( splitApplied )
			{
				return;
			}
			splitApplied = true;

			if ( PendingSplit != null )
			{
				float cost = Single.PositiveInfinity;
				double footnoteExtent = 0;
				// Footnote children after the destination of float ColumnStart - 1 are removed, or
				// all of them when it has none. The float list is then cut at ColumnStart, and
				// footnoteExtent is measured from LineStart.
				AlignmentContext lastArea =
					Footnote.Floats[ PendingSplit.ColumnStart - 1 ].Destination as AlignmentContext;
					ArrayList footnoteChildren = ( ( AlignmentContext ) footnoteArea ).Children as ArrayList;

				if ( lastArea != null )
				{
					footnoteChildren.RemoveRange( footnoteChildren.IndexOf( lastArea ) + 1, footnoteChildren.Count - footnoteChildren.IndexOf( lastArea ) - 1 );
				}
				else
				{
					footnoteChildren.Clear();
				}
				footnoteArea.Floats.RemoveRange( PendingSplit.ColumnStart );
				footnoteArea.Floats.Last.Destination = null;
				footnoteExtent = Footnote.Floats.GetCostToNext( PendingSplit.LineStart, TargetWidth, ref cost );

				double beforeFloatExtent = 0;

				// Same trimming for the before-float area, using ColumnEnd and LineEnd.
				lastArea = BeforeFloat.Floats[ PendingSplit.ColumnEnd - 1 ].Destination as AlignmentContext;
				ArrayList beforeFloatChildren = ( ( AlignmentContext ) beforeFloatArea ).Children as ArrayList;

				if ( lastArea != null )
				{
					beforeFloatChildren.RemoveRange( beforeFloatChildren.IndexOf( lastArea ) + 1, beforeFloatChildren.Count - beforeFloatChildren.IndexOf( lastArea ) - 1 );
				}
				else
				{
					beforeFloatChildren.Clear();
				}
				beforeFloatArea.Floats.RemoveRange( PendingSplit.ColumnEnd);
				beforeFloatArea.Floats.Last.Destination = null;
				beforeFloatExtent = BeforeFloat.Floats.GetCostToNext( PendingSplit.LineEnd, TargetWidth, ref cost );

				double used = 0;
				used = innerState.Current.Add;
				// On overflow, each float list is split at its own extent. Otherwise before-floats
				// get the space left after footnotes and used content, and footnotes get what
				// remains after the before-float content. Example: extent 700, used 400, footnote
				// 100 and before-float 150 sum to 650, so before-floats split at 700 - 100 - 400 =
				// 200.
				if ( used + beforeFloatExtent + footnoteExtent > offsets.OuterArea.CrossExtent )
				{
					if ( HasBeforeFloat )
					{
						beforeFloatArea.AdjustForSplit( beforeFloatArea.Floats.SplitAt( beforeFloatExtent, TargetWidth ) );
					}
					if ( HasFootnote )
					{
						footnoteArea.AdjustForSplit( footnoteArea.Floats.SplitAt( footnoteExtent, TargetWidth ) );
					}
				}
				else
				{
					if ( HasBeforeFloat )
					{
						beforeFloatArea.AdjustForSplit( beforeFloatArea.Floats.SplitAt( offsets.OuterArea.CrossExtent - footnoteExtent - used, TargetWidth ) );
					}
					if ( HasFootnote )
					{
						footnoteArea.AdjustForSplit( footnoteArea.Floats.SplitAt( offsets.OuterArea.CrossExtent - ( HasBeforeFloat ? ( ( AlignmentContext ) beforeFloatArea ).ContentArea.CrossExtent : 0 ) - used, TargetWidth ) );
					}
				}
			}
			else
			{
				// Without a pending split, existing float areas are still adjusted, with null.
				if ( beforeFloatArea != null )
				{
					beforeFloatArea.AdjustForSplit( null );
				}
				if ( footnoteArea != null )
				{
					footnoteArea.AdjustForSplit( null );
				}
			}
		}

		#endregion

		#region inner classes
		
		/// <summary>
		/// Passes order 0 to AreaSplit and records the start and end column numbers.
		/// </summary>
		public class ColumnSplit : AreaSplit
		{
			public int EndColumn = 0;
			public AlignmentContext EndArea;

			public int StartColumn = 0;
			public AlignmentContext StartArea;

			public ColumnSplit( AreaBase first, AreaBase second, int startColumn, AlignmentContext startArea, int endColumn, AlignmentContext endArea ) : base( first, second, 0 )
			{
				EndColumn = endColumn;
				StartColumn = startColumn;
			}
		}

		#endregion
	}
}

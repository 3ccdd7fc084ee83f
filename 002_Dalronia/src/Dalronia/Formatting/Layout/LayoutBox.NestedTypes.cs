/*
 * Holds the helper types LayoutBox uses while arranging content: a state record for border work, a
 * cell span over two text cursors, two orderings for table cells, and a painter for text rules.
 * BorderContext is filled from a box, an arrange context and text positions, and it gives the box
 * a trailing spacing node if the box has none. CellStyle reads the run type at one end of its span
 * to adjust a LengthSpec passed by reference. BorderPainter works in two stages that share its
 * private fields. Paint computes each side's style, width, offset and color, and then
 * DistributeSpace calls PaintSegment back with those fields already set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Drawing.Colors;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Contents.Positions;
using Dalronia.Text;
using Dalronia.CodeMarkers;

namespace Dalronia.Formatting.Layout
{
	using CellOffset = Dalronia.Vector;
	using Sentinels = Dalronia.TextData;
	using ArrangeContext = Dalronia.Formatting.ContextState;
	using Buffer = Dalronia.CodeMarkers.TrackedAttribute;
	using Include = Dalronia.CodeMarkers.UntrackedAttribute;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	internal partial class LayoutBox: FormatNode.AreaBase
	{
		public enum Alignment2: int 
		{
			Start,
			Center,
			End,
			Fill,
		}

		public enum ContentKind: int
		{
			None=0,
			Content=1,
			Nested=2,
		}
		
		protected internal class BorderContext
		{
			/// <summary>
			/// Limit is the limit position's cursor, or anchor.end when no limit is given. Origin
			/// is a Clone of the anchor cursor, while Anchor holds the cursor itself.
			/// </summary>
			public BorderContext([Buffer] LayoutBox box, [Buffer] ArrangeContext context, [Buffer] TextContentPosition anchor, [Include] TextContentPosition limit) {
				this.Style = context;
				this.Anchor = anchor.cursor;
				this.Limit = limit == null ? anchor.end : limit.cursor;
				this.Origin = anchor.cursor.Clone();
				// The box is changed here: a missing TrailingBorder is created once and stored, so
				// every later BorderContext for the same box gets the same node as Parent.
				var cn = box.TrailingBorder;
				if (cn == null) box.TrailingBorder = cn = box.CreateSpacing();
				Parent = cn;
                Marker = Dalronia.Formatting.Layout.Direction.Create(0, box.Edges.Mode);
				// Scale falls back to 1 when the box has no value under DataKeys.Scale.
				Scale = box.GetData<double>(DataKeys.Scale, 1);
			}

			[Buffer]
			public Sentinels Parent;

			public Sentinels Target;
			[Include]
			public Sentinels Source;
			public TextLine.TextRun Direction;
			[Buffer]
			public TextEnumerator Anchor;
		
			[Buffer]
			public TextCursor Origin;
			[Buffer]
			public TextCursor Limit;
			[Include]
			public MetricNode Offset;
			[Include]
			public MetricNode Extent;
			[Include]
			public MetricNode Padding;
			public bool HasTop;
			public bool HasRight;
			public bool HasBottom;
			public bool HasLeft;
			[Buffer]
			public ArrangeContext Style;
			public TextCursor Label;
			public bool IsVisible2;
			public Layout.Direction Marker;
			public bool Enabled = true;
			[Include]
			public TextCursor Caption;
			[Include]
			public MetricNode Span;
			[Buffer]
			public FormatNode Container;
			public double Scale = 1;
		}
		
		public delegate CellOffset BlockBuilder(LayoutBox box, CellOffset position, Direction offset);
		
		protected internal class CellStyle: FormatNode.AreaBase,ICloneable
		{
			[Buffer]
			public TextCursor Start3;
			[Buffer]
			public TextCursor End2;

	
			public MetricNode Extent;
			/// <summary>The first and last cursor under the names the Word layout reads them by (CellLayout.TextSpan's Start/End).</summary>
			public TextCursor Start { get { return Start3; } }
			public TextCursor End { get { return End2; } }
			
			/// <summary>
			/// The copy is built from a Clone of each cursor; Extent is not passed to the copy and
			/// stays unset on it.
			/// </summary>
			public object Clone() {
				return new LayoutBox.CellStyle(Start3.Clone(),End2.Clone());
			}

			public CellStyle([Buffer] TextCursor start,[Buffer] TextCursor end) 
			{
				this.Start3 = start;
				this.End2 = end;
			}
			
			/// <summary>
			/// The character at Start3 is not included, because pos advances before each append. A
			/// span of 25 characters prints as its first 8 and last 8 with "..." between.
			/// </summary>
			public override string ToString()
			{
				StringBuilder builder=new StringBuilder();
				int pos=Start3.Index;
				// Walks from Start3 to End2 through the line's runs. If End2 is not reachable from Start3,
				// this loop never ends.
				while(pos!=End2.Index)
				{
					pos=Start3.Line.Runs.NextIndex(pos);
					builder.Append((char)Start3.Line.Runs[pos].CharCode);
				}
				if(builder.Length>20)
					return string.Format("{0}...{1}",builder.ToString(0,8),builder.ToString(builder.Length-8,8));
				else
					return builder.ToString();
			}
			
			/// <summary>
			/// Returns MetricNode.Empty whatever the side and isStart values are.
			/// </summary>
			public MetricNode GetExtent(Side side, bool isStart)
			{
				return MetricNode.Empty;
            }

			public void Prepare(ref LengthSpec lengthSpec)
			{
				
			}
			/// <summary>
			/// An empty span, where both indexes are equal, leaves lengthSpec unchanged. Otherwise
			/// the type bits of the run at End2 decide: Space sets Flags to 3, Choice sets
			/// ComputedLength to float.MaxValue, and any other type changes nothing.
			/// </summary>
			public void ApplyFixedSize(ref LengthSpec lengthSpec)
			{
				if(Start3.Index!=End2.Index)
				{
					switch(End2.Line.Runs.Items[End2.Index].Flags&TextOptions.TypeMask)
					{
						case TextOptions.Space:
							lengthSpec.Flags=3;
							break;
						case TextOptions.Choice:
							lengthSpec.ComputedLength=float.MaxValue;
							break;
						default:
							break;
					}
				}
			}
			/// <summary>
			/// Applies the same rule as ApplyFixedSize, but to the run at Start3. It is also
			/// skipped when Start3.Index is -2, so that index is never used to look up a run.
			/// </summary>
			public void Finish(ref LengthSpec lengthSpec)
			{
				if(Start3.Index!=End2.Index && Start3.Index!=-2)
				{
					switch(Start3.Line.Runs.Items[Start3.Index].Flags&TextOptions.TypeMask)
					{
						case TextOptions.Space:
							lengthSpec.Flags=3;
							break;
						case TextOptions.Choice:
							lengthSpec.ComputedLength=float.MaxValue;
							break;
						default:
							break;
					}
				}
			}

			public void SetScaleHint(double scale) {}
		}

		/// <summary>
		/// Orders cells so that cells whose ColumnSpan is 1 come first (when ColumnSpan values are
		/// non-negative), then by Row, then by Column+ColumnSpan. Example: x.ColumnSpan=1 and y.ColumnSpan=3
		/// returns -2, so x sorts first.
		/// </summary>
		private class SpanOrderComparer: IComparer<TableContent.TableCell>
		{
			public int Compare(TableContent.TableCell x, TableContent.TableCell y)
			{
				// The XOR is true only when exactly one of the two has ColumnSpan equal to 1; in that
				// case the plain difference decides the order.
				if((x.ColumnSpan==1)^(y.ColumnSpan==1))
					return x.ColumnSpan-y.ColumnSpan;
				// Reached when both spans are 1 or neither is. Example: in the same row, Column 0
				// with span 2 against Column 3 with span 2 gives 2-5 = -3.
				if(x.Row==y.Row)
					return x.Column+x.ColumnSpan-y.Column-y.ColumnSpan;
				else
					return x.Row-y.Row;
			}
		}

		/// <summary>
		/// Orders cells by Column+ColumnSpan, the column just past the cell when ColumnSpan is its span, and
		/// breaks ties by Row. Example: Column 2 with ColumnSpan 3 sorts at key 5.
		/// </summary>
		private class EndPositionComparer: IComparer<TableContent.TableCell>
		{
			public int Compare(TableContent.TableCell x, TableContent.TableCell y)
			{
				// Example: two cells both at key 5, in rows 4 and 1, compare as 3, so the row 1
				// cell sorts first.
				if(x.Column+x.ColumnSpan==y.Column+y.ColumnSpan)
					return x.Row-y.Row;
				else
					return x.Column+x.ColumnSpan-y.Column-y.ColumnSpan;
			}
		}

		private delegate SideMap<BorderLines.BorderSegment> CellBorderResolver(BorderLines.BorderSegment first,BorderLines.BorderSegment second,BorderCell firstCell,BorderCell secondCell,int index);
		private delegate void CellRenderer(TableContent.TableCell cell,int column,TableLayoutState state,CellOffset offset);

		/// <summary>
		/// Flexible top and right rules are added in one piece across the margin box, and so is a
		/// bottom rule with BottomHidden set. The remaining enabled sides are added one piece per
		/// segment through PaintSegment.
		/// </summary>
		private class BorderPainter
		{
			public BorderPainter(LayoutBox layout,BorderSettings style)
			{
				this.layout=layout;
				this.style=style;
			}
			public void Paint(TextLine line)
			{
				baseline=layout.Parent.Align.Baseline;
				Dalronia.Fonts.Font font=layout.Content2.FindFont(line);
				double fontSize=layout.Content2.Length;
				var block=layout.FindBlockParent();
				target=block.GetData<BorderLines2>(DataKeys.BorderLines,null);
				// Every line added below is shifted by left, which is the block's start offset
				// plus its origin, minus this layout's margin-box start and its own origin.
				left=block.Offsets[block.Edges.Start]+block.Origin[block.Edges.Start]-layout.Offsets.MarginBox[block.Edges.Start]-layout.Origin[block.Edges.Start];
				if(style.HasTop)
				{
					topStyle=style.TopStyle??BorderStyle.Solid;
					topWidth=style.TopWidth;
					if(!(topWidth>0))
					{
						// A width of zero, negative or NaN falls back to a width derived from the
						// font size scaled by the ratio UnderlineThickness/UnitsPerEm. The same rule applies to the
						// right and bottom rules.
						topWidth=topStyle.InflateWidth(fontSize*font.UnderlineThickness/font.UnitsPerEm);
					}
					// Only the top width is reduced for weight 700, and this happens after the
					// fallback. A width of 1.75 becomes 1.0.
					if(font.Weight==700)
					{
						topWidth=topWidth/1.75;
					}
					// With fontSize 10, UnderlinePosition -100 and UnitsPerEm 1000, the offset is
					// -1, and that value is added to the baseline.
					topOffset=(fontSize*font.UnderlinePosition/font.UnitsPerEm);
					topColor=style.TopColor??layout.Publisher.Source.State.FillColor;
					if(style.TopFlexible)
					{
						target.AddLine(left,left+(layout.Offsets.MarginBox.GetSize(layout.Edges.Start)),baseline+topOffset,topStyle,topWidth,topColor,true,baseline);
					}
				}
				if(style.HasRight)
				{
					rightStyle=style.RightStyle??BorderStyle.Solid;
					rightWidth=style.RightWidth;
					if(!(rightWidth>0))
					{
						rightWidth=rightStyle.InflateWidth(fontSize*font.UnderlineThickness/font.UnitsPerEm);
					}
					// The right rule sits half an x-height off the baseline: fontSize 10, XHeight
					// 500 and UnitsPerEm 1000 give 2.5.
					rightOffset=(fontSize*(font.XHeight)/(2.0*font.UnitsPerEm));
					rightColor=style.RightColor??layout.Publisher.Source.State.FillColor;
					if(style.RightFlexible)
					{
						// End-side rules take their length from the margin-box size on Edges.End,
						// while the top rule uses Edges.Start.
						target.AddEndLine(left,left+(layout.Offsets.MarginBox.GetSize(layout.Edges.End)),baseline+rightOffset,rightStyle,rightWidth,rightColor,true);
					}
				}
				if(style.HasBottom)
				{
					bottomStyle=style.BottomStyle??BorderStyle.Solid;
					bottomWidth=style.BottomWidth;
					if(!(bottomWidth>0))
					{
						bottomWidth=bottomStyle.InflateWidth(fontSize*font.UnderlineThickness/font.UnitsPerEm);
					}
					// The bottom rule sits one cap height off the baseline; CapHeight 700 at
					// fontSize 10 and UnitsPerEm 1000 gives 7.
					bottomOffset=(fontSize*(font.CapHeight)/(font.UnitsPerEm));
					bottomColor=style.BottomColor??layout.Publisher.Source.State.FillColor;
					// Here BottomHidden, not a Flexible flag, chooses the full-length rule, and
					// PaintSegment leaves out the bottom side for the same flag.
					if(style.BottomHidden)
					{
						target.AddStartLine(left,left+(layout.Offsets.MarginBox.GetSize(layout.Edges.End)),baseline+bottomOffset,bottomStyle,bottomWidth,bottomColor,true);
					}
				}
				// The segment pass runs only when HasSharedEdge is true. Without it, sides that
				// are not drawn in full above get no line at all.
				if(style.HasSharedEdge())
				{
					layout.DistributeSpace(new BorderSegmentCallback(PaintSegment));
				}
			}
			/// <summary>
			/// start and end are offsets from left. A segment with skip true adds nothing, and each
			/// side is added only if it is enabled and was not already drawn in full.
			/// </summary>
			private void PaintSegment(double start,double end,bool skip)
			{
				if(style.HasTop&&!style.TopFlexible&&!skip)
				{
					target.AddLine(left+start,left+end,baseline+topOffset,topStyle,topWidth,topColor,true,baseline);
				}
				if(style.HasRight&&!style.RightFlexible&&!skip)
					target.AddEndLine(left+start,left+end,baseline+rightOffset,rightStyle,rightWidth,rightColor,true);
				if(style.HasBottom&&!style.BottomHidden&&!skip)
					target.AddStartLine(left+start,left+end,baseline+bottomOffset,bottomStyle,bottomWidth,bottomColor,true);
			}
			/// <summary>
			/// These fields are written by Paint and read by PaintSegment, so segments are valid
			/// only during a Paint call. Values for disabled sides are never read because each use
			/// checks the Has flag first.
			/// </summary>
			private LayoutBox layout;
			private BorderSettings style;
			private double left;
			private BorderLines2 target;
			private double baseline;
			
			private ColorValue topColor;
			private double topWidth;
			private double topOffset;
			private BorderStyle topStyle;
			
			private ColorValue rightColor;
			private double rightWidth;
			private double rightOffset;
			private BorderStyle rightStyle;
			
			private ColorValue bottomColor;
			private double bottomWidth;
			private double bottomOffset;
			private BorderStyle bottomStyle;
		}
		private delegate void BorderSegmentCallback(double start,double end,bool skip);
		
	}
}

/*
 * Lays out and draws a radical with an index. Format builds the base and index boxes, sizes the
 * sign from the base height and places the index before it. Paint then strokes the sign as one
 * path using the values Format stored. Format must run before Paint, since indexRaise and
 * lineThickness are only set there.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;

namespace Dalronia.MathML
{
	internal class RootBox : BoxBase
	{
		//vertical shift of the index
		private double indexRaise;

		//horizontal padding
		private double padding;

		//line thickness
		private double lineThickness;

		/// <summary>
		/// Constructor
		/// </summary>
		public RootBox(BoxBase parent, RootElement source) : base(parent, source)
		{
		}	

		/// <summary>
		/// Pre-formats the element in Reverse content
		/// </summary>
		protected override void Format(RenderContext g)
		{
			RootElement element = Element as RootElement;

			BoxBase baseBox = CreateBox(element.Base, g);
			BoxBase indexBox = CreateBox(element.Index, g);
			// The sign uses the base's font; a math symbol font is fetched only when the base has
			// none.
			Font = baseBox.Font;

			//the rest is the same as for overbar
			if(Font == null)
			{
				FontDescriptor descriptor = new FontDescriptor(Element.Typeface, Element.FontSize, Element.FontStyle, Element.FontFamily, Element.Context.Model);
				bool needUpdate = true;
				Font = g.GetFont(descriptor, FontTemplate.MathSymbol, false, ref needUpdate);
			}

			double thickness = FontDescriptor.GetRuleThickness(Element);
			// Rule thickness is scaled by the font ascent and divided by 15, and the padding on
			// each side is twice the result.
			lineThickness = (thickness * Font.Metrics.GetAscent()) / 15;
			double topGap = baseBox.Height * 0.25;
			double bottomGap = baseBox.Height * 0.1;

			indexRaise = topGap + baseBox.Height + bottomGap;
			// Example: base height 10, base descent 2 and index descent 1 give gaps of 2.5 and 1
			// and a span of 13.5, so the raise is 13.5/2 + 1 - 2 - 1 = 4.75.
			indexRaise = indexRaise / 2 + indexBox.Descent - baseBox.Descent - bottomGap;
			padding = 2 * lineThickness;
			// With those numbers the sign is (4.75 + 13.5) / 4 = 4.5625 wide, plus padding.
			double signWidth = (indexRaise + (topGap + baseBox.Height + bottomGap)) / 4 + padding;

			Ascent = Math.Max(indexBox.Ascent + indexRaise, topGap + baseBox.Ascent);
			Descent = baseBox.Descent + bottomGap;

			End = padding + indexBox.Width + signWidth + baseBox.Width + padding;
			baseBox.ShiftX = padding + indexBox.Width + signWidth;

			indexBox.ShiftY = -indexRaise;
			indexBox.ShiftX = padding;
		}

		/// <summary>
		/// Paints reverse sqrt content
		/// </summary>
		public override void Paint(PaintSurface output, double Y)
		{
			//overline area height
			double overlineHeight = 2 * lineThickness;

			base.Paint(output, Y);

			// Expects Children[0] as the radicand and Children[1] as the index, matching the order
			// in which Format creates them; nothing is drawn if either is missing or if the
			// radicand has almost no height.
			if(Children.Count < 2)
			{
				return;
			}

			//get rad content
			BoxBase radicand = (BoxBase)Children[0];

			if(radicand.Height <= 0.002)
			{
				return;
			}

			//get index content
			BoxBase index = (BoxBase)Children[1];

			//begin drawing

			PaintSurface device = output;
			device.Canvas.SetLineWidth(lineThickness);

			BrushColor color = Element.Brush.Resolve(output.Resources);
			device.Canvas.SetStrokeColor(color);

			double x = PositionX;
			double y = Y - index.PositionY - index.Descent - overlineHeight - 0.5 * lineThickness;

			ScriptBox script = index as ScriptBox;
			if(script != null)
			{
				// A script index carries an extra shift, and the start of the sign moves by the
				// same amount.
				y -= script.ExtraShift;
			}

			//position 1
			device.Canvas.MoveTo(x, y);
			// From the start point the path runs over the index, down to the bottom, up to the top
			// and across over the radicand, and ends with a segment of overlineHeight at the right
			// edge.
			device.Canvas.LineTo(x += index.End + overlineHeight, y);

			//position 2
			device.Canvas.LineTo(x += indexRaise / 4, y = Y - PositionY - Descent + 2 * lineThickness);

			//position 3
			device.Canvas.LineTo(x += Height / 4, y = Y - PositionY + Ascent - 0.5 * lineThickness);

			//position 4
			device.Canvas.LineTo(x = PositionX + End - 0.5 * lineThickness, y);

			//position 5
			device.Canvas.LineTo(x, y - overlineHeight);

			//draw the line
			device.Canvas.DrawPath(PenStyles.Stroke);
		}
	}
}

/*
 * Lays out a radical with its index placed before the base, and strokes the radical sign around
 * them. Format creates the base and index children, derives the line thickness from the x-height
 * and positions both children. Paint reads the fields set there to draw the sign, so Format must
 * run first.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;

namespace Dalronia.MathML {
	internal class RadicalBox : LayoutBox {
		double indexShift;
		double padding;
		double lineThickness;

		public RadicalBox(LayoutBox parent, RadicalNode element) : base(parent, element) { }
		
		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			RadicalNode element = Node as RadicalNode;
			LayoutBox exp = CreateChild(element.Base, fonts);
			LayoutBox index = CreateChild(element.Index, fonts);
			Font = exp.Font;
			if (Font == null) {
				FontDescriptor descriptor = new FontDescriptor(Node.Variant, Node.Direction,
					Node.FontStyle, Node.FontFamily, Node.Context.Config);
				bool exact = true;
				Font =  fonts.GetFont(descriptor, 49, false, ref exact);
			}
			double LineHeight	 = FontDescriptor.ComputeScale(Node);
			// Line thickness is one fifteenth of the scaled x-height, and the padding on each side
			// is twice that.
			lineThickness		 = LineHeight * Font.Metrics.GetXHeight() / 15;
			double len = exp.Height * 0.25;
			double len2 = exp.Height * 0.1;
			// Example: a base 10 high gives len 2.5, len2 1 and level 13.5, so indexShift is 5.75
			// plus the index Ascent minus the base Ascent.
			double level = exp.Height + len + len2;
			indexShift = level / 2 + index.Ascent - exp.Ascent - len2;
			padding = 2 * lineThickness;
			double l = (indexShift + level) / 4  + padding;
			Descent = Math.Max(index.Descent + indexShift, len + exp.Descent);
			Ascent = exp.Ascent + len2;
			// Horizontal order is padding, index, the sign's slanted part l, base, padding.
			End = padding + index.Width + l + exp.Width + padding;
			exp.X = padding + index.Width + l;
			index.Shift = -indexShift;
			index.X = padding;
		}

		public override void Paint(Dalronia.Drawing.Document.Faces.PageOutput output, double originY) {
			base.Paint (output, originY);
			double thickness = 2 * lineThickness;
			
			// Paint line
			if (children.Count <  2) return;
			LayoutBox firstChild = children[0];
			if (firstChild.Height <= 0.002) return;
			LayoutBox exp = children[1];

			output.CurrentDocument.SetLineWidth(lineThickness);
			IColor color = Node.Size.ToColor(output.Resources);
			output.CurrentDocument.SetStrokeColor(color);

			double x = AbsoluteX;
			// The path starts past the base's Ascent by the doubled thickness plus half a line and
			// runs across the base width. It then goes to a point near the box's top edge, to near
			// its bottom edge, across to the right edge, and finally steps back by the doubled
			// thickness.
			double y = originY - exp.AbsoluteShift - exp.Ascent - thickness - 0.5 * lineThickness;
			
			if (exp is FractionBox) y -= ((FractionBox) exp).Offset;

			output.CurrentDocument.MoveTo(x, y);
			output.CurrentDocument.LineTo(x += exp.End + thickness, y);
			output.CurrentDocument.LineTo(x += indexShift / 4 , y = originY - AbsoluteShift - Ascent + 2 * lineThickness);
			output.CurrentDocument.LineTo(x += this.Height / 4, y = originY - AbsoluteShift + Descent - 0.5 * lineThickness);
			output.CurrentDocument.LineTo(x = AbsoluteX + this.End - 0.5 * lineThickness, y);
			output.CurrentDocument.LineTo(x, y - thickness);
			output.CurrentDocument.PaintPath(PageFlags.Left);
		}
	}
}

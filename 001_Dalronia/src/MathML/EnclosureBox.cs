/*
 * Lays out and draws enclosure notations around a row of math content. Format measures the
 * children side by side, then lets each enabled notation request padding on the four sides,
 * keeping the largest request per side, and stores the derived sizes in fields. Paint reads those
 * fields, so it must run after Format, and strokes every enabled notation around the padded box;
 * several notations can be combined on one box.
 */
using System;
using Dalronia.Drawing.Document;
using Math = System.Math;

namespace Dalronia.MathML
{
	internal class EnclosureBox : LayoutBox
	{
		private double longDivWidth;
		private double scale;
		private double verticalGap;
		private double circleRadius;
		private double lineWidth;
		private double radicalHeight;
		private double radicalTick;

		public EnclosureBox(LayoutBox parent, Menclose element) : base(parent, element)
		{
		}

		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			Menclose enclose = (this.Node as Menclose);
			// Starting at negative infinity lets the first child's extents win the Math.Max below;
			// with no contents both become zero instead.
			Descent = Ascent = double.NegativeInfinity;

			LayoutBox child = default(LayoutBox);

			if (enclose.Contents.Count > 0)
			{
				foreach (MathElement item in enclose.Contents)
				{
					child = CreateChild(item, fonts);
					if (child != null)
					{
						End += child.Width;
						Descent = Math.Max(Descent, child.Descent);
						Ascent = Math.Max(Ascent, child.Ascent);
					}
				}
			}
			else
			{
				Descent = Ascent = 0;
			}

			if (this.children.Count > 0)
			{
				Font = this.children[0].Font;
			}

			if (Font == null)
			{
				FontDescriptor descriptor = new FontDescriptor(this.Node.Variant, this.Node.Direction, this.Node.FontStyle, this.Node.FontFamily, this.Node.Context.Config);
				bool flag = true;
				Font = fonts.FindFont(descriptor, 49, false, ref flag);
			}

			// start and end pad the left and right, extraDescent and extraAscent the two vertical
			// edges; each notation raises them with Math.Max, so combined notations share the
			// largest padding rather than adding theirs together.
			double start = 0;
			double end = 0;
			double extraDescent = 0;
			double extraAscent = 0;

			// One Level Size
			scale = FontDescriptor.ComputeScale(this.Node);
			// Example: scale 10 and an x-height of 0.5 give verticalGap 5 and lineWidth 0.333, a
			// fifteenth of that gap.
			verticalGap = scale * Font.Metrics.GetXHeight();
			lineWidth = scale * Font.Metrics.GetXHeight() / 15;
			if (enclose.Notation.LongDivision)
			{
				// Paint places the long-division curve's control points this far in from the left
				// edge, so start reserves at least that much.
				longDivWidth = Height / 3;
				start = Math.Max(start, longDivWidth);
			}
			{
				if (enclose.Notation.Circle)
				{
					// The circle follows the larger of width plus 0.8 scale and height plus
					// verticalGap. With Width 20, Height 10 and the numbers above, 28 >= 15, so
					// the radius is 14.333, each side gets 4.333 and each vertical edge 14.333 - 5
					// = 9.333.
					if (Width + 0.8 * scale >= Height + verticalGap)
					{
						circleRadius = (Width + 0.8 * scale) / 2 + lineWidth;
						start = Math.Max(start, 0.4 * scale + lineWidth);
						end = Math.Max(end, 0.4 * scale + lineWidth);
						extraDescent = Math.Max(extraDescent, circleRadius - Height / 2);
						extraAscent = Math.Max(extraAscent, circleRadius - Height / 2);
					}
					else
					{
						circleRadius = (Height + verticalGap) / 2 + lineWidth;
						start = Math.Max(start, circleRadius - Width / 2);
						end = Math.Max(end, circleRadius - Width / 2);
						extraDescent = Math.Max(extraDescent, 0.5 * verticalGap + lineWidth);
						extraAscent = Math.Max(extraAscent, 0.5 * verticalGap + lineWidth);
					}
				}
				// Box and RoundedBox pad all four sides; otherwise only the sides whose flags are
				// set get padding.
				if (enclose.Notation.Box || enclose.Notation.RoundedBox)
				{
					start = Math.Max(start, 0.4 * scale + lineWidth);
					end = Math.Max(end, 0.4 * scale + lineWidth);
					extraDescent = Math.Max(extraDescent, 0.5 * verticalGap + lineWidth);
					extraAscent = Math.Max(extraAscent, 0.5 * verticalGap + lineWidth);
				}
				else
				{
					if (enclose.Notation.Left)
						start = Math.Max(start, 0.4 * scale + lineWidth);
					if (enclose.Notation.Right)
						end = Math.Max(end, 0.4 * scale + lineWidth);
					// Top pads the Descent side and Bottom the Ascent side; Paint draws their
					// lines on those same edges.
					if (enclose.Notation.Top)
						extraDescent = Math.Max(extraDescent, 0.5 * verticalGap + lineWidth);
					if (enclose.Notation.Bottom)
						extraAscent = Math.Max(extraAscent, 0.5 * verticalGap + lineWidth);
				}
				if ((enclose.Notation.Radical))
				{
					// Example: Height 20, Ascent 12 and lineWidth 0.5 give total 27, radicalHeight
					// 13.5 - 12 - 2 = -0.5, radicalTick 1 and radicalWidth 26.5 / 4 + 1 = 7.625,
					// so start is at least 8.625.
					double topGap = Height * 0.25;
					double bottomGap = Height * 0.1;
					double total = Height + topGap + bottomGap;
					radicalHeight = total / 2 - Ascent - bottomGap;
					radicalTick = 2 * lineWidth;
					double radicalWidth = (radicalHeight + total) / 4 + radicalTick;
					extraDescent = Math.Max(extraDescent, topGap);
					extraAscent = Math.Max(extraAscent, bottomGap);
					start = Math.Max(start, radicalTick + radicalWidth);
					end = Math.Max(end, radicalTick);
				}
				if ((enclose.Notation.Actuarial))
				{
					extraDescent = Math.Max(extraDescent, lineWidth);
					end = Math.Max(end, lineWidth);
				}
				// The content moves right by start, so End grows by both paddings and each child's
				// X by start.
				End += start + end;
				Descent += extraDescent;
				Ascent += extraAscent;
				foreach (LayoutBox box in children)
					box.X += start;
			}
		}

		public override void Paint(Dalronia.Drawing.Document.Faces.PageOutput output, double y)
		{
			base.Paint(output, y);

			Menclose enclose = (this.Node as Menclose);

			output.CurrentDocument.SetLineWidth(lineWidth);
			Dalronia.Drawing.Colors.IColor color = this.Node.Size.ToColor(output.Resources);
			output.CurrentDocument.SetStrokeColor(color);

			if (enclose.Notation.LongDivision)
			{
				// A cubic curve joins the two left corners, bowing right toward longDivWidth, then
				// a line runs along the whole Descent edge; both are stroked by the one PaintPath.
				output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + Descent);
				double control1X = AbsoluteX - Start + longDivWidth;
				double control1Y = y - AbsoluteShift - Ascent + Height * 3 / 4;
				double control2X = AbsoluteX - Start + longDivWidth;
				double control2Y = y - AbsoluteShift - Ascent + Height * 1 / 4;
				double endX = (AbsoluteX - Start);
				double endY = (y - AbsoluteShift - Ascent);
				output.CurrentDocument.CurveTo(control1X, control1Y, control2X, control2Y, endX, endY);
				output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + Descent).LineTo(AbsoluteX + End, y - AbsoluteShift + Descent).PaintPath(PageFlags.Left);
			}
			if (enclose.Notation.Circle)
				output.CurrentDocument.AddCircle(AbsoluteX + Width / 2, y - AbsoluteShift - Ascent + Height / 2, circleRadius).PaintPath(PageFlags.Left);
			if (enclose.Notation.Actuarial)
				output.CurrentDocument.MoveTo(AbsoluteX + End, y - AbsoluteShift - Ascent).LineTo(AbsoluteX + End, y - AbsoluteShift + Descent).LineTo(AbsoluteX - Start, y - AbsoluteShift + Descent).PaintPath(PageFlags.Left);
			// RoundedBox takes the same closed four-corner path as Box; otherwise each flagged
			// side adds its own segment to one path that is stroked once.
			if ((enclose.Notation.Box || enclose.Notation.RoundedBox))
				output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + Descent).LineTo(AbsoluteX - Start, y - AbsoluteShift - Ascent).LineTo(AbsoluteX + End, y - AbsoluteShift - Ascent).LineTo(AbsoluteX + End, y - AbsoluteShift + Descent).LineTo(AbsoluteX - Start, y - AbsoluteShift + Descent).PaintPath(PageFlags.Left);
			else
			{
				if (enclose.Notation.Left)
					output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + Descent).LineTo(AbsoluteX - Start, y - AbsoluteShift - Ascent);
				if (enclose.Notation.Right)
					output.CurrentDocument.MoveTo(AbsoluteX + End, y - AbsoluteShift - Ascent).LineTo(AbsoluteX + End, y - AbsoluteShift + Descent);
				if (enclose.Notation.Top)
					output.CurrentDocument.MoveTo(AbsoluteX + End, y - AbsoluteShift + Descent).LineTo(AbsoluteX - Start, y - AbsoluteShift + Descent);
				if (enclose.Notation.Bottom)
					output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift - Ascent).LineTo(AbsoluteX + End, y - AbsoluteShift - Ascent);
				output.CurrentDocument.PaintPath(PageFlags.Left);
			}
			if (enclose.Notation.UpDiagonalStrike)
				output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift - Ascent).LineTo(AbsoluteX + End, y - AbsoluteShift + Descent).PaintPath(PageFlags.Left);
			if (enclose.Notation.DownDiagonalStrike)
				output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + Descent).LineTo(AbsoluteX + End, y - AbsoluteShift - Ascent).PaintPath(PageFlags.Left);
			if (enclose.Notation.HorizontalStrike)
			{
				// With Ascent 8, Descent 4 and Height 12, middle is 4 - 6 = -2, halfway between
				// the -8 and +4 edges.
				double middle = ((Descent > Ascent) ? Height / 2 - Ascent : Descent - Height / 2);
				output.CurrentDocument.MoveTo(AbsoluteX - Start, y - AbsoluteShift + middle).LineTo(AbsoluteX + End, y - AbsoluteShift + middle).PaintPath(PageFlags.Left);
			}
			if (enclose.Notation.VerticalStrike)
				output.CurrentDocument.MoveTo(AbsoluteX - Start + Width / 2, y - AbsoluteShift + Descent).LineTo(AbsoluteX + Width / 2, y - AbsoluteShift - Ascent).PaintPath(PageFlags.Left);
			if (enclose.Notation.Radical)
			{
				// Radical sign: a tick of radicalTick, a stroke radicalHeight/4 across to near the
				// Ascent edge, another Height/4 across to near the Descent edge, then a bar to the
				// right edge inset by half a line width and a drop of radicalTick.
				double x = AbsoluteX;
				double lineY = (y + radicalHeight - AbsoluteShift - radicalTick - 0.5 * lineWidth);
				Dalronia.Drawing.Document.ContentWriter tick = output.CurrentDocument.MoveTo(x, lineY).LineTo(x += radicalTick, lineY);
				Dalronia.Drawing.Document.ContentWriter downStroke = tick.LineTo(x += radicalHeight / 4, lineY = y - AbsoluteShift - Ascent + 2 * lineWidth);
				Dalronia.Drawing.Document.ContentWriter upStroke = downStroke.LineTo(x += Height / 4, lineY = y - AbsoluteShift + Descent - 0.5 * lineWidth);
				double rightX = (AbsoluteX + End - 0.5 * lineWidth);
				x = rightX;
				upStroke.LineTo(rightX, lineY).LineTo(x, lineY - radicalTick).PaintPath(PageFlags.Left);
			}
		}
	}
}

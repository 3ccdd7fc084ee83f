/*
 * Lays out a fraction, with numerator and denominator stacked on either side of an axis taken from
 * the font, or placed side by side across a slash when bevelled. Format computes axisOffset, the
 * rule thickness and the child positions and keeps them in fields. Paint and PaintBackground read
 * those fields, so they must run after Format.
 */
using System;
using Dalronia.Drawing.Document;
using Math = System.Math;

namespace Dalronia.MathML
{
	internal class FractionBox : LayoutBox
	{
		private double lineWidth;
		private double axisOffset;
		private double sidePadding;
		private double slashStart;
		private double slashEnd;

		public FractionBox(LayoutBox parent, Fraction element) : base(parent, element)
		{
		}

		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			Fraction fraction=(this.Node as Fraction);
			LayoutBox numerator=CreateChild(fraction.Numerator, fonts);
			LayoutBox denominator=CreateChild(fraction.Denominator, fonts);
			Font=numerator.Font;
			
			if (Font == null)
			{
				FontDescriptor descriptor = new FontDescriptor(this.Node.Variant, this.Node.Direction, this.Node.FontStyle, this.Node.FontFamily, this.Node.Context.Config);
				bool flag = true;
				Font = fonts.FindFont(descriptor, 49, false, ref flag);
			}

			double fontSize=FontDescriptor.ComputeScale(this.Node);
			
			int charIndex;
			double glyphTop;
			double glyphHeight;

			if (Font.HasGlyph(45, true))
			{
				// When the font has the glyph at index 45, the axis is the middle of that glyph
				// scaled by fontSize; otherwise it is the negated bottom of the font bounds.
				charIndex=(int) (Font.Glyphs[45]); 
				glyphTop=Font.Metrics[ charIndex].Top;
				glyphHeight=Font.Metrics[ charIndex].Height;
				axisOffset = (fontSize * (glyphTop - glyphHeight / 2));
			}
			else
			{
				axisOffset=(-fontSize * Font.Metrics.Bounds.Bottom);
			}

			// Paint draws the stacked rule at y - AbsoluteShift, so this shift places the box's
			// zero line on the axis.
			shift -= axisOffset;

			if (fraction.LineThickness.UnitType==0)
			{
				// A unitless thickness multiplies the default rule, a fifteenth of the scaled
				// x-height: fontSize 12 and x-height 0.5 give 0.4, so a value of 2 gives 0.8.
				lineWidth = fraction.LineThickness.Value * fontSize * Font.Metrics.GetXHeight() / 15;
			}
			else
			{
				lineWidth = fraction.LineThickness.ToDouble(fontSize, fontSize * Font.Metrics.GetXHeight(), 0);
			}

			double numeratorGap;
			double denominatorGap;

			if (!fraction.Bevelled.Value)
			{
				numeratorGap=0.25;
				denominatorGap=0.25;
			}
			else
			{
				numeratorGap=0;
				denominatorGap=0;
			}

			// The numerator sits on the Descent side and the denominator on the Ascent side, each
			// with a quarter of its own height as a gap plus half the rule. Example: numerator
			// Height 10, Ascent 7, rule 1 moves its Shift by -(7 + 2.5 + 0.5) = -10.
			Descent = (numerator.Height * (1 + numeratorGap) + lineWidth / 2 + axisOffset);
			Ascent = (denominator.Height * (1 + denominatorGap) + lineWidth / 2 - axisOffset);

			numerator.Shift += -numerator.Ascent - numerator.Height * numeratorGap - lineWidth / 2;
			denominator.Shift += denominator.Descent + denominator.Height * denominatorGap + lineWidth / 2;

			if(!fraction.Bevelled.Value)
			{
				// The stacked fraction is 20% wider than its wider part; an alignment value of 2
				// moves a part to the right edge, 1 centres it, and any other value leaves it at
				// the left.
				End = (End + Math.Max(numerator.End, denominator.End)) * 1.2;
				if(fraction.DenomAlign.Value==2)
				{
					denominator.X+=Width - denominator.Width;
				}
				else if(fraction.DenomAlign.Value==1)
				{
					denominator.X+=(Width - denominator.Width) / 2;
				}

				if(fraction.NumAlign.Value==2)
				{
					numerator.X+=Width - numerator.Width;
				}
				else if(fraction.NumAlign.Value==1)
				{
					numerator.X+=(Width - numerator.Width) / 2;
				}
			}
			else
			{
				double slantRatio=3.7;
				double offset=0;
				// The slash runs Height / 3.7 across, and the denominator starts that far, or 2 ×
				// its height / 3.7, past the numerator's end.
				if(Descent > Ascent)
				{
					offset = 2 * denominator.Height * (1 + denominatorGap) / slantRatio;
				}
				else
				{
					offset = Height / slantRatio;
				}
				End=numerator.Width + offset + denominator.Width;
				slashStart = numerator.End;
				slashEnd = numerator.End + Height / slantRatio;
				denominator.X += numerator.End + offset;
			}

			// A padding of 2/18 of the scale goes on each side; Paint subtracts it again so the
			// rule stops before the right padding.
			sidePadding = fontSize * 2 / 18;
			Start += sidePadding;
			X += sidePadding;

			End += sidePadding;
		}

		public override void Paint(Dalronia.Drawing.Document.Faces.PageOutput output, double y)
		{
			base.Paint(output, y);

			// A zero thickness draws no rule, leaving only the base drawing.
			if(lineWidth>0)
			{
				output.CurrentDocument.SetLineWidth(lineWidth);
				Dalronia.Drawing.Colors.IColor colorR= this.Node.Size.ToColor(output.Resources);
				output.CurrentDocument.SetStrokeColor(colorR);
				if(!((this.Node as Fraction).Bevelled).Value)
				{
					output.CurrentDocument.MoveTo(AbsoluteX, y-AbsoluteShift);
					output.CurrentDocument.LineTo(AbsoluteX+End-sidePadding, y-AbsoluteShift);
				}
				else
				{
					output.CurrentDocument.MoveTo(AbsoluteX+ slashStart, y-AbsoluteShift-Ascent-axisOffset);
					output.CurrentDocument.LineTo(AbsoluteX+slashEnd, y-AbsoluteShift+Descent-axisOffset);
				}
				output.CurrentDocument.PaintPath(PageFlags.Left);
			}
		}

		public override void PaintBackground(Dalronia.Drawing.Document.Faces.PageOutput output, double y)
		{
			if (this.Node == null)
			{
				return;
			}
			// The fill spans both edges, corrected by axisOffset, from AbsoluteX to the end minus
			// the right padding.
			Dalronia.Drawing.Colors.IColor color = this.Node.ScriptSize.ToColor(output.Resources);
			output.CurrentDocument.SetFillColor(color);
			output.CurrentDocument.AddRectangle(new Dalronia.Core.Rectangle2(AbsoluteX, y - AbsoluteShift - Ascent-axisOffset, AbsoluteX + End - sidePadding, y - AbsoluteShift + Descent-axisOffset));
			output.CurrentDocument.PaintPath(PageFlags.Right);
		}

		public double LineWidth
		{
			get
			{
				return lineWidth;
			}
		}

		public double Offset
		{
			get
			{
				return axisOffset;
			}
		}
	}
}

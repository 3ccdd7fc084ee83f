/*
 * Places a base with two scripts after it. upperBox, built from Subscript2, is raised by up, and
 * lowerBox, built from Superscript2, is lowered by down. Both start one gap past the base width.
 */
using System;
namespace Dalronia.MathML {
	internal class ScriptBox : LayoutBox {
		double scriptGap;
		public ScriptBox(LayoutBox parent, SubSupElement element)
			: base(parent, element)
		{
		}
		protected override void Format(Dalronia.Drawing.FontProvider fonts) {
			SubSupElement element = (SubSupElement)Node;
			
			LayoutBox baseBox = CreateChild(element.Base, fonts);
			LayoutBox upperBox = CreateChild(element.Subscript2, fonts);
			LayoutBox lowerBox = CreateChild(element.Superscript2, fonts);
			Font = baseBox.Font;
			if (Font == null) {
				FontDescriptor descriptor = new FontDescriptor(Node.Variant, Node.Direction,
					Node.FontStyle, Node.FontFamily, Node.Context.Config);
				bool exact = true;
				Font =  fonts.GetFont(descriptor, 49, false, ref exact);
			}
			double LineHeight	 = FontDescriptor.ComputeScale(Node);
			double exHeight = LineHeight * Font.Metrics.GetXHeight();
			double aboveLevel = element.SubscriptShift.ToDouble(LineHeight, exHeight, 0);
			double belowLevel = element.SuperscriptShift.ToDouble(LineHeight, exHeight, 0);
			scriptGap = LineHeight / 10;

			// Each shift is at least the base's matching extent adjusted by a quarter of its
			// height. Example: base Height 8, Ascent 2 and aboveLevel 3 give up = max(3, 4) = 4.
			double up = Math.Max(aboveLevel, baseBox.Height / 4 + baseBox.Ascent);
			double down = Math.Max(belowLevel, baseBox.Descent + lowerBox.Ascent - baseBox.Height / 4);
			upperBox.Shift += up;
			upperBox.X += baseBox.Width + scriptGap;
			lowerBox.Shift -= down;
			lowerBox.X += baseBox.Width + scriptGap;
			Descent = Math.Max(baseBox.Descent, down + lowerBox.Descent);
			Ascent = Math.Max(baseBox.Ascent, upperBox.Ascent + up);

			// Width covers the base, the gap and the wider of the two scripts.
			End = baseBox.Width + Math.Max(upperBox.Width, lowerBox.Width) + scriptGap;
		}
	}
}

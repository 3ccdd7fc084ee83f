/*
 * Places a base among columns of paired scripts. Each pair from PostScripts forms a column to the
 * left of the base, and each pair from PreScripts2 forms a column to its right. In every pair the
 * first element goes on the Ascent side and the second on the Descent side, each centred in a
 * column as wide as the wider of the two.
 */
using System;
using Dalronia.Drawing.Document;
using Math = System.Math;

namespace Dalronia.MathML
{
	internal class PairedRowsBox : LayoutBox
	{
		public PairedRowsBox(LayoutBox parent, MultiScripts element) : base(parent, element)
		{
		}

		protected override void Format(Dalronia.Drawing.FontProvider fonts)
		{
			MultiScripts scripts=(this.Node as MultiScripts);
             
			LayoutBox baseBox = CreateChild(scripts.Base, fonts);
			if (baseBox != null)
			{
				Font = baseBox.Font;
			}

			if (Font == null)
			{
				FontDescriptor descriptor = new FontDescriptor(this.Node.Variant, this.Node.Direction, this.Node.FontStyle, this.Node.FontFamily, this.Node.Context.Config);
				bool flag = true;
				Font = fonts.FindFont(descriptor, 49, false, ref flag);
			}

			int i;

			double maxUpperHeight=0;
			double maxLowerHeight=0;
			double leadingWidth=0;

			// Elements are taken two at a time, so an odd last one is skipped: 5 elements give
			// pairs 0-1 and 2-3, and an empty list gives none.
			for(i=0; i<scripts.PostScripts.Count-1; i++, i++)
			{
				LayoutBox lower=CreateChild(scripts.PostScripts[i] as MathElement, fonts);
				LayoutBox upper=CreateChild(scripts.PostScripts[i+1] as MathElement, fonts);
				double width=Math.Max(lower.Width, upper.Width);
				maxUpperHeight=Math.Max(maxUpperHeight, upper.Height);
				maxLowerHeight=Math.Max(maxLowerHeight, lower.Height);

				// Each script is pulled a quarter of the base height toward the base, so that it
				// overlaps the base by that much.
				lower.Shift+=lower.Descent - baseBox.Height / 4 + baseBox.Ascent;
				// Example: widths 6 and 10 give a column of 10, with the narrower script moved 2
				// in.
				lower.X+=leadingWidth + (width - lower.Width) / 2;

				upper.Shift-=baseBox.Descent - upper.Ascent - baseBox.Height / 4;
				upper.X+=leadingWidth + (width - upper.Width) / 2;
                    
				leadingWidth+=width;
			}

			baseBox.X+=leadingWidth;

			double trailingWidth = 0;

			for(i=0; i<scripts.PreScripts2.Count-1; i++, i++)
			{
				LayoutBox lower=CreateChild(scripts.PreScripts2[i] as MathElement, fonts);
				LayoutBox upper=CreateChild(scripts.PreScripts2[i+1] as MathElement, fonts);
				double width=Math.Max(lower.Width, upper.Width);
				maxUpperHeight=Math.Max(maxUpperHeight, upper.Height);
				maxLowerHeight=Math.Max(maxLowerHeight, lower.Height);

				lower.Shift+=lower.Descent - baseBox.Height / 4 + baseBox.Ascent;
				lower.X+=leadingWidth + baseBox.Width + trailingWidth + (width - lower.Width) / 2;

				upper.Shift-=baseBox.Descent - upper.Ascent - baseBox.Height / 4;
				upper.X+=leadingWidth + baseBox.Width + trailingWidth + (width - upper.Width) / 2;
                    
				trailingWidth+=width;
			}
			// The box extends past the base only where the tallest script, less its quarter
			// overlap, reaches beyond the base's edge.
			Descent = Math.Max(baseBox.Descent, maxUpperHeight + baseBox.Descent - baseBox.Height / 4);
			Ascent = Math.Max(baseBox.Ascent, maxLowerHeight + baseBox.Ascent - baseBox.Height / 4);
			End = leadingWidth + baseBox.Width + trailingWidth;
		}
	}
}

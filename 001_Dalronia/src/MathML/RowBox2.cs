/*
 * Lays out a row by creating a child box for each item in the row's contents and placing them end
 * to end. End advances by each child's width, while Ascent and Descent take the largest values
 * among the children.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;

using Dalronia.Xml;
using Dalronia.Drawing;
using Dalronia.Core;

namespace Dalronia.MathML
{
#region Row layout

	internal class RowBox2 : LayoutBox
	{
		public RowBox2(LayoutBox parent, ActionBox element) : base(parent, element){}
		protected override void Format(FontProvider fontProvider)
		{
			ActionBox row = Node as ActionBox;
			// Starting at negative infinity lets the first child's values win in Math.Max. A row
			// with no contents gets zero instead.
			Descent = Ascent = double.NegativeInfinity;
			if(row.Contents.Count > 0)
			{
				LayoutBox child;
				foreach(MathElement item in row.Contents)
				{					
					child = CreateChild(item, fontProvider);
					if(child != null)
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

			// The row takes the font of its first child.
			if(children.Count > 0)
				Font = children[0].Font;
		}
	}

#endregion
}

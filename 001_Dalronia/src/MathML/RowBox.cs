/*
 * Lays out the top-level row of a MathRoot. Format creates a box for each content element, sums
 * the widths into End and keeps the largest ascent and descent. Paint draws the row with its
 * height as the baseline offset.
 */
using System;
using System.Collections;
using Dalronia.Drawing;

namespace Dalronia.MathML
{
	internal class RowBox : BoxBase
	{
		private MathRoot owner;

		/// <summary>
		/// Constructor
		/// </summary>
		public RowBox(MathRoot tagHandler) : base(null, null)
		{
			owner = tagHandler;
		}


		/// <summary>
		/// Pre-formats the top level Row element
		/// </summary>
		public void Format(RenderContext g)
		{
			if(owner == null)
			{
				return;
			}

			ArrayList objs = owner.Contents;

			// Starting at negative infinity lets the first box set both maxima.
			Ascent = Descent = double.NegativeInfinity;

			if(objs.Count > 0)
			{
				BoxBase container;
				foreach(MathElement element in objs)
				{
					container = CreateBox(element, g);
					if(container != null)
					{
						End += container.Width;

						Ascent = Math.Max(Ascent, container.Ascent);
						Descent = Math.Max(Descent, container.Descent);
					}
				}
			}
			else
			{
				Ascent = Descent = 0;
			}

			// Shifts the row down by its ascent so that its top sits at the origin.
			ShiftY = Ascent;
			if(Children.Count > 0)
			{
				Font = ((BoxBase)Children[0]).Font;
			}
			else
			{
				// An empty row gets tiny 0.001 extents rather than zero.
				Ascent = Descent = Start = End = 0.001;
			}
		}

		/// <summary>
		/// Paints the content of the Row
		/// </summary>
		public void Paint(PaintSurface output)
		{
			base.Paint(output, Height);
		}

		public MathRoot Owner
		{
			get
			{
				return owner;
			}
		}
	}
}

namespace Dalronia.Drawing.Document.AltXml.Graphics
{
using Rectangle2 = Dalronia.Core.Rectangle2;
	using System;
	using System.Collections;

	using Dalronia.Drawing.Colors;
	using Dalronia.Core;

	using Dalronia.Drawing.Output.Alt;
	using Dalronia.Drawing.Document.AltXml;
	
	/// <summary>
	/// Holds a reference on the fill color-space entry while it is in use; Dispose releases it
	/// once and clears the field, so calling Dispose again does nothing.
	/// </summary>
	internal class ColorSpaceScope : IDisposable
	{  
		internal Resources.ColorSpaceEntry colorSpace;

		public static ColorSpaceScope Create(PenStyle style,
			Resources.ResourceCache resources, Rectangle2 bounds)
		{

			ColorSpaceScope result = new ColorSpaceScope();
			// The ALT recorder keeps ContentWriter's slots: SetFillColor fills State.Fill.
			IColor fill = style.Fill;
			//A gradient fill is clipped to the given bounds; the clipped copy gets its own cache
			//entry, so the shared entry of the gradient is left as it is
			if (fill.ColorSpace.Name == "GradientCS")
				fill = (fill as GradientFill).
					ClipTo(bounds, GradientFill.Mapper);
			result.colorSpace = resources[fill];

			result.colorSpace.AddRef();
			return result;
		}

		public void Dispose() 
		{ 
			if (colorSpace != null)
				this.colorSpace.Release();
			this.colorSpace = null;
		}

		public ColorSpaceScope()
		{
		}
	}

	/// <summary>
	/// A node that groups drawing items; flags is non-zero when the group carries state that must
	/// be emitted around its items.
	/// </summary>
	internal class ShapeGroup : IAltGraphicsSink, IDisposable
	{
		internal int flags;
		internal ArrayList items;

		internal Resources.DocumentObjectEntry softMask;
		internal PathShape.PathData pathData;

		internal AffineMatrix matrix;
		internal Resources.PictureEntry pattern;

		public ShapeGroup()
		{
			items = new ArrayList();
		}
		public void Dispose()
		{   
			if (softMask != null) 
				softMask.Release();
			softMask = null;

			if (pattern != null) 
				pattern.Release();
			foreach (IAltGraphicsSink item in items)
				item.Dispose();
		}

		public void Process(ResourceVisitor context)
		{
			context.VisitGroupItems(this);
		}

		private static AffineMatrix Combine(AffineMatrix inner, AffineMatrix outer)
		{
			if (inner != null)
				return AffineMatrix.Multiply(inner, outer);
			return outer;
		}

		/// <summary>
		/// Flattens the children into result and collapses a group that has only one child into
		/// that child.
		/// </summary>
		public void WriteAll(ArrayList result)
		{   
			ArrayList path1 = new ArrayList(items.Count);

			foreach (IAltGraphicsSink item in items)
				item.WriteAll(path1);

			if (path1.Count == 0) return;

			if (path1.Count == 1)  
			{   
				ShapeGroup p2 = path1[0] as ShapeGroup;

				if (p2 != null)
				{   
					int state = p2.flags & this.flags;
					// The test holds when the flags share no bits other than 1 and 4 (for this,
					// state 4 or 5). The outer group's clip, mask, pattern and matrix are then
					// merged into the inner group.
					if ((state | 1 | 4) == 5)
					{
						if (this.pathData != null)
							p2.pathData = this.pathData;

						if (this.softMask != null)
							p2.softMask = this.softMask;

						if (this.pattern != null)
							p2.pattern = this.pattern;

						if (this.matrix != null)
							p2.matrix = Combine(p2.matrix, this.matrix);

						p2.flags |= this.flags;
					}

					result.Add(p2);  
					return;  
				}

				// A text or image child takes in the group only when this group's flags are
				// limited to bits 1 and 4, and only its matrix is carried over.
				if ((this.flags | 1 | 4) == 5)
				{
					TextShape text = path1[0] as TextShape;
					if (text != null)
					{
						if (this.matrix != null)
							text.Outline = Combine(text.Outline, this.matrix);
						result.Add(text);
						return;
					}

					ImageElement image = path1[0] as ImageElement;
					if (image != null)
					{
						if (this.matrix != null)
							image.matrix = Combine(image.matrix, this.matrix);
						result.Add(image);
						return;
					}
				}
			}
			// Keeps the flattened children, which replace the original items.
			this.items = path1;
			result.Add(this);

		}
	}


}

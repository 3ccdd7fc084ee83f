/*
 * A drawing item holding a bitmap and the ProcessOptions box it is drawn into, reporting
 * GraphicsItemKind.Bitmap. Both getters throw ObjectDisposedException once the item is disposed,
 * and disposing hands the bitmap to Utils.ReleaseAndClear.
 */
using System;
using Dalronia.Publisher.Graphics;
using Dalronia.Publisher.Rendering;
using Dalronia.Drawing;

namespace Dalronia.Publisher.Graphics
{
	using ProcessOptions = Dalronia.BoundingBox;
	using IDrawingSurface = Dalronia.Drawing.IImageResource;

	public class BitmapDrawOp : GraphicsElement
	{
		//#####################################################################
		#region Constructors
		
		internal BitmapDrawOp (IDrawingSurface bitmap, ProcessOptions position)
		{
			// The bitmap is stored as passed, with no reference added here, while Dispose later
			// releases it.
			this.bitmap = bitmap;
			this.position = position;
		}

		#endregion Constructors

		//#####################################################################
		#region Properties

		private IDrawingSurface bitmap;
		public IDrawingSurface Bitmap
		{
			get
			{
				if (disposed) throw new ObjectDisposedException("GrBitmap");
				return bitmap;
			}
		}

		private readonly ProcessOptions position;
		public ProcessOptions Position
		{
			get
			{
				if (disposed) throw new ObjectDisposedException("GrBitmap");
				return position;
			}
		}

		#endregion Properties

		//#####################################################################
		#region Overriden properties

		public override GraphicsItemKind Kind
		{
			get {return GraphicsItemKind.Bitmap;}
		}

		#endregion

		//#####################################################################
		#region Overriden methods

		protected override void Dispose(bool disposing)
		{
			// The disposed check keeps the bitmap from being released a second time once disposed
			// is set, and base.Dispose runs in every case.
			if (disposing && !disposed)
			{
				Utils.ReleaseAndClear<IDrawingSurface>(ref bitmap);
			}
			base.Dispose(disposing);
		}

		#endregion Overriden methods
	}

}

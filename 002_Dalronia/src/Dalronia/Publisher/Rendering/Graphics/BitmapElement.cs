/*
 * Holds one placed bitmap, made of an image resource and the box it occupies, and reports itself
 * as GraphicsKind.Bitmap. Its getters throw ObjectDisposedException once the base class marks it
 * disposed, so callers must read Bitmap and Position before disposing it.
 */
using Dalronia.Drawing;

namespace Dalronia.Publisher.Rendering.Graphics
{
    internal class BitmapElement : GraphicsElement
    {
        private IImageResource image;
        private readonly BoundingBox position;

        internal BitmapElement(IImageResource image, BoundingBox position)
        {
            this.image = image;
            // Takes a reference when the image is reference counted; Dispose releases it.
            Utils.AddRef(image);
            this.position = position;
        }

        public IImageResource Bitmap
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrBitmap");
                }
                return image;
            }
        }

        public BoundingBox Position
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrBitmap");
                }
                return position;
            }
        }

        public override GraphicsKind Kind
        {
            get
            {
                return GraphicsKind.Bitmap;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                // The !disposed check stops a second Dispose call from releasing the image again;
                // the base call runs in every case.
                Utils.Release<IImageResource>(ref image);
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Wraps a source image and lazily builds derived bitmaps from it: a disabled rendering for a given
 * back color, a white silhouette in which white turns transparent, and a lightened copy. Each
 * derived bitmap is cached until the source is replaced or Dispose runs, and both of these dispose
 * it. The source itself is only dereferenced, never disposed, so its owner keeps it. GetPaddedSize
 * adds a per-style margin to the image size, and ToGrayscale builds a separate gray copy of any
 * image.
 */
namespace Ui.Rendering
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class StyledImage : IDisposable
    {
        #region Private Fields
        private Image baseImage;
        private Image disabledImage;
        private Color disabledColor;
        private Image whiteTransparentImage;
        private Image lightenedImage;
        /// <summary>
        /// Fully transparent black; pixels equal to it are left unchanged by WhiteTransparent and
        /// Lightened.
        /// </summary>
        private readonly Color transparentColor = Color.FromArgb(0, 0, 0, 0);
        /// <summary>
        /// Padding added by GetPaddedSize: 2 pixels each way for MenuItem and IDE2005, 1 for other
        /// styles.
        /// </summary>
        private readonly int plainPadWidth = 2;
        private readonly int plainPadHeight = 2;
        private readonly int padWidth = 1;
        private readonly int padHeight = 1;
        #endregion

        public StyledImage()
        {
            baseImage = null;
            disabledImage = null;
            disabledColor = Color.Empty;
            whiteTransparentImage = null;
            lightenedImage = null;
        }

        public void Dispose()
        {
            // Explicitly clear the cache
            if (baseImage != null)
                baseImage = null;
            // Derived bitmaps are disposed here because this object created them.
            if (disabledImage != null)
            {
                disabledImage.Dispose();
                disabledImage = null;
            }
            if (whiteTransparentImage != null)
            {
                whiteTransparentImage.Dispose();
                whiteTransparentImage = null;
            }
            if (lightenedImage != null)
            {
                lightenedImage.Dispose();
                lightenedImage = null;
            }
        }

        public StyledImage(Image source)
        {
            // Keeps a reference to source without copying it; derived bitmaps are built on first
            // request.
            baseImage = source;
            disabledImage = null;
            whiteTransparentImage = null;
            lightenedImage = null;
        }

        public static StyledImage Empty
        {
            get
            {
                // A new instance on every read, so callers never share one empty object.
                return new StyledImage();
            }
        }

        public virtual Image Image
        {
            get
            {
                return baseImage;
            }
            set
            {
                // Assigning the same reference keeps the caches. Any other image drops all derived
                // bitmaps so they are rebuilt from it on request.
                if (baseImage != value)
                {
                    if (baseImage != null)
                        baseImage = null;
                    if (disabledImage != null)
                    {
                        disabledImage.Dispose();
                        disabledImage = null;
                    }
                    if (whiteTransparentImage != null)
                    {
                        whiteTransparentImage.Dispose();
                        whiteTransparentImage = null;
                    }
                    if (lightenedImage != null)
                    {
                        lightenedImage.Dispose();
                        lightenedImage = null;
                    }
                    baseImage = value;
                }
            }
        }

        public virtual Image GetDisabledImage(Color backColor)
        {
            // The cache is keyed by back color. Repeating a color returns the same bitmap; a
            // different color builds a new 32-bit ARGB bitmap and disposes the old one only after
            // the new one is ready. The returned image stays owned by this object and is disposed
            // on the next color change, image change or Dispose.
            if (disabledImage == null || backColor != disabledColor)
            {
                Bitmap bitmap = new Bitmap(baseImage.Width, baseImage.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Graphics g = Graphics.FromImage(bitmap);
                ControlPaint.DrawImageDisabled(g, baseImage, 0, 0, backColor);
                g.Dispose();
                disabledColor = backColor;
                if (disabledImage != null)
                    disabledImage.Dispose();
                disabledImage = bitmap;
            }
            return disabledImage;
        }

        public virtual Image WhiteTransparent
        {
            get
            {
                if (whiteTransparentImage == null)
                {
                    // Works on a copy, so the base image is unchanged; an image must be set first.
                    // Opaque pure white becomes transparent and every other visible pixel becomes
                    // white: (255,0,0) opaque turns white, and white with alpha 128 also turns
                    // white because its alpha is not 255.
                    Bitmap bitmap = new Bitmap(baseImage);

                    Size size = ImageSize;
                    for (int x = 0; x < size.Width; x++)
                    {
                        for (int y = 0; y < size.Height; y++)
                        {
                            Color pixel = bitmap.GetPixel(x, y);
                            if (pixel != transparentColor)
                            {
                                if (pixel.R == 255 && pixel.G == 255 && pixel.B == 255 && pixel.A == 255)
                                    bitmap.SetPixel(x, y, transparentColor);
                                else
                                    bitmap.SetPixel(x, y, Color.White);
                            }
                        }
                    }
                    whiteTransparentImage = bitmap;
                }
                return whiteTransparentImage;
            }
        }

        public virtual Image Lightened
        {
            get
            {
                if (lightenedImage == null)
                {
                    Bitmap bitmap = new Bitmap(baseImage);
                    Size size = ImageSize;
                    for (int x = 0; x < size.Width; x++)
                    {
                        for (int y = 0; y < size.Height; y++)
                        {
                            Color pixel = bitmap.GetPixel(x, y);
                            if (pixel != transparentColor)
                            {
                                // Each channel gains 76 minus 19 for each step of (value + 32) /
                                // 64, so darker values gain more and results stay within 0 to 255.
                                // For example, 0 gives 76, 128 gives 166, 223 gives 242 and 255
                                // stays 255. The three-argument FromArgb makes the pixel fully
                                // opaque.
                                Color lighter = Color.FromArgb(
                                    pixel.R + 76 - ((pixel.R + 32) / 64) * 19,
                                    pixel.G + 76 - ((pixel.G + 32) / 64) * 19,
                                    pixel.B + 76 - ((pixel.B + 32) / 64) * 19);
                                bitmap.SetPixel(x, y, lighter);
                            }
                        }
                    }
                    lightenedImage = bitmap;
                }
                return lightenedImage;
            }
        }

        public virtual Size ImageSize
        {
            get
            {
                // With no image the size is empty, which GetPaddedSize then pads to 2x2 or 1x1.
                if (Image == null)
                    return Size.Empty;
                else
                    return Image.Size;
            }
        }

        public virtual Size GetPaddedSize(VisualStyle visualStyle)
        {
            // For a 16x16 image this gives 18x18 under MenuItem or IDE2005 and 17x17 under any
            // other style.
            Size size = ImageSize;
            switch (visualStyle)
            {
                case VisualStyle.MenuItem:
                case VisualStyle.IDE2005:
                    size.Width += plainPadWidth;
                    size.Height += plainPadHeight;
                    break;
                default:
                    size.Width += padWidth;
                    size.Height += padHeight;
                    break;
            }
            return size;
        }


        // Generate a lightened bitmap from the given one
        public static Image ToGrayscale(Image source)
        {
            Bitmap result = new Bitmap(source);
            for (int x = 0; x < result.Width; x++)
            {
                for (int y = 0; y < result.Height; y++)
                {
                    Color pixel = result.GetPixel(x, y);
                    // Weighted luminance (0.30 red, 0.59 green, 0.11 blue) is scaled by 1.5 and
                    // capped at 255, and the original alpha is kept. Gray 100 becomes 150, while
                    // gray 200 would reach 300 and is capped at 255. The result is a new bitmap
                    // that the caller owns.
                    int gray = (int)((((float)pixel.R * 0.30f) + ((float)pixel.G * 0.59f) + ((float)pixel.B * 0.11f)) * 1.5f);
                    if (gray > 255)
                        gray = 255;
                    result.SetPixel(x, y, Color.FromArgb((int)pixel.A, gray, gray, gray));
                }
            }
            return result;
        }
    }
}

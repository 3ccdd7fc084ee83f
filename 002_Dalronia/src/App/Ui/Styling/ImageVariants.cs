/*
 * Wraps one source image and lazily builds three derived bitmaps from it: a disabled rendering for
 * a given background color, a two-tone mask and a lightened tint. Each is cached in its own field
 * until the source changes or the object is disposed. The Image setter and Dispose both dispose
 * every cached variant, while the source image is only dereferenced, so whoever supplied it keeps
 * ownership. Size queries go through ImageSize, which treats a missing image as zero size. The
 * static ToGrayscale touches no cached state.
 */
namespace App.Ui.Styling {
    
    
    /// <summary>
    ///  Holds an image and creates cached variants of it (disabled, mask and highlighted),
    ///  and computes its size including a border that depends on the visual style.
    /// </summary>
    internal class ImageVariants : System.IDisposable {
        
        /// <summary>
        /// Source image, never disposed by this class; it must be set before any variant is
        /// requested, because the variant code reads its size and pixels directly.
        /// </summary>
        private System.Drawing.Image image;
        
        /// <summary>
        /// Cached disabled rendering, valid only for disabledBackColor and rebuilt when another
        /// color is asked for.
        /// </summary>
        private System.Drawing.Image disabledImage;
        
        /// <summary>
        /// Background color the cached disabled image was drawn on, or Color.Empty until the first
        /// GetDisabledImage call.
        /// </summary>
        private System.Drawing.Color disabledBackColor;
        
        /// <summary>
        /// Cached mask built by GrayImage, holding only opaque white and fully transparent pixels.
        /// </summary>
        private System.Drawing.Image grayImage;
        
        private System.Drawing.Image tintedImage;
        
        /// <summary>
        /// Exact ARGB 0,0,0,0 value the per-pixel loops compare against; a pixel with alpha 0 but
        /// other color bits does not match and is processed like a visible one.
        /// </summary>
        private readonly System.Drawing.Color transparentColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
        
        /// <summary>
        /// Extra width and height that GetPaddedSize adds for Office2007 and OfficeXP; the small
        /// pair below applies to every other style.
        /// </summary>
        private readonly int largeBorderWidth = 2;
        
        private readonly int largeBorderHeight = 2;
        
        private readonly int smallBorderWidth = 1;
        
        private readonly int smallBorderHeight = 1;
        
        /// <summary>
        ///  Initializes a new instance of the <see cref='ImageVariants'/> class.
        /// </summary>
        public ImageVariants() {
            this.image = null;
            this.disabledImage = null;
            this.disabledBackColor = System.Drawing.Color.Empty;
            this.grayImage = null;
            this.tintedImage = null;
        }
        
        /// <summary>
        ///  Disposes the <see cref='ImageVariants'/>.
        /// </summary>
        public void Dispose() {
            // Only the cached variants are disposed; the source image is just released, since it
            // came from the caller.
            if ((this.image != null)) {
                this.image = null;
            }
            if ((this.disabledImage != null)) {
                this.disabledImage.Dispose();
                this.disabledImage = null;
            }
            if ((this.grayImage != null)) {
                this.grayImage.Dispose();
                this.grayImage = null;
            }
            if ((this.tintedImage != null)) {
                this.tintedImage.Dispose();
                this.tintedImage = null;
            }
        }
        
        /// <summary>
        ///  Initializes a new instance of the <see cref='ImageVariants'/> class
        ///  using the specified <see cref='System.Drawing.Image'/> from which the
        ///  variants are created.
        /// </summary>
        public ImageVariants(System.Drawing.Image image) {
            // The image is stored by reference and the caches start empty, to be built on first
            // request.
            this.image = image;
            this.disabledImage = null;
            this.grayImage = null;
            this.tintedImage = null;
        }

        /// <summary>
        ///  Returns an empty <see cref='ImageVariants'/>.
        /// </summary>
        public static ImageVariants Empty {
            get {
                // A new instance on each access, so one caller disposing or changing it cannot
                // affect another user of Empty.
                return new ImageVariants();
            }
        }

        /// <summary>
        ///  Gets or sets the Image of the <see cref='ImageVariants'/>.
        /// </summary>
        public virtual System.Drawing.Image Image {
            get {
                return this.image;
            }
            set {
                // Assigning the same reference is a no-op and keeps the caches; any other value,
                // null included, disposes all three variants so the next request rebuilds them
                // from the new image.
                if ((this.image != value)) {
                    if ((this.image != null)) {
                        this.image = null;
                    }
                    if ((this.disabledImage != null)) {
                        this.disabledImage.Dispose();
                        this.disabledImage = null;
                    }
                    if ((this.grayImage != null)) {
                        this.grayImage.Dispose();
                        this.grayImage = null;
                    }
                    if ((this.tintedImage != null)) {
                        this.tintedImage.Dispose();
                        this.tintedImage = null;
                    }
                    this.image = value;
                }
            }
        }
        
        /// <summary>
        ///  Gets the image of the <see cref='ImageVariants'/> drawn as disabled on the specified background color.
        /// </summary>
        public virtual System.Drawing.Image GetDisabledImage(System.Drawing.Color backColor) {
            // Rebuilds when nothing is cached or the color differs: calls with White, then Black,
            // then Black draw twice, and the third call returns the cached bitmap.
            if (((this.disabledImage == null) 
                        || (backColor != this.disabledBackColor))) {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(this.image.Width, this.image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
                System.Windows.Forms.ControlPaint.DrawImageDisabled(graphics, this.image, 0, 0, backColor);
                graphics.Dispose();
                this.disabledBackColor = backColor;
                // The old bitmap is disposed only after the new one is complete; a caller still
                // holding the previous return value must not use it after a color change.
                if ((this.disabledImage != null)) {
                    this.disabledImage.Dispose();
                }
                this.disabledImage = bitmap;
            }
            return this.disabledImage;
        }
        
        /// <summary>
        ///  Creates a mask image for the <see cref='ImageVariants'/>.
        /// </summary>
        public virtual System.Drawing.Image GrayImage {
            get {
                if ((this.grayImage == null)) {
                    System.Drawing.Bitmap mask = new System.Drawing.Bitmap(this.image);
                    System.Drawing.Size size = this.ImageSize;
                    for (int x = 0; (x < size.Width); x = (x + 1)) {
                        for (int y = 0; (y < size.Height); y = (y + 1)) {
                            System.Drawing.Color pixel = mask.GetPixel(x, y);
                            // Three outcomes per pixel: exact 0,0,0,0 stays as it is, opaque pure
                            // white becomes transparent, and every other pixel, near-white or
                            // semi-transparent ones included, becomes opaque white.
                            if ((pixel != this.transparentColor)) {
                                if ((((pixel.R == 255) 
                                            && (pixel.G == 255)) 
                                            && ((pixel.B == 255) 
                                            && (pixel.A == 255)))) {
                                    mask.SetPixel(x, y, this.transparentColor);
                                }
                                else {
                                    mask.SetPixel(x, y, System.Drawing.Color.White);
                                }
                            }
                        }
                    }
                    this.grayImage = mask;
                }
                return this.grayImage;
            }
        }
        
        /// <summary>
        ///  Highlights the <see cref='ImageVariants'/>.
        /// </summary>
        public virtual System.Drawing.Image TintedImage {
            get {
                if ((this.tintedImage == null)) {
                    System.Drawing.Bitmap tinted = new System.Drawing.Bitmap(this.image);
                    System.Drawing.Size size = this.ImageSize;
                    for (int x = 0; (x < size.Width); x = (x + 1)) {
                        for (int y = 0; (y < size.Height); y = (y + 1)) {
                            System.Drawing.Color pixel = tinted.GetPixel(x, y);
                            if ((pixel != this.transparentColor)) {
                                // Each channel becomes c + 76 - ((c + 32) / 64) * 19 with integer
                                // division, which lifts dark values most: 0 gives 76, 128 gives
                                // 166 (160 / 64 = 2), 200 gives 219, and 255 stays 255 (287 / 64 =
                                // 4). Results stay within 76..255, the largest below 255 being 242
                                // at c = 223, so FromArgb never gets an out-of-range value. The
                                // three-argument FromArgb sets alpha to 255, so partly transparent
                                // pixels come out opaque.
                                System.Drawing.Color tint = System.Drawing.Color.FromArgb((((pixel.R + 76) 
                                                - (((pixel.R + 32) 
                                                / 64) 
                                                * 19))), 
                                        (((pixel.G + 76) 
                                                - (((pixel.G + 32) 
                                                / 64) 
                                                * 19))), 
                                        (((pixel.B + 76) 
                                                - (((pixel.B + 32) 
                                                / 64) 
                                                * 19))));
                                tinted.SetPixel(x, y, tint);
                            }
                        }
                    }
                    this.tintedImage = tinted;
                }
                return this.tintedImage;
            }
        }
        
        /// <summary>
        ///  Gets the size for the <see cref='ImageVariants'/> image.
        /// </summary>
        public virtual System.Drawing.Size ImageSize {
            get {
                // A null image yields 0 x 0 instead of throwing, so GetPaddedSize still works on
                // an empty instance.
                if ((this.Image == null)) {
                    return System.Drawing.Size.Empty;
                }
                return this.Image.Size;
            }
        }
        
        /// <summary>
        ///  Gets the size of the <see cref='ImageVariants'/> considering its border.
        /// </summary>
        public virtual System.Drawing.Size GetPaddedSize(VisualStyle style) {
            System.Drawing.Size size = this.ImageSize;
            // Office2007 and OfficeXP add 2 to each dimension and every other style adds 1: a 16 x
            // 16 image pads to 18 x 18 or 17 x 17, and an empty instance to 2 x 2 or 1 x 1.
            switch (style) {
                case VisualStyle.Office2007:
                case VisualStyle.OfficeXP:
                    size.Width = (size.Width + this.largeBorderWidth);
                    size.Height = (size.Height + this.largeBorderHeight);
                    break;
                case VisualStyle.Office2003:
                default:
                    size.Width = (size.Width + this.smallBorderWidth);
                    size.Height = (size.Height + this.smallBorderHeight);
                    break;
            }
            return size;
        }
        
        /// <summary>
        ///  Gets image in gray scales from the existing one.
        /// </summary>
        public static System.Drawing.Image ToGrayscale(System.Drawing.Image source) {
            // Returns a fresh bitmap that the caller owns and must dispose; no cache is involved.
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(source);
            for (int x = 0; (x < result.Width); x = (x + 1)) {
                for (int y = 0; (y < result.Height); y = (y + 1)) {
                    System.Drawing.Color pixel = result.GetPixel(x, y);
                    // Weighted luma 0.30 R + 0.59 G + 0.11 B, brightened by 1.5 and truncated:
                    // pure red 200 gives 60 * 1.5 = 90, and white gives 382, which is clamped to
                    // 255 below.
                    int gray = ((int)(((((pixel.R * 0.30F) 
                                + (pixel.G * 0.59F)) 
                                + (pixel.B * 0.11F)) 
                                * 1.5F)));
                    if ((gray > 255)) {
                        gray = 255;
                    }
                    // Alpha is carried over unchanged, so transparency survives the conversion.
                    result.SetPixel(x, y, System.Drawing.Color.FromArgb(pixel.A, gray, gray, gray));
                }
            }
            return result;
        }
    }
}

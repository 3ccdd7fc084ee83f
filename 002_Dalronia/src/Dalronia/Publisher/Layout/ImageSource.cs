/*
 * Wraps a GDI+ image decoded either from a caller's stream or from the file named by baseUri. The
 * image is decoded at construction and again on demand after Flush, through the Loaded property
 * that every size, resolution and save call goes through. Sizes are converted from pixels to
 * points using the image resolution. Resize swaps in a new bitmap, Save writes the image in the
 * format first decoded, and Push and Pop keep a plain nesting counter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Dalronia.Drawing.Graphics
{
    /// <summary>
    /// A GDI+ image decoded from a file or a stream: the bitmap the image filters draw
    /// (GdiImageFilter, the ALT resource reader). Width and Height are in points.
    /// </summary>
    public class ImageSource : Dalronia.Drawing.IImageResource
    {
        /// <summary>
        /// This is null after Flush or Dispose; readers should go through Loaded or ToImage, which
        /// decode the image again.
        /// </summary>
        public Image CurrentImage;
        private readonly Stream stream;
        private readonly string baseUri;
        private int depth;
        private ImageFormat format;

        public ImageSource(string baseUri) : this(null, baseUri)
        {
        }

        public ImageSource(Stream stream, string baseUri)
        {
            this.stream = stream;
            this.baseUri = baseUri;
            Load();
        }

        private void Load()
        {
            if (stream != null)
            {
                if (stream.CanSeek)
                {
                    // Rewinding lets a reload after Flush decode from the start of the stream.
                    stream.Position = 0;
                }
                CurrentImage = Image.FromStream(stream);
            }
            else
            {
                CurrentImage = Image.FromFile(baseUri);
            }
            // The decoded format is kept: a resized bitmap reports MemoryBmp, which has no encoder.
            format = CurrentImage.RawFormat;
        }

        private Image Loaded
        {
            get
            {
                if (CurrentImage == null)
                {
                    Load();
                }
                return CurrentImage;
            }
        }

        public double Width
        {
            // Pixels times 72 over dots per inch: 960 pixels at 96 dpi give 720 points, and 2550
            // pixels at 300 dpi give 612.
            get { return PixelWidth * 72.0 / DpiX; }
        }

        public double Height
        {
            get { return PixelHeight * 72.0 / DpiY; }
        }

        public int PixelWidth
        {
            get { return Loaded.Width; }
        }

        public int PixelHeight
        {
            get { return Loaded.Height; }
        }

        public double DpiX
        {
            // A resolution of 0 would make Width and Height divide by zero, so 96 is used instead.
            get { return Loaded.HorizontalResolution == 0f ? 96.0 : Loaded.HorizontalResolution; }
        }

        public double DpiY
        {
            get { return Loaded.VerticalResolution == 0f ? 96.0 : Loaded.VerticalResolution; }
        }

        /// <summary>
        /// The new bitmap replaces the old one, which is disposed. A later Flush drops the resized
        /// bitmap too, and the next access decodes the unresized source again.
        /// </summary>
        public void Resize(int width, int height)
        {
            Image old = Loaded;
            CurrentImage = new Bitmap(old, width, height);
            old.Dispose();
        }

        /// <summary>Releases the decoded bitmap; it is decoded again from its source when next used.</summary>
        public void Flush()
        {
            // A non-seekable stream cannot be read from its start again, so in that case the
            // bitmap is kept.
            if (CurrentImage != null && (stream == null || stream.CanSeek))
            {
                CurrentImage.Dispose();
                CurrentImage = null;
            }
        }

        public Image ToImage()
        {
            return Loaded;
        }

        public Stream Stream
        {
            get { return stream; }
        }

        public ImageFormat Format
        {
            get { return format; }
        }

        public string BaseURI
        {
            get { return baseUri; }
        }

        public void Save(Stream output)
        {
            Loaded.Save(output, format);
        }

        public void Push()
        {
            // Neither Push nor Pop checks bounds, so an unmatched Pop leaves Depth negative.
            depth++;
        }

        public void Pop()
        {
            depth--;
        }

        public int Depth
        {
            get { return depth; }
        }

        public void Dispose()
        {
            // Only the bitmap is released and the stream is left open; a later access through
            // Loaded decodes the image again.
            if (CurrentImage != null)
            {
                CurrentImage.Dispose();
                CurrentImage = null;
            }
        }
    }
}

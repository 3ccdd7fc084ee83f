/*
 * Holds the image description and decoder settings that stream decoders consult. ImageInfo carries
 * width, height, component count and color space, all exposed read-only. DecodeParameters extends
 * it with predictor, bits per component and column count, so one object can describe both the
 * image and how its data is encoded. DecodeContext wraps an ImageInfo and is handed to each
 * DecodeStream, an abstract forward-only stream that keeps a base stream, exposes the context and
 * carries a settable end-of-data flag.
 */
namespace Dalronia.PDF.CosLevel.Images
{
    internal class ImageInfo
    {
        public int Width
        {
            get
            {
                return width;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
        }

        /// <summary>
        /// Defaults to 1 rather than 0, so a description that does not set it reports one
        /// component.
        /// </summary>
        private int componentCount = 1;

        public int ComponentCount
        {
            get
            {
                return componentCount;
            }
        }

        public Dalronia.Drawing.Colors.ColorSpace2 ColorSpace
        {
            get
            {
                return colorSpace;
            }
        }

        private int width;

        private int height;

        private Dalronia.Drawing.Colors.ColorSpace2 colorSpace;
    }
    internal class DecodeParameters : ImageInfo
    {
        public int Predictor
        {
            get
            {
                return predictor;
            }
        }

        public int BitsPerComponent
        {
            get
            {
                return bitsPerComponent;
            }
        }

        public int Columns
        {
            get
            {
                return columns;
            }
        }

        private int predictor;

        private int bitsPerComponent;

        private int columns;
    }
    internal class DecodeContext
    {
        public DecodeContext(ImageInfo info)
        {
            this.info = info;
        }

        private ImageInfo info;

        public ImageInfo Info
        {
            get
            {
                return info;
            }
        }
    }
    /// <summary>
    /// Abstract, so the Stream members not overridden here are left to subclasses. EndOfData has a
    /// public setter, so either a subclass or a caller can mark the data as exhausted.
    /// </summary>
    internal abstract class DecodeStream : System.IO.Stream
    {
        public bool EndOfData
        {
            get
            {
                return endOfData;
            }
            set
            {
                endOfData = value;
            }
        }
        /// <summary>
        /// Protected, so only subclasses construct it. Both references are stored as given, and
        /// neither is checked for null here.
        /// </summary>
        protected DecodeStream(System.IO.Stream baseStream, DecodeContext context)
        {
            this.baseStream = baseStream;
            this.context = context;
        }

        /// <summary>
        /// Decoded data comes out forward only, so seeking is reported as unsupported and callers
        /// must read in sequence.
        /// </summary>
        public override bool CanSeek 
        {
            get
            {
                return false;
            }
        }

        public DecodeContext Context
        {
            get
            {
                return context;
            }
        }

        private DecodeContext context;

        private System.IO.Stream baseStream;

        private bool endOfData;
    }
}

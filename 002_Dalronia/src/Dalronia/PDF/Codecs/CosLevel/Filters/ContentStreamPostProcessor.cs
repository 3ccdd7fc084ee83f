using System.IO;

using Dalronia.PDF;

namespace Dalronia.PDF.Codecs.CosLevel.Filters {
    /// <summary>
    /// Ancestor class of all objects, representing images and masks in Content Stream Of PDF file.
    /// </summary>
    internal class ImageInfo {
        /// <summary>
        /// Gets the width of the image in pixels.
        /// </summary>
        /// <value>The width of the image in pixels</value>
        public int Width {
            get { return width; }
        }

        /// <summary>
        /// Gets the height of the image in pixels.
        /// </summary>
        /// <value>The height of the image in pixels</value>
        public int Height {
            get { return height; }
        }
        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        /// <value>
        /// The number of color components.
        /// </value>
        public int Components {
            get { return components; }
        }

        /// <summary>
        /// Gets the color space.
        /// </summary>
        public Dalronia.Drawing.Colors.ColorSource ColorSpace {
            get { return colorSpace; }
        }

        #region Internal

        private int width;
        private int height;
        /// <summary>
        /// Defaults to one color component.
        /// </summary>
        private int components = 1;
        private Dalronia.Drawing.Colors.ColorSource colorSpace;

        #endregion
    }

    /// <summary>
    /// Ancestor class of all objects, representing images in Content Stream Of PDF file.
    /// </summary>
    internal class PredictorInfo : ImageInfo
    {
        /// <summary>
        /// Gets the predictor.
        /// </summary>
        public int Predictor {
            get { return predictor; }
        }

        /// <summary>
        /// Gets the number of bits used to represent each color component in a sample.
        /// </summary>
        public int BitsPerComponent {
            get { return bitsPerComponent; }
        }

        /// <summary>
        /// Gets the width of the sample in pixels.
        /// </summary>
        public int Columns {
            get { return columns; }
        }

        #region Internal

        private int predictor;
        private int bitsPerComponent;
        private int columns;

        #endregion
    }

    /// <summary>
    /// Holds the image information of an object in Content Stream Of PDF file.
    /// </summary>
    internal class ImageInfoHolder {
        /// <summary>
        /// Wraps an ImageInfo in its own object, so several filter streams can be handed one shared
        /// holder. The reference passed in is stored as given, null included.
        /// </summary>
        public ImageInfoHolder(ImageInfo info) {
            this.info = info;
        }

        /// <summary>
        /// Gets the image information of the object.
        /// </summary>
        public ImageInfo Info {
            get { return info; }
        }

        #region Internal

        private ImageInfo info;

        #endregion
    }

    /// <summary>
    /// Utill class for decompression of image data from Flate or LZW streams.
    /// </summary>
    internal abstract class FilterStream : Stream {
        /// <summary>
        /// Filter streams decode forward only, so callers must read sequentially and cannot
        /// reposition. Derived types supply the reading itself.
        /// </summary>
        public override bool CanSeek {
            get { return false; }
        }

        public bool IsFlagged {
            get { return isFlagged; }
            set { isFlagged = value; }
        }

        /// <summary>
        /// Stores both references as given, with no null check.
        /// </summary>
        protected FilterStream(Stream source, ImageInfoHolder infoHolder) {
            this.source = source;
            this.infoHolder = infoHolder;
        }

        public ImageInfoHolder InfoHolder {
            get { return infoHolder; }
        }

        #region Internal

        private Stream source;
        private ImageInfoHolder infoHolder;
        private bool isFlagged;

        #endregion
    }
}

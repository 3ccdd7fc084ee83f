namespace Dalronia.Drawing.Pixels {
    /// <summary>
    /// Converts pixels between a pixel format and other formats.
    /// </summary>
    internal abstract class PixelConverter {
        /// <summary>
        /// Descriptor of the format this converter handles, kept for subclasses.
        /// </summary>
        internal readonly PixelFormat2 descriptor;

        protected PixelConverter(PixelFormat2 descriptor) {
            this.descriptor = descriptor;
        }

        /// <summary>
        /// A converter implements the pairs its format needs (Decode/Encode between two layouts of
        /// its own kind, DecodeToArgb/FromArgb through 32bpp ARGB); the others are not supported.
        /// </summary>
        public virtual void Decode(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] target, int targetIndex, PixelFormatBase targetFormat, int length) {
            throw new System.NotSupportedException();
        }

        public virtual void Encode(Pixel[] target, int targetIndex, PixelFormatBase sourceFormat, Pixel[] source, int sourceIndex, PixelFormatBase targetFormat, int length) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Converts to 32bpp ARGB pixels, and FromArgb converts back to this format.
        /// </summary>
        public virtual void DecodeToArgb(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] argb, int argbIndex, PixelFormatBase argbFormat, int length) {
            throw new System.NotSupportedException();
        }

        public virtual void FromArgb(Pixel[] argb, int argbIndex, PixelFormatBase argbFormat, Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, int length) {
            throw new System.NotSupportedException();
        }
    }
}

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

        public abstract void Decode(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] target, int targetIndex, PixelFormatBase targetFormat, int length);

        public abstract void Encode(Pixel[] target, int targetIndex, PixelFormatBase sourceFormat, Pixel[] source, int sourceIndex, PixelFormatBase targetFormat, int length);

        /// <summary>
        /// Converts to 32bpp ARGB pixels, and FromArgb converts back to this format.
        /// </summary>
        public abstract void DecodeToArgb(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] argb, int argbIndex, PixelFormatBase argbFormat, int length);

        public abstract void FromArgb(Pixel[] argb, int argbIndex, PixelFormatBase argbFormat, Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, int length);
    }
}

/*
 * Lets pixel filters borrow scratch pixel arrays. Subclasses implement the Process overload that
 * takes buffers, and the IPixelProcessor overload calls it with none, so EnsureBuffers allocates
 * them on demand.
 */
namespace Dalronia.Drawing.Pixels {
    /// <summary>
    /// Base class of filters that may need intermediate pixel buffers.
    /// </summary>
    internal abstract class BlendFilter : IPixelProcessor {
        /// <summary>
        /// Number of scratch arrays a subclass may ask for; both blend filters pass 2.
        /// </summary>
        public readonly int BufferCount;

        protected BlendFilter(int bufferCount) {
            this.BufferCount = bufferCount;
        }

        public abstract void Process(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] target, int targetIndex, PixelFormatBase targetFormat, int length, Pixel[][] buffers);

        public void Process(Pixel[] source, int sourceIndex, PixelFormatBase sourceFormat, Pixel[] target, int targetIndex, PixelFormatBase targetFormat, int length) {
            // A null array means every call through this overload allocates fresh buffers inside
            // EnsureBuffers, since the ref there only updates the callee's parameter.
            Pixel[][] buffers = null;
            Process(source, sourceIndex, sourceFormat, target, targetIndex, targetFormat, length, buffers);
        }

        protected static void EnsureBuffers(int count, int length, ref Pixel[][] buffers) {
            // Reuses the given arrays only when there are enough of them and the first is long
            // enough; the check assumes the others share its length.
            if (buffers != null && buffers.Length >= count && buffers[0].Length >= length) {
                return;
            }

            buffers = new Pixel[count][];
            for (int i = 0; i < count; i++) {
                buffers[i] = new Pixel[length];
            }

            // Every slot gets a new Pixel, so callees find a non-null object at each index.
            for (int i = 0; i < count; i++) {
                for (int j = 0; j < length; j++) {
                    buffers[i][j] = new Pixel();
                }
            }
        }
    }
}

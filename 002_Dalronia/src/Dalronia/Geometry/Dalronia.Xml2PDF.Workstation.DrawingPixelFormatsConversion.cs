namespace Dalronia.Drawing.PixelFormats.Conversion
{
    using Dalronia.Drawing.Imaging;
    using Dalronia.Drawing.Imaging.Formats;

    /// <summary>
    /// Represents a tone operator that applies a chain of wrapped tone operators.
    /// </summary>
    public class PixelPipeline : PixelEffect
    {
        /// <summary>
        /// workBuffers is the pipeline's own ping-pong pair, used only when the caller passes no
        /// buffers. stageBuffers is scratch handed to each stage.
        /// </summary>
        private Pixel[][] workBuffers;
        private Pixel[][] stageBuffers;

        private PassThroughFilter passThrough = new PassThroughFilter();

        /// <summary>
        /// Contains the list of wrapped tone operators.
        /// </summary>
        public readonly System.Collections.Generic.List<PixelEffect> stages = new System.Collections.Generic.List<PixelEffect>();

        /// <summary>
        /// Initializes an instance of the <see cref="PixelPipeline"/> class.
        /// </summary>
        public PixelPipeline()
            : base(2)
        {
        }

        /// <summary>
        /// Processes the source pixel array buffer with the wrapped tone operators.
        /// </summary>
        /// <param name="source">The source pixel array buffer.</param>
        /// <param name="sourceIndex">The source pixel array buffer begin index.</param>
        /// <param name="sourceFormat">The source pixel format.</param>
        /// <param name="destination">The destination pixel array buffer.</param>
        /// <param name="destinationIndex">The destination pixel array buffer begin index.</param>
        /// <param name="destinationFormat">The destination pixel format.</param>
        /// <param name="count">The number of pixels in the pixel array.</param>
        /// <param name="buffers">Pixel array buffer list.</param>
        public override void Process(
            Pixel[] source,
            int sourceIndex,
            PixelConverter sourceFormat,
            Pixel[] destination,
            int destinationIndex,
            PixelConverter destinationFormat,
            int count,
            Pixel[][] buffers)
        {
            PixelConverter argbFormat = Format32bppArgb.Instance;

            int stageCount = this.stages.Count;
            // The shortcut compares converter objects by reference, not by layout. Two distinct
            // converter instances with the same layout still take the full path through ARGB.
            if ((stageCount == 0) && (object)sourceFormat == (object)destinationFormat)
            {
                new PassThroughFilter().Process(source, sourceIndex, sourceFormat, destination, destinationIndex, destinationFormat, count);
                return;
            }

            // A caller-supplied list must hold at least two arrays of at least count pixels each.
            // Otherwise the pipeline's own pair is used and kept in workBuffers for later calls.
            if (buffers == null)
            {
                PixelEffect.EnsureBuffer(2, count, ref workBuffers);
                buffers = workBuffers;
            }

            // Scratch space handed to every stage is sized for the stage with the most inputs. An
            // empty stage list leaves maxInputs at 0.
            int maxInputs = 0;
            foreach (PixelEffect stage in stages)
            {
                if (stage.InputCount > maxInputs)
                    maxInputs = stage.InputCount;
            }

            PixelEffect.EnsureBuffer(maxInputs, count, ref stageBuffers);

            // Every stage works on 32bpp ARGB, so the source is first brought into buffers[0] in
            // that format. ARGB input is copied as it is, and any other format converts through
            // its Transfer.
            if ((object)sourceFormat == (object)argbFormat)
            {
                passThrough.Process(source, sourceIndex, sourceFormat, buffers[0], 0, argbFormat, count);
            }
            else
            {
                sourceFormat.Transfer.ConvertScaled(source, sourceIndex, sourceFormat, buffers[0], 0, argbFormat, count);
            }
            // Stages ping-pong between two buffers: stage i reads buffers[i % 2] and writes
            // buffers[(i + 1) % 2], so no stage reads and writes the same array. With three stages
            // the data moves 0→1, 1→0, 0→1 and ends in buffers[1], which is buffers[3 % 2].
            for (int stageIndex = 0; stageIndex < stageCount; stageIndex++)
            {
                stages[stageIndex].Process(
                    buffers[stageIndex % 2],
                    0,
                    argbFormat,
                    buffers[(stageIndex + 1) % 2],
                    0,
                    argbFormat,
                    count,
                    stageBuffers);
            }
            // The result sits in buffers[stageCount % 2]. With no stages this is buffers[0], the
            // converted source, so a format change alone still goes through ARGB.
            if ((object)destinationFormat == (object)argbFormat)
            {
                passThrough.Process(buffers[stageCount % 2], 0, argbFormat, destination, destinationIndex, destinationFormat, count);
            }
            else
            {
                destinationFormat.Transfer.FromArgb(buffers[stageCount % 2], 0, argbFormat, destination, destinationIndex, destinationFormat, count);
            }
        }
    }
}

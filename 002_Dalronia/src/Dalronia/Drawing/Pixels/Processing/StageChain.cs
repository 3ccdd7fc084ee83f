/*
 * Decodes a source span into 32-bit ARGB, runs it through each entry of Stages in list order, and
 * encodes the result into the destination format. Two working buffers alternate as each stage's
 * input and output. Each stage also receives stageBuffers, sized for the largest BufferCount among
 * the stages.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing.Pixels.Formats;

namespace Dalronia.Drawing.Pixels.Processing
{
    internal class StageChain : BlendFilter
    {
        /// <summary>
        /// This pair serves as the working buffers when Process receives null buffers, and it stays
        /// on the instance between calls.
        /// </summary>
        private Pixel[][] ownBuffers;
        private Pixel[][] stageBuffers;
        private FormatConvertStage copyStage = new FormatConvertStage();
        public readonly List<BlendFilter> Stages = new List<BlendFilter>();

        public StageChain()
            : base(2)
        {
        }

        public override void Process(Pixel[] src, int srcOffset, PixelFormatBase srcFormat, Pixel[] dst, int dstOffset, PixelFormatBase dstFormat, int count, Pixel[][] buffers)
        {
            var format32BppArgb = Format32bppArgb.Instance;
            var stageCount = Stages.Count;

            // With no stages and one format, FormatConvertStage reduces to a plain copy, and no
            // buffers are touched.
            if (stageCount == 0 && srcFormat == dstFormat)
            {
                new FormatConvertStage().Process(src, srcOffset, srcFormat, dst, dstOffset, dstFormat, count);
                return;
            }

            if (buffers == null)
            {
                BlendFilter.EnsureBuffers(2, count, ref ownBuffers);
                buffers = ownBuffers;
            }

            //get maximum bufferCount

            int c = 0;

            foreach (var stage in Stages)
            {
                if (stage.BufferCount > c)
                    c = stage.BufferCount;
            }

            BlendFilter.EnsureBuffers(c, count, ref stageBuffers);

            // Format32bppArgb.Instance is matched by reference, so Format32bppPArgb still goes
            // through its own converter.
            if (srcFormat == format32BppArgb)
            {
                copyStage.Process(src, srcOffset, srcFormat, buffers[0], 0, format32BppArgb, count);
            }
            else
                srcFormat.Converter.DecodeToArgb(src, srcOffset, srcFormat, buffers[0], 0, format32BppArgb, count);

            // Stage i reads buffers[i % 2] and writes buffers[(i + 1) % 2], so input and output
            // never alias. With three stages, data moves from 0 to 1, back to 0, and ends in
            // buffers[1].
            for (var i = 0; i < stageCount; i++)
                Stages[i].Process(
                        buffers[i % 2], 0, format32BppArgb,
                        buffers[(i + 1) % 2], 0, format32BppArgb, count, stageBuffers);

            // The final data sits in buffers[stageCount % 2]. With zero stages, that is
            // buffers[0], which holds the decoded source.
            if (dstFormat == format32BppArgb)
            {
                copyStage.Process(buffers[stageCount % 2], 0, format32BppArgb, dst, dstOffset, dstFormat, count);
            }
            else
                dstFormat.Converter.FromArgb(buffers[stageCount % 2], 0, format32BppArgb, dst, dstOffset, dstFormat, count);
        }
    }
}

/*
 * Applies a sepia transform to a run of pixels between any two formats by routing them through the
 * 32bpp ARGB format the transform works in. When either end is not ARGB, rows of the scratch
 * pixelbuffer hold the intermediate pixels, and the steps run in this order: convert in, apply
 * sepia, convert out.
 */
namespace Dalronia.Drawing.Imaging.Effects
{

    public class PixelFormatConverter : PixelEffect
    {
        public PixelFormatConverter() : base(2)
        {
        }

        public override void Process(Pixel[] source, int off, PixelConverter sourceFormat, Pixel[] destination, int destinationOffset, PixelConverter destinationFormat, int pixelCount, Pixel[][] pixelbuffer)
        {
            // The branches below use no scratch rows when both ends are ARGB, one row when only
            // one end is, and two rows when neither is.
            PixelConverter fmt = Dalronia.Drawing.Imaging.Formats.Format32bppArgb.Instance;

            if (sourceFormat == fmt)
            {
                if (destinationFormat == fmt)
                    Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.Sepia(source, off, fmt, destination, destinationOffset, pixelCount);
                else
                {
                    EnsureBuffer(1, pixelCount, ref pixelbuffer);
                    Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.Sepia(source, off, fmt, pixelbuffer[0], 0, pixelCount);
                    destinationFormat.Transfer.FromArgb(pixelbuffer[0], 0, fmt, destination, destinationOffset, destinationFormat, pixelCount);
                }
            }
            else if (destinationFormat == fmt)
            {
                EnsureBuffer(1, pixelCount, ref pixelbuffer);
                sourceFormat.Transfer.ConvertScaled(source, off, sourceFormat, pixelbuffer[0], 0, fmt, pixelCount);
                Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.Sepia(pixelbuffer[0], 0, fmt, destination, destinationOffset, pixelCount);
            }
            else
            {
                // Two rows are needed because the sepia step reads row 0 and writes row 1, and
                // FromArgb then reads row 1 into the destination.
                EnsureBuffer(2, pixelCount, ref pixelbuffer);
                sourceFormat.Transfer.ConvertScaled(source, off, sourceFormat, pixelbuffer[0], 0, fmt, pixelCount);
                Dalronia.Drawing.Imaging.Formats.PixelTransformer.Instance.Sepia(pixelbuffer[0], 0, fmt, pixelbuffer[1], 0, pixelCount);
                destinationFormat.Transfer.FromArgb(pixelbuffer[1], 0, fmt, destination, destinationOffset, destinationFormat, pixelCount);
            }
        }
    }
}

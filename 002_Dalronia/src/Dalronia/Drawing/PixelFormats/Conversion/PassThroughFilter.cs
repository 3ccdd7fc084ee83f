/*
 * Copies a run of pixels from one pixel format to another without changing colour, choosing the
 * cheapest path the two formats allow. Matching Transfer objects copy channels directly, a pair of
 * ARGB-style transfers rescales each channel by the ratio of the formats' maxima, and any other
 * pair goes through a 32-bit ARGB scratch buffer.
 */
using Dalronia.Drawing.Imaging;
using Dalronia.Drawing.Imaging.Formats;

namespace Dalronia.Drawing.PixelFormats.Conversion {
	public class PassThroughFilter : PixelEffect {
        public PassThroughFilter() : base(1) {
        }

        public override void Process( Pixel[] src,int srcOffset,PixelConverter srcFormat,Pixel[] dst,int dstOffset,PixelConverter dstFormat, int count, Pixel[][] buffer ){
			Pixel	dstPixel, srcPixel;

            if (dstFormat.Transfer == srcFormat.Transfer) {
            	for (int i = 0; i < count; i++) {
                	dstPixel = dst[dstOffset + i];
		            srcPixel = src[srcOffset + i];

					dstPixel.Alpha = srcPixel.Alpha;
					dstPixel.Red = srcPixel.Red;
					dstPixel.Green = srcPixel.Green;
					dstPixel.Blue = srcPixel.Blue;
					dstPixel.Extra = srcPixel.Extra;
		        }
		        return;
            }

			// select the correct source image type
			if (srcFormat.Transfer == ArgbPixelConverter.Instance || srcFormat.Transfer == PixelTransformer.Instance) {
				if (dstFormat.Transfer == ArgbPixelConverter.Instance || dstFormat.Transfer == PixelTransformer.Instance) {
					for (int i = 0; i < count; i++) {
	                	dstPixel = dst[dstOffset + i];
			            srcPixel = src[srcOffset + i];

						// Each channel is scaled by destination max over source max, e.g. red 200
						// with source max 255 and destination max 31 gives 200 * 31 / 255, about
						// 24; a zero max yields 0, except alpha, which falls back to the
						// destination OpaqueMax.
						dstPixel.Alpha = srcFormat.OpaqueMax == 0 ? dstFormat.OpaqueMax : srcPixel.Alpha * dstFormat.OpaqueMax / srcFormat.OpaqueMax;
						dstPixel.Red = dstFormat.RedMax == 0 || srcFormat.RedMax == 0 ? 0 : srcPixel.Red * dstFormat.RedMax / srcFormat.RedMax;
						dstPixel.Green = dstFormat.GreenMax == 0 || srcFormat.GreenMax == 0 ? 0 : srcPixel.Green * dstFormat.GreenMax / srcFormat.GreenMax;
						dstPixel.Blue = dstFormat.BlueMax == 0 || srcFormat.BlueMax == 0 ? 0 : srcPixel.Blue * dstFormat.BlueMax / srcFormat.BlueMax;
						dstPixel.Extra = dstFormat.AlphaMax == 0 || srcFormat.AlphaMax == 0 ? 0 : srcPixel.Extra * dstFormat.AlphaMax / srcFormat.AlphaMax;
					}
			        return;
				}
			}
			
			PixelConverter	argbFormat = Format32bppArgb.n1DDB;

            PixelEffect.EnsureBuffer(1, count, ref buffer);

			// The source is first converted into ARGB in buffer[0], and the destination transfer
			// then reads it back from there.
			srcFormat.Transfer.ConvertScaled(src,srcOffset,srcFormat,buffer[0],0,argbFormat,count);

			dstFormat.Transfer.FromArgb(buffer[0],0,argbFormat,dst,dstOffset,dstFormat,count);
		}
    }
}

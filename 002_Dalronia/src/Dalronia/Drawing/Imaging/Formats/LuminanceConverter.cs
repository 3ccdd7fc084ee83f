/*
 * Converts runs of pixels between a gray-plus-alpha format and other pixel formats, rescaling each
 * channel from the range of the input format to the range of the output format. Each override
 * reads pixelCount pixels starting at inOffset and writes the same number starting at outOffset,
 * with both indices advancing together. Each method branches on whether the two formats report the
 * same MaxComponent, so the matching case uses simpler arithmetic and the general case scales each
 * channel by its own maximum. The gray value is read from and written to the Red field of a pixel,
 * and alpha is rescaled by the ratio of the two formats' OpaqueMax values.
 */
namespace Dalronia.Drawing.Imaging.Formats
{
    #region Gray alpha <-> (gray, color) converters

    /// <summary>
    /// Shared, stateless converter for the gray-alpha channel layout. It is reached through
    /// Instance, and every method takes its ranges from the PixelFormat2 arguments.
    /// </summary>
    internal class LuminanceConverter : PixelConverter
    {
        #region Constructor

        /// <summary>
        /// Private so the static Instance is the only object; GrayAlpha is passed to the base class
        /// as the channel layout this converter serves.
        /// </summary>
        private LuminanceConverter()
            : base(ChannelFormats.GrayAlpha)
        { }

        #endregion

        #region Overrides

        /// <summary>
        /// Collapses red, green and blue into one gray value stored in outPx.Red, using integer
        /// weights of 30, 59 and 11 that sum to 100, then divides by the pixel's alpha relative to
        /// inAlphaMax. Pixels with zero alpha get gray 0 instead of dividing by zero.
        /// </summary>
        public override void ToLuminance(
            Pixel[] inPixels, int inOffset, PixelFormat2 inCd,
            Pixel[] outPixels, int outOffset, PixelFormat2 outCd,
            int pixelCount)
        {
            uint outMax = outCd.MaxComponent();
            bool sameMax = outMax == inCd.MaxComponent();
            uint inAlphaMax = inCd.OpaqueMax;
            uint outAlphaMax = outCd.OpaqueMax;
            // An OpaqueMax of zero means the output format has no alpha channel, so outPx.Alpha is
            // left unwritten.
            bool outHasAlpha = outAlphaMax != 0;
            // The loop stops on the input index; the caller must make sure the output array holds
            // pixelCount slots from outOffset. A zero or negative count writes nothing.
            int end = pixelCount + inOffset;

            //If the maximum components are the same
            if (sameMax)
            {
                // Example: R=G=B=100, Alpha=128, inAlphaMax=255 gives 10000*255/12800 = 199 after
                // integer division.
                for (int inIndex = inOffset, outIndex = outOffset;
                    inIndex < end; ++inIndex, ++outIndex)
                {
                    Pixel inPx = inPixels[inIndex];
                    Pixel outPx = outPixels[outIndex];
                    // gray = (0.30 * R + 0.59 * G + 0.11 * B) * AlphaMax / Alpha
                    outPx.Red = inPx.Alpha == 0 ? 0 : (uint)(
                        (
                            30 * inPx.Red +
                            59 * inPx.Green +
                            11 * inPx.Blue) * inAlphaMax / (100 * inPx.Alpha));
                    // Example: Alpha 128 with inAlphaMax 255 and outAlphaMax 65535 gives
                    // 128*65535/255 = 32896.
                    if (outHasAlpha)
                        outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                }
            }
            else
            {
                //If all channels have the same MAX
                if (inCd.RedMax == inCd.GreenMax &&
                    inCd.GreenMax == inCd.BlueMax)
                {
                    // Pre calc maximum for optimization
                    uint max = inCd.RedMax * 100;
                    // All three input channels share one maximum, so the weighted sum is scaled by
                    // outMax/(RedMax*100) in a single step. Example: 5-bit channels all at 31 with
                    // outMax 255 give 3100*255/3100 = 255 before the alpha division.
                    for (int inIndex = inOffset, outIndex = outOffset;
                        inIndex < end; ++inIndex, ++outIndex)
                    {
                        Pixel inPx = inPixels[inIndex];
                        Pixel outPx = outPixels[outIndex];
                        outPx.Red = inPx.Alpha == 0 ? 0 : (uint)(
                            (
                                30 * inPx.Red +
                                59 * inPx.Green +
                                11 * inPx.Blue) * outMax / max *
                            inAlphaMax / inPx.Alpha);
                        if (outHasAlpha)
                            outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                    }
                }
                else
                {
                    for (int inIndex = inOffset, outIndex = outOffset;
                        inIndex < end; ++inIndex, ++outIndex)
                    {
                        Pixel inPx = inPixels[inIndex];
                        Pixel outPx = outPixels[outIndex];
                        // Each channel is first scaled to outMax on its own before weighting,
                        // because here the three channels have different maxima. Example: 5-6-5
                        // input at full scale maps each channel to 255, and 25500/100 = 255.
                        outPx.Red = inPx.Alpha == 0 ? 0 :
                            (uint)((
                                30 * (inPx.Red * outMax / inCd.RedMax) +
                                59 * (inPx.Green * outMax / inCd.GreenMax) +
                                11 * (inPx.Blue * outMax / inCd.BlueMax)
                            ) / 100 * inAlphaMax / inPx.Alpha);
                        if (outHasAlpha)
                            outPx.Alpha =
                                inPx.Alpha * outAlphaMax / inAlphaMax;
                    }
                }
            }
        }

        /// <summary>
        /// Expands the gray value held in inPx.Red into red, green and blue in the output format
        /// and rescales alpha into the output range.
        /// </summary>
        public override void FromLuminance(
            Pixel[] inPixels, int inOffset, PixelFormat2 inCd,
            Pixel[] outPixels, int outOffset, PixelFormat2 outCd,
            int pixelCount)
        {
            uint inMax = inCd.MaxComponent();
            bool sameMax = inMax == outCd.MaxComponent();
            uint outAlphaMax = outCd.OpaqueMax;
            uint inAlphaMax = inCd.OpaqueMax;
            int end = pixelCount + inOffset;

            //If the maximum components are the same
            if (sameMax)
            {
                for (int inIndex = inOffset, outIndex = outOffset;
                    inIndex < end; ++inIndex, ++outIndex)
                {
                    Pixel inPx = inPixels[inIndex];
                    Pixel outPx = outPixels[outIndex];
                    // Alpha is written first because the next statement reads outPx.Alpha to scale
                    // the gray by the pixel's opacity.
                    outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                    // When the output has no alpha (outAlphaMax 0), the gray is copied unchanged
                    // and no division happens.
                    outPx.Red =
                        outPx.Green =
                        outPx.Blue =
                            outAlphaMax == 0 ? inPx.Red : (uint)(inPx.Red * outPx.Alpha / outAlphaMax);
                }
            }
            else
            {
                //If all channels have the same MAX
                if (outCd.RedMax == outCd.GreenMax &&
                    outCd.GreenMax == outCd.BlueMax)
                {
                    // One shared output maximum lets the gray be scaled once and assigned to all
                    // three channels. Example: gray 128 with inMax 255 and outMax 65535 gives
                    // 32896.
                    uint outMax = outCd.RedMax;
                    for (int inIndex = inOffset, outIndex = outOffset;
                        inIndex < end; ++inIndex, ++outIndex)
                    {
                        Pixel inPx = inPixels[inIndex];
                        Pixel outPx = outPixels[outIndex];
                        outPx.Red =
                            outPx.Green =
                            outPx.Blue =
                                (uint)(inPx.Red * outMax / inMax);
                        outPx.Alpha =
                                inPx.Alpha * outAlphaMax / inAlphaMax;
                    }
                }
                else
                {
                    for (int inIndex = inOffset, outIndex = outOffset;
                        inIndex < end; ++inIndex, ++outIndex)
                    {
                        Pixel inPx = inPixels[inIndex];
                        Pixel outPx = outPixels[outIndex];
                        // Each channel has its own maximum here, so the same gray is scaled
                        // separately into each channel's range.
                        outPx.Red = (uint)(inPx.Red * outCd.RedMax / inMax);
                        outPx.Green = (uint)(inPx.Red * outCd.GreenMax / inMax);
                        outPx.Blue = (uint)(inPx.Red * outCd.BlueMax / inMax);
                        outPx.Alpha =
                                inPx.Alpha * outAlphaMax / inAlphaMax;
                    }
                }
            }

        }

        /// <summary>
        /// Rescales alpha and the three color channels between formats, dividing each color by the
        /// new alpha relative to inAlphaMax.
        /// </summary>
        public override void ScaleChannels(
            Pixel[] inPixels, int inOffset, PixelFormat2 inCd,
            Pixel[] outPixels, int outOffset, PixelFormat2 outCd,
            int pixelCount)
        {
            int end = pixelCount + inOffset;
            uint outAlphaMax = outCd.OpaqueMax;
            uint inAlphaMax = inCd.OpaqueMax;

            //If the maximum components are the same
            if (inCd.MaxComponent() == outCd.MaxComponent())
            {
                for (int inIndex = inOffset, outIndex = outOffset;
                    inIndex < end; ++inIndex, ++outIndex)
                {
                    Pixel inPx = inPixels[inIndex];
                    Pixel outPx = outPixels[outIndex];
                    // Alpha must be computed first, since each color line below divides by
                    // outPx.Alpha; a zero result sets every color to 0.
                    outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                    // Example: Red 100 and alpha 128 with both OpaqueMax at 255 give outPx.Alpha
                    // 128 and Red 100*255/128 = 199.
                    outPx.Red = outPx.Alpha == 0 ? 0 : inPx.Red * inAlphaMax / outPx.Alpha;
                    outPx.Green = outPx.Alpha == 0 ? 0 : inPx.Green * inAlphaMax / outPx.Alpha;
                    outPx.Blue = outPx.Alpha == 0 ? 0 : inPx.Blue * inAlphaMax / outPx.Alpha;
                }
            }
            else
            {
                for (int inIndex = inOffset, outIndex = outOffset;
                    inIndex < end; ++inIndex, ++outIndex)
                {
                    Pixel inPx = inPixels[inIndex];
                    Pixel outPx = outPixels[outIndex];
                    outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                    // The channel maximum ratio and the alpha ratio are combined in one
                    // expression: the product is multiplied out before the single division.
                    outPx.Red = outPx.Alpha == 0 ? 0 : inPx.Red * outCd.RedMax * inAlphaMax /
                        (inCd.RedMax * outPx.Alpha);
                    outPx.Green = outPx.Alpha == 0 ? 0 : inPx.Green * outCd.GreenMax * inAlphaMax /
                        (inCd.GreenMax * outPx.Alpha);
                    outPx.Blue = outPx.Alpha == 0 ? 0 : inPx.Blue * outCd.BlueMax * inAlphaMax /
                        (inCd.BlueMax * outPx.Alpha);
                }
            }
        }

        /// <summary>
        /// Converts color pixels into this format, rescaling alpha and multiplying the color
        /// channels by an alpha-based factor.
        /// </summary>
        public override void FromArgb(
            Pixel[] inPixels, int inOffset, PixelFormat2 inCd,
            Pixel[] outPixels, int outOffset, PixelFormat2 outCd,
            int pixelCount)
        {
            int end = pixelCount + inOffset;
            uint inAlphaMax = inCd.OpaqueMax;
            uint outAlphaMax = outCd.OpaqueMax;

            //If the maximum components are the same
            if (outCd.MaxComponent() == inCd.MaxComponent())
            {
                for (int inIndex = inOffset, outIndex = outOffset;
                    inIndex < end; ++inIndex, ++outIndex)
                {
                    Pixel inPx = inPixels[inIndex];
                    Pixel outPx = outPixels[outIndex];
                    // Alpha is rescaled the same way as in the other methods, by the ratio of the
                    // output OpaqueMax to the input OpaqueMax.
                    outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                    // In this branch each color is multiplied by the input pixel's own alpha and
                    // divided by outAlphaMax. Example: Red 200 and Alpha 128 with outAlphaMax 255
                    // give 100.
                    outPx.Red = inPx.Red * inPx.Alpha / outAlphaMax;
                    outPx.Green = inPx.Green * inPx.Alpha / outAlphaMax;
                    outPx.Blue = inPx.Blue * inPx.Alpha / outAlphaMax;
                }
            }
            else
            {
                for (int inIndex = inOffset, outIndex = outOffset;
                    inIndex < end; ++inIndex, ++outIndex)
                {
                    Pixel inPx = inPixels[inIndex];
                    Pixel outPx = outPixels[outIndex];
                    outPx.Alpha = inPx.Alpha * outAlphaMax / inAlphaMax;
                    // In this branch the per-pixel alpha is not used: each color is scaled by its
                    // channel maximum ratio times outAlphaMax/inAlphaMax.
                    outPx.Red = inPx.Red * outCd.RedMax * outAlphaMax /
                        (inCd.RedMax * inAlphaMax);
                    outPx.Green = inPx.Green * outCd.GreenMax * outAlphaMax /
                        (inCd.GreenMax * inAlphaMax);
                    outPx.Blue = inPx.Blue * outCd.BlueMax * outAlphaMax /
                        (inCd.BlueMax * inAlphaMax);
                }
            }
        }
        #endregion

        /// <summary>
        /// Single shared instance, built when the class is first used. It holds no per-call state,
        /// so one object serves all conversions.
        /// </summary>
        internal static LuminanceConverter Instance =
            new LuminanceConverter();
    }

    #endregion
}

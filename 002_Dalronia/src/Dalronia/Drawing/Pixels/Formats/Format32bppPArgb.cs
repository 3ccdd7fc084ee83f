/*
 * Inherits the 32-bit layout and channel maxima of Format32bppArgb and replaces only the
 * converter, with AlphaScalingConverter's instance.
 */
namespace Dalronia.Drawing.Pixels.Formats
{
    internal class Format32bppPArgb : Format32bppArgb
    {
        private Format32bppPArgb()
        {
            Converter = AlphaScalingConverter.Instance;
        }

        internal static readonly Format32bppPArgb Instance = new Format32bppPArgb();
    }
}

using Dalronia.Drawing.Colors;

namespace Dalronia.Publisher.Collections
{
    /// <summary>
    /// The colours one publishing job shares between its pages and states; Black (sRGB 0, 0, 0)
    /// is the default fill and stroke colour.
    /// </summary>
    public class ColorCollection
    {
        private readonly ColorValue black = new ColorValue(SRgbColorSpace.Instance, new double[3]);

        public ColorValue Black
        {
            get { return black; }
        }
    }
}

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

        private readonly System.Collections.Generic.Dictionary<Colors, ColorValue> named = new System.Collections.Generic.Dictionary<Colors, ColorValue>();

        /// <summary>
        /// The sRGB value of a named colour (the CSS/SVG colour names, whose values System.Drawing
        /// knows under the same names); each is made once and then shared.
        /// </summary>
        public ColorValue this[Colors color]
        {
            get
            {
                if (color == Colors.Black)
                    return black;
                ColorValue value;
                if (!named.TryGetValue(color, out value))
                {
                    System.Drawing.Color known = System.Drawing.Color.FromName(color.ToString());
                    value = new ColorValue(SRgbColorSpace.Instance, new double[] { known.R / 255.0, known.G / 255.0, known.B / 255.0 });
                    named.Add(color, value);
                }
                return value;
            }
        }
    }
}

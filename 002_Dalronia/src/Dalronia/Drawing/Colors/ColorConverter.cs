/*
 * Base class for converters that map one ColorValue to another.
 */
namespace Dalronia.Drawing.Colors
{
    internal abstract class ColorConverter
    {
        public abstract ColorValue Convert(ColorValue color);
    }
}

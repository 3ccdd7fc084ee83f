/*
 * Holds one pixel as separate unsigned red, green, blue, alpha and extra channels.
 */
namespace Dalronia.Drawing.Imaging
{
    public class Pixel
    {
        public uint Red;

        public uint Green;

        public uint Blue;

        public uint Alpha;

        public uint Extra;

        public Pixel()
        {
        }
    }
}

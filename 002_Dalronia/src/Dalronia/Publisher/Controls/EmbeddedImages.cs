/*
 * Loads a bitmap from the executing assembly's manifest resource with the given full name; an
 * unknown name yields a null stream.
 */
using System.Drawing;

namespace Dalronia.Publisher.Controls
{
    class EmbeddedImages
    {
        public static Bitmap LoadEmbeddedBitmap(string image)
        {
            var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(image);
            return new Bitmap(stream);
        }
    }
}

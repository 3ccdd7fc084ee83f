using System.Drawing;

namespace Dalronia.Publisher.Controls
{
    class EmbeddedImages
    {
        public static Bitmap LoadEmbeddedBitmap(string image)
        {
            var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(image);
            var bitmap = new Bitmap(stream);
            return bitmap;
        }
    }
}

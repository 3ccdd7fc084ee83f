/*
 * Loads an image embedded as a manifest resource of the executing assembly, as a Bitmap or as an
 * Icon made from that bitmap's icon handle.
 */
using System.Reflection;
using System.Drawing;

namespace Dalronia.AboutBox
{
    class ResourceImages
    {
        public static Bitmap LoadBitmap(string ResourceName)
        {
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceName));
        }

        public static Icon LoadIcon(string ResourceName)
        {
            return Icon.FromHandle(LoadBitmap(ResourceName).GetHicon());
        }
    }
}

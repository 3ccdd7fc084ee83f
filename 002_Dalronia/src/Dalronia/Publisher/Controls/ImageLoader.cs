/*
 * Returns a Bitmap read from a resource embedded in the executing assembly, looked up by its full
 * manifest resource name.
 */
using System.IO;
using System.Reflection;
using System.Drawing;

namespace Dalronia.Publisher.Controls
{
    internal class ImageLoader
    { 
        #region static methods, constructors
        public static Bitmap Load(string name)
        {
            System.IO.Stream stream =
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);

            return new Bitmap(stream);
        }
        #endregion
    }
}

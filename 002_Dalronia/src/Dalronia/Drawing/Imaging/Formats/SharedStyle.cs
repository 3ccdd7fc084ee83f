/*
 * Exposes a single shared instance; the private constructor blocks outside construction.
 */
using System.Drawing.Drawing2D;

namespace Dalronia.Drawing.Imaging.Formats {
    internal class SharedStyle : n1E16 {
        internal static readonly SharedStyle Instance = new SharedStyle();
        private SharedStyle() {
        }
    }
}

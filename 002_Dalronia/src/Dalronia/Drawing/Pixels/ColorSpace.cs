/*
 * Declares an empty internal class with no members.
 */
namespace Dalronia.Drawing.Pixels {
    class ColorSpace {
    }
}

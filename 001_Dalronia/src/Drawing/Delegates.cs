/*
 * Declares a bool predicate over FontInfo and a void action on IFont.
 */
namespace Dalronia.Drawing {
    internal delegate bool NodePredicate(Dalronia.Drawing.Fonts2.FontInfo info);

    internal delegate void NodeAction(Dalronia.Drawing.Fonts.IFont font);
}

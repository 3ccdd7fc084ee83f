/*
 * Values start at 1 and Unset is -1, so zero names no member.
 */
namespace Dalronia.Pdf {
    internal enum Visibility
    {
        Visible   = 1,
        Collapsed = 2,
        Hidden  = 3,
        Minimized    = 4,
        Unset          = -1
    }
}

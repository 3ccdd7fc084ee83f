/*
 * Three scopes numbered 0 to 2, with All as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Scope {
        All          = 0,
        Selected   = 1,
        Visible = 2,
    }
}

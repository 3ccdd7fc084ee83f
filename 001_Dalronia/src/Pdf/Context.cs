/*
 * Four contexts numbered 0 to 3, with Document as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Context
    {
        Document = 0,
        Application = 1,
        Desktop = 2,
        Workspace = 3
    }
}

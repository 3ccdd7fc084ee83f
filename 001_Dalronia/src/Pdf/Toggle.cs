/*
 * Two states, with Disabled at 0 and so the default value.
 */
namespace Dalronia.Pdf {
    internal enum Toggle
    {
        Disabled  = 0,
        Enabled = 1
    }
}

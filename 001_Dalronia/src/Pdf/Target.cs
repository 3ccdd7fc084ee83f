/*
 * Four targets numbered 0 to 3, with None as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Target
    {
        None   = 0,
        Window    = 1,
        Frame = 2,
        Page    = 3
    }
}

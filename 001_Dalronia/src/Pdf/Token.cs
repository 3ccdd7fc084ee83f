/*
 * Thirteen operations numbered consecutively from 0 to 12, with Unknown at 0 and so the default
 * value.
 */
namespace Dalronia.Pdf {
    internal enum Token
    {
        Unknown = 0,

        Split = 1,

        Join   = 2,
        Merge  = 3,
        Copy = 4,
        Cut = 5,
        Paste = 6,

        Rotate = 7,

        Undo = 8,
        Push = 9,
        Pop = 10,
        Peek = 11,
        Reset    = 12
    }
}

/*
 * Zero through Six equal their own integers, and NotFound is -1, outside that run.
 */
namespace Dalronia.Pdf {
    internal enum Code
    {
        Zero       = 0,
        One = 1,
        Two    = 2,
        Three   = 3,
        Four       = 4,
        Five      = 5,
        Six      = 6,
        NotFound   = -1
    }
}

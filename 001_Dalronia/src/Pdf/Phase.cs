/*
 * Four phases numbered 0 to 3 in order, with Start as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Phase {
        Start    = 0,
        Middle  = 1,
        End   = 2,
        Done   = 3,
    }
}

/*
 * Four page modes numbered 0 to 3, with None as the default value.
 */
namespace Dalronia.Pdf {
    internal enum PageMode {
        None = 0,
        Single = 1,
        Double = 2,
        Thick = 3,
    }
}

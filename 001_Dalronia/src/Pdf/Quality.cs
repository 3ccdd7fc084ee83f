/*
 * Four quality grades ascending from 0 to 3, with Draft as the default value.
 */
namespace Dalronia.Pdf {
    internal enum Quality
    {
        Draft = 0,
        Standard = 1,
        Good = 2,
        Best = 3
    }
}

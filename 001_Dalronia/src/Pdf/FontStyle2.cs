/*
 * Flags with no zero member, where Italic | Bold gives 3.
 */
namespace Dalronia.Pdf {
    [System.Flags]
    internal enum FontStyle2
    {
        Italic = 1, Bold = 2
    }
}

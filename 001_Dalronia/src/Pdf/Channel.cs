/*
 * Three channels numbered 0 to 2, with Unknown at 0 and so the default value.
 */
namespace Dalronia.Pdf {
    internal enum Channel
    {
        Unknown = 0,
        Primary = 1,
        Secondary = 2
    }
}

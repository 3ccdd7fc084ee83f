/*
 * Two states, with Ok at 0 and so the default value.
 */
namespace Dalronia.Pdf {
    internal enum ResultState {
        Ok = 0,
        Unknown = 1
    }
}

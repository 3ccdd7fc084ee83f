/*
 * Three origins, where Unknown is 2 rather than zero and Memory is the default value.
 */
namespace Dalronia.Pdf {
    internal enum Origin
    {
        Memory   = 0x0,
        File   = 0x1,
        Unknown = 0x2
    }
}

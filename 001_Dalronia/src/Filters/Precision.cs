/*
 * Three precision levels numbered 0 to 2, with Low as the default value.
 */
namespace Dalronia.Filters {
    internal enum Precision
    {
        Low    = 0x0,
        Medium = 0x1,
        High    = 0x2
    }
}

/*
 * Leaves the value untouched; Pass ignores both the value and the format.
 */
namespace Dalronia.Formatting.Fields
{
    using Dalronia.Numbering;
    internal class NoOpFormatter
    {
        public static void Pass(ref string value, string format)
        {
        }
    }
}

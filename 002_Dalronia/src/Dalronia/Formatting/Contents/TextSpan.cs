/*
 * Holds an offset and length pair; the fields stay writable after construction.
 */
namespace Dalronia.Formatting.Contents
{
    internal class TextSpan
    {
        public int Offset;
        public int Length;
        public TextSpan(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }
    }
}

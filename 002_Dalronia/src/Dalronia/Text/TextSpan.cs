/*
 * Plain holder for a start and end position tied to an owning Bounds, with a separator character
 * that defaults to a hyphen.
 */
namespace Dalronia.Text
{
    internal class TextSpan
    {
        public Bounds owner;
        public int start, end;
        public char separator = '-';
        public TextSpan(int start, int end, Bounds owner)
        {
            this.owner = owner;
            this.start = start;
            this.end = end;
        }
        public Bounds Owner { get { return owner; } }
        public int Start { get { return start; } }
        public int End { get { return end; } }
    }

}

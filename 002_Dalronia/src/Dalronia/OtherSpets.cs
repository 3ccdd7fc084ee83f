using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;


namespace Dalronia
{
    internal class FlowNode : NodeBase
    {
        private readonly FlowNode parent;
        public readonly SideTable<Link2> sides;
        private readonly int depth;

        public FlowNode(FlowNode parent, Side side, FlowNode firstTarget, double firstCapacity,
            FlowNode secondTarget, double secondCapacity)
        {
            this.parent = parent;
            // Root nodes have depth 0 and each child is one deeper; CompareDepth relies on this.
            depth = parent == null ? 0 : parent.depth + 1;
            sides = new SideTable<Link2>();
            sides.Set(side, new Link2(firstTarget, firstCapacity), new Link2(secondTarget, secondCapacity));
        }

        private double Accumulate(Side side)
        {
            Link2 link = sides[side];
            if (link.target != null)
                link.flow += link.target.Accumulate(side);
            return link.flow;
        }

        public class Link2
        {
            public readonly FlowNode target; // the node on the opposite side of the row
            public double capacity; // maximum amount the row can be expanded
            public double flow; // current value of the row width/height

            public Link2(FlowNode target, double capacity)
            {
                this.target = target;
                this.capacity = capacity;
            }
        }

        // expands the row by 'width'
        public void Expand(double width, Side side)
        {
            Side opposite = Sides.Opposite(side);

            FlowNode forward = this, backward = this;
            bool expanding = true;
            // Alternates between the forward chain and the backward chain, always stepping the one
            // that is not deeper, until width is used up or both chains have run off their ends.
            while (expanding && width > 0)
                switch (CompareDepth(forward, backward))
                {
                    case 0:  expanding = false; break;
                    case 1:  forward = forward.Expand(ref width, side); break;
                    case -1: backward = backward.Expand(ref width, opposite); break;
                }

            // Flows are summed from the far end of each chain back toward this node, so each
            // link's flow includes every flow beyond it on the same side.
            Accumulate(side);
            Accumulate(opposite);

            // Walks up through parents, adding the flow on each side into the node's own value for
            // that side and then zeroing both flows, so the next Expand starts from zero flow.
            for (FlowNode node = this; node != null; node = node.parent)
            {
                node[side] += node.sides[side].flow;
                node[opposite] += node.sides[opposite].flow;
                node.sides[side].flow = node.sides[opposite].flow = 0;
            }
        }

        private static int CompareDepth(FlowNode first, FlowNode second)
        {
            // A null node counts as deeper than any real node, so a finished chain is never picked
            // again; both null gives 0, which ends the loop.
            if (first == null)
            {
                if (second == null) return 0;
                return -1;
            }
            if (second == null) return 1;
            // Equal depths return -1, so on a tie the backward chain is stepped.
            return first.depth <= second.depth ? -1 : 1;
        }

        /// <summary>
        /// Takes up to the link's remaining capacity from width and records it as this link's flow,
        /// e.g. width 5, capacity 3: flow 3, capacity 0, width 2. Returns the target so the caller
        /// can walk on; a null link throws.
        /// </summary>
        private FlowNode Expand(ref double width, Side side)
        {
            Link2 link = sides[side];
            if (link == null) throw new InvalidOperationException();
            if (link.capacity > 0)
            {
                double amount = Math.Min(width, link.capacity);
                link.capacity -= amount;
                link.flow = amount;
                width -= amount;
            }
            return link.target;
        }

        public override NodeBase Clone()
        {
            // The clone is a child of this node, with zero-capacity links back to this node on the
            // side opposite to any existing Right link.
            return new FlowNode(this, (sides[Side.Right] != null ? Side.Left : Side.Right), this, 0, this, 0);
        }
    }
}
namespace Dalronia.Arabic
{
    internal class LineTracker : System.Xml.IXmlLineInfo
    {
        int lineNumber = 0;
        int linePosition = 0;
        public bool HasLineInfo() { return false; }
        /// <summary>
        /// Each read moves to a new line and resets the position, so reading it counts lines
        /// instead of just reporting them. HasLineInfo still returns false.
        /// </summary>
        public int LineNumber { get { lineNumber++; linePosition = 0; return lineNumber; } }
        /// <summary>
        /// Each read advances the position by one within the current line.
        /// </summary>
        public int LinePosition { get { linePosition++; return linePosition; } }
    }
}
namespace Dalronia
{
    internal struct Vector
    {
        private double x;
        private double y;

        public Vector(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double X { get { return x; } set { x = value; } }

        public double Y { get { return y; } set { y = value; } }

        public double Length()
        {
            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Left and Bottom read and write the negated coordinate, so every side is measured outward
        /// from the origin; e.g. x = -3 gives this[Left] = 3.
        /// </summary>
        public double this[Side side]
        {
            get
            {
                switch (side)
                {
                    case Side.Left:   return -x;
                    case Side.Bottom: return -y;
                    case Side.Right:  return x;
                    case Side.Top:    return y;
                    default:           throw new ArgumentException("Invalid side", "side");
                }
            }
            set
            {
                switch (side)
                {
                    case Side.Left:   x = -value; break;
                    case Side.Bottom: y = -value; break;
                    case Side.Right:  x = value; break;
                    case Side.Top:    y = value; break;
                    default:           throw new ArgumentException("Invalid side", "side");
                }
            }
        }

        public double Angle()
        {
            return Utils.Angle(x, y, 1, 0);
        }

        public bool HasNaN()
        {
            return double.IsNaN(x) || double.IsNaN(y);
        }

        public void Move(Side side, double distance)
        {
            switch (side)
            {
                case Side.Left:   x -= distance; break;
                case Side.Bottom: y -= distance; break;
                case Side.Right:  x += distance; break;
                case Side.Top:    y += distance; break;
                default:           throw new ArgumentException("Invalid side", "a");
            }
        }

        /// <summary>
        /// A shared mutable field, unlike NaN, which returns a new vector on every call.
        /// </summary>
        public static Vector Undefined = new Vector(double.NaN, double.NaN);

        public static Vector NaN { get { return new Vector(double.NaN, double.NaN); } }

        /// <summary>
        /// Starts from the origin and moves outward by each vector's extent on its side; e.g. first
        /// (-2, 0) on Left and second (0, 5) on Top gives (-2, 5).
        /// </summary>
        public static Vector Combine(Vector first, Side firstSide, Vector second, Side secondSide)
        {
            Vector result = new Vector();
            result.Move(firstSide, first[firstSide]);
            result.Move(secondSide, second[secondSide]);
            return result;
        }

        public static bool IsNaN(Vector other)
        {
            return double.IsNaN(other.x) || double.IsNaN(other.y);
        }

        public static Vector operator +(Vector first, Vector second)
        {
            return new Vector(first.x + second.x, first.y + second.y);
        }

        public static Vector operator -(Vector first, Vector second)
        {
            return new Vector(first.x - second.x, first.y - second.y);
        }

        public static Vector operator *(Vector first, double factor)
        {
            return new Vector(first.x * factor, first.y * factor);
        }

        public bool Equals(Vector other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            return obj is Vector && Equals((Vector)obj);
        }

        public override int GetHashCode()
        {
            // XOR makes (a, b) and (b, a) hash the same; equal vectors still hash equally.
            return x.GetHashCode() ^ y.GetHashCode();
        }

        public override string ToString()
        {
            TextBuilder builder = new TextBuilder();
            builder.Append(x);
            builder.Append(' ');
            builder.Append(y);
            return builder.ToString();
        }
    }
}


namespace Compression.Streams.Codec
{
    internal sealed class Compressor
    {
        private Compressor()
        {
        }

        /// <summary>
        /// Decompress input stream.
        /// </summary>
        public static void Decompress(System.IO.Stream inStream, System.IO.Stream outStream)
        {
            if (inStream == null)
                throw new System.ArgumentNullException("inStream");
            if (outStream == null)
                throw new System.ArgumentNullException("outStream");
            // The using disposes outStream when decompression ends, so the caller must not use it
            // afterwards.
            using (System.IO.Stream stream = outStream)
            using (DecodingStream decoder = new DecodingStream(inStream))
            {
                int num;
                // Copies one byte at a time until the decoder reports end of stream with -1.
                while ((num = decoder.ReadByte()) != -1)
                    outStream.WriteByte((byte)num);
            }
        }

        /// <summary>
        /// Compress input stream.
        /// </summary>
        public static void Compress(System.IO.Stream inStream, System.IO.Stream outStream, int blockSize)
        {
            if (inStream == null)
                throw new System.ArgumentNullException("inStream");
            if (outStream == null)
                throw new System.ArgumentNullException("outStream");
            // Here it is the input stream that is disposed; disposing the encoder is what finishes
            // the compressed output.
            using (System.IO.Stream stream = inStream)
            using (EncodingStream encoder = new EncodingStream(outStream, blockSize))
            {
                int num;
                while ((num = inStream.ReadByte()) != -1)
                    encoder.WriteByte((byte)num);
            }
        }
    }
}

/*
 * Defines keyword tables for two font attributes, a path made of straight and cubic Bézier pieces
 * that can be walked by distance, and a style element that can take on attributes and children
 * from another node and widen layout bounds. Each keyword table is built once in a static
 * constructor and read by a Parse delegate that falls back to a second routine when the table
 * lookup fails. PathGeometry appends segments in order and stamps each with the running length,
 * which GetPointAtDistance later uses to pick a segment and hand it a local distance. StyleNode
 * layers merged attribute and child collections over those of ElementBase until Reset drops them.
 */
using System;
using System.Collections;
namespace Dalronia.XML.Styles
{
    /// <summary>
    /// Maps four keywords to AttributeValue entries whose integer codes match the constants below,
    /// for example "oblique" to 4.
    /// </summary>
    internal class FontStyleValues
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int Italic = 3;
        public const int Oblique = 4;
        /// <summary>
        /// Keys are the keyword strings converted to n0001.NameKey, so lookups must use that key
        /// type rather than plain strings.
        /// </summary>
        private static readonly Hashtable values;
        public static readonly n29DB.ParseHandler Parser;
        static FontStyleValues()
        {
            // Parser and the table are both set in the static constructor, so both are ready
            // before any static member of the class is used.
            Parser = Parse;
            values = new Hashtable(4);
            values[(Dalronia.n0001.NameKey)"inherit"] = new AttributeValue(1, "inherit");
            values[(Dalronia.n0001.NameKey)"normal"] = new AttributeValue(2, "normal");
            values[(Dalronia.n0001.NameKey)"italic"] = new AttributeValue(3, "italic");
            values[(Dalronia.n0001.NameKey)"oblique"] = new AttributeValue(4, "oblique");
        }
        /// <summary>
        /// Tries n3168.n3169 against this class's table first and calls ElementSource.n316A with
        /// the same three arguments only when that returns false.
        /// </summary>
        private static void Parse(n29E0 source, ElementSource element, ParentNode parent)
        {
            if (!n3168.n3169(values, source, element, parent))
            {
                ElementSource.n316A(source, element, parent);
            }
        }
    }
    /// <summary>
    /// Same pattern as FontStyleValues, with three keywords; "small-caps" maps to 3.
    /// </summary>
    internal class FontVariantValues
    {
        public const int Inherit = 1;
        public const int Normal = 2;
        public const int SmallCaps = 3;
        private static readonly Hashtable values;
        public static readonly n29DB.ParseHandler Parser;
        static FontVariantValues()
        {
            Parser = Parse;
            values = new Hashtable(3);
            values[(Dalronia.n0001.NameKey)"inherit"] = new AttributeValue(1, "inherit");
            values[(Dalronia.n0001.NameKey)"normal"] = new AttributeValue(2, "normal");
            values[(Dalronia.n0001.NameKey)"small-caps"] = new AttributeValue(3, "small-caps");
        }
        private static void Parse(n29E0 source, ElementSource element, ParentNode parent)
        {
            if (!n3168.n3169(values, source, element, parent))
            {
                ElementSource.n316A(source, element, parent);
            }
        }
    }
}
namespace Dalronia.XML.Geometry
{
    /// <summary>
    /// Offset is the distance along the whole path at which this segment starts; PathGeometry sets
    /// it when the segment is appended.
    /// </summary>
    internal abstract class PathSegment
    {
        internal double Offset;
        public abstract double Length
        {
            get;
        }
        /// <summary>
        /// dist is measured from this segment's own start, not from the path start, and the slope
        /// is returned through the out parameter.
        /// </summary>
        public abstract Dalronia.n0001.Point2D GetPointAtDistance(double dist, out double slope);
    }
    internal class PathGeometry
    {
        /// <summary>
        /// The array may be larger than the number of segments added; only the first count entries
        /// are valid.
        /// </summary>
        private PathSegment[] segments;
        private int count;
        /// <summary>
        /// Running sum of all appended segment lengths, and also the Offset given to the next
        /// segment.
        /// </summary>
        private double length;
        /// <summary>
        /// Every add method calls this first. The first call allocates room for four segments;
        /// after that the array doubles only when full, so capacity goes 4, 8, 16 as segments 5 and
        /// 9 arrive.
        /// </summary>
        private void EnsureCapacity()
        {
            if (segments == null)
            {
                segments = new PathSegment[4];
            }
            else if (segments.Length == count)
            {
                PathSegment[] oldLines = segments;
                segments = new PathSegment[2 * count];
                oldLines.CopyTo(segments, 0);
            }
        }
        public void AddLine(Dalronia.n0001.Point2D start, Dalronia.n0001.Point2D end)
        {
            EnsureCapacity();
            segments[count] = new LineSegment(start, end);
            // The offset is taken before this segment's length is added, so each segment's offset
            // is the total length of the segments before it: lines of length 3 and 4 get offsets 0
            // and 3 and a path length of 7.
            segments[count].Offset = length;
            length += segments[count++].Length;
        }
        public void AddLine(double x1, double y1, double x2, double y2)
        {
            EnsureCapacity();
            segments[count] = new LineSegment(new Dalronia.n0001.Point2D(x1, y1), new Dalronia.n0001.Point2D(x2, y2));
            segments[count].Offset = length;
            length += segments[count++].Length;
        }
        public void AddCurve(Dalronia.n0001.Point2D start, Dalronia.n0001.Point2D control1, Dalronia.n0001.Point2D control2, Dalronia.n0001.Point2D end)
        {
            EnsureCapacity();
            segments[count] = new BezierSegment(start, control1, control2, end);
            segments[count].Offset = length;
            length += segments[count++].Length;
        }
        public void AddCurve(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3)
        {
            EnsureCapacity();
            segments[count] = new BezierSegment(new Dalronia.n0001.Point2D(x0, y0), new Dalronia.n0001.Point2D(x1, y1),
                new Dalronia.n0001.Point2D(x2, y2), new Dalronia.n0001.Point2D(x3, y3));
            segments[count].Offset = length;
            length += segments[count++].Length;
        }
        /// <summary>
        /// Angles are in radians, and width and height are full extents that are halved into radii.
        /// Both angles are first wrapped into the open range minus pi to pi.
        /// </summary>
        public static PathGeometry AddArc(double centerX, double centerY, double width, double height, double startAngle, double endAngle, PathGeometry path)
        {
            double radiusX = width / 2;
            double radiusY = height / 2;
            while (endAngle <= -Math.PI) endAngle += 2 * Math.PI;
            while (endAngle >= Math.PI) endAngle -= 2 * Math.PI;
            while (startAngle <= -Math.PI) startAngle += 2 * Math.PI;
            while (startAngle >= Math.PI) startAngle -= 2 * Math.PI;
            // In these two angle cases the method calls itself twice, splitting at start/2 + end/2
            // + pi; the first call appends its curve to path and the second appends onto the path
            // the first returns.
            if (startAngle < 0 && endAngle > startAngle && endAngle < startAngle + Math.PI)
                return AddArc(centerX, centerY, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle,
                    AddArc(centerX, centerY, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, path));
            if (startAngle > 0 && (endAngle <= startAngle - Math.PI || endAngle >= startAngle))
                return AddArc(centerX, centerY, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle,
                    AddArc(centerX, centerY, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, path));
            double startX = radiusX * Math.Cos(startAngle);
            double startY = radiusY * Math.Sin(startAngle);
            double endX = radiusX * Math.Cos(endAngle);
            double endY = radiusY * Math.Sin(endAngle);
            double startFactor, endFactor;
            // Both ends share one tangent length factor, sin(d)/3 * (sqrt(4 + 3 tan²(d/2)) - 1)
            // for sweep d; for d = pi/2 that is 1 * (sqrt(7) - 1) / 3, about 0.5486.
            endFactor = startFactor = Math.Sin(endAngle - startAngle) / 3 * (Math.Sqrt(4 + 3 * Math.Tan(endAngle / 2 - startAngle / 2) * Math.Tan(endAngle / 2 - startAngle / 2)) - 1);
            // The control points lie along the ellipse tangent (-rx sin θ, ry cos θ): forward from
            // the start point and backward from the end point.
            double control1X = startX - startFactor * radiusX * Math.Sin(startAngle);
            double control1Y = startY + startFactor * radiusY * Math.Cos(startAngle);
            double control2X = endX + endFactor * radiusX * Math.Sin(endAngle);
            double control2Y = endY - endFactor * radiusY * Math.Cos(endAngle);
            // Points were computed relative to the centre and are shifted back by it here.
            path.AddCurve(centerX + startX, centerY + startY, centerX + control1X, centerY + control1Y, centerX + control2X, centerY + control2Y, centerX + endX, centerY + endY);
            return path;
        }
        /// <summary>
        /// Derives the angles with Atan2 of each point relative to the centre. The given points
        /// themselves become the curve ends, so the curve passes through them even if they are off
        /// the ellipse. Any split recurses into the angle overload.
        /// </summary>
        public static PathGeometry AddArc(double centerX, double centerY, double width, double height, double startPointX, double startPointY, double endPointX, double endPointY, PathGeometry path)
        {
            double radiusX = width / 2;
            double radiusY = height / 2;
            double startAngle = Math.Atan2(startPointY - centerY, startPointX - centerX);
            double endAngle = Math.Atan2(endPointY - centerY, endPointX - centerX);
            if (startAngle < 0 && endAngle > startAngle && endAngle < startAngle + Math.PI)
                return AddArc(centerX, centerY, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle,
                    AddArc(centerX, centerY, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, path));
            if (startAngle > 0 && (endAngle <= startAngle - Math.PI || endAngle >= startAngle))
                return AddArc(centerX, centerY, width, height, startAngle / 2 + endAngle / 2 + Math.PI, endAngle,
                    AddArc(centerX, centerY, width, height, startAngle, startAngle / 2 + endAngle / 2 + Math.PI, path));
            double startX = startPointX - centerX;
            double startY = startPointY - centerY;
            double endX = endPointX - centerX;
            double endY = endPointY - centerY;
            double startFactor, endFactor;
            endFactor = startFactor = Math.Sin(endAngle - startAngle) / 3 * (Math.Sqrt(4 + 3 * Math.Tan(endAngle / 2 - startAngle / 2) * Math.Tan(endAngle / 2 - startAngle / 2)) - 1);
            double control1X = startX - startFactor * radiusX * Math.Sin(startAngle);
            double control1Y = startY + startFactor * radiusY * Math.Cos(startAngle);
            double control2X = endX + endFactor * radiusX * Math.Sin(endAngle);
            double control2Y = endY - endFactor * radiusY * Math.Cos(endAngle);
            path.AddCurve(centerX + startX, centerY + startY, centerX + control1X, centerY + control1Y, centerX + control2X, centerY + control2Y, centerX + endX, centerY + endY);
            return path;
        }
        public double Length
        {
            get
            {
                return length;
            }
        }
        /// <summary>
        /// Distances above the total are clamped to it. The scan keeps the last segment whose
        /// Offset is not past dist. With offsets 0 and 3, a dist of 5 reaches the second segment at
        /// local distance 2, and a dist of exactly 3 also lands there at 0. A negative dist or an
        /// empty path leaves found null and throws.
        /// </summary>
        public Dalronia.n0001.Point2D GetPointAtDistance(double dist, out double slope)
        {
            if (dist > length)
            {
                dist = length;
            }
            PathSegment found = null;
            for (int i = 0; i < count; i++)
            {
                if (dist < segments[i].Offset)
                {
                    break;
                }
                found = segments[i];
            }
            if (found == null)
            {
                throw new ArgumentOutOfRangeException("dist");
            }
            return found.GetPointAtDistance(dist - found.Offset, out slope);
        }
    }
    internal class LineSegment : PathSegment
    {
        private Dalronia.n0001.Point2D start;
        private Dalronia.n0001.Point2D end;
        private double length;
        public LineSegment(Dalronia.n0001.Point2D start, Dalronia.n0001.Point2D end)
        {
            this.start = start;
            this.end = end;
            // Euclidean distance, computed as the square root via Pow(…, 0.5).
            length = Math.Pow(Math.Pow(start.X - end.X, 2) + Math.Pow(start.Y - end.Y, 2), 0.5);
        }
        public override double Length
        {
            get
            {
                return length;
            }
        }
        /// <summary>
        /// Moving past the end throws, unlike BezierSegment, which returns a default point. A
        /// zero-length line divides 0 by 0 and gives NaN coordinates. The slope is dy/dx, so a
        /// vertical line yields an infinite or NaN slope.
        /// </summary>
        public override Dalronia.n0001.Point2D GetPointAtDistance(double dist, out double slope)
        {
            if (dist > length)
            {
                throw new Exception();
            }
            double x = start.X + (end.X - start.X) * dist / length;
            double y = start.Y + (end.Y - start.Y) * dist / length;
            slope = (end.Y - start.Y) / (end.X - start.X);
            return new Dalronia.n0001.Point2D(x, y);
        }
    }
    internal class BezierSegment : PathSegment
    {
        private Dalronia.n0001.Point2D start;
        private Dalronia.n0001.Point2D control1;
        private Dalronia.n0001.Point2D control2;
        private Dalronia.n0001.Point2D end;
        private double length;
        public BezierSegment(Dalronia.n0001.Point2D start, Dalronia.n0001.Point2D control1, Dalronia.n0001.Point2D control2,
            Dalronia.n0001.Point2D end)
        {
            this.start = start;
            this.control1 = control1;
            this.control2 = control2;
            this.end = end;
            length = GetLength(start.X, start.Y, control1.X, control1.Y, control2.X,
                control2.Y, end.X, end.Y);
        }
        /// <summary>
        /// Closed-form arc-length estimate without numerical integration. The speed squared
        /// |B'(t)|² is the quartic a t⁴ + b t³ + c t² + d t + e, where a = |A|², b = 2A·B, c = 2A·C
        /// + |B|², d = 2B·C and e = |C|². Here A = -3p0 + 9p1 - 9p2 + 3p3, B = 6(p0 - 2p1 + p2) and
        /// C = 3(p1 - p0).
        /// </summary>
        private double GetLength(double x0, double y0, double x1, double y1,
            double x2, double y2, double x3, double y3)
        {
            double a = Math.Pow(9 * x1 - 3 * x0 - 9 * x2 + 3 * x3, 2) +
                Math.Pow(9 * y1 - 3 * y0 - 9 * y2 + 3 * y3, 2);
            double b = 2 * (6 * y0 - 12 * y1 + 6 * y2) * (9 * y1 - 3 * y0 - 9 * y2 + 3 * y3) +
                2 * (6 * x0 - 12 * x1 + 6 * x2) * (9 * x1 - 3 * x0 - 9 * x2 + 3 * x3);
            double c = 2 * (-3 * y0 + 3 * y1) * (9 * y1 - 3 * y0 - 9 * y2 + 3 * y3) +
                Math.Pow(6 * y0 - 12 * y1 + 6 * y2, 2) +
                2 * (-3 * x0 + 3 * x1) * (9 * x1 - 3 * x0 - 9 * x2 + 3 * x3) +
                Math.Pow(6 * x0 - 12 * x1 + 6 * x2, 2);
            double d = 2 * (-3 * x0 + 3 * x1) * (6 * x0 - 12 * x1 + 6 * x2) +
                2 * (-3 * y0 + 3 * y1) * (6 * y0 - 12 * y1 + 6 * y2);
            double e = Math.Pow(-3 * x0 + 3 * x1, 2) + Math.Pow(-3 * y0 + 3 * y1, 2);
            double a2 = a * a;
            double a3 = a2 * a;
            double b2 = b * b;
            double b3 = b2 * b;
            double c2 = c * c;
            double c3 = c2 * c;
            double d2 = d * d;
            double d3 = d2 * d;
            double e2 = e * e;
            double e3 = e2 * e;
            // The result is a fixed polynomial in a to e, times (a + 2b + 4c + 8d + 16e)^-3.5,
            // times 1/480. For the straight curve (0,0),(1,0),(2,0),(3,0), only e = 9 is non-zero:
            // 7864320·9⁴ / 144^3.5 = 1440, and 1440/480 gives 3.
            double scale = 1.0 / 480;
            double term = 884224 * a * e * d * b + 956416 * d3 * c +
                7864320 * e3 * e + 12124160 * e2 * d * c + 3100672 * c2 * e2 +
                524288 * c3 * e + 729088 * c2 * d2 + 245760 * c3 * d +
                3055616 * c2 * e * d + 8192000 * e3 * c +
                15728640 * e3 * d + 4423680 * e3 * b +
                11714560 * e2 * d2 + 3850240 * e * d3 +
                5957632 * d2 * c * e + 224256 * a2 * e * d +
                2506752 * a * e3 + 281600 * a * d3 + 4572 * a * b3 +
                34560 * a * c3 + 11840 * a3 * e + 5216 * a3 * d +
                1240 * a3 * b + 2480 * a3 * c + 212992 * a2 * e2 +
                54528 * a2 * d2 + 3580 * a2 * b2 + 13840 * a2 * c2 +
                160 * a3 * a + 2169 * b3 * b + 467200 * d3 * d +
                829440 * b2 * e2 + 76992 * b3 * e + 198880 * b2 * d2 +
                34896 * b3 * d;
            double numerator = term + 17008 * b3 * c + 49600 * b2 * c2 +
                64000 * b * c3 + 508160 * d3 * b + 1761280 * a * e * d * c +
                466432 * a * e * b * c + 214976 * a * d * b * c +
                3224576 * b * c * e * d + 29472 * a2 * d * b +
                56064 * a2 * d * c + 65920 * a2 * e * b +
                121600 * a2 * e * c + 14192 * a2 * b * c +
                27064 * a * b2 * c + 52928 * a * b * c2 +
                55840 * a * d * b2 + 419712 * a * d2 * c +
                209920 * a * d * c2 + 212160 * a * d2 * b +
                3629056 * a * e2 * d + 866304 * a * e2 * b +
                1773568 * a * e2 * c + 1766400 * a * e * d2 +
                123840 * a * e * b2 + 451072 * a * e * c2 +
                834048 * b2 * e * d + 435840 * b2 * e * c +
                200960 * b2 * d * c + 3256320 * b * c * e2 +
                830464 * b * c2 * e + 767744 * b * c * d2 +
                386560 * b * c2 * d + 6488064 * d * b * e2 +
                30720 * c3 * c + 3177472 * d2 * b * e;
            // a + 2b + 4c + 8d + 16e is 16 times the speed squared at t = 1/2. When every point
            // coincides it is 0, the power is infinite and the product becomes NaN.
            term = Math.Pow(a + 16 * e + 8 * d + 2 * b + 4 * c, -3.5);
            double product = numerator * term;
            return scale * product;
        }
        public override double Length
        {
            get
            {
                return length;
            }
        }
        /// <summary>
        /// Bisects the curve with de Casteljau splits at t = 1/2, keeping the half that holds the
        /// remaining distance, for at most 100 rounds. A distance past the end returns a default
        /// Point2D with a NaN slope.
        /// </summary>
        public override Dalronia.n0001.Point2D GetPointAtDistance(double dist, out double slope)
        {
            slope = double.NaN;
            if (dist > length)
            {
                return new Dalronia.n0001.Point2D();
            }
            Dalronia.n0001.Point2D p0 = start;
            Dalronia.n0001.Point2D p1 = control1;
            Dalronia.n0001.Point2D p2 = control2;
            Dalronia.n0001.Point2D p3 = end;
            Dalronia.n0001.Point2D mid01, split;
            split = new Dalronia.n0001.Point2D();
            for (int i = 0; i < 100; i++)
            {
                mid01 = 0.5 * (p0 + p1);
                Dalronia.n0001.Point2D mid12 = 0.5 * (p1 + p2);
                Dalronia.n0001.Point2D mid23 = 0.5 * (p2 + p3);
                Dalronia.n0001.Point2D left2 = 0.5 * (mid01 + mid12);
                Dalronia.n0001.Point2D right1 = 0.5 * (mid12 + mid23);
                split = 0.5 * (left2 + right1);
                // The halves' lengths come from the same estimate, so each round calls GetLength
                // three times.
                double leftLength = GetLength(p0.X, p0.Y, mid01.X, mid01.Y,
                    left2.X, left2.Y, split.X, split.Y);
                double rightLength = GetLength(split.X, split.Y, right1.X, right1.Y, mid23.X,
                    mid23.Y, p3.X, p3.Y);
                double totalLength = GetLength(p0.X, p0.Y, p1.X, p1.Y, p2.X,
                    p2.Y, p3.X, p3.Y);
                // The halves' estimated lengths need not add up to the whole, so dist is rescaled
                // into their scale: halves summing to 10.02 against a whole of 10 turn dist 5 into
                // 5.01.
                dist *= (leftLength + rightLength) / totalLength;
                // A hit within Tolerance of the split returns it at once. The slope uses the chord
                // from left2 to split, which lies along the curve's tangent at that point.
                if (Math.Abs(dist - leftLength) < Tolerance)
                {
                    slope = (split.Y - left2.Y) / (split.X - left2.X);
                    return split;
                }
                if (dist < leftLength)
                {
                    p1 = mid01;
                    p2 = left2;
                    p3 = split;
                }
                else
                {
                    // Moving into the right half subtracts the left length so dist stays local to
                    // the kept piece. p3 stays the end and p0 becomes the split point.
                    dist -= leftLength;
                    p0 = split;
                    p1 = right1;
                    p2 = mid23;
                }
            }
            // After 100 halvings without a hit, this returns the last split point, with the slope
            // of p0 to p1 of the remaining piece.
            slope = (p1.Y - p0.Y) / (p1.X - p0.X);
            return split;
        }
        private static readonly double Tolerance = 0.000000001;
    }
    /// <summary>
    /// Merged collections, when set, replace those of ElementBase in every reader of Attributes and
    /// Children, including MergeFrom, Reset and ApplySizeConstraints.
    /// </summary>
    internal class StyleNode : ElementBase
    {
        private AttributeMap mergedAttributes;
        private ElementList mergedChildren;
        public StyleNode(AttributeName name, ParseContext context, PropertyParser parser)
            : base(name, context, parser)
        {
        }
        public StyleNode() { }
        /// <summary>
        /// A null argument changes nothing. Attributes copy the current view first and then add the
        /// other node's keys that are absent, so this node wins on conflicts; a second merge builds
        /// on the first because Attributes already returns the merged map. The child loops cast to
        /// StyleNode, so both child lists are expected to hold only StyleNode items.
        /// </summary>
        public void MergeFrom(StyleNode other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Attributes != null)
            {
                AttributeMap otherAttributes, ownAttributes;
                otherAttributes = other.Attributes;
                ownAttributes = Attributes;
                mergedAttributes = new AttributeMap();
                foreach (DictionaryEntry entry in ownAttributes)
                {
                    mergedAttributes.Add((AttributeName)entry.Key, (AttributeValue)entry.Value);
                }
                foreach (DictionaryEntry entry in otherAttributes)
                {
                    // A null from the indexer is taken to mean the key is absent.
                    if (mergedAttributes[(AttributeName)entry.Key] == null)
                    {
                        mergedAttributes.Add((AttributeName)entry.Key, (AttributeValue)entry.Value);
                    }
                }
            }
            if (other.Children != null)
            {
                ElementList otherChildren, ownChildren;
                otherChildren = other.Children;
                ownChildren = Children;
                mergedChildren = new ElementList();
                foreach (ElementBase child in ownChildren)
                {
                    mergedChildren.Add(child);
                }
                // A matching own child merges in place and stays the same object in
                // mergedChildren, so its merged view shows through. Every own child with an equal
                // Name is merged, not just the first. Unmatched children of the other node are
                // added as shared references.
                foreach (StyleNode otherChild in otherChildren)
                {
                    bool found = false;
                    foreach (StyleNode ownChild in ownChildren)
                    {
                        if (otherChild.Name == ownChild.Name)
                        {
                            found = true;
                            ownChild.MergeFrom(otherChild);
                        }
                    }
                    if (!found)
                    {
                        mergedChildren.Add(otherChild);
                    }
                }
            }
        }
        /// <summary>
        /// Children are reset before mergedChildren is cleared, so the walk goes through the merged
        /// list and also reaches children borrowed from another node. Clearing first would visit
        /// only the base list.
        /// </summary>
        public virtual void Reset()
        {
            if (Children != null)
            {
                foreach (StyleNode child in Children)
                {
                    child.Reset();
                }
            }
            mergedAttributes = null;
            mergedChildren = null;
        }
        public override AttributeMap Attributes
        {
            get
            {
                if (mergedAttributes == null)
                {
                    return base.Attributes;
                }
                return mergedAttributes;
            }
        }
        public override ElementList Children
        {
            get
            {
                if (mergedChildren == null)
                {
                    return base.Children;
                }
                return mergedChildren;
            }
        }
        /// <summary>
        /// Reads two length properties from Style, n0173 and n0174, and converts each to a number.
        /// Unit n1C46 is scaled by 0.7443. Unit n1C56 above 1 on a node with image content is
        /// truncated to an integer, so 12.7 becomes 12. Everything else goes through GetLength in
        /// n1C56.
        /// </summary>
        public virtual void ApplySizeConstraints(Dalronia.n0001.Bounds bounds)
        {
            LengthValue width = Style.GetValue(PropertyIds.n0173) as LengthValue;
            LengthValue height = Style.GetValue(PropertyIds.n0174) as LengthValue;
            double resizedWidth = double.NaN;
            double resizedHeight = double.NaN;
            if (width != null)
            {
                if (width.n1C47 == LengthUnit.n1C46)
                {
                    resizedWidth = width.n208F * 0.7443;
                }
                else if (width.n1C47 == LengthUnit.n1C56 && ContainsContent(this) && width.n208F > 1)
                {
                    resizedWidth = (int)width.n208F;
                }
                else
                {
                    resizedWidth = width.GetLength(LengthUnit.n1C56, null);
                }
            }
            if (height != null)
            {
                if (height.n1C47 == LengthUnit.n1C46)
                {
                    resizedHeight = height.n208F * 0.7443;
                }
                else if (height.n1C47 == LengthUnit.n1C56 && ContainsContent(this) && height.n208F > 1)
                {
                    resizedHeight = (int)height.n208F;
                }
                else
                {
                    resizedHeight = height.GetLength(LengthUnit.n1C56, null);
                }
            }
            // Bounds only grow: with a width of 100, a resized width of 120 moves Right to Left +
            // 120, while 80 leaves it unchanged. Height grows by moving Top to Bottom plus the
            // height.
            if (!double.IsNaN(resizedWidth) && resizedWidth > bounds.Width)
            {
                bounds.Right = bounds.Left + resizedWidth;
            }
            if (!double.IsNaN(resizedHeight) && resizedHeight > bounds.Height)
            {
                bounds.Top = bounds.Bottom + resizedHeight;
            }
            // Each StyleNode child receives bounds as this node left it; children of other types
            // are skipped.
            foreach (ElementBase child in Children)
            {
                if (child is StyleNode)
                {
                    ((StyleNode)child).ApplySizeConstraints(bounds);
                }
            }
        }
        /// <summary>
        /// Depth-first search through the current Children view that returns at the first
        /// ImageShape holding a non-null ImageStream. A node with no such descendant returns false.
        /// Children are cast to StyleNode.
        /// </summary>
        protected static bool ContainsContent(StyleNode node)
        {
            if (node is ImageShape && ((ImageShape)node).ImageStream != null)
            {
                return true;
            }
            foreach (StyleNode child in node.Children)
            {
                if (ContainsContent(child))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

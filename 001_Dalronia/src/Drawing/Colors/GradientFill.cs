/*
 * Represents a gradient as an IColor. A GradientGeometry holds the start and end points, where a
 * Circle end or start adds a radius, plus a sorted list of GradientStops that each carry an
 * incoming and an outgoing colour, a spread kind and an affine transform. GradientFill pairs that
 * geometry with an alpha and builds inverted, complemented and equality-checked copies by
 * rebuilding the stops. Both ClipTo overloads map a device rectangle back through the inverse
 * transform, then step the gradient axis outward in whole spans until the region is covered. The
 * first overload flattens Repeat and Reflect into a single padded list of stops; the Blend
 * overload keeps normalized stops and encodes the repetition as GDI+ Blend positions and factors.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using Dalronia.Core;

namespace Dalronia.Drawing.Colors {
using Quadrilateral = Dalronia.Core.Quadrilateral;
using Rectangle2 = Dalronia.Core.Rectangle2;
using AffineTransform = Dalronia.Drawing.AffineMatrix;
    /// <summary>
    /// The value is a whole gradient rather than one colour. The fill alpha is stored beside the
    /// geometry and carried unchanged into every derived copy.
    /// </summary>
    internal class GradientFill : IColor {
        /// <summary>
        /// Spread method outside the stop range. Both ClipTo overloads always build their result
        /// geometry as Pad, since they turn Repeat and Reflect into explicit stops or Blend
        /// entries.
        /// </summary>
        public enum GradientKind {
            Reflect = 2,
            Repeat = 1,
            Pad = 0
        }

        /// <summary>
        /// Axis, stops, spread kind and transform of a gradient. When Start or End is a Circle,
        /// GradientFill interpolates a radius along with the centre. SpaceId and Name report a
        /// fixed identity that does not depend on the geometry.
        /// </summary>
        public class GradientGeometry : IColorSpace {
            private Point start;

            private Point end;

            private GradientFill.GradientKind kind;

            /// <summary>
            /// Keyed by stop position as a double, so stops are always read back in ascending
            /// position order and no two share an exact position.
            /// </summary>
            private SortedList stops;

            /// <summary>
            /// Maps gradient space to device space; ClipTo inverts it to bring the clip rectangle
            /// into gradient space.
            /// </summary>
            private AffineTransform transform;

            /// <summary>
            /// Two-colour gradient from startColor at position 0 to endColor at position 1.
            /// </summary>
            public GradientGeometry(Point startPoint, IColor startColor, Point endPoint, IColor endColor, GradientFill.GradientKind gradientKind, AffineTransform matrix) {
                start = startPoint;
                end = endPoint;
                // A null matrix is replaced by a new AffineTransform, so fills built this way
                // always have a transform; Equals and ClipTo call methods on it.
                transform = ((matrix != null) ? matrix : new AffineTransform());
                kind = gradientKind;
                stops = new SortedList();
                // The start stop has no incoming colour and the end stop no outgoing one. This is
                // why code reading the first stop falls back from Color to Out, and code reading
                // the last stop falls back from Out to Color.
                AddStop(0.0, null, startColor);
                AddStop(1.0, endColor, null);
            }

            /// <summary>
            /// Builds the geometry from a prepared list, as ClipTo does. Every item must be a
            /// GradientStop or the cast throws.
            /// </summary>
            public GradientGeometry(Point startPoint, Point endPoint, GradientFill.GradientKind gradientKind, IList stopList, AffineTransform matrix) {
                start = startPoint;
                end = endPoint;
                kind = gradientKind;
                stops = new SortedList();
                IEnumerator enumerator = stopList.GetEnumerator();
                while (enumerator.MoveNext()) {
                    GradientFill.GradientStop stop = (GradientFill.GradientStop)enumerator.Current;
                    // Indexer assignment, unlike AddStop's Add, replaces an existing entry, so
                    // when two stops share a position the later one in stopList wins. ClipTo's
                    // leading pad stop at 0 is overwritten this way whenever the first mapped stop
                    // also lands at 0.
                    stops[stop.Position] = stop;
                }
                // The matrix is stored as given, without the null replacement done by the
                // two-colour constructor.
                transform = matrix;
            }

            public AffineTransform Transform {
                get {
                    return transform;
                }

                set {
                    transform = value;
                }
            }

            public GradientFill.GradientKind Kind {
                get {
                    return kind;
                }
            }

            /// <summary>
            /// Adds one stop. color is the colour arriving from lower positions and outColor the
            /// colour leaving toward higher positions.
            /// </summary>
            public void AddStop(double position, IColor color, IColor outColor) {
                GradientFill.GradientStop stop = new GradientFill.GradientStop(position, color, outColor);
                // SortedList.Add throws ArgumentException if a stop already sits at exactly this
                // position, so adding another stop at 0 or 1 to a two-colour geometry fails.
                stops.Add(stop.Position, stop);
            }

            /// <summary>
            /// Values of the sorted list in ascending position order; callers use index 0 for the
            /// first stop and Count − 1 for the last.
            /// </summary>
            public IList Stops {
                get {
                    return stops.GetValueList();
                }
            }

            /// <summary>
            /// Coalesces stops lying within 0.0001 of the first stop of their group. The group
            /// keeps that first stop's position and Color and takes the last member's Out. Example:
            /// 0.5 (red in, blue out) and 0.50005 (green in, yellow out) become one stop at 0.5,
            /// red in and yellow out. New stop objects are built, so the geometry's own stops stay
            /// untouched. At least one stop is needed, because merged is dereferenced after the
            /// loop.
            /// </summary>
            public IList MergeStops() {
                ArrayList arrayList = new ArrayList();
                GradientFill.GradientStop merged = null;
                IList valueList = stops.GetValueList();
                for (int i = 0; i < valueList.Count; i++) {
                    GradientFill.GradientStop stop = (GradientFill.GradientStop)valueList[i];
                    if (merged == null) {
                        merged = new GradientFill.GradientStop(stop.Position, stop.Color, stop.Out);
                    } else if (Math.Abs(merged.Position - stop.Position) < 0.0001) {
                        // Comparing with a tolerance stops rounding noise from splitting one hard
                        // colour change into two stops.
                        merged.Out = stop.Out;
                    } else {
                        arrayList.Add(merged);
                        merged = new GradientFill.GradientStop(stop.Position, stop.Color, stop.Out);
                    }
                }
                // Whatever position the last group had, it is pinned to 1, so the merged list
                // always ends at 1.
                merged.Position = 1.0;
                arrayList.Add(merged);
                return arrayList;
            }

            public Point Start {
                get {
                    return start;
                }
                set {
                    start = value;
                }
            }

            public Point End {
                get {
                    return end;
                }
            }

            public int SpaceId {
                get {
                    return 0;
                }
            }

            public string Name {
                get {
                    return "GradientCS";
                }
            }
        }

        /// <summary>
        /// One point on the gradient axis. Color is the colour approaching from below the position
        /// and Out the colour leaving above it, so a single stop can express a hard edge. Either
        /// side may be null at the ends of a gradient.
        /// </summary>
        public class GradientStop {
            private double position;

            private IColor color;

            private IColor outColor;

            public GradientStop(double stopPosition, IColor inColor, IColor stopOutColor) {
                position = stopPosition;
                color = inColor;
                outColor = stopOutColor;
            }

            public double Position {
                get {
                    return position;
                }
                set {
                    position = value;
                }
            }

            public IColor Color {
                get {
                    return color;
                }
                set {
                    color = value;
                }
            }

            public IColor Out {
                get {
                    return outColor;
                }
                set {
                    outColor = value;
                }
            }
        }

        /// <summary>
        /// Converts each stop colour as ClipTo copies it. Mapper supplies a default that reduces
        /// colours to gray, RGB or CMYK.
        /// </summary>
        public delegate IColor ColorMapper(IColor color);

        private GradientFill.GradientGeometry geometry;

        /// <summary>
        /// Fill alpha, kept separate from the Alpha of each stop colour.
        /// </summary>
        private double alpha;

        public GradientFill(GradientFill.GradientGeometry gradientGeometry, double alphaValue) {
            geometry = gradientGeometry;
            alpha = alphaValue;
        }

        public IColorSpace ColorSpace {
            get {
                return geometry;
            }
        }

        /// <summary>
        /// Empty, because a gradient has no single set of components; the colour values live in the
        /// stops.
        /// </summary>
        public double[] Components {
            get {
                return new double[0];
            }
        }

        public IColor Opposite {
            get {
                // Only the outer stops' Color values are inverted and passed to the two-colour
                // constructor, which places them at 0 and 1. Inner stops keep their positions. A
                // first stop without a Color uses its Out, and the last stop must have a Color.
                GradientFill.GradientGeometry opposite = new GradientFill.GradientGeometry(geometry.Start, (((GradientFill.GradientStop)geometry.Stops[0]).Color ?? ((GradientFill.GradientStop)geometry.Stops[0]).Out).Opposite, geometry.End, ((GradientFill.GradientStop)geometry.Stops[geometry.Stops.Count - 1]).Color.Opposite, geometry.Kind, geometry.Transform);
                // Inner stops leave a null side null and invert only the sides that are set.
                for (int i = 1; i < geometry.Stops.Count - 1; i++) {
                    GradientFill.GradientStop stop = (GradientFill.GradientStop)geometry.Stops[i];
                    opposite.AddStop(stop.Position, (stop.Color == null) ? null : stop.Color.Opposite, (stop.Out == null) ? null : stop.Out.Opposite);
                }
                return new GradientFill(opposite, alpha);
            }
        }

        public IColor Complement {
            get {
                // Mirrors Opposite step for step, with Complement in place of Opposite: the outer
                // colours go to the two-colour constructor, and the first stop falls back from
                // Color to Out.
                GradientFill.GradientGeometry complement = new GradientFill.GradientGeometry(geometry.Start, (((GradientFill.GradientStop)geometry.Stops[0]).Color ?? ((GradientFill.GradientStop)geometry.Stops[0]).Out).Complement, geometry.End, ((GradientFill.GradientStop)geometry.Stops[geometry.Stops.Count - 1]).Color.Complement, geometry.Kind, geometry.Transform);
                for (int i = 1; i < geometry.Stops.Count - 1; i++) {
                    GradientFill.GradientStop stop = (GradientFill.GradientStop)geometry.Stops[i];
                    complement.AddStop(stop.Position, (stop.Color == null) ? null : stop.Color.Complement, (stop.Out == null) ? null : stop.Out.Complement);
                }
                return new GradientFill(complement, alpha);
            }
        }

        /// <summary>
        /// Reduces the gradient to the outgoing colour of its lowest stop.
        /// </summary>
        public RgbColor ToRgb() {
            return ((GradientFill.GradientStop)geometry.Stops[0]).Out.ToRgb();
        }

        public double Alpha {
            get {
                return alpha;
            }
        }

        /// <summary>
        /// Compares structure rather than rendering. It checks start X and Y, whether End is a
        /// Circle and its radius, end X and Y, stop count and transform. It then checks each stop
        /// pair by position and by the presence, equality and alpha of Color and Out. The count
        /// check comes before the index loop, which keeps paired indexing in range.
        /// </summary>
        public bool Equals(IColor color) {
            GradientFill other = color as GradientFill;
            if (other == null) {
                return false;
            }
            if (geometry.Start.X != other.geometry.Start.X || geometry.Start.Y != other.geometry.Start.Y) {
                return false;
            }
            // A Circle end and a plain Point end never compare equal, even at the same
            // coordinates.
            Circle endCircle = geometry.End as Circle;
            Circle otherEndCircle = other.geometry.End as Circle;
            if (endCircle != null) {
                if (otherEndCircle != null) {
                    if (endCircle.Radius != otherEndCircle.Radius) {
                        return false;
                    }
                } else {
                    return false;
                }
            } else if (otherEndCircle != null) {
                return false;
            }
            if (geometry.End.X != other.geometry.End.X || geometry.End.Y != other.geometry.End.Y) {
                return false;
            }
            if (geometry.Stops.Count != other.geometry.Stops.Count) {
                return false;
            }
            // Calls Equals on this geometry's transform, so that transform must be non-null.
            if (!geometry.Transform.Equals(other.geometry.Transform)) {
                return false;
            }
            for (int i = 0; i < geometry.Stops.Count; i++) {
                GradientFill.GradientStop stop = geometry.Stops[i] as GradientFill.GradientStop;
                GradientFill.GradientStop otherStop = other.geometry.Stops[i] as GradientFill.GradientStop;
                // The XOR terms reject a pair where one side is null and the other is not. Alpha
                // is compared in addition to Equals.
                if (stop.Position != otherStop.Position || ((stop.Color != null) ^ (otherStop.Color != null)) || (stop.Color != null && otherStop.Color != null && (!stop.Color.Equals(otherStop.Color) || stop.Color.Alpha != otherStop.Color.Alpha)) || ((stop.Out != null) ^ (otherStop.Out != null)) || (stop.Out != null && otherStop.Out != null && (!stop.Out.Equals(otherStop.Out) || stop.Out.Alpha != otherStop.Out.Alpha))) {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object value) {
            return value != null && value is GradientFill && this.Equals((IColor)(value as GradientFill));
        }

        /// <summary>
        /// Combines only the start and end points; stops, transform and alpha do not enter the
        /// hash.
        /// </summary>
        public override int GetHashCode() {
            return geometry.Start.GetHashCode() ^ geometry.End.GetHashCode();
        }

        /// <summary>
        /// Null, gray, RGB and CMYK colours pass through unchanged. Any other colour, a gradient
        /// included, becomes its RGB form, so Interpolate can always blend the result.
        /// </summary>
        private static IColor ToSimpleColor(IColor color) {
            if (color == null || color is GrayColor || color is RgbColor || color is CmykColor) {
                return color;
            }
            return (IColor)color.ToRgb();
        }

        /// <summary>
        /// Builds a new delegate over ToSimpleColor on every read, for passing to ClipTo.
        /// </summary>
        public static GradientFill.ColorMapper Mapper {
            get {
                return new GradientFill.ColorMapper(GradientFill.ToSimpleColor);
            }
        }

        /// <summary>
        /// Returns the point at factor along from→to; factors outside 0..1 extrapolate. Radii are
        /// interpolated too, and a plain Point paired with a Circle acts as a circle of radius 0 at
        /// that end. Example: Circle(0,0,10) to Point(10,0) at factor 0.5 gives Circle(5,0,5). At
        /// factor 2 it gives Circle(20,0,−10), a negative radius that ClampRadius corrects.
        /// </summary>
        private Point Combine(Point from, Point to, double factor) {
            Circle fromCircle = from as Circle;
            Circle toCircle = to as Circle;
            if (fromCircle != null) {
                if (toCircle != null) {
                    return new Circle(from.X + factor * (to.X - from.X), from.Y + factor * (to.Y - from.Y), fromCircle.Radius + factor * (toCircle.Radius - fromCircle.Radius));
                }
                return new Circle(from.X + factor * (to.X - from.X), from.Y + factor * (to.Y - from.Y), (1.0 - factor) * fromCircle.Radius);
            } else {
                if (toCircle != null) {
                    return new Circle(from.X + factor * (to.X - from.X), from.Y + factor * (to.Y - from.Y), factor * toCircle.Radius);
                }
                return new Point(from.X + factor * (to.X - from.X), from.Y + factor * (to.Y - from.Y));
            }
        }

        /// <summary>
        /// Inclusive test on squared distances, which avoids a square root.
        /// </summary>
        private bool Contains(Circle circle, double x, double y) {
            return (x - circle.X) * (x - circle.X) + (y - circle.Y) * (y - circle.Y) <= circle.Radius * circle.Radius;
        }

        /// <summary>
        /// Tells whether an axis extended to the candidate end 'to' reaches past the whole region,
        /// seen from the fixed end 'from'. Only the type of 'to' picks the branch. For a plain
        /// Point the test is linear; for a Circle it depends on whether the radius grows beyond
        /// from's radius, which counts as 0 for a plain Point.
        /// </summary>
        private bool CoversRegion(Point from, Point to, Quadrilateral region, Rectangle2 bounds) {
            double num = 0.0;
            Circle fromCircle = from as Circle;
            if (fromCircle != null) {
                num = fromCircle.Radius;
            }
            Circle toCircle = to as Circle;
            if (toCircle != null) {
                // A circle that does not grow counts as covering only once its radius is 0 or
                // below, so stepping continues to the cone's apex. Any other radius falls through
                // to false.
                if (toCircle.Radius <= num) {
                    if (toCircle.Radius <= 0.0) {
                        return true;
                    }
                } else {
                    // A growing circle covers the region once all four corners of the
                    // quadrilateral lie inside it.
                    if (this.Contains(toCircle, region.X1, region.Y1) && this.Contains(toCircle, region.X2, region.Y2) && this.Contains(toCircle, region.X3, region.Y3) && this.Contains(toCircle, region.X4, region.Y4)) {
                        return true;
                    }
                    // Each of these four tests is true when the candidate circle lies wholly past
                    // one bounds edge while the from circle lies wholly on the box's side of it.
                    // Example for the left edge: bounds.Left 0, to at X −20 with radius 5 (right
                    // extent −15), from at X 10 with radius 3 (left extent 7) gives true.
                    if (toCircle.X + toCircle.Radius <= bounds.Left && from.X - num >= bounds.Left) {
                        return true;
                    }
                    if (toCircle.X - toCircle.Radius >= bounds.Right && from.X + num <= bounds.Right) {
                        return true;
                    }
                    if (toCircle.Y + toCircle.Radius <= bounds.Bottom && from.Y - num >= bounds.Bottom) {
                        return true;
                    }
                    if (toCircle.Y - toCircle.Radius >= bounds.Top && from.Y + num <= bounds.Top) {
                        return true;
                    }
                }
            } else {
                // Dot product of (corner − to) and (from − to). A negative value puts that corner
                // beyond 'to', so the axis must extend further. Example: from (0,0), to (10,0),
                // corner (12,5) gives 2·(−10) + 5·0 = −20, so the result is false.
                if ((region.X1 - to.X) * (from.X - to.X) + (region.Y1 - to.Y) * (from.Y - to.Y) < 0.0) {
                    return false;
                }
                if ((region.X2 - to.X) * (from.X - to.X) + (region.Y2 - to.Y) * (from.Y - to.Y) < 0.0) {
                    return false;
                }
                if ((region.X3 - to.X) * (from.X - to.X) + (region.Y3 - to.Y) * (from.Y - to.Y) < 0.0) {
                    return false;
                }
                if ((region.X4 - to.X) * (from.X - to.X) + (region.Y4 - to.Y) * (from.Y - to.Y) < 0.0) {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// If stepping in whole spans carried a circle past zero radius, this moves factor back to
        /// where the radius crosses 0, treating the radius as linear between factor − 1 and factor,
        /// and rebuilds point there. Example: radius 2 at factor 4 and −2 at factor 5 give 5 − (1 −
        /// 2/4) = 4.5 and radius 0. Combine returns a Circle at factor − 1 whenever it does at
        /// factor, so the cast keeps it.
        /// </summary>
        private void ClampRadius(Point from, Point to, ref Point point, ref double factor) {
            if (point is Circle) {
                Circle circle = point as Circle;
                if (circle.Radius < 0.0) {
                    Circle previous = this.Combine(from, to, factor - 1.0) as Circle;
                    factor -= 1.0 - previous.Radius / (previous.Radius - circle.Radius);
                    point = this.Combine(from, to, factor);
                }
            }
        }

        /// <summary>
        /// Linear blend that puts weight on first and 1 − weight on second, so weight 1 returns
        /// first. Two grays or two CMYK colours stay in their own model; any other pair, mixed
        /// pairs included, is blended in RGB. Alpha is blended with the same weight. Example: gray
        /// 0.2 and gray 0.6 at weight 0.75 give 0.3.
        /// </summary>
        private IColor Interpolate(IColor first, IColor second, double weight) {
            // GrayColor and CmykColor are tested as nullable value types, so any other type or
            // null fails these checks.
            GrayColor? firstGray = first as GrayColor?;
            GrayColor? secondGray = second as GrayColor?;
            if (firstGray != null && secondGray != null) {
                return new GrayColor(firstGray.Value.Gray * weight + secondGray.Value.Gray * (1.0 - weight), firstGray.Value.Alpha * weight + secondGray.Value.Alpha * (1.0 - weight));
            }
            CmykColor? firstCmyk = first as CmykColor?;
            CmykColor? secondCmyk = second as CmykColor?;
            if (firstCmyk != null && secondCmyk != null) {
                return new CmykColor(firstCmyk.Value.Cyan * weight + secondCmyk.Value.Cyan * (1.0 - weight), firstCmyk.Value.Magenta * weight + secondCmyk.Value.Magenta * (1.0 - weight), firstCmyk.Value.Yellow * weight + secondCmyk.Value.Yellow * (1.0 - weight), firstCmyk.Value.Black * weight + secondCmyk.Value.Black * (1.0 - weight), firstCmyk.Value.Alpha * weight + secondCmyk.Value.Alpha * (1.0 - weight));
            }
            RgbColor firstRgb = first.ToRgb();
            RgbColor secondRgb = second.ToRgb();
            return new RgbColor(firstRgb.Red * weight + secondRgb.Red * (1.0 - weight), firstRgb.Green * weight + secondRgb.Green * (1.0 - weight), firstRgb.Blue * weight + secondRgb.Blue * (1.0 - weight), firstRgb.Alpha * weight + secondRgb.Alpha * (1.0 - weight));
        }

        /// <summary>
        /// Returns a Pad gradient whose axis spans at least the clip rectangle, with each stop
        /// colour passed through mapper, so every spread kind can be drawn as plain padding. Stop
        /// positions are rescaled from the original axis to the extended one.
        /// </summary>
        public GradientFill ClipTo(Rectangle2 bounds, GradientFill.ColorMapper mapper) {
            // The inverse transform maps the device rectangle into gradient space, where it may
            // come out rotated or skewed. The quadrilateral serves the corner tests in
            // CoversRegion.
            Quadrilateral region = new Quadrilateral(geometry.Transform.Invert().Transform(bounds));
            // From here on, bounds is the axis-aligned box around that quadrilateral in gradient
            // space, which the edge tests use.
            bounds = region.GetBounds();
            // Stop range on the axis. Stops need not cover 0..1, and range is measured in these
            // position units.
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            foreach (GradientFill.GradientStop stop in geometry.Stops) {
                min = Math.Min(min, stop.Position);
                max = Math.Max(max, stop.Position);
            }
            double range = max - min;
            // A positive range extends the axis from the first and last stops; otherwise the
            // branch below uses the axis ends 0 and 1.
            if (range > 0.0) {
                Point first = this.Combine(geometry.Start, geometry.End, min);
                Point last = this.Combine(geometry.Start, geometry.End, max);
                double before = 1.0;
                Point point = first;
                // Steps the new start backward from 'last' in whole multiples of the stop span.
                // before 1 gives 'first' itself and before 2 gives one span beyond it, continuing
                // until CoversRegion holds or before reaches 1000.
                while (!this.CoversRegion(last, point, region, bounds) && before < 1000.0) {
                    before += 1.0;
                    point = this.Combine(last, first, before);
                }
                // A circle axis can pass its apex while stepping; this trims before to a fraction
                // so the start circle's radius is about 0.
                this.ClampRadius(last, first, ref point, ref before);
                double after = 1.0;
                Point point2 = last;
                // Steps the new end forward from 'first' past 'last' in the same way, counted by
                // after.
                while (!this.CoversRegion(first, point2, region, bounds) && after < 1000.0) {
                    after += 1.0;
                    point2 = this.Combine(first, last, after);
                }
                this.ClampRadius(first, last, ref point2, ref after);
                // Length of the new axis in stop-position units. The before spans behind 'last'
                // and the after spans beyond 'first' overlap by the one span between them. A stop
                // at p therefore sits at ((before − 1)·range + p − min) / total. Example: range 1,
                // before 2, after 3 give total 4, and a stop at 0.5 lands at 1.5 / 4 = 0.375.
                double total = (before + after - 1.0) * range;
                ArrayList arrayList = new ArrayList();
                switch (geometry.Kind) {
                    case GradientFill.GradientKind.Reflect: {
                            // Flooring 1 − before starts a period early when before was trimmed to
                            // a fraction. Either way the first stop visited lands at or below 0,
                            // so previous is set before any stop falls inside (0, 1].
                            int period = (int)Math.Floor(1.0 - before);
                            GradientFill.GradientStop previous = null;
                            double previousPosition = 0.0;
                            GradientFill.GradientStop added = null;
                            // Periods run up to after inclusive, which is enough to pass position
                            // 1. Even periods lay out the stops forward and odd periods mirror
                            // them.
                            for (; period <= after; period++) {
                                if (period % 2 == 0) {
                                    for (int i = 0; i < geometry.Stops.Count; i++) {
                                        GradientFill.GradientStop stop = (GradientFill.GradientStop)geometry.Stops[i];
                                        // Position of this stop in period n, rescaled to the new
                                        // axis with the formula above.
                                        double position = ((double)period + before - 1.0) * range + stop.Position - min;
                                        position /= total;
                                        if (position >= 0.0) {
                                            if (position <= 1.0) {
                                                // When the first stop inside the range lies past 0,
                                                // a stop at 0 is inserted first, with the colour
                                                // interpolated between the previous Out and this
                                                // Color at the crossing. Example: previous at −0.1
                                                // and this stop at 0.3 give weight 0.3 / 0.4 = 0.75
                                                // on the previous colour.
                                                if (arrayList.Count == 0 && position > 0.0) {
                                                    added = new GradientFill.GradientStop(0.0, null, Interpolate(mapper(previous.Out), mapper(stop.Color), position / (position - previousPosition)));
                                                    arrayList.Add(added);
                                                }
                                                // A stop landing exactly on the last added one
                                                // merges into it by taking its Out. This happens,
                                                // for example, when the end of one period meets the
                                                // start of the next.
                                                if (added != null && added.Position == position) {
                                                    added.Out = mapper(stop.Out);
                                                } else {
                                                    added = new GradientFill.GradientStop(position, mapper(stop.Color), mapper(stop.Out));
                                                    arrayList.Add(added);
                                                }
                                            } else if (previousPosition < 1.0) {
                                                // The first stop past 1 closes the list with a stop
                                                // at 1, interpolated with weight (position − 1) /
                                                // (position − previousPosition) on the previous
                                                // colour. Example: neighbours at 0.9 and 1.3 give
                                                // 0.75. The break ends the walk for this period.
                                                added = new GradientFill.GradientStop(1.0, Interpolate(mapper(previous.Out), mapper(stop.Color), (position - 1.0) / (position - previousPosition)), null);
                                                arrayList.Add(added);
                                                break;
                                            }
                                        }
                                        previous = stop;
                                        previousPosition = position;
                                    }
                                } else {
                                    // Odd periods walk the stops from last to first, so this copy
                                    // is mirrored.
                                    for (int k = geometry.Stops.Count - 1; k > -1; k--) {
                                        GradientFill.GradientStop stop = (GradientFill.GradientStop)geometry.Stops[k];
                                        // Position is measured from max instead of min, so the
                                        // highest stop comes first. Color and Out swap roles below
                                        // because the walk runs against each stop's direction,
                                        // which makes Out the colour met first.
                                        double position = ((double)period + before - 1.0) * range + max - stop.Position;
                                        position /= total;
                                        if (position >= 0.0) {
                                            if (position <= 1.0) {
                                                if (arrayList.Count == 0 && position > 0.0) {
                                                    added = new GradientFill.GradientStop(0.0, null, Interpolate(mapper(previous.Color), mapper(stop.Out), position / (position - previousPosition)));
                                                    arrayList.Add(added);
                                                }
                                                if (added != null && added.Position == position) {
                                                    added.Out = mapper(stop.Color);
                                                } else {
                                                    added = new GradientFill.GradientStop(position, mapper(stop.Out), mapper(stop.Color));
                                                    arrayList.Add(added);
                                                }
                                            } else if (previousPosition < 1.0) {
                                                added = new GradientFill.GradientStop(1.0, Interpolate(mapper(previous.Color), mapper(stop.Out), (position - 1.0) / (position - previousPosition)), null);
                                                arrayList.Add(added);
                                                break;
                                            }
                                        }
                                        previous = stop;
                                        previousPosition = position;
                                    }
                                }
                            }
                            break;
                        }
                    case GradientFill.GradientKind.Repeat: {
                            // Repeat runs the forward walk of Reflect's even periods in every
                            // period, so each copy goes from min to max.
                            int period = (int)Math.Floor(1.0 - before);
                            GradientFill.GradientStop previous = null;
                            double previousPosition = 0.0;
                            GradientFill.GradientStop added = null;
                            for (; period <= after; period++) {
                                for (int i = 0; i < geometry.Stops.Count; i++) {
                                    GradientFill.GradientStop stop = (GradientFill.GradientStop)geometry.Stops[i];
                                    double position = ((double)period + before - 1.0) * range + stop.Position - min;
                                    position /= total;
                                    if (position >= 0.0) {
                                        if (position <= 1.0) {
                                            if (arrayList.Count == 0 && position > 0.0) {
                                                added = new GradientFill.GradientStop(0.0, null, Interpolate(mapper(previous.Out), mapper(stop.Color), position / (position - previousPosition)));
                                                arrayList.Add(added);
                                            }
                                            if (added != null && added.Position == position) {
                                                added.Out = mapper(stop.Out);
                                            } else {
                                                added = new GradientFill.GradientStop(position, mapper(stop.Color), mapper(stop.Out));
                                                arrayList.Add(added);
                                            }
                                        } else if (previousPosition < 1.0) {
                                            added = new GradientFill.GradientStop(1.0, Interpolate(mapper(previous.Out), mapper(stop.Color), (position - 1.0) / (position - previousPosition)), null);
                                            arrayList.Add(added);
                                            break;
                                        }
                                    }
                                    previous = stop;
                                    previousPosition = position;
                                }
                            }
                            break;
                        }
                    // Pad brackets the rescaled stops with a stop at 0 carrying the first stop's
                    // colour and a stop at 1 carrying the last stop's colour. The stretch gained
                    // before and after the original stops therefore shows the end colours.
                    case GradientFill.GradientKind.Pad: {
                            GradientFill.GradientStop firstStop = (GradientFill.GradientStop)geometry.Stops[0];
                            if (firstStop.Color != null) {
                                arrayList.Add(new GradientFill.GradientStop(0.0, null, mapper(firstStop.Color)));
                            } else {
                                arrayList.Add(new GradientFill.GradientStop(0.0, null, mapper(firstStop.Out)));
                            }
                            IEnumerator enumerator = geometry.Stops.GetEnumerator();
                            while (enumerator.MoveNext()) {
                                GradientFill.GradientStop stop = (GradientFill.GradientStop)enumerator.Current;
                                // Each stop is rescaled, and a missing Color or Out takes the
                                // colour of the other side, so every copied stop has both.
                                arrayList.Add(new GradientFill.GradientStop((stop.Position - min + (before - 1.0) * range) / total, (stop.Color == null) ? mapper(stop.Out) : mapper(stop.Color), (stop.Out == null) ? mapper(stop.Color) : mapper(stop.Out)));
                            }
                            GradientFill.GradientStop lastStop = (GradientFill.GradientStop)geometry.Stops[geometry.Stops.Count - 1];
                            if (lastStop.Out != null) {
                                arrayList.Add(new GradientFill.GradientStop(1.0, mapper(lastStop.Out), null));
                            } else {
                                arrayList.Add(new GradientFill.GradientStop(1.0, mapper(lastStop.Color), null));
                            }
                            break;
                        }
                }
                // The result is always Pad, on the extended axis from point to point2, with the
                // original transform.
                GradientFill.GradientGeometry clipped = new GradientFill.GradientGeometry(point, point2, GradientFill.GradientKind.Pad, arrayList, geometry.Transform);
                return new GradientFill(clipped, alpha);
            } else {
                // With no positive range, meaning a single stop or all stops at one position, the
                // extension is measured in spans of the whole axis 0..1 instead. The kind is not
                // consulted, and the stops are padded as in the Pad case.
                Point point = this.Combine(geometry.Start, geometry.End, 0.0);
                Point point3 = this.Combine(geometry.Start, geometry.End, 1.0);
                double before = 1.0;
                Point point2 = point;
                while (!this.CoversRegion(point3, point2, region, bounds) && before < 1000.0) {
                    before += 1.0;
                    point2 = this.Combine(point3, point, before);
                }
                this.ClampRadius(point3, point, ref point2, ref before);
                double after = 1.0;
                Point point4 = point3;
                while (!this.CoversRegion(point, point4, region, bounds) && after < 1000.0) {
                    after += 1.0;
                    point4 = this.Combine(point, point3, after);
                }
                this.ClampRadius(point, point3, ref point4, ref after);
                // Axis length in whole-axis units; a stop at p maps to (p + before − 1) / total.
                double total = before + after - 1.0;
                ArrayList arrayList = new ArrayList();
                GradientFill.GradientStop firstStop = (GradientFill.GradientStop)geometry.Stops[0];
                if (firstStop.Color != null) {
                    arrayList.Add(new GradientFill.GradientStop(0.0, null, mapper(firstStop.Color)));
                } else {
                    arrayList.Add(new GradientFill.GradientStop(0.0, null, mapper(firstStop.Out)));
                }
                foreach (GradientFill.GradientStop stop in geometry.Stops) {
                    arrayList.Add(new GradientFill.GradientStop((stop.Position + (before - 1.0) * 1.0) / total, (stop.Color == null) ? mapper(stop.Out) : mapper(stop.Color), (stop.Out == null) ? mapper(stop.Color) : mapper(stop.Out)));
                }
                GradientFill.GradientStop lastStop = (GradientFill.GradientStop)geometry.Stops[geometry.Stops.Count - 1];
                if (lastStop.Out != null) {
                    arrayList.Add(new GradientFill.GradientStop(1.0, mapper(lastStop.Out), null));
                } else {
                    arrayList.Add(new GradientFill.GradientStop(1.0, mapper(lastStop.Color), null));
                }
                GradientFill.GradientGeometry clipped = new GradientFill.GradientGeometry(point2, point4, GradientFill.GradientKind.Pad, arrayList, geometry.Transform);
                return new GradientFill(clipped, alpha);
            }
        }

        /// <summary>
        /// Extends the axis the same way as the other overload, but returns a Pad geometry whose
        /// stops are only normalized to 0..1, and moves the spread into blend. Positions are places
        /// along the extended axis, and Factors are the normalized stop positions reached there,
        /// which GDI+ uses as the share of the end colour.
        /// </summary>
        public GradientFill ClipTo(Rectangle2 bounds, GradientFill.ColorMapper mapper, out Blend blend) {
            ArrayList positions = new ArrayList();
            ArrayList factors = new ArrayList();
            // Region and bounds are prepared as in the other overload.
            Quadrilateral region = new Quadrilateral(geometry.Transform.Invert().Transform(bounds));
            bounds = region.GetBounds();
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            foreach (GradientFill.GradientStop stop in geometry.Stops) {
                min = Math.Min(min, stop.Position);
                max = Math.Max(max, stop.Position);
            }
            GradientFill.GradientGeometry clipped;
            {
                double range = max - min;
                if (range > 0.0) {
                    Point point = this.Combine(geometry.Start, geometry.End, min);
                    Point last = this.Combine(geometry.Start, geometry.End, max);
                    double before = 1.0;
                    Point point2 = point;
                    while (!this.CoversRegion(last, point2, region, bounds) && before < 1000.0) {
                        before += 1.0;
                        point2 = this.Combine(last, point, before);
                    }
                    this.ClampRadius(last, point, ref point2, ref before);
                    double after = 1.0;
                    Point point3 = last;
                    while (!this.CoversRegion(point, point3, region, bounds) && after < 1000.0) {
                        after += 1.0;
                        point3 = this.Combine(point, last, after);
                    }
                    this.ClampRadius(point, last, ref point3, ref after);
                    // Rescales stops so that min maps to 0 and max to 1, with colours mapped.
                    // These become the returned geometry's stops, and the Blend factors refer to
                    // the same scale.
                    ArrayList normalized = new ArrayList();
                    foreach (GradientFill.GradientStop stop in geometry.Stops) {
                        normalized.Add(new GradientFill.GradientStop((stop.Position - min) / range, mapper(stop.Color), mapper(stop.Out)));
                    }
                    // After normalization the stop range is 0..1, so the formulas below run with
                    // min 0, max 1 and range 1.
                    min = 0.0;
                    max = 1.0;
                    range = 1.0;
                    // Axis length in normalized spans, before + after − 1.
                    double total = (before + after - 1.0) * range;
                    GradientFill.GradientKind kind = this.geometry.Kind;
                    if (kind != GradientFill.GradientKind.Reflect) {
                        if (kind != GradientFill.GradientKind.Repeat) {
                            if (kind == GradientFill.GradientKind.Pad) {
                                // Pad entries: factor 0 at the axis start, then each stop at its
                                // rescaled place with its normalized position as factor, then
                                // factor 1 at the end.
                                positions.Add(0f);
                                factors.Add(0f);
                                foreach (GradientFill.GradientStop stop in normalized) {
                                    positions.Add((float)((stop.Position - min + (before - 1.0) * range) / total));
                                    factors.Add((float)stop.Position);
                                }
                                positions.Add(1f);
                                factors.Add(1f);
                            }
                        } else {
                            // Runs the Repeat walk of the other overload, but each entry records a
                            // factor instead of a colour.
                            int period = (int)Math.Floor(1.0 - before);
                            GradientFill.GradientStop previous = null;
                            double previousPosition = 0.0;
                            for (; period <= after; period++) {
                                for (int i = 0; i < normalized.Count; i++) {
                                    GradientFill.GradientStop stop = (GradientFill.GradientStop)normalized[i];
                                    double position = ((double)period + before - 1.0) * range + stop.Position - min;
                                    position /= total;
                                    if (position >= 0.0) {
                                        if (position <= 1.0) {
                                            if (factors.Count == 0 && position > 0.0) {
                                                positions.Add(0f);
                                                // Factor at position 0, interpolated linearly
                                                // between the previous and current normalized
                                                // positions with the same crossing weight the colour
                                                // walk uses.
                                                factors.Add((float)(previous.Position * (position / (position - previousPosition)) + stop.Position * (1.0 - position / (position - previousPosition))));
                                            }
                                            positions.Add((float)position);
                                            factors.Add((float)stop.Position);
                                        } else if (previousPosition < 1.0) {
                                            positions.Add(1f);
                                            // Closing factor at position 1, weighted (position −
                                            // 1) / (position − previousPosition) toward the
                                            // previous stop.
                                            factors.Add((float)(previous.Position * (position - 1.0) / (position - previousPosition) + stop.Position * (1.0 - (position - 1.0) / (position - previousPosition))));
                                            break;
                                        }
                                    }
                                    previous = stop;
                                    previousPosition = position;
                                }
                            }
                        }
                    } else {
                        // Reflect walk: even periods run forward and odd periods backward, so the
                        // factors rise from 0 to 1 and then fall again.
                        int period = (int)Math.Floor(1.0 - before);
                        GradientFill.GradientStop previous = null;
                        double previousPosition = 0.0;
                        for (; period <= after; period++) {
                            if (period % 2 == 0) {
                                for (int j = 0; j < normalized.Count; j++) {
                                    GradientFill.GradientStop stop = (GradientFill.GradientStop)normalized[j];
                                    double position = ((double)period + before - 1.0) * range + stop.Position - min;
                                    position /= total;
                                    if (position >= 0.0) {
                                        if (position <= 1.0) {
                                            if (factors.Count == 0 && position > 0.0) {
                                                positions.Add(0f);
                                                factors.Add((float)(previous.Position * (position / (position - previousPosition)) + stop.Position * (1.0 - position / (position - previousPosition))));
                                            }
                                            positions.Add((float)position);
                                            factors.Add((float)stop.Position);
                                        } else if (previousPosition < 1.0) {
                                            positions.Add(1f);
                                            factors.Add((float)(previous.Position * (position - 1.0) / (position - previousPosition) + stop.Position * (1.0 - (position - 1.0) / (position - previousPosition))));
                                            break;
                                        }
                                    }
                                    previous = stop;
                                    previousPosition = position;
                                }
                            } else {
                                for (int k = normalized.Count - 1; k > -1; k--) {
                                    GradientFill.GradientStop stop = (GradientFill.GradientStop)normalized[k];
                                    // Mirrored position measured from max. The factor stays the
                                    // stop's own normalized position, so factors descend across
                                    // this period.
                                    double position = ((double)period + before - 1.0) * range + max - stop.Position;
                                    position /= total;
                                    if (position >= 0.0) {
                                        if (position <= 1.0) {
                                            if (factors.Count == 0 && position > 0.0) {
                                                positions.Add(0f);
                                                factors.Add((float)(previous.Position * (position / (position - previousPosition)) + stop.Position * (1.0 - position / (position - previousPosition))));
                                            }
                                            positions.Add((float)position);
                                            factors.Add((float)stop.Position);
                                        } else if (previousPosition < 1.0) {
                                            positions.Add(1f);
                                            factors.Add((float)(previous.Position * (position - 1.0) / (position - previousPosition) + stop.Position * (1.0 - (position - 1.0) / (position - previousPosition))));
                                            break;
                                        }
                                    }
                                    previous = stop;
                                    previousPosition = position;
                                }
                            }
                        }
                    }
                    // The geometry keeps the normalized stops as Pad from point2 to point3, and
                    // the repetition is carried by the Blend.
                    clipped = new GradientFill.GradientGeometry(point2, point3, GradientFill.GradientKind.Pad, normalized, this.geometry.Transform);
                } else {
                    // With no positive range, the axis is extended in whole-axis spans, as in the
                    // other overload.
                    Point point = this.Combine(geometry.Start, geometry.End, 0.0);
                    Point point4 = this.Combine(geometry.Start, geometry.End, 1.0);
                    double before = 1.0;
                    Point point5 = point;
                    while (!this.CoversRegion(point4, point5, region, bounds) && before < 1000.0) {
                        before += 1.0;
                        point5 = this.Combine(point4, point, before);
                    }
                    this.ClampRadius(point4, point, ref point5, ref before);
                    double after = 1.0;
                    Point point6 = point4;
                    while (!this.CoversRegion(point, point6, region, bounds) && after < 1000.0) {
                        after += 1.0;
                        point6 = this.Combine(point, point4, after);
                    }
                    this.ClampRadius(point, point4, ref point6, ref after);
                    double total = before + after - 1.0;
                    ArrayList arrayList4 = new ArrayList();
                    GradientFill.GradientStop firstStop = (GradientFill.GradientStop)this.geometry.Stops[0];
                    if (firstStop.Color != null) {
                        arrayList4.Add(new GradientFill.GradientStop(0.0, null, mapper(firstStop.Color)));
                    } else {
                        arrayList4.Add(new GradientFill.GradientStop(0.0, null, mapper(firstStop.Out)));
                    }
                    // Four entries: factor 0 from the start up to the stop's rescaled place (min +
                    // before − 1) / total, then factor 1 from 0.0005 beyond that place to the end.
                    // This gives a near-hard edge between the first and last colours.
                    positions.Add(0f);
                    factors.Add(0f);
                    positions.Add((float)((min + (before - 1.0) * 1.0) / total));
                    factors.Add(0f);
                    positions.Add((float)((min + (before - 1.0) * 1.0) / total) + 0.0005f);
                    factors.Add(1f);
                    GradientFill.GradientStop lastStop = (GradientFill.GradientStop)this.geometry.Stops[this.geometry.Stops.Count - 1];
                    if (lastStop.Out != null) {
                        arrayList4.Add(new GradientFill.GradientStop(1.0, mapper(lastStop.Out), null));
                    } else {
                        arrayList4.Add(new GradientFill.GradientStop(1.0, mapper(lastStop.Color), null));
                    }
                    positions.Add(1f);
                    factors.Add(1f);
                    clipped = new GradientFill.GradientGeometry(point5, point6, GradientFill.GradientKind.Pad, arrayList4, this.geometry.Transform);
                }
            }
            float lastValue = -1f;
            // Forces positions to rise by at least 0.0001, adding 0.0001 to the factor of each
            // nudged entry. Because lastValue starts at −1, the first entry stays where it is.
            // Example: positions 0, 0, 0.5 become 0, 0.0001, 0.5.
            for (int i = 0; i < positions.Count; i++) {
                float value = (float)positions[i];
                if (value < lastValue + 0.0001) {
                    value = lastValue + 0.0001f;
                    positions[i] = value;
                    factors[i] = (float)factors[i] + 0.0001f;
                }
                lastValue = value;
            }
            // GDI+ takes a Blend only when its last position is exactly 1, so entries the pass above
            // pushed past 1 (stops at 0 and 1 repeat the pad entries) move back below it instead,
            // again 0.0001 apart.
            float upper = 1f;
            for (int i = positions.Count - 1; i >= 0 && (float)positions[i] > upper; i--) {
                positions[i] = upper;
                factors[i] = Math.Min((float)factors[i], 1f);
                upper -= 0.0001f;
            }
            // The Blend arrays are sized to the entry count and filled in order from the boxed
            // floats.
            blend = new Blend(factors.Count);
            positions.CopyTo(blend.Positions);
            factors.CopyTo(blend.Factors);
            return new GradientFill(clipped, alpha);
        }
    }
}

/*
 * Describes a gradient fill as a colour space with no components. It holds a start and end point,
 * a spread mode, an optional transform and colour stops kept in a SortedList keyed by offset, so
 * the stops always read in ascending offset order. The constructors fill the stops and AddStop
 * extends them. GetNormalizedStops gives renderers a merged copy in which near-equal offsets
 * collapse into one stop and the last stop sits at 1. Colour operations that make no sense for a
 * gradient throw NotSupportedException, and equality is by reference.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Drawing.Colors
{
    public class GradientBrush : ColorSpace
    {
        private readonly GradientPoint endPoint;
        private readonly ColorGradient.WrapMode2 spread;
        /// <summary>
        /// Keyed by exact offset, so SortedList.Add throws ArgumentException when a stop with the
        /// same offset is already present.
        /// </summary>
        private readonly SortedList<double, ColorStop> stops;
        private GradientPoint startPoint;
        private Matrix2 transform;

        /// <summary>
        /// Builds a two-stop gradient: the stop at 0 has no incoming colour and leaves with
        /// startColor, and the stop at 1 arrives with endColor and has no outgoing colour. A null
        /// transform becomes a new Matrix2.
        /// </summary>
        public GradientBrush(GradientPoint startPoint, ColorValue startColor, GradientPoint endPoint, ColorValue endColor, ColorGradient.WrapMode2 spread, Matrix2 transform) : base(new double[0])
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.transform = transform ?? new Matrix2();
            this.spread = spread;
            stops = new SortedList<double, ColorStop>();
            AddStop(0d, null, startColor);
            AddStop(1d, endColor, null);
        }

        /// <summary>
        /// Copies the given stops by offset, and when two share an offset the later one replaces
        /// the earlier. Unlike the other constructor, transform is stored as given, even when it is
        /// null.
        /// </summary>
        public GradientBrush(GradientPoint startPoint, GradientPoint endPoint, ColorGradient.WrapMode2 spread, IEnumerable<ColorStop> stops, Matrix2 transform) : base(new double[0])
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.spread = spread;
            this.stops = new SortedList<double, ColorStop>();
            if (stops != null)
            {
                foreach (ColorStop stop in stops)
                {
                    this.stops[stop.Offset] = stop;
                }
            }
            this.transform = transform;
        }

        public Matrix2 Transform
        {
            get { return transform; }
            set { transform = value; }
        }

        public ColorGradient.WrapMode2 Spread
        {
            get { return spread; }
        }

        /// <summary>
        /// SortedList.Values is a read-only live view in ascending offset order, so new stops must
        /// go through AddStop.
        /// </summary>
        public IList<ColorStop> Stops
        {
            get { return stops.Values; }
        }

        public GradientPoint StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public GradientPoint EndPoint
        {
            get { return endPoint; }
        }

        public bool IsRadial
        {
            get { return StartPoint.IsRadial || EndPoint.IsRadial; }
        }

        public override NamedColor Type
        {
            get { return NamedColor.Gradient; }
        }

        public override bool IsAdditive
        {
            get { throw new NotSupportedException("IsAdditive"); }
        }

        public override int ComponentCount
        {
            get { return 0; }
        }

        public override ColorValue Darken(ColorValue color)
        {
            throw new NotSupportedException();
        }

        public override ColorValue Lighten(ColorValue color)
        {
            throw new NotSupportedException();
        }

        public void AddStop(double offset, ColorValue startColor, ColorValue endColor)
        {
            ColorStop stop = new ColorStop(offset, startColor, endColor);
            stops.Add(stop.Offset, stop);
        }

        public void AddStop(double offset, ColorValue color)
        {
            ColorStop stop = new ColorStop(offset, color, color);
            stops.Add(stop.Offset, stop);
        }

        /// <summary>
        /// Works on copies, so the stored stops are never changed. A stop whose offset lies within
        /// 0.0001 of the current group's first stop merges into it, keeping that first stop's start
        /// colour and the last merged stop's end colour. The final stop's offset is then forced to
        /// 1. Example: offsets 0, 0.5, 0.50005 and 0.8 give 0, 0.5 and 1. No stops give an empty
        /// list.
        /// </summary>
        public IList<ColorStop> GetNormalizedStops()
        {
            List<ColorStop> result = new List<ColorStop>();
            ColorStop current = null;
            foreach (ColorStop stop in stops.Values)
            {
                if (current == null)
                {
                    current = new ColorStop(stop.Offset, stop.StartColor, stop.EndColor);
                }
                else if (Math.Abs(current.Offset - stop.Offset) < 0.0001)
                {
                    current.EndColor = stop.EndColor;
                }
                else
                {
                    result.Add(current);
                    current = new ColorStop(stop.Offset, stop.StartColor, stop.EndColor);
                }
            }
            if (current != null)
            {
                current.Offset = 1d;
                result.Add(current);
            }
            return result;
        }

        /// <summary>
        /// Uses the stop list's own hash, so two brushes with identical stops usually hash
        /// differently, which agrees with the reference equality below.
        /// </summary>
        public override int GetHashCode()
        {
            return spread.GetHashCode() + stops.GetHashCode();
        }

        public override bool Equals(ColorSpace other)
        {
            return ReferenceEquals(this, other);
        }
    }
}

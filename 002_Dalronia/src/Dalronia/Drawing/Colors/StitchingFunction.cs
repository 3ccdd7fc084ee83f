/*
 * Describes a gradient as color stops keyed and sorted by position, together with lower and upper
 * bound colors, a shading kind and a transform. Stops come from the constructors, AddStop or
 * AddUniformStop. MergeStops turns them into a list in which stops at nearly the same position are
 * joined. Equality is by identity, and the hash comes from the shading kind and the stop list
 * object.
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Drawing.Colors
{
    internal class StitchingFunction : ColorSpace2
    {
        private readonly ColorTriple upperBound;
        private readonly ColorValue2.ShadingKind function;
        private readonly SortedList<double, ColorStop> stops;
        private ColorTriple lowerBound;
        private AffineMatrix transform;

        /// <summary>
        /// Creates two stops. Position 0 has no arriving color and startColor leaving; position 1
        /// has endColor arriving and nothing leaving. A null transform becomes a new AffineMatrix.
        /// </summary>
        public StitchingFunction(ColorTriple lowerBound, ColorValue startColor, ColorTriple upperBound, ColorValue endColor, ColorValue2.ShadingKind function, AffineMatrix transform)
            : base(new double[0])
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
            this.transform = transform ?? new AffineMatrix();
            this.function = function;
            stops = new SortedList<double, ColorStop>();
            AddStop(0, null, startColor);
            AddStop(1, endColor, null);
        }

        /// <summary>
        /// Stops are stored through the indexer, so a later stop at the same position replaces an
        /// earlier one. Unlike the other constructor, this one stores the transform as given, even
        /// when it is null.
        /// </summary>
        public StitchingFunction(ColorTriple lowerBound, ColorTriple upperBound, ColorValue2.ShadingKind function, IEnumerable<ColorStop> stops, AffineMatrix transform)
            : base(new double[0])
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
            this.function = function;
            this.stops = new SortedList<double, ColorStop>();
            if (stops != null)
            {
                foreach (var stop in stops)
                {
                    this.stops[stop.Position] = stop;
                }
            }
            this.transform = transform;
        }

        public AffineMatrix Transform
        {
            get { return transform; }
            set { transform = value; }
        }

        public ColorValue2.ShadingKind Function
        {
            get { return function; }
        }

        public IList<ColorStop> Stops
        {
            get { return stops.Values; }
        }

        public ColorTriple LowerBound
        {
            get { return lowerBound; }
            set { lowerBound = value; }
        }

        public ColorTriple UpperBound
        {
            get { return upperBound; }
        }

        public bool HasSeparation
        {
            get { return LowerBound.HasSeparation || UpperBound.HasSeparation; }
        }

        public override ColorSpace3 Type
        {
            get { return ColorSpace3.Indexed; }
        }

        public override bool IsAdditive
        {
            get { throw new NotImplementedException("IsAdditive"); }
        }

        public override int ComponentCount
        {
            get { return 0; }
        }

        public override ColorValue Darken(ColorValue color)
        {
            throw new NotImplementedException();
        }

        public override ColorValue Lighten(ColorValue color)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// SortedList.Add throws ArgumentException when a stop already exists at exactly this
        /// position.
        /// </summary>
        public void AddStop(double position, ColorValue startColor, ColorValue endColor)
        {
            ColorStop stop = new ColorStop(position, startColor, endColor);
            stops.Add(stop.Position, stop);
        }

        public void AddUniformStop(double position, ColorValue color)
        {
            ColorStop stop = new ColorStop(position, color, color);
            stops.Add(stop.Position, stop);
        }

        /// <summary>
        /// Walks the stops in position order and starts a new group at each stop more than 0.0001
        /// from the group's first stop. A group keeps its first stop's arriving color and takes the
        /// leaving color of its last stop. For stops at 0, 0.5, 0.50005 and 1, the 0.5 group leaves
        /// with the 0.50005 color. The final group's position is set to 1, and having no stops
        /// gives an empty list.
        /// </summary>
        public IList<ColorStop> MergeStops()
        {
            List<ColorStop> result = new List<ColorStop>();
            ColorStop current = null;
            foreach (ColorStop stop in stops.Values)
            {
                if (current == null)
                    current = new ColorStop(stop.Position, stop.StartColor, stop.Out);
                else if (Math.Abs(current.Position - stop.Position) < 0.0001)
                    current.Out = stop.Out;
                else
                {
                    result.Add(current);
                    current = new ColorStop(stop.Position, stop.StartColor, stop.Out);
                }
            }
            if (current != null)
            {
                current.Position = 1;
                result.Add(current);
            }
            return result;
        }
        
        public override int GetHashCode()
        {
            return ((object)function).GetHashCode() + stops.GetHashCode();
        }

        public override bool Equals(ColorSpace2 other)
        {
            return ReferenceEquals(this, other);
        }
    }
}

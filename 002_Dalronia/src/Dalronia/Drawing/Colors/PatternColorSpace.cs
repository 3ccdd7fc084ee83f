/*
 * Describes a color space that paints with a recorded canvas, its bounds, a tiling mode and a
 * transform. It carries no color components, so ComponentCount is 0. Equality compares the canvas
 * by identity.
 */
using System;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Drawing.Colors
{
    internal class PatternColorSpace : ColorSpace2
    {
        private readonly StateTrackingCanvas pattern;
        private readonly Bounds matrix;
        private readonly PatternTiling tiling;
        private readonly AffineMatrix transform;

        public PatternColorSpace(StateTrackingCanvas pattern, Bounds matrix, PatternTiling tiling, AffineMatrix transform)
            : base(new double[0])
        {
            this.pattern = pattern;
            this.transform = transform;
            this.matrix = matrix;
            this.tiling = tiling;
        }

        public StateTrackingCanvas Pattern
        {
            get { return pattern; }
        }

        public Bounds Matrix
        {
            get { return matrix; }
        }

        public PatternTiling Tiling
        {
            get { return tiling; }
        }

        public override int ComponentCount
        {
            get { return 0; }
        }

        public override ColorSpace3 Type
        {
            get { return ColorSpace3.Pattern; }
        }

        public override bool IsAdditive
        {
            get { throw new NotImplementedException(); }
        }

        public override ColorValue Darken(ColorValue color)
        {
            throw new NotImplementedException();
        }

        public override ColorValue Lighten(ColorValue color)
        {
            throw new NotImplementedException();
        }

        public AffineMatrix Transform
        {
            get { return transform; }
        }

        /// <summary>
        /// Two instances are equal when they use the same canvas object and their bounds and tiling
        /// match. The transform is not compared, and GetHashCode also leaves it out.
        /// </summary>
        public override bool Equals(ColorSpace2 other)
        {
            var space = other as PatternColorSpace;
            return space != null && (ReferenceEquals(pattern, space.pattern) && matrix.Equals(space.matrix) && tiling == space.tiling);
        }

        public override int GetHashCode()
        {
            // Mixes the three compared values with the multiplier 359, so equal instances get the
            // same hash.
            return ((pattern.GetHashCode() * 359) + matrix.GetHashCode()) * 359 + (int)tiling;
        }

        /// <summary>
        /// Tiling mode stored with the pattern; its integer value feeds into the hash.
        /// </summary>
        public enum PatternTiling
        {
            Tile,
            TileX,
            TileY,
            TileXY
        }
    }
}

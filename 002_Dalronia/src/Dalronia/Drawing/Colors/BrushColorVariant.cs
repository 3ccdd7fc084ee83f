/*
 * Two color spaces that do no color arithmetic. ColorBlendWrapper is a single-component space that
 * carries a name, an alternate color space and a tint transform object. TileBrushColor has no
 * components and stands for filling with a tiled graphics context, its bounds, a tile mode and a
 * matrix. Both throw NotSupportedException from Darken and Lighten, and each defines equality from
 * its stored fields so that equal spaces hash alike.
 */
using System;
using Dalronia.Publisher.Rendering;
using BoundingBox = Dalronia.BoundingBox;

namespace Dalronia.Drawing.Colors
{
    public class ColorBlendWrapper : ColorSpace
    {
        private readonly string name;
        private readonly ColorSpace alternateSpace;
        private readonly object tintTransform;

        /// <summary>
        /// The base receives the single range 0 to 1 for the one component. The three arguments are
        /// stored as given, and Equals and GetHashCode later call methods on each of them.
        /// </summary>
        public ColorBlendWrapper(string name, ColorSpace alternateSpace, object tintTransform) :
            base(new[] { 0d, 1d })
        {
            this.name = name;
            this.alternateSpace = alternateSpace;
            this.tintTransform = tintTransform;
        }

        public override NamedColor Type
        {
            get { return NamedColor.ColorBlendWrapper; }
        }

        public override int ComponentCount
        {
            get { return 1; }
        }

        public override bool IsAdditive
        {
            get { return false; }
        }

        public override ColorValue Darken(ColorValue value)
        {
            throw new NotSupportedException();
        }

        public override ColorValue Lighten(ColorValue value)
        {
            throw new NotSupportedException();
        }

        public override bool Equals(ColorSpace other)
        {
            ColorBlendWrapper otherBlend = other as ColorBlendWrapper;
            if (ReferenceEquals(otherBlend, null)) return false;
            if (ReferenceEquals(otherBlend, this)) return true;
            // Two distinct wrappers are equal only when the name, alternate space and tint
            // transform are each equal by their own Equals. GetHashCode XORs the same three
            // hashes, so equal wrappers hash alike.
            return name.Equals(otherBlend.name) && alternateSpace.Equals(otherBlend.alternateSpace) && tintTransform.Equals(otherBlend.tintTransform);
        }

        public override int GetHashCode()
        {
            return name.GetHashCode() ^ alternateSpace.GetHashCode() ^ tintTransform.GetHashCode();
        }
    }

    public class TileBrushColor : ColorSpace
    {
        private readonly GraphicsContext visual;
        private readonly BoundingBox bounds;
        private readonly TileMode mode;

        private readonly Matrix2 transform;
        /// <summary>
        /// The base gets an empty range array, which matches a ComponentCount of zero. This space
        /// carries no component values, only the graphics context, bounds, mode and transform.
        /// </summary>
        public TileBrushColor(GraphicsContext visual, BoundingBox bounds, TileMode mode, Matrix2 transform) :
            base(new double[]{})
        {
            this.visual = visual;
            this.transform = transform;
            this.bounds = bounds;
            this.mode = mode;
        }

        public GraphicsContext Resource 
        {
            get { return visual; }
        }

        public BoundingBox Bounds
        {
            get { return bounds; }
        }

        public TileMode Mode
        {
            get { return mode; }
        }

        public override int ComponentCount
        {
            get { return 0; }
        }

        public override NamedColor Type
        {
            get { return NamedColor.Tiling; }
        }

        public override bool IsAdditive
        {
            get { throw new NotSupportedException(); }
        }

        public override ColorValue Darken(ColorValue value)
        {
            throw new NotSupportedException();
        }

        public override ColorValue Lighten(ColorValue value)
        {
            throw new NotSupportedException();
        }

        public Matrix2 Transform
        {
            get { return transform; }
        }

        public override bool Equals(ColorSpace other)
        {
            // Any non-TileBrushColor argument, including null, yields false through the failed
            // cast.
            TileBrushColor otherTile = other as TileBrushColor;
            // The visual is compared by reference and the transform by value.
            return otherTile != null && (ReferenceEquals(visual, otherTile.visual) && bounds.Equals(otherTile.bounds) && mode == otherTile.mode && object.Equals(transform, otherTile.transform));
        }

        public override int GetHashCode()
        {
            // The transform is left out of the hash. Equal objects still hash alike, because
            // equality also needs the same visual, bounds and mode. Example: visual hash 2, bounds
            // hash 3 and mode TileY (2) give (2*359+3)*359+2 = 258841.
            return (visual.GetHashCode() * 359 + bounds.GetHashCode()) * 359 + (int)mode;
        }

        /// <summary>
        /// The member order fixes the integer values 0 to 3, which GetHashCode adds directly.
        /// </summary>
        public enum TileMode
        {
            Tile, TileX, TileY, TileXY
        }
    }
}

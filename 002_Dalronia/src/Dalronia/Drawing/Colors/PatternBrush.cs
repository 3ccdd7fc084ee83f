/*
 * Describes a pattern paint that has no color components. It records the owning Form2, a
 * BoundingBox key, a tiling mode and an affine transform, all fixed at construction and exposed
 * read-only.
 */
using Dalronia.Publisher.Documents;
using AffineTransform = Dalronia.Drawing.Matrix2;
using BoundingBox = Dalronia.BoundingBox;

namespace Dalronia.Drawing.Colors
{
	internal class PatternBrush : ColorSource
	{
		public enum TileMode
		{
			Tile,
			TileX,
			TileY,
			TileXY
		}

		private readonly Form2 owner;

		private readonly BoundingBox resourceKey;

		private readonly TileMode tiling;

		private readonly AffineTransform transform;

		public Form2 Owner
		{
			get
			{
				return owner;
			}
		}

		public BoundingBox ResourceKey
		{
			get
			{
				return resourceKey;
			}
		}

		public TileMode Tiling
		{
			get
			{
				return tiling;
			}
		}

		public override int ComponentCount
		{
			get
			{
				return 0;
			}
		}

		public override ColorSpaceType Type
		{
			get
			{
				return ColorSpaceType.Pattern;
			}
		}

		public AffineTransform Transform
		{
			get
			{
				return transform;
			}
		}

		public PatternBrush(Form2 owner, BoundingBox resourceKey, TileMode tiling, AffineTransform transform)
			: base(new double[0])
		{
			this.owner = owner;
			this.transform = transform;
			this.resourceKey = resourceKey;
			this.tiling = tiling;
		}

		public override bool Equals(ColorSource other)
		{
			PatternBrush n = other as PatternBrush;
			// The owner must be the same instance, while the key and tiling are compared by value.
			// The transform is not compared, so brushes that differ only in transform are equal
			// and hash alike.
			return n != null && object.ReferenceEquals(owner, n.owner) && resourceKey.Equals(n.resourceKey) && tiling == n.tiling;
		}

		public override int GetHashCode()
		{
			// Mixes the owner hash, the key hash and the tiling ordinal with multiplier 359, using
			// the same three fields that Equals checks.
			return (owner.GetHashCode() * 359 + resourceKey.GetHashCode()) * 359 + (int)tiling;
		}
	}
}

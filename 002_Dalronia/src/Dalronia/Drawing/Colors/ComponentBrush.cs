/*
 * Wraps another color source with a flat array of values. Its component count is the values length
 * divided by the base source's component count. The base array is allocated at twice the values
 * length, and two instances are equal when they have equal base sources and equal values.
 */
namespace Dalronia.Drawing.Colors
{
	internal class ComponentBrush : ColorSource
	{
		private readonly ColorSource baseSource;

		private readonly double[] values;

		public override ColorSpaceType Type
		{
			get
			{
				return ColorSpaceType.n23DA;
			}
		}

		public override int ComponentCount
		{
			get
			{
				// Integer division drops the remainder: 6 values over a 3-component base give 2,
				// and 7 values still give 2.
				return values.Length / baseSource.ComponentCount;
			}
		}

		public override bool HasAlpha
		{
			get
			{
				return false;
			}
		}

		public ComponentBrush(double[] values, ColorSource baseSource)
			: base(new double[values.Length * 2])
		{
			this.values = values;
			this.baseSource = baseSource;
			// Fills the inherited n0EF2 array in pairs, writing 0.0 and then 1.0 into each pair.
			for (int i = 0; i < n0EF2.Length; i += 2)
			{
				n0EF2[i] = 0.0;
				n0EF2[i + 1] = 1.0;
			}
		}

		public override bool Equals(ColorSource other)
		{
			ComponentBrush n = other as ComponentBrush;
			if (object.ReferenceEquals(n, null))
			{
				return false;
			}
			if (object.ReferenceEquals(n, this))
			{
				return true;
			}
			return Utils.Equals(baseSource, n.baseSource) && Utils.Equals(values, n.values);
		}

		public override int GetHashCode()
		{
			return baseSource.GetHashCode() ^ Utils.GetHashCode(values);
		}
	}
}

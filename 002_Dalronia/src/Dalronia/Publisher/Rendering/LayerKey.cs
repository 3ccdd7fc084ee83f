using System;

namespace Dalronia.Publisher.Rendering
{
    /// <summary>
    /// The stacking key of a drawing layer: its z-index values from the outermost layer inward
    /// (ComposeLayer nests one value deeper). Layers sort by these values in turn, a missing value
    /// counting as 0, so a negative z-index comes before the enclosing layer's own content and a
    /// positive one after it; keys that differ only by trailing zeros are the same layer.
    /// </summary>
    public sealed class LayerKey : IComparable<LayerKey>
    {
        private readonly double[] values;

        private LayerKey(double[] values)
        {
            this.values = values;
        }

        /// <summary>
        /// The key of a layer with one z-index (the same as Create(value)).
        /// </summary>
        public LayerKey(double value)
            : this(new double[] { value })
        {
        }

        /// <summary>
        /// The key of the page's own content.
        /// </summary>
        public static readonly LayerKey Empty = new LayerKey(new double[0]);

        public static LayerKey Create(double value)
        {
            return new LayerKey(new double[] { value });
        }

        /// <summary>
        /// The key of a layer nested in another: the outer values followed by the inner ones.
        /// </summary>
        public static LayerKey Create(LayerKey outer, LayerKey inner)
        {
            if (ReferenceEquals(outer, null)) throw new ArgumentNullException("outer");
            if (ReferenceEquals(inner, null)) throw new ArgumentNullException("inner");
            double[] result = new double[outer.values.Length + inner.values.Length];
            outer.values.CopyTo(result, 0);
            inner.values.CopyTo(result, outer.values.Length);
            return new LayerKey(result);
        }

        public int CompareTo(LayerKey other)
        {
            if (ReferenceEquals(other, null)) return 1;
            int count = Math.Max(values.Length, other.values.Length);
            for (int i = 0; i < count; i++)
            {
                double a = i < values.Length ? values[i] : 0d;
                double b = i < other.values.Length ? other.values[i] : 0d;
                int result = a.CompareTo(b);
                if (result != 0) return result;
            }
            return 0;
        }
    }
}

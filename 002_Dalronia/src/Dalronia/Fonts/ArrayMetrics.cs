/*
 * Font metrics whose baseline offsets can come from a caller-supplied integer array in font units
 * instead of the base-class defaults. Load fills the primary table from the array before calling
 * base Load, which then keeps those entries because Alphabetic is already present.
 */
namespace Dalronia.Fonts
{
    class ArrayMetrics:FontMetrics
    {
        int[] values;


        public ArrayMetrics(Font font)
            : base(font)
        {

        }
        public ArrayMetrics(int[] data, Font font)
            : base(font)
        {
            this.values = data;
        }

        protected override void Load()
        {
            // A non-null array must hold at least five entries, since indexes 0 to 4 are read.
            if (values != null)
            {
                primaryOffsets[MetricKind.Alphabetic] = values[0] / emScale;
                primaryOffsets[MetricKind.Ideographic] = values[2] / emScale;
                primaryOffsets[MetricKind.Hanging] = values[3] / emScale;
                primaryOffsets[MetricKind.Mathematical]  = values[4] / emScale;

                primaryOffsets[MetricKind.Central] = values[1] / emScale;
                primaryOffsets[MetricKind.TextAfterEdge] = descent / emScale;
                primaryOffsets[MetricKind.TextBeforeEdge] = ascent / emScale;

                // Middle sits half an x-height above Alphabetic; e.g. values[0] 0, xHeight 500 and
                // emScale 1000 give 0 + 0.5 / 2 = 0.25.
                primaryOffsets[MetricKind.Middle] = primaryOffsets[MetricKind.Alphabetic] + xHeight / emScale / 2;
            }

            base.Load();
        }

        public int[] Values
        {
            get { return values; }
        }
    }
}

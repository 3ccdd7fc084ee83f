/*
 * Metrics that, when given a widths array, fill baseline entries of uprightValues from it before
 * the base Load runs.
 */
namespace Dalronia.Fonts
{
    internal class MetricsOverride : FontMetrics2
    {
        private int[] widths;

        public MetricsOverride(Font font) : base(font)
        {
        }

        public MetricsOverride(int[] widths, Font font) : base(font)
        {
            this.widths = widths;
        }

        /// <summary>
        /// The array must hold at least five entries, read as 0 ideographic, 1 alphabetic, 2
        /// hanging, 3 mathematical and 4 middle, each divided by unitsPerEm. Central has to be set
        /// after Ideographic because it adds half of lineHeight to it. Without widths, only the
        /// base Load runs.
        /// </summary>
        protected override void Load()
        {
            if (widths != null)
            {
                uprightValues[FontLocale.Ideographic] = widths[0] / unitsPerEm;
                uprightValues[FontLocale.Hanging] = widths[2] / unitsPerEm;
                uprightValues[FontLocale.Mathematical] = widths[3] / unitsPerEm;
                uprightValues[FontLocale.Middle] = widths[4] / unitsPerEm;
                uprightValues[FontLocale.Alphabetic] = widths[1] / unitsPerEm;
                uprightValues[FontLocale.TextAfterEdge] = descender / unitsPerEm;
                uprightValues[FontLocale.TextBeforeEdge] = ascender / unitsPerEm;
                uprightValues[FontLocale.Central] = uprightValues[FontLocale.Ideographic] + lineHeight / 2;
            }
            base.Load();
        }

        public int[] Widths
        {
            get { return widths; }
        }
    }
}

/*
 * Base class that turns a font's vertical metrics into baseline offsets, as fractions of the em,
 * for each MetricKind in two tables: primary for text and secondary for other content. The Font
 * constructor or a subclass sets ascent, descent, x-height, cap height and em scale; the indexer
 * calls Load, which fills the tables on first use only. A subclass may fill the primary table
 * before base Load runs to replace its defaults.
 */
using System.Collections.Generic;

namespace Dalronia.Fonts
{
    abstract class FontMetrics
    {
        protected int    ascent;
        protected int    descent;
        protected int    xHeight;
        protected int    capHeight;   //CapsHeight
        /// <summary>
        /// Every metric is divided by this in Load, so it must be set before the first lookup.
        /// </summary>
        protected double emScale;     //normalizing
        /// <summary>
        /// Once set, Load returns at once, so changing the raw metrics later does not refresh the
        /// tables.
        /// </summary>
        protected bool   loaded;

        protected Dictionary<MetricKind, double> primaryOffsets = new Dictionary<MetricKind, double>();
        protected Dictionary<MetricKind, double> secondaryOffsets = new Dictionary<MetricKind, double>();

        /// <summary>
        /// Leaves every metric at zero for subclasses that set the fields themselves, as
        /// BlueZoneHints does.
        /// </summary>
        protected FontMetrics()
        {
        }
        protected FontMetrics(Font font)
        {
            emScale = font.UnitsPerEm;

            ascent = font.Ascent;
            descent = font.Descent;

            capHeight = font.CapHeight;
            xHeight = font.XHeight;
        }
        protected virtual void Load()
        {
            if (loaded) return;

            // E.g. ascent 800, descent -200 and emScale 1000 give ascender 0.8 and descender -0.2,
            // so Central 0.3, Hanging (508 - 73) / 1000 = 0.435 and Ideographic -0.1667.
            double ascender = ascent / emScale;
            double descender = descent / emScale;
            double relativeXHeight = xHeight / emScale;

            // Only the Alphabetic key is tested, so a subclass that stored it keeps all of its own
            // primary entries and gets no defaults for kinds it skipped.
            if (!primaryOffsets.ContainsKey(MetricKind.Alphabetic))
            {
                primaryOffsets[MetricKind.Alphabetic] = 0;
                primaryOffsets[MetricKind.TextBeforeEdge] = ascender;
                primaryOffsets[MetricKind.TextAfterEdge] = descender;
                primaryOffsets[MetricKind.Central] = (ascender + descender) / 2;
                primaryOffsets[MetricKind.Hanging] = (ascender * 635d + descender * 365d) / 1000;
                primaryOffsets[MetricKind.Ideographic] = 5d * descender / 6d;
                primaryOffsets[MetricKind.Mathematical] = relativeXHeight / 2.0;

                primaryOffsets[MetricKind.Middle] = relativeXHeight / 2.0;
            }

            // Secondary offsets are centred, with Central at 0; with the numbers above Alphabetic
            // is -0.3 and TextBeforeEdge 0.5.
            secondaryOffsets[MetricKind.Alphabetic] = -(ascender + descender) / 2d;
            secondaryOffsets[MetricKind.TextBeforeEdge] = (ascender - descender) / 2d;
            secondaryOffsets[MetricKind.TextAfterEdge] = (descender - ascender) / 2d;
            secondaryOffsets[MetricKind.Central] = 0;
            secondaryOffsets[MetricKind.Hanging] = (ascender - descender) * 0.3;
            secondaryOffsets[MetricKind.Ideographic] = descender / 3 - ascender / 2;
            secondaryOffsets[MetricKind.Mathematical] = relativeXHeight / 2.0 - (ascender + descender) / 2d;

            secondaryOffsets[MetricKind.Middle] = relativeXHeight / 2.0 - (ascender + descender) / 2d;

            loaded = true;
        }

        public double this[MetricKind kind, bool isText]
        {
            get
            {
                Load();
                // A kind missing from the chosen table yields NaN rather than an exception.
                Dictionary<MetricKind, double> dic = (isText) ? primaryOffsets : secondaryOffsets;
                double result;
                if (dic.TryGetValue(kind, out result))
                    return result;

                return double.NaN;
            }
        }

        public MetricKind ResolveAlignment(Text.CharacterCode c, bool isText)
        {
            // Non-text always aligns on Central; text picks a baseline by script, with Alphabetic
            // for Greek, Latin, Cyrillic and any unlisted script, Ideographic for Han, kana and
            // Hangul, and Hanging for the three listed Indic scripts.
            if (isText == false) return MetricKind.Central;

            switch (c)
            {
                case Text.CharacterCode.Greek:
                case Text.CharacterCode.Latin:
                case Text.CharacterCode.Cyrillic:
                    return MetricKind.Alphabetic;
                case Text.CharacterCode.Han:
                case Text.CharacterCode.Hiragana:
                case Text.CharacterCode.Katakana:
                case Text.CharacterCode.Hangul:
                    return MetricKind.Ideographic;
                case Text.CharacterCode.Gurmukhi:
                case Text.CharacterCode.Devanagari:
                case Text.CharacterCode.Bengali:
                    return MetricKind.Hanging;
                default:
                    return MetricKind.Alphabetic;
            }
        }

        /// <summary>
        /// These return raw font units, not the em-scaled values in the tables.
        /// </summary>
        public int Ascent
        {
            get { return ascent; }
        }
        public int Descent
        {
            get { return descent; }
        }
        public int XHeight
        {
            get { return xHeight; }
        }
        public int CapHeight
        {
            get { return capHeight; }
        }
    }
}

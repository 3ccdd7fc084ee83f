/*
 * Turns a font's ascender and descender in design units, plus the value stored as lineHeight, into
 * em-relative baseline offsets for upright and oblique text. The offsets are computed once, on the
 * first indexer access, and then looked up per baseline kind.
 */
using System.Collections.Generic;
using Dalronia.Text;

namespace Dalronia.Fonts
{
	public abstract class FontMetrics2
	{
		protected int ascender;
		protected int descender;
		protected int lineHeight;
		protected int capHeight;
		protected double unitsPerEm;
		protected bool loaded;
		protected Dictionary<FontLocale, double> uprightValues = new Dictionary<FontLocale, double>();
		protected Dictionary<FontLocale, double> obliqueValues = new Dictionary<FontLocale, double>();

		protected FontMetrics2() { }

		/// <summary>
		/// Copies the font's metrics; lineHeight takes the font's XHeight value.
		/// </summary>
		protected FontMetrics2(Font font)
		{
			this.unitsPerEm = font.UnitsPerEm;
			this.ascender = font.Ascent2;
			this.descender = font.Descent2;
			this.capHeight = font.CapHeight;
			this.lineHeight = font.XHeight;
		}

		/// <summary>
		/// Divides by unitsPerEm; with zero units the double division gives infinities or NaN
		/// rather than an exception. The upright table is filled only when it has no Alphabetic
		/// entry, so values a subclass stored earlier survive, while the oblique table is always
		/// rewritten. Example: ascender 800, descender -200 and 1000 units give ascent 0.8, descent
		/// -0.2, upright central 0.3, hanging (508 - 73) / 1000 = 0.435, and oblique alphabetic
		/// -0.3.
		/// </summary>
		protected virtual void Load()
		{
			if (this.loaded) return;

			double ascent = this.ascender / this.unitsPerEm;
			double descent = this.descender / this.unitsPerEm;
			double height = this.lineHeight / this.unitsPerEm;

			if (!this.uprightValues.ContainsKey(FontLocale.Alphabetic))
			{
				this.uprightValues[FontLocale.Alphabetic] = 0d;
				this.uprightValues[FontLocale.TextBeforeEdge] = ascent;
				this.uprightValues[FontLocale.TextAfterEdge] = descent;
				this.uprightValues[FontLocale.Central] = (ascent + descent) / 2d;
				this.uprightValues[FontLocale.Hanging] = (ascent * 635d + descent * 365d) / 1000d;
				this.uprightValues[FontLocale.Ideographic] = 5d * descent / 6d;
				this.uprightValues[FontLocale.Mathematical] = height / 2d;
				this.uprightValues[FontLocale.Middle] = height / 2d;
			}

			this.obliqueValues[FontLocale.Alphabetic] = -(ascent + descent) / 2d;
			this.obliqueValues[FontLocale.TextBeforeEdge] = (ascent - descent) / 2d;
			this.obliqueValues[FontLocale.TextAfterEdge] = (descent - ascent) / 2d;
			this.obliqueValues[FontLocale.Central] = 0d;
			this.obliqueValues[FontLocale.Hanging] = (ascent - descent) * 0.3;
			this.obliqueValues[FontLocale.Ideographic] = descent / 3d - ascent / 2d;
			this.obliqueValues[FontLocale.Mathematical] = height / 2d - (ascent + descent) / 2d;
			this.obliqueValues[FontLocale.Middle] = height / 2d - (ascent + descent) / 2d;

			this.loaded = true;
		}

		/// <summary>
		/// Returns NaN for any baseline kind that the chosen table lacks.
		/// </summary>
		public double this[FontLocale baseline, bool upright]
		{
			get
			{
				Load();
				var values = this.uprightValues;
				if (!upright)
					values = this.obliqueValues;
				double value;
				if (values.TryGetValue(baseline, out value))
					return value;
				return double.NaN;
			}
		}

		/// <summary>
		/// Oblique text always uses Central; scripts not listed fall back to Alphabetic.
		/// </summary>
		public FontLocale MetricKindFor(GlyphCode script, bool upright)
		{
			if (!upright) return FontLocale.Central;

			switch (script)
			{
				case GlyphCode.Greek:
				case GlyphCode.Latin:
				case GlyphCode.Cyrillic:
					return FontLocale.Alphabetic;

				case GlyphCode.Hangul:
				case GlyphCode.Han:
				case GlyphCode.Hiragana:
				case GlyphCode.Katakana:
					return FontLocale.Ideographic;

				case GlyphCode.Gurmukhi:
				case GlyphCode.Devanagari:
				case GlyphCode.Bengali:
					return FontLocale.Hanging;

				default:
					return FontLocale.Alphabetic;
			}
		}

		public int Ascender { get { return this.ascender; } }
		public int Descender { get { return this.descender; } }
		public int LineHeight { get { return this.lineHeight; } }
		public int CapHeight { get { return this.capHeight; } }
	}
}

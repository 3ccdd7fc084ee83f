/*
 * Builds the font query for a text element. Each of font-family, font-stretch, font-style,
 * font-variant and font-weight comes from the element's CSS attribute when that attribute is
 * present and not default, and from the parent query otherwise. The values are fixed at
 * construction. Properties this class does not set, such as kerning or entries, are forwarded to
 * the parent on every read.
 */
namespace Dalronia.SVG
{
	using System.Collections;
	using Dalronia.Drawing.Fonts;
	using CssFontStyle = Dalronia.Drawing.FontDefaults.FontStyle;

	/// <summary>
	/// The font query of a text element: the font-family, font-stretch, font-style, font-variant
	/// and font-weight given on the element, and the parent query for each one that is not. The
	/// members carry the same meaning as in FontConfig: Size2 is the stretch in percent,
	/// IsEmbeddable is small-caps and UnitsPerEm is the weight.
	/// </summary>
	internal class FontSelector : IFontQuery
	{
		/// <summary>
		/// Indexed by the stretch attribute's enum value. Index 0 is never selected, because the
		/// check below requires Value &gt; 0, and indexes 0 and 5 both hold Normal.
		/// </summary>
		private static readonly float[] StretchPercents = new float[]
		{
			FontStretchValues.Normal,
			FontStretchValues.UltraCondensed,
			FontStretchValues.ExtraCondensed,
			FontStretchValues.Condensed,
			FontStretchValues.SemiCondensed,
			FontStretchValues.Normal,
			FontStretchValues.SemiExpanded,
			FontStretchValues.Expanded,
			FontStretchValues.ExtraExpanded,
			FontStretchValues.UltraExpanded
		};

		private IFontQuery parent;
		private FontFamily[] families;
		private float stretch;
		private FontStyle style;
		private bool smallCaps;
		private ushort weight;

		public FontSelector(IFontQuery parent, Dalronia.Css.FontFamilyAttribute family, Dalronia.Css.FontStretchAttribute stretch,
			Dalronia.Css.FontStyleAttribute style, Dalronia.Css.FontVariantAttribute variant, Dalronia.Css.FontWeightAttribute weight)
		{
			// The fallbacks and the forwarding properties both dereference parent, so parent must
			// not be null whenever any of them is used.
			this.parent = parent;

			if (family != null && !family.IsDefault && family.GetCount() > 0)
			{
				// The families are copied from the attribute into a new array, while the fallback
				// shares the parent's array instance.
				families = new FontFamily[family.GetCount()];
				for (int i = 0; i < families.Length; i++)
				{
					families[i] = family.GetFamily(i);
				}
			}
			else
			{
				families = parent.Families;
			}

			// An out-of-range value, for example 10 with ten entries, falls back to the parent
			// stretch instead of throwing.
			if (stretch != null && !stretch.IsDefault && stretch.Value > 0 && stretch.Value < StretchPercents.Length)
				this.stretch = StretchPercents[stretch.Value];
			else
				this.stretch = parent.Size2;

			if (style != null && !style.IsDefault)
				this.style = style.Value == (int)CssFontStyle.Normal ? FontStyle.Normal : FontStyle.Italic;
			else
				this.style = parent.Style;

			if (variant != null && !variant.IsDefault)
				smallCaps = variant.Value == Dalronia.Css.FontVariantAttribute.SmallCaps;
			else
				smallCaps = parent.IsEmbeddable;

			if (weight != null && !weight.IsDefault)
				this.weight = (ushort)weight.Value;
			else
				this.weight = parent.UnitsPerEm;
		}

		public FontFamily[] Families
		{
			get { return families; }
		}

		public float Size2
		{
			get { return stretch; }
		}

		public FontStyle Style
		{
			get { return style; }
		}

		public bool IsEmbeddable
		{
			get { return smallCaps; }
		}

		public ushort UnitsPerEm
		{
			get { return weight; }
		}

		public bool IsSymbolic
		{
			get { return parent.IsSymbolic; }
		}

		public bool HasKerning
		{
			get { return parent.HasKerning; }
		}

		public bool HasOutlines
		{
			get { return parent.HasOutlines; }
		}

		public bool HasBitmaps
		{
			get { return parent.HasBitmaps; }
		}

		public IList Entries
		{
			get { return parent.Entries; }
		}
	}
}

/*
 * Describes the font for a MathML element and serves it as a font query. The constructor turns a
 * variant code into an em size of 100, a weight, style flags and, for codes 4 to 13, a fixed
 * family; code -1 instead takes style and weight from the given attributes. Any case without a
 * fixed family takes its families from the FamilySource or falls back to a serif family. Equals
 * and GetHashCode compare size, style flags, variation, weight and the family list, so descriptors
 * can be matched by value. ComputeScale is a separate static helper that derives a scale factor
 * from an element's attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Drawing;
using Dalronia.Core;

namespace Dalronia.MathML
{
	internal class FontDescriptor : Dalronia.Drawing.Fonts.IFontQuery
	{
		/// <summary>
		/// Null only when the constructor receives a null variant or Families is set to null;
		/// otherwise the constructor leaves at least one family here.
		/// </summary>
		protected Dalronia.Drawing.Fonts.FontFamily[] fontFamilies;
		public float EmSize;
		public int StyleFlags;
		public int Variation;
		/// <summary>
		/// Also exposed as UnitsPerEm, so writing that property changes the weight that Equals and
		/// GetHashCode compare.
		/// </summary>
		public ushort Weight;
		/// <summary>
		/// These four flags are never assigned in this class; they back IsSymbolic, HasKerning,
		/// HasOutlines and HasBitmaps, and Equals and GetHashCode ignore them.
		/// </summary>
		public bool Underlined;
		public bool Struck;
		public bool Italic;
		public bool Outlined;

		public FontDescriptor(ColorSpec variant, DirectionValue fontWeight, FontStyleAttribute fontStyle, FamilySource families, MathMLFontSettings config)
			: base()
		{
			// A null variant leaves every field at its default and the family list null.
			if (variant == null)
				return;
			// Set when a variant code supplies its own family, which stops the family list from
			// being taken from the FamilySource below.
			bool complete = false;
			if (variant.Value != -1)
			{
				EmSize = 100;
				StyleFlags = 0;
				Variation = 0;
				Weight = 400;
				// Codes 0 to 3 keep the default family and only choose weight 400 or 700 and style
				// flag 0 or 1; codes outside 0 to 13 behave like code 0.
				switch (variant.Value)
				{
					case 0:
						break;
					case 1:
						Weight = 700;
						break;
					case 2:
						StyleFlags = 1;
						break;
					case 3:
						Weight = 700;
						StyleFlags = 1;
						break;
					case 4:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { new Dalronia.Drawing.Fonts.FontFamily(config.DoubleStruckFont) };
						break;
					case 5:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { new Dalronia.Drawing.Fonts.FontFamily(config.FrakturFont) };
						Weight = 700;
						break;
					case 6:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { new Dalronia.Drawing.Fonts.FontFamily(config.ScriptFont) };
						break;
					case 7:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { new Dalronia.Drawing.Fonts.FontFamily(config.ScriptFont) };
						Weight = 700;
						break;
					case 8:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { new Dalronia.Drawing.Fonts.FontFamily(config.FrakturFont) };
						break;
					case 9:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { Dalronia.Drawing.Fonts.FontFamily.SansSerif };
						break;
					case 10:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { Dalronia.Drawing.Fonts.FontFamily.SansSerif };
						Weight = 700;
						break;
					case 11:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { Dalronia.Drawing.Fonts.FontFamily.SansSerif };
						StyleFlags = 1;
						break;
					case 12:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { Dalronia.Drawing.Fonts.FontFamily.SansSerif };
						Weight = 700;
						StyleFlags = 1;
						break;
					case 13:
						complete = true;
						fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { Dalronia.Drawing.Fonts.FontFamily.Monospace2 };
						break;
				}
				// Applied after the switch, so these two settings override what the code chose;
				// for example, code 3 with IsStrict takes its weight from fontWeight instead of
				// 700.
				if (variant.IsPreferred)
					StyleFlags = fontStyle.Value;
				if (variant.IsStrict)
					Weight = (ushort)fontWeight.Value;
			}
			else
			{
				// Code -1 means no variant: style and weight come straight from the attributes,
				// and the family comes from the FamilySource.
				EmSize = 100;
				StyleFlags = fontStyle.Value;
				Variation = 0;
				Weight = (ushort)fontWeight.Value;
			}
			if (!complete)
			{
				// An empty family source falls back to a single serif family, so the list is never
				// left empty here.
				if (families.GetFamilyCount() > 0)
				{
					fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[families.GetFamilyCount()];
					for (int i = 0; i < fontFamilies.Length; i++)
						fontFamilies[i] = families.GetFamily(i);
				}
				else
					fontFamilies = new Dalronia.Drawing.Fonts.FontFamily[] { Dalronia.Drawing.Fonts.FontFamily.Serif2 };
			}
		}

		/// <summary>
		/// Starts from ScriptLevel.Value, multiplies it by Spacing.Value as many times as
		/// Color.Value, and never returns less than MinSpacing.Value. Example: 1 with Color 2 and
		/// Spacing 0.5 gives 0.25, which a MinSpacing of 0.3 raises to 0.3; a Color of zero or less
		/// skips the loop.
		/// </summary>
		public static double ComputeScale(MathElement element)
		{
			double scale;
			scale = element.ScriptLevel.Value;
			for (int i = 0; i < element.Color.Value; i++)
				scale *= element.Spacing.Value;
			scale = Math.Max(scale, element.MinSpacing.Value);
			return scale;
		}

		public IList Entries
		{
			get
			{
				// Always null; no entry list is built.
				return null;
			}
		}

		public override bool Equals(object obj)
		{
			// Two descriptors that both have null family lists are equal on the scalar fields
			// alone; otherwise the families must match in count and order.
			FontDescriptor other = obj as FontDescriptor;
			if (other == null)
				return false;
			if (EmSize != other.EmSize || this.StyleFlags != other.StyleFlags || Variation != other.Variation ||
				Weight != other.Weight || ((this.fontFamilies == null) != (other.Families == null)) ||
				(this.fontFamilies != null && this.fontFamilies.Length != other.Families.Length))
				return false;
			for (int i = 0; fontFamilies != null && i < fontFamilies.Length; i++)
			{
				if (!fontFamilies[i].Equals(other.Families[i]))
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Throws when the family list is empty, because the first element is read
			// unconditionally.
			int hashcode = fontFamilies == null ? 0 : fontFamilies[0].GetHashCode();
			for (int i = 1; fontFamilies != null && i < fontFamilies.Length; i++)
				hashcode = hashcode ^ fontFamilies[i].GetHashCode();
			return hashcode ^ EmSize.GetHashCode() ^ StyleFlags.GetHashCode() ^ Variation.GetHashCode() ^ Weight.GetHashCode();
		}

		public Dalronia.Drawing.Fonts.FontStyle Style
		{
			get
			{
				// Casts the raw flag integer, so the value 1 set for codes 2, 3, 11 and 12 becomes
				// FontStyle value 1.
				return (Dalronia.Drawing.Fonts.FontStyle)StyleFlags;
			}
			set
			{
				StyleFlags = (int)value;
			}
		}

		public ushort UnitsPerEm
		{
			get
			{
				return Weight;
			}
			set
			{
				Weight = value;
			}
		}

		public float Size2
		{
			get
			{
				// Every non-null variant sets this to 100.
				return EmSize;
			}
		}

		public Dalronia.Drawing.Fonts.FontFamily[] Families
		{
			get
			{
				return fontFamilies;
			}
			set
			{
				fontFamilies = value;
			}
		}

		public bool IsEmbeddable
		{
			get
			{
				return false;
			}
		}

		public bool IsSymbolic
		{
			get
			{
				return Underlined;
			}
		}

		public bool HasKerning
		{
			get
			{
				return Struck;
			}
		}

		public bool HasOutlines
		{
			get
			{
				return Italic;
			}
		}

		public bool HasBitmaps
		{
			get
			{
				return Outlined;
			}
		}
	}
}

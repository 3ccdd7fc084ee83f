using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Fonts
{
	/// <summary>
	/// A font with a synthesized weight, slant or width (Font.Derive): glyphs, metrics and the font
	/// program are the parent's; bold is simulated by stroking the outlines, a slant by shearing them
	/// and another width by scaling the advances. Writers that can name the simulation (XPS
	/// StyleSimulations) read SimulateBold/SimulateItalic and embed the parent.
	/// </summary>
	internal class DerivedFont : Font
	{
		private readonly Font parent;
		private readonly FontSettings settings;
		private readonly FontStyle requestedStyle;
		private readonly double boldLevel;
		private readonly double horizontalScale = 1;
		private readonly double skew;

		public DerivedFont(Font parent, int weight, FontStyle style, double stretch, FontSettings settings)
			: base(parent.Source2)
		{
			this.parent = parent;
			this.settings = settings;
			requestedStyle = style;
			FontInfo slant = settings.Metrics;
			// A width within 0.01 of a whole ratio of the parent's snaps to it (200 / 100 = 2).
			horizontalScale = stretch / parent.Size;
			if (Math.Abs(horizontalScale - Math.Round(horizontalScale)) <= 0.01)
			{
				horizontalScale = Math.Round(horizontalScale);
			}
			// Weight gain in thousandths of the em: 700 over 400 strokes the outline 0.3 wide.
			boldLevel = (weight - parent.Weight) / 1000.0;
			bool slanted = style == FontStyle.Italic || style == FontStyle.Oblique;
			bool parentSlanted = parent.Style == FontStyle.Italic || parent.Style == FontStyle.Oblique;
			if (slanted && !parentSlanted)
			{
				skew = -slant.ItalicAngle;
			}
			else if (style == FontStyle.BackSlanted && parent.Style != FontStyle.BackSlanted)
			{
				skew = slant.ItalicAngle;
			}
			kind = FontTableTag.Derived;
			fullName = parent.FullName;
			familyName = parent.FontFamily;
			boundingBox = parent.BoundingBox;
			unitsPerEm = parent.UnitsPerEm;
			charCount = parent.Flags;
			selection = parent.Selection;
			underlinePosition = parent.UnderlinePosition;
			underlineThickness = parent.UnderlineThickness;
			charMap = parent.CharMap;
			this.weight = weight;
			size = stretch;
			// Style reads the sign of italicAngle (degrees): negative is Italic, positive BackSlanted.
			italicAngle = skew != 0 ? skew * 180 / Math.PI : parent.ItalicAngle;
			// Resolved here, so the lazy style resolution from FullName does not run again.
			nativeHandle = new Dalronia.Fonts.Callbacks.FontFamilyChain(fullName);
		}

		public Font Parent
		{
			get { return parent; }
		}

		/// <summary>Bold is simulated when the weight gain is more than 7 units (400 to 408).</summary>
		public bool SimulateBold
		{
			get { return boldLevel > 0.007; }
		}

		public bool SimulateItalic
		{
			get { return skew != 0; }
		}

		/// <summary>The outline stroke width in thousandths of the em.</summary>
		public double BoldLevel
		{
			get { return boldLevel; }
		}

		/// <summary>The horizontal scale plus an x-shear of -sin(skew).</summary>
		public Dalronia.Drawing.AffineMatrix GetSkewMatrix()
		{
			return new Dalronia.Drawing.AffineMatrix(horizontalScale, 0, -Math.Sin(skew), 1, 0, 0);
		}

		public override bool IsSynthetic
		{
			get { return true; }
		}

		public override void Save(Stream stream, IFontInfo info)
		{
			parent.Save(stream, info);
		}

		public override void Close()
		{
		}

		/// <summary>The glyphs used through a derived font are the parent's glyphs.</summary>
		public override int GetSubsetIndex(int glyphId)
		{
			return parent.GetSubsetIndex(glyphId);
		}

		public override void SubsetGlyphs(IFontInfo info)
		{
			parent.SubsetGlyphs(info);
		}

		internal override void SubsetGlyphs(List<int> glyphs, IFontInfo info)
		{
			parent.SubsetGlyphs(glyphs, info);
		}

		public override Encoding Encoding
		{
			get { return parent.Encoding; }
		}

		public override CodeMap GlyphNames
		{
			get { return parent.GlyphNames; }
		}

		public override FontMetrics2 Hints
		{
			get { return parent.Hints; }
		}

		public override int Ascent2
		{
			get { return parent.Ascent2; }
		}

		public override int Descent2
		{
			get { return parent.Descent2; }
		}

		public override int CapHeight
		{
			get { return parent.CapHeight; }
		}

		public override int XHeight
		{
			get { return parent.XHeight; }
		}

		public override string PostScriptName
		{
			get { return parent.PostScriptName; }
		}

		internal override GlyphData GetGlyph(int glyph)
		{
			return parent.GetGlyph(glyph);
		}

		/// <summary>Each side gains the stroke width, then the advance is scaled.</summary>
		public override int Width(int glyph)
		{
			return (int)((parent.Width(glyph) + 2 * boldLevel) * horizontalScale);
		}

		public override System.Drawing.Rectangle GetBounds(int glyph)
		{
			System.Drawing.Rectangle box = parent.GetBounds(glyph);
			double left = (box.Left + boldLevel) * horizontalScale;
			double right = (box.Right + boldLevel) * horizontalScale;
			return new System.Drawing.Rectangle((int)left, box.Top, (int)(right - left), box.Height);
		}

		public override int GetHashCode()
		{
			return parent.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			DerivedFont other = obj as DerivedFont;
			if (other == null)
			{
				return false;
			}
			const double Epsilon = 0.00001;
			return Math.Abs(horizontalScale - other.horizontalScale) < Epsilon && Math.Abs(skew - other.skew) < Epsilon &&
				Math.Abs(boldLevel - other.boldLevel) < Epsilon && parent.Equals(other.parent);
		}

		public override Font Clone()
		{
			return new DerivedFont(parent, weight, requestedStyle, size, settings);
		}
	}
}

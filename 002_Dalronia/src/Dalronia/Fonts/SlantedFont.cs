/*
 * Wraps an existing font so that it can be drawn slanted, backslanted or heavier than the base
 * font actually is. The constructor works out a shear from the base and target styles, a stroke
 * width from the weight difference, and a horizontal scale from the size ratio. DrawGlyphs applies
 * the shear and the stroke while drawing, and Width and BBox widen and scale the metrics to match.
 * Glyph lookup, encoding, subsetting, saving and descriptor values all pass straight through to
 * the wrapped font.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalronia.Text;
using Dalronia.Drawing;
using System.IO;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering.Metadata;
using Dalronia.Publisher.Drawing;
using Dalronia.Publisher.Rendering;
using EmbeddingLicense = Dalronia.Fonts.FontEmbeddingPermissions;

namespace Dalronia.Fonts
{
	internal class SlantedFont : Font
	{
		private Font baseFont;
		private double skew;
		private double widthOffset;
		private double boldLevel;
		/// <summary>
		/// Ratio of the requested size to the base font's size. Starts at 1 and multiplies every
		/// width and the x axis of the skew matrix.
		/// </summary>
		private double horizontalScale = 1;
		private Dalronia.Publisher.Configuration.PublisherFontSettings settings;
		private FontStyle slantStyle;

		/// <summary>
		/// The settings are stored before ComputeSkew runs because ComputeSkew reads them.
		/// </summary>
		public SlantedFont(Font baseFont, int fontWeight, FontStyle slantStyle, double fontSize, Dalronia.Publisher.Configuration.PublisherFontSettings settings)
			: base(baseFont.Origin)
		{
			this.baseFont = baseFont;
			this.settings = settings;
			horizontalScale = fontSize / baseFont.Size;
			// A ratio within 0.01 of a whole number is snapped to it. For example, 20 / 10.04 ≈
			// 1.992 becomes 2.
			if (Math.Abs(horizontalScale - Math.Round(horizontalScale)) <= 0.01)
			{
				horizontalScale = Math.Round(horizontalScale);
			}
			// Weight difference in thousandths. For example, 700 over a base of 400 gives 0.3,
			// which DrawGlyphs uses as the stroke width. A negative value means no stroke.
			boldLevel = (fontWeight - baseFont.Weight) / 1000.0;
			ItalicInfo italic = settings.MatchWeights;
			// The extra advance is applied only when IsSlanted is set; otherwise widthOffset stays
			// 0 and Width and BBox are only scaled.
			if (italic.IsSlanted)
			{
				widthOffset = boldLevel;
			}
			ComputeSkew(baseFont.Style, slantStyle);
			this.slantStyle = slantStyle;
			weight = fontWeight;
			size = fontSize;
			// The base's italic angle is used for Oblique and Italic and negated for Backslant.
			// For any other style the field is not set here.
			if (slantStyle == FontStyle.Oblique || slantStyle == FontStyle.Italic)
			{
				italicAngle = settings.MatchWeights.ItalicAngle;
			}
			else if (slantStyle == FontStyle.Backslant)
			{
				italicAngle = -settings.MatchWeights.ItalicAngle;
			}
			emScale = baseFont.EmScale;
			kind = Dalronia.Fonts.FontFormat.Slanted;
			flags = baseFont.Flags;
			embeddingLicense = new EmbeddingLicense(baseFont.EmbeddingAllowed, baseFont.SubsettingAllowed);
			generic = baseFont.Generic.Clone();
			fontBBox = baseFont.FontBBox;
			fontName = baseFont.FontName;
			fontFamily = baseFont.FontFamily;
			origin = baseFont.Origin;
			stemV = baseFont.StemV;
			stemH = baseFont.StemH;
			characterSet = baseFont.CharacterSet;
		}

		public double BoldLevel
		{
			get
			{
				return boldLevel;
			}
		}

		/// <summary>
		/// Leaves skew at 0 when the styles match. Otherwise it combines SlantOffset and
		/// ItalicAngle by source style, with a target whose value is 0 handled separately. For
		/// example, Normal to Italic gives -ItalicAngle, and Italic to a 0 target gives
		/// +ItalicAngle.
		/// </summary>
		private void ComputeSkew(FontStyle sourceStyle, FontStyle targetStyle)
		{
			if (targetStyle != sourceStyle)
			{
				FontStyle current = sourceStyle;
				switch (current)
				{
					case FontStyle.Backslant:
						if (targetStyle == 0)
						{
							skew = -settings.MatchWeights.SlantOffset;
							return;
						}
						skew = -settings.MatchWeights.SlantOffset - settings.MatchWeights.ItalicAngle;
						return;
					case FontStyle.Normal:
						if (targetStyle == FontStyle.Backslant)
						{
							skew = settings.MatchWeights.SlantOffset;
							return;
						}
						skew = -settings.MatchWeights.ItalicAngle;
						return;
					// Italic and Oblique leave the switch and share the code below it. Any other
					// source style keeps skew at 0.
					case FontStyle.Italic:
						break;
					case FontStyle.Oblique:
						break;
					default:
						return;
				}
				if (targetStyle == 0)
				{
					skew = settings.MatchWeights.ItalicAngle;
					return;
				}
				skew = settings.MatchWeights.ItalicAngle + settings.MatchWeights.SlantOffset;
			}
		}
		public bool IsBold
		{
			get
			{
				// A weight gain of 8 units (0.008) counts as bold; a gain of 7 (0.007) does not.
				return boldLevel > 0.007;
			}
		}

		/// <summary>
		/// True for a forward (italic) shear: ComputeSkew gives an upright source drawn italic a
		/// negative skew, and GetSkewMatrix turns it into a positive x-shear.
		/// </summary>
		public bool IsLeaningBack
		{
			get
			{
				return skew < 0;
			}
		}

		public Font Parent
		{
			get { return baseFont; }
		}

		public override int GetGlyphIndex(int code)
		{
			return baseFont.GetGlyphIndex(code);
		}

		public override bool IsSynthetic
		{
			get { return true; }
		}

		/// <summary>
		/// The transform and line width are set on a saved canvas state and restored at the end, so
		/// the shear does not carry over to later drawing. A positive boldLevel switches to
		/// stroke-and-fill, thickening the outlines.
		/// </summary>
		public override void DrawGlyphs(Dalronia.Publisher.Rendering.StateTrackingCanvas canvas, double x, double y, double emSize, Dalronia.Text.TextRange text)
		{
			Dalronia.Drawing.AffineMatrix skewMatrix = this.GetSkewMatrix();
			int savedState = canvas.Save();
			canvas.ConcatTransform(skewMatrix);
			Dalronia.Drawing.PaintMode paintMode = Dalronia.Drawing.PaintMode.Fill;
			if (boldLevel > 0)
			{
				canvas.SetLineWidth(boldLevel);
				paintMode = Dalronia.Drawing.PaintMode.StrokeAndFill;
			}

			Dalronia.Drawing.AffineMatrix matrix = new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, x, y);
			canvas.DrawText(text, matrix, Justification.Unspecified, paintMode);

			canvas.RestoreTo(savedState);
		}

		/// <summary>
		/// Scales x by horizontalScale and shifts it by -sin(skew) per unit of y. For example, skew
		/// -0.2 gives a shear factor of about 0.199.
		/// </summary>
		public Dalronia.Drawing.AffineMatrix GetSkewMatrix()
		{
			return new Dalronia.Drawing.AffineMatrix(horizontalScale * 1, 0, -Math.Sin(skew), 1, 0, 0);
		}

		public override void Save(Stream output, IFontStamp stamp)
		{
			baseFont.Save(output, stamp);
		}

		public override void Subset(IFontStamp stamp)
		{
			// Subsetting is passed on only when the base font has recorded used glyphs.
			if (baseFont.UsedGlyphs.Count != 0)
			{
				baseFont.Subset(stamp);
			}
		}

		internal override void Subset(List<int> glyphs, IFontStamp stamp)
		{
			baseFont.Subset(glyphs, stamp);
		}

		public override Dalronia.Text.Encoding Encoding
		{
			get { return baseFont.Encoding; }
		}

		public override KerningTable EncodingMap
		{
			get { return baseFont.EncodingMap; }
		}

		public override int Width(int glyph)
		{
			// Adds widthOffset once for each side, then scales and truncates. For example, 500
			// with offset 0.3 at scale 2 gives 1001.2, which becomes 1001.
			return (int)((baseFont.Width(glyph) + 2 * widthOffset) * horizontalScale);
		}

		public override System.Drawing.Rectangle BBox(int glyph)
		{
			System.Drawing.Rectangle box = baseFont.BBox(glyph);
			// Only the horizontal edges move and scale; the top and height come unchanged from the
			// base box.
			double left = box.Left + widthOffset;
			double right = box.Right + widthOffset;
			left *= horizontalScale;
			right *= horizontalScale;
			box = new System.Drawing.Rectangle((int)left, box.Top, (int)(right - left), box.Height);
			return box;
		}

		public override Placeholder DescriptorData
		{
			get { return baseFont.DescriptorData; }
		}

		public override FontMetrics GlyphMap
		{
			get { return baseFont.GlyphMap; }
		}

		/// <summary>
		/// Does nothing, so the wrapped font is not closed through this object.
		/// </summary>
		public override void Close()
		{
		}

		[FontKey(FontKeyKind.Descriptor, 13)]
		public override int Ascent
		{
			get { return baseFont.Ascent; }
		}

		[FontKey(FontKeyKind.Descriptor, 14)]
		public override int Descent
		{
			get { return baseFont.Descent; }
		}

		[FontKey(FontKeyKind.Descriptor, 15)]
		public override int CapHeight
		{
			get { return baseFont.CapHeight; }
		}

		[FontKey(FontKeyKind.Descriptor, 16)]
		public override int XHeight
		{
			get { return baseFont.XHeight; }
		}

		[FontKey(FontKeyKind.Descriptor, 21)]
		public override string PostScriptName
		{
			get { return baseFont.PostScriptName; }
		}

		public override int GetHashCode()
		{
			// Hashing on the base font alone agrees with Equals, since equal instances must have
			// equal base fonts.
			return baseFont.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			SlantedFont other = obj as SlantedFont;
			if (other == null)
			{
				return false;
			}
            const double Epsilon = 0.00001;
            // Compares the derived scale, skew and bold values within 0.00001 rather than the
            // requested weight, style or size.
            return (Math.Abs(horizontalScale - other.horizontalScale) < Epsilon) && (Math.Abs(skew - other.skew) < Epsilon) &&
				(Math.Abs(boldLevel - other.boldLevel) < Epsilon) && baseFont.Equals(other.baseFont);
		}

		public override Font Clone()
		{
			// Rebuilds from the stored weight, style, size and settings, so every derived value is
			// computed again over the same base font.
			return new SlantedFont(baseFont, weight, slantStyle, size, settings);
		}
	}
}

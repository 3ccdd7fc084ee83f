/*
 * Presents a CFF font read from a stream as a Font. The constructor builds a CffFontReader over
 * the stream and copies its header values into the base class fields, and most later members
 * forward straight to that reader. Ascender, descender, cap height and x-height come from a
 * Type1Hints object that is built on first use from the reader, the bounding box and the units per
 * em. Subsetting changes the reader's glyphs and then refreshes the cached name and glyph count.
 * Save writes through the reader, and Close closes it.
 */
using FontSource = Dalronia.ContentFile;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System;

namespace Dalronia.Fonts {
	internal class StreamFont : Font, IGlyphTable, IGlyphMetrics {
		private readonly CffFontReader reader;
		private Type1Hints hints;

		public StreamFont(Stream stream, FontSource options)
		  : base(options) {
			// The reader must exist before any field is set, because every value below is read
			// from it.
			reader = new CffFontReader(stream);
			boundingBox = reader.BoundsRectangle;
			weight = reader.WeightNumber;
			size = reader.ScaleRatio;
			unitsPerEm = reader.UnitsPerEm;
			italicAngle = reader.FontScale;
			fullName = reader.FullNameText;
			familyName = reader.FontFamily;
			kind = FontTableTag.StreamFont;
			charCount = reader.GlyphCount;
			selection = new FontEmbeddingPermissions();
			underlinePosition = reader.UnderlinePosition;
			underlineThickness = reader.UnderlineThickness;
			if (reader.Copyright != "<Not Specified>") {
				copyright = reader.Copyright;
			}
			if (reader.Version != "<Not Specified>") {
				version = "Version " + reader.Version;
			}
		}

		public override void Save(Stream stream, IFontInfo saveOptions) {
			reader.Save(stream);
		}

		internal override void SubsetGlyphs(List<int> glyphs, IFontInfo saveOptions) {

			// Glyph 0 is added when absent, so every subset keeps it; the caller's list itself is
			// changed.
			if (!glyphs.Contains(0)) {
				glyphs.Add(0);
			}
			reader.Subset(glyphs, saveOptions);
			// The name and glyph count are read again because the subset done just above can
			// change both.
			fullName = reader.FullNameText;
			charCount = reader.GlyphCount;
		}

		public override Rectangle GetBounds(int glyph) {
			return reader.GetGlyphBounds(glyph);
		}

		public override int Width(int glyph) {
			return reader.GetGlyphAdvance(glyph);
		}

		public override CodeMap GlyphNames { get { return new CodeMap(); } }

		public override Encoding Encoding { get { return reader.Encoding; } }

		[FontMetadata(FontEncodingKind.Family, 13)]
		public override Int32 Ascent2 {
			get {
				return Hints.Ascender;
			}
		}

		[FontMetadata(FontEncodingKind.Family, 14)]
		public override Int32 Descent2 {
			get {
				return Hints.Descender;
			}
		}

		public override PenDefaults Outlines {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
		}


		public CharStringDecoder GetLocalSubr(int codePoint, int index, CharStringDecoder decoder) {
			return reader.GetLocalSubr(codePoint, index, decoder);
		}

		public CharStringDecoder GetLocalSubr(int codePoint) {
			return reader.GetLocalSubr(codePoint);
		}

		public CharStringDecoder GetGlobalSubr(int codePoint, CharStringDecoder decoder) {
			return reader.GetGlobalSubr(codePoint, decoder);
		}

		public CharStringDecoder GetGlobalSubr(int codePoint) {
			return reader.GetGlobalSubr(codePoint);
		}


		public CharStringDecoder GetCharStringByCode(int code) {
			return reader.GetCharStringByCode(code);
		}

		internal override GlyphData GetGlyph(int glyph) {
			return reader.GetGlyphInfo(glyph);
		}

		[FontMetadata(FontEncodingKind.Family, 15)]
		public override Int32 CapHeight {
			get {
				return Hints.CapHeight;
			}
		}

		[FontMetadata(FontEncodingKind.Family, 16)]
		public override Int32 XHeight {
			get {
				return Hints.LineHeight;
			}
		}

		public override FontMetrics2 Hints {
			get {
				// Built on first access, after the constructor has already set boundingBox and
				// unitsPerEm, and then reused by each metric property that reads Hints.
				if (hints == null) {
					hints = new Type1Hints(reader, boundingBox, unitsPerEm);
				}
				return hints;
			}
		}

		public Double Descent {
			get {
				return reader.StdVw;
			}
		}

		public Double Ascent {
			get {
				return reader.StdHw;
			}
		}

		public CffFontReader Glyphs {
			get {
				return reader;
			}
		}

		public override void Close() {
			reader.Close();
		}
	}
}

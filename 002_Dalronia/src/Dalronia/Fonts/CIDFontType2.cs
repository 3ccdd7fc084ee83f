/*
 * Wraps a parsed sfnt font program as a library Font. Each constructor builds or accepts an
 * SfntFile and then copies its header values into the base-class properties. Per-glyph bounds,
 * widths, outlines and kerning are read live from that file on every call. The encoding and
 * metrics are built on first use and cached in fields. Subset rewrites the file and refreshes the
 * bounds, name and glyph count, so the file object is the state every member shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace Dalronia.Fonts {
	internal class CIDFontType2 : Font, IFontHolder {
		private Encoding encoding;
		private SfntFile fontFile;
		private ArrayMetrics metrics;

		public CIDFontType2(Stream stream, URI uri)
			: base(uri) {
			fontFile = new SfntFile(stream);
			Initialize();
		}

		public CIDFontType2(SfntFile fontFile, URI uri)
			: base(uri) {
			this.fontFile = fontFile;
			Initialize();
		}

		/// <summary>
		/// Must run after fontFile is assigned, because every value here is read from it. Later
		/// changes to the file show up only where Subset re-reads them.
		/// </summary>
		private void Initialize() {
			this.Bbox = fontFile.FontBBox;
			this.UnitsPerEm = fontFile.UnitsPerEm;
			this.ItalicAngle = fontFile.ItalicAngle;
			this.Weight = fontFile.WeightClass;
			this.Widths = fontFile.Stretch;
			this.FontFullName = fontFile.FullName;
			this.Familyname = fontFile.FontFamily;
			this.EnumType = FontFormat.CIDFontType2;
			this.NumGlyphs = fontFile.GlyphCount;
			this.Flags = fontFile.Style;
			this.UnderlinePosition = fontFile.UnderlinePosition;
			this.UnderlineThickness = fontFile.UnderlineThickness;
			this.Copyright = fontFile.Version;
			this.Version = fontFile.Version;
			this.FontStemValue = fontFile.Ranges;
		}

		public override void Save(Stream stream, IFontStamp stamp) {
			fontFile.Save(stream, stamp);
		}
		
		/// <summary>
		/// Only the bounds, full name and glyph count are re-read after subsetting. An encoding or
		/// metrics object that was already built keeps what it was built from.
		/// </summary>
		internal override void Subset(List<int> glyphs, IFontStamp stamp) {
			fontFile.Subset(glyphs, stamp);
			this.Bbox = fontFile.FontBBox;
			this.FontFullName = fontFile.FullName;
			this.NumGlyphs = fontFile.GlyphCount;
		}

		#region IFontHolder Members

		public override Rectangle BBox(int glyph) {
			return fontFile.GetBounds(glyph);
		}

		public override int Width(int glyph) {
			return fontFile.GetAdvanceWidth(glyph);
		}

		public override KerningTable PrivateData {
			get {
				return fontFile.GetKerning();
			}
		}

		public override Encoding Encoding {
			get {
				// Built once, on first access, from the post table and the current glyph count.
				if (encoding == null) {
					encoding = new WrappedEncoding((PostTable)fontFile.GetTable(TableTag.Post), GlyphCount);
				}
				return encoding;
			}
		}

		public override Placeholder Outlines {
			get { throw new NotSupportedException(); }
		}

		public override FontMetrics Metrics {
			get {
				if (metrics == null) {
					// When the file supplies no BaselineValues array, the metrics are built from
					// this font alone.
					int[] widths = fontFile.BaselineValues;
					if (widths != null) {
						metrics = new ArrayMetrics(widths, this);
					} else {
						metrics = new ArrayMetrics(this);
					}
				}
				return metrics;
			}
		}
		public SfntFile Program {
			get {
				return fontFile;
			}
		}
		internal override PathBuilder GetGlyph(int glyph) {
			return fontFile.GetGlyphPath(glyph);
		}

		[FontKey(FontKeyKind.Font, 13)]
		public override int Ascent {
			get {
				return fontFile.Ascent;
			}
		}

		[FontKey(FontKeyKind.Font, 14)]
		public override int Descent {
			get {
				return fontFile.Descent;
			}
		}

		[FontKey(FontKeyKind.Font, 21)]
		public override string PostScriptName {
			get {
				return fontFile.SubFamily;
			}
		}

		#endregion

		#region IDisposable Members

		public override void Close() {
			fontFile.Close();
		}

		#endregion
	}
}

/*
 * Reads a Type 42 font, a PostScript font that wraps a TrueType font, and answers metrics and
 * glyph queries from the embedded TrueType data. The constructor joins the strings of the sfnts
 * array into one stream and parses it. It then fills the base fields, preferring PostScript
 * entries and falling back to TrueType values when an entry is missing, empty or zero.
 * SubsetGlyphs trims both parts and marks the font, and the next Save rebuilds the sfnts data
 * before writing.
 */
using FontSource = Dalronia.ContentFile;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

using Dalronia;
using Dalronia.Drawing;
using Dalronia.Collections;
using Dalronia.Text;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Fonts {
class Type42Font : Font, IGlyphSource, IFontHolder {
		private readonly Type1Font2 psFont;
		private readonly SfntFile trueType; //embedded TT font
		private readonly GlyphEncoding encoding;
		/// <summary>
		/// Holds the concatenated sfnts bytes; Save replaces it with freshly written TrueType data
		/// after a subset.
		/// </summary>
		private MemoryStream sfntsStream;
		/// <summary>
		/// Set by SubsetGlyphs and cleared by Save, so the TrueType data is rewritten only once per
		/// subset.
		/// </summary>
		private bool subsetPending;

		public Type42Font(Stream stream, FontSource source)
			: base(source) {
			psFont = new Type1Font2(stream);
			sfntsStream = new MemoryStream();
			// extract sfnts
			PsArray sfnts = psFont.GetFontEntry("sfnts") as PsArray;
			if (sfnts == null) {
				throw new Exception("Incorrect Type42 Font File");
			}
			byte[] data;
			for (int i = 0; i < sfnts.Count; i++) {
				data = ((sfnts[i] as PsString).GetBytes());
				sfntsStream.Write(data, 0, data.Length);
			}
			sfntsStream.Flush();
			// Rewinds so SfntFile parses from the first byte of the joined data.
			sfntsStream.Seek(0, SeekOrigin.Begin);

			trueType = new SfntFile(sfntsStream);

			PsArray bbox = (PsArray)psFont.GetFontEntry("FontBBox");
			int left = ((INumericObject)bbox[0]).IntValue;
			int bottom = ((INumericObject)bbox[1]).IntValue;
			int right = ((INumericObject)bbox[2]).IntValue;
			int top = ((INumericObject)bbox[3]).IntValue;
			// FontBBox is [left bottom right top]; for example [-100 -200 900 800] gives a
			// rectangle at (-100, -200) that is 1000 wide and 1000 high.
			boundingBox = new Rectangle(left, bottom, right - left, top - bottom);
			// A zero width counts as a missing box, so the TrueType bounds are used instead.
			if (boundingBox.Width == 0) {
				boundingBox = trueType.Bounds;
			}
			unitsPerEm = trueType.UnitsPerEm;
			weight = trueType.WeightClass;
			size = trueType.FontRevision;

			IFontObject entry = psFont.GetFontEntry("FontName");
			if(entry != null) {
				fullName = ((PsName)entry).Value;
			}
			// Names are looked up in order: FontName, then FontInfo FullName, then the TrueType
			// full name; each later source is tried only while the name is still empty.
			if (fullName == "") {
				if((entry = psFont.GetFontInfoEntry("FullName")) != null) {
					fullName = ((PsString)entry).Value;
				}
			}
			if ((entry = psFont.GetFontInfoEntry("FamilyName")) != null) {
				familyName = ((PsString)entry).Value;
			}
			if (fullName == "") {
				fullName = trueType.FullName;
			}
			if (familyName == "") {
				familyName = trueType.FontFamily;
			}

			kind = FontTableTag.Type42;
			// A TrueType glyph count of zero falls back to the count from the PostScript font.
			if (trueType.GlyphCount != 0) {
				charCount = trueType.GlyphCount;
			} else {
				charCount = psFont.GlyphCount;
			}
			encoding = new GlyphEncoding(psFont.GetFontEntry("Encoding"), psFont.GetFontEntry("CharStrings") as PsDictionary, charCount);
			selection = trueType.Panose;
			// When the TrueType flags report both permissions set, the PostScript font's embedding
			// rights replace them.
			if (selection.EmbeddingAllowed && selection.NoSubsetting) {
				selection = psFont.EmbeddingRights;
			}

			if ((entry = psFont.GetFontInfoEntry("ItalicAngle")) != null) {
				italicAngle = ((INumericObject)entry).RealValue;
			}
			// Zero is treated as unset for the angle and the underline values, so the TrueType
			// value is taken instead.
			if (italicAngle == 0) {
				italicAngle = trueType.ItalicAngle;
			}
			if ((entry = psFont.GetFontInfoEntry("UnderlinePosition")) != null) {
				underlinePosition = ((INumericObject)entry).IntValue;
			}
			if (underlinePosition == 0) {
				underlinePosition = trueType.UnderlinePosition;
			}
			if ((entry = psFont.GetFontInfoEntry("UnderlineThickness")) != null) {
				underlineThickness = ((INumericObject)entry).IntValue;
			}
			if (underlineThickness == 0) {
				underlineThickness = trueType.UnderlineThickness;
			}
			copyright = psFont.Copyright;
			if (copyright == null) {
				copyright = trueType.Copyright;
			}
			version = psFont.Version;
			if (version == null) {
				version = trueType.Version;
			}
			charMap = trueType.Hinting;
		}


		public override void Save(Stream stream, IFontInfo info) {
			// After a subset, the trimmed TrueType font is written to a new stream and embedded as
			// the sfnts data before the PostScript font is saved.
			if (subsetPending) {
				sfntsStream = new MemoryStream();
				trueType.Save(sfntsStream, info);
				psFont.EmbedSfnts(sfntsStream);
				subsetPending = false;
			}
			psFont.Save(stream, PostScriptName);
		}

		internal override void SubsetGlyphs(List<int> glyphs, IFontInfo info) {
			subsetPending = true;
			// One prefix is shared so that both parts of the font carry the same subset name.
			string prefix = Font.CreateSubsetPrefix(info);
			trueType.Subset(glyphs, prefix, info);
			// Bounds, name and glyph count are read again because subsetting changed the TrueType
			// font.
			boundingBox = trueType.Bounds;
			fullName = trueType.FullName;
			charCount = trueType.GlyphCount;
			psFont.Subset(glyphs, encoding, prefix, info);
		}

		public override Rectangle GetBounds(int glyph) {
			return trueType.GetBounds(glyph);
		}

		public override int Width(int glyph) {
			return trueType.GetAdvanceWidth(glyph);
		}

		public override CodeMap GlyphNames {
			get {
				return trueType.GetKerning();
			}
		}

		/// <summary>
		/// PDF Character encodings.
		/// </summary>
		public override Encoding Encoding {
			get {
				return encoding;
			}
		}

		public override PenDefaults Outlines {
			get { 
				throw new NotSupportedException(); 
			}
		}

		/// <summary>
		/// (Optional) A dictionary that defines the font widths.
		/// </summary>
		public override FontMetrics2 Hints {
			get {
				return null;
			}
		}

		public PsDictionary Source {
			get {
				return psFont.FontDictionary;
			}
		}

		internal override GlyphData GetGlyph(int glyph) {
			return trueType.GetGlyphData(glyph);
		}

		[FontMetadata(FontEncodingKind.Family, 13)]
		public override int Ascent2 {
			get {
				return trueType.Ascender;
			}
		}

		[FontMetadata(FontEncodingKind.Family, 14)]
		public override int Descent2 {
			get {
				return trueType.Descender;
			}
		}

		[FontMetadata(FontEncodingKind.Family, 21)]
		public override string PostScriptName {
			get {
				return trueType.FontSubfamily;
			}
		}

		/// <summary>
		/// Exposes the parsed TrueType font for IFontHolder; the base class reads its OS/2 table
		/// and LineGap through it.
		/// </summary>
		public SfntFile Kind {
			get {
				return trueType;
			}
		}

		public override void Close() {
			psFont.Close();
		}

	}
}

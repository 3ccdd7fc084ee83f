/*
 * Presents a Type 1 font through the Font base class and the glyph interfaces. The constructor
 * strips the stream's wrapper, parses it with Type1Font2 and copies bounding box, names, weight,
 * FontInfo metrics, Private values and an encoding into fields. A glyph request maps an index or
 * code to a name, the name to decrypted charstring bytes (cached), those bytes to an
 * IntegerOperandReader, and that reader to a GlyphData executed once and cached by name. Saving,
 * subsetting and hint metrics go to the parsed font file, with hints built on first use.
 */
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System.Drawing;
using System.IO;
using System;
using System.Collections.Generic;
using System.Collections;

namespace Dalronia.Fonts {
	internal class Type1Font3 : Font, IGlyphMetrics, IGlyphSource {
		#region Private fields
		/// <summary>
		/// Executed glyphs keyed by glyph name; filled by GetGlyph.
		/// </summary>
		System.Collections.Generic.Dictionary<string, GlyphData> glyphCache = new System.Collections.Generic.Dictionary<string, GlyphData>();
		private int lenIV = 4; // number of 'random' bytes in each CharStrings glyph
		/// <summary>
		/// Decrypted Subrs bytes keyed by boxed subroutine index; a missing key reads as null,
		/// which is what marks an entry as not yet loaded.
		/// </summary>
		System.Collections.Hashtable subrCache = new Hashtable();
		/// <summary>
		/// Decrypted charstring bytes keyed by glyph name, following the same null rule.
		/// </summary>
		System.Collections.Hashtable charStringCache = new Hashtable();
		private Type1Font2 fontFile;
		private PsArray subrs;
		private GlyphEncoding encoding;
		private double stdVW;
		private double stdHW;
		/// <summary>
		/// Filled through ref arguments by WriteFontData during Save and exposed read-only below.
		/// </summary>
		private int lastBlockStart;
		private int lastBlockEnd;
		private int lastBlockLength;
		Type1Hints hints;
		#endregion
		public Type1Font3(Stream stream, FontSource source)
			: base(source) {
			fontFile = new Type1Font2(StreamDecoder.RemoveWrapper(stream));
			PsArray bbox = (PsArray)fontFile.GetFontEntry("FontBBox");
			INumericObject left = (INumericObject)bbox[0];
			INumericObject bottom = (INumericObject)bbox[1];
			INumericObject right = (INumericObject)bbox[2];
			INumericObject top = (INumericObject)bbox[3];
			// Built from [left bottom right top]: [-50 -200 1000 900] gives origin (-50, -200),
			// width 1050, height 1100.
			boundingBox = new Rectangle(left.IntValue, bottom.IntValue, right.IntValue - left.IntValue, top.IntValue - bottom.IntValue);
			// Name fallback: FontName, then the parser's FullName, then FontInfo FullName; the
			// family defaults to that result unless FontInfo has FamilyName, and an empty full
			// name finally takes the family name.
			IFontObject entry = fontFile.GetFontEntry("FontName");
			if (entry != null)
				fullName = ((PsName)entry).Value;
			if (fullName == "")
				fullName = fontFile.FontState.FullName;
			if (fullName == "") {
				entry = fontFile.GetFontInfoEntry("FullName");
				if (entry != null)
					fullName = ((PsString)entry).Value;
			}
			familyName = fullName;
			entry = fontFile.GetFontInfoEntry("FamilyName");
			if (entry != null)
				familyName = ((PsString)entry).Value;
			if (fullName == "")
				fullName = familyName;
			entry = fontFile.GetFontInfoEntry("Weight");
			if (entry != null)
				weight = FontWeightParser.Parse(((PsString)entry).Value);
			entry = fontFile.GetFontInfoEntry("ItalicAngle");
			if (entry != null)
				italicAngle = ((INumericObject)entry).RealValue;
			entry = fontFile.GetFontInfoEntry("UnderlinePosition");
			if (entry != null)
				underlinePosition = ((INumericObject)entry).IntValue;
			entry = fontFile.GetFontInfoEntry("UnderlineThickness");
			if (entry != null)
				underlineThickness = ((INumericObject)entry).IntValue;
			// FontMatrix is read among the FontInfo entries; unitsPerEm is the inverse of the x
			// scale, so 0.001 gives 1000, and size is 100 when both scales are equal.
			entry = fontFile.GetFontInfoEntry("FontMatrix");
			if (entry != null) {
				PsArray matrix = (PsArray)entry;
				double scaleX = ((INumericObject)matrix[0]).RealValue;
				double scaleY = ((INumericObject)matrix[3]).RealValue;
				size = (scaleX / scaleY) * 100;
				unitsPerEm = (int)(1 / scaleX);
			} else {
				unitsPerEm = 1000;
			}
			// Overrides the default count of lead bytes that decryption skips.
			entry = fontFile.GetPrivateEntry("lenIV");
			if (entry != null) {
				lenIV = ((PdfInteger)entry).IntValue;
			}
			subrs = (PsArray)fontFile.GetPrivateEntry("Subrs");
			kind = FontTableTag.Type1;
			glyphCount = fontFile.GlyphCount;
			// Built once glyphCount is known; SubsetGlyphs rebuilds it the same way.
			encoding = new GlyphEncoding(fontFile.GetFontEntry("Encoding"), fontFile.GetFontEntry("CharStrings") as PsDictionary, glyphCount);
			// Only the first entry of StdHW and StdVW is kept; an empty or missing array leaves
			// the value at 0.
			entry = fontFile.GetPrivateEntry("StdHW");
			if (entry != null) {
				PsArray stems = entry as PsArray;
				if (stems.Count != 0) {
					stdHW = (stems[0] as INumericObject).RealValue;
				}
			}
			entry = fontFile.GetPrivateEntry("StdVW");
			if (entry != null) {
				PsArray stems = entry as PsArray;
				if (stems.Count != 0) {
					stdVW = (stems[0] as INumericObject).RealValue;
				}
			}
			selection = fontFile.EmbeddingRights;
			copyright = fontFile.Copyright;
			version = fontFile.Version;
		}
		/// <summary>
		/// Decodes and runs a charstring only on the first request for a name; later calls return
		/// the same GlyphData object.
		/// </summary>
		public GlyphData GetGlyph(string name) {
			if (!glyphCache.ContainsKey(name)) {
				CharStringDecoder decoder = GetCharStringByName(name);
				GlyphData glyph = new GlyphData(decoder);
				decoder.Execute(glyph);
				glyphCache[name] = glyph;
			}
			return glyphCache[name];
		}
		public CharStringDecoder GetCharStringByIndex(int index) {
			string name = encoding.GetName(index);
			return GetCharStringByName(name);
		}
		public CharStringDecoder GetCharStringByCode(int code) {
			return GetCharStringByName(encoding.GlyphNameOf(code));
		}
		/// <summary>
		/// Throws when the font has no charstring of that name; the reader is given the glyph's
		/// code from the encoding and this font as its source.
		/// </summary>
		private CharStringDecoder GetCharStringByName(string name) {
			byte[] data;
			if (charStringCache[name] == null) {
				PsString charString = fontFile.GetCharString(name);
				if (charString == null)
					throw new Exception("Incorrect CharString");
				charStringCache[name] = data = StreamDecoder.DecryptBytes(charString.Value, CharStringLeadBytes);
			} else {
				data = (byte[])charStringCache[name];
			}
			IntegerOperandReader reader = new IntegerOperandReader(data, encoding.GetCodeByName(name), this);
			return reader;
		}
		/// <summary>
		/// Ignores info and writes with default flags.
		/// </summary>
		public override void Save(Stream stream, IFontInfo info) {
			Save(stream, FontFlags.Default);
		}
		public void Save(Stream stream, FontFlags flags) {
			fontFile.WriteFontData(stream, flags, ref lastBlockStart, ref lastBlockEnd, ref lastBlockLength);
		}
		/// <summary>
		/// Adds glyph 0 to the caller's list when absent, so it is always kept. The font file
		/// subsets itself and returns a prefix put before the full name; glyph count and encoding
		/// are then rebuilt from the reduced font data.
		/// </summary>
		internal override void SubsetGlyphs(List<int> glyphs, IFontInfo info) {
			if (!glyphs.Contains(0))
				glyphs.Add(0);
			string prefix = fontFile.Subset(glyphs, encoding, info);
			this.fullName = prefix + this.fullName;
			glyphCount = glyphs.Count;
			encoding = new GlyphEncoding(fontFile.GetFontEntry("Encoding"), fontFile.GetFontEntry("CharStrings") as PsDictionary, glyphCount);
		}
		public Rectangle GetBounds(string name) {
			return GetGlyph(name).Bounds;
		}
		public override Rectangle GetBounds(int index) {
			return GetBounds(encoding.GetName(index));
		}
		public int Width(string name) {
			return GetGlyph(name).Width;
		}
		public override int Width(int index) {
			return Width(encoding.GetName(index));
		}
		public List<string> CharStringNames {
			get {
				return fontFile.GlyphNames;
			}
		}

		/// <summary>
		/// Same decrypt-on-first-use cache as charstrings, keyed by subroutine index; throws when
		/// the Subrs entry holds a null string.
		/// </summary>
		private byte[] GetSubrData(int subrIndex) {
			byte[] data;
			if (subrCache[subrIndex] == null) {
				string subr = ((PsString)subrs[subrIndex]).Value;
				if (subr == null)
					throw new Exception("Incorrect SubRoutine number");
				subrCache[subrIndex] = data = StreamDecoder.DecryptBytes(subr, CharStringLeadBytes);
			} else {
				data = (byte[])subrCache[subrIndex];
			}
			return data;
		}
		/// <summary>
		/// Subroutine readers start with code 0; this overload links the reader to the calling
		/// decoder, the next one to this font.
		/// </summary>
		public CharStringDecoder GetLocalSubr(int subrIndex, int index, CharStringDecoder parentDecoder) {
			return new IntegerOperandReader(GetSubrData(subrIndex), 0, parentDecoder);
		}
		public CharStringDecoder GetLocalSubr(int subrIndex) {
			return new IntegerOperandReader(GetSubrData(subrIndex), 0, this);
		}

		public int LastBlockStart {
			get { return lastBlockStart; }
		}
		public int LastBlockEnd {
			get { return lastBlockEnd; }
		}
		public int LastBlockLength {
			get { return lastBlockLength; }
		}

		public double Descent {
			get { return stdVW; }
		}
		public double Ascent {
			get { return stdHW; }
		}
		public int CharStringLeadBytes {
			get { return lenIV; }
		}

		public override CodeMap GlyphNames {
			get { return new CodeMap(); }
		}

		public override Encoding Encoding {
			get { return encoding; }
		}

		/// <summary>
		/// Built from the font file, bounding box and unitsPerEm on first access and reused
		/// afterwards; the metadata properties below all read from it.
		/// </summary>
		public override FontMetrics2 Hints {
			get {
				if (hints == null) {
					hints = new Type1Hints(fontFile, boundingBox, unitsPerEm);
				}
				return hints;
			}
		}

		public PsDictionary Source {
			get { return fontFile.FontDictionary; }
		}

		public List<string> GetCharStringTokens(string name) {
			return GetCharStringByName(name).DecodeOperators();
		}

		/// <summary>
		/// The index goes through the encoding to a name, so the name-keyed cache serves both
		/// paths.
		/// </summary>
		internal override GlyphData GetGlyph(int index) {
			string name = this.encoding.GetName(index);
			return GetGlyph(name);
		}

		[FontMetadata(FontEncodingKind.Family, 15)]
		public override int CapHeight {
			get {
				return Hints.CapHeight;
			}
		}
		[FontMetadata(FontEncodingKind.Family, 16)]
		public override int XHeight {
			get {
				return Hints.LineHeight;
			}
		}
		[FontMetadata(FontEncodingKind.Family, 13)]
		public override int Ascent2 {
			get {
				return Hints.Ascender;
			}
		}
		[FontMetadata(FontEncodingKind.Family, 14)]
		public override int Descent2 {
			get {
				return Hints.Descender;
			}
		}
		public override void Close() {
			fontFile.Close();
		}
	}
}

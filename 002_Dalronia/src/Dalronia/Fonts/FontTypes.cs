/*
 * Provides the Font types for OpenType fonts with CFF outlines, CID-keyed sfnt fonts, Type 1, bare
 * CFF and Type 3 programs. Each constructor parses or accepts the underlying program and copies
 * its header values into base-class properties. Per-glyph members then delegate to that program,
 * backed by lazily built caches of glyph paths, decrypted charstrings, encodings and hint-derived
 * metrics. The CFF and Type 1 types also answer charstring and subroutine lookups, so a
 * CffOperandReader can resolve calls back into its font while it runs. Subset changes the
 * underlying program and refreshes only the properties it names, and Close releases the programs.
 */
using CffOperandReader = Dalronia.Fonts.CharStringDecoder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace Dalronia.Fonts {
	/// <summary>
	/// Keeps the sfnt file and the parsed data of its Cff table side by side. Values come from the
	/// CFF data first, and from the sfnt tables when the CFF value is a default.
	/// </summary>
	internal class CffFontWithDescriptor : Font, IFontHolder, ICffGlyphSource, IGlyphMetrics {
		private FontFile fontFile;
		private CffFont2 cff;
		private ArrayMetrics metrics;
		private CombinedCmapEncoding encoding;

		public CffFontWithDescriptor(Stream stream, URI uri)
			: base(uri) {
			fontFile = new FontFile(stream);
			Initialize();
		}

		public CffFontWithDescriptor(FontFile file, URI uri)
			: base(uri) {
			fontFile = file;
			Initialize();
		}

		private void Initialize() {
			// The cast assumes the Cff table is a GlyphTable2; any other table type makes
			// construction throw.
			GlyphTable2 ct2 = (GlyphTable2)fontFile.GetTable(TableTag.Cff);
			cff = ct2.Glyphs;

			// Each CFF value that equals a default is replaced by the file's value: a zero-width
			// box, 1000 units per em, angle 0, weight 400, width 100 percent, or empty names. For
			// example, a CFF UnitsPerEm of 1000 with a file value of 2048 yields 2048, while a CFF
			// value of 2048 is kept.
			Bbox = cff.FontBBox;
			if (Bbox.Width == 0) Bbox = fontFile.FontBBox;
			this.UnitsPerEm = cff.UnitsPerEm;
			if (UnitsPerEm == 1000) this.UnitsPerEm = fontFile.UnitsPerEm;
			this.ItalicAngle = cff.ItalicAngleValue;
			if (ItalicAngle == 0.0) this.ItalicAngle = fontFile.ItalicAngle;
			this.Weight = cff.WeightClass;
			if (Weight == 400) this.Weight = fontFile.WeightClass;
			this.Widths = cff.ScalePercent;
			if (Widths == 100.0) this.Widths = fontFile.Stretch;
			this.FontFullName = cff.PostScriptName;
			this.Familyname = cff.FontFamily;
			if (FontFullName == "") this.FontFullName = fontFile.FullName;
			if (Familyname == "") this.Familyname = fontFile.FontFamily;
			this.EnumType = FontKind.OpenTypeCff;
			this.NumGlyphs = cff.GlyphCount;
			this.Flags = fontFile.Style;
			this.UnderlinePosition = cff.UnderlinePosition;
			this.UnderlineThickness = cff.UnderlineThickness;
			// The thickness is replaced together with the position, so both always come from one
			// source, even when the CFF thickness is nonzero.
			if (this.UnderlinePosition == 0) {
				this.UnderlinePosition = fontFile.UnderlinePosition;
				this.UnderlineThickness = fontFile.UnderlineThickness;
			}
			// The literal "<Not Specified>" marks a CFF string as absent.
			if (cff.Copyright != "<Not Specified>") {
				this.Copyright = cff.Copyright;
			} else {
				this.Version = fontFile.Version;
			}
			// A CFF version string gets the prefix "Version ", so "1.0" becomes "Version 1.0".
			if (cff.Version != "<Not Specified>") {
				this.Version = "Version " + cff.Version;
			} else {
				this.Version = fontFile.Version;
			}
			
			encoding = fontFile.Encoding;
			// The CFF's own encoding is registered as the fallback of the cmap-based encoding
			// taken from the file.
			encoding.SetFallbackEncoding(cff.Encoding);
			FontStemValue = fontFile.Ranges;
		}

		public override void Save(Stream stream, IFontStamp stamp) {
			fontFile.Save(stream, stamp);
		}

		/// <summary>
		/// Subsetting rewrites the file's tables, so cff is reloaded from the new Cff table. The
		/// bounds here come from fontFile, not from the CFF data as in Initialize.
		/// </summary>
		internal override void Subset(List<int> glyphs, IFontStamp stamp) {
			fontFile.Subset(glyphs, stamp);
			cff = (fontFile.GetTable(TableTag.Cff) as GlyphTable2).Glyphs;
			this.Bbox = fontFile.FontBBox;
			this.FontFullName = fontFile.FullName;
			this.NumGlyphs = fontFile.GlyphCount;
		}

		#region IFontHolder Members

		public override Rectangle BBox(int glyph) {
			return cff.GetBoundingBox(glyph);
		}

		/// <summary>
		/// The sfnt advance width is preferred. A result of 0 is treated as absent and the CFF
		/// width is returned instead, so a glyph whose real advance is 0 also gets the CFF value.
		/// </summary>
		public override  int Width(int glyph) {
			int i = fontFile.GetAdvanceWidth(glyph);
			if (i == 0) {
				return cff.GetAdvanceWidth(glyph);
			}
			return i;
		}

		public override  KerningTable PrivateData {
			get {
				return fontFile.GetKerning();
			}
		}

		public override Encoding Encoding {
			get {
				return encoding;
			}
		}

		public override Placeholder Outlines {
			get { throw new NotSupportedException(); }
		}

		public override FontMetrics Metrics {
			get {
				// Built once; when the file has no BaselineValues array, the metrics are built
				// from this font alone.
				if (metrics == null) {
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

		#endregion
		#region Public Member
		/// <summary>
		/// These lookups let a charstring reader resolve local and global subroutine calls through
		/// the CFF data; the calling reader is passed on as parent.
		/// </summary>
		public CffOperandReader GetCharString(int index, int glyph, CffOperandReader parent) {
			return cff.GetCharString(index, glyph, parent);
		}

		public CffOperandReader GetCharString(int index) {
			return cff.GetCharString(index);
		}

		public CffOperandReader GetGlobalSubr(int index, CffOperandReader parent) {
			return cff.GetGlobalSubr(index, parent);
		}
		public CffOperandReader GetCharStringByCode(int code) {
			return cff.GetCharStringByCode(code);
		}
		public CffOperandReader GetGlobalSubr(int index) {
			return cff.GetGlobalSubr(index);
		}

		public FontFile Program {
			get {
				return fontFile;
			}
		}
		#endregion
		internal override PathBuilder GetGlyph(int glyph) {
			return cff.GetGlyphMetrics(glyph);
		}

		#region properties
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

		public double StemV {
			get {
				return cff.StdVw;
			}
		}

		public double StemH {
			get {
				return cff.StdHw;
			}
		}

		/// <summary>
		/// CID-keyed CFF data is always reported as not embeddable. With no CFF data, the answer
		/// comes from the base rules.
		/// </summary>
		public override bool IsEmbeddable {
			get {
				if (cff != null && cff.isCidFont)
					return false;
				return base.IsEmbeddable;
			}
		}

		public CffFont2 FontData {
			get {
				return cff;
			}
		}
		#endregion
		#region IDisposable Members

		/// <summary>
		/// The file and the CFF data held apart from it are both closed.
		/// </summary>
		public override void Close() {
			fontFile.Close();
			cff.Close();
		}

		#endregion
	}

	/// <summary>
	/// Same pattern as the sfnt CID wrapper, but over a FontFile; every value and per-glyph query
	/// comes from that file.
	/// </summary>
	internal class CidFontType0 : Font, IFontHolder {
		private FontFile fontFile;
		private ArrayMetrics metrics;

		public CidFontType0(Stream stream, URI uri)
			: base(uri) {
			fontFile = new FontFile(stream);
			Initialize();
		}

		public CidFontType0(FontFile fontFile, URI uri)
			: base(uri) {
			this.fontFile = fontFile;
			Initialize();
		}

		/// <summary>
		/// Copies the header values once; Subset later refreshes only the bounds, name and glyph
		/// count.
		/// </summary>
		private void Initialize() {
			this.Bbox = fontFile.FontBBox;
			this.UnitsPerEm = fontFile.UnitsPerEm;
			this.ItalicAngle = fontFile.ItalicAngle;
			this.Weight = fontFile.WeightClass;
			this.Widths = fontFile.Stretch;
			this.FontFullName = fontFile.FullName;
			this.Familyname = fontFile.FontFamily;
			this.EnumType = FontKind.CIDFontType0;
			this.NumGlyphs = fontFile.GlyphCount;
			this.Flags = fontFile.Style;
			this.UnderlinePosition = fontFile.UnderlinePosition;
			this.UnderlineThickness = fontFile.UnderlineThickness;
			this.Copyright = fontFile.Copyright;
			this.Version = fontFile.Version;
			this.FontStemValue = fontFile.Ranges;
		}

		public override void Save(Stream stream, IFontStamp stamp) {
			fontFile.Save(stream, stamp);
		}
		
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

		/// <summary>
		/// Returned from the file on every call rather than cached here.
		/// </summary>
		public override Encoding Encoding {
			get {
				return fontFile.Encoding;
			}
		}

		public override Placeholder Outlines {
			get { throw new NotSupportedException(); }
		}

		public override FontMetrics Metrics {
			get {
				if (metrics == null) {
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
		#endregion

		public FontFile Program {
			get {
				return fontFile;
			}
		}

		internal override PathBuilder GetGlyph(int glyph) {
			return fontFile.GetGlyphPath(glyph);
		}

		[FontKey(FontKeyKind.Font, 21)]
		public override string PostScriptName {
			get {
				return fontFile.SubFamily;
			}
		}

		#region IDisposable Members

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
		public override void Close() {
			fontFile.Close();
		}

		#endregion
	}

	internal class Type1Font : Font, IGlyphMetrics, IType1Source {
		private Type1Font2 font;
		private PsArray subrs;
		private Type1CustomEncoding encoding;

		double stemV;
		double stemH;
		private int length1;
		private int length2;
		private int length3;

		/// <summary>
		/// The stream is first decoded by FontDecoder. The top, FontInfo and Private dictionaries
		/// are then read, and each cast assumes the entry has the expected PostScript type.
		/// </summary>
		public Type1Font(Stream stream, URI uri)
			: base(uri) {
			font = new Type1Font2(FontDecoder.Decode(stream));
			PsArray fontBBox = (PsArray)font.GetTopEntry("FontBBox");
			NumberObject l = (NumberObject)fontBBox[0];
			NumberObject b = (NumberObject)fontBBox[1];
			NumberObject r = (NumberObject)fontBBox[2];
			NumberObject t = (NumberObject)fontBBox[3];
			// FontBBox holds left, bottom, right and top. For example, [-50 -200 1000 900] gives x
			// -50, y -200, width 1050 and height 1100.
			this.Bbox = new Rectangle(l.AsInt, b.AsInt, r.AsInt - l.AsInt, t.AsInt - b.AsInt);
			DictValue p = font.GetTopEntry("FontName");
			if (p != null)
				this.FontFullName = ((PsName)p).Value;
			// While the name is still empty, it is taken in turn from the FontName entry, the font
			// resources, the FontInfo FullName and finally the family name. The family name
			// defaults to the full name found so far.
			if (FontFullName == "")
				this.FontFullName = font.FontResources.FontName;
			if (FontFullName == "") {
				if ((p = font.GetFontInfoEntry("FullName")) != null)
					this.FontFullName = ((PsString)p).Value;
			}
			Familyname = this.FontFullName;
			if ((p = font.GetFontInfoEntry("FamilyName")) != null)
				this.Familyname = ((PsString)p).Value;
			if (this.FontFullName == "")
				this.FontFullName = Familyname;
			if ((p = font.GetFontInfoEntry("Weight")) != null)
				this.Weight = FontWeight.Parse(((PsString)p).Value);
			if ((p = font.GetFontInfoEntry("ItalicAngle")) != null) {
				this.ItalicAngle = ((NumberObject)p).AsDouble;
			}
			if ((p = font.GetFontInfoEntry("UnderlinePosition")) != null) {
				UnderlinePosition = ((NumberObject)p).AsInt;
			}
			if ((p = font.GetFontInfoEntry("UnderlineThickness")) != null) {
				UnderlineThickness = ((NumberObject)p).AsInt;
			}
			// The width percent is the horizontal scale divided by the vertical scale, times 100.
			// Units per em is the reciprocal of the horizontal scale, truncated by the cast. For
			// example, a matrix starting 0.001 0 0 0.001 gives 100 percent and 1000 units. Without
			// a matrix entry, 1000 units is assumed.
			if ((p = font.GetFontInfoEntry("FontMatrix")) != null) {
				PsArray m = (PsArray)p;
				double m11 = ((NumberObject)m[0]).AsDouble;
				double m22 = ((NumberObject)m[3]).AsDouble;
				this.Widths = m11 / m22 * 100.0;
				UnitsPerEm = (int)(1 / m11);
			} else {
				UnitsPerEm = 1000;
			}
			// lenIV starts at 4 from its field initializer, which runs before this body, so a
			// Private lenIV entry only overrides it. Every later charstring and subroutine
			// decryption uses this value.
			if ((p = font.GetPrivateEntry("lenIV")) != null) {
				lenIV = ((PsInteger)p).AsInt;
			}
			subrs = (PsArray)font.GetPrivateEntry("Subrs");
			this.EnumType = FontKind.Type1;
			this.NumGlyphs = font.GlyphCount;
			// Needs NumGlyphs set first; the encoding maps codes and glyph indices to the
			// charstring names used by the lookups below.
			this.encoding = new Type1CustomEncoding(font.GetTopEntry("Encoding"), font.GetTopEntry("CharStrings") as PsDictionary, NumGlyphs);

			PsArray stdValues;
			// Only the first entry of StdHW and StdVW is kept; an absent or empty array leaves
			// that stem at 0.
			if ((p = font.GetPrivateEntry("StdHW")) != null) {
				stdValues = p as PsArray;
				if (stdValues.Count != 0)
					this.stemH = (stdValues[0] as NumberObject).AsDouble;
			}

			if ((p = font.GetPrivateEntry("StdVW")) != null) {
				stdValues = p as PsArray;
				if (stdValues.Count != 0)
					this.stemV = (stdValues[0] as NumberObject).AsDouble;
			}

			Flags = font.EmbeddingRights;
			this.Copyright = font.Copyright;
			this.Version = font.Version;
		}

		#region Glyph programs

		/// <summary>
		/// A glyph's path is computed once per name, by running its charstring into a PathBuilder,
		/// and later calls are served from glyphCache.
		/// </summary>
		public PathBuilder GetGlyph(string glyphName) {
			if (!glyphCache.ContainsKey(glyphName)) {
				CffOperandReader glyphProgram = LoadCharString(glyphName);
				PathBuilder builder = new PathBuilder(glyphProgram);
				glyphProgram.Execute(builder);
				glyphCache[glyphName] = builder;
			}

			return glyphCache[glyphName];
		}

		public CffOperandReader LoadCharString(int glyph) {
			string w = encoding.GetName(glyph);
			return LoadCharString(w);
		}
		public CffOperandReader GetCharStringByCode(int code) {
			return LoadCharString(encoding.GetNameForCode(code));
		}
		/// <summary>
		/// Decrypted charstring bytes are cached per name in a Hashtable, whose indexer yields null
		/// for a missing key. A name with no charstring throws. The reader gets the glyph index and
		/// this font, so its subroutine calls come back to GetCharString here.
		/// </summary>
		private CffOperandReader LoadCharString(string glyphName) {
			byte[] charStringAsBytes;
			if (charStringCache[glyphName] == null) {
				PsString charString = font.GetCharString(glyphName);
				if (charString == null) throw new Exception("Incorrect CharString");
				charStringCache[glyphName] = charStringAsBytes = FontDecoder.Decrypt(charString.Value, LenIV);
			} else {
				charStringAsBytes = (byte[])charStringCache[glyphName];
			}
			CffIntegerReader _glyphProgram = new CffIntegerReader(charStringAsBytes, encoding.GetGlyphIndex(glyphName), this);
			return _glyphProgram;
		}
		#endregion
		#region IFont Members

		/// <summary>
		/// The stamp is ignored; saving always goes through the default visitor.
		/// </summary>
		public override void Save(Stream stream, IFontStamp stamp) {
			this.Save(stream, GlyphVisitor.Default);
		}

		public void Save(Stream stream, GlyphVisitor visitor) {
			// ReadGlyphBox writes the three section lengths through the ref arguments, so Length1
			// to Length3 stay 0 until Save has run.
			font.ReadGlyphBox(stream, visitor, ref length1, ref length2, ref length3);
		}

		/// <summary>
		/// Glyph 0 is added to the caller's list when absent, so the list itself changes and
		/// NumGlyphs counts the addition. A request for glyphs 5 and 9 yields 3. The name returned
		/// by the subsetter is prefixed to the full name, and the encoding is rebuilt from the
		/// rewritten dictionaries.
		/// </summary>
		internal override void Subset(List<int> glyphs, IFontStamp stamp) {
			if (!glyphs.Contains(0))
				glyphs.Add(0);
			string newFontName = font.Subset(glyphs, encoding, stamp);
			FontFullName = newFontName + FontFullName;
			NumGlyphs = glyphs.Count;
			this.encoding = new Type1CustomEncoding(font.GetTopEntry("Encoding"), font.GetTopEntry("CharStrings") as PsDictionary, NumGlyphs);
		}
		#endregion
		#region Public Function and member

		public Rectangle BBox(string glyphName) { return GetGlyph(glyphName).BBox; }
		public override Rectangle BBox(int glyph) { return this.BBox(encoding.GetName(glyph)); }
		public int Width(string glyphName) { return GetGlyph(glyphName).Width; }
		public override int Width(int glyph) { return this.Width(encoding.GetName(glyph)); }

		public List<string> GlyphNames {
			get {
				return font.GlyphNames;
			}
		}

		/// <summary>
		/// Subroutines are decrypted with the same LenIV as charstrings and cached per index in
		/// subrCache.
		/// </summary>
		private byte[] LoadSubroutine(int index) {
			byte[] subRoutine;
			if (subrCache[index] == null) {
				string subr = ((PsString)subrs[index]).Value;
				if (subr == null) throw new Exception("Incorrect SubRoutine number");
				subrCache[index] = subRoutine = FontDecoder.Decrypt(subr, LenIV);
			} else {
				subRoutine = (byte[])subrCache[index];
			}
			return subRoutine;
		}

		/// <summary>
		/// The glyph argument is unused. The reader gets 0 where LoadCharString passes a glyph
		/// index, and the caller as parent; the one-argument form makes this font the parent.
		/// </summary>
		public CffOperandReader GetCharString(int index, int glyph, CffOperandReader parent) { return new CffIntegerReader(this.LoadSubroutine(index), 0, parent); }
		public CffOperandReader GetCharString(int index) { return new CffIntegerReader(this.LoadSubroutine(index), 0, this); }
		/// <summary>
		/// Type 1 programs have no global subroutines, so both lookups always throw.
		/// </summary>
		public CffOperandReader GetGlobalSubr(int index, CffOperandReader parent) { throw new NotSupportedException(); }
		public CffOperandReader GetGlobalSubr(int index) { throw new NotSupportedException(); }

		public int Length1 { get { return length1; } }
		public int Length2 { get { return length2; } }
		public int Length3 { get { return length3; } }
		public double StemV { get { return stemV; } }
		public double StemH { get { return stemH; } }
		public int LenIV {
			get {
				return lenIV;
			}
		}
		#endregion

		#region IFontHolder Members

		public override KerningTable PrivateData {
			get {
				return new KerningTable();
			}
		}

		public override Encoding Encoding {
			get {
				return encoding;
			}
		}

		public override Placeholder Outlines {
			get { throw new NotSupportedException(); }
		}

		public override FontMetrics Metrics {
			get {
				// Built once from the program, its box and its units per em. Ascent, descent, cap
				// height and x-height below all read these hints.
				if (hints == null) {
					hints = new BlueZoneHints(font, Bbox, UnitsPerEm);
				}
				return hints;
			}
		}

		#endregion

		public PsDictionary CharStrings {
			get {
				return font.TopDict;
			}
		}

		public List<string> GetOperatorNames(string glyphName) {
			return LoadCharString(glyphName).GetOperatorNames();
		}

		internal override PathBuilder GetGlyph(int glyph) {
			return GetGlyph(encoding.GetName(glyph));
		}

		#region properties
		[FontKey(FontKeyKind.Font, 15)]
		public override int CapHeight {
			get {
				return Metrics.CapHeight;
			}
		}

		[FontKey(FontKeyKind.Font, 16)]
		public override int XHeight {
			get {
				return Metrics.XHeight;
			}
		}

		[FontKey(FontKeyKind.Font, 13)]
		public override int Ascent {
			get {
				return Metrics.Ascent;
			}
		}

		[FontKey(FontKeyKind.Font, 14)]
		public override int Descent {
			get {
				return Metrics.Descent;
			}
		}
		#endregion
		private readonly Dictionary<string, PathBuilder> glyphCache
			= new Dictionary<string, PathBuilder>();

		int lenIV = 4;
		private readonly Hashtable subrCache = new Hashtable();
		private readonly Hashtable charStringCache = new Hashtable();
		BlueZoneHints hints;

		#region IDisposable Members
		public override void Close() {
			font.Close();
		}

		#endregion
	}

	/// <summary>
	/// Wraps a bare CFF program with no sfnt tables, so every value comes from the CFF data. The
	/// embedding flags are a default EmbeddingLicense.
	/// </summary>
	internal class CffFont : Font, ICffGlyphSource, IGlyphMetrics {
		private readonly CffFont2 cff;
		BlueZoneHints hints;

		public CffFont(Stream stream, URI uri)
			: base(uri) {
			cff = new CffFont2(stream);
			this.Bbox = cff.FontBBox;
			this.Weight = cff.WeightClass;
			this.Widths = cff.ScalePercent;
			this.UnitsPerEm = cff.UnitsPerEm;
			this.ItalicAngle = cff.ItalicAngleValue;
			FontFullName = cff.PostScriptName;
			this.Familyname = cff.FontFamily;
			
			this.EnumType = FontKind.Type1C;
			this.NumGlyphs = cff.GlyphCount;
			this.Flags = new EmbeddingLicense();
			this.UnderlinePosition = cff.UnderlinePosition;
			this.UnderlineThickness = cff.UnderlineThickness;
			if (cff.Copyright != "<Not Specified>") {
				this.Copyright = cff.Copyright;
			}
			if (cff.Version != "<Not Specified>") {
				this.Version = "Version " + cff.Version;
			}
		}
		#region IFont Members

		public override void Save(Stream stream, IFontStamp stamp) {
			cff.Save(stream);
		}

		/// <summary>
		/// Adds glyph 0 to the caller's list like Type1Font. The name and count are then re-read
		/// from the rewritten CFF data.
		/// </summary>
		internal override void Subset(List<int> glyphs, IFontStamp stamp) {
			if (!glyphs.Contains(0))
				glyphs.Add(0);
			cff.Subset(glyphs, stamp);
			this.FontFullName = cff.PostScriptName;
			this.NumGlyphs = cff.GlyphCount;
		}
		#endregion

		#region IFontHolder Members

		public override Rectangle BBox(int glyph) {
			return cff.GetBoundingBox(glyph);
		}

		public override int Width(int glyph) {
			return cff.GetAdvanceWidth(glyph);
		}

		public override KerningTable PrivateData {
			get {
				return new KerningTable();
			}
		}

		public override Encoding Encoding {
			get {
				return cff.Encoding;
			}
		}
		[FontKey(FontKeyKind.Font, 13)]
		public override int Ascent {
			get {
				return Metrics.Ascent;
			}
		}

		[FontKey(FontKeyKind.Font, 14)]
		public override int Descent {
			get {
				return Metrics.Descent;
			}
		}

		/// <summary>
		/// Always throws; outlines are not available from this type.
		/// </summary>
		public override Placeholder Outlines {
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public CffOperandReader GetCharString(int index, int glyph, CffOperandReader parent) { return cff.GetCharString(index, glyph, parent); }
		public CffOperandReader GetCharString(int index) { return cff.GetCharString(index); }
		public CffOperandReader GetGlobalSubr(int index, CffOperandReader parent) { return cff.GetGlobalSubr(index, parent); }
		public CffOperandReader GetGlobalSubr(int index) { return cff.GetGlobalSubr(index); }
		public CffOperandReader GetCharStringByCode(int code) { return cff.GetCharStringByCode(code); }
		internal override PathBuilder GetGlyph(int glyph) {
			return cff.GetGlyphMetrics(glyph);
		}

		[FontKey(FontKeyKind.Font, 15)]
		public override int CapHeight {
			get {
				return Metrics.CapHeight;
			}
		}

		[FontKey(FontKeyKind.Font, 16)]
		public override int XHeight {
			get {
				return Metrics.XHeight;
			}
		}

		public override FontMetrics Metrics {
			get {
				// Built on first access from the CFF data, box and units per em; ascent, descent,
				// cap height and x-height all derive from it.
				if (hints == null) {
					hints = new BlueZoneHints(cff, Bbox, UnitsPerEm);
				}
				return hints;
			}
		}

		#endregion
		#region Public methods
		public double StemV { get { return cff.StdVw; } }
		public double StemH { get { return cff.StdHw; } }

		/// <summary>
		/// CID-keyed CFF data is always reported as not embeddable.
		/// </summary>
		public override bool IsEmbeddable {
			get {
				if (cff != null && cff.isCidFont)
					return false;
				return base.IsEmbeddable;
			}
		}

		public CffFont2 FontData {
			get {
				return cff;
			}
		}
		#endregion

		#region IDisposable Members

		public override void Close() {
			cff.Close();
		}

		#endregion
	}

	/// <summary>
	/// Reads the stream straight into Type1Font2, without the FontDecoder step used by Type1Font.
	/// Glyph paths come from BuildCharCall rather than from charstrings.
	/// </summary>
	internal class Type3Font : Font, IType1Source {
		private Type1Font2 font;
		private Type1CustomEncoding encoding;

		public Type3Font(Stream stream, URI uri)
			: base(uri) {
			font = new Type1Font2(stream);
			PsArray fontBBox = (PsArray)font.GetTopEntry("FontBBox");
			NumberObject l = (NumberObject)fontBBox[0];
			NumberObject b = (NumberObject)fontBBox[1];
			NumberObject r = (NumberObject)fontBBox[2];
			NumberObject t = (NumberObject)fontBBox[3];
			this.Bbox = new Rectangle(l.AsInt, b.AsInt, r.AsInt - l.AsInt, t.AsInt - b.AsInt);
			DictValue p = font.GetTopEntry("FontName");
			if (p != null)
				this.FontFullName = ((PsName)p).Value;
			if (FontFullName == "") {
				if ((p = font.GetFontInfoEntry("FullName")) != null)
					this.FontFullName = ((PsString)p).Value;
			}
			Familyname = this.FontFullName;
			if ((p = font.GetFontInfoEntry("FamilyName")) != null)
				this.Familyname = ((PsString)p).Value;
			if (this.FontFullName == "")
				this.FontFullName = Familyname;
			if ((p = font.GetFontInfoEntry("Weight")) != null)
				this.Weight = FontWeight.Parse(((PsString)p).Value);
			if ((p = font.GetFontInfoEntry("ItalicAngle")) != null) {
				this.ItalicAngle = ((NumberObject)p).AsDouble;
			}
			if ((p = font.GetFontInfoEntry("FontMatrix")) != null) {
				PsArray m = (PsArray)p;
				double m11 = ((NumberObject)m[0]).AsDouble;
				double m22 = ((NumberObject)m[3]).AsDouble;
				this.Widths = m11 / m22 * 100.0;
				UnitsPerEm = (int)(1 / m11);
			} else {
				UnitsPerEm = 1000;
			}
			this.EnumType = FontKind.Type3;
			// The glyph count is fixed at 256 whatever the program defines. The encoding is built
			// without a CharStrings dictionary.
			NumGlyphs = 256;
			this.encoding = new Type1CustomEncoding(font.GetTopEntry("Encoding"), null, NumGlyphs);
			this.Flags = new EmbeddingLicense(false, false);
			this.Copyright = font.Copyright;
			this.Version = font.Version;
		}
		
		#region IFont Members

		/// <summary>
		/// Bounds and widths are read from the built path, so either call builds and caches it.
		/// </summary>
		public override Rectangle BBox(int glyph) {
			return GetGlyph(glyph).BBox;
		}

		public override int Width(int glyph) {
			return GetGlyph(glyph).Width;
		}

		public override KerningTable PrivateData {
			get {
				throw new NotSupportedException(); 
			}
		}

		public override Encoding Encoding {
			get {
				return encoding;
			}
		}

		public override Placeholder Outlines {
			get { throw new NotSupportedException(); }
		}

		public override FontMetrics Metrics {
			get { throw new NotSupportedException(); }
		}


		#endregion

		public PsDictionary CharStrings {
			get {
				return font.TopDict;
			}
		}
		readonly Dictionary<int, PathBuilder> glyphCache
			= new Dictionary<int, PathBuilder>();

		/// <summary>
		/// Each path is built once per glyph number by BuildCharCall, using the name the encoding
		/// gives that number, and then cached.
		/// </summary>
		internal override PathBuilder GetGlyph(int glyph) {
			if (!glyphCache.ContainsKey(glyph)) {
				glyphCache[glyph] = font.BuildCharCall(glyph, encoding.GetName(glyph));
			}
			return glyphCache[glyph];
		}

		/// <summary>
		/// Ascent and descent are always 0. PrivateData, Metrics, Outlines and Subset always throw
		/// for this type.
		/// </summary>
		[FontKey(FontKeyKind.Font, 13)]
		public override int Ascent {
			get { return 0; }
		}

		[FontKey(FontKeyKind.Font, 14)]
		public override int Descent {
			get { return 0; }
		}

		#region IFont Members

		/// <summary>
		/// Writes the program under PostScriptName; the stamp is not used.
		/// </summary>
		public override void Save(Stream stream, IFontStamp stamp) {
			font.WriteFont(stream, PostScriptName);
		}

		internal override void Subset(List<int> glyphs, IFontStamp stamp) {
			throw new NotSupportedException();
		}

		#endregion

		#region IDisposable Members

		public override void Close() {
			font.Close();
		}

		#endregion
	}
}

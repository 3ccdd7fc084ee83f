using AsciiHelper = Dalronia.Core.CodecUtils;
using FontSource = Dalronia.ContentFile;
using IFontInfo = Dalronia.Fonts.IFontStamp;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Dalronia;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Publisher;
using Dalronia.Publisher.Configuration;
using Dalronia.Fonts.Callbacks;
using System.Drawing;
using Dalronia.Text;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Fonts {
	/// <summary>
	/// Base for every loaded face. Style, weight and stretch are resolved lazily from FullName on
	/// first use, and synthetic variants are cached per instance.
	/// </summary>
	public abstract class Font : IFontDescriptor, IComparable<Font>, ICloneable<Font>, ICloneable {
		private Dalronia.Fonts.FontKey glyphSelector;
		/// <summary>
		/// Retrieves character maps
		/// </summary>
		protected ScriptMetrics charMap;
		/// <summary>
		/// Retrieves max bytes for character
		/// </summary>
		protected int unitsPerEm = 0;
		/// <summary>
		/// Retrieves italc angle
		/// </summary>
		protected double italicAngle = 0;
		/// <summary>
		/// Retrieves underline height
		/// </summary>
		protected int underlinePosition = 0;
		/// <summary>
		/// Retrieves underline position
		/// </summary>
		protected int underlineThickness = 0;
		/// <summary>
		/// Retrieves font type
		/// </summary>
		protected FontTableTag kind;
		protected int charCount;
		protected FontEmbeddingPermissions selection;
		protected FontMatchWeights generic;
		protected string fullName = "";
		protected string copyright;
		protected string version;
		protected Rectangle boundingBox = new Rectangle(0, 0, 0, 0);
		protected int weight = 400;
		protected string familyName = "";
		protected double size = 100;
		protected FontSource source;
		protected int collectionIndex = -1;

		/// <summary>
		/// Stays null until EnsureStyle runs. Its being non-null is what marks style resolution as
		/// done, so it must not be reset.
		/// </summary>
		internal Dalronia.Fonts.Callbacks.FontFamilyChain nativeHandle;

		public abstract void Save(Stream stream, IFontInfo info);
		public abstract void Close();
		internal abstract void SubsetGlyphs(List<int> glyphs, IFontInfo info);
		/// <summary>
		/// Retrieves encoding (character map) for font that stores symbols unicode values and glyphs indexes in font file
		/// </summary>
		public abstract Encoding Encoding { get; }
		/// <summary>
		/// Retrieves font descriptors list for this font
		/// </summary>
		public abstract CodeMap GlyphNames { get; }
		public virtual PenDefaults Outlines { get { throw new NotSupportedException(); } }
		/// <summary>
		/// Retrieves PDF widths list for this font
		/// </summary>
		public abstract FontMetrics2 Hints { get; }

		/// <summary>
		/// Table 122 - Required Properties for Font Dictionaries (continued)
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 13)]
		public abstract int Ascent2 { get; }

		/// <summary>
		/// Table 122 - Required Properties for Font Dictionaries (continued)
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 14)]
		public abstract int Descent2 { get; }

		/// <summary>
		/// Retrieves character bounds from the font in points units of 1/1000 of the text size. Returns font character bounds.
		/// </summary>
		/// <param name="glyph">Character code to get width</param>
		/// <returns>Character bounds in points</returns>
		internal abstract GlyphData GetGlyph(int glyph);

		/// <summary>
		/// Retrieves character width from the font in points units of 1/1000 of the text size. Returns character width.
		/// </summary>
		/// <param name="glyph">Character code to get width</param>
		/// <returns>Character width in points</returns>
		public abstract int Width(int glyph);

		/// <summary>
		/// Retrieves character bounds from the font. Returns font character bounds.
		/// </summary>
		/// <param name="glyph">Character code to get bounds</param>
		/// <returns>Character bounds</returns>
		public abstract System.Drawing.Rectangle GetBounds(int glyph);

		private readonly Dictionary<Font.FontKey, DerivedFont> derivedFonts = new Dictionary<Font.FontKey, DerivedFont>();
		private int capHeight = -1;
		private int xHeight = -1;
		/// <summary>
		/// Creates a new instance of Font class
		/// </summary>
		/// <param name="source">A FontSource instance</param>
		protected Font(FontSource source) {
			this.source = source;
		}

		/// <summary>
		/// Runs once per instance. Resolve may overwrite weight, style and size, so any getter that
		/// exposes those must call this first.
		/// </summary>
		private void EnsureStyle() {
			if (nativeHandle != null) {
				return;
			}
			nativeHandle = new Dalronia.Fonts.Callbacks.FontFamilyChain(FullName);
			FontStyle style = FontStyle.Normal;
			Dalronia.Fonts.Callbacks.FontFamilyChain.ApplyTokens(nativeHandle, ref weight, ref style, ref size);
			// The sign of italicAngle is what Style reads back. Negative means Italic, positive
			// means BackSlanted, and an upright style leaves the loaded angle as it is.
			if (style == FontStyle.Italic || style == FontStyle.Oblique) {
				italicAngle = -12;
			} else if (style == FontStyle.BackSlanted) {
				italicAngle = 12;
			}
		}

		/// <summary>
		/// Retrieves true if font contains this Unicode value
		/// </summary>
		/// <param name="unicode">Unicode value</param>
		/// <returns>True if font contains this Unicode value</returns>
		public bool HasGlyph(int unicode) {
			// Code 0 is treated as present because GetCodeByUnicode returns 0 for unmapped values,
			// so the sentinel cannot be told apart from a real miss.
			return unicode == 0 || Encoding.GetCodeByUnicode(unicode) != 0;
		}

		internal List<int> pendingGlyphIds = new List<int>();
		internal int faceIndex = -1;
		public GlyphLayout GetGlyphCell(int glyph) {
			GlyphLayout layout;
			if (!glyphCells.TryGetValue(glyph, out layout)) {
				glyphCells.Set(glyph, layout = new GlyphLayout(this, glyph));
			}
			return layout;
		}

		private readonly Cache<GlyphLayout> glyphCells = new Cache<GlyphLayout>();

		/// <summary>
		/// Returns this font itself when synthesis is off or the spec already matches. Otherwise it
		/// returns one DerivedFont per distinct weight, style and angle key, so repeated requests
		/// share an instance.
		/// </summary>
		public Font Derive(FontSpec spec, FontSettings settings) {
			if (settings.Metrics.SynthesizeStyles == false || MatchesDescriptor(spec)) {
				return this;
			}
			FontKey key = new FontKey(spec.Weight, spec.Style, spec.ItalicAngle);
			DerivedFont derived;
			if (!derivedFonts.TryGetValue(key, out derived)) {
				derived = new DerivedFont(this, spec.Weight, spec.Style, spec.ItalicAngle, settings);
				derivedFonts[key] = derived;
			}
			return derived;
		}

		/// <summary>
		/// Allows a tolerance of 2 on both numeric fields. For example, weight 400 matches a spec
		/// of 402 but not 403. Italic and Oblique are treated as the same style.
		/// </summary>
		internal bool MatchesDescriptor(FontSpec spec) {
			if (Math.Abs(Weight - spec.Weight) > 2) {
				return false;
			}
			if (Math.Abs(Size - spec.ItalicAngle) > 2) {
				return false;
			}
			if (Style == spec.Style) {
				return true;
			}
			if (Style == FontStyle.Italic || Style == FontStyle.Oblique) {
				if (spec.Style == FontStyle.Italic || spec.Style == FontStyle.Oblique) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Subset indices are positions in pendingGlyphIds. Glyph 0 is inserted first, so the first
		/// real glyph gets index 1. Duplicates return their existing index.
		/// </summary>
		public virtual int GetSubsetIndex(int glyphId) {
			int index = pendingGlyphIds.IndexOf(glyphId);
			if (index != -1) {
				return index;
			}
			if (pendingGlyphIds.Count == 0) {
				pendingGlyphIds.Add(0);
			}
			pendingGlyphIds.Add(glyphId);
			return pendingGlyphIds.Count - 1;
		}

		/// <summary>
		/// Fills all required glyphs
		/// </summary>
		public virtual void SubsetGlyphs(IFontInfo info) {
			if (IsBold == false) {
				return;
			}
			int currentXHeight = XHeight;
			int currentCapHeight = CapHeight;
			// The list is cleared after subsetting, so a second call with no new glyphs does
			// nothing.
			if (pendingGlyphIds.Count > 0) {
				SubsetGlyphs(pendingGlyphIds, info);
				pendingGlyphIds.Clear();
			}
		}

		/// <summary>
		/// Specifies the font name. This is a required property.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 2)]
		public string FullName {
			get {
				return fullName;
			}
		}

		/// <summary>
		/// Not used, added for PDF 1.4 compatibility
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 4)]
		public string Copyright {
			get {
				if (copyright == null) {
					copyright = String.Empty;
				}
				return copyright;
			}
		}

		/// <summary>
		/// Not used, added for PDF 1.4 compatibility
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 5)]
		public string Version {
			get {
				if (version == null) {
					version = "Version 1.0";
				}
				return version;
			}
		}

		/// <summary>
		/// Specifies the font weight. This is an optional property.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 6)]
		public int Weight {
			get {
				EnsureStyle();
				return weight;
			}
		}

		/// <summary>
		/// Specifies a combination of bit flags defining various characteristics of the font. This is an optional property.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 7)]
		public FontStyle Style {
			get {
				EnsureStyle();
				if (italicAngle < 0) {
					return FontStyle.Italic;
				} else if (italicAngle > 0) {
					return FontStyle.BackSlanted;
				} else {
					return FontStyle.Normal;
				}
			}
		}

		/// <summary>
		/// Specifies a dewidth of the font. This is an optional property.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 8)]
		public double Size {
			get {
				EnsureStyle();
				return size;
			}
		}

		double IFontDescriptor.Size {
			get {
				return Size;
			}
		}

		string IFontDescriptor.FontName {
			get {
				return FullName;
			}
		}

		/// <summary>The font's name (the full name) that a face read from its file takes when the file gives none.</summary>
		public string FontName {
			get {
				return FullName;
			}
		}

		public Dalronia.Fonts.FontKey Glyphs2 {
			get {
				if (glyphSelector == null) {
					glyphSelector = new Dalronia.Fonts.FontKey(this);
				}
				return glyphSelector;
			}
		}

		/// <summary>
		/// Retrieves font type: TrueType, Type1, Type3 etc.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 0)]
		public FontTableTag Kind2 {
			get {
				return kind;
			}
		}

		/// <summary>
		/// Retrieves FontSource object that contains this font
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 1)]
		public FontSource Source2 {
			get {
				return source;
			}
		}

		/// <summary>
		/// Retrieves font family
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 3)]
		public string FontFamily {
			get {
				return familyName;
			}
		}

		/// <summary>
		/// Retrieves font bounding box
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 10)]
		public Rectangle BoundingBox {
			get {
				return boundingBox;
			}
		}

		/// <summary>
		/// Retrieves max character code in this font
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 9)]
		public int Flags {
			get {
				return charCount;
			}
		}

		/// <summary>
		/// Retrieves an underline position
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 18)]
		public int UnderlinePosition {
			get {
				return underlinePosition;
			}
		}

		/// <summary>
		/// Retrieves undeline width
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 19)]
		public int UnderlineThickness {
			get {
				return underlineThickness;
			}
		}

		/// <summary>
		/// Retrieves italc angle
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 20)]
		public double ItalicAngle {
			get {
				return italicAngle;
			}
		}

		/// <summary>
		/// The height of the bounding box in font units (TextPathElement centres a glyph between two
		/// paths by half of it).
		/// </summary>
		public int BoundingBoxHeight {
			get {
				return boundingBox.Height;
			}
		}

		/// <summary>
		/// Retrieves a max number of bytes required for one character
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 22)]
		public int UnitsPerEm {
			get {
				return unitsPerEm;
			}
		}

		/// <summary>
		/// Built once. Only IFontHolder fonts read PANOSE from their OS/2 table. Any other font
		/// keeps a default FontMatchWeights.
		/// </summary>
		public FontMatchWeights Generic {
			get {
				if (generic == null) {
					generic = new FontMatchWeights();
					if (this is IFontHolder) {
						Os2Table2 os2 = ((IFontHolder)this).Kind.GetTable(GlyphOperator.Os2) as Os2Table2;
						FontClassification panose = os2.Panose;
						generic = FontMatchWeights.Create(panose, FullName, ItalicAngle);
					}
				}
				return generic;
			}
		}

		[FontMetadata(FontEncodingKind.Family, 11)]
		public bool IsItalic {
			get { return selection.EmbeddingAllowed; }
		}

		[FontMetadata(FontEncodingKind.Family, 12)]
		public bool IsBold {
			get {
				return selection.NoSubsetting;
			}
		}

		/// <summary>
		/// Retrieves font unique ID (index in the font file)
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 17)]
		public int CollectionIndex {
			// Cached after the first read, with -1 meaning not computed yet. A derived font
			// reports its parent's value. A font that is not an IFontHolder gets 0.
			get {
				if (collectionIndex == -1) {
					Font font = this;
					if (font.Kind2 == FontTableTag.Derived) {
						font = ((DerivedFont)font).Parent;
					}
					if (font is IFontHolder == false) {
						collectionIndex = 0;
					} else {
						collectionIndex = ((IFontHolder)font).Kind.LineGap;
					}
				}
				return collectionIndex;
			}
		}

		/// <summary>
		/// Retrieves capital 'X' height.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 15)]
		public virtual int CapHeight {
			// Measures the glyph for 'X' when it is mapped and in range. For fonts without a face
			// index, an implausible result falls back to 2/3 of the bounding box height. For
			// example, a box 900 high accepts values from 300 to 787, otherwise it uses 600.
			get {
				if (capHeight == -1) {
					int code = Encoding.GetCodeByUnicode('X');
					if (code < charCount && code > 0) {
						capHeight = GetBounds(code).Height;
					}
					if (faceIndex == -1) {
						if (capHeight == -1 || capHeight > boundingBox.Height * 7 / 8 || capHeight < boundingBox.Height / 3) {
							capHeight = boundingBox.Height * 2 / 3;
						}
					}
				}
				return capHeight;
			}
		}

		/// <summary>
		/// Retrieves small 'x' height.
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 16)]
		public virtual int XHeight {
			// Same scheme as CapHeight using 'x'. The accepted range is 1/6 to 1/2 of the box
			// height, and the fallback is 1/3. For example, a box 900 high accepts 150 to 450,
			// otherwise it uses 300.
			get {
				if (xHeight == -1) {
					int code = Encoding.GetCodeByUnicode('x');
					if (code < charCount && code > 0) {
						xHeight = GetBounds(code).Height;
					}
					if (faceIndex == -1) {
						if (xHeight == -1 || xHeight > boundingBox.Height / 2 || xHeight < boundingBox.Height / 6) {
							xHeight = boundingBox.Height / 3;
						}
					}
				}
				return xHeight;
			}
		}

		/// <summary>
		/// Retrieves character maps
		/// </summary>
		public virtual ScriptMetrics CharMap {
			get {
				return charMap;
			}
		}

		/// <summary>The font's subscript and superscript metrics (its CharMap).</summary>
		public ScriptMetrics ScriptMetrics {
			get {
				return CharMap;
			}
		}

		/// <summary>
		/// Font name with space removed
		/// </summary>
		[FontMetadata(FontEncodingKind.Family, 21)]
		public virtual string PostScriptName {
			get {
				return FullName.Replace(" ", "");
			}
		}

		public FontEmbeddingPermissions Selection {
			get {
				return selection;
			}
		}

		public virtual bool IsSynthetic {
			get {
				return false;
			}
		}

		public void DrawGlyph(int glyph, IPathBuilder<double> path) {
			GetGlyph(glyph).Draw(path);
		}

		internal virtual void RenderGlyphRun(Publisher.Rendering.GraphicsContext graphics, double x, double y, double fontSize, TextRange text) {
		}

		/// <summary>
		/// Cache key for derived fonts. Its Size slot holds the spec's italic angle.
		/// </summary>
		private struct FontKey {
			public int Weight;
			public FontStyle Style;
			public double Size;

			public FontKey(int weight, FontStyle style, double size) {
				Weight = weight;
				Style = style;
				Size = size;
			}
		}

		/// <summary>
		/// Retrieves a new random font prefix
		/// </summary>
		/// <param name="info">Print context</param>
		/// <returns>Font prefix</returns>
		internal static string CreateSubsetPrefix(IFontInfo info) {
			if (info != null) {
				string name = info.GetLabel();
				if (!String.IsNullOrEmpty(name)) {
					return name;
				}
			}
			Random random = new Random();
			string prefix = "";
			for (int i = 0; i < 6; i++) {
				prefix += (char)((int)'A' + random.Next(26));
			}
			prefix += (char)('+');
			return prefix;
		}

		/// <summary>
		/// Determines if file is a correct font file
		/// </summary>
		/// <param name="source">A FontSource instanse</param>
		/// <returns>True if file is a font file</returns>
		public static bool IsFontFile(FontSource source) {
			try {
				Stream stream = source.OpenRead();
				byte[] header = new byte[17];
				stream.Read(header, 0, 17);
				if (source.CloseAfterRead == true) {
					stream.Close();
				}
				bool isApple = true;
				bool isTrueType = true;
				bool isOpenType = true;
				for (int i = 0; i < 4; i++) {
					if (header[i] != CffTables.TrueTypeSignature[i]) {
						isTrueType = false;
					}
					if (header[i] != CffTables.AppleSignature[i]) {
						isApple = false;
					}
					if (header[i] != CffTables.OpenTypeSignature[i]) {
						isOpenType = false;
					}
				}
				if (isOpenType || isTrueType || isApple) {
					return true;
				}
				bool isStream = true;
				for (int i = 0; i < 2; i++) {
					if (header[i] != CffTables.StreamFontSignature[i]) {
						isStream = false;
					}
				}
				if (isStream) {
					return true;
				}
				if (AsciiHelper.GetString(header, 0, CffTables.Type42Signature.Length) == CffTables.Type42Signature) {
					return true;
				}
				bool isPostScript = true;
				for (int i = 0; i < 2; i++) {
					if (header[i] != CffTables.PostScriptSignature[i]) {
						isPostScript = false;
					}
				}
				if (isPostScript) {
					return true;
				}
				if (AsciiHelper.GetString(header, 0, CffTables.PostScriptHeader.Length) == CffTables.PostScriptHeader) {
					return true;
				}
				if (AsciiHelper.GetString(header, 0, CffTables.PostScriptHeader2.Length) == CffTables.PostScriptHeader2) {
					return true;
				}
			} catch {
			}
			return false;
		}

		public static bool IsPfbFile(FontSource source) {
			if (!FontSource.IsValid(source)) {
				return false;
			}
			Stream stream = source.OpenRead();
			byte[] header = new byte[CffTables.CollectionSignature.Length];
			stream.Read(header, 0, header.Length);
			for (int i = 0; i < header.Length; i++) {
				if (header[i] != CffTables.CollectionSignature[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Creates a new font from an open stream (a face's font file, FontKey.Load).
		/// </summary>
		public static Font Load(Stream stream) {
			return Create(new Dalronia.IO.FileProvider(false).Create(stream));
		}

		/// <summary>
		/// Creates a new font from the source
		/// </summary>
		/// <param name="source">A FontSource instanse</param>
		/// <returns>A new font instance</returns>
		public static Font Create(FontSource source) {
			if (!FontSource.IsValid(source)) {
				return null;
			}
			Stream stream = source.OpenRead();
			byte[] header = new byte[17];
			stream.Read(header, 0, 17);
			stream.Seek( -17, SeekOrigin.Current);
			bool isApple = true;
			bool isTrueType = true;
			bool isOpenType = true;
			for (int i = 0; i < 4; i++) {
				if (header[i] != CffTables.TrueTypeSignature[i]) {
					isTrueType = false;
				}
				if (header[i] != CffTables.AppleSignature[i]) {
					isApple = false;
				}
				if (header[i] != CffTables.OpenTypeSignature[i]) {
					isOpenType = false;
				}
			}
			if (isOpenType) {
				return new EmbeddedFont(stream, source);
			}
			if (isApple || isTrueType) {
				SfntFile file = new SfntFile(stream);
				if (file.GetTable(GlyphOperator.Cff) != null) {
					return new FontProxy(file, source);
				} else {
					return new DelegatingFont(file, source);
				}
			}
			bool isStream = true;
			for (int i = 0; i < 2; i++) {
				if (header[i] != CffTables.StreamFontSignature[i]) {
					isStream = false;
				}
			}
			if (isStream) {
				return new StreamFont(stream, source);
			}
			if (AsciiHelper.GetString(header, 0, CffTables.Type42Signature.Length) == CffTables.Type42Signature) {
				return new Type42Font(stream, source);
			}
			bool isPostScript = true;
			for (int i = 0; i < 2; i++) {
				if (header[i] != CffTables.PostScriptSignature[i]) {
					isPostScript = false;
				}
			}
			if (isPostScript) {
				return new PostScriptFont(stream, source);
			}
			if (AsciiHelper.GetString(header, 0, CffTables.PostScriptHeader.Length) == CffTables.PostScriptHeader) {
				return new PostScriptFont(stream, source);
			}
			if (AsciiHelper.GetString(header, 0, CffTables.PostScriptHeader2.Length) == CffTables.PostScriptHeader2) {
				return new PostScriptFont(stream, source);
			}
			try {
				// Header bytes 33 and 47 are the ASCII characters '!' and '/'. Any exception
				// thrown while constructing the Type1 font becomes null.
				if (header[0] == 33 || header[0] == 47) {
					return new Type1Font(stream, source);
				}
				return null;
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Reads only the name, OS/2 and post tables to describe a face without fully loading it.
		/// Returns null when the table directory would run past the end of the stream, or when name
		/// or OS/2 is missing.
		/// </summary>
		private static Callbacks.FontKey ReadFace(Stream stream, FontSource source, FaceOptions options) {
			Callbacks.FontKey face = new Callbacks.FontKey(options);
			face.source = source;
			bool isApple = true;
			bool isTrueType = true;
			bool isOpenType = true;
			byte[] buffer = new byte[4];
			stream.Read(buffer, 0, 4);
			for (int i = 0; i < 4; i++) {
				if (buffer[i] != CffTables.AppleSignature[i]) {
					isApple = false;
				}
				if (buffer[i] != CffTables.TrueTypeSignature[i]) {
					isTrueType = false;
				}
				if (buffer[i] != CffTables.OpenTypeSignature[i]) {
					isOpenType = false;
				}
			}
			if (isApple || isTrueType || isOpenType) {
				int tableCount = (int)BigEndianReader.ReadUInt16(stream);
				stream.Seek(6, SeekOrigin.Current);
				// Each table directory record is 16 bytes. This check keeps a corrupt count from
				// allocating past the stream's length.
				if (16L * tableCount > stream.Length - stream.Position) {
					return null;
				}
				buffer = new byte[16 * tableCount];
				stream.Read(buffer, 0, 16 * tableCount);
				int nameOffset = 0;
				int os2Offset = 0;
				int postOffset = 0;
				for (int i = 0; i < tableCount; i++) {
					string tag = System.Text.Encoding.ASCII.GetString(buffer, 16 * i, 4);
					int offset = (int)BigEndianReader.ReadUInt32(buffer, 16 * i + 8);
					switch (tag) {
						case "name"	:
							nameOffset = offset;
							break;
						case "OS/2"	:
							os2Offset = offset;
							break;
						case "post"	:
							postOffset = offset;
							break;
					}
				}
				if (nameOffset == 0 || os2Offset == 0) {
					return null;
				}
				double angle = 0;
				if (postOffset != 0) {
					stream.Seek(postOffset + 4, SeekOrigin.Begin);
					angle = BigEndianReader.ReadFixed(stream);
				}
				if (angle == 0) {
					face.style = FontStyle.Normal;
				} else if (angle < 0) {
					face.style = FontStyle.Italic;
				} else {
					face.style = FontStyle.BackSlanted;
				}

				stream.Seek(nameOffset + 2, SeekOrigin.Begin);
				int recordCount = (int)BigEndianReader.ReadUInt16(stream);
				int stringOffset = (int)BigEndianReader.ReadUInt16(stream);
				buffer = new byte[12];
				for (int j = 0; j < recordCount; j++) {
					stream.Read(buffer, 0, 12);
					int platformId = (int)BigEndianReader.ReadUInt16(buffer);
					int encodingId = (int)BigEndianReader.ReadUInt16(buffer, 2);
					int languageId = (int)BigEndianReader.ReadUInt16(buffer, 4);
					int nameId = (int)BigEndianReader.ReadUInt16(buffer, 6);
					// Only Windows US-English or Mac Roman English records are used. Name ID 4
					// always overwrites the face name, while ID 1 is used only while no name has
					// been set yet.
					if (platformId == 3 && languageId == 1033 || platformId == 1 && encodingId == 0 && languageId == 0) {
						bool useName = false;
						if (nameId == 4 || nameId == 1 && face.FaceName == null) {
							useName = true;
						}
						if (useName) {
							int length = (int)BigEndianReader.ReadUInt16(buffer, 8);
							int valueOffset = (int)BigEndianReader.ReadUInt16(buffer, 10);
							long position = stream.Position;
							stream.Position = nameOffset + stringOffset + valueOffset;
							byte[] nameBytes = new byte[length];
							stream.Read(nameBytes, 0, length);
							// Windows and Unicode platform strings are UTF-16 big-endian. Swapping
							// each byte pair lets Encoding.Unicode, which is little-endian, decode
							// them.
							if (platformId == 0 || platformId == 3) {
								System.Text.Encoding unicode = System.Text.Encoding.Unicode;
								for (int m = 0; m < length / 2; m++) {
									byte swap = nameBytes[2 * m];
									nameBytes[2 * m] = nameBytes[2 * m + 1];
									nameBytes[2 * m + 1] = swap;
								}
								face.FaceName = unicode.GetString(nameBytes);
							} else {
								face.FaceName = AsciiHelper.GetString(nameBytes, 0, length);
							}
							stream.Position = position;
						}
					}
				}
				stream.Seek(os2Offset, SeekOrigin.Begin);
				buffer = new byte[32];
				stream.Read(buffer, 0, 32);
				face.weight = (int)BigEndianReader.ReadUInt16(buffer, 4);
				face.size = FontStretch.GetStretchValue((int)BigEndianReader.ReadUInt16(buffer, 6));
				FontEmbeddingPermissions permissions = new FontEmbeddingPermissions((short)BigEndianReader.ReadInt16(buffer, 8));
				face.embeddingAllowed = permissions.EmbeddingAllowed;
				face.noSubsetting = permissions.NoSubsetting;
				buffer = new byte[10];
				stream.Read(buffer, 0, 10);
				FontClassification panose = new FontClassification(buffer);
				face.generic = FontMatchWeights.Create(panose, face.Name, angle);
				Dalronia.Fonts.Callbacks.FontFamilyChain.ApplyTokens(new Dalronia.Fonts.Callbacks.FontFamilyChain(face.FaceName), ref face.weight, ref face.style, ref face.size);
			} else {
				face.Load();
			}
			return face;
		}

		internal static Callbacks.FontKey TryReadFace(FontSource source, FaceOptions options) {
			Stream stream = null;
			try {
				stream = source.OpenRead();
				Callbacks.FontKey face = ReadFace(stream, source, options);
				if (source.CloseAfterRead) {
					stream.Close();
				}
				return face;
			} catch {
				if (stream != null && source.CloseAfterRead) {
					stream.Close();
				}
				return null;
			}
		}

		/// <summary>
		/// Returns null when the collection signature does not match or the face count cannot fit
		/// in the remaining bytes. Faces that fail to parse are skipped, but each kept face records
		/// its original index.
		/// </summary>
		internal static List<Callbacks.FontKey> ReadCollection(FontSource source, FaceOptions options) {
			byte[] header = new byte[12];
			Stream stream = source.OpenRead();
			stream.Read(header, 0, header.Length);
			for (int i = 0; i < CffTables.CollectionSignature.Length; i++) {
				if (header[i] != CffTables.CollectionSignature[i]) {
					return null;
				}
			}
			List<Callbacks.FontKey> faces = new List<Callbacks.FontKey>();
			int faceCount = (int)BigEndianReader.ReadUInt32(header, 8);
			if (faceCount < 0 || faceCount > (stream.Length - stream.Position) / 4) {
				if (source.CloseAfterRead) {
					stream.Close();
				}
				return null;
			}
			header = new byte[4 * faceCount];
			stream.Read(header, 0, header.Length);
			for (int i = 0; i < faceCount; i++) {
				int offset = (int)BigEndianReader.ReadUInt32(header, 4 * i);
				stream.Seek(offset, SeekOrigin.Begin);
				Callbacks.FontKey face = ReadFace(stream, source, options);
				if (face != null) {
					face.FaceIndex = i;
					faces.Add(face);
				}
			}
			if (source.CloseAfterRead) {
				stream.Close();
			}
			return faces;
		}

		/// <summary>
		/// Named fonts hash and compare by name, while all others use the source. This keeps
		/// GetHashCode consistent with Equals.
		/// </summary>
		public override int GetHashCode() {
			if (Kind2 == FontTableTag.Named) {
				return fullName.GetHashCode();
			}
			return source.GetHashCode();
		}

		public override bool Equals(object obj) {
			Font other = obj as Font;
			if (other == null) {
				return false;
			}
			if (Kind2 == FontTableTag.Named && other.Kind2 == Kind2) {
				return FullName == other.FullName;
			}
			return other.Kind2 == Kind2 && other.Source2.Path == Source2.Path && other.Source2.Id == Source2.Id;
		}

		/// <summary>
		/// Reloads from the source rather than copying, so the clone starts with no pending glyphs
		/// and no derived cache.
		/// </summary>
		public virtual Font Clone() {
			if (faceIndex == -1) {
				return Font.Create(source);
			} else {
				return FontLoader.GetFont(source, faceIndex);
			}
		}

		object ICloneable.Clone() {
			return Clone();
		}

		public int CompareTo(Font other) {
			return selection.CompareTo(other.selection);
		}
	}
}

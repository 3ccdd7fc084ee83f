/*
 * Loads a PostScript font from the top dictionary that a PsInterpreter produces, then lets callers
 * read its entries, subset it, embed sfnts data and write it back out. If the dictionaries were
 * never changed, the original bytes are copied unchanged. GlyphMetrics turns a Font's glyph box
 * and width into scaled values. KerningTable stores pair adjustments both globally and per font
 * id. AfmReader is a byte-level tokenizer with one character of lookahead. The remaining types
 * form the PostScript object model: each implements DictValue with a Type and a Clone, and
 * PsDictionary and PsArray hold the others.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Holds the parsed top dictionary along with its Private, FontInfo and CharStrings
	/// sub-dictionaries. Subset and StoreSfntChunks edit these in place and set modified, after
	/// which WriteFont serializes the dictionary instead of copying the source stream.
	/// </summary>
	internal class Type1Font2
	{
		private Stream stream;
		/// <summary>
		/// Set only by Subset and StoreSfntChunks. While it is false, WriteFont reproduces the
		/// source bytes exactly.
		/// </summary>
		private bool modified;
		private PsInterpreter interpreter; 
		private PsDictionary topDict;
		private PsDictionary privateDict;
		private PsDictionary fontInfo;
		private PsDictionary charStrings;
		/// <summary>
		/// Stays 0 when the font has no CharStrings entry; otherwise it is recomputed from
		/// GlyphNames after every subset.
		/// </summary>
		private int glyphCount;
		/// <summary>
		/// Lazy cache behind GlyphNames. It must be set back to null whenever charStrings is
		/// replaced, or the old names would be returned.
		/// </summary>
		private List<string> glyphNames;
		private EmbeddingLicense embeddingRights;
		private string version;
		private string copyright;

		public Type1Font2(Stream stream) {
			embeddingRights = new EmbeddingLicense();
			this.stream = stream;
			interpreter = new PsInterpreter(stream);
			// Clone copies only the top-level table, so nested dictionaries such as Private and
			// FontInfo remain the same objects as in the interpreter's result. A result that is
			// not a dictionary becomes null and is rejected.
			topDict = interpreter.n490D().Clone() as PsDictionary;
			if( topDict == null )
				throw new Exception("Incorrect font file");
			// The four fsType/FSType checks run in sequence and each one overwrites the last, so
			// an FSType in FontInfo wins over everything else. With none present, the default
			// EmbeddingLicense created first is kept.
			if( topDict.ContainsKey("fsType") ) {
				embeddingRights = new EmbeddingLicense(((NumberObject)topDict["fsType"]).AsInt);
			}
			if( topDict.ContainsKey("FSType") ) {
				embeddingRights = new EmbeddingLicense(((NumberObject)topDict["FSType"]).AsInt);
			}
			
			// The indexer returns null for a missing key instead of throwing, so privateDict is
			// null when the font has no Private entry.
			privateDict = (PsDictionary)topDict["Private"];
			DictValue fontInfoValue = topDict["FontInfo"];
			if( fontInfoValue != null ) {
				fontInfo = (PsDictionary)fontInfoValue;
				if( fontInfo.ContainsKey("fsType") ) {
					embeddingRights = new EmbeddingLicense(((NumberObject)fontInfo["fsType"]).AsInt);
				}
				if( fontInfo.ContainsKey("FSType") ) {
					embeddingRights = new EmbeddingLicense(((NumberObject)fontInfo["FSType"]).AsInt);
				}
				if( fontInfo.ContainsKey("version") ) {
					version = "Version " +((PsString)fontInfo["version"]).ToString();
				}				
				if( fontInfo.ContainsKey("Notice") ) {
					copyright = ((PsString)fontInfo["Notice"]).ToString();
				}
			}
			charStrings = (PsDictionary)topDict["CharStrings"];
			if( charStrings != null ) {
				// Counting goes through GlyphNames, which also fills its cache.
				glyphCount = GlyphNames.Count;
			}
		}
		private void CopyOriginal(Stream output) {
			// Rewinds first so the copy covers the whole source no matter where earlier reads left
			// it; the entire font is buffered in memory.
			this.stream.Seek(0,SeekOrigin.Begin);
			byte[] a = new byte[this.stream.Length];
			this.stream.Read(a,0,a.Length);
			output.Write(a,0,a.Length);
		}
		public void Close() {
			stream.Close();
		}
		public EmbeddingLicense EmbeddingRights {
			get {return embeddingRights;}
		}
		public string Subset(List<int> glyphs, Type1CustomEncoding encoding, IFontStamp stamp) {
			return Subset(glyphs, encoding, null, stamp);
		}
		/// <summary>
		/// Rewrites the dictionaries in place. It prefixes FullName and FontName, builds a new
		/// Encoding covering codes 0 to the highest used code, and keeps only the CharStrings whose
		/// names that Encoding lists. A null prefix is replaced by Font.n45D6(stamp), and the
		/// prefix actually used is returned.
		/// </summary>
		public string Subset(List<int> glyphs, Type1CustomEncoding encoding, string prefix, IFontStamp stamp) {
			if( prefix == null ) {
				prefix = Font.n45D6(stamp);
			}
			modified = true;
			FontResources.n21A5(prefix);
			if( fontInfo != null ) {
				// When a FontInfo dictionary exists, it is expected to carry a FullName string,
				// because the cast is applied without a check.
				fontInfo["FullName"] = new PsString(prefix + ((PsString)fontInfo["FullName"]).Value);
			}
			string fontName;
			if( topDict.ContainsKey("FontName")) {
				fontName = ((PsName)topDict["FontName"]).Value;
				topDict["FontName"] = new PsName(prefix+ fontName,true);
			}
			PsArray encodingArray = new PsArray(false);
			List<string> names = new List<string>();
			int maxCode = 0;
			List<int> codes = new List<int>();
			// Each glyph id is mapped to its character code through the custom encoding, and
			// maxCode keeps the largest code so the array can be sized.
			foreach( int glyph in glyphs) {
				int code = encoding.GetCharCode(glyph);
				int charCode = code;

				codes.Add(charCode);
				maxCode = Math.Max(charCode,maxCode);
			}
			// Example: codes 65 and 67 give 68 slots, all '.notdef' except slots 65 and 67, which
			// take the encoding's names. With no glyphs, maxCode stays 0 and the array holds a
			// single '.notdef'.
			for( int i = 0; i <= maxCode; i++ ) {
				names.Add(".notdef");
			}
			foreach( int charCode in codes ) {
				names[charCode] = encoding.GetNameForCode(charCode);
			}
			for( int i = 0; i <= maxCode; i++ ) {
				// Names are stored as immediate PsName objects, in code order.
				encodingArray.Add(new PsName(names[i],true));
			}
			topDict["Encoding"] = encodingArray;
			PsDictionary newCharStrings = new PsDictionary();
			int index = 0;
			// Any gap in the code range leaves a '.notdef' slot, so that glyph is kept as well.
			// Integer values are renumbered 0, 1, 2 in the dictionary's enumeration order; any
			// other value is copied unchanged.
			foreach ( KeyValuePair<PsName,DictValue> entry in charStrings ) {
				if( names.Contains(entry.Key.Value) ) {
					PsInteger number = entry.Value as PsInteger;
					if( number == null ) {
						newCharStrings.Add(entry.Key,entry.Value);
					} else {
						newCharStrings.Add(entry.Key,new PsInteger(index++));
					}
				}
			}
			topDict["CharStrings"] = newCharStrings;
			charStrings = newCharStrings;
			// Clearing the cache makes GlyphNames rebuild from the new CharStrings before the
			// count is taken.
			glyphNames = null;
			glyphCount = GlyphNames.Count;

			return prefix;
		}
		public void WriteFont(Stream output, string name) {
			// The name argument is used only when the dictionary is rewritten; an unmodified font
			// is copied byte for byte.
			if( modified ) {
				Type1Writer writer = new Type1Writer(output);
				writer.n4915(FontResources);
				writer.n4916(topDict,name);
			} else {
				CopyOriginal(output);
			}
		}
		public void ReadGlyphBox(Stream output, GlyphVisitor visitor, ref int x, ref int y, ref int width) {
			Type1Writer writer = new Type1Writer(output);
			writer.n4917(this, visitor, ref x, ref y, ref width);
		}
		public PsFontResources FontResources {
			get {return interpreter.n461E;}
		}
		
		public PsDictionary TopDict {
			get {return topDict;}
		}
		public DictValue GetTopEntry(string key) {
			return topDict[key];
		}
		public DictValue GetFontInfoEntry(string key) {
			if( fontInfo == null ) return null;
			return fontInfo[key];
		}
		public string Copyright {
			get { return copyright; }
		}
		public string Version {
			get { return version; }
		}
		public DictValue GetPrivateEntry(string key) {
			return privateDict[key];
		}

		public PsString GetCharString(string key) {
			return (PsString)charStrings[key];
		}

		public int GlyphCount {
			get {return glyphCount;}
		}

		/// <summary>
		/// Built on first use. The first entry is always '.notdef', even if CharStrings lacks it,
		/// followed by every other CharStrings key in dictionary enumeration order, so '.notdef'
		/// never appears twice. Requires charStrings to be non-null.
		/// </summary>
		public List<string> GlyphNames {
			get { 
				if( glyphNames != null ) return glyphNames;
				glyphNames = new List<string>();
				string notdef = ".notdef";
				glyphNames.Add(notdef);
				string name;
				foreach( DictValue key in charStrings.Keys) {
					name = key.ToString();
					if( name != notdef) {
						glyphNames.Add(name);
					}
				}

				return glyphNames;
			}
		}

		/// <summary>
		/// Prefers BuildGlyph with the glyph name when the top dictionary defines it; otherwise it
		/// uses BuildChar with the numeric code. After n491A receives the PathBuilder, the objects
		/// passed to n491B spell the PostScript sequence font, code-or-name, font, /BuildChar or
		/// /BuildGlyph, get, exec, so their order must be kept. The PathBuilder handed to n491A is
		/// the one returned.
		/// </summary>
		public PathBuilder BuildCharCall(int charCode, string glyphName) {
			bool useBuildGlyph = false;
			if( topDict.ContainsKey(new PsName("BuildGlyph"))) {
				useBuildGlyph = true;
			}

			PathBuilder path = new PathBuilder(System.Drawing.Rectangle.Empty);
			interpreter.n491A(path);
			
			interpreter.n491B(topDict);
			string procName = "BuildChar";
			if( useBuildGlyph ) {
				interpreter.n491B(new PsName(glyphName));
				procName = "BuildGlyph";
			} else {
				interpreter.n491B(new PsInteger(charCode));
			}
			interpreter.n491B(topDict);

			interpreter.n491B(new PsName(procName));

			interpreter.n491B(new PsName("get"));

			interpreter.n491B(new PsName("exec"));

			return path;
		}
		
		/// <summary>
		/// Replaces any sfnts entry with the whole input, read from its start and split into
		/// strings of at most 65536 bytes. For example, a 150000-byte input yields pieces of 65536,
		/// 65536 and 18928 bytes. Setting modified makes WriteFont serialize the dictionary.
		/// </summary>
		public void StoreSfntChunks(Stream input) {
			modified = true;
			
			input.Seek(0,SeekOrigin.Begin);
			long len = input.Length;
			int r = 0;
			byte[] buf = new byte[65536];
			PsArray sfnts = new PsArray(false);
			while( r < len ) {
				int l = input.Read(buf,0,65536);
				// A read of zero ends the loop even if Length promised more bytes.
				if( l <= 0 ) break;
				r+=l;
				byte[] chunk = buf;
				// Only a short final read is copied into an array of exactly the right size.
				if( l < buf.Length ) {
					chunk = new byte[l];
					Array.Copy(buf, chunk, l);
				}
				PsString string1 = new PsString(chunk);
				sfnts.Add(string1);
			}
			topDict["sfnts"]=sfnts;
		}
	}

	/// <summary>
	/// Describes one glyph in font units divided by font.n20C7. The GlyphBox is built from the
	/// negated left and top of font.BBox together with its right and bottom.
	/// </summary>
	internal class GlyphMetrics 
	{
		internal Font font;
		internal int glyphId;
		private GlyphBox bbox;
		private double height;
		private double width;
		/// <summary>
		/// Stays -1 until a caller assigns an index.
		/// </summary>
		private int userIndex=-1;

		public GlyphMetrics(Font font, int glyphId) {
			this.font = font;
			double scale = font.n20C7;
			this.glyphId = glyphId;
			System.Drawing.Rectangle rect = font.BBox(glyphId);
			bbox = new GlyphBox(-rect.Left/scale,-rect.Top/scale,rect.Right/scale,rect.Bottom/scale);
			width = font.Width(glyphId)/scale;
			// Height is the box's Top side plus font.n20E4, both in scaled units.
			height = bbox.n35D3(GlyphSide.Top)+(font.n20E4/scale);
		}

		public Font Font {
			get { return font; }
			internal set { font = value; }
		}

		public GlyphBox BBox {
			get { return bbox; }
		}

		/// <summary>
		/// Uses the span's End side.
		/// </summary>
		public double Width(GlyphSpan span) {
			return Width(span.End);
		}

		/// <summary>
		/// Left and Right return the advance width, and Top and Bottom return the computed height.
		/// Any other value throws ArgumentException.
		/// </summary>
		public double Width(GlyphSide side) {
			switch(side) {
				case GlyphSide.Left:
				case GlyphSide.Right:
					return width;
				case GlyphSide.Top:
				case GlyphSide.Bottom:
					return height;
			}
			throw new ArgumentException();
		}
		
		/// <summary>
		/// The start and end coordinates read the box side chosen by the span's n360C and n35E2
		/// respectively.
		/// </summary>
		public double GetStartCoord(GlyphSpan span) {
			return bbox[span.n360C];
		}

		public double GetEndCoord(GlyphSpan span) {
			return bbox[span.n35E2];
		}

		public int UserIndex {
			get {return userIndex;}
			set {userIndex=value;}
		}
		
		public int GlyphId {
			get {return glyphId;}
		}

	}
	/// <summary>
	/// Stores kerning values keyed by a packed glyph pair, once in allPairs across all fonts and
	/// again in that font's own table. fontIds lists fonts in insertion order until RemapGlyphs,
	/// which rebuilds it in ascending id order.
	/// </summary>
	internal class KerningTable
	{
		private PairTable allPairs = new PairTable();
		private SortedList<int, PairTable> tables = new SortedList<int,PairTable>();
		private List<int> fontIds = new List<int>();

		/// <summary>
		/// Applies the same glyph map to the global table and to every font table. Fonts whose
		/// table is empty after remapping are dropped from both tables and fontIds.
		/// </summary>
		public void RemapGlyphs(List<int> map) {
			allPairs.Remap(map);
			SortedList<int, PairTable> newTables = new SortedList<int, PairTable>();
			fontIds = new List<int>();
			PairTable table;
			foreach(KeyValuePair<int,PairTable> entry in tables) {
				table = entry.Value;
				table.Remap(map);
				if( table.Count > 0 ) {
					fontIds.Add(entry.Key);
					newTables.Add(entry.Key,table);
				}
			}
			tables = newTables;
		}

		public void Add(int first, int second, int value, int fontId) {
			// Packs first into the high 16 bits and second into the low ones: first 3 and second 5
			// give 3*65536+5 = 196613. GetPairValue packs its arguments the same way.
			Add((first <<16)+second,value ,fontId);
		}

		/// <summary>
		/// A font's table and its entry in fontIds are created the first time that font adds a
		/// pair.
		/// </summary>
		public void Add(int key, int value, int fontId) {
			allPairs.Add(key,value);
			if( !tables.ContainsKey(fontId) ) {
				tables[fontId] = new PairTable();
				fontIds.Add(fontId);
			}
			tables[fontId].Add(key,value);
		}

		/// <summary>
		/// An unknown fontId yields 0 instead of throwing.
		/// </summary>
		public int GetKerning(int key, int fontId) {
			PairTable table;
			if( tables.TryGetValue(fontId, out table) ) {
				return table.FindValue(key);
			}
			return 0;
		}

		public int GetPairValue(int first, int second) {
			return allPairs.FindValue((first<<16) + second);
		}

		public int PairCount {
			get {return allPairs.Count;}
		}

		public bool IsEmpty {
			get {return allPairs.Count==0;}
		}

		public int[] GetFontIds() {
			return fontIds.ToArray();
		}

		/// <summary>
		/// Unlike GetKerning, this throws KeyNotFoundException for an id with no table.
		/// </summary>
		public PairTable GetFontTable(int fontId) {
			return tables[fontId];
		}
	}
	/// <summary>
	/// Tokenizes AFM text byte by byte, taking each byte as one char. Callers read words, whole
	/// lines, numbers, booleans and bracketed arrays, and use LineEnded and EOF to tell where a
	/// line or the input stops.
	/// </summary>
	internal class AfmReader
	{
		private Stream stream;
		private bool eof;
		private bool lineEnded;
		private System.Text.StringBuilder buffer = new StringBuilder();
		/// <summary>
		/// Holds -1 once the end of the stream has been reached.
		/// </summary>
		private int lastChar = 0x00;
		private bool hasLastChar;
		/// <summary>
		/// Fixes '.' as the decimal separator so number parsing does not depend on the current
		/// culture.
		/// </summary>
		private NumberFormatInfo numberFormat = new NumberFormatInfo();

		public AfmReader(Stream stream) {
			this.stream = stream;
			numberFormat.NumberDecimalSeparator = ".";
			// Primes the one-character lookahead with the first non-space byte.
			SkipWhitespace();
		}

		/// <summary>
		/// A single character of lookahead is kept in lastChar/hasLastChar. Every read takes that
		/// character first, and SkipWhitespace leaves the next non-space character there. wholeLine
		/// reads up to CR or LF, and the line end is eaten by SkipWhitespace.
		/// </summary>
		private string ReadToken(bool wholeLine) {
			buffer = new System.Text.StringBuilder();
			int c;
			if( hasLastChar ) {
				c = lastChar;
				hasLastChar = false;
			} else {
				c = stream.ReadByte();
			}
			if( wholeLine ) {
				while( c != -1 && c != 13 && c != 10) {
					buffer.Append((char)c);
					c = stream.ReadByte();
				}
			} else {
				while( c != -1 && c != 13 && c != 10 && c != 0x20 && c != 0x09) {
					buffer.Append((char)c);
					c = stream.ReadByte();
				}
			}
			// eof is set here only when nothing was read, so a last token with no trailing newline
			// is still returned.
			if( c == -1 && buffer.Length == 0 ) { eof = true; }
			// The byte that stopped the token becomes the lookahead, so SkipWhitespace consumes
			// it; LineEnded then tells whether this token ended its line.
			lastChar = c;
			hasLastChar = true;
			SkipWhitespace();
			return buffer.ToString();
		}
		
		
		private void SkipWhitespace() {
			int c;
			lineEnded = false;
			if( hasLastChar ) {
				c = lastChar;
				hasLastChar = false;
			} else {
				c = stream.ReadByte();
			}
			// Tabs are skipped here as well, matching ReadToken's separators. LineEnded
			// becomes true only when an LF was crossed.
			while( c != -1 && (c == 0x20 || c == 0x09 || c == 13 || c == 10)) {
				if( c == 10 ) { lineEnded = true; }
				c = stream.ReadByte();
			}
			if( c == -1 ) { eof = true; }
			hasLastChar = true;
			lastChar = c;
		}

		/// <summary>
		/// The next non-space byte must be ';', and anything else throws. Because ReadToken does
		/// not stop at ';', this succeeds only where whitespace separates the ';' from the token
		/// before it.
		/// </summary>
		public void ExpectSemicolon() {
			int c;
			if( hasLastChar ) {
				c = lastChar;
				hasLastChar = false;
			} else {
				c = stream.ReadByte();
			}
			if( c != ';' ) throw new Exception("Incorrect AFM File");
			SkipWhitespace();
		}


		public string ReadString() {
			return ReadToken(true);
		}

		public string ReadWord() {
			return ReadToken(false);
		}

		/// <summary>
		/// An empty token gives 0. A token starting with '&lt;' is parsed as hex without its first
		/// and last characters, so '&lt;1F&gt;' gives 31. Any other token is parsed as decimal and
		/// throws FormatException when malformed.
		/// </summary>
		public int ReadInt() {
			string token = ReadToken(false);
			if( token == "" ) return 0;
			if( token[0] == '<' ) {
				return Int32.Parse(token.Substring(1,token.Length-2),System.Globalization.NumberStyles.HexNumber);
			}
			return System.Int32.Parse(token);
		}

		public double ReadDouble() {
			string token = ReadToken(false);
			if( token == "" ) return 0;
			return System.Double.Parse(token, numberFormat);
		}

		/// <summary>
		/// Case-insensitive: 'True' and 'FALSE' are both accepted, and anything else throws.
		/// </summary>
		public bool ReadBool() {
			string token = ReadToken(false).ToLower();
			if( token == "true") return true;
			if( token == "false") return false;
			throw new Exception("Incorrect AFM File");
		}

		/// <summary>
		/// The opening '[' must be the very next non-space byte. Example: '[1 2]' yields '1' and
		/// '2', the second found by trimming the attached ']'.
		/// </summary>
		public List<string> ReadStringArray() {
			List<string> result = new List<string>();
			int c;
			if( hasLastChar ) {
				c = lastChar;
				hasLastChar = false;
			} else {
				c = stream.ReadByte();
			}
			if( (char)c != '[' ) throw new Exception("Incorrect Array");
			SkipWhitespace();
			string token;
			// Array items must be separated by whitespace; a ']' stuck to the last item also
			// ends the array, as does the end of the file.
			while( !eof && ( token = ReadToken(false) ) != "]") {
				if( token.EndsWith("]") ) {
					result.Add( token.Substring(0, token.Length-1) );
					break;
				}
				result.Add( token );
			}
			return result;
		}

		/// <summary>
		/// Each item is parsed with the '.' separator; a malformed item throws FormatException.
		/// </summary>
		public List<double> ReadDoubleArray() {
			List<double> result = new List<double>();
			List<string> items = ReadStringArray();
			for(int i = 0; i < items.Count; i++) {
				result.Add(Double.Parse(items[i], numberFormat));
			}
			return result;
		}

		public bool EOF {
			get { return eof; }
		}

		/// <summary>
		/// True when the whitespace skipped after the last read crossed an LF, which tells callers
		/// the previous token was the last on its line.
		/// </summary>
		public bool LineEnded {
			get { return lineEnded; }
		}

	}
	internal class FontStreamReader {
		public FontStreamReader(Stream stream) {
		}
	}

	/// <summary>
	/// Integer object stored as a long. AsInt narrows it with a plain cast and no range check,
	/// unlike PsReal.AsInt.
	/// </summary>
	internal sealed class PsInteger : NumberObject, DictValue
	{
		private long number;
		public DictValue Clone() {
			return new PsInteger(number);
		}
		
		public PsObjectType Type { get {return PsObjectType.n494C;}}
	
		public PsInteger(long value) {
			number = value;
		}

		public double AsDouble {get {return number;}}
		public int AsInt {get {return (int)number;}}
		public long AsLong {get {return number;}}
		public long Value {
			get {return number;}
			set {number = value;}
		}

		public override string ToString() {
			return number.ToString();
		}
	}
	internal sealed class PsReal : NumberObject, DictValue
	{
		private double number;
		public PsObjectType Type { get {return PsObjectType.n4138;}}
		public DictValue Clone() {
			return new PsReal(number);
		}

		public PsReal(double value) {
			number = value;
		}

		public double Value {
			get {return number;}
			set {number = value;}
		}
		
		public double AsDouble {get {return number;}}
		public int AsInt {
			get {
				// Values whose magnitude is beyond int range throw; others truncate toward zero,
				// so 3.9 gives 3 and -3.9 gives -3.
				if( Math.Abs(number) > 2147483647 ) {
					throw new OverflowException("Value is outside integer range");
				}
				return (int)number;
			}
		}
		public long AsLong { 
			get {
				return (long)number;
			}
		}

		public override string ToString() {
			return number.ToString();
		}
	}
	/// <summary>
	/// String object. Equality and hashing use the text alone, and a PsString also equals a PsName
	/// with the same text, while PsName.Equals accepts only other names.
	/// </summary>
	internal sealed class PsString : DictValue
	{
		private bool isBinary;
		private string text;
		public override bool Equals(object obj) {
			PsName name = obj as PsName;
			PsString str = obj as PsString;
			if( name == null && str == null ) return false;
			if( name != null ) return text.Equals(name.Value);
			return text.Equals(str.Value);

		}
		public override int GetHashCode() {
			return text.GetHashCode();
		}

		public PsObjectType Type { get {return PsObjectType.String;}}
		
		public PsString(string value) {
			text = value;
		}

		public PsString(string value, bool isBinary) {
			text = value;
			this.isBinary = isBinary;
		}

		/// <summary>
		/// Reads the whole stream from position 0 and marks the string as binary.
		/// </summary>
		public PsString(Stream input) {
			byte[]  bytes = new byte[input.Length];
			input.Position = 0;
			input.Read(bytes,0,(int)input.Length);
			text = Utils.n43F7(bytes);
			isBinary = true;
		}

		public DictValue Clone() {
			return new PsString(text);
		}

		public PsString(byte[] value) {
			text = Utils.n43F7(value);
		}

		public bool IsBinary {
			get {return isBinary;}
		}

		public string Value {
			get {return text;}
			set {text = value;}
		}

		public char this[int index] { get {return text[index];}}

		public override string ToString() {
			return text;
		}
		
		/// <summary>
		/// Keeps the low 8 bits of each char, producing one byte per char.
		/// </summary>
		public byte[] GetBytes() {
			int r;
			byte[] bytes = new byte[r = text.Length];

			for( int i = 0; i < r; i++) {
				bytes[i] = (byte)text[i];
			}

			return bytes;
		}
	}

	/// <summary>
	/// Names compare and hash by text only and ignore the immediate flag. As a result, the new
	/// PsName(key) built by PsDictionary's string overloads matches a stored key whatever its flag.
	/// </summary>
	internal sealed class PsName : DictValue
	{
		private bool immediate;
		private string text;
		public override bool Equals(object obj) {
			PsName name = obj as PsName;
			if( name == null ) return false;
			return text.Equals(name.Value);

		}
		public override int GetHashCode() {
			return text.GetHashCode();
		}

		public PsObjectType Type { get {return PsObjectType.Name;}}
		public PsName(string value) {
			text = value;
		}

		public DictValue Clone() {
			return new PsName(text, immediate);
		}

		public PsName(string value, bool isImmediate) {
			text = value;
			immediate = isImmediate;
		}

		public string Value {
			get {return text;}
			set {text = value;}
		}
		public bool IsImmediate {
			get {return immediate;}
			set {immediate = value;}
		}

		public override string ToString() {
			return text;
		}

	}

	internal sealed class PsBoolean : DictValue
	{
		private bool flag;
		public PsObjectType Type { get {return PsObjectType.Boolean;}}
		public DictValue Clone() {
			return new PsBoolean(flag);
		}

		internal PsBoolean(bool value) {
			flag = value;
		}

		public bool Value {
			get {return flag;}
			set {flag = value;}
		}

		public override string ToString() {
			return flag.ToString();
		}

	}

	/// <summary>
	/// A shared singleton reached through Instance, which PsArray(count, ...) uses to fill new
	/// slots.
	/// </summary>
	internal sealed class PsNull : DictValue
	{
		public PsObjectType Type { get {return PsObjectType.n494B;}}
		private PsNull() {
		}
	
		internal static PsNull Instance {
			get {return instance;}
		}

		private static PsNull instance = new PsNull();
		public DictValue Clone() {
			return new PsNull();
		}

		public override string ToString() {
			return "null";
		}
	}

	/// <summary>
	/// Ordered list of PostScript values with a literal flag, plus conversions to int arrays and to
	/// a 2D affine matrix.
	/// </summary>
	internal sealed class PsArray : DictValue
	{
		public PsObjectType Type { get {return PsObjectType.Array;}}

		private List<DictValue> items = new List<DictValue>();
		
		private bool literal;

		/// <summary>
		/// Every item must be a NumberObject, and each is narrowed through AsInt.
		/// </summary>
		internal int[] ToIntArray() {
			int[] result = new int[items.Count];

			for( int i = 0; i < items.Count; i++ ) {
				result[i] = ((NumberObject)items[i]).AsInt;
			}

			return result;
		}

		/// <summary>
		/// Requires exactly six numbers, taken in the Matrix constructor's order m11, m12, m21,
		/// m22, dx, dy. FromMatrix writes them back as PsReal values in the same order.
		/// </summary>
		internal System.Drawing.Drawing2D.Matrix ToMatrix() {
			if( items.Count != 6 ) {
				throw new Exception("Error : PSArray::ToCTM()");
			}
			System.Drawing.Drawing2D.Matrix matrix 
				= 
				new System.Drawing.Drawing2D.Matrix(
				(float)((NumberObject)items[0]).AsDouble,
				(float)((NumberObject)items[1]).AsDouble,
				(float)((NumberObject)items[2]).AsDouble,
				(float)((NumberObject)items[3]).AsDouble,
				(float)((NumberObject)items[4]).AsDouble,
				(float)((NumberObject)items[5]).AsDouble);				

			return matrix;
		}

		internal static PsArray FromMatrix(System.Drawing.Drawing2D.Matrix matrix) {
			
			PsArray result = new PsArray(6, false);
			
			result[0] = new PsReal(matrix.Elements[0]);
			result[1] = new PsReal(matrix.Elements[1]);
			result[2] = new PsReal(matrix.Elements[2]);
			result[3] = new PsReal(matrix.Elements[3]);
			result[4] = new PsReal(matrix.Elements[4]);
			result[5] = new PsReal(matrix.Elements[5]);
			
			return result;

		}

		public bool IsLiteral {
			get {return literal;}
			set {literal = value;}
		}

		/// <summary>
		/// Pre-fills count slots with PsNull.Instance, because the indexer's setter never grows the
		/// list and can only assign existing slots.
		/// </summary>
		public PsArray(int count, bool isLiteral) {
			literal = isLiteral;
			for( int i = 0; i < count; i++) {
				items.Add((DictValue)PsNull.Instance);
			}
		}

		public PsArray(bool isLiteral) {
			literal = isLiteral;
		}

		private PsArray(List<DictValue> list, bool isLiteral) {
			items = new List<DictValue>(list);
			literal = isLiteral;
		}

		/// <summary>
		/// Builds a new list holding the same item objects, so nested arrays and dictionaries stay
		/// shared.
		/// </summary>
		public DictValue Clone() {
			return new PsArray(items, literal);
		}
		/// <summary>
		/// Reading past the end returns null instead of throwing, but writing past the end throws.
		/// </summary>
		public DictValue this[int index] {
			get {
				if( index >= items.Count ) {
					return null;
				}
				return items[index];
			}
			set {items[index] = value;}
		}
		public int Count {
			get {return items.Count;}
		}
		public void Clear() {
			items.Clear();
		}

		public void Add(DictValue item) {
			items.Add(item);
		}

		public void Insert( int index, DictValue item) {
			items.Insert(index, item);
		}

		public void RemoveAt( int index) {
			items.RemoveAt(index);
		}

		public DictValue GetItem(int index) {
			return items[index];
		}
	}

	/// <summary>
	/// Maps PsName keys to values. Both indexers return null for a missing key and overwrite on
	/// set, while Add throws ArgumentException on a duplicate key. The string overloads wrap the
	/// key in a new PsName.
	/// </summary>
	internal class PsDictionary : DictValue
	{
		private Dictionary<PsName, DictValue> entries = new Dictionary<PsName, DictValue>();

		public PsObjectType Type { get {return PsObjectType.n335B;}}
		internal PsDictionary(Dictionary<PsName, DictValue> source) {
			entries = new Dictionary<PsName, DictValue>(source);
		}
		public PsDictionary() {
		}
		public PsDictionary(PsDictionary other) {
			entries = new Dictionary<PsName, DictValue>(other.entries);
		}

		public DictValue this[PsName key] {
			get {
				DictValue result;
				if( entries.TryGetValue(key, out result) ) {
					return result;
				}
				return null;
			}
			set {entries[key] = value;}
		}

		public DictValue this[string key] {
			get {
				DictValue result;
				if( entries.TryGetValue(new PsName(key), out result) ) {
					return result;
				}
				return null;
			}
			set {entries[new PsName(key)] = value;}
		}

		public int Count {
			get {return entries.Count;}
		}
		public void Remove(PsName key) {
			entries.Remove(key);
		}

		public void Remove(string key) {
			entries.Remove(new PsName(key));
		}

		public void Clear() {
			entries.Clear();
		}
		public bool ContainsKey(PsName key) {
			return entries.ContainsKey(key);
		}

		public bool ContainsKey(string key) {
			return ContainsKey(new PsName(key));
		}
		public bool ContainsValue(DictValue value) {
			return entries.ContainsValue(value);
		}

		/// <summary>
		/// Yields KeyValuePair&lt;PsName, DictValue&gt; items through a non-generic enumerator;
		/// Subset depends on this when it enumerates CharStrings.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() {
			return entries.GetEnumerator();
		}
		public System.Collections.ICollection Keys {get{return entries.Keys;}}

		public void Add(PsName key, DictValue value) {
			entries.Add(key, value);
		}

		/// <summary>
		/// Copies only the key/value table; the values themselves are shared with the original.
		/// </summary>
		public DictValue Clone() {
			return new PsDictionary(entries);
		}

	}

	/// <summary>
	/// A read-only, seekable stream wrapper that is also a PostScript value. Clone wraps the same
	/// inner stream, so the two share a single position.
	/// </summary>
	internal class PsStream : Stream, DictValue {
		private Stream inner;

		public PsStream(Stream source, int offset, int length) {
			inner = Dalronia.IO.SubStream.Create(source,offset,length);
		}

		/// <summary>
		/// Keeps the low byte of each char.
		/// </summary>
		public PsStream(string source) {
			char[] chars = source.ToCharArray();
			int l;
			byte[]  bytes = new byte[l = chars.Length];

			for( int i = 0; i < l; i++) {
				bytes[i] = (byte)chars[i];
			}
			inner = new MemoryStream(bytes);
		}

		public PsStream(Stream source) {
			inner = source;
		}

		public PsObjectType Type { get {return PsObjectType.Stream;}}
		public DictValue Clone() {
			return new PsStream(inner);
		}
		public override bool CanRead { get {return true;}}
		public override bool CanWrite { get {return false;}}
		public override bool CanSeek { get {return true;}}
		public override long Position				{
			get {return inner.Position;}
			set {inner.Position = value;}
		}
		public override long Length {get {return inner.Length;}}
		
		/// <summary>
		/// Every origin is mapped to an assignment of the inner stream's Position, with End
		/// measured from Length.
		/// </summary>
		public override long Seek(long offset, System.IO.SeekOrigin loc) {

			switch(loc) {
				case SeekOrigin.Begin:
					inner.Position = offset;
					break ;
				case SeekOrigin.Current:
					inner.Position += offset;
					break ;
				case SeekOrigin.End:
					inner.Position = Length + offset ;
					break;
			}

			return inner.Position;

		}
		public override int Read(byte[] buffer, int offset, int count) {
			return inner.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException("WRITING is not supported on SubStreams");
		}

		public override void Flush() {
		}

		public override void SetLength(long length) {
			throw new NotSupportedException("SetLength() is not supported on SubStreams");
		}


		/// <summary>
		/// Reads the entire inner stream as one char per byte, then restores the previous position
		/// so ongoing reads are not disturbed.
		/// </summary>
		public override string ToString() {
			int length = (int)inner.Length;
			byte[] bytes = new byte[length];
			long position = inner.Position;
			inner.Position=0;
			inner.Read(bytes, 0, length);
			inner.Position = position;
			char[] chars = new char[length];
			for( int i = 0; i < length; i++) {
				chars[i] = (char)bytes[i];
			}
			return new String(chars);
		}

		public Stream BaseStream {
			get {return inner;}
		}

		public bool BooleanValue {
			get { throw new Exception("Stream has no boolean value!"); }
		}
	}
	internal class PsComment : DictValue {
		private string comment;
		public PsComment(string Comment) {
			comment = Comment;
		}

		public string Value {
			get {return comment;}
		}

		public PsObjectType Type { get {return PsObjectType.Comment;}}
		public DictValue Clone() {
			return new PsComment(comment);
		}
	}

	/// <summary>
	/// A singleton marker reached through Instance.
	/// </summary>
	internal class PsEof : DictValue {
		private static PsEof instance = new PsEof();
		private PsEof() {
		}
		
		public static PsEof Instance { get { return instance;}}

		public PsObjectType Type { get {return PsObjectType.EOF;}}
		public DictValue Clone() {
			return new PsEof();
		}
	}
	internal struct PsToken
	{
		public ColorSpaceKind TokenType;
		public string Text;
		public int Position;

		public PsToken(ColorSpaceKind tokenType, string text, int position) {
			this.TokenType = tokenType;
			this.Text = text;
			this.Position = position;
		}
	}

}

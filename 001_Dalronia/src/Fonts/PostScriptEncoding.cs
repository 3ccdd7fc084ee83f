using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using FontErrorHandler = Dalronia.Fonts.ErrorFilter;
namespace Dalronia.Fonts {
	/// <remarks>
	/// Constructor used when font is read from PDF document.
	/// In this case, we know nothing about this encoding.
	/// </remarks>
	internal sealed class PostScriptEncoding : EncodingBase {
		private CffValue source;
		private string[] names;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="encobject"></param>
		internal PostScriptEncoding(CffValue encobject) {
			source = encobject;
			names = null;
		}
		/// <summary>
		/// Constructor used when font is created by this library.
		/// In this case, every element in the <see cref="names"/> table
		/// initialized to ".notdef" string.
		/// </summary>
		private PostScriptEncoding() {
			names = new string[256];
			for (int i = 0; i < 256; i++) {
				names[i] = ".notdef";
			}
			loaded = true;
		}
		public string GetGlyphName(int charcode) {
			EnsureLoaded();
			if (charcode > 255) return ".notdef";
			return names[charcode];
		}
		public void SetGlyphName(int charcode, string name) {
			if (charcode > 255 || charcode < 0) return;
			EnsureLoaded();
			names[charcode] = name;
		}
		/// <summary>
		/// Indicates if length of <see cref="names"/> table is equal 256 with
		/// all elements equal to corresponding StandardEncoding's element.
		/// </summary>
		public bool IsStandard {
			get {
				EnsureLoaded();
				bool eq = true;
				for (int i = 0; i < 256 && eq != false; i++) {
					if (StandardStrings.StandardEncodingNames[i] != names[i]) eq = false;
				}
				return eq;
			}
		}
		/// <summary>
		/// Saves encoding's data as PDF object.
		/// </summary>
		/// <returns>
		/// Returns <see cref="CffValue"/> object that can be <see cref="ArrayValue"/> object
		/// or <see cref="NameValue"/> object.
		/// </returns>
		public CffValue Save() {
			//
			// Saving encoding as PDF object.
			//
			if (IsStandard == true) {
				// Exit point of the algorithm.
				return new NameValue("StandardEncoding");
			} // END IF

			ArrayValue pdfarray = new ArrayValue();
			for (int i = 0; i < 256; i++) {
				pdfarray.Add(new NameValue(names[i]));
			}

			return pdfarray;
		}
		protected override bool Load() { // This method loads encoding from the source.
			if (source.Type == CffValueType.Name) {
				if (((NameValue)source).Value != "StandardEncoding") {
					WarningHandler.Instance().RaiseWarning(769,
						"The entire /Encoding has name value that is different from \"StandardEncoding\"",
						false);
				}
				names = new string[256];
				for (int i = 0; i < 256; i++) {
					names[i] = StandardStrings.StandardEncodingNames[i];
				}
				return true;
			} else if (source.Type == CffValueType.Array) {
				names = new string[256];
				CffValue obj;
				for (int i = 0; i < 256; i++) {
					obj = ((ArrayValue)source)[i];
					if (obj == null || obj.Type != CffValueType.Name) {
						names[i] = ".notdef";
					} else {
						names[i] = ((NameValue)obj).Value;
					}
				}
				return true;
			} else return false;
		}
	}

	internal class CharCodeEncoding : EncodingBase {
		/// <summary>
		/// Constructor. Results in the creation of empty encoding.
		/// </summary>
		public CharCodeEncoding() {}
		internal CharCodeEncoding(GlyphEncodingTable glyphTable, int encodingType) {
			this.table = glyphTable;
			this.encodingType = encodingType;
		}
		internal CharCodeEncoding(GlyphEncodingTable glyphTable, Stream encodingStream) {
			stream = encodingStream;
			fromStream = true;
			table = glyphTable;
		}
		private bool fromStream;
		private bool modified;
		public bool IsModified { get { return modified; } }
		private Stream stream;
		private int encodingType;
		private ArrayList codes = new ArrayList();
		private GlyphEncodingTable table = new GlyphEncodingTable();
		public GlyphEncodingTable Table { get { return table; } }

		protected override bool Load() { // This methods loads internal tables of encoding from the file.
			// Fill array with zeros
			for (int i = 0; i < 256; i++) {
				codes.Add(0);
			}

			if (fromStream) {
				//
				// We should load encoding from the stream
				//
				stream.Seek(0,SeekOrigin.Begin);
				int format_byte = stream.ReadByte();
				if ((format_byte & 0x0f) == 0) {
					// Format field of encoding data stream equals to 0, so we should read
					// the list of codes.
					int n_entries = stream.ReadByte();
					if (n_entries < 0) n_entries = 0;
					byte[] entryCodes = new byte[n_entries];
					stream.Read(entryCodes,0,n_entries);
					for (int i = 0; i < n_entries; i++) {
						codes[entryCodes[i]] = i + 1;
					}
				} else {
					//
					// Format field of encoding data stream is different from 0: code ranges.
					//
					int code = 1;
					int n_ranges = stream.ReadByte();
					if (n_ranges < 0) n_ranges = 0;
					byte[] ranges = new byte[n_ranges * 2];
					stream.Read(ranges,0,n_ranges * 2);
					for (int i = 0; i < n_ranges; i++) {
						for (int j = 0; j < ranges[i * 2 + 1] + 1; j++) {
							int target = ranges[i * 2] + j;
							if (target < codes.Count) codes[target] = code;
							code++;
						}
					}
				}
				if ((format_byte & 0xf0) != 0) {
					//
					// Reading supplementary cmap code-2-gid table
					//
					int sup_count = stream.ReadByte();
					if (sup_count < 0) sup_count = 0;
					byte[] rec = new byte[3];
					for (int i = 0; i < sup_count; i++) {
						stream.Read(rec,0,3);
						int ucode = rec[0];
						codes[ucode] = table.FindIndex((int)StreamReader.ReadUInt16(rec,1));
					}
				}
				return true;
			} else {
				if (encodingType == 0) { // Code-2-name table  = apple roman = mac roman 
					for (int i = 0; i < 256; i++) {
						codes[i] = table.FindIndex(StandardStrings.MacRomanEncodingCodes[i]);
					}
					return true;
				} else if (encodingType == 1) { // PDF standard encoding
					for (int i = 0; i < 256; i++) {
						codes[i] = table.FindIndex(StandardStrings.StandardEncodingCodes[i]);
					}
					return true;
				}
				return true;
			}
		}


		public CffValue GetEncodingObject(int code) {
			EnsureLoaded();
			if (code > 255) return new IntegerValue(0L);
			return new IntegerValue((int)codes[code]);
		}
		public int GetCode(int code) {
			EnsureLoaded();
			if (code > 255) return 0;
			return (int)codes[code];
		}
		/// <summary>
		/// Assigns extended glyph index <paramref name="glyphIndex"/> to the character code <paramref name="code"/>
		/// </summary>
		/// <param name="code">Character code.</param>
		/// <param name="glyphIndex">Extended glyph index.</param>
		public void SetCode(int code, int glyphIndex) {
			if (code > 255) return;
			EnsureLoaded();

			modified = true;
	  		codes[code] = glyphIndex;
		}
		/// <summary>
		/// Saves encoding and charset.
		/// </summary>
		/// <param name="encodingStream">Encoding will be saved to this stream.</param>
		/// <param name="charsetStream">Charset will be saved to this stream.</param>
		/// <param name="gidOrder">Glyph index</param>
		/// <returns></returns>
		public bool Save(Stream encodingStream,Stream charsetStream,ArrayList gidOrder) {
			EnsureLoaded();

			gidOrder.Clear();

			bool reordered = false;
			//
			// Step 1. Checking whether the used glyph ids are in order.
			//
			if (modified) {
				SortedList usedGids = new SortedList();
				for (int i = 0; i < 256; i++) {
	  				if (!usedGids.ContainsKey(codes[i])) usedGids.Add(codes[i],i);
	  			}

				int last = -1;
				int count = usedGids.Count;
				System.Collections.IList keys = usedGids.GetKeyList();
				for (int i = 0; i < count && reordered == false; i++) {
					if (last + 1 != (int)keys[i]) reordered = true;
					else last ++;
				}
			} // END IF

			//
			// Step 2. Reordering glyph ids.
			//
			if (reordered) {
				for (int i = 0; i < table.Length; i++) {
					gidOrder.Add(i);
				}
				SortedList usedGids = new SortedList();
				int j = 0;
				for (int i = 0; i < 256; i++) {
					if (!usedGids.Contains(codes[i])) {
						usedGids[codes[i]] = true;
						if (j != (int)codes[i]) {
							int old_gid = (int)gidOrder[j];
							gidOrder[j] = (int)codes[i];
							gidOrder[(int)codes[i]] = old_gid;
						}
						j ++;
					}
				}
				for (int i = 0; i < 256; i++) {
					if ((int)codes[i] != 0) codes[i] = gidOrder[(int)codes[i]];
				}
			} // END IF

			//
			// Step 3. Saving encoding. It will be inserted in the result CFF program.
			//
			// Building custom code-2-gid array:
 			// SortedList supplements will contain every code whose glyph id is already used by another code.
			//
			SortedList supplements = new SortedList();
			//
			// SortedList firstCodes will contain the first code of every used glyph id.
			//
			SortedList firstCodes = new SortedList();
			for (int i = 0; i < 256; i++) {
				if (!firstCodes.Contains(codes[i]) && (int)codes[i] != 0) {
					firstCodes.Add(codes[i],i);
				} else if ((int)codes[i] != 0) {
					supplements.Add(i,codes[i]);
				}
			}

			if (supplements.Count != 0 )
				encodingStream.WriteByte((byte)0x80);// Format field
			else
				encodingStream.WriteByte((byte)0x00);

			if (firstCodes.Count == 0)
				encodingStream.WriteByte((byte)0x00);// Number of encoding entries.
			else {
				encodingStream.WriteByte((byte)firstCodes.Count);
				IEnumerator enumerator = firstCodes.GetEnumerator();
				while (enumerator.MoveNext()) {
					encodingStream.WriteByte((byte)(int)((DictionaryEntry)enumerator.Current).Value);		// Code
				}
			}

			if (supplements.Count != 0) {
				encodingStream.WriteByte((byte)supplements.Count);
				foreach (DictionaryEntry entry in supplements) {
					int gid = (int)entry.Value;
					if (reordered) gid = (int)gidOrder[gid];
					encodingStream.WriteByte((byte)(int)entry.Key);
					StreamWriter.WriteUInt16(encodingStream, (uint)table.GetGlyph(gid));
				}
			}

			table.Save(charsetStream,gidOrder);
			modified = false;
			return reordered;
		}

	}	// Class CharCodeEncoding

	internal class GlyphEncodingTable {
		private int format;
		private CffValue source;
		public int Length;
		private bool dirty;
		public bool IsDirty {
			get {
				return dirty;
			}
		}
		private ArrayList glyphs = new ArrayList();
		private bool loaded = true;
		/// <summary>
		/// Constructor. Results in the creation of empty encoding object.
		/// </summary>
		public GlyphEncodingTable() {}
		public GlyphEncodingTable(CffValue encodingSource, int count) {
			loaded = false;
			Length = count;
			source = encodingSource;
		}

		/// <summary>
		/// Loads encoding table.
		/// </summary>
		/// <returns></returns>
		public bool Load() {
			// Loading encoding.
			if (source == null) {
				format = 0;
			} else if (source.Type == CffValueType.Numeric) {
				format = ((IntegerValue)source).AsInt;
			} else {
				format = 0;
				if (source.Type != CffValueType.Stream) {
					return false;
				}

				// At this point we are going to load id_2_gid table from the stream.
				Stream stream = ((SubStream2)source).InputStream;
				stream.Seek(0,SeekOrigin.Begin);
				format = 3 + stream.ReadByte();
				int i = 0;
				byte[] tmp = null;

				if (format == 3) {
	      			glyphs.Add(0);
	      			tmp = new byte[(Length -1) * 2];
	      			stream.Read(tmp,0,(Length -1) * 2);
	      			for (i = 0; i < Length - 1; i++) {
	      				glyphs.Add((int)StreamReader.ReadUInt16(tmp,i * 2));
	      			}
	      		}
	      		if (format == 4 || format == 5) {
					glyphs.Add(0);
					int c = 1;
					int first;
					int left;
					tmp = new byte[2 + (format - 3)];
					do {
						stream.Read(tmp,0,2 + (format - 3));
						first = (int)StreamReader.ReadUInt16(tmp,0);
						if (format == 4) left = tmp[2];
						else left = (int)StreamReader.ReadUInt16(tmp,2);
						for (int j = 0;  j <= left; j++) {
							glyphs.Add(first + j);
						}
						c += left + 1;
					} while (c < Length);
	      			return true;
				}
			}
			if (format < 3) { // At this point we are going to load id_2_gid table from the standard encoding table.
				int i;
				int predefined = 0;
				switch (format) {
					case 0:
						predefined = (Length > 391) ? (391) : (Length);
						for (i = 0; i < predefined; i++) {
							glyphs.Add(i);
						}
						break;
					case 1:
						predefined = (Length > 166) ? (166) : (Length);
						for (i = 0; i < predefined; i++) {
							glyphs.Add(StandardStrings.ExpertCharset[i]);
						}
						break;
					case 2:
						predefined = (Length > 87) ? (87) : (Length);
						for (i = 0; i < predefined; i++) {
							glyphs.Add(StandardStrings.ExpertSubsetCharset[i]);
						}
						break;
				}
				for (i = 0; i < Length - predefined; i++) {
					glyphs.Add(0);
				}
			}
			// Check if loading of encoding completed suddenly.
			if (format > 5) { // Extended encoding is unknown.
				return false;
			}
			return true;
		}
		/// <summary>
		/// Checks whether the encoding is loaded.
		/// </summary>
		internal void EnsureLoaded() {
			if (loaded == false) {
				if (Load() == false) throw new Exception("Can not load encoding.");
				loaded = true;
			}
		}
		public int FindIndex(int glyph) {
			EnsureLoaded();
			for (int i = 0; i < Length; i++) {
				if ((int)glyphs[i] == glyph) return i;
			}
			return 0;
		}
		public int GetGlyph(int index) {
			EnsureLoaded();
			if (index >= Length) return 0;
			return (int)glyphs[index];
		}
		// Other name of GetGlyph: the entries are string ids (SIDs).
		public int GetStringId(int index) {
			return GetGlyph(index);
		}
		/// <summary>
		/// The index of the glyph with a standard name (a standard string, as the seac accents
		/// are); 0 when the name is none or the charset lacks it.
		/// </summary>
		public int FindGlyphByName(string name) {
			int sid = Array.IndexOf(StandardStrings.Names, name);
			if (sid < 0) return 0;
			return FindIndex(sid);
		}
		/// <summary>
		/// A copy-constructor.
		/// </summary>
		/// <param name="other">An encoding to copy.</param>
		public GlyphEncodingTable(GlyphEncodingTable other) {
			loaded = false;
			Length = other.Length;
			source = other.source;
		}
		public void Resize(int count) {
			EnsureLoaded();
			if (glyphs.Capacity < count) {
				glyphs.Capacity = count;
			}
			// Filling glyphs field with zeros.
			while (glyphs.Count < count) {
				glyphs.Add(0);
			}
			// Correcting number of entries.
			Length = count;
			dirty = true;
		}
		public void Save(Stream output) {
			EnsureLoaded();
			output.WriteByte(0);
			for (int i = 1; i < Length; i++) {
				StreamWriter.WriteUInt16(output, (uint)(int)glyphs[i]);
			}
			dirty = false;
		}

		public void Save(Stream output, ArrayList gidOrder) {
			EnsureLoaded();
			output.WriteByte(0);
			bool em = false;
			if (gidOrder.Count == Length) em = true;
			for (int i = 1; i < Length; i++) {
				if (em) {
					StreamWriter.WriteUInt16(output, (uint)(int)glyphs[(int)gidOrder[i]]);
				} else {
					StreamWriter.WriteUInt16(output, (uint)(int)glyphs[i]);
				}
			}
		}

		public bool ReplaceAt(int index, int glyph) {
			EnsureLoaded();
			if (index >= Length) return false;
			glyphs[index] = glyph;
			dirty = true;
			return true;
		}

		public bool InsertAt(int index, int glyph) {
			EnsureLoaded();
			if (index >= Length) return false;
			glyphs.Insert(index,glyph);
			dirty = true;
			Length++ ;
			return true;
		}
		public void Append(int glyph) {
			EnsureLoaded();
			glyphs.Add(glyph);
			dirty = true;
			Length++ ;
		}
		public void RemoveAt(int index) {
			EnsureLoaded();
			if (index >= Length) return;
			glyphs.RemoveAt(index);
			dirty = true;
			Length-- ;
		}


	}	// Class GlyphEncodingTable

	internal class FontErrorException : Exception {
		public static FontErrorHandler Handler = null;
		internal FontErrorException(string message) : base(message){}
		internal static void HandleOrThrow(Exception error) {
			if (Handler == null || !Handler(error)) throw error;
		}
	}

	internal class MissingTableException : Exception {
		public string TableName;
		public FontKind Kind;

		internal MissingTableException(string tableName,FontKind kind) :
		base("Required table "+tableName+" is missing in a given TrueType font.") {
			TableName = tableName;
			Kind = kind;
		}

	}

	internal class FontParseException : Exception {
		public string Reason;
		internal FontParseException(string reason) {
			Reason = reason;
		}
	}

	internal class RenderOptions {
		public string Text = "Place your text here!"; // the text to be displayed
		public System.Drawing.Color BackgroundColor = System.Drawing.Color.White; // background color
		public System.Drawing.Color ForegroundColor = System.Drawing.Color.Black; // Fill color
		public System.Drawing.Color ShadowColor = System.Drawing.Color.Black;
		public int Width = -1; // width of bitmap to generate
		public int Height = -1; // height of bitmap to generate

		public int FontSize = 36; // font size

		// sizes of border in bitmap
		public int OriginY;
		public int PaddingBottom;
		public int OriginX;
		public int PaddingRight;

		public System.Drawing.Drawing2D.SmoothingMode Smoothing = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; // antialiasing
	}

	internal class GlyphRenderer {
		private double scale;
		private Programs.Font font;
		private RenderOptions options;
		private int[] cachedBounds;
		private string cachedText;
		private Hashtable bitmaps = new Hashtable();
		private int platformId = Int32.MinValue;
		private int encodingId = Int32.MinValue;

		private bool drawBounds = false;

		public GlyphRenderer(Programs.Font renderFont, RenderOptions renderOptions) {
			font = renderFont;
			options = renderOptions;
			SetFontSize(renderOptions.FontSize);
			PrepareGlyphs(renderOptions.Text);
			cachedBounds = null;
			platformId = Int32.MinValue;
			encodingId = Int32.MinValue;
		}

		public PathCommandList GetGlyph(char c) {
			PathRecorder2 ctr = new PathRecorder2();
			ctr.Commands = new PathCommandList();
			switch (font.Kind) {
				case FontKind.CompactFontFormat:
					((Programs.Type1Font)font).Render((int)c,ctr);
					break;
				case FontKind.Type0:
					((MultipleMasterFont)font).DrawGlyph((int)c,ctr,null);
					break;
				case FontKind.Cff:
					((CffFontFile)font).DrawGlyphByCode((int)c,ctr);
					break;
				case FontKind.TrueTypeWithPost:
					((Type42Font2)font).GetGlyphOutline((int)c,ctr);
					break;
				case FontKind.Type1:
					((MultipleMasterFont2)font).DrawGlyph((int)c,ctr);
					break;
				case FontKind.TrueType2:
					((TrueTypeFont)font).DrawGlyph((int)c,PlatformId(),EncodingId(),ctr);
					break;
				case FontKind.OpenType:
					((OpenTypeFont)font).DrawGlyph((int)c,PlatformId(),EncodingId(),ctr);
					break;
			}
			return ctr.Commands;
		}
		/** 
		 * Return width of given character. 
		 * The width is in the character space units, thus it need to be translated 
		 * into user space for instance in case of type 0 fonts.
		 */
		public int GetAdvance(char c) {
			switch (font.Kind) {
				case FontKind.CompactFontFormat:
					return ((Programs.Type1Font)font).GetWidth((int)c);
				case FontKind.Type0:
					CffGlyphRef pos = new CffGlyphRef();
					pos.Kind = CffGlyphRef.GlyphReferenceKind.ByIndex;
					pos.Value = c;
					return ((Programs.Font)font).MeasureGlyph(pos);
				case FontKind.Cff:
					return ((CffFontFile)font).GetWidthByCode((int)c);
				case FontKind.TrueTypeWithPost:
					return ((Type42Font2)font).GetAdvanceWidth((int)c);
				case FontKind.Type1:
					return ((MultipleMasterFont2)font).GetAdvanceWidth((int)c);
				case FontKind.TrueType2:
					return ((TrueTypeFont)font).GetAdvanceWidth((int)c,PlatformId(),EncodingId());
				case FontKind.OpenType:
					return ((OpenTypeFont)font).GetAdvanceWidth((int)c,PlatformId(),EncodingId());
				default:
					return 0;
			}
		}

		public int[] GetBounds(char c) {
			int[] bounds = new int[4];
			CffGlyphRef npos = new CffGlyphRef();
			npos.Kind = CffGlyphRef.GlyphReferenceKind.ByIndex;
			npos.Value = c;
			npos.PlatformId = PlatformId();
			npos.EncodingId = EncodingId();
			font.FillGlyphIds(npos,bounds);
			return bounds;
		}

		/**
		 * Returns the platform id of the used character map. If no character map is defined then 3 is returned.
		 */
		public int PlatformId() {
			if (platformId == Int32.MinValue) {
				DetectPlatform(ref platformId,ref encodingId);
			}
			return platformId;
		}
		/**
		 * Returns the encoding id of the used character map. If no character map is defined then 1 is returned.
		 */
		public int EncodingId() {
			if (encodingId == Int32.MinValue) {
				DetectPlatform(ref platformId,ref encodingId);
			}
			return encodingId;
		}

		/**
		 * Determines the character map that is used to find the glyphs of a TrueType font.
		 * The result is returned via the arguments.
		 * If no cmap exist the return value will be 3,1,false.
		 * @param platform The resulting platform id is passed using this argument.
		 * @param encoding The resulting encoding id is passed in using this argument.
		 */
		public bool DetectPlatform(ref int platform,ref int encoding) {
			if (font.Kind != FontKind.TrueType2) { // For now only true type is interesting.
				platform = 3; encoding = 1;
				return false;
			}
			platform = Int32.MinValue;
			encoding = Int32.MinValue;
			TrueTypeFont f = (TrueTypeFont)font;
			if (f.Subtables.Count == 0) {
				platform = 3;
				encoding = 1;
				return false;
			}

			foreach (Programs.CmapTable cmap in f.Subtables) {
				if (cmap == null) continue;
				if (cmap.PlatformId == 3 && cmap.SpecificId == 1) { // Microsoft Unicode cmap.
					platform = 3;
					encoding = 1;
					return true;
				}
				if (cmap.PlatformId == 0 && cmap.SpecificId == 3) {
					platform = 0;
					encoding = 3;
				} else if (cmap.PlatformId == 1 && cmap.SpecificId == 0) {
					if (platform != 0 || encoding != 3) {
						platform = 1; encoding = 0;
					}
				} else {
					if (platform == Int32.MinValue && encoding == Int32.MinValue) {
						platform = cmap.PlatformId;
						encoding = cmap.SpecificId;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// returns the bbox that is hold by all glyphs of the specified string
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public int[] MeasureText(string str) {
			if (cachedBounds != null && cachedText.Equals(str)) return cachedBounds;
			cachedText = str;

			int[] bounds = new int[4];
			cachedBounds = null;
			if (str == null || str.Length == 0) {
				for (int k = 0; k < 4; k++) bounds[k] = 0;
				return bounds;
			}

			CffGlyphRef nPos = new CffGlyphRef();
			nPos.Kind = CffGlyphRef.GlyphReferenceKind.ByIndex;
			nPos.PlatformId = PlatformId();
			nPos.EncodingId = EncodingId();

			char c;
			int i,j;
			int[] glyphIds;

			foreach (char ch in str) {
				c = ch;
				nPos.Kind = CffGlyphRef.GlyphReferenceKind.ByIndex;
				nPos.Value = c;
				if (font.MeasureGlyph(nPos) == -1) {
					nPos.Kind = CffGlyphRef.GlyphReferenceKind.GlyphId;
					nPos.Value = 0;
					if (font.MeasureGlyph(nPos) == -1) {
						if (cachedBounds == null) {
							cachedBounds = new int[4];
							for (i = 0; i < 4; i++) cachedBounds[i] = 0;
							cachedBounds[2] = 1000;
						} else {
							cachedBounds[2] += 1000;
						}
						continue;
					}
				}
				font.FillGlyphIds(nPos,bounds);
				if (bounds[2] <= 0) bounds[2] = font.MeasureGlyph(nPos);
				if (cachedBounds == null) {
					cachedBounds = new int[4];
					for (j = 0; j < 4; j++) cachedBounds[j] = bounds[j];
				} else {
					if (bounds[1] < cachedBounds[1]) cachedBounds[1] = bounds[1];
					if (bounds[3] > cachedBounds[3]) cachedBounds[3] = bounds[3];
					cachedBounds[2] += font.MeasureGlyph(nPos);
				}
			}
			glyphIds = font.GlyphIds;
			cachedBounds[1] = glyphIds[1];
			cachedBounds[3] = glyphIds[3];
			return cachedBounds;
		}

		public void PrepareGlyphs(string text) {
			char c;
			foreach (char ch in text) {
				c = ch;
				if (!bitmaps.ContainsKey(c)) bitmaps.Add(c,CreateBitmap(c, GetBounds(c)));
			}
		}

		/// <summary>
		/// Returns the glyph bitmap that is associated with the specified character.
		/// </summary>
		/// <param name="c">A character which is used to determine the glyph.</param>
		/// <returns>The bitmap which is associated with the specified character.</returns>
		public Bitmap GetBitmap(char c) {
			return (Bitmap)bitmaps[c];
		}

		private Bitmap CreateBitmap(char c, int[] bounds) {
			if (bounds[0]-bounds[2] == 0 && bounds[3]-bounds[1] == 0) return null; // glyph is empty

			int width = bounds[2] - bounds[0];
			int height = bounds[3] - bounds[1];
			double scaledWidth = width*scale;
			double scaledHeight = height*scale;
			width = (int)scaledWidth + 2;
			height = (int)scaledHeight + 2;

			Point origin = new Point((int) (-bounds[0]*scale + 0.5),(int) (bounds[3]*scale + 0.5));
			Bitmap bitmap = new Bitmap(width,height);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.SmoothingMode = options.Smoothing;

			GlyphPathBuilder builder = new GlyphPathBuilder(graphics,scale,origin,options.ForegroundColor,options.ShadowColor);
			builder.Flipped = drawBounds;
			GetGlyph(c).Replay(builder);

			return bitmap;
		}

		public void SetFontSize(int size) {
			scale = (size+0d)/font.DefaultUnits;
			bitmaps.Clear();
		}
	}
	
	internal class TextImageRenderer {
		private GlyphRenderer glyphRenderer;
		private RenderOptions options;
		private Programs.Font font;
		private float scale;
		private int[] textBounds;
		private PaintEventArgs paintArgs;

		/// <summary>
		/// Gets and sets the text to be rendered.
		/// </summary>
		public string Text {
			get {
				return options.Text;
			}
			set {
				options.Text = value;
				if (glyphRenderer != null) glyphRenderer.PrepareGlyphs(options.Text);
			}
		}

		/// <summary>
		/// Gets and sets the font size in pt.
		/// </summary>
		public int FontSize {
			get {
				return options.FontSize;
			}
			set {
				options.FontSize = value;
				if (glyphRenderer != null) glyphRenderer.SetFontSize(options.FontSize);
			}
		}

		/// <summary>
		/// Renders a text using the specified font
		/// according to the specified configuration.
		/// </summary>
		/// <param name="renderFont">The font to be used for rendering.</param>
		/// <param name="config">A configuration used for rendering the text.</param>
		/// <param name="bitmap"></param>
		/// <returns></returns>
		public int RenderText(Programs.Font renderFont, RenderOptions config, ref Bitmap bitmap) {
			bitmap = null;

			options = config;
			glyphRenderer = new GlyphRenderer(renderFont,config);

			scale = (float)options.FontSize/(float)renderFont.DefaultUnits;
			font = renderFont;

			int[] bounds = glyphRenderer.MeasureText(config.Text);
			if (config.Width == -1) config.Width = Math.Max(1, (int)((bounds[2]-bounds[0])*scale + 0.999));
			if (config.Height == -1) config.Height = Math.Max(1, (int)((bounds[3]-bounds[1])*scale + 0.999));
			
			bitmap = new Bitmap(config.Width,config.Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			Rectangle area = new Rectangle(0,0,bitmap.Width,bitmap.Height);
			SolidBrush brush = new SolidBrush(options.BackgroundColor);
			graphics.FillRectangle(brush,area);
			paintArgs = new PaintEventArgs(graphics,area);
			DrawText();

			return 1;
		}
		
		private void DrawText() {
			textBounds = glyphRenderer.MeasureText(Text);
			paintArgs.Graphics.SmoothingMode = options.Smoothing;

			float width = options.OriginX;
			float height = options.OriginY;
			float lineHeight = 1.2f * options.FontSize;
			int maxWidth = (options.Width - options.PaddingRight);
			int maxHeight = (options.Height-options.PaddingBottom);
			bool wasSpace = false;
			string tmpWord = "";
			bool wordFits = false;

			for (int j = 0; j < Text.Length; j++) {
				if (width > maxWidth) {
					width = options.OriginX;
					height += lineHeight;
				}
				if (height > maxHeight) return ;

				char ch = ' ';
				if (tmpWord.Length == 0) {
					wordFits = false;
					for (int i = j; i < Text.Length; i++) {
						ch = Text[i];
						if (ch == ' ') break;
						tmpWord += ch;
					}
				}
				if (tmpWord.Length == 0 && j < Text.Length) tmpWord += Text[j];

				if (!wordFits) {
					int[] wordBounds = glyphRenderer.MeasureText(tmpWord);
					float wordWidth = (wordBounds[2] - wordBounds[0])*scale;
					if (width + wordWidth > maxWidth) {
						if (wasSpace) {
							width = options.OriginX;
							height += lineHeight;
							if (height > maxHeight) return ;
						}
					}

					if (width + wordWidth < maxWidth && tmpWord.Length > 1) {
						wordFits = true;
					}
				}

				DrawCharacter(tmpWord[0], ref width, height);
				wasSpace = ( tmpWord[0] == ' ');
				tmpWord = tmpWord.Remove(0,1);
			}
		}

		private void DrawCharacter(char c,ref float x,float y) {
			CffGlyphRef glyphRef = new CffGlyphRef();
			glyphRef.Kind = CffGlyphRef.GlyphReferenceKind.ByIndex;
			glyphRef.PlatformId = glyphRenderer.PlatformId();
			glyphRef.EncodingId = glyphRenderer.EncodingId();

			glyphRef.Kind = CffGlyphRef.GlyphReferenceKind.ByIndex;
			glyphRef.Value = c;
			if (font.MeasureGlyph(glyphRef) == -1) {
				glyphRef.Value = 0;
				glyphRef.Kind = CffGlyphRef.GlyphReferenceKind.GlyphId;
				c = '\0';
				if (font.MeasureGlyph(glyphRef) == -1) {
					x += (float)(1000*scale);
					return;
				}
			}

			int[] bounds = new int[4];
			Bitmap bitmap = glyphRenderer.GetBitmap(c);
			if (bitmap != null) {
				font.FillGlyphIds(glyphRef,bounds);
				float top = (textBounds[3]-bounds[3])*scale + y;
				paintArgs.Graphics.DrawImage(bitmap,x,top);
			}
			x += (float)(font.MeasureGlyph(glyphRef)*scale);
		}
	}

	internal class FontUtilities {
		public FontUtilities() {
		}
	}

	internal class  StreamReader {
		private static byte[] buffer = new byte[4];

		public static uint ReadUInt16(byte[] data) {
			return (uint)data[0]<<8 | data[1];
		}

		public static int ReadInt16(byte[] data) {
			return (short)(data[0]<<8 | data[1]);
		}

		public static uint ReadUInt32(byte[] data) {
			return (uint)data[0]<<24 | ((uint)data[1]<<16) | ((uint)data[2]<<8) | data[3];
		}

		public static int ReadInt32(byte[] data) {
			return data[0]<<24 | (data[1]<<16) | (data[2]<<8) | data[3];
		}

		public static double ReadFixed(byte[] data) {
			return (short)(data[0]<<8 | data[1]) + ((uint)(data[2]<<8 | data[3]))/(16.0*2560.0);
		}

		public static uint ReadUInt16(byte[] data,int offset) {
			return (uint)data[offset]<<8 | data[offset+1];
		}

		public static int ReadInt16(byte[] data,int offset) {
			return (short)(data[offset]<<8 | data[offset+1]);
		}

		public static uint ReadUInt32(byte[] data,int offset) {
			return (uint)data[offset]<<24 | ((uint)data[offset+1]<<16) | ((uint)data[offset+2]<<8) | data[offset+3];
		}

		public static int ReadInt32(byte[] data,int offset) {
			return data[offset]<<24 | (data[offset+1]<<16) | (data[offset+2]<<8) | data[offset+3];
		}

		public static double ReadFixed(byte[] data,int offset) {
			return (short)(data[offset]<<8 | data[offset+1]) + ((uint)(data[offset+2]<<8 | data[offset+3]))/(16.0*2560.0);
		}

		public static uint ReadUInt16(Stream stream) {
        			lock(buffer) {
        				stream.Read(buffer,0,2);
                        return (uint)buffer[0]<<8 | buffer[1];
        			}
		}

		public static int ReadInt16(Stream stream) {
   			lock(buffer) {
        				stream.Read(buffer,0,2);
        				return (short)(buffer[0]<<8 | buffer[1]);
        			}
		}

		public static uint ReadUInt32(Stream stream) {
			lock(buffer) {
				stream.Read(buffer,0,4);
				return ((uint)buffer[0]<<24 | ((uint)buffer[1]<<16) | ((uint)buffer[2]<<8) | buffer[3]);
			}
		}

		public static int ReadInt32(Stream stream) {
			lock(buffer) {
				stream.Read(buffer,0,4);
				return (buffer[0]<<24 | (buffer[1]<<16) | (buffer[2]<<8) | buffer[3]);
			}
		}

		public static double ReadFixed(Stream stream) {
			lock(buffer) {
				stream.Read(buffer,0,4);
				return (short)(buffer[0]<<8 | buffer[1]) + ((uint)(buffer[2]<<8 | buffer[3]))/(16.0*2560.0);
			}
		}
	}
}

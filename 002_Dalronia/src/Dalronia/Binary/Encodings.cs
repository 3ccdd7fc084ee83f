/*
 * Maps between character codes, glyph indices and glyph names for three sources. CmapEncoding
 * builds a glyph-to-code table from a predefined 256-entry table or from a byte-coded stream, and
 * CmapSubtable and its subclasses read and write the format-specific layouts of a big-endian
 * code-to-glyph subtable. WrappedEncoding and PostScriptEncoding adapt a GlyphMapping and a
 * PostScript encoding object to the same Encoding interface. Every reader fills its tables lazily
 * on first query and keeps glyph 0 for code 0. Loaded tables can be renumbered with Reorder before
 * being written back with Save.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Dalronia.Collections;

namespace Dalronia.Binary
{
	/// <summary>
	/// Keeps a glyph-indexed array of codes plus a reverse code-to-glyph dictionary, both filled
	/// once by Load from one of two sources chosen by the constructor.
	/// </summary>
	class CmapEncoding : Encoding
	{
		private bool m_loaded;
		private FontFile m_cmap;
		private Stream m_stream;
		/// <summary>
		/// Indexed by glyph; holds the code for that glyph, or 0 for glyphs never mapped.
		/// </summary>
		private int[] m_toUnicode;
		private int m_toUnicodeSize;
		/// <summary>
		/// Marks glyphs that already have a code, so the first mapping added for a glyph wins and
		/// later ones are ignored.
		/// </summary>
		private bool[] m_enabled;
		private NameTable m_stringCollector;
		/// <summary>
		/// Stays -1 when built from a stream, which makes Load parse the stream; 0 or 1 selects one
		/// of the predefined 256-entry tables instead.
		/// </summary>
		private int m_encodingFormat = -1;
		/// <summary>
		/// Reverse lookup from code to glyph; when two glyphs share a code, the later Add
		/// overwrites the entry.
		/// </summary>
		private Dictionary<int, int> m_fromUnicodeDict = new Dictionary<int, int>();

		/// <summary>
		/// Selects a predefined table; TotalGlyphs fixes the size of both glyph-indexed arrays.
		/// </summary>
		public CmapEncoding(FontFile p_cmap, int p_encodingFormat, NameTable p_stringCollector)
		{
			m_stringCollector = p_stringCollector;
			m_encodingFormat = p_encodingFormat;
			m_cmap = p_cmap;
			m_enabled = new bool[m_cmap.TotalGlyphs];
			Initialize();
		}

		/// <summary>
		/// Leaves the format at -1, so the byte-coded stream is parsed on first use.
		/// </summary>
		public CmapEncoding(FontFile p_cmap, System.IO.Stream p_stream, NameTable p_stringCollector)
		{
			m_stringCollector = p_stringCollector;
			m_stream = p_stream;
			m_cmap = p_cmap;
			m_enabled = new bool[m_cmap.TotalGlyphs];
			Initialize();
		}

		private void Initialize()
		{
			m_toUnicodeSize = m_cmap.TotalGlyphs;
			m_toUnicode = new int[m_toUnicodeSize];
		}

		/// <summary>
		/// Silently drops glyph indices outside the arrays, such as an out-of-range result of
		/// UnicodeToGlyph, and any glyph that already has a code.
		/// </summary>
		private void Add(int c, int unicode)
		{
			if (c < 0 || c >= m_enabled.Length || c >= m_toUnicode.Length)
			{
				return;
			}
			if (m_enabled[c])
			{
				return;
			}
			m_toUnicode[c] = unicode;
			m_fromUnicodeDict[unicode] = c;
			m_enabled[c] = true;
		}

		/// <summary>
		/// For each code 0 to 255, looks up the glyph for that slot's table value and records glyph
		/// to code, so glyphs missing from the font drop out through Add's range check.
		/// </summary>
		private void LoadAsCffEncoding()
		{
			switch (m_encodingFormat)
			{
				case 0: // Standard
					for (int i=0; i<256; i++) 
					{
						this.Add(m_cmap.UnicodeToGlyph(StandardEncodings.Standard[i]), i);
					}
					return;
				case 1: // Expert
					for (int i=0; i<256; i++) 
					{
						this.Add(m_cmap.UnicodeToGlyph(StandardEncodings.Expert[i]), i);
					}
					return;
				default:
					throw new Exception("Incorrect Encoding Format");
			}
		}

		/// <summary>
		/// Reads a format byte whose low seven bits pick the layout and whose high bit flags
		/// trailing supplement records; glyph 0 is bound to code 0 first so no code can claim it.
		/// </summary>
		private void LoadAsTrueTypeEncoding()
		{
			m_stream.Seek(0, System.IO.SeekOrigin.Begin);
			int format = m_stream.ReadByte();
			int posFormat = format % 0x80;
			this.Add(0, 0);
			switch (posFormat)
			{
				// One count byte follows, then one code byte per glyph starting at glyph 1; a
				// count of 3 with bytes 65, 66, 70 maps glyphs 1, 2, 3 to those codes.
				case 0:
					int len = m_stream.ReadByte();
					byte[] data = new byte[len];
					m_stream.Read(data, 0, len);
					for (int i=0; i<len; i++)
					{
						this.Add(i + 1, data[i]);
					}
					break;
				// Ranges of (first code, extra count) pairs; each range covers count+1 consecutive
				// codes and assigns them to successive glyphs, so (65, 2) then (97, 0) give glyphs
				// 1, 2, 3 codes 65, 66, 67 and glyph 4 code 97.
				case 1:
					int grId = 1;
					int code = m_stream.ReadByte();
					data = new byte[code * 2];
					m_stream.Read(data, 0, code * 2);
					for (int i=0; i<code; i++) 
					{
						for (int j = 0; j < data[i * 2 + 1] + 1; j++)
						{
							this.Add(grId, data[i * 2] + j);
							grId++;
						}
					}
					break;
				default:
					throw new Exception("Incorrect Encoding Format");
			}
			// Each supplement record is three bytes, a code then a big-endian 16-bit value
			// resolved to a glyph through UnicodeToGlyph; since Add keeps the first mapping, a
			// supplement cannot replace a code already assigned.
			if ((format & 0x80) != 0)
			{
				int cont = m_stream.ReadByte();
				byte[] data2 = new byte[3 * cont];
				m_stream.Read(data2, 0, 3 * cont);
				for (int i=0; i<cont; i++)
				{
					int c = data2[i * 3];
					int gcode = m_cmap.UnicodeToGlyph((int)BigEndianReader.ReadUInt16(data2, i * 3 + 1));
					this.Add(gcode, c);
				}
			}
		}

		/// <summary>
		/// Runs once; every public query calls it first, so callers need no explicit load step.
		/// </summary>
		private void Load()
		{
			if (m_loaded)
			{
				return;
			}
			if (m_encodingFormat != -1)
			{
				LoadAsCffEncoding();
			}
			else
			{
				LoadAsTrueTypeEncoding();
			}
			m_loaded = true;
		}

		/// <summary>
		/// Indices at or past the table size return 0, as do glyphs that were never given a code.
		/// </summary>
		public override int GetCode(int glyph)
		{
			Load();
			if (glyph >= m_toUnicodeSize)
			{
				return 0;
			}
			return m_toUnicode[glyph];
		}

		public override int GetGlyph(int code)
		{
			Load();
			if (m_fromUnicodeDict.ContainsKey(code))
			{
				return m_fromUnicodeDict[code];
			}
			return 0;
		}

		/// <summary>
		/// Resolves a name through the NameTable to a value that UnicodeToGlyph turns into a glyph,
		/// bypassing the loaded code tables.
		/// </summary>
		public override int GetGlyph(string s)
		{
			Load();
			return m_cmap.UnicodeToGlyph(m_stringCollector.Get(s));
		}

		/// <summary>
		/// The argument is used as a glyph index: it goes through GlyphToUnicode and the result is
		/// looked up in the NameTable.
		/// </summary>
		public override string GetName(int charCode)
		{
			Load();
			return m_stringCollector.GetString(m_cmap.GlyphToUnicode(charCode));
		}

		/// <summary>
		/// Chains code to glyph to name; an unknown code becomes glyph 0 and yields that glyph's
		/// name.
		/// </summary>
		public string GetNameForCode(int code)
		{
			Load();
			return GetName(GetGlyph(code));
		}

		public int GetCode(string s)
		{
			Load();
			return GetCode(GetGlyph(s));
		}

		public int Mode
		{
			get
			{
				return m_encodingFormat;
			}
		}

		public override int GlyphCount
		{
			get
			{
				return m_toUnicodeSize;
			}
		}

		/// <summary>
		/// Writes a zero format byte, a glyph count excluding glyph 0, then one code byte per glyph
		/// from glyph 1 on; codes are cut to their low 8 bits and sizes above 256 wrap in the count
		/// byte.
		/// </summary>
		public void Save(Stream stream)
		{
			Load();
			stream.WriteByte(0);
			stream.WriteByte((byte)(m_toUnicodeSize - 1));
			for (int i = 1; i < m_toUnicodeSize; i++)
			{
				stream.WriteByte((byte)(m_toUnicode[i]));
			}
		}

		/// <summary>
		/// Entry i of p_order names the old glyph whose code becomes new glyph i's code; the table
		/// shrinks or grows to p_order.Count, the reverse dictionary is rebuilt, and Mode reports
		/// -1 afterwards.
		/// </summary>
		public void Reorder(List<int> p_order)
		{
			Load();
			m_encodingFormat = -1;
		    m_toUnicodeSize = p_order.Count;

			m_enabled = new bool[p_order.Count];
			m_fromUnicodeDict = new Dictionary<int, int>();
			int[] tmp = new int[m_toUnicodeSize];
			for (int i = 0; i < p_order.Count; i++) {
				int c = i;
				int code = m_toUnicode[p_order[c]];
				if (m_enabled[c])
				{
					continue;
				}
				tmp[c] = code;
				m_fromUnicodeDict[code] = c;
				m_enabled[c] = true;
			}
			m_toUnicode = tmp;
		}
	}

	/// <summary>
	/// Holds a code-to-glyph map and its inverse; subclasses fill both in Load from the stream at
	/// offset, or callers fill them with Add when the table is created empty.
	/// </summary>
	internal abstract class CmapSubtable : IComparable<CmapSubtable>
	{
		protected Stream stream;
		protected int platformId;
		protected int encodingId;
		protected int offset;
		protected bool isLoaded;
		protected int language;
		protected NamedSet<int> codeToGlyph = new NamedSet<int>();
		protected NamedSet<int> glyphToCode = new NamedSet<int>();

		public abstract CmapFormat Format { get; }
		public abstract void Save(Stream stream);
		public abstract void Load();

		/// <summary>
		/// Builds an empty table with no stream and marks it loaded, so Load never touches the
		/// missing stream and entries come only from Add.
		/// </summary>
		public CmapSubtable(int platformId, int encodingId)
		{
			this.platformId = platformId;
			this.encodingId = encodingId;
			isLoaded = true;
		}

		public CmapSubtable(Stream stream, int platformId, int encodingId, int Offset)
		{
			this.stream = stream;
			this.platformId = platformId;
			this.encodingId = encodingId;
			offset = Offset;
		}

		/// <summary>
		/// Writes both directions; a glyph reached from several codes keeps only the last code
		/// added in glyphToCode.
		/// </summary>
		public void Add(int glyph, int code)
		{
			codeToGlyph.Set(code, glyph);
			glyphToCode.Set(glyph, code);
		}

		/// <summary>
		/// Reads the first four bytes at the stream's current position, so the caller must seek to
		/// the subtable start; offset is kept only for the later lazy Load.
		/// </summary>
		public static CmapSubtable Create(Stream stream, int platformId, int encodingId, int Offset)
		{
			byte[] bytes = new byte[4];
			stream.Read(bytes, 0, 4);
			int f = (int)BigEndianReader.ReadUInt16(bytes);
			switch (f)
			{
				case 0:
					return new ByteCmapSubtable(stream, platformId, encodingId, Offset);
				case 2:
					return new HighByteCmapSubtable(stream, platformId, encodingId, Offset);
				case 4:
					return new SegmentCmapSubtable(stream, platformId, encodingId, Offset);
				case 6:
					return new TrimmedCmapSubtable(stream, platformId, encodingId, Offset);
				default:
					// For the remaining layouts the four bytes are read as a 16.16 fixed value, so
					// format 8 followed by a zero word gives 8.0.
					double version = BigEndianReader.ReadUFixed(bytes);
					if (version == 8.0)
					{
						return new Mixed16And32CmapSubtable(stream, platformId, encodingId, Offset);
					}
					else if (version == 10.0)
					{
						return new Trimmed32CmapSubtable(stream, platformId, encodingId, Offset);
					}
					else if (version == 12.0)
					{
						return new SegmentedCoverageCmapSubtable(stream, platformId, encodingId, Offset);
					}
					else if (version == 14.0)
					{
						return new VariationSequenceCmapSubtable(stream, platformId, encodingId, Offset);
					}
					else
					{
						throw new Exception("Unknown CMAP subtable format");
					}
			}
		}

		public virtual bool SupportsSave
		{
			get
			{
				return true;
			}
		}

		public int PlatformId
		{
			get
			{
				return platformId;
			}
		}

		public int EncodingId
		{
			get
			{
				return encodingId;
			}
		}

		public int Language
		{
			get
			{
				return language;
			}
		}

		public NamedSet<int> CodeToGlyphMap
		{
			get
			{
				Load();
				return codeToGlyph;
			}
		}

		/// <summary>
		/// Unmapped codes return 0, the missing-glyph index.
		/// </summary>
		public int GetGlyph(int code)
		{
			Load();
			int glyph;
			if (!codeToGlyph.TryGetValue(code, out glyph))
			{
				return 0;
			}
			return glyph;
		}

		public int GetCode(int glyph)
		{
			Load();
			int code;
			if (!glyphToCode.TryGetValue(glyph, out code))
			{
				return 0;
			}
			return code;
		}

		/// <summary>
		/// Scans every entry, so the cost grows with the map size; the result is empty when no code
		/// maps to the glyph.
		/// </summary>
		public List<int> GetCodesForGlyph(int glyph)
		{
			Load();
			List<int> res = new List<int>();
			foreach (KeyValuePair<int, int> kp in this.codeToGlyph)
			{
				if (kp.Value == glyph)
					res.Add(kp.Key);
			}
			return res;
		}

		/// <summary>
		/// p_order maps each old glyph index to a new one, with -1 dropping the glyph; every glyph
		/// in the maps must be a valid index into p_order. Code 0 is bound to glyph 0 again at the
		/// end.
		/// </summary>
		public void Reorder(List<int> p_order)
		{
			Load();
			NamedSet<int> tCodeToGlyph = new NamedSet<int>();
			NamedSet<int> tGlyphToCode = new NamedSet<int>();

			int tmp;
			foreach (KeyValuePair<int, int> kp in this.codeToGlyph)
			{
				tmp = p_order[kp.Value];
				if (tmp != -1)
				{
					tCodeToGlyph.Set(kp.Key, tmp);
				}
			}
			foreach (KeyValuePair<int, int> kp in this.glyphToCode)
			{
				tmp = p_order[kp.Key];
				if (tmp != -1)
				{
					tGlyphToCode.Set(tmp, kp.Value);
				}
			}
			glyphToCode = tGlyphToCode;
			codeToGlyph = tCodeToGlyph;
			Add(0, 0);
		}

		/// <summary>
		/// Orders by platform, then by encoding, by subtraction; two tables with equal ids compare
		/// as 0.
		/// </summary>
		public int CompareTo(CmapSubtable b)
		{
			if (this.platformId != b.PlatformId)
				return this.platformId - b.PlatformId;
			return this.encodingId - b.EncodingId;
		}
	}

	internal class ByteCmapSubtable : CmapSubtable
	{
		public ByteCmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		public ByteCmapSubtable(int platformId, int encodingId) :
			base(platformId, encodingId)
		{
		}

		/// <summary>
		/// Reads the 256-byte layout; the length field must equal 262, the six header bytes plus
		/// 256 glyph bytes, or the map is left unfilled.
		/// </summary>
		public override void Load()
		{
			lock (this)
			{
				if (isLoaded)
				{
					return;
				}
				stream.Seek(offset + 2, System.IO.SeekOrigin.Begin);
				int len = (int)BigEndianReader.ReadUInt16(stream);

				if (len != 262)
					return;

				language = (int)BigEndianReader.ReadUInt16(stream);

				byte[] bytes = new byte[256];
				stream.Read(bytes, 0, 256);

				for (int i = 0; i < 256; i++)
				{
					// Byte i is the glyph for code i, so every glyph here is below 256.
					Add(bytes[i], i);
				}
				Add(0, 0);
				isLoaded = true;
			}
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Byte_Encoding;
			}
		}

		/// <summary>
		/// Writes format 0, length 262, the language and one glyph byte per code 0 to 255; codes
		/// without an entry write 0, and glyphs above 255 keep only their low byte.
		/// </summary>
		public override void Save(Stream stream)
		{
			Load();
			BigEndianWriter.WriteUInt16(stream, 0);
			BigEndianWriter.WriteUInt16(stream, 262);
			BigEndianWriter.WriteUInt16(stream, (UInt32)this.language);
			for (int i = 0; i < 256; i++)
			{
				stream.WriteByte((byte)GetGlyph(i));
			}
		}
	}


	internal class HighByteCmapSubtable : CmapSubtable
	{
		public HighByteCmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		/// <summary>
		/// Only binds code 0 to glyph 0; no entries are read from the stream, and Save is refused.
		/// </summary>
		public override void Load()
		{
			if (isLoaded)
			{
				return;
			}
			this.Add(0, 0);
			isLoaded = true;
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.High_Byte_Mapping;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			throw new NotSupportedException();
		}

		public override bool SupportsSave
		{
			get
			{
				return false;
			}
		}
	}

	internal class SegmentCmapSubtable : CmapSubtable
	{
		public SegmentCmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		public SegmentCmapSubtable(int platformId, int encodingId) :
			base(platformId, encodingId)
		{
		}

		/// <summary>
		/// Parses the segment layout, with the header fields at offset+2: length, language
		/// (skipped), segment count times two, then three search fields (skipped). The end-code
		/// array follows, then a 2-byte pad, then start codes, signed deltas and range offsets,
		/// each one 16-bit entry per segment.
		/// </summary>
		public override void Load()
		{
			lock (this)
			{
				if (isLoaded)
				{
					return;
				}
				stream.Seek(offset + 2, System.IO.SeekOrigin.Begin);
				int length = (int) BigEndianReader.ReadUInt16(stream);

				stream.Seek(2, System.IO.SeekOrigin.Current);
				int segCount = (int)BigEndianReader.ReadUInt16(stream) / 2;
				int[] startCode = new int[segCount];
				int[] endCode = new int[segCount];
				int[] idDelta = new int[segCount];
				int[] idOffset = new int[segCount];

				stream.Seek(6, System.IO.SeekOrigin.Current);

				byte[] data = new byte[segCount * 2];
				stream.Read(data, 0, segCount * 2);
				for (int i=0; i<segCount; i++)
				{
					endCode[i] = (int)BigEndianReader.ReadUInt16(data, i*2);
				}

				stream.Seek(2, System.IO.SeekOrigin.Current);
				stream.Read(data, 0, segCount * 2);
				for (int i=0; i<segCount; i++)
				{
					startCode[i] = (int)BigEndianReader.ReadUInt16(data, i*2);
				}

				stream.Read(data, 0, segCount * 2);
				for (int i = 0; i < segCount; i++)
				{
					idDelta[i] = (int)BigEndianReader.ReadInt16(data, i * 2);
				}

				stream.Read(data, 0, segCount * 2);
				for (int i=0; i<segCount; i++)
				{
					// Range offsets are halved here so they count 16-bit words instead of bytes.
					idOffset[i] = (int)(BigEndianReader.ReadUInt16(data, i * 2) / 2);
				}

				// Glyph-array entries fill the bytes left after the 16 header and pad bytes and
				// the four per-segment arrays; length 48 with 4 segments leaves (48-16-32)/2 = 0
				// entries.
				int glyphIdsCount = (length - 16 - 8 * segCount)/2;
				int[] glyphIds = new int[glyphIdsCount];
				data = new byte[glyphIdsCount * 2];
				stream.Read(data, 0, glyphIdsCount*2);
				for (int i=0; i<glyphIdsCount; i++)
				{
					glyphIds[i] = (int)BigEndianReader.ReadUInt16(data,2*i);
				}

				// The last segment is left out of the loop below, and the word offsets of the
				// others drop by one. The glyph-array index becomes idOffset - segCount + k + i,
				// which is the original half-offset minus the original segment count plus k plus
				// i, counting from the segment's own offset entry.
				segCount--;
				for (int i=0; i<segCount; i++)
				{
					if (idOffset[i] != 0)
					{
						idOffset[i]--;
					}
				}
				
				Add(0, 0);
				UInt16 wGlyphIndex = 0;

				for (int k=0; k<segCount; k++)
				{
					for (int i = 0; i < endCode[k] - startCode[k] + 1; i++)
					{
						if (idOffset[k] != 0)
						{
							if (idOffset[k] - segCount + k + i >= 0 && idOffset[k] - segCount + k + i < glyphIds.Length)
							{
								// The delta is added to the array glyph and the UInt16 cast wraps
								// the sum modulo 65536, as it does for delta-only segments.
								wGlyphIndex = (UInt16) (glyphIds[idOffset[k] - segCount + k + i] + idDelta[k]);
							}
						}
						else
						{
							wGlyphIndex = (UInt16)(startCode[k] + i + idDelta[k]);
						}
						// Glyph 0 results are not stored, so unmapped codes fall back to
						// GetGetGlyph's default of 0.
						if (wGlyphIndex != 0)
						{
							Add((int)wGlyphIndex, startCode[k] + i);
						}
					}
				}
				isLoaded = true;
			}
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Segment_Mapping_To_Delta_Values;
			}
		}

		/// <summary>
		/// Rebuilds segments from the map's enumeration order; charCodes and glyphCodes are
		/// parallel arrays.
		/// </summary>
		public override void Save(Stream stream)
		{
			Load();
			int segCount = this.codeToGlyph.Count;
			int[] charCodes = new int[segCount];
			int[] glyphCodes = new int[segCount];
			int k = 0;
			foreach (KeyValuePair<int, int> kp in this.codeToGlyph) {
				charCodes[k] = kp.Key;
				glyphCodes[k] = kp.Value;
				k++;
			}
			List<int> endCodeList = new List<int>();
			List<int> startCodeList = new List<int>();
			List<int> idOffsetList = new List<int>();
			List<int> idGlyphIdList = new List<int>();
			List<int> idDeltaList = new List<int>();

			if (segCount != 0)
				startCodeList.Add(charCodes[0]);

			// k4 counts codes in the current run of consecutive codes; k3 counts the trailing part
			// of that run where glyphs also rise by one. A glyph-rising stretch longer than 4 gets
			// its own delta segment, and the rest is stored through the glyph-id array.
			uint k3 = 1;
			uint k4 = 1;
			int q = 1;

			for (; q < segCount; q++)
			{
				if (charCodes[q - 1] != charCodes[q] - 1)
				{
					if (k4 != k3 && k3 > 4)
					{
						endCodeList.Add(charCodes[q - (int)k3 - 1]);
						startCodeList.Add(charCodes[q - (int)k3]);
						// Offsets are saved as twice the glyph-array position plus one, an odd
						// value that is never zero, and are turned into byte offsets once the
						// final segment count is known.
						idOffsetList.Add(idGlyphIdList.Count * 2 + 1);
						for (int j = 0; j < (k4 - k3); j++)
						{
							idGlyphIdList.Add(glyphCodes[q - k4 + j]);
						}
						idDeltaList.Add(0);
						k4 = k3;
					}
					if (k4 == k3)
					{
						endCodeList.Add(charCodes[q - 1]);
						startCodeList.Add(charCodes[q]);
						idOffsetList.Add(0);
						idDeltaList.Add(glyphCodes[q - k3] - charCodes[q - k3]);
						k4 = k3 = 1;
					}
					else
					{
						endCodeList.Add(charCodes[q - 1]);
						startCodeList.Add(charCodes[q]);
						idOffsetList.Add(idGlyphIdList.Count * 2 + 1);
						for (int j = 0; j < k4; j++)
						{
							idGlyphIdList.Add(glyphCodes[q - k4 + j]);
						}
						idDeltaList.Add(0);
						k4 = k3 = 1;
					}
				} 
				else if (glyphCodes[q - 1] == glyphCodes[q] - 1)
				{
					k3++;
					k4++;
				} 
				else if (k3 > 4)
				{
					if (k4 != k3)
					{
						endCodeList.Add(charCodes[q - (int)k3 - 1]);
						startCodeList.Add(charCodes[q - (int)k3]);
						idOffsetList.Add(idGlyphIdList.Count * 2 + 1);
						for (int j = 0; j < (k4 - k3); j++)
						{
							idGlyphIdList.Add(glyphCodes[q - k4 + j]);
						}
						idDeltaList.Add(0);
					}
					endCodeList.Add(charCodes[q - 1]);
					startCodeList.Add(charCodes[q]);
					idOffsetList.Add(0);
					idDeltaList.Add(glyphCodes[q - k3] - charCodes[q - k3]);
					k4 = k3 = 1;
				} 
				else
				{
					k3 = 1;
					k4++;
				}
			}

			// After the loop, q equals segCount, so the same split rules close the last open run
			// with the final code.
			if (k4 != k3 && k3 > 4)
			{
				endCodeList.Add(charCodes[q - (int)k3 - 1]);
				startCodeList.Add(charCodes[q - (int)k3]);
				idOffsetList.Add(idGlyphIdList.Count * 2 + 1);
				for (int j = 0; j < (k4 - k3); j++)
				{
					idGlyphIdList.Add(glyphCodes[q - k4 + j]);
				}
				idDeltaList.Add(0);
				k4 = k3;
			}

			if (segCount != 0)
			{
				if (k4 == k3)
				{
					endCodeList.Add(charCodes[q - 1]);
					idOffsetList.Add(0);
					idDeltaList.Add(glyphCodes[q - k3] - charCodes[q - k3]);
				} 
				else
				{
					endCodeList.Add(charCodes[q - 1]);
					idOffsetList.Add(idGlyphIdList.Count * 2 + 1);
					for (int j = 0; j < k4; j++)
					{
						idGlyphIdList.Add(glyphCodes[q - k4 + j]);
					}
					idDeltaList.Add(0);
				}
			}
			// Closing segment for code 65535 with delta 1, which the 16-bit wrap maps to glyph 0.
			endCodeList.Add(65535);
			startCodeList.Add(65535);
			idDeltaList.Add(1);
			idOffsetList.Add(0);

			int segCount2 = endCodeList.Count;
			for (int i = 0; i < segCount2 - 1; i++)
			{
				if (idOffsetList[i] != 0)
				{
					// Becomes twice the glyph-array index plus 2*(segCount2-i), the byte distance
					// from this offset entry to its glyph-array entry; with 3 segments, segment 0
					// starting at array index 0 gets 1+6-1 = 6.
					idOffsetList[i] = idOffsetList[i] + (segCount2 - i) * 2 - 1;
				}
			}

			// Header 16 bytes, 8 bytes per segment and 2 per glyph-array entry; the length field
			// is 16-bit, so larger tables are rejected.
			int length = idGlyphIdList.Count * 2 + segCount2 * 8 + 16;
			if (length > 65535)
			{
				throw new Exception("Incorrect CMAP Subtable.");
			}
			BigEndianWriter.WriteUInt16(stream, 4);
			BigEndianWriter.WriteUInt16(stream, (UInt32)(segCount2 * 8 + 16 + idGlyphIdList.Count * 2));
			BigEndianWriter.WriteInt16(stream, 0);
			BigEndianWriter.WriteUInt16(stream, (UInt32)(segCount2 * 2));
			// Search range is twice the largest power of two not above the segment count, with its
			// log as the entry selector and the remainder as range shift: 5 segments give 8, 2 and
			// 2.
			int highBinaryBound = 2 * (int)Math.Pow(2, Math.Floor(Math.Log(segCount2) / Math.Log(2)));
			BigEndianWriter.WriteUInt16(stream, (UInt32)highBinaryBound);
			BigEndianWriter.WriteUInt16(stream, (UInt32)Math.Floor(Math.Log(segCount2) / Math.Log(2)));
			BigEndianWriter.WriteUInt16(stream, (UInt32)(2 * segCount2 - highBinaryBound));
			for (int i = 0; i < segCount2; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (UInt32)endCodeList[i]);
			}
			// Reserved pad word between the end-code and start-code arrays.
			BigEndianWriter.WriteInt16(stream, 0);
			for (int i = 0; i < segCount2; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (UInt32)startCodeList[i]);
			}			
			for (int i = 0; i < segCount2; i++)
			{
				BigEndianWriter.WriteInt16(stream, (Int32)idDeltaList[i]);
			}
			for (int i = 0; i < segCount2; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (UInt32)idOffsetList[i]);
			}
			int len = idGlyphIdList.Count;
			for (int i = 0; i < len; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (UInt32)idGlyphIdList[i]);
			}
		}
	}

	internal class TrimmedCmapSubtable : CmapSubtable
	{
		public TrimmedCmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		private int GetMin()
		{
			int min = int.MaxValue;
			foreach (int i in this.codeToGlyph.Keys)
			{
				min = Math.Min(min, i);
			}
			return 0;
		}

		private int GetMax()
		{
			int max = int.MinValue;
			foreach (int i in this.codeToGlyph.Keys)
			{
				max = Math.Max(max, i);
			}
			return max;
		}

		/// <summary>
		/// Skips the length, reads language, first code and entry count, then one 16-bit glyph per
		/// consecutive code from first code on; zero entries are not stored.
		/// </summary>
		public override void Load()
		{
			lock (this)
			{
				if (isLoaded)
				{
					return;
				}
				stream.Seek(offset + 2, System.IO.SeekOrigin.Begin);

				BigEndianReader.ReadUInt16(stream);
				language = (int)BigEndianReader.ReadUInt16(stream);

				int firstCode = (int)BigEndianReader.ReadUInt16(stream);
				int entryCount = (int)BigEndianReader.ReadUInt16(stream);
				
				byte[] data = new byte[entryCount*2];
				stream.Read(data, 0, entryCount * 2);
				for (int i = 0; i < entryCount; i++)
				{
					UInt32 bytes = BigEndianReader.ReadUInt16(data, i * 2);
					UInt16 gindex = (ushort)(bytes);						
					if (bytes != 0)
					{
						Add(gindex, firstCode + i);
					}
				}
				Add(0, 0);
				isLoaded = true;
			}
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Trimmed_Array;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			BigEndianWriter.WriteUInt16(stream, 6);
			int min = GetMin();
			int max = GetMax();
			int entryCount = max - min + 1;
			// Caps the count at 32762, so the 10-byte header plus 2 bytes per entry still fits in
			// the 16-bit length field.
			if (entryCount > 32762)
			{
				throw new Exception("Incorrect CMAP Subtable.");
			}
			int length = 10 + entryCount * 2;
			BigEndianWriter.WriteUInt16(stream, (UInt32)length);
			BigEndianWriter.WriteUInt16(stream, (UInt32)language);
			BigEndianWriter.WriteUInt16(stream, (UInt32)min);
			BigEndianWriter.WriteUInt16(stream, (UInt32)entryCount);
			// Every code from min to max is written, and gaps write glyph 0 through GetGlyph's
			// default.
			for (int i = 0; i < entryCount; i++) 
			{
				BigEndianWriter.WriteUInt16(stream, (UInt32)this.GetGlyph(min + i));
			}
		}

	}
	internal class Mixed16And32CmapSubtable : CmapSubtable
	{
		public Mixed16And32CmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		/// <summary>
		/// Only binds code 0 to glyph 0; this layout is not read and cannot be saved.
		/// </summary>
		public override void Load()
		{
			if (isLoaded)
			{
				return;
			}
			Add(0, 0);
			isLoaded = true;
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Mixed_16_And_32_Bit_Coverage;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			throw new NotSupportedException();
		}

		public override bool SupportsSave
		{
			get
			{
				return false;
			}
		}
	}
	internal class Trimmed32CmapSubtable : CmapSubtable
	{
		public Trimmed32CmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		/// <summary>
		/// Only binds code 0 to glyph 0; this layout is not read and cannot be saved.
		/// </summary>
		public override void Load()
		{
			if (isLoaded)
			{
				return;
			}
			this.Add(0, 0);
			isLoaded = true;
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Trimmed_Array32;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			throw new NotSupportedException();
		}

		public override bool SupportsSave
		{
			get
			{
				return false;
			}
		}
	}
	internal class SegmentedCoverageCmapSubtable : CmapSubtable
	{
		public SegmentedCoverageCmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		/// <summary>
		/// Only binds code 0 to glyph 0; this layout is not read and cannot be saved.
		/// </summary>
		public override void Load()
		{
			if (isLoaded)
			{
				return;
			}
			this.Add(0, 0);
			isLoaded = true;
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Segmented_Coverage;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			throw new NotSupportedException();
		}

		public override bool SupportsSave
		{
			get
			{
				return false;
			}
		}
	}
	internal class VariationSequenceCmapSubtable : CmapSubtable
	{
		public VariationSequenceCmapSubtable(Stream stream, int platformId, int encodingId, int Offset) :
			base(stream, platformId, encodingId, Offset)
		{
		}

		/// <summary>
		/// Only binds code 0 to glyph 0; this layout is not read and cannot be saved.
		/// </summary>
		public override void Load()
		{
			if (isLoaded)
			{
				return;
			}
			this.Add(0, 0);
			isLoaded = true;
		}

		public override CmapFormat Format
		{
			get
			{
				return CmapFormat.Unicode_Variation_Sequences;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			throw new NotSupportedException();
		}

		public override bool SupportsSave
		{
			get
			{
				return false;
			}
		}
	}


	/// <summary>
	/// Treats codes and glyph indices as the same numbers and hands name and string lookups to the
	/// wrapped GlyphMapping.
	/// </summary>
	class WrappedEncoding : Encoding
	{
		private GlyphMapping m_cmap;
		private int m_length;

		public WrappedEncoding(GlyphMapping cmap, int length)
		{
			m_cmap = cmap;
			m_length = length;
		}
		public override string  GetName(int charCode)
		{
 			return m_cmap.GetName(charCode);
		}

		public override int GetGlyph(string s)
		{
			return m_cmap.UnicodeToGlyph(s);
		}

		public override int GetGlyph(int unicode)
		{
			return unicode;
		}

		public override int GetCode(int gIndex)
		{
			return gIndex;
		}

		/// <summary>
		/// True when built without a mapping, in which case the name and string lookups cannot be
		/// used.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return m_cmap == null;
			}
		}

		public override int GlyphCount
		{
			get
			{
				return m_length;
			}
		}
	}

	/// <summary>
	/// Keeps two pairs of maps: codes 0 to 255 to and from glyph names, and glyph names to and from
	/// glyph indices; numeric lookups pass through a name.
	/// </summary>
	class PostScriptEncoding : Encoding
	{
		private PsObject m_encoding;
		private PsDictionary m_dict;
		private bool m_loaded;
		private int m_length;
		/// <summary>
		/// Always 256 slots, so encoding arrays longer than 256 are cut off in Load.
		/// </summary>
		private string[] m_toUnicode = new string[256];
		private Dictionary<string, int> m_fromUnicode = new Dictionary<string, int>();
		private Dictionary<int, string> m_gToUnicode = new Dictionary<int, string>();
		private Dictionary<string, int> m_gFromUnicode = new Dictionary<string, int>();

		public PostScriptEncoding(PsObject encoding, PsDictionary dict, int totalglyphs)
		{
			m_encoding = encoding;
			m_dict = dict;
			m_length = totalglyphs;
		}

		/// <summary>
		/// A name used by several codes maps back to the last code added.
		/// </summary>
		private void Add(int unicode, string glyph)
		{
			m_toUnicode[unicode] = glyph;
			m_fromUnicode[glyph] = unicode;
		}

		private void Add(string glyph, int index)
		{
			m_gFromUnicode[glyph] = index;
			m_gToUnicode[index] = glyph;
		}

		/// <summary>
		/// Fills codes from the standard charset or from a name array padded with .notdef up to
		/// 256, then numbers glyphs from the dictionary keys; an array of A and B gives codes 0 to
		/// A, 1 to B, and 2 to 255 to .notdef.
		/// </summary>
		private void Load()
		{
			if (m_loaded)
				return;
			int i;
			switch (m_encoding.Type)
			{
				case PsType.Name:
					if (((PsName)m_encoding).Value != "StandardEncoding")
						throw new Exception("Incorrect Encoding");
					for (i = 0; i < 256; i++)
						Add(i, StandardEncodings.StandardCharset[i]);
					break;
				case PsType.Array:
					PsArray arr = (PsArray)m_encoding;
					for (i = 0; i < arr.Count && i < m_toUnicode.Length; i++)
						Add(i, ((PsName)arr[i]).Value);
					for (; i < 256; i++)
						Add(i, m_notdef);
					break;
				default:
					throw new Exception("Incorrect Encoding");
			}
			if (m_dict != null)
			{
				int next = 1;
				bool cff = false;
				// Only the first key's value is checked: a number there makes every key take its
				// index from its value, otherwise .notdef is glyph 0 and the other keys get 1, 2,
				// 3 in enumeration order.
				foreach (PsName key in m_dict.Keys)
				{
					if (m_dict[key] is PsNumber)
						cff = true;
					break;
				}
				if (!cff)
					Add(m_notdef, 0);
				foreach (PsName key in m_dict.Keys)
				{
					if (key.Value != m_notdef)
					{
						if (cff)
							next = (m_dict[key] as PsNumber).Value;
						Add(key.Value, next++);
					}
				}
			}
			m_loaded = true;
		}

		/// <summary>
		/// The argument is a glyph index; 0, negative values and unknown indices give .notdef.
		/// </summary>
		public override string GetName(int charCode)
		{
			if (charCode <= 0)
				return m_notdef;
			Load();
			if (!m_gToUnicode.ContainsKey(charCode))
				return m_notdef;
			return m_gToUnicode[charCode];
		}

		public string GetNameByCode(int charIndex)
		{
			if (charIndex > 255 || charIndex <= 0)
				return m_notdef;
			Load();
			return m_toUnicode[charIndex];
		}

		public override int GetGlyph(string s)
		{
			if (s == m_notdef)
				return 0;
			Load();
			if (!m_gFromUnicode.ContainsKey(s))
				return 0;
			return m_gFromUnicode[s];
		}
		/// <summary>
		/// Goes from code to name to glyph index; code 0 and codes outside 1 to 255 return 0 before
		/// any loading.
		/// </summary>
		public override int GetGlyph(int charCode)
		{
			if (charCode > 255 || charCode <= 0)
				return 0;
			Load();
			string glyph = this.m_toUnicode[charCode];
			if (!m_gFromUnicode.ContainsKey(glyph))
				return 0;
			return m_gFromUnicode[glyph];
		}

		/// <summary>
		/// Goes from glyph index to name to code; a name absent from the encoding gives 0.
		/// </summary>
		public override int GetCode(int gIndex)
		{
			if (gIndex <= 0)
				return 0;
			Load();
			if (!m_gToUnicode.ContainsKey(gIndex))
				return 0;
			string glyph = m_gToUnicode[gIndex];
			if (!m_fromUnicode.ContainsKey(glyph))
				return 0;
			return m_fromUnicode[glyph];
		}

		public int GetCode(string s)
		{
			if (s == m_notdef)
				return 0;
			Load();
			if (!m_fromUnicode.ContainsKey(s))
				return 0;
			return m_fromUnicode[s];
		}

		public override int GlyphCount
		{
			get
			{
				return m_length;
			}
		}

		/// <summary>
		/// Shared name of the missing glyph, always tied to index 0 and code 0 by the lookups.
		/// </summary>
		private static string m_notdef = ".notdef";
	}
}

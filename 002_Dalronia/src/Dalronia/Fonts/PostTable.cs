/*
 * Parses a glyph-name table whose version decides how names are stored, and builds a list with one
 * name per glyph. Versions 1, 2, 2.5, 3 and 4 are read, and any other version throws. Names come
 * from the built-in list CffOperators.n4B09, from length-prefixed strings in the table, or from
 * hex codes. On save, the storage version is chosen from the names alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace Dalronia.Fonts
{
	internal class PostTable : IFontWriter
	{
		double version;
		double italicAngle;
		int underlinePosition;
		int underlineThickness;
		int isFixedPitch;
		int minMemType42;
		int maxMemType42;
		int minMemType1;
		int maxMemType1;
		List<string> names = new List<string>();

		public PostTable(Stream stream)
		{

			byte[] aBytes = new byte[32];

			stream.Read(aBytes, 0, 32);

			version = FontReader.n4581(aBytes, 0);
			italicAngle = FontReader.n4581(aBytes, 4);
			underlinePosition = FontReader.ReadInt16(aBytes, 8);
			underlineThickness = FontReader.ReadInt16(aBytes, 10);
			isFixedPitch = FontReader.ReadInt32(aBytes, 12);
			minMemType42 = FontReader.ReadInt32(aBytes, 16);
			maxMemType42 = FontReader.ReadInt32(aBytes, 20);
			minMemType1 = FontReader.ReadInt32(aBytes, 24);
			maxMemType1 = FontReader.ReadInt32(aBytes, 28);

			// Version 1 has no per-glyph data, so every entry of the built-in list becomes a name,
			// in order.
			if (version == 1)
			{
				int nCount = CffOperators.n4B09.Length;
				for (int i = 0; i < nCount; i++)
				{
					names.Add(CffOperators.n4B09[i]);
				}
				return;
			}
			if (version == 2)
			{
				stream.Read(aBytes, 0, 2);
				int numGlyphs = (int)FontReader.ReadUInt16(aBytes);
				aBytes = new byte[numGlyphs * 2];
				stream.Read(aBytes, 0, numGlyphs * 2);
				uint[] glyphNameIndex = new uint[numGlyphs];
				for (int i = 0; i < numGlyphs; i++)
					glyphNameIndex[i] = FontReader.ReadUInt16(aBytes, i * 2);
				// Indices above 257 point to strings stored after the index array. Counting them
				// sizes the string table, which gets one spare slot so it is never empty.
				uint numberNewGlyphs = 0;
				for (uint i = 0; i < numGlyphs; i++)
				{
					if (glyphNameIndex[i] > 257)
					{
						numberNewGlyphs++;
					}
				}
				byte[] bytes = new byte[256];
				string[] stringTable = new string[numberNewGlyphs + 1];
				for (int i = 0; i < stringTable.Length; i++)
					stringTable[i] = ".notdef";
				int x = 0;
				// Each string is a length byte followed by that many bytes. The loop stops early
				// at end of stream and leaves the slots it did not fill as ".notdef".
				for (int gi = 0; gi < numberNewGlyphs && stream.Position != stream.Length; gi++)
				{
					x = stream.ReadByte();
					stream.Read(bytes, 0, x);
					stringTable[gi] = Utils.n43F7(bytes, 0, x);

				}
				for (int gi = 0; gi < numGlyphs; gi++)
				{
					if (glyphNameIndex[gi] > 257)
					{
						// An index of 260 selects string 2, the third one read. An index of 32768
						// or more, or one past the table, gives ".notdef".
						long nameIndex = (long)glyphNameIndex[gi] - 258;
						if (glyphNameIndex[gi] < 32768 && nameIndex < stringTable.Length)
							names.Add(stringTable[nameIndex]);
						else
							names.Add(".notdef");
					}
					else if (glyphNameIndex[gi] < CffOperators.n4B09.Length)
						names.Add(CffOperators.n4B09[glyphNameIndex[gi]]);
					else
						names.Add(".notdef");
				}

				return;
			}

			if (version == 2.5)
			{
				int numGlyphs = (int)FontReader.ReadUInt16(stream);
				aBytes = new byte[numGlyphs];
				stream.Read(aBytes, 0, numGlyphs);
				for (int gi = 0; gi < numGlyphs; gi++)
				{
					// Each byte is an unsigned offset added to the glyph's own index, so glyph 5
					// with byte 3 takes built-in name 8.
					int nameIndex = aBytes[gi] + gi;
					if (nameIndex < CffOperators.n4B09.Length)
						names.Add(CffOperators.n4B09[nameIndex]);
					else
						names.Add(".notdef");
				}
				return;
			}
			if (version == 3)
			{
				return;
			}
			if (version == 4)
			{
				// Each remaining big-endian 16-bit value becomes a four-digit uppercase hex name,
				// so the bytes 0x00 and 0x41 give "0041".
				int numGlyphs = (int)((stream.Length - stream.Position) / 2);
				aBytes = new byte[numGlyphs * 2];
				stream.Read(aBytes, 0, numGlyphs * 2);
				for (int gi = 0; gi < numGlyphs; gi++)
				{
					names.Add((aBytes[gi * 2] * 256 + aBytes[gi * 2 + 1]).ToString("X4"));
				}

				return;
			}
			throw new Exception("Unknown POST table format");
		}

		public PostTable()
		{ }

		/// <summary>
		/// A name that is not found gives 0, the same result as a match at glyph 0.
		/// </summary>
		internal int IndexOfName(string name)
		{
			return Math.Max(names.IndexOf(name), 0);
		}

		internal string GetName(int glyphIndex)
		{
			if (glyphIndex < names.Count) return names[glyphIndex];
			return ".notdef";
		}

		/// <summary>
		/// Keeps the names of the given glyphs in the order listed. Ids at or past the current
		/// count are skipped, so the names after a skipped id shift down and no longer line up with
		/// glyphIds.
		/// </summary>
		public void SubsetNames(List<int> glyphIds)
		{
			int count = glyphIds.Count;
			List<string> subsetNames = new List<string>();
			for (int i = 0; i < count; i++)
			{
				int a = glyphIds[i];
				if (a < names.Count) subsetNames.Add(GetName(glyphIds[i]));
			}
			names = subsetNames;
		}

		[CffMember]
		public double Version
		{
			get { return version; }
			set { version = value; }
		}

		[CffMember]
		public double ItalicAngle
		{
			get { return italicAngle; }
			set { italicAngle = value; }
		}

		[CffMember]
		public int UnderlinePosition
		{
			get { return underlinePosition; }
			set { underlinePosition = value; }
		}

		[CffMember]
		public int UnderlineThickness
		{
			get { return underlineThickness; }
			set { underlineThickness = value; }
		}

		[CffMember]
		public int IsFixedPitch
		{
			get { return isFixedPitch; }
			set { isFixedPitch = value; }
		}

		[CffMember]
		public int MinMemType42
		{
			get { return minMemType42; }
			set { minMemType42 = value; }
		}

		[CffMember]
		public int MaxMemType42
		{
			get { return maxMemType42; }
			set { maxMemType42 = value; }
		}

		[CffMember]
		public int MinMemType1
		{
			get { return minMemType1; }
			set { minMemType1 = value; }
		}

		[CffMember]
		public int MaxMemType1
		{
			get { return maxMemType1; }
			set { maxMemType1 = value; }
		}

		[CffMember]
		public List<string> Names
		{
			get { return names; }
		}

		public void Save(Stream stream, IFontStamp stamp)
		{
			int count = names.Count;
			// This local hides the version field, so the version written comes only from names and
			// the stored Version is ignored.
			double version = 0;
			if (count == 0)
			{
				version = 3;
			}
			if (count == 258)
			{
				version = 1;
				for (int i = 0; i < 258; i++)
				{
					if (names[i] != CffOperators.n4B09[i])
					{
						version = 0;
						break;
					}
				}
			}
			List<string> list = new List<string>();
			// Version 2.5 survives only if, for every name, its built-in index minus its position
			// is greater than 255. Any other result, including -1 for a name not in the list,
			// falls back to version 2.
			if (count <= 256 && version == 0)
			{
				version = 2.5;
				for (int i = 0; i < 258; i++)
				{
					list.Add(CffOperators.n4B09[i]);
				}
				for (int i = 0; i < count; i++)
				{
					if (list.IndexOf(names[i]) - i <= 255) version = 0;
				}
			}
			if (version == 0) version = 2;
			FontWriter.n4B26(stream, version);
			FontWriter.n4B26(stream, italicAngle);
			FontWriter.WriteInt16(stream, underlinePosition);
			FontWriter.WriteInt16(stream, underlineThickness);
			FontWriter.n4901(stream, (uint)isFixedPitch);
			FontWriter.n4901(stream, (uint)minMemType42);
			FontWriter.n4901(stream, (uint)maxMemType42);
			FontWriter.n4901(stream, (uint)minMemType1);
			FontWriter.n4901(stream, (uint)maxMemType1);
			if (version == 3 || version == 1) return;
			if (list.Count == 0)
				for (int i = 0; i < 258; i++)
				{
					list.Add(CffOperators.n4B09[i]);
				}
			if (version == 2.5)
			{
				FontWriter.WriteUInt16(stream, (uint)count);
				for (int i = 0; i < count; i++)
				{
					stream.WriteByte((byte)(list.IndexOf(names[i]) - i));
				}
				return;
			}
			if (version == 2)
			{
				ArrayList dop = new ArrayList();
				FontWriter.WriteUInt16(stream, (uint)count);
				// Names not in the built-in list get new indices from 258 upward, in order of
				// appearance and never shared. Two custom names get 258 and 259, and a repeated
				// custom name gets a second index and a second stored string.
				int ind = 258;
				int sum = 0;
				for (int i = 0; i < count; i++)
				{
					if (list.Contains(names[i]))
					{
						FontWriter.WriteUInt16(stream, (uint)list.IndexOf(names[i]));
					}
					else
					{
						FontWriter.WriteUInt16(stream, (uint)ind);
						int maxn = names[i].Length;
						sum += maxn + 1;
						// The length byte and each character keep only their low eight bits.
						byte[] bts = new byte[maxn + 1];
						bts[0] = (byte)maxn;
						for (int j = 0; j < maxn; j++)
						{
							bts[j + 1] = (byte)names[i][j];
						}
						dop.Add(bts);
						ind++;
					}
				}
				// The strings follow all the indices, in the order of their new indices, which
				// matches the reader's mapping of index 258 to the first string.
				for (int i = 0; i < dop.Count; i++)
				{
					stream.Write((byte[])dop[i], 0, ((byte[])dop[i]).Length);
				}

			}
		}
	}
}

/*
 * Parses and rebuilds a segmented 16-bit character map subtable, in which ranges of character
 * codes map to glyphs either by a fixed delta or through an array of glyph ids. Load reads the
 * four per-segment arrays and the trailing glyph id array from the shared data stream, expands
 * each segment into single character-to-glyph entries and marks the table loaded. Save calls Load
 * first, then regroups the held entries into segments and writes the header, the arrays and a
 * terminating segment. It picks a delta segment for runs where both code and glyph rise by one,
 * and a glyph-array segment otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Fonts
{
	internal class UnicodeCmapSubtable : CMapSubtable
	{
		public UnicodeCmapSubtable(Stream stream, int platformId, int encodingId, int offset) : base(stream, platformId, encodingId, offset)
		{
		}

		public UnicodeCmapSubtable(int platform, int encoding) : base(platform, encoding)
		{
		}

		public override void Load()
		{
			if (IsLoaded)
			{
				return;
			}
			// Skips the format field to read the length; the language field after it is skipped
			// next.
			DataStream.Seek(TableOffset + 2, System.IO.SeekOrigin.Begin);
			int length = (int)BigEndianReader.ReadUInt16(DataStream);
			DataStream.Seek(2L, System.IO.SeekOrigin.Current);
			// The stored value is the segment count times two.
			int segCount = (int)BigEndianReader.ReadUInt16(DataStream) / 2;
			int[] endCodes = new int[segCount];
			int[] startCodes = new int[segCount];
			int[] idDeltas = new int[segCount];
			int[] idRangeOffsets = new int[segCount];
			DataStream.Seek(6L, System.IO.SeekOrigin.Current);
			byte[] buffer = new byte[segCount * 2];
			DataStream.Read(buffer, 0, segCount * 2);
			for (int i = 0; i < segCount; i++)
			{
				endCodes[i] = (int)BigEndianReader.ReadUInt16(buffer, i * 2);
			}
			// Skips the two-byte reserved pad between end codes and start codes.
			DataStream.Seek(2L, System.IO.SeekOrigin.Current);
			DataStream.Read(buffer, 0, segCount * 2);
			for (int i = 0; i < segCount; i++)
			{
				startCodes[i] = (int)BigEndianReader.ReadUInt16(buffer, i * 2);
			}
			DataStream.Read(buffer, 0, segCount * 2);
			for (int i = 0; i < segCount; i++)
			{
				idDeltas[i] = BigEndianReader.ReadInt16(buffer, i * 2);
			}
			DataStream.Read(buffer, 0, segCount * 2);
			for (int i = 0; i < segCount; i++)
			{
				// Range offsets are stored in bytes; halving gives 16-bit word units.
				idRangeOffsets[i] = (int)BigEndianReader.ReadUInt16(buffer, i * 2) / 2;
			}
			// The header and pad take 16 bytes and the four segment arrays take 8 bytes per
			// segment, so the rest are glyph ids: a length of 40 with 2 segments gives (40 - 16 -
			// 16) / 2 = 4 ids.
			int glyphIdCount = Math.Max(0, (length - 16 - 8 * segCount) / 2);
			int[] glyphIdArray = new int[glyphIdCount];
			buffer = new byte[glyphIdCount * 2];
			DataStream.Read(buffer, 0, glyphIdCount * 2);
			for (int i = 0; i < glyphIdCount; i++)
			{
				glyphIdArray[i] = (int)BigEndianReader.ReadUInt16(buffer, 2 * i);
			}
			// The last segment, the 0xFFFF terminator in this format, is left out of the mapping
			// loop.
			segCount--;
			for (int i = 0; i < segCount; i++)
			{
				if (idRangeOffsets[i] != 0)
				{
					// The offset was measured with the original segment count; subtracting one
					// lets the index below use the reduced count.
					idRangeOffsets[i] = idRangeOffsets[i] - 1;
				}
			}
			ushort glyph = 0;
			for (int segment = 0; segment < segCount; segment++)
			{
				for (int offset = 0; offset < endCodes[segment] - startCodes[segment] + 1; offset++)
				{
					if (idRangeOffsets[segment] != 0)
					{
						// Example with 3 segments, segment 0 and a stored offset of 6 bytes: 6 / 2
						// - 1 = 2, then 2 - 2 + 0 + offset = offset, the start of the glyph id
						// array.
						int glyphIndex = idRangeOffsets[segment] - segCount + segment + offset;
						if (glyphIndex >= 0 && glyphIndex < glyphIdArray.Length)
						{
							// A zero id stays zero. Otherwise the delta is added and the ushort
							// cast wraps the sum modulo 65536, as in the delta branch.
							glyph = glyphIdArray[glyphIndex] == 0 ? (ushort)0 : (ushort)(glyphIdArray[glyphIndex] + idDeltas[segment]);
						}
					}
					else
					{
						glyph = (ushort)(startCodes[segment] + offset + idDeltas[segment]);
					}
					if (glyph != 0)
					{
						Add(glyph, startCodes[segment] + offset);
					}
				}
			}
			Add(0, 0);
			IsLoaded = true;
		}

		public override FontObjectKind Format
		{
			get
			{
				return FontObjectKind.CmapFormat4;
			}
		}

		public override void Save(Stream stream)
		{
			Load();
			// Copies the map into parallel arrays in the dictionary's enumeration order; adjacent
			// entries whose codes differ by one are treated as one contiguous range.
			int count = CharToGlyph.Count;
			int[] chars = new int[count];
			int[] glyphs = new int[count];
			int index = 0;
			foreach (KeyValuePair<int, int> pair in CharToGlyph)
			{
				chars[index] = pair.Key;
				glyphs[index] = pair.Value;
				index++;
			}
			List<int> endCodes = new List<int>();
			List<int> startCodes = new List<int>();
			List<int> rangeOffsets = new List<int>();
			List<int> glyphIdArray = new List<int>();
			List<int> deltas = new List<int>();
			if (count != 0)
			{
				startCodes.Add(chars[0]);
			}
			// runLength counts trailing entries where both code and glyph rise by one;
			// segmentLength counts all entries since the current segment began.
			uint runLength = 1U;
			uint segmentLength = 1U;
			int position = 1;
			for (; position < count; position++)
			{
				if (chars[position - 1] != chars[position] - 1)
				{
					// When a range ends and its tail run is longer than 4, the entries before the
					// run go out as a glyph-array segment, leaving the run to close as a delta
					// segment.
					if (segmentLength != runLength && runLength > 4U)
					{
						endCodes.Add(chars[position - runLength - 1]);
						startCodes.Add(chars[position - runLength]);
						// Offsets are held as the byte position in glyphIdArray plus one, so
						// position zero stays non-zero until the rebase below.
						rangeOffsets.Add(glyphIdArray.Count * 2 + 1);
						for (int i = 0; i < segmentLength - runLength; i++)
						{
							glyphIdArray.Add(glyphs[position - segmentLength + i]);
						}
						deltas.Add(0);
						segmentLength = runLength;
					}
					if (segmentLength == runLength)
					{
						endCodes.Add(chars[position - 1]);
						startCodes.Add(chars[position]);
						rangeOffsets.Add(0);
						// The delta comes from the run's first entry: codes 10 to 12 mapped to
						// glyphs 20 to 22 give 10.
						deltas.Add(glyphs[position - runLength] - chars[position - runLength]);
						segmentLength = runLength = 1U;
					}
					else
					{
						endCodes.Add(chars[position - 1]);
						startCodes.Add(chars[position]);
						rangeOffsets.Add(glyphIdArray.Count * 2 + 1);
						for (int i = 0; i < segmentLength; i++)
						{
							glyphIdArray.Add(glyphs[position - segmentLength + i]);
						}
						deltas.Add(0);
						segmentLength = runLength = 1U;
					}
				}
				else if (glyphs[position - 1] == glyphs[position] - 1)
				{
					runLength += 1U;
					segmentLength += 1U;
				}
				else if (runLength > 4U)
				{
					// The glyph sequence breaks after a run longer than 4 while codes stay
					// contiguous, so any leading non-run entries are flushed and the run closes as
					// its own delta segment.
					if (segmentLength != runLength)
					{
						endCodes.Add(chars[position - runLength - 1]);
						startCodes.Add(chars[position - runLength]);
						rangeOffsets.Add(glyphIdArray.Count * 2 + 1);
						for (int i = 0; i < segmentLength - runLength; i++)
						{
							glyphIdArray.Add(glyphs[position - segmentLength + i]);
						}
						deltas.Add(0);
					}
					endCodes.Add(chars[position - 1]);
					startCodes.Add(chars[position]);
					rangeOffsets.Add(0);
					deltas.Add(glyphs[position - runLength] - chars[position - runLength]);
					segmentLength = runLength = 1U;
				}
				else
				{
					// Runs of 4 or fewer are not split out; the entry joins the current
					// glyph-array segment.
					runLength = 1U;
					segmentLength += 1U;
				}
			}
			// After the loop, position equals count, so the same split and close steps finish the
			// last open range.
			if (segmentLength != runLength && runLength > 4U)
			{
				endCodes.Add(chars[position - runLength - 1]);
				startCodes.Add(chars[position - runLength]);
				rangeOffsets.Add(glyphIdArray.Count * 2 + 1);
				for (int i = 0; i < segmentLength - runLength; i++)
				{
					glyphIdArray.Add(glyphs[position - segmentLength + i]);
				}
				deltas.Add(0);
				segmentLength = runLength;
			}
			if (count != 0)
			{
				if (segmentLength == runLength)
				{
					endCodes.Add(chars[position - 1]);
					rangeOffsets.Add(0);
					deltas.Add(glyphs[position - runLength] - chars[position - runLength]);
				}
				else
				{
					endCodes.Add(chars[position - 1]);
					rangeOffsets.Add(glyphIdArray.Count * 2 + 1);
					for (int i = 0; i < segmentLength; i++)
					{
						glyphIdArray.Add(glyphs[position - segmentLength + i]);
					}
					deltas.Add(0);
				}
			}
			// The closing 0xFFFF segment with delta 1 maps that code to glyph 0 after the 16-bit
			// wrap.
			startCodes.Add(65535);
			endCodes.Add(65535);
			deltas.Add(1);
			rangeOffsets.Add(0);
			int segCount = startCodes.Count;
			for (int i = 0; i < segCount - 1; i++)
			{
				if (rangeOffsets[i] != 0)
				{
					// Removes the marker one and adds the bytes from slot i to the end of the
					// offset array. With 3 segments, slot 0 and array position 0, this gives 1 + 6
					// - 1 = 6, which Load reads back as index 0.
					rangeOffsets[i] += (segCount - i) * 2 - 1;
				}
			}
			// The length field is 16 bits, so a larger table throws.
			int tableLength = glyphIdArray.Count * 2 + segCount * 8 + 16;
			if (tableLength > 65535)
			{
				throw new System.Exception("Incorrect CMAP Subtable.");
			}
			BigEndianWriter.WriteUInt16(stream, 4U);
			BigEndianWriter.WriteUInt16(stream, (uint)(segCount * 8 + 16 + glyphIdArray.Count * 2));
			BigEndianWriter.WriteInt16(stream, 0);
			BigEndianWriter.WriteUInt16(stream, (uint)(segCount * 2));
			// searchRange is twice the largest power of two not above segCount, and entrySelector
			// is that exponent. For 5 segments, searchRange is 8, entrySelector is 2 and
			// rangeShift is 10 - 8 = 2.
			int searchRange = (int)(2 * Math.Pow(2.0, Math.Floor(Math.Log(segCount) / Math.Log(2.0))));
			BigEndianWriter.WriteUInt16(stream, (uint)searchRange);
			BigEndianWriter.WriteUInt16(stream, (uint)Math.Floor(Math.Log(segCount) / Math.Log(2.0)));
			BigEndianWriter.WriteUInt16(stream, (uint)(2 * segCount - searchRange));
			for (int i = 0; i < segCount; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (uint)endCodes[i]);
			}
			BigEndianWriter.WriteInt16(stream, 0);
			for (int i = 0; i < segCount; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (uint)startCodes[i]);
			}
			for (int i = 0; i < segCount; i++)
			{
				BigEndianWriter.WriteInt16(stream, deltas[i]);
			}
			for (int i = 0; i < segCount; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (uint)rangeOffsets[i]);
			}
			count = glyphIdArray.Count;
			for (int i = 0; i < count; i++)
			{
				BigEndianWriter.WriteUInt16(stream, (uint)glyphIdArray[i]);
			}
		}
	}
}

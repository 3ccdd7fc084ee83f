/*
 * Parses a TrueType cmap subtable in the segment-array layout (format 4) and maps character codes
 * to glyph indices; the subtable must start at offset 0 of the stream. The constructor reads the
 * four per-segment arrays into memory but keeps the stream. Glyph ids for segments with a nonzero
 * range offset are read from the stream on every lookup. GetGlyphIndex resolves one code through
 * the binary search in FindSegment, and FillGlyphMap walks every segment to fill a whole
 * code-to-glyph table.
 */
using System.IO;
using System.Collections;
namespace Dalronia.TrueType
{
    internal class CmapSubtable
    {
        private int platformId;
        private int encodingId;
        public int SegmentCount;
        public ushort[] StartCodes;
        public ushort[] EndCodes;
        public ushort[] IdDeltas;
        public ushort[] IdRangeOffsets;
        private ushort searchRange = 0;
        private ushort entrySelector = 0;
        private ushort rangeShift = 0;
        private Stream stream = null;
        public CmapSubtable(Stream input, int platform, int encoding)
        {
            platformId = platform;
            encodingId = encoding;
            stream = input;
            // Offset 6 holds the segment count doubled, followed by searchRange, entrySelector and
            // rangeShift, so the header ends at byte 14.
            input.Position = 6;
            byte[] header = new byte[8];
            input.Read(header, 0, 8);
            SegmentCount = (ushort)(header[0] << 8 | header[1]) / 2;
            searchRange = (ushort)(header[2] << 8 | header[3]);
            entrySelector = (ushort)(header[4] << 8 | header[5]);
            rangeShift = (ushort)(header[6] << 8 | header[7]);
            // Four arrays of SegmentCount words plus one two-byte pad word between the end codes
            // and the start codes; for example, 3 segments read 26 bytes.
            byte[] data = new byte[8 * SegmentCount + 2];
            StartCodes = new ushort[SegmentCount];
            EndCodes = new ushort[SegmentCount];
            IdDeltas = new ushort[SegmentCount];
            IdRangeOffsets = new ushort[SegmentCount];
            input.Read(data, 0, 8 * SegmentCount + 2);
            for (int i = 0; i < SegmentCount; i++)
            {
                EndCodes[i] = (ushort)(data[2 * i] << 8 | data[2 * i + 1]);
            }
            // Word index SegmentCount is the pad word, so the start codes begin one word later,
            // and the delta and range-offset loops keep the same one-word skew.
            for (int i = SegmentCount + 1; i < 2 * SegmentCount + 1; i++)
            {
                StartCodes[i - SegmentCount - 1] = (ushort)(data[2 * i] << 8 | data[2 * i + 1]);
            }
            for (int i = 2 * SegmentCount + 1; i < 3 * SegmentCount + 1; i++)
            {
                IdDeltas[i - 2 * SegmentCount - 1] = (ushort)(data[2 * i] << 8 | data[2 * i + 1]);
            }
            for (int i = 3 * SegmentCount + 1; i < 4 * SegmentCount + 1; i++)
            {
                IdRangeOffsets[i - 3 * SegmentCount - 1] = (ushort)(data[2 * i] << 8 | data[2 * i + 1]);
            }
        }
        /// <summary>
        /// Returns 0 both for unmapped codes and for subtables rejected by the encoding check.
        /// Unless anyEncoding or symbolFont is set, only the subtable with platform 3 and encoding
        /// 1 answers.
        /// </summary>
        public int GetGlyphIndex(int code, bool anyEncoding, bool symbolFont)
        {
            if (!anyEncoding && !symbolFont)
            {
                if (platformId != 3 || encodingId != 1)
                {
                    return 0;
                }
            }
            int segment = -1;
            int symbolSegment = -1;
            int originalCode = code;
            // For a symbol font on platform 3 with encoding 0, codes below 61440 (0xF000) are
            // tried at three shifted places, 0xF000, 0xF100 and 0xF200 above the code; for
            // example, 65 is tried as 61505, 61761 and 62017.
            if (symbolFont && platformId == 3 && encodingId == 0 && code < 61440)
            {
                code += 61440;
                segment = FindSegment(code);
                if (segment == -1)
                {
                    code += 256;
                    segment = FindSegment(code);
                    if (segment == -1)
                    {
                        code += 256;
                        segment = FindSegment(code);
                    }
                }
                // With anyEncoding set, a failed shifted search leaves symbolSegment at -1, and
                // the lookup below falls back to the unshifted code.
                if (!anyEncoding && segment == -1)
                {
                    return 0;
                }
                symbolSegment = segment;
            }
            if (symbolSegment == -1)
            {
                code = originalCode;
                segment = FindSegment(code);
            }
            else
            {
                segment = symbolSegment;
            }
            if (segment == -1)
            {
                return 0;
            }
            if (IdRangeOffsets[segment] == 0)
            {
                // A direct mapping wraps modulo 65536: code 65 with delta 65507 gives 65572, which
                // the cast turns into 36.
                return (ushort)(code + IdDeltas[segment]);
            }
            byte[] buffer = new byte[2];
            // 16 + 6*SegmentCount + 2*segment is the position of this segment's own range-offset
            // word (14 header bytes, then end codes, pad, start codes and deltas). The stored
            // offset and twice the code's distance from the start code are added to it. For
            // example, 4 segments, segment 1, a code 3 past the start and an offset of 10 give a
            // read at 58.
            stream.Seek(16 + 6 * SegmentCount + 2 * segment + 2 * (code - StartCodes[segment]) + IdRangeOffsets[segment], SeekOrigin.Begin);
            stream.Read(buffer, 0, 2);
            int glyph = buffer[0] << 8 | buffer[1];
            // A zero read from the glyph array stays 0; any other value has the delta added modulo
            // 65536.
            return glyph == 0 ? 0 : (glyph + IdDeltas[segment]) & 0xFFFF;
        }
        /// <summary>
        /// Writes every code of every segment into map, with int keys and int glyph ids; a code
        /// covered by two segments keeps the later segment's value. Each indirect entry costs a
        /// seek and a two-byte read on the shared stream, which is left at the last position read.
        /// </summary>
        public void FillGlyphMap(Hashtable map)
        {
            for (int segment = 0; segment < SegmentCount; segment++)
            {
                int start = StartCodes[segment];
                int end = EndCodes[segment];
                int rangeOffset = IdRangeOffsets[segment];
                int delta = IdDeltas[segment];
                for (int code = start; code <= end; code++)
                {
                    if (rangeOffset == 0)
                    {
                        map[code] = (code + delta) & 0xFFFF;
                    }
                    else
                    {
                        byte[] buffer = new byte[2];
                        stream.Seek(16 + 6 * SegmentCount + 2 * segment + 2 * (code - start) + rangeOffset, SeekOrigin.Begin);
                        stream.Read(buffer, 0, 2);
                        int glyph = buffer[0] << 8 | buffer[1];
                        map[code] = glyph == 0 ? 0 : (glyph + delta) & 0xFFFF;
                    }
                }
            }
        }
        /// <summary>
        /// Binary search over the start codes. step starts at searchRange and halves before each
        /// probe, and index moves forward while StartCodes[index + step - 1] is not above code, so
        /// index ends one past the last segment starting at or below code. For example, with starts
        /// 10, 20, 30, 65535, searchRange 8 and code 25, the probes are at 3 (fails), 1 (index
        /// becomes 2) and 2 (fails); EndCodes[1] must then reach 25, or -1 is returned.
        /// </summary>
        private int FindSegment(int code)
        {
            int index = 0;
            int step = searchRange;
            while (step > 1)
            {
                step /= 2;
                if (index + step <= SegmentCount && StartCodes[index + step - 1] <= code)
                {
                    index += step;
                }
            }
            if (index > 0 && EndCodes[index - 1] >= code)
            {
                return index - 1;
            }
            return -1;
        }
    }
}

/*
 * Copies one lookup structure out of a larger byte buffer and reports the index that a 16-bit code
 * occupies in it. Format 1 is a sorted list of codes, and a code's position in the list is the
 * answer. Format 2 is a sorted list of ranges, each carrying the index of its first code. Any
 * other format keeps no data and always yields -1.
 */
using System;

namespace Dalronia.Fonts
{
    public class HighByteMappingTable
    {
        byte[] data;
        private int format;
        int count;

        /// <summary>
        /// p must leave room for the 4-byte header. A bad position, or a size that runs past the
        /// buffer, throws before anything is copied.
        /// </summary>
        public HighByteMappingTable(byte[] bytes, int p)
        {
            if (bytes == null || p < 0 || p > bytes.Length - 4)
                throw new Exception("Unknown coverage table format");
            format = (int)BigEndianReader.ReadUInt16(bytes, p);
            count = (int)BigEndianReader.ReadUInt16(bytes, p + 2);
            switch (format)
            {
                case 1:
                    // 4 header bytes plus 2 per entry, so a count of 5 needs 14 bytes.
                    int siz1 = (count+2) * 2;
                    if (siz1 > bytes.Length - p)
                        throw new Exception("Unknown coverage table format");
                    data = new byte[siz1];
                    for (int i = 0; i < siz1; i++)
                        data[i] = bytes[p + i];
                    break;
                case 2:
                    // 4 header bytes plus 6 per range record of three 16-bit values, so a count of
                    // 2 needs 16 bytes.
                    int siz2 = count * 3 * 2 + 4;
                    if (siz2 > bytes.Length - p)
                        throw new Exception("Unknown coverage table format");
                    data = new byte[siz2];
                    for (int i = 0; i < siz2; i++)
                        data[i] = bytes[p + i];
                    break;
            }
        }

        public int FindGlyph(int ucs)
        {
            switch (format)
            {
                case 1:
                    // бинарный поиск
                    int minN = count, max = count, half = 0, middle = 0;
                    // Halving steps narrow the search to the last entry not above ucs. With
                    // entries 10, 20, 30, 40, 50 and ucs 30, half ends at 3 and the scan below
                    // returns index 2.
                    while (minN > 1)
                    {
                        minN /= 2;
                        middle = (int)BigEndianReader.ReadUInt16(data, 4 + (half + minN - 1) * 2);
                        if (middle <= ucs)
                            half += minN;
                        else
                            max = half + minN;
                    }
                    // The closing scan checks the remaining candidates and returns -1 when none
                    // matches, including when the list is empty.
                    for (half = Math.Max(half, 1); half <= max; half++)
                        if ((int)BigEndianReader.ReadUInt16(data, 4 + (half - 1) * 2) == ucs)
                            return half - 1;
                    return -1;
                case 2:
                    // бинарный поиск
                    int minN1 = count, max1 = count, half1 = 0, middle1 = 0;
                    while (minN1 > 1)
                    {
                        minN1 /= 2;
                        middle1 = (int)BigEndianReader.ReadUInt16(data, 4 + (half1 + minN1 - 1) * 3 * 2);
                        if (middle1 <= ucs)
                            half1 += minN1;
                        else
                            max1 = half1 + minN1;
                    }
                    for (; half1 < max1; half1++)
                        if ((int)BigEndianReader.ReadUInt16(data, 4 + half1 * 3 * 2) > ucs) break;
                    if (half1 <= 0) return -1;
                    // With ranges 10 to 19 starting at index 0 and 30 to 39 starting at index 10,
                    // ucs 33 gives 33 - 30 + 10 = 13. A ucs of 25 fails this end check against the
                    // first range and returns -1.
                    if ((int)BigEndianReader.ReadUInt16(data, 4 + 2 + (half1 - 1) * 3 * 2) < ucs) return -1;
                    return ucs
                        - (int)BigEndianReader.ReadUInt16(data, 4 + (half1 - 1) * 3 * 2)
                        + (int)BigEndianReader.ReadUInt16(data, 4 + 4 + (half1 - 1) * 3 * 2);
                default:
                    return -1;
            }
        }
    }
}

/*
 * Defines the abstract mapping between character codes, glyph names and Unicode values that
 * concrete encodings implement. It also provides a shared routine that turns an encoding's Unicode
 * values into four 32-bit words of range bits. The default UnicodeValues resolves each code from 0
 * up to CharacterCount through its glyph name and the Adobe glyph list, builds the list once and
 * reuses it. GetUnicodeRangeBits reads that list and passes every value to AddUnicodeRangeBit,
 * which searches three tables of inclusive ranges in turn.
 */
using GlyphList = Dalronia.Fonts.AdobeGlyphList;
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Fonts
{
    public abstract class Encoding
    {
        /// <summary>
        /// Cache filled by the first UnicodeValues read; later reads return this same list object,
        /// so a caller that modifies it changes what every later caller sees.
        /// </summary>
        List<int> unicodeValues;
        public abstract string GetName(int code);
        public abstract int GetCodeByName(string name);
        public abstract int GetCodeByUnicode(int unicode);
        public abstract int GetUnicodeByCode(int code);

        /// <summary>True when the encoding maps codes through a symbol table (a (3,0) cmap).</summary>
        public virtual bool HasSymbolTable()
        {
            return false;
        }

        public virtual List<int> UnicodeValues
        {
            get
            {
                if (unicodeValues != null)
                    return unicodeValues;
                // List index equals code, so entry i holds the Unicode value found for code i, or
                // whatever the glyph list returns for an unknown name.
                unicodeValues = new List<int>();
                for (int i = 0; i < CharacterCount; i++)
                {
                    unicodeValues.Add(GlyphList.GetUnicode(GetName(i)));
                }
                return unicodeValues;
            }
        }
        public abstract int CharacterCount
        {
            get;
        }
        /// <summary>
        /// Each entry is the bit set in the first word when a value falls in the firstRanges row
        /// with the same index; otherRangeBits serves secondRanges and thirdRanges the same way, by
        /// row index.
        /// </summary>
        static uint[] firstRangeBits = new uint[] { 0x1, 0x2, 0x4, 0x8, 0x10, 0x20, 0x40, 0x80, 0x200, 0x400, 0x800, 0x2000, 0x8000, 0x10000, 0x20000, 0x40000, 0x80000, 0x100000, 0x200000, 0x400000, 0x800000, 0x1000000, 0x2000000, 0x4000000, 0x10000000, 0x20000000, 0x40000000, 0x80000000 };
        static uint[] otherRangeBits = new uint[] { 0x1, 0x2, 0x4, 0x8, 0x10, 0x20, 0x40, 0x80, 0x100, 0x200, 0x400, 0x800, 0x1000, 0x2000, 0x4000, 0x8000, 0x10000, 0x20000, 0x40000, 0x80000, 0x80000, 0x100000, 0x200000, 0x400000, 0x800000, 0x1000000, 0x2000000, 0x2000000, 0x8000000, 0x8000000, 0x8000000, 0x8000000, 0x8000000, 0x10000000, 0x20000000, 0x40000000, 0x80000000 };
        static uint[,] firstRanges = new uint[,] { { 0x20, 0x7F }, { 0xa0, 0xff }, { 0x100, 0x17f }, { 0x180, 0x24f }, { 0x250, 0x2af }, { 0x2b0, 0x2ff }, { 0x300, 0x36f }, { 0x370, 0x3ff }, { 0x400, 0x4ff }, { 0x530, 0x58f }, { 0x590, 0x5ff }, { 0x600, 0x6ff }, { 0x900, 0x97f }, { 0x980, 0x9ff }, { 0xa00, 0xa7f }, { 0xa80, 0xaff }, { 0xb00, 0xb7f }, { 0xb80, 0xbff }, { 0xc00, 0xc7f }, { 0xc80, 0xcff }, { 0xd00, 0xd7f }, { 0xe00, 0xe7f }, { 0xe80, 0xeff }, { 0x10a0, 0x10ff }, { 0x1100, 0x11ff }, { 0x1e00, 0x1eff }, { 0x1f00, 0x1fff }, { 0x2000, 0x206f } };
        static uint[,] secondRanges = new uint[,] { { 0x2070, 0x209f }, { 0x20a0, 0x20cf }, { 0x20d0, 0x20ff }, { 0x2100, 0x214f }, { 0x2150, 0x218f }, { 0x2190, 0x21ff }, { 0x2200, 0x22ff }, { 0x2300, 0x23ff }, { 0x2400, 0x243f }, { 0x2440, 0x245f }, { 0x2460, 0x24ff }, { 0x2500, 0x257f }, { 0x2580, 0x259f }, { 0x25a0, 0x25ff }, { 0x2600, 0x26ff }, { 0x2700, 0x27bf }, { 0x3000, 0x303f }, { 0x3040, 0x309f }, { 0x30a0, 0x30ff }, { 0x3100, 0x312f }, { 0x31a0, 0x31bf }, { 0x3130, 0x318f }, { 0x3190, 0x319f }, { 0x3200, 0x32ff }, { 0x3300, 0x33ff }, { 0xac00, 0xd7af }, { 0xd800, 0xdbff }, { 0xdc00, 0xdfff }, { 0x4e00, 0x9faf }, { 0x2e80, 0x2eff }, { 0x2f00, 0x1fdf }, { 0x2ff0, 0x2fff }, { 0x3400, 0x4dbf }, { 0xe000, 0xf8ff }, { 0xf900, 0xfaff }, { 0xfb00, 0xfb4f }, { 0xfb50, 0xfdff } };
        static uint[,] thirdRanges = new uint[,] { { 0xfe20, 0xfe2f }, { 0xfe30, 0xfe4f }, { 0xfe50, 0xfe6f }, { 0xfe70, 0xfeff }, { 0xff00, 0xffef }, { 0xfff0, 0xffff }, { 0xf00, 0xfff }, { 0x700, 0x74f }, { 0x780, 0x7bf }, { 0xd80, 0xdff }, { 0x1000, 0x109f }, { 0x1200, 0x137f }, { 0x13a0, 0x13ff }, { 0x1400, 0x167f }, { 0x1680, 0x169f }, { 0x16a0, 0x16ff }, { 0x1780, 0x17ff }, { 0x1800, 0x18af }, { 0x2800, 0x28ff }, { 0xa000, 0xa4cf } };
        /// <summary>
        /// Result words are indexed 0 to 3, and only words 0, 1 and 2 are ever set here; an
        /// encoding with no Unicode values gives four zero words.
        /// </summary>
        public static uint[] GetUnicodeRangeBits(Encoding encoding)
        {
            uint[] bits = new uint[4];
            foreach (int unicode in encoding.UnicodeValues)
            {
                AddUnicodeRangeBit(unicode, bits);
            }
            return bits;
        }
        /// <summary>
        /// Scans the tables in order and returns at the first row whose inclusive bounds contain
        /// the value, so one value sets at most one bit and a value in no row sets none. Example:
        /// 0x41 lies in row 0 of firstRanges (0x20 to 0x7F), so bits[0] gains 0x1; 0x2190 lies in
        /// row 5 of secondRanges, so bits[1] gains otherRangeBits[5], which is 0x20.
        /// </summary>
        private static void AddUnicodeRangeBit(int unicode, uint[] bits)
        {
            for (int i = 0; i < firstRanges.GetLength(0); i++)
            {
                if (unicode >= firstRanges[i, 0] && unicode <= firstRanges[i, 1])
                {
                    bits[0] |= firstRangeBits[i];
                    return;
                }
            }
            for (int i = 0; i < secondRanges.GetLength(0); i++)
            {
                if (unicode >= secondRanges[i, 0] && unicode <= secondRanges[i, 1])
                {
                    bits[1] |= otherRangeBits[i];
                    return;
                }
            }
            // Third-table rows reuse otherRangeBits by row index, so a value in row 2 (0xFE50 to
            // 0xFE6F) sets 0x4 in bits[2].
            for (int i = 0; i < thirdRanges.GetLength(0); i++)
            {
                if (unicode >= thirdRanges[i, 0] && unicode <= thirdRanges[i, 1])
                {
                    bits[2] |= otherRangeBits[i];
                    return;
                }
            }
        }
    }
}

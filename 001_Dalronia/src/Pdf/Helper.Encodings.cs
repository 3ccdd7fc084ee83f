using FontTables = Dalronia.Drawing.Documents.PDF.FontTables;

namespace Dalronia.Pdf {
    /// <summary>
    /// The one-byte encodings of the standard 14 fonts, as PdfTextWriter searches them when it writes
    /// a literal string. The codes are those of Drawing.Documents.PDF.FontTables, whose widths and boxes
    /// the fonts measure with: WinAnsiEncoding for the twelve Times, Helvetica and Courier faces, the
    /// built-in encodings for Symbol and ZapfDingbats.
    /// </summary>
    internal partial class Helper {
        /// <summary>
        /// For each WinAnsiEncoding code, the index of its glyph in CharacterNames; 0 (the unused slot)
        /// where the code has no glyph.
        /// </summary>
        public static readonly int[] CharacterCodes;

        /// <summary>
        /// The Unicode character of each glyph that CharacterCodes points to; slot 0 holds none.
        /// </summary>
        public static readonly char[] CharacterNames;

        /// <summary>
        /// The Unicode value of each code of ZapfDingbats (PdfGlyphCode.Standard), 0 where unused.
        /// </summary>
        public static readonly ushort[] StandardCodes = FontTables.DingbatsCodes;

        /// <summary>
        /// The Unicode value of each code of Symbol, 0 where unused.
        /// </summary>
        public static readonly ushort[] SymbolCodes = FontTables.SymbolCodes;

        static Helper() {
            ushort[] winAnsi = FontTables.StandardCodes;
            CharacterCodes = new int[winAnsi.Length];
            CharacterNames = new char[winAnsi.Length + 1];
            int glyph = 1;
            for (int code = 0; code < winAnsi.Length; code++) {
                if (winAnsi[code] == 0)
                    continue;
                CharacterCodes[code] = glyph;
                CharacterNames[glyph] = (char)winAnsi[code];
                glyph++;
            }
        }
    }
}

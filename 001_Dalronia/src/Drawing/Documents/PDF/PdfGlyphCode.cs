namespace Dalronia.Drawing.Documents.PDF {
    /// <summary>
    /// Values count from 0 starting at Space, so a code plus 32 gives the ASCII character, e.g.
    /// Comma 12 plus 32 gives 44, ','.
    /// </summary>
    internal enum PdfGlyphCode {
        Space = 0,
        Exclam = 1,
        Quote = 2,
        NumberSign = 3,
        Dollar = 4,
        Percent = 5,
        Ampersand = 6,
        Apostrophe = 7,
        LeftParen = 8,
        RightParen = 9,
        Asterisk = 10,
        Plus = 11,
        Comma = 12,
        Minus = 13,
        // The same values name the standard 14 fonts, in the order of Type1Font's font names
        // (Comma is Symbol, Minus is ZapfDingbats).
        TimesRoman = 0,
        TimesBold = 1,
        TimesItalic = 2,
        TimesBoldItalic = 3,
        Helvetica = 4,
        HelveticaBold = 5,
        HelveticaOblique = 6,
        HelveticaBoldOblique = 7,
        Courier = 8,
        CourierBold = 9,
        CourierOblique = 10,
        CourierBoldOblique = 11,
        Symbol = 12,
        Standard = 13,
    }
}

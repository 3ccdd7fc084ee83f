/*
 * Declares byte-sized enums for bidi class, alignment, script and flow direction.
 */
namespace Dalronia.Unicode {
    /// <summary>
    /// Members start at 1, so the default value 0 of a BidiClass field matches no named member.
    /// </summary>
    internal enum BidiClass : byte {
        LeftToRight = 1,
        RightToLeft = 2,
        ArabicLetter = 3,
        EuropeanNumber = 4,
        Whitespace = 5,
        Inherited = 6,
    }

    internal enum Alignment2 : byte {
        Left = 0,
        Center = 1,
        Right = 2,
        Justify = 3,
    }

    internal enum ScriptCode : byte {
        Common = 0,
        Latin = 1,
        Greek = 2,
        Runic = 3,
        Cyrillic = 4,
        Armenian = 5,
        Hebrew = 6,
        PDF = 7,
        Arabic = 8,
        Syriac = 9,
        Thaana = 10,
        Devanagari = 11,
        Bengali = 12,
        Gurmukhi = 13,
        Gujarati = 14,
        Braille = 15,
        Han = 16,
        Hangul = 17,
        Hiragana = 18,
        /// <summary>
        /// None is the last code, 19, while the value 0 belongs to Common.
        /// </summary>
        None = 19,
    }

    internal enum FlowKind {
        Default = 0,
        Forward = 1,
        Reverse = 2,
    }
}

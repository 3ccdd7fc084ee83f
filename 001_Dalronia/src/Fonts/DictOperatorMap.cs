/*
 * Converts between dictionary operator names and 16-bit operator codes using two parallel arrays:
 * the code at one index in DictOperatorCodes belongs to the name at the same index in
 * DictOperatorNames. Both lookups scan the arrays linearly, so the two arrays must keep the same
 * length and order.
 */
using System;
namespace Dalronia.Fonts
{
    internal class DictOperatorMap
    {
        public static readonly ushort[] DictOperatorCodes = { 0x0000, 0x0100,
                                  0x0c00, 0x0200, 0x0300, 0x0400, 0x0c01, 0x0c02, 0x0c03, 0x0c04, 0x0c05, 0x0c06,
                        0x0c07, 0x0d00, 0x0500, 0x0c08, 0x0e00, 0x0f00, 0x1000, 0x1100, 0x1200, 0x0c14, 0x0c15,
                        0x0c16, 0x0c17, 0x0c18, 0x0c1a, 0x0c1e, 0x0c1f, 0x0c20, 0x0c21, 0x0c22, 0x0c23, 0x0c24,
                        0x0c25, 0x0c26, 0x0c27, 0x0600, 0x0700, 0x0800, 0x0900, 0x0c09, 0x0c0a, 0x0c0b, 0x0a00,
                        0x0b00, 0x0c0c, 0x0c0d, 0x0c0e, 0x0c0f, 0x0c10, 0x0c11, 0x0c12, 0x0c13, 0x1300, 0x1400,
                        0x1500};
        public static readonly string[] DictOperatorNames = { PostScriptKeywords.Version, PostScriptKeywords.Notice, PostScriptKeywords.Copyright,
                        PostScriptKeywords.FullName, PostScriptKeywords.FamilyName, PostScriptKeywords.Weight,
            PostScriptKeywords.IsFixedPitch, PostScriptKeywords.ItalicAngle, PostScriptKeywords.UnderlinePosition, PostScriptKeywords.UnderlineThickness,
            PostScriptKeywords.PaintType, PostScriptKeywords.CharstringType, PostScriptKeywords.FontMatrix, PostScriptKeywords.UniqueId, PostScriptKeywords.FontBBox, PostScriptKeywords.StrokeWidth, PostScriptKeywords.Xuid,
            PostScriptKeywords.Charset, PostScriptKeywords.EncodingKey, PostScriptKeywords.CharStrings, PostScriptKeywords.PrivateKey, PostScriptKeywords.SyntheticBase, 
            PostScriptKeywords.PostScript, PostScriptKeywords.BaseFontName, PostScriptKeywords.BaseFontBlend,
            PostScriptKeywords.MultipleMaster, PostScriptKeywords.BlendAxisTypes, PostScriptKeywords.Ros, PostScriptKeywords.CidFontVersion, PostScriptKeywords.CidFontRevision, PostScriptKeywords.CidFontType, PostScriptKeywords.CidCount,
            PostScriptKeywords.UidBase, PostScriptKeywords.FDArray, PostScriptKeywords.FDSelect, 
            PostScriptKeywords.FontName, PostScriptKeywords.Chameleon, PostScriptKeywords.BlueValues, 
            PostScriptKeywords.OtherBlues, PostScriptKeywords.FamilyBlues, PostScriptKeywords.FamilyOtherBlues, PostScriptKeywords.BlueScale, PostScriptKeywords.BlueShift, PostScriptKeywords.BlueFuzz,
            PostScriptKeywords.StdHW, PostScriptKeywords.StdVW, 
            PostScriptKeywords.StemSnapH, PostScriptKeywords.StemSnapV, PostScriptKeywords.ForceBold, PostScriptKeywords.ForceBoldThreshold,
            PostScriptKeywords.LenIV, PostScriptKeywords.LanguageGroup, PostScriptKeywords.ExpansionFactor,
            PostScriptKeywords.InitialRandomSeed, PostScriptKeywords.Subrs, PostScriptKeywords.DefaultWidthX, PostScriptKeywords.NominalWidthX };
        /// <summary>
        /// Returns the code at the first index whose name equals the argument, using ordinal,
        /// case-sensitive string equality. Passing "version" gives 0x0000, but "Version" matches
        /// nothing. An unknown or null name falls through to 0xFFFF, a value that no entry in the
        /// code table uses.
        /// </summary>
        public static ushort GetCodeFromName(string name)
        {
            // The bound 57 equals the current length of both arrays, so an entry appended beyond
            // it would never be searched.
            for (int i = 0; i < 57; i++)
            {
                if (name == DictOperatorMap.DictOperatorNames[i])
                    return (ushort)(DictOperatorMap.DictOperatorCodes[i]);
            }
            return unchecked((ushort)(-1));
        }
        /// <summary>
        /// Reverse lookup by the first matching code. Zero is a real code and yields "version". Any
        /// code not in the table, such as the 0xFFFF returned by a failed GetCodeFromName, yields
        /// the string "NonValidName".
        /// </summary>
        public static string GetNameFromCode(ushort code)
        {
            for (int i = 0; i < 57; i++)
            {
                if (code == DictOperatorMap.DictOperatorCodes[i])
                    return (DictOperatorMap.DictOperatorNames[i]);
            }
            return "NonValidName";
        }
    }
}

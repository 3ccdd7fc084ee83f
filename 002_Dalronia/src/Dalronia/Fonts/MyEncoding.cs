/*
 * Provides two Encoding implementations for sfnt fonts. CompositeEncoding resolves glyph names
 * through an optional override encoding and then the post table. It resolves Unicode through the
 * cmap's Windows Unicode (3,1), Windows symbol (3,0) and Macintosh (1,0) subtables, and asks the
 * override last. Zero stands for "not found" at every step. Its UnicodeValues builds one entry per
 * glyph by trying these sources in a fixed order and caches the result. PassthroughEncoding treats
 * codes and Unicode values as identical and uses the post table only for names.
 */
using GlyphList = Dalronia.Fonts.AdobeGlyphList;
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Fonts
{
    internal class CompositeEncoding : Encoding
    {
        PostTable postTable;
        CmapTable cmapTable;
        int glyphCount;
        /// <summary>
        /// Optional; while it is null every lookup uses only the font's own tables.
        /// </summary>
        TableEncoding overrideEncoding;
        /// <summary>
        /// Cache kept separately from the base class's one; it is filled on the first UnicodeValues
        /// read.
        /// </summary>
        List<int> unicodeValues;
        public CompositeEncoding(PostTable postTable, CmapTable cmapTable, int glyphCount)
        {
            this.cmapTable = cmapTable;
            this.postTable = postTable;
            this.glyphCount = glyphCount;
        }

        /// <summary>
        /// Set this before the first UnicodeValues read: the list is cached, so names that a later
        /// override would supply are not reflected in it.
        /// </summary>
        public void SetOverrideEncoding(TableEncoding overrideEncoding)
        {
            this.overrideEncoding = overrideEncoding;
        }
        /// <summary>
        /// A zero from the override counts as no match and falls through to the post table, so a
        /// name that maps to code 0 in the override ends with the post table's answer.
        /// </summary>
        public override int GetCodeByName(string name)
        {
            int code = 0;
            if (overrideEncoding != null)
            {
                code = overrideEncoding.GetCodeByName(name);
            }
            if (code == 0)
            {
                code = postTable.GetGlyphIndex(name);
            }
            return code;
        }
        /// <summary>
        /// A null or empty name from the override falls back to the post table's name for the same
        /// code.
        /// </summary>
        public override string GetName(int code)
        {
            string name = null;
            if (overrideEncoding != null)
            {
                name = overrideEncoding.GetName(code);
            }
            if (string.IsNullOrEmpty(name))
            {
                name = postTable.GetName(code);
            }
            return name;
        }
        /// <summary>
        /// Tries the Windows Unicode subtable first, then the symbol one, then the Macintosh one; a
        /// subtable is skipped when it is absent or returns 0. The override is asked only when all
        /// three give 0.
        /// </summary>
        public override int GetCodeByUnicode(int unicode)
        {
            int result = 0;
            CMapSubtable subtable = cmapTable.FindSubtable(3, 1);
            if (subtable != null)
            {
                result = subtable.GetGlyph(unicode);
            }
            if (result != 0)
            {
                return result;
            }
            subtable = cmapTable.FindSubtable(3, 0);
            if (subtable != null)
            {
                result = subtable.GetGlyph(unicode);
            }
            if (result != 0)
            {
                return result;
            }
            subtable = cmapTable.FindSubtable(1, 0);//mac
            if (subtable != null)
            {
                result = subtable.GetGlyph(unicode);
            }
            if (result == 0 && overrideEncoding != null)
            {
                return overrideEncoding.GetCodeByUnicode(unicode);
            }
            return result;
        }
        /// <summary>
        /// Searches the subtables in the reverse order of GetCodeByUnicode, Macintosh first, so the
        /// two methods need not be inverses when subtables disagree.
        /// </summary>
        public override int GetUnicodeByCode(int code)
        {
            int result = 0;
            CMapSubtable subtable = cmapTable.FindSubtable(1, 0);//mac
            if (subtable != null)
            {
                result = subtable.GetChar(code);
            }
            if (result != 0)
            {
                return result;
            }
            subtable = cmapTable.FindSubtable(3, 0);
            if (subtable != null)
            {
                result = subtable.GetChar(code);
            }
            if (result != 0)
            {
                return result;
            }
            subtable = cmapTable.FindSubtable(3, 1);
            if (subtable != null)
            {
                result = subtable.GetChar(code);
            }
            if (result == 0 && overrideEncoding != null)
            {
                return overrideEncoding.GetUnicodeByCode(code);
            }
            return result;
        }

        /// <summary>
        /// Returns the cmap's own subtable list; no copy is made here.
        /// </summary>
        public System.Collections.Generic.List<CMapSubtable> GetCmapTables()
        {
            return cmapTable.Subtables;
        }
        public override List<int> UnicodeValues
        {
            get
            {
                if (unicodeValues != null)
                    return unicodeValues;
                unicodeValues = new List<int>();
                int result;
                CMapSubtable unicodeSubtable = cmapTable.FindSubtable(3, 1);
                CMapSubtable symbolSubtable = cmapTable.FindSubtable(3, 0);
                CMapSubtable macSubtable = cmapTable.FindSubtable(1, 0);
                // Adds exactly glyphCount entries, one per glyph index, so each position lines up
                // with its glyph even when the value found is 0.
                for (int i = 0; i < glyphCount; i++)
                {
                    result = 0;
                    if (unicodeSubtable != null)
                        result = unicodeSubtable.GetChar(i);
                    if (result != 0)
                    {
                        unicodeValues.Add(result);
                        continue;
                    }
                    // For the symbol subtable, the plain index and three offset forms are tried in
                    // turn, stopping at the first non-zero result; for i = 0x41 the queries are
                    // 0x41, 0xF041, 0xF141 and 0xF241.
                    if (symbolSubtable != null)
                    {
                        result = symbolSubtable.GetChar(i);
                        if (result == 0)
                        {
                            result = symbolSubtable.GetChar(i + 0xF000);
                        }
                        if (result == 0)
                        {
                            result = symbolSubtable.GetChar(i + 0xF100);
                        }
                        if (result == 0)
                        {
                            result = symbolSubtable.GetChar(i + 0xF200);//ms symbol
                        }
                    }
                    if (result != 0)
                    {
                        unicodeValues.Add(result);
                        continue;
                    }
                    // Name-based fallback: GetName consults the override and then the post table,
                    // and the glyph list turns that name into a code point, with 0 meaning no
                    // match.
                    result = GlyphList.GetUnicode(this.GetName(i));
                    if (result != 0)
                    {
                        unicodeValues.Add(result);
                        continue;
                    }
                    // The Macintosh result is added even when it is 0, which ends the search for
                    // this glyph.
                    if (macSubtable != null)
                    {
                        unicodeValues.Add(macSubtable.GetChar(i));
                        continue;
                    }
                    unicodeValues.Add(0);
                }
                return unicodeValues;
            }
        }
        public override int CharacterCount
        {
            get { return glyphCount; }
        }

    }
    /// <summary>
    /// Identity mapping: GetCodeByUnicode(0x41) and GetUnicodeByCode(0x41) both return 0x41 without
    /// consulting any table.
    /// </summary>
    internal class PassthroughEncoding : Encoding
    {
        PostTable postTable;
        int glyphCount;
        public PassthroughEncoding(PostTable postTable, int glyphCount)
        {
            this.postTable = postTable;
            this.glyphCount = glyphCount;
        }
        public override string GetName(int code)
        {
            return postTable.GetName(code);
        }
        public override int GetCodeByName(string name)
        {
            return postTable.GetGlyphIndex(name);
        }
        public override int GetCodeByUnicode(int unicode)
        {
            return unicode;
        }
        public override int GetUnicodeByCode(int code)
        {
            return code;
        }
        /// <summary>
        /// Callers can test this before using GetName or GetCodeByName, which both read the post
        /// table.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return postTable == null;
            }
        }
        public override int CharacterCount
        {
            get
            {
                return glyphCount;
            }
        }
    }
}

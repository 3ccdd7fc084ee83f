/*
 * Maps character codes, glyph indices and glyph names for a font by asking its cmap subtables in a
 * fixed order and then a CustomEncoding and the post table. Each lookup moves to the next source
 * only while its result is still 0, so 0 means "not found". Code-to-glyph tries (3,4) through code
 * page 950, then (3,1), (3,0), (1,0) and the fallback. Glyph-to-code skips (3,4). Name lookups
 * prefer the fallback encoding over the post table. CharCodes is built once and cached.
 */
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Fonts
{
	internal class CombinedCmapEncoding : Encoding
	{
		PostTable postTable = null;
		CmapTable cmapTable = null;
		int codePage;
		/// <summary>
		/// This is the cache for CharCodes, and it is null until the first read.
		/// </summary>
		List<int> charCodes;
		/// <summary>
		/// This stays null until SetFallbackEncoding is called, and every method then skips it.
		/// </summary>
		CustomEncoding fallbackEncoding = null;
		
		public CombinedCmapEncoding(PostTable postTable, CmapTable cmapTable, int codePage)
		{
			this.cmapTable = cmapTable;
			this.postTable = postTable;
			this.codePage = codePage;
		}

		public void SetFallbackEncoding(CustomEncoding fallbackEncoding)
		{
			this.fallbackEncoding = fallbackEncoding;
		}

		/// <summary>
		/// The post table is consulted only when the fallback encoding is absent or returns 0.
		/// </summary>
		public override int GetGlyphIndex(string name)
		{
			int glyphIndex = 0;
			if (fallbackEncoding != null)
				glyphIndex = fallbackEncoding.GetGlyphIndex(name);
			if (glyphIndex == 0)
				glyphIndex = postTable.IndexOfName(name);
			return glyphIndex;
		}

		public override string GetName(int glyphIndex)
		{
			string name = null;
			if (fallbackEncoding != null)
				name = fallbackEncoding.GetName(glyphIndex);
			if (string.IsNullOrEmpty(name))
				name = postTable.GetName(glyphIndex);
			return name;
		}

		public override int GetGlyphIndex(int code)
		{
			int glyphIndex = 0;
			
			// The code is encoded with code page 950 and packed high byte first, so bytes 0xA4 and
			// 0x40 give 0xA440, while a single-byte result is used as is.
			CmapSubtable big5Subtable = cmapTable.GetSubtable(3, 4);
			if ( big5Subtable != null )
			{
				System.Text.Encoding big5 = System.Text.Encoding.GetEncoding(950);
				byte[] bytes = big5.GetBytes(new char[] { (char)code });
				glyphIndex = big5Subtable.GetGlyphIndex(bytes.Length > 1 ? (bytes[0] << 8) | bytes[1] : bytes[0]);
			}
			if (glyphIndex != 0)
				return glyphIndex;

			CmapSubtable unicodeSubtable = cmapTable.GetSubtable(3, 1);
			if ( unicodeSubtable != null )
				glyphIndex = unicodeSubtable.GetGlyphIndex(code);
			if (glyphIndex != 0)
				return glyphIndex;

			CmapSubtable symbolSubtable = cmapTable.GetSubtable(3, 0);
			if (symbolSubtable != null)
				glyphIndex = symbolSubtable.GetGlyphIndex(code);
			if (glyphIndex != 0)
				return glyphIndex;

			CmapSubtable macSubtable = cmapTable.GetSubtable(1, 0);
			if ( macSubtable != null )
				glyphIndex = macSubtable.GetGlyphIndex(code);
			// The fallback runs only after all four subtables returned 0.
			if ((glyphIndex == 0) && (fallbackEncoding != null))
				return fallbackEncoding.GetGlyphIndex(code);
			return glyphIndex;
		}

		/// <summary>
		/// This is the reverse of GetGlyphIndex, without the (3,4) step; the fallback is asked
		/// through GetCodeAt.
		/// </summary>
		public override int GetCharCode(int glyphIndex)
		{
			int code = 0;

			CmapSubtable unicodeSubtable = cmapTable.GetSubtable(3, 1);
			if ( unicodeSubtable != null )
				code = unicodeSubtable.GetCodeForGlyph(glyphIndex);
			if (code != 0)
				return code;

			CmapSubtable symbolSubtable = cmapTable.GetSubtable(3, 0);
			if (symbolSubtable != null)
				code = symbolSubtable.GetCodeForGlyph(glyphIndex);
			if (code != 0)
				return code;

			CmapSubtable macSubtable = cmapTable.GetSubtable(1, 0);
			if ( macSubtable != null )
				code = macSubtable.GetCodeForGlyph(glyphIndex);
			if (code != 0)
				return code;

			if (fallbackEncoding != null)
				return fallbackEncoding.GetCodeAt(glyphIndex);
			return code;
		}

		/// <summary>
		/// With a (3,0) subtable, its codes and those from (1,0) are merged into one list.
		/// Otherwise the first non-empty list from (3,1), (1,0) or the fallback wins. If every list
		/// is empty, the base class answers.
		/// </summary>
		public override List<int> GetCharCodes(int glyphIndex)
		{
			if (HasSymbolTable())
			{
				List<int> codes = cmapTable.GetSubtable(3, 0).GetCodesForGlyph(glyphIndex);
                CmapSubtable macSubtable = cmapTable.GetSubtable(1, 0);
				if (macSubtable != null)
					codes.AddRange(macSubtable.GetCodesForGlyph(glyphIndex));
				if (codes.Count > 0)
					return codes;
			}
			else
			{
				List<int> codes = null;

                CmapSubtable unicodeSubtable = cmapTable.GetSubtable(3, 1);
    			if (unicodeSubtable != null)
				{
					codes = unicodeSubtable.GetCodesForGlyph(glyphIndex);
					if (codes.Count > 0)
						return codes;
				}

    			CmapSubtable macSubtable = cmapTable.GetSubtable(1, 0);
    			if (macSubtable != null)
				{
					codes = macSubtable.GetCodesForGlyph(glyphIndex);
					if (codes.Count > 0)
						return codes;
				}

				if (fallbackEncoding != null)
				{
					codes = fallbackEncoding.GetCharCodes(glyphIndex);
					if (codes.Count > 0)
						return codes;
				}
			}
			return base.GetCharCodes(glyphIndex);
		}

		/// <summary>
		/// This result picks which branch GetCharCodes takes.
		/// </summary>
		public override bool HasSymbolTable()
		{
			return cmapTable.GetSubtable(3, 0) != null;
		}

		public List<CmapSubtable> GetSubtables()
		{
			return cmapTable.Subtables;
		}

		/// <summary>
		/// Each pass of the loop adds exactly one entry, so the list has codePage entries, one for
		/// each code from 0 up, with 0 where no source gave a value.
		/// </summary>
		public override List<int> CharCodes
		{
			get
			{
				if (charCodes != null)
					return charCodes;
				charCodes = new List<int>();
				
				CmapSubtable unicodeSubtable = cmapTable.GetSubtable(3, 1);
				CmapSubtable symbolSubtable = cmapTable.GetSubtable(3, 0);
				CmapSubtable macSubtable = cmapTable.GetSubtable(1, 0);
				
				for (int code = 0; code < codePage; code++)
				{
					int glyphIndex = 0;
					if (unicodeSubtable != null)
						glyphIndex = unicodeSubtable.GetCodeForGlyph(code);
					if (glyphIndex != 0)
					{
						charCodes.Add(glyphIndex);
						continue;
					}

					if (symbolSubtable != null)
					{
						glyphIndex = symbolSubtable.GetCodeForGlyph(code);
						if (glyphIndex == 0)
							glyphIndex = symbolSubtable.GetCodeForGlyph(code + (15 << 12));		// 0xf000
						if (glyphIndex == 0)
							glyphIndex = symbolSubtable.GetCodeForGlyph(code + (15 << 12) + (1 << 8)); // 0xf100
						if (glyphIndex == 0)
							glyphIndex = symbolSubtable.GetCodeForGlyph(code + (15 << 12) + (2 << 8));	// 0xf200
					}
					if (glyphIndex != 0)
					{
						charCodes.Add(glyphIndex);
						continue;
					}

					// The third source feeds the name that GetName returns for this code into
					// n45A6.n45A7.
					glyphIndex = n45A6.n45A7(GetName(code));
					if (glyphIndex != 0)
					{
						charCodes.Add(glyphIndex);
						continue;
					}
					
					// The Mac result is added even when it is 0, which keeps one entry per code.
					if (macSubtable != null)
						charCodes.Add(macSubtable.GetCodeForGlyph(code));
					else
						charCodes.Add(0);
				}
				return charCodes;
			}
		}

		public override int CodePage
		{
			get { return codePage; }
		}
	}
}

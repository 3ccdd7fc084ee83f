namespace Dalronia.Fonts
{
	/// <summary>
	/// A font whose glyph outlines are read from a compact font table (EmbeddedFont, StreamFont).
	/// </summary>
	internal interface IGlyphTable
	{
		CffFontReader Glyphs { get; }
	}

	/// <summary>
	/// A PostScript font whose glyphs are kept in its font dictionary (Type42Font, Type1Font3).
	/// </summary>
	internal interface IGlyphSource
	{
		PsDictionary Source { get; }
	}
}

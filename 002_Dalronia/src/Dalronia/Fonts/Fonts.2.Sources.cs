/*
 * Declares how font code reaches a face's sfnt file, its CFF charstrings and subroutines, its CFF
 * font data or its Type 1 CharStrings dictionary, plus a predicate delegate over fonts;
 * CffOperandReader here is just CharStringDecoder under another name.
 */
using CffOperandReader = Dalronia.Fonts.CharStringDecoder;
using System;

namespace Dalronia.Fonts
{
	internal interface IFontHolder
	{
		SfntFile Kind { get; }
	}

	internal interface IGlyphMetrics
	{
		CffOperandReader GetLocalSubr(int index, int fontIndex, CffOperandReader reader);

		CffOperandReader GetLocalSubr(int index);

		CffOperandReader GetGlobalSubr(int index, CffOperandReader reader);

		CffOperandReader GetGlobalSubr(int index);

		double Ascent { get; }

		double Descent { get; }

		CffOperandReader GetCharStringByCode(int code);
	}

	internal interface ICffGlyphSource : IGlyphMetrics
	{
		CffFont2 FontData { get; }
	}

	internal interface IType1Source
	{
		PsDictionary CharStrings { get; }
	}
}

namespace Dalronia.Fonts.Cache
{
	public delegate bool FontFilter(Font font);
}

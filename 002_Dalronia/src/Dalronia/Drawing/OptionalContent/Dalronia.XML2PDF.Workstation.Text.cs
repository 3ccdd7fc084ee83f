/*
 * Enumerations for text runs, mostly read bit by bit. TextOptions and TextFlags give several names
 * to one bit, so testing a name also matches its aliases, and LineBreakMask, BreakMask and
 * TypeMask pick out multi-bit fields. CharacterCode fixes numbers by name, and the byte enums
 * number members in order.
 */
namespace Dalronia.Text
{
	[System.Flags]
	internal enum TextOptions
	{
		None = 0,

		Kerning = 1,

		Ligatures = 2,

		/// <summary>Use small caps.</summary>
		SmallCaps = 4,

		Hyphenation = 8,

		Justification = 16,

		Spacing = 32,

		/// <summary>
		/// SoftHyphens is declared further down, but enum members may refer forward, so Layout
		/// still includes its 64 bit.
		/// </summary>
		Layout = TextOptions.Hyphenation | TextOptions.Justification | TextOptions.Spacing | TextOptions.SoftHyphens,

		Bidi = 128,

		SoftHyphens = 64,

		Shaping = 512,

		Superscript = 1 << 10,

		Subscript = 1 << 11,

		Underline = 1 << 12,

		Strikeout = 1 << 13,

		// The per-character run flags of the older text layout (TextLine.TextRun.Flags). The four line-break
		// states are single values under LineBreakMask (= Layout = 120).
		MandatoryBreak = 8,
		/// <summary>
		/// MandatoryBreak is the Hyphenation bit, 8, so a run flagged MandatoryBreak also tests
		/// true for Hyphenation; the two meanings share one bit.
		/// </summary>
		IndirectBreak = MandatoryBreak,
		BreakOpportunity = 16,
		DirectBreak = BreakOpportunity,
		BreakAllowed = BreakOpportunity,
		NoBreak = 32,
		BreakProhibited = NoBreak,
		HyphenBreak = 64,
		SoftHyphen = HyphenBreak,
		FixedBreak = HyphenBreak,
		LineBreakMask = Layout,
		Break = 256,
		Hidden = 1 << 14,
		WordStart = 1 << 15,
		WordBoundary = 1 << 16,
		TrailingBreak = 1 << 17,
		SymbolEncoding = 1 << 18,
		Space = 1 << 19,
		Preset = 1 << 20,
		Generated = 1 << 21,
		Collapsed = 1 << 22,
		ShowHyphen = 1 << 23,
		LineStart = 1 << 24,
		Hyphenate = HyphenBreak,
		// The character type of a run as the text span's length rules switch on it (LayoutBox.CellStyle; twin
		// TextFlags.Choice/TypeMask): a choice point (nothing sets it yet) and the type mask (Space or choice).
		Choice = 1 << 26,
		/// <summary>
		/// Space is 1 &lt;&lt; 19 and Choice is 1 &lt;&lt; 26, so TypeMask is 67633152, and flags
		/// &amp; TypeMask leaves 0, Space, Choice or both.
		/// </summary>
		TypeMask = Space | Choice,
	}

	internal enum CharacterCode
	{
		/// <summary>
		/// Each name repeats its explicit value, so the unsorted declaration order has no effect on
		/// the numbers; the values run from 20 to 999 without repeats.
		/// </summary>
		Code160 = 160,

		Code124 = 124,

		Code230 = 230,

		Code134 = 134,

		Code360 = 360,

		Code365 = 365,

		Code325 = 325,

		Code550 = 550,

		Code285 = 285,

		Code300 = 300,

		Code570 = 570,

		Code367 = 367,

		Code372 = 372,

		Code349 = 349,

		Code440 = 440,

		Code201 = 201,

		Code358 = 358,

		Code445 = 445,

		Code291 = 291,

		Code204 = 204,

		Code403 = 403,

		Code220 = 220,

		Code221 = 221,

		Code315 = 315,

		Code250 = 250,

		Code70 = 70,

		Code60 = 60,

		Code50 = 50,

		Code430 = 430,

		Code241 = 241,

		Code240 = 240,

		Code225 = 225,

		Code206 = 206,

		Code200 = 200,

		Code320 = 320,

		Code310 = 310,

		Code286 = 286,

		Code500 = 500,

		Code371 = 371,

		Code501 = 501,

		Code502 = 502,

		Code125 = 125,

		Code410 = 410,

		Code450 = 450,

		Code412 = 412,

		Code176 = 176,

		Code610 = 610,

		Code210 = 210,

		Code361 = 361,

		Code413 = 413,

		Code357 = 357,

		Code411 = 411,

		Code305 = 305,

		Code355 = 355,

		Code345 = 345,

		Code287 = 287,

		Code317 = 317,

		Code351 = 351,

		Code356 = 356,

		Code217 = 217,

		Code216 = 216,

		Code215 = 215,

		Code335 = 335,

		Code336 = 336,

		Code400 = 400,

		Code401 = 401,

		Code202 = 202,

		Code116 = 116,

		Code140 = 140,

		Code139 = 139,

		Code90 = 90,

		Code100 = 100,

		Code347 = 347,

		Code145 = 145,

		Code218 = 218,

		Code337 = 337,

		Code350 = 350,

		Code165 = 165,

		Code212 = 212,

		Code261 = 261,

		Code175 = 175,

		Code327 = 327,

		Code260 = 260,

		Code227 = 227,

		Code331 = 331,

		Code131 = 131,

		Code132 = 132,

		Code133 = 133,

		Code115 = 115,

		Code282 = 282,

		Code130 = 130,

		Code908 = 908,

		Code363 = 363,

		Code620 = 620,

		Code211 = 211,

		Code123 = 123,

		Code292 = 292,

		Code344 = 344,

		Code95 = 95,

		Code281 = 281,

		Code348 = 348,

		Code362 = 362,

		Code316 = 316,

		Code135 = 135,

		Code138 = 138,

		Code137 = 137,

		Code136 = 136,

		Code373 = 373,

		Code353 = 353,

		Code354 = 354,

		Code346 = 346,

		Code359 = 359,

		Code340 = 340,

		Code290 = 290,

		Code120 = 120,

		Code370 = 370,

		Code170 = 170,

		Code352 = 352,

		Code330 = 330,

		Code40 = 40,

		Code470 = 470,

		Code280 = 280,

		Code30 = 30,

		Code20 = 20,

		Code460 = 460,

		Code995 = 995,

		Code996 = 996,

		Code997 = 997,

		Code998 = 998,

		Code999 = 999,
	}

	[System.Flags]
	public enum TextFlags
	{
		Plain = 1,

		Fill = 2,

		Stroke = 4,

		Clip = 8,

		Outline = 16,

		/// <summary>
		/// Rendered is 2 + 4 + 8 + 16 = 30, which leaves out Plain (1).
		/// </summary>
		Rendered = TextFlags.Stroke | TextFlags.Clip | TextFlags.Fill | TextFlags.Outline,

		// The run flags of TextBuffer.TextElement (bits 27..31 hold the bidi level, see TextElement.Level).
		None = 0,
		/// <summary>
		/// Condensed, WordStart, Skipped, ForcedBreak and BreakAllowed take the numbers of Plain
		/// through Outline, so either name reads the same bit.
		/// </summary>
		Condensed = 1,
		WordStart = 2,
		Skipped = 4,
		ForcedBreak = 8,
		BreakAllowed = 16,
		NoBreak = 32,
		SoftHyphen = 64,
		BreakMask = ForcedBreak | BreakAllowed | NoBreak | SoftHyphen,
		BreakAfter = BreakAllowed,
		NoBreakAfter = NoBreak,
		SpaceBreak = BreakAllowed | 128,
		BreakFixed = 256,
		Replaced = 512,
		Hidden = 1024,
		HyphenShown = 2048,
		/// <summary>
		/// Bits 12 to 14 form a type field, not separate flags. EmDash 0x3000 is Space | EnDash, so
		/// code must compare flags &amp; TypeMask with EmDash; HasFlag(Space) is also true for an
		/// em dash.
		/// </summary>
		Space = 0x1000,
		EnDash = 0x2000,
		EmDash = 0x3000,
		Choice = 0x4000,
		TypeMask = 0x7000,

		// The text-decoration bits of TextStyle.Flags (TextStyle.StyleBuilder.ApplyFlags): underline,
		// line-through, overline, blink.
		Option1 = 1 << 15,
		Option2 = 1 << 16,
		Option3 = 1 << 17,
		Option4 = 1 << 18,
		// The decoration bits under the names the box layout reads them by (AttributeNode.CreateRenderer): underline, line-through, overline.
		BorderTop = Option1,
		BorderRight = Option2,
		BorderBottom = Option3,
		/// <summary>
		/// Border combines bits 15 to 17, giving 229376; Option4 (bit 18) is not part of it.
		/// </summary>
		Border = Option1 | Option2 | Option3,
		// The hyphenate property of TextStyle.Flags (XslFoFormatter.ApplyHyphenation sets, clears or inherits it).
		Hyphenation = 1 << 19,
	}

	internal enum TextAlignment2 : byte
	{
		None,

		Start2,

		Justify,

		Center2,

		End2,

		Distribute,

		Auto2,
		Remove = Auto2,
		/// <summary>
		/// An implicit member after an alias continues from that alias's value: Remove is 6, so
		/// Default2 and Both are 7.
		/// </summary>
		Default2,
		Both = Default2,
	}

	internal enum TextDirection : byte
	{
		Start,

		Justify,

		LineBreak,

		Auto,

		Remove = Auto,
		/// <summary>
		/// Reverse follows Remove = 3, so it is 4. Normal is 5 and Vertical is 6, and each value is
		/// shared by the aliases after it.
		/// </summary>
		Reverse,
		Reversed = Reverse,
		Break = Reverse,
		Normal,
		Natural = Normal,
		Space = Normal,
		Vertical,
		ZeroWidthSpace = Vertical,
	}

	internal enum TextDecoration : byte
	{
		None = 0,

		Underline,

		Overline,

		Strikeout,

		/// <summary>
		/// Values 0 to 6 are single codes, not bits, so a value holds only one of them; Underline |
		/// Overline = 3 reads as Strikeout.
		/// </summary>
		Uppercase,
		Lowercase,
		Capitalize,
	}
}

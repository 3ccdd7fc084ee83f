namespace Dalronia.Fonts
{
	/// <summary>
	/// The tables of an sfnt (TrueType/OpenType) font file, one value per table tag (SfntFile maps
	/// the four-character tags to them and back; an unknown tag reads as 0, which names no table).
	/// The capitalised names are the same tables under the names the font classes use.
	/// </summary>
	internal enum GlyphOperator
	{
		/// <summary>"acnt"</summary>
		acnt = 1,
		/// <summary>"avar"</summary>
		avar = 2,
		/// <summary>"BASE"</summary>
		BASE = 3,
		/// <summary>"bdat"</summary>
		bdat = 4,
		/// <summary>"bhed"</summary>
		bhed = 5,
		/// <summary>"bloc"</summary>
		bloc = 6,
		/// <summary>"bsln"</summary>
		bsln = 7,
		/// <summary>"CFF "</summary>
		NameTable2 = 8,
		/// <summary>"cmap"</summary>
		cmap = 9,
		/// <summary>"cvar"</summary>
		cvar = 10,
		/// <summary>"cvt "</summary>
		cvt = 11,
		/// <summary>"DSIG"</summary>
		DSIG = 12,
		/// <summary>"EBDT"</summary>
		EBDT = 13,
		/// <summary>"EBLC"</summary>
		EBLC = 14,
		/// <summary>"EBSC"</summary>
		EBSC = 15,
		/// <summary>"fdsc"</summary>
		fdsc = 16,
		/// <summary>"feat"</summary>
		feat = 17,
		/// <summary>"fmtx"</summary>
		fmtx = 18,
		/// <summary>"fpgm"</summary>
		fpgm = 19,
		/// <summary>"fvar"</summary>
		fvar = 20,
		/// <summary>"gasp"</summary>
		gasp = 21,
		/// <summary>"GDEF"</summary>
		GDEF = 22,
		/// <summary>"glyf"</summary>
		glyf = 23,
		/// <summary>"GPOS"</summary>
		GPOS = 24,
		/// <summary>"GSUB"</summary>
		GSUB = 25,
		/// <summary>"gvar"</summary>
		gvar = 26,
		/// <summary>"hdmx"</summary>
		hdmx = 27,
		/// <summary>"head"</summary>
		head = 28,
		/// <summary>"hhea"</summary>
		hhea = 29,
		/// <summary>"hmtx"</summary>
		hmtx = 30,
		/// <summary>"hsty"</summary>
		hsty = 31,
		/// <summary>"JSTF"</summary>
		JSTF = 32,
		/// <summary>"just"</summary>
		just = 33,
		/// <summary>"kern"</summary>
		kern = 34,
		/// <summary>"lcar"</summary>
		lcar = 35,
		/// <summary>"loca"</summary>
		loca = 36,
		/// <summary>"LTSH"</summary>
		LTSH = 37,
		/// <summary>"maxp"</summary>
		maxp = 38,
		/// <summary>"MMFX"</summary>
		MMFX = 39,
		/// <summary>"MMSD"</summary>
		MMSD = 40,
		/// <summary>"mort"</summary>
		mort = 41,
		/// <summary>"name"</summary>
		name = 42,
		/// <summary>"opbd"</summary>
		opbd = 43,
		/// <summary>"OS/2"</summary>
		OS_2 = 44,
		/// <summary>"PCLT"</summary>
		PCLT = 45,
		/// <summary>"post"</summary>
		post = 46,
		/// <summary>"prep"</summary>
		prep = 47,
		/// <summary>"prop"</summary>
		prop = 48,
		/// <summary>"trak"</summary>
		trak = 49,
		/// <summary>"VDMX"</summary>
		VDMX = 50,
		/// <summary>"vhea"</summary>
		vhea = 51,
		/// <summary>"vmtx"</summary>
		vmtx = 52,
		/// <summary>"HVAR"</summary>
		HVAR = 53,
		/// <summary>"SVG "</summary>
		SVG = 54,
		Cmap = cmap,
		Cvt = cvt,
		Fpgm = fpgm,
		Glyf = glyf,
		Head = head,
		Hhea = hhea,
		Hmtx = hmtx,
		Loca = loca,
		Maxp = maxp,
		Name = name,
		Os2 = OS_2,
		Post = post,
		Prep = prep,
		Cff = NameTable2
	}
}

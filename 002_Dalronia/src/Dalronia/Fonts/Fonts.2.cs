/*
 * Declares the shared vocabulary of the font code. It holds style, format, table, glyph and metric
 * enumerations, a block of metric fields, and the writer, stamp, descriptor and dictionary-value
 * interfaces. An attribute tags font-table members with a version or a CFF part. Some enums name
 * combinations of single bits, and others give one value a second name, so both names compare
 * equal. A second namespace holds the cache profile choice.
 */
using System;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Bit set: BoldItalic (3) is Italic | Bold, and BackSlanted (5) is Italic | Oblique, so a
	/// HasFlag(Italic) test is true for both.
	/// </summary>
	[Flags]
	public enum FontStyle
	{
		Normal = 0,
		Italic = 1,
		Bold = 2,
		BoldItalic = 3,
		Oblique = 4,
		BackSlanted = 5,

		/// <summary>
		/// Both aliases hold 5, the value of BackSlanted, so all three names compare equal and
		/// Enum.ToString may print any of them.
		/// </summary>
		BackslantOblique = BackSlanted,
		Backslant = BackSlanted
	}

	internal enum FontSmoothing
	{
		Normal = 0,
		Antialiased = 1,
		/// <summary>font-variant: small-caps (the text layout sets lowercase letters as smaller capitals).</summary>
		SmallCaps = 2
	}

	internal enum FontFamilyKind
	{
		Normal = 0,
		Symbolic = 1,
		Fixed = 2,
		// The vertical-align of the older text style: the text layout scales sub/superscript text by it.
		Subscript = 3,
		Superscript = 4
	}

	internal struct FontMetricsBlock
	{
		public int Ascent;
		public int Descent;
		public int LineGap;
		public int CapHeight;
		public int XHeight;
		public int AverageWidth;
		public int MaxWidth;
		public int StemV;
		public int StemH;
		public int ItalicAngle;
	}

	/// <summary>
	/// The numbers don't follow declaration order (Svg is 47, between Cvt 9 and Fpgm 10). Only the
	/// numbers count when stored or compared, and an unset field reads as Unknown (0).
	/// </summary>
	internal enum TableTag
	{
		Cmap = 1,
		Head = 2,
		Hhea = 3,
		Hmtx = 4,
		Maxp = 5,
		Name = 6,
		OS2 = 7,
		Post = 8,
		Cvt = 9,
		Svg = 47,
		Colr = 48,
		Fpgm = 10,
		Glyf = 11,
		Loca = 12,
		Prep = 13,
		Gasp = 14,
		Cff = 15,
		Vorg = 16,
		Ebdt = 17,
		Eblc = 18,
		Ebsc = 19,
		Base = 20,
		Gdef = 21,
		Gpos = 22,
		Gsub = 23,
		Jstf = 24,
		Dsig = 25,
		Hdmx = 26,
		Kern = 27,
		Cpal = 50,
		Ltsh = 28,
		Pclt = 29,
		Vdmx = 30,
		Vhea = 31,
		Vmtx = 32,
		Sbix = 51,
		Math = 33,
		Bdat = 34,
		Bloc = 35,
		Bsln = 36,
		Cbdt = 52,
		Cvar = 37,
		Fvar = 38,
		Gvar = 39,
		Avar = 40,
		Hvar = 41,
		Mvar = 42,
		Stat = 43,
		Vvar = 44,
		Feat = 45,
		Morx = 46,
		Cblc = 49,
		Unknown = 0
	}

	internal interface IFontWriter
	{
		void Save(System.IO.Stream stream, IFontStamp stamp);

		double Version { get; }
	}

	internal enum FontFormat
	{
		Unknown = 0,
		Type1 = 1,
		Cff = 2,
		Type3 = 3,
		TrueType = 4,
		MMType1 = 5,
		CIDFontType0 = 6,
		Type1C = 7,
		CIDFontType2 = 8,
		TrueTypeCollection = 9,
		Type0 = 10,
		OpenType = 11,
		Type42 = 12,
		Bitmap = 13,
		CidType0C = 14,
		CffDescriptor = 15,
		Woff = 16,
		Woff2 = 17,
		Dfont = 18,
		Pfm = 19,
		Slanted = 20,
		OpenTypeCff = 21
	}

	internal enum GlyphFormat
	{
		None = 0,
		Bitmap = 1,
		Outline = 2,
		Composite = 3,
		Cff = 4,
		Cff2 = 5,
		Svg = 6,
		Sbix = 7,
		Cbdt = 8,
		Ebdt = 9,
		Type1 = 10,
		Type3 = 11,
		TrueType = 12,
		Empty = 13
	}

	internal enum GenericFamily
	{
		None = 0,
		Serif = 1,
		SansSerif = 2,
		Monospace = 3,
		Cursive = 4,
		Fantasy = 5
	}

	public interface IFontStamp
	{
		string GetLabel();

		DateTime Created { get; }
	}

	/// <summary>
	/// Integer shares 1 with Type1, and Fixed shares 2 with Type2, so each pair is the same value
	/// under two names.
	/// </summary>
	internal enum CharStringType
	{
		Type1 = 1,
		Type2 = 2,
		Integer = Type1,
		Fixed = Type2
	}

	internal enum PathSegmentType
	{
		Empty = 0,
		Point = 1,
		Line = 2,
		Arc = 3,
		Bezier = 4,
		Quadratic = 5,
		Close = 6
	}

	internal enum FontKeyKind
	{
		Family = 0,
		Encoding = 1,
		Style = 2,
		Kerning = 3,
		Charset = 4
	}

	/// <summary>
	/// LineClose (10) and CurveClose (12) are Line or Curve plus Close (8), and Complete (20) is
	/// Curve plus 16. The type has no [Flags], so ToString prints any other sum as a bare number.
	/// </summary>
	internal enum GlyphVisitor
	{
		Move = 1,
		Line = 2,
		Curve = 4,
		Close = 8,
		LineClose = 10,
		CurveClose = 12,
		Complete = 20
	}

	internal enum MetricKind
	{
		Ascent = 0,
		Descent = 1,
		LineGap = 2,
		CapHeight = 3,
		XHeight = 4,
		Height = 5,
		AverageWidth = 6,
		MaxWidth = 7,
		Width2 = 8,
		ItalicAngle = 9
	}

	internal interface DictValue
	{
		PsObjectType Type { get; }

		DictValue Clone();
	}

	/// <summary>
	/// The values are ordinal positions from 0, not the format numbers in the names: Format4 is 2
	/// and Format12 is 6.
	/// </summary>
	internal enum CmapFormat
	{
		Format0 = 0,
		Format2 = 1,
		Format4 = 2,
		Format6 = 3,
		Format8 = 4,
		Format10 = 5,
		Format12 = 6,
		Format13 = 7
	}

	/// <summary>
	/// Null is 0, so a default-initialized field reads as Null.
	/// </summary>
	internal enum PsObjectType
	{
		Null = 0,
		Number = 1,
		Integer = 2,
		Boolean = 3,
		Name = 4,
		String = 5,
		Dictionary = 6,
		Array = 7,
		Stream = 8,
		Comment = 9,
		EOF = 10
	}

	/// <summary>
	/// Extends DictValue, so every number object also reports a Type and can Clone itself.
	/// </summary>
	internal interface NumberObject : DictValue
	{
		double AsDouble { get; }

		int AsInt { get; }

		long AsLong { get; }
	}

	internal interface IFontDescriptor
	{
		int Weight { get; }

		FontStyle Style { get; }

		double Size { get; }

		string FontName { get; }
	}

	internal enum CffMemberKind
	{
		Header = 0,
		Names = 1,
		TopDict = 2,
		Strings = 3,
		GlobalSubrs = 4,
		Encoding = 5,
		Charset = 6,
		CharStrings = 7,
		PrivateDict = 8,
		LocalSubrs = 9,
		FdArray = 10,
		FdSelect = 11,
		None = 12
	}

	/// <summary>
	/// Marks a member of a font table: the table version the member first stands in (1.0 when no
	/// version is given), or the CFF part it is read from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	internal sealed class CffMemberAttribute : Attribute
	{
		private readonly double version;
		/// <summary>
		/// Stays None unless the kind constructor runs. The field initializer runs before any
		/// constructor body, so the version chain doesn't reset it.
		/// </summary>
		private readonly CffMemberKind kind = CffMemberKind.None;

		/// <summary>
		/// Chains to the version constructor with 1.0, leaving Kind at None.
		/// </summary>
		public CffMemberAttribute()
			: this(1.0)
		{
		}

		public CffMemberAttribute(double version)
		{
			this.version = version;
		}

		/// <summary>
		/// Chains to set version 1.0, then records the kind. Through these constructors a member
		/// gets either a non-default version or a kind, never both. AttributeUsage allows one
		/// instance per member.
		/// </summary>
		public CffMemberAttribute(CffMemberKind kind)
			: this(1.0)
		{
			this.kind = kind;
		}

		public double Version
		{
			get { return version; }
		}

		public CffMemberKind Kind
		{
			get { return kind; }
		}
	}

	/// <summary>
	/// Combined members are unions of single bits: FillClip 6 = Fill | Clip, StrokeFillClip 7 adds
	/// Stroke, HiddenEmboss 24 = Hidden | Emboss, and HiddenStrokeFill 11 = Hidden | Stroke | Fill.
	/// </summary>
	[Flags]
	internal enum RenderFlags
	{
		None = 0,
		Stroke = 1,
		Fill = 2,
		Clip = 4,
		FillClip = 6,
		StrokeFillClip = 7,
		Hidden = 8,
		Emboss = 16,
		HiddenEmboss = 24,
		Engrave = 32,
		HiddenStrokeFill = 11
	}

	internal enum ColorSpaceKind
	{
		None = 0,
		DeviceRGB = 1,
		DeviceCMYK = 2,
		DeviceGray = 3,
		CalRGB = 4,
		CalGray = 5,
		Lab = 6,
		ICCBased = 7,
		Separation = 8,
		DeviceN = 9,
		Indexed = 10,
		Pattern = 11
	}
}

namespace Dalronia.Fonts.Cache
{
	/// <summary>
	/// Default is 0, the value an unset profile takes.
	/// </summary>
	internal enum FontProfile
	{
		Default = 0,
		Alternative = 1
	}

}

/*
 * Parses a color attribute from a fixed table of 140 named tokens, and separately turns two color
 * codes into sRGB color values. The public constants and the token table are written out
 * independently, so a code added or renumbered in one must be changed in the other as well. Parse
 * hands the table to the inherited ReadValues and reports an invalid value when that returns
 * false. FromIndex takes a code, not a token, and builds a ColorValue only for black and white.
 */
using System;
using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using XmlValueAttribute = Dalronia.Xml.IAttribute;
public class ColorAttribute : EnumAttributeBase {
  /// <summary>
  /// Codes run from 0 to 139 in the alphabetical order of the table's tokens rather than of these
  /// names. That is why DeepPink = 21 comes before DarkBlue = 24: their tokens are "deepPink" and
  /// "dkBlue", and "de" sorts before "dk".
  /// </summary>
  public const Int32 AliceBlue = 0;
  public const Int32 AntiqueWhite = 1;
  public const Int32 Aqua = 2;
  public const Int32 Aquamarine = 3;
  public const Int32 Azure = 4;
  public const Int32 Beige = 5;
  public const Int32 Bisque = 6;
  public const Int32 Black = 7;
  public const Int32 BlanchedAlmond = 8;
  public const Int32 Blue = 9;
  public const Int32 BlueViolet = 10;
  public const Int32 Brown = 11;
  public const Int32 BurlyWood = 12;
  public const Int32 CadetBlue = 13;
  public const Int32 Chartreuse = 14;
  public const Int32 Chocolate = 15;
  public const Int32 Coral = 16;
  public const Int32 CornflowerBlue = 17;
  public const Int32 Cornsilk = 18;
  public const Int32 Crimson = 19;
  public const Int32 Cyan = 20;
  public const Int32 DeepPink = 21;
  public const Int32 DeepSkyBlue = 22;
  public const Int32 DimGray = 23;
  /// <summary>
  /// DarkBlue through DarkViolet, codes 24 to 40, pair with tokens that start with "dk", so
  /// searching the table for "dark" finds none of them.
  /// </summary>
  public const Int32 DarkBlue = 24;
  public const Int32 DarkCyan = 25;
  public const Int32 DarkGoldenrod = 26;
  public const Int32 DarkGray = 27;
  public const Int32 DarkGreen = 28;
  public const Int32 DarkKhaki = 29;
  public const Int32 DarkMagenta = 30;
  public const Int32 DarkOliveGreen = 31;
  public const Int32 DarkOrange = 32;
  public const Int32 DarkOrchid = 33;
  public const Int32 DarkRed = 34;
  public const Int32 DarkSalmon = 35;
  public const Int32 DarkSeaGreen = 36;
  public const Int32 DarkSlateBlue = 37;
  public const Int32 DarkSlateGray = 38;
  public const Int32 DarkTurquoise = 39;
  public const Int32 DarkViolet = 40;
  public const Int32 DodgerBlue = 41;
  public const Int32 Firebrick = 42;
  public const Int32 FloralWhite = 43;
  public const Int32 ForestGreen = 44;
  public const Int32 Fuchsia = 45;
  public const Int32 Gainsboro = 46;
  public const Int32 GhostWhite = 47;
  public const Int32 Gold = 48;
  public const Int32 Goldenrod = 49;
  public const Int32 Gray = 50;
  public const Int32 Green = 51;
  public const Int32 GreenYellow = 52;
  public const Int32 Honeydew = 53;
  public const Int32 HotPink = 54;
  public const Int32 IndianRed = 55;
  public const Int32 Indigo = 56;
  public const Int32 Ivory = 57;
  public const Int32 Khaki = 58;
  public const Int32 Lavender = 59;
  public const Int32 LavenderBlush = 60;
  public const Int32 LawnGreen = 61;
  public const Int32 LemonChiffon = 62;
  public const Int32 Lime = 63;
  public const Int32 LimeGreen = 64;
  public const Int32 Linen = 65;
  /// <summary>
  /// The Light names, codes 66 to 78, pair with "lt" tokens, which is why they sort after Linen =
  /// 65 ("linen") instead of before Lime = 63 as the names alone would.
  /// </summary>
  public const Int32 LightBlue = 66;
  public const Int32 LightCoral = 67;
  public const Int32 LightCyan = 68;
  public const Int32 LightGoldenrodYellow = 69;
  public const Int32 LightGray = 70;
  public const Int32 LightGreen = 71;
  public const Int32 LightPink = 72;
  public const Int32 LightSalmon = 73;
  public const Int32 LightSeaGreen = 74;
  public const Int32 LightSkyBlue = 75;
  public const Int32 LightSlateGray = 76;
  public const Int32 LightSteelBlue = 77;
  public const Int32 LightYellow = 78;
  public const Int32 Magenta = 79;
  public const Int32 Maroon = 80;
  /// <summary>
  /// Codes 81 to 89 pair with tokens that begin with "med", e.g. MediumBlue = 82 with "medBlue".
  /// </summary>
  public const Int32 MediumAquamarine = 81;
  public const Int32 MediumBlue = 82;
  public const Int32 MediumOrchid = 83;
  public const Int32 MediumPurple = 84;
  public const Int32 MediumSeaGreen = 85;
  public const Int32 MediumSlateBlue = 86;
  public const Int32 MediumSpringGreen = 87;
  public const Int32 MediumTurquoise = 88;
  public const Int32 MediumVioletRed = 89;
  public const Int32 MidnightBlue = 90;
  public const Int32 MintCream = 91;
  public const Int32 MistyRose = 92;
  public const Int32 Moccasin = 93;
  public const Int32 NavajoWhite = 94;
  public const Int32 Navy = 95;
  public const Int32 OldLace = 96;
  public const Int32 Olive = 97;
  public const Int32 OliveDrab = 98;
  public const Int32 Orange = 99;
  public const Int32 OrangeRed = 100;
  public const Int32 Orchid = 101;
  public const Int32 PaleGoldenrod = 102;
  public const Int32 PaleGreen = 103;
  public const Int32 PaleTurquoise = 104;
  public const Int32 PaleVioletRed = 105;
  public const Int32 PapayaWhip = 106;
  public const Int32 PeachPuff = 107;
  public const Int32 Peru = 108;
  public const Int32 Pink = 109;
  public const Int32 Plum = 110;
  public const Int32 PowderBlue = 111;
  public const Int32 Purple = 112;
  public const Int32 Red = 113;
  public const Int32 RosyBrown = 114;
  public const Int32 RoyalBlue = 115;
  public const Int32 SaddleBrown = 116;
  public const Int32 Salmon = 117;
  public const Int32 SandyBrown = 118;
  public const Int32 SeaGreen = 119;
  public const Int32 SeaShell = 120;
  public const Int32 Sienna = 121;
  public const Int32 Silver = 122;
  public const Int32 SkyBlue = 123;
  public const Int32 SlateBlue = 124;
  public const Int32 SlateGray = 125;
  public const Int32 Snow = 126;
  public const Int32 SpringGreen = 127;
  public const Int32 SteelBlue = 128;
  public const Int32 Tan = 129;
  public const Int32 Teal = 130;
  public const Int32 Thistle = 131;
  public const Int32 Tomato = 132;
  public const Int32 Turquoise = 133;
  public const Int32 Violet = 134;
  public const Int32 Wheat = 135;
  public const Int32 White = 136;
  public const Int32 WhiteSmoke = 137;
  public const Int32 Yellow = 138;
  /// <summary>
  /// YellowGreen = 139 is the last code, so the table's highest number is 139 and it holds 140
  /// pairs.
  /// </summary>
  public const Int32 YellowGreen = 139;

  /// <summary>
  /// Built per instance from a flat array read as alternating code and token, e.g. the pair 24,
  /// "dkBlue" ties DarkBlue to its token. Tokens are written in lower camel case, as in "aliceBlue"
  /// for AliceBlue = 0.
  /// </summary>
  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "aliceBlue",
    1, "antiqueWhite",
    2, "aqua",
    3, "aquamarine",
    4, "azure",
    5, "beige",
    6, "bisque",
    7, "black",
    8, "blanchedAlmond",
    9, "blue",
    10, "blueViolet",
    11, "brown",
    12, "burlyWood",
    13, "cadetBlue",
    14, "chartreuse",
    15, "chocolate",
    16, "coral",
    17, "cornflowerBlue",
    18, "cornsilk",
    19, "crimson",
    20, "cyan",
    21, "deepPink",
    22, "deepSkyBlue",
    23, "dimGray",
    24, "dkBlue",
    25, "dkCyan",
    26, "dkGoldenrod",
    27, "dkGray",
    28, "dkGreen",
    29, "dkKhaki",
    30, "dkMagenta",
    31, "dkOliveGreen",
    32, "dkOrange",
    33, "dkOrchid",
    34, "dkRed",
    35, "dkSalmon",
    36, "dkSeaGreen",
    37, "dkSlateBlue",
    38, "dkSlateGray",
    39, "dkTurquoise",
    40, "dkViolet",
    41, "dodgerBlue",
    42, "firebrick",
    43, "floralWhite",
    44, "forestGreen",
    45, "fuchsia",
    46, "gainsboro",
    47, "ghostWhite",
    48, "gold",
    49, "goldenrod",
    50, "gray",
    51, "green",
    52, "greenYellow",
    53, "honeydew",
    54, "hotPink",
    55, "indianRed",
    56, "indigo",
    57, "ivory",
    58, "khaki",
    59, "lavender",
    60, "lavenderBlush",
    61, "lawnGreen",
    62, "lemonChiffon",
    63, "lime",
    64, "limeGreen",
    65, "linen",
    66, "ltBlue",
    67, "ltCoral",
    68, "ltCyan",
    69, "ltGoldenrodYellow",
    70, "ltGray",
    71, "ltGreen",
    72, "ltPink",
    73, "ltSalmon",
    74, "ltSeaGreen",
    75, "ltSkyBlue",
    76, "ltSlateGray",
    77, "ltSteelBlue",
    78, "ltYellow",
    79, "magenta",
    80, "maroon",
    81, "medAquamarine",
    82, "medBlue",
    83, "medOrchid",
    84, "medPurple",
    85, "medSeaGreen",
    86, "medSlateBlue",
    87, "medSpringGreen",
    88, "medTurquoise",
    89, "medVioletRed",
    90, "midnightBlue",
    91, "mintCream",
    92, "mistyRose",
    93, "moccasin",
    94, "navajoWhite",
    95, "navy",
    96, "oldLace",
    97, "olive",
    98, "oliveDrab",
    99, "orange",
    100, "orangeRed",
    101, "orchid",
    102, "paleGoldenrod",
    103, "paleGreen",
    104, "paleTurquoise",
    105, "paleVioletRed",
    106, "papayaWhip",
    107, "peachPuff",
    108, "peru",
    109, "pink",
    110, "plum",
    111, "powderBlue",
    112, "purple",
    113, "red",
    114, "rosyBrown",
    115, "royalBlue",
    116, "saddleBrown",
    117, "salmon",
    118, "sandyBrown",
    119, "seaGreen",
    120, "seaShell",
    121, "sienna",
    122, "silver",
    123, "skyBlue",
    124, "slateBlue",
    125, "slateGray",
    126, "snow",
    127, "springGreen",
    128, "steelBlue",
    129, "tan",
    130, "teal",
    131, "thistle",
    132, "tomato",
    133, "turquoise",
    134, "violet",
    135, "wheat",
    136, "white",
    137, "whiteSmoke",
    138, "yellow",
    139, "yellowGreen"});

  /// <summary>
  /// Internal, so only code in this assembly creates it; the tag and default container pass to the
  /// base unchanged.
  /// </summary>
  internal ColorAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  /// <summary>
  /// Tries the token table first and reports the value as invalid only when ReadValues returns
  /// false; the line info and tree reach only ReportInvalidValue.
  /// </summary>
  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }

  /// <summary>
  /// Maps a color code to a ColorValue in the sRGB space with components of 0 or 1. Only Black (7)
  /// and White (136) are handled; a code for any other color, such as Red = 113, throws
  /// ArgumentOutOfRangeException naming the parameter "v".
  /// </summary>
  public static ColorValue FromIndex(Int32 v) {
    switch (v) {
    // new double[3] gives three zero components.
    case 7: return new ColorValue(SRgbColorSpace.Instance, new double[3]);
    // Three components of 1 give white.
    case 136: return new ColorValue(SRgbColorSpace.Instance, new double[] { 1d, 1d, 1d });
    // Any other code ends here, valid color or not, so a parsed code other than 7 or 136 makes
    // this method throw.
    default: throw new ArgumentOutOfRangeException("v");
    }
  }
}
}

/*
 * Translates a paragraph border-style keyword into one of 191 integer codes, 0 through 190, using
 * the same lookup-then-report pattern as the other attribute parsers. The constants and the map
 * below are two parallel lists. Each constant's value is the integer paired with its keyword, so a
 * parsed code can be compared against a named constant. Parse is the only method, and an unmatched
 * keyword goes to the base class's invalid-value report.
 */
using System;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class ParagraphBorderStyle : EnumAttributeBase
	{
		/// <summary>
		/// Numbering follows the alphabetical order of the keywords, ignoring case, and not any
		/// grouping by kind. "apples" is first at 0 and "zigZagStitch" is last at 190.
		/// </summary>
		public const int Apples = 0;
		public const int ArchedScallops = 1;
		public const int BabyPacifier = 2;
		public const int BabyRattle = 3;
		/// <summary>
		/// Digits inside names are part of the keyword, not a count. Balloons3Colors is code 4
		/// because "balloons3Colors" sorts before "balloonsHotAir".
		/// </summary>
		public const int Balloons3Colors = 4;
		public const int BalloonsHotAir = 5;
		public const int BasicBlackDashes = 6;
		public const int BasicBlackDots = 7;
		public const int BasicBlackSquares = 8;
		public const int BasicThinLines = 9;
		public const int BasicWhiteDashes = 10;
		public const int BasicWhiteDots = 11;
		public const int BasicWhiteSquares = 12;
		public const int BasicWideInline = 13;
		public const int BasicWideMidline = 14;
		public const int BasicWideOutline = 15;
		/// <summary>
		/// Bats (16), Birds (17) and BirdsFlight (18) show the rule that a keyword which is a
		/// prefix of another sorts first.
		/// </summary>
		public const int Bats = 16;
		public const int Birds = 17;
		public const int BirdsFlight = 18;
		public const int Cabins = 19;
		public const int CakeSlice = 20;
		public const int CandyCorn = 21;
		public const int CelticKnotwork = 22;
		public const int CertificateBanner = 23;
		public const int ChainLink = 24;
		public const int ChampagneBottle = 25;
		public const int CheckedBarBlack = 26;
		public const int CheckedBarColor = 27;
		public const int Checkered = 28;
		public const int ChristmasTree = 29;
		public const int CirclesLines = 30;
		public const int CirclesRectangles = 31;
		public const int ClassicalWave = 32;
		public const int Clocks = 33;
		public const int Compass = 34;
		public const int Confetti = 35;
		public const int ConfettiGrays = 36;
		public const int ConfettiOutline = 37;
		public const int ConfettiStreamers = 38;
		public const int ConfettiWhite = 39;
		public const int CornerTriangles = 40;
		public const int CouponCutoutDashes = 41;
		public const int CouponCutoutDots = 42;
		public const int CrazyMaze = 43;
		public const int CreaturesButterfly = 44;
		public const int CreaturesFish = 45;
		public const int CreaturesInsects = 46;
		public const int CreaturesLadyBug = 47;
		public const int CrossStitch = 48;
		public const int Cup = 49;
		/// <summary>
		/// Case is ignored in the ordering, so "dashDotStroked" (50), "dashed" (51) and
		/// "dashSmallGap" (52) follow the letters d, e and s after "dash".
		/// </summary>
		public const int DashDotStroked = 50;
		public const int Dashed = 51;
		public const int DashSmallGap = 52;
		public const int DecoArch = 53;
		public const int DecoArchColor = 54;
		public const int DecoBlocks = 55;
		public const int DiamondsGray = 56;
		public const int DotDash = 57;
		public const int DotDotDash = 58;
		public const int Dotted = 59;
		/// <summary>
		/// Double (60) and DoubleD (61) are separate codes, and the shorter keyword sorts first.
		/// </summary>
		public const int Double = 60;
		public const int DoubleD = 61;
		public const int DoubleDiamonds = 62;
		public const int DoubleWave = 63;
		/// <summary>
		/// Numbered variants such as Earth1 and Earth2 take consecutive codes, 64 and 65; the digit
		/// only decides their order.
		/// </summary>
		public const int Earth1 = 64;
		public const int Earth2 = 65;
		public const int EclipsingSquares1 = 66;
		public const int EclipsingSquares2 = 67;
		public const int EggsBlack = 68;
		public const int Fans = 69;
		public const int Film = 70;
		public const int Firecrackers = 71;
		public const int FlowersBlockPrint = 72;
		public const int FlowersDaisies = 73;
		public const int FlowersModern1 = 74;
		public const int FlowersModern2 = 75;
		public const int FlowersPansy = 76;
		public const int FlowersRedRose = 77;
		public const int FlowersRoses = 78;
		public const int FlowersTeacup = 79;
		public const int FlowersTiny = 80;
		public const int Gems = 81;
		public const int GingerbreadMan = 82;
		public const int Gradient = 83;
		public const int Handmade1 = 84;
		public const int Handmade2 = 85;
		public const int HeartBalloon = 86;
		public const int HeartGray = 87;
		public const int Hearts = 88;
		public const int HeebieJeebies = 89;
		public const int Holly = 90;
		public const int HouseFunky = 91;
		public const int Hypnotic = 92;
		public const int IceCreamCones = 93;
		public const int Inset = 94;
		public const int LightBulb = 95;
		public const int Lightning1 = 96;
		public const int Lightning2 = 97;
		public const int MapleLeaf = 98;
		public const int MapleMuffins = 99;
		/// <summary>
		/// MapPins (100) comes after MapleMuffins (99) because "mapP" compares as "mapp", which
		/// follows "mapl".
		/// </summary>
		public const int MapPins = 100;
		public const int Marquee = 101;
		public const int MarqueeToothed = 102;
		public const int Moons = 103;
		public const int Mosaic = 104;
		public const int MusicNotes = 105;
		/// <summary>
		/// Nil (106) and None (107) are two distinct codes, so code that checks for one will not
		/// match the other.
		/// </summary>
		public const int Nil = 106;
		public const int None = 107;
		public const int Northwest = 108;
		public const int Outset = 109;
		public const int Ovals = 110;
		public const int Packages = 111;
		public const int PalmsBlack = 112;
		public const int PalmsColor = 113;
		public const int PaperClips = 114;
		public const int Papyrus = 115;
		public const int PartyFavor = 116;
		public const int PartyGlass = 117;
		public const int Pencils = 118;
		public const int People = 119;
		public const int PeopleHats = 120;
		public const int PeopleWaving = 121;
		public const int Poinsettias = 122;
		public const int PostageStamp = 123;
		public const int Pumpkin1 = 124;
		public const int PushPinNote1 = 125;
		public const int PushPinNote2 = 126;
		public const int Pyramids = 127;
		public const int PyramidsAbove = 128;
		public const int Quadrants = 129;
		public const int Rings = 130;
		public const int Safari = 131;
		public const int Sawtooth = 132;
		public const int SawtoothGray = 133;
		public const int ScaredCat = 134;
		public const int Seattle = 135;
		public const int ShadowedSquares = 136;
		public const int SharksTeeth = 137;
		public const int ShorebirdTracks = 138;
		/// <summary>
		/// Single is 139 and Thick is 152; both are ordinary entries in the alphabetical run with
		/// no special position.
		/// </summary>
		public const int Single = 139;
		public const int Skyrocket = 140;
		public const int SnowflakeFancy = 141;
		public const int Snowflakes = 142;
		public const int Sombrero = 143;
		public const int Southwest = 144;
		public const int Stars = 145;
		/// <summary>
		/// Stars3d is 146, between Stars (145) and StarsBlack (147), because the digit 3 sorts
		/// before letters.
		/// </summary>
		public const int Stars3d = 146;
		public const int StarsBlack = 147;
		public const int StarsShadowed = 148;
		public const int StarsTop = 149;
		public const int Sun = 150;
		public const int Swirligig = 151;
		public const int Thick = 152;
		/// <summary>
		/// The thick/thin variants from 153 to 161 differ only in keyword wording. The gap sizes
		/// sort Large, Medium, Small, which gives each group of three consecutive codes.
		/// </summary>
		public const int ThickThinLargeGap = 153;
		public const int ThickThinMediumGap = 154;
		public const int ThickThinSmallGap = 155;
		public const int ThinThickLargeGap = 156;
		public const int ThinThickMediumGap = 157;
		public const int ThinThickSmallGap = 158;
		public const int ThinThickThinLargeGap = 159;
		public const int ThinThickThinMediumGap = 160;
		public const int ThinThickThinSmallGap = 161;
		public const int ThreeDEmboss = 162;
		public const int ThreeDEngrave = 163;
		public const int TornPaper = 164;
		public const int TornPaperBlack = 165;
		public const int Trees = 166;
		/// <summary>
		/// TriangleParty (167) comes before Triangles (168) because "triangleP" compares as
		/// "trianglep", which sorts before "triangles".
		/// </summary>
		public const int TriangleParty = 167;
		public const int Triangles = 168;
		public const int Tribal1 = 169;
		public const int Tribal2 = 170;
		public const int Tribal3 = 171;
		public const int Tribal4 = 172;
		public const int Tribal5 = 173;
		public const int Tribal6 = 174;
		public const int Triple = 175;
		public const int TwistedLines1 = 176;
		public const int TwistedLines2 = 177;
		public const int Vine = 178;
		public const int Wave = 179;
		public const int Waveline = 180;
		public const int WeavingAngles = 181;
		public const int WeavingBraid = 182;
		public const int WeavingRibbon = 183;
		public const int WeavingStrips = 184;
		public const int WhiteFlowers = 185;
		public const int Woodwork = 186;
		public const int XIllusions = 187;
		public const int ZanyTriangles = 188;
		public const int ZigZag = 189;
		/// <summary>
		/// ZigZagStitch is the highest code. A new keyword that sorts anywhere earlier would shift
		/// every later value, so the constants and the map pairs would both need renumbering.
		/// </summary>
		public const int ZigZagStitch = 190;

		/// <summary>
		/// Each pair repeats a constant's number together with its keyword; for example, 88 here
		/// agrees with Hearts = 88 above. The two lists must stay in step, because nothing in this
		/// class checks that they match.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "apples",
			1, "archedScallops",
			2, "babyPacifier",
			3, "babyRattle",
			4, "balloons3Colors",
			5, "balloonsHotAir",
			6, "basicBlackDashes",
			7, "basicBlackDots",
			8, "basicBlackSquares",
			9, "basicThinLines",
			10, "basicWhiteDashes",
			11, "basicWhiteDots",
			12, "basicWhiteSquares",
			13, "basicWideInline",
			14, "basicWideMidline",
			15, "basicWideOutline",
			16, "bats",
			17, "birds",
			18, "birdsFlight",
			19, "cabins",
			20, "cakeSlice",
			21, "candyCorn",
			22, "celticKnotwork",
			23, "certificateBanner",
			24, "chainLink",
			25, "champagneBottle",
			26, "checkedBarBlack",
			27, "checkedBarColor",
			28, "checkered",
			29, "christmasTree",
			30, "circlesLines",
			31, "circlesRectangles",
			32, "classicalWave",
			33, "clocks",
			34, "compass",
			35, "confetti",
			36, "confettiGrays",
			37, "confettiOutline",
			38, "confettiStreamers",
			39, "confettiWhite",
			40, "cornerTriangles",
			41, "couponCutoutDashes",
			42, "couponCutoutDots",
			43, "crazyMaze",
			44, "creaturesButterfly",
			45, "creaturesFish",
			46, "creaturesInsects",
			47, "creaturesLadyBug",
			48, "crossStitch",
			49, "cup",
			50, "dashDotStroked",
			51, "dashed",
			52, "dashSmallGap",
			53, "decoArch",
			54, "decoArchColor",
			55, "decoBlocks",
			56, "diamondsGray",
			57, "dotDash",
			58, "dotDotDash",
			59, "dotted",
			60, "double",
			61, "doubleD",
			62, "doubleDiamonds",
			63, "doubleWave",
			64, "earth1",
			65, "earth2",
			66, "eclipsingSquares1",
			67, "eclipsingSquares2",
			68, "eggsBlack",
			69, "fans",
			70, "film",
			71, "firecrackers",
			72, "flowersBlockPrint",
			73, "flowersDaisies",
			74, "flowersModern1",
			75, "flowersModern2",
			76, "flowersPansy",
			77, "flowersRedRose",
			78, "flowersRoses",
			79, "flowersTeacup",
			80, "flowersTiny",
			81, "gems",
			82, "gingerbreadMan",
			83, "gradient",
			84, "handmade1",
			85, "handmade2",
			86, "heartBalloon",
			87, "heartGray",
			88, "hearts",
			89, "heebieJeebies",
			90, "holly",
			91, "houseFunky",
			92, "hypnotic",
			93, "iceCreamCones",
			94, "inset",
			95, "lightBulb",
			96, "lightning1",
			97, "lightning2",
			98, "mapleLeaf",
			99, "mapleMuffins",
			100, "mapPins",
			101, "marquee",
			102, "marqueeToothed",
			103, "moons",
			104, "mosaic",
			105, "musicNotes",
			106, "nil",
			107, "none",
			108, "northwest",
			109, "outset",
			110, "ovals",
			111, "packages",
			112, "palmsBlack",
			113, "palmsColor",
			114, "paperClips",
			115, "papyrus",
			116, "partyFavor",
			117, "partyGlass",
			118, "pencils",
			119, "people",
			120, "peopleHats",
			121, "peopleWaving",
			122, "poinsettias",
			123, "postageStamp",
			124, "pumpkin1",
			125, "pushPinNote1",
			126, "pushPinNote2",
			127, "pyramids",
			128, "pyramidsAbove",
			129, "quadrants",
			130, "rings",
			131, "safari",
			132, "sawtooth",
			133, "sawtoothGray",
			134, "scaredCat",
			135, "seattle",
			136, "shadowedSquares",
			137, "sharksTeeth",
			138, "shorebirdTracks",
			139, "single",
			140, "skyrocket",
			141, "snowflakeFancy",
			142, "snowflakes",
			143, "sombrero",
			144, "southwest",
			145, "stars",
			146, "stars3d",
			147, "starsBlack",
			148, "starsShadowed",
			149, "starsTop",
			150, "sun",
			151, "swirligig",
			152, "thick",
			153, "thickThinLargeGap",
			154, "thickThinMediumGap",
			155, "thickThinSmallGap",
			156, "thinThickLargeGap",
			157, "thinThickMediumGap",
			158, "thinThickSmallGap",
			159, "thinThickThinLargeGap",
			160, "thinThickThinMediumGap",
			161, "thinThickThinSmallGap",
			162, "threeDEmboss",
			163, "threeDEngrave",
			164, "tornPaper",
			165, "tornPaperBlack",
			166, "trees",
			167, "triangleParty",
			168, "triangles",
			169, "tribal1",
			170, "tribal2",
			171, "tribal3",
			172, "tribal4",
			173, "tribal5",
			174, "tribal6",
			175, "triple",
			176, "twistedLines1",
			177, "twistedLines2",
			178, "vine",
			179, "wave",
			180, "waveline",
			181, "weavingAngles",
			182, "weavingBraid",
			183, "weavingRibbon",
			184, "weavingStrips",
			185, "whiteFlowers",
			186, "woodwork",
			187, "xIllusions",
			188, "zanyTriangles",
			189, "zigZag",
			190, "zigZagStitch"
			);

		/// <summary>
		/// Both tags go straight to the base constructor. The only per-instance state in this class
		/// is the map, which the field initializer builds anew for each instance.
		/// </summary>
		internal ParagraphBorderStyle(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// When the keyword is found, whatever TryReadKeyword does with the match is all that
			// happens in this method.
			if (!TryReadKeyword(context, node, values))
			{
				// The line info and tree are passed only on this failure path, so the report has
				// the node's line position available.
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}

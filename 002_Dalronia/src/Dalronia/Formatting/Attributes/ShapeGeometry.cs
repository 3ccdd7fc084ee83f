/*
 * Holds 189 preset shape keywords, numbered 0 to 188, and validates a shape attribute value. Codes
 * 0 to 186 follow the alphabetical order of their keywords; "none" and "conn" are added after that
 * run as 187 and 188. Parse differs from the neighbouring keyword classes in two ways. It calls
 * the overload of TryReadKeyword that takes only the context and node, and it then tries
 * TryParsePreset. It reports an invalid value only when both return false.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class ShapeGeometry : EnumAttributeBase
	{
		/// <summary>
		/// The six accent callouts come first only because "accent..." sorts first. Their numbers,
		/// 0 to 5, carry no meaning beyond that order.
		/// </summary>
		public const int AccentBorderCallout1 = 0;
		public const int AccentBorderCallout2 = 1;
		public const int AccentBorderCallout3 = 2;
		public const int AccentCallout1 = 3;
		public const int AccentCallout2 = 4;
		public const int AccentCallout3 = 5;
		/// <summary>
		/// The twelve action-button keywords form one unbroken run from 6 to 17, so the check 6
		/// &lt;= code &lt;= 17 covers every ActionButton constant.
		/// </summary>
		public const int ActionButtonBackPrevious = 6;
		public const int ActionButtonBeginning = 7;
		public const int ActionButtonBlank = 8;
		public const int ActionButtonDocument = 9;
		public const int ActionButtonEnd = 10;
		public const int ActionButtonForwardNext = 11;
		public const int ActionButtonHelp = 12;
		public const int ActionButtonHome = 13;
		public const int ActionButtonInformation = 14;
		public const int ActionButtonMovie = 15;
		public const int ActionButtonReturn = 16;
		public const int ActionButtonSound = 17;
		/// <summary>
		/// Arc at 18 continues the alphabetical run. From here each code is one more than the code
		/// of the previous keyword in sort order, for example "bentArrow" at 19 and
		/// "bentConnector2" at 20.
		/// </summary>
		public const int Arc = 18;
		public const int BentArrow = 19;
		public const int BentConnector2 = 20;
		/// <summary>
		/// Connector variants are numbered along with their suffix. bentConnector2 to 5 are 20 to
		/// 23, so bent connector n is 18 + n. curvedConnector2 to 5 are 47 to 50, so curved
		/// connector n is 45 + n.
		/// </summary>
		public const int BentConnector3 = 21;
		public const int BentConnector4 = 22;
		public const int BentConnector5 = 23;
		public const int BentUpArrow = 24;
		public const int Bevel = 25;
		public const int BlockArc = 26;
		/// <summary>
		/// The plain callouts are split across the range by spelling. BorderCallout1 to 3 are 27 to
		/// 29 and Callout1 to 3 are 32 to 34, while AccentCallout1 to 3 are 3 to 5.
		/// </summary>
		public const int BorderCallout1 = 27;
		public const int BorderCallout2 = 28;
		public const int BorderCallout3 = 29;
		public const int BracePair = 30;
		public const int BracketPair = 31;
		public const int Callout1 = 32;
		public const int Callout2 = 33;
		public const int Callout3 = 34;
		public const int Can = 35;
		/// <summary>
		/// ChartPlus, ChartStar and ChartX are 36 to 38 and sit among the ordinary shapes, with no
		/// separate chart range.
		/// </summary>
		public const int ChartPlus = 36;
		public const int ChartStar = 37;
		public const int ChartX = 38;
		public const int Chevron = 39;
		public const int Chord = 40;
		public const int CircularArrow = 41;
		public const int Cloud = 42;
		public const int CloudCallout = 43;
		public const int Corner = 44;
		public const int CornerTabs = 45;
		public const int Cube = 46;
		public const int CurvedConnector2 = 47;
		public const int CurvedConnector3 = 48;
		public const int CurvedConnector4 = 49;
		public const int CurvedConnector5 = 50;
		public const int CurvedDownArrow = 51;
		public const int CurvedLeftArrow = 52;
		public const int CurvedRightArrow = 53;
		public const int CurvedUpArrow = 54;
		public const int Decagon = 55;
		public const int DiagStripe = 56;
		public const int Diamond = 57;
		public const int Dodecagon = 58;
		public const int Donut = 59;
		public const int DoubleWave = 60;
		public const int DownArrow = 61;
		public const int DownArrowCallout = 62;
		public const int Ellipse = 63;
		public const int EllipseRibbon = 64;
		public const int EllipseRibbon2 = 65;
		/// <summary>
		/// The 29 flow-chart keywords run unbroken from 66 to 94, so that range check alone
		/// identifies every FlowChart constant.
		/// </summary>
		public const int FlowChartAlternateProcess = 66;
		public const int FlowChartCollate = 67;
		public const int FlowChartConnector = 68;
		public const int FlowChartDecision = 69;
		public const int FlowChartDelay = 70;
		public const int FlowChartDisplay = 71;
		public const int FlowChartDocument = 72;
		public const int FlowChartExtract = 73;
		public const int FlowChartInputOutput = 74;
		public const int FlowChartInternalStorage = 75;
		public const int FlowChartMagneticDisk = 76;
		public const int FlowChartMagneticDrum = 77;
		public const int FlowChartMagneticTape = 78;
		public const int FlowChartManualInput = 79;
		public const int FlowChartManualOperation = 80;
		public const int FlowChartMerge = 81;
		public const int FlowChartMultidocument = 82;
		public const int FlowChartOfflineStorage = 83;
		public const int FlowChartOffpageConnector = 84;
		public const int FlowChartOnlineStorage = 85;
		public const int FlowChartOr = 86;
		public const int FlowChartPredefinedProcess = 87;
		public const int FlowChartPreparation = 88;
		public const int FlowChartProcess = 89;
		public const int FlowChartPunchedCard = 90;
		public const int FlowChartPunchedTape = 91;
		public const int FlowChartSort = 92;
		public const int FlowChartSummingJunction = 93;
		public const int FlowChartTerminator = 94;
		public const int FoldedCorner = 95;
		public const int Frame = 96;
		public const int Funnel = 97;
		public const int Gear6 = 98;
		public const int Gear9 = 99;
		public const int HalfFrame = 100;
		public const int Heart = 101;
		public const int Heptagon = 102;
		public const int Hexagon = 103;
		public const int HomePlate = 104;
		public const int HorizontalScroll = 105;
		public const int IrregularSeal1 = 106;
		public const int IrregularSeal2 = 107;
		public const int LeftArrow = 108;
		public const int LeftArrowCallout = 109;
		public const int LeftBrace = 110;
		public const int LeftBracket = 111;
		public const int LeftCircularArrow = 112;
		public const int LeftRightArrow = 113;
		public const int LeftRightArrowCallout = 114;
		public const int LeftRightCircularArrow = 115;
		public const int LeftRightRibbon = 116;
		public const int LeftRightUpArrow = 117;
		public const int LeftUpArrow = 118;
		public const int LightningBolt = 119;
		/// <summary>
		/// Line at 120 and LineInv at 121 are separate keywords. SeriesShapeType's Line has no link
		/// to them; there the code is 1 and the keyword is "lin".
		/// </summary>
		public const int Line = 120;
		public const int LineInv = 121;
		public const int MathDivide = 122;
		public const int MathEqual = 123;
		public const int MathMinus = 124;
		public const int MathMultiply = 125;
		public const int MathNotEqual = 126;
		public const int MathPlus = 127;
		public const int Moon = 128;
		public const int NonIsoscelesTrapezoid = 129;
		public const int NoSmoking = 130;
		public const int NotchedRightArrow = 131;
		public const int Octagon = 132;
		public const int Parallelogram = 133;
		public const int Pentagon = 134;
		public const int Pie = 135;
		public const int PieWedge = 136;
		public const int Plaque = 137;
		public const int PlaqueTabs = 138;
		public const int Plus = 139;
		public const int QuadArrow = 140;
		public const int QuadArrowCallout = 141;
		/// <summary>
		/// Rect is 142. The rounded and snipped rectangle keywords sit where their spelling sorts,
		/// not next to Rect: "round1Rect" to "roundRect" at 149 to 152, and "snip1Rect" to
		/// "snipRoundRect" at 155 to 158.
		/// </summary>
		public const int Rect = 142;
		public const int Ribbon = 143;
		public const int Ribbon2 = 144;
		public const int RightArrow = 145;
		public const int RightArrowCallout = 146;
		public const int RightBrace = 147;
		public const int RightBracket = 148;
		public const int Round1Rect = 149;
		public const int Round2DiagRect = 150;
		public const int Round2SameRect = 151;
		public const int RoundRect = 152;
		public const int RtTriangle = 153;
		public const int SmileyFace = 154;
		public const int Snip1Rect = 155;
		public const int Snip2DiagRect = 156;
		public const int Snip2SameRect = 157;
		public const int SnipRoundRect = 158;
		public const int SquareTabs = 159;
		/// <summary>
		/// Star sizes sort as strings, so Star10 to Star32 take 160 to 164, and Star4 to Star8
		/// follow at 165 to 169. Code 160 is "star10", not "star4", so no fixed offset turns a
		/// star's point count into its code.
		/// </summary>
		public const int Star10 = 160;
		public const int Star12 = 161;
		public const int Star16 = 162;
		public const int Star24 = 163;
		public const int Star32 = 164;
		public const int Star4 = 165;
		public const int Star5 = 166;
		public const int Star6 = 167;
		public const int Star7 = 168;
		public const int Star8 = 169;
		public const int StraightConnector1 = 170;
		public const int StripedRightArrow = 171;
		public const int Sun = 172;
		public const int SwooshArrow = 173;
		public const int Teardrop = 174;
		public const int Trapezoid = 175;
		public const int Triangle = 176;
		public const int UpArrow = 177;
		public const int UpArrowCallout = 178;
		public const int UpDownArrow = 179;
		public const int UpDownArrowCallout = 180;
		public const int UturnArrow = 181;
		public const int VerticalScroll = 182;
		public const int Wave = 183;
		public const int WedgeEllipseCallout = 184;
		public const int WedgeRectCallout = 185;
		public const int WedgeRoundRectCallout = 186;
		/// <summary>
		/// None and Conn come after WedgeRoundRectCallout instead of inside the alphabetical run.
		/// That keeps 0 to 186 alphabetical on its own and gives these two the highest codes, 187
		/// and 188.
		/// </summary>
		public const int None = 187;
		public const int Conn = 188;
		/// <summary>
		/// Holds 189 pairs in the same order as the constants. Any renumbered constant must be
		/// mirrored here; for example, "rect" must stay paired with 142 and "conn" with 188.
		/// </summary>
		private readonly StringKeyDictionary<EnumValueAttribute> valueMap = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"accentBorderCallout1",
			1,
			"accentBorderCallout2",
			2,
			"accentBorderCallout3",
			3,
			"accentCallout1",
			4,
			"accentCallout2",
			5,
			"accentCallout3",
			6,
			"actionButtonBackPrevious",
			7,
			"actionButtonBeginning",
			8,
			"actionButtonBlank",
			9,
			"actionButtonDocument",
			10,
			"actionButtonEnd",
			11,
			"actionButtonForwardNext",
			12,
			"actionButtonHelp",
			13,
			"actionButtonHome",
			14,
			"actionButtonInformation",
			15,
			"actionButtonMovie",
			16,
			"actionButtonReturn",
			17,
			"actionButtonSound",
			18,
			"arc",
			19,
			"bentArrow",
			20,
			"bentConnector2",
			21,
			"bentConnector3",
			22,
			"bentConnector4",
			23,
			"bentConnector5",
			24,
			"bentUpArrow",
			25,
			"bevel",
			26,
			"blockArc",
			27,
			"borderCallout1",
			28,
			"borderCallout2",
			29,
			"borderCallout3",
			30,
			"bracePair",
			31,
			"bracketPair",
			32,
			"callout1",
			33,
			"callout2",
			34,
			"callout3",
			35,
			"can",
			36,
			"chartPlus",
			37,
			"chartStar",
			38,
			"chartX",
			39,
			"chevron",
			40,
			"chord",
			41,
			"circularArrow",
			42,
			"cloud",
			43,
			"cloudCallout",
			44,
			"corner",
			45,
			"cornerTabs",
			46,
			"cube",
			47,
			"curvedConnector2",
			48,
			"curvedConnector3",
			49,
			"curvedConnector4",
			50,
			"curvedConnector5",
			51,
			"curvedDownArrow",
			52,
			"curvedLeftArrow",
			53,
			"curvedRightArrow",
			54,
			"curvedUpArrow",
			55,
			"decagon",
			56,
			"diagStripe",
			57,
			"diamond",
			58,
			"dodecagon",
			59,
			"donut",
			60,
			"doubleWave",
			61,
			"downArrow",
			62,
			"downArrowCallout",
			63,
			"ellipse",
			64,
			"ellipseRibbon",
			65,
			"ellipseRibbon2",
			66,
			"flowChartAlternateProcess",
			67,
			"flowChartCollate",
			68,
			"flowChartConnector",
			69,
			"flowChartDecision",
			70,
			"flowChartDelay",
			71,
			"flowChartDisplay",
			72,
			"flowChartDocument",
			73,
			"flowChartExtract",
			74,
			"flowChartInputOutput",
			75,
			"flowChartInternalStorage",
			76,
			"flowChartMagneticDisk",
			77,
			"flowChartMagneticDrum",
			78,
			"flowChartMagneticTape",
			79,
			"flowChartManualInput",
			80,
			"flowChartManualOperation",
			81,
			"flowChartMerge",
			82,
			"flowChartMultidocument",
			83,
			"flowChartOfflineStorage",
			84,
			"flowChartOffpageConnector",
			85,
			"flowChartOnlineStorage",
			86,
			"flowChartOr",
			87,
			"flowChartPredefinedProcess",
			88,
			"flowChartPreparation",
			89,
			"flowChartProcess",
			90,
			"flowChartPunchedCard",
			91,
			"flowChartPunchedTape",
			92,
			"flowChartSort",
			93,
			"flowChartSummingJunction",
			94,
			"flowChartTerminator",
			95,
			"foldedCorner",
			96,
			"frame",
			97,
			"funnel",
			98,
			"gear6",
			99,
			"gear9",
			100,
			"halfFrame",
			101,
			"heart",
			102,
			"heptagon",
			103,
			"hexagon",
			104,
			"homePlate",
			105,
			"horizontalScroll",
			106,
			"irregularSeal1",
			107,
			"irregularSeal2",
			108,
			"leftArrow",
			109,
			"leftArrowCallout",
			110,
			"leftBrace",
			111,
			"leftBracket",
			112,
			"leftCircularArrow",
			113,
			"leftRightArrow",
			114,
			"leftRightArrowCallout",
			115,
			"leftRightCircularArrow",
			116,
			"leftRightRibbon",
			117,
			"leftRightUpArrow",
			118,
			"leftUpArrow",
			119,
			"lightningBolt",
			120,
			"line",
			121,
			"lineInv",
			122,
			"mathDivide",
			123,
			"mathEqual",
			124,
			"mathMinus",
			125,
			"mathMultiply",
			126,
			"mathNotEqual",
			127,
			"mathPlus",
			128,
			"moon",
			129,
			"nonIsoscelesTrapezoid",
			130,
			"noSmoking",
			131,
			"notchedRightArrow",
			132,
			"octagon",
			133,
			"parallelogram",
			134,
			"pentagon",
			135,
			"pie",
			136,
			"pieWedge",
			137,
			"plaque",
			138,
			"plaqueTabs",
			139,
			"plus",
			140,
			"quadArrow",
			141,
			"quadArrowCallout",
			142,
			"rect",
			143,
			"ribbon",
			144,
			"ribbon2",
			145,
			"rightArrow",
			146,
			"rightArrowCallout",
			147,
			"rightBrace",
			148,
			"rightBracket",
			149,
			"round1Rect",
			150,
			"round2DiagRect",
			151,
			"round2SameRect",
			152,
			"roundRect",
			153,
			"rtTriangle",
			154,
			"smileyFace",
			155,
			"snip1Rect",
			156,
			"snip2DiagRect",
			157,
			"snip2SameRect",
			158,
			"snipRoundRect",
			159,
			"squareTabs",
			160,
			"star10",
			161,
			"star12",
			162,
			"star16",
			163,
			"star24",
			164,
			"star32",
			165,
			"star4",
			166,
			"star5",
			167,
			"star6",
			168,
			"star7",
			169,
			"star8",
			170,
			"straightConnector1",
			171,
			"stripedRightArrow",
			172,
			"sun",
			173,
			"swooshArrow",
			174,
			"teardrop",
			175,
			"trapezoid",
			176,
			"triangle",
			177,
			"upArrow",
			178,
			"upArrowCallout",
			179,
			"upDownArrow",
			180,
			"upDownArrowCallout",
			181,
			"uturnArrow",
			182,
			"verticalScroll",
			183,
			"wave",
			184,
			"wedgeEllipseCallout",
			185,
			"wedgeRectCallout",
			186,
			"wedgeRoundRectCallout",
			187,
			"none",
			188,
			"conn"
		});
		/// <summary>
		/// The constructor is internal, so only code in this assembly creates instances. It
		/// forwards both tags unchanged to the base parser.
		/// </summary>
		internal ShapeGeometry(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}
		/// <summary>
		/// Unlike the sibling classes, Parse passes no map to TryReadKeyword. It also gives the
		/// value a second chance through TryParsePreset before anything is reported.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			// The && short-circuits. TryParsePreset runs only when TryReadKeyword returned false,
			// so a value accepted by the first check is never passed to the second.
			if (!this.TryReadKeyword(context, node) && !this.TryParsePreset(context, node))
			{
				// This call is reached only when both checks failed. It receives the node, line
				// info and tree, as in the other attribute classes.
				this.ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}

/*
 * Defines fourteen attribute parsers, each turning a keyword attribute value into one of a fixed
 * set of integer codes. Every class follows one pattern. Public int constants name the codes. A
 * private valueMap, built by AttributeFactory.CreateAttributeMap from alternating code and keyword
 * arguments, pairs each code with its keyword string. Parse passes that map to the inherited
 * TryReadKeyword and calls ReportInvalidValue when it returns false. The constructors only forward
 * the element and attribute tags to the base parser. Nothing links a constant to its map entry at
 * compile time, so adding or renumbering a code means editing both places with the same number.
 */
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	// 187 values
	public class ShapeGeometryAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Codes run from 0 to 186 with no gaps, one per keyword. Each keyword is the constant name
		/// with a lower-case first letter, as with AccentBorderCallout1 and "accentBorderCallout1".
		/// </summary>
		public const int AccentBorderCallout1 = 0;
		public const int AccentBorderCallout2 = 1;
		public const int AccentBorderCallout3 = 2;
		public const int AccentCallout1 = 3;
		public const int AccentCallout2 = 4;
		public const int AccentCallout3 = 5;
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
		/// Arc is 18, matching the pair 18, "arc" in valueMap. The alphabetical order of keywords
		/// sets every number in this class, so inserting a shape in the middle would shift every
		/// later code.
		/// </summary>
		public const int Arc = 18;
		public const int BentArrow = 19;
		public const int BentConnector2 = 20;
		public const int BentConnector3 = 21;
		public const int BentConnector4 = 22;
		public const int BentConnector5 = 23;
		public const int BentUpArrow = 24;
		public const int Bevel = 25;
		public const int BlockArc = 26;
		public const int BorderCallout1 = 27;
		public const int BorderCallout2 = 28;
		public const int BorderCallout3 = 29;
		public const int BracePair = 30;
		public const int BracketPair = 31;
		public const int Callout1 = 32;
		public const int Callout2 = 33;
		public const int Callout3 = 34;
		public const int Can = 35;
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
		/// <summary>
		/// Line is declared before LightningBolt, but the values still follow the map, where 119 is
		/// "lightningBolt" and 120 is "line". The numbers must line up with the map entries, not
		/// with declaration order.
		/// </summary>
		public const int Line = 120;
		public const int LightningBolt = 119;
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
		/// <summary>
		/// WedgeRoundRectCallout is the last code, 186, so the 187 codes fill 0 through 186. A new
		/// shape needs both a new constant and a matching code and keyword pair in valueMap.
		/// </summary>
		public const int WedgeRoundRectCallout = 186;

		/// <summary>
		/// Each parser instance builds its own map when it is constructed. The arguments alternate
		/// code then keyword, so the 187 shapes take 374 arguments. A missing or doubled entry
		/// would shift every later pairing.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "accentBorderCallout1", 1, "accentBorderCallout2", 2, "accentBorderCallout3",
				3, "accentCallout1", 4, "accentCallout2", 5, "accentCallout3", 6, "actionButtonBackPrevious",
				7, "actionButtonBeginning", 8, "actionButtonBlank", 9, "actionButtonDocument", 10, "actionButtonEnd",
				11, "actionButtonForwardNext", 12, "actionButtonHelp", 13, "actionButtonHome",
				14, "actionButtonInformation", 15, "actionButtonMovie", 16, "actionButtonReturn", 17,
				"actionButtonSound", 18, "arc", 19, "bentArrow", 20, "bentConnector2", 21, "bentConnector3",
				22, "bentConnector4", 23, "bentConnector5", 24, "bentUpArrow", 25, "bevel", 26, "blockArc",
				27, "borderCallout1", 28, "borderCallout2", 29, "borderCallout3", 30, "bracePair",
				31, "bracketPair", 32, "callout1", 33, "callout2", 34, "callout3", 35, "can",
				36, "chartPlus", 37, "chartStar", 38, "chartX", 39, "chevron", 40, "chord", 41, "circularArrow",
				42, "cloud", 43, "cloudCallout", 44, "corner", 45, "cornerTabs", 46, "cube", 47, "curvedConnector2",
				48, "curvedConnector3", 49, "curvedConnector4", 50, "curvedConnector5", 51, "curvedDownArrow",
				52, "curvedLeftArrow", 53, "curvedRightArrow", 54, "curvedUpArrow", 55, "decagon", 56,
				"diagStripe", 57, "diamond", 58, "dodecagon", 59, "donut", 60, "doubleWave", 61, "downArrow",
				62, "downArrowCallout", 63, "ellipse", 64, "ellipseRibbon", 65, "ellipseRibbon2", 66,
				"flowChartAlternateProcess", 67, "flowChartCollate", 68, "flowChartConnector", 69, "flowChartDecision",
				70, "flowChartDelay", 71, "flowChartDisplay", 72, "flowChartDocument", 73, "flowChartExtract",
				74, "flowChartInputOutput", 75, "flowChartInternalStorage", 76, "flowChartMagneticDisk",
				77, "flowChartMagneticDrum", 78, "flowChartMagneticTape", 79, "flowChartManualInput", 80,
				"flowChartManualOperation", 81, "flowChartMerge", 82, "flowChartMultidocument", 83, "flowChartOfflineStorage",
				84, "flowChartOffpageConnector", 85, "flowChartOnlineStorage", 86, "flowChartOr", 87,
				"flowChartPredefinedProcess", 88, "flowChartPreparation", 89, "flowChartProcess", 90, "flowChartPunchedCard",
				91, "flowChartPunchedTape", 92, "flowChartSort", 93, "flowChartSummingJunction", 94, "flowChartTerminator",
				95, "foldedCorner", 96, "frame", 97, "funnel", 98, "gear6", 99, "gear9", 100, "halfFrame",
				101, "heart", 102, "heptagon", 103, "hexagon", 104, "homePlate", 105, "horizontalScroll",
				106, "irregularSeal1", 107, "irregularSeal2", 108, "leftArrow", 109, "leftArrowCallout", 110, "leftBrace",
				111, "leftBracket", 112, "leftCircularArrow", 113, "leftRightArrow", 114, "leftRightArrowCallout",
				115, "leftRightCircularArrow", 116, "leftRightRibbon", 117, "leftRightUpArrow", 118, "leftUpArrow",
				119, "lightningBolt", 120, "line", 121, "lineInv", 122, "mathDivide", 123, "mathEqual", 124, "mathMinus",
				125, "mathMultiply", 126, "mathNotEqual", 127, "mathPlus", 128, "moon", 129, "nonIsoscelesTrapezoid",
				130, "noSmoking", 131, "notchedRightArrow", 132, "octagon", 133, "parallelogram", 134, "pentagon",
				135, "pie", 136, "pieWedge", 137, "plaque", 138, "plaqueTabs", 139, "plus", 140, "quadArrow",
				141, "quadArrowCallout", 142, "rect", 143, "ribbon", 144, "ribbon2", 145, "rightArrow",
				146, "rightArrowCallout", 147, "rightBrace", 148, "rightBracket", 149, "round1Rect",
				150, "round2DiagRect", 151, "round2SameRect", 152, "roundRect", 153, "rtTriangle", 154, "smileyFace",
				155, "snip1Rect", 156, "snip2DiagRect", 157, "snip2SameRect", 158, "snipRoundRect", 159, "squareTabs",
				160, "star10", 161, "star12", 162, "star16", 163, "star24", 164, "star32", 165, "star4",
				166, "star5", 167, "star6", 168, "star7", 169, "star8", 170, "straightConnector1", 171, "stripedRightArrow",
				172, "sun", 173, "swooshArrow", 174, "teardrop", 175, "trapezoid", 176, "triangle", 177, "upArrow",
				178, "upArrowCallout", 179, "upDownArrow", 180, "upDownArrowCallout", 181, "uturnArrow",
				182, "verticalScroll", 183, "wave", 184, "wedgeEllipseCallout", 185, "wedgeRectCallout", 186, "wedgeRoundRectCallout");

		/// <summary>
		/// Internal, so only code in this assembly creates the parser. The element and attribute
		/// tags are handed straight to the base constructor, and the class keeps no other state
		/// beyond valueMap.
		/// </summary>
		internal ShapeGeometryAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// A keyword such as "arc" is an entry in valueMap, paired with 18. Text that is not
			// among the 187 keywords makes TryReadKeyword return false, and the node and its line
			// info then go to ReportInvalidValue.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 7 values
	public class ObjectVisibilityAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Seven codes, 0 through 6, numbered in alphabetical order of their keywords. None here is
		/// 3, which is not the None value of ConnectorStyleAttribute.
		/// </summary>
		public const int All = 0;
		public const int Button = 1;
		public const int Data = 2;
		public const int None = 3;
		public const int Normal = 4;
		public const int Origin = 5;
		public const int TopRight = 6;

		/// <summary>
		/// Each keyword is the lower-cased constant name; the two-word code TopRight keeps its
		/// camel case as "topRight".
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "all", 1, "button", 2, "data", 3, "none", 4, "normal", 5, "origin", 6, "topRight");

		internal ObjectVisibilityAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "topRight" is an entry paired with 6. Anything outside the seven keywords goes to
			// ReportInvalidValue.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 2 values
	public class TextInsetModeAttribute : EnumAttributeBase
	{
		/// <summary>
		/// The keywords here are abbreviations, not lowered constant names: Center pairs with "ctr"
		/// and Inward with "in". A value written as "center" is not a key in this map.
		/// </summary>
		public const int Center = 0;
		public const int Inward = 1;

		/// <summary>
		/// Only two entries, so only the exact strings "ctr" and "in" are map keys.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "ctr", 1, "in");

		internal TextInsetModeAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// An attribute value of "in" finds the entry paired with 1 (Inward). Any other text is
			// reported as invalid.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 4 values
	public class CornerPositionAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Four corners numbered 0 to 3 in alphabetical order, so the bottom corners come before
		/// the top ones. The numbers carry no geometric order.
		/// </summary>
		public const int BottomLeft = 0;
		public const int BottomRight = 1;
		public const int TopLeft = 2;
		public const int TopRight = 3;

		/// <summary>
		/// The keywords match the constant names with a lower-case first letter.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "bottomLeft", 1, "bottomRight", 2, "topLeft", 3, "topRight");

		internal CornerPositionAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "topLeft" finds the entry paired with 2. A value such as "top" is not a key and is
			// reported.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 4 values
	public class LockingModeAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Four codes, 0 to 3, in alphabetical order of their keywords. Unlocked is 3, so code 0
		/// does not mean unlocked here.
		/// </summary>
		public const int ContentLocked = 0;
		public const int SdtContentLocked = 1;
		public const int SdtLocked = 2;
		public const int Unlocked = 3;

		/// <summary>
		/// The "sdt" prefix is kept in the keywords exactly as it appears in the constant names
		/// SdtContentLocked and SdtLocked.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "contentLocked", 1, "sdtContentLocked", 2, "sdtLocked", 3, "unlocked");

		internal LockingModeAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "sdtLocked" finds the entry paired with 2. Any other text, including an empty value,
			// is not among the four keys, so TryReadKeyword does not find it in the map.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 3 values
	public class LineSpacingRuleAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Unlike the other classes here, the codes start at 1, not 0. No constant or map entry
		/// uses 0, so 0 never stands for a rule in this class.
		/// </summary>
		public const int AtLeast = 1;
		public const int Auto = 2;
		public const int Exact = 3;

		/// <summary>
		/// The map uses the same codes 1 to 3 as the constants, so AtLeast pairs with "atLeast",
		/// Auto with "auto" and Exact with "exact".
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(1, "atLeast", 2, "auto", 3, "exact");

		internal LineSpacingRuleAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "exact" finds the entry paired with 3. Any other text goes to ReportInvalidValue.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 2 values
	public class FontEffectAttribute : EnumAttributeBase
	{
		/// <summary>
		/// The keywords are short forms: SubSup pairs with "subSup", and UnderlineOverride with
		/// "undOvr", not with a lowered constant name.
		/// </summary>
		public const int SubSup = 0;
		public const int UnderlineOverride = 1;

		/// <summary>
		/// Only "subSup" and "undOvr" are keys, so a fully spelled "underlineOverride" is not a key
		/// in this map.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "subSup", 1, "undOvr");

		internal FontEffectAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "undOvr" finds the entry paired with 1. Other text is reported as invalid.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 3 values
	public class RevisionModeAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Three codes, 0 to 2, in alphabetical order of their keywords.
		/// </summary>
		public const int InsertClear = 0;
		public const int InsertDelete = 1;
		public const int OverwriteClear = 2;

		/// <summary>
		/// Each keyword is the constant name with a lower-case first letter.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "insertClear", 1, "insertDelete", 2, "overwriteClear");

		internal RevisionModeAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "overwriteClear" finds the entry paired with 2. Any other text is reported.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 6 values
	public class FontFamilyAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Codes are local to each class: "auto" is paired with 0 here, while the same keyword is
		/// paired with 2 in LineSpacingRuleAttribute. A number means something only together with
		/// its attribute class.
		/// </summary>
		public const int Auto = 0;
		public const int Decorative = 1;
		public const int Modern = 2;
		public const int Roman = 3;
		public const int Script = 4;
		public const int Swiss = 5;

		/// <summary>
		/// Six entries, 0 to 5, each keyword the lower-cased constant name.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "auto", 1, "decorative", 2, "modern", 3, "roman", 4, "script", 5, "swiss");

		internal FontFamilyAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "swiss" finds the entry paired with 5. Other text is reported as invalid.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 6 values
	public class FieldTypeAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Six codes, 0 to 5, in alphabetical order of their keywords. Date is 3, separate from
		/// CurrentDate at 1.
		/// </summary>
		public const int Calculated = 0;
		public const int CurrentDate = 1;
		public const int CurrentTime = 2;
		public const int Date = 3;
		public const int Number = 4;
		public const int Regular = 5;

		/// <summary>
		/// Each keyword is the constant name with a lower-case first letter.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "calculated", 1, "currentDate", 2, "currentTime", 3, "date", 4, "number", 5, "regular");

		internal FieldTypeAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "currentTime" finds the entry paired with 2. Any keyword outside these six is
			// reported.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 3 values
	public class AxisScaleAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Three codes, 0 to 2, in alphabetical order of their keywords. AutoZero comes first at 0.
		/// </summary>
		public const int AutoZero = 0;
		public const int Max = 1;
		public const int Min = 2;

		/// <summary>
		/// Max pairs with "max" and Min with "min", each code matching its constant.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "autoZero", 1, "max", 2, "min");

		internal AxisScaleAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "min" finds the entry paired with 2. Other text goes to ReportInvalidValue.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 12 values
	public class ConditionOperatorAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Twelve codes, 0 to 11, in alphabetical order of their keywords, so the negated forms sit
		/// apart from their opposites: Between is 1 and NotBetween is 9.
		/// </summary>
		public const int BeginsWith = 0;
		public const int Between = 1;
		public const int ContainsText = 2;
		public const int EndsWith = 3;
		public const int Equal = 4;
		public const int GreaterThan = 5;
		public const int GreaterThanOrEqual = 6;
		public const int LessThan = 7;
		public const int LessThanOrEqual = 8;
		public const int NotBetween = 9;
		public const int NotContains = 10;
		public const int NotEqual = 11;

		/// <summary>
		/// Pairs continue across line breaks; 5 ends one line and its keyword "greaterThan" begins
		/// the next. Keep each code next to its keyword when editing the list.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "beginsWith", 1, "between", 2, "containsText", 3, "endsWith", 4, "equal", 5,
				"greaterThan", 6, "greaterThanOrEqual", 7, "lessThan", 8, "lessThanOrEqual", 9, "notBetween",
				10, "notContains", 11, "notEqual");

		internal ConditionOperatorAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "notContains" finds the entry paired with 10. Any other text is reported.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 9 values
	public class NumberUnitAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Codes follow alphabetical order of the keywords, not magnitude. Billions is 0, Hundreds
		/// is 2 and Trillions is 8, so comparing two codes does not compare the sizes they name.
		/// </summary>
		public const int Billions = 0;
		public const int HundredMillions = 1;
		public const int Hundreds = 2;
		public const int HundredThousands = 3;
		public const int Millions = 4;
		public const int TenMillions = 5;
		public const int TenThousands = 6;
		public const int Thousands = 7;
		public const int Trillions = 8;

		/// <summary>
		/// Nine entries, 0 to 8, each keyword the lower-cased constant name.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "billions", 1, "hundredMillions", 2, "hundreds", 3, "hundredThousands",
				4, "millions", 5, "tenMillions", 6, "tenThousands", 7, "thousands", 8, "trillions");

		internal NumberUnitAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "thousands" finds the entry paired with 7. Other text is reported as invalid.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

	// 4 values
	public class ConnectorStyleAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Four codes, 0 to 3, in alphabetical order of their keywords. None is 2 here.
		/// </summary>
		public const int Curved = 0;
		public const int Elbow = 1;
		public const int None = 2;
		public const int Straight = 3;

		/// <summary>
		/// Each keyword is the lower-cased constant name.
		/// </summary>
		private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> valueMap =
			Dalronia.Xml.AttributeFactory.CreateAttributeMap(0, "curved", 1, "elbow", 2, "none", 3, "straight");

		internal ConnectorStyleAttribute(Tag elementTag, Tag attributeTag)
			: base(elementTag, attributeTag)
		{
		}

		public override void Parse(ParseContext context, Dalronia.Xml.IXmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			// "elbow" finds the entry paired with 1. Any other value goes to ReportInvalidValue.
			if (!TryReadKeyword(context, node, valueMap))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}
}

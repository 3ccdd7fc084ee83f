/*
 * Declares eight attribute parsers that share one pattern: each class fixes a set of integer
 * constants, builds valueMap from alternating constant and token pairs through
 * AttributeFactory.CreateAttributeMap, and overrides Parse to hand that map to the base
 * CssAttributeParser Parse. When the base call returns false because the text matched no token,
 * Parse calls ReportInvalidValue with the same context, node, line info and tree. The constants
 * are scoped to their class, so equal names such as Bottom, Left or None carry different numbers
 * in different classes and must not be compared across them.
 */
using System;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using MappedAttribute = Dalronia.Xml.IAttribute;
	/// <summary>
	/// Nine label positions, numbered 0 to 8, read from short tokens such as "bl" for BottomLeft
	/// and "ctr" for Center.
	/// </summary>
	public class LabelPosition : EnumAttributeBase
	{
		public const Int32 Bottom       = 0;
		public const Int32 BottomLeft   = 1;
		public const Int32 BottomRight  = 2;
		public const Int32 Center       = 3;
		public const Int32 Left         = 4;
		public const Int32 Right        = 5;
		public const Int32 Top          = 6;
		public const Int32 TopLeft      = 7;
		public const Int32 TopRight     = 8;
        
        /// <summary>
        /// The map is an instance field, so every LabelPosition built through the internal
        /// constructor creates its own copy of these nine pairs.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    Bottom       , "b"   ,
		    BottomLeft   , "bl"      ,
		    BottomRight  , "br"   ,
		    Center       , "ctr"    ,
		    Left         , "l"   ,
		    Right        , "r"   ,
		    Top          , "t"   ,
		    TopLeft      , "tl"      ,
		    TopRight     , "tr"      
		);


		/// <summary>
		/// Both tags go straight to the base constructor; the class adds no state beyond valueMap.
		/// </summary>
		internal LabelPosition(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		/// <summary>
		/// Only the nine listed tokens have entries; text that matches none of them makes the base
		/// call fail and is then reported.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
	/// <summary>
	/// Seven annotation kinds whose tokens are one or two letters; "a", "aa" and "ad" are separate
	/// keys, so "aa" gives AddAll 1, not Add 0.
	/// </summary>
	public class AnnotationKind : EnumAttributeBase
	{
		public const Int32 Add      = 0;
		public const Int32 AddAll   = 1;
		public const Int32 AddDown  = 2;
		public const Int32 Down     = 3;
		public const Int32 NoAdd    = 4;
		public const Int32 NoDown   = 5;
		public const Int32 Up       = 6;
        
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    Add      , "a"   ,
		    AddAll   , "aa"      ,
		    AddDown  , "ad"   ,
		    Down     , "d"    ,
		    NoAdd    , "na"   ,
		    NoDown   , "nd"   ,
		    Up       , "u"      
		);


		internal AnnotationKind(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		/// <summary>
		/// A token outside the seven, such as "up" where the map holds "u", fails in the base Parse
		/// and is reported.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
	/// <summary>
	/// Three sizes with abbreviated tokens "lg", "med" and "sm", numbered 0 to 2.
	/// </summary>
	public class ElementSize : EnumAttributeBase
	{
		public const Int32 Large     = 0;
		public const Int32 Medium    = 1;
		public const Int32 Small     = 2;
        
        /// <summary>
        /// Pairs list the constant and then the token, the order CreateAttributeMap receives in
        /// every class here.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    Large     , "lg"   ,
		    Medium    , "med"      ,
		    Small     , "sm"      
		);


		internal ElementSize(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
	/// <summary>
	/// Seventeen color names numbered 0 to 16 in the order listed; None, 13, sits among the colors
	/// and is a value the attribute can hold, not an absent color.
	/// </summary>
	public class ColorName : EnumAttributeBase
	{
		public const Int32 Black         = 0;
		public const Int32 Blue          = 1;
		public const Int32 Cyan          = 2;
		public const Int32 DarkBlue      = 3;
		public const Int32 DarkCyan      = 4;
		public const Int32 DarkGray      = 5;
		public const Int32 DarkGreen     = 6;
		public const Int32 DarkMagenta   = 7;
		public const Int32 DarkRed       = 8;
		public const Int32 DarkYellow    = 9;
		public const Int32 Green         = 10;
		public const Int32 LightGray     = 11;
		public const Int32 Magenta       = 12;
		public const Int32 None          = 13;
		public const Int32 Red           = 14;
		public const Int32 White         = 15;
		public const Int32 Yellow        = 16;
        
        /// <summary>
        /// Tokens use lower camel case, such as "darkBlue" and "lightGray". A new color needs a
        /// constant and a pair here, and inserting one in the middle instead of appending shifts
        /// every later number.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
			Black         , "black"   ,
		    Blue          , "blue"      ,
		    Cyan          , "cyan"   ,
		    DarkBlue      , "darkBlue"    ,
		    DarkCyan      , "darkCyan"   ,
		    DarkGray      , "darkGray"   ,
		    DarkGreen     , "darkGreen"   ,
		    DarkMagenta   , "darkMagenta"   ,
		    DarkRed       , "darkRed"   ,
		    DarkYellow    , "darkYellow"   ,
		    Green         , "green"   ,
		    LightGray     , "lightGray"   ,
		    Magenta       , "magenta"   ,
		    None          , "none"   ,
		    Red           , "red"   ,
		    White         , "white"   ,
		    Yellow        , "yellow"      
		);


		internal ColorName(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
	/// <summary>
	/// Two modes: "auto" gives 0 and "custom" gives 1.
	/// </summary>
	public class SizeMode : EnumAttributeBase
	{
		public const Int32 Auto     = 0;
		public const Int32 Custom   = 1;
        
        /// <summary>
        /// With only two entries, any text other than these two tokens goes to ReportInvalidValue.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    Auto     , "auto"   ,
		    Custom   , "custom"      
		);


		internal SizeMode(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
	/// <summary>
	/// Four pivot axes numbered 0 to 3; each token is the constant name with a lowercase first
	/// letter.
	/// </summary>
	public class PivotAxis : EnumAttributeBase
	{
		public const Int32 AxisCol    = 0;
		public const Int32 AxisPage   = 1;
		public const Int32 AxisRow    = 2;
		public const Int32 AxisValues = 3;
        
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
		    AxisCol    , "axisCol"   ,
		    AxisPage   , "axisPage"      ,
		    AxisRow    , "axisRow"   ,
		    AxisValues , "axisValues"      
		);


		internal PivotAxis(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		/// <summary>
		/// A successful match leaves all the work to the base Parse; this override adds only the
		/// error report.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
	/// <summary>
	/// Sixty-four layout parameters numbered 0 to 63 with no gaps, covering edges, margins,
	/// offsets, font sizes, spacing and twenty-six user slots.
	/// </summary>
	public class LayoutParameter : EnumAttributeBase
	{
		/// <summary>
		/// Tokens do not always follow the constant names: Bottom is "b", BottomMargin is "bMarg",
		/// Height is "h" and Width is "w", so check the map rather than the name when matching
		/// input.
		/// </summary>
		public const Int32 AlignOff      = 0;
		public const Int32 Bottom        = 1;
		public const Int32 BegMarg       = 2;
		public const Int32 BegPad        = 3;
		public const Int32 BendDist      = 4;
		public const Int32 BottomMargin  = 5;
		public const Int32 BottomOffset  = 6;
		public const Int32 ConnDist      = 7;
		public const Int32 CtrX          = 8;
		public const Int32 CtrXOff       = 9;
		public const Int32 CtrY          = 10;
		public const Int32 CtrYOff       = 11;
		public const Int32 Diam          = 12;
		public const Int32 EndMarg       = 13;
		public const Int32 EndPad        = 14;
		public const Int32 Height        = 15;
		public const Int32 HArH          = 16;
		public const Int32 HOff          = 17;
		public const Int32 Left          = 18;
		public const Int32 LeftMargin    = 19;
		public const Int32 LeftOffset    = 20;
		public const Int32 None          = 21;
		public const Int32 PrimFontSz    = 22;
		public const Int32 PyraAcctRatio = 23;
		public const Int32 Right         = 24;
		public const Int32 RightMargin   = 25;
		public const Int32 RightOffset   = 26;
		public const Int32 SecFontSz     = 27;
		public const Int32 SecSibSp      = 28;
		public const Int32 SibSp         = 29;
		public const Int32 Sp            = 30;
		public const Int32 StemThick     = 31;
		public const Int32 Top           = 32;
		public const Int32 TopMargin     = 33;
		public const Int32 TopOffset     = 34;
		/// <summary>
		/// UserA through UserZ take 35 to 60 in letter order; Width, WArH and WOff follow at 61 to
		/// 63.
		/// </summary>
		public const Int32 UserA = 35;
		public const Int32 UserB = 36;
		public const Int32 UserC = 37;
		public const Int32 UserD = 38;
		public const Int32 UserE = 39;
		public const Int32 UserF = 40;
		public const Int32 UserG = 41;
		public const Int32 UserH = 42;
		public const Int32 UserI = 43;
		public const Int32 UserJ = 44;
		public const Int32 UserK = 45;
		public const Int32 UserL = 46;
		public const Int32 UserM = 47;
		public const Int32 UserN = 48;
		public const Int32 UserO = 49;
		public const Int32 UserP = 50;
		public const Int32 UserQ = 51;
		public const Int32 UserR = 52;
		public const Int32 UserS = 53;
		public const Int32 UserT = 54;
		public const Int32 UserU = 55;
		public const Int32 UserV = 56;
		public const Int32 UserW = 57;
		public const Int32 UserX = 58;
		public const Int32 UserY = 59;
		public const Int32 UserZ = 60;
		public const Int32 Width = 61;
		public const Int32 WArH  = 62;
		public const Int32 WOff  = 63;
        
        /// <summary>
        /// The single-letter tokens "b", "l", "r", "t", "h" and "w" are keys separate from the
        /// longer ones that start with the same letter, so "bOff" gives BottomOffset 6, never
        /// Bottom 1.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<MappedAttribute> valueMap = AttributeFactory.CreateAttributeMap
		(
			AlignOff      , "alignOff"   ,
		    Bottom        , "b"      ,
		    BegMarg       , "begMarg"   ,
		    BegPad        , "begPad"      ,
		    BendDist      , "bendDist"   ,
		    BottomMargin  , "bMarg"   ,
		    BottomOffset  , "bOff"   ,
		    ConnDist      , "connDist"   ,
		    CtrX          , "ctrX"   ,
		    CtrXOff       , "ctrXOff"      ,
		    CtrY          , "ctrY"   ,
		    CtrYOff       , "ctrYOff"      ,
		    Diam          , "diam"   ,
		    EndMarg       , "endMarg"      ,
		    EndPad        , "endPad"   ,
		    Height        , "h"   ,
		    HArH          , "hArH"   ,
		    HOff          , "hOff"   ,
		    Left          , "l"   ,
		    LeftMargin    , "lMarg"      ,
		    LeftOffset    , "lOff"   ,
		    None          , "none"   ,
		    PrimFontSz    , "primFontSz"      ,
		    PyraAcctRatio , "pyraAcctRatio"   ,
		    Right         , "r"   ,
		    RightMargin   , "rMarg"   ,
		    RightOffset   , "rOff"      ,
		    SecFontSz     , "secFontSz"   ,
		    SecSibSp      , "secSibSp"   ,
		    SibSp         , "sibSp"   ,
		    Sp            , "sp"   ,
		    StemThick     , "stemThick"   ,
		    Top           , "t"   ,
		    TopMargin     , "tMarg"   ,
		    TopOffset     , "tOff"      ,
		    UserA , "userA"   ,
		    UserB , "userB"      ,
		    UserC , "userC"      ,
		    UserD , "userD"      ,
		    UserE , "userE"      ,
		    UserF , "userF"      ,
		    UserG , "userG"      ,
		    UserH , "userH"      ,
		    UserI , "userI"      ,
		    UserJ , "userJ"      ,
		    UserK , "userK"      ,
		    UserL , "userL"      ,
		    UserM , "userM"      ,
		    UserN , "userN"      ,
		    UserO , "userO"      ,
		    UserP , "userP"      ,
		    UserQ , "userQ"      ,
		    UserR , "userR"      ,
		    UserS , "userS"      ,
		    UserT , "userT"      ,
		    UserU , "userU"      ,
		    UserV , "userV"      ,
		    UserW , "userW"      ,
		    UserX , "userX"      ,
		    UserY , "userY"      ,
		    UserZ , "userZ"      ,
		    Width , "w"      ,
		    WArH  , "wArH"      ,
		    WOff  , "wOff"      
		);


		internal LayoutParameter(Tag sTag, Tag pTag) : base(sTag, pTag) { }


		/// <summary>
		/// As in the other parsers, the base Parse searches this 64-entry map and a miss is
		/// reported through ReportInvalidValue.
		/// </summary>
		public override void Parse(ParseContext context, IXmlNode attr, IXmlLineInfo li, XmlTree tree)
		{
			if (!Parse(context, attr, valueMap))
			{
			    ReportInvalidValue(context, attr, li, tree);
			}
		}
	}
}

/*
 * Parses a slide layout keyword into one of 36 integer codes, 0 to 35, published as constants. The
 * keyword map is built for each instance from number and keyword pairs, and Parse reports an
 * invalid value when TryReadKeyword finds no match. Codes follow the ordinal order of the keyword
 * strings; the constant names often differ from the keywords and give no hint of that order.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	public class SlideLayoutType : EnumAttributeBase
	{
		/// <summary>
		/// Each pair's number must equal the constant for the same layout; for instance twoObjAndTx
		/// is 23 and so is TwoObjectsAndText. A keyword added here needs a matching constant below.
		/// </summary>
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "blank",
			1, "chart",
		  2, "chartAndTx",
			3, "clipArtAndTx",
		  4, "clipArtAndVertTx",
			5, "cust",
		  6, "dgm",
			7, "fourObj",
		  8, "mediaAndTx",
			9, "obj",
		  10, "objAndTwoObj",
			11, "objAndTx",
		  12, "objOnly",
			13, "objOverTx",
		  14, "objTx",
			15, "picTx",
		  16, "secHead",
			17, "tbl",
		  18, "title",
			19, "titleOnly",
		  20, "twoColTx",
			21, "twoObj",
		  22, "twoObjAndObj",
			23, "twoObjAndTx",
		  24, "twoObjOverTx",
			25, "twoTxTwoObj",
		  26, "tx",
			27, "txAndChart",
		  28, "txAndClipArt",
			29, "txAndMedia",
		  30, "txAndObj",
			31, "txAndTwoObj",
		  32, "txOverObj",
			33, "vertTitleAndTx",
		  34, "vertTitleAndTxOverChart",
			35, "vertTx");

		public const int Blank = 0;
		public const int Chart = 1;
		public const int ChartAndText = 2;
		public const int ClipArtAndText = 3;
		public const int ClipArtAndVertText = 4;
		/// <summary>
		/// cust pairs with Custom, and dgm, at 6, with Diagram.
		/// </summary>
		public const int Custom = 5;
		public const int Diagram = 6;
		public const int FourObjects = 7;
		public const int MediaAndText = 8;
		/// <summary>
		/// obj pairs with SingleObject, while objOnly pairs with ObjectOnly (12).
		/// </summary>
		public const int SingleObject = 9;
		public const int ObjectAndTwoObjects = 10;
		public const int ObjectAndText = 11;
		public const int ObjectOnly = 12;
		public const int ObjectOverText = 13;
		public const int ObjectText = 14;
		public const int PictureText = 15;
		public const int SectionHeader = 16;
		public const int Table = 17;
		public const int Title = 18;
		public const int TitleOnly = 19;
		public const int TwoColumnText = 20;
		public const int TwoObjects = 21;
		public const int TwoObjectsAndObject = 22;
		public const int TwoObjectsAndText = 23;
		public const int TwoObjectsOverText = 24;
		public const int TwoTextTwoObjects = 25;
		public const int Text = 26;
		public const int TextAndChart = 27;
		public const int TextAndClipArt = 28;
		public const int TextAndMedia = 29;
		public const int TextAndObject = 30;
		public const int TextAndTwoObjects = 31;
		public const int TextOverObject = 32;
		public const int VerticalTitleAndText = 33;
		public const int VerticalTitleAndTextOverChart = 34;
		public const int VerticalText = 35;

		/// <summary>
		/// Internal constructor: only code in this assembly can create one.
		/// </summary>
		internal SlideLayoutType(Tag tag, Tag ownerTag) : base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node,
															 System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, keywords))
				ReportInvalidValue(context, node, lineInfo, tree);
		}
	}

}

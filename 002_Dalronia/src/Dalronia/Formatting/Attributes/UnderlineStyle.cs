/*
 * Parses an underline keyword into one of 18 codes, 0 to 17, in the keywords' ordinal order. Parse
 * checks the value against the instance's map and reports an invalid value when TryReadKeyword
 * fails.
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
	public class UnderlineStyle : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "dash",
			1, "dashHeavy",
		  2, "dashLong",
			3, "dashLongHeavy",
		  4, "dbl",
			5, "dotDash",
		  6, "dotDashHeavy",
			7, "dotDotDash",
		  8, "dotDotDashHeavy",
			9, "dotted",
		  10, "dottedHeavy",
			11, "heavy",
		  12, "none",
			13, "sng",
		  14, "wavy",
			15, "wavyDbl",
		  16, "wavyHeavy",
			17, "words");

		public const int Dash = 0;
		public const int DashHeavy = 1;
		public const int DashLong = 2;
		public const int DashLongHeavy = 3;
		/// <summary>
		/// dbl pairs with DoubleLine (4), sng with Single (13) and wavyDbl with WavyDouble (15);
		/// match by number, not by name.
		/// </summary>
		public const int DoubleLine = 4;
		public const int DotDash = 5;
		public const int DotDashHeavy = 6;
		public const int DotDotDash = 7;
		public const int DotDotDashHeavy = 8;
		public const int Dotted = 9;
		public const int DottedHeavy = 10;
		public const int Heavy = 11;
		/// <summary>
		/// None is 12 and code 0 is Dash, so an int's default of zero is not the no-underline
		/// value.
		/// </summary>
		public const int None = 12;
		public const int Single = 13;
		public const int Wavy = 14;
		public const int WavyDouble = 15;
		public const int WavyHeavy = 16;
		public const int Words = 17;

		internal UnderlineStyle(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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

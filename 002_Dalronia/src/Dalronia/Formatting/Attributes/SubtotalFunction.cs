/*
 * Reads a subtotal function keyword into one of 15 codes, 0 to 14, in the keywords' ordinal order.
 * Parse tries the keyword map and calls ReportInvalidValue with the same arguments when no keyword
 * matches.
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
	public class SubtotalFunction : EnumAttributeBase
	{
		private readonly StringKeyDictionary<KeywordAttribute> keywords = AttributeFactory.CreateAttributeMap(

			0, "avg",
			1, "blank",
		  2, "count",
			3, "countA",
		  4, "data",
			5, "default",
		  6, "grand",
			7, "max",
		  8, "min",
			9, "product",
		  10, "stdDev",
			11, "stdDevP",
		  12, "sum",
			13, "var",
		  14, "varP");

		/// <summary>
		/// avg pairs with Average (0); most other constants keep their keyword's spelling, for
		/// example countA is 3 and varP is 14.
		/// </summary>
		public const int Average = 0;
		public const int Blank = 1;
		public const int Count = 2;
		public const int CountA = 3;
		public const int Data = 4;
		/// <summary>
		/// Default is 5, so a code of 0 is Average, not the default function.
		/// </summary>
		public const int Default = 5;
		public const int Grand = 6;
		public const int Max = 7;
		public const int Min = 8;
		public const int Product = 9;
		public const int StdDev = 10;
		public const int StdDevP = 11;
		public const int Sum = 12;
		public const int Var = 13;
		public const int VarP = 14;

		internal SubtotalFunction(Tag tag, Tag ownerTag) : base(tag, ownerTag)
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

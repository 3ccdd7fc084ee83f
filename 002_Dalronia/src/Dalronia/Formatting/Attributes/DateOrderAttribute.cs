/*
 * Reads a date-order attribute from a fixed set of ten keywords. Parse tries the keyword table,
 * and when the text matches none of the keywords it hands the node to the base class's
 * invalid-value report.
 */
namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using NamedValueAttribute = Dalronia.Xml.IAttribute;
    using Dalronia.Collections;
    using Dalronia.Xml;
    using System.Xml;

	public class DateOrderAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Entries alternate number then keyword, and the numbers run from 0 to 9 in listed order.
		/// For example, MDY is paired with 4, which equals Mdy. When a keyword is added here, the
		/// constants below need a matching change.
		/// </summary>
		private readonly StringKeyDictionary<NamedValueAttribute> values = AttributeFactory.CreateAttributesUnordered(new object[] {
			0,
			"DMY",
			1,
			"DYM",
			2,
			"EMD",
			3,
			"general",
			4,
			"MDY",
			5,
			"MYD",
			6,
			"skip",
			7,
			"text",
			8,
			"YDM",
			9,
			"YMD"
		});
		public const int Dmy = 0;
		public const int Dym = 1;
		public const int Emd = 2;
		public const int General = 3;
		public const int Mdy = 4;
		public const int Myd = 5;
		public const int Skip = 6;
		public const int Text = 7;
		public const int Ydm = 8;
		public const int Ymd = 9;

		internal DateOrderAttribute(Tag elementTag, Tag attributeTag) :
			base(elementTag, attributeTag)
		{
		}
		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}

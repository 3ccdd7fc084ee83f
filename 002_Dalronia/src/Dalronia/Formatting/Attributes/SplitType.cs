/*
 * Reads one of five split-type keywords into a code and reports unmatched values as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class SplitType : EnumAttributeBase
	{
		public const int Auto = 0;
		public const int Custom = 1;
		public const int Percentage = 2;
		public const int Position = 3;
		public const int Value = 4;

		/// <summary>
		/// Most keywords are shortened from the constant names: "cust" gives 1 (Custom), "pos"
		/// gives 3 (Position) and "val" gives 4 (Value). "auto" and "percent" are not shortened.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "auto",
			1, "cust",
			2, "percent",
			3, "pos",
			4, "val"
			);

		internal SplitType(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, Dalronia.Xml.XmlTree tree)
		{
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}

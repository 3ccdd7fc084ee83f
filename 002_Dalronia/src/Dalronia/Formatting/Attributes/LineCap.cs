/*
 * Reads one of three line-cap keywords into a code and reports others as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class LineCap : EnumAttributeBase
	{
		public const int Flat = 0;
		public const int Round = 1;
		public const int Square = 2;

		/// <summary>
		/// Keywords are abbreviated compared with the constants: "rnd" gives 1 (Round) and "sq"
		/// gives 2 (Square). Only these spellings are listed as keys.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "flat",
			1, "rnd",
			2, "sq"
			);

		internal LineCap(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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

/*
 * Maps a text-qualifier keyword to code 0, 1 or 2 and reports other values as invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class TextQualifier : EnumAttributeBase
	{
		public const int DoubleQuote = 0;
		public const int None = 1;
		public const int SingleQuote = 2;

		/// <summary>
		/// Keywords are in alphabetical order, which is why None (1) sits between the two quote
		/// codes; "singleQuote" gives 2.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "doubleQuote",
			1, "none",
			2, "singleQuote"
			);

		internal TextQualifier(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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

/*
 * Reads a phonetic-conversion keyword into one of four codes and reports unmatched text as
 * invalid.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using EnumValueAttribute = Dalronia.Xml.IAttribute;
	public class PhoneticType : EnumAttributeBase
	{
		public const int FullwidthKatakana = 0;
		public const int HalfwidthKatakana = 1;
		public const int Hiragana = 2;
		public const int NoConversion = 3;

		/// <summary>
		/// Three keywords start in lower case, but "Hiragana" (code 2) starts with a capital. The
		/// spelling here is exactly what the lookup is given, and the codes still follow
		/// alphabetical order when case is ignored.
		/// </summary>
		private readonly Collections.StringKeyDictionary<EnumValueAttribute> values = AttributeFactory.CreateAttributeMap(
			0, "fullwidthKatakana",
			1, "halfwidthKatakana",
			2, "Hiragana",
			3, "noConversion"
			);

		internal PhoneticType(Tag defaultTag, Tag alternateTag) : base(defaultTag, alternateTag)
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

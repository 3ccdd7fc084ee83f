/*
 * Reads an attribute that accepts only the keywords rsaAES and rsaFull. Parse looks the text up in
 * the keyword table, and on a miss it passes the node to the base class's invalid-value report.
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

	public class CryptoProviderAttribute : EnumAttributeBase
	{
		/// <summary>
		/// Entries alternate number then keyword, so rsaAES maps to 0 and rsaFull to 1, the same
		/// numbers as RsaAes and RsaFull.
		/// </summary>
		private readonly StringKeyDictionary<NamedValueAttribute> values = AttributeFactory.CreateAttributesUnordered(new object[] {
			0,
			"rsaAES",
			1,
			"rsaFull"
		});
		public const int RsaAes = 0;
		public const int RsaFull = 1;

		internal CryptoProviderAttribute(Tag elementTag, Tag attributeTag) :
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

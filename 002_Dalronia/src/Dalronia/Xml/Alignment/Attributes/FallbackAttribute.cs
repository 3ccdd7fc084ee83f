/*
 * Parses an integer attribute and reports any value that cannot be read as an integer as invalid.
 * The integer given to the constructor serves as the parser's default value.
 */
using Dalronia.Xml.Css;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	internal class FallbackAttribute : CssAttributeParser
	{
		private readonly IntegerAttribute defaultValue;
		internal FallbackAttribute(Tag name, Tag alternateName, IntegerAttribute defaultValue)
			: base(name, alternateName)
		{
			this.defaultValue = defaultValue;
		}

		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree document)
		{
			// Unlike the keyword parsers, this one makes no second attempt with a normalized copy.
			if (!TryReadInteger(input, node))
			{
                ReportInvalidValue(input, node, lineInfo, document);
			}
		}

		protected override IAttributeValue DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
	}
}

/*
 * Parses an inherited rule thickness that defaults to 1 in Absolute2 units.
 */
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
    public class RuleThicknessAttribute : AttributeBase
    {
		public RuleThicknessAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag)
		{
			this.DefaultValue = new LengthValue(1d, AttributeKind.Absolute2);
			this.Inherited = true;
		}

		#region Parsing

		public override void Parse(XmlContext reader, XmlNode2 param, System.Xml.IXmlLineInfo info, XmlParseInfo source)
		{
			// Only a value that ParsePositiveLength accepts is taken; percentages and keywords are
			// not tried, so they raise a warning.
			if (!ParsePositiveLength(reader, param))
			{
				ParseWarning(reader, param, info, source);
			}
		}

		#endregion
    }
}

/*
 * Accepts only an identifier as the attribute value and reports any other value as invalid.
 */
namespace Dalronia.Xml.Layout.Attributes {
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
  //==============================================================================
  using System.Xml;
  using System.Xml.Schema;
  //==============================================================================
  public class NameAttribute : AttributeBase {
    public NameAttribute(Tag tagBefore, Tag tagAfter) : base(tagBefore, tagAfter) {
    }
    public override void Parse(XmlContext valueText, XmlNode2 element, IXmlLineInfo lineReader, XmlParseInfo termChars) {
        // Nothing further happens after a successful read; unlike FlagAttribute2, no flags are
        // applied, and a failure only triggers the invalid-value report.
        if(!TryReadIdentifier(valueText, element)) {
          ReportInvalidValue(valueText, element, lineReader, termChars);
        }
    }
  }
  //==============================================================================
}

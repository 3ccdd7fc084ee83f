namespace Dalronia.Xml.Layout.Attributes {
  //==============================================================================
  using System.Xml;
  using System.Xml.Schema;
  //==============================================================================
  public class NameAttribute : AttributeBase {
    public NameAttribute(Tag tagBefore, Tag tagAfter) : base(tagBefore, tagAfter) {
    }
    /// <summary>
    /// Only an identifier is accepted; any other text goes to ReportUnknownValue.
    /// </summary>
    public override void Parse(XmlContext valueText, XmlNode2 element, IXmlLineInfo lineReader, XmlParseInfo termChars) {
        if(!TryReadIdentifier(valueText, element)) {
          ReportUnknownValue(valueText, element, lineReader, termChars);
        }
    }
  }
  //==============================================================================
}

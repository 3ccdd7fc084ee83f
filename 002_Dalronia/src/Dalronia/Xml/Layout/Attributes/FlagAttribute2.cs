/*
 * Accepts inherit or a length for this attribute. On success it marks the element by setting a bit
 * in its Depth field.
 */
namespace Dalronia.Xml.Layout.Attributes {
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
  //==============================================================================
  using System.Xml;
  using System.Xml.Schema;
  //------------------------------------------------------------------------------
  public class FlagAttribute2 : AttributeBase {
    public FlagAttribute2(Tag tagBefore, Tag tagAfter) : base(tagBefore, tagAfter) {
    }
    public override void Parse(XmlContext valueText, XmlNode2 element, IXmlLineInfo lineReader, XmlParseInfo termChars) {
      // Inherit is tried first. If neither form matches, the error is reported and the return
      // skips ApplyFlags, so the bit stays unset.
      if (!TryReadInherit(valueText, element) && !TryReadLength(valueText, element)) {
        ReportInvalidValue(valueText, element, lineReader, termChars);
        return;
      }
      ApplyFlags(element);
    }
    public override void ApplyFlags(XmlNode2 element) {
      // OR sets only the bit with value 8 and keeps the other bits, so applying it again changes
      // nothing.
      element.Depth |= 8;
    }
  }
  //==============================================================================
}

/*
 * Accepts only a bare number, as read by TryReadNumberOnly, and reports anything else as invalid;
 * the initial value is the number 1.
 */
using Dalronia.Xml;

namespace Dalronia.Xml.Layout.Attributes {
  public class DefaultLengthAttribute2 : AttributeBase {
    public DefaultLengthAttribute2(Tag namespaceName, Tag localName) : base(namespaceName, localName) {
      InitialValue = new Dalronia.Xml.Attributes.NumberAttribute(1);
    }

    public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadNumberOnly(context, node))
        ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

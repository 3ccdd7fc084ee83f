using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes {
  /// <summary>
  /// Marked inherited in the constructor, and its value is parsed as a CSS color name or value.
  /// </summary>
  public class ForcedAttribute : AttributeBase {
    public ForcedAttribute(Tag namespaceName, Tag localName) : base(namespaceName, localName) {
      Inherited = true;
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadColorComplete(context, node, Styles.CssColorTable.Colors))
        ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

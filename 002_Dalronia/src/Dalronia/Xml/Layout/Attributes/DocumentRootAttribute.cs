/*
 * Accepts the single keyword document-root, which is constant 1 and also the initial value, or
 * else an expression.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
  public class DocumentRootAttribute : AttributeBase {
    public const int DocumentRoot = 1;

    readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "document-root");

    internal DocumentRootAttribute(Tag namespaceName, Tag localName) : base(namespaceName, localName) {
      InitialValue = values["document-root"];
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      // The keyword is tried first, so the literal document-root never reaches the expression
      // reader; the value is reported only when both readers fail.
      if (!TryReadKeyword(context, node, values) && !TryReadExpression(context, node))
        ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

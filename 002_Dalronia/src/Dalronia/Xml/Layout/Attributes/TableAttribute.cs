/*
 * Parses a table value from the keywords table, table-fragment and page. The map is built with the
 * literals 1, 2 and 3, which match the constants Table, TableFragment and Page. The initial value
 * is table, and other words are reported as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
  public class TableAttribute : AttributeBase {
    public const int Table = 1;
    public const int TableFragment = 2;
    public const int Page = 3;

    readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(1, "table", 2, "table-fragment", 3, "page");

    internal TableAttribute(Tag namespaceName, Tag localName) : base(namespaceName, localName) {
      InitialValue = values["table"];
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadKeyword(context, node, values))
        ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

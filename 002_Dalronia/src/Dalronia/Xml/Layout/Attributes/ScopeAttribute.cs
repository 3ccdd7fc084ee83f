/*
 * Parses a scope value from six keywords (inherit, only, first, last, rest and any), mapped to the
 * constants 0 to 5, with any (5) as the initial value; other words are reported as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
  public class ScopeAttribute : AttributeBase {
    public const int Inherit = 0;
    public const int Only = 1;
    public const int First = 2;
    public const int Last = 3;
    public const int Rest = 4;
    public const int Any = 5;

    readonly StringKeyDictionary<AttributeValue> values
      = AttributeFactory.CreateAttributeMap(Inherit, "inherit", Only, "only", First, "first", Last, "last", Rest, "rest", Any, "any");

    internal ScopeAttribute(Tag namespaceName, Tag localName) : base(namespaceName, localName) {
      InitialValue = values["any"];
    }

    /// <summary>
    /// Only keywords from the map are accepted here; there is no number or expression fallback.
    /// </summary>
    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadKeyword(context, node, values))
        ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

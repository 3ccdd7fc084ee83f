/*
 * Parses a break value from nine keywords, inherit through none, mapped to the constants 0 to 8; a
 * word outside the map is reported as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;
using System.Xml;

namespace Dalronia.Xml.Layout.Attributes {
	using AttributeValue = Dalronia.Xml.IAttribute;
  public class BreakAttribute : AttributeBase {
    public const int Inherit = 0;
    public const int Before = 1;
    public const int Start = 2;
    public const int End = 3;
    public const int Left = 4;
    public const int Right = 5;
    public const int Inside = 6;
    public const int Outside = 7;
    public const int None = 8;

    readonly StringKeyDictionary<AttributeValue> values
      = AttributeFactory.CreateAttributeMap(Inherit, "inherit", Before, "before", Start, "start", End, "end", Left, "left", Right, "right", Inside, "inside", Outside, "outside", None, "none");

    internal BreakAttribute(Tag namespaceName, Tag localName) : base(namespaceName, localName) {
      // The initial value is looked up by keyword in the same map, so the default is the "none"
      // entry (constant 8) rather than a separately built value.
      InitialValue = values["none"];
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadKeyword(context, node, values))
        ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

/*
 * Parses an attribute whose value must be one of ten keywords, each paired with an integer code in
 * a map built per instance. Parse gives the node and that map to TryReadKeyword and calls
 * ReportInvalidValue when no keyword is read. The public constants carry the same codes as the
 * map, so code that reads the parsed value can compare it against them.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
  public class DiagramLayoutAttribute : EnumAttributeBase {
    public const int Composite = 0;
    public const int Connector = 1;
    public const int Cycle = 2;
    public const int HierarchyChild = 3;
    public const int HierarchyRoot = 4;
    public const int Linear = 5;
    public const int Pyramid = 6;
    public const int Snake = 7;
    public const int Spread = 8;
    public const int Text = 9;

    /// <summary>
    /// The integers here must stay equal to the constants above: for example "hierRoot" is paired
    /// with 4, which is HierarchyRoot. The keywords are abbreviated, so the input must read "conn",
    /// not "connector", to give Connector.
    /// </summary>
    private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(
      0, "composite",
      1, "conn",
      2, "cycle",
      3, "hierChild",
      4, "hierRoot",
      5, "lin",
      6, "pyra",
      7, "snake",
      8, "sp",
      9, "tx");

    internal DiagramLayoutAttribute(Tag tag, Tag parentTag)
      : base(tag, parentTag) {
    }

    public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
      if (!TryReadKeyword(context, node, values)) {
        ReportInvalidValue(context, node, lineInfo, tree);
      }
    }
  }
}

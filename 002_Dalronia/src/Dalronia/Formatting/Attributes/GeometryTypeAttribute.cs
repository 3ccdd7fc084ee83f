/*
 * Parses an attribute limited to four keywords, each mapped to an integer code. When
 * TryReadKeyword finds none of them in the node, ReportInvalidValue is called.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
  public class GeometryTypeAttribute : EnumAttributeBase {
    public const int Custom = 0; // Custom
    public const int None = 1; // None
    public const int Rect = 2; // Rectangular
    public const int Segments = 3; // Segmental

    /// <summary>
    /// Each code must match the constant of the same meaning above: "rect" gives 2, which is Rect.
    /// Adding a keyword needs both a new constant and a new pair here.
    /// </summary>
    private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(
			0, "custom",
			1, "none",
      2, "rect",
      3, "segments");

    internal GeometryTypeAttribute(Tag tag, Tag parentTag)
			: base(tag, parentTag) {
    }

    public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree) {
			if(!TryReadKeyword(context, node, values)) {
				ReportInvalidValue(context, node, lineInfo, tree);
			}
    }
  }
}

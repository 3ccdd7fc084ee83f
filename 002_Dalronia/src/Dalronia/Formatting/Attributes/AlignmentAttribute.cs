/*
 * Parses an alignment attribute limited to three tokens, each paired with one of the codes 0 to 2
 * that the public constants name: Center = 0 pairs with "ctr", Left = 1 with "l" and Right = 2
 * with "r".
 */
using System;
using Dalronia.Collections;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.Formatting.Attributes {
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using XmlValueAttribute = Dalronia.Xml.IAttribute;
public class AlignmentAttribute : EnumAttributeBase {
  public const Int32 Center = 0;
  public const Int32 Left = 1;
  public const Int32 Right = 2;

  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "ctr",
    1, "l",
    2, "r"});

  internal AlignmentAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    // Only the failure path needs the line info and the tree, so only ReportInvalidValue receives
    // them.
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

/*
 * Parses a label position attribute with four tokens, "above", "below", "left" and "right", mapped
 * to codes 0 to 3 as the constants name them. Parse hands the table to ReadValues and, when no
 * value is read, reports an invalid value with the line info.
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
public class LabelPositionAttribute : EnumAttributeBase {
  public const Int32 Above = 0;
  public const Int32 Below = 1;
  /// <summary>
  /// Left here is 2, unlike AlignmentAttribute.Left = 1, so codes from the two classes are not
  /// interchangeable.
  /// </summary>
  public const Int32 Left = 2;
  public const Int32 Right = 3;

  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "above",
    1, "below",
    2, "left",
    3, "right"});

  internal LabelPositionAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

/*
 * Parses a type filter attribute whose table holds a single token, "typeAny", with code 0, so any
 * other value goes to ReportInvalidValue.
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
public class TypeFilterAttribute : EnumAttributeBase {
  public const Int32 TypeAny = 0;

  /// <summary>
  /// With one pair, TypeAny = 0 is the only code ReadValues can find in this table.
  /// </summary>
  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "typeAny"});

  internal TypeFilterAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

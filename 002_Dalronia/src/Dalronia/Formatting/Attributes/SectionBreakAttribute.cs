/*
 * Parses a section break attribute accepting "continuous", "newPage" or "newSection", tied to
 * codes 0, 1 and 2. Parse tries these tokens through ReadValues and calls ReportInvalidValue only
 * when that returns false.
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
public class SectionBreakAttribute : EnumAttributeBase {
  public const Int32 Continuous = 0;
  public const Int32 NewPage = 1;
  public const Int32 NewSection = 2;

  /// <summary>
  /// Codes follow the constants; a new break kind needs both a constant and a pair here.
  /// </summary>
  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "continuous",
    1, "newPage",
    2, "newSection"});

  internal SectionBreakAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

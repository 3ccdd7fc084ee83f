/*
 * Parses a gap handling attribute that accepts "gap", "span" or "zero", matching the constants Gap
 * = 0, Span = 1 and Zero = 2. An unmatched token goes to ReportInvalidValue.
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
public class GapHandlingAttribute : EnumAttributeBase {
  public const Int32 Gap = 0;
  public const Int32 Span = 1;
  public const Int32 Zero = 2;

  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "gap",
    1, "span",
    2, "zero"});

  internal GapHandlingAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  /// <summary>
  /// A true result from ReadValues ends parsing; only otherwise are the line info and the tree
  /// used, for the report.
  /// </summary>
  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

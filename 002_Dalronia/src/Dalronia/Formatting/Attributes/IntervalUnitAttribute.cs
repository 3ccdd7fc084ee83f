/*
 * Parses an interval unit attribute from eight tokens, paired with codes 0 to 7 in alphabetical
 * order of the tokens rather than by the size of the unit, so Days = 0, Hours = 1 and Years = 7.
 * Parse tries the table through ReadValues and reports anything else as invalid.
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
public class IntervalUnitAttribute : EnumAttributeBase {
  public const Int32 Days = 0;
  public const Int32 Hours = 1;
  public const Int32 Minutes = 2;
  public const Int32 Months = 3;
  public const Int32 Quarters = 4;
  /// <summary>
  /// Range = 5 sits among the time units because "range" sorts between "quarters" and "seconds".
  /// </summary>
  public const Int32 Range = 5;
  public const Int32 Seconds = 6;
  public const Int32 Years = 7;

  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "days",
    1, "hours",
    2, "minutes",
    3, "months",
    4, "quarters",
    5, "range",
    6, "seconds",
    7, "years"});

  internal IntervalUnitAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

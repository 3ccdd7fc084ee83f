/*
 * Parses a data source type attribute with six tokens, "database" through "textFile", paired with
 * codes 0 to 5 in the order the constants list them. Parse passes the table to the inherited
 * ReadValues and reports an invalid value only when that returns false.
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
public class DataSourceTypeAttribute : EnumAttributeBase {
  public const Int32 Database = 0;
  public const Int32 Native = 1;
  public const Int32 Odbc = 2;
  public const Int32 Query = 3;
  public const Int32 Spreadsheet = 4;
  public const Int32 TextFile = 5;

  /// <summary>
  /// Each code here must equal its constant, e.g. TextFile = 5 with "textFile".
  /// </summary>
  private readonly StringKeyDictionary<XmlValueAttribute> values = AttributeFactory.CreateAttributeMap(new object[] {
    0, "database",
    1, "native",
    2, "odbc",
    3, "query",
    4, "spreadsheet",
    5, "textFile"});

  internal DataSourceTypeAttribute(Tag tag, Tag defaultContainer)
    : base(tag, defaultContainer) {}

  public override void Parse(ParseContext note, IXmlNode element, IXmlLineInfo line, XmlTree home) {
    if (ReadValues(note, element, values)) return;
    ReportInvalidValue(note, element, line, home);
  }
}
}

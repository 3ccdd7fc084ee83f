/*
 * Parses two attribute kinds: the leader length accepts the inherit form or a length, and the
 * column width accepts only a length. On a successful read, each parser returns at once. If no
 * read succeeds, the value is reported as invalid.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
  public class LeaderLengthAttribute : AttributeBase
  {
    public LeaderLengthAttribute(Tag name, Tag name2) : base(name, name2)
    {
    }

    public override void Parse(XmlContext value, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo asm)
    {
      if (TryReadInherit(value, node) == true)
        return;
      if (TryReadLength(value, node) == true)
        return;

      ReportInvalidValue(value, node, lineInfo, asm);
    }
  }

  public class ColumnWidthAttribute : AttributeBase
  {
    public ColumnWidthAttribute(Tag name, Tag name2) : base(name, name2)
    {
    }

    public override void Parse(XmlContext value, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo asm)
    {
      if (TryReadLength(value, node) == true)
        return;

      ReportInvalidValue(value, node, lineInfo, asm);
    }
  }

}

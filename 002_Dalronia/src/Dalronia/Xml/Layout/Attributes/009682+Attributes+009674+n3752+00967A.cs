namespace Dalronia.Xml.Layout.Attributes
{
  public class LeaderLengthAttribute : AttributeBase
  {
    public LeaderLengthAttribute(Tag name, Tag name2) : base(name, name2)
    {
    }

    public override void Parse(XmlContext value, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo asm)
    {
      // Inheritance is tried before a number; only when both fail is the value reported.
      if (TryReadInherit(value, node) == true)
        return;
      if (TryReadSingleNumber(value, node) == true)
        return;

      ReportUnknownValue(value, node, lineInfo, asm);
    }
  }

  public class ColumnWidthAttribute : AttributeBase
  {
    public ColumnWidthAttribute(Tag name, Tag name2) : base(name, name2)
    {
    }

    public override void Parse(XmlContext value, XmlNode2 node, System.Xml.IXmlLineInfo lineInfo, XmlParseInfo asm)
    {
      // Unlike leader length, no inherited value is accepted; only a single number passes.
      if (TryReadSingleNumber(value, node) == true)
        return;

      ReportUnknownValue(value, node, lineInfo, asm);
    }
  }

}

/*
 * Parses a tab stop kind from one of seven keywords, "bar" through "right", and stores it as an
 * integer from 1 to 7 in alphabetical keyword order. Any other value is reported as invalid.
 */
using System;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml;


namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using IAttribute = Dalronia.Xml.IAttribute;
  public class TabStopAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its keyword. Example: "decimal" maps to
    /// Decimal, which is 4.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        Bar, "bar",
        Center, "center",
        Clear, "clear",
        Decimal, "decimal",
        Left, "left",
        Num, "num",
        Right, "right" });

    /// <summary>
    /// The numbering starts at 1, so 0 matches no keyword.
    /// </summary>
    public const int Bar = 1;
    public const int Center = 2;
    public const int Clear = 3;
    public const int Decimal = 4;
    public const int Left = 5;
    public const int Num = 6;
    public const int Right = 7;

    internal TabStopAttribute(Tag tag, Tag tag2)
        : base(tag, tag2)
    {
    }

    /// <summary>
    /// ReportInvalidValue runs only when TryReadKeyword returns false for this map.
    /// </summary>
    public override void Parse(ParseContext reader, IXmlNode node, IXmlLineInfo xmlInfo, XmlTree tree)
    {
      if (TryReadKeyword(reader, node, values) == false)
      {
        ReportInvalidValue(reader, node, xmlInfo, tree);
      }
    }
  }
}

/*
 * Parses a tab alignment value given as a short keyword: "ctr", "dec", "l" or "r" map to Center 0,
 * Decimal 1, Left 2 and Right 3. Any other value is reported through ReportInvalidValue.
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
  public class TabAlignAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its short keyword. Full words such as
    /// "center" are not in this map.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        Center, "ctr",
        Decimal, "dec",
        Left, "l",
        Right, "r" });

    public const int Center = 0;
    public const int Decimal = 1;
    public const int Left = 2;
    public const int Right = 3;

    internal TabAlignAttribute(Tag tag, Tag tag2) : base(tag, tag2)
    {
    }

    /// <summary>
    /// Reports the value only when TryReadKeyword returns false.
    /// </summary>
    public override void Parse(ParseContext reader, IXmlNode node, IXmlLineInfo xmlInfo, XmlTree tree)
    {
      if (TryReadKeyword(reader, node, values) == false)
        ReportInvalidValue(reader, node, xmlInfo, tree);
    }
  }
}

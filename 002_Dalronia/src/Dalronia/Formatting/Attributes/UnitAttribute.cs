/*
 * Parses a unit keyword, "img" or "pt", and stores it as Image (0) or Point (1). Any other value
 * is reported through ReportInvalidValue.
 */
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
  public class UnitAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its keyword. Only these two abbreviations
    /// are listed.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        Image, "img",
        Point, "pt" });

    public const int Image = 0;
    public const int Point = 1;

    internal UnitAttribute(Tag tag, Tag tag2) : base(tag, tag2)
    {  }

    /// <summary>
    /// ReportInvalidValue runs only when TryReadKeyword returns false for this map.
    /// </summary>
    public override void Parse(ParseContext reader, IXmlNode node, IXmlLineInfo xmlInfo, XmlTree tree)
    {
      if (this.TryReadKeyword(reader, node, values) == false)
      {
        this.ReportInvalidValue(reader, node, xmlInfo, tree);
      }
    }
  }
}

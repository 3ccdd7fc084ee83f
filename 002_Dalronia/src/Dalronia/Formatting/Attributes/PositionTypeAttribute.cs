/*
 * Parses an attribute value that must be the keyword "fixed" or "relative" and stores it as Fixed
 * (0) or Relative (1). Any other value is reported through ReportInvalidValue.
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
  public class PositionTypeAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its keyword. A new map is built for every
    /// instance.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        Fixed, "fixed",
        Relative, "relative" });

    public const int Fixed = 0;
    public const int Relative = 1;

    internal PositionTypeAttribute(Tag tag, Tag tag2)
        : base(tag, tag2)
    {
    }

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

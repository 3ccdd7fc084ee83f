/*
 * Parses an attribute value that must be the keyword "External" or "Internal", written with a
 * capital first letter, and stores it as External (2) or Internal (1). Any other value is reported
 * as invalid.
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
  public class ReferenceTypeAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its keyword. The numbering starts at 1, not
    /// 0.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values =
      AttributeFactory.CreateAttributeMap(new object[] {
        External, "External",
        Internal, "Internal" });

    public const int External = 2;
    public const int Internal = 1;

    internal ReferenceTypeAttribute(Tag tag, Tag tag2)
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

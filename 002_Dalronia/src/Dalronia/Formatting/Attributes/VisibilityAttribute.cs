/*
 * Parses a visibility keyword, "always", "never" or "whenNotActive", and stores it as 0, 1 or 2.
 * Any other value is reported as invalid.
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
  public class VisibilityAttribute : EnumAttributeBase
  {
    /// <summary>
    /// Each pair in this map is a constant followed by its keyword. "whenNotActive" is in camel
    /// case.
    /// </summary>
    private readonly StringKeyDictionary<IAttribute> values = 
      AttributeFactory.CreateAttributeMap(new object[] {
        Always, "always",
        Never, "never",
        WhenNotActive, "whenNotActive" });

    public const int Always = 0;
    public const int Never = 1;
    public const int WhenNotActive = 2;

    internal VisibilityAttribute(Tag tag, Tag tag2)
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

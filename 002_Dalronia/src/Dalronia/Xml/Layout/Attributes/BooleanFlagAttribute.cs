/*
 * Parses true, false or inherit into codes 2, 1 and 0. The caller picks the default and whether
 * the attribute is inherited. The constructor turns the bool default into the map's own true or
 * false entry rather than building a new value.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
  using Dalronia.Collections;
  using Attributes;
  using Dalronia.Collections;
  using System.Xml;

  public class BooleanFlagAttribute : AttributeBase
  {
    public const int Inherit = 0;
    public const int False = 1;
    public const int True = 2;

    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      0, "inherit",
      1, "false",
      2, "true");

    internal BooleanFlagAttribute(Tag tag, Tag ownerTag, bool defaultValue, bool inherited)
      : base(tag, ownerTag)
    {
      this.Inherited = inherited;
      this.DefaultValue = keywords[defaultValue ? "true" : "false"];
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
    {
      if (!TryReadKeyword(context, node, keywords))
      {
        ReportInvalidValue(context, node, lineInfo, tree);
      }
    }
  }
}

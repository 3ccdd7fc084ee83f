/*
 * Parses show or hide into codes 1 and 2, defaulting to show. There is no inherit keyword and no
 * code 0, so any other text, inherit included, is reported as invalid.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
  using Dalronia.Collections;
  using Attributes;
  using Dalronia.Collections;
  using System.Xml;

  public class VisibilityAttribute : AttributeBase
  {
    public const int Show = 1;
    public const int Hide = 2;

    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      1, "show",
      2, "hide");

    internal VisibilityAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
      DefaultValue = keywords["show"];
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

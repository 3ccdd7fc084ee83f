/*
 * Parses a positioning keyword (inherit, auto, absolute or fixed), defaulting to auto. Parse calls
 * ApplyFlags only after a keyword is read, and ApplyFlags ORs 0x40 into the node's Depth. Other
 * bits are kept, repeating the call changes nothing, and an invalid value leaves Depth untouched.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
  using Dalronia.Collections;
  using Attributes;
  using Dalronia.Collections;
  using System.Xml;

  public class AbsolutePositionAttribute : AttributeBase
  {
    public const int Inherit = 0;
    public const int Auto = 1;
    public const int Absolute = 2;
    public const int Fixed = 3;

    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      0, "inherit",
      1, "auto",
      2, "absolute",
      3, "fixed");

    internal AbsolutePositionAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
      DefaultValue = keywords["auto"];
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
    {
      if (!TryReadKeyword(context, node, keywords))
      {
        ReportInvalidValue(context, node, lineInfo, tree);
        return;
      }
      ApplyFlags(node);
    }

    public override void ApplyFlags(IXmlNode node)
    {
      node.Depth |= 0x40;
    }
  }
}

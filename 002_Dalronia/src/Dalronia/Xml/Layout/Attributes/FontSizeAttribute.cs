/*
 * Accepts a length or the inherit keyword, trying the length first; anything else is reported as
 * invalid. The default is a length of 12 of kind Absolute2.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
  using System.Xml;
  using Attributes;
  using Dalronia.Xml.Attributes;

  public class FontSizeAttribute : AttributeBase
  {
    public FontSizeAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
      DefaultValue = new LengthValue(12.0, AttributeKind.Absolute2);
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
    {
      if (TryReadLength(context, node) || TryReadInherit(context, node))
      {
        return;
      }

      ReportInvalidValue(context, node, lineInfo, tree);
    }
  }
}

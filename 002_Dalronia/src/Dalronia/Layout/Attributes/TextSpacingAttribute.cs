/*
 * Accepts only the keywords tightening or tracking, mapped to codes 2 and 3, which are the values
 * of the public constants; anything else is reported as an invalid value. No default value or
 * inheritance is set here.
 */
namespace Dalronia.Layout.Attributes
{
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
  using System.Xml;

  using Dalronia.Collections;
  using Attributes;

  using Dalronia.Xml;
  using Dalronia.Xml.Attributes;
  using AttributeValue = Dalronia.Xml.IAttribute;

  internal class TextSpacingAttribute : AttributeParserBase
  {
    public const int Tightening = 2;
    public const int Tracking = 3;

    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      2, "tightening",
      3, "tracking"
    );

    internal TextSpacingAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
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

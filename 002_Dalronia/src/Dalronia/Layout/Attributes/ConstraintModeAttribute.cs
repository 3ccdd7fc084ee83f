/*
 * Reads an attribute that must be exactly one of the keywords atLeast, atMost or ignore; any other
 * text is reported as an invalid value, and no default is set here.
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

  internal class ConstraintModeAttribute : AttributeParserBase
  {
    public const int AtLeast = 0;
    public const int AtMost = 1;
    public const int Ignore = 2;

    /// <summary>
    /// The codes given to the map are the values of the public constants above, so a parsed value's
    /// type can be compared with them.
    /// </summary>
    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      0, "atLeast",
      1, "atMost",
      2, "ignore"
    );

    internal ConstraintModeAttribute(Tag tag, Tag ownerTag)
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

/*
 * Parses a line-breaking keyword (inherit, auto, none, line, indent or block, codes 0 to 5) with
 * auto's map entry as the default. Unlike the other keyword attributes beside it, the constructor
 * also sets Inherited to true. Any other text is reported as an invalid value.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
  using Dalronia.Collections;
  using Attributes;
  using Dalronia.Collections;
  using System.Xml;

  public class TextBreakAttribute : AttributeBase
  {
    public const int Inherit = 0;
    public const int Auto = 1;
    public const int None = 2;
    public const int Line = 3;
    public const int Indent = 4;
    public const int Block = 5;
    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      0, "inherit", 
      1, "auto",
      2, "none",
      3, "line",
      4, "indent",
      5, "block");


    internal TextBreakAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
      DefaultValue = keywords["auto"];
      Inherited = true;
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

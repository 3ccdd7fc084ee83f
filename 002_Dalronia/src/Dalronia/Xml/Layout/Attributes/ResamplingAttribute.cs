/*
 * Parses one of inherit, auto, integer-pixels or resample-any-method into codes 0 to 3, which are
 * the values of the public constants, with auto's map entry as the default. Any other text is
 * reported as an invalid value and no inheritance is set.
 */
namespace Dalronia.Xml.Layout.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
  using Dalronia.Collections;
  using Attributes;
  using Dalronia.Collections;
  using System.Xml;

  public class ResamplingAttribute : AttributeBase
  {
    public const int Inherit = 0;
    public const int Auto = 1;
    public const int IntegerPixels = 2;
    public const int ResampleAnyMethod = 3;

    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
      0, "inherit",
      1, "auto",
      2, "integer-pixels",
      3, "resample-any-method");

    internal ResamplingAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
      DefaultValue = keywords["auto"];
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

/*
 * Turns a dash-style attribute into a list of lengths. A keyword from the table selects a built-in
 * pattern; otherwise numbers are read, one after each comma. The list is stored on the node only
 * when nothing but whitespace is left after reading. Leftover text is reported as an invalid value
 * and nothing is stored.
 */
namespace Dalronia.Layout.Attributes
{
	using AttributeParserBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
  using System.Xml;
  using Dalronia.Collections;
  using Dalronia.Xml;
  using Dalronia.Xml.Attributes;
  using Dalronia.Xml.Css.Attributes;

  public class DashStyleAttribute : AttributeParserBase
  {
    public const int Solid = 51;
    public const int Dot = 52;
    public const int Dash = 53;
    public const int DashDot = 54;
    public const int LongDash = 55;
    public const int LongDashDot = 56;
    public const int LongDashDotDot = 57;

    readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMapFromPairs(
      51, "solid",
      52, "dot",
      53, "dash",
      54, "dashDot",
      55, "longDash",
      56, "longDashDot",
      57, "longDashDotDot");

    internal DashStyleAttribute(Tag tag, Tag ownerTag)
      : base(tag, ownerTag)
    {
    }

    public override void Parse(ParseContext context, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
    {
      int position = 0;
      AttributeValue keyword;
      ValueList pattern = new ValueList();
      if ((keyword = CssValueParser.ReadTableValue(context, ref position, node, keywords)) != null)
      {
        switch (keyword.Type)
        {
          // Each case appends its fixed lengths in order, e.g. dashDot yields 4, 3, 1, 3; solid
          // (51) matches no case and leaves the list empty.
          case 52:
            pattern.Items.Add(new LengthValue(1.0));
            pattern.Items.Add(new LengthValue(3.0));
            break;
          case 53:
            pattern.Items.Add(new LengthValue(4.0));
            pattern.Items.Add(new LengthValue(3.0));
            break;
          case 54:
            pattern.Items.Add(new LengthValue(4.0));
            pattern.Items.Add(new LengthValue(3.0));
            pattern.Items.Add(new LengthValue(1.0));
            pattern.Items.Add(new LengthValue(3.0));
            break;
          case 55:
            pattern.Items.Add(new LengthValue(8.0));
            pattern.Items.Add(new LengthValue(3.0));
            break;
          case 56:
            pattern.Items.Add(new LengthValue(8.0));
            pattern.Items.Add(new LengthValue(3.0));
            pattern.Items.Add(new LengthValue(1.0));
            pattern.Items.Add(new LengthValue(3.0));
            break;
          case 57:
            pattern.Items.Add(new LengthValue(8.0));
            pattern.Items.Add(new LengthValue(3.0));
            pattern.Items.Add(new LengthValue(1.0));
            pattern.Items.Add(new LengthValue(3.0));
            pattern.Items.Add(new LengthValue(1.0));
            pattern.Items.Add(new LengthValue(3.0));
            break;
        }
      }
      else
      {
        // Each number must be preceded by a comma; the loop stops at the first point with no comma
        // or where no number can be read, and position stays there for the check below.
        while (context.SkipChar(',', ref position))
        {
          NumericValue number = ReadNumber(context, ref position, node);
          if (number == null)
          {
            break;
          }

          pattern.Items.Add(number);
        }
      }

      // SkipWhitespace returning true means text remains after the value, which makes the whole
      // value invalid; when nothing remains the list is stored, even if it is empty.
      if (!context.SkipWhitespace(ref position))
      {
        node.Attributes[this] = pattern;
      }
      else
      {
        ReportInvalidValue(context, node, lineInfo, tree);
      }
    }
  }
}

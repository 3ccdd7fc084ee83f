/*
 * Parses a row count attribute as a list of numbers and stores the result on the node only when a
 * value was read and the entire input was consumed. Any other input is reported as invalid.
 */
using Dalronia.Xml.Dom;

namespace Dalronia.Xml.Alignment.Attributes
{
	using LineInfo = Dalronia.Xml.XmlTree;
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
  public class RowCountAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
  {
    internal RowCountAttribute(Tag name, Tag name2) : base(name, name2)
    {
    }

    public override void Parse(ParseContext stack, TreeNode2 attributes, System.Xml.IXmlLineInfo lineInfo, LineInfo asm)
    {
      int num = 0;
      ValueAttribute attribute = ReadAttributeList(stack, ref num);
      // If the index stops short of the end, some trailing text was not parsed, so the whole value
      // is rejected.
      if (num == stack.Length && attribute != null)
      {
        attributes.Attributes[this] = attribute;
        return;
      }
      ReportInvalidValue(stack, attributes, lineInfo, asm);
    }

    protected override Dalronia.Xml.Attributes.AttributeKind ParseUnitSuffix(ParseContext text, ref int index)
    {
      if (text[index] == '%')
      {
        index++;
        return Dalronia.Xml.Attributes.AttributeKind.Relative2;
      }

      // Nothing is consumed here, so without a '%' the character at the index is left for the next
      // reader.
      return Dalronia.Xml.Attributes.AttributeKind.Absolute3;
    }

    protected override ValueAttribute ReadListItem(ParseContext text, ref int index)
    {
      return ParseNumber(text, ref index);
    }
  }
}

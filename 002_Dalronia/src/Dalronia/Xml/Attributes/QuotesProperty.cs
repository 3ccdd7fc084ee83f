/*
 * Parses a quotes value as whitespace-separated quoted strings, storing them only when exactly two
 * or four are read; any other count is reported as invalid.
 */
using Dalronia.Xml;
using Dalronia.Xml.ValueParsers;
using Dalronia.Xml.Formatting;
namespace Dalronia.Xml.Attributes
{
	using ReadSettings = Dalronia.Xml.IXmlNode;
	using AttributeDefinition = Dalronia.Xml.Css.Attributes.CssAttributeParser;
  internal class QuotesProperty : AttributeDefinition
  {
    public QuotesProperty(Tag tag, Tag alternateTag) : base(tag, alternateTag) {}
    public override void Parse(ParseContext cursor, ReadSettings settings, System.Xml.IXmlLineInfo lineInfo, XmlTree context)
    {
      int index = 0;
      Dalronia.Xml.ValueParsers.ListAttribute quotes = new Dalronia.Xml.ValueParsers.ListAttribute(4);
      while (index < cursor.Length)
      {
        // Reading stops when SkipWhitespace returns false or the next character is neither a
        // single nor double quote.
        if (!cursor.SkipWhitespace(ref index) || cursor[index] != '\'' && cursor[index] != '"') break;
        quotes.Items.Add((StringAttribute)ReadString(cursor, ref index));
      }
      // For example, 'a' 'b' gives two items and is stored; three strings go to
      // ReportInvalidValue.
      if( quotes.Items.Count == 4 || quotes.Items.Count == 2 ) {
        // The list is keyed by this property instance.
        settings.Attributes[this] = quotes;
        settings.SpecifiedFlags |= 0x00004000;
      } else
        ReportInvalidValue(cursor, settings, lineInfo, context);
    }
  }
}

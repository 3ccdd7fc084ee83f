/*
 * Parses one enum attribute node, trying a validated form before ordinary value parsing.
 */
namespace Dalronia.Spreadsheet.Attributes {
    internal class ValidatedAttributeParser : EnumAttributeBase {

      public ValidatedAttributeParser() { }

      internal ValidatedAttributeParser( Tag firstTag, Tag secondTag ) : base( firstTag, secondTag ) { }

      public override void Parse( ParserContext context, Dalronia.Xml.XmlNode node,
        System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext )
      {
        // Only a false result from TryParseValidatedValue sends the node, with its line info and
        // parse context, to ParseValue.
        if( !TryParseValidatedValue( context, node ) ) {
          ParseValue( context, node, lineInfo, parseContext );
        }
      } // Конец процедуры Parse

    } // Конец класса ValidatedAttributeParser
}

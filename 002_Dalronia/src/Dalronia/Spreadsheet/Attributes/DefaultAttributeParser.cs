/*
 * Parses one enum attribute node, letting a special keyword stand in before ordinary value
 * parsing.
 */
namespace Dalronia.Spreadsheet.Attributes {
    internal class DefaultAttributeParser : EnumAttributeBase {

      public DefaultAttributeParser() { }

      internal DefaultAttributeParser( Tag firstTag, Tag secondTag ) : base( firstTag, secondTag ) { }

      public override void Parse( ParserContext context, Dalronia.Xml.XmlNode node,
        System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext parseContext )
      {
        // False means the node did not match ParserConstants.DefaultValueKeyword, so the inherited
        // ParseValue reads it as an ordinary value.
        if( !TryParseSpecialValue( context, node,
              ParserConstants.DefaultValueKeyword ) )
        {
          ParseValue( context, node, lineInfo, parseContext );
        }
      } // Конец процедуры Parse

    } // Конец класса DefaultAttributeParser
}

/*
 * Turns a boolean attribute value into a shared token. The value is trimmed and looked up in a
 * fixed table, then either stored on the node under the current attribute tag or passed to
 * ElementInfo.ValidateAttribute.
 */
namespace Dalronia.XML {
  using System;
  using System.Collections;
  using Dalronia.Core;

  internal class BooleanParser {
    public const int KeywordTrue = 2;
    public const int KeywordFalse = 3;

    private static Hashtable keywords;

    public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;
    
    static BooleanParser()
    {
      ParseHandler = Parse;
      keywords = new Hashtable(6);

      Token tokenTrue = new Token(KeywordTrue, "true");
      Token tokenFalse = new Token(KeywordFalse, "false");

      // Six spellings map onto the same two Token instances, so "1" and "True" yield the very
      // object that "true" does.
      keywords[(TextSlice)"true"] = tokenTrue;
      keywords[(TextSlice)"false"] = tokenFalse;
      keywords[(TextSlice)"True"] = tokenTrue;
      keywords[(TextSlice)"False"] = tokenFalse;
      keywords[(TextSlice)"1"] = tokenTrue;
      keywords[(TextSlice)"0"] = tokenFalse;
    }
    
    private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
    {
      IXmlValue value = keywords[source.AttributeValue.Trim()] as IXmlValue;

      if (value == null)
      {
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }
      
      node.Attributes.Add(source.CurrentAttributeTag, value);
    }
  }
}

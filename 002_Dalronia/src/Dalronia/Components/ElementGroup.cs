/*
 * Rewrites attribute values before they are parsed. ElementGroup turns a hyphenated value into
 * camel case and passes it to the inner parser given at construction, which the abstract base
 * keeps and exposes read-only. The inner parser does the actual reading and storing, so this layer
 * only changes text.
 */
namespace Dalronia.Components {
  //==============================================================================
  using System;
  using System.Xml;
  using System.Xml.Schema;
  using Dalronia.Xml;
  using Dalronia.Xml.Css.Attributes;
  using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
  using FormatTemplate = Dalronia.Xml.ParseContext;
  //==============================================================================
  /// <summary>
  /// An attribute parser that rewrites a value and hands it on to an inner parser.
  /// </summary>
  public abstract class Element2 : CssValueParser {
    /// <summary>
    /// Receives every rewritten value. It may be null, and then Parse drops the value.
    /// </summary>
    private readonly AttributeFactory innerParser;
    protected Element2(Tag tag, Tag ownerTag, AttributeFactory innerParser) : base(tag, ownerTag) {
      this.innerParser = innerParser;
    }
    //----------------------------------------------------------------------------
    public AttributeFactory InnerParser {
      get {
        return this.innerParser;
      }
    }
  }
  //==============================================================================
  public class ElementGroup : Element2 {
    public ElementGroup(Tag tagBefore, Tag tagAfter, AttributeFactory syntaxParser) : base(tagBefore, tagAfter, syntaxParser) {
    }
    //----------------------------------------------------------------------------
    protected string ToCamelCase(string str) {
      if(str == "") {
        return str;
      }
      // m is 1 right after a hyphen, so the next non-hyphen character is upper-cased and hyphens
      // are never appended; for example "Font-size" becomes "fontSize" and "a--b" becomes "aB".
      int m = 0;
      // Only the first character is lower-cased; the others keep their case unless they follow a
      // hyphen.
      var sb = new System.Text.StringBuilder(str[0].ToString().ToLower());
      for(int i = 1; i < str.Length; i++) {
        if(str[i] == '-') {
          m = 1;
        }
        else if(m == 1) {
          sb.Append(char.ToUpper(str[i]));
          m = 0;
        }
        else {
          sb.Append(str[i]);
        }
      }
      return sb.ToString();
    }
    public override void Parse(FormatTemplate valueText, IXmlNode element, IXmlLineInfo lineReader, XmlTree termChars) {
      var value = valueText.ToString(0, valueText.Length);
      // Without an inner parser the value is ignored and no error is reported.
      if(InnerParser != null) {
        InnerParser.Parse((FormatTemplate)ToCamelCase(value), element, lineReader, termChars);
      }
    }
  }
  //==============================================================================
}

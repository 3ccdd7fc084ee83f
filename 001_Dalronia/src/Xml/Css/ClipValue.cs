/*
 * Parses CSS clip, font family and border values from XML attributes. Each class sets up its
 * keyword table and ParseHandler delegate in a static constructor. A handler tries a keyword
 * first, then its own syntax, and on failure passes the attribute to ElementInfo.ValidateAttribute
 * without adding anything to the node. The border shorthand splits one value into separate color,
 * style and width entries, and fills the parts it did not find from defaults.
 */
namespace Dalronia.XML.Css {
    using PropertyNames = Dalronia.XML.Css.CssProperties;
  using System;
  using System.Collections;

  using Dalronia.Core;

  internal class ClipValue : IXmlValue
  {
    public const int ClipRect = 11;
    public const int Inherit = 1;
    public const int Auto = 2;

    public readonly int kind;
    public readonly ValueList shape;

    private static readonly Hashtable keywords;

    public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;

    private ClipValue(int kind, ValueList shape)
    {
      this.kind = kind;
      this.shape = shape;
    }

    static ClipValue()
    {
      ParseHandler = Parse;

      keywords = new Hashtable(2);
      keywords[(TextSlice)"auto"] = new Token(Auto, "auto");
      keywords[(TextSlice)"inherit"] = new Token(Inherit, "inherit");
    }
    
    private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
    {
      if (Dalronia.XML.CssValueParser.TryApplyKeyword(keywords, source, element, node))
        return;

      TextSlice value = source.AttributeValue;
      
      // length starts at -1 and is set by CssValueParser.MeasureToken. Keywords such as "auto"
      // were already tried above, so only a four-character first token equal to "rect" goes on to
      // the parenthesised list.
      int i = 0, length = -1;

      CssValueParser.MeasureToken(value, i, ref length);

      TextSlice rect = (TextSlice)"rect";
      if(length == 4 && value.Substring(i, length).Equals(rect))
      {
        i += length;

        if (value[i] == '(')
        {
          i++;
          // ParseList starts just after '(' and moves i past the comma-separated items. The value
          // is kept only if i then rests on ')'; any other stop falls through to validation.
          ValueList shape = Dalronia.XML.CssValueParser.ParseList(value, ref i, ',');
          
          if (value[i] == ')')
          {
            node.Attributes.Add(source.CurrentAttributeTag, new ClipValue(ClipRect, shape));
            return;
          }
        }
      }

      ElementInfo.ValidateAttribute(source, element, node);
    }
    
    public int Type
    {
      get 
      {
        // -7 is the same number as ValueKinds.List.
        return -7;
      }
    }
  }

  internal class FontFamilyValue
  {
    public const int Inherit = 1;
    public const int None = 2;

    private static readonly Hashtable keywords;

    public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;

    static FontFamilyValue()
    {
      ParseHandler = Parse;

      keywords = new Hashtable(2);
      keywords[(TextSlice)"none"] = new Token(None, "none");
      keywords[(TextSlice)"inherit"] = new Token(Inherit, "inherit");
    }
    
    private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
    {
      if (Dalronia.XML.CssValueParser.TryApplyKeyword(keywords, source, element, node))
        return;

      // Each pass reads one identifier after an optional comma and then makes a second AddValue
      // call. That call gets an IntegerLength when an integer follows and null otherwise, so every
      // name is followed by one more entry.
      ValueList list = new ValueList();
      TextSlice value = source.AttributeValue;
      int i = 0;

      while (value.SkipOptionalChar(',', ref i) )
      {
        int length = value.ReadIdentifier(i);

        // The loop ends at the first position where no identifier can be read. If nothing was read
        // at all, the attribute is validated instead of stored.
        if (length <= 0)
          break;

        list.AddValue(new IdentifierValue(value.Substring(i, length)));

        i += length;

        int number;

        list.AddValue(value.TryReadInt(ref i, out number) ? new IntegerLength(number) : null);
      }

      if(list.Count == 0)
      {
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }
      
      node.Attributes.Add(source.CurrentAttributeTag, list);
    }

  }

  internal class BorderValue
  {
    public static readonly XmlTreeParser.AttributeParseHandler ColorParseHandler;

    public static readonly XmlTreeParser.AttributeParseHandler WidthHandler;
    public static readonly XmlTreeParser.AttributeParseHandler StyleHandler;
    
    public class Color
    {
      public const int Invert = 2;
      
      /// <summary>
      /// Filled by the BorderValue static constructor, not by Color itself, so code that reads
      /// Color.keywords directly before BorderValue is first used finds null.
      /// </summary>
      internal static Hashtable keywords;
      public static Token Default = new Token(Invert, "invert");
    }

    public static readonly XmlTreeParser.AttributeParseHandler ParseHandler;

    static BorderValue()
    {
      ColorParseHandler = ParseColor;

      WidthHandler = BorderParser.WidthParser;
      StyleHandler = BorderParser.StyleParser;

      ParseHandler = Parse;

      Color.keywords = new Hashtable(1);
      Color.keywords[(TextSlice)"invert"] = new Token(BorderValue.Color.Invert, "invert");
    }
    
    private static void ParseColor(XmlReaderBase source, ElementInfo element, IXmlNode node)
    {
      TextSlice value = source.AttributeValue.Trim();

      if (CssValueParser.TrySetInherit(value, source.CurrentAttributeTag, node))
        return;

      if (Dalronia.XML.CssValueParser.TryApplyKeyword(Color.keywords, source, element, node))
        return;

      int index = 0;
      RgbColorValue color = Dalronia.XML.CssValueParser.ParseColor(value, ref index);
      IXmlValue result = color;

      if (color == null)
      {
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }

      node.Attributes.Add(source.CurrentAttributeTag, result);
    }

    /// <summary>
    /// Token-level variant used by the shorthand loop. It tries the "invert" keyword at index, then
    /// an RGB color, and returns null when neither fits so the caller can reject the token.
    /// </summary>
    private static IXmlValue ParseColor(TextSlice text, ref int index, ref int length)
    {
      IXmlValue result;
      if ((result = CssValueParser.TryLookupKeyword(Color.keywords, text, ref index, ref length)) != null)
      {
        return result;
      }

      RgbColorValue color = Dalronia.XML.CssValueParser.ParseColor(text, ref index);
      result = color;
      if (color == null)
      {
        return null;
      }
      length--;

      return result;
    }

    private static void Parse(XmlReaderBase source, ElementInfo element, IXmlNode node)
    {
      int index = 0;
      int length = -1;

      TextSlice text = source.AttributeValue.Trim();
      
      if (CssValueParser.TrySetInherit(text, source.CurrentAttributeTag, node))
        return;

      CssValueParser.MeasureToken(text, index, ref length);

      IXmlValue width = null;
      IXmlValue style = null;
      IXmlValue color = null;

      // Each token fills the first still-empty part it fits, in the order width, style, color. A
      // second width-like token is tried only as style and color, and a token that fits none of
      // the empty parts makes the whole value invalid.
      while (text.SkipWhitespace(ref index))
      {
        CssValueParser.MeasureToken(text, index, ref length);

        if (width == null)
        {
          if ((width = CssValueParser.ParseTokenValue(text, ref index, ref length, BorderParser.Width.keywords, true)) != null)
            continue;
        }
        if (style == null)
        {
          if ((style = CssValueParser.TryLookupKeyword(BorderParser.Style.keywords, text, ref index, ref length)) != null)
          continue;
        }
        if (color == null)
        {
          if ((color = ParseColor(text, ref index, ref length)) != null)
            continue;
        }
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }

      // Parts missing from the value take the shared defaults, so a lone color still sets width
      // and style.
      if(width == null)
        width = BorderParser.Width.Default;

      if (style == null)
        style = BorderParser.Style.Default;

      if (color == null)
        color = Color.Default;
      
      // The shorthand tag itself is stored too, as an IdentifierValue over the trimmed text.
      node.Attributes.Add(PropertyNames.BorderColor, color);
      node.Attributes.Add(PropertyNames.BorderStyle, style);
      node.Attributes.Add(PropertyNames.BorderWidth, width);
      node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(text));
    }
  }

}

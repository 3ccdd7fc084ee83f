/*
 * Turns CSS-style attribute text into typed values: numbers with units, comma lists, pairs,
 * colors, identifiers, quoted strings, and arithmetic expressions with nested parentheses and
 * function calls. Each parser takes a TextSlice and a ref position and moves the position past
 * what it reads. On failure most of them return null and put the position back where they started,
 * so a caller can try one parser after another at the same spot. Expressions are handled in two
 * steps. Tokenize builds a flat token list, with nested lists for parenthesised groups, and
 * Evaluate folds that list by precedence into one ILengthValue. The Apply* methods wrap these
 * parsers as attribute handlers that either add the parsed value to the node under the current
 * attribute tag or pass the attribute to ElementInfo.ValidateAttribute.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using Dalronia.Collections;
using Dalronia.Core;
namespace Dalronia.XML {

  /// <summary>
  /// Парсер значений CSS.
  /// </summary>
  internal partial class CssValueParser {

    /// <summary>
    /// Maps a unit suffix read after a number to an integer id that ParseUnitValue casts to
    /// LengthUnit; it is filled in the static constructor before any parser can run.
    /// </summary>
    static NameTable unitNames = new NameTable(14);
    /// <summary>
    /// Maps a color name to an integer, filled in the static constructor. ParseColor reads an id of
    /// 0 as an unknown name and gives ids 1 and 2 special meanings.
    /// </summary>
    static NameTable colorValues;

    /// <summary>
    /// Имена цветов
    /// </summary>
    public static string[] ColorNames = new string[]  {
     "aliceblue",
     "antiquewhite",
     "aqua",
     "aquamarine",
     "azure",
     "beige",
     "bisque",
     "black",
     "blanchedalmond",
     "blue",
     "blueviolet",
     "brown",
     "burlywood",
     "cadetblue",
     "chartreuse",
     "chocolate",
     "coral",
     "cornflowerblue",
     "cornsilk",
     "crimson",
     "cyan",
     "darkblue",
     "darkcyan",
     "darkgoldenrod",
     "darkgray",
     "darkgreen",
     "darkgrey",
     "darkkhaki",
     "darkmagenta",
     "darkolivegreen",
     "darkorange",
     "darkorchid",
     "darkred",
     "darksalmon",
     "darkseagreen",
     "darkslateblue",
     "darkslategray",
     "darkslategrey",
     "darkturquoise",
     "darkviolet",
     "deeppink",
     "deepskyblue",
     "dimgray",
     "dimgrey",
     "dodgerblue",
     "firebrick",
     "floralwhite",
     "forestgreen",
     "fuchsia",
     "gainsboro",
     "ghostwhite",
     "gold",
     "goldenrod",
     "grey",
     "green",
     "greenyellow",
     "honeydew",
     "hotpink",
     "indianred",
     "indigo",
     "ivory",
     "khaki",
     "lavender",
     "lavenderblush",
     "lawngreen",
     "lemonchiffon",
     "lightblue",
     "lightcoral",
     "lightcyan",
     "lightgoldenrodyellow",
     "lightgray",
     "lightgreen",
     "lightgrey",
     "lightpink",
     "lightsalmon",
     "lightseagreen",
     "lightskyblue",
     "lightslategray",
     "lightslategrey",
     "lightsteelblue",
     "lightyellow",
     "lime",
     "limegreen",
     "linen",
     "magenta",
     "maroon",
     "mediumaquamarine",
     "mediumblue",
     "mediumorchid",
     "mediumpurple",
     "mediumseagreen",
     "mediumslateblue",
     "mediumspringgreen",
     "mediumturquoise",
     "mediumvioletred",
     "midnightblue",
     "mintcream",
     "mistyrose",
     "moccasin",
     "navajowhite",
     "navy",
     "oldlace",
     "olive",
     "olivedrab",
     "orange",
     "orangered",
     "orchid",
     "palegoldenrod",
     "palegreen",
     "paleturquoise",
     "palevioletred",
     "papayawhip",
     "peachpuff",
     "peru",
     "pink",
     "plum",
     "powderblue",
     "purple",
     "red",
     "rosybrown",
     "royalblue",
     "saddlebrown",
     "salmon",
     "sandybrown",
     "seagreen",
     "seashell",
     "sienna",
     "silver",
     "skyblue",
     "slateblue",
     "slategray",
     "slategrey",
     "snow",
     "springgreen",
     "steelblue",
     "tan",
     "teal",
     "thistle",
     "tomato",
     "turquoise",
     "violet",
     "wheat",
     "white",
     "whitesmoke",
     "yellow",
     "yellowgreen"
    };

    /// <summary>
    /// Fills both lookup tables once, before the first use of the class, so every static parser
    /// below can rely on them being complete.
    /// </summary>
    static CssValueParser() {
      colorValues = new NameTable(148);

      // Each suffix gets a distinct id. ParseUnitValue treats id 0 as "no unit", and any nonzero
      // id is cast straight to LengthUnit.
      unitNames.Add("cm", 2);
      unitNames.Add("deg", 9);
      unitNames.Add("grad", 10);
      unitNames.Add("in", 5);
      unitNames.Add("mm", 1);
      // A number with no letters or '%' after it captures a zero-length suffix, which this entry
      // maps to id 0, the id ParseUnitValue treats as "no unit".
      unitNames.Add("", 0);
      unitNames.Add("pc", 6);
      unitNames.Add("%", 7);
      unitNames.Add("pt", 3);
      unitNames.Add("px", 4);
      unitNames.Add("rad", 8);
      unitNames.Add("ex", 12);
      unitNames.Add("em", 11);

      //Цвета
      colorValues.Add("aliceblue", 15792383);
      // For every name other than those with ids 1 and 2, ParseColor passes the stored integer to
      // Color.FromArgb(int) and then forces the alpha to 255.
      colorValues.Add("antiquewhite", 16444375);
      colorValues.Add("aqua", 65535);
      colorValues.Add("aquamarine", 8388564);
      colorValues.Add("azure", 15794175);
      colorValues.Add("beige", 16119260);
      colorValues.Add("bisque", 16770244);
      // ParseColor maps id 1 directly to Color.Black instead of decoding it.
      colorValues.Add("black", 1);
      colorValues.Add("blanchedalmond", 16772045);
      colorValues.Add("blue", 255);
      colorValues.Add("blueviolet", 9055202);
      colorValues.Add("brown", 10824234);
      colorValues.Add("burlywood", 14596231);
      colorValues.Add("cadetblue", 6266528);
      colorValues.Add("chartreuse", 8388352);
      colorValues.Add("chocolate", 13789470);
      colorValues.Add("coral", 16744272);
      colorValues.Add("cornflowerblue", 6591981);
      colorValues.Add("cornsilk", 16775388);
      colorValues.Add("crimson", 14423100);
      colorValues.Add("cyan", 65535);
      colorValues.Add("darkblue", 139);
      colorValues.Add("darkcyan", 35723);
      colorValues.Add("darkgoldenrod", 12092939);
      colorValues.Add("darkgray", 11119017);
      colorValues.Add("darkgreen", 25600);
      colorValues.Add("darkgrey", 11119017);
      colorValues.Add("darkkhaki", 12433259);
      colorValues.Add("darkmagenta", 9109643);
      colorValues.Add("darkolivegreen", 5597999);
      colorValues.Add("darkorange", 16747520);
      colorValues.Add("darkorchid", 10040012);
      colorValues.Add("darkred", 9109504);
      colorValues.Add("darksalmon", 15308410);
      colorValues.Add("darkseagreen", 9419919);
      colorValues.Add("darkslateblue", 4734347);
      colorValues.Add("darkslategray", 3100495);
      colorValues.Add("darkslategrey", 3100495);
      colorValues.Add("darkturquoise", 52945);
      colorValues.Add("darkviolet", 9699539);
      colorValues.Add("deeppink", 16716947);
      colorValues.Add("deepskyblue", 49151);
      colorValues.Add("dimgray", 6908265);
      colorValues.Add("dimgrey", 6908265);
      colorValues.Add("dodgerblue", 2003199);
      colorValues.Add("firebrick", 11674146);
      colorValues.Add("floralwhite", 16775920);
      colorValues.Add("forestgreen", 2263842);
      colorValues.Add("fuchsia", 16711935);
      colorValues.Add("gainsboro", 14474460);
      colorValues.Add("ghostwhite", 16316671);
      colorValues.Add("gold", 16766720);
      colorValues.Add("goldenrod", 14329120);
      colorValues.Add("gray", 8421504);
      colorValues.Add("grey", 8421504);
      colorValues.Add("green", 32768);
      colorValues.Add("greenyellow", 11403055);
      colorValues.Add("honeydew", 15794160);
      colorValues.Add("hotpink", 16738740);
      colorValues.Add("indianred", 13458524);
      colorValues.Add("indigo", 4915330);
      colorValues.Add("ivory", 16777200);
      colorValues.Add("khaki", 15787660);
      colorValues.Add("lavender", 15132410);
      colorValues.Add("lavenderblush", 16773365);
      colorValues.Add("lawngreen", 8190976);
      colorValues.Add("lemonchiffon", 16775885);
      colorValues.Add("lightblue", 11393254);
      colorValues.Add("lightcoral", 15761536);
      colorValues.Add("lightcyan", 14745599);
      colorValues.Add("lightgoldenrodyellow", 16448210);
      colorValues.Add("lightgray", 13882323);
      colorValues.Add("lightgreen", 9498256);
      colorValues.Add("lightgrey", 13882323);
      colorValues.Add("lightpink", 16758465);
      colorValues.Add("lightsalmon", 16752762);
      colorValues.Add("lightseagreen", 2142890);
      colorValues.Add("lightskyblue", 8900346);
      colorValues.Add("lightslategray", 7833753);
      colorValues.Add("lightslategrey", 7833753);
      colorValues.Add("lightsteelblue", 11584734);
      colorValues.Add("lightyellow", 16777184);
      colorValues.Add("lime", 65280);
      colorValues.Add("limegreen", 3329330);
      colorValues.Add("linen", 16445670);
      colorValues.Add("magenta", 16711935);
      colorValues.Add("maroon", 8388608);
      colorValues.Add("mediumaquamarine", 6737322);
      colorValues.Add("mediumblue", 205);
      colorValues.Add("mediumorchid", 12211667);
      colorValues.Add("mediumpurple", 9662683);
      colorValues.Add("mediumseagreen", 3978097);
      colorValues.Add("mediumslateblue", 8087790);
      colorValues.Add("mediumspringgreen", 64154);
      colorValues.Add("mediumturquoise", 4772300);
      colorValues.Add("mediumvioletred", 13047173);
      colorValues.Add("midnightblue", 1644912);
      colorValues.Add("mintcream", 16121850);
      colorValues.Add("mistyrose", 16770273);
      colorValues.Add("moccasin", 16770229);
      colorValues.Add("navajowhite", 16768685);
      colorValues.Add("navy", 128);
      colorValues.Add("oldlace", 16643558);
      colorValues.Add("olive", 8421376);
      colorValues.Add("olivedrab", 7048739);
      colorValues.Add("orange", 16753920);
      colorValues.Add("orangered", 16729344);
      colorValues.Add("orchid", 14315734);
      colorValues.Add("palegoldenrod", 15657130);
      colorValues.Add("palegreen", 10025880);
      colorValues.Add("paleturquoise", 11529966);
      colorValues.Add("palevioletred", 14381203);
      colorValues.Add("papayawhip", 16773077);
      colorValues.Add("peachpuff", 16767673);
      colorValues.Add("peru", 13468991);
      colorValues.Add("pink", 16761035);
      colorValues.Add("plum", 14524637);
      colorValues.Add("powderblue", 11591910);
      colorValues.Add("purple", 8388736);
      colorValues.Add("red", 16711680);
      colorValues.Add("rosybrown", 12357519);
      colorValues.Add("royalblue", 4286945);
      colorValues.Add("saddlebrown", 9127187);
      colorValues.Add("salmon", 16416882);
      colorValues.Add("sandybrown", 16032864);
      colorValues.Add("seagreen", 3050327);
      colorValues.Add("seashell", 16774638);
      colorValues.Add("sienna", 10506797);
      colorValues.Add("silver", 12632256);
      colorValues.Add("skyblue", 8900331);
      colorValues.Add("slateblue", 6970061);
      colorValues.Add("slategray", 7372944);
      colorValues.Add("slategrey", 7372944);
      colorValues.Add("snow", 16775930);
      colorValues.Add("springgreen", 65407);
      colorValues.Add("steelblue", 4620980);
      colorValues.Add("tan", 13808780);
      colorValues.Add("teal", 32896);
      colorValues.Add("thistle", 14204888);
      colorValues.Add("tomato", 16737095);
      // Id 2 is mapped by ParseColor directly to Color.Transparent, so this name keeps a zero
      // alpha, unlike the other names.
      colorValues.Add("transparent", 2);
      colorValues.Add("turquoise", 4251856);
      colorValues.Add("violet", 15631086);
      colorValues.Add("wheat", 16113331);
      colorValues.Add("white", 16777215);
      colorValues.Add("whitesmoke", 16119285);
      colorValues.Add("yellow", 16776960);
      colorValues.Add("yellowgreen", 10145074);
    }

    /// <summary>
    /// These fields wrap the private Apply* methods in XmlTreeParser.AttributeParseHandler
    /// delegates so that attribute tables elsewhere can register them. Each delegate is created
    /// once, when the class is initialised.
    /// </summary>
    public static readonly XmlTreeParser.AttributeParseHandler UnitValueParser = new XmlTreeParser.AttributeParseHandler(ApplyUnitValue);
    public static readonly XmlTreeParser.AttributeParseHandler ExpressionParser = new XmlTreeParser.AttributeParseHandler(ApplyExpression);
    public static readonly XmlTreeParser.AttributeParseHandler ListParser = new XmlTreeParser.AttributeParseHandler(ApplyList);
    public static readonly XmlTreeParser.AttributeParseHandler IntegerParser = new XmlTreeParser.AttributeParseHandler(ApplyInteger);
    public static readonly XmlTreeParser.AttributeParseHandler ColorParser = new XmlTreeParser.AttributeParseHandler(ApplyColor);
    public static readonly XmlTreeParser.AttributeParseHandler IdentifierParser = new XmlTreeParser.AttributeParseHandler(ApplyIdentifier);
    public static readonly XmlTreeParser.AttributeParseHandler RawStringParser = new XmlTreeParser.AttributeParseHandler(ApplyRawString);

    /// <summary>
    /// Reads a number and an optional unit suffix, for example "12.5pt;" gives 12.5 with the unit
    /// id 3 and leaves the position on ';'. It returns null when no number can be read.
    /// </summary>
    public static UnitLength ParseUnitValue(TextSlice text, ref int position) {
      double temp;
      if(text.TryReadDouble(ref position, out temp) == false)
        return null;
      
      int start = position;
      char c;
      // The do/while always reads at least one character after the number. It keeps going while it
      // sees letters or '%', so "50%" and "10px" both collect their whole suffix.
      do  {
        c = text[position++];
      } while(c == '%' || Char.IsLetter(c));
      // The loop has already consumed the first character that ends the suffix, so the position
      // steps back one to land on it again.
      position--;

      // Example: for "3 mod" the first character after the number is a space, so the captured
      // suffix has length 0 and gives id 0.
      LengthUnit unit = (LengthUnit)text.Capture(unitNames, start, position - start).Id;
      // If the id is 0, any letters that were scanned are not treated as a unit. The position goes
      // back to just after the number, so a following identifier such as "mod" is left for the
      // caller.
      if (unit == 0) {
        //массив в скобках без единицы измерения и без values в конце
        position = start;
      }
      return new UnitLength(temp, unit);
    }

    /// <summary>
    /// Works like ParseUnitValue but looks the suffix up in a table the caller supplies. Id 0 in
    /// that table means "no unit" in the same way, and the position is rewound to just after the
    /// number.
    /// </summary>
    public static UnitLength ParseUnitValueWith(NameTable names, TextSlice text, ref int position) {
      double temp;
      if (text.TryReadDouble(ref position, out temp) == false)
        return null;

      int start = position;
      char c;
      do {
        c = text[position++];
      } while (c == '%' || Char.IsLetter(c));
      position--;

      int unit = text.Capture(names, start, position - start).Id;
      if (unit == 0) {
        //массив в скобках без единицы измерения и без values в конце
        position = start;
      }
      return new UnitLength(temp, (LengthUnit)unit);
    }

    /// <summary>
    /// Reads either a parenthesised expression or a single unit value after optional whitespace.
    /// Any failure returns null with the position restored, so the group really is optional for the
    /// caller.
    /// </summary>
    public static ILengthValue ParseOptionalGroup(TextSlice text, ref int position) {
      int start = position;
      ILengthValue res = null;
      if (text.SkipWhitespace(ref position)) {
        // ParseExpression does not consume the closing bracket; Tokenize stops in front of ')'.
        // The bracket is checked and skipped here.
        if (text[position] == '(') {
          position++;
          res = ParseExpression(text, ref position);
          // A group with no matching ')' is rejected as a whole, not accepted as far as it went.
          if (text[position] != ')')
            res = null;
          else
            position++;
        } else
          res = ParseUnitValue(text, ref position);
      }
      // This single restore covers every failure path above, including the case where
      // SkipWhitespace reports nothing left.
      if (res == null)
        position = start;
      return res;
    }

    /// <summary>
    /// Parses the attribute value from position 0 as one number with an optional unit. Text after
    /// the parsed prefix is not compared against the value's length.
    /// </summary>
    private static void ApplyUnitValue(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int position = 0;
      UnitLength ratio = ParseUnitValue(source.AttributeValue, ref position);
      if (ratio == null) {
        // Invalid text is handed to ElementInfo.ValidateAttribute and nothing is added to the node
        // here.
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }
      node.Attributes.Add(source.CurrentAttributeTag, ratio);
    }

    /// <summary>
    /// Collects unit values separated by commas until a value fails or SkipOptionalChar reports no
    /// comma. Example: "1px, 2px, 3" gives a list of three. The separator argument is not read by
    /// this loop.
    /// </summary>
    public static ValueList ParseList(TextSlice text, ref int position, char separator) {
      System.Collections.ArrayList l = new System.Collections.ArrayList();
      UnitLength d = ParseUnitValue(text, ref position);
      while (d != null) {
        l.Add(d);
        // A failed comma check stops the list after the last good value instead of failing the
        // whole list.
        if (text.SkipOptionalChar(',', ref position) == false)
          break;
        d = ParseUnitValue(text, ref position);
      }
      // If even the first value fails to parse, the result is null rather than an empty ValueList,
      // so callers can test for null.
      if (l.Count == 0)
        return null;
      return new ValueList(l);
    }

    private static void ApplyList(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int position = 0;
      ValueList ratio = ParseList(source.AttributeValue, ref position, ',');
      if (ratio == null) {
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }
      node.Attributes.Add(source.CurrentAttributeTag, ratio);
    }

    /// <summary>
    /// Parses the attribute value as an integer from position 0 and stores it as an IntegerLength.
    /// If TryReadInt fails, the attribute goes to ElementInfo.ValidateAttribute.
    /// </summary>
    private static void ApplyInteger(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int pos = 0;
      int temp;
      if (source.AttributeValue.TryReadInt(ref pos, out temp)) {
        node.Attributes.Add(source.CurrentAttributeTag, new IntegerLength(temp));
      } else {
        ElementInfo.ValidateAttribute(source, element, node);
      }
    }

    /// <summary>
    /// Reads one or two unit values. A single value is returned as the UnitLength itself, not
    /// wrapped in a list, so callers must accept both shapes. Two values come back as a ValueList.
    /// </summary>
    public static IXmlValue ParsePair(TextSlice text, ref int position) {
      UnitLength first = ParseUnitValue(text, ref position);
      System.Collections.ArrayList l = new System.Collections.ArrayList(2);
      if (first == null)
        return null;
      l.Add(first);
      // The field first is reused to hold the second value. If that value is missing, the
      // one-element case returns the first value unwrapped.
      first = ParseUnitValue(text, ref position);
      if (first == null)
        return (UnitLength)l[0];
      l.Add(first);
      return new ValueList(l);
    }

    /// <summary>
    /// Public handler for two-value attributes; it adds whichever shape ParsePair returns, and on
    /// failure passes the attribute to ElementInfo.ValidateAttribute.
    /// </summary>
    public static void ApplyPair(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int position = 0;
      IXmlValue res = ParsePair(source.AttributeValue, ref position);
      if (res != null) {
        node.Attributes.Add(source.CurrentAttributeTag, res);
        return;
      }
      ElementInfo.ValidateAttribute(source, element, node);
    }

    /// <summary>
    /// Tries the argument forms in a fixed order: expression, then bare identifier, then quoted
    /// string. A lone word such as "auto" tokenizes but Evaluate rejects it, so ParseExpression
    /// rewinds and ParseIdentifier picks it up.
    /// </summary>
    private static IXmlValue ParseArgument(TextSlice text, ref int position) {
      ILengthValue c = ParseExpression(text, ref position);
      if (c != null)
        return c;
      IdentifierValue ident = ParseIdentifier(text, ref position);
      if (ident != null)
        return ident;
      IdentifierValue uri = ParseQuotedString(text, ref position);
      if (uri != null)
        return uri;
      return null;
    }

    /// <summary>
    /// Reads a quoted string after optional whitespace and returns its contents without the quotes.
    /// </summary>
    private static IdentifierValue ParseQuotedString(TextSlice text, ref int position) {
      int init = position;
      // Both quote characters can open the string. If neither is found, the position is restored
      // and null is returned.
      if (text.SkipWhitespace(ref position) == false ||
        (text[position] != '\"' && text[position] != '\'')) {
        position = init;
        return null;
      }
      position++;
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      for (; ; ) {
        char c = text[position];
        // Reaching '\0' means the text ended before a closing quote. The loop breaks so the
        // position is rewound below and the string is rejected.
        if (c == '\0') //EOF
          break;
        // The next quote of either kind ends the string. The closing quote is consumed, and the
        // collected characters become the IdentifierValue.
        if (c == '\"' || c == '\'') {
          position++;
          return new IdentifierValue(sb.ToString());
        }
        sb.Append(c);
        position++;
      }
      // Only an unterminated string reaches this point, and it leaves the position as it was
      // before the call.
      position = init;
      return null;
    }

    /// <summary>
    /// Collects quoted strings for as long as SkipOptionalChar succeeds before each one and each
    /// string parses. It returns null if none were read.
    /// </summary>
    public static ValueList ParseQuotedStringList(TextSlice text, ref int position) {
      IdentifierValue color;
      System.Collections.ArrayList l = new System.Collections.ArrayList();
      while (text.SkipOptionalChar(',', ref position)) {
        color = ParseQuotedString(text, ref position);
        if (color == null)
          break;
        l.Add(color);
      }
      if (l.Count == 0) {
        return null;
      }
      return new ValueList(l);
    }

    /// <summary>
    /// True only when the argument count matches exactly and every argument is an ILengthValue.
    /// Identifiers or quoted strings therefore fail the check.
    /// </summary>
    private static bool AreLengths(System.Collections.ICollection args, int count) {
      if (args.Count != count)
        return false;
      foreach (IXmlValue o in args) {
        if ((o is ILengthValue) == false)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Looks the function name up in CssFunction.FunctionIds.FunctionIdsByName and builds a typed
    /// function when the argument count and kinds fit that id. Any other name or shape becomes
    /// CssFunction.Unknown, so this method does not return null in the code shown.
    /// </summary>
    private static CssFunction CreateFunction(System.Text.StringBuilder name, System.Collections.IList args) { 
      // The name is looked up over the whole StringBuilder, so case and spelling must match the
      // table entries exactly.
      int id = CssFunction.FunctionIds.FunctionIdsByName.Capture(name, 0, name.Length).Id;
      switch (id) {
        case 1: //min()
          if (AreLengths(args, 2))
            return CssFunction.Min(args[0] as ILengthValue, args[1] as ILengthValue);
          break;
        case 2: //max()
          if (AreLengths(args, 2)) 
            return CssFunction.Max(args[0] as ILengthValue, args[1] as ILengthValue);
          break;
        case 3: //abs()
          if (AreLengths(args, 1))
            return CssFunction.Abs(args[0] as ILengthValue);
          break;
        // rgb accepts either three or four length arguments. Any other count falls through to
        // CssFunction.Unknown.
        case 4: //rgb()
          if (AreLengths(args, 3)) 
            return CssFunction.Rgb(args[0] as ILengthValue, args[1] as ILengthValue, args[2] as ILengthValue);
          else if (AreLengths(args, 4)) 
            return CssFunction.Rgb(args[0] as ILengthValue, args[1] as ILengthValue, args[2] as ILengthValue, args[3] as ILengthValue);
          break;
        // gray accepts one or two length arguments. Other counts fall through to
        // CssFunction.Unknown.
        case 5: //gray()
          if (AreLengths(args, 1)) 
            return CssFunction.Gray(args[0] as ILengthValue);
          else if (AreLengths(args, 2)) 
            return CssFunction.Gray(args[0] as ILengthValue, args[1] as ILengthValue);
          break;
        default:
          break;
      }
      // The name is captured again here so that the unknown function keeps its name entry along
      // with the raw argument list.
      return CssFunction.Unknown(args, CssFunction.FunctionIds.FunctionIdsByName.Capture(name, 0, name.Length));
    }

    /// <summary>
    /// Parses a bracketed argument list starting at '(' and returns the arguments once ')' is
    /// consumed. Example: "(255, 0, 0)" gives three UnitLength values. On any failure it restores
    /// the starting position and returns null.
    /// </summary>
    private static System.Collections.ArrayList ParseArguments(TextSlice text, ref int position) {
      System.Collections.ArrayList res = new System.Collections.ArrayList();
      bool br = false;
      // Saves the start position for every failure exit, so a bad argument list never leaves the
      // position partway through.
      int pos2 = position;
      while (position < text.Length) {
        switch (text[position]) {
          // '(' opens the list and ',' separates arguments, and both are followed by exactly one
          // argument. An empty list such as "()" therefore fails, because ParseArgument finds ')'
          // instead of an argument.
          case '(':
          case ',':
            position++;
            if (text.SkipWhitespace(ref position)) {
              IXmlValue arg = ParseArgument(text, ref position);
              // After each argument the next character must be ',' or ')', because the switch
              // rejects anything else on the next pass.
              if (arg != null && text.SkipWhitespace(ref position)) {
                res.Add(arg);
                break;
              }
            }
            position = pos2;
            return null;
          // The closing bracket is consumed before leaving the loop, so the caller continues right
          // after the call.
          case ')':
            br = true;
            position++;
            break;            
          // Any other character, such as a stray word between arguments, rejects the whole list.
          default:
            position = pos2;
            return null;
        }
        if (br)
          break;
      }
      // Running off the end of the text without ')' counts as failure.
      if (br == false) {
        position = pos2;
        return null;
      }
      return res;
    }

    /// <summary>
    /// Анализ цвета: #rgb, #rrggbb, имя цвета, rgb() или gray().
    /// </summary>
    /// <param name="text"></param>
    /// <param name="position"></param>
    public static RgbColorValue ParseColor(TextSlice text, ref int position) {
      // Saves the entry position so every failure path can restore it.
      int start = position;
      // Leading whitespace is skipped before the first character is inspected. The method returns
      // null if nothing is left.
      if (text.SkipWhitespace(ref position) == false)
        return null;
      char c = text[position];
      // Hex form: three digits are required. Each short-form digit is scaled by 17, so "#fa0"
      // gives 255, 170 and 0.
      if (c == '#') {
        position++;
        // Each ParseHexDigit call returns -1 when the next character is not a hex digit. With
        // fewer than three digits, the whole color is rejected.
        int first = text.ParseHexDigit(ref position);
        if (first == -1) {
          position = start;
          return null;
        }
        int second = text.ParseHexDigit(ref position);
        if (second == -1) {
          position = start;
          return null;
        }
        int third = text.ParseHexDigit(ref position);
        if (third == -1) {
          position = start;
          return null;
        }
        // From here on, the start is moved to just after the third digit. If the six-digit form
        // fails, the short form is used and the position stays at that point.
        start = position;
        int fourth = text.ParseHexDigit(ref position);
        // With four or five digits, for example "#abcd", the color is read as "#abc" and the
        // remaining digits are left unread.
        if (fourth == -1) {
          position = start;
          return new RgbColorValue(Color.FromArgb(first * 17, second * 17, third * 17));
        }
        int fifth = text.ParseHexDigit(ref position);
        if (fifth == -1) {
          position = start;
          return new RgbColorValue(Color.FromArgb(first * 17, second * 17, third * 17));
        }
        int sixth = text.ParseHexDigit(ref position);
        if (sixth == -1) {
          position = start;
          return new RgbColorValue(Color.FromArgb(first * 17, second * 17, third * 17));
        }
        // Six-digit form: each pair is combined as high*16+low, so "#1a2b3c" gives 26, 43 and 60.
        return new RgbColorValue(
          Color.FromArgb(
          (first << 4) + second,
          (third << 4) + fourth,
          (fifth << 4) + sixth));
      }
      // When the text is not hex, the color must be a name or a function name, both read as
      // identifiers.
      System.Text.StringBuilder currsb = ReadIdentifier(text, ref position);
      if (currsb == null) {
        position = start;
        return null;
      }
      // The word is looked up in the color table and in the function table. A word found in
      // colorValues is used as a color even if a '(' follows it.
      int hash = colorValues.Capture(currsb, 0, currsb.Length).Id;
      int hash2 = CssFunction.FunctionIds.FunctionIdsByName.Capture(currsb, 0, currsb.Length).Id;
      if (hash == 0) { //Unknown color
        // Only the function ids that CreateFunction handles as rgb and gray are evaluated here,
        // and only when the identifier is directly followed by '('.
        if ((hash2 == 4 || hash2 == 5) && text[position] == '(') {
          System.Collections.ArrayList args = ParseArguments(text, ref position);
          if (args == null)
            return null;
          CssFunction expr = CreateFunction(currsb, args);
          // The function is evaluated with a null context. If its value is not an RgbColorValue,
          // null is returned.
          if (expr != null)
            return expr.GetValue(null) as RgbColorValue;
        }
        position = start;
        return null;
      } else if (hash == 1) {
        // Id 1 in the color table is handled here instead of going through FromArgb.
        return new RgbColorValue(Color.Black);
      } else if (hash == 2) {
        // Id 2 keeps Color.Transparent with its zero alpha.
        return new RgbColorValue(Color.Transparent);
      } else {
        // Every other id is unpacked by Color.FromArgb(int) and then rebuilt with alpha 255, so
        // any alpha bits in the stored number are ignored.
        return new RgbColorValue(
          Color.FromArgb(255,
            Color.FromArgb(hash)));
      }
    }

    /// <summary>
    /// Parses the attribute value from position 0 as a color. If it parses, the color is added to
    /// the node; otherwise the attribute is passed to ElementInfo.ValidateAttribute.
    /// </summary>
    private static void ApplyColor(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int position = 0;
      RgbColorValue color = ParseColor(source.AttributeValue, ref position);
      if (color != null) {
        node.Attributes.Add(source.CurrentAttributeTag, color);
        return;
      }
      ElementInfo.ValidateAttribute(source, element, node);
    }

    /// <summary>
    /// Чтение идентификатора: буква, '#' или '_', далее буквы, цифры и символы '-', '.', '/', ':', '_'.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public static System.Text.StringBuilder ReadIdentifier(TextSlice text, ref int position) {
      // Reads an identifier after optional whitespace. Example: "solid;" returns "solid" and
      // leaves the position on ';'. A failure restores the position and returns null.
      int init = position;
      if (text.SkipWhitespace(ref position) == false)
        return null;

      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // The first character is consumed before it is checked. If it cannot start an identifier,
      // the builder stays empty and the check below rewinds the position.
      char c = text[position++];
      if (Char.IsLetter(c) || c == '#' || c == '_') {
        sb.Append(c);
        bool done = false;
        while (!done) {
          c = text[position];
          // The characters listed in the first group end the identifier without being consumed,
          // which leaves '(' in place for callers that detect function calls.
          switch (c) {
            case '\0':
            case '\n':
            case '\t':
            case ' ':
            case ';':
            case ',':
            case ')':
            case '(':
              done = true;
              break;
            // Hyphens, dots, slashes, digits, colons and underscores are part of the identifier,
            // so "a-b" and "x/y" are read as single identifiers, not as operations.
            case '-':
            case '.':
            case '/':
            case '0':
            case '1':
            case '2':
            case '3':
            case '4':
            case '5':
            case '6':
            case '7':
            case '8':
            case '9':
            case ':':
            case '_':
              sb.Append(c);
              position++;
              break;
            // Any other character that is not a letter, such as '+' or '*', rejects the whole
            // identifier. In an expression, an identifier therefore needs whitespace or a bracket
            // after it before such an operator.
            default:
              if (Char.IsLetter(c)) {
                sb.Append(c);
                position++;
              } else {
                position = init;
                return null;
              }
              break;
          }
        }
      }
      // This is reached when the first character was not a letter, '#' or '_'.
      if (sb.Length == 0) {
        position = init;
        return null;
      }
      return sb;
    }

    /// <summary>
    /// Wraps ReadIdentifier's text in an IdentifierValue. On failure the position has already been
    /// restored by ReadIdentifier.
    /// </summary>
    private static IdentifierValue ParseIdentifier(TextSlice text, ref int position) {
      System.Text.StringBuilder sb = ReadIdentifier(text, ref position);
      if (sb == null)
        return null;
      return new IdentifierValue(sb.ToString());
    }

    private static void ApplyIdentifier(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int position = 0;
      IdentifierValue ident = ParseIdentifier(source.AttributeValue, ref position);
      if (ident != null) {
        node.Attributes.Add(source.CurrentAttributeTag, ident);
        return;
      }
      ElementInfo.ValidateAttribute(source, element, node);
    }

    /// <summary>
    /// Parses an arithmetic expression and folds it into a single ILengthValue. Example: "10px foo"
    /// returns 10px, with the position left just past the whitespace after "10px".
    /// </summary>
    public static ILengthValue ParseExpression(TextSlice text, ref int position) {
      int init = position;
      if (text.SkipWhitespace(ref position) == false)
        return null;

      // Tokenize may return only the valid prefix of the text and rewind the position to its end,
      // so this method can succeed without consuming the whole input.
      System.Collections.ArrayList l = Tokenize(text, ref position);

      if (l == null || l.Count == 0) {
        position = init;
        return null;
      }

      // If no characters were consumed, there is nothing to evaluate.
      if (position == init)
        return null;

      // Evaluate works on a copy of the tokens. A result of null, such as for a lone identifier,
      // rewinds the position so another parser can try the same text.
      ILengthValue res = Evaluate(l);
      if(res == null)
        position = init;
      return res;
    }

    private static void ApplyExpression(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      int position = 0;
      ILengthValue calculation = ParseExpression(source.AttributeValue, ref position);
      if (calculation == null) {
        ElementInfo.ValidateAttribute(source, element, node);
        return;
      }
      node.Attributes.Add(source.CurrentAttributeTag, calculation);
    }

    /// <summary>
    /// Разбор выражения на лексемы: числа, знаки операций, скобки, идентификаторы и функции.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    private static System.Collections.ArrayList Tokenize(TextSlice text, ref int position) {
      // Parser state: 0 at the start, 1 after an operator so an operand must follow, 2 after an
      // operand, 3 on error. Only state 2 is a valid place to stop.
      byte state = 0;
      System.Collections.ArrayList l = new System.Collections.ArrayList();

      // The field position2 marks the end of the last operand that was accepted, and the position
      // returns there on error.
      int position2 = position;
      // The field br holds the token count at the end of the last accepted number, group or
      // function. On error, tokens after it are dropped.
      int br = 0;
      while(position < text.Length) {

        char currc;
        if (text.SkipWhitespace(ref position) == false)
          break;

        currc = text[position];
        switch (currc) {
          // A group is parsed recursively and stored as a nested list token. The inner call stops
          // in front of ')' or ',', so the bracket is consumed here.
          case '(':
            position++;
            // Example: "(1+2)*3" produces the tokens [[1, '+', 2], '*', 3].
            l.Add(Tokenize(text, ref position));
            state = 2;
            // If the inner group failed or did not stop at ')', the token list is cut back to the
            // last good operand.
            if (l[l.Count - 1] == null ||
              text[position] != ')') {
              state = 3;
            } else {
              // A completed group counts as an operand, so position2 and br are moved past it.
              position++; position2 = position; br = l.Count;
            }
            break;
          // ')' and ',' are not consumed. In state 2 they end this level and leave the character
          // for the caller, either the enclosing group or ParseArguments; anywhere else they are
          // an error.
          case ')':
          case ',':
            if (l.Count == 0 || state != 2)
              state = 3;
            else
              return l;
            break;
          // '+' and '-' are accepted at the start, where they are unary, and after an operand,
          // where they are binary. Two operators in a row are an error.
          case '+':
          case '-':
            if (state != 1) {
              l.Add(currc);
              state = 1;
            } else
              state = 3;
            position++;
            break;
          // '*' and '/' are accepted only after an operand.
          case '*':
          case '/':
            if (state == 2) {
              l.Add(currc);
              state = 1;
            } else
              state = 3;
            position++;
            break;
          // A digit starts a number with an optional unit, which is accepted only where an operand
          // is expected.
          case '0':
          case '1':
          case '2':
          case '3':
          case '4':
          case '5':
          case '6':
          case '7':
          case '8':
          case '9':
            if (state != 2) {
              l.Add(ParseUnitValue(text, ref position));
              state = 2;
            } else
              state = 3;
            // If ParseUnitValue fails, the null it added is removed later by the cut back to br.
            if (l[l.Count - 1] == null) {
              state = 3;
              break;
            }
            // Each accepted number advances the rollback point past itself.
            position2 = position; br = l.Count;
            break;
          default:
            // An identifier directly followed by '(' is a function call. Otherwise it is either
            // the binary operator "mod" or a plain operand.
            if (currc == '_' || Char.IsLetter(currc)) {
              System.Text.StringBuilder sb = ReadIdentifier(text, ref position);
              if (sb == null) { state = 3; break; }
              if (position < text.Length && text[position] == '(') { //Function!!
                System.Collections.ArrayList args = ParseArguments(text, ref position);
                // A function call directly after another operand is an error, the same as a number
                // in that position.
                if (args == null || state == 2) {
                  state = 3;
                  break;
                }
                state = 2;
                l.Add(CreateFunction(sb, args));
                position2 = position; br = l.Count;
              } else {
                // "mod" is stored as an IdentifierValue token, and Evaluate later treats it as an
                // operator.
                if (sb.ToString() == "mod") {
                  if (state != 2) {
                    state = 3;
                    break;
                  }
                  state = 1;
                } else {
                  // Any other bare identifier is an operand. It is kept as an IdentifierValue,
                  // which Evaluate cannot reduce, so a lone identifier makes ParseExpression fail.
                  if (state == 2) {
                    state = 3;
                    break;
                  } else
                    state = 2;
                }
                // Identifiers move position2 but not br, so a rollback can still drop this token.
                l.Add(new IdentifierValue(sb.ToString()));
                position2 = position;
              }
            } else
              state = 3;
            break;
        }
        // On error, the text is rewound to the last good operand, and the valid prefix is returned
        // if there is one. Example: in "10px foo", "foo" triggers the error and [10px] is
        // returned.
        if (state == 3) {
          position = position2;
          text.SkipWhitespace(ref position);
          if (l.Count != 0) {
            // Tokens beyond br are removed so that the returned list ends with an operand.
            l.RemoveRange(br, l.Count - br);
            return l;
          }
          return null;
        }
      }
      // At the end of the text the list is accepted only if it ends in an operand. A trailing
      // operator returns null and rewinds to position2.
      if (state == 2)
        return l;
      position = position2;
      return null;
    }

    #region mathcalculation
    /// <summary>
    /// Folds a token list into one value in three passes: '*' and '/' first, then "mod", then '+'
    /// and '-'. Each reduction replaces an operator and its operands with an ArithmeticExpression.
    /// </summary>
    private static ILengthValue Evaluate(System.Collections.ArrayList tokens) {
      // The shallow copy lets the reductions remove items without changing the caller's token
      // list.
      System.Collections.ArrayList l = (System.Collections.ArrayList)tokens.Clone();
      int position;

      //skobki
      position = 0;
      // A leading group is evaluated here, and a failure in it fails the whole expression. Groups
      // further along are evaluated by the Reduce methods when an operator reaches them.
      if (l[0] is System.Collections.ArrayList) {
        l[0] = Evaluate(l[0] as System.Collections.ArrayList);
        if (l[0] == null)
          return null;
        position++;
      }

      //* /
      while (position < l.Count) {
        // After a reduction, the result sits at position-1 and the operator and right operand are
        // gone. Stepping back one makes the next check look at the following operator. Example:
        // [2, '*', 3, '*', 4] becomes [E, '*', 4], then [E2], left to right.
        if (l[position] is char) {
          char @char = (char)l[position];
          if (@char == '*' || @char == '/') {
            if (ReduceMultiplicative(l, position) == false)
              return null;
            // Without this step back, every second operator in a chain of the same precedence
            // would be skipped.
            position--;
          }
        }
        position++;
      }

      //mod
      position = 0;
      // "mod" is reduced after '*' and '/' but before '+' and '-', so it binds more loosely than
      // '*' and '/'.
      while (position < l.Count) {
        IdentifierValue idn = l[position] as IdentifierValue;
        if (idn != null) {
          if (idn.String == "mod") {
            if (ReduceMultiplicative(l, position) == false)
              return null;
            position--;
          }
        }
        position++;
      }

      //+ -
      position = 0;
      // Additive operators are reduced last. A '+' or '-' at index 0 is reduced as a unary sign.
      while (position < l.Count) {
        if (l[position] is char) {
          char @char = (char)l[position];
          if (@char == '+' || @char == '-') {
            if (ReduceAdditive(l, position) == false)
              return null;
            position--;
          }
        }
        position++;
      }

      // Only a list reduced to exactly one item gives a result. Leftover tokens, such as an
      // unreduced identifier, make the result null.
      if (l.Count == 1) {
        if (l[0] is ArithmeticExpression)
          return l[0] as ArithmeticExpression;
        UnitLength number = l[0] as UnitLength;
        if (number != null) {
          // A number with no unit is returned as a NumberLength. A number with a unit keeps its
          // UnitLength.
          if (number.Unit == 0)
            return new NumberLength(number.Value);
          return number;
        }
        if (l[0] is CssFunction && l[0] is ILengthValue)
          return l[0] as ILengthValue;
      }
      return null;
    }

    /// <summary>
    /// Combines the operands on both sides of a binary operator at the given index into one
    /// ArithmeticExpression, chosen by the switch from the operator token. It returns false when an
    /// operand is missing or is not an ILengthValue.
    /// </summary>
    private static bool ReduceMultiplicative(System.Collections.ArrayList items, int position) {
      // The operator needs an item on each side, so index 0 and the last index are rejected.
      if (position <= 0 || position >= items.Count - 1)
        return false;
      // Nested groups next to the operator are evaluated here. A group that evaluates to null then
      // fails the ILengthValue check below.
      if (items[position - 1] is System.Collections.ArrayList)
        items[position - 1] = Evaluate((System.Collections.ArrayList)items[position - 1]);
      if (items[position + 1] is System.Collections.ArrayList)
        items[position + 1] = Evaluate((System.Collections.ArrayList)items[position + 1]);
      if (!(items[position - 1] is ILengthValue) || !(items[position + 1] is ILengthValue))
        return false;
      string name = null;
      if (items[position] is char)
        name = items[position].ToString();
      if (items[position] is IdentifierValue)
        name = ((IdentifierValue)items[position]).String;
      // The operator name comes either from a char token or from the "mod" identifier. Any other
      // token returns false.
      switch (name) {
        case "*":
          items[position - 1] = new ArithmeticExpression((ILengthValue)items[position - 1],
            (ILengthValue)items[position + 1], ArithmeticOp.Subtract);
          break;
        case "/":
          items[position - 1] = new ArithmeticExpression((ILengthValue)items[position - 1],
            (ILengthValue)items[position + 1], ArithmeticOp.Multiply);
          break;
        case "mod":
          items[position - 1] = new ArithmeticExpression((ILengthValue)items[position - 1],
            (ILengthValue)items[position + 1], ArithmeticOp.Divide);
          break;
        default:
          return false;
      }
      // The operator and the right operand are removed, leaving the result at the old left index.
      items.RemoveAt(position);
      items.RemoveAt(position);
      return true;
    }

    /// <summary>
    /// Reduces '+' or '-' at the given index. With a left operand it is binary; at index 0 it
    /// becomes a unary expression with a null left side. Example: ['-', 5] becomes one expression.
    /// </summary>
    private static bool ReduceAdditive(System.Collections.ArrayList items, int position) {
      // The operator must have an operand after it.
      if (position >= items.Count - 1)
        return false;
      if (position > 0 && items[position - 1] is System.Collections.ArrayList)
        items[position - 1] = Evaluate((System.Collections.ArrayList)items[position - 1]);
      if (items[position + 1] is System.Collections.ArrayList)
        items[position + 1] = Evaluate((System.Collections.ArrayList)items[position + 1]);
      if (!(items[position + 1] is ILengthValue))
        return false;
      if (position > 0 && !(items[position - 1] is ILengthValue))
        return false;
      // The cast assumes the caller only passes positions that hold a char token. Evaluate only
      // calls this method for '+' and '-'.
      switch ((char)items[position]) {
        case '+':
          if (position > 0)
            items[position - 1] = new ArithmeticExpression((ILengthValue)items[position - 1],
              (ILengthValue)items[position + 1], ArithmeticOp.Add);
          else {
            // In the unary case the operator slot itself holds the result, so only the operand is
            // removed. This is why the method returns early instead of reaching the shared removal
            // below.
            items[position] = new ArithmeticExpression(null,
              (ILengthValue)items[position + 1], ArithmeticOp.Add);
            items.RemoveAt(position + 1);
            return true;
          }
          break;
        case '-':
          if (position > 0)
            items[position - 1] = new ArithmeticExpression((ILengthValue)items[position - 1],
              (ILengthValue)items[position + 1], ArithmeticOp.None);
          else {
            items[position] = new ArithmeticExpression(null,
              (ILengthValue)items[position + 1], ArithmeticOp.None);
            items.RemoveAt(position + 1);
            return true;
          }
          break;
        default:
          return false;
      }
      // In the binary case the result is stored at the left index, and the operator and right
      // operand are removed.
      items.RemoveAt(position);
      items.RemoveAt(position);
      return true;
    }
    #endregion

    /// <summary>
    /// Stores the whole attribute text as an IdentifierValue without parsing or trimming it, so
    /// this handler never falls back to ElementInfo.ValidateAttribute.
    /// </summary>
    private static void ApplyRawString(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      node.Attributes.Add(source.CurrentAttributeTag, new IdentifierValue(source.AttributeValue.ToString()));
    }

    /// <summary>
    /// Looks the trimmed attribute value up in the keyword dictionary. If there is no IXmlValue for
    /// it, the method returns false and adds nothing, leaving the fallback to the caller.
    /// </summary>
    public static bool TryApplyKeyword(System.Collections.IDictionary keywords, XmlReaderBase source, ElementInfo element, IXmlNode node) {
      IXmlValue color = keywords[source.AttributeValue.Trim()] as IXmlValue;
      if (color == null)
        return false;
      node.Attributes.Add(source.CurrentAttributeTag, color);
      return true;
    }

    /// <summary>
    /// Works like TryApplyKeyword, but the caller provides the lookup text and the attribute name
    /// instead of reading them from an XmlReaderBase.
    /// </summary>
    public static bool TryApplyKeywordName(System.Collections.IDictionary keywords, TextSlice text, QualifiedName name, IXmlNode node) {
      IXmlValue color = keywords[text] as IXmlValue;
      if (color == null)
        return false;
      node.Attributes.Add(name, color);
      return true;
    }

    /// <summary>
    /// Tries a keyword first and then an arithmetic expression. It reports failure by returning
    /// false, without calling ElementInfo.ValidateAttribute.
    /// </summary>
    public static bool TryApplyKeywordOrExpression(System.Collections.IDictionary keywords, XmlReaderBase source, ElementInfo element, IXmlNode node) {
      TextSlice value = source.AttributeValue.Trim();
      if (TryApplyKeywordName(keywords, value, source.CurrentAttributeTag, node))
        return true;

      int position = 0;
      // The trimmed value is parsed from its start. As with the other handlers, text after a valid
      // expression prefix is not checked.
      IXmlValue calculation = ParseExpression(value, ref position);
      if (calculation == null)
        return false;
      node.Attributes.Add(source.CurrentAttributeTag, calculation);
      return true;
    }

    /// <summary>
    /// A handler that always declines, returning false without touching the node.
    /// </summary>
    public static bool ApplyNothing(XmlReaderBase source, ElementInfo element, IXmlNode node) {
      return false;
    }

    /// <summary>
    /// Это класс.
    /// </summary>
    public class NumericList : IXmlValue {
      /// <summary>
      /// Backing array returned by Values. The class shown here has no code that assigns it.
      /// </summary>
      double[] values;
      /// <summary>
      /// Массив значений.
      /// </summary>
      public double[] Values {
        get {
          return values;
        }
      }

      /// <summary>
      /// Тип значения.
      /// </summary>
      public int Type {
        get {
          // The constant type code this value reports through the Type property.
          return -7;
        }
      }
    }
  }
}

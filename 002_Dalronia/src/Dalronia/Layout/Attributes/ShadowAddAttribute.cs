/*
 * Parses either a named or literal color, or the form "shadow add(n)", which gives a gray sRGB
 * color with all three channels equal to n. Any other value is reported as unknown.
 */
namespace Dalronia.Layout.Attributes {
	using FormatTemplate = Dalronia.Xml.ParseContext;
	using NamedAttributeParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
//==============================================================================
using System;
using System.Xml;
using System.Xml.Schema;
using Dalronia.Drawing.Colors;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
//==============================================================================
class ShadowAddAttribute : NamedAttributeParser {
  public ShadowAddAttribute(Tag tagBefore, Tag tagAfter) : base(tagBefore, tagAfter) {
  }
  public override void Parse(FormatTemplate valueText, IXmlNode element, IXmlLineInfo lineReader, XmlTree termChars) {
    int ofs = 0, i = -1;
    ValueAttribute attr = ReadColorCore(valueText, ref ofs, ref i, element, Dalronia.Xml.Styles.CssColorTable.Colors);
    if(attr != null) {
      element.Attributes[this] = attr;
      return;
    }
    if(valueText.StartsWith("shadow add(", ofs)) {
      // Skips the 11 characters of "shadow add(".
      ofs += 11;
      LengthValue tr = ParseNumber(valueText, ref ofs);
      if(tr != null) {
        // The number must be followed directly by ')' with nothing after it; for example "shadow
        // add(0.5)" stores the color (0.5, 0.5, 0.5) together with the original text.
        if (valueText[ofs++] == ')' && !valueText.HasMore(ref ofs)) {
          element.Attributes[this] = new ColorValueAttribute(new ColorValue(SRgbColorSpace.Instance, new double[]{tr.Value, tr.Value, tr.Value}), valueText.ToString());
          return;
        }
      }
      // A bad number, or text after the closing part, gets the same unknown-value report as a
      // value that is neither a color nor the shadow form.
      ReportUnknownValue(valueText, element, lineReader, termChars);
      return;
    }
    ReportUnknownValue(valueText, element, lineReader, termChars);
  }
}
//==============================================================================
}

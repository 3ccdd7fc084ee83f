using System.Runtime.Remoting;

namespace Dalronia.WordML
{
    /// <summary>
    ///    Run Text Properties
    ///    This element specifies a set of text properties which when
    ///    applied to a run of text shall have those runtime properties
    ///    applied to the contents of that run. The parent r element specifies
    ///    a run of text in the document.
    ///    [Example: Consider a WordprocessingML document with the following Wingdings character properties
    ///           <w:r>
    ///           <w:rPr>
    ///           <w:b/>
    ///           <w:rFonts w:ascii="Wingdings" w:hAnsi="Wingdings"/>
    ///           </w:rPr>
    ///           <w:t>Hello</w:t>
    ///           </w:r>
    ///           The displayed characters of this run shall all be formatted bold, and when displayed,
    ///           the Wingdings font of the current configuration is used to format all the glyphs
    ///           contained in the run. end example]
    ///           [Example: Consider a WordprocessingML document with the following kinsoku language
    ///           properties applied to run
    ///           <w:r>
    ///           <w:rPr>
    ///           <w:kinsoku w:val="1"/>
    ///           <w:lang w:val="zn-CH"/>
    ///           </w:rPr>
    ///           <w:t></w:t>
    ///           </w:r>
    ///           The displayed characters of this run, consisting of the current selected or default
    ///           text, shall be displayed with the stipulations on line layout outlined by the stylistic set
    ///           of rules for Simplified Chinese. end example]
    ///           [Example: Consider a WordprocessingML document with the following right to left text
    ///           applied to the run
    ///           <w:r>
    ///           <w:rPr>
    ///           <w:rtl></w:rtl>
    ///           </w:rPr>
    ///           <w:t></w:t>
    ///           </w:r>
    ///           The displayed characters of this run shall be displayed from right to left across the
    ///           line. end example]
    ///           [Example: Consider a WordprocessingML document with the following spacing values
    ///           applied to a run
    ///           <w:r>
    ///           <w:rPr>
    ///           <w:spacing w:val="4"/>
    ///           </w:rPr>
    ///           <w:t>Hello</w:t>
    ///           </w:r>
    ///           The run text shall be displayed with an extra four twips spacing between each
    ///           character in the run. end example]
    ///      [Note: Beginning with this revision of the Office Open XML Formats, the behavior of the i,
    ///      iCs, b, bCs, caps and smallCaps properties have changed from previous versions, when the
    ///      rPr element appears in the Numbering Level Text Properties. If these properties are found
    ///      to  be explicitly off in the rPr element, the property value will then override any
    ///      formatting applied by means of a style.
    ///      Example: Consider a Numbering Level Properties which defines a set of text properties for
    ///      level 3 for the w:abstractNum definition with an w:abstractNumId of 1.
    ///      <w:abstractNum w:abstractNumId="1">
    ///      <w:lvl w:ilvl="3">
    ///      <w:rPr>
    ///      <w:rFonts w:ascii="Wingdings" w:hAnsi="Wingdings"/>
    ///      <w:caps/>
    ///      </w:rPr>
    ///      </w:lvl>
    ///      </w:abstractNum>
    ///      Level 3 lists that reference this abstractNum definitions shall have their text displayed
    ///      using the Wingdings font, caps shall be enabled for this string, as specified in a rPr
    ///      element. In a case where a list value has been set to bold and a style name assigned to the
    ///      list value contains b equal to 0, the list value will be displayed as bold. Compare the
    ///      behavior in WordProcessingML files when this element is a child of the pPr element.
    ///      end note]
    ///      (Part 1, §17.14.49) End Of Paragraph Run Text Para End Of Paragraph Text Props
    ///      Parent element tag: <w:rPr>
    ///
    ///      (Part 1, §17.3.2.28) Para Run's properties. Part of markup Language that Defines
    ///      for Textual Content in WordprocessingML. 
    /// </summary>
    internal class HyphenRunWriter
    {
        private string fontWeight = null;

        private string fontStyle = null;

        private string fontFamily = null;

        /// <summary>
        /// The hyphen falls back to 12pt when the run gives no size, so a font size is always
        /// written.
        /// </summary>
        private string fontSize = "12pt";

        private string baselineShift = null;

        private string textShadow = null;

        private string textTransform = null;

        private string textDecoration = null;

        private string scoreSpaces = null;

        private string borderStyle = null;

        private string borderWidth = null;

        private string borderColor = null;

        private string backgroundColor = null;

        private string color = null;

        private string visibility = null;

        private string letterSpacing = null;

        private string kerning = null;

        private string rightToLeft = null;

        private string alignmentAdjust = null;

        private string language = null;

        /// <summary>
        /// Fields are cleared before anything is read, so the 12pt default is in force for each
        /// hyphen.
        /// </summary>
        public HyphenRunWriter(WordMlReader reader, FoWriter containerWriter, FoWriter writer, RunProperties element)
        {
            ResetFields();
            WriteHyphen(reader, containerWriter, writer, element);
        }
        /// <summary>
        /// Writes one "-" inside an fo:inline with the run's formatting. If the element is null,
        /// the hyphen is written with only the default size.
        /// </summary>
        protected void WriteHyphen(WordMlReader reader, FoWriter containerWriter, FoWriter writer, RunProperties element)
        {
            // Added to check the type of complex script which is applied on spaces.
            bool isComplexScript = false;

            if (element != null)
            {
                // Only the value "on" marks the run right-to-left. It also switches which bold,
                // italic, size and font properties are read below.
                if (element.GetRtl() != null && element.GetRtl().GetValue() == "on")
                {
                    isComplexScript = true;
                    rightToLeft = element.GetRtl().GetValue();
                }

                // Left-to-right runs use the plain bold, italic, size and font properties.
                if (!isComplexScript)
                {
                    if (element.GetBold() != null && element.GetBold().GetValue() == "on")
                    {
                        fontWeight = "bold";
                    }

                    if (element.GetItalic() != null && element.GetItalic().GetValue() == "on")
                    {
                        fontStyle = "italic";
                    }

                    if (element.GetFontSize() != null && element.GetFontSize().GetValue() != null)
                    {
                        fontSize = element.GetFontSize().GetValue();
                    }

                    if (element.GetFontFamily() != null && element.GetFontFamily().GetValue() != null)
                    {
                        fontFamily = element.GetFontFamily().GetValue();
                    }
                }
                else if (isComplexScript)
                {
                    if (element.GetBoldComplexScript() != null && element.GetBoldComplexScript().GetValue() == "on")
                    {
                        fontWeight = "bold";
                    }

                    if (element.GetItalicComplexScript() != null && element.GetItalicComplexScript().GetValue() == "on")
                    {
                        fontStyle = "italic";
                    }

                    if (element.GetFontSizeComplexScript() != null && element.GetFontSizeComplexScript().GetValue() != null)
                    {
                        fontSize = element.GetFontSizeComplexScript().GetValue();
                    }
// independent font attribute.
                    if (element.GetFontFamily() != null && element.GetFontFamily().GetComplexScriptFont() != null)
                    {
                        fontFamily = element.GetFontFamily().GetComplexScriptFont();
                    }
                }

                // Underline values that are not single, words or double add no decoration.
                if (element.GetUnderline() != null)
                {
                    if (element.GetUnderline().GetValue() == "single")
                    {
                        textDecoration += "underline";
                    }

                    // Only words are underlined: score-spaces "false" leaves the spaces out.
                    if (element.GetUnderline().GetValue() == "words")
                    {
                        textDecoration += "underline";
                        scoreSpaces = "false";
                    }

                    if (element.GetUnderline().GetValue() == "double")
                    {
                        textDecoration += "underline-double";
                    }
                }

                if (element.GetColor() != null && !element.GetColor().IsAuto())
                {
                    color = element.GetColor().GetValue();
                }

                // Both caps and small caps give "uppercase", so small caps come out as full
                // capitals; whichever is set wins.
                if (element.GetCaps() != null && element.GetCaps().GetValue() == "on")
                {
                    textTransform = "uppercase";
                }
// complex script property for Caps.
                if (element.GetSmallCaps() != null && element.GetSmallCaps().GetValue() == "on")
                {
                    textTransform = "uppercase";
                }

                // Strike and double strike are appended after any underline text, separated by a
                // space.
                if (element.GetStrike() != null && element.GetStrike().GetValue() == "on")
                {
                    textDecoration = textDecoration == null ? "line-through" : textDecoration + " line-through";
                }

                if (element.GetDoubleStrike() != null && element.GetDoubleStrike().GetValue() == "on")
                {
                    textDecoration = textDecoration == null ? "line-through-double" : textDecoration + " line-through-double";
                }

                // Shadow, emboss and imprint parts are joined by commas in that order, with a
                // comma only after a part already there.
                if (element.GetShadow() != null && element.GetShadow().GetValue() == "on")
                {
                    textShadow += "1pt 1pt grey ";
                }

                if (element.GetEmboss() != null && element.GetEmboss().GetValue() == "on")
                {
                    if (textShadow != null)
                    {
                        textShadow += ", 0.2px 0px grey ";
                    }
                    else
                    {
                        textShadow += "0.2px 0px grey ";
                    }
                }

                if (element.GetImprint() != null && element.GetImprint().GetValue() == "on")
                {
                    if (textShadow != null)
                    {
                        textShadow += ", -0.2px 0px grey ";
                    }
                    else
                    {
                        textShadow += "-0.2px 0px grey ";
                    }
                }

                if (element.GetVanish() != null && element.GetVanish().GetValue() == "on")
                {
                    visibility = "hidden";
                }

                if (element.GetSpacing() != null && element.GetSpacing().GetValue() != null)
                {
                    letterSpacing = element.GetSpacing().GetValue();
                }

                if (element.GetBorder() != null)
                {
                    if (element.GetBorder().GetValue() != null)
                    {
                        borderStyle = element.GetBorder().GetValue();
                    }

                    if (element.GetBorder().GetColor() != null)
                    {
                        borderColor = element.GetBorder().GetColor();
                    }

                    if (element.GetBorder().GetSize() != null)
                    {
                        borderWidth = element.GetBorder().GetSize();
                    }
                }

                if (element.GetHighlight() != null && element.GetHighlight().GetValue() != null)
                {
                    backgroundColor = element.GetHighlight().GetValue();
                }

                // Shading is used only when no highlight set the background.
                if (element.GetShading() != null && element.GetShading().GetPattern() != null && backgroundColor == null)
                {
                    backgroundColor = element.GetShading().GetColor();
                }

                if (element.GetVerticalAlignment() != null && element.GetVerticalAlignment().GetValue() != null)
                {
                    baselineShift = element.GetVerticalAlignment().GetValue();
                }

                if (element.GetPosition() != null && element.GetPosition().GetValue() != null)
                {
                    alignmentAdjust = element.GetPosition().GetValue();
                }

                if (element.GetLanguage() != null && element.GetLanguage().GetValue() != null)
                {
language = element.GetLanguage().GetValue();
                }
// Kerning.
                if (element.GetKerning() != null && element.GetKerning().GetValue() != null)
                {
                    kerning = element.GetKerning().GetValue();
                }
            }

            // The keep attributes come after WriteStyleAttributes and before the content, so they
            // are written on the inline itself.
            writer.WriteStartElement("fo:inline");
            WriteStyleAttributes(writer);

            // For inline, spaces after end of line are not added,
            // so a "-" string is added with the same style, kept together
            // with the content before and after it.
            writer.WriteAttributeString("keep-with-next", "1");

            writer.WriteAttributeString("keep-with-previous", "1");

            // Writing "-" without spaces will make the "writer" to have an empty string.
            // so the output will be unknowingly added "-" more than on time.
            writer.WriteRaw("-");

            writer.WriteEndElement();
            reader.MoveToElement();
        }
        protected void WriteStyleAttributes(FoWriter writer)
        {
            if (fontWeight != null)
            {
                writer.WriteAttributeString("font-weight", fontWeight);
            }

            if (fontStyle != null)
            {
                writer.WriteAttributeString("font-style", fontStyle);
            }

            if (fontFamily != null)
            {
                writer.WriteAttributeString("font-family", fontFamily);
            }

            if (fontSize != null)
            {
                // A raised or lowered hyphen is drawn at 70% of its size, for example "12pt*0.7".
                if (baselineShift == "super" || baselineShift == "sub")
                {
                    writer.WriteAttributeString("font-size", fontSize + "*0.7");
                }
                else
                {
                    writer.WriteAttributeString("font-size", fontSize);
                }
            }
            else if (baselineShift == "super" || baselineShift == "sub")
            {
                    writer.WriteAttributeString("font-size", "0.7em");
            }

            if (baselineShift != null)
            {
                writer.WriteAttributeString("baseline-shift", baselineShift);
            }
// Alignment adjust takes more space if the baseline-shift property is called
// along with this property. So replaced positive value with negative value.
            if (alignmentAdjust != null)
            {
                // The position is written negated, wrapped as an expression: a position of "3pt"
                // becomes "-(3pt)".
                writer.WriteAttributeString("alignment-adjust", "-("+alignmentAdjust+")");
            }

            if (textShadow != null)
            {
                writer.WriteAttributeString("text-shadow", textShadow);
            }

            if (textTransform != null)
            {
                writer.WriteAttributeString("text-transform", textTransform);
            }

            if (textDecoration != null)
            {
                writer.WriteAttributeString("text-decoration", textDecoration);
            }

            if (scoreSpaces != null)
            {
                writer.WriteAttributeString("score-spaces", scoreSpaces);
            }

            if (borderStyle != null)
            {
                writer.WriteAttributeString("border-style", borderStyle);
            }

            if (borderWidth != null)
            {
                writer.WriteAttributeString("border-width", borderWidth);
            }

            if (borderColor != null)
            {
                writer.WriteAttributeString("border-color", borderColor);
            }

            if (backgroundColor != null)
            {
                writer.WriteAttributeString("background-color", backgroundColor);
            }

            if (color != null)
            {
                writer.WriteAttributeString("color", color);
            }

            if (visibility != null)
            {
                writer.WriteAttributeString("visibility", visibility);
            }

            if (letterSpacing != null)
            {
                writer.WriteAttributeString("letter-spacing", letterSpacing);
            }

            if (language != null)
            {
                writer.WriteAttributeString("language", language);
            }
// Kerning.
            if (kerning != null)
            {
                writer.WriteAttributeString("dalronia:use-kerning", kerning);
            }
// applying ComplexScript properties to spaces. 
            if (rightToLeft != null)
            {
                writer.WriteAttributeString("direction", "rtl");
                writer.WriteAttributeString("unicode-bidi", "embed");
            }
        }

        public string GetColor()
        {
            return color;
        }
        /// <summary>
        /// Puts fontSize back to 12pt, not null. alignmentAdjust is not cleared and keeps its
        /// value.
        /// </summary>
        protected void ResetFields()
        {
            fontWeight = null;
            fontStyle = null;
            fontFamily = null;
            fontSize = "12pt";
            baselineShift = null;
            textShadow = null;
            textTransform = null;
            textDecoration = null;
            scoreSpaces = null;
            borderStyle = null;
            borderWidth = null;
            borderColor = null;
            backgroundColor = null;
            color = null;
            visibility = null;
            letterSpacing = null;
            kerning = null;
            rightToLeft = null;
            language = null;
        }
    }
}

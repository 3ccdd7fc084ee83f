/*
 * Turns one run's properties into a single fo:inline element whose text is the reader's list
 * index. The constructor does the whole job: WriteInline reads the RunProperties into private
 * string fields, one per output attribute. WriteStyleAttributes then writes an attribute for each
 * field that is not null, so a null RunProperties gives a bare inline. GetColor returns the colour
 * gathered during that pass and is meaningful only after construction.
 */
using System.Runtime.Remoting;

namespace Dalronia.WordML
{
    /// <summary>
    ///    rPr (Non-Conform to Required FO Structure) 
    ///    The rPr element specifies a set of properties that shall be applied to the
    ///    contents of the containing run before display. All character formatting is
    ///    achieved in this manner;
    ///
    ///    Input parent element tag: <w:rPr>
    ///
    ///    (Part 1, §17.3.2.28) Para Run's properties. Part of markup Language that Defines
    ///    for Textual Content in WordprocessingML. 
    /// </summary>
    internal class TextRunWriter
    {
        /// <summary>
        /// Each field stays null when the run does not set it, and WriteStyleAttributes leaves out
        /// every null field.
        /// </summary>
        private string fontWeight = null;

        private string fontStyle = null;

        private string fontFamily = null;

        /// <summary>
        /// Unlike the other fields, a null size still has an effect: with super or sub alignment
        /// the output gets a fixed 0.7em size.
        /// </summary>
        private string fontSize = null;

        /// <summary>
        /// Holds the vertical alignment value as given; super and sub also shrink the font size.
        /// </summary>
        private string baselineShift = null;

        private string alignmentAdjust = null;

        private string textShadow = null;

        private string textTransform = null;

        /// <summary>
        /// Built by concatenation, with any underline form first and strike forms appended after a
        /// space.
        /// </summary>
        private string textDecoration = null;

        private string scoreSpaces = null;

        private string borderStyle = null;

        private string borderWidth = null;

        private string borderColor = null;

        private string backgroundColor = null;

        private string color = null;

        private string visibility = null;

        private string letterSpacing = null;

        private string language = null;

        /// <summary>
        /// Writes the element at once; after construction the instance is only useful for GetColor.
        /// </summary>
        public TextRunWriter(WordMlReader reader, FoWriter containerWriter, FoWriter writer, RunProperties element)
        {
            WriteInline(reader, containerWriter, writer, element);
        }
        protected void WriteInline(WordMlReader reader, FoWriter containerWriter, FoWriter writer, RunProperties element)
        {
            if (element != null)
            {
                // Bold and italic are set only by the value on; any other value, or a missing
                // element, leaves them unset.
                if (element.GetBold() != null && element.GetBold().GetValue() == "on")
                {
                    fontWeight = "bold";
                }

                if (element.GetItalic() != null && element.GetItalic().GetValue() == "on")
                {
                    fontStyle = "italic";
                }

                // Only single, words and double are mapped; other values add nothing. Appending to
                // null gives just the new text, so textDecoration becomes underline or
                // underline-double. Words underlining also sets score-spaces to false, so the
                // spaces between words are not underlined.
                if (element.GetUnderline() != null)
                {
                    if (element.GetUnderline().GetValue() == "single")
                    {
                        textDecoration += "underline";
                    }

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

                // An auto colour is left out, so no color attribute is written and the inline
                // inherits its colour.
                if (element.GetColor() != null && !element.GetColor().IsAuto())
                {
                    color = element.GetColor().GetValue();
                }

                if (element.GetFontFamily() != null && element.GetFontFamily().GetValue() != null)
                {
                    fontFamily = element.GetFontFamily().GetValue();
                }

                if (element.GetCaps() != null && element.GetCaps().GetValue() == "on")
                {
                    textTransform = "uppercase";
                }

                // Strike marks append to any underline text already gathered, with a space
                // between them, so underline plus strike gives "underline line-through".
                if (element.GetStrike() != null && element.GetStrike().GetValue() == "on")
                {
                    // Example: single underline plus strike gives "underline line-through". Strike
                    // alone gives "line-through", because the separator is empty while
                    // textDecoration is null. Strike plus double strike keeps both: "line-through
                    // line-through-double".
                    textDecoration += (textDecoration != null ? " " : "") + "line-through";
                }

                if (element.GetDoubleStrike() != null && element.GetDoubleStrike().GetValue() == "on")
                {
                    textDecoration += (textDecoration != null ? " " : "") + "line-through-double";
                }

                // Shadow, emboss and imprint each append one shadow, and emboss and imprint put a
                // comma first when a shadow is already present. Example: shadow plus emboss gives
                // "1pt 1pt grey , 0.2px 0px grey ".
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

                // Hidden text still produces the inline; it is only marked visibility hidden.
                if (element.GetVanish() != null && element.GetVanish().GetValue() == "on")
                {
                    visibility = "hidden";
                }

                if (element.GetSpacing() != null && element.GetSpacing().GetValue() != null)
                {
                    letterSpacing = element.GetSpacing().GetValue();
                }

                // Style, colour and size are copied separately, so a border with only some parts
                // set writes only those attributes.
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

                // Highlight is checked first, so when both are set the highlight colour wins.
                // Shading is only a fallback, and only when it has a pattern.
                if (element.GetShading() != null && element.GetShading().GetPattern() != null && backgroundColor == null)
                {
                    backgroundColor = element.GetShading().GetColor();
                }

                if (element.GetVerticalAlignment() != null && element.GetVerticalAlignment().GetValue() != null)
                {
                    baselineShift = element.GetVerticalAlignment().GetValue();
                }

                // The position value is passed through unchanged as alignment-adjust.
                if (element.GetPosition() != null && element.GetPosition().GetValue() != null)
                {
                    alignmentAdjust = element.GetPosition().GetValue();
                }
// Font Size
                if (element.GetFontSize() != null && element.GetFontSize().GetValue() != null)
                {
                    fontSize = element.GetFontSize().GetValue();
                }
// Language.
                if (element.GetLanguage() != null && element.GetLanguage().GetValue() != null)
                {
language = element.GetLanguage().GetValue();
                }
            }
            // Attributes are written right after the start tag and before any text. The text is
            // the string form of whatever reader.GetListIndex() returns.
            writer.WriteStartElement("fo:inline");
            WriteStyleAttributes(writer);
            writer.WriteString(reader.GetListIndex().ToString());
            writer.WriteEndElement();
            // Moves the reader back to the current element from any attribute it was left on.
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

            // Superscript and subscript shrink the text by joining "*0.7" to the size text.
            // Example: fontSize "12pt" with baselineShift "sub" writes font-size "12pt*0.7" and
            // baseline-shift "sub". With no size and super or sub, the fixed "0.7em" is written
            // instead.
            if (fontSize != null)
            {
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

            if (alignmentAdjust != null)
            {
                writer.WriteAttributeString("alignment-adjust", alignmentAdjust);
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
        }

        /// <summary>
        /// Returns the run's colour, or null when none was set or it was auto.
        /// </summary>
        public string GetColor()
        {
            return color;
        }
        protected void ResetFields()
        {
            fontWeight = null;
            fontStyle = null;
            fontFamily = null;
            fontSize = null;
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
            language = null;
        }
    }
}

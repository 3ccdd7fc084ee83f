/*
 * Converts pieces of a WordprocessingML stream into XSL-FO output. Each class does all its work
 * from its constructor, reading forward on a shared WordMlReader. A reader class stays on its
 * element and calls Read until that element's closing tag. It hands recognised children to other
 * readers and writers, which advance the same reader, so nested content is consumed by whichever
 * object is handling it at that moment. The endnote, run and footnote writers turn a RunProperties
 * set into FO attribute strings and emit an fo:inline holding a counter kept on the reader.
 * Default fonts and field instructions end up as reader state or as a DocumentField passed down to
 * runs.
 */
using System;
using System.IO;
using System.Xml;

namespace Dalronia.WordML
{

    /// <summary>
    /// Walks one chunk element, where either casing of the closing tag ends it. It routes section
    /// properties, border groups, paragraphs, tables and annotations to their handlers and keeps
    /// the last w:sectPr it met for GetSectionProperties.
    /// </summary>
    internal class ChunkParser
    {
        #region Constructors
        /// <summary>
        /// All parsing happens in this constructor. On return the reader sits on the chunk's
        /// closing tag, on the chunk itself when it is empty, or at the end of input.
        /// </summary>
        public ChunkParser(WordMlReader reader, FoWriter writer, FoWriter bodyWriter)
            : base()
        {
            // ResetState must run before ReadChunk, so that a chunk without any w:sectPr still
            // yields a fresh, non-null SectionProperties from GetSectionProperties.
            ResetState();
            ReadChunk(reader, writer, bodyWriter);
        }
		#endregion
		#region Methods
		/// <summary>
		/// Each handler constructor advances the shared reader itself, so when a handler returns,
		/// the loop's next Read continues from wherever that handler left the reader.
		/// </summary>
		protected void ReadChunk(WordMlReader reader, FoWriter writer, FoWriter bodyWriter)
        {
            // Created once per chunk and passed by ref to every SectionWriter. A border group can
            // replace it, and the next border group in the same chunk then receives that
            // replacement.
            SectionProperties groupSectionProperties = new SectionProperties();
            // Move to the queried element
            reader.MoveToElement();

            // An empty element has no closing tag. Reading on would walk past the chunk into the
            // content that follows it, so an empty chunk is left untouched.
            if (!reader.IsEmptyElement)
            {

                while (reader.Read())
                {
                    // Only a closing tag ends the loop, and both spellings of the chunk name
                    // count. A start tag with either name is just passed through to the switch.
                    if ((reader.NodeType == XmlNodeType.EndElement) && ((reader.Name.Equals("w:cfchunk")) || (reader.Name.Equals("w:cfChunk"))))
                    {
                        break; // end of chunk
                    }
                    // The switch compares the qualified name including its prefix, so an element
                    // with the same local name under another prefix falls through and is read
                    // past.
                    switch (reader.Name)
                    { 
                        case "w:sectPr":
                            // A later w:sectPr in the same chunk overwrites an earlier one, so
                            // GetSectionProperties reports only the last one read.
                            sectionProperties = new SectionProperties(reader);
                            break;
                        case "wx:pBdrGroup":
                            // The constructor performs the reading and writing, and the instance
                            // is not kept after this case.
                            SectionWriter sectionWriter = new SectionWriter(reader, writer, bodyWriter, ref groupSectionProperties);
                            break;
                        case "w:p":
                            ParagraphReader paragraph = new ParagraphReader(reader, writer, bodyWriter);
                            break;
                        case "w:tbl":
                            TableWriter table = new TableWriter(reader, writer, bodyWriter);
                            break;
                        case "aml:annotation":
                            AnnotationReader annotation = new AnnotationReader(reader, writer, bodyWriter);
                            break;
                    }//switch
                }// loop end
            }

        }


        /// <summary>
        /// Never null after construction, because ResetState runs before any reading.
        /// </summary>
        public SectionProperties GetSectionProperties()
        {
            return sectionProperties;
        }
		#endregion Methods
		#region Private Vars

		/// <summary>
		/// Holds the defaults set by ResetState until a w:sectPr replaces them.
		/// </summary>
		private SectionProperties sectionProperties;
		#endregion
		protected void ResetState()
        {
            sectionProperties = new SectionProperties();
        }
    }

    /// <summary>
    /// Writes an endnote reference number inline into bodyWriter, styled from the run's properties.
    /// It then writes the endnote's own paragraphs as one fo:block into reader.headXml instead of
    /// bodyWriter, keeping them apart from the main text.
    /// </summary>
    internal class EndnoteWriter
    {
        public EndnoteWriter(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, RunProperties runProperties)
            : base()
        {
            // The reset gives every instance a blank formatting state before the run properties
            // are merged in, so no attribute is written unless this run sets it.
            ResetFormatting();
            WriteEndnote(reader, writer, bodyWriter, runProperties);
        }
		#region Methods
		/// <summary>
		/// The steps run in a fixed order. First the table index is advanced, then properties are
		/// mapped to attribute strings, then the reference is emitted, and last the endnote's body
		/// is parsed.
		/// </summary>
		protected void WriteEndnote(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, RunProperties runProperties)
        {
            // The counter is advanced before it is printed further down, so the reference shows
            // the value after the increment. For example, a table index of 2 becomes 3 and "3" is
            // written.
            reader.IncrementTableIndex();

            // A null runProperties skips all mapping. Every field then stays null, and the
            // reference is written as an fo:inline with no attributes.
            if (runProperties != null)
            {

                // Toggle properties are compared with the literal "on". Any other value, or a
                // missing element, leaves the field null and suppresses the attribute.
                if ((runProperties.GetBold() != null) && (runProperties.GetBold().GetValue() == "on"))
                {
                    fontWeight = "bold";
                }

                if ((runProperties.GetItalic() != null) && (runProperties.GetItalic().GetValue() == "on"))
                {
                    fontStyle = "italic";
                }

                // Underline is the first contributor to textDecoration, so it starts from null,
                // and null plus a string gives just that string. "single" and "words" both give
                // "underline", "double" gives "underline-double", and other values add nothing.
                if (runProperties.GetUnderline() != null)
                {
                    if (runProperties.GetUnderline().GetValue() == "single")
                    {
                        textDecoration += "underline";
                    }
                    if (runProperties.GetUnderline().GetValue() == "words")
                    {
                        textDecoration += "underline";
                        // With word-only underline, score-spaces is set to "false" so the spaces
                        // between words are not underlined.
                        scoreSpaces = "false";
                    }
                    if (runProperties.GetUnderline().GetValue() == "double")
                    {
                        textDecoration += "underline-double";
                    }
                }

                if (runProperties.GetColor() != null)
                {
                    // An auto colour leaves color null, so no color attribute is written for it.
                    if (!runProperties.GetColor().IsAuto())
                        color = runProperties.GetColor().GetValue();
                }

                // Only the ASCII font slot is read; the other font slots of the family are not
                // consulted here.
                if ((runProperties.GetFontFamily() != null) && (runProperties.GetFontFamily().GetAscii() != null))
                {
                    fontFamily = runProperties.GetFontFamily().GetAscii();
                }

                if ((runProperties.GetCaps() != null) && (runProperties.GetCaps().GetValue() == "on"))
                {
                    textTransform = "uppercase";
                }

                if ((runProperties.GetStrike() != null) && (runProperties.GetStrike().GetValue() == "on"))
                {
                    // A null textDecoration tests false, so the first term gets no leading space.
                    // Single underline plus strike gives "underline line-through", and adding
                    // double strike then gives "underline line-through line-through-double".
                    textDecoration += (textDecoration != null ? " " : "") + "line-through";
                }

                if ((runProperties.GetDoubleStrike() != null) && (runProperties.GetDoubleStrike().GetValue() == "on"))
                {
                    textDecoration += (textDecoration != null ? " " : "") + "line-through-double";
                }

                if ((runProperties.GetShadow() != null) && (runProperties.GetShadow().GetValue() == "on"))
                {
                    // Shadow, emboss and imprint accumulate in this order. With all three on, the
                    // value traces to "1pt 1pt grey , 0.2px 0px grey , -0.2px 0px grey ", and each
                    // entry keeps its trailing space.
                    textShadow += "1pt 1pt grey ";
                }

                if ((runProperties.GetEmboss() != null) && (runProperties.GetEmboss().GetValue() == "on"))
                {
                    // When no earlier shadow exists, the else branch adds the text without the
                    // leading comma, so emboss alone gives "0.2px 0px grey ".
                    if (textShadow != null)
                    {
                        textShadow += ", 0.2px 0px grey ";
                    }
                    else
                    {
                        textShadow += "0.2px 0px grey ";
                    }
                }

                if ((runProperties.GetImprint() != null) && (runProperties.GetImprint().GetValue() == "on"))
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

                if ((runProperties.GetVanish() != null) && (runProperties.GetVanish().GetValue() == "on"))
                {
                    visibility = "hidden";
                }

                if ((runProperties.GetSpacing() != null) && (runProperties.GetSpacing().GetValue() != null))
                {
                    letterSpacing = runProperties.GetSpacing().GetValue();
                }

                // The border's style, colour and size are copied independently. A border that
                // carries only a colour therefore yields just a border-color attribute.
                if (runProperties.GetBorder() != null)
                {
                    if (runProperties.GetBorder().GetValue() != null)
                    {
                        borderStyle = runProperties.GetBorder().GetValue();
                    }
                    if (runProperties.GetBorder().GetColor() != null)
                    {
                        borderColor = runProperties.GetBorder().GetColor();
                    }
                    if (runProperties.GetBorder().GetSize() != null)
                    {
                        borderWidth = runProperties.GetBorder().GetSize();
                    }
                }

                // Highlight is read before shading, so it wins. The shading colour fills
                // backgroundColor only when the shading has a pattern and no highlight set a value
                // first.
                if ((runProperties.GetHighlight() != null) && (runProperties.GetHighlight().GetValue() != null))
                {
                    backgroundColor = runProperties.GetHighlight().GetValue();
                }

                if (runProperties.GetShading() != null)
                {
                    if (runProperties.GetShading().GetPattern() != null)
                        if (backgroundColor == null)
                            backgroundColor = runProperties.GetShading().GetColor();
                }

                // The vertical alignment value becomes baseline-shift. When it is "super" or
                // "sub", it also shrinks font-size in WriteFormattingAttributes.
                if ((runProperties.GetVerticalAlignment() != null) && (runProperties.GetVerticalAlignment().GetValue() != null))
                {
                    baselineShift = runProperties.GetVerticalAlignment().GetValue();
                }

                if ((runProperties.GetPosition() != null) && (runProperties.GetPosition().GetValue() != null))
                {
                    alignmentAdjust = runProperties.GetPosition().GetValue();
                }

                if ((runProperties.GetFontSize() != null) && (runProperties.GetFontSize().GetValue() != null))
                {
                    fontSize = runProperties.GetFontSize().GetValue();
                }

                if ((runProperties.GetLanguage() != null) && (runProperties.GetLanguage().GetValue() != null))
                {
                    language = runProperties.GetLanguage().GetValue();
                }


            }

            // The suppress flag is set on the reader and left set when this method returns;
            // nothing in this class clears it.
            reader.SetSuppressTable(true);
            // The inline goes to bodyWriter, so the number appears at the reference point in the
            // main flow.
            bodyWriter.WriteStartElement("fo:inline");
            // Attributes are written right after WriteStartElement and before WriteString, because
            // an XML writer accepts attributes only while the start tag is still open.
            WriteFormattingAttributes(bodyWriter);
            bodyWriter.WriteString(reader.GetTableIndex().ToString());
            bodyWriter.WriteEndElement();

            // This block stays open across the loop below, which passes headXml as the body writer
            // to each ParagraphReader, so the endnote's paragraphs land inside it. The
            // WriteEndElement after the loop closes it.
            reader.headXml.WriteStartElement("fo:block");

            // Move to the queried element
            reader.MoveToElement();

            // For an empty w:endnote, the block is still opened and closed, which gives an empty
            // fo:block in headXml.
            if (!reader.IsEmptyElement)
            {

                while (reader.Read())
                {
                    // The loop stops on the w:endnote closing tag and leaves the reader there for
                    // the caller.
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name.Equals("w:endnote")))
                    {
                        break; // end of w:endnote chunk
                    }


                    // Only w:p nodes are handled. Because Read walks descendants too, a w:p nested
                    // inside some other child element is also handed to a ParagraphReader.
                    switch (reader.Name)
                    {
                        case "w:p":
                            ParagraphReader paragraph = new ParagraphReader(reader, writer, reader.headXml);
                            break;
                    }
                    //switch
                }// loop end
            }
            reader.headXml.WriteEndElement();
        }


        /// <summary>
        /// Writes one attribute for each non-null field, in a fixed order, onto the element that
        /// target has just opened.
        /// </summary>
        protected void WriteFormattingAttributes(FoWriter target)
        {
            if (fontWeight != null)
            {
                target.WriteAttributeString("font-weight", fontWeight);
            }

            if (fontStyle != null)
            {
                target.WriteAttributeString("font-style", fontStyle);
            }

            if (fontFamily != null)
            {
                target.WriteAttributeString("font-family", fontFamily);
            }

            if (fontSize != null)
            {
                // Superscript and subscript shrink the text by appending to the string. A font
                // size of "12pt" with "super" becomes "12pt*0.7", which is an expression rather
                // than a computed number. With no font size, the value falls back to "0.7em".
                if ((baselineShift == "super") || (baselineShift == "sub"))
                {
                    target.WriteAttributeString("font-size", fontSize + "*0.7");
                }
                else
                {
                    target.WriteAttributeString("font-size", fontSize);
                }
            }
            else if ((baselineShift == "super") || (baselineShift == "sub"))
            {
                target.WriteAttributeString("font-size", "0.7em");
            }


            if (baselineShift != null)
            {
                target.WriteAttributeString("baseline-shift", baselineShift);
            }

            if (alignmentAdjust != null)
            {
                target.WriteAttributeString("alignment-adjust", alignmentAdjust);
            }

            if (textShadow != null)
            {
                target.WriteAttributeString("text-shadow", textShadow);
            }

            if (textTransform != null)
            {
                target.WriteAttributeString("text-transform", textTransform);
            }

            if (textDecoration != null)
            {
                target.WriteAttributeString("text-decoration", textDecoration);
            }

            if (scoreSpaces != null)
            {
                target.WriteAttributeString("score-spaces", scoreSpaces);
            }

            if (borderStyle != null)
            {
                target.WriteAttributeString("border-style", borderStyle);
            }

            if (borderWidth != null)
            {
                target.WriteAttributeString("border-width", borderWidth);
            }

            if (borderColor != null)
            {
                target.WriteAttributeString("border-color", borderColor);
            }

            if (backgroundColor != null)
            {
                target.WriteAttributeString("background-color", backgroundColor);
            }

            if (color != null)
            {
                target.WriteAttributeString("color", color);
            }

            if (visibility != null)
            {
                target.WriteAttributeString("visibility", visibility);
            }

            if (letterSpacing != null)
            {
                target.WriteAttributeString("letter-spacing", letterSpacing);
            }
        }

        /// <summary>
        /// Returns null when the run had no colour or had an auto colour.
        /// </summary>
        public string GetColor()
        {
            return color;
        }
		#endregion Methods
		#region Private Vars

		/// <summary>
		/// Each field holds an FO attribute value as a string, and null means the attribute is not
		/// written.
		/// </summary>
		private string fontWeight = null;
        private string fontStyle = null;
        private string fontFamily = null;
        private string fontSize = null;
        private string baselineShift = null;
        private string alignmentAdjust = null;
        private string textShadow = null;
        private string textTransform = null;
        private string textDecoration = null;
        private string scoreSpaces = null;
        private string borderStyle = null;
        private string borderWidth = null;
        private string borderColor = null;
        private string backgroundColor = null;
        private string color = null;
        private string visibility;
        private string letterSpacing = null;
        private string language = null;
		#endregion
		#region Constructors
		/// <summary>
		/// Clears the formatting fields so the properties of one run cannot carry over into the
		/// next.
		/// </summary>
		protected void ResetFormatting()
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
        #endregion
    }

    /// <summary>
    /// Writes a single fo:inline into bodyWriter showing the reader's current table index, styled
    /// from the run properties. It neither advances the index nor reads any child content.
    /// </summary>
    internal class RunWriter
    {
        public RunWriter(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, RunProperties runProperties)
            : base()
        {
            // Unlike the endnote and footnote writers, this constructor does not call
            // ResetFormatting. The field initializers already leave every value null.
            WriteRun(reader, writer, bodyWriter, runProperties);
        }
		#region Methods
		protected void WriteRun(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, RunProperties runProperties)
        {
            if (runProperties != null)
            {

                if ((runProperties.GetBold() != null) && (runProperties.GetBold().GetValue() == "on"))
                {
                    fontWeight = "bold";
                }

                if ((runProperties.GetItalic() != null) && (runProperties.GetItalic().GetValue() == "on"))
                {
                    fontStyle = "italic";
                }

                // At most one of the three underline values can match, so this block adds at most
                // one underline term.
                if (runProperties.GetUnderline() != null)
                {
                    if (runProperties.GetUnderline().GetValue() == "single")
                    {
                        textDecoration += "underline";
                    }
                    if (runProperties.GetUnderline().GetValue() == "words")
                    {
                        textDecoration += "underline";
                        scoreSpaces = "false";
                    }
                    if (runProperties.GetUnderline().GetValue() == "double")
                    {
                        textDecoration += "underline-double";
                    }
                }

                if (runProperties.GetColor() != null)
                {
                    if (!runProperties.GetColor().IsAuto())
                        color = runProperties.GetColor().GetValue();
                }

                if ((runProperties.GetFontFamily() != null) && (runProperties.GetFontFamily().GetAscii() != null))
                {
                    fontFamily = runProperties.GetFontFamily().GetAscii();
                }

                if ((runProperties.GetCaps() != null) && (runProperties.GetCaps().GetValue() == "on"))
                {
                    textTransform = "uppercase";
                }

                if ((runProperties.GetStrike() != null) && (runProperties.GetStrike().GetValue() == "on"))
                {
                    // A strike with no underline starts from null, so textDecoration becomes
                    // "line-through" with no leading space.
                    textDecoration += (textDecoration != null ? " " : "") + "line-through";
                }

                if ((runProperties.GetDoubleStrike() != null) && (runProperties.GetDoubleStrike().GetValue() == "on"))
                {
                    textDecoration += (textDecoration != null ? " " : "") + "line-through-double";
                }

                if ((runProperties.GetShadow() != null) && (runProperties.GetShadow().GetValue() == "on"))
                {
                    // Shadow is the first contributor to textShadow, so the += starts from null
                    // and gives "1pt 1pt grey " with no comma.
                    textShadow += "1pt 1pt grey ";
                }

                if ((runProperties.GetEmboss() != null) && (runProperties.GetEmboss().GetValue() == "on"))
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

                if ((runProperties.GetImprint() != null) && (runProperties.GetImprint().GetValue() == "on"))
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

                if ((runProperties.GetVanish() != null) && (runProperties.GetVanish().GetValue() == "on"))
                {
                    visibility = "hidden";
                }

                if ((runProperties.GetSpacing() != null) && (runProperties.GetSpacing().GetValue() != null))
                {
                    letterSpacing = runProperties.GetSpacing().GetValue();
                }

                if (runProperties.GetBorder() != null)
                {
                    if (runProperties.GetBorder().GetValue() != null)
                    {
                        borderStyle = runProperties.GetBorder().GetValue();
                    }
                    if (runProperties.GetBorder().GetColor() != null)
                    {
                        borderColor = runProperties.GetBorder().GetColor();
                    }
                    if (runProperties.GetBorder().GetSize() != null)
                    {
                        borderWidth = runProperties.GetBorder().GetSize();
                    }
                }

                if ((runProperties.GetHighlight() != null) && (runProperties.GetHighlight().GetValue() != null))
                {
                    backgroundColor = runProperties.GetHighlight().GetValue();
                }

                if (runProperties.GetShading() != null)
                {
                    // Both checks must pass: a shading element without a pattern never sets a
                    // background, even when no highlight exists.
                    if (runProperties.GetShading().GetPattern() != null)
                        if (backgroundColor == null)
                            backgroundColor = runProperties.GetShading().GetColor();
                }

                if ((runProperties.GetVerticalAlignment() != null) && (runProperties.GetVerticalAlignment().GetValue() != null))
                {
                    baselineShift = runProperties.GetVerticalAlignment().GetValue();
                }

                if ((runProperties.GetPosition() != null) && (runProperties.GetPosition().GetValue() != null))
                {
                    alignmentAdjust = runProperties.GetPosition().GetValue();
                }

                if ((runProperties.GetFontSize() != null) && (runProperties.GetFontSize().GetValue() != null))
                {
                    fontSize = runProperties.GetFontSize().GetValue();
                }

                if ((runProperties.GetLanguage() != null) && (runProperties.GetLanguage().GetValue() != null))
                {
                    language = runProperties.GetLanguage().GetValue();
                }


            }

            // The inline is opened, attributed, filled and closed in one sequence, so bodyWriter
            // is left at the same nesting depth it had before the call.
            bodyWriter.WriteStartElement("fo:inline");
            WriteFormattingAttributes(bodyWriter);
            // The index is read but not advanced. The number shown is whatever the table index
            // counter holds, as last advanced by code such as EndnoteWriter.
            bodyWriter.WriteString(reader.GetTableIndex().ToString());
            bodyWriter.WriteEndElement();

            // No child nodes are read here, so the reader is only repositioned onto the current
            // element before control returns to the caller.
            reader.MoveToElement();
        }


        protected void WriteFormattingAttributes(FoWriter target)
        {
            if (fontWeight != null)
            {
                target.WriteAttributeString("font-weight", fontWeight);
            }

            if (fontStyle != null)
            {
                target.WriteAttributeString("font-style", fontStyle);
            }

            if (fontFamily != null)
            {
                target.WriteAttributeString("font-family", fontFamily);
            }

            if (fontSize != null)
            {
                if ((baselineShift == "super") || (baselineShift == "sub"))
                {
                    // The size stays a string throughout: a font size of "24" with "sub" is
                    // written as "24*0.7".
                    target.WriteAttributeString("font-size", fontSize + "*0.7");
                }
                else
                {
                    target.WriteAttributeString("font-size", fontSize);
                }
            }
            else if ((baselineShift == "super") || (baselineShift == "sub"))
            {
                target.WriteAttributeString("font-size", "0.7em");
            }


            if (baselineShift != null)
            {
                target.WriteAttributeString("baseline-shift", baselineShift);
            }

            if (alignmentAdjust != null)
            {
                target.WriteAttributeString("alignment-adjust", alignmentAdjust);
            }

            if (textShadow != null)
            {
                target.WriteAttributeString("text-shadow", textShadow);
            }

            if (textTransform != null)
            {
                target.WriteAttributeString("text-transform", textTransform);
            }

            if (textDecoration != null)
            {
                target.WriteAttributeString("text-decoration", textDecoration);
            }

            if (scoreSpaces != null)
            {
                target.WriteAttributeString("score-spaces", scoreSpaces);
            }

            if (borderStyle != null)
            {
                target.WriteAttributeString("border-style", borderStyle);
            }

            if (borderWidth != null)
            {
                target.WriteAttributeString("border-width", borderWidth);
            }

            if (borderColor != null)
            {
                target.WriteAttributeString("border-color", borderColor);
            }

            if (backgroundColor != null)
            {
                target.WriteAttributeString("background-color", backgroundColor);
            }

            if (color != null)
            {
                target.WriteAttributeString("color", color);
            }

            if (visibility != null)
            {
                target.WriteAttributeString("visibility", visibility);
            }

            if (letterSpacing != null)
            {
                target.WriteAttributeString("letter-spacing", letterSpacing);
            }
        }

        /// <summary>
        /// Returns null unless the run set a colour that is not auto.
        /// </summary>
        public string GetColor()
        {
            return color;
        }
		#endregion Methods
		#region Private Vars

		/// <summary>
		/// These fields mirror those of EndnoteWriter, and null means the attribute is skipped.
		/// </summary>
		private string fontWeight = null;
        private string fontStyle = null;
        private string fontFamily = null;
        private string fontSize = null;
        private string baselineShift = null;
        private string alignmentAdjust = null;
        private string textShadow = null;
        private string textTransform = null;
        private string textDecoration = null;
        private string scoreSpaces = null;
        private string borderStyle = null;
        private string borderWidth = null;
        private string borderColor = null;
        private string backgroundColor = null;
        private string color = null;
        private string visibility;
        private string letterSpacing = null;
        private string language = null;
		#endregion
		#region Constructors
		protected void ResetFormatting()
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
        #endregion
    }

    /// <summary>
    /// Parses a w:fldSimple instruction into a DocumentField. It then reads the field's child runs
    /// and hands the same field object to each run.
    /// </summary>
    internal class SimpleFieldReader
    {
        /// <summary>
        /// position and count are passed by ref to every RunReader, so the caller's counters
        /// reflect all the runs consumed inside the field.
        /// </summary>
        public SimpleFieldReader(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, ParagraphProperties paragraphProperties, RunProperties runProperties, ref int position, ref int count)
            : base()
        {
            ResetField();
            ReadSimpleField(reader, writer, bodyWriter, paragraphProperties, runProperties, ref position, ref count);
        }
		#region Methods
		protected void ReadSimpleField(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, ParagraphProperties paragraphProperties, RunProperties runProperties, ref int position, ref int count)
        {
            string instruction = reader.GetAttribute("w:instr");

            DocumentField inlinefield = null;
            // A MERGEFIELD instruction is split into its name and its \b and \f text. Any other
            // instruction has a DOCPROPERTY wrapper stripped and is then passed on whole.
            if (!IsMergeField(instruction))
            {
                instruction = StripDocProperty(instruction);
                inlinefield = new DocumentField(instruction, reader, false);
            }
            else
            {
                ParseMergeField(instruction);
                inlinefield = new DocumentField(fieldName, textBefore, textAfter, reader);
                // IsRecognized is set only on the merge branch; on the other branch its value is
                // left to DocumentField.
                inlinefield.IsRecognized = true;
            }



            // Move to the queried element
            reader.MoveToElement();

            // An empty w:fldSimple has no runs. The field object is still built but is handed to
            // no RunReader.
            if (!reader.IsEmptyElement)
            {

                while (reader.Read())
                {
                    // The closing tag is matched by its qualified name, and this stops the loop
                    // before any later sibling content is read.
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name.Equals("w:fldSimple")))
                    {
                        break; // end of w:fldSimple
                    }

                    // The switch uses LocalName, so an r element under any prefix matches, unlike
                    // the closing-tag test above, which uses the qualified name.
                    switch (reader.LocalName)
                    {
                        case "r":
                            RunReader run = new RunReader(reader, writer, bodyWriter, paragraphProperties, runProperties, ref position, ref count, inlinefield);
                            break;
                    }
                    //switch
                }// loop end
            }

        }

        /// <summary>
        /// Surrounding whitespace is ignored, and the prefix test is case-sensitive, so a lowercase
        /// "mergefield" is not treated as a merge field.
        /// </summary>
        private bool IsMergeField(string instruction)
        {
            instruction = instruction.Trim();

            if (instruction.StartsWith("MERGEFIELD"))
                return true;

            return false;
        }

        /// <summary>
        /// Both keywords are 11 characters long, so 11 are cut from each end. "DOCPROPERTY Title \*
        /// MERGEFORMAT" has length 32; Substring(11, 10) gives " Title \* ", which trims to "Title
        /// \*".
        /// </summary>
        private string StripDocProperty(string instruction)
        {
            instruction = instruction.Trim();

            if (instruction.StartsWith("DOCPROPERTY") && instruction.EndsWith("MERGEFORMAT"))
            {
                // The stripping happens only when both the keyword and the trailing MERGEFORMAT
                // are present; otherwise the trimmed instruction is returned unchanged.
                instruction = instruction.Substring(11, instruction.Length - 11 - 11).Trim();
            }

            return instruction;
        }

        /// <summary>
        /// Takes "MERGEFIELD City \f , \* MERGEFORMAT" (length 35): Substring(10, 14) then Trim
        /// gives "City \f , \*". \f is at index 5, so its value starts at 8 and ends at the space
        /// at 9, giving textAfter ",". fieldName is "City", and textBefore stays null.
        /// </summary>
        private void ParseMergeField(string instruction)
        {
            // MERGEFIELD "identifier" [ switches ] MERGEFORMAT
            instruction = instruction.Trim();

            if (instruction.StartsWith("MERGEFIELD") && instruction.EndsWith("MERGEFORMAT"))
            {
                // "MERGEFIELD" is 10 characters and "MERGEFORMAT" is 11, which gives the start
                // offset of 10 and the removed length of 21.
                instruction = instruction.Substring(10, instruction.Length - 11 - 10).Trim();
            }


            // \b
            int pos = instruction.IndexOf("\\b");
            if (pos != -1)
            {
                // The value starts three characters after the switch, skipping the backslash, the
                // letter and one space, and runs to the next space. It is therefore a single word,
                // and if no space follows it, nothing is stored.
                int end = instruction.IndexOf(" ", pos + 3);
                if (end != -1)
                {
                    textBefore = instruction.Substring(pos + 3, end - pos - 3);
                }
            }

            // \f
            pos = instruction.IndexOf("\\f");
            if (pos != -1)
            {
                // \f is read the same way as \b, into textAfter; when a switch is absent, its
                // field stays null.
                int end = instruction.IndexOf(" ", pos + 3);
                if (end != -1)
                {
                    textAfter = instruction.Substring(pos + 3, end - pos - 3);
                }
            }


            // "identifier"
            int pos1 = instruction.IndexOf(" ");
            // The identifier is everything before the first space, or the whole remaining text
            // when there is no space.
            if (pos1 != -1)
            {
                fieldName = instruction.Substring(0, pos1);
            }
            else
            {
                fieldName = instruction;
            }
        }
		#endregion Methods
		#region Private Vars

		/// <summary>
		/// Filled by ParseMergeField and passed to DocumentField. A switch that is absent or has no
		/// trailing space leaves its field null.
		/// </summary>
		private string textBefore;
        private string textAfter;
        private string fieldName;
		#endregion
		#region Constructors
		/// <summary>
		/// Clears the parsed parts so that a missing switch is reported as null rather than a
		/// leftover value.
		/// </summary>
		protected void ResetField()
        {
            textBefore = null;
            textAfter = null;
            fieldName = null;
        }
        #endregion
    }

    /// <summary>
    /// Reads a w:fonts element and records the ASCII name of its w:defaultFonts entry on the reader
    /// as DefaultFontName.
    /// </summary>
    internal class DefaultFontsReader
    {
        #region Constructors
        /// <summary>
        /// Reads nothing and leaves the reader and its DefaultFontName untouched.
        /// </summary>
        public DefaultFontsReader()
            : base()
        {
        }

        public DefaultFontsReader(WordMlReader reader)
            : base()
        {
            ReadDefaultFonts(reader);
        }
		#endregion
		#region Methods
		protected void ReadDefaultFonts(WordMlReader reader)
        {
            // Move to the queried element
            reader.MoveToElement();


            // An empty w:fonts element has no children, so DefaultFontName keeps whatever value it
            // had before.
            if (!reader.IsEmptyElement)
            {

                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name.Equals("w:fonts")))
                    {
                        break; // end of fonts element
                    }
                    switch (reader.Name)
                    {
                        case "w:defaultFonts":
                            // Each w:defaultFonts met overwrites DefaultFontName, so the last one
                            // wins, and a null ASCII name is stored as it is.
                            FontFamily2 fontFamily = new FontFamily2(reader);
                            reader.DefaultFontName = fontFamily.GetAscii();
                            break;
                    }
                    //switch
                }// loop end
            }
        }
		#endregion Methods
	}

    /// <summary>
    /// Writes an fo:footnote at the reference point: an inline number taken from the list index,
    /// followed by an fo:footnote-body holding the footnote's paragraphs, all inside bodyWriter.
    /// </summary>
    internal class FootnoteWriter
    {
        public FootnoteWriter(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, RunProperties runProperties)
            : base()
        {
            ResetFormatting();
            WriteFootnote(reader, writer, bodyWriter, runProperties);
        }
		#region Methods
		protected void WriteFootnote(WordMlReader reader, FoWriter writer, FoWriter bodyWriter, RunProperties runProperties)
        {
            // Footnotes count with the list index while endnotes use the table index, so the two
            // numberings advance independently. The value after the increment is the one printed.
            reader.IncrementListIndex();

            if (runProperties != null)
            {

                if ((runProperties.GetBold() != null) && (runProperties.GetBold().GetValue() == "on"))
                {
                    fontWeight = "bold";
                }

                if ((runProperties.GetItalic() != null) && (runProperties.GetItalic().GetValue() == "on"))
                {
                    fontStyle = "italic";
                }

                if (runProperties.GetUnderline() != null)
                {
                    if (runProperties.GetUnderline().GetValue() == "single")
                    {
                        textDecoration += "underline";
                    }
                    if (runProperties.GetUnderline().GetValue() == "words")
                    {
                        textDecoration += "underline";
                        scoreSpaces = "false";
                    }
                    if (runProperties.GetUnderline().GetValue() == "double")
                    {
                        textDecoration += "underline-double";
                    }
                }

                if (runProperties.GetColor() != null)
                {
                    if (!runProperties.GetColor().IsAuto())
                        color = runProperties.GetColor().GetValue();
                }

                if ((runProperties.GetFontFamily() != null) && (runProperties.GetFontFamily().GetAscii() != null))
                {
                    fontFamily = runProperties.GetFontFamily().GetAscii();
                }

                if ((runProperties.GetCaps() != null) && (runProperties.GetCaps().GetValue() == "on"))
                {
                    textTransform = "uppercase";
                }

                if ((runProperties.GetStrike() != null) && (runProperties.GetStrike().GetValue() == "on"))
                {
                    textDecoration += (textDecoration != null ? " " : "") + "line-through";
                }

                if ((runProperties.GetDoubleStrike() != null) && (runProperties.GetDoubleStrike().GetValue() == "on"))
                {
                    textDecoration += (textDecoration != null ? " " : "") + "line-through-double";
                }

                if ((runProperties.GetShadow() != null) && (runProperties.GetShadow().GetValue() == "on"))
                {
                    textShadow += "1pt 1pt grey ";
                }

                if ((runProperties.GetEmboss() != null) && (runProperties.GetEmboss().GetValue() == "on"))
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

                if ((runProperties.GetImprint() != null) && (runProperties.GetImprint().GetValue() == "on"))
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

                if ((runProperties.GetVanish() != null) && (runProperties.GetVanish().GetValue() == "on"))
                {
                    visibility = "hidden";
                }

                if ((runProperties.GetSpacing() != null) && (runProperties.GetSpacing().GetValue() != null))
                {
                    letterSpacing = runProperties.GetSpacing().GetValue();
                }

                if (runProperties.GetBorder() != null)
                {
                    if (runProperties.GetBorder().GetValue() != null)
                    {
                        borderStyle = runProperties.GetBorder().GetValue();
                    }
                    if (runProperties.GetBorder().GetColor() != null)
                    {
                        borderColor = runProperties.GetBorder().GetColor();
                    }
                    if (runProperties.GetBorder().GetSize() != null)
                    {
                        borderWidth = runProperties.GetBorder().GetSize();
                    }
                }

                if ((runProperties.GetHighlight() != null) && (runProperties.GetHighlight().GetValue() != null))
                {
                    backgroundColor = runProperties.GetHighlight().GetValue();
                }

                if (runProperties.GetShading() != null)
                {
                    if (runProperties.GetShading().GetPattern() != null)
                        if (backgroundColor == null)
                            backgroundColor = runProperties.GetShading().GetColor();
                }

                if ((runProperties.GetVerticalAlignment() != null) && (runProperties.GetVerticalAlignment().GetValue() != null))
                {
                    baselineShift = runProperties.GetVerticalAlignment().GetValue();
                }

                if ((runProperties.GetPosition() != null) && (runProperties.GetPosition().GetValue() != null))
                {
                    alignmentAdjust = runProperties.GetPosition().GetValue();
                }

                if ((runProperties.GetFontSize() != null) && (runProperties.GetFontSize().GetValue() != null))
                {
                    fontSize = runProperties.GetFontSize().GetValue();
                }

                if ((runProperties.GetLanguage() != null) && (runProperties.GetLanguage().GetValue() != null))
                {
                    language = runProperties.GetLanguage().GetValue();
                }


            }

            // The suppress-numbering flag is set on the reader and is not cleared in this class.
            reader.SetSuppressNumbering(true);
            // fo:footnote stays open while the inline is written and closed, and while
            // fo:footnote-body is opened, so the number and the body become children of the same
            // footnote.
            bodyWriter.WriteStartElement("fo:footnote");
            bodyWriter.WriteStartElement("fo:inline");
            WriteFormattingAttributes(bodyWriter);
            bodyWriter.WriteString(reader.GetListIndex().ToString());
            bodyWriter.WriteEndElement();
            bodyWriter.WriteStartElement("fo:footnote-body");

            // Move to the queried element
            reader.MoveToElement();

            if (!reader.IsEmptyElement)
            {

                // Read walks into descendants, so paragraphs nested in other child elements of the
                // footnote are picked up as well.
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name.Equals("w:footnote")))
                    {
                        break; // end of w:footnote chunk
                    }
                    switch (reader.Name)
                    {
                        case "w:p":
                            // Paragraphs go to bodyWriter and so land inside the open
                            // fo:footnote-body, unlike endnote paragraphs, which are routed to
                            // headXml.
                            ParagraphReader paragraph = new ParagraphReader(reader, writer, bodyWriter);
                            break;
                    }
                    //switch
                }// loop end
            }
            // The first close ends fo:footnote-body and the second ends fo:footnote. Both run even
            // for an empty w:footnote, which yields an empty body.
            bodyWriter.WriteEndElement();
            bodyWriter.WriteEndElement();
        }


        protected void WriteFormattingAttributes(FoWriter target)
        {
            if (fontWeight != null)
            {
                target.WriteAttributeString("font-weight", fontWeight);
            }

            if (fontStyle != null)
            {
                target.WriteAttributeString("font-style", fontStyle);
            }

            if (fontFamily != null)
            {
                target.WriteAttributeString("font-family", fontFamily);
            }

            if (fontSize != null)
            {
                if ((baselineShift == "super") || (baselineShift == "sub"))
                {
                    target.WriteAttributeString("font-size", fontSize + "*0.7");
                }
                else
                {
                    target.WriteAttributeString("font-size", fontSize);
                }
            }
            else if ((baselineShift == "super") || (baselineShift == "sub"))
            {
                target.WriteAttributeString("font-size", "0.7em");
            }


            if (baselineShift != null)
            {
                target.WriteAttributeString("baseline-shift", baselineShift);
            }

            if (alignmentAdjust != null)
            {
                target.WriteAttributeString("alignment-adjust", alignmentAdjust);
            }

            if (textShadow != null)
            {
                target.WriteAttributeString("text-shadow", textShadow);
            }

            if (textTransform != null)
            {
                target.WriteAttributeString("text-transform", textTransform);
            }

            if (textDecoration != null)
            {
                target.WriteAttributeString("text-decoration", textDecoration);
            }

            if (scoreSpaces != null)
            {
                target.WriteAttributeString("score-spaces", scoreSpaces);
            }

            if (borderStyle != null)
            {
                target.WriteAttributeString("border-style", borderStyle);
            }

            if (borderWidth != null)
            {
                target.WriteAttributeString("border-width", borderWidth);
            }

            if (borderColor != null)
            {
                target.WriteAttributeString("border-color", borderColor);
            }

            if (backgroundColor != null)
            {
                target.WriteAttributeString("background-color", backgroundColor);
            }

            if (color != null)
            {
                target.WriteAttributeString("color", color);
            }

            if (visibility != null)
            {
                target.WriteAttributeString("visibility", visibility);
            }

            if (letterSpacing != null)
            {
                target.WriteAttributeString("letter-spacing", letterSpacing);
            }
        }

        public string GetColor()
        {
            return color;
        }
		#endregion Methods

		#region Private Vars

		private string fontWeight = null;
        private string fontStyle = null;
        private string fontFamily = null;
        private string fontSize = null;
        private string baselineShift = null;
        private string alignmentAdjust = null;
        private string textShadow = null;
        private string textTransform = null;
        private string textDecoration = null;
        private string scoreSpaces = null;
        private string borderStyle = null;
        private string borderWidth = null;
        private string borderColor = null;
        private string backgroundColor = null;
        private string color = null;
        private string visibility;
        private string letterSpacing = null;
        private string language = null;
		#endregion

		#region Constructors
		protected void ResetFormatting()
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
        #endregion
    }


    /// <summary>
    /// Reads the paragraphs inside w:footnotePr through ParagraphReader into writers that exist
    /// only for the duration of the call.
    /// </summary>
    internal class FootnotePropertiesReader
	{
		#region Constructors
		public FootnotePropertiesReader(WordMlReader reader)
			: base()
		{
			ReadFootnoteProperties(reader);
		}
		#endregion
		#region Methods
		protected void ReadFootnoteProperties(WordMlReader reader)
		{
			// Queried element has no attributes of its own
			// however the child elements have to be handled individually
			System.IO.StringWriter footnote_writer = new System.IO.StringWriter();
			// These writers are local, so paragraphs under w:footnotePr are consumed from the
			// reader but their FO output does not reach the caller's writers.
			FoWriter footnote_xmlWriter = new FoWriter(footnote_writer);
			System.IO.StringWriter footnote_body_writer = new System.IO.StringWriter();
			FoWriter footnote_body_xmlWriter = new FoWriter(footnote_body_writer);

			// Move to the first child node before looping through the sibling. 
			reader.MoveToElement();

			// An empty w:footnotePr has no children, and nothing is read past it.
			if (!reader.IsEmptyElement) 
			{

                                    
				// loop through till the end of w:footnotePr
				while(reader.Read() ) 
				{
					// The loop stops on the w:footnotePr closing tag, leaving the reader there for
					// the caller.
					if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Name.Equals("w:footnotePr")))
					{
						break; // end of footnote properties
					}
					// Matching on LocalName means a paragraph element under any prefix is handled.
					switch (reader.LocalName)
					{
						case "p":
							ParagraphReader footnotes = new ParagraphReader(reader, footnote_xmlWriter, footnote_body_xmlWriter);
							break;
					}
					//switch
				}// loop end
			}	
		}
		#endregion Methods
	}


}

/*
 * Turns a VML text box into nested XSL-FO block containers, and all the work happens in the
 * constructor that takes a reader. WriteShape first scans the shape's CSS declarations into local
 * values and reads the writing direction from the style attribute of the reader's current element.
 * It then writes the container elements with position, size, z-index, margin and alignment
 * attributes. These settings interact: page or margin anchoring forces fixed positioning, keyword
 * alignment drops margins, and a fixed position in the style clears both. Finally it reads on to
 * the v:textbox end element, passes w:txbxContent to TextBoxContentReader, and closes every
 * element it opened.
 */
using System;

using System.Xml;


using Dalronia.Xml;
using Dalronia.SVG;


namespace Dalronia.WordML
{
    internal class VmlShapeBlockWriter
    {
        /// <summary>
        /// Creates a writer that emits nothing; only the other constructor produces output.
        /// </summary>
        public VmlShapeBlockWriter(
            )
        {
            Initialize();
        }
        public VmlShapeBlockWriter(
            WordMlReader reader,
            FoWriter auxiliaryWriter,
            FoWriter writer,
            CssDeclarationList styles,
            ParagraphProperties paragraphProperties,
            string borderColor
            )
        {
            Initialize();
            WriteShape(reader, auxiliaryWriter, writer, styles, paragraphProperties, borderColor);
        }
        
        protected void WriteShape(
            WordMlReader reader,
            FoWriter auxiliaryWriter,
            FoWriter writer,
            CssDeclarationList styles,
            ParagraphProperties paragraphProperties,
            string borderColor
            )

        {
            // Null means the style did not set the value; most of the attributes below are written
            // only when their value is non-null.
            string width = null;
            string height = null;

            string position = null;
            string zIndex = null;
            string marginLeft = null;
            string marginRight = null;
            string marginBottom = null;
            string marginTop = null;
            string verticalRelative = null;
            string horizontalRelative = null;
            string horizontal = null;
            string vertical = null;

            string textAlign = null;

            if (styles != null)
            {
                for (int i = 0; i < styles.GetCount(); i++)
                {
                    // Each declaration is split at its first colon into a trimmed property and
                    // value, so "margin-left: 9pt" gives margin-left and 9pt. Items without a
                    // colon are ignored, and a later duplicate overwrites an earlier one.
                    string declaration = styles.GetItem(i).Value;
                    int colon = declaration.IndexOf(":");
                    if (colon != -1)
                    {
                        string property = declaration.Substring(0, colon);
                        string value = declaration.Substring(colon + 1, declaration.Length - colon - 1);
                        value = value.Trim();
                        property = property.Trim();


                        if (property == "width")
                        {
                            width = value;

                            // A value with a decimal point, unless in inches, is cut at the point
                            // and given "pt", so "72.5pt" becomes "72pt"; a bare number such as "100"
                            // becomes "100px", while values already in "pt" or "in" stay as they
                            // are.
                            if (width.IndexOf(".") != -1 && width.IndexOf("in") == -1)
                            {
                                width = width.Substring(0, width.IndexOf(".")) + "pt";
                            }
                            else if (width.IndexOf("pt") == -1 && width.IndexOf("in") == -1)
                            {
                                width += "px";
                            }
                        }


                        if (property == "height")
                        {
                            height = value;


                            // Any decimal point cuts the value there and appends pt, so "36.75pt"
                            // gives "36pt"; a bare "50" gives "50px".
                            if (height.IndexOf(".") != -1)
                            {
                                height = height.Substring(0, height.IndexOf(".")) + "pt";
                            }
                            else if (height.IndexOf("pt") == -1 && height.IndexOf("in") == -1)
                            {
                                height += "px";
                            }
                            
                        }

                        if (property == "position")
                        {
                            position = value;
                        }

                        if (property == "z-index")
                        {
                            zIndex = value;
                        }

                        if (property == "margin-left")
                        {
                            marginLeft = value;
                            // A zero margin counts as unset, so no margin attribute is written for
                            // it.
                            if (marginLeft == "0")
                                marginLeft = null;
                        }

                        if (property == "margin-right")
                        {

                            marginRight = value;
                            if (marginRight == "0")
                                marginRight = null;
                        }

                        if (property == "margin-bottom")
                        {

                            marginBottom = value;
                            if (marginBottom == "0")
                                marginBottom = null;

                        }

                        if (property == "margin-top")
                        {

                            marginTop = value;
                            if (marginTop == "0")
                                marginTop = null;
                        }


                        if (property == "mso-position-vertical-relative")
                        {

                            verticalRelative = value;

                        }

                        if (property == "mso-position-horizontal-relative")
                        {

                            horizontalRelative = value;
                        }

                        if (property == "mso-position-horizontal")
                        {

                            horizontal = value;
                        }

                        if (property == "mso-position-vertical")
                        {

                            vertical = value;
                        }


                        if (property == "text-align")
                        {

                            textAlign = value;
                        }

                    }
                }
            }

            // Once the reader has seen paragraphs, an absolutely positioned shape drops its
            // relative anchors, so the page and margin checks below cannot switch it to fixed.
            if (reader.paragraphCount > 0 && position == "absolute")
            {
                horizontalRelative = null;
                verticalRelative = null;

            }



            bool centered = false;
            // Vertical centering wraps the shape in a centered block, a block, an inline container
            // and another block; the centered flag tells the end of the method to close these
            // four.
            if (vertical == "center")
            {
                centered = true;

                writer.WriteStartElement("fo:block");
                writer.WriteAttributeString("text-align", "center");
                writer.WriteAttributeString("text-align-last", "center");

                writer.WriteStartElement("fo:block");

                writer.WriteStartElement("fo:inline-container");


                writer.WriteStartElement("fo:block");
            }


            // These are two nested block containers; the attributes written from here until the
            // fo:block below land on the inner one.
            writer.WriteStartElement("fo:block-container");

            writer.WriteStartElement("fo:block-container");



            // Any border color other than none gives a 1pt solid border; for example, red gives
            // "1pt solid red".
            if (borderColor != "none")
            {
                writer.WriteAttributeString("border", "1pt solid " + borderColor);
            }
            bool indentOnContainer = true;
            string layoutFlow = null;
            string layoutFlowAlt = null;

            CssDeclarationList textBoxStyles = null;
            string style = null;
            // The writing direction comes from the style attribute of the reader's current
            // element, which is separate from the styles passed in.
            style = reader.GetAttribute("style");
            if (style != null && style.Length > 0)
            {
                textBoxStyles = new CssDeclarationList((XmlLoader)null, style);
            }



            if (textBoxStyles != null)
            {
                for (int i = 0; i < textBoxStyles.GetCount(); i++)
                {

                    string declaration = textBoxStyles.GetItem(i).Value;

                    int colon = declaration.IndexOf(":");
                    if (colon != -1)
                    {
                        string property = declaration.Substring(0, colon);
                        string value = declaration.Substring(colon + 1, declaration.Length - colon - 1);
                        value = value.Trim();
                        property = property.Trim();


                        if (property == "layout-flow")
                        {
                            layoutFlow = value;
                        }

                        if (property == "mso-layout-flow-alt")
                        {
                            layoutFlowAlt = value;
                        }

                    }
                }
            }


            // Vertical flow with alt bottom-to-top, or with no alt, rotates text to run bottom to
            // top; any other alt gives top-to-bottom, right-to-left. Physical alignment keywords
            // are then renamed to writing-mode-relative ones, so left becomes start.
            if (layoutFlow == "vertical")
            {
                if (layoutFlowAlt == "bottom-to-top" || layoutFlowAlt == null)
                {
                    writer.WriteAttributeString("writing-mode", "bt-lr");
                    writer.WriteAttributeString("glyph-orientation-vertical", "-90deg");
                }
                else
                {
                    writer.WriteAttributeString("writing-mode", "tb-rl");
                }

                if (textAlign == "left")
                    textAlign = "start";
                if (textAlign == "right")
                    textAlign = "end";
                if (textAlign == "top")
                    textAlign = "before";
                if (textAlign == "bottom")
                    textAlign = "after";

            }


            // Both attributes get the same value, including any renaming done for vertical flow.
            writer.WriteAttributeString("text-align", textAlign);
            writer.WriteAttributeString("text-align-last", textAlign);

            // Run shading sets the background color, and a black background also sets the text
            // color to white.
            if (paragraphProperties.GetRunProperties() != null)
            {
                Shading shading = paragraphProperties.GetRunProperties().GetShading();
                if (shading != null && shading.GetColor() != null)
                {
                    writer.WriteAttributeString("background-color", shading.GetColor());
                    if (shading.GetColor() == "black")
                    {
                        writer.WriteAttributeString("color", "white");
                    }
                }
            }


            // A fixed position in the style is written as auto and clears all anchors, alignment
            // keywords and margins. With the anchors null, the page and margin checks below leave
            // it auto.
            if (position == "fixed")
            {
                position = "auto";

                verticalRelative = null;
                horizontalRelative = null;

                horizontal = null;
                vertical = null;

                marginTop = null;
                marginBottom = null;

                marginLeft = null;
                marginRight = null;

            }


            writer.isRootWritten = true;

            // Anchoring either axis to page or margin forces fixed positioning, and anchors the
            // other axis to margin when it is unset or text. For example, vertical relative page
            // with no horizontal anchor gives a fixed position with horizontal margin anchoring.
            if (verticalRelative == "page" || verticalRelative == "margin")
            {
                position = "fixed";
                if (horizontalRelative == null || horizontalRelative == "text")
                    horizontalRelative = "margin";
            }

            if (horizontalRelative == "page" || horizontalRelative == "margin")
            {
                position = "fixed";
                if (verticalRelative == null || verticalRelative == "text")
                    verticalRelative = "margin";

            }

            // Horizontal right, center or left drops the left and right margins.
            if (horizontal == "right" || horizontal == "center" || horizontal == "left")
            {
                marginLeft = null;
                marginRight = null;
            }

            // Top and bottom margins are cleared only for vertical right, center or left, so
            // vertical top and bottom keep them.
            if (vertical == "right" || vertical == "center" || vertical == "left")
            {
                marginTop = null;
                marginBottom = null;
            }

            // Centering writes the offset as a text expression; for example, width 72pt gives left
            // "50%-72pt*0.5", and with no width the value is plain 50%.
            if (horizontal == "center")
            {
                if (width == null)
                {
                    writer.WriteAttributeString("left", "50%");
                }
                else
                {
                    writer.WriteAttributeString("left", "50%-" + width + "*0.5");
                }

            }

            if (horizontal == "left")
            {
                writer.WriteAttributeString("left", "0%");
            }

            if (horizontal == "right")
            {
                writer.WriteAttributeString("right", "0%");
            }

            // Height follows the same pattern, with spaces around the minus: height 100px gives
            // top "50% - 100px*0.5".
            if (vertical == "center")
            {
                if (height == null)
                {
                    writer.WriteAttributeString("top", "50%");
                }
                else
                {
                    writer.WriteAttributeString("top", "50% - " + height + "*0.5");
                }
            }

            // The top and bottom keywords are tested on the vertical value.
            if (vertical == "top")
            {
                writer.WriteAttributeString("top", "0%");
            }

            if (vertical == "bottom")
            {

                writer.WriteAttributeString("bottom", "0%");
            }


            // The final position value is written here, such as fixed after anchoring, auto from a
            // fixed style, or the style's own value.
            if (position != null)
                writer.WriteAttributeString("absolute-position", position);

            if (width != null)
                writer.WriteAttributeString("width", width);

            if (height != null)
                writer.WriteAttributeString("height", height);

            if (zIndex != null)
            {
                // Inside a table or list the z-index is lowered by 100, so 5 becomes -95. The
                // value must then parse as an integer, or Convert.ToInt32 throws FormatException.
                if (reader.isInTable || reader.isInList)
                {
                    zIndex = (Convert.ToInt32(zIndex) - 100).ToString();
                }                 
                writer.WriteAttributeString("z-index", zIndex.ToString());
            }


            // With margin anchoring, the top margin becomes an expression plus an entity reference
            // numbered by reader.tableTotal. For example, marginTop 10pt with tableTotal 2 gives
            // "10pt+&margin-top-page_2;", and with no margin set only the entity is written.
            // Otherwise the plain margin is written when present.
            if (position == "fixed")
            {
                if (verticalRelative == "margin")
                {
                    if (marginTop != null)
                    {
                        writer.WriteStartAttribute("margin-top", null);
                        writer.WriteString(marginTop);
                        writer.WriteString("+");
                        writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                    else
                    {
                        writer.WriteStartAttribute("margin-top", null);
                        writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                }
                else
                    if (marginTop != null)
                    {
                        writer.WriteAttributeString("margin-top", marginTop);
                    }
            }
            else
            {
                if (verticalRelative == "margin")
                {
                    if (marginTop != null)
                    {
                        writer.WriteStartAttribute("margin-top", null);
                        writer.WriteString(marginTop);
                        writer.WriteString("+");
                        writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                    else
                    {
                        writer.WriteStartAttribute("margin-top", null);
                        writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                }
                else
                    if (marginTop != null)
                    {
                        writer.WriteAttributeString("margin-top", marginTop);
                    }
            }


            // The left margin follows the same pattern with margin-left-page entities. Writing any
            // left margin moves the start-indent reset from the container to the inner block.
            if (position == "fixed")
            {
                if (horizontalRelative == "margin")
                {
                    if (marginLeft != null)
                    {
                        writer.WriteStartAttribute("margin-left", null);
                        writer.WriteString(marginLeft);
                        writer.WriteString("+");
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                    else
                    {
                        writer.WriteStartAttribute("margin-left", null);
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                    indentOnContainer = false;
                }
                else
                    if (marginLeft != null)
                    {
                        writer.WriteAttributeString("margin-left", marginLeft);
                        indentOnContainer = false;
                    }
            }
            else
            {
                if (horizontalRelative == "margin")
                {
                    if (marginLeft != null)
                    {
                        writer.WriteStartAttribute("margin-left", null);
                        writer.WriteString(marginLeft);
                        writer.WriteString("+");
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                    else
                    {
                        writer.WriteStartAttribute("margin-left", null);
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteEndAttribute();
                    }
                    indentOnContainer = false;
                }
                else
                    if (marginLeft != null)
                    {
                        writer.WriteAttributeString("margin-left", marginLeft);
                        indentOnContainer = false;
                    }
            }


            // With fixed positioning the right margin becomes a right offset; otherwise it is
            // written as margin-right.
            if (position == "fixed")
            {
                if (marginRight != null)
                    writer.WriteAttributeString("right", marginRight);
            }
            else
            {
                if (marginRight != null)
                    writer.WriteAttributeString("margin-right", marginRight);
            }

            // start-indent 0pt goes on the inner container when no left margin was written, and on
            // the new block otherwise.
            if (indentOnContainer == true)
                writer.WriteAttributeString("start-indent", "0pt");

            writer.WriteStartElement("fo:block");

            if (indentOnContainer == false)
                writer.WriteAttributeString("start-indent", "0pt");


            // Horizontal text gets default inner spacing: a 6pt left margin, then a 4pt margin
            // shorthand.
            if (layoutFlow == null)
            {
                writer.WriteAttributeString("margin-left", "6pt");
                writer.WriteAttributeString("margin", "4pt");
            }

            writer.WriteAttributeString("text-indent", "0pt");

            // The reader returns to the element after GetAttribute so that IsEmptyElement reports
            // on it; an empty element has no content to read.
            reader.MoveToElement();

            if (!reader.IsEmptyElement)
            {
                // The loop stops at the v:textbox end element or at the end of input. Only
                // w:txbxContent is handled, by a TextBoxContentReader that receives both writers,
                // and other nodes are passed over.
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name.Equals("v:textbox")))
                {
                    switch (reader.Name)
                    {

                        case "w:txbxContent":
                            new TextBoxContentReader(reader, auxiliaryWriter, writer);
                            break;
                    }
                }
            }

            // This closes the inner block, and each end-element call closes the innermost open
            // element. For a centered shape, the next four ends close the two containers and two
            // of the wrappers, and the final two close the remaining wrappers. Without centering,
            // the final two close the containers.
            writer.WriteEndElement();

            if (centered)
            {
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }



            writer.WriteEndElement();
            writer.WriteEndElement();

        }



        protected void Initialize(

        )
        {
        }
    }
}

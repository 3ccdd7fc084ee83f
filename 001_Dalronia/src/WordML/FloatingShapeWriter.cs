/*
 * Converts one VML floating shape element from a WordML reader into XSL-FO. When the element has a
 * style attribute, its CSS declarations are parsed into size, rotation, position, z-index, margins
 * and anchoring values. A chain of rules then adjusts these values, and they are written as
 * attributes on two nested containers. The element's markup is then rewritten as text: w:binData
 * images move into reader.colorIndex and are put into src attributes, and each v:textbox body is
 * converted by a nested WordMlConverter. The result is written raw inside an
 * fo:instream-foreign-object. State shared across calls lives on the reader, such as colorIndex,
 * paragraphCount, tableTotal and the table and list flags.
 */
using System;
using Dalronia.Drawing;
using Dalronia.SVG;
using Dalronia.Xml;
using Dalronia.Core;
using System.IO;
using System.Text;

namespace Dalronia.WordML
{
	using Rectangle2 = Dalronia.Core.Rectangle2;
	using Quadrilateral = Dalronia.Core.Quadrilateral;
    /// <summary>
    /// Has no fields and keeps no state of its own. All work happens in WriteFloatingShape, which
    /// the four-argument constructor runs at once, so creating the object writes the shape.
    /// </summary>
    internal class FloatingShapeWriter
    {
        public FloatingShapeWriter()
        {
            Initialize();
        }

        /// <summary>
        /// The reader must be positioned on the shape element with its attributes readable; when
        /// the constructor returns, the shape has been written to writer.
        /// </summary>
        public FloatingShapeWriter(WordMlReader reader, FoWriter parentWriter, FoWriter writer, ParagraphProperties paragraphProperties)
        {
            Initialize();

            WriteFloatingShape(reader, parentWriter, writer, paragraphProperties);
        }

        /// <summary>
        /// Writes in a fixed order: container start tags, then their attributes, then the fo:block
        /// child, so every attribute write must stay before the first child element is started. If
        /// the element has no attributes or no style, no containers are opened and only the
        /// fo:block holding the raw markup is written.
        /// </summary>
        protected void WriteFloatingShape(WordMlReader reader, FoWriter parentWriter, FoWriter writer, ParagraphProperties paragraphProperties)
    {
        bool hasStyle = false;
        // Stays true until some margin-left attribute is written; at the end it decides whether
        // zero start-indent and text-indent are written.
        bool flag = true;
        string style = null;
        string allowInCell = null;
        string width = null;
        string height = null;
        string rotation = null;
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
        string textIndent = null;
        string startIndent = null;
        if (reader.HasAttributes)
        {
            allowInCell = reader.GetAttribute("o:allowincell");
            style = reader.GetAttribute("style");
            CssDeclarationList svg_obj = null;
            // hasStyle records that two containers were opened here, so both are closed after the
            // fo:block.
            if (style != null)
            {
                svg_obj = new CssDeclarationList((XmlLoader)null, style);
                hasStyle = true;
                // Outer of two nested containers; the inner one is started after parsing, and all
                // attributes written below attach to that inner element.
                writer.WriteStartElement("fo:block-container");
                rotation = null;
                width = null;
                height = null;
                position = null;
                zIndex = null;
                marginLeft = null;
                marginRight = null;
                marginBottom = null;
                marginTop = null;
                verticalRelative = null;
                horizontalRelative = null;
                horizontal = null;
                vertical = null;
                textIndent = null;
                startIndent = null;
                // Each declaration's Value is split at its first colon into a trimmed name and
                // value; items with no colon are ignored, and a repeated name keeps its last
                // value.
                for (int i = 0; i < svg_obj.GetCount(); ++i)
                {
                    string val = svg_obj.GetItem(i).Value;

                    int p = val.IndexOf(":");
                    if (p != -1)
                    {
                        string name =  val.Substring(0, p);
                        string value = val.Substring(p + 1, val.Length - p - 1);
                        value = value.Trim();
                        name = name.Trim();
                        if (name == "width")
                        { 
                            width = value;
                            // A size with a decimal point is cut to its integer part and given
                            // "pt"; one without "pt" or "in" gets "px". For example "100.25pt"
                            // becomes "100pt", "100" becomes "100px", and "2in" is kept for the
                            // rotation step to convert.
                            if (width.IndexOf(".") != -1)
                            {
                                width = width.Substring(0, width.IndexOf(".")) + "pt";
                            }
                            else if (width.IndexOf("pt") == -1 && width.IndexOf("in") == -1)
                            {
                                width = width + "px";
                            }
                        }

                        if (name == "height") 
                        {
                            height = value; 
                            if (height.IndexOf(".") != -1)
                            {
                                height = height.Substring(0, height.IndexOf(".")) + "pt";
                            }
                            else if (height.IndexOf("pt") == -1 && height.IndexOf("in") == -1)
                            {
                                height = height + "px";
                            }
                        }

                        if (name == "rotation")
                        {
                            rotation = value;
                        }

                        if (name == "position")
                        {
                            position = value;
                        }

                        if (name == "z-index")
                        {
                            zIndex = value;
                        }

                        if (name == "margin-left")
                        {
                            marginLeft = value;
                            // A margin of exactly "0" is treated as absent so no attribute is
                            // written for it, while "0pt" is kept.
                            if (marginLeft == "0")
                            {
                                marginLeft = null;
                            }
                        }

                        if (name == "margin-right")
                        {
                            marginRight = value;
                            if (marginRight == "0")
                            {
                                marginRight = null;
                            }
                        }

                        if (name == "margin-bottom")
                        {
                            marginBottom = value;
                            if (marginBottom == "0")
                            {
                                marginBottom = null;
                            }
                        }

                        if (name == "margin-top")
                        {
                            marginTop = value;
                            if (marginTop == "0")
                            {
                                marginTop = null;
                            }
                        }

                        if (name == "mso-position-vertical-relative")
                        {
                            verticalRelative = value;
                        }

                        if (name == "mso-position-horizontal-relative")
                        {
                            horizontalRelative = value;
                        }

                        if (name == "mso-position-horizontal")
                        {
                            horizontal = value;
                        }

                        if (name == "mso-position-vertical")
                        {
                            vertical = value;
                        }
                    }
                }

                // A shape with no CSS position gets an inline container, a positioned one a block
                // container.
                if (position == null)
                {
                    writer.WriteStartElement("fo:inline-container");
                }
                else
                {
                    writer.WriteStartElement("fo:block-container");
                }


                Indentation indentation = paragraphProperties.GetIndentation();
                // Paragraph indentation is used only when neither axis is anchored to the page or
                // margin. Values become expressions scaled by 0.05pt, e.g. left 720 gives
                // "-720pt*0.05", i.e. -36pt. startIndent is cleared again before any attribute is
                // written, so only textIndent from this step reaches the output.
                if (indentation != null && verticalRelative != "page" && verticalRelative != "margin" && horizontalRelative != "page" && horizontalRelative != "margin")
                {
                    if (indentation.GetLeft() != null)
                    {
                        startIndent = "-" + indentation.GetLeft() + "pt*0.05";
                    }

                    if (indentation.GetHanging() != null)
                    {
                        textIndent = indentation.GetHanging() + "pt*0.05";
                    }
                }

                // Rotation replaces width and height with the bounding box of the rotated shape. A
                // value ending in "fd" is divided by 65536 to get degrees, so "5898240fd" is 90
                // degrees. A plain value is read as degrees, and both are converted to radians. A
                // value that fails to parse leaves the angle at 0 and the bounds equal to the
                // unrotated size.
                if (rotation != null)
                {
                    double angle = 0;
                    try
                    {
                        if (rotation.EndsWith("fd"))
                        {
                            rotation = rotation.Replace("fd", "");
                            long n = Convert.ToInt64(rotation);
                            angle = n / 65536.0 * Math.PI / 180;
                        }
                        else
                        {
                            angle = Convert.ToDouble(rotation)*Math.PI/180;
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // From here width and height are used as strings, so this block relies on the
                    // style having given both.
                    bool isPxW = false;
                    bool isPxH = false;

                    // Inches become points at 72 per inch, so "2in" becomes "144pt". The pt or px
                    // unit is remembered, so the rotated size is written back in the same unit.
                    if (width.EndsWith("in"))
                    {
                        width = Convert.ToString(Convert.ToDouble(width.Replace("in", "")) * 72) + "pt";
                    }

                    if (height.EndsWith("in"))
                    {
                        height = Convert.ToString(Convert.ToDouble(height.Replace("in", "")) * 72) + "pt";
                    }

                    if (width.IndexOf("pt") == -1)
                    {
                        isPxW = true;
                    }

                    if (height.IndexOf("pt") == -1)
                    {
                        isPxH = true;
                    }

                    width = width.Replace("pt", "").Replace("px", "");
                    height = height.Replace("pt", "").Replace("px", "");
                    double w = Convert.ToDouble(width);
                    double h = Convert.ToDouble(height);

                    // The rectangle 0,0,w,h is rotated about the origin and its axis-aligned
                    // bounds taken; for w 100 and h 50 at 90 degrees the bounds are about 50 by
                    // 100.
                    AffineMatrix matr = AffineMatrix.CreateRotation(angle, 0, 0);
                    Rectangle2 rt1 = matr.Transform(new Quadrilateral(new Rectangle2(0, 0, w, h))).GetBounds();
                    width = Convert.ToString(rt1.Width);
                    height = Convert.ToString(rt1.Height);

                    // Convert.ToString follows the current culture, which may use a comma as the
                    // decimal separator; swapping it for a dot keeps the value a valid length.
                    if (isPxW)
                    {
                        width = width.Replace(",", ".") + "px";
                    }
                    else
                    {
                        width = width.Replace(",", ".") + "pt";
                    }

                    if (isPxH)
                    {
                        height = height.Replace(",", ".") + "px";
                    }
                    else
                    {
                        height = height.Replace(",", ".") + "pt";
                    }
                }

                // A "fixed" CSS position becomes "auto" and all anchoring and margins are dropped.
                // With both relatives now null, the page and margin rules below cannot make it
                // fixed again, though it can still become "absolute".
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


                // Unless o:allowincell is "f", a positive reader.paragraphCount discards the
                // horizontal and vertical alignment keywords.
                if (allowInCell != "f" && reader.paragraphCount > 0)
                {
                    horizontal = null;
                    vertical = null;
                }


                startIndent = null;
                writer.isRootWritten = true;

                // An alignment keyword on an axis replaces that axis's margins, since the position
                // then comes from the left, right, top or bottom attribute.
                if (horizontal == "right" || horizontal == "center" || horizontal == "left")
                {
                    marginLeft = null;
                    marginRight = null;
                }

                if (vertical == "top" || vertical == "center" || vertical == "bottom")
                {
                    marginTop = null;
                    marginBottom = null;
                }

                // Anchoring either axis to the page or margin makes the shape "fixed", and the
                // other axis becomes "margin" when it is missing or "text".
                if (verticalRelative == "page" || verticalRelative == "margin")
                {
                    position = "fixed";
                    if (horizontalRelative == null || horizontalRelative == "text")
                    {
                        horizontalRelative = "margin";
                    }
                }

                if (horizontalRelative == "page" || horizontalRelative == "margin")
                {
                    position = "fixed";
                    if (verticalRelative == null || verticalRelative == "text")
                    {
                        verticalRelative = "margin";
                    }
                }

                // Under the same paragraphCount and allowincell test as above, any position set so
                // far becomes "absolute"; a shape without a CSS position stays without one.
                if (reader.paragraphCount > 0 && position != null && allowInCell != "f")
                {
                    position = "absolute";
                }

                // Centering builds an expression around entity references numbered by
                // reader.tableTotal. With width "100pt" and tableTotal 3 the attribute reads
                // 50%-100pt*0.5+(&margin-left-page_3;-&margin-right-page_3;)*0.5, i.e. half the
                // difference of the two margin entities is added to the centred offset.
                if (horizontal == "center")
                {
                    if (width == null)
                    {
                        writer.WriteAttributeString("left", "50%");
                    }
                    else
                    {
                        writer.WriteStartAttribute("left", null);
                        writer.WriteString("50%-" + width + "*0.5");
                        writer.WriteString("+");
                        writer.WriteString("(");
                        writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
                        writer.WriteString("-");
                        writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
                        writer.WriteString(")*0.5");
                        writer.WriteEndAttribute();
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

                // Same scheme as horizontal centering, using the height and the top and bottom
                // page margin entities.
                if (vertical == "center")
                {
                    if (height == null)
                    {
                        writer.WriteAttributeString("top", "50%");
                    }
                    else
                    {
                        writer.WriteStartAttribute("top", null);
                        writer.WriteString("50%-" + height + "*0.5");
                        writer.WriteString("+");
                        writer.WriteString("(");
                        writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
                        writer.WriteString("-");
                        writer.WriteEntityRef("margin-bottom-page_" + reader.tableTotal);
                        writer.WriteString(")*0.5");
                        writer.WriteEndAttribute();
                    }
                }

                if (vertical == "top")
                {
                    writer.WriteAttributeString("top", "0%");
                }

                if (vertical == "bottom")
                {
                    writer.WriteAttributeString("bottom", "0%");
                }

                if (position != null)
                {
                    writer.WriteAttributeString("absolute-position", position);
                }

                if (width != null)
                {
                    writer.WriteAttributeString("width", width);
                }

                if (height != null)
                {
                    writer.WriteAttributeString("height", height);
                }

                // Inside a table or list the z-index is lowered by 100, e.g. "251" becomes "151".
                // In that case the value must be a plain integer, or Convert.ToInt32 throws.
                if (zIndex != null)
                {
                    if (reader.isInTable || reader.isInList)
                    {
                        int v = Convert.ToInt32(zIndex) - 100;
                        zIndex = v.ToString();
                    }
                    writer.WriteAttributeString("z-index", zIndex);
                }

                if (startIndent != null)
                {
                    writer.WriteAttributeString("start-indent", startIndent);
                }

                if (textIndent != null)
                {
                    writer.WriteAttributeString("text-indent", textIndent);
                }

                // Top margin: when vertical anchoring is "margin", the page top margin entity is
                // added to the shape's margin, or written alone when the shape has none; otherwise
                // the shape's own margin is written if present.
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
                    {
                        if (marginTop != null)
                        {
                            writer.WriteAttributeString("margin-top", marginTop);
                        }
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
                    {
                        if (marginTop != null)
                        {
                            writer.WriteAttributeString("margin-top", marginTop);
                        }
                    }
                }

                // The left margin follows the same rule as the top, except that a fixed shape
                // centred horizontally gets no margin-left at all. Writing any margin-left clears
                // flag.
                if (position == "fixed")
                {
                    if (horizontal != "center")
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
                            flag = false;
                        }
                        else
                        {
                            if (marginLeft != null)
                            {
                                writer.WriteAttributeString("margin-left", marginLeft);
                                flag = false;
                            }
                        }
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
                        flag = false;
                    }
                    else
                    {
                        if (marginLeft != null)
                        {
                            writer.WriteAttributeString("margin-left", marginLeft);
                            flag = false;
                        }
                    }
                }

                // For a fixed shape the right margin is written as the "right" offset instead of
                // margin-right.
                if (position == "fixed")
                {
                    if (marginRight != null)
                    {
                        writer.WriteAttributeString("right", marginRight);
                    }
                }
                else
                {
                    if (marginRight != null)
                    {
                        writer.WriteAttributeString("margin-right", marginRight);
                    }
                }

                // When no margin-left was written, start-indent is set to 0pt, and text-indent too
                // unless a hanging indent was computed above.
                if (flag)
                {
                    writer.WriteAttributeString("start-indent", "0pt");
                    if (textIndent == null)
                    {
                        writer.WriteAttributeString("text-indent", "0pt");
                    }
                }
            }

        }

        // The shape's complete markup is taken as a string and rewritten by the three passes below
        // before it is written raw.
        string xml = reader.ReadOuterXml();

        ////////// CHART ////
        int pos1 = 0;
        // Each w:binData element is cut out of the markup, and its base64 text is stored in
        // reader.colorIndex under its w:name value; the first entry for a name wins. 12 is the
        // length of "</w:binData>".
        while (pos1 != -1 && xml.Length > 1)
        {
            pos1 = xml.IndexOf("<w:binData", pos1 + 1);
            if (pos1 != -1)
            {
                // 8 is the length of w:name=" so the substring starts right after the opening
                // quote.
                int begNamePos = xml.IndexOf("w:name=\"", pos1 + 1);
                int endNamePos = xml.IndexOf("\"", begNamePos + 8);


                string pictName = xml.Substring(begNamePos + 8, endNamePos - begNamePos - 8);

                int endTagPos = xml.IndexOf(">", pos1 + 1);
                int endTagPos2 = xml.IndexOf("</w:binData>", endTagPos + 1);

                string strBase64 = xml.Substring(endTagPos + 1, endTagPos2 - endTagPos - 1);

                xml = xml.Remove(pos1, endTagPos2 + 12 - pos1);

               if (pictName != null && strBase64 != null && !reader.colorIndex.Contains(pictName))
                {
                    reader.colorIndex.Add(pictName, strBase64);
                }

            }

        }


        // Every src value that names a stored image is replaced in place by "base64:" and the
        // data; keys stored by earlier shapes count too, since colorIndex lives on the reader.
        // E.g. src="img1" becomes src="base64:" followed by the stored text.
        pos1 = 0;
        while (pos1 != -1 && xml.Length > 1)
        {
            pos1 = xml.IndexOf("src=\"", pos1 + 1);
            if (pos1 != -1)
            {
                int endTagPos2 = xml.IndexOf("\"", pos1 + 5);

                string key = xml.Substring(pos1 + 5, endTagPos2 - pos1 - 5);

                if (reader.colorIndex.Contains(key))
                {
                    xml = xml.Remove(pos1 + 5, endTagPos2 - pos1 - 5);
                    xml = xml.Insert(pos1 + 5, "base64:" + (string) reader.colorIndex[key]);    
                }
            }
        }

        ////// END CHART //////

        /////// SCHEME +++++
            pos1 = 0;
            // Each v:textbox with content is converted on its own. A self-closing one, with '/'
            // just before its '>', and a start tag with no matching end tag are both left as they
            // are. 12 is the length of "</v:textbox>".
            while (pos1 != -1 && xml.Length > 1)
            {
                pos1 = xml.IndexOf("<v:textbox", pos1 + 1);
                if (pos1 != -1)
                {
                    bool hasBody = true;

                    int endTagPos = xml.IndexOf(">", pos1 + 1);
                    int endTagPos2 = -1;
             
                    if (xml[endTagPos - 1] == '/')
                    {
                        endTagPos2 = endTagPos + 1;
                        hasBody = false;
                    }
                    else
                    {
                        endTagPos2 = xml.IndexOf("</v:textbox>", endTagPos + 1);
                    }



                    if (endTagPos2 != -1)
                    {
                        if (hasBody)
                        {
                            // The body is wrapped as a complete WordML document with namespace
                            // declarations, so the nested converter can parse it alone. The
                            // strings are prepended, so the finished text reads from the last
                            // assignment up to the first.
                            string startTag = xml.Substring(pos1, endTagPos - pos1 + 1);

                            string xml2 = xml.Substring(endTagPos + 1, endTagPos2 - endTagPos - 1);

                            xml = xml.Remove(pos1, endTagPos2 + 12 - pos1);

                            xml2 = "<w:body>" + xml2 + "</w:body>";
                            xml2 = " w:macrosPresent=\"no\" w:embeddedObjPresent=\"no\" w:ocxPresent=\"no\" xml:space=\"preserve\">" + xml2;
                            xml2 = " xmlns:wsp=\"http://schemas.microsoft.com/office/word/2003/wordml/sp2\" xmlns:sl=\"http://schemas.microsoft.com/schemaLibrary/2003/core\"" + xml2;
                            xml2 = " xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\" xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\"" + xml2;
                            xml2 = " xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:w10=\"urn:schemas-microsoft-com:office:word\"" + xml2;
                            xml2 = "<w:wordDocument xmlns:aml=\"http://schemas.microsoft.com/aml/2001/core\" xmlns:dt=\"uuid:C2F41010-65B3-11d1-A29F-00AA00C14882\" xmlns:ve=\"http://schemas.openxmlformats.org/markup-compatibility/2006\"" + xml2;
                            xml2 = xml2 + "</w:wordDocument>";
                            System.IO.Stream write_input = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml2));
                            System.IO.Stream output = new MemoryStream();
                            // The nested converter shares the reader's list context, style sheet,
                            // config, resources and colorIndex, so the textbox is converted with
                            // the same lists, styles and image table as the enclosing document.
                            new WordMlConverter(write_input, reader.GetListContext(), reader.GetStyleSheet(), ref output, reader.config, reader.Resources, ref reader.colorIndex);
                            output.Position = 0;
                            StreamReader rfp = new StreamReader(output);
                            string s = rfp.ReadToEnd();
                            // Only the content of the output's first fo:flow is kept. It is
                            // wrapped in a minimal fo:root with one auto-sized page master, one
                            // flow and a 2000pt-high block container, placed after the original
                            // v:textbox start tag and closed by </v:textbox>, again built by
                            // prepending.
                            int flow_pos = s.IndexOf("<fo:flow");
                            endTagPos = s.IndexOf(">", flow_pos + 1);
                            endTagPos2 = s.IndexOf("</fo:flow>", endTagPos + 1);

                            string xml3 = s.Substring(endTagPos + 1, endTagPos2 - endTagPos - 1);

                            xml3 = "<fo:block-container height=\"2000pt\">" + xml3;
                            xml3 = "<fo:flow flow-name=\"xsl-region-body\" keep-together=\"always\">" + xml3;
                            xml3 = "<fo:page-sequence master-reference=\"default\">" + xml3;
                            xml3 = "</fo:layout-master-set>" + xml3;
                            xml3 = "</fo:simple-page-master>" + xml3;
                            xml3 = "<fo:region-body/>" + xml3;
                            xml3 = "<fo:simple-page-master master-name=\"default\" page-width=\"auto\" page-height=\"auto\">" + xml3;

                            xml3 = "<fo:layout-master-set>" + xml3;
                            xml3 = "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">" + xml3;
                            xml3 = startTag + xml3;

                            xml3 = xml3 + "</fo:block-container>";
                            xml3 = xml3 + "</fo:flow>";
                            xml3 = xml3 + "</fo:page-sequence>";
                            xml3 = xml3 + "</fo:root>";
                            xml3 = xml3 + "</v:textbox>";
                            // The embedded page-sequence and flow tags are renamed, so the
                            // "<fo:flow" and "</fo:flow>" searches above cannot match them when
                            // they run over output that contains this shape.
                            xml3 = xml3.Replace("<fo:page-sequence", "<fo:page1-sequence").Replace("</fo:page-sequence>", "</fo:page1-sequence>");
                            xml3 = xml3.Replace("<fo:flow", "<fo:f_low").Replace("</fo:flow>", "</fo:f_low>");
                            // The converted textbox goes back where the original was; the next
                            // search starts one character later, past the start tag of this same
                            // textbox.
                            xml = xml.Insert(pos1, xml3);

                        }
                    } // if pos1 & 2
                } // if pos1
            }

       //// END SCHEME

            writer.WriteStartElement("fo:block");
            writer.WriteAttributeString("font-size", "1pt");
            writer.WriteAttributeString("text-align", "left");
            writer.WriteAttributeString("text-align-last", "left");
            writer.WriteStartElement("fo:instream-foreign-object");
            writer.WriteAttributeString("content-type", "xml/vml");
            writer.WriteRaw(xml);
            writer.WriteEndElement();
            writer.WriteEndElement();

            // Closes the inner and outer containers opened when the style was present.
            if (hasStyle)
            {
                writer.WriteEndElement();                
                writer.WriteEndElement();
            }
    }
        /// <summary>
        /// Empty; both constructors call it before any other work.
        /// </summary>
        protected void Initialize()
        {

        }
    }
}

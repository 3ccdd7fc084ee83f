/*
 * Collects an element's presentation attributes from an XmlReader into a Hashtable keyed by
 * attribute name, with computed CSS style values merged in underneath them. Parse copies
 * recognized attributes as raw strings and expands viewBox into four numeric entries. It then asks
 * the document's BaseUri for a CssStyle for the same element and adds only the keys not already
 * present. It returns null for an element without attributes and otherwise a table, which may be
 * empty.
 */
using System.Xml;
using System.Collections;
using Dalronia.Xml;
using Dalronia.Css;

namespace Dalronia.SVG
{
    internal class PresentationAttributeParser : Dalronia.Xml.ScopedAttributeStack
    {
        #region var
        /// <summary>
        /// The parameterless constructor leaves this null, yet Parse dereferences it whenever the
        /// element has attributes, both for viewBox and for ComputeStyle.
        /// </summary>
        private SvgElement document;
        #endregion

        #region constructor
        public PresentationAttributeParser() { }
        public PresentationAttributeParser(SvgElement document)
        {
            this.document = document;
        }
        #endregion

        #region public
        public override Hashtable Parse(System.Xml.XmlReader reader)
        {
            bool isStyleAttributeExist = false;

            // Create collection of attributes.
            Hashtable attributes = new Hashtable();

            // If the element has no any attributes then you need not
            // to parse its attributes.
            if (reader.HasAttributes)
            {
                // In the cycle moves on all attributes of the element.
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    // Attributes are matched by local name, so a prefixed attribute such as
                    // foo:fill is stored as fill. Only the space case also checks the full name.
                    reader.MoveToAttribute(i);
                    switch (reader.LocalName)
                    {
                        case "writing-mode":
                            attributes.Add("writing-mode", reader.Value);
                            break;

                        case "baseline-shift":
                            attributes.Add("baseline-shift", reader.Value);
                            break;

                        case "text-anchor":
                            attributes.Add("text-anchor", reader.Value);
                            break;

                        case "stop-color":
                            attributes.Add("stop-color", reader.Value);
                            break;

                        case "fill-opacity":
                            attributes.Add("fill-opacity", reader.Value);
                            break;

                        case "stroke-opacity":
                            attributes.Add("stroke-opacity", reader.Value);
                            break;
                        case "opacity":
                            attributes.Add("opacity", reader.Value);
                            break;

                        case "fill-rule":
                            attributes.Add("fill-rule", reader.Value);
                            break;

                        case "clip-rule":
                            attributes.Add("clip-rule", reader.Value);
                            break;

                        case "clip-path":
                            attributes.Add("clip-path", reader.Value);
                            break;

                        case "font-family":
                            attributes.Add("font-family", reader.Value);
                            break;

                        case "font-size":
                            attributes.Add("font-size", reader.Value);
                            break;
                        case "stroke":
                            attributes.Add("stroke", reader.Value);
                            break;
                        case "stroke-width":
                            attributes.Add("stroke-width", reader.Value);
                            break;
                        // Only xml:space is kept; a space attribute under any other prefix is
                        // ignored.
                        case "space":
                            if (reader.Name == "xml:space")
                            {
                                attributes.Add("xml:space", reader.Value);
                            }
                            break;
                        case "fill":
                            attributes.Add("fill", reader.Value);
                            break;

                        case "letter-spacing":
                            attributes.Add("letter-spacing", reader.Value);
                            break;

                        case "word-spacing":
                            attributes.Add("word-spacing", reader.Value);
                            break;

                        case "text-decoration":
                            attributes.Add("text-decoration", reader.Value);
                            break;

                        case "unicode-bidi":
                            attributes.Add("unicode-bidi", reader.Value);
                            break;

                        case "direction":
                            attributes.Add("direction", reader.Value);
                            break;

                        // A color of "inherit" is dropped, so no color key is set here, and a
                        // computed CSS color, if there is one, can fill that key below.
                        case "color":
                            if (reader.Value != "inherit")
                                attributes.Add("color", reader.Value);
                            break;

                        // Expects four numbers separated by spaces or commas; commas are turned
                        // into spaces and '.' into the current culture's decimal separator before
                        // parsing. With fewer than four values, IndexOf returns -1 and Substring
                        // throws. Width and height are taken as the third and the fourth value.
                        // For example, "10 20 110 70" gives width 110, height 70, x 10 and y 20.
                        case "viewBox":
                            double[] values = new double[4];
                            string text = reader.Value;
                            System.Globalization.NumberFormatInfo format = System.Globalization.NumberFormatInfo.CurrentInfo;
                            text = text.Replace(",", " ");
                            // Commas are replaced before dots. When the culture's decimal
                            // separator is a comma, the commas produced here are therefore decimal
                            // separators, not the spaces that split the values.
                            text = text.Replace(".", format.NumberDecimalSeparator);
                            CoordinateAttribute coordinate = null;
                            // Each pass takes the text up to the first space as one value, then
                            // removes it along with any further leading spaces, so runs of spaces
                            // between values are accepted.
                            for (int k = 0; k < 3; k++)
                            {
                                coordinate = new CoordinateAttribute(this.document, text.Substring(0, text.IndexOf(' ')));
                                values[k] = coordinate.Value;
                                text = text.Remove(0, text.IndexOf(' ') + 1).TrimStart(' ');
                            }
                            coordinate = new CoordinateAttribute(this.document, text);
                            values[3] = coordinate.Value;
                            // Values are stored back as strings in the current culture's format
                            // under four separate keys; no key named viewBox is added.
                            attributes.Add("viewBoxHeight", values[3].ToString());
                            attributes.Add("viewBoxWidth", values[2].ToString());
                            attributes.Add("viewBoxX", values[0].ToString());
                            attributes.Add("viewBoxY", values[1].ToString());
                            break;
                    }
                    // This variable lets you determine that it was at least one
                    // attribute of style.
                    isStyleAttributeExist = true;

                    // Return the reading pen to the element.
                    reader.MoveToElement();
                }

                // The reader is back on the element here because each pass of the loop ended with
                // MoveToElement. Attribute values take precedence: a CSS key is added only when no
                // attribute has already set it.
                CssStyle style = this.document.BaseUri.ComputeStyle(reader);
                if (style != null)
                {
                    foreach (string key in style.Keys)
                    {
                        if (!attributes.ContainsKey(key))
                            attributes.Add(key, style[key]);
                    }
                    isStyleAttributeExist = true;
                }
            }
            // If at least one atribute was - return collection of attributes.
            // If it was no attributes - return null.
            if (isStyleAttributeExist)
            {
                // The flag is set on every pass whatever the attribute name, so an element whose
                // only attribute is, for example, an id, and which has no computed style, returns
                // an empty table rather than null.
                return attributes;
            }
            else return null;
        }
        #endregion
    }
}

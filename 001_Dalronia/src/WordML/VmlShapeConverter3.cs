/*
 * Turns one VML rectangle into XSL-FO, reading from a WordMlReader that sits on the shape's start
 * tag and writing nested fo:block-container and fo:block elements. The style attribute is split
 * into CSS declarations, which fill local positioning values. These are then reconciled with
 * paragraph indentation, table or list context and the mso-position hints before being written as
 * attributes of the inner container. Fill and stroke come next, and any v:textbox content is
 * handed to VmlShapeBlockWriter. Four elements are opened and closed in one call, so the writer
 * ends at the same nesting depth it started at.
 */
using System;
using System.Xml;

using Dalronia.Xml;
using Dalronia.SVG;

using Dalronia.WordML;

namespace Dalronia.WordML {
	/// <summary>
	/// Holds no state: all work happens inside the four-argument constructor, so building the
	/// object performs the conversion.
	/// </summary>
	internal class VmlShapeConverter3 {
		/// <summary>
		/// Writes nothing; only the four-argument constructor produces output.
		/// </summary>
		public VmlShapeConverter3() {
			Initialize();
		}
		public VmlShapeConverter3(WordMlReader reader,FoWriter mainWriter,FoWriter writer,ParagraphProperties paragraphProperties) {
			Initialize();
			WriteShapeContainer(reader,mainWriter,writer,paragraphProperties);
		}
		/// <summary>
		/// The reader must be on the shape's start tag, because attributes are read before the
		/// children are walked until the end of the v:rect element.
		/// </summary>
		protected void WriteShapeContainer(WordMlReader reader,FoWriter mainWriter,FoWriter writer,ParagraphProperties paragraphProperties) {
			writer.WriteStartElement("fo:block-container");
			// The outer container gets no attributes; every positioning attribute written below
			// lands on this inner one.
			writer.WriteStartElement("fo:block-container");
			bool indentOnContainer = true;
			string width = null;
			string height = null;
			string position = null;
			string zIndex = null;
			string marginLeft = null;
			string marginRight = null;
			string marginBottom = null;
			string marginTop = null;
			string startIndent = null;
			string textIndent = null;
			string verticalRelative = null;
			string horizontalRelative = null;
			string horizontalPosition = null;
			string verticalPosition = null;
			if(reader.HasAttributes) {
				string style = null;
				style = reader.GetAttribute("style"); 
				if(style != null && style != "") {
					// Each declaration's Value is a whole "name:value" string. It is split at the
					// first colon only, so any later colons stay in the value.
					Dalronia.SVG.CssDeclarationList declarations = new Dalronia.SVG.CssDeclarationList(null,style);
					for(int i = 0; i < declarations.GetCount(); i++) {
						string declaration = declarations.GetItem(i).Value;
						int colonIndex = declaration.IndexOf(":");
						if(colonIndex != -1) {
							string propertyName = declaration.Substring(0,colonIndex);
							string propertyValue = declaration.Substring(colonIndex + 1,declaration.Length - colonIndex - 1);							
							propertyValue = propertyValue.Trim();
							propertyName = propertyName.Trim();
							if(propertyName == "width") {
								width = propertyValue;
								// A decimal width in points is truncated to whole points, so "72.5pt"
								// becomes "72pt"; a unitless value without "pt" or "in" is taken
								// as pixels, so "120" becomes "120px".
								if(width.IndexOf(".") != -1 && width.IndexOf("pt") != -1) {
									width = width.Substring(0,width.IndexOf(".")) + "pt";
								} else if(width.IndexOf("pt") == -1 && width.IndexOf("in") == -1 && width.IndexOf("px") == -1) {
									width += "px";
								}																
							}
							// Height is normalised with the same point-truncation and
							// pixel-default rule as width above.
							if(propertyName == "height") {
								height = propertyValue;
								if(height.IndexOf(".") != -1 && height.IndexOf("pt") != -1) {
									height = height.Substring(0,height.IndexOf(".")) + "pt";
								} else if(height.IndexOf("pt") == -1 && height.IndexOf("in") == -1 && height.IndexOf("px") == -1) {
									height += "px";
								}
							}
							if(propertyName == "position") {
								position = propertyValue;
							}
							if(propertyName == "z-index") {
								zIndex = propertyValue;
							}
							if(propertyName == "margin-left") {
								marginLeft = propertyValue;
								// A bare "0" margin is dropped so no attribute is written for it,
								// but "0pt" is kept as given.
								if(marginLeft == "0") {
									marginLeft = null;
								}
							}
							if(propertyName == "margin-right") {
								marginRight = propertyValue;
								if(marginRight == "0") {
									marginRight = null;
								}
							}
							if(propertyName == "margin-bottom") {
								marginBottom = propertyValue;
								if(marginBottom == "0") {
									marginBottom = null;
								}
							}
							if(propertyName == "margin-top") {
								marginTop = propertyValue;
								if(marginTop == "0") {
									marginTop = null;
								}
							}
							if(propertyName == "mso-position-vertical-relative") {
								verticalRelative = propertyValue;
							}
							if(propertyName == "mso-position-horizontal-relative") {
								horizontalRelative = propertyValue;
							}
							if(propertyName == "mso-position-horizontal") {
								horizontalPosition = propertyValue;
							}
							if(propertyName == "mso-position-vertical") {
								verticalPosition = propertyValue;
							}
						}
					}
				}
			}

			// An absolutely positioned shape met after the reader has counted a paragraph loses
			// its page or margin anchoring, so the fixed-position logic below does not apply to
			// it.
			if(reader.paragraphCount > 0 && position == "absolute") {
				horizontalRelative = null;
				verticalRelative = null;
			}

			Indentation indentation = paragraphProperties.GetIndentation();
			// Indentation is taken only for shapes anchored to text; a hanging value of 360, for
			// example, gives a text-indent of "360pt*0.05".
			if(indentation != null && verticalRelative != "page" && verticalRelative != "margin" && horizontalRelative != "page" && horizontalRelative != "margin") {
				if(indentation.GetLeft() != null) {
					startIndent = "-" + indentation.GetLeft().ToString() + "pt*0.05";
				}
				if(indentation.GetHanging() != null) {
					textIndent = indentation.GetHanging().ToString() + "pt*0.05";
				}
			}
			
			// A source "fixed" position is turned into "auto" with every offset and anchor
			// cleared, so the shape flows inline.
			if(position == "fixed") {
				position = "auto";
				verticalRelative = null;
				horizontalRelative = null;
				horizontalPosition = null;
				verticalPosition = null;
				marginTop = null;
				marginBottom = null;
				marginLeft = null;
				marginRight = null;
			}
			startIndent = null;
			writer.isRootWritten = true;
			// A keyword alignment replaces numeric margins on that axis, so left/right or
			// top/bottom percentages below are not combined with margins.
			if(horizontalPosition == "right" || horizontalPosition == "center" || horizontalPosition == "left") {
				marginLeft = null;
				marginRight = null;
			}
			if(verticalPosition == "top" || verticalPosition == "center" || verticalPosition == "bottom") {
				marginTop = null;
				marginBottom = null;
			}
			// Anchoring either axis to page or margin makes the container fixed. A missing or text
			// anchor on the other axis is then set to "margin", so both axes receive the
			// page-margin entity offset.
			if(verticalRelative == "page" || verticalRelative == "margin") {
				position = "fixed";
				if(horizontalRelative == null || horizontalRelative == "text") {
					horizontalRelative = "margin";
				}				
			}
			if(horizontalRelative == "page" || horizontalRelative == "margin") {
				position = "fixed";
				if(verticalRelative == null || verticalRelative == "text") {
					verticalRelative = "margin";
				}
			}
			// With width "100pt", centring gives left "50%-100pt*0.5", which shifts the box back
			// by half its width.
			if(horizontalPosition == "center") {
				if(width == null) {
					writer.WriteAttributeString("left",("50%"));
				} else {
					writer.WriteAttributeString("left",("50%-" + width + "*0.5"));
				}
			}
			if(horizontalPosition == "left") {
				writer.WriteAttributeString("left","0%");
			}
			if(horizontalPosition == "right") {
				writer.WriteAttributeString("right","0%");
			}

			if(verticalPosition == "center") {
				writer.WriteAttributeString("top","50%");
			} 
			if(verticalPosition == "top") {
				writer.WriteAttributeString("top","0%");
			}
			if(verticalPosition == "bottom") {
				writer.WriteAttributeString("bottom","0%");
			}

			if(position != null) {
				writer.WriteAttributeString("absolute-position",position);
			}
			
			if(width != null) {
				writer.WriteAttributeString("width",width);
			}
			if(height != null) {
				writer.WriteAttributeString("height",height);
			}
			if(zIndex != null) {
				// Inside a table or list the stacking order is lowered by 100, so "251" becomes
				// "151". Convert.ToInt32 needs an integer string here.
				if(reader.isInTable || reader.isInList) {
					int adjustedZIndex = System.Convert.ToInt32(zIndex) - 100;
					zIndex = adjustedZIndex.ToString();
				}
				writer.WriteAttributeString("z-index", zIndex.ToString());
			}
			if(startIndent != null) {
				writer.WriteAttributeString("start-indent",(startIndent));
			}
			if(textIndent != null) {
				writer.WriteAttributeString("text-indent",(textIndent));
			}
			// Only the "margin" anchor adds the entity offset. For marginTop "10pt" and tableTotal
			// 3, the result is "10pt+&margin-top-page_3;". A "page" anchor writes the plain
			// margin.
			if(position == "fixed") {
				if(verticalRelative == "margin") {
					if(marginTop != null) {
						writer.WriteStartAttribute("margin-top",null);
						writer.WriteString(marginTop);
						writer.WriteString("+");
						writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					} else {
						writer.WriteStartAttribute("margin-top",null);
						writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					}
				} else {
					if(marginTop != null) {
						writer.WriteAttributeString("margin-top",(marginTop));
					}
				}
			} else {
				if(verticalRelative == "margin") {
					if(marginTop != null) {
						writer.WriteStartAttribute("margin-top",null);
						writer.WriteString(marginTop);
						writer.WriteString("+");
						writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					} else {
						writer.WriteStartAttribute("margin-top",null);
						writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					}
				} else {
					if(marginTop != null) {
						writer.WriteAttributeString("margin-top",(marginTop));
					}
				}
			}
			// Writing any left offset clears indentOnContainer, which moves the zero start-indent
			// from the container to the first inner block.
			if(position == "fixed") {
				if(horizontalRelative == "margin") {
					if(marginLeft != null) {
						writer.WriteStartAttribute("margin-left",null);
						writer.WriteString(marginLeft);
						writer.WriteString("+");
						writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					} else {
						writer.WriteStartAttribute("margin-left",null);
						writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					}
					indentOnContainer = false;
				} else {
					if(marginLeft != null) {
						writer.WriteAttributeString("margin-left",(marginLeft));
						indentOnContainer = false;
					}
				}
			} else {
				if(horizontalRelative == "margin") {
					if(marginLeft != null) {
						writer.WriteStartAttribute("margin-left",null);
						writer.WriteString(marginLeft);
						writer.WriteString("+");
						writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					} else {
						writer.WriteStartAttribute("margin-left",null);
						writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
						writer.WriteEndAttribute();
					}
					indentOnContainer = false;
				} else {
					if(marginLeft != null) {
						writer.WriteAttributeString("margin-left",(marginLeft));
						indentOnContainer = false;
					}
				}
			}
			// For a fixed container the right margin is written as a "right" offset instead of
			// margin-right.
			if(position == "fixed") {
				if(marginRight != null) {
					writer.WriteAttributeString("right",(marginRight));
				}
			} else {
				if(marginRight != null) {
					writer.WriteAttributeString("margin-right",(marginRight));
				}

			}
			if(indentOnContainer) {
				writer.WriteAttributeString("start-indent",("0pt"));
			}
    
	        string attributeValue = null;
			// Absent "stroked" means no border, and any value other than "f" draws a 1pt black
			// one.
			attributeValue = reader.GetAttribute("stroked");

			if(attributeValue != "f" && attributeValue != null) {
				writer.WriteAttributeString("border","1pt solid black");
			}
	
			writer.WriteStartElement("fo:block");
			if(!indentOnContainer) {
				writer.WriteAttributeString("start-indent",("0pt"));
			}
			writer.WriteAttributeString("text-indent",("0pt"));
			string filled = reader.GetAttribute("filled");		
			// Background colour is written when "filled" is absent or anything but "f", provided a
			// fillcolor attribute exists.
			if(filled != "f") {
				attributeValue = reader.GetAttribute("fillcolor");
				if(attributeValue != null) {
					writer.WriteAttributeString("background-color",attributeValue);
				}
			}
	
			writer.WriteStartElement("fo:block");
				
			// An empty declaration list is passed, so the textbox writer starts with no inherited
			// CSS.
			Dalronia.SVG.CssDeclarationList textboxStyle = new Dalronia.SVG.CssDeclarationList(null,"");

            // Moves back from any attribute to the element node, so IsEmptyElement describes the
            // shape itself.
            reader.MoveToElement();
            if (!reader.IsEmptyElement)
            {
                // Reading stops at the v:rect end tag or at the end of input, which leaves the
                // reader on the closing tag for the caller.
                while (reader.Read() && !(reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name.Equals("v:rect")))
                {
                    switch (reader.Name)
                    {
                        // Textbox content is written through the same writer, nested inside the
                        // two fo:block elements opened above.
                        case "v:textbox":   new VmlShapeBlockWriter(reader, mainWriter, writer, textboxStyle, paragraphProperties, "none");
                                           
                        break;
                    }
                }
            }

			// Closes the two fo:block elements and then both block-containers, in reverse order of
			// opening.
			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndElement();

		}
		/// <summary>
		/// Empty; both constructors call it before doing anything else.
		/// </summary>
		protected void Initialize() {

		}
	}
}

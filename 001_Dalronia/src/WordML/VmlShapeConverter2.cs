/*
 * Converts one VML shape element from the WordML reader into XSL-FO and wraps the shape's markup
 * in an fo:instream-foreign-object. ConvertShape reads the element's type, style and allow-in-cell
 * attributes, takes its outer XML as a string, and rewrites that string in passes. The passes move
 * embedded binary data into reader.colorIndex, point src attributes at that data, and replace each
 * text box body with FO from a nested WordMlConverter run. The style attribute then decides
 * whether an fo:float, an inline container or a positioned block container wraps the shape, with
 * page margins written as entity references keyed by reader.tableTotal. Elements are closed at the
 * end under the same style and floating conditions that opened them, so those two checks must stay
 * paired.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Dalronia.Xml;
namespace Dalronia.WordML
{
	internal class VmlShapeConverter2
	{
		public VmlShapeConverter2()
		{
		}
		/// <summary>
		/// The whole conversion runs inside this constructor; the instance keeps no state of its
		/// own afterwards.
		/// </summary>
		public VmlShapeConverter2(WordMlReader reader, FoWriter resourceWriter, FoWriter writer, ParagraphProperties paragraphProperties)
		{
			ConvertShape(reader, resourceWriter, writer, paragraphProperties);
		}

		/// <summary>
		/// The reader must be positioned on the shape element. Attributes are read first because
		/// ReadOuterXml moves the reader past the element. All output goes to writer.
		/// </summary>
		protected void ConvertShape(WordMlReader reader, FoWriter resourceWriter, FoWriter writer, ParagraphProperties paragraphProperties)
		{
			string shapeType = null;
			string style = null;
			string allowInCell = null;

			if (reader.HasAttributes)
			{
				shapeType = reader.GetAttribute("type");
				if (shapeType != null)
				{
					if (shapeType.StartsWith("#"))
					{
						// With the leading # removed, the value is used as is as a key into
						// reader.styleIndex at the end, where the markup stored for that type is
						// written before the shape.
						shapeType = shapeType.Remove(0, 1);
					}
				}

				style = reader.GetAttribute("style");

				allowInCell = reader.GetAttribute("o:allowincell");
			}

			// From here on every pass edits this string, not the reader. Each pass removes or
			// inserts text and continues its search from the edited string.
			string shapeXml = reader.ReadOuterXml();


			#region style of object

			// Any of these four w10:wrap types marks the shape as floating, which adds an fo:float
			// around the container and moves the positioning onto it. Matching is a plain
			// substring search on the serialized markup, with type as the first attribute after
			// the element name.
			bool isFloating = false;

			if (shapeXml.IndexOf("<w10:wrap type=\"topAndBottom\"") != -1)
			{
				isFloating = true;
			}
			if (shapeXml.IndexOf("<w10:wrap type=\"not-beside\"") != -1)
			{
				isFloating = true;
			}
			if (shapeXml.IndexOf("<w10:wrap type=\"through\"") != -1)
			{
				isFloating = true;
			}
			if (shapeXml.IndexOf("<w10:wrap type=\"tight\"") != -1)
			{
				isFloating = true;
			}
			#endregion

			#region binData


			// Each w:binData element is cut out of shapeXml, from its open tag through its closing
			// tag, and its text is stored in reader.colorIndex under its w:name value. A name
			// already present keeps its earlier content.
			int index = 0;
			while (index != -1 && shapeXml.Length > 1)
			{

				index = shapeXml.IndexOf("<w:binData", index + 1);
				if (index != -1)
				{

					// The offset 8 is the length of w:name=" so the substring starts at the first
					// character of the name and ends before the closing quote.
					int nameStart = shapeXml.IndexOf("w:name=\"", index + 1);
					int nameEnd = shapeXml.IndexOf("\"", nameStart + 8);
					string binName = shapeXml.Substring(nameStart + 8, nameEnd - nameStart - 8);

					int tagEnd = shapeXml.IndexOf(">", index + 1);
					int closeTag = shapeXml.IndexOf("</w:binData>", tagEnd + 1);
					string binContent = shapeXml.Substring(tagEnd + 1, closeTag - tagEnd - 1);

					// The 12 is the length of </w:binData>, so the removal includes the closing
					// tag. The next search starts one character after the point where the element
					// was.
					shapeXml = shapeXml.Remove(index, closeTag + 12 - index);
					if (binName != null && binContent != null && !reader.colorIndex.Contains(binName))
					{
						reader.colorIndex.Add(binName, binContent);
					}
				}
			}


			#endregion

			#region substitute source

			index = 0;
			while (index != -1 && shapeXml.Length > 1)
			{
				// Each src value that is a key in reader.colorIndex is replaced by base64: plus
				// the stored data. For example, src="a" with colorIndex["a"] = "data" becomes
				// src="base64:data". The offset 5 is the length of src=" and keys harvested in the
				// previous pass are found this way.
				index = shapeXml.IndexOf("src=\"", index + 1);
				if (index != -1)
				{
					int srcEnd = shapeXml.IndexOf("\"", index + 5);
					string srcName = shapeXml.Substring(index + 5, srcEnd - index - 5);
					if (reader.colorIndex.Contains(srcName))
					{
						shapeXml = shapeXml.Remove(index + 5, srcEnd - index - 5);
						shapeXml = shapeXml.Insert(index + 5, "base64:" + (string)(reader.colorIndex[srcName]));
					}
				}
			}
			#endregion

			#region textbox

			index = 0;
			while (index != -1 && shapeXml.Length > 1)
			{

				// Each v:textbox is cut out, and its inner WordML is converted to FO by a nested
				// converter and put back at the same position, still inside a v:textbox start tag.
				index = shapeXml.IndexOf("<v:textbox", index + 1);
				if (index != -1)
				{
					int tagEnd = shapeXml.IndexOf(">", index + 1);
					int closeTag = shapeXml.IndexOf("</v:textbox>", tagEnd + 1);
					string textboxTag = shapeXml.Substring(index, tagEnd - index + 1);
					string textboxContent = shapeXml.Substring(tagEnd + 1, closeTag - tagEnd - 1);
					shapeXml = shapeXml.Remove(index, closeTag + 12 - index);

					// The wrapper is built outward by prepending, so the w:wordDocument start tag,
					// added last, ends up first. Each attribute string starts with a space so that
					// it sits inside that tag. The result is a standalone document with a w:body
					// holding the text box content.
					textboxContent = "<w:body>" + textboxContent + "</w:body>";
					textboxContent = " w:macrosPresent=\"no\" w:embeddedObjPresent=\"no\" w:ocxPresent=\"no\" xml:space=\"preserve\">" + textboxContent;
					textboxContent = " xmlns:wsp=\"http://schemas.microsoft.com/office/word/2003/wordml/sp2\" xmlns:sl=\"http://schemas.microsoft.com/schemaLibrary/2003/core\"" + textboxContent;
					textboxContent = " xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\" xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\"" + textboxContent;
					textboxContent = " xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:w10=\"urn:schemas-microsoft-com:office:word\"" + textboxContent;
					textboxContent = "<w:wordDocument xmlns:aml=\"http://schemas.microsoft.com/aml/2001/core\" xmlns:dt=\"uuid:C2F41010-65B3-11d1-A29F-00AA00C14882\" xmlns:ve=\"http://schemas.openxmlformats.org/markup-compatibility/2006\"" + textboxContent;
					textboxContent += "</w:wordDocument>";

					Stream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(textboxContent));
					Stream outputStream = new MemoryStream();

					// The nested run shares the reader's list context, stylesheet, config,
					// resources and colorIndex (passed by ref), so binary data harvested above
					// stays resolvable inside the text box.
					new WordMlConverter(inputStream, reader.GetListContext(), reader.GetStyleSheet(), ref outputStream, reader.config, reader.Resources, ref reader.colorIndex);

					// The output stream is rewound so that reading starts at the beginning of what
					// the converter wrote.
					outputStream.Position = 0;
					StreamReader streamReader = new StreamReader(outputStream);
					string converted = streamReader.ReadToEnd();

					// Only the content between the first fo:flow start tag and its closing tag is
					// kept. The nested output's own page setup is dropped and replaced by the
					// minimal one built below.
					int flowStart = converted.IndexOf("<fo:flow");
					tagEnd = converted.IndexOf(">", flowStart + 1);
					closeTag = converted.IndexOf("</fo:flow>", tagEnd + 1);

					string flowContent = converted.Substring(tagEnd + 1, closeTag - tagEnd - 1);

					// Again built by prepending. The final order is fo:root, layout-master-set, a
					// simple-page-master with region-body and auto page size, page-sequence, flow,
					// then a 2000pt-high block-container holding the flow content. The closing
					// tags appended below mirror this order.
					flowContent = "<fo:block-container height=\"2000pt\">" + flowContent;
					flowContent = "<fo:flow flow-name=\"xsl-region-body\" keep-together=\"always\">" + flowContent;
					flowContent = "<fo:page-sequence master-reference=\"default\">" + flowContent;
					flowContent = "</fo:layout-master-set>" + flowContent;
					flowContent = "</fo:simple-page-master>" + flowContent;
					flowContent = "<fo:region-body/>" + flowContent;
					flowContent = "<fo:simple-page-master master-name=\"default\" page-width=\"auto\" page-height=\"auto\">" + flowContent;
					flowContent = "<fo:layout-master-set>" + flowContent;
					flowContent = "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">" + flowContent;

					// The original v:textbox start tag, with all its attributes, goes in front so
					// that the text box element is restored around the FO.
					flowContent = textboxTag + flowContent;

					flowContent += "</fo:block-container>";
					flowContent += "</fo:flow>";
					flowContent += "</fo:page-sequence>";
					flowContent += "</fo:root>";
					flowContent += "</v:textbox>";

					// Replace changes every occurrence, including any inside the nested output.
					// After this, the embedded markup carries no element named fo:page-sequence or
					// fo:flow.
					flowContent = flowContent.Replace("<fo:page-sequence", "<fo:page1-sequence").Replace("</fo:page-sequence>", "</fo:page1-sequence>");
					flowContent = flowContent.Replace("<fo:flow", "<fo:f_low").Replace("</fo:flow>", "</fo:f_low>");

					// The reinserted text starts with <v:textbox at index. The next search begins
					// at index+1, so the same text box is not found again.
					shapeXml = shapeXml.Insert(index, flowContent);

				}
			}


			#endregion

			#region parse style

			// Everything from here to the inner fo:block is written only when a style attribute
			// exists. Without one, the shape goes straight into the plain block below with no
			// container and no positioning.
			if (style != null)
			{

				// This stays true unless some left offset (start or margin-left) is written. While
				// it is true, start-indent and text-indent are reset to 0pt at the end.
				bool useZeroIndent = true;

				string rotation = null;

				string width = null;
				string height = null;

				string positionMode = null;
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


				string styleText = style;
				if (styleText != null)
				{
					if (styleText.Length != 0)
					{


						// CssDeclarationList splits the style into declarations. Each one is split
						// at its first colon into a trimmed name and value, and declarations
						// without a colon are ignored. A repeated property name overwrites the
						// earlier value.
						Dalronia.SVG.CssDeclarationList declarations = new Dalronia.SVG.CssDeclarationList(null, styleText);
						for (int i = 0; i < declarations.GetCount(); i++)
						{
							string declaration = declarations.GetItem(i).Value;

							int colon = declaration.IndexOf(":");
							if (colon != -1)
							{

								string propertyName = declaration.Substring(0, colon);
								string propertyValue = declaration.Substring(colon + 1, declaration.Length - colon - 1);

								propertyValue = propertyValue.Trim();
								propertyName = propertyName.Trim();

								if (propertyName == "width")
								{
									// Width and height pass through NormalizeLength, so they
									// always end in pt or px, which the rotation step relies on
									// when it detects units.
									width = NormalizeLength(propertyValue);
								}
								if (propertyName == "height")
								{
									height = NormalizeLength(propertyValue);
								}
								if (propertyName == "rotation")
								{
									rotation = propertyValue;
								}
								if (propertyName == "position")
								{
									positionMode = propertyValue;
								}
								if (propertyName == "z-index")
								{
									zIndex = propertyValue;
								}
								if (propertyName == "margin-left")
								{
									// A margin of exactly "0" counts as absent, so no offset
									// attribute is written for it. "0pt" is kept as given.
									marginLeft = propertyValue;
									if (marginLeft == "0")
									{
										marginLeft = null;
									}
								}
								if (propertyName == "margin-right")
								{
									marginRight = propertyValue;
									if (marginRight == "0")
									{
										marginRight = null;
									}

								}
								if (propertyName == "margin-bottom")
								{
									marginBottom = propertyValue;
									if (marginBottom == "0")
									{
										marginBottom = null;
									}

								}
								if (propertyName == "margin-top")
								{
									marginTop = propertyValue;
									if (marginTop == "0")
									{
										marginTop = null;
									}

								}

								if (propertyName == "mso-position-vertical-relative")
								{
									verticalRelative = propertyValue;
								}
								if (propertyName == "mso-position-horizontal-relative")
								{
									horizontalRelative = propertyValue;
								}
								if (propertyName == "mso-position-horizontal")
								{
									horizontalPosition = propertyValue;
								}
								if (propertyName == "mso-position-vertical")
								{
									verticalPosition = propertyValue;
								}
							}
						}
					}
				}
				#region page move
				// Paragraph indentation is used only when neither anchor is page or margin. A left
				// indent of 720 gives "-720pt*0.05", an expression that evaluates to -36pt.
				// startIndent is set back to null later, before anything is written, so only
				// textIndent from this block can reach the output.
				Indentation indentation = paragraphProperties.GetIndentation();
				if (indentation != null)
				{
					if (verticalRelative != "page" && verticalRelative != "margin")
					{
						if (horizontalRelative != "page" && horizontalRelative != "margin")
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
					}
				}
				#endregion

				#region rotation
				if (rotation != null)
				{
					// A rotation that fails to parse leaves angle at 0, so the bounds computed
					// below equal the unrotated size.
					double angle = 0;
					try
					{
						// Values with the fd suffix are 16.16 fixed-point. The integer division
						// truncates, so 5898240fd gives 90 degrees. Both forms are converted from
						// degrees to radians.
						if (rotation.EndsWith("fd"))
						{
							rotation = rotation.Replace("fd", "");
							long fixedAngle = Convert.ToInt64(rotation);
							angle = (fixedAngle / 65536) * Math.PI / 180;
						}
						else
						{
							angle = Convert.ToDouble(rotation) * Math.PI / 180;
						}
					}
					catch (Exception)
					{
					}
					// A size without "pt" is treated as pixels. Units are stripped, the
					// axis-aligned bounds of the rotated rectangle are computed, and each unit is
					// put back. For example, 100px by 50px at 90 degrees gives about 50px by
					// 100px.
					bool widthInPixels = false;
					bool heightInPixels = false;
					if (width.IndexOf("pt") == -1)
					{
						widthInPixels = true;
					}


					if (height.IndexOf("pt") == -1)
					{
						heightInPixels = true;
					}
					width = width.Replace("pt", "").Replace("px", "");
					height = height.Replace("pt", "").Replace("px", "");

					double widthValue = Convert.ToDouble(width);
					double heightValue = Convert.ToDouble(height);

					Dalronia.Drawing.AffineMatrix rotationMatrix = Dalronia.Drawing.AffineMatrix.CreateRotation(angle, 0, 0);
					Dalronia.Core.Rectangle2 bounds = rotationMatrix.Transform(new Dalronia.Core.Quadrilateral(new Dalronia.Core.Rectangle2(0, 0, widthValue, heightValue))).GetBounds();
					width = Convert.ToString(bounds.Width);
					height = Convert.ToString(bounds.Height);

					if (widthInPixels == true)
					{
						// Convert.ToString follows the current culture, so a comma decimal
						// separator is turned into a dot before the unit is added.
						width = width.Replace(",", ".") + "px";
					}
					else
					{
						width = width.Replace(",", ".") + "pt";
					}

					if (heightInPixels == true)
					{
						height = height.Replace(",", ".") + "px";
					}
					else
					{
						height = height.Replace(",", ".") + "pt";
					}

				}
				#endregion

				#region relative style

				// position:fixed in the style is turned into auto and drops every anchor,
				// alignment and margin value. Such a shape still gets a block-container, and it
				// becomes absolute when the paragraph rule below applies.
				if (positionMode == "fixed")
				{
					positionMode = "auto";

					verticalRelative = null;
					horizontalRelative = null;
					horizontalPosition = null;
					verticalPosition = null;
					marginTop = null;
					marginBottom = null;
					marginLeft = null;
					marginRight = null;
				}

				// Once reader.paragraphCount is above zero, alignment keywords are dropped unless
				// o:allowincell is "f".
				if (allowInCell != "f" && reader.paragraphCount > 0)
				{
					horizontalPosition = null;
					verticalPosition = null;
				}

				startIndent = null;

				writer.isRootWritten = true;

				// An alignment keyword overrides the margins on its axis: left, center or right
				// clear the left and right margins, and top, center or bottom clear the top and
				// bottom ones.
				if (horizontalPosition == "right" || horizontalPosition == "center" || horizontalPosition == "left")
				{
					marginLeft = null;
					marginRight = null;
				}

				if (verticalPosition == "top" || verticalPosition == "center" || verticalPosition == "bottom")
				{
					marginTop = null;
					marginBottom = null;
				}

				// Anchoring either axis to page or margin makes the shape fixed, and a null or
				// text anchor on the other axis becomes margin. Example: vertical page and
				// horizontal null give fixed and horizontal margin. The second check then finds
				// margin and leaves vertical at page.
				if (verticalRelative == "page" || verticalRelative == "margin")
				{
					positionMode = "fixed";
					if (horizontalRelative == null || horizontalRelative == "text")
					{
						horizontalRelative = "margin";
					}
				}
				if (horizontalRelative == "page" || horizontalRelative == "margin")
				{
					positionMode = "fixed";
					if (verticalRelative == null || verticalRelative == "text")
					{
						verticalRelative = "margin";
					}
				}

				// With paragraphs already read, any set position mode becomes absolute unless
				// o:allowincell is "f". This overrides the fixed mode chosen just above.
				if (reader.paragraphCount > 0)
				{
					if (positionMode != null)
					{
						if (allowInCell != "f")
						{
							positionMode = "absolute";
						}
					}
				}
				#endregion

				if (isFloating == true)
				{
					// For a floating shape, the fo:float carries alignment, size and offsets using
					// start, end, before and after. Those values are cleared afterwards, so the
					// inner container gets only size, z-index and indents.
					writer.WriteStartElement("fo:float");
					writer.WriteAttributeString("float", "center");


					if (horizontalPosition == "center")
					{
						if (width == null)
						{
							writer.WriteAttributeString("start", "50%");
						}
						else
						{
							// A centred shape with a known width gets, for a width of 100pt and
							// tableTotal 2,
							// "50%-100pt*0.5+(&margin-left-page_2;-&margin-right-page_2;)*0.5".
							// The entity references stand for the page margins of that page setup.
							writer.WriteStartAttribute("start", null);
							writer.WriteString("50%-" + width + "*0.5");
							writer.WriteString("+");
							writer.WriteString("(");
							writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
							writer.WriteString("-");
							writer.WriteEntityRef("margin-right-page_" + (reader.tableTotal));
							writer.WriteString(")*0.5");
							writer.WriteEndAttribute();
						}
					}
					if (horizontalPosition == "left")
					{
						writer.WriteAttributeString("start", "0%");
					}
					if (horizontalPosition == "right")
					{
						writer.WriteAttributeString("end", "0%");
					}
					if (verticalPosition == "center")
					{
						if (height == null)
						{
							writer.WriteAttributeString("before", "50%");
						}
						else
						{
							writer.WriteStartAttribute("before", null);
							writer.WriteString("50%-" + height + "*0.5");
							writer.WriteString("+");
							writer.WriteString("(");
							writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
							writer.WriteString("-");
							writer.WriteEntityRef("margin-bottom-page_" + (reader.tableTotal));
							writer.WriteString(")*0.5");
							writer.WriteEndAttribute();
						}

					}
					if (verticalPosition == "top")
					{
						writer.WriteAttributeString("before", "0%");
					}
					if (verticalPosition == "bottom")
					{
						writer.WriteAttributeString("after", "0%");
					}

					if (width != null)
					{
						writer.WriteAttributeString("width", width);
					}
					if (height != null)
					{
						writer.WriteAttributeString("height", height);
					}

					// For fixed mode, a top offset is measured from the page edge unless the
					// anchor is margin. The page's top margin is then subtracted, so before
					// becomes marginTop-&margin-top-page_N; or just -&margin-top-page_N;. Vertical
					// centring skips this.
					if (positionMode == "fixed")
					{
						if (verticalPosition != "center")
						{
							if (verticalRelative != "margin")
							{
								if (marginTop != null)
								{
									writer.WriteStartAttribute("before", null);
									writer.WriteString(marginTop);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
								else
								{
									writer.WriteStartAttribute("before", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
							}
							else
							{
								if (marginTop != null)
								{
									writer.WriteAttributeString("before", marginTop);
								}
							}
						}
					}
					else
					{
						// Outside fixed mode, a margin anchor adds the page's top margin to
						// marginTop. Any other anchor uses marginTop alone, when it is present.
						if (verticalRelative == "margin")
						{
							if (marginTop != null)
							{
								writer.WriteStartAttribute("before", null);
								writer.WriteString(marginTop);
								writer.WriteString("+");
								writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("before", null);
								writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
						}
						else
						{
							if (marginTop != null)
							{
								writer.WriteAttributeString("before", marginTop);
							}
						}
					}

					if (positionMode == "fixed")
					{
						if (horizontalPosition != "center")
						{
							if (horizontalRelative != "margin")
							{
								if (marginLeft != null)
								{
									writer.WriteStartAttribute("start", null);
									writer.WriteString(marginLeft);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
								else
								{
									writer.WriteStartAttribute("start", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
								useZeroIndent = false;
							}
							else
							{
								if (marginLeft != null)
								{
									writer.WriteAttributeString("start", marginLeft);
									useZeroIndent = false;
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
								writer.WriteStartAttribute("start", null);
								writer.WriteString(marginLeft);
								writer.WriteString("+");
								writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("start", null);
								writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							useZeroIndent = false;
						}
						else
						{
							if (marginLeft != null)
							{
								writer.WriteAttributeString("start", marginLeft);
								useZeroIndent = false;
							}
						}
					}

					// end is marginRight when present. Otherwise fixed mode uses 0pt, and other
					// modes with a width use page width minus the left offset, the width, both
					// page margins and the gutter. Example:
					// "&width-page_2;-(10pt)-100pt-&margin-left-page_2;-&margin-right-page_2;-&gutter_2;".
					if (positionMode == "fixed")
					{
						if (marginRight != null)
						{
							writer.WriteAttributeString("end", marginRight);
						}
						else
						{
							writer.WriteAttributeString("end", "0pt");
						}
					}
					else
					{
						if (marginRight != null)
						{
							writer.WriteAttributeString("end", marginRight);
						}
						else
						{
							if (width != null)
							{
								writer.WriteStartAttribute("end", null);
								writer.WriteEntityRef("width-page_" + (reader.tableTotal));
								writer.WriteString("-");
								writer.WriteString("(");
								writer.WriteString(marginLeft != null ? marginLeft : "0pt");
								writer.WriteString(")");
								writer.WriteString("-");
								writer.WriteString(width);
								writer.WriteString("-");
								writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
								writer.WriteString("-");
								writer.WriteEntityRef("margin-right-page_" + (reader.tableTotal));
								writer.WriteString("-");
								writer.WriteEntityRef("gutter_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteAttributeString("end", "0pt");
							}
						}
					}

					// These are cleared so that the container inside the float does not repeat the
					// alignment and offsets already written on the fo:float.
					verticalRelative = null;
					horizontalRelative = null;
					horizontalPosition = null;
					verticalPosition = null;
					marginTop = null;
					marginBottom = null;
					marginLeft = null;
					marginRight = null;
				}

				// A shape with no position mode is written inline. Any mode, including auto, gives
				// a block-container.
				if (positionMode == null)
				{
					writer.WriteStartElement("fo:inline-container");
				}
				else
				{
					writer.WriteStartElement("fo:block-container");
				}
				if (horizontalPosition == "center")
				{
					if (width == null)
					{
						writer.WriteAttributeString("left", "50%");
					}
					else
					{
						// Same centring expression as for the float, written here as left instead
						// of start.
						writer.WriteStartAttribute("left", null);
						writer.WriteString("50%-" + width + "*0.5");
						writer.WriteString("+");
						writer.WriteString("(");
						writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
						writer.WriteString("-");
						writer.WriteEntityRef("margin-right-page_" + (reader.tableTotal));
						writer.WriteString(")*0.5");
						writer.WriteEndAttribute();
					}

				}
				if (horizontalPosition == "left")
				{
					writer.WriteAttributeString("left", "0%");
				}
				if (horizontalPosition == "right")
				{
					writer.WriteAttributeString("right", "0%");
				}
				if (verticalPosition == "center")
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
						writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
						writer.WriteString("-");
						writer.WriteEntityRef("margin-bottom-page_" + (reader.tableTotal));
						writer.WriteString(")*0.5");
						writer.WriteEndAttribute();
					}

				}
				if (verticalPosition == "top")
				{
					writer.WriteAttributeString("top", "0%");
				}
				if (verticalPosition == "bottom")
				{
					writer.WriteAttributeString("bottom", "0%");
				}
				// absolute-position is written only when not floating, because a float's placement
				// is already set on the fo:float.
				if (positionMode != null)
				{
					if (isFloating == false)
					{
						writer.WriteAttributeString("absolute-position", positionMode);
					}
				}
				if (width != null)
				{
					writer.WriteAttributeString("width", width);
				}
				if (height != null)
				{
					writer.WriteAttributeString("height", height);
				}
				if (zIndex != null)
				{
					// Inside a table or list the z-index is lowered by 100, so 251 becomes 151.
					// The value must be integer text for Convert.ToInt32.
					if (reader.isInTable == true || reader.isInList == true)
					{
						zIndex = (Convert.ToInt32(zIndex) - 100).ToString();
					}
					writer.WriteAttributeString("z-index", zIndex.ToString());
				}

				if (startIndent != null)
				{
					writer.WriteAttributeString("start-indent", startIndent);
				}
				if (textIndent != null)
				{
					writer.WriteAttributeString("text-indent", textIndent);
				}

				if (isFloating == false)
				{

					// For non-floating shapes, the offsets become margin attributes. A margin
					// anchor adds the page's top or left margin, in fixed mode as well as in other
					// modes. Fixed mode with centring on that axis writes nothing.
					if (positionMode == "fixed")
					{
						if (verticalPosition != "center")
						{
							if (verticalRelative == "margin")
							{
								if (marginTop != null)
								{
									writer.WriteStartAttribute("margin-top", null);
									writer.WriteString(marginTop);
									writer.WriteString("+");
									writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
								else
								{
									writer.WriteStartAttribute("margin-top", null);
									writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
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
								writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("margin-top", null);
								writer.WriteEntityRef("margin-top-page_" + (reader.tableTotal));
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


					if (positionMode == "fixed")
					{
						if (horizontalPosition != "center")
						{
							if (horizontalRelative == "margin")
							{
								if (marginLeft != null)
								{
									writer.WriteStartAttribute("margin-left", null);
									writer.WriteString(marginLeft);
									writer.WriteString("+");
									writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
								else
								{
									writer.WriteStartAttribute("margin-left", null);
									writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
									writer.WriteEndAttribute();
								}
								useZeroIndent = false;
							}
							else
							{
								if (marginLeft != null)
								{
									writer.WriteAttributeString("margin-left", marginLeft);
									useZeroIndent = false;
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
								writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("margin-left", null);
								writer.WriteEntityRef("margin-left-page_" + (reader.tableTotal));
								writer.WriteEndAttribute();
							}
							useZeroIndent = false;
						}
						else
						{
							if (marginLeft != null)
							{
								writer.WriteAttributeString("margin-left", marginLeft);
								useZeroIndent = false;
							}
						}
					}


					// A right margin becomes the right attribute in fixed mode and margin-right
					// otherwise.
					if (positionMode == "fixed")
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

					// For absolute positioning, each margin attribute that
					// writer.writtenAttributes lists for this element gets the matching edge set
					// to 0pt.
					if (positionMode == "absolute")
					{

						if (writer.writtenAttributes.Contains("margin-top".ToString()) == true)
						{
							writer.WriteAttributeString("top", "0pt");
						}

						if (writer.writtenAttributes.Contains("margin-left".ToString()) == true)
						{
							writer.WriteAttributeString("left", "0pt");
						}

						if (writer.writtenAttributes.Contains("margin-bottom".ToString()) == true)
						{
							writer.WriteAttributeString("bottom", "0pt");
						}

						if (writer.writtenAttributes.Contains("margin-right".ToString()) == true)
						{
							writer.WriteAttributeString("right", "0pt");
						}
					}
				}
				// When no left offset was written, both indents are reset to 0pt on the container.
				if (useZeroIndent == true)
				{
					writer.WriteAttributeString("start-indent", "0pt");
					writer.WriteAttributeString("text-indent", "0pt");
				}
				// This inner fo:block is the first of the two extra elements closed when style is
				// present.
				writer.WriteStartElement("fo:block");
			}

			#endregion

			// Every shape, styled or not, ends up in a block, then an fo:instream-foreign-object
			// with content type xml/vml, then a v:group.
			writer.WriteStartElement("fo:block");
			writer.WriteAttributeString("font-size", "1pt");
			writer.WriteAttributeString("text-align", "left");
			writer.WriteAttributeString("text-align-last", "left");

			writer.WriteStartElement("fo:instream-foreign-object");
			writer.WriteAttributeString("content-type", "xml/vml");
			writer.WriteStartElement("v:group");
			writer.WriteAttributeString("default", "true");

			// Markup stored in reader.styleIndex under the type id is written raw into the same
			// v:group, ahead of the rewritten shape.
			if (shapeType != null && reader.styleIndex[shapeType] != null)
			{
				writer.WriteRaw((string)reader.styleIndex[shapeType]);
			}

			writer.WriteRaw(shapeXml);
			// These three closes match the group, the foreign object and the block. The two below
			// close the container and its inner block, and the last closes the fo:float.
			writer.WriteEndElement();
			writer.WriteEndElement();
			writer.WriteEndElement();
			if (style != null)
			{
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			if (isFloating == true)
			{
				writer.WriteEndElement();
			}
		}

		#region size
		/// <summary>
		/// Inches become whole points, rounded: for example, 1.5in gives 108pt. The value is parsed
		/// with a dot as the decimal separator, whatever the current culture. Any other value with
		/// a decimal point is cut to its integer part and labeled pt: 12.7 gives 12pt. A value with
		/// no unit gets px.
		/// </summary>
		protected string NormalizeLength(string length)
		{
			if (length.IndexOf("in") != -1)
			{
				length = length.Replace("in", "");
				length = length.Replace(",", ".");
				length = Convert.ToInt32(Convert.ToDouble(length, System.Globalization.CultureInfo.InvariantCulture) * 72).ToString() + "pt";
			}
			else
			{
				// A decimal value that is not in inches loses its unit as well as its fraction, so
				// 10.5px becomes 10pt.
				if (length.IndexOf(".") != -1)
				{
					length = length.Substring(0, length.IndexOf(".")) + "pt";
				}
				else
				{
					// Values already ending in pt are returned unchanged, so "50pt" stays "50pt"
					// and "50" becomes "50px".
					if (length.IndexOf("pt") == -1 && length.IndexOf("in") == -1)
					{
						length = length + "px";
					}
				}
			}
			return length;
		}
		#endregion


	}
}

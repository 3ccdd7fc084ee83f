/*
 * Converts one HTML element from an XmlReader into an XSL-FO table cell, writing through a
 * FoXmlWriter. The element's display and float styles decide whether a cell is opened, where it
 * sits in the row, and whether its content is wrapped in a one-item list with a circle bullet.
 * Child nodes are then read one at a time and dispatched by tag name to per-element converters,
 * with a shared children list recording what was emitted. When display is none, no cell is written
 * and every child goes to a separate buffered writer instead. The float found here goes back to
 * the caller through currentFloat, while previousFloat brings the neighbouring float in.
 */
using System;
using System.Xml;
using System.Collections;
namespace Dalronia.HtmlToFo
{
	internal class CellConverter
	{
		/// <summary>
		/// Reads from the reader's current element until an end tag whose local name is li in any
		/// case, or the end of input, leaving the reader on that end tag. column is compared with 0
		/// and used in the right-float numbering; previousFloat is only read, while currentFloat is
		/// assigned whenever the element is displayed.
		/// </summary>
		public static void WriteCell(XmlReader reader, FoXmlWriter writer, bool flag, int column, ArrayList siblings, ref string previousFloat, ref string currentFloat)
		{
			// The PopElement call at the end is the matching call; the method has no other exit,
			// so every path between the two runs to completion.
			writer.PushElement(reader.Name);
			string floatValue;
			bool hidden = false;
			// display is looked up in the inline style attribute first; only when that yields null
			// is the helper asked, with the reader and writer, for a value.
			string @style = StyleAttribute.GetAttribute(reader.GetAttribute("style"),@"display");

			if (@style == null)
			{
				@style = HtmlElementHelpers.GetAttributeValue(reader, writer, @"display");
			}
			// hidden and the later comparisons of style with "none" track the same condition: a
			// hidden element gets neither the cell nor the list wrapper.
			if (@style == @"none")
			{
				hidden = true;
			}
			
			// Set only when the list wrapper is opened below, so the end of the method knows it
			// must close five extra elements.
			bool listOpened = false;
			if (@style != @"none")
			{
				// CSS attributes are copied onto the cell right after it opens, before any child
				// content is written.
				writer.WriteStartElement(@"fo:table-cell");
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				floatValue = null;
				// Fixed upper column count from which right-floated cells are numbered backwards.
				int maxColumns = 100;
				string inlineStyle = reader.GetAttribute(@"style");

				if (inlineStyle != null)
				{
					// Constructed only for its effect on writer; the instance is not kept. Float
					// is then read from the same inline style, with the helper as fallback, in the
					// same way as display.
					new StyleAttribute(writer,inlineStyle);
					floatValue = StyleAttribute.GetAttribute(inlineStyle,@"float");
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				if (floatValue == null)
				{
					floatValue = HtmlElementHelpers.GetAttributeValue(reader, writer, @"float");
				}
				// Handed back to the caller by ref; null means the cell has no float.
				currentFloat = floatValue;

				// When previousFloat is null and column is not 0, the cell begins a new row in the
				// table.
				if ((previousFloat == null) && (column != 0))
				{
					writer.WriteAttributeString(@"starts-row",@"true");
				}
				if (currentFloat == @"right")
				{
					// Right floats are numbered from the far end: column 0 gives column-number 100
					// and column 3 gives 97, so a right float with a higher column value lands
					// further left.
					int columnNumber = maxColumns - column;

					// A right float also begins a new row unless previousFloat is "left", which
					// lets a left-floated and a right-floated cell share one row.
					if ((column != 0) && (previousFloat != @"left"))
					{
						writer.WriteAttributeString(@"starts-row",@"true");
					}
					writer.WriteAttributeString(@"column-number", columnNumber.ToString());
				}
				// Only content with no float gets the bullet wrapper: a block, a list-block and a
				// list-item, then a label holding the bullet and a body block that receives the
				// children.
				if(currentFloat== null)
				{

					writer.WriteStartElement(@"fo:block");
					writer.WriteStartElement(@"fo:list-block");
					writer.WriteStartElement(@"fo:list-item");
					writer.WriteStartElement(@"fo:list-item-label");
					// label-end() and body-start() are XSL-FO functions that size the label and
					// body from the list's provisional distances.
					writer.WriteAttributeString(@"end-indent","label-end()");
					string color = HtmlElementHelpers.GetAttributeValue(reader, writer, @"color");
					writer.WriteStartElement(@"fo:inline");
					writer.WriteAttributeString(@"margin-left", @"10pt");

					// The bullet colour falls back to black when the helper finds no color value.
					if (color == null)
					{
						HtmlElementHelpers.WriteCircleBullet(writer,@"black");
					}
					else
					{
						HtmlElementHelpers.WriteCircleBullet(writer, color);
					}

					// These two calls close the inline and the list-item-label; list-item-body and
					// its block stay open for the content.
					writer.WriteEndElement();

					writer.WriteEndElement();

					writer.WriteStartElement(@"fo:list-item-body");
					writer.WriteAttributeString(@"start-indent",@"body-start()");
					writer.WriteStartElement(@"fo:block");
					listOpened = true;

				}
				// Moves the reader back from its attributes to the element node after the
				// attribute lookups.
				reader.MoveToElement();
			}
			// Buffer for the content of a hidden element; it shares writer's contexts so
			// converters behave the same, but nothing in this method copies its output into
			// writer.
			System.IO.StringWriter hiddenOutput = new System.IO.StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
			// Names of emitted children in order, with "text" for text and entity nodes; each
			// converter also receives this list.
			ArrayList children = new ArrayList();

			// IsEmptyElement is only meaningful on the element node, so the reader is moved back
			// there even for hidden elements, which skipped the earlier call.
			reader.MoveToElement();
			// A self-closing element has no content, so the loop is skipped and only the wrapper
			// is written and closed.
			if (!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				// Each pass handles the current node; reading text can advance the reader, so the
				// same pass may also dispatch the node that follows.
				while (reader.Read())
				{
					// Stops before the per-node state is updated or anything is dispatched once
					// the li end tag is reached.
					if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals(@"li")))
					{
						break;
					}
					// Both values are updated from every node before it is dispatched.
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;
					// ReadString consumes the text run and leaves the reader on the next node,
					// which the checks below then examine in this same pass.
					if ((XmlNodeType.CDATA == reader.NodeType) || (XmlNodeType.Text == reader.NodeType))
					{
						if (!hidden)
						{
							writer.WriteString(reader.ReadString());
							children.Add(@"text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}
					// Entity references are decoded by name and wrapped in an inline that keeps
					// line feeds.
					if (XmlNodeType.EntityReference == reader.NodeType)
					{
						if (!hidden)
						{
							writer.WriteStartElement(@"fo:inline");
							writer.WriteAttributeString(@"linefeed-treatment", @"preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							children.Add(@"text");
						}
						else
						{
							hiddenWriter.WriteStartElement(@"fo:inline");
							hiddenWriter.WriteAttributeString(@"linefeed-treatment", @"preserve");
							hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							hiddenWriter.WriteEndElement();
						}
					}
					// Repeated because reading text above may have stopped on the li end tag.
					if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals(@"li")))
					{
						break;
					}
					// Matching uses the lower-cased local name, so tag case in the source does not
					// matter. Each case has the same shape: visible content goes to writer and is
					// recorded in children, while hidden content goes to hiddenWriter and is not
					// recorded. Names with no case produce no output.
					switch(reader.LocalName.ToLower())
					{
						case @"abbr":
							if (hidden == false)
							{
								ElementConverter.ConvertElement(reader, writer, children);
								children.Add(@"abbr");
							}
							else
							{
								ElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"acronym":
							if (hidden == false)
							{
								ElementConverter2.ConvertElement(reader, writer, children);
								children.Add(@"acronym");
							}
							else
							{
								ElementConverter2.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"br":
							if (hidden == false)
							{
								BrConverter.Convert(reader, writer, children);
								children.Add(@"br");
							}
							else
							{
								BrConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"cite":
							if (hidden == false)
							{
								CiteConverter.WriteCite(reader, writer, children);
								children.Add(@"cite");
							}
							else
							{
								CiteConverter.WriteCite(reader, hiddenWriter, children);
							}
							break;
						case @"code":
							if (hidden == false)
							{
								ElementConverter3.Convert(reader, writer, children);
								children.Add(@"code");
							}
							else
							{
								ElementConverter3.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"dfn":
							if (hidden == false)
							{
								FoElementWriter.WriteElement(reader, writer, children);
								children.Add(@"dfn");
							}
							else
							{
								FoElementWriter.WriteElement(reader, hiddenWriter, children);
							}
							break;
						case @"em":
							if (hidden == false)
							{
								InlineTextConverter.ConvertElement(reader, writer, children);
								children.Add(@"em");
							}
							else
							{
								InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"kbd":
							if (hidden == false)
							{
								KbdElement.ConvertKbd(reader, writer, children);
								children.Add(@"kbd");
							}
							else
							{
								KbdElement.ConvertKbd(reader, hiddenWriter, children);
							}
							break;

						case @"q":
							if (hidden == false)
							{
								HtmlToFoConverter.ConvertElement(reader, writer, children);
								children.Add(@"q");
							}
							else
							{
								HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"samp":
							if (hidden == false)
							{
								ElementConverter4.ConvertElement(reader, writer, children);
								children.Add(@"samp");
							}
							else
							{
								ElementConverter4.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"span":
							if (hidden == false)
							{
								StyledElementConverter.ConvertElement(reader, writer, children);
								children.Add(@"span");
							}
							else
							{
								StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"strong":
							if (hidden == false)
							{
								BlockElementConverter.Convert(reader, writer, children);
								children.Add(@"strong");
							}
							else
							{
								BlockElementConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"var":
							if (hidden == false)
							{
								ElementConverter5.Convert(reader, writer, children);
								children.Add(@"var");
							}
							else
							{
								ElementConverter5.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"b":
							if (hidden == false)
							{
								BoldElementConverter.ConvertElement(reader, writer, children);
								children.Add(@"b");
							}
							else
							{
								BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"big":
							if (hidden == false)
							{
								ElementConverter6.ConvertElement(reader, writer, children);
								children.Add(@"big");
							}
							else
							{
								ElementConverter6.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"i":
							if (hidden == false)
							{
								BlockElementConverter2.Convert(reader, writer, children);
								children.Add(@"i");
							}
							else
							{
								BlockElementConverter2.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"small":
							if (hidden == false)
							{
								SmallElement.Convert(reader, writer, children);
								children.Add(@"small");
							}
							else
							{
								SmallElement.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"sub":
							if (hidden == false)
							{
								SubscriptConverter.ConvertElement(reader, writer, children);
								children.Add(@"sub");
							}
							else
							{
								SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"sup":
							if (hidden == false)
							{
								SuperscriptConverter.ConvertElement(reader, writer, children);
								children.Add(@"sup");
							}
							else
							{
								SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"tt":
							if (hidden == false)
							{
								TeletypeConverter.RenderTeletype(reader, writer, children);
								children.Add(@"tt");
							}
							else
							{
								TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
							}
							break;
						case @"del":
							if (hidden == false)
							{
								DelElementConverter.ConvertDelElement(reader, writer, children);
								children.Add(@"del");
							}
							else
							{
								DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
							}
							break;
						case @"ins":
							if (hidden == false)
							{
								InsConverter.ConvertInlineElement(reader, writer, children);
								children.Add(@"ins");
							}
							else
							{
								InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
							}
							break;
						case @"bdo":
							if (hidden == false)
							{
								BdoConverter.ConvertBdo(reader, writer, children);
								children.Add(@"bdo");
							}
							else
							{
								BdoConverter.ConvertBdo(reader, hiddenWriter, children);
							}
							break;
						case @"img":
							if (hidden == false)
							{
								ImageConverter.Convert(reader, writer, children);
								children.Add(@"img");
							}
							else
							{
								ImageConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"a":
							if (hidden == false)
							{
								AnchorConverter.Convert(reader, writer, children);
								children.Add(@"a");
							}
							else
							{
								AnchorConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"p":
							if (hidden == false)
							{
								ParagraphHandler.Convert(reader, writer, children);
								children.Add(@"p");
							}
							else
							{
								ParagraphHandler.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"pre":
							if (hidden == false)
							{
								BlockConverter.ConvertElement(reader, writer, children);
								children.Add(@"pre");
							}
							else
							{
								BlockConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"div":
							if (hidden == false)
							{
								DivConverter.RenderBlock(reader, writer, children);
								children.Add(@"div");
							}
							else
							{
								DivConverter.RenderBlock(reader, hiddenWriter, children);
							}
							break;
						case @"blockquote":
							if (hidden == false)
							{
								BlockConverter2.ConvertBlock(reader, writer, children);
								children.Add(@"blockquote");
							}
							else
							{
								BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
							}
							break;
						case @"address":
							if (hidden == false)
							{
								AddressConverter.ConvertElement(reader, writer, children);
								children.Add(@"address");
							}
							else
							{
								AddressConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"hr":
							if (hidden == false)
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
								children.Add(@"hr");
							}
							else
							{
								HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
							}
							break;
						case @"table":
							if (hidden == false)
							{
								TableConverter.ConvertElement(reader, writer, children);
								children.Add(@"table");
							}
							else
							{
								TableConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"h1":
							if (hidden == false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, @"h1", children);
								children.Add(@"h1");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, @"h1", children);
							}
							break;
						case @"h2":
							if (hidden == false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, @"h2", children);
								children.Add(@"h2");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, @"h2", children);
							}
							break;
						case @"h3":	
							if (hidden == false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, @"h3", children);
								children.Add(@"h3");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, @"h3", children);
							}
							break;
						case @"h4":
							if (hidden == false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, @"h4", children);
								children.Add(@"h4");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, @"h4", children);
							}
							break;
						case @"h5":
							if (hidden == false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, @"h5", children);
								children.Add(@"h5");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, @"h5", children);
							}
							break;
						case @"h6":	
							if (hidden == false)
							{
								BlockElementWriter.WriteBlockElement(reader, writer, @"h6", children);
								children.Add(@"h6");
							}
							else
							{
								BlockElementWriter.WriteBlockElement(reader, hiddenWriter, @"h6", children);
							}
							break;
						case @"ol":	
							if (hidden == false)
							{
								OrderedListHandler.Convert(reader, writer, children);
								children.Add(@"ol");
							}
							else
							{
								OrderedListHandler.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"ul":	
							if (hidden == false)
							{
								UnorderedListConverter.RenderUnorderedList(reader, writer, children);
								children.Add(@"ul");
							}
							else
							{
								UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
							}
							break;
						case @"dl":	
							if (hidden == false)
							{
								DefinitionListConverter.RenderDefinitionList(reader, writer, children);
								children.Add(@"dl");
							}
							else
							{
								DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
							}
							break;
						case @"script":	
							if (hidden == false)
							{
								// The script converter takes no children list, so it cannot
								// consult what was emitted before it.
								ScriptConverter.ConvertScript(reader, writer);
								children.Add(@"script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader, hiddenWriter);
							}
							break;
						case @"font":	
							if (hidden == false)
							{
								FontConverter.Convert(reader, writer, children);
								children.Add(@"font");
							}
							else
							{
								FontConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						case @"form":	
							if (hidden == false)
							{
								HtmlElementConverter.ConvertElement(reader, writer, children);
								children.Add(@"form");
							}
						else
							{
								HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						case @"label":	
							if (hidden == false)
							{
								LabelElement.ConvertLabel(reader, writer, children);
								children.Add(@"label");
							}
							else
							{
								LabelElement.ConvertLabel(reader, hiddenWriter, children);
							}
							break;
						case @"input":	
							if (hidden == false)
							{
								// The converter reports through isFileInput whether the field
								// needs a browse button; if so, a grey outset inline reading
								// "Browse..." follows it.
								bool isFileInput = false;
								InputConverter.Convert(reader, writer, ref isFileInput);
								if(isFileInput == true)
								{
									writer.WriteStartElement(@"fo:inline");
									writer.WriteAttributeString(@"margin-left",@"2pt");
									writer.WriteAttributeString(@"margin-right",@"2pt");
									writer.WriteAttributeString(@"background","lightgrey");
									writer.WriteAttributeString(@"border",@"1pt lightgrey outset");
									writer.WriteString(@"Browse...");
									writer.WriteEndElement();
								}
								children.Add(@"input");
							}
							else
							{
								// The flag is required by the call but is not read for hidden
								// content, so no button is written.
								bool ignored=false;
								InputConverter.Convert(reader, hiddenWriter, ref ignored);
							}
							break;
						case @"textarea":
							if (hidden == false)
							{
								TextAreaConverter.Convert(reader, writer, children);
								children.Add(@"textarea");
							}
							else
							{
								TextAreaConverter.Convert(reader, hiddenWriter, children);
							}
							break;
					}
				}
				// Runs once the loop ends, whether at the li end tag or at the end of input.
				writer.ResetState();
			}

			// With no list wrapper, this closes the table-cell. With one, this call and the five
			// below close, innermost first, the body block, list-item-body, list-item, list-block,
			// the outer block and the table-cell.
			if (@style != @"none")
			{
				writer.WriteEndElement();
			}
			// listOpened can only be true when style is not none, so this always follows the close
			// above.
			if (listOpened)
			{
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			// Matches the PushElement at the start of the method.
			writer.PopElement();
		}
	}
}

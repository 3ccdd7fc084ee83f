/*
 * Converts an HTML definition list into XSL-FO, reading the source with an XmlReader and writing
 * through an FoXmlWriter. The CSS display value picks the wrapper: an fo:inline for "inline", none
 * for "none", and otherwise an fo:block or an fo:block-container holding an inner fo:block. It
 * then reads nodes up to the closing dl tag, writes text and entities itself, and passes dt, dd,
 * li, script, font and form-control elements to their converters. Content of a hidden list is
 * written to a separate writer over an in-memory buffer, so the reader still moves past it while
 * the main output gets none of it.
 */
namespace Dalronia.HtmlToFo
{
	using System;
	using System.Text;
	using System.IO;
	using System.Collections;
	internal class DefinitionListConverter
	{
		public DefinitionListConverter()
		{
		}

		/// <summary>
		/// On return the reader sits on the closing dl tag, or on the element itself when it is
		/// empty; siblings is the parent's record of children written so far and reaches only
		/// WriteSpacing here.
		/// </summary>
		public static void RenderDefinitionList(System.Xml.XmlReader reader, FoXmlWriter writer, System.Collections.ArrayList siblings)
		{
			writer.PushElement(reader.Name);
			bool useContainer = false;
			bool hidden = false;
			string display;
			// A display value in the inline style wins, and GetAttributeValue is asked only when
			// the style has none.
			display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
			if(display == null)
			{
				display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
			}
			if(display == "none")
			{
				hidden = true;
			}
			string value, style, attribute;
			if(display == "inline")
			{
				writer.WriteStartElement("fo:inline");
				value = null;
				value = reader.GetAttribute("id");
				if(value != null)
				{
					writer.WriteAttributeString("id", value);
				}
				value = reader.GetAttribute("lang");
				if(value != null)
				{
					// Hyphens in the lang code become spaces, so "en-US" is written as language
					// "en US".
					value = value.Replace("-", " ");
					writer.WriteAttributeString("language", value);
				}
				value = reader.GetAttribute("dir");
				if(value != null)
				{
					writer.WriteAttributeString("dir", value);
				}
				value = reader.GetAttribute("xml:lang");
				if(value != null)
				{
					writer.WriteAttributeString("xml:lang", value);
				}
				value = reader.GetAttribute("style");
				if(value != null)
				{
					new StyleAttribute(writer, value);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				HtmlElementHelpers.WriteSpacing(writer, siblings);
			}
			else if(display != "none")
			{
				style = reader.GetAttribute("style");
				// Either test can switch the wrapper to fo:block-container, which then gets
				// overflow and top attributes and an inner fo:block that takes the content.
				if(StyleAttribute.NeedsBlockContainer(style, reader, writer)) 
					useContainer = true;
				if(StyleAttribute.HasOverflow(style, reader, writer)) 
					useContainer = true;
				if(useContainer)
				{
					writer.WriteStartElement("fo:block-container");
				}
				else
				{
					writer.WriteStartElement("fo:block");
				}
				attribute = null;
				attribute = reader.GetAttribute("id");
				if(attribute != null)
				{
					writer.WriteAttributeString("id", attribute);
				}
				attribute = reader.GetAttribute("lang");
				if(attribute != null)
				{
					attribute = attribute.Replace("-", " ");
					writer.WriteAttributeString("language", attribute);
				}
				attribute = reader.GetAttribute("dir");
				if(attribute != null)
				{
					writer.WriteAttributeString("dir", attribute);
				}
				attribute = reader.GetAttribute("xml:lang");
				if(attribute != null)
				{
					writer.WriteAttributeString("xml:lang", attribute);
				}
				attribute = reader.GetAttribute("style");
				if(attribute != null)
				{
					new StyleAttribute(writer, attribute);
				}
				HtmlElementHelpers.CopyCssAttributes(reader, writer);
				HtmlElementHelpers.WriteSpacing(writer, siblings);
				// These attributes are written before the inner fo:block starts, so they land on
				// the container and not on the block.
				if(useContainer)
				{
					writer.WriteAttributeString("overflow", "visible");
					writer.WriteAttributeString("top", "100%");
				}
				if(useContainer)
				{
					writer.WriteStartElement("fo:block");
				}
			}
			// Hidden content is rendered into this writer, which shares the main writer's
			// conversion and render contexts, so child converters still consume their nodes
			// normally.
			System.IO.StringWriter hiddenOutput = new System.IO.StringWriter();
			FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
			System.Collections.ArrayList children = new System.Collections.ArrayList();
			// MoveToElement returns from any attribute node to the element itself, where
			// IsEmptyElement is meaningful; an empty dl skips the loop but its wrappers are still
			// closed below.
			reader.MoveToElement();
			if(!reader.IsEmptyElement)
			{
				writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				while(reader.Read() && (reader.NodeType != System.Xml.XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("dl")))
				{
					writer.PageNumber = writer.GetLineNumber(reader);
					writer.Anchor = reader.Name;
					// ReadString consumes the text and leaves the reader on the next markup node;
					// the later checks are separate ifs, so that node is handled in this same
					// pass.
					if(System.Xml.XmlNodeType.CDATA == reader.NodeType || System.Xml.XmlNodeType.Text == reader.NodeType)
					{
						if(!hidden)
						{
							writer.WriteString(reader.ReadString());
							children.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}
					if(System.Xml.XmlNodeType.EntityReference == reader.NodeType)
					{
						if(!hidden)
						{
							writer.WriteStartElement("fo:inline");
							writer.WriteAttributeString("linefeed-treatment", "preserve");
							writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							writer.WriteEndElement();
							children.Add("text");
						}
						else
						{
							hiddenWriter.WriteStartElement("fo:inline");
							hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
							hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
							hiddenWriter.WriteEndElement();
						}
					}
					// Needed because ReadString may have stopped on the closing dl tag, and the
					// next Read would otherwise step past it.
					if(reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("dl"))
					{
						break;
					}
					// Child names go into children only on the visible path, so hidden nodes never
					// count as siblings for later converters.
					switch (reader.LocalName.ToLower())
					{
						case "dt" :
						{
							if(!hidden)
							{
								StyledElementConverter2.ConvertStyled(reader, writer, children);
								children.Add("dt");
							}
							else
							{
								StyledElementConverter2.ConvertStyled(reader, hiddenWriter, children);
							}
							break;
						}

						case "dd" :
						{
							if(!hidden)
							{
								BlockContentConverter.Convert(reader, writer, children);
								children.Add("dd");
							}
							else
							{
								BlockContentConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						}

						case "li" :
						{
							if(!hidden)
							{
								// A stray li has no enclosing list here, so it gets its own
								// fo:list-block; the hidden path writes it without that wrapper.
								writer.WriteStartElement("fo:list-block");
								ListItemWriter.WriteListItem(reader, writer, true, 0, children);
								writer.WriteEndElement();
								children.Add("li");
							}
							else
							{
								ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
							}
							break;
						}

						case "script" :
						{
							if(!hidden)
							{
								ScriptConverter.ConvertScript(reader, writer);
								children.Add("script");
							}
							else
							{
								ScriptConverter.ConvertScript(reader, hiddenWriter);
							}
							break;
						}

						case "font" :
						{
							if(!hidden)
							{
								FontConverter.Convert(reader, writer, children);
								children.Add("font");
							}
							else
							{
								FontConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						}

						case "form" :
						{
							if(!hidden)
							{
								HtmlElementConverter.ConvertElement(reader, writer, children);
								children.Add("form");
							}
							else
							{
								HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
							}
							break;
						}

						case "label" :
						{
							if(!hidden)
							{
								LabelElement.ConvertLabel(reader, writer, children);
								children.Add("label");
							}
							else
							{
								LabelElement.ConvertLabel(reader, hiddenWriter, children);
							}
							break;
						}

						case "input" :
						{
							if(!hidden)
							{
								bool browseButton = false;
								InputConverter.Convert(reader, writer, ref browseButton);
								// When InputConverter sets the flag, a grey inline with an outset
								// border reading "Browse..." is written right after the control.
								if(browseButton)
								{
									writer.WriteStartElement("fo:inline");
									writer.WriteAttributeString("margin-left", "2pt");
									writer.WriteAttributeString("margin-right", "2pt");
									writer.WriteAttributeString("background", "lightgrey");
									writer.WriteAttributeString("border", "1pt lightgrey outset");
									writer.WriteString("Browse...");
									writer.WriteEndElement();
								}
								children.Add("input");
							}
							else
							{
								bool hiddenBrowseButton = false;
								InputConverter.Convert(reader, hiddenWriter, ref hiddenBrowseButton);
							}
							break;
						}

						case "textarea" :
						{
							if(!hidden)
							{
								TextAreaConverter.Convert(reader, writer, children);
								children.Add("textarea");
							}
							else
							{
								TextAreaConverter.Convert(reader, hiddenWriter, children);
							}
							break;
						}
					}
				}
				writer.ResetState();
			}
			// Closing mirrors the opening: this closes the fo:inline, the fo:block, or the inner
			// block of a container, and the next end closes the container; display none opened
			// nothing.
			if(display != "none")
			{
				writer.WriteEndElement();
			}
			if(useContainer)
			{
				writer.WriteEndElement();
			}
			writer.PopElement();
		}
	}
}

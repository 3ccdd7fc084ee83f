/*
 * Converts one HTML form element read from an XmlReader, with everything up to its closing form
 * tag, into XSL-FO written through an FoXmlWriter. The element's display value, from its inline
 * style or else from the loaded style sheets, decides whether it opens an fo:inline, an fo:block,
 * an fo:block-container around an fo:block, or nothing at all for display:none. Child nodes are
 * then read one at a time and dispatched by lowercase local name to per-element converters. These
 * converters share the same reader, so each one advances it past the content it consumes. For a
 * hidden form the same converters still run, but they write into a separate in-memory writer that
 * is never copied back, so the reader stays in step while none of that output reaches
 * styleManager.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Converts a form element and its content to XSL FO.
	/// </summary>
	internal class HtmlElementConverter
	{
		#region Constructor

		/// <summary>
		/// Has no state; the conversion entry point is static, so no instance is needed to call it.
		/// </summary>
		public HtmlElementConverter()
		{
		}

		#endregion

		#region Methods
		#region Public

		/// <summary>
		/// Expects the reader on the form's start tag or on one of its attributes (see
		/// MoveToElement below). It returns with the reader on the first closing form tag it meets,
		/// or at end of input. The wrapper elements this method opens are closed before it returns.
		/// </summary>
		public static void ConvertElement(XmlReader reader
			, FoXmlWriter styleManager

			, ArrayList parentLineage
			)
		{
			// Balanced by PopElement at the end of the method, which runs for empty, hidden and
			// visible forms alike.
			styleManager.PushElement(reader.Name);

			// Set only in the block branch; it decides both the extra fo:block-container wrapper
			// and the second WriteEndElement at the end.
			bool useBlockContainer = false;

			// When true, no FO wrapper is opened and every child converter writes to writerPreview
			// instead of styleManager.
			bool noDisplay = false;

			// The inline style attribute takes precedence: the style sheet is consulted only when
			// the style attribute yields no display value. For example, style="display:inline"
			// selects the inline branch whatever the style sheet says.
			String display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");

			if (display == null)
			{
				// check the style sheet for the display property
				display = HtmlElementHelpers.GetAttributeValue(reader, styleManager, "display");
			}

			// Only the exact lowercase value "none" hides the element. Apart from "inline", every
			// other value, including null, "block" or "table", takes the block branch below.
			if (display == "none")
			{
				noDisplay = true;
			}
			// inline display

			if (display == "inline")
			{
				// Inline display opens an fo:inline and never gets a block container, because the
				// container checks run only in the else branch.
				styleManager.WriteStartElement("fo:inline");

				String applicationValue = null;

				applicationValue = reader.GetAttribute("id");

				if (applicationValue != null)
				{
					styleManager.WriteAttributeString("id", applicationValue);
				}

				applicationValue = reader.GetAttribute("lang");

				if (applicationValue != null)
				{
					// The FO language property gets the lang value with hyphens turned into
					// spaces, so lang="en-US" is written as language="en US"; xml:lang below is
					// passed through unchanged.
					applicationValue = applicationValue.Replace("-", " ");
					styleManager.WriteAttributeString("language", applicationValue);
				}

				applicationValue = reader.GetAttribute("dir");
				if (applicationValue != null)
				{
					styleManager.WriteAttributeString("dir", applicationValue);
				}

				applicationValue = reader.GetAttribute("xml:lang");
				if (applicationValue != null)
				{
					styleManager.WriteAttributeString("xml:lang", applicationValue);
				}


				// add a style attribute
				applicationValue = reader.GetAttribute("style");
				if (applicationValue != null)
				{
					// The new instance is not stored, so this call matters only for what the
					// constructor does with styleManager while the fo:inline start tag is still
					// open.
					new StyleAttribute(styleManager, applicationValue);
				}

				// add the style attributes from the external style sheet
				HtmlElementHelpers.CopyCssAttributes(reader, styleManager);
			}
			else
			{

				// Block element
				if (noDisplay == false)
				{
					// Read once and reused for both container checks.
					String elementStyle = reader.GetAttribute("style");

					// The two checks are OR-ed: either a style that needs a block container or one
					// with overflow switches to the fo:block-container form.
					if (StyleAttribute.NeedsBlockContainer(elementStyle, reader, styleManager))
					{
						useBlockContainer = true;
					}

					if (StyleAttribute.HasOverflow(elementStyle, reader, styleManager))
					{
						useBlockContainer = true;
					}

					// alternate block container elements
					if (useBlockContainer)
					{
                        styleManager.WriteStartElement("fo:block-container");
					}
                    else
                    {
                        styleManager.WriteStartElement("fo:block");
                    }

                    String applicationValue = null;

                    applicationValue = reader.GetAttribute("id");

                    if (applicationValue != null)
                    {
                        styleManager.WriteAttributeString("id", applicationValue);
                    }

                    applicationValue = reader.GetAttribute("lang");

                    if (applicationValue != null)
                    {
                        applicationValue = applicationValue.Replace("-", " ");
                        styleManager.WriteAttributeString("language", applicationValue);
                    }

                    applicationValue = reader.GetAttribute("dir");
                    if (applicationValue != null)
                    {
                        styleManager.WriteAttributeString("dir", applicationValue);
                    }

                    applicationValue = reader.GetAttribute("xml:lang");
                    if (applicationValue != null)
                    {
                        styleManager.WriteAttributeString("xml:lang", applicationValue);
                    }


                    // add a style attribute
                    applicationValue = reader.GetAttribute("style");
                    if (applicationValue != null)
                    {
                        new StyleAttribute(styleManager, applicationValue);
                    }

					// add the style attributes from the external style sheet
					HtmlElementHelpers.CopyCssAttributes(reader, styleManager);

					// Written after the copied style and CSS attributes, and necessarily before
					// the inner fo:block is started, since attributes can only be added while this
					// start tag is still open.
					if (useBlockContainer)
					{
                        styleManager.WriteAttributeString("overflow", "visible"); // not in spec
						styleManager.WriteAttributeString("top", "100%");
					}

					if (useBlockContainer)
					{
                        // The inner fo:block holds the content; the end of the method closes it
                        // first and then the container.
                        styleManager.WriteStartElement("fo:block");
					}

				}

			} // the else, exclude from style="display:none"


			// Sink for hidden content. It has the same conversion and render contexts as
			// styleManager but is backed by a StringWriter that this method never reads, so
			// converters can consume hidden children without their output reaching the real
			// document.
			StringWriter writerSuppress = new StringWriter();
			FoXmlWriter writerPreview = new FoXmlWriter(writerSuppress, styleManager.ConversionContext, styleManager.RenderContext);

			// This is the array list that is passed to all children
			// this goes down one level to the endElement of this level, then pops off

			ArrayList directLineage = new ArrayList();

			// Moves back from any attribute to the element node, because IsEmptyElement is false
			// on an attribute node. Without this, an empty form read while on an attribute would
			// enter the loop and keep reading past it until some later closing form tag.
			reader.MoveToElement();
            // For an empty form the loop, LoadStylesheets and ResetState are all skipped, but the
            // wrapper opened above is still closed below, giving an empty fo:block or fo:inline.
            if (!reader.IsEmptyElement)
            {

                styleManager.LoadStylesheets(reader);

			styleManager.GetLineNumber(reader);

            // Each iteration handles the current node; nodes already consumed by a converter or by
            // ReadString are not seen again here.
            while (reader.Read())
            {
			// The local name is lowercased, so </FORM> also ends the loop. Because "form" has no
			// case in the switch, the first closing form tag met ends the loop.
			if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().ToLower().Equals("form")))
			{
				break;
			}

			// PageNumber receives the reader's line number and Anchor the node's name, refreshed
			// for every node before it is dispatched.
			styleManager.PageNumber = styleManager.GetLineNumber(reader);
			styleManager.Anchor = reader.Name;

			// ReadString returns the run of text and leaves the reader on the next non-text node,
			// so the checks that follow in this same iteration look at that next node rather than
			// the text.
			if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType)
			{
				if (noDisplay == false)
				{
					styleManager.WriteString(reader.ReadString());
					// Only visible children are recorded in directLineage, with text recorded as
					// "text"; hidden ones leave the list unchanged.
					directLineage.Add("text");
				}
				else
				{
					// Hidden text still goes through ReadString so the reader advances exactly as
					// it would for visible text.
					writerPreview.WriteString(reader.ReadString());
				}
			}

			// An entity reference is decoded from its name and wrapped in an fo:inline with
			// linefeed-treatment="preserve", so line breaks in the decoded value survive layout.
			if (XmlNodeType.EntityReference == reader.NodeType)
			{
				if (noDisplay == false)
				{
					styleManager.WriteStartElement("fo:inline");
					styleManager.WriteAttributeString("linefeed-treatment", "preserve");
					styleManager.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
					styleManager.WriteEndElement();
					directLineage.Add("text");
				}
				else
				{
					writerPreview.WriteStartElement("fo:inline");
					writerPreview.WriteAttributeString("linefeed-treatment", "preserve");
					writerPreview.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
					writerPreview.WriteEndElement();
				}
			}
			// Repeated because ReadString above may have moved the reader onto the closing form
			// tag. Without this check, that tag would fall through the switch and the next Read
			// would step past the form's end.
			if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.ToLower().Equals("form")))
			{
				break;
			}

			// Inline elements
			switch (reader.LocalName.ToLower())
			{
				// Every case follows one pattern. When visible, the converter writes to
				// styleManager and the element name is appended to directLineage after it returns;
				// when hidden, the same converter writes to writerPreview and nothing is recorded.
				// Names without a case are skipped and the loop reads on.
				case "abbr":
					if (noDisplay == false)
					{
						ElementConverter.ConvertElement(reader, styleManager, directLineage);
						// Appended after conversion, so a child's converter sees only its earlier
						// siblings in the list, never itself.
						directLineage.Add("abbr");
					}
					else
					{
						ElementConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "acronym":
					if (noDisplay == false)
					{
						ElementConverter2.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("acronym");
					}
					else
					{
						ElementConverter2.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "br":
					if (noDisplay == false)
					{
						BrConverter.Convert(reader, styleManager, directLineage);
						directLineage.Add("br");
					}
					else
					{
						BrConverter.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "cite":
					if (noDisplay == false)
					{
						CiteConverter.WriteCite(reader, styleManager, directLineage);
						directLineage.Add("cite");
					}
					else
					{
						CiteConverter.WriteCite(reader, writerPreview, directLineage);
					}
					break;
				case "code":
					if (noDisplay == false)
					{
						ElementConverter3.Convert(reader, styleManager, directLineage);
						directLineage.Add("code");
					}
					else
					{
						ElementConverter3.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "dfn":
					if (noDisplay == false)
					{
						FoElementWriter.WriteElement(reader, styleManager, directLineage);
						directLineage.Add("dfn");
					}
					else
					{
						FoElementWriter.WriteElement(reader, writerPreview, directLineage);
					}
					break;
				case "em":
					if (noDisplay == false)
					{
						InlineTextConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("em");
					}
					else
					{
						InlineTextConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "kbd":
					if (noDisplay == false)
					{
						KbdElement.ConvertKbd(reader, styleManager, directLineage);
						directLineage.Add("kbd");
					}
					else
					{
						KbdElement.ConvertKbd(reader, writerPreview, directLineage);
					}
					break;
				case "q":
					if (noDisplay == false)
					{
						HtmlToFoConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("q");
					}
					else
					{
						HtmlToFoConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "samp":
					if (noDisplay == false)
					{
						ElementConverter4.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("samp");
					}
					else
					{
						ElementConverter4.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "span":
					if (noDisplay == false)
					{
						StyledElementConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("span");
					}
					else
					{
						StyledElementConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "strong":
					if (noDisplay == false)
					{
						BlockElementConverter.Convert(reader, styleManager, directLineage);
						directLineage.Add("strong");
					}
					else
					{
						BlockElementConverter.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "var":
					if (noDisplay == false)
					{
						ElementConverter5.Convert(reader, styleManager, directLineage);
						directLineage.Add("var");
					}
					else
					{
						ElementConverter5.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "b":
					if (noDisplay == false)
					{
						BoldElementConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("b");
					}
					else
					{
						BoldElementConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "big":
					if (noDisplay == false)
					{
						ElementConverter6.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("big");
					}
					else
					{
						ElementConverter6.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "i":
					if (noDisplay == false)
					{
						BlockElementConverter2.Convert(reader, styleManager, directLineage);
						directLineage.Add("i");
					}
					else
					{
						BlockElementConverter2.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "small":
					if (noDisplay == false)
					{
						SmallElement.Convert(reader, styleManager, directLineage);
						directLineage.Add("small");
					}
					else
					{
						SmallElement.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "sub":
					if (noDisplay == false)
					{
						SubscriptConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("sub");
					}
					else
					{
						SubscriptConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "sup":
					if (noDisplay == false)
					{
						SuperscriptConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("sup");
					}
					else
					{
						SuperscriptConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "tt":
					if (noDisplay == false)
					{
						TeletypeConverter.RenderTeletype(reader, styleManager, directLineage);
						directLineage.Add("tt");
					}
					else
					{
						TeletypeConverter.RenderTeletype(reader, writerPreview, directLineage);
					}
					break;
				case "del":
					if (noDisplay == false)
					{
						DelElementConverter.ConvertDelElement(reader, styleManager, directLineage);
						directLineage.Add("del");
					}
					else
					{
						DelElementConverter.ConvertDelElement(reader, writerPreview, directLineage);
					}
					break;
				case "ins":
					if (noDisplay == false)
					{
						InsConverter.ConvertInlineElement(reader, styleManager, directLineage);
						directLineage.Add("ins");
					}
					else
					{
						InsConverter.ConvertInlineElement(reader, writerPreview, directLineage);
					}
					break;
				case "bdo":
					if (noDisplay == false)
					{
						BdoConverter.ConvertBdo(reader, styleManager, directLineage);
						directLineage.Add("bdo");
					}
					else
					{
						BdoConverter.ConvertBdo(reader, writerPreview, directLineage);
					}
					break;
				case "img":
					if (noDisplay == false)
					{
						ImageConverter.Convert(reader, styleManager, directLineage);
						directLineage.Add("img");
					}
					else
					{
						ImageConverter.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "a":
					if (noDisplay == false)
					{
						AnchorConverter.Convert(reader, styleManager, directLineage);
						directLineage.Add("a");
					}
					else
					{
						AnchorConverter.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "p":
					if (noDisplay == false)
					{
						ParagraphHandler.Convert(reader, styleManager, directLineage);
						directLineage.Add("p");
					}
					else
					{
						ParagraphHandler.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "pre":
					if (noDisplay == false)
					{
						BlockConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("pre");
					}
					else
					{
						BlockConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "div":
					if (noDisplay == false)
					{
						DivConverter.RenderBlock(reader, styleManager, directLineage);
						directLineage.Add("div");
					}
					else
					{
						DivConverter.RenderBlock(reader, writerPreview, directLineage);
					}
					break;
				case "blockquote":
					if (noDisplay == false)
					{
						BlockConverter2.ConvertBlock(reader, styleManager, directLineage);
						directLineage.Add("blockquote");
					}
					else
					{
						BlockConverter2.ConvertBlock(reader, writerPreview, directLineage);
					}
					break;
				case "address":
					if (noDisplay == false)
					{
						AddressConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("address");
					}
					else
					{
						AddressConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "hr":
					if (noDisplay == false)
					{
						HorizontalRuleWriter.WriteHorizontalRule(reader, styleManager, directLineage);
						directLineage.Add("hr");
					}
					else
					{
						HorizontalRuleWriter.WriteHorizontalRule(reader, writerPreview, directLineage);
					}
					break;
				case "table":
					if (noDisplay == false)
					{
						TableConverter.ConvertElement(reader, styleManager, directLineage);
						directLineage.Add("table");
					}
					else
					{
						TableConverter.ConvertElement(reader, writerPreview, directLineage);
					}
					break;
				case "h1":
					if (noDisplay == false)
					{
						// Headings h1 to h6 share one writer; the level is passed as a string, so
						// the cases differ only in that argument and in the lineage name.
						BlockElementWriter.WriteBlockElement(reader, styleManager, "h1", directLineage);
						directLineage.Add("h1");
					}
					else
					{
						BlockElementWriter.WriteBlockElement(reader, writerPreview, "h1", directLineage);
					}
					break;
				case "h2":
					if (noDisplay == false)
					{
						BlockElementWriter.WriteBlockElement(reader, styleManager, "h2", directLineage);
						directLineage.Add("h2");
					}
					else
					{
						BlockElementWriter.WriteBlockElement(reader, writerPreview, "h2", directLineage);
					}
					break;
				case "h3":
					if (noDisplay == false)
					{
						BlockElementWriter.WriteBlockElement(reader, styleManager, "h3", directLineage);
						directLineage.Add("h3");
					}
					else
					{
						BlockElementWriter.WriteBlockElement(reader, writerPreview, "h3", directLineage);
					}
					break;
				case "h4":
					if (noDisplay == false)
					{
						BlockElementWriter.WriteBlockElement(reader, styleManager, "h4", directLineage);
						directLineage.Add("h4");
					}
					else
					{
						BlockElementWriter.WriteBlockElement(reader, writerPreview, "h4", directLineage);
					}
					break;
				case "h5":
					if (noDisplay == false)
					{
						BlockElementWriter.WriteBlockElement(reader, styleManager, "h5", directLineage);
						directLineage.Add("h5");
					}
					else
					{
						BlockElementWriter.WriteBlockElement(reader, writerPreview, "h5", directLineage);
					}
					break;
				case "h6":
					if (noDisplay == false)
					{
						BlockElementWriter.WriteBlockElement(reader, styleManager, "h6", directLineage);
						directLineage.Add("h6");
					}
					else
					{
						BlockElementWriter.WriteBlockElement(reader, writerPreview, "h6", directLineage);
					}
					break;
				case "ol":
					if (noDisplay == false)
					{
						OrderedListHandler.Convert(reader, styleManager, directLineage);
						directLineage.Add("ol");
					}
					else
					{
						OrderedListHandler.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "ul":
					if (noDisplay == false)
					{
						UnorderedListConverter.RenderUnorderedList(reader, styleManager, directLineage);
						directLineage.Add("ul");
					}
					else
					{
						UnorderedListConverter.RenderUnorderedList(reader, writerPreview, directLineage);
					}
					break;
				case "dl":
					if (noDisplay == false)
					{
						DefinitionListConverter.RenderDefinitionList(reader, styleManager, directLineage);
						directLineage.Add("dl");
					}
					else
					{
						DefinitionListConverter.RenderDefinitionList(reader, writerPreview, directLineage);
					}
					break;
				case "li":
					if (noDisplay == false)
					{
						// A list item met directly inside the form has no list around it, so the
						// visible path wraps it in its own fo:list-block. Each such li becomes a
						// separate one-item list.
						styleManager.WriteStartElement("fo:list-block");
						ListItemWriter.WriteListItem(reader, styleManager, true, 0, directLineage);
						styleManager.WriteEndElement();
						directLineage.Add("li");
					}
					else
					{
						// The hidden path writes no fo:list-block wrapper around the item.
						ListItemWriter.WriteListItem(reader, writerPreview, true, 0, directLineage);
                    }
					break;
				case "input":
					if (noDisplay == false)
					{
						bool isFileElement = false;
						// InputConverter reports through isFileElement whether to add the browse
						// box below. The flag starts false for each input, so one input never
						// affects the next.
						InputConverter.Convert(reader, styleManager, ref isFileElement);
						if (isFileElement)
						{
							// Draws a static Browse... box beside the field, with a light grey
							// background, an outset border and 2pt side margins.
							styleManager.WriteStartElement("fo:inline");
							styleManager.WriteAttributeString("margin-left","2pt");
							styleManager.WriteAttributeString("margin-right","2pt");
							styleManager.WriteAttributeString("background","lightgrey");
							styleManager.WriteAttributeString("border","1pt lightgrey outset");
							styleManager.WriteString("Browse...");
							styleManager.WriteEndElement();
						}
						directLineage.Add("input");
					}
					else
					{
							// The flag is set but not checked here, so hidden inputs get no
							// Browse... box.
							bool isFileElement = false;
						InputConverter.Convert(reader, writerPreview, ref isFileElement);
					}
					break;
				case "label":
					if (noDisplay == false)
					{
						LabelElement.ConvertLabel(reader, styleManager, directLineage);
						directLineage.Add("label");
					}
					else
					{
						LabelElement.ConvertLabel(reader, writerPreview, directLineage);
					}
					break;
				case "script":
					if (noDisplay == false)
					{
						// Unlike the other converters, ScriptConverter receives no lineage.
						ScriptConverter.ConvertScript(reader, styleManager);
						directLineage.Add("script");
					}
					else
					{
						ScriptConverter.ConvertScript(reader, writerPreview);
					}
					break;
				case "font":
					if (noDisplay == false)
					{
						FontConverter.Convert(reader, styleManager, directLineage);
						directLineage.Add("font");
					}
					else
					{
						FontConverter.Convert(reader, writerPreview, directLineage);
					}
					break;
				case "textarea":
					if (noDisplay == false)
					{
						TextAreaConverter.Convert(reader, styleManager, directLineage);
						directLineage.Add("textarea");
					}
					else
					{
						TextAreaConverter.Convert(reader, writerPreview, directLineage);
					}
					break;
			}


		}

		// Runs once after the last child, only for non-empty forms, and before the wrappers are
		// closed below.
		styleManager.ResetState();

            }

		// Closes the fo:inline, or the fo:block (the inner one when a block container was used).
		// Nothing was opened for display:none, so nothing is closed.
		if (noDisplay == false)
		{
			styleManager.WriteEndElement();
		}

		// Then closes the fo:block-container itself, which is open only in the visible block case.
		if (useBlockContainer)
		{
			styleManager.WriteEndElement();
		}

		// Matches PushElement at the start of the method.
		styleManager.PopElement();
	}

		#endregion

		#endregion

	}
}

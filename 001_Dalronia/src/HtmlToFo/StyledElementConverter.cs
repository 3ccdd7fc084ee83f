/*
 * Converts one HTML element, read from an XmlReader, into XSL-FO on a FoXmlWriter, picking a
 * wrapper from its CSS display value and then walking its content. A display of block or list-item
 * gives fo:block, or an fo:block-container holding an inner fo:block when the style calls for one.
 * A display of none gives no wrapper and sends all content to a throwaway in-memory writer. Any
 * other value, or no value, gives fo:inline. Each child element is routed by its lower-cased local
 * name to a converter that consumes it from the same reader, and visible children are logged by
 * name in a shared list. The writer's element stack is pushed on entry and popped on exit, around
 * all the FO elements opened and closed here.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Forms;
using System.Security;
using System.EnterpriseServices;
using System.Timers;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// Its only member is the static ConvertElement below, which calls itself for nested span
	/// children.
	/// </summary>
	internal class StyledElementConverter
	{	 
	#region writeElement
	/// <summary>
	/// Expects the reader on the element's start tag or one of its attributes, and returns with it
	/// on a span end tag or at end of input. The caller appends this element's name to its own list
	/// after the call returns, as this method does for its children.
	/// </summary>
	public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList siblings)
    {
      // Paired with PopElement at the very end; both run whatever display value is chosen.
      writer.PushElement(reader.Name);
      // Set only on the block branch; it decides both the outer element opened and the extra end
      // call after the loop.
      bool useContainer = false;
      bool hidden = false;
      // The inline style wins, and the helper lookup is asked only when it yields null. If both
      // give null, display stays null, matches none of the cases below, and the element is written
      // as fo:inline.
      string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
      if (display == null)
      {
          display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
      }
			// A hidden element opens no FO wrapper. Its content is still read from the reader so
			// the stream stays in step, but it is written to hiddenWriter.
			if (display == "none")
			{
				hidden = true;
			}
      String blockAttr, inlineAttr;
			// list-item is treated exactly like block here and gets an fo:block, not an
			// fo:list-item.
			if ((display == "block" | display == "list-item"))
			{
        // Either check can turn the container on. Both get the raw style string, which is passed
        // as is even when the element has no style attribute.
        if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
        {
          useContainer = true;
        }
        if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
        {
            useContainer = true;
        }

        // With a container, two elements get opened: this one and the inner fo:block at the end of
        // this branch. The two end calls after the loop close them in reverse order.
        if (useContainer)
        {
          writer.WriteStartElement("fo:block-container");
        }
        else
        {
          writer.WriteStartElement("fo:block");
        }

        blockAttr = null;
        blockAttr = reader.GetAttribute("id");
        if (blockAttr != null)
        {
          writer.WriteAttributeString("id", blockAttr);
        }

        blockAttr = reader.GetAttribute("lang");				
  			if (blockAttr != null)
  			{
          // Hyphens become spaces, so lang="en-US" is written as language="en US". The xml:lang
          // value below is copied unchanged.
          blockAttr = blockAttr.Replace("-", " ");
  				writer.WriteAttributeString("language", blockAttr);
  			}

        blockAttr = reader.GetAttribute("dir");
        if (blockAttr != null)
        {
          writer.WriteAttributeString("dir", blockAttr);
        }

        blockAttr = reader.GetAttribute("xml:lang");
        if (blockAttr != null)
        {
          writer.WriteAttributeString("xml:lang", blockAttr);
        }

        blockAttr = reader.GetAttribute("style");
        if (blockAttr != null)
        {
          // The new object is not kept, so only what its constructor does to the writer has any
          // effect.
          new StyleAttribute(writer, blockAttr);
        }

        // CSS-derived attributes come after the style ones, and then a fixed font-family is added
        // whatever the style or CSS set.
        HtmlElementHelpers.CopyCssAttributes(reader, writer);
        writer.WriteAttributeString("font-family", "Times Roman");
        if (useContainer)
        {
          // These go on the block-container before the inner block opens, because an XmlWriter
          // takes attributes only while its start tag is still open.
          writer.WriteAttributeString("overflow", "visible");
          writer.WriteAttributeString("top", "100%");
        }
        if (useContainer)
        {
          // Content is written into this inner block, which the first end call after the loop
          // closes.
          writer.WriteStartElement("fo:block");
        }
      }
      else if (display != "none")
      {
        // Also reached when display is null or any value other than block, list-item or none, such
        // as inline.
        writer.WriteStartElement("fo:inline");

        inlineAttr = null;
        inlineAttr = reader.GetAttribute("id");
        if (inlineAttr != null)
        {
          writer.WriteAttributeString("id", inlineAttr);
        }

        // Same attribute copying as in the block branch, including the hyphen-to-space change for
        // lang.
        inlineAttr = reader.GetAttribute("lang");				
        if (inlineAttr != null)
        {
          inlineAttr = inlineAttr.Replace("-", " ");
          writer.WriteAttributeString("language", inlineAttr);
        }

        inlineAttr = reader.GetAttribute("dir");
        if (inlineAttr != null)
        {
          writer.WriteAttributeString("dir", inlineAttr);
        }

        inlineAttr = reader.GetAttribute("xml:lang");
        if (inlineAttr != null)
        {
          writer.WriteAttributeString("xml:lang", inlineAttr);
        }

        inlineAttr = reader.GetAttribute("style");
        if (inlineAttr != null)
        {
          new StyleAttribute(writer, inlineAttr);
        }

        HtmlElementHelpers.CopyCssAttributes(reader, writer);
        writer.WriteAttributeString("font-family", "Times Roman");
      }
			
			// Built even for visible elements. It shares the conversion and render contexts with
			// the real writer, so hidden children still run through their converters, but this
			// method never reads the text they produce.
			StringWriter hiddenOutput = new StringWriter();
      FoXmlWriter hiddenWriter = 
          new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
			// Lists a name for each visible child in order: "text" for text, CDATA and entity
			// nodes, otherwise the tag name. Hidden children are not added here, though the
			// converters get this same list.
			ArrayList children = new ArrayList();
			// Moves the reader back to the element node if it sits on an attribute, so
			// IsEmptyElement describes the element itself.
			reader.MoveToElement();
			// An empty element such as <span/> has no content and no end tag, so the loop is
			// skipped and only the wrapper is opened and closed.
			if (!reader.IsEmptyElement)
			{
          // Stylesheets are loaded once per non-empty element, before any child is converted.
          writer.LoadStylesheets(reader);
				writer.GetLineNumber(reader);
				// Stops at the first end tag whose local name is span, in any letter case, or when
				// Read returns false at end of input. A nested span is handled by the recursive
				// call, which consumes its own end tag, so this loop stops at the end tag of its
				// own span.
				while (reader.Read() && (!(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("span"))))
				{
          // PageNumber and Anchor are refreshed from the current node on every pass, before the
          // node is handled, so converters called below see the current values.
          writer.PageNumber = writer.GetLineNumber(reader);
          writer.Anchor = reader.Name;

					// ReadString takes this and any following text nodes and leaves the reader on
					// the next markup node. That is why the checks below are separate ifs: in
					// "x<b>y</b>", the <b> reached after reading "x" is handled in the same pass.
					if ((XmlNodeType.CDATA == reader.NodeType) || (XmlNodeType.Text == reader.NodeType))
					{
						if (!hidden)
						{
							// One "text" entry per run of text, not per text node.
							writer.WriteString(reader.ReadString());
							children.Add("text");
						}
						else
						{
							hiddenWriter.WriteString(reader.ReadString());
						}
					}
					// Entity reference nodes appear only when the reader leaves entities
					// unexpanded. The decoded name is wrapped in an inline that keeps line feeds.
					if (XmlNodeType.EntityReference == reader.NodeType)
					{
						if (!hidden)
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

					// Needed because ReadString may have stopped on the closing span tag. The loop
					// condition checks only after the next Read, which would already have stepped
					// past it.
					if ((reader.NodeType == XmlNodeType.EndElement) && reader.LocalName.ToLower().Equals("span"))
					{
						break;
					}
					// Each case runs the same converter on the real writer or on hiddenWriter, and
					// only the visible case records the tag name afterwards.
					switch (reader.LocalName.ToLower())
					{
            case "abbr":
  						if (!hidden)
  						{
  							// The converter reads the abbr element from the shared reader, so the
  							// next Read here continues after wherever it leaves the reader.
  							ElementConverter.ConvertElement(reader, writer, children);
  							children.Add("abbr");
  						}
  						else
  						{
  							ElementConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "acronym":
  						if (!hidden)
  						{
  							ElementConverter2.ConvertElement(reader, writer, children);
  							children.Add("acronym");
  						}
  						else
  						{
  							ElementConverter2.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "br":
  						if (!hidden)
  						{
  							BrConverter.Convert(reader, writer, children);
  							children.Add("br");
  						}
  						else
  						{
  							BrConverter.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "cite":
  						if (!hidden)
  						{
  							CiteConverter.WriteCite(reader, writer, children);
  							children.Add("cite");
  						}
  						else
  						{
  							CiteConverter.WriteCite(reader, hiddenWriter, children);
  						}
  						break;
  					case "code":
  						if (!hidden)
  						{
  							ElementConverter3.Convert(reader, writer, children);
  							children.Add("code");
  						}
  						else
  						{
  							ElementConverter3.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "dfn":
  						if (!hidden)
  						{
  							FoElementWriter.WriteElement(reader, writer, children);
  							children.Add("dfn");
  						}
  						else
  						{
  							FoElementWriter.WriteElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "em":
  						if (!hidden)
  						{
  							InlineTextConverter.ConvertElement(reader, writer, children);
  							children.Add("em");
  						}
  						else
  						{
  							InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "kbd":
  						if (!hidden)
  						{
  							KbdElement.ConvertKbd(reader, writer, children);
  							children.Add("kbd");
  						}
  						else
  						{
  							KbdElement.ConvertKbd(reader, hiddenWriter, children);
  						}
  						break;
  					case "q":
  						if (!hidden)
  						{
  							HtmlToFoConverter.ConvertElement(reader, writer, children);
  							children.Add("q");
  						}
  						else
  						{
  							HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "samp":
  						if (!hidden)
  						{
  							ElementConverter4.ConvertElement(reader, writer, children);
  							children.Add("samp");
  						}
  						else
  						{
  							ElementConverter4.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "span":
  						if (!hidden)
  						{
  							// The inner call returns on the inner span's end tag, so the next Read
  							// in this loop moves past it and this span's own end tag is still
  							// ahead.
  							ConvertElement(reader, writer, children);
  							children.Add("span");
  						}
  						else
  						{
  							ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "strong":
  						if (!hidden)
  						{
  							BlockElementConverter.Convert(reader, writer, children);
  							children.Add("strong");
  						}
  						else
  						{
  							BlockElementConverter.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "var":
  						if (!hidden)
  						{
  							ElementConverter5.Convert(reader, writer, children);
  							children.Add("var");
  						}
  						else
  						{
  							ElementConverter5.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "b":
  						if (!hidden)
  						{
  							BoldElementConverter.ConvertElement(reader, writer, children);
  							children.Add("b");
  						}
  						else
  						{
  							BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "big":
  						if (!hidden)
  						{
  							ElementConverter6.ConvertElement(reader, writer, children);
  							children.Add("big");
  						}
  						else
  						{
  							ElementConverter6.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "i":
  						if (!hidden)
  						{
  							BlockElementConverter2.Convert(reader, writer, children);
  							children.Add("i");
  						}
  						else
  						{
  							BlockElementConverter2.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "small":
  						if (!hidden)
  						{
  							SmallElement.Convert(reader, writer, children);
  							children.Add("small");
  						}
  						else
  						{
  							SmallElement.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "sub":
  						if (!hidden)
  						{
  							SubscriptConverter.ConvertElement(reader, writer, children);
  							children.Add("sub");
  						}
  						else
  						{
  							SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "sup":
  						if (!hidden)
  						{
  							SuperscriptConverter.ConvertElement(reader, writer, children);
  							children.Add("sup");
  						}
  						else
  						{
  							SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "tt":
  						if (!hidden)
  						{
  							TeletypeConverter.RenderTeletype(reader, writer, children);
  							children.Add("tt");
  						}
  						else
  						{
  							TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
  						}
  						break;
  					case "del":
  						if (!hidden)
  						{
  							DelElementConverter.ConvertDelElement(reader, writer, children);
  							children.Add("del");
  						}
  						else
  						{
  							DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "ins":
  						if (!hidden)
  						{
  							InsConverter.ConvertInlineElement(reader, writer, children);
  							children.Add("ins");
  						}
  						else
  						{
  							InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "bdo":
  						if (!hidden)
  						{
  							BdoConverter.ConvertBdo(reader, writer, children);
  							children.Add("bdo");
  						}
  						else
  						{
  							BdoConverter.ConvertBdo(reader, hiddenWriter, children);
  						}
  						break;
  					case "img":
  						if (!hidden)
  						{
  							ImageConverter.Convert(reader, writer, children);
  							children.Add("img");
  						}
  						else
  						{
  							ImageConverter.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "a":
  						if (!hidden)
  						{
                AnchorConverter.Convert(reader, writer, children);
  							children.Add("a");
  						}
  						else
  						{
                AnchorConverter.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "p":
  						if (!hidden)
  						{
  							ParagraphHandler.Convert(reader, writer, children);
  							children.Add("p");
  						}
  						else
  						{
  							ParagraphHandler.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "pre":
  						if (!hidden)
  						{
  							BlockConverter.ConvertElement(reader, writer, children);
  							children.Add("pre");
  						}
  						else
  						{
  							BlockConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "div":
  						if (!hidden)
  						{
  							DivConverter.RenderBlock(reader, writer, children);
  							children.Add("div");
  						}
  						else
  						{
  							DivConverter.RenderBlock(reader, hiddenWriter, children);
  						}
  						break;
  					case "blockquote":
  						if (!hidden)
  						{
  							BlockConverter2.ConvertBlock(reader, writer, children);
  							children.Add("blockquote");
  						}
  						else
  						{
  							BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
  						}
  						break;
  					case "address":
  						if (!hidden)
  						{
  							AddressConverter.ConvertElement(reader, writer, children);
  							children.Add("address");
  						}
  						else
  						{
  							AddressConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "hr":
  						if (!hidden)
  						{
  							HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
  							children.Add("hr");
  						}
  						else
  						{
  							HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
  						}
  						break;
  					case "table":
  						if (!hidden)
  						{
  							TableConverter.ConvertElement(reader, writer, children);
  							children.Add("table");
  						}
  						else
  						{
  							TableConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "h1":
  						if (!hidden)
  						{
  							// The heading level is passed as a string, so one writer serves h1 to
  							// h6.
  							BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
  							children.Add("h1");
  						}
  						else
  						{
  							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
  						}
  						break;
  					case "h2":
  						if (!hidden)
  						{
  							BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
  							children.Add("h2");
  						}
  						else
  						{
  							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
  						}
  						break;
  					case "h3":
  						if (!hidden)
  						{
  							BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
  							children.Add("h3");
  						}
  						else
  						{
  							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
  						}
  						break;
  					case "h4":
  						if (!hidden)
  						{
  							BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
  							children.Add("h4");
  						}
  						else
  						{
  							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
  						}
  						break;
  					case "h5":
  						if (!hidden)
  						{
  							BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
  							children.Add("h5");
  						}
  						else
  						{
  							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
  						}
  						break;
  					case "h6":
  						if (!hidden)
  						{
  							BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
  							children.Add("h6");
  						}
  						else
  						{
  							BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
  						}
  						break;
  					case "ol":
  						if (!hidden)
  						{
  							OrderedListHandler.Convert(reader, writer, children);
  							children.Add("ol");
  						}
  						else
  						{
  							OrderedListHandler.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "ul":
  						if (!hidden)
  						{
  							UnorderedListConverter.RenderUnorderedList(reader, writer, children);
  							children.Add("ul");
  						}
  						else
  						{
  							UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
  						}
  						break;
  					case "dl":
  						if (!hidden)
  						{
  							DefinitionListConverter.RenderDefinitionList(reader, writer, children);
  							children.Add("dl");
  						}
  						else
  						{
  							DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
  						}
  						break;
  					case "li":
  						if (!hidden)
  						{
  							// In XSL-FO an fo:list-item must sit inside an fo:list-block, so an li
  							// found here gets its own one-item list-block around it.
  							writer.WriteStartElement("fo:list-block");
  							ListItemWriter.WriteListItem(reader, writer, true, 0, children);
  							writer.WriteEndElement();
  							children.Add("li");
  						}
  						else
  						{
  							// A hidden li goes to the discarded writer, wrapped like the visible one.
  							hiddenWriter.WriteStartElement("fo:list-block");
  							ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
  							hiddenWriter.WriteEndElement();
  						}
  						break;
  					case "script":
  						if (!hidden)
  						{
  							// Unlike the other converters, the script converter gets no children
  							// list.
  							ScriptConverter.ConvertScript(reader, writer);
  							children.Add("script");
  						}
  						else
  						{
  							ScriptConverter.ConvertScript(reader, hiddenWriter);
  						}
  					  break;
  				  case "font":
  						if (!hidden)
  						{
  							FontConverter.Convert(reader, writer, children);
  							children.Add("font");
  						}
  						else
  						{
  							FontConverter.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					case "form":
  						if (!hidden)
  						{
  							HtmlElementConverter.ConvertElement(reader, writer, children);
  							children.Add("form");
  						}
  						else
  						{
  							HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
  						}
  						break;
  					case "label":
  						if (!hidden)
  						{
  							LabelElement.ConvertLabel(reader, writer, children);
  							children.Add("label");
  						}
  						else
  						{
  							LabelElement.ConvertLabel(reader, hiddenWriter, children);
  						}
  						break;
  					case "input":
  						if (!hidden)
  						{
  							// InputConverter sets this flag through the ref parameter. When it is
  							// set, a grey inline with an outset border and the text "Browse..." is
  							// written right after the input.
  							bool showBrowse = false;
  							InputConverter.Convert(reader, writer, ref showBrowse);
  							if (showBrowse)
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
  							// The signature needs the flag, but for hidden input its value is
  							// ignored and no browse box is drawn.
  							bool hiddenBrowse = false;
  							InputConverter.Convert(reader, hiddenWriter, ref hiddenBrowse);
  						}
  						break;
  					case "textarea":
  						if (!hidden)
  						{
  							TextAreaConverter.Convert(reader, writer, children);
  							children.Add("textarea");
  						}
  						else
  						{
  							TextAreaConverter.Convert(reader, hiddenWriter, children);
  						}
  						break;
  					// An unlisted start tag writes nothing itself, but the loop then reads on into
  					// its content, so its text and listed children are converted as if they were
  					// direct children of this element.
  					default: break;
					}
				}
				// Runs only after the content loop, so an empty element never reaches it.
				writer.ResetState();
			}
			if (display != "none")
			{
				// Closes the fo:inline, the fo:block, or the inner fo:block inside a container.
				// Display none opened nothing, so nothing is closed.
				writer.WriteEndElement();
			}
			if (useContainer)
			{
				// Then closes the outer fo:block-container. useContainer can be true only on the
				// block branch, so the opens and closes match.
				writer.WriteEndElement();
			}
      // Balances PushElement on entry, once every FO element opened here has been closed.
      writer.PopElement();
		}
	#endregion

}
}

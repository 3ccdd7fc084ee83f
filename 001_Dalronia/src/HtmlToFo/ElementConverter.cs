/*
 * Converts one HTML abbr element from an XmlReader into XSL-FO on a FoXmlWriter, choosing block or
 * inline formatting from its CSS display value. The element's own attributes become FO attributes
 * first. The reader then walks the content up to the abbr end tag, and text, entity references and
 * each recognised child element go to a dedicated converter that writes to the same writer. When
 * display is none, the same walk runs but all output goes to a separate writer over a
 * StringWriter, so the reader still moves past the content without it reaching the main output.
 * Nested abbr elements recurse into this method, and a list of the child tag names written so far
 * is built up and passed to every child converter.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using Dalronia;

namespace Dalronia.HtmlToFo
{

  /// <summary>
  /// Stateless holder for the abbr conversion; all of the work happens in the static
  /// ConvertElement.
  /// </summary>
  internal class ElementConverter
  {
    public ElementConverter()
    {
    }

    /// <summary>
    /// Expects the reader to be positioned on the abbr start element. It returns with the reader on
    /// the matching abbr end tag, or still on the start element if the element is empty, so the
    /// caller's next Read continues after it.
    /// </summary>
    public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList parentElements)
    {
      // Pushed before anything is written and popped as the very last step, so the writer's
      // element stack stays balanced on every path through the method.
      writer.PushElement(reader.Name);
      // Set when the block branch must wrap its content in an fo:block-container. That container
      // then needs a second end element at the close of the method.
      bool needsContainer = false;
      // Chooses where child content goes: the real writer, or the hidden writer whose text never
      // reaches the main output.
      bool displayNone = false;

      // An inline style declaration wins. The helper is consulted only when the style attribute
      // gives no display value.
      string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");

      // If neither source yields a value, display stays null. Null is not "block", "list-item" or
      // "none", so the element falls into the inline branch below.
      if (display == null)
        display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");

      // Only the exact lowercase string "none" hides the content; the comparison is
      // case-sensitive.
      if (display == "none")
        displayNone = true;			

      // The block branch covers both "block" and "list-item"; any other display value except
      // "none" is treated as inline.
      if ((display == "block")||(display == "list-item"))
      {
        // Either a style that needs a block container or a style with overflow forces the
        // container form. Both checks are made so that either one alone is enough.
        if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
        {
          needsContainer = true;
        }
        if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
        {
          needsContainer = true;
        }
        // With a container the output is fo:block-container wrapping an fo:block, and the
        // attributes below land on the container; otherwise they land on a plain fo:block.
        if (needsContainer)
          writer.WriteStartElement("fo:block-container");
        else
          writer.WriteStartElement("fo:block");

        string value = null;

        value = reader.GetAttribute("id");
        if (value != null)
        {
          writer.WriteAttributeString("id", value);
        }

        // HTML language tags become FO language values with hyphens turned into spaces, for
        // example "en-US" becomes "en US".
        value = reader.GetAttribute("lang");
        if (value != null)
        {
          value = value.Replace("-", " ");
          writer.WriteAttributeString("language", value);
        }

        value = reader.GetAttribute("dir");
        if (value != null)
        {
          writer.WriteAttributeString("dir", value);
        }

        value = reader.GetAttribute("xml:lang");
        if (value != null)
        {
          writer.WriteAttributeString("xml:lang", value);
        }

        // Constructing StyleAttribute with the writer is what emits the style's properties; the
        // new object itself is not kept.
        value = reader.GetAttribute("style");
        if (value != null)
        {
          new StyleAttribute(writer, value);
        }

        // CSS-like attributes are copied after the explicit style, so the writer sees both in that
        // order before the fixed font-family below.
        HtmlElementHelpers.CopyCssAttributes(reader, writer);
			
        // The font family is written unconditionally on every block-form abbr, whatever the style
        // says.
        writer.WriteAttributeString("font-family", "Times Roman");
        if (needsContainer)
        {
          // Only the container gets these two properties; the plain fo:block path never writes
          // overflow or top.
          writer.WriteAttributeString("overflow", "visible");
          writer.WriteAttributeString("top", "100%");
        }
        // Opens the inner fo:block inside the container, so that text written later sits in a
        // block rather than directly in the container.
        if (needsContainer)
          writer.WriteStartElement("fo:block");
      }
      else if (display != "none")
      {
        writer.WriteStartElement("fo:inline");

        string value = null;

        // The href is split on its first '#': a leading '#' makes an internal link, a '#' later in
        // the string keeps only the part before it as an external link, and no '#' sends the whole
        // value through ResolveUrl.
        value = reader.GetAttribute("href");
        if (value != null)
        {
          // Examples: "#sec2" gives internal-destination "sec2"; "page.html#sec2" gives
          // external-destination "page.html", dropping the fragment; "page.html" gives the
          // resolved URL.
          int hashIndex = value.IndexOf("#");
          if (hashIndex != -1)
          {
            if (hashIndex != 0)
            {
              value = value.Substring(0, hashIndex);
              writer.WriteAttributeString("external-destination", value);
            }
            else
            {
              value = value.Remove(0, 1);
              writer.WriteAttributeString("internal-destination", value);
            }
          }
          else
          {
            string url = HtmlElementHelpers.ResolveUrl(writer, value);
            writer.WriteAttributeString("external-destination", url);
          }

        }
        // Only the exact, case-sensitive value "_blank" opens a new destination; every other
        // target value, including "_self", maps to replace.
        value = reader.GetAttribute("target");
        if (value != null)
        {
          if (value.Equals("_blank"))
            writer.WriteAttributeString("show-destination", "new");
          else
            writer.WriteAttributeString("show-destination", "replace");
        }

        value = reader.GetAttribute("id");
        if (value != null)
        {
          writer.WriteAttributeString("id", value);
        }

        // Same hyphen-to-space language mapping as the block branch, for example "de-CH" becomes
        // "de CH".
        value = reader.GetAttribute("lang");
        if (value != null)
        {
          value = value.Replace("-", " ");
          writer.WriteAttributeString("language", value);
        }

        value = reader.GetAttribute("dir");
        if (value != null)
        {
          writer.WriteAttributeString("dir", value);
        }

        value = reader.GetAttribute("xml:lang");
        if (value != null)
        {
          writer.WriteAttributeString("xml:lang", value);
        }
			
        value = reader.GetAttribute("style");
        if (value != null)
        {
          new StyleAttribute(writer, value);
        }

        HtmlElementHelpers.CopyCssAttributes(reader, writer);

        // The inline form gets a fixed spacing of 0.2cm from the helper; the block form writes no
        // such spacing.
        HtmlElementHelpers.WriteSpacing(writer, "0.2cm");	

      }

      // Backs the hidden writer; text written to it stays in this StringWriter and never reaches
      // the main writer.
      StringWriter sw = new StringWriter();

      // Shares the main writer's conversion and render contexts so that child converters behave
      // the same when writing hidden content.
      FoXmlWriter hiddenWriter = new FoXmlWriter(sw, writer.ConversionContext, writer.RenderContext);


      // Collects one tag name per child written to the main writer, in document order. It is
      // passed down to each child converter and is not filled for hidden content.
      ArrayList children = new ArrayList();
      // The GetAttribute calls above leave the reader on the element, but IsEmptyElement is only
      // meaningful on an element node, so the reader is moved back explicitly first.
      reader.MoveToElement();
      // An empty element such as <abbr/> has no content and no separate end tag, so the loop is
      // skipped and the reader is left on the start element.
      if(reader.IsEmptyElement == false)
      {
        // Stylesheets are loaded before any child content is read, so that they are in place for
        // every child conversion.
        writer.LoadStylesheets(reader);
		
        writer.GetLineNumber(reader);
        // Reads node by node until an end element whose local name, lowercased, is "abbr". A
        // nested abbr consumes its own end tag in the recursive call, so only the outer end tag
        // stops this loop.
        while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("abbr")))
        {

          // On every node the writer's PageNumber is set from the reader's line number and its
          // Anchor is set to the current node name.
          writer.PageNumber = writer.GetLineNumber(reader);
          writer.Anchor = reader.Name;

          // ReadString returns the text and moves the reader to the next non-text node. The
          // entity, end-tag and element checks below then run on that new node in the same
          // iteration, without another Read.
          if((XmlNodeType.CDATA == reader.NodeType)||(XmlNodeType.Text == reader.NodeType))
          {
            if (!displayNone)
            {
              writer.WriteString(reader.ReadString());
              // A plain "text" marker, so later child converters can tell that text came before
              // them.
              children.Add("text");
            }
            else
            {
              hiddenWriter.WriteString(reader.ReadString());
            }
          }

          // Each entity reference is written as its decoded text inside an fo:inline with
          // preserved linefeeds. It is done per entity so the decoded characters keep their line
          // breaks.
          if (XmlNodeType.EntityReference == reader.NodeType)
          {

            if (!displayNone)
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

          // Repeated here because ReadString may have left the reader on the abbr end tag; without
          // this break, that tag would go on to the switch and the loop would read past the
          // element.
          if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("abbr"))
            break;

          // Dispatch is by lowercased local name, so <EM> and <em> go to the same converter. Each
          // visible case records its tag in children only after the converter returns, and each
          // hidden case runs the same converter against the hidden writer without recording
          // anything.
          switch (reader.LocalName.ToLower())
          {
            // A nested abbr recurses into this method with children as its parent list and reads
            // up to its own end tag.
            case "abbr":
              if (!displayNone)
              {
                // The recursive call receives this level's children list, so the inner element's
                // parentElements are the outer element's children written so far.
                ConvertElement(reader, writer, children);
                children.Add("abbr");
              }
              else
              {
                ConvertElement(reader, hiddenWriter, children);
              }
              break;
            case "acronym":
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
              {
                StyledElementConverter.ConvertElement(reader, writer, children);
                children.Add("span");
              }
              else
              {
                StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
              }
              break;
            case "strong":
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
              {
                BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
                children.Add("h1");
              }
              else
              {
                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
              }
              break;
            case "h2":
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
              {
                DefinitionListConverter.RenderDefinitionList(reader, writer, children);
                children.Add("dl");
              }
              else
              {
                DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
              }
              break;
            // A bare li outside a list is wrapped in its own fo:list-block in the visible case, so
            // the list item always has a list parent in the output.
            case "li":
              if (!displayNone)
              {
                writer.WriteStartElement("fo:list-block");
                // Passes true and 0 for the list item's flag and counter, the same values in the
                // hidden case.
                ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                writer.WriteEndElement();
                children.Add("li");
              }
              else
              {
                // The hidden case writes the item without the surrounding fo:list-block.
                ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
              }
              break;
            case "script":
              if (!displayNone)
              {
                // The script converter takes no children list, but the visible case still records
                // "script" afterwards.
                ScriptConverter.ConvertScript(reader, writer);
                children.Add("script");
              }
              else
              {
                ScriptConverter.ConvertScript(reader, hiddenWriter);
              }
              break;


            case "font":
              if (!displayNone)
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
              if (!displayNone)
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
              if (!displayNone)
              {
                LabelElement.ConvertLabel(reader, writer, children);
                children.Add("label");
              }
              else
              {
                LabelElement.ConvertLabel(reader, hiddenWriter, children);
              }
              break;
            // The input converter reports through a ref flag whether the field was a file input,
            // instead of taking the children list.
            case "input":
              if (!displayNone)
              {
                bool isFileInput;
		
                isFileInput = false;
                InputConverter.Convert(reader, writer, ref isFileInput);
                // For a file input a fixed "Browse..." button-like inline is added after the
                // field, with light grey background, outset border and 2pt side margins.
                if (isFileInput == true)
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
                // In the hidden case the file-input flag is collected but not acted on, so no
                // "Browse..." inline is written anywhere.
                bool ignoredFileInput = false;
                InputConverter.Convert(reader, hiddenWriter, ref ignoredFileInput);
              }
              break;
            case "textarea":
              if (!displayNone)
              {
                TextAreaConverter.Convert(reader, writer, children);
                children.Add("textarea");
              }
              else
              {
                TextAreaConverter.Convert(reader, hiddenWriter, children);
              }
              break;

            // Unrecognised elements are not converted and not recorded. The loop simply reads on,
            // so their text content still reaches the text branch on later iterations.
            default:
              break;
          }
        }
        // Called once after the content loop ends, and only for non-empty elements.
        writer.ResetState();
      }

      // Closes the fo:block or fo:inline opened above; a hidden element opened neither, so nothing
      // is closed for it.
      if (display != "none")
        writer.WriteEndElement();

      // With a container, the previous end element closed the inner fo:block and this one closes
      // the fo:block-container, matching the two starts written in the block branch.
      if (needsContainer)
        writer.WriteEndElement();

      // Pairs with the PushElement at the start and runs on every normal exit, including for empty
      // and hidden elements.
      writer.PopElement();
    }
  }
}

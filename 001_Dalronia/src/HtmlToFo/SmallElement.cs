/*
 * Converts one HTML small element into XSL-FO: it reads from an XmlReader positioned on the
 * element's start tag, writes through a FoXmlWriter, and then converts each child node up to the
 * matching end tag. The display value decides the wrapper. Block or list-item gives an fo:block,
 * wrapped in an fo:block-container when the style needs a container or has overflow. None gives no
 * wrapper and sends every child to a separate writer backed by an in-memory StringWriter, and any
 * other value, including no value at all, gives an fo:inline. Each wrapper gets the element's id,
 * lang, dir and style attributes plus font-size small. Children go to per-element converters that
 * receive the same reader, and a nested small recurses into Convert. The element name is pushed on
 * the writer at entry and popped at exit, and only the wrappers that were opened are closed.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Dalronia.HtmlToFo {
/// <summary>
/// Converts the HTML small element to XSL-FO.
/// </summary>
internal class SmallElement  {
  public SmallElement() {
    
  }
  /// <summary>
  /// Expects the reader on the small start tag. It returns with the reader on the matching end tag,
  /// or still on the start tag when the element is empty, unless the input runs out first.
  /// </summary>
  static public void Convert(XmlReader reader, FoXmlWriter writer, ArrayList StartedList) {
 // Paired with the PopElement at the very end; no path returns early, so the push and pop always
 // match.
 writer.PushElement(reader.Name);
    // Stays null when neither the inline style nor the helper supplies a display value, and null
    // is then handled by the inline branch.
    string display=null;
    // Set only in the block and list-item branch; it decides both the extra opening element there
    // and the extra closing element at the end.
    bool blnBlockContainer=false;
    bool display_none=false;
    string attributeValue;
    
    // The inline style's display wins, and the helper is asked only when the style has none, so
    // style="display:none" hides the element whatever the helper would return.
    display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
    if (display == null) {
      display = HtmlElementHelpers.GetAttributeValue(reader, writer, "display");
    }
    // Read for every child below to choose between the real writer and hiddenWriter.
    if (display == "none") {
      display_none = true;
    }
    // The comparison is exact and case-sensitive on whatever value was returned, so any other
    // spelling falls through to the inline branch.
    if ((display == "block") || (display == "list-item"))
  {
      // Either test alone is enough to require a container, and both are given the raw style
      // attribute, which may be null.
      if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer)) {
        blnBlockContainer = true;
      }
      if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer)) {
        blnBlockContainer = true;
      }
      // In the container case the id, language, dir, style and font-size attributes, along with
      // overflow and top, go on fo:block-container, and the inner fo:block opened at the end of
      // this branch gets no attributes.
      if (blnBlockContainer) {
        //       <fo:block-container>
        writer.WriteStartElement("fo:block-container");
        // <xsl:attribute name="id">
        attributeValue = reader.GetAttribute("id");
        if (attributeValue != null) {
          writer.WriteAttributeString("id", attributeValue);
        }
        // </xsl:attribute>
        // <xsl:attribute name="language">
        attributeValue = reader.GetAttribute("lang");
        if (attributeValue != null) {
          // Hyphens in lang become spaces, so lang="en-US" is written as language="en US"; the
          // same rewrite appears in all three branches.
          attributeValue = attributeValue.Replace("-", " ");
          writer.WriteAttributeString("language", attributeValue);
        }
        // <xsl:attribute name="dir">
        attributeValue = reader.GetAttribute("dir");
        if (attributeValue != null) {
          writer.WriteAttributeString("dir", attributeValue);
        }
        // </xsl:attribute>
        // <xsl:call-template name="style-css">
        attributeValue = reader.GetAttribute("style");
        if (attributeValue != null) {
          // The instance is not stored; it is built from the writer and the raw style text right
          // after the start element, before any content.
          new StyleAttribute(writer, attributeValue);
        }
        // </xsl:call-template>
        // <xsl:call-template name="defaultfont">
        HtmlElementHelpers.CopyCssAttributes(reader, writer);
        // </xsl:call-template>
        // <xsl:attribute name="font-size">small</xsl:attribute>
        writer.WriteAttributeString("font-size", "small");
        //       <xsl:attribute name="overflow">visible</xsl:attribute>
        writer.WriteAttributeString("overflow", "visible");
        //       <xsl:attribute name="top">100%</xsl:attribute>
        writer.WriteAttributeString("top", "100%");
        //       <fo:block>
        writer.WriteStartElement("fo:block");
      } else {
        //       <fo:block>
        writer.WriteStartElement("fo:block");
        // <xsl:attribute name="id">
        attributeValue = reader.GetAttribute("id");
        // Without a container, the attributes go directly on the fo:block, and overflow and top
        // are not written.
        if (attributeValue != null) {
          writer.WriteAttributeString("id", attributeValue);
        }
        // </xsl:attribute>
        // <xsl:attribute name="language">
        attributeValue = reader.GetAttribute("lang");
        if (attributeValue != null) {
          attributeValue = attributeValue.Replace("-", " ");
          writer.WriteAttributeString("language", attributeValue);
        }
        // <xsl:attribute name="dir">
        attributeValue = reader.GetAttribute("dir");
        if (attributeValue != null) {
          writer.WriteAttributeString("dir", attributeValue);
        }
        // </xsl:attribute>
        // <xsl:call-template name="style-css">
        attributeValue = reader.GetAttribute("style");
        if (attributeValue != null) {
          new StyleAttribute(writer, attributeValue);
        }
        // </xsl:call-template>
        // <xsl:call-template name="defaultfont">
        HtmlElementHelpers.CopyCssAttributes(reader, writer);
        // </xsl:call-template>
        // <xsl:attribute name="font-size">small</xsl:attribute>
        writer.WriteAttributeString("font-size", "small");
      }
    }
    
    else if (display != "none") {
    //       <fo:inline>
      writer.WriteStartElement("fo:inline");
      // <xsl:attribute name="id">
      attributeValue = reader.GetAttribute("id");
      if (attributeValue != null) {
        writer.WriteAttributeString("id", attributeValue);
      }
      // </xsl:attribute>
      // <xsl:attribute name="language">
      attributeValue = reader.GetAttribute("lang");
      if (attributeValue != null) {
        attributeValue = attributeValue.Replace("-", " ");
        writer.WriteAttributeString("language", attributeValue);
      }
      // <xsl:attribute name="dir">
      attributeValue = reader.GetAttribute("dir");
      if (attributeValue != null) {
        writer.WriteAttributeString("dir", attributeValue);
      }
      // </xsl:attribute>
      // <xsl:call-template name="style-css">
      attributeValue = reader.GetAttribute("style");
      if (attributeValue != null) {
        new StyleAttribute(writer, attributeValue);
      }
      // </xsl:call-template>
      // <xsl:call-template name="defaultfont">
      HtmlElementHelpers.CopyCssAttributes(reader, writer);
      // </xsl:call-template>
      // <xsl:attribute name="font-size">small</xsl:attribute>
      writer.WriteAttributeString("font-size", "small");
    }
  
  // When display is none, children are written here instead of to the document.
  System.IO.StringWriter hiddenOutput=new System.IO.StringWriter();
  // hiddenWriter shares writer's conversion and render contexts, so hidden children are converted
  // with the same settings as visible ones.
  FoXmlWriter hiddenWriter = new FoXmlWriter(hiddenOutput, writer.ConversionContext, writer.RenderContext);
  // Holds, in document order, one entry for each child this method writes to the visible output:
  // "text" for text and entity nodes, otherwise the element name. This method adds no entry for
  // hidden children, and a child's entry is appended only after its converter returns.
  ArrayList childList = new ArrayList();
  // Puts the reader back on the element node so that IsEmptyElement is read from the element
  // itself.
  reader.MoveToElement();
  // An empty <small/> has no children and no end tag to look for, so the loop is skipped and the
  // reader stays on the start tag. The wrapper is still opened and closed, giving an empty
  // fo:inline or fo:block.
  if (!reader.IsEmptyElement) {
  // <xsl:apply-templates>
    writer.LoadStylesheets(reader);
      writer.GetLineNumber(reader);
    // Stops on the first end tag whose local name is small in any letter case, or when Read
    // returns false at the end of input. A nested small is handled by the recursive call, which
    // leaves the reader on the nested end tag, and the next Read here moves past it, so the nested
    // tag cannot end this loop early.
    while (reader.Read() && (!(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("small")))) {
      // Before each node is handled, the writer receives the reader's line number as PageNumber
      // and the node name as Anchor, so any converter called for this node sees them.
      writer.PageNumber = writer.GetLineNumber(reader);
      writer.Anchor = reader.Name;
      // ReadString joins the text run and leaves the reader on the next node, which may be an
      // element, an entity reference or the closing tag. The checks below then run on that new
      // node in the same pass, which is why they are separate ifs rather than else-ifs.
      if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType) {
        if (!display_none) {
          writer.WriteString(reader.ReadString());
          childList.Add(@"text");
        }
        else {
          hiddenWriter.WriteString(reader.ReadString());
        }
      }
      // For an entity reference, reader.Name is the entity name; it is decoded to text and wrapped
      // in an fo:inline that preserves line feeds.
      if (XmlNodeType.EntityReference == reader.NodeType) {
        if (!display_none) {
          writer.WriteStartElement("fo:inline");
          writer.WriteAttributeString("linefeed-treatment", "preserve");
          writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
          writer.WriteEndElement();
          childList.Add(@"text");
        } else {
          hiddenWriter.WriteStartElement("fo:inline");
          hiddenWriter.WriteAttributeString("linefeed-treatment", "preserve");
          hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
          hiddenWriter.WriteEndElement();
        }
      }
      // Needed because ReadString may have moved the reader onto </small>. Without this break, the
      // switch would match that end tag's name and call Convert recursively on it.
      if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("small")) break;
      // Dispatch is by lowercased local name without checking the node type. Names that match no
      // case, such as those of comments, whitespace or unlisted elements, are passed over, so the
      // children of an unlisted element are read by this loop as if they were direct children of
      // small.
      switch ((reader.LocalName).ToLower()) {
        case "abbr":
          {
          if (!display_none) {
            // Every case has this shape: the visible path writes through writer and then records
            // the name, while the hidden path writes through hiddenWriter and records nothing.
            ElementConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"abbr");
          }
      else {
            ElementConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "acronym":
          {
          if (!display_none) {
            ElementConverter2.ConvertElement(reader, writer, childList);
            childList.Add(@"acronym");
          }
      else {
            ElementConverter2.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "br":
          {
          if (!display_none) {
            BrConverter.Convert(reader, writer, childList);
            childList.Add(@"br");
          }
      else {
            BrConverter.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "cite":
          {
          if (!display_none) {
            CiteConverter.WriteCite(reader, writer, childList);
            childList.Add(@"cite");
          }
      else {
            CiteConverter.WriteCite(reader, hiddenWriter, childList);
          }
          break;
          }
        case "code":
          {
          if (!display_none) {
            ElementConverter3.Convert(reader, writer, childList);
            childList.Add(@"code");
          }
      else {
            ElementConverter3.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "dfn":
          {
          if (!display_none) {
            FoElementWriter.WriteElement(reader, writer, childList);
            childList.Add(@"dfn");
          }
      else {
            FoElementWriter.WriteElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "em":
          {
          if (!display_none) {
            InlineTextConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"em");
          }
      else {
            InlineTextConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "kbd":
          {
          if (!display_none) {
            KbdElement.ConvertKbd(reader, writer, childList);
            childList.Add(@"kbd");
          }
      else {
            KbdElement.ConvertKbd(reader, hiddenWriter, childList);
          }
          break;
          }
        case "q":
          {
          if (!display_none) {
            HtmlToFoConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"q");
          }
      else {
            HtmlToFoConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "samp":
          {
          if (!display_none) {
            ElementConverter4.ConvertElement(reader, writer, childList);
            childList.Add(@"samp");
          }
      else {
            ElementConverter4.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "span":
          {
          if (!display_none) {
            StyledElementConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"span");
          }
      else {
            StyledElementConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "strong":
          {
          if (!display_none) {
            BlockElementConverter.Convert(reader, writer, childList);
            childList.Add(@"strong");
          }
      else {
            BlockElementConverter.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "var":
          {
          if (!display_none) {
            ElementConverter5.Convert(reader, writer, childList);
            childList.Add(@"var");
          }
      else {
            ElementConverter5.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "b":
          {
          if (!display_none) {
            BoldElementConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"b");
          }
      else {
            BoldElementConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "big":
          {
          if (!display_none) {
            ElementConverter6.ConvertElement(reader, writer, childList);
            childList.Add(@"big");
          }
      else {
            ElementConverter6.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "i":
          {
          if (!display_none) {
            BlockElementConverter2.Convert(reader, writer, childList);
            childList.Add(@"i");
          }
      else {
            BlockElementConverter2.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "small":
          {
          if (!display_none) {
            // Recursion passes this element's childList as the nested call's StartedList, and the
            // nested element builds its own wrapper from its own display value.
            Convert(reader, writer, childList);
            childList.Add(@"small");
          }
      else {
            Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "sub":
          {
          if (!display_none) {
            SubscriptConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"sub");
          }
      else {
            SubscriptConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "sup":
          {
          if (!display_none) {
            SuperscriptConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"sup");
          }
      else {
            SuperscriptConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "tt":
          {
          if (!display_none) {
            TeletypeConverter.RenderTeletype(reader, writer, childList);
            childList.Add(@"tt");
          }
      else {
            TeletypeConverter.RenderTeletype(reader, hiddenWriter, childList);
          }
          break;
          }
        case "del":
          {
          if (!display_none) {
            DelElementConverter.ConvertDelElement(reader, writer, childList);
            childList.Add(@"del");
          }
      else {
            DelElementConverter.ConvertDelElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "ins":
          {
          if (!display_none) {
            InsConverter.ConvertInlineElement(reader, writer, childList);
            childList.Add(@"ins");
          }
      else {
            InsConverter.ConvertInlineElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "bdo":
          {
          if (!display_none) {
            BdoConverter.ConvertBdo(reader, writer, childList);
            childList.Add(@"bdo");
          }
      else {
            BdoConverter.ConvertBdo(reader, hiddenWriter, childList);
          }
          break;
          }
        case "img":
          {
          if (!display_none) {
            ImageConverter.Convert(reader, writer, childList);
            childList.Add(@"img");
          }
      else {
            ImageConverter.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "a":
          {
          if (!display_none) {
            AnchorConverter.Convert(reader, writer, childList);
            childList.Add(@"a");
          }
      else {
            AnchorConverter.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "p":
          {
          if (!display_none) {
            ParagraphHandler.Convert(reader, writer, childList);
            childList.Add(@"p");
          }
      else {
            ParagraphHandler.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "pre":
          {
          if (!display_none) {
            BlockConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"pre");
          }
      else {
            BlockConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "div":
          {
          if (!display_none) {
            DivConverter.RenderBlock(reader, writer, childList);
            childList.Add(@"div");
          }
      else {
            DivConverter.RenderBlock(reader, hiddenWriter, childList);
          }
          break;
          }
        case "blockquote":
          {
          if (!display_none) {
            BlockConverter2.ConvertBlock(reader, writer, childList);
            childList.Add(@"blockquote");
          }
      else {
            BlockConverter2.ConvertBlock(reader, hiddenWriter, childList);
          }
          break;
          }
        case "address":
          {
          if (!display_none) {
            AddressConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"address");
          }
      else {
            AddressConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "hr":
          {
          if (!display_none) {
            HorizontalRuleWriter.WriteHorizontalRule(reader, writer, childList);
            childList.Add(@"hr");
          }
      else {
            HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, childList);
          }
          break;
          }
        case "table":
          {
          if (!display_none) {
            // <xsl:call-template name="table"/>
            TableConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"table");
          }
      else {
            
            TableConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "h1":
          {
          if (!display_none) {
            // h1 to h6 share WriteBlockElement and differ only in the level name passed in.
            BlockElementWriter.WriteBlockElement(reader, writer, "h1", childList);
            childList.Add(@"h1");
          }
      else {
            
            BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", childList);
          }
          break;
          }
        case "h2":
          {
          if (!display_none) {
            BlockElementWriter.WriteBlockElement(reader, writer, "h2", childList);
            childList.Add(@"h2");
          }
      else {
            
            BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", childList);
          }
          break;
          }
        case "h3":
          {
          if (!display_none) {
            BlockElementWriter.WriteBlockElement(reader, writer, "h3", childList);
            childList.Add(@"h3");
          }
      else {
            
            BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", childList);
          }
          break;
          }
        case "h4":
          {
          if (!display_none) {
            BlockElementWriter.WriteBlockElement(reader, writer, "h4", childList);
            childList.Add(@"h4");
          }
      else {
            
            BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", childList);
          }
          break;
          }
        case "h5":
          {
          if (!display_none) {
            BlockElementWriter.WriteBlockElement(reader, writer, "h5", childList);
            childList.Add(@"h5");
          }
      else {
            
            BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", childList);
          }
          break;
          }
        case "h6":
          {
          if (!display_none) {
            BlockElementWriter.WriteBlockElement(reader, writer, "h6", childList);
            childList.Add(@"h6");
          }
      else {
            
            BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", childList);
          }
          break;
          }
        case "ol":
          {
          if (!display_none) {
            OrderedListHandler.Convert(reader, writer, childList);
            childList.Add(@"ol");
          }
      else {
            OrderedListHandler.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "ul":
          {
          if (!display_none) {
            UnorderedListConverter.RenderUnorderedList(reader, writer, childList);
            childList.Add(@"ul");
          }
      else {
            UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, childList);
          }
          break;
          }
        case "dl":
          {
          if (!display_none) {
            DefinitionListConverter.RenderDefinitionList(reader, writer, childList);
            childList.Add(@"dl");
          }
      else {
            DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, childList);
          }
          break;
          }
        case "li":
          {
          if (!display_none) {
            // A bare li gets its own fo:list-block on the visible path, opened and closed around
            // the item; the hidden path writes the item without that wrapper.
            writer.WriteStartElement("fo:list-block");
            ListItemWriter.WriteListItem(reader, writer, true, 0, childList);
            writer.WriteEndElement();
            childList.Add(@"li");
          }
      else {
            ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, childList);
          }
          break;
          }
        case "script":
          {
          if (!display_none) {
            // script is the only converter here that is not given childList.
            ScriptConverter.ConvertScript(reader, writer);
            childList.Add(@"script");
          }
      else {
            ScriptConverter.ConvertScript(reader, hiddenWriter);
          }
          break;
          }
        case "font":
          {
          if (!display_none) {
            FontConverter.Convert(reader, writer, childList);
            childList.Add(@"font");
          }
      else {
            FontConverter.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
        case "form":
          {
          if (!display_none) {
            HtmlElementConverter.ConvertElement(reader, writer, childList);
            childList.Add(@"form");
          }
      else {
            HtmlElementConverter.ConvertElement(reader, hiddenWriter, childList);
          }
          break;
          }
        case "label":
          {
          if (!display_none) {
            LabelElement.ConvertLabel(reader, writer, childList);
            childList.Add(@"label");
          }
      else {
            LabelElement.ConvertLabel(reader, hiddenWriter, childList);
          }
          break;
          }
        case "input":
          {
          if (!display_none) {
            // InputConverter sets this flag through ref. When it is set, a light grey "Browse..."
            // box with an outset border and 2pt side margins is written right after the input.
            var input_browse_or_file = false;
            InputConverter.Convert(reader, writer, ref input_browse_or_file);
            if (input_browse_or_file) {
              writer.WriteStartElement("fo:inline");
              writer.WriteAttributeString("margin-left", "2pt");
              writer.WriteAttributeString("margin-right", "2pt");
              writer.WriteAttributeString("background", "lightgrey");
              writer.WriteAttributeString("border", "1pt lightgrey outset");
              writer.WriteString("Browse...");
              writer.WriteEndElement();
            }
            childList.Add(@"input");
          }
      else {
            // The flag is ignored here, so no Browse text is produced for a hidden input.
            Boolean input_browse_or_file = false;
            InputConverter.Convert(reader, hiddenWriter, ref input_browse_or_file);
          }
          break;
          }
        case "textarea":
          {
          if (!display_none) {
            TextAreaConverter.Convert(reader, writer, childList);
            childList.Add(@"textarea");
          }
      else {
            TextAreaConverter.Convert(reader, hiddenWriter, childList);
          }
          break;
          }
      }
    }
      // Runs only for elements that have content, after the last child has been read.
      writer.ResetState();
  }
  // Closes the fo:block or fo:inline opened above; nothing was opened for display none, so nothing
  // is closed then.
  if (display != "none") {
    //     </fo:inline>
    writer.WriteEndElement();
  }
  // The block-container is the outer element, so it has to be closed after its inner fo:block, and
  // never for inline or hidden elements.
  if (blnBlockContainer) {
    //     </fo:block-container>
    writer.WriteEndElement();
  }
      // Matches the PushElement at the start, on the empty, hidden and visible paths alike.
      writer.PopElement();
}
}
}

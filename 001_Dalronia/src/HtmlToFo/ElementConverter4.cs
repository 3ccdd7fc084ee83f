/*
 * Converts an HTML samp element, read from an XmlReader positioned on its start tag, into XSL-FO
 * written through FoXmlWriter. ConvertElement picks the FO wrapper from the element's display
 * value: fo:block, optionally inside fo:block-container, for block or list-item; no wrapper for
 * none; fo:inline otherwise. It copies id, lang, dir, style and CSS attributes, sets Courier, then
 * walks the child nodes up to the closing samp tag, handing each known child tag to its own
 * converter and recording visible tags in a sibling list. When display is none the same walk runs
 * against a writer backed by a local buffer, so the reader still moves past the content.
 * ScriptConverter.ConvertScript reads past a script element's content, making no write calls
 * besides PushElement and PopElement.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Text;
using System.Collections;

namespace Dalronia.HtmlToFo
{
    /// <summary>
    /// Holds only the static ConvertElement for samp elements; the public constructor is empty and
    /// is not needed to call the method.
    /// </summary>
    class ElementConverter4
    {
        public ElementConverter4(){}

        /// <summary>
        /// Precondition: the reader is on the samp start tag. On return the reader is on the
        /// matching end tag, or still on the start tag when the element is empty, so the caller's
        /// next Read moves on to the following sibling. parentElements is taken to match the
        /// signature shared by the other converters called below.
        /// </summary>
        public static void ConvertElement(XmlReader reader, FoXmlWriter writer, ArrayList parentElements)
        {
            // Paired with PopElement at the end of the method; there is no early return, so the
            // pop follows on every path that does not throw.
            writer.PushElement (reader.Name);

            // Set when the style calls for a block container or for overflow handling; it decides
            // both the extra wrapper element and the extra WriteEndElement at the end.
            bool useContainer = false;
            // True only for display none; from then on all child output goes to hiddenWriter
            // instead of writer.
            bool hidden = false;

            // The inline style attribute takes precedence; HtmlElementHelpers.GetAttributeValue is
            // consulted only when the style gives no display value, so display may still be null
            // after both lookups.
            string display = StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
            if (display == null)
                display = HtmlElementHelpers.GetAttributeValue (reader, writer, "display");
            // A null or any other unrecognised display value is not hidden and falls to the inline
            // branch below.
            if (display == "none")
                hidden = true;

            // list-item is treated exactly like block here; no list-specific FO element is written
            // for it.
            if (display == "block" || display == "list-item")
            {

                // Either check alone is enough to switch to a container; both read the same raw
                // style attribute string.
                if (StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer) == true)
                    useContainer = true;
                if (StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer) == true)
                    useContainer = true;

                // When a container is used, the attributes written below land on
                // fo:block-container, because the inner fo:block is only opened after them.
                if (useContainer == true)
                    writer.WriteStartElement ("fo:block-container");
                else
                    writer.WriteStartElement ("fo:block");

                string blockValue = null;

                // The HTML id is copied unchanged, so FO links or references that target it keep
                // working.
                blockValue = reader.GetAttribute("id");
                if (blockValue != null)
                    writer.WriteAttributeString ("id", blockValue);

                blockValue = reader.GetAttribute("lang");
                if (blockValue != null)
                {
                    // Hyphens become spaces before the value is written as the FO language
                    // attribute, e.g. lang="en-US" is written as language="en US".
                    blockValue = blockValue.Replace("-", " ");
                    writer.WriteAttributeString ("language", blockValue);
                }

                // dir is copied as written, with no check of its value.
                blockValue = reader.GetAttribute("dir");
                if (blockValue != null)
                    writer.WriteAttributeString("dir", blockValue);

                blockValue = reader.GetAttribute("style");
                // The StyleAttribute instance is created only for what its constructor writes onto
                // the writer; the object itself is not kept.
                if (blockValue != null)
                    new StyleAttribute(writer, blockValue);

                // Called whether or not a style attribute exists, after the style has been
                // handled.
                HtmlElementHelpers.CopyCssAttributes (reader, writer);

                // Written after the style and CSS attributes on every visible samp wrapper, block
                // or inline.
                writer.WriteAttributeString ("font-family", "Courier");

                if (useContainer == true)
                {
                    // These two attributes go on the block-container because it is still the open
                    // element at this point.
                    writer.WriteAttributeString("overflow", "visible");
                    writer.WriteAttributeString("top", "100%");
                }

                // The inner fo:block is closed by the display check near the end of the method and
                // the container by the useContainer check after it, in that order, so the nesting
                // stays balanced.
                if (useContainer == true)
                    writer.WriteStartElement("fo:block");
            }
            else if (display != "none")
            {
                // Inline path for every display value other than block, list-item and none,
                // including a missing one; it copies the same attributes as the block path but
                // never uses a container.
                writer.WriteStartElement ("fo:inline");

                string inlineValue = null;

                inlineValue = reader.GetAttribute ("id");
                if (inlineValue != null)
                    writer.WriteAttributeString ("id", inlineValue);
                // Same hyphen-to-space rewrite as in the block path, e.g. "fr-CA" becomes "fr CA".
                inlineValue = reader.GetAttribute ("lang");
                if (inlineValue != null)
                {
                    inlineValue = inlineValue.Replace ("-", " ");
                    writer.WriteAttributeString ("language", inlineValue);
                }
                inlineValue = reader.GetAttribute ("dir");
                if (inlineValue != null)
                    writer.WriteAttributeString ("dir", inlineValue);
                inlineValue = reader.GetAttribute ("style");
                if (inlineValue != null)
                    new StyleAttribute (writer, inlineValue);
                HtmlElementHelpers.CopyCssAttributes (reader, writer);

                // As in the block path, Courier is written last among this element's attributes.
                writer.WriteAttributeString ("font-family", "Courier");
            }

            // The buffer is local and is not read after the walk, so text written while hidden
            // does not appear in writer's output.
            StringWriter buffer = new StringWriter ();
            // Shares the main writer's ConversionContext and RenderContext, so child converters
            // running in hidden mode still see the same contexts as visible ones.
            FoXmlWriter hiddenWriter = new FoXmlWriter (buffer, writer.ConversionContext, writer.RenderContext);
            // Collects the tag names of visible children, plus "text" for text runs and entities,
            // in document order. It is passed to each child converter, and a tag is added only
            // after its conversion returns, so a child sees only the siblings before it.
            ArrayList children = new ArrayList ();
            // Returns the reader from any attribute to the element node, which IsEmptyElement
            // needs in order to report on the element itself.
            reader.MoveToElement ();
            // For an empty <samp/> no Read happens: the loop is skipped, ResetState is not called
            // and the reader stays on the start tag.
            if(!reader.IsEmptyElement)
            {
                // Called once per non-empty samp, before any child is read.
                writer.LoadStylesheets (reader);
                // The return value is ignored here; inside the loop the same call is made for
                // every node and its result is kept.
                writer.GetLineNumber (reader);
                // Stops at the first end tag whose local name is samp in any case, or when the
                // input ends. A nested samp does not end this loop early, because its own
                // recursive call consumes its closing tag.
                while(reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("samp")))
                {
                    // Updated for every node visited, so the writer's PageNumber and Anchor
                    // reflect the node currently being handled.
                    writer.PageNumber = writer.GetLineNumber (reader);
                    writer.Anchor = reader.Name;

                    // CDATA and text are read with ReadString, which concatenates the following
                    // text-like nodes and leaves the reader on the next markup node. That node is
                    // then examined by the checks below in the same iteration, which is why those
                    // checks are separate ifs and not else branches.
                    if (XmlNodeType.CDATA == reader.NodeType ||
                          XmlNodeType.Text == reader.NodeType)
                    {
                        // Visible text goes to the main writer and is recorded as "text"; hidden
                        // text goes to the buffered writer and is not recorded.
                        if(hidden == false)
                        {
                            writer.WriteString (reader.ReadString ());
                            children.Add ("text");
                        }
                        else
                            hiddenWriter.WriteString(reader.ReadString ());
                    }
                    // An entity reference, possibly reached right after ReadString, is decoded by
                    // name and wrapped in its own fo:inline with linefeed-treatment preserve. The
                    // hidden branch writes the same markup to hiddenWriter but adds nothing to
                    // children.
                    if (XmlNodeType.EntityReference == reader.NodeType)
                    {
                        if (hidden == false)
                        {
                            writer.WriteStartElement ("fo:inline");
                            writer.WriteAttributeString ("linefeed-treatment", "preserve");
                            writer.WriteString (HtmlEntityDecoder.DecodeEntities (reader.Name));
                            writer.WriteEndElement();
                            children.Add ("text");
                        }
                        else
                        {
                            hiddenWriter.WriteStartElement ("fo:inline");
                            hiddenWriter.WriteAttributeString ("linefeed-treatment", "preserve");
                            hiddenWriter.WriteString (HtmlEntityDecoder.DecodeEntities (reader.Name));
                            hiddenWriter.WriteEndElement();
                        }
                    }

                    // Needed because ReadString above can stop on the closing samp tag; without
                    // this break the loop's Read would step past that tag and carry on into the
                    // parent's content.
                    if(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("samp"))
                        break;

                    // Matching is on the lower-cased local name, so <B> and <b> are handled alike.
                    // Names with no case, such as unknown tags, whitespace or comments, do
                    // nothing, and the loop's Read moves on. Every case follows one rule: when
                    // visible, convert with writer and then record the tag; when hidden, convert
                    // with hiddenWriter and record nothing.
                    switch(reader.LocalName.ToLower())
                    {
                        case "abbr":
                            if(hidden == false)
                            {
                                // Each child converter receives the reader on the child's start
                                // tag. This loop resumes from wherever the converter leaves the
                                // reader, so each converter has to consume its own subtree.
                                ElementConverter.ConvertElement(reader, writer, children);
                                // Recorded after the call, so the abbr converter itself did not
                                // see its own entry in children.
                                children.Add ("abbr");
                            }
                            else
                                ElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "acronym":
                            if(hidden == false)
                            {
                                ElementConverter2.ConvertElement(reader, writer, children);
                                children.Add ("acronym");
                            }
                            else
                                ElementConverter2.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "br":
                            if(hidden == false)
                            {
                                BrConverter.Convert(reader, writer, children);
                                children.Add ("br");
                            }
                            else
                                BrConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "cite":
                            if(hidden == false)
                            {
                                CiteConverter.WriteCite(reader, writer, children);
                                children.Add ("cite");
                            }
                            else
                                CiteConverter.WriteCite(reader, hiddenWriter, children);
                            break;
                        case "code":
                            if(hidden == false)
                            {
                                ElementConverter3.Convert(reader, writer, children);
                                children.Add ("code");
                            }
                            else
                                ElementConverter3.Convert(reader, hiddenWriter, children);
                            break;
                        case "dfn":
                            if(hidden == false)
                            {
                                FoElementWriter.WriteElement(reader, writer, children);
                                children.Add ("dfn");
                            }
                            else
                                FoElementWriter.WriteElement(reader, hiddenWriter, children);
                            break;
                        case "em":
                            if(hidden == false)
                            {
                                InlineTextConverter.ConvertElement(reader, writer, children);
                                children.Add ("em");
                            }
                            else
                                InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "kbd":
                            if(hidden == false)
                            {
                                KbdElement.ConvertKbd(reader, writer, children);
                                children.Add ("kbd");
                            }
                            else
                                KbdElement.ConvertKbd(reader, hiddenWriter, children);
                            break;
                        case "q":
                            if(hidden == false)
                            {
                                HtmlToFoConverter.ConvertElement(reader, writer, children);
                                children.Add ("q");
                            }
                            else
                                HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "samp":
                            if(hidden == false)
                            {
                                // A nested samp is handled by this same method recursively with
                                // the shared children list; the inner call reads through its own
                                // closing tag before this loop continues.
                                ConvertElement(reader, writer, children);
                                children.Add ("samp");
                            }
                            else
                                ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "span":
                            if(hidden == false)
                            {
                                StyledElementConverter.ConvertElement(reader, writer, children);
                                children.Add ("span");
                            }
                            else
                                StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "strong":
                            if(hidden == false)
                            {
                                BlockElementConverter.Convert(reader, writer, children);
                                children.Add ("strong");
                            }
                            else
                                BlockElementConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "var":
                            if(hidden == false)
                            {
                                ElementConverter5.Convert(reader, writer, children);
                                children.Add ("var");
                            }
                            else
                                ElementConverter5.Convert(reader, hiddenWriter, children);
                            break;
                        case "b":
                            if(hidden == false)
                            {
                                BoldElementConverter.ConvertElement(reader, writer, children);
                                children.Add ("b");
                            }
                            else
                                BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "big":
                            if(hidden == false)
                            {
                                ElementConverter6.ConvertElement(reader, writer, children);
                                children.Add ("big");
                            }
                            else
                                ElementConverter6.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "i":
                            if(hidden == false)
                            {
                                BlockElementConverter2.Convert(reader, writer, children);
                                children.Add ("i");
                            }
                            else
                                BlockElementConverter2.Convert(reader, hiddenWriter, children);
                            break;
                        case "small":
                            if(hidden == false)
                            {
                                SmallElement.Convert(reader, writer, children);
                                children.Add ("small");
                            }
                            else
                                SmallElement.Convert(reader, hiddenWriter, children);
                            break;
                        case "sub":
                            if(hidden == false)
                            {
                                SubscriptConverter.ConvertElement(reader, writer, children);
                                children.Add ("sub");
                            }
                            else
                                SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "sup":
                            if(hidden == false)
                            {
                                SuperscriptConverter.ConvertElement(reader, writer, children);
                                children.Add ("sup");
                            }
                            else
                                SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "tt":
                            if(hidden == false)
                            {
                                TeletypeConverter.RenderTeletype(reader, writer, children);
                                children.Add ("tt");
                            }
                            else
                                TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
                            break;
                        case "del":
                            if(hidden == false)
                            {
                                DelElementConverter.ConvertDelElement(reader, writer, children);
                                children.Add ("del");
                            }
                            else
                                DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
                            break;
                        case "ins":
                            if(hidden == false)
                            {
                                InsConverter.ConvertInlineElement(reader, writer, children);
                                children.Add ("ins");
                            }
                            else
                                InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
                            break;
                        case "bdo":
                            if(hidden == false)
                            {
                                BdoConverter.ConvertBdo(reader, writer, children);
                                children.Add ("bdo");
                            }
                            else
                                BdoConverter.ConvertBdo(reader, hiddenWriter, children);
                            break;
                        case "img":
                            if(hidden == false)
                            {
                                ImageConverter.Convert(reader, writer, children);
                                children.Add ("img");
                            }
                            else
                                ImageConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "a":
                            if(hidden == false)
                            {
                                AnchorConverter.Convert(reader, writer, children);
                                children.Add ("a");
                            }
                            else
                                AnchorConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "p":
                            if(hidden == false)
                            {
                                ParagraphHandler.Convert(reader, writer, children);
                                children.Add ("p");
                            }
                            else
                                ParagraphHandler.Convert(reader, hiddenWriter, children);
                            break;
                        case "pre":
                            if(hidden == false)
                            {
                                BlockConverter.ConvertElement(reader, writer, children);
                                children.Add ("pre");
                            }
                            else
                                BlockConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "div":
                            if(hidden == false)
                            {
                                DivConverter.RenderBlock(reader, writer, children);
                                children.Add ("div");
                            }
                            else
                                DivConverter.RenderBlock(reader, hiddenWriter, children);
                            break;
                        case "blockquote":
                            if(hidden == false)
                            {
                                BlockConverter2.ConvertBlock(reader, writer, children);
                                children.Add ("blockquote");
                            }
                            else
                                BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
                            break;
                        case "address":
                            if(hidden == false)
                            {
                                AddressConverter.ConvertElement(reader, writer, children);
                                children.Add ("address");
                            }
                            else
                                AddressConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "hr":
                            if(hidden == false)
                            {
                                HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);
                                children.Add ("hr");
                            }
                            else
                                HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
                            break;
                        case "table":
                            if(hidden == false)
                            {
                                TableConverter.ConvertElement(reader, writer, children);
                                children.Add ("table");
                            }
                            else
                                TableConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "h1":
                            if(hidden == false)
                            {
                                // All six heading levels go through one writer, which gets the
                                // level as the tag string, e.g. "h3" for an h3 element.
                                BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);
                                children.Add ("h1");
                            }
                            else
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
                            break;
                        case "h2":
                            if(hidden == false)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);
                                children.Add ("h2");
                            }
                            else
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
                            break;
                        case "h3":
                            if(hidden == false)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);
                                children.Add ("h3");
                            }
                            else
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
                            break;
                        case "h4":
                            if(hidden == false)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);
                                children.Add ("h4");
                            }
                            else
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
                            break;
                        case "h5":
                            if(hidden == false)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);
                                children.Add ("h5");
                            }
                            else
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
                            break;
                        case "h6":
                            if(hidden == false)
                            {
                                BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);
                                children.Add ("h6");
                            }
                            else
                                BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
                            break;
                        case "ol":
                            if(hidden == false)
                            {
                                OrderedListHandler.Convert(reader, writer, children);
                                children.Add ("ol");
                            }
                            else
                                OrderedListHandler.Convert(reader, hiddenWriter, children);
                            break;
                        case "ul":
                            if(hidden == false)
                            {
                                UnorderedListConverter.RenderUnorderedList(reader, writer, children);
                                children.Add ("ul");
                            }
                            else
                                UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
                            break;
                        case "dl":
                            if(hidden == false)
                            {
                                DefinitionListConverter.RenderDefinitionList(reader, writer, children);
                                children.Add ("dl");
                            }
                            else
                                DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
                            break;
                        case "li":
                            if(hidden == false)
                            {
                                // A visible li found directly inside samp is wrapped in its own
                                // fo:list-block, so the list item has a list parent in the FO
                                // output. The hidden branch writes the item without that wrapper.
                                writer.WriteStartElement ("fo:list-block");
                                ListItemWriter.WriteListItem(reader, writer, true, 0, children);
                                writer.WriteEndElement();
                                children.Add ("li");
                            }
                            else
                                ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
                            break;
                        case "script":
                            if(hidden == false)
                            {
                                // The script converter takes no children list. Its tag is still
                                // recorded here when visible, even though no FO content is written
                                // for it.
                                ScriptConverter.ConvertScript(reader, writer);
                                children.Add ("script");
                            }
                            else
                                ScriptConverter.ConvertScript(reader, hiddenWriter);
                            break;
                        case "font":
                            if(hidden == false)
                            {
                                FontConverter.Convert(reader, writer, children);
                                children.Add ("font");
                            }
                            else
                                FontConverter.Convert(reader, hiddenWriter, children);
                            break;
                        case "form":
                            if(hidden == false)
                            {
                                HtmlElementConverter.ConvertElement(reader, writer, children);
                                children.Add ("form");
                            }
                            else
                                HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
                            break;
                        case "label":
                            if(hidden == false)
                            {
                                LabelElement.ConvertLabel(reader, writer, children);
                                children.Add ("label");
                            }
                            else
                                LabelElement.ConvertLabel(reader, hiddenWriter, children);
                            break;
                        case "input":
                            if(hidden == false)
                            {
                                bool isFileInput = false;
                                // The converter reports through isFileInput whether the input was
                                // a file input; only then is a separate "Browse..." inline written
                                // after it, styled with light grey background and an outset
                                // border.
                                InputConverter.Convert(reader, writer, ref isFileInput);
                                if (isFileInput == true)
                                {
                                    writer.WriteStartElement ("fo:inline");
                                    writer.WriteAttributeString ("margin-left", "2pt");
                                    writer.WriteAttributeString ("margin-right", "2pt");
                                    writer.WriteAttributeString ("background", "lightgrey");
                                    writer.WriteAttributeString ("border", "1pt lightgrey outset");
                                    writer.WriteString ("Browse...");
                                    writer.WriteEndElement();
                                }
                                children.Add ("input");
                            }
                            else
                            {
                                bool isFileInput = false;
                                // In hidden mode the file-input flag is set but not used, and no
                                // "Browse..." inline is written anywhere.
                                InputConverter.Convert(reader, hiddenWriter, ref isFileInput);
                            }
                            break;
                        case "textarea":
                            if(hidden == false)
                            {
                                TextAreaConverter.Convert(reader, writer, children);
                                children.Add ("textarea");
                            }
                            else
                                TextAreaConverter.Convert(reader, hiddenWriter, children);
                            break;
                    }
                }
                // Called once after the child walk of a non-empty samp, whether the walk ended at
                // the closing tag or at the end of input.
                writer.ResetState();
            }

            // Closes fo:block or fo:inline. With display none no wrapper was opened, so nothing is
            // closed here.
            if(display != "none")
                writer.WriteEndElement();

            // Closes the fo:block-container. This is reached only on the block path, since
            // useContainer stays false on the inline and hidden paths.
            if(useContainer == true)
                writer.WriteEndElement();

            // Matches the PushElement at the start.
            writer.PopElement();
        }
    }


    /// <summary>
    /// Holds only the static ConvertScript; the constructor is empty.
    /// </summary>
    class ScriptConverter
    {
        public ScriptConverter(){}

        /// <summary>
        /// Expects the reader on a script start tag and leaves it on the matching end tag, or on
        /// the start tag if the element is empty. It writes no FO elements, attributes or text; the
        /// body is skipped entirely so that it is not handled as page content.
        /// </summary>
        public static void ConvertScript(XmlReader reader, FoXmlWriter writer)
        {
            writer.PushElement (reader.Name);

            // Brings the reader back to the element node so IsEmptyElement describes the script
            // element and not an attribute.
            reader.MoveToElement();
            if(!reader.IsEmptyElement)
            {
                // Reads and discards every node up to the first end tag named script in any case,
                // or the end of input. The contents are not interpreted, so text that looks like
                // markup is skipped along with everything else.
                while(reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().ToLower().Equals("script")))
                {
                    if(reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("script"))
                        break;
                }
            }

            // Matches the PushElement at the start and is reached for both empty and non-empty
            // script elements.
            writer.PopElement();
        }
    }


}

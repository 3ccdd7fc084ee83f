/*
 * Converts an HTML code element into XSL-FO, choosing the wrapper from its CSS display value.
 * block and list-item give an fo:block, possibly inside an fo:block-container; none gives no
 * wrapper; anything else gives an fo:inline, and every visible wrapper is set to Courier. Convert
 * then walks the children, writing text and decoded entities itself and handing each known child
 * tag to its own converter, itself included for nested code. With display none the same walk
 * targets a second writer over a private string buffer, so children are still consumed from the
 * reader but kept off the main output.
 */
namespace Dalronia.HtmlToFo
{

using System.Xml;
using System;
using System.Collections;
using System.IO;



internal class ElementConverter3
{
public ElementConverter3()
{}
/// <summary>
/// Reads forward from the code start tag until its closing tag. Wrappers opened here are closed at
/// the end in reverse order of opening. The element-stack push and pop at both ends have no early
/// return between them.
/// </summary>
public static void Convert(XmlReader reader,FoXmlWriter writer,ArrayList siblings)
{

writer.PushElement(reader.Name);
bool useBlockContainer=false;
bool hidden=false;
// The inline style attribute wins, and only when it has no display property is the value looked up
// through HtmlElementHelpers. If both give null, the code takes the fo:inline branch below, since
// null is neither block, list-item nor none.
String display=StyleAttribute.GetAttribute(reader.GetAttribute("style"), "display");
if(display==null)
{display=HtmlElementHelpers.GetAttributeValue(reader, writer, "display");}
if(display=="none")
{
hidden=true;
}
String attributeValue;
// If either helper answers true, the element becomes an fo:block-container holding an inner
// fo:block. The container gets overflow visible and top 100%.
if(display=="block"||display=="list-item")
{
if(StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"), reader, writer))
{useBlockContainer=true;}
if(StyleAttribute.HasOverflow(reader.GetAttribute("style"), reader, writer))
{useBlockContainer=true;}
if(useBlockContainer)
{
writer.WriteStartElement("fo:block-container");
}
else
{
writer.WriteStartElement("fo:block");
}
attributeValue=null;
attributeValue=reader.GetAttribute("id");
if(attributeValue!=null)
{
writer.WriteAttributeString("id",attributeValue);
}
attributeValue=reader.GetAttribute("lang");
if(attributeValue!=null)
{
// Hyphens become spaces, e.g. lang="en-US" is written as language="en US".
attributeValue=attributeValue.Replace("-"," ");
writer.WriteAttributeString("language",attributeValue);
}
attributeValue=reader.GetAttribute("dir");
if(attributeValue!=null)
{
writer.WriteAttributeString("dir",attributeValue);
}
attributeValue=reader.GetAttribute("xml:lang");
if(attributeValue!=null)
{
writer.WriteAttributeString("xml:lang",attributeValue);
}
attributeValue=reader.GetAttribute("style");
if(attributeValue!=null)
{
new StyleAttribute(writer, attributeValue);
}
HtmlElementHelpers.CopyCssAttributes(reader, writer);
writer.WriteAttributeString("font-family","Courier");
if(useBlockContainer)
{
writer.WriteAttributeString("overflow","visible");
writer.WriteAttributeString("top","100%");
}
// The inner block is started only after all of the container's attributes are written, because
// starting a child element ends the parent's attribute list.
if(useBlockContainer)
{
writer.WriteStartElement("fo:block");
}
}
else if(display!="none")
{
writer.WriteStartElement("fo:inline");
String value;
value=null;
value=reader.GetAttribute("id");
if(value!=null)
{
writer.WriteAttributeString("id",value);
}
value=reader.GetAttribute("lang");
if(value!=null)
{
value=value.Replace("-"," ");
writer.WriteAttributeString("language",value);
}
value=reader.GetAttribute("dir");
if(value!=null)
{
writer.WriteAttributeString("dir",value);
}
value=reader.GetAttribute("xml:lang");
if(value!=null)
{
writer.WriteAttributeString("xml:lang",value);
}
value=reader.GetAttribute("style");
if(value!=null)
{
new StyleAttribute(writer, value);
}
HtmlElementHelpers.CopyCssAttributes(reader, writer);
writer.WriteAttributeString("font-family","Courier");
}
// Hidden content is converted into this buffer rather than the main writer. It shares the main
// writer's conversion and render contexts, so hidden converters still run and advance the reader
// identically.
StringWriter hiddenBuffer=new StringWriter();
FoXmlWriter hiddenWriter=new FoXmlWriter(hiddenBuffer, writer.ConversionContext, writer.RenderContext);
// Records visible children in document order by tag name, with "text" for text and entity nodes.
// Each converter receives the list as it stands before its own entry is appended.
ArrayList children=new ArrayList();
// Returns the reader to the element node in case an earlier call left it on an attribute.
// IsEmptyElement only reports true on the element itself.
reader.MoveToElement();
if(!reader.IsEmptyElement)
{
// Stylesheet loading and the per-node loop run only for non-empty elements; for code written as an
// empty element, only the wrapper is produced.
writer.LoadStylesheets(reader);
String elementName=reader.Name;
writer.GetLineNumber(reader);
// Stops on the closing code tag, compared case-insensitively, or at end of input. A nested code is
// handled by the recursive case below, whose own loop consumes the nested end tag. Only this
// element's end tag therefore ends this loop.
while((reader.Read()&&(reader.NodeType!=XmlNodeType.EndElement||!reader.LocalName.ToLower().Equals("code")))) 
{
writer.PageNumber=writer.GetLineNumber(reader);
writer.Anchor=reader.Name;
// ReadString returns the text and leaves the reader on the following node, such as a start tag, an
// entity or the closing code tag. That node is then handled by the tests below in the same pass
// instead of being skipped by the next Read.
if(XmlNodeType.CDATA==reader.NodeType||XmlNodeType.Text==reader.NodeType)
{
if(!hidden)
{
writer.WriteString(reader.ReadString());
children.Add("text");
}
else
{
hiddenWriter.WriteString(reader.ReadString());
}}
// Each entity is decoded from its name and written in its own fo:inline with linefeed-treatment
// preserve. On the visible path it is recorded as "text".
if(XmlNodeType.EntityReference==reader.NodeType)
{
if(!hidden)
{
writer.WriteStartElement("fo:inline");
writer.WriteAttributeString("linefeed-treatment","preserve");
writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
writer.WriteEndElement();
children.Add("text");
}
else
{
hiddenWriter.WriteStartElement("fo:inline");
hiddenWriter.WriteAttributeString("linefeed-treatment","preserve");
hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
hiddenWriter.WriteEndElement();
}
}
// Needed because ReadString above can stop on the closing code tag. Without this check the loop's
// next Read would step past that tag and keep consuming the parent's content.
if(reader.NodeType==XmlNodeType.EndElement&&reader.LocalName.ToLower().Equals("code"))
{
break;
}
// Dispatches on the lower-cased local name. A visible child is converted into the main writer and
// its name appended afterwards. A hidden one goes to hiddenWriter and is not recorded. Names with
// no case here produce no output in this loop.
switch(reader.LocalName.ToLower())
{
case "abbr":if(!hidden)
{
ElementConverter.ConvertElement(reader, writer, children);children.Add("abbr");
}
else
{
ElementConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "acronym":
if(!hidden)
{
ElementConverter2.ConvertElement(reader, writer, children);children.Add("acronym");
}
else
{
ElementConverter2.ConvertElement(reader, hiddenWriter, children);
}
break;
case "br":if(!hidden)
{
BrConverter.Convert(reader, writer, children);children.Add("br");
}
else
{
BrConverter.Convert(reader, hiddenWriter, children);
}
break;
case "cite":if(!hidden)
{
CiteConverter.WriteCite(reader, writer, children);children.Add("cite");
}
else
{
CiteConverter.WriteCite(reader, hiddenWriter, children);
}
break;
// Recursion for nested code: the inner call picks its own wrapper from its own display value and
// returns on its own closing tag.
case "code":if(!hidden)
{
ElementConverter3.Convert(reader, writer, children);children.Add("code");
}
else
{
ElementConverter3.Convert(reader, hiddenWriter, children);
}
break;
case "dfn":if(!hidden)
{
FoElementWriter.WriteElement(reader, writer, children);children.Add("dfn");
}
else
{
FoElementWriter.WriteElement(reader, hiddenWriter, children);
}
break;
case "em":if(!hidden)
{
InlineTextConverter.ConvertElement(reader, writer, children);children.Add("em");
}
else
{
InlineTextConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "kbd":if(!hidden)
{
KbdElement.ConvertKbd(reader, writer, children);children.Add("kbd");
}
else
{
KbdElement.ConvertKbd(reader, hiddenWriter, children);
}
break;
case "q":if(!hidden)
{
HtmlToFoConverter.ConvertElement(reader, writer, children);children.Add("q");
}
else
{
HtmlToFoConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "samp":if(!hidden)
{
ElementConverter4.ConvertElement(reader, writer, children);children.Add("samp");
}
else
{
ElementConverter4.ConvertElement(reader, hiddenWriter, children);
}
break;
case "span":if(!hidden)
{
StyledElementConverter.ConvertElement(reader, writer, children);children.Add("span");
}
else
{
StyledElementConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "strong":if(!hidden)
{
BlockElementConverter.Convert(reader, writer, children);children.Add("strong");
}
else
{
BlockElementConverter.Convert(reader, hiddenWriter, children);
}
break;
case "var":if(!hidden)
{
ElementConverter5.Convert(reader, writer, children);children.Add("var");
}
else
{
ElementConverter5.Convert(reader, hiddenWriter, children);
}
break;
case "b":if(!hidden)
{
BoldElementConverter.ConvertElement(reader, writer, children);children.Add("b");
}
else
{
BoldElementConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "big":if(!hidden)
{
ElementConverter6.ConvertElement(reader, writer, children);children.Add("big");
}
else
{
ElementConverter6.ConvertElement(reader, hiddenWriter, children);
}
break;
case "i":if(!hidden)
{
BlockElementConverter2.Convert(reader, writer, children);children.Add("i");
}
else
{
BlockElementConverter2.Convert(reader, hiddenWriter, children);
}
break;
case "small":if(!hidden)
{
SmallElement.Convert(reader, writer, children);children.Add("small");
}
else
{
SmallElement.Convert(reader, hiddenWriter, children);
}
break;
case "sub":if(!hidden)
{
SubscriptConverter.ConvertElement(reader, writer, children);children.Add("sub");
}
else
{
SubscriptConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "sup":if(!hidden)
{
SuperscriptConverter.ConvertElement(reader, writer, children);children.Add("sup");
}
else
{
SuperscriptConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "tt":if(!hidden)
{
TeletypeConverter.RenderTeletype(reader, writer, children);children.Add("tt");
}
else
{
TeletypeConverter.RenderTeletype(reader, hiddenWriter, children);
}
break;
case "del":if(!hidden)
{
DelElementConverter.ConvertDelElement(reader, writer, children);children.Add("del");
}
else
{
DelElementConverter.ConvertDelElement(reader, hiddenWriter, children);
}
break;
case "ins":if(!hidden)
{
InsConverter.ConvertInlineElement(reader, writer, children);children.Add("ins");
}
else
{
InsConverter.ConvertInlineElement(reader, hiddenWriter, children);
}
break;
case "bdo":if(!hidden)
{
BdoConverter.ConvertBdo(reader, writer, children);children.Add("bdo");
}
else
{
BdoConverter.ConvertBdo(reader, hiddenWriter, children);
}
break;
case "img":if(!hidden)
{
ImageConverter.Convert(reader, writer, children);children.Add("img");
}
else
{
ImageConverter.Convert(reader, hiddenWriter, children);
}
break;
case "a":if(!hidden)
{
AnchorConverter.Convert(reader, writer, children);children.Add("a");
}
else
{
AnchorConverter.Convert(reader, hiddenWriter, children);
}
break;
case "p":if(!hidden)
{
ParagraphHandler.Convert(reader, writer, children);children.Add("p");
}
else
{
ParagraphHandler.Convert(reader, hiddenWriter, children);
}
break;
case "pre":if(!hidden)
{
BlockConverter.ConvertElement(reader, writer, children);children.Add("pre");
}
else
{
BlockConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "div":if(!hidden)
{
DivConverter.RenderBlock(reader, writer, children);children.Add("div");
}
else
{
DivConverter.RenderBlock(reader, hiddenWriter, children);
}
break;
case "blockquote":if(!hidden)
{
BlockConverter2.ConvertBlock(reader, writer, children);children.Add("blockquote");
}
else
{
BlockConverter2.ConvertBlock(reader, hiddenWriter, children);
}
break;
case "address":if(!hidden)
{
AddressConverter.ConvertElement(reader, writer, children);children.Add("address");
}
else
{
AddressConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "hr":if(!hidden)
{
HorizontalRuleWriter.WriteHorizontalRule(reader, writer, children);children.Add("hr");
}
else
{
HorizontalRuleWriter.WriteHorizontalRule(reader, hiddenWriter, children);
}
break;
case "table":if(!hidden)
{
TableConverter.ConvertElement(reader, writer, children);children.Add("table");
}
else
{
TableConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "h1":if(!hidden)
{
BlockElementWriter.WriteBlockElement(reader, writer, "h1", children);children.Add("h1");
}
else
{
BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h1", children);
}
break;
case "h2":if(!hidden)
{
BlockElementWriter.WriteBlockElement(reader, writer, "h2", children);children.Add("h2");
}
else
{
BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h2", children);
}
break;
case "h3":if(!hidden)
{
BlockElementWriter.WriteBlockElement(reader, writer, "h3", children);children.Add("h3");
}
else
{
BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h3", children);
}
break;
case "h4":if(!hidden)
{
BlockElementWriter.WriteBlockElement(reader, writer, "h4", children);children.Add("h4");
}
else
{
BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h4", children);
}
break;
case "h5":if(!hidden)
{
BlockElementWriter.WriteBlockElement(reader, writer, "h5", children);children.Add("h5");
}
else
{
BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h5", children);
}
break;
case "h6":if(!hidden)
{
BlockElementWriter.WriteBlockElement(reader, writer, "h6", children);children.Add("h6");
}
else
{
BlockElementWriter.WriteBlockElement(reader, hiddenWriter, "h6", children);
}
break;
case "ol":if(!hidden)
{
OrderedListHandler.Convert(reader, writer, children);children.Add("ol");
}
else
{
OrderedListHandler.Convert(reader, hiddenWriter, children);
}
break;
case "ul":if(!hidden)
{
UnorderedListConverter.RenderUnorderedList(reader, writer, children);children.Add("ul");
}
else
{
UnorderedListConverter.RenderUnorderedList(reader, hiddenWriter, children);
}
break;
case "dl":if(!hidden)
{
DefinitionListConverter.RenderDefinitionList(reader, writer, children);children.Add("dl");
}
else
{
DefinitionListConverter.RenderDefinitionList(reader, hiddenWriter, children);
}
break;
// A bare li gets its own fo:list-block wrapper on the visible path. The hidden path writes the
// item without that wrapper.
case "li":if(!hidden)
{
writer.WriteStartElement("fo:list-block");
ListItemWriter.WriteListItem(reader, writer, true, 0, children);
writer.WriteEndElement();children.Add("li");
}
else
{
ListItemWriter.WriteListItem(reader, hiddenWriter, true, 0, children);
}
break;
case "script":if(!hidden)
{
// The script converter takes no children list, unlike the other cases.
ScriptConverter.ConvertScript(reader, writer);children.Add("script");
}
else
{
ScriptConverter.ConvertScript(reader, hiddenWriter);
}
break;
case "font":if(!hidden)
{
FontConverter.Convert(reader, writer, children);children.Add("font");
}
else
{
FontConverter.Convert(reader, hiddenWriter, children);
}
break;
case "form":if(!hidden)
{
HtmlElementConverter.ConvertElement(reader, writer, children);children.Add("form");
}
else
{
HtmlElementConverter.ConvertElement(reader, hiddenWriter, children);
}
break;
case "label":if(!hidden)
{
LabelElement.ConvertLabel(reader, writer, children);children.Add("label");
}
else
{
LabelElement.ConvertLabel(reader, hiddenWriter, children);
}
break;
// InputConverter reports through the ref flag whether it wrote a file input. Only then is a grey,
// outset-bordered "Browse..." inline with 2pt side margins added after it.
case "input":bool isFileInput;
if(!hidden)
{
isFileInput=false;
InputConverter.Convert(reader, writer, ref isFileInput);
if(isFileInput)
{
writer.WriteStartElement("fo:inline");
writer.WriteAttributeString("margin-left","2pt");
writer.WriteAttributeString("margin-right","2pt");
writer.WriteAttributeString("background","lightgrey");
writer.WriteAttributeString("border","1pt lightgrey outset");
writer.WriteString("Browse...");
writer.WriteEndElement();
}
children.Add("input");
}
else
{
// A separate flag is used so the hidden path writes no Browse inline at all.
bool hiddenFileInput=false;
InputConverter.Convert(reader, hiddenWriter, ref hiddenFileInput);
}
break;
case "textarea":if(!hidden)
{
TextAreaConverter.Convert(reader, writer, children);children.Add("textarea");
}
else
{
TextAreaConverter.Convert(reader, hiddenWriter, children);
}
break;
}
}
// Runs once after the child loop, only for non-empty elements.
writer.ResetState();
}
// Closes the fo:block or fo:inline opened above. Under a block-container this is the inner block,
// and the container is closed next, keeping the nesting order.
if(display!="none")
{
writer.WriteEndElement();
}
if(useBlockContainer)
{
writer.WriteEndElement();
}
writer.PopElement();
}
}
}

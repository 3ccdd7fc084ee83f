/*
 * Converts an HTML a element, read from an XmlReader, into XSL-FO on an FoXmlWriter. The single
 * static Convert method works out the element's id and display mode. Unless display is none, it
 * opens an fo:basic-link with destination, target, language and style attributes; for block
 * display the link encloses an fo:block or fo:block-container. It then walks the element's
 * children and hands each recognised tag to its own converter class. Children of a display:none
 * link are still read, but into a throwaway writer, so the reader stays in step and nothing
 * reaches the output.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Drawing;
namespace Dalronia.HtmlToFo{
/// <summary>
/// Has only the static Convert entry point; the public constructor does nothing.
/// </summary>
internal class AnchorConverter{
public AnchorConverter()        {
}
/// <summary>
/// Expects the reader on the start tag of an a element. If the element has content, the reader is
/// left on its closing a tag; an empty element leaves it on the start tag. The children list
/// gathers the tag names of the converted children, plus "text" for character data and entity
/// references.
/// </summary>
public static void Convert(System.Xml.XmlReader reader,FoXmlWriter writer,System.Collections.ArrayList parentElements)        {
// Paired with the PopElement call at the end of the method, so every return path keeps the
// writer's element stack balanced.
writer.PushElement(reader.Name);
// The id is taken from the plain attribute first, then from the inline style, then from the helper
// lookup. The first non-null value wins.
string id=reader.GetAttribute("id");
if(id==null){
id=StyleAttribute.GetAttribute(reader.GetAttribute("style"),"id");
}
if(id==null){
id=HtmlElementHelpers.GetAttributeValue(reader,writer,"id");
}
// These flags decide which elements get opened here. The closing steps at the end read the same
// flags to close exactly those elements.
bool useContainer=false;
bool hidden=false;
bool isBlock=false;
string display=StyleAttribute.GetAttribute(reader.GetAttribute("style"),"display");
if(display==null){
display=HtmlElementHelpers.GetAttributeValue(reader,writer,"display");
}
// A hidden link opens no FO elements at all. Its content is still consumed further down.
if(display=="none"){
hidden=true;
}
// In this branch the link encloses a block. Whatever is opened last (an fo:block, or an fo:block
// inside an fo:block-container) receives the positional, style and CSS attributes written below.
if(display=="block" || display=="list-item"){
isBlock=true;
writer.WriteStartElement("fo:basic-link");
string linkValue=null;
linkValue=reader.GetAttribute("href");
if(linkValue!=null){
// For "page.html#sec" the part before the hash, "page.html", becomes the external destination, and
// it is not passed through ResolveUrl. For "#sec" the hash is stripped and "sec" becomes an
// internal destination. A value with no hash goes through ResolveUrl.
int hashIndex=linkValue.IndexOf("#");
if(hashIndex!=-1){
if(hashIndex!=0){
linkValue=linkValue.Substring(0,hashIndex);
writer.WriteAttributeString("external-destination",linkValue);
}
else{
linkValue=linkValue.Remove(0,1);
writer.WriteAttributeString("internal-destination",linkValue);
}
}
else{
string resolvedUrl=HtmlElementHelpers.ResolveUrl(writer,linkValue);
writer.WriteAttributeString("external-destination",resolvedUrl);
}
}
// "_blank" maps to a new window. Any other target value, including an empty one, maps to replace.
linkValue=reader.GetAttribute("target");
if(linkValue!=null){
if(linkValue.Equals("_blank")){
writer.WriteAttributeString("show-destination","new");
}
else{
writer.WriteAttributeString("show-destination","replace");
}
}
// Hyphens become spaces, so "en-US" is written as "en US".
linkValue=reader.GetAttribute("lang");
if(linkValue!=null){
linkValue=linkValue.Replace("-"," ");
writer.WriteAttributeString("language",linkValue);
}
linkValue=reader.GetAttribute("dir");
if(linkValue!=null){
writer.WriteAttributeString("dir",linkValue);
}
linkValue=reader.GetAttribute("xml:lang");
if(linkValue!=null){
writer.WriteAttributeString("xml:lang",linkValue);
}
// Either check on the inline style is enough to switch to an fo:block-container instead of a plain
// fo:block.
if(StyleAttribute.NeedsBlockContainer(reader.GetAttribute("style"),reader,writer)){
useContainer=true;
}
if(StyleAttribute.HasOverflow(reader.GetAttribute("style"),reader,writer)){
useContainer=true;
}
if(useContainer){
writer.WriteStartElement("fo:block-container");
}
else{
writer.WriteStartElement("fo:block");
}
// These HTML attributes are copied onto the block unchanged, each one only when it is present.
string attrValue=null;
attrValue=reader.GetAttribute("top");
if(attrValue!=null){
writer.WriteAttributeString("top",attrValue);
}
attrValue=reader.GetAttribute("bottom");
if(attrValue!=null){
writer.WriteAttributeString("bottom",attrValue);
}
attrValue=reader.GetAttribute("left");
if(attrValue!=null){
writer.WriteAttributeString("left",attrValue);
}
attrValue=reader.GetAttribute("right");
if(attrValue!=null){
writer.WriteAttributeString("right",attrValue);
}
attrValue=reader.GetAttribute("position");
if(attrValue!=null){
writer.WriteAttributeString("position",attrValue);
}
attrValue=reader.GetAttribute("z-index");
if(attrValue!=null){
writer.WriteAttributeString("z-index",attrValue);
}
attrValue=reader.GetAttribute("float");
if(attrValue!=null){
writer.WriteAttributeString("float",attrValue);
}
attrValue=reader.GetAttribute("width");
if(attrValue!=null){
writer.WriteAttributeString("width",attrValue);
}
attrValue=reader.GetAttribute("height");
if(attrValue!=null){
writer.WriteAttributeString("height",attrValue);
}
// The StyleAttribute constructor is called only for its effect on the writer; the instance itself
// is discarded.
attrValue=reader.GetAttribute("style");
if(attrValue!=null){
new StyleAttribute(writer,attrValue);
}
HtmlElementHelpers.CopyCssAttributes(reader,writer);
// These two attributes come after the style and CSS copying, so they are the last ones written on
// the container element.
if(useContainer){
writer.WriteAttributeString("overflow","visible");
writer.WriteAttributeString("top","100%");
}
if(useContainer){
// The inner fo:block sits inside the container, so the content is written into it. The
// useContainer check at the end of the method closes it.
writer.WriteStartElement("fo:block");
}
}
else if(display!="none"){
writer.WriteStartElement("fo:basic-link");
string linkValue=null;
linkValue=reader.GetAttribute("href");
if(linkValue!=null){
int hashIndex=linkValue.IndexOf("#");
if(hashIndex!=-1){
if(hashIndex!=0){
linkValue=linkValue.Substring(0,hashIndex);
writer.WriteAttributeString("external-destination",linkValue);
}
else{
linkValue=linkValue.Remove(0,1);
writer.WriteAttributeString("internal-destination",linkValue);
}
}
else{
string resolvedUrl=HtmlElementHelpers.ResolveUrl(writer,linkValue);
writer.WriteAttributeString("external-destination",resolvedUrl);
}
}
linkValue=reader.GetAttribute("target");
if(linkValue!=null){
if(linkValue.Equals("_blank")){
writer.WriteAttributeString("show-destination","new");
}
else{
writer.WriteAttributeString("show-destination","replace");
}
}
linkValue=reader.GetAttribute("lang");
if(linkValue!=null){
linkValue=linkValue.Replace("-"," ");
writer.WriteAttributeString("language",linkValue);
}
linkValue=reader.GetAttribute("dir");
if(linkValue!=null){
writer.WriteAttributeString("dir",linkValue);
}
linkValue=reader.GetAttribute("xml:lang");
if(linkValue!=null){
writer.WriteAttributeString("xml:lang",linkValue);
}
linkValue=reader.GetAttribute("style");
if(linkValue!=null){
new StyleAttribute(writer,linkValue);
}
HtmlElementHelpers.CopyCssAttributes(reader,writer);
}
// The link colour and underline are added only when a destination attribute was written. An a
// element without href, used only as an id target, therefore keeps normal text styling. The
// attributes go on the element opened most recently, which in the block branch is the fo:block
// rather than the link.
if(display!="none"){
if(writer.WrittenAttributes.Contains("external-destination") || writer.WrittenAttributes.Contains("internal-destination")){
writer.WriteAttributeString("color",writer.LinkColor);
writer.WriteAttributeString("text-decoration","underline");
}
}
// This writer shares the conversion and render contexts but writes into an in-memory buffer. The
// buffer is not read again in this method, so hidden content is parsed and then dropped.
System.IO.StringWriter hiddenOutput=new System.IO.StringWriter();
FoXmlWriter hiddenWriter=new FoXmlWriter(hiddenOutput,writer.ConversionContext,writer.RenderContext);
System.Collections.ArrayList children=new System.Collections.ArrayList();
// Moves the reader back to the element node, so IsEmptyElement describes the a element itself. For
// an empty a element the child loop is skipped entirely.
reader.MoveToElement();
if(!reader.IsEmptyElement){
writer.LoadStylesheets(reader);
writer.GetLineNumber(reader);
// The loop stops at the first closing a tag. Nested converters are called on start tags, so the
// closing tags of their own elements do not end this loop.
while(reader.Read() && (reader.NodeType!=XmlNodeType.EndElement || !reader.LocalName.ToLower().ToLower().Equals("a"))){
writer.PageNumber=writer.GetLineNumber(reader);
writer.Anchor=reader.Name;
// ReadString moves the reader to the next non-text node. The checks below are separate ifs, not
// else branches, so a start tag or entity reached this way is handled in the same pass.
if(XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType){
if(!hidden){
writer.WriteString(reader.ReadString());
children.Add("text");
}
else{
hiddenWriter.WriteString(reader.ReadString());
}
}
// An entity is decoded by name and wrapped in an fo:inline with linefeed-treatment preserve.
if(XmlNodeType.EntityReference == reader.NodeType){
if(!hidden){
writer.WriteStartElement("fo:inline");
writer.WriteAttributeString("linefeed-treatment","preserve");
writer.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
writer.WriteEndElement();
children.Add("text");
}
else{
hiddenWriter.WriteStartElement("fo:inline");
hiddenWriter.WriteAttributeString("linefeed-treatment","preserve");
hiddenWriter.WriteString(HtmlEntityDecoder.DecodeEntities(reader.Name));
hiddenWriter.WriteEndElement();
}
}
// Catches the case where ReadString above stopped on the closing a tag, which the while condition
// only checks after the next Read.
if(reader.NodeType==XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("a")){
break;
}
// Each case sends visible content to the main writer and records the tag in children. When the
// link is hidden, the same converter writes to hiddenWriter and nothing is added to children.
switch(reader.LocalName.ToLower()){
case "abbr":
if(!hidden){
ElementConverter.ConvertElement(reader,writer,children);
children.Add("abbr");
}
else{
ElementConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "acronym":
if(!hidden){
ElementConverter2.ConvertElement(reader,writer,children);
children.Add("acronym");
}
else{
ElementConverter2.ConvertElement(reader,hiddenWriter,children);
}
break;
case "br":
if(!hidden){
BrConverter.Convert(reader,writer,children);
children.Add("br");
}
else{
BrConverter.Convert(reader,hiddenWriter,children);
}
break;
case "cite":
if(!hidden){
CiteConverter.WriteCite(reader,writer,children);
children.Add("cite");
}
else{
CiteConverter.WriteCite(reader,hiddenWriter,children);
}
break;
case "code":
if(!hidden){
ElementConverter3.Convert(reader,writer,children);
children.Add("code");
}
else{
ElementConverter3.Convert(reader,hiddenWriter,children);
}
break;
case "dfn":
if(!hidden){
FoElementWriter.WriteElement(reader,writer,children);
children.Add("dfn");
}
else{
FoElementWriter.WriteElement(reader,hiddenWriter,children);
}
break;
case "em":
if(!hidden){
InlineTextConverter.ConvertElement(reader,writer,children);
children.Add("em");
}
else{
InlineTextConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "kbd":
if(!hidden){
KbdElement.ConvertKbd(reader,writer,children);
children.Add("kbd");
}
else{
KbdElement.ConvertKbd(reader,hiddenWriter,children);
}
break;
case "q":
if(!hidden){
HtmlToFoConverter.ConvertElement(reader,writer,children);
children.Add("q");
}
else{
HtmlToFoConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "samp":
if(!hidden){
ElementConverter4.ConvertElement(reader,writer,children);
children.Add("samp");
}
else{
ElementConverter4.ConvertElement(reader,hiddenWriter,children);
}
break;
case "span":
if(!hidden){
StyledElementConverter.ConvertElement(reader,writer,children);
children.Add("span");
}
else{
StyledElementConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "strong":
if(!hidden){
BlockElementConverter.Convert(reader,writer,children);
children.Add("strong");
}
else{
BlockElementConverter.Convert(reader,hiddenWriter,children);
}
break;
case "var":
if(!hidden){
ElementConverter5.Convert(reader,writer,children);
children.Add("var");
}
else{
ElementConverter5.Convert(reader,hiddenWriter,children);
}
break;
case "b":
if(!hidden){
BoldElementConverter.ConvertElement(reader,writer,children);
children.Add("b");
}
else{
BoldElementConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "big":
if(!hidden){
ElementConverter6.ConvertElement(reader,writer,children);
children.Add("big");
}
else{
ElementConverter6.ConvertElement(reader,hiddenWriter,children);
}
break;
case "i":
if(!hidden){
BlockElementConverter2.Convert(reader,writer,children);
children.Add("i");
}
else{
BlockElementConverter2.Convert(reader,hiddenWriter,children);
}
break;
case "small":
if(!hidden){
SmallElement.Convert(reader,writer,children);
children.Add("small");
}
else{
SmallElement.Convert(reader,hiddenWriter,children);
}
break;
case "sub":
if(!hidden){
SubscriptConverter.ConvertElement(reader,writer,children);
children.Add("sub");
}
else{
SubscriptConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "sup":
if(!hidden){
SuperscriptConverter.ConvertElement(reader,writer,children);
children.Add("sup");
}
else{
SuperscriptConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "tt":
if(!hidden){
TeletypeConverter.RenderTeletype(reader,writer,children);
children.Add("tt");
}
else{
TeletypeConverter.RenderTeletype(reader,hiddenWriter,children);
}
break;
case "del":
if(!hidden){
DelElementConverter.ConvertDelElement(reader,writer,children);
children.Add("del");
}
else{
DelElementConverter.ConvertDelElement(reader,hiddenWriter,children);
}
break;
case "ins":
if(!hidden){
InsConverter.ConvertInlineElement(reader,writer,children);
children.Add("ins");
}
else{
InsConverter.ConvertInlineElement(reader,hiddenWriter,children);
}
break;
case "bdo":
if(!hidden){
BdoConverter.ConvertBdo(reader,writer,children);
children.Add("bdo");
}
else{
BdoConverter.ConvertBdo(reader,hiddenWriter,children);
}
break;
case "img":
if(!hidden){
ImageConverter.Convert(reader,writer,children);
children.Add("img");
}
else{
ImageConverter.Convert(reader,hiddenWriter,children);
}
break;
case "p":
if(!hidden){
ParagraphHandler.Convert(reader,writer,children);
children.Add("p");
}
else{
ParagraphHandler.Convert(reader,hiddenWriter,children);
}
break;
case "pre":
if(!hidden){
BlockConverter.ConvertElement(reader,writer,children);
children.Add("pre");
}
else{
BlockConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "div":
if(!hidden){
DivConverter.RenderBlock(reader,writer,children);
children.Add("div");
}
else{
DivConverter.RenderBlock(reader,hiddenWriter,children);
}
break;
case "blockquote":
if(!hidden){
BlockConverter2.ConvertBlock(reader,writer,children);
children.Add("blockquote");
}
else{
BlockConverter2.ConvertBlock(reader,hiddenWriter,children);
}
break;
case "address":
if(!hidden){
AddressConverter.ConvertElement(reader,writer,children);
children.Add("address");
}
else{
AddressConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "hr":
if(!hidden){
HorizontalRuleWriter.WriteHorizontalRule(reader,writer,children);
children.Add("hr");
}
else{
HorizontalRuleWriter.WriteHorizontalRule(reader,hiddenWriter,children);
}
break;
case "table":
if(!hidden){
TableConverter.ConvertElement(reader,writer,children);
children.Add("table");
}
else{
TableConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "h1":
if(!hidden){
BlockElementWriter.WriteBlockElement(reader,writer,"h1",children);
children.Add("h1");
}
else{
BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h1",children);
}
break;
case "h2":
if(!hidden){
BlockElementWriter.WriteBlockElement(reader,writer,"h2",children);
children.Add("h2");
}
else{
BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h2",children);
}
break;
case "h3":
if(!hidden){
BlockElementWriter.WriteBlockElement(reader,writer,"h3",children);
children.Add("h3");
}
else{
BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h3",children);
}
break;
case "h4":
if(!hidden){
BlockElementWriter.WriteBlockElement(reader,writer,"h4",children);
children.Add("h4");
}
else{
BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h4",children);
}
break;
case "h5":
if(!hidden){
BlockElementWriter.WriteBlockElement(reader,writer,"h5",children);
children.Add("h5");
}
else{
BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h5",children);
}
break;
case "h6":
if(!hidden){
BlockElementWriter.WriteBlockElement(reader,writer,"h6",children);
children.Add("h6");
}
else{
BlockElementWriter.WriteBlockElement(reader,hiddenWriter,"h6",children);
}
break;
case "ol":
if(!hidden){
OrderedListHandler.Convert(reader,writer,children);
children.Add("ol");
}
else{
OrderedListHandler.Convert(reader,hiddenWriter,children);
}
break;
case "ul":
if(!hidden){
UnorderedListConverter.RenderUnorderedList(reader,writer,children);
children.Add("ul");
}
else{
UnorderedListConverter.RenderUnorderedList(reader,hiddenWriter,children);
}
break;
case "dl":
if(!hidden){
DefinitionListConverter.RenderDefinitionList(reader,writer,children);
children.Add("dl");
}
else{
DefinitionListConverter.RenderDefinitionList(reader,hiddenWriter,children);
}
break;
// A bare li has no surrounding list here, so in the visible case it gets its own fo:list-block.
// The hidden case writes the item without that wrapper.
case "li":
if(!hidden){
writer.WriteStartElement("fo:list-block");
ListItemWriter.WriteListItem(reader,writer,true,0,children);
writer.WriteEndElement();
children.Add("li");
}
else{
ListItemWriter.WriteListItem(reader,hiddenWriter,true,0,children);
}
break;
case "script":
if(!hidden){
ScriptConverter.ConvertScript(reader,writer);
children.Add("script");
}
else{
ScriptConverter.ConvertScript(reader,hiddenWriter);
}
break;
case "font":
if(!hidden){
FontConverter.Convert(reader,writer,children);
children.Add("font");
}
else{
FontConverter.Convert(reader,hiddenWriter,children);
}
break;
case "form":
if(!hidden){
HtmlElementConverter.ConvertElement(reader,writer,children);
children.Add("form");
}
else{
HtmlElementConverter.ConvertElement(reader,hiddenWriter,children);
}
break;
case "label":
if(!hidden){
LabelElement.ConvertLabel(reader,writer,children);
children.Add("label");
}
else{
LabelElement.ConvertLabel(reader,hiddenWriter,children);
}
break;
// The converter reports through the ref flag whether the input was a file input. Only then is a
// grey "Browse..." box written after it.
case "input":
if(!hidden){
bool isFileInput=false;
InputConverter.Convert(reader,writer,ref isFileInput);
if(isFileInput){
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
else{
bool hiddenFileInput=false;
InputConverter.Convert(reader,hiddenWriter,ref hiddenFileInput);
}
break;
case "textarea":
if(!hidden){
TextAreaConverter.Convert(reader,writer,children);
children.Add("textarea");
}
else{
TextAreaConverter.Convert(reader,hiddenWriter,children);
}
break;
// An unrecognised tag gets no FO element of its own, but the loop keeps reading, so its text and
// any recognised descendants are still written into this link.
default:
break;
}
}
writer.ResetState();
}
// The id is written as an empty fo:wrapper after the content, and it is written even when the link
// is hidden. It goes inside the still-open link or block, so it stays available as a target for
// internal destinations.
if(id!=null){
writer.WriteStartElement("fo:wrapper");
writer.WriteAttributeString("id",id);
writer.WriteEndElement();
}
// Closes in reverse order of opening. The link is open whenever display is not none, the fo:block
// exists only in the block branch, and the container's inner fo:block only when useContainer is
// set. For example, a block link with a container opened three elements and closes three here.
if(display!="none"){
writer.WriteEndElement();
}
if(isBlock){
writer.WriteEndElement();
}
if(useContainer){
writer.WriteEndElement();
}
writer.PopElement();
}
}
}

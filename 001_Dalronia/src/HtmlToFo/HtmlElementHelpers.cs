/*
 * Helpers for the XHTML-to-FO conversion. They sort tag names into display categories and send
 * each element's computed CSS either to the FO writer or to a caller's deferred table, warning on
 * unsupported properties. They also resolve url references against the writer's base URI, and
 * write spacing attributes and small SVG list bullets. The FoXmlWriter is the state all of them
 * share: its stylesheets, its written-attribute set, its parent-element lookup and its warning
 * list. WarningLocation and WarningMessages supply the location and source text for those
 * warnings.
 */
using System;
using System.Xml;
namespace Dalronia.HtmlToFo {
internal class HtmlElementHelpers {
public HtmlElementHelpers() {}
/// <summary>
/// Maps an HTML tag name to the category the converter uses to choose block, inline, table, list or
/// text handling.
/// </summary>
public static XhtmlBootstrap.DisplayType GetDisplayType(string tagName) {
string name=tagName;
// The match is on the exact string, so it is case-sensitive: "DIV" falls to the default branch.
switch (name) {
default:

// An unknown tag is reported only on the console, not in the conversion warnings, and is then
// treated as Unknown.
Console.WriteLine("Warning: unknown tag <"+tagName+">");
return XhtmlBootstrap.DisplayType.Unknown;

case "a":
case "abbr":
case "acronym":
case "address":
case "b":
case "bdo":
case "big":
case "blockquote":
case "cite":
case "code":
case "del":
case "dfn":
case "em":
case "font":
case "i":
case "img":
case "input":
case "ins":
case "kbd":
case "label":
case "q":
case "samp":
case "small":
case "span":
case "strong":
case "sub":
case "sup":
case "tt":
case "var":
return XhtmlBootstrap.DisplayType.Inline;

case "br":
case "dd":
case "div":
case "dl":
case "dt":
case "form":
case "h1":
case "h2":
case "h3":
case "h4":
case "h5":
case "h6":
case "hr":
case "p":
case "pre":
return XhtmlBootstrap.DisplayType.Block;

case "caption":
case "col":
case "colgroup":
case "table":
case "tbody":
case "td":
case "tfoot":
case "th":
case "thead":
case "tr":
return XhtmlBootstrap.DisplayType.Table;

case "li":
case "ol":
case "ul":
return XhtmlBootstrap.DisplayType.List;

case "text":
return XhtmlBootstrap.DisplayType.Text;

// This pseudo tag name returns Unknown without the console warning. The same string is checked as
// a style flag in WriteSpacing.
case "Contain width":
return XhtmlBootstrap.DisplayType.Unknown;
}
}
/// <summary>
/// Every CopyCssAttributes overload follows the same order: extend the stylesheets from the
/// element, move the reader back to the element, compute its style, then route each property. A
/// null style writes nothing.
/// </summary>
public static void CopyCssAttributes(System.Xml.XmlReader reader, FoXmlWriter writer) {
writer.Stylesheets.Extend(reader,true);
// The call above can leave the reader positioned on an attribute. The element has to be current
// again before ComputeStyle looks up its style.
reader.MoveToElement();
Dalronia.Css.CssStyle style=writer.Stylesheets.ComputeStyle(reader);
if (style!=null) {
foreach (string property in style.Keys) {
// Only properties in XhtmlBootstrap.SupportedAttributes reach the FO output. Any other property
// adds one warning, located by the writer's position and the property name.
if (XhtmlBootstrap.SupportedAttributes.Contains(property)) writer.WriteAttributeString(property,style[property]);
else writer.ConversionContext.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute is used in css",WarningMessages.Source,WarningLocation.Create(writer,property)));
}
}
}
/// <summary>
/// Same as the basic overload, except that supported properties listed in excludedProperties are
/// skipped silently, with no warning.
/// </summary>
public static void CopyCssAttributes(System.Xml.XmlReader reader,FoXmlWriter writer,System.Collections.ArrayList excludedProperties) {
writer.Stylesheets.Extend(reader,true);
reader.MoveToElement();
Dalronia.Css.CssStyle style=writer.Stylesheets.ComputeStyle(reader);
if (style!=null) {
foreach (string property in style.Keys) {
if (XhtmlBootstrap.SupportedAttributes.Contains(property)) {
if (!excludedProperties.Contains(property)) writer.WriteAttributeString(property,style[property]);
} else writer.ConversionContext.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute is used in css",WarningMessages.Source,WarningLocation.Create(writer,property)));
}
}
}
public static void CopyCssAttributes(System.Xml.XmlReader reader,FoXmlWriter writer,System.Collections.ArrayList excludedProperties,System.Collections.Hashtable deferredProperties) {
writer.Stylesheets.Extend(reader,true);
reader.MoveToElement();
Dalronia.Css.CssStyle style=writer.Stylesheets.ComputeStyle(reader);
if (style!=null) {
foreach (string property in style.Keys) {
if (XhtmlBootstrap.SupportedAttributes.Contains(property)) {
// Excluded properties are kept for the caller rather than dropped. If a key is already in the
// table, the earlier value is kept and the new one is ignored.
if (!excludedProperties.Contains(property)) writer.WriteAttributeString(property,style[property]);
else if (!deferredProperties.Contains(property)) deferredProperties.Add(property,style[property]);
} else writer.ConversionContext.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute is used in css",WarningMessages.Source,WarningLocation.Create(writer,property)));
}
}
}
/// <summary>
/// The only difference from the exclusion overload is the extra true passed to WriteAttributeString
/// for each written property. The important parameter itself is not read.
/// </summary>
public static void CopyCssAttributes(System.Xml.XmlReader reader,FoXmlWriter writer,System.Collections.ArrayList excludedProperties,bool important) {
writer.Stylesheets.Extend(reader,true);
reader.MoveToElement();
Dalronia.Css.CssStyle style=writer.Stylesheets.ComputeStyle(reader);
if (style!=null) {
foreach (string property in style.Keys) {
if (XhtmlBootstrap.SupportedAttributes.Contains(property)) {
if (!excludedProperties.Contains(property)) writer.WriteAttributeString(property,style[property],true);
} else writer.ConversionContext.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute is used in css",WarningMessages.Source,WarningLocation.Create(writer,property)));
}
}
}
/// <summary>
/// Nothing is written here. Every supported property goes into deferredProperties, first value
/// kept, so the caller decides where it lands. Unsupported properties still produce warnings.
/// </summary>
public static void CopyCssAttributes(System.Xml.XmlReader reader,FoXmlWriter writer,System.Collections.Hashtable deferredProperties) {
writer.Stylesheets.Extend(reader,true);
reader.MoveToElement();
Dalronia.Css.CssStyle style=writer.Stylesheets.ComputeStyle(reader);
if (style!=null) {
foreach (string property in style.Keys) {
if (XhtmlBootstrap.SupportedAttributes.Contains(property)) {
if (!deferredProperties.Contains(property)) deferredProperties.Add(property,style[property]);
} else writer.ConversionContext.Warnings.Add(new Dalronia.Core.Warning("unsupported attribute is used in css",WarningMessages.Source,WarningLocation.Create(writer,property)));
}
}
}
/// <summary>
/// Returns the computed value of one property, or null if the style is null or lacks it. Like
/// CopyCssAttributes it first extends the stylesheets from the element, but it checks no supported
/// list and adds no warning.
/// </summary>
public static string GetAttributeValue(System.Xml.XmlReader reader,FoXmlWriter writer,string propertyName) {
string value=null;
writer.Stylesheets.Extend(reader,true);
reader.MoveToElement();
Dalronia.Css.CssStyle style=writer.Stylesheets.ComputeStyle(reader);
if (style!=null) {
foreach (string property in style.Keys) {
if (property==propertyName) value=style[property];
}
}
return value;
}
/// <summary>
/// Makes a url or CSS url(...) value absolute against writer.BaseUri. Values with a colon, or any
/// value when there is no base, come back unchanged.
/// </summary>
public static string ResolveUrl(FoXmlWriter writer,string url) {
// An empty reference resolves to the base URI's Authority, or stays as it is when no base is set.
if (url==""||url=="url()") {
if (writer.BaseUri!=null) return writer.BaseUri.Authority;
return url;
}
if (url.Length>4) {
string prefix=url.Substring(0,4);
if (prefix.Equals("url(")) {
url=url.Trim();
// This drops the "url(" prefix and the last character after trimming, so "url(img/a.png)" becomes
// "img/a.png".
url=url.Substring(4,url.Length-5);
}
}
// A colon is taken to mean the value already carries a scheme or a drive, so it is not combined
// with the base.
if (url.IndexOf(":")!=-1) return url;
if (writer.BaseUri==null) return url;
if (!writer.BaseUri.IsFile) {
Uri baseUri=writer.BaseUri;
if (baseUri!=null) {
string host=baseUri.Host;
string result=baseUri.AbsoluteUri;
if (baseUri.Query!=null && baseUri.Query!="") result=result.Remove(result.Length-baseUri.Query.Length,baseUri.Query.Length);
if (baseUri.Fragment!=null) result=result.Remove(result.Length-baseUri.Fragment.Length,baseUri.Fragment.Length);
if (url[0]!='/') {
int segmentOffset=0;
if (baseUri.Segments.Length>0 && !baseUri.Segments[baseUri.Segments.Length-1].EndsWith("/")) {
result=result.Remove(result.Length-baseUri.Segments[baseUri.Segments.Length-1].Length,baseUri.Segments[baseUri.Segments.Length-1].Length);
result=result.Remove(result.Length-1,1);
segmentOffset=1;
}
string rest=url;int levelsUp=0;
// Each pass drops the first three characters and counts one level, as long as "../" still appears
// anywhere in the remainder.
while (rest.IndexOf("../")!=-1) {
rest=rest.Remove(0,3);levelsUp++;
}
for (int i=0;i<levelsUp;i++) {
// Each level drops one more base segment, working leftward from the end. The root segment is
// never dropped, so extra "../" levels stay at the root.
if (baseUri.Segments.Length>1 && baseUri.Segments.Length-1-i-segmentOffset>0) result=result.Remove(result.Length-baseUri.Segments[baseUri.Segments.Length-1-i-segmentOffset].Length,baseUri.Segments[baseUri.Segments.Length-1-i-segmentOffset].Length);
}
url=url.Remove(0,levelsUp*3);
url="/"+url;
result+=url;
} else result=host+url;
if (result.IndexOf("://")==-1 && result.IndexOf("http:\\")==-1) {
result="http://"+result;
}
return result;
}
} else {
// For a file base the work is done on AbsolutePath instead of the full URI. A host, if present, is
// put back afterwards as a "//host" prefix.
Uri baseUri=writer.BaseUri;
if (baseUri!=null) {
string host=baseUri.Host;
string path=baseUri.AbsolutePath;
// Values starting with two forward slashes or two backslashes are returned unchanged.
if ((url[0]=='/') && (url[1]=='/')) return url;
if ((url[0]=='\\') && (url[1]=='\\')) return url;
if (url[0]!='/') {
int segmentOffset=0;
if (baseUri.Segments.Length>0 && !baseUri.Segments[baseUri.Segments.Length-1].EndsWith("/")) {
path=path.Remove(path.Length-baseUri.Segments[baseUri.Segments.Length-1].Length,baseUri.Segments[baseUri.Segments.Length-1].Length);
path=path.Remove(path.Length-1,1);
segmentOffset=1;
}
string rest=url;int levelsUp=0;
while (rest.IndexOf("../")!=-1) {
rest=rest.Remove(0,3);levelsUp++;
}
for (int i=0;i<levelsUp;i++) {
if (baseUri.Segments.Length>1 && baseUri.Segments.Length-1-i-segmentOffset>0) path=path.Remove(path.Length-baseUri.Segments[baseUri.Segments.Length-1-i-segmentOffset].Length,baseUri.Segments[baseUri.Segments.Length-1-i-segmentOffset].Length);
}
url=url.Remove(0,levelsUp*3);url="/"+url;
path+=url;
if (host!="") path="//"+host+path;
} else {
if (path.IndexOf(":/")==-1) return url;
// A root-relative url keeps the base path's leading part, up to and including ":/", and is
// appended to it. A path without ":/" leaves the url unchanged.
string drive=path.Substring(0,path.IndexOf(":/")+2);
if (host!="") path="//"+host+drive+url;
else path=drive+url;
}
return path;
}
}
return url;
}
/// <summary>
/// Adds 0.5cm block spacing unless the writer has already written a margin, margin-top or
/// margin-bottom attribute. A lone "Contain width" flag also suppresses it.
/// </summary>
public static void WriteSpacing(FoXmlWriter writer,System.Collections.ArrayList styleFlags) {
if (writer.WrittenAttributes.Contains("margin") || writer.WrittenAttributes.Contains("margin-top") || writer.WrittenAttributes.Contains("margin-bottom")) return;
if (styleFlags.Count==1 && styleFlags[0] as string=="Contain width") return;
// Inside an li with no style flags, only space-after is written, so the item's content does not
// get extra space above it.
if (writer.ParentElement()!="li" || styleFlags.Count>0) {
writer.WriteAttributeString("space-before","0.5cm");
writer.WriteAttributeString("space-after","0.5cm");
} else {
writer.WriteAttributeString("space-after","0.5cm");
}
}
/// <summary>
/// Writes 0.5cm space-before and space-after, except directly inside li, dd or dt.
/// </summary>
public static void WriteSpacing(FoXmlWriter writer,bool defaultSpacing) {
if (writer.ParentElement()!="li" && writer.ParentElement()!="dd" && writer.ParentElement()!="dt") {
writer.WriteAttributeString("space-before","0.5cm");
writer.WriteAttributeString("space-after","0.5cm");
}
}
/// <summary>
/// Same parent rule as above, but the caller's margin value goes to margin-top and margin-bottom.
/// </summary>
public static void WriteSpacing(FoXmlWriter writer,string margin) {
if (writer.ParentElement()!="li" && writer.ParentElement()!="dd" && writer.ParentElement()!="dt") {
writer.WriteAttributeString("margin-top",margin);
writer.WriteAttributeString("margin-bottom",margin);
}
}
/// <summary>
/// Each bullet writer opens three nested elements and closes them in reverse order: the foreign
/// object, a 4x4 SVG, and the shape. A null or empty color falls back to black.
/// </summary>
public static void WriteCircleBullet(FoXmlWriter writer,string color) {
if (color==""||color==null) color="black";
writer.WriteStartElement("fo:instream-foreign-object");
writer.WriteStartElement("svg:svg");
writer.WriteAttributeString("width","4");
writer.WriteAttributeString("height","4");
writer.WriteStartElement("svg:circle");
writer.WriteAttributeString("cx","2");
writer.WriteAttributeString("cy","2");
writer.WriteAttributeString("r","2");
writer.WriteAttributeString("fill",color);
writer.WriteEndElement();
writer.WriteEndElement();
writer.WriteEndElement();
}
/// <summary>
/// Same 4x4 circle as the filled bullet, but with no fill and a 0.2-wide stroke in the given color.
/// </summary>
public static void WriteOutlinedCircleBullet(FoXmlWriter writer,string color) {
if (color==""||color==null) color="black";
writer.WriteStartElement("fo:instream-foreign-object");
writer.WriteStartElement("svg:svg");
writer.WriteAttributeString("width","4");
writer.WriteAttributeString("height","4");
writer.WriteStartElement("svg:circle");
writer.WriteAttributeString("cx","2");
writer.WriteAttributeString("cy","2");
writer.WriteAttributeString("r","2");
writer.WriteAttributeString("fill","none");
writer.WriteAttributeString("stroke-width","0.2");
writer.WriteAttributeString("stroke",color);
writer.WriteEndElement();
writer.WriteEndElement();
writer.WriteEndElement();
}
/// <summary>
/// The square is a 3.7-sided rect at the SVG origin, filled and stroked in the same color.
/// </summary>
public static void WriteSquareBullet(FoXmlWriter writer,string color) {
if (color==""||color==null) color="black";
writer.WriteStartElement("fo:instream-foreign-object");
writer.WriteStartElement("svg:svg");
writer.WriteAttributeString("width","4");
writer.WriteAttributeString("height","4");
writer.WriteStartElement("svg:rect");
writer.WriteAttributeString("width","3.7");
writer.WriteAttributeString("height","3.7");
writer.WriteAttributeString("fill",color);
writer.WriteAttributeString("stroke-width","0.2");
writer.WriteAttributeString("stroke",color);
writer.WriteEndElement();
writer.WriteEndElement();
writer.WriteEndElement();
}
}}
namespace Dalronia.HtmlToFo {
using System.Xml;
using System.Collections;
internal class AttributeStore: Dalronia.Xml.ScopedAttributeStack {
public AttributeStore() {
}
/// <summary>
/// Returns null for an element with no attributes. An element with attributes but no color
/// attribute gets an empty table, not null. Otherwise the table holds just the color value.
/// </summary>
public override Hashtable Parse(XmlReader reader) {
bool hasAttributes=false;
Hashtable attributes=new Hashtable();
if (reader.HasAttributes) {
string color=reader.GetAttribute("color");
if (color!=null && !attributes.ContainsKey("class")) {
attributes.Add("color",color);
}
hasAttributes=true;
}
if (hasAttributes) {
return attributes;
}
return null;
}
}}
namespace Dalronia.HtmlToFo {
internal sealed class WarningMessages {
public const string UnsupportedAttribute="unsupported attribute is used";
public const string UnsupportedCssAttribute="unsupported attribute is used in css";
public const string UnsupportedStyleAttribute="unsupported attribute is used in style";
public const string UnsupportedTableTag="unsupported tag is used in table";
public const string InvalidFontSize="invalid size range is used in font";
public const string MissingLink="there is no such link";
public const string HtmlParseError="Error while parsing HTML tree";
public const string XslTransformationFailed="XSL transformation failed: incorrect XSL or XML file";
/// <summary>
/// Used as the source of every warning that CopyCssAttributes adds.
/// </summary>
public const string Source="Dalronia.XHTML";
public WarningMessages() {}
}
}
namespace Dalronia.HtmlToFo {
using System;
/// <summary>
/// Holds where a warning applies and formats it as text. The element and attribute may be null.
/// </summary>
internal class WarningLocation {
private int line;
private string element;
private string attribute;
public static WarningLocation Create(FoXmlWriter writer) {
WarningLocation location=new WarningLocation();
// The writer's PageNumber is stored as the number that ToString reports as the line.
location.line=writer.PageNumber;
location.element=writer.Anchor;
return location;
}
public static WarningLocation Create(FoXmlWriter writer,string attributeName) {
WarningLocation location=new WarningLocation();
location.line=writer.PageNumber;
location.element=writer.Anchor;
location.attribute=attributeName;
return location;
}
public static WarningLocation Create(int lineNumber,string elementName,string attributeName) {
WarningLocation location=new WarningLocation();
location.line=lineNumber;
location.element=elementName;
location.attribute=attributeName;
return location;
}
public override string ToString() {
if (attribute==null) return "<"+element+"...> at line "+line;
else return attribute+" in <"+element+"...> at line "+line;
}
}}

/*
 * Turns one HTML col element into a single fo:table-column. It maps span to number-columns-spanned
 * and width to column-width, and copies the id, dir, xml:lang, lang and style-derived attributes.
 * The work sits between PushElement and PopElement on the writer. Any content inside a non-empty
 * col is read past without output, so the reader ends on the closing col tag, matched
 * case-insensitively.
 */
namespace Dalronia.HtmlToFo
{
using System.Xml;
using System;
using System.Collections;




internal class ColumnConverter
{
public ColumnConverter()
{}
public static void ConvertColumn(XmlReader reader,FoXmlWriter writer,ArrayList siblings)
{

writer.PushElement(reader.Name);
writer.WriteStartElement("fo:table-column");
String value;
value=null;
value=reader.GetAttribute("span");
if(value!=null)
{
writer.WriteAttributeString("number-columns-spanned",value);
}
value=reader.GetAttribute("width");
if(value!=null)
{
writer.WriteAttributeString("column-width",value);
}
value=reader.GetAttribute("id");
if(value!=null)
{
writer.WriteAttributeString("id",value);
}
value=reader.GetAttribute("lang");
if(value!=null)
{
// Hyphens become spaces, so lang="en-GB" is written as language="en GB".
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
// Returns to the element node before IsEmptyElement is tested, since that property only reports
// true on the element itself.
reader.MoveToElement();
if(!reader.IsEmptyElement)
{
while(reader.Read()&&(reader.NodeType!=XmlNodeType.EndElement||!reader.LocalName.ToLower().Equals("col")))
{
if(reader.NodeType==XmlNodeType.EndElement&&reader.LocalName.ToLower().Equals("col"))
{
break;
}
}
}
writer.WriteEndElement();
writer.PopElement();
}
}
}

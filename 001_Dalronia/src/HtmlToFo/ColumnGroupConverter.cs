/*
 * Turns an HTML colgroup into one fo:table-column carrying the group's span, width, id, language,
 * direction and style attributes, inside a PushElement/PopElement pair on the writer. Everything
 * within the colgroup, nested col elements included, is read past up to the matching end tag
 * without producing output. A colgroup therefore yields exactly one column definition here,
 * whatever it contains.
 */
namespace Dalronia.HtmlToFo
{
using System.Xml;
using System;
using System.Collections;




internal class ColumnGroupConverter
{
public ColumnGroupConverter()
{}
public static void ConvertColumnGroup(XmlReader reader,FoXmlWriter writer,ArrayList siblings)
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
// As for col, lang="en-US" becomes language="en US".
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
// IsEmptyElement is only meaningful on the element node, hence the move back from any attribute
// position first.
reader.MoveToElement();
if(!reader.IsEmptyElement)
{
while(reader.Read()&&(reader.NodeType!=XmlNodeType.EndElement||!reader.LocalName.ToLower().Equals("colgroup")))
{
if(reader.NodeType==XmlNodeType.EndElement&&reader.LocalName.ToLower().Equals("colgroup"))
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

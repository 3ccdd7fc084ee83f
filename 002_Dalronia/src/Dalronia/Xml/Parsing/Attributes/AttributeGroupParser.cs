/*
 * Reads an attribute value as either a common value or a list of one or two items, storing the
 * list in the state's attributes or reporting it as invalid.
 */
using System;
using System.Xml;
using Dalronia.Xml.Parsing;
using Al=Dalronia.Xml.Attributes;
namespace Dalronia.Xml.Parsing.Attributes
{
	using ParseHandler = Dalronia.Xml.XmlTree;
	using ParserState = Dalronia.Xml.IXmlNode;
	using TagAttribute = Dalronia.Xml.Css.Attributes.CssAttributeParser;
    internal class AttributeGroupParser:TagAttribute
    {
        public AttributeGroupParser(Tag tag,Tag parentTag):base(tag,parentTag){}
        public override void Parse(ParseContext context,ParserState state,IXmlLineInfo lineInfo,ParseHandler handler)
        {
            if (!TryParseCommonValue(context,state)){
                Al.ValueListAttribute a=new Al.ValueListAttribute();
                int r=0;
                // ParseItem advances r past each item; a null item stops the loop early, leaving r
                // short of context.Length.
                for (;r<context.Length;){
                    Al.ValueAttribute item=ParseItem(context,ref r,state);
                    if (item==null){break;}
                    a.Items.Add(item);
                }
                // The list is kept only if all input was consumed and it holds one or two items;
                // three items or leftover text is invalid.
                if (r==context.Length&&a.Items.Count>0&&a.Items.Count<3){
                    state.Attributes[this]=a;
                }else{
                    ReportInvalidValue(context,state,lineInfo,handler);
                }
            }
        }
    }
}

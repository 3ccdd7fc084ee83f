/*
 * Parses a value that is either the keyword "inherit" or "none", or a comma-separated list of
 * items, each a color or a group of two or three numbers. The items go into a ListAttribute, which
 * is stored on the node under this parser only when the whole input parses and at least one item
 * was read. Any failure reports the value and stores nothing.
 */
namespace Dalronia.Xml.Css.Attributes{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
using Dalronia;
using Dalronia.Collections;
using System.Xml;
using System.Xml.Serialization;
using Xml;
using Dalronia.Core;
using Dalronia.Xml.Parsing;
using Dalronia.Xml.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.Xml.Attributes;

	public class TextListAttribute: Dalronia.Xml.Css.Attributes.CssAttributeParser{
		public const int Inherit = 0;
		public const int None = 1;
		
		private readonly StringKeyDictionary<AttributeValue> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "none"
		);
		
		public TextListAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag){
		}
		
		public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler){
			if(!TryReadKeyword(context, node, keywords)){
				// position starts at 0 and is advanced through ref by every number, color and
				// separator read below.
				int position = 0;
				Dalronia.Xml.Attributes.ListAttribute list = new Dalronia.Xml.Attributes.ListAttribute();
				while(!context.AtEnd(ref position)){
					Dalronia.Xml.Attributes.LengthAttribute first = ReadNumber(context, ref position, node);
					AttributeValue item = first;
					if(first == null){
						AttributeValue color = ReadColorValue(context, ref position, 
							node, null);
						item = color;
						if(color != null){
							// A color counts as an item only when a comma follows it or more input
							// remains; otherwise the whole value is reported invalid.
							if(context.SkipSeparator(',', ref position) || !context.AtEnd(ref position)){
								list.Items.Add(item);
								continue;
							}
						}
						ReportInvalidValue(context, node, lineInfo, errorHandler);
						return;
					}else{
						list.Items.Add(item);
						// After a first number, a second one is required; a third is optional and
						// added only when present.
						Dalronia.Xml.Attributes.LengthAttribute second = ReadNumber(context, ref position, node);
						item = second;
						if(second == null){
							ReportInvalidValue(context, node, lineInfo, errorHandler);
							return;
						}
						list.Items.Add(item);
						Dalronia.Xml.Attributes.LengthAttribute third = ReadNumber(context, ref position, node);
						item = third;
						if(third != null){
							list.Items.Add(item);
						}
						// Each number group must be followed by a comma or by more input, or the
						// value is reported invalid.
						if(!context.SkipSeparator(',', ref position) && context.AtEnd(ref position)){
							ReportInvalidValue(context, node, lineInfo, errorHandler);
							return;
						}
					}
				}
				// Empty input never enters the loop, so it ends here as an invalid value.
				if(list.Items.Count == 0){
					ReportInvalidValue(context, node, lineInfo, errorHandler);
				}else{
					node.Attributes[this] = list;
				}
			}
		}
	}
}

/*
 * Style attribute parsing with two static helpers: one reads a comma-separated list of doubles,
 * the other a list of CSS values, and each returns null with the position restored when nothing
 * was read; Parse stores the whole context text as one string attribute on the scope.
 */
using System;
using Dalronia.Xml.ValueParsers;
namespace Dalronia.Xml.Core.Attributes {
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ErrorSink = Dalronia.Xml.XmlTree;
	using ElementScope = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
internal class StyleAttributeBase : Dalronia.Xml.Css.Attributes.CssAttributeParser {
public StyleAttributeBase(Tag tag, Tag ownerTag) : base(tag,ownerTag) {}
/// <summary>
/// Parsing numbers
/// </summary>
protected static ValueAttribute ParseNumberList(ParseContext context, ref int pos, ElementScope scope) {
	context.SkipWhitespace(ref pos);
	// Marks the spot after leading whitespace, so a failed list leaves pos there.
	int start=pos;
	ListAttribute list=new ListAttribute();
	// iterate x-es
	while(context.SkipSeparator(',', ref pos)) {
// x
		Double x;
		context.TryReadDouble(ref pos, out x);
		// A NaN value ends the loop, and the items already read are kept.
		if(Double.IsNaN(x)) {
			break;
		}
		list.Items.Add(new NumberAttribute(x, Dalronia.Xml.Attributes.AttributeKind.None));
	}
	if(list.Items.Count>0) {
		return list;
	} else {
		// Nothing was read, so pos is moved back and no input is consumed.
		pos=start;
		return null;
	}
}
/// <summary>
/// Parsing expressions
/// </summary>
protected static ValueAttribute ParseAttributeList(ParseContext context, ref int pos, ElementScope scope) {
	context.SkipWhitespace(ref pos);
	int start=pos;
	ListAttribute list=new ListAttribute();
// iterate x-es
	while(context.SkipSeparator(',', ref pos)) {
// x
		ValueAttribute x=Dalronia.Xml.Css.Attributes.CssAttribute.ParseValue(context, ref pos, scope);
		// A null value stops the loop, and the earlier items stay in the list.
		if(x==null) {
			break;
		}
		list.Items.Add(x);
	}
	if(list.Items.Count>0) {
		return list;
	} else {
		pos=start;
		return null;
	}
}
/// <summary>
/// Parse attribute text
/// </summary>
		public override void Parse(ParseContext context, ElementScope scope, System.Xml.IXmlLineInfo lineInfo, ErrorSink errors) {
		// nothing to parse
			scope.Attributes[this]=new StringAttribute(context.ToString());
		}
	}
}

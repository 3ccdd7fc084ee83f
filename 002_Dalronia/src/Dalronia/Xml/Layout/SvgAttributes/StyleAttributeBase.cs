/*
 * Parses style attribute values on top of the CSS attribute parser. Two static helpers read
 * comma-separated lists of numbers or identifiers from a shared parse context, advance a
 * caller-held position and rewind it when nothing is read. Parse stores the context's full text on
 * the node as one string attribute.
 */
namespace Dalronia.Xml.Layout.SvgAttributes
{
	using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
	using XmlListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using StringAttribute = Dalronia.Xml.Attributes.StringAttribute;
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
using System.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Svg;
using Dalronia.Xml.Css.Attributes;

internal class StyleAttributeBase :
CssValueParser
{
    public StyleAttributeBase(Tag tag,Tag altTag) :
        base(tag,altTag)
    {
    }

    protected static IAttribute ParseNumberList(ParseContext context,ref int position,ElementNode node)
    {
        context.SkipWhitespace(ref position);
        int start = position;
        var list = new XmlListAttribute();
        // The loop ends when the separator check fails or a read yields nothing usable, and it
        // keeps every value read before that point.
        while (context.SkipOptionalSeparator(',',ref position))
        {
            double value;
            context.TryReadDouble(ref position,out value);
            if (double.IsNaN(value))
                break;
            list.Items.Add(new LengthValue(value,AttributeKind.None));
        }
        if (list.Items.Count > 0)
           return list;
        // When nothing was read, the position goes back to the spot before the skipped whitespace
        // and null is returned, so the caller can try another parse from there.
        position = start;
        return null;
    }

    protected static IAttribute ParseAttributeList(ParseContext context, ref int position, ElementNode node)
    {
        context.SkipWhitespace(ref position);
        int start = position;
        var list = new XmlListAttribute();
        while (context.SkipOptionalSeparator(',', ref position))
        {
            var value = ReadIdentifier(context, ref position, node);
            // A null identifier ends the list, just as NaN does in ParseNumberList.
            if (value == null)
                break;
            list.Items.Add(value);
        }
        if (list.Items.Count > 0)
            return list;
        position = start;
        return null;
    }

    public override void Parse(ParseContext context,ElementNode node, IXmlLineInfo lineInfo, ParseSettings settings)
    {
        // Position, line info and settings are ignored here; the whole context text becomes the
        // value, stored with this parser as its key.
        node.Attributes[this] = new StringAttribute(context.ToString());
    }
	}
}

/*
 * Parses the inherited stroke-miterlimit property, which takes either the inherit keyword or a
 * plain number, and supplies 4 as its default value.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
public class StrokeMiterlimitAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
{
	public StrokeMiterlimitAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag)
	{
	}
	protected override AttributeValue DefaultValue
	{
		get
		{
			return new Dalronia.Xml.Attributes.NumberAttribute(4d);
		}
	}
	public override bool Inherited
	{
		get
		{
			return true;
		}
	}
	public override void Parse(ParseContext context, ElementNode element, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
	{
		// The number is tried only when inherit was not read; if neither form matches, the value
		// is reported as invalid through the error handler.
		if (!TryReadInherit(context, element) && !TryReadNumberOnly(context, element))
		{
			ReportInvalidValue(context, element, lineInfo, errorHandler);
		}
	}
}
}

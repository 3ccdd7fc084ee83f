/*
 * Parses the widows property, which takes either the inherit keyword or an integer.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
public class WidowsProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
{
	internal WidowsProperty(Tag tag, Tag ownerTag) : base(tag, ownerTag)
	{
	}
	public override void Parse(ParseContext context, ElementNode element, System.Xml.IXmlLineInfo lineInfo, ErrorHandler errorHandler)
	{
		// The integer is tried only when inherit did not match; a value neither form accepts is
		// reported as invalid.
		if (!TryReadInherit(context, element) && !TryReadInteger(context, element))
		{
			ReportInvalidValue(context, element, lineInfo, errorHandler);
		}
	}
}
}

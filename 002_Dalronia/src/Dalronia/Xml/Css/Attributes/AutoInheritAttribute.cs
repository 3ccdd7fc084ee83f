/*
 * Parses a CSS value that is either a number or one of the keywords inherit or auto. Parse tries
 * the number first, then the keyword map, and reports an invalid value through the error handler
 * only when both fail.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class AutoInheritAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;
		public const int Auto = 1;

		private readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap( Inherit, "inherit",
				Auto, "auto" );

		public AutoInheritAttribute( Tag owner, Tag tag )
			: base( owner, tag )
		{ }

		public override void Parse( ParseContext node, ElementNode element, System.Xml.IXmlLineInfo li, ErrorHandler errors )
		{
			if ( TryReadNumber( node, element ) )
				return;

			if ( TryReadKeyword( node, element, values ) )
				return;

			ReportInvalidValue( node, element, li, errors );
		}
	}
}

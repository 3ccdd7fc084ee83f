/*
 * Parses a CSS value that is a number or one of the keywords inherit, auto, never or always, each
 * mapped to its integer constant. Parse tries the number first, then the keyword map, and reports
 * an invalid value only when neither reads. The constructor is internal, so instances are created
 * within this assembly.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class AutoNeverAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;
		public const int Auto = 1;
		public const int Never = 2;
		public const int Always = 3;

		private readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap( Inherit, "inherit",
				Auto, "auto",
				Never, "never",
				Always, "always" );

		internal AutoNeverAttribute( Tag owner, Tag tag )
			: base( owner, tag )
		{ }

		public override void Parse( ParseContext node, ElementNode element, System.Xml.IXmlLineInfo li, ErrorHandler errors )
		{
			if ( TryReadNumber( node, element ) ) return;
			if ( TryReadKeyword( node, element, values ) ) return;
			ReportInvalidValue( node, element, li, errors );
		}
	}
}

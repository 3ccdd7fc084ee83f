/*
 * Parses an inherited CSS value that is the keyword inherit, the keyword none, or a complete color
 * from the CSS color table. The color read runs only when no keyword matched, and an invalid value
 * is reported only when both reads fail.
 */
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class NoneInheritAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		public const int Inherit = 0;
		public const int None = 1;

		private readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap( Inherit, "inherit",
				None, "none" );

		public NoneInheritAttribute( Tag owner, Tag tag )
			: base( owner, tag )
		{ }

		public override bool Inherited
		{
			get { return true; }
		}

		public override void Parse( ParseContext node, ElementNode element, System.Xml.IXmlLineInfo li, ErrorHandler errors )
		{
			if ( !TryReadKeyword( node, element, values ) && !TryReadColorComplete( node, element, CssColorTable.Colors ) )
				ReportInvalidValue( node, element, li, errors );
		}
	}
}

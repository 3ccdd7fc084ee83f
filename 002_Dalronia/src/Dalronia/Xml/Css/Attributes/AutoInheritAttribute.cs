using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	public class AutoInheritAttribute : CssValueParser
	{
		public const int Inherit = 0;
		public const int Auto = 1;

		private readonly StringKeyDictionary<IAttribute> values =
			AttributeName.CreateAttributeMapFromPairs( Inherit, "inherit",
				Auto, "auto" );

		public AutoInheritAttribute( Tag owner, Tag tag )
			: base( owner, tag )
		{ }

		/// <summary>
		/// Numbers are tried before keywords, and anything neither form accepts goes to the shared
		/// fallback, which decides how errors are reported.
		/// </summary>
		public override void Parse( ParseContext node, ElementNode element, System.Xml.IXmlLineInfo li, ErrorHandler errors )
		{
			if ( TryReadNumber( node, element ) )
				return;

			if ( TryReadNamedValue( node, element, values ) )
				return;

			ParseFallback( node, element, li, errors );
		}
	}
}

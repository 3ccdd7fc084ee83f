/*
 * Parses a font style keyword (inherit, normal, oblique, italic or backslant) for an inherited
 * property whose default is the normal entry of the same map. Parse accepts keywords only, never
 * numbers. After any successful read, inherit included, it calls ApplyFlags on the element. Read
 * gives compound readers the same map through ReadKeyedValue.
 */
using System;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Css.Attributes
{
	using IStyleInheritance = Dalronia.Xml.Css.CompoundReader;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	public class FontStyleAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser, IStyleInheritance
	{
		public const int Inherit = 0;
		public const int Normal = 1;
		public const int Oblique = 2;
		public const int Italic = 3;
		public const int Backslant = 4;

		private readonly StringKeyDictionary<IAttribute> values =
			AttributeFactory.CreateAttributeMap( new object[] {
				Inherit, "inherit",
				Normal, "normal",
				Oblique,  "oblique",
				Italic, "italic",
				Backslant, "backslant"
			} );

		public FontStyleAttribute( Tag owner, Tag tag )
			: base( owner, tag )
		{ }

		public override bool Inherited
		{
			get { return true; }
		}

		protected override IAttribute DefaultValue
		{
			get { return values["normal"]; }
		}

		public override void Parse( ParseContext node, ElementNode element, System.Xml.IXmlLineInfo li, ErrorHandler errors )
		{
			if ( !TryReadKeyword( node, element, values ) )
			{
				ReportInvalidValue( node, element, li, errors );
				return;
			}

			ApplyFlags( element );
		}

		public IAttribute Read( ParseContext node, ref int p, ref int e, ElementNode element )
		{
			return ReadKeyedValue( node, ref p, ref e, element, values );
		}

		/// <summary>
		/// Sets bit 4 of the element's Depth whenever a slant keyword is stored through Parse.
		/// </summary>
		public override void ApplyFlags( ElementNode element )
		{
			// OR sets the bit of value 4 and keeps the rest of Depth, so Depth 3 becomes 7, and a
			// repeat call changes nothing.
			element.Depth |= 4;
		}
	}
}

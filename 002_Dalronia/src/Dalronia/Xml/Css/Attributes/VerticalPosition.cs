/*
 * Parses a vertical alignment keyword, "top", "bottom" or "middle", into one of three integer
 * constants through a keyword map. The attribute is inherited, and its default is the "top" entry.
 */
using System.Xml;

using Dalronia.Collections;

namespace Dalronia.Xml.Css.Attributes
{
	using KeywordValueAttribute = Dalronia.Xml.IAttribute;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	// Класс вертикальной привязки content в cell
	public class VerticalPosition : Dalronia.Xml.Css.Attributes.CssAttributeParser
	{
		// константы возможных значений атрибутов
		public const int Top = 1;
		public const int Bottom = 2;
		public const int Middle = 3;

		private KeywordValueAttribute defaultValue; // значение по умолчанию

		// Словарь атрибутов
		private readonly Dalronia.Collections.StringKeyDictionary<KeywordValueAttribute> values = AttributeName.CreateAttributeMap( new object[] {
			VerticalPosition.Top, "top",
			VerticalPosition.Bottom, "bottom",
			VerticalPosition.Middle, "middle"
		} );

		internal VerticalPosition( Tag tag, Tag parentTag )
			: base( tag, parentTag )
		{
			// The default is taken from the same map, so it is the same object a parsed "top"
			// yields.
			this.defaultValue = values[ "top" ];
		}

		public override void Parse( ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errors )
		{
			// Any value not found in the map is reported as invalid.
			if ( !this.TryReadKeyword( context, node, values ) )
			{
				this.ReportInvalidValue( context, node, lineInfo, errors );
			}
		}

		public override bool Inherited
		{
			get
			{
				return true;
			}
		}

		protected override KeywordValueAttribute DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
		}
	}
}

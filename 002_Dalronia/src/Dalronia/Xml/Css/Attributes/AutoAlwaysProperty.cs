/*
 * Parses a CSS property whose only allowed values are the keywords inherit, auto and always. Parse
 * gives the text to TryReadKeyword with this property's keyword map. When that returns false, it
 * reports the value as invalid through the error handler.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using ValueAttribute = Dalronia.Xml.IAttribute;
	/// <summary>
	/// 	<code>
	///		<para>Свойство, принимающее значения auto и always</para>
	/// 	</code>
	/// </summary>
    public class AutoAlwaysProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// 	Значение атрибута наследуется
        /// </summary>
        public const int Inherit = 0;
        /// <summary>
        /// 	Значение auto.
        /// </summary>
        public const int Auto = 1;
        /// <summary>
        /// 	Значение always.
        /// </summary>
        public const int Always = 2;

        /// <summary>
        /// The number given to each keyword matches the Inherit, Auto and Always constants; for
        /// example, "always" maps to 2.
        /// </summary>
        private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "auto",
			2, "always"
		);
        internal AutoAlwaysProperty(Tag tag, Tag parentTag) : base(tag, parentTag) { }
        public override void Parse(ParseContext source, ElementNode av, IXmlLineInfo li, ErrorHandler errorHandler)
        {
			if (TryReadKeyword(source, av, keywords)) return;
			ReportInvalidValue(source, av, li, errorHandler);
        }
	}
}

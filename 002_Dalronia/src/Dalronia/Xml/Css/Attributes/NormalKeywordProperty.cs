/*
 * Parses a CSS property that takes the keyword inherit or normal, or a number. Parse tries the
 * keywords first and only then a number, and reports text that fits neither as invalid.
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
	///		<para>Свойство, принимающее значение normal или число</para>
	/// 	</code>
	/// </summary>
    public class NormalKeywordProperty : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
		/// <summary>
		///	Значение атрибута наследуется.
		/// </summary>
		public const int Inherit = 0;
		/// <summary>
		///	Значение normal.
		/// </summary>
		public const int Normal = 1;

        /// <summary>
        /// inherit maps to 0 and normal to 1, the same values as the Inherit and Normal constants.
        /// </summary>
        private readonly StringKeyDictionary<ValueAttribute> keywords = AttributeFactory.CreateAttributeMap(
			0, "inherit",
			1, "normal"
		);
        internal NormalKeywordProperty(Tag tag, Tag parentTag) : base(tag, parentTag) { }
        public override void Parse(ParseContext source, ElementNode av, IXmlLineInfo li, ErrorHandler errorHandler)
        {
			if (TryReadKeyword(source, av, keywords) || TryReadNumber(source, av)) return;
			ReportInvalidValue(source, av, li, errorHandler);
        }
    }
}

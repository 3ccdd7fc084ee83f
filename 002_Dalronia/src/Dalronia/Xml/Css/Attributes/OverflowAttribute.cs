using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    /// <summary>
    /// Represents the overflow attribute specification.
    /// </summary>
    public class OverflowAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Inherit.
        /// </summary>
        public const int Unspecified = 0;
        /// <summary>
        /// Visible.
        /// </summary>
        public const int Visible = 1;
        /// <summary>
        /// Hidden.
        /// </summary>
        public const int Hidden = 2;
        /// <summary>
        /// Scroll.
        /// </summary>
        public const int Scroll = 3;
        /// <summary>
        /// Auto.
        /// </summary>
        public const int Auto = 4;

        /// <summary>
        /// Each code sits just before its keyword; "inherit" maps to Unspecified.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
            new object[] {
				0, "inherit",
				1, "visible",
				2, "hidden",
				3, "scroll",
				4, "auto"
			});

        /// <summary>
        /// Creates instance of this class.
        /// </summary>
        /// <param name="tag">name of tag to associate with atribute.</param>
        /// <param name="element">element for which attribute is defined.</param>
        public OverflowAttribute(Tag tag, Tag element) : base(tag, element) {}

        public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
            // Text that is not a listed keyword is passed on to the default parsing.
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, errorHandler);
        }
    }
}

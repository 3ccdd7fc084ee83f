/*
 * Checks a block placement attribute against five keywords, mapping "inherit" to Unspecified and
 * the others to Line through BlockWithinPage. It reports an error when no keyword can be read.
 */
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml.Css.Attributes
{
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    /// <summary>
    /// Represents the block placement attribute specification.
    /// </summary>
    public class BlockPlacementAttribute : Dalronia.Xml.Css.Attributes.CssAttributeParser
    {
        /// <summary>
        /// Inherit.
        /// </summary>
        public const int Unspecified = 0;
        /// <summary>
        /// Line.
        /// </summary>
        public const int Line = 1;
        /// <summary>
        /// Indent.
        /// </summary>
        public const int Indent = 2;
        /// <summary>
        /// Block.
        /// </summary>
        public const int Block = 3;
        /// <summary>
        /// Block-within-page.
        /// </summary>
        public const int BlockWithinPage = 4;

        /// <summary>
        /// The codes 0 to 4 are paired with keywords and must match the constants above; for
        /// example "block-within-page" gives 4.
        /// </summary>
        private readonly Dalronia.Collections.StringKeyDictionary<Dalronia.Xml.IAttribute> values = Dalronia.Xml.AttributeFactory.CreateAttributeMap(
            new object[] {
				0, "inherit",
				1, "line",
				2, "indent",
				3, "block",
				4, "block-within-page"
			});

        /// <summary>
        /// The constructor is internal, so only this assembly can create instances.
        /// </summary>
        internal BlockPlacementAttribute(Tag tag, Tag element) : base(tag, element) {}

        public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ErrorHandler errorHandler) {
            // If TryReadKeyword fails, the error goes to the given handler along with the line
            // information; this method does nothing else.
            if (!TryReadKeyword(context, node, values))
                ReportInvalidValue(context, node, lineInfo, errorHandler);
        }
    }
}

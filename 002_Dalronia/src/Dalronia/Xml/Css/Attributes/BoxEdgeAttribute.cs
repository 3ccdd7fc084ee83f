/*
 * Parses a box-edge property whose value must be exactly one keyword from a six-entry table,
 * inherit through content-edge. Anything else is reported as invalid and nothing is stored. The
 * integer constants equal the keys the table is built with, so code reading a parsed value can
 * compare its type against them.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using PropertyKey = Dalronia.Xml.AttributeFactory;
	using IAttributeValue = Dalronia.Xml.IAttribute;
	using ErrorCallback = Dalronia.Xml.XmlTree;
	using StyleNode = Dalronia.Xml.IXmlNode;
	using ValueReader = Dalronia.Xml.ParseContext;
    internal class BoxEdgeAttribute : CssAttributeParser
    {
        #region Types and constants

        /// <summary>
        /// Key 0 marks inherit, as in the other keyword tables these parsers build.
        /// </summary>
        public const int Inherit = 0;

        public const int None = 1;

        /// <summary>margin boundary</summary>
        public const int MarginEdge = 2;

        /// <summary>border boundary</summary>
        public const int BorderEdge = 3;

        /// <summary>padding boundary</summary>
        public const int PaddingEdge = 4;

        /// <summary>content boundary</summary>
        public const int ContentEdge = 5;

        /// <summary>Value types list supposed.</summary>
        private readonly Dalronia.Collections.StringKeyDictionary<IAttributeValue> AttributeValues =
            PropertyKey.CreateKeywords(0, "inherit", 1, "none", 2, "margin-edge", 3, "border-edge", 4, "padding-edge",
            5, "content-edge");

        #endregion //Types and constants

        #region Constructors

        internal BoxEdgeAttribute(Tag startTag, Tag endTag)
            : base(startTag, endTag)
        {
        }

        #endregion

        #region Methods

        public override void Parse(ValueReader source, StyleNode owner,
            System.Xml.IXmlLineInfo lineInfo, ErrorCallback context)
        {
            // The whole value is tried against the keyword table only; there is no numeric or
            // length fallback.
            if (TryReadKeyword(source, owner, AttributeValues) == false)
            {
                ReportInvalidValue(source, owner, lineInfo, context);
            }
        }

        #endregion
    }
}

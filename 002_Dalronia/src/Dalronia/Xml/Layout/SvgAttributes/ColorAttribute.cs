/*
 * Defines a color style attribute that always reports itself as inherited and parses its value
 * with TryReadColorComplete against the CSS color table or, failing that, TryReadInherit.
 */
namespace Dalronia.Xml.Layout.SvgAttributes
{
	using ParseSettings = Dalronia.Xml.XmlTree;
	using ElementNode = Dalronia.Xml.IXmlNode;
    using System.Xml;
    using Dalronia.Xml.Svg;

    /// <summary>
    /// Inheritable color attribute.
    /// </summary>
    internal class ColorAttribute : StyleAttributeBase
    {
        /// <exclude/>
        internal ColorAttribute(Tag tag, Tag ownerTag) : base(tag, ownerTag) { }

        /// <exclude/>
        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        /// <exclude/>
        public override void Parse(ParseContext context, ElementNode node, IXmlLineInfo lineInfo, ParseSettings settings)
        {
            // Because && short-circuits, TryReadInherit runs only when the color read fails.
            if (!TryReadColorComplete(context, node, Dalronia.Xml.Styles.CssColorTable.Colors) && !TryReadInherit(context, node))
            {
                // Reached only when neither read succeeds.
                ReportInvalidValue(context,node,lineInfo,settings);
            }
        }
    }
}

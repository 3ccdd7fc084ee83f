/*
 * Parses font-size-adjust by trying the keyword none, then inherit, then a bare number, and
 * reporting anything else. Inherited and DefaultValue are given as property overrides rather than
 * set in the constructor.
 */
namespace Dalronia.Xml.Css.Attributes
{
    using System.Xml;
    using Dalronia.Collections;
    using AttributeBase = Dalronia.Xml.IAttribute;

    /// <summary>
    /// font-size-adjust: none | &lt;number&gt; | inherit. The value is inherited; the default is none.
    /// </summary>
    public class FontSizeAdjustAttribute : CssAttributeParser
    {
        public const int None = 1;

        /// <summary>
        /// There is only one keyword; none has code 1.
        /// </summary>
        private readonly StringKeyDictionary<AttributeBase> keywords = AttributeFactory.CreateAttributeMap(None, "none");

        public FontSizeAdjustAttribute(Tag tag, Tag alternateTag)
            : base(tag, alternateTag)
        {
        }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        protected override AttributeBase DefaultValue
        {
            get
            {
                return keywords["none"];
            }
        }

        public override void Parse(ParseContext text, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
        {
            // For 0.5, the keyword and inherit readers both fail and TryReadNumberOnly reads it.
            if (!TryReadKeyword(text, node, keywords) && !TryReadInherit(text, node) && !TryReadNumberOnly(text, node))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
            }
        }
    }
}

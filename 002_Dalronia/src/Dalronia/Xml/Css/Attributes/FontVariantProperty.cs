/*
 * Parses font-variant as inherit, normal or small-caps, either as a standalone declaration through
 * Parse or inside a compound value through Read. Both paths use the same keyword table, so they
 * accept the same words.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
	using PropertyName = Dalronia.Xml.AttributeFactory;
    // per CSS2.1
    // normal | small-caps | inherit
    public class FontVariantProperty : CssAttributeParser, CompoundReader
    {
        public const int Inherit = 0;
        public const int Normal = 1;
        public const int SmallCaps = 2;

        private readonly Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(
									Inherit, "inherit",
									Normal, "normal",
									SmallCaps, "small-caps"
									);

        public FontVariantProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag) { }

        public override bool Inherited
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only a successful match ORs 4 into Depth. An invalid value is reported and the node's
        /// flags stay as they were.
        /// </summary>
        public override void Parse(ParseInput text, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
        {
            if (!TryReadKeyword(text, node, keywords))
            {
                ReportInvalidValue(text, node, lineInfo, tree);
                return;
            }
            ApplyFlags(node);
        }

        /// <summary>
        /// Reads keywords only; position and index are updated by ReadKeyedValue. There is no
        /// number path here, unlike the font-size reader.
        /// </summary>
        public IAttribute Read(ParseInput text, ref int position, ref int index, IXmlNode node)
        {
            return ReadKeyedValue(text, ref position, ref index, node, keywords);
        }

        public override void ApplyFlags(IXmlNode node)
        {
            node.Depth |= 4;
        }
    }
}

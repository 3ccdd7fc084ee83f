/*
 * Parses an ordered run of values by passing every item to an inner parser, which is taken from
 * the property registry when the property is built. This class supplies the ordering and has no
 * item grammar of its own.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using ParseInput = Dalronia.Xml.ParseContext;
    internal class DerivedIndirectProperty : AttributeValueParser
    {
        private readonly AttributeValueParser innerParser;

        public DerivedIndirectProperty(Tag tag, Tag alternateTag, AttributeNameTable names)
            : base(tag, alternateTag, false, AttributeFlags.n50C1)
        {
            // The registry member is cast directly, so a member of another type throws
            // InvalidCastException here, at construction rather than during parsing.
            innerParser = (AttributeValueParser)names.n50C3;
        }

        protected internal override bool Read(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value)
        {
            return ReadOrderedValues(text, ref position, ref index, isNew, node, out value, 4);
        }

        /// <summary>
        /// Every item goes to the same inner parser whatever its itemIndex, and isNew is always
        /// passed as true instead of the caller's value.
        /// </summary>
        protected override bool ReadIndexedValue(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value, int itemIndex)
        {
            return innerParser.Read(text, ref position, ref index, true, node, out value);
        }
    }
}

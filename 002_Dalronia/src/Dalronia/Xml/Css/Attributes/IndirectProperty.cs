/*
 * Parses an ordered run of values by passing each one to an inner parser fetched from the property
 * registry at construction. It differs from the derived variant only in the registry member it
 * reads and the flags it gives the base class.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using ParseInput = Dalronia.Xml.ParseContext;
    internal class IndirectProperty : AttributeValueParser
    {
        private readonly AttributeValueParser innerParser;

        public IndirectProperty(Tag tag, Tag alternateTag, AttributeNameTable names)
            : base(tag, alternateTag, false, AttributeFlags.n4119)
        {
            // The cast is direct, so a registry member of another type throws InvalidCastException
            // at construction.
            innerParser = (AttributeValueParser)names.n50BE;
        }

        protected internal override bool Read(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value)
        {
            return base.ReadOrderedValues(text, ref position, ref index, isNew, node, out value, 4);
        }

        /// <summary>
        /// itemIndex is ignored and isNew is forced to true, so every position in the run is parsed
        /// the same way.
        /// </summary>
        protected override bool ReadIndexedValue(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value, int itemIndex)
        {
            return innerParser.Read(text, ref position, ref index, true, node, out value);
        }
    }
}

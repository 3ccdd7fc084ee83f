/*
 * Parses a value solely through the base class's function reader and has no keyword table of its
 * own.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ParseInput = Dalronia.Xml.ParseContext;
    internal class LengthProperty2 : AttributeValueParser
    {
        public LengthProperty2(Tag tag, Tag alternateTag)
            : base(tag, alternateTag, false, AttributeFlags.n50C1) { }

        protected internal override bool Read(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value)
        {
            return ReadFunction(text, ref position, ref index, isNew, out value);
        }
    }
}

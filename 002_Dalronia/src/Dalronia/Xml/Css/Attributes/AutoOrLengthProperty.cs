/*
 * Parses a property value by first looking it up in a one-entry keyword table that holds auto.
 * Only if that lookup fails does it hand the text to the base class's function reader.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using DefaultValue2 = Dalronia.Xml.Attributes.IntegerAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
    // per CSS2.1
    // <margin-width> = <length> | <percentage> | auto
    internal class AutoOrLengthProperty : AttributeValueParser
    {
        public const int Auto = 1;

        private readonly Xml.Collections.NamedAttributeTable keywords = new Xml.Collections.NamedAttributeTable();

        public AutoOrLengthProperty(Tag tag, Tag alternateTag)
            : base(tag, alternateTag, false, AttributeFlags.n4119)
        {
            // Registers auto with the value 1 in the table that Read consults first.
            DefaultValue2 = keywords.Add("auto", Auto);
        }

        /// <summary>
        /// Because of ||, ReadFunction runs only when ReadFromTable returns false. Both readers
        /// advance the same position and index by reference.
        /// </summary>
        protected internal override bool Read(ParseInput text, ref int position, ref int index, bool isNew, IXmlNode node, out IAttribute value)
        {
            return ReadFromTable(text, ref position, ref index, isNew, out value, keywords)
                || ReadFunction(text, ref position, ref index, isNew, out value);
        }
    }
}

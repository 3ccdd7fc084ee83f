/*
 * Reads border color values by handing every color to the reader the registry holds as
 * BorderLeftColor. A single value goes straight to that reader, while a list is read through
 * ReadMultiValue with a count of 4.
 */
namespace Dalronia.Xml.Css.Attributes
{
	using ReaderContext = Dalronia.Xml.Styles.PropertyRegistry;
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    using Dalronia.Collections;
    using Dalronia.Xml.Styles;
    using System.Runtime.CompilerServices;
    using System.Xml;

    internal class BorderColorShorthandProperty : ValueListProperty
    {
        private readonly SingleValueReader colorReader;

        public BorderColorShorthandProperty(Tag primaryTag, Tag secondaryTag, ReaderContext registry) : base(primaryTag, secondaryTag, false, KeywordMode.Delegating)
        {
            // The cast throws InvalidCastException if BorderLeftColor is not a SingleValueReader;
            // the reader is fetched once here and shared by both read paths.
            this.colorReader = (SingleValueReader)registry.BorderLeftColor;
        }

        protected internal override bool Read(ParseContext text, ref int position, ref int itemIndex, bool single, ElementNode node, out AttributeValue value)
        {
            if (single)
            {
                return this.colorReader.Read(text, ref position, ref itemIndex, single, node, out value);
            }
            return this.ReadMultiValue(text, ref position, ref itemIndex, single, node, out value, 4);
        }

        /// <summary>
        /// The index argument is ignored, so every item in the list is parsed by the same color
        /// reader.
        /// </summary>
        protected override bool ReadMultiItem(ParseContext text, ref int position, ref int itemIndex, bool single, ElementNode node, out AttributeValue value, int index)
        {
            return this.colorReader.Read(text, ref position, ref itemIndex, single, node, out value);
        }
    }
}

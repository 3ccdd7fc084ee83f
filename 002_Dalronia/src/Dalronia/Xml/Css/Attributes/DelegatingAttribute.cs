/*
 * A shorthand property that reads its value list with a count of 4 and parses each item with the
 * registry's MarginLeft property.
 */
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes
{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
    public class DelegatingAttribute : ValueListProperty
    {
        private readonly ValueListProperty target;

        public DelegatingAttribute(Tag name, Tag parentName, PropertyRegistry registry) : base(name, parentName, false, KeywordMode.Shorthand | KeywordMode.Margins)
        {
            // The cast throws InvalidCastException if registry.MarginLeft is not a
            // ValueListProperty.
            target = (ValueListProperty)registry.MarginLeft;
        }

        protected internal override bool Read(ParseContext context, ref int position, ref int length, bool isPart, ElementNode element, out AttributeValue value)
        {
            return ReadMultiValue(context, ref position, ref length, isPart, element, out value, 4);
        }

        /// <summary>
        /// index is ignored: every item is read by the same target, with isPart set to true.
        /// </summary>
        protected override bool ReadMultiItem(ParseContext context, ref int position, ref int length, bool isPart, ElementNode element, out AttributeValue value, int index)
        {
            return target.Read(context, ref position, ref length, true, element, out value);
        }
    }
}

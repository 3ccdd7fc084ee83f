/*
 * Parses tokens as a list of numbers and either stores it on the node's attributes, keyed by this
 * parser, or reports the value invalid.
 */
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Alignment.ValueParsers
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
    internal class AttributeListParser : CssAttributeParser
    {

        
        public AttributeListParser()
        {
        }
        internal AttributeListParser(Tag tag_from, Tag tag_to)
            : base(tag_from, tag_to)
        {
        }
        public override void Parse(ParseInput tokens, 
            IXmlNode impliedTextAttributes, 
            System.Xml.IXmlLineInfo lineInfo, 
            XmlTree textBlock)
        {
            int index = 0;
            ListAttribute listAttribute = new ListAttribute(10);
            while (index < tokens.Length)
            {
                // ParseNumber advances index by reference; a null result stops collecting numbers
                // early.
                NumberAttribute numberAttr = ParseNumber(tokens, ref index);
                if (numberAttr == null)
                    break;
                listAttribute.Items.Add(numberAttr);
            }
            // The list is stored only when SkipWhitespace returns false; otherwise nothing is
            // stored, even if numbers were read.
            if (!tokens.SkipWhitespace(ref index))
            {
                // Because the key is this parser instance, a later parse by the same instance
                // overwrites the stored list.
                impliedTextAttributes.Attributes[this] = listAttribute;
                return;
            }

            ReportInvalidValue(tokens, impliedTextAttributes, lineInfo, textBlock);
        }
    }
}

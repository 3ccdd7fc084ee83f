/*
 * Reads an attribute by passing every argument of Read to the base ReadRawValue, reordered with
 * the node last; the constructor fixes the base flag to false and KeywordMode to Default.
 */
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Attributes.Reading
{
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class RawAttribute : ValueListProperty
	{
		public RawAttribute(Tag elName, Tag attrName) : base(elName, attrName, false, KeywordMode.Default)
		{
		}

        protected internal override bool Read(ParseContext context, ref int start, ref int end, bool fFromRoot, IXmlNode reader, out AttributeValue value)
        {
            return ReadRawValue(context, ref start, ref end, fFromRoot, out value, reader);
        }
    }
}

using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Styles;
using Dalronia.Xml.Css.Attributes;

namespace Dalronia.Xml.Attributes.Reading
{
	/// <summary>
	/// The attribute value is taken as raw text, without further parsing.
	/// </summary>
	public class RawAttribute : ValueListProperty
	{
		public RawAttribute(Tag elName, Tag attrName) : base(elName, attrName, false, StyleFlags.None)
		{
		}

        protected internal override bool Read(ParseContext context, ref int start, ref int end, bool fFromRoot, IXmlNode reader, out AttributeValue value)
        {
            return ReadUrlOrString(context, ref start, ref end, fFromRoot, out value, reader);
        }
    }
}

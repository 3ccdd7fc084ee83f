/*
 * Parses an attribute value holding two lengths, optionally separated by a comma, into a
 * PointAttribute stored on the node under this attribute. A missing length falls back to
 * defaultLength, which is a zero number here and a Scale-kind 2 in DefaultPairLengthAttribute. A
 * rejected value goes to HandleInvalidValue instead.
 */
using System.Xml;

using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Charting.Attributes
{
	class PairLengthAttribute : XmlAttributeNode
	{
		protected LengthAttribute defaultLength;

		public PairLengthAttribute()
		{
			defaultLength = new NumberAttribute(0d);
		}

		internal PairLengthAttribute(Tag localName, Tag namespaceName)
			: base(localName, namespaceName)
		{
			defaultLength = new NumberAttribute(0d);
		}

		private PointAttribute ParsePair(CompositeFormat value, ref int index)
		{
			int start = index;
			LengthAttribute first = ReadLength(value, ref index);
			if (first == null)
				first = defaultLength;
			value.SkipChar(',', ref index);
			LengthAttribute second = ReadLength(value, ref index);
			bool trailing = value.SkipWhitespace(ref index);
			// If SkipWhitespace reports true after the second length, the index is rewound to
			// where the pair began and null is returned, so Parse treats the value as invalid.
			if (second == null && !trailing)
			{
				second = defaultLength;
			}
			else if (trailing)
			{
				index = start;
				return null;
			}
			return new PointAttribute(first, second);
		}

		public override void Parse(CompositeFormat value, IXmlNode node, IXmlLineInfo lineInfo, XmlTree tree)
		{
			int index = 0;
			PointAttribute point = ParsePair(value, ref index);
			if (point == null)
			{
				HandleInvalidValue(value, node, lineInfo, tree);
				return;
			}
			node.Attributes[this] = point;
		}
	}

	class DefaultPairLengthAttribute : PairLengthAttribute
	{
		public DefaultPairLengthAttribute()
		{
			defaultLength = new NumberAttribute(2d, AttributeKind.Scale);
		}
	}
}

/*
 * Parses an attribute whose value is a list of the keywords false and true, which map to ids 1 and
 * 2. The list is stored on the node only when no text follows it; any other value goes to
 * ReportInvalidValue.
 */
using Dalronia.Collections;
using Dalronia.Xml.Css.Attributes;

using Dalronia.Xml.Attributes;
using Dalronia.Xml;
namespace Dalronia.Xml.Alignment.ValueParsers
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using ParseInput = Dalronia.Xml.ParseContext;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	class BooleanAttribute : CssAttributeParser
	{
		
		
		public const int False = 1;
		public const int True = 2;

		Dalronia.Collections.StringKeyDictionary<IAttribute> keywords = AttributeFactory.CreateAttributeMap(False, "false", True, "true");
		
		public BooleanAttribute()
		{
		}
		
		public BooleanAttribute(Tag tag1, Tag tag2)
			: base(tag1, tag2)
		{
		}
		
		
		public override void Parse(ParseInput input, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			int position = 0;
			
			// ReadKeyedList moves position past the keywords it reads, so SkipWhitespace below
			// sees only the text left after them.
			ListAttribute v1 = ReadKeyedList(input, ref position, node, keywords);
			
			// The value is stored only when the whole input is a list of true or false keywords
			// with nothing left over.
			if(v1 != null && !input.SkipWhitespace(ref position))
			{
				node.Attributes[this] = v1;
				return;
			}
			
			ReportInvalidValue(input, node, lineInfo, tree);
		}
	}
}

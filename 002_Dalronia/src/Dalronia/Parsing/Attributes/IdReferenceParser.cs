using System;
using System.Xml;
using Dalronia.Xml;
namespace Dalronia.Parsing.Attributes
{
	/// <summary>
	/// This attribute is used to declare a reference to another attribute's value
	/// the most common usage is: &lt;td @width=#width/tbl&gt;
	/// </summary>
	class IdReferenceParser : ParserBase
	{
		public IdReferenceParser() { }
		public IdReferenceParser(Tag target, Tag source, AttributeKey caLine) : base(target, source, caLine) { }
		public override void Parse(ParseContext fullValue, AttributeNode parser, IXmlLineInfo xmlInfo, ParseErrorSink evaluator)
		{
			string s = fullValue.ToString(0, fullValue.Length);

			//remove the # sign from the value.
			if(s.StartsWith("#"))
			{
				// Only one leading sign is removed, so "##w" passes "#w" on; a value without "#"
				// passes unchanged.
				s = s.Substring(1);
			}
			// When n80A0 is null the value is dropped and no error is reported.
			if(n80A0 != null) n80A0.Parse(ParseContext.Create(s),parser,xmlInfo, evaluator);
		}
	}
}

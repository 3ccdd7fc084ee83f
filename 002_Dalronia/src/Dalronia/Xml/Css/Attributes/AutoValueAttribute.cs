/*
 * Parses a value that is either the keyword "auto" or a length. The entry returned when "auto" is
 * added to the keyword collection is stored in the base class's fallback field.
 */
namespace Dalronia.Xml.Css.Attributes{
	using ElementNode = Dalronia.Xml.IXmlNode;
	using AttributeValue = Dalronia.Xml.IAttribute;
using System.Xml;
using System.Xml.Serialization;
using Xml;
using Dalronia.Core;
using Dalronia.Collections;

	public class AutoValueAttribute: ValueListProperty{
		public const int Auto = 1;
		
		private readonly Collections.KeywordValueCollection keywords = new Dalronia.Xml.Collections.KeywordValueCollection();
		
		public AutoValueAttribute(Tag tag, Tag ownerTag): base(tag, ownerTag, false, 
			KeywordMode.KeywordOrLength | KeywordMode.Margins
		){
			fallback = keywords.Add("auto", Auto);
		}
		
		protected internal override bool Read(ParseContext context, ref int position, ref int end, bool strict, ElementNode node, out AttributeValue value){
			// The keyword is tried first; the length reader runs only when ReadKeyword returns
			// false, and both share the same position and end.
			return ReadKeyword(context, ref position, ref end, strict, out value, keywords) ||
				ReadLengthValue(context, ref position, ref end, strict, out value);
		}
	}
}

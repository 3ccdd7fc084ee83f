/*
 * Parses a box-area keyword: border, padding or content, mapped to 1, 2 and 3. With omitCheck, a
 * single keyword is read. Otherwise the input is a comma-separated list in which ReadItem reads
 * each item as one of the same keywords.
 */
using Dalronia.Xml;
using Dalronia.Xml.Styles;

namespace Dalronia.Xml.Css.Attributes {
	using ValueAttribute = Dalronia.Xml.IAttribute;
	class BoxAreaProperty : ValueListProperty {
		readonly Dalronia.Xml.Collections.KeywordValueCollection mappings = new Dalronia.Xml.Collections.KeywordValueCollection();

		internal BoxAreaProperty(Tag attachTo, Tag inherit)
			: base(attachTo, inherit, false, KeywordMode.Keywords) {
			mappings.Add("border", 1);					
			// Add returns the padding entry, and that entry is kept as the fallback.
			fallback = mappings.Add("padding", 2);
			mappings.Add("content", 3);
		}

		protected internal override bool Read(ParseContext source, ref int n, ref int n1, bool omitCheck, 
			IXmlNode treeNode, out ValueAttribute value) {
			if (omitCheck) 
				return ReadKeyword(source, ref n, ref n1, true, out value, mappings);
			return ReadList(source, ref n, ref n1, omitCheck, treeNode, out value, ',');
		}

		protected override bool ReadItem(ParseContext source, ref int n, ref int n1, 
			bool omitCheck, IXmlNode treeNode, out ValueAttribute value) {
			return ReadKeyword(source, ref n, ref n1, true, out value, mappings);
		}
	}
}

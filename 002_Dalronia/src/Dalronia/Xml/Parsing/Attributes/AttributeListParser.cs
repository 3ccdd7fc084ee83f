/*
 * Reads a text segment into a list of items and, if the check after reading passes, stores that
 * list in the parse state's attribute map under this parser; otherwise it reports an invalid
 * value.
 */
namespace Dalronia.Xml.Parsing.Attributes
{
	using ParseOptions = Dalronia.Xml.XmlTree;
	using ParseState = Dalronia.Xml.IXmlNode;
	using StringSegment = Dalronia.Xml.ParseContext;
	using Dalronia.Xml.Attributes;

	internal class AttributeListParser : n34BD
	{
		public AttributeListParser()
		{
		}

		internal AttributeListParser(Tag firstTag, Tag secondTag) : base(firstTag, secondTag)
		{
		}

		/// <summary>Parses the things</summary>
		public override void Parse(StringSegment text, ParseState state, System.Xml.IXmlLineInfo lineInfo, ParseOptions options)
		{
			// Прочитаем значения, пока есть
			int start = 0;
			// Создадим результат как список
			n4079Attribute result = new n4079Attribute(0xa);
			// Start is passed by reference, so it carries the reading position from one n4FE1 call
			// to the next; a null result ends the loop early.
			while (start < text.Length)
			{
				n3CA2 tmp = n4FE1(text, ref start);
				if (tmp == null) { break; } else { result.Items.Add(tmp); }
			}
			// The list is stored only when n3433 returns false for the final position.
			if (!text.n3433(ref start))
			{
				state.Attributes[this as ParserContext] = result;
				return;
			}
			// Reached when n3433 returns true, and then the list is not stored.
			ReportInvalidValue(text, state, lineInfo, options);
		}
	}
}

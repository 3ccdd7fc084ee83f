/*
 * Parses a note display keyword into code 0, 1 or 2 and reports any other value as invalid.
 */
using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Formatting.Attributes
{
	using ParseContext = Dalronia.Xml.ParseContext;
	using IXmlNode = Dalronia.Xml.IXmlNode;
	using XmlTree = Dalronia.Xml.XmlTree;
	using EnumAttributeBase = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	using AttributeValue = Dalronia.Xml.IAttribute;
	public class NoteDisplayAttribute : EnumAttributeBase
	{
		public const int AsDisplayed = 0;

		public const int AtEnd = 1;

		public const int None = 2;

		/// <summary>
		/// Code precedes keyword; "atEnd" maps to 1, the value of AtEnd.
		/// </summary>
		private readonly StringKeyDictionary<AttributeValue> values = AttributeFactory.CreateAttributeMap(new object[]
		{
			0,
			"asDisplayed",
			1,
			"atEnd",
			2,
			"none"
		});

		internal NoteDisplayAttribute(Tag namespaceTag, Tag localName) : base(namespaceTag, localName)
		{
		}

		public override void Parse(ParseContext context, IXmlNode node, System.Xml.IXmlLineInfo lineInfo, XmlTree tree)
		{
			// No code is produced for text outside the table; the report takes the line info and
			// tree.
			if (!TryReadKeyword(context, node, values))
			{
				ReportInvalidValue(context, node, lineInfo, tree);
			}
		}
	}
}

/*
 * Two attribute parsers that share a tree's parse state. IdAttribute records each new id in the
 * tree-wide Ids table, which maps the id to its element. CharacterAttribute accepts a value only
 * if TryReadRawText succeeds.
 */
using System;
using System.Xml;

using Dalronia.Xml.Attributes;

namespace Dalronia.Xml.Layout.Attributes
{
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	public class IdAttribute : AttributeBase
	{
		internal IdAttribute(Tag tag, Tag parent) : base(tag, parent)
		{
		}

		public override void Parse(XmlContext value, XmlNode2 element, IXmlLineInfo lineInfo, XmlParseInfo parser)
		{
			value = value.Trim();
			// A value that is empty after Trim is skipped silently, with no attribute stored and
			// no warning.
			if (value.Length > 0)
			{
				string id = value.ToString();
				// The first element to claim an id keeps it. A later duplicate only produces a
				// warning and gets no id attribute, so parser.Ids never holds two entries for one
				// id.
				if (parser.Ids.ContainsKey(id))
				{
					parser.Log.Warning(element.EventKind,
						"Element with given id already exists.",
						element, lineInfo, value, this);
				}
				else
				{
					element.Attributes[this] = new Dalronia.Xml.Attributes.StringAttribute(id);
					parser.Ids.Add(id, element);
				}
			}
		}
	}
}

namespace Dalronia.Xml.Layout.Attributes
{
	using XmlParseInfo = Dalronia.Xml.XmlTree;
	using XmlNode2 = Dalronia.Xml.IXmlNode;
	using XmlContext = Dalronia.Xml.ParseContext;
	public class CharacterAttribute : AttributeBase
	{
		public CharacterAttribute(Tag tag, Tag parent) : base(tag, parent)
		{
		}

		public override void Parse(XmlContext value, XmlNode2 element, IXmlLineInfo lineInfo, XmlParseInfo parser)
		{
			if (!TryReadRawText(value, element))
			{
				ReportInvalidValue(value, element, lineInfo, parser);
			}
		}
	}
}

/*
 * Parses a size value into a two-item list: a flag (1 if the text starts with '+' or '-' after
 * whitespace, otherwise 0), then the integer read from that position. The list is stored on the
 * node only when both items exist and all input is consumed.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css.Attributes;
using Dalronia.Xml.Dom;
using System.Xml;

namespace Dalronia.Xml.Alignment.Attributes
{
	using ListAttribute = Dalronia.Xml.Attributes.ListAttribute;
	using LineInfo = Dalronia.Xml.XmlTree;
	using TreeNode2 = Dalronia.Xml.IXmlNode;
	using CssValueParser = Dalronia.Xml.Css.Attributes.CssAttributeParser;
	public class SizeAttribute : CssValueParser
	{
		internal SizeAttribute(Tag tag, Tag ownerTag)
			: base(tag, ownerTag)
		{
		}

		public override void Parse(ParseContext value, TreeNode2 node, IXmlLineInfo lineInfo, LineInfo location)
		{
			ListAttribute list = new ListAttribute();

			int position = 0;
			if (value.SkipWhitespace(ref position))
			{
				if (value[position] == '+' || value[position] == '-')
				{
					list.Items.Add(new AttributeValue(1, null));
				}
				else
				{
					list.Items.Add(new AttributeValue(0, null));
				}
			}

			IAttribute item;
			if ((item = ReadInteger(value, ref position, node)) != null)
			{
				list.Items.Add(item);
			}

			// On empty or all-whitespace input no flag is added, so the count stays below 2 and
			// the value is reported.
			if (position == value.Length && list.Items.Count == 2)
			{
				node.Attributes[this] = list;
				return;
			}

			ReportInvalidValue(value, node, lineInfo, location);
		}
	}
}

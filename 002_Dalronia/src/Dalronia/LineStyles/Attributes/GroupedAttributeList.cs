/*
 * Parses an attribute value into a list of items, one per loop pass, and stores the list on the
 * node, keyed by this attribute, only when its item count is a multiple of four; otherwise it
 * hands off to n23AB.
 */
using System.Xml;
using Dalronia.Xml.ValueParsers;

namespace Dalronia.LineStyles.Attributes
{
	internal class GroupedAttributeList : AttributeBase
	{
		public GroupedAttributeList()
		{
		}

		internal GroupedAttributeList(Tag owner, Tag value)
			: base(owner, value)
		{
		}

		#region Parsing

		public override void Parse(TextScanner text, Dalronia.Xml.XmlNode e, IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext element)
		{
			int position = 0;

			n2FA0Attribute result = new n2FA0Attribute();

			while (text.n2B9D(',', ref position))
			{
				n2F9FAttribute attr = AttributeItemParser.n7AE9(text, ref position);
				
				if (attr == null)
					break;

				result.Items.Add(attr);
			}

			// Eight items pass, six do not (6 % 4 = 2), and zero items also pass, so an empty list
			// can be stored.
			if (result.Items.Count % 4 != 0)
			{
				this.n23AB(text, e, lineInfo, element);
				return;
			}

			e.Attributes[this] = result;
		}

		#endregion

	}
}

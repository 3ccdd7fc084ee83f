/*
 * Reads ValueReference items into an n4079Attribute and stores it on the node only when the item
 * count is a multiple of four; otherwise the text goes to n34C3.
 */
using Dalronia.Layout.TextPaths;

namespace Dalronia.Shapes.Attributes
{
	internal class ItemListParser : ShapeAttributeParser
	{
		public ItemListParser()
		{
		}

		internal ItemListParser(Tag name, Tag owner)
			: base(name, owner)
		{
		}

		public override void Parse(TokenReader text, Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			int position = 0;
			Dalronia.Xml.Attributes.n4079Attribute items = new Dalronia.Xml.Attributes.n4079Attribute();
			// The loop runs only while n3C4D with ',' returns true, and stops early at the first
			// item n92BC cannot read.
			while (text.n3C4D(',', ref position))
			{
				Dalronia.Xml.Attributes.n4078Attribute item;
				if ((item = ValueReference.n92BC(text, ref position)) == null)
				{
					break;
				}
				items.Items.Add(item);
			}
			// Six items give 6 % 4 = 2 and go to n34C3; zero items pass and store an empty list.
			if (items.Items.Count % 4 != 0)
			{
				this.n34C3(text, node, lineInfo, context);
				return;
			}
			node.Attributes[this] = items;
		}
	}
}

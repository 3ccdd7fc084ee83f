/*
 * Parses a comma-separated list into an n4079Attribute and stores it on the node under this parser
 * as key. Any entry n40E5 cannot read but that ends in a comma takes the DefaultValues element at
 * the same index. The list is then padded to at least four entries from DefaultValues.
 */
using Dalronia.Layout.TextPaths;

namespace Dalronia.Shapes.Attributes
{
	internal class DefaultedListParser : ShapeAttributeParser
	{
		public DefaultedListParser()
		{
		}

		internal DefaultedListParser(Tag name, Tag owner)
			: base(name, owner)
		{
		}

		protected override Dalronia.Xml.IAttribute DefaultValue => DefaultValues;

		public override void Parse(TokenReader text, Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			int position = 0;
			Dalronia.Xml.Attributes.n4079Attribute items = new Dalronia.Xml.Attributes.n4079Attribute();
			// Each pass either takes a parsed value and an optional trailing comma, or, for an
			// empty slot, consumes the comma and inserts the default for that index; anything else
			// ends the loop.
			while (text.n3433(ref position))
			{
				Dalronia.Xml.Attributes.n4078Attribute value;
				if ((value = n40E5(text, ref position)) != null)
				{
					items.Items.Add(value);
					text.n3C4D(',', ref position);
				}
				else
				{
					if (!text.n3C4D(',', ref position))
					{
						break;
					}
					// Example: if the first entry parses and the second is empty before a comma,
					// Count is 1, so DefaultValues[1] is inserted.
					items.Items.Add(DefaultValues[items.Items.Count]);
				}
			}
			// Pads slots that were never written, e.g. two parsed items gain DefaultValues[2] and
			// DefaultValues[3].
			for (int i = items.Items.Count; i < 4; i++)
			{
				items.Items.Add(DefaultValues[i]);
			}
			node.Attributes[this] = items;
		}

		/// <summary>
		/// Four lengths in unit n36C8, looked up by slot position.
		/// </summary>
		internal static Dalronia.Xml.Attributes.n4079Attribute DefaultValues = new Dalronia.Xml.Attributes.n4079Attribute(new Dalronia.Xml.IAttribute[] { new Dalronia.Xml.Attributes.LengthValue(0.254, Dalronia.Xml.Attributes.LengthUnit.n36C8), new Dalronia.Xml.Attributes.LengthValue(0.127, Dalronia.Xml.Attributes.LengthUnit.n36C8), new Dalronia.Xml.Attributes.LengthValue(0.254, Dalronia.Xml.Attributes.LengthUnit.n36C8), new Dalronia.Xml.Attributes.LengthValue(0.127, Dalronia.Xml.Attributes.LengthUnit.n36C8) });
	}
}

/*
 * Parses up to six comma-separated numbers into a six-entry n4079Attribute and stores it on the
 * node. Empty or missing slots take the identity pattern, where slots 0 and 3 are 1 and the others
 * 0. Leftover text sends the untrimmed input to n34C3.
 */
using Dalronia.Layout.TextPaths;

namespace Dalronia.Shapes.Attributes
{
	internal class MatrixParser : ShapeAttributeParser
	{
		public MatrixParser()
		{
		}

		internal MatrixParser(Tag name, Tag owner)
			: base(name, owner)
		{
		}

		public override void Parse(TokenReader text, Dalronia.Xml.XmlNode tag, System.Xml.IXmlLineInfo info, Dalronia.Xml.ParseContext control)
		{
			Dalronia.Xml.Attributes.n4079Attribute matrix = new Dalronia.Xml.Attributes.n4079Attribute(6);
			int index = 0;
			int position = 0;
			double number;
			TokenReader trimmed = text.Trim();
			while (index < 6)
			{
				Dalronia.Xml.Attributes.LengthValue value;
				if (trimmed.n3432(ref position, out number))
				{
					// An 'f' suffix divides by 65536, as in LengthParser.
					if (trimmed[position] == 'f')
					{
						position++;
						value = new Dalronia.Xml.Attributes.LengthValue((number / 65536.0));
					}
					else
					{
						value = new Dalronia.Xml.Attributes.LengthValue(number);
					}
					matrix.Items.Add(value);
				}
				else
				{
					// An empty slot is accepted only when a comma comes next; anything else ends
					// the loop.
					if (trimmed[position] != ',')
					{
						break;
					}
					value = ((index == 0 || index == 3) ? new Dalronia.Xml.Attributes.LengthValue(1.0) : new Dalronia.Xml.Attributes.LengthValue(0.0));
					matrix.Items.Add(value);
				}
				trimmed.n3C4D(',', ref position);
				// index follows the list count, so the loop stops once six entries exist.
				index = matrix.Items.Count;
			}
			if (trimmed.n3433(ref position))
			{
				n34C3(text, tag, info, control);
				return;
			}
			// Example: "2,,3" gives 2, 0, 3 from the loop, then 1, 0, 0 from this fill, so the
			// result is [2, 0, 3, 1, 0, 0].
			while (matrix.Items.Count < 6)
			{
				int next = matrix.Items.Count;
				matrix.Items.Add((next == 0 || next == 3) ? new Dalronia.Xml.Attributes.LengthValue(1.0) : new Dalronia.Xml.Attributes.LengthValue(0.0));
			}
			tag.Attributes[this] = matrix;
		}
	}
}

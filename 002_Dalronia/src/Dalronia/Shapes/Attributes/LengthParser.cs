/*
 * Reads one number with an optional suffix into a LengthValue and stores it on the node, unless
 * n3433 returns true after it, in which case n34C3 handles the input.
 */
using Dalronia.Layout.TextPaths;

namespace Dalronia.Shapes.Attributes
{
	internal class LengthParser : ShapeAttributeParser
	{
		public LengthParser()
		{
		}

		internal LengthParser(Tag name, Tag owner)
			: base(name, owner)
		{
		}

		public override void Parse(TokenReader text, Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			int position = 0;
			Dalronia.Xml.Attributes.LengthValue length = null;
			Dalronia.Xml.Attributes.LengthValue value;
			if (text.n3432(ref position, out var number))
			{
				// An 'f' suffix divides by 65536, so 32768f becomes 0.5; a '%' suffix divides by
				// 100, so 50% also becomes 0.5.
				if (text[position] == 'f')
				{
					position++;
					value = new Dalronia.Xml.Attributes.LengthValue(number / 65536.0);
				}
				else if (text[position] == '%')
				{
					position++;
					value = new Dalronia.Xml.Attributes.LengthValue(number / 100.0);
				}
				else
				{
					value = new Dalronia.Xml.Attributes.LengthValue(number);
				}
				length = value;
			}
			// When no number was read, length stays null, and that null is what gets stored.
			if (text.n3433(ref position))
			{
				n34C3(text, node, lineInfo, context);
			}
			else
			{
				node.Attributes[this] = length;
			}
		}
	}
}

/*
 * Turns a shadow attribute into a color, first through n508D and otherwise from the form "shadow
 * add(amount)", which becomes an RGB color with equal channels; any other text goes to n34C3.
 */
using Dalronia.Layout.TextPaths;

namespace Dalronia.Shapes.Attributes
{
	internal class ShadowParser : ShapeAttributeParser
	{
		public ShadowParser()
		{
		}

		public ShadowParser(Tag name, Tag owner)
			: base(name, owner)
		{
		}

		public override void Parse(TokenReader text, Dalronia.Xml.XmlNode node, System.Xml.IXmlLineInfo lineInfo, Dalronia.Xml.ParseContext context)
		{
			int index = 0;
			int index2 = -1;
			Dalronia.Xml.IAttribute colorFromName;
			if ((colorFromName = n508D(text, ref index, ref index2, node, Dalronia.Xml.Styles.PropertyGroup.n40D2)) != null)
			{
				node.Attributes[this] = colorFromName;
			}
			else if (text.StartsWith("shadow add(", index))
			{
				// Skips the 11 characters of "shadow add(".
				index += 11;
				Dalronia.Xml.Attributes.LengthValue amount;
				if ((amount = n4FE1(text, ref index)) != null)
				{
					// A closing parenthesis must follow the amount and n3433 must then return
					// false; otherwise the input falls through to n34C3.
					if (text[index++] == ')' && !text.n3433(ref index))
					{
						// All three channels get the same amount, and the original text is kept
						// alongside the color.
						node.Attributes[this] = new Dalronia.Xml.Attributes.n40D0Attribute(new Dalronia.Drawing.Colors.Color2(Dalronia.Drawing.Colors.RgbColorSpace.Instance, new double[3] { amount.Number, amount.Number, amount.Number }), text.ToString());
						return;
					}
				}
				n34C3(text, node, lineInfo, context);
			}
			else
			{
				n34C3(text, node, lineInfo, context);
			}
		}
	}
}

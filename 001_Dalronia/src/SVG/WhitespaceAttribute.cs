/*
 * Maps the four XML whitespace character references to their code points and stores them as the
 * numeric length value.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class WhitespaceAttribute : LengthAttribute
	{
		public WhitespaceAttribute(XmlLoader context): base(context)
		{
		}

		public WhitespaceAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			switch(value)
			{
				case "#x20":
					NumericValue = 0x20;
					return;
				case "#x9":
					NumericValue = 0x09;
					return;
				case "#xD":
					NumericValue = 0x0D;
					return;
				case "#xA":
					NumericValue = 0x0A;
					return;
			}
			// Any other string, including null, adds a warning and leaves the number unchanged.
			context.AddWarning("Unknown  wsp  type", value);
		}
	} //WhitespaceAttribute
}

/*
 * A rectangle length that passes a message and the raw text to n274A.n1C1C when the parsed number
 * is negative.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class RectLengthAttribute : n2CCEAttribute
	{
		public RectLengthAttribute(ParseContext context): base(context)
		{
		}

		public RectLengthAttribute(ParseContext context, string value): base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			base.Parse(value);

			if(NumericValue < 0.0)
			{
				n274A.n1C1C("A negative ARectLength value", value);
			}

		}

		/// <summary>
		/// Parses without the negativity check and sets the number to val when the length exceeds
		/// half of val in points; for example, val 10 and 6 points gives 10.
		/// </summary>
		public void SetValue(string value, double val)
		{
			base.Parse(value);

			if(ToPoints() > val / 2)
			{
				NumericValue = val;
			}

		}
	}
}

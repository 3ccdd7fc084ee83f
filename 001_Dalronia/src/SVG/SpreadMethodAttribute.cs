/*
 * Maps a gradient spreadMethod keyword, pad, reflect or repeat, to 0, 1 or 2 in enumValue. Null
 * resets to pad. An unknown keyword adds a context warning and keeps the previous value.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class SpreadMethodAttribute : XmlEnumAttribute
	{
		public const int Pad = 0;
		public const int Reflect = 1;
		public const int Repeat = 2;

		public SpreadMethodAttribute(XmlLoader context): base(context)
		{
		}

		public SpreadMethodAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}

			// The match is exact and case-sensitive, and the literals equal the Pad, Reflect and
			// Repeat constants, so the two must change together.
			switch(value)
			{
				case "pad":
					enumValue = 0;
					return;
				case "reflect":
					enumValue = 1;
					return;
				case "repeat":
					enumValue = 2;
					return;
			}
			context.AddWarning("Unknown spreadMethod value", value);
		}//Parse	

		protected override	void InitDefaults()
		{
			enumValue = 0;
		}//SetDefaults

		public override string ToString()
		{
			string s = "";

			s += "\n    spreadMethod : ";

			// An unknown number prints only the label.
			switch((int)Value)
			{
				case 0:
					s += "pad";
					break;
				case 1:
					s += "reflect";
					break;
				case 2:
					s += "repeat";
					break;
			}
			return s;
		}//ToString
	} // end SpreadMethodAttribute
}

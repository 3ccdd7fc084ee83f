/*
 * Parses text-anchor into Start, Middle or End (0, 1, 2). An empty value, when n2A75 is set, is
 * read from the text-anchor entry of n28F4() on the context as SvgContext and marked as inherited.
 * Anything still empty becomes start.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class TextAnchorAttribute : XmlEnumAttribute
	{
		public const int Start = 0;
		public const int Middle = 1;
		public const int End = 2;

		private bool isInherited;

		public TextAnchorAttribute(SvgContext context): base((ParseContext)context)
		{
		}

		public TextAnchorAttribute(SvgContext context, string value): base((ParseContext)context, value)
		{
		}

		public TextAnchorAttribute(SvgContext context, string value, string name): base((ParseContext)context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				if(n2A75 != null)
				{
					StyleDeclaration res = (n274A as SvgContext).n28F4();
					value = res.Get("text-anchor");
					// isInherited turns true even when the lookup returns nothing and start is
					// used instead.
					isInherited = true;
				}
			}

			if(value == null || value.Length == 0)
			{
				value = "start";
			}

			// An unknown keyword goes with a message to n274A.n1C1C and keeps the previous number.
			switch(value)
			{
				case "start":
					NumericValue = 0;
					return;
				case "middle":
					NumericValue = 1;
					return;
				case "end":
					NumericValue = 2;
					return;
			}
			n274A.n1C1C("Unknown text-anchor value", value);
		}

		/// <summary>
		/// Resets the number to start and clears the inherited flag.
		/// </summary>
		protected override	void SetDefaults()
		{
			NumericValue = 0;
			isInherited = false;
		}

		public bool IsInherited
		{
			get {return isInherited;}
		}

		public override string ToString()
		{
			string s = "";

			s += "\n    text-anchor : ";

			switch((int)Value)
			{
				case 0:
					s += "start";
					break;
				case 1:
					s += "middle";
					break;
				case 2:
					s += "end";
					break;
			}

			return s;
		}// ToString

	}// TextAnchorAttribute 
}

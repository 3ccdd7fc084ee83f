/*
 * Parses a gradient stop-color, resolving currentColor and inherit from the context's style
 * declaration before handing the color to the base color parser.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class StopColorAttribute : n1C75Attribute, IComparable
	{
		private bool isCurrentColor = false;

		public StopColorAttribute(ParseContext context): base(context)
		{
		}

		public StopColorAttribute(ParseContext context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				SetDefaults();
				return;
			}
			// currentColor takes the color property from n28F4() on the context as SvgContext and
			// falls back to black; the result then also passes through the inherit check.
			if(value.Trim() == "currentColor")
			{
				StyleDeclaration res = (n274A as SvgContext).n28F4();
				value = res.Get("color");
				if(value == null || value.Length == 0)
				{
					value = "black";
				}

			}
			// inherit takes stop-color from the same declaration, or black when it is missing.
			if(value.Trim() == "inherit")
			{
				StyleDeclaration res = (n274A as SvgContext).n28F4();
				value = res.Get("stop-color");
				if(value == null || value.Length == 0)
				{
					value = "black";
				}

			}

			// This is true only when a lookup returned the literal currentColor, because a direct
			// currentColor was already replaced; the base parser is then skipped.
			isCurrentColor = value.Equals("currentColor");
			if(isCurrentColor)
			{
				return;
			}

			base.Parse(value);
		}

		public bool IsCurrentColor
		{
			get {return isCurrentColor;}
		}

		/// <summary>
		/// The default is black, with R, G and B at 0.
		/// </summary>
		protected override	void SetDefaults()
		{
			isCurrentColor = false;
			R = 0.0;
			G = 0.0;
			B = 0.0;
		}

		public override string ToString()
		{
			if(isCurrentColor)
			{
				return "currentColor";
			}
			return base.ToString();
		}

		/// <summary>
		/// Always returns 0, so every stop color compares equal to any object.
		/// </summary>
		public int CompareTo(object o)
		{
			return 0;
		}
	} // StopColorAttribute
}

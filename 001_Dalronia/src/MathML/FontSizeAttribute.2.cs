/*
 * Parses a font size that is either a size keyword, kept as a boolean flag, or a length handled by
 * the base n28B3Attribute. Empty text is filled from the context's resource map under n2A75 when
 * that key is set, and otherwise Reset returns the size to medium. ToString reports the first set
 * keyword, or the base text when none is set.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using Dalronia.Xml;
using Dalronia.n0001;

namespace Dalronia.MathML
{
	internal class FontSizeAttribute : Dalronia.Xml.n28B3Attribute
	{
		public FontSizeAttribute(MathRoot context) : base(context)
		{
		}

		public FontSizeAttribute(MathRoot context, String w) : base(context, w)
		{
		}

		public FontSizeAttribute(Dalronia.Xml.ParseContext context, String w, String name) : base(context, w, name)
		{
		}

		protected override void Parse(String text)
		{
			if (text == null || text.Length == 0)
			{
				// With no key the reset default is used. With a key, the mapped text is parsed and
				// ji is cleared, or the text '8' is parsed when the map has no entry.
				if (n2A75 == null || n2A75.Length == 0)
				{
					Reset();
					return;
				}
				else
				{
					Dalronia.Xml.ResourceMap map = n274A.n28F4();
					text = map.Get(n2A75);
					if (text != null)
					{
						ji = false;
					}
					else
					{
						text = "8";
					}
				}
			}

			// Keywords are tested in order and each test assigns its own flag. The first match
			// returns with its flag true and all earlier flags false. Text matching no keyword
			// goes to the base length parser.
			xxSmall = text.Equals("xx-small");
			if (xxSmall)
			{
				return;
			}
			xSmall = text.Equals("x-small");
			if (xSmall)
			{
				return;
			}
			small = text.Equals("small");
			if (small)
			{
				return;
			}
			medium = text.Equals("medium");
			if (medium)
			{
				return;
			}
			large = text.Equals("large");
			if (large)
			{
				return;
			}
			xLarge = text.Equals("x-large");
			if (xLarge)
			{
				return;
			}
			xxLarge = text.Equals("xx-large");
			if (xxLarge)
			{
				return;
			}
			larger = text.Equals("larger");
			if (larger)
			{
				return;
			}
			smaller = text.Equals("smaller");
			if (smaller)
			{
				return;
			}
			base.Parse(text);
		}

		/// <summary>
		/// Stores a numeric size with unit code 7 in the base fields and leaves the keyword flags
		/// unchanged.
		/// </summary>
		public void SetValue(double size)
		{
			NumericValue = size;
			UnitCode = 7;
		}

		public bool IsXxSmall
		{
			get
			{
				return xxSmall;
			}
		}

		public bool IsXSmall
		{
			get
			{
				return xSmall;
			}
		}

		public bool IsSmall
		{
			get
			{
				return small;
			}
		}

		public bool IsMedium
		{
			get
			{
				return medium;
			}
		}

		public bool IsLarge
		{
			get
			{
				return large;
			}
		}

		public bool IsXLarge
		{
			get
			{
				return xLarge;
			}
		}

		public bool IsXxLarge
		{
			get
			{
				return xxLarge;
			}
		}

		public bool IsLarger
		{
			get
			{
				return larger;
			}
		}

		public bool IsSmaller
		{
			get
			{
				return smaller;
			}
		}

		public bool IsExplicit
		{
			get
			{
				return explicitValue;
			}
			set
			{
				explicitValue = value;
			}
		}

		/// <summary>
		/// Medium is the only flag left set, and explicitValue is cleared.
		/// </summary>
		protected override void Reset()
		{
			xxSmall = false;
			xSmall = false;
			small = false;
			medium = true;
			large = false;
			xLarge = false;
			xxLarge = false;
			larger = false;
			smaller = false;
			explicitValue = false;
		}

		/// <summary>
		/// Flags are checked in declaration order, so when several are set the smallest keyword
		/// wins.
		/// </summary>
		public override string ToString()
		{
			string result = "";
			result = result + "\n      fontSize: ";
			if (IsXxSmall)
			{
				return result + "xx-small";
			}
			else if (IsXSmall)
			{
				return result + "x-small";
			}
			else if (IsSmall)
			{
				return result + "small";
			}
			else if (IsMedium)
			{
				return result + "medium";
			}
			else if (IsLarge)
			{
				return result + "large";
			}
			else if (IsXLarge)
			{
				return result + "x-large";
			}
			else if (IsXxLarge)
			{
				return result + "xx-large";
			}
			else if (IsLarger)
			{
				return result + "larger";
			}
			else if (IsSmaller)
			{
				return result + "smaller";
			}
			return result + base.ToString();
		}

		private bool xxSmall;
		private bool xSmall;
		private bool small;
		private bool medium;
		private bool large;
		private bool xLarge;
		private bool xxLarge;
		private bool larger;
		private bool smaller;
		private bool explicitValue;
	}
}

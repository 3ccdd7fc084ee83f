using Dalronia.Xml;
using Dalronia.SVG;
namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of next 
	/// values: xx-small, x-small, small, medium, large,
	/// x-large, xx-large, larger, smaller or
	/// length percentage
	/// </summary>
	internal class FontSizeAttribute : n2CCEAttribute
	{
		/// <summary>
		/// True if value == "xx-small", else false.
		/// </summary>
		private bool isXxSmall;
		
		/// <summary>
		/// True if value == "x-small", else false.
		/// </summary>
		private bool isXSmall;
		
		/// <summary>
		/// True if value == "small", else false.
		/// </summary>
		private bool isSmall;
		
		/// <summary>
		/// True if value == "medium", else false.
		/// </summary>
		private bool isMedium;
		
		
		/// <summary>
		/// True if value == "large", else false.
		/// </summary>
		private bool isLarge;
		
		
		/// <summary>
		/// True if value == "x-large", else false.
		/// </summary>
		private bool isXLarge;
		
		
		/// <summary>
		/// True if value == "xx-large", else false.
		/// </summary>
		private bool isXxLarge;
		
		
		/// <summary>
		/// True if value == "larger", else false.
		/// </summary>
		private bool isLarger;
		
		
		/// <summary>
		/// True if value == "smaller", else false.
		/// </summary>
		private bool isSmaller;
		
		
		/// <summary>
		/// True if was parsed, else false.
		/// Must be reseted in Parse method!
		/// </summary>
		private bool isAdjusted;

		#region constructors
        
		public FontSizeAttribute(SvgContext context) : base(context)
        {
		}
        
		public FontSizeAttribute(SvgContext context, string text) : base(context, text)
        {
		}
        
		public FontSizeAttribute(SvgContext context, string text, string name) : base(context, text, name)
        {
		}
		#endregion
		
		#region public methods

		protected override void Parse(string text)
        {
			// With no text, the style entry for this name is used. If the style has no entry, the
			// context's current font size, formatted to 2 decimals, is used.
			if (text == null || text.Length == 0) 
			{
				// n2A75 must not be null here, because its Length is read.
				if (n2A75.Length == 0)
				{
					SetDefaults();
					return;
				}
				else
				{
					// Parsing CSS style id
					ResourceMap st = n274A.n28F4();
					text=st.Get(n2A75);
					// if value is null, then parse system font-size;
					if (text != null)
					{
						ji = false;
					}
					else
					{
						text = Dalronia.n0001.NumberFormatter.ToString((n274A as SvgContext).n0007.n0002.FontSize,2);
					}
				}
			}

			// The keyword flags are not reset first, so a flag set by an earlier parse stays true.
			// Only SetDefaults clears them.
			isXxSmall = (bool)text.Equals("xx-small");
			if (isXxSmall) return;
			
			isXSmall = (bool)text.Equals("x-small");
			if (isXSmall) return;
			
			isSmall = (bool)text.Equals("small");
			if (isSmall) return;
			
			isMedium = (bool)text.Equals("medium");
			if (isMedium) return;
			
			isLarge = (bool)text.Equals("large");
			if (isLarge) return;
			
			isXLarge = (bool)text.Equals("x-large");
			if (isXLarge) return;
			
			isXxLarge = (bool)text.Equals("xx-large");
			if (isXxLarge) return;
			
			isLarger = (bool)text.Equals("larger");
			if (isLarger) return;
			
			isSmaller = (bool)text.Equals("smaller");
			if (isSmaller) return;
			
			// A text that is no keyword is parsed by the base type as a length or percentage.
			base.Parse(text);
		}

		/// <summary>
		/// Returns true if value == "xx-small", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsXxSmall
		{
			get
			{
				return isXxSmall;
			}
		}
		
		/// <summary>
		/// Returns true if value == "x-small", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsXSmall
		{
			get
			{
				return isXSmall;
			}
		}
		
		/// <summary>
		/// True if value == "small", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsSmall
		{
			get
			{
				return isSmall;
			}
		}
		
		/// <summary>
		/// True if value == "medium", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsMedium
		{
			get
			{
				return isMedium;
			}
		}
		
		/// <summary>
		/// True if value == "large", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsLarge
		{
			get
			{
				return isLarge;
			}
		}
		
		/// <summary>
		/// True if value == "x-large", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsXLarge
		{
			get
			{
				return isXLarge;
			}
		}
		
		/// <summary>
		/// True if value == "xx-large", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsXxLarge
		{
			get
			{
				return isXxLarge;
			}
		}
		
		/// <summary>
		/// True if value == "larger", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsLarger
		{
			get
			{
				return isLarger;
			}
		}
		
		/// <summary>
		/// True if value == "smaller", else false.
		/// </summary>
		/// <returns>bool</returns>
		public bool IsSmaller
		{
			get
			{
				return isSmaller;
			}
		}
		
		/// <summary>
		/// True if was parsed, else false.
		/// Must be reseted in Parse method!
		/// </summary>
		/// <returns>if property parsed returns true, else returns false</returns>
		public bool IsAdjusted
		{
			get
			{
				return isAdjusted;
			}
			set
			{
				isAdjusted = value;
			}
		}

		protected override void SetDefaults()
        {
			isXxSmall 	=	false;
			isXSmall	=	false;
			isSmall	=	false;
			// The default is medium, so an unparsed value prints and sizes as the context font
			// size.
			isMedium	=	true;
			isLarge	=	false;
			isXLarge	=	false;
			isXxLarge	=	false;
			isLarger	=	false;
			isSmaller	=	false;
			isAdjusted	=	false;
		}

		public override string ToString()
		{
			string str = "";			
			str += "\n      fontSize: ";
			// The flags are checked in a fixed order, and the first true one wins.
			if (IsXxSmall)  return str + "xx-small";
			if (IsXSmall)  return str + "x-small";
			if (IsSmall)  return str + "small";
			if (IsMedium)  return str + "medium";
			if (IsLarge)  return str + "large";
			if (IsXLarge)  return str + "x-large";
			if (IsXxLarge)  return str + "xx-large";
			if (IsLarger)  return str + "larger";
			if (IsSmaller)  return str + "smaller";
			return str + base.ToString();
		} // ToString
		
		/// <summary>
		/// Each keyword step is a factor of 1.2. For example, with a 12pt context, small is 10,
		/// large is 14.4 and xx-large is 20.736.
		/// </summary>
		public override double ToPoints()
		{
			SvgContext lvl = n274A as SvgContext;
			if (isXxSmall) return lvl.n0007.n0002.FontSize / 1.728;
			if (isXSmall) return lvl.n0007.n0002.FontSize / 1.44;
			if (isSmall) return lvl.n0007.n0002.FontSize / 1.2;
			if (isMedium) return lvl.n0007.n0002.FontSize;
			if (isLarge) return lvl.n0007.n0002.FontSize * 1.2;
			if (isXLarge) return lvl.n0007.n0002.FontSize * 1.44;
			if (isXxLarge) return lvl.n0007.n0002.FontSize * 1.728;
			// "larger" and "smaller" scale the context font size by one keyword step.
			if (isLarger) return lvl.n0007.n0002.FontSize * 1.2;
			if (isSmaller) return lvl.n0007.n0002.FontSize / 1.2;
			return base.ToPoints();
		}


		#endregion

	} //class FontSizeAttribute
}

/*
 * Parses MathML attribute strings into typed values. A variant keyword maps to integer constants,
 * maxsize and minsize become pairs of lengths, a space-separated notation list becomes boolean
 * flags, and a size becomes an integer held at one or above. Each class overrides Parse and
 * InitDefaults from its base attribute class. Unrecognized keywords add a warning to the parser
 * context's log and parsing continues.
 */
using System;
using Dalronia.Xml;
using Dalronia.Core;

namespace Dalronia.MathML
{
	#region mathvariant
	internal class ColorSpec : XmlEnumAttribute
	{
		/// <summary>
		/// Unknown (-1) marks both an empty value and an unrecognized keyword.
		/// </summary>
		public const int Unknown = -1;
		public const int Normal = 0;
		public const int Bold = 1;
		public const int Italic = 2;
		public const int BoldItalic = 3;
		public const int DoubleStruck = 4;
		public const int BoldFraktur = 5;
		public const int Script = 6;
		public const int BoldScript = 7;
		public const int Fraktur = 8;
		public const int SansSerif = 9;
		public const int BoldSansSerif = 10;
		public const int SansSerifItalic = 11;
		public const int SansSerifBoldItalic = 12;
		public const int Monospace = 13;

		private bool isUnknown = false;
		/// <summary>
		/// Parse never touches these two flags. In the code shown, only their property setters
		/// change them.
		/// </summary>
		private bool isPreferred = false;
		private bool isStrict = false;

		public ColorSpec(MathMlParser context) : base(context){}		
		public ColorSpec(MathMlParser context, string value) : base(context, value){}
		public ColorSpec(MathMlParser context, string value, string name) : base(context, value, name){}

		protected override void Parse(string value)
		{
			// Null or empty input goes to InitDefaults, which also reports the value as unknown
			// but logs no warning.
			if (value == null || value.Length == 0)			
				InitDefaults();

			else
			{
				isUnknown = false;
				// Matching is exact and case-sensitive, so "Bold" falls to the default branch and
				// logs a warning.
				switch (value)
				{
					case "normal":
						enumValue = Normal;
						break;
					case "bold":
						enumValue = Bold;
						break;
					case "italic":
						enumValue = Italic;
						break;
					case "bold-italic":
						enumValue = BoldItalic;
						break;
					case "double-struck":
						enumValue = DoubleStruck;
						break;
					case "bold-fraktur":
						enumValue = BoldFraktur;
						break;
					case "script":
						enumValue = Script;
						break;
					case "bold-script":
						enumValue = BoldScript;
						break;
					case "fraktur":
						enumValue = Fraktur;
						break;
					case "sans-serif":
						enumValue = SansSerif;
						break;	
					case "bold-sans-serif":
						enumValue = BoldSansSerif;
						break;
					case "sans-serif-italic":
						enumValue = SansSerifItalic;
						break;
					case "sans-serif-bold-italic":
						enumValue = SansSerifBoldItalic;
						break;
					case "monospace":
						enumValue = Monospace;
						break;	
					default:		
						isUnknown = true;
						enumValue = Unknown;
						context.Log.Warnings.Add( new Warning("Unknown mathvariant value", "Dalronia.Xml", XmlErrorLocation.Create(context, value)));;
						break;
				}			
			}
		}

		public bool IsUnknown
		{
			get
			{
				return isUnknown;
			}
		}

		public bool IsPreferred
		{
			get
			{
				return isPreferred;
			}
			set
			{
				isPreferred = value;
			}
		}

		public bool IsStrict
		{
			get
			{
				return isStrict;
			}
			set
			{
				isStrict = value;
			}
		}

		protected override void InitDefaults()
		{
			isUnknown = true;
			enumValue = Unknown;
		}
	}

	#endregion

	/// <summary>
	/// Holds a maxsize as two lengths: Vertical takes a non-relative length and Horizontal a relative
	/// one.
	/// </summary>
	internal class MaxSizeAttribute : XmlAttribute
	{
		/// <summary>
		/// primary backs Vertical and secondary backs Horizontal.
		/// </summary>
		private Length2 primary = null;
		private Length2 secondary = null; 
		private bool isInfinity = false;


		public MaxSizeAttribute(MathMlParser context) : base(context){}		
		public MaxSizeAttribute(MathMlParser context, string value) : base(context, value){}

		protected override void Parse(string value)
		{	
			value = value.Trim();
			// Only the exact text "infinity", after trimming, sets the flag. Both lengths then
			// stay null.
			isInfinity = value.Equals("infinity");

			if(isInfinity)
				return;
			
			int spaceIndex = value.IndexOf(" ");			
		
			// A lone unitless value fills Horizontal and leaves Vertical as infinity; a value with
			// a unit does the reverse. For example, "3" gives Horizontal 3 and Vertical infinity,
			// while "12pt" gives Vertical 12pt and Horizontal infinity.
			if(spaceIndex == -1)
			{		
				Length2 length = new Length2(context as MathMlParser, value);
				if(length.UnitType == Dalronia.Xml.LengthAttribute.UnitNone)
				{
					secondary = length;
					primary = new Length2(context as MathMlParser, "infinity");	
				}
				else
				{
					primary = length;
					secondary = new Length2(context as MathMlParser, "infinity");	
				}		
			}
			else
			{		
				// Splits only at the first space. With "2 10pt", "2" becomes Horizontal and "10pt"
				// Vertical. Anything after a second space stays in Vertical's text.
				string first = value.Substring(0, spaceIndex);
				string second = value.Remove(0, spaceIndex + 1);				
				primary = new Length2(context as MathMlParser, second);
				secondary = new Length2(context as MathMlParser, first);
			}	
		}

		public Length2 Vertical
		{
			get
			{
				return primary;
			}
			set
			{
				primary = value;
			}
		}

		public Length2 Horizontal
		{
			get
			{
				return secondary;
			}
			set
			{
				secondary = value;
			}
		}

		public bool IsInfinity
		{
			get
			{
				return isInfinity;
			}
		}



		/// <summary>
		/// Nothing is defaulted, so Vertical and Horizontal stay null until Parse assigns them.
		/// </summary>
		protected override void InitDefaults()
		{}
	}

	/// <summary>
	/// Parses like MaxSizeAttribute, except that the missing half of a lone value becomes the
	/// length "1" instead of infinity.
	/// </summary>
	internal class MinSizeAttribute : XmlAttribute
	{
		private Length2 primary = null;
		private Length2 secondary = null; 
		private bool isInfinity = false;


		public MinSizeAttribute(MathMlParser context) : base(context){}		
		public MinSizeAttribute(MathMlParser context, string value) : base(context, value){}

		protected override void Parse(string value)
		{	
			value = value.Trim();
			isInfinity = value.Equals("infinity");

			if(isInfinity)
				return;
			
			int spaceIndex = value.IndexOf(" ");			
		
			if(spaceIndex == -1)
			{		
				Length2 length = new Length2(context as MathMlParser, value);
				// For example, a lone relative "1.5" gives Horizontal 1.5 and Vertical "1".
				if(length.UnitType == Dalronia.Xml.LengthAttribute.UnitNone)
				{
					secondary = length;
					primary = new Length2(context as MathMlParser, "1");	
				}
				else
				{
					primary = length;
					secondary = new Length2(context as MathMlParser, "1");	
				}		
			}
			else
			{		
				// This uses the same first-space split as maxsize: the first token goes to
				// Horizontal and everything after it goes to Vertical.
				string first = value.Substring(0, spaceIndex);
				string second = value.Remove(0, spaceIndex + 1);				
				primary = new Length2(context as MathMlParser, second);
				secondary = new Length2(context as MathMlParser, first);
			}	
		}

		public Length2 Vertical
		{
			get
			{
				return primary;
			}
			set
			{
				primary = value;
			}
		}

		public Length2 Horizontal
		{
			get
			{
				return secondary;
			}
			set
			{
				secondary = value;
			}
		}

		public bool IsInfinity
		{
			get
			{
				return isInfinity;
			}
		}

		protected override void InitDefaults()
		{}
	}

	/// <summary>
	/// Each flag records whether its keyword appeared in the notation list. Flags combine, so "box
	/// circle" sets both Box and Circle.
	/// </summary>
	internal class NotationValue : XmlAttribute
	{
		public bool LongDivision = false;
		public bool Actuarial = false;
		public bool Radical = false;
		public bool Box = false;
		public bool RoundedBox = false;
		public bool Circle = false;
		public bool Left = false;
		public bool Right = false;
		public bool Top = false;
		public bool Bottom = false;
		public bool UpDiagonalStrike = false;
		public bool DownDiagonalStrike = false;
		public bool VerticalStrike = false;
		public bool HorizontalStrike = false;

		public NotationValue(MathMlParser context) : base(context){}		
		public NotationValue(MathMlParser context, string value) : base(context, value){}
		public NotationValue(MathMlParser context, string value, string name) : base(context, value, name){}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)			
				InitDefaults();

			else
			{
				// Only LongDivision is reset, which clears its default so it ends true only when
				// "longdiv" is listed. The other flags are not reset here.
				LongDivision = false;						
				value = value.Trim();

				int spaceIndex = -1;
				// Each pass takes one token from the front: text up to the first space, or the
				// whole remainder once no space is left. For "box  left" the tokens are "box", "",
				// then "left", and the loop ends when value is empty with no space.
				while((spaceIndex = value.IndexOf(' ')) != -1 || value.Length > 0)		
				{
					string token = "";
					if(spaceIndex != -1)
					{
						token = value.Substring(0, spaceIndex);
						value = value.Remove(0, spaceIndex+1);						
					}
					else
					{
						token = value;
						value = "";						
					}

					// Empty tokens from consecutive spaces are skipped without a warning.
					if(!token.Equals(""))
					{
						switch(token)
						{
							case "longdiv":
								LongDivision = true;
								break;
							case "actuarial":
								Actuarial = true;
								break;
							case "radical":
								Radical = true;
								break;
							case "box":
								Box = true;
								break;
							case "roundedbox":
								RoundedBox = true;
								break;
							case "circle":
								Circle = true;
								break;
							case "left":
								Left = true;
								break;
							case "right":
								Right = true;
								break;
							case "top":
								Top = true;
								break;
							case "bottom":
								Bottom = true;
								break;
							case "updiagonalstrike":
								UpDiagonalStrike = true;
								break;
							case "downdiagonalstrike":
								DownDiagonalStrike = true;
								break;
							case "verticalstrike":
								VerticalStrike = true;
								break;
							case "horizontalstrike":
								HorizontalStrike = true;
								break;
							default:
								context.Log.Warnings.Add(new Warning("Unknown notation value", "Dalronia.Xml", XmlErrorLocation.Create(context, value)));;
								break;
						}		
					}
				}
			}
		}
			
		/// <summary>
		/// An empty or null notation means long division.
		/// </summary>
		protected override void InitDefaults()
		{
			LongDivision = true;
		}
	}
	
	/// <summary>
	/// An integer attribute whose parsed value is clamped to at least 1.
	/// </summary>
	internal class SizeAttribute : Dalronia.Xml.IntegerAttribute
	{
		public SizeAttribute(MathMlParser context) : base(context){}		
		public SizeAttribute(MathMlParser context, string value) : base(context, value){}
		public SizeAttribute(MathMlParser context, string value, bool flag) : base(context, value, flag){}
	
		protected override void Parse(string value)
		{
			base.Parse(value);
			// For example, "0" or "-3" parse to 1.
			if(IntValue < 1)			
				IntValue = 1;					
		}
	
		protected override void InitDefaults()
		{
			IntValue = 1;				
		}

		/// <summary>
		/// Decrement bypasses the clamp in Parse, so repeated calls can take IntValue to zero or
		/// below.
		/// </summary>
		public void Decrement()
		{
			IntValue--;
		}

		public override string ToString()
		{
			return IntValue.ToString();
		}
	}
}

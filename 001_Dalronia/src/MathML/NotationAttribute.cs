/*
 * Reads the notation attribute, a space-separated list of keywords, into one boolean flag per
 * keyword. Each recognised token turns its flag on, while unknown tokens add a warning and are
 * otherwise ignored. Empty or missing text turns on LongDivision instead.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class NotationAttribute : XmlAttribute
	{
		/// <summary>
		/// Public fields read directly by callers; Parse only sets them to true, apart from
		/// clearing LongDivision first.
		/// </summary>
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
		
		/// <summary>
		/// Constructor
		/// </summary>
		public NotationAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public NotationAttribute(MathRoot context, string InitialValue) : base(context, InitialValue) {}

		public NotationAttribute(MathRoot context, string InitialValue, string DefaultValue) : base(context, InitialValue, DefaultValue){}
			

		/// <summary>
		/// Parses Notation attribute value
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			if(DefaultValue == null || DefaultValue.Length == 0)
			{
				ResetToDefault();
				return;
			}

			// Only LongDivision is cleared here, so flags set by an earlier Parse stay true.
			// Example: "box circle" gives Box and Circle true with LongDivision false.
			LongDivision = false;
			DefaultValue = DefaultValue.Trim();
						
			int index = -1;
			
			// Each pass takes the text up to the next space as the token and removes it together
			// with that space; the last token takes the rest and empties the string, which ends
			// the loop.
			while ((index = DefaultValue.IndexOf(' ')) != -1 || DefaultValue.Length > 0)
			{
				string s = "";
				if(index != -1)
				{
					s = DefaultValue.Substring(0, index);
					DefaultValue = DefaultValue.Remove(0, index + 1);
				}
				else
				{
					s = DefaultValue;
					DefaultValue = "";
				}

				if(!DefaultValue.Equals(" "))
				{
					// Consecutive spaces produce an empty token, which matches no case and adds a
					// warning.
					switch(s)
					{
						case "longdiv": 
							LongDivision = true;
							break;
						case  "actuarial":
							Actuarial = true;
							break;
						case  "radical":
							Radical = true;
							break;
						case  "box":
							Box = true;
							break;
						case  "roundedbox":
							RoundedBox = true;
							break;
						case  "circle":
							Circle = true;
							break;
						case  "left":
							Left = true;
							break;
						case  "right":
							Right = true;
							break;
						case  "top":
							Top = true;
							break;
						case  "bottom":
							Bottom = true;
							break;
						case  "updiagonalstrike":
							UpDiagonalStrike = true;
							break;
						case  "downdiagonalstrike":
							DownDiagonalStrike = true;
							break;
						case  "verticalstrike":
							VerticalStrike = true;
							break;
						case  "horizontalstrike":
							HorizontalStrike = true;
							break;
						default:
							context.Document.Warnings.Add(
								new Dalronia.Common.Warning("Unknown notation value", "Dalronia.Xml", 
								ErrorLocation.Create(context, DefaultValue)
								));
							break;
					}
				}


			}
		}

		/// <summary>
		/// Sets default value for the Notation
		/// </summary>
		protected override void ResetToDefault()
		{
			// Makes long division the notation when the attribute is missing or empty.
			LongDivision = true;
		}
	}
}

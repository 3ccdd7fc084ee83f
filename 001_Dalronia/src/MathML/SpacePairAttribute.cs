/*
 * Parses a leading and trailing space pair from one or two lengths separated by a space. Two
 * lengths fill both sides in order. A single length fills only one side, chosen by its unit, and
 * leaves the other as it was. ResetToDefault sets 0.4em leading and 0.5ex trailing.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class SpacePairAttribute : XmlAttribute
	{
		private SpaceLengthAttribute leadingSpace;
		private SpaceLengthAttribute trailingSpace;

		/// <summary>
		/// Constructor
		/// </summary>
		public SpacePairAttribute(MathRoot TagHandler) : base(TagHandler) 
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public SpacePairAttribute(MathRoot TagHandler, string defValue) : base(TagHandler, defValue) 
		{
		}


		// Methods

		/// <summary>
		/// Parses attribute initial value
		/// </summary>
		protected override void Parse(string defValue)
		{
			//initialValue can contain one or two arguments
			defValue = defValue.Trim();

			//separate arguments
			int ind = defValue.IndexOf(" ");

			if(ind == -1)//if there is a single argument
			{
				SpaceLengthAttribute lineBreakLength = new SpaceLengthAttribute(context as MathRoot, defValue);
				// A lone length whose Unit is 2 goes to the trailing side; any other unit sends it
				// to the leading side.
				if(lineBreakLength.Unit == 2)
				{
					trailingSpace = lineBreakLength;
				}
				else
				{
					leadingSpace = lineBreakLength;
				}					
			}//if there is a single argument
			else//if there are two arguments
			{
				string strFirst = defValue.Substring(0, ind);
				// The text after the first space, including any further spaces, becomes the
				// trailing length.
				string strSecond = defValue.Remove(0, ind + 1);
			
				leadingSpace = new SpaceLengthAttribute(context as MathRoot, strFirst);
				trailingSpace = new SpaceLengthAttribute(context as MathRoot, strSecond);
			}//if there are two arguments
		}
		
		/// <summary>
		/// Returns the leading space.
		/// </summary>
		public SpaceLengthAttribute LeadingSpace
		{
			get
			{
				return leadingSpace;
			}
			set
			{
				leadingSpace = value;
			}
		}

		/// <summary>
		/// Returns the trailing space.
		/// </summary>
		public SpaceLengthAttribute TrailingSpace
		{
			get
			{
				return trailingSpace;
			}
			set
			{
				trailingSpace = value;
			}
		}

		/// <summary>
		/// Sets default leading and trailing space.
		/// </summary>
		protected override void ResetToDefault()
		{
			// Both sides are replaced with new attributes each time, so callers holding the old
			// objects keep the old values.
			leadingSpace = new SpaceLengthAttribute(context as MathRoot, "0.4em");
			trailingSpace = new SpaceLengthAttribute(context as MathRoot, "0.5ex");
		}
	}
}

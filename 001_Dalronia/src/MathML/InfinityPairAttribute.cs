/*
 * Parses a leading and trailing length pair in which either side may be "infinity". The whole
 * value "infinity" only sets IsInfinity. A single length fills one side and sets the other to an
 * infinity length. Two lengths, split at the first space, fill both sides in order.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class InfinityPairAttribute : XmlAttribute
	{
		private SpaceLengthAttribute leadingValue;
		private SpaceLengthAttribute trailingValue;

		// infinity flag
		private bool isInfinity = false;


		/// <summary>
		/// Constructor
		/// </summary>
		public InfinityPairAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public InfinityPairAttribute(MathRoot context, string DefaultValue) : base(context, DefaultValue) {}

		/// <summary>
		/// Parses attribute initial value
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			//initialValue can contain one or two arguments
			DefaultValue = DefaultValue.Trim();

			// value could be "infinity"
			isInfinity = DefaultValue.Equals("infinity");
			// The pair fields keep whatever they held before, so callers check IsInfinity before
			// reading them.
			if(isInfinity)
			{
				return;
			}

			//separate arguments
			int index = DefaultValue.IndexOf(" ");

			if(index == -1)//if there is a single argument
			{
				SpaceLengthAttribute length = new SpaceLengthAttribute(context as MathRoot, DefaultValue);
				// A single length whose Unit is 2 is taken as the trailing side; any other unit
				// makes it the leading side.
				if(length.Unit == 2)
				{
					trailingValue = length;
					leadingValue = new SpaceLengthAttribute(context as MathRoot, "infinity");
				}
				else
				{
					leadingValue = length;
					trailingValue = new SpaceLengthAttribute(context as MathRoot, "infinity");
				}					
			}//if there is a single argument
			else//if there are two arguments
			{
				string strFirst = DefaultValue.Substring(0, index);
				// Everything after the first space goes to the trailing side, so "1em 2em 3em"
				// passes "2em 3em" as the trailing text.
				string strSecond = DefaultValue.Remove(0, index + 1);
			
				leadingValue = new SpaceLengthAttribute(context as MathRoot, strFirst);
				trailingValue = new SpaceLengthAttribute(context as MathRoot, strSecond);
			}//if there are two arguments
		}
		
		/// <summary>
		/// Returns the leading value.
		/// </summary>
		public SpaceLengthAttribute LeadingValue
		{
			get
			{
				return leadingValue;
			}
			set
			{
				leadingValue = value;
			}
		}

		/// <summary>
		/// Returns the trailing value.
		/// </summary>
		public SpaceLengthAttribute TrailingValue
		{
			get
			{
				return trailingValue;
			}
			set
			{
				trailingValue = value;
			}
		}

		/// <summary>
		/// Returns IsInfinity property
		/// </summary>
		public bool IsInfinity
		{
			get
			{
				return isInfinity;
			}
		}

		/// <summary>
		/// Leaves every field as it is.
		/// </summary>
		protected override void ResetToDefault(){}
	}
}

/*
 * Parses the SVG accumulate attribute: "none" maps to None (0), "sum" maps to Sum (1), and
 * ToString prints the name back after a newline and an indented label. None is the default.
 */
using System;

using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class AccumulateAttribute : XmlEnumAttribute
	{
		public AccumulateAttribute(XmlLoader sender) : base(sender)	
		{
		}
		public AccumulateAttribute(XmlLoader sender, string val) : base(sender, val)	
		{
		}

		//
		// parsing values
		//
		public const int None	= 0;
		
		public const int Sum	= 1;

		protected override void Parse(string val)
		{
			switch (val)
			{
				case "none":
					enumValue = None;
					break;			
				case "sum":
					enumValue = Sum;
					break;			
				// Unknown text only adds a warning and leaves enumValue as it was.
				default:								
					context.AddWarning("Unknown accumulate value", val);					
					break;
			}
		}

		protected override void InitDefaults()
		{
			enumValue = None;
		}

		/// <summary>
		/// Returns a String representation of the attribute in media or string format
		/// </summary>
		public override string ToString()
		{
			string retVal = "";
			retVal +=
				"\n      accumulate: ";
			// A value other than None or Sum prints only the label.
			switch (Value)
			{
				case None:
					retVal +=
						"none";
					break;
				case Sum:
					retVal +=
						"sum";
					break;
			}
			return retVal;
		}
	}    
}

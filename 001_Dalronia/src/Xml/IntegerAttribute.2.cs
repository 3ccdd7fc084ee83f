/*
 * Serves as the base for integer attributes: it parses text as a float, rounds it to an int in
 * intValue, and warns on the document when parsing fails. Empty text calls ResetToDefault, which
 * subclasses override to supply their own default.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.Xml
{
	internal class IntegerAttribute : XmlAttribute
	{
		// actual integer value of the attribute
		protected int intValue;


		// constructors
		public IntegerAttribute(ParseContext context) : base(context) {}
		public IntegerAttribute(ParseContext context, string DefaultValue) : base(context, DefaultValue) {}
		public IntegerAttribute(ParseContext context, string DefaultValue, string name) : base(context, DefaultValue, name) {}
		public IntegerAttribute(ParseContext context, string DefaultValue, bool ignoreDefault) : base(context, DefaultValue, ignoreDefault) {}

		/// <summary>
		/// Parses integer value of the attribute and sets the value upon success.
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			if(DefaultValue == null || DefaultValue.Length == 0)
			{
				ResetToDefault();
				return;
			}
			try
			{
				// Math.Round rounds halves to even, so "2.5" gives 2 and "3.5" gives 4; parsing
				// follows the current culture's number format.
				intValue  = (int)Math.Round(float.Parse(DefaultValue));
			}
			catch(Exception)
			{
				// On failure intValue keeps its previous value, and the warning records the
				// rejected text.
				context.Document.Warnings.Add(
					new Dalronia.Common.Warning("Invalid integer attribute value", "Dalronia.Xml", 
					ErrorLocation.Create(context, DefaultValue)
					));
			}
		}

		/// <summary>
		/// Sets default value for the attribute
		/// </summary>
		protected override void ResetToDefault()
		{
			intValue = 0;
		}


		/// <summary>
		/// Returns current value of the attribute
		/// </summary>
		public int Value
		{
			get
			{ 
				return intValue;
			}
			set{ intValue = value;}
		}

		public override string ToString()
		{
			return intValue.ToString();
		}
	}
}

/*
 * Base for numeric attributes. It parses text to a double in the current culture and exposes it as
 * Value, defaulting to 0.
 */
namespace Dalronia.Xml
{
	using System;

	internal class NumberAttribute : XmlAttribute
	{
		protected double NumericValue;

		public NumberAttribute(XmlLoader	context) : base(context)
		{
		}

		public NumberAttribute(XmlLoader	context, string value) : base(context, value)
		{
		}

		public NumberAttribute(XmlLoader	context, string value, string name) : base(context, value, name)
		{
		}

		public NumberAttribute(XmlLoader p_Source,string p_String,bool p_Flag) : base(p_Source, p_String,p_Flag)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
				return;

			System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.CurrentInfo;

			// Both '.' and ',' become the culture's decimal separator, so "1.5" and "1,5" parse
			// alike; "1,000" therefore reads as 1.
			value = value.Replace(".", nfi.NumberDecimalSeparator);
			value = value.Replace(",", nfi.NumberDecimalSeparator);
			
			try
			{
				this.NumericValue = Double.Parse(value);
			}
			catch (Exception)
			{
				// Unparsable text logs a warning located at the context and sets the value to 0.
				// Empty text returns earlier and keeps the previous value.
				context.Log.Warnings.Add(new Dalronia.Core.Warning("Invalid number attribute value", "Dalronia.Xml", XmlErrorLocation.Create(context, value)));

			    this.NumericValue = 0;
			}
		}

		protected override void InitDefaults()
		{
			this.NumericValue = 0;
		}

		public double Value
		{
			get { return this.NumericValue; }
		}

		public override string ToString()
		{
			return this.NumericValue.ToString();
		}
	}
}

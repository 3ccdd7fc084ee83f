/*
 * Maps the conditionality keywords to integer codes and back, and keeps parsed lengths from going
 * below zero. Both classes override Parse to turn attribute text into a value, and they report bad
 * input as warnings through the loader context instead of failing.
 */
using Dalronia.Xml;

namespace Dalronia.HtmlToFo
{
    #region Conditionality attribute enumeration

    internal class ConditionalityAttribute : XmlEnumAttribute
    {
        public const int Retain = 0; //RETAIN
        public const int Discard = 1; //DISCARD

        public ConditionalityAttribute(XmlLoader context) : base(context) { }
        public ConditionalityAttribute(XmlLoader context, string value) : base(context, value) { }
        public ConditionalityAttribute(XmlLoader context, string value, bool flag) : base(context, value, flag) { }

        protected override void Parse(string value)
        {
            // Null or empty text falls back to InitDefaults, so a missing value reads as Discard.
            if (value == null || value.Length == 0)
            {
                InitDefaults();
                return;
            }

            // Matching is case-sensitive, so "Retain" falls through to the warning, and enumValue
            // keeps whatever it held before.
            switch (value)
            {
                case "retain" : enumValue = Retain; return;
                case "discard": enumValue = Discard; return;
            }

            //report unknown value
            context.AddWarning("w_UNKNOWN_CONDITIONALITY_VALUE", value);
        }

        protected override void InitDefaults()
        {
            enumValue = Discard; // discard - current default value
        }

        public override string ToString()
        {
            string text = "";

            // Any code other than the two constants yields an empty string.
            switch (Value)
            {
                case Retain : text += "retain"; break;
                case Discard: text += "discard"; break;
            }
            return text;
        }
    }
    #endregion
	
	#region Non negative length attribute class
	internal class NonNegativeLengthAttribute : LengthAttribute
	{
		public NonNegativeLengthAttribute(XmlLoader context) : base(context) {}
		public NonNegativeLengthAttribute(XmlLoader context, string value) : base(context, value) {}
		
		protected override void Parse(string value)
		{
			base.Parse(value);

			// A negative result is reported and then replaced by zero; for example, a parsed -2
			// becomes 0.
			if(NumericValue < 0)
			{
				context.AddWarning("NEGATIVE_ANONENEGATIVELENGTH_VALUE", value);
				NumericValue = 0;
			}
		}
	}
	#endregion
}

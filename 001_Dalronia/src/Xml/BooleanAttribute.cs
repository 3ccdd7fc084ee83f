using System;

namespace Dalronia.Xml
{
	/// <summary>
	/// <B>BooleanAttribute</B> is attribute that indicate
	/// true/false in description and need for style merge
	/// </summary>
	internal class BooleanAttribute : XmlAttribute
	{
		protected bool booleanValue;

		/// <summary>
		/// <B>BooleanAttribute</B> constructor's with 1 parameter
		/// </summary>
		/// <param name="context">Loading context</param>
		public BooleanAttribute(XmlLoader context)
			: base(context)
		{}

		/// <summary>
		/// <B>BooleanAttribute</B> constructor's with 2 parameters
		/// </summary>
		/// <param name="context">Loading context</param>
		/// <param name="name">Name of attribute</param>
		public BooleanAttribute(XmlLoader context, string name)
			: base(context, name)
		{}

		/// <summary>
		/// <B>BooleanAttribute</B> constructor's with 3 parameters
		/// </summary>
		/// <param name="context">Loading context</param>
		/// <param name="name">Name of attribute</param>
		/// <param name="req">required flag</param>
		public BooleanAttribute(XmlLoader context, string name, bool req)
			: base(context, name, req)
		{}

		// parsing 
		// path = true / false
		protected override void Parse(string attValue)
		{
			// A null or empty value falls back to the default, so an empty attribute reads as
			// false and does not throw.
			if (attValue == null || attValue.Length == 0)
			{
				InitDefaults();
				return;
			}
			// bool.Parse accepts "true" or "false" in any letter case, with surrounding
			// whitespace; other text such as "1" or "yes" throws FormatException.
			booleanValue = bool.Parse(attValue);
		}

		// set value to default (false)
		protected override void InitDefaults()
		{
			booleanValue = false;
		}

		/// <summary>
		/// <B>Value</B> getter of using bool value.
		/// </summary>
		public bool Value
		{
			get { return booleanValue; }
		}

		/// <summary>
		/// <B>ToString()</B> method make string from attribute value.
		/// </summary>
		/// <returns>String of attribute value</returns>
		public override string ToString()
		{
			// Gives "True" or "False" with a capital letter, not the lowercase form used in
			// markup.
			return booleanValue.ToString();
		}
	}
}

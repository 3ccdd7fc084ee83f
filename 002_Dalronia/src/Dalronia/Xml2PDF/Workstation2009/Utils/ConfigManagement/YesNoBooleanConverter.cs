/*
 * Shows booleans as Yes or No in a property grid and reads them back, with exactly Yes meaning
 * true.
 */
using System;
using System.ComponentModel;

namespace Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement
{
	class YesNoBooleanConverter: BooleanConverter
	{
		public YesNoBooleanConverter() : base()
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
			Object value, Type destinationType)
		{
			return (bool)value ? "Yes" : "No";
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
			Object value)
		{
			// Any other text, including lower-case yes, gives false.
			return (string)value == "Yes";
		}
	}
}

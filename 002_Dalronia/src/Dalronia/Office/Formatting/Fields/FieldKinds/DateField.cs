/*
 * A field that keeps its DateTime and renders it either in a fixed day/month/year pattern or, when
 * a "\@" item is present, in the default DateTime format.
 */
using System;
using System.Globalization;

namespace Dalronia.Office.Formatting.Fields.FieldKinds
{
	internal class DateField : FieldBase
	{
		protected DateTime date;
		public DateField(string name, DateTime value) : base(name, value.ToString("dd/MM/yyyy")) { date = value; }

		protected override string Evaluate(string format)
		{
			IFormatProvider culture = new CultureInfo("EN-US");
			// The "/" in the pattern is the culture's date separator, so en-US fixes it here,
			// whereas the constructor formats with the current culture.
			this.Value = date.ToString("dd/MM/yyyy", culture);
			return this.Value;
		}

		protected override string Evaluate(PackageItem[] items)
		{
			for(int i = 0; i < items.Length; ++i)
			{
				if(items[i].Name == "\\@")
				{
					this.Value = date.ToString();
					break;
				}
			}

			return base.Evaluate(items);
		}
	}
}

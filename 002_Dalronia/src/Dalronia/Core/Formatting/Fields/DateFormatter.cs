/*
 * Rewrites a date string in place: DateTime.Parse reads it under the current culture, then it is
 * formatted under en-US with the given pattern, where am/pm or AM/PM becomes the tt specifier; a
 * pattern that throws FormatException falls back to en-US default formatting.
 */
namespace Dalronia.Core.Formatting.Fields
{
    using System;
    using System.Globalization;
    
    class DateFormatter
    {
        public static void FormatDate(ref string value, string format)
        {
            IFormatProvider culture = new CultureInfo("EN-US");

            if (format != null)
            {
                format = format.Replace("am/pm", "tt");
                format = format.Replace("AM/PM", "tt");
            }

            try
            {
                value = DateTime.Parse(value).ToString(format, culture);
            }
            catch (FormatException)
            {
                value = DateTime.Parse(value).ToString(culture);
            }
        }
    }
}

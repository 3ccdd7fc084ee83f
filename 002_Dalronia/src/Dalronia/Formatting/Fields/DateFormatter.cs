/*
 * Rewrites a date string in place. The culture name is read from the element's parent (n77A3 after
 * n1DED, else n7CD5), and the string is parsed with that culture and reformatted with the given
 * pattern. A missing, unknown or neutral culture falls back to the invariant culture, and a string
 * that doesn't parse is left as it was.
 */
namespace Dalronia.Formatting.Fields
{
    using Dalronia.Layout.Formatting;
    using Dalronia.Numbering;
    using Dalronia.Xml.Attributes;
    using System;
    using System.Globalization;
    internal class DateFormatter
    {
        public static void FormatDate(ref string value, string format, ElementNode element)
        {
            string str = string.Empty;
            if (element != null)
            {
                ElementNode parent = (ElementNode) element.Parent;
                parent.n77A3.n1DED();
                str = parent.n77A3.Get<string>(Keys.ClassName);
                if (string.IsNullOrEmpty(str) && (parent.n7CD5 != null))
                {
                    str = parent.n7CD5.Get<string>(Keys.ClassName);
                }
            }
            CultureInfo invariantCulture = null;
            if (string.IsNullOrEmpty(str))
            {
                invariantCulture = CultureInfo.InvariantCulture;
            }
            else
            {
                try
                {
                    invariantCulture = CultureInfo.CreateSpecificCulture(str);
                }
                catch (ArgumentException)
                {
                    invariantCulture = CultureInfo.InvariantCulture;
                }
            }
            // A neutral culture is replaced by the invariant one as well.
            if (invariantCulture.IsNeutralCulture)
            {
                invariantCulture = CultureInfo.InvariantCulture;
            }
            if (format != null)
            {
                // Maps the "am/pm" and "AM/PM" tokens to the .NET designator "tt": "h:mm am/pm"
                // becomes "h:mm tt", while mixed case such as "Am/Pm" is left as is.
                format = format.Replace("am/pm", "tt");
                format = format.Replace("AM/PM", "tt");
            }
            DateTime time = new DateTime();
            if (DateTime.TryParse(value, invariantCulture, DateTimeStyles.None, out time))
            {
                try
                {
                    // A null format gives the culture's general "G" pattern; if the pattern throws
                    // FormatException, the culture's default ToString is used instead.
                    value = time.ToString((format == null) ? null : format.Trim(), invariantCulture);
                }
                catch (FormatException)
                {
                    try
                    {
                        value = time.ToString(invariantCulture);
                    }
                    catch (FormatException)
                    {
                        return;
                    }
                }
            }
        }
    }
}

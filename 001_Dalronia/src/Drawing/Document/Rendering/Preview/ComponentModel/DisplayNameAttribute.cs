/*
 * Maps enum values to and from the text people see in property editors. DisplayNameAttribute holds
 * a label for a member, and EnumConverter reads that label by reflection over the enum's fields
 * when converting to a string. When converting back, it looks for the member whose label matches
 * the text. Members without a label fall back to their names in both directions.
 */
namespace Dalronia.Drawing.Document.Rendering.Preview.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Enum members are fields, so this usage lets the attribute label enum values.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal sealed class DisplayNameAttribute : Attribute
    {
        private string text;
        #region DisplayNameAttribute(string Text)
        public DisplayNameAttribute(string Text)
        {
            text = Text;
        }
        #endregion

        #region ToString
        /// <summary>
        /// The converter reads the label only through this method, so it returns the stored text
        /// unchanged.
        /// </summary>
        public override string ToString()
        {
            return text;
        }
        #endregion
    }

    /// <summary>
    /// Shows enum values in property editors by their DisplayName text, falling back to the member
    /// name.
    /// </summary>
    internal class EnumConverter : System.ComponentModel.EnumConverter
    {
        /// <summary>
        /// Both conversions use this type to look up member fields and their attributes.
        /// </summary>
        private Type enumType;

        #region EnumConverter(Type type)
        public EnumConverter(Type type)
            : base(type)
        {
            enumType = type;
        }
        #endregion

        #region CanConvertTo
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only string targets are reported, so other conversions the base class supports are
            // not offered.
            return destinationType == typeof(string);
        }
        #endregion

        #region ConvertTo
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Enum.GetName returns null for values that match no single member; those are
            // shown by their plain text.
            string name = Enum.GetName(enumType, value);
            if (name == null)
            {
                return value.ToString();
            }
            // For example, a value whose member is named "None" and labeled "Nothing" is shown as
            // "Nothing".
            FieldInfo field = enumType.GetField(name);
            DisplayNameAttribute attribute = (DisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute));
            if (attribute != null)
            {
                return attribute.ToString();
            }
            else
            {
                return value.ToString();
            }
        }
        #endregion

        #region CanConvertFrom
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }
        #endregion

        #region ConvertFrom
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // Display names are matched exactly and case-sensitively; when none matches the
                // text is parsed as a member name, and a null value throws there.
                foreach (FieldInfo field in enumType.GetFields())
                {
                    DisplayNameAttribute attribute = (DisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute));
                    // Fields without the attribute are skipped, so only labeled members match
                    // here.
                    if (attribute != null && text.Equals(attribute.ToString()))
                    {
                        return Enum.Parse(enumType, field.Name);
                    }
                }
            }
            // Enum.Parse throws on text that names no member.
            return Enum.Parse(enumType, text);
        }
        #endregion
    }
}

/*
 * Lets a property grid show enum values by the text of their Description attributes and turn that
 * text back into enum values. ConvertTo maps a value to its member name and then to the attribute
 * text, falling back to ToString. ConvertFrom looks for a member whose description equals the
 * input, and otherwise parses the input as a member name. Only string is supported in either
 * direction.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement
{
	class DescriptionEnumConverter: EnumConverter
	{
		private readonly Type enumType; 

		public DescriptionEnumConverter(Type type): base(type)
		{
			enumType = type;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
			Object value, Type destinationType)
		{
			// Enum.GetName returns null for a value with no named member; such a value, undefined
			// or combined, is shown by its plain text.
			string name = Enum.GetName(enumType, value);
			if (name == null)
			{
				return value.ToString();
			}
			FieldInfo enumMember = enumType.GetField(name);
			DescriptionAttribute attribute = (DescriptionAttribute)System.Attribute.GetCustomAttribute(enumMember, 
				typeof(DescriptionAttribute));
			
			if (attribute != null)
			{
				return attribute.Description;
			}
			// A member with no Description attribute is shown by its name.
			return value.ToString();
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			foreach (FieldInfo fieldObject in enumType.GetFields())
			{
				DescriptionAttribute attribute = (DescriptionAttribute)System.Attribute.GetCustomAttribute(fieldObject, 
					typeof(DescriptionAttribute));
				// This is an exact, case-sensitive match; if two members share a description, the
				// first field that GetFields returns wins.
				if ((attribute != null) && ((string)value == attribute.Description))
				{
					return Enum.Parse(enumType, fieldObject.Name);
				}
			}
			// No description matched, so the text is parsed as a member name or number; Enum.Parse
			// throws ArgumentException when it is neither.
			return Enum.Parse(enumType, (string)value);
		}
	}
}

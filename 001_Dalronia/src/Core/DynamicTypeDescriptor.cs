namespace Dalronia.Core
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Base of the settings objects as the property editor sees them. Each property is found by
    /// the key its key attribute gives (or by its name); a property with a Group shows under the
    /// property whose key is that group. Methods marked with a handler attribute answer, for one
    /// key, a member of the property (IsReadOnly, IsBrowsable, Description) or of its converter;
    /// a handler that returns false leaves the answer to the default.
    /// </summary>
    internal abstract class DynamicTypeDescriptor : ICustomTypeDescriptor
    {
        #region Kinds and roles

        public enum PropertyKind { Default, Boolean, Enum, Length, String }

        public enum PropertyMember { Description, IsBrowsable, IsReadOnly }

        public enum ConverterMember
        {
            CanConvertFrom, CanConvertTo, ConvertFrom, ConvertTo, GetPropertiesSupported,
            GetStandardValues, GetStandardValuesExclusive, GetStandardValuesSupported
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Key, group and kind of a property. The files name it in several ways; each name below
        /// is this one attribute.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public class PropertyKeyAttribute : Attribute
        {
            private string key;
            private string group;
            private PropertyKind type = PropertyKind.Default;
            private bool expandable;

            public string Key { get { return key; } set { key = value; } }
            public string Group { get { return group; } set { group = value; } }
            public PropertyKind Type { get { return type; } set { type = value; } }
            public bool Expandable { get { return expandable; } set { expandable = value; } }
        }

        public class ConfigKeyAttribute : PropertyKeyAttribute { }
        public class ConfigPropertyAttribute : PropertyKeyAttribute { }
        public class ConfigurationPropertyAttribute : PropertyKeyAttribute { }
        public class DynamicPropertyAttribute : PropertyKeyAttribute { }
        public class XmlPropertyAttribute : PropertyKeyAttribute { }
        public class ParamAttribute : PropertyKeyAttribute { }
        public class SrcInfoAttribute : PropertyKeyAttribute { }
        public class DescriptorPropertyAttribute : PropertyKeyAttribute { }

        /// <summary>
        /// Marks a method that answers one member of the property with key PropertyName: a
        /// property member (Member) or a converter member (ConverterRole).
        /// </summary>
        [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
        public class MemberHandlerAttribute : Attribute
        {
            private string propertyName;
            private bool hasMember, hasRole;
            private PropertyMember member;
            private ConverterMember role;

            public string PropertyName { get { return propertyName; } set { propertyName = value; } }
            public PropertyMember Member { get { return member; } set { member = value; hasMember = true; } }
            public ConverterMember ConverterRole { get { return role; } set { role = value; hasRole = true; } }

            internal bool Answers(string key, PropertyMember m) { return hasMember && member == m && propertyName == key; }
            internal bool Answers(string key, ConverterMember r) { return hasRole && role == r && propertyName == key; }
        }

        public class DynamicMemberAttribute : MemberHandlerAttribute { }
        public class PropertyHandlerAttribute : MemberHandlerAttribute { }
        public class ConverterMethodAttribute : MemberHandlerAttribute { }
        public class DescriptorMethodAttribute : MemberHandlerAttribute { }
        public class PropertyConverterAttribute : MemberHandlerAttribute { }
        public class SrcCancelConversionAttribute : MemberHandlerAttribute { }

        public class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
        {
            public DisplayNameAttribute(string displayName) : base(displayName) { }
        }

        /// <summary>
        /// One standard value of a property: the text shown, the value, and its place in the list.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
        public class EnumValueAttribute : Attribute
        {
            private string name;
            private object value;
            private int index;

            public EnumValueAttribute(string name, object value, int index)
            {
                this.name = name;
                this.value = value;
                this.index = index;
            }

            public string Name { get { return name; } }
            public object Value { get { return value; } }
            public int Index { get { return index; } }

            /// <summary>
            /// Each instance is its own attribute, so a descriptor keeps every standard value.
            /// </summary>
            public override object TypeId { get { return this; } }
        }

        /// <summary>
        /// A standard value that is its own text.
        /// </summary>
        public class ValuesAttribute : EnumValueAttribute
        {
            public ValuesAttribute(string name, int index) : base(name, name, index) { }
        }

        public class DefaultSettingAttribute : EnumValueAttribute
        {
            public DefaultSettingAttribute(string name, object value, int index) : base(name, value, index) { }
        }

        /// <summary>
        /// A unit a length may be given in, with its size in points.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
        public class UnitsAttribute : Attribute
        {
            private string unit;
            private double factor;

            public UnitsAttribute(string unit, double factor)
            {
                this.unit = unit;
                this.factor = factor;
            }

            public string Unit { get { return unit; } }
            public double Factor { get { return factor; } }

            /// <summary>
            /// Each instance is its own attribute, so a descriptor keeps every unit.
            /// </summary>
            public override object TypeId { get { return this; } }
        }

        public class SrcUnitAttribute : UnitsAttribute
        {
            public SrcUnitAttribute(string unit, double factor) : base(unit, factor) { }
        }

        public class UnitFactorAttribute : UnitsAttribute
        {
            public UnitFactorAttribute(string unit, double factor) : base(unit, factor) { }
        }

        /// <summary>
        /// Key of the property that holds the unit a length is shown in.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public class UnitsPropertyAttribute : Attribute
        {
            private string key;

            public UnitsPropertyAttribute(string key) { this.key = key; }

            public string Key { get { return key; } }
        }

        public class SrcPropertyControlAttribute : UnitsPropertyAttribute
        {
            public SrcPropertyControlAttribute(string key) : base(key) { }
        }

        public class AssociatedPropertyAttribute : UnitsPropertyAttribute
        {
            public AssociatedPropertyAttribute(string key) : base(key) { }
        }

        [AttributeUsage(AttributeTargets.Property)]
        public abstract class FlagAttribute : Attribute
        {
            private bool state;

            protected FlagAttribute(bool state) { this.state = state; }

            public bool State { get { return state; } }
        }

        /// <summary>
        /// A change of the property refreshes every property in the editor.
        /// </summary>
        public class AutoRefreshAttribute : FlagAttribute
        {
            public AutoRefreshAttribute(bool state) : base(state) { }
        }

        /// <summary>
        /// The property shows a value kept by other properties, so it is never saved on its own.
        /// </summary>
        public class PseudoPropertyAttribute : FlagAttribute
        {
            public PseudoPropertyAttribute(bool state) : base(state) { }
        }

        /// <summary>
        /// Only the standard values are accepted.
        /// </summary>
        public class StandardValuesAttribute : FlagAttribute
        {
            public StandardValuesAttribute(bool state) : base(state) { }
        }

        #endregion

        private DynamicTypeDescriptor parent2;

        /// <summary>
        /// The settings this object was made from. A property reset takes its value from there.
        /// </summary>
        [Browsable(false)]
        public DynamicTypeDescriptor Parent2
        {
            get { return parent2; }
            set { parent2 = value; }
        }

        #region Descriptors

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static PropertyKeyAttribute GetKey(PropertyInfo property)
        {
            return Attribute.GetCustomAttribute(property, typeof(PropertyKeyAttribute), true) as PropertyKeyAttribute;
        }

        private static string KeyOf(PropertyInfo property)
        {
            PropertyKeyAttribute key = GetKey(property);
            return key != null && key.Key != null ? key.Key : property.Name;
        }

        /// <summary>
        /// The descriptors of the properties in the group (null: the properties in no group).
        /// Properties without a key attribute take part only when public.
        /// </summary>
        internal PropertyDescriptorCollection GetProperties(string group, Attribute[] filter)
        {
            ArrayList result = new ArrayList();
            foreach (PropertyInfo property in GetType().GetProperties(Members))
            {
                if (property.GetIndexParameters().Length > 0) continue;
                PropertyKeyAttribute key = GetKey(property);
                if (key == null && (property.GetGetMethod() == null || property.DeclaringType == typeof(DynamicTypeDescriptor))) continue;
                string inGroup = key == null || key.Group == null || key.Group.Length == 0 ? null : key.Group;
                if (inGroup != group) continue;
                DynamicPropertyDescriptor descriptor = new DynamicPropertyDescriptor(this, property, key);
                if (Matches(descriptor, filter)) result.Add(descriptor);
            }
            return new PropertyDescriptorCollection((PropertyDescriptor[])result.ToArray(typeof(PropertyDescriptor)));
        }

        private static bool Matches(PropertyDescriptor descriptor, Attribute[] filter)
        {
            if (filter == null) return true;
            foreach (Attribute attribute in filter)
            {
                BrowsableAttribute browsable = attribute as BrowsableAttribute;
                if (browsable != null)
                {
                    if (descriptor.IsBrowsable != browsable.Browsable) return false;
                }
                else if (attribute != null && !descriptor.Attributes.Matches(attribute))
                    return false;
            }
            return true;
        }

        internal PropertyDescriptor FindProperty(string key)
        {
            foreach (PropertyInfo property in GetType().GetProperties(Members))
                if (property.GetIndexParameters().Length == 0 && KeyOf(property) == key)
                    return new DynamicPropertyDescriptor(this, property, GetKey(property));
            return null;
        }

        /// <summary>
        /// Calls the handler of the member for the key, if there is one; args gets back the out
        /// values. False when no handler answers.
        /// </summary>
        internal bool CallHandler(string key, PropertyMember member, object[] args)
        {
            return CallHandler(key, member, ConverterMember.CanConvertFrom, true, args);
        }

        internal bool CallHandler(string key, ConverterMember role, object[] args)
        {
            return CallHandler(key, PropertyMember.Description, role, false, args);
        }

        private bool CallHandler(string key, PropertyMember member, ConverterMember role, bool isMember, object[] args)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(Members | BindingFlags.DeclaredOnly))
                {
                    foreach (MemberHandlerAttribute handler in method.GetCustomAttributes(typeof(MemberHandlerAttribute), false))
                    {
                        if (isMember ? handler.Answers(key, member) : handler.Answers(key, role))
                        {
                            if (method.GetParameters().Length != args.Length) continue;
                            try
                            {
                                return (bool)method.Invoke(this, args);
                            }
                            catch (TargetInvocationException e)
                            {
                                throw e.InnerException;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A property of a settings object, as the editor sees it.
        /// </summary>
        internal class DynamicPropertyDescriptor : PropertyDescriptor
        {
            private readonly DynamicTypeDescriptor owner;
            private readonly PropertyInfo property;
            private readonly PropertyKeyAttribute key;

            public DynamicPropertyDescriptor(DynamicTypeDescriptor owner, PropertyInfo property, PropertyKeyAttribute key)
                : base(property.Name, GetAttributes(property))
            {
                this.owner = owner;
                this.property = property;
                this.key = key;
            }

            private static Attribute[] GetAttributes(PropertyInfo property)
            {
                ArrayList list = new ArrayList(Attribute.GetCustomAttributes(property, true));
                AutoRefreshAttribute refresh = Attribute.GetCustomAttribute(property, typeof(AutoRefreshAttribute), true) as AutoRefreshAttribute;
                if (refresh != null && refresh.State) list.Add(RefreshPropertiesAttribute.All);
                return (Attribute[])list.ToArray(typeof(Attribute));
            }

            public DynamicTypeDescriptor Owner { get { return owner; } }

            public string Key { get { return key != null && key.Key != null ? key.Key : property.Name; } }

            public PropertyKind Kind { get { return key != null ? key.Type : PropertyKind.Default; } }

            public bool Expandable { get { return key != null && key.Expandable; } }

            public override Type ComponentType { get { return owner.GetType(); } }

            public override Type PropertyType { get { return property.PropertyType; } }

            public override bool IsReadOnly
            {
                get
                {
                    object[] args = new object[] { this, null };
                    if (owner.CallHandler(Key, PropertyMember.IsReadOnly, args)) return (bool)args[1];
                    return !property.CanWrite;
                }
            }

            public override bool IsBrowsable
            {
                get
                {
                    object[] args = new object[] { this, null };
                    if (owner.CallHandler(Key, PropertyMember.IsBrowsable, args)) return (bool)args[1];
                    return base.IsBrowsable;
                }
            }

            public override string Description
            {
                get
                {
                    object[] args = new object[] { this, null };
                    if (owner.CallHandler(Key, PropertyMember.Description, args)) return (string)args[1];
                    return base.Description;
                }
            }

            /// <summary>
            /// The value always comes from the owner: a property of a group is shown under the
            /// group's property, whose value is handed in as the component.
            /// </summary>
            public override object GetValue(object component)
            {
                return property.GetValue(owner, null);
            }

            public override void SetValue(object component, object value)
            {
                property.SetValue(owner, value, null);
                OnValueChanged(owner, EventArgs.Empty);
            }

            private PropertyInfo ParentProperty
            {
                get
                {
                    if (owner.parent2 == null || !property.DeclaringType.IsInstanceOfType(owner.parent2)) return null;
                    return property;
                }
            }

            public override bool CanResetValue(object component)
            {
                return ParentProperty != null && property.CanWrite;
            }

            public override void ResetValue(object component)
            {
                if (CanResetValue(component))
                    SetValue(component, property.GetValue(owner.parent2, null));
            }

            public override bool ShouldSerializeValue(object component)
            {
                PseudoPropertyAttribute pseudo = Attributes[typeof(PseudoPropertyAttribute)] as PseudoPropertyAttribute;
                if (pseudo != null && pseudo.State) return false;
                if (ParentProperty == null) return true;
                return !object.Equals(GetValue(component), property.GetValue(owner.parent2, null));
            }

            internal TypeConverter BaseConverter { get { return base.Converter; } }

            public override TypeConverter Converter { get { return new DynamicConverter(this); } }

            /// <summary>
            /// The standard values, in the order of their indexes.
            /// </summary>
            internal EnumValueAttribute[] Values
            {
                get
                {
                    // Read from the property itself: a descriptor's attribute collection may keep
                    // only one attribute of a type.
                    EnumValueAttribute[] values = (EnumValueAttribute[])Attribute.GetCustomAttributes(property, typeof(EnumValueAttribute), true);
                    Array.Sort(values, delegate (EnumValueAttribute a, EnumValueAttribute b) { return a.Index.CompareTo(b.Index); });
                    return values;
                }
            }

            internal UnitsAttribute[] Units
            {
                get
                {
                    return (UnitsAttribute[])Attribute.GetCustomAttributes(property, typeof(UnitsAttribute), true);
                }
            }

            /// <summary>
            /// The property that holds the unit of this length, or null.
            /// </summary>
            internal PropertyDescriptor UnitsProperty
            {
                get
                {
                    UnitsPropertyAttribute units = Attributes[typeof(UnitsPropertyAttribute)] as UnitsPropertyAttribute;
                    return units == null ? null : owner.FindProperty(units.Key);
                }
            }
        }

        /// <summary>
        /// The converter of a property: its handlers first, then lengths with units, standard
        /// values and groups, then the converter of the property's type.
        /// </summary>
        internal class DynamicConverter : TypeConverter
        {
            private readonly DynamicPropertyDescriptor descriptor;
            private readonly TypeConverter inner;

            public DynamicConverter(DynamicPropertyDescriptor descriptor)
            {
                this.descriptor = descriptor;
                this.inner = descriptor.BaseConverter;
            }

            private bool Call(ConverterMember role, object[] args)
            {
                return descriptor.Owner.CallHandler(descriptor.Key, role, args);
            }

            private bool IsLength { get { return descriptor.Kind == PropertyKind.Length && descriptor.Units.Length > 0; } }

            private string CurrentUnit
            {
                get
                {
                    PropertyDescriptor units = descriptor.UnitsProperty;
                    string unit = units == null ? null : units.GetValue(descriptor.Owner) as string;
                    return unit == null ? "pt" : unit;
                }
            }

            private double FactorOf(string unit)
            {
                foreach (UnitsAttribute units in descriptor.Units)
                    if (string.Compare(units.Unit, unit, true, CultureInfo.InvariantCulture) == 0) return units.Factor;
                return double.NaN;
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                object[] args = new object[] { descriptor, context, sourceType, null };
                if (Call(ConverterMember.CanConvertFrom, args)) return (bool)args[3];
                if (sourceType == typeof(string) && (IsLength || descriptor.Values.Length > 0)) return true;
                return inner.CanConvertFrom(context, sourceType);
            }

            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            {
                object[] args = new object[] { descriptor, context, destinationType, null };
                if (Call(ConverterMember.CanConvertTo, args)) return (bool)args[3];
                if (destinationType == typeof(string) && (IsLength || descriptor.Values.Length > 0)) return true;
                return inner.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                object[] args = new object[] { descriptor, context, culture, value, destinationType, null };
                if (Call(ConverterMember.ConvertTo, args)) return args[5];
                if (destinationType == typeof(string) && value != null)
                {
                    if (IsLength)
                    {
                        string unit = CurrentUnit;
                        double factor = FactorOf(unit);
                        if (!double.IsNaN(factor) && factor != 0)
                            return (Convert.ToDouble(value, CultureInfo.InvariantCulture) / factor).ToString(culture) + unit;
                    }
                    foreach (EnumValueAttribute standard in descriptor.Values)
                        if (object.Equals(ValueOf(standard), value)) return standard.Name;
                }
                return inner.ConvertTo(context, culture, value, destinationType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                object[] args = new object[] { descriptor, context, culture, value, null };
                if (Call(ConverterMember.ConvertFrom, args)) return args[4];
                string text = value as string;
                if (text != null)
                {
                    text = text.Trim();
                    foreach (EnumValueAttribute standard in descriptor.Values)
                        if (standard.Name == text) return ValueOf(standard);
                    if (IsLength)
                    {
                        // "12.5mm" is 12.5 times the size of a millimetre; the unit is kept in
                        // the property that holds it. A bare number takes the current unit.
                        int end = text.Length;
                        while (end > 0 && char.IsLetter(text[end - 1])) end--;
                        string unit = end < text.Length ? text.Substring(end) : CurrentUnit;
                        double factor = FactorOf(unit);
                        if (double.IsNaN(factor)) throw new FormatException(string.Format("Unknown unit '{0}'.", unit));
                        double number = double.Parse(text.Substring(0, end), NumberStyles.Float, culture == null ? CultureInfo.InvariantCulture : culture);
                        PropertyDescriptor units = descriptor.UnitsProperty;
                        if (units != null && end < text.Length) units.SetValue(descriptor.Owner, unit);
                        return Convert.ChangeType(number * factor, descriptor.PropertyType, CultureInfo.InvariantCulture);
                    }
                }
                return inner.ConvertFrom(context, culture, value);
            }

            private object ValueOf(EnumValueAttribute standard)
            {
                object value = standard.Value;
                Type type = descriptor.PropertyType;
                if (value != null && type.IsEnum && !type.IsInstanceOfType(value)) return Enum.ToObject(type, value);
                if (value != null && !type.IsEnum && !type.IsInstanceOfType(value) && value is IConvertible)
                    return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                return value;
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                object[] args = new object[] { descriptor, context, null };
                if (Call(ConverterMember.GetPropertiesSupported, args)) return (bool)args[2];
                if (descriptor.Expandable) return true;
                return inner.GetPropertiesSupported(context);
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                PropertyDescriptorCollection group = descriptor.Owner.GetProperties(descriptor.Key, attributes);
                if (group.Count > 0 || descriptor.Expandable) return group;
                return inner.GetProperties(context, value, attributes);
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                object[] args = new object[] { descriptor, context, null };
                if (Call(ConverterMember.GetStandardValuesSupported, args)) return (bool)args[2];
                if (descriptor.Values.Length > 0) return true;
                return inner.GetStandardValuesSupported(context);
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                object[] args = new object[] { descriptor, context, null };
                if (Call(ConverterMember.GetStandardValuesExclusive, args)) return (bool)args[2];
                if (descriptor.Values.Length > 0)
                {
                    StandardValuesAttribute only = descriptor.Attributes[typeof(StandardValuesAttribute)] as StandardValuesAttribute;
                    return only == null || only.State || descriptor.Kind == PropertyKind.Enum;
                }
                return inner.GetStandardValuesExclusive(context);
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                object[] args = new object[] { descriptor, context, null };
                if (Call(ConverterMember.GetStandardValues, args)) return new StandardValuesCollection((ICollection)args[2]);
                EnumValueAttribute[] standard = descriptor.Values;
                if (standard.Length > 0)
                {
                    object[] values = new object[standard.Length];
                    for (int i = 0; i < standard.Length; i++) values[i] = ValueOf(standard[i]);
                    return new StandardValuesCollection(values);
                }
                return inner.GetStandardValues(context);
            }
        }

        #endregion

        #region ICustomTypeDescriptor

        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() { return GetProperties(null, null); }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) { return GetProperties(null, attributes); }
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        #endregion
    }
}

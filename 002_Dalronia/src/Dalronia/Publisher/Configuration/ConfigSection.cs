/*
 * Gives an abstract settings section whose values are stored per instance in a dictionary keyed by
 * each property descriptor's integer index. A value missing from a section is looked up in its
 * ancestor sections, and then in the descriptor's default. The nested descriptors plug the section
 * into the System.ComponentModel type-description machinery, so a property grid sees AllProperties
 * with their converters, standard values and child properties. Each typed descriptor has two text
 * forms: display text, used by its TypeConverter, and stored text, used by ReadXml and WriteXml.
 * Those two methods serialize a section as a section element holding property elements with name
 * and value attributes. Subclasses choose which descriptors are shown and which are serialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Xml.Attributes;
using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;

namespace Dalronia.Publisher.Configuration {
	using TextScanner = Dalronia.Xml.ParseContext;
	using NumberHelper = Dalronia.Utils;
	[TypeDescriptionProvider(typeof(ConfigSection.ConfigSectionProvider))]
	public abstract partial class ConfigSection {
		private class ConfigSectionProvider : TypeDescriptionProvider {
			/// <summary>
			/// The instance is cast without a check, so the returned descriptor always reports the
			/// properties of that specific section.
			/// </summary>
			public override ICustomTypeDescriptor GetTypeDescriptor( Type objectType, object instance )
			{
				return new ConfigSectionDescriptor( (ConfigSection) instance );
			}
		}
		private class ConfigSectionDescriptor : CustomTypeDescriptor {
			private readonly ConfigSection section;
			public ConfigSectionDescriptor( ConfigSection section ) {
				this.section = section;
			}

			/// <summary>
			/// The attribute filter is ignored. The cast from ConfigProperty[] to
			/// PropertyDescriptor[] works through array covariance, because ConfigProperty derives
			/// from PropertyDescriptor.
			/// </summary>
			public override PropertyDescriptorCollection GetProperties( Attribute[] attributes )
			{
				return new PropertyDescriptorCollection( (PropertyDescriptor[]) section.AllProperties );
			}
		}

		/// <summary>
		/// Untyped base for every setting descriptor. It holds no value itself: index is the key of
		/// the value in a section's values dictionary, and group points to the parent descriptor
		/// when this one is used as a child property.
		/// </summary>
		protected abstract class ConfigProperty : PropertyDescriptor {
			protected int index;
			protected string displayName;
			protected string category;
			protected string description;
			internal ConfigProperty group;
			public abstract object Get( ConfigSection section );
			public abstract void Set( ConfigSection section, object value );
			public abstract string FormatValue( ConfigSection section );
			public abstract void ParseValue( ConfigSection section, string value );
			
			private List<Attribute> attributes = new List<Attribute>();
			/// <summary>
			/// The base descriptor starts with no attributes. They are added later through
			/// ExtraAttributes, RefreshProperties or AttributeArray.
			/// </summary>
			protected ConfigProperty( string name, int index )
				: base( name, null )
			{
				this.index = index;
			}

			public sealed override Type ComponentType {
				get { return typeof( ConfigSection ); }
			}

			public override bool IsReadOnly {
				get { return false; }
			}

			/// <summary>
			/// Falls back to the base description, taken from the attributes, until a subclass
			/// stores its own text.
			/// </summary>
			public sealed override string Description {
				get { return description ?? base.Description; }
			}

			public sealed override string Category {
				get { return category ?? base.Category; }
			}

			public sealed override string DisplayName {
				get { return displayName ?? base.DisplayName; }
			}

			public virtual bool CanConvertFromString() {
				return true;
			}

			/// <summary>
			/// Write-only and additive: each assignment appends to the attributes already
			/// collected.
			/// </summary>
			public Attribute[] ExtraAttributes {
				set
				{
					attributes.AddRange( value );
				}
			}

			/// <summary>
			/// Each assignment appends one more RefreshPropertiesAttribute. Assigning twice leaves
			/// two of them.
			/// </summary>
			public RefreshProperties RefreshProperties {
				set
				{
					attributes.Add( new RefreshPropertiesAttribute( value ) );
				}
			}
			/// <summary>
			/// The getter returns a fresh array on each read. The setter replaces the whole list,
			/// dropping anything added earlier.
			/// </summary>
			protected override Attribute[] AttributeArray {
				get { return attributes.ToArray(); }
				set { attributes = new List<Attribute>( value ); }
			}
		}
		/// <summary>
		/// Pairs a value with the section that owns it. Descriptors that have child properties hand
		/// this wrapper to the grid, so a child can still find its section.
		/// </summary>
		private class InstanceValue {
			public ConfigSection Owner;
			public object value;
		}
		/// <summary>
		/// Typed descriptor. Subclasses supply only the display-text parse and format and, where
		/// needed, validation and stored-text overrides. Lookup, parent fallback, read-only checks
		/// and converter plumbing all live here.
		/// </summary>
		protected abstract class ConfigProperty<T> : ConfigurableProperty where T : IEquatable<T> {
			private PropertyDescriptorCollection properties;
			private TypeConverter.StandardValuesCollection standardValues;
			private bool exclusiveStandardValues;
			
			private readonly ConfigPropertyConverter conv;
			private readonly T defaultValue;
			protected ConfigProperty( string name, int index, T defaultValue )
				: base( name, index )
			{
				this.defaultValue = defaultValue;
				this.conv = new ConfigPropertyConverter( this );
			}

			/// <summary>
			/// Hides the sealed getter with a setter that fills the protected field, so an object
			/// initializer can set the text, as FontSettings does.
			/// </summary>
			public new string DisplayName {
				get { return base.DisplayName; }
				set { displayName = value; }
			}

			public new string Category {
				get { return base.Category; }
				set { category = value; }
			}

			public new string Description {
				get { return base.Description; }
				set { description = value; }
			}

			public T[] StandardValues {
				set {
					standardValues = new TypeConverter.StandardValuesCollection( value );
				}
			}
			public bool StandardValuesExclusive {
				set {
					exclusiveStandardValues = value;
				}
			}

			/// <summary>
			/// Each child gets this descriptor as its group and a Repaint refresh attribute.
			/// Assigning the children again appends that attribute a second time.
			/// </summary>
			public ConfigProperty[] ChildProperties {
				set {
					properties = new PropertyDescriptorCollection( (PropertyDescriptor[]) value );
					foreach( ConfigProperty m in value ) {
						m.group = this;
						m.RefreshProperties = RefreshProperties.Repaint;
					}
				}
			}
			/// <summary>
			/// Stored text defaults to display text. For example, BooleanProperty overrides both
			/// forms, so XML holds "true" while the grid shows "Yes".
			/// </summary>
			protected virtual Exception ParseStoredText( string s, out T value ) {
				return ParseDisplayText( s, out value );
			}
			protected virtual string FormatStoredText( T value ) {
				return FormatDisplayText( value );
			}

			/// <summary>
			/// The parser returns the exception instead of throwing it, so ParseValue and
			/// ConvertFrom throw it themselves, and the converter can test a parse without any
			/// exception handling.
			/// </summary>
			protected abstract Exception ParseDisplayText( string s, out T value );

			protected abstract string FormatDisplayText( T value );

			public sealed override object Get( ConfigSection section ) {
				return GetValue( section );
			}
			public override string FormatValue( ConfigSection section ) {
				return FormatStoredText( GetValue( section ) );
			}
			/// <summary>
			/// A parse failure throws before anything is stored. Success goes through SetValue, so
			/// the read-only check and validation still apply to values read from XML.
			/// </summary>
			public override void ParseValue( ConfigSection section, string s ) {
				T value;
				Exception e;
				if( ( e = ParseStoredText( s, out value ) ) != null )
					throw e;
				SetValue( section, value );
			}
			/// <summary>
			/// The index is hashed once and used for an explicit FindEntry. Example: if this
			/// section has no entry for index 1 but its parent stores 12, the result is 12. If no
			/// ancestor has an entry either, the constructor's default is returned.
			/// </summary>
			public virtual T GetValue( ConfigSection section ) {
				int hash = section.values.GetHashCode( index );
				int i = section.values.FindEntry( index, hash );
				if( i != -1 )
					return (T) section.values.Entries[i].value;

				return GetDefaultValue( section );
			}
			/// <summary>
			/// Accepts either a wrapped InstanceValue or a ConfigSection itself. Any other object
			/// yields null, which the callers turn into ArgumentException.
			/// </summary>
			private ConfigSection GetSection( object component ) {
				InstanceValue gv = component as InstanceValue;
				if( gv == null )
					return component as ConfigSection;
				return gv.Owner;
			}

			/// <summary>
			/// Wraps only when child properties exist, so a plain descriptor hands the grid the raw
			/// T.
			/// </summary>
			private object GetComponent( ConfigSection section, object value ) {
				if( properties == null )
					return value;
				return new InstanceValue { Owner = section, value = value };
			}
			private T UnwrapValue( object value ) {
				if( properties == null )
					return (T) value;
				InstanceValue gv = value as InstanceValue;
				if( gv != null )
					return (T) gv.value;
				return (T) value;
			}
			public sealed override object GetValue( object component )
			{
				ConfigSection section = GetSection( component );
				if( section != null )
					return GetComponent( section, GetValue( section ) );
				throw new ArgumentException( "Invalid component" );
			}
			/// <summary>
			/// Because value is typed object, this call binds to SetValue(object, object). That
			/// overload unwraps an InstanceValue and casts to T, so a value of another type throws
			/// InvalidCastException.
			/// </summary>
			public sealed override void Set( ConfigSection section, object value )
			{
				SetValue( section, value );
			}
			/// <summary>
			/// The steps run in order: the read-only check comes first, then validation, and only
			/// then the store. The value is written into this section alone and never into a
			/// parent.
			/// </summary>
			public virtual void SetValue( ConfigSection section, T value ) {
				if( section.isReadOnly )
					throw new InvalidOperationException( "Settings instance is read-only" );
				Exception e = ValidateValue( section, value );
				if( e != null )
					throw e;

                section.values[index] = value;
			}
			public sealed override void SetValue(object component, object value)
			{
				ConfigSection section = GetSection( component );
				if( section != null )
					SetValue( section, UnwrapValue( value ) );
				else
					throw new ArgumentException( "Invalid component" );
			}
			/// <summary>
			/// Base rule: every value is accepted. Range-checking subclasses override this.
			/// </summary>
			protected virtual Exception ValidateValue( ConfigSection section, T value ) {
				return null;
			}
			public sealed override Type PropertyType {
				get { return typeof( T ); }
			}
			/// <summary>
			/// The search starts at the parent, not at the section itself. For a child section, the
			/// "default" is therefore whatever the nearest ancestor stores, and it equals the
			/// constructor's default only when no ancestor has an entry.
			/// </summary>
			private T GetDefaultValue( ConfigSection section )
			{
				while( section.parent != null ) {
					section = section.parent;
					int hash = section.values.GetHashCode( index );
					int i = section.values.FindEntry( index, hash );
					if( i != -1 )
						return (T) section.values.Entries[i].value;
				}
				return defaultValue;
			}

			/// <summary>
			/// Returns true if any child property wants serializing for this section. Otherwise it
			/// returns true only when the section has its own entry that differs from the inherited
			/// default. Example: parent stores 12 and the child also stores 12, so this returns
			/// false and the child's copy is not written.
			/// </summary>
			public sealed override bool ShouldSerializeValue(object component)
			{
				ConfigSection section = GetSection( component );
				int hash, i;
				if( properties != null ) {
					foreach( ConfigProperty p in properties )
						if( p.ShouldSerializeValue( new InstanceValue { Owner = section } ) )
							return true;
				}
				if( section != null ) {
					hash = section.values.GetHashCode( index );
					i = section.values.FindEntry( index, hash );
					if( i == -1 )
						return false;
					return !NumberHelper.Equals<T>( GetDefaultValue( section ), (T) section.values.Entries[i].value );
				}
				throw new ArgumentException( "Invalid component" );
			}
			/// <summary>
			/// Reset stores the inherited default as an explicit entry in this section instead of
			/// removing the entry. ShouldSerializeValue then reports false, and a read-only section
			/// throws.
			/// </summary>
			public sealed override void ResetValue( object component )
			{
				ConfigSection m = GetSection( component );
				if( m != null )
					SetValue( m, GetComponent( m, GetDefaultValue( m ) ) );
				else
					throw new ArgumentException( "Invalid component" );
			}
			public sealed override bool CanResetValue( object component )
			{
				return true;
			}
			public sealed override TypeConverter Converter
			{
				get { return conv; }
			}
			/// <summary>
			/// Adapts the descriptor to TypeConverter. It converts only to and from strings in
			/// display form, and it exposes the child properties and standard values set on the
			/// descriptor.
			/// </summary>
			private class ConfigPropertyConverter : TypeConverter {
				private readonly ConfigProperty<T> prop;
				public ConfigPropertyConverter( ConfigProperty<T> prop ) {
					this.prop = prop;
				}
		  
				/// <summary>
				/// Retrieves the set of properties for this object.
				/// </summary>
				/// <returns>
				/// A collection that contains the properties for this object.
				/// </returns>
				public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
				{
					return prop.properties;
				}

				/// <summary>
				/// Returns whether this object supports properties.
				/// </summary>
				/// <returns>
				/// True if <see cref="M:System.ComponentModel.TypeConverter.GetProperties(System.Object)"></see> should be called to find the properties of this object; otherwise, false.
				/// </returns>
				public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
					return ( prop.properties != null );
				}
					
				public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
					return ( prop.standardValues != null );
				}

				/// <summary>
				/// Gets a collection of standard values for the data type this validator is designed for.
				/// </summary>
				/// <returns>
				/// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection"></see> containing a standard set of valid values, or null if the data type does not support a standard set of values.
				/// </returns>
				public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
					return prop.standardValues;
				}

				public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
					return prop.exclusiveStandardValues;
				}

				/// <summary>
				/// Only ValidateValue is checked here. A read-only section can still report a value
				/// as valid, and context.Instance must be the ConfigSection itself.
				/// </summary>
				public override bool IsValid(ITypeDescriptorContext context, object value) {
					ConfigSection s = (ConfigSection) context.Instance;
					return ( prop.ValidateValue( s, (T) value ) == null );
				}

				/// <summary>
				/// Converts given value object to the specified type, using the specified context and culture information.
				/// </summary>
				/// <param name="context">
				/// An <see cref="T:System.ComponentModel.ITypeDescriptorContext"></see> that provides a format context.
				/// </param>
				/// <param name="culture">
				/// A <see cref="T:System.Globalization.CultureInfo"></see>. If null is passed, the current culture is assumed.
				/// </param>
				/// <param name="value">
				/// The <see cref="T:System.Object"></see> to convert.
				/// </param>
				/// <param name="destinationType">
				/// The <see cref="T:System.Type"></see> to convert the <paramref name="value"></paramref> parameter to.
				/// </param>
				/// <returns>
				/// An <see cref="T:System.Object"></see> that represents the converted value.
				/// </returns>
				public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
				{
					if (destinationType == typeof(string))
						return prop.FormatDisplayText( value is InstanceValue ? (T) ((InstanceValue) value).value : (T) value );
					return base.ConvertTo(context, culture, value, destinationType);
				}

				/// <summary>
				/// The parsed T is returned unwrapped and has not been validated yet. Validation
				/// happens when the grid calls SetValue.
				/// </summary>
				public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
				{
					if (value is string) {
						T v;
						Exception x;
						if ( ( x = prop.ParseDisplayText( (string) value, out v ) ) != null )
							throw x;
						return v;
					}
					return base.ConvertFrom(context, culture, value);
				}

				// Overrides the CanConvertTo method of TypeConverter.
				// The ITypeDescriptorContext interface provides the context for the
				// conversion. Typically, this interface is used at design time to 
				// provide information about the design-time container.
				public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
				{
					if (destinationType == typeof(string)) 
						return true;
					return base.CanConvertTo(context, destinationType);
				}

				/// <summary>
				/// String input is refused when the descriptor says it cannot take strings.
				/// DelegateStringProperty says this when it has no Setter.
				/// </summary>
				public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
				{
					if ((sourceType == typeof(string)) && prop.CanConvertFromString() )
						return true;
					return base.CanConvertFrom(context, sourceType);
				}
			}
		}
		/// <summary>
		/// Display text is exactly "Yes" or "No", and stored text is exactly "true" or "false",
		/// both compared case-sensitively. The two exclusive standard values limit the grid to
		/// those choices.
		/// </summary>
		protected class BooleanProperty : ConfigProperty<bool> {
			public BooleanProperty( string name, int index, bool defaultValue )
				: base( name, index, defaultValue )
			{
                StandardValues = new[] { true, false };
				StandardValuesExclusive = true;
			}

			protected override Exception ParseDisplayText( string s, out bool value ) {
				switch( s ) {
				case "Yes": value = true; return null;
				case "No": value = false; return null;
				// Any other text, including a different casing such as "yes", returns
				// ArgumentException and sets value to false.
				default: value = false; return new ArgumentException();
				}
			}

			protected override string FormatDisplayText( bool value ) { return value ? "Yes" : "No"; }

			protected override Exception ParseStoredText( string s, out bool value ) {
				switch( s ) {
				case "true": value = true; return null;
				case "false": value = false; return null;
				default: value = false; return new ArgumentException();
				}
			}

			protected override string FormatStoredText( bool value ) { return value ? "true" : "false"; }
		}
		/// <summary>
		/// Stores a LengthValue. Minimum and Maximum are compared against value.Number alone,
		/// whatever unit that value carries.
		/// </summary>
		protected class MeasureProperty : ConfigProperty<LengthValue> {
			private double min = double.NegativeInfinity;
			private double max = double.PositiveInfinity;
			public MeasureProperty( string name, int index, LengthValue defaultValue )
				: base( name, index, defaultValue )
			{ }
			public double Minimum {
				get { return min; }
				set { min = value; }
			}
			public double Maximum {
				get { return max; }
				set { max = value; }
			}
			public double ReadNumber( ConfigSection section ) { return GetValue( section ).Number; }
			/// <summary>
			/// Writes the number with AttributeKind.Absolute2, the same kind ParseDisplayText gives
			/// a "pt" suffix. It passes through SetValue, so the bounds and the read-only check
			/// apply.
			/// </summary>
			public void WriteNumber( ConfigSection section, double value ) { SetValue( section, new LengthValue( value, AttributeKind.Absolute2 ) ); }
			/// <summary>
			/// Both bounds are inclusive: a value equal to Minimum or Maximum passes.
			/// </summary>
			protected override Exception ValidateValue(ConfigSection section, LengthValue value) {
				if( min > value.Number )
					return new ArgumentOutOfRangeException( "value", value, string.Format( "Value must be non less than {0}", new LengthValue( min, AttributeKind.Absolute2 ) ) );
				if( max < value.Number )
					return new ArgumentOutOfRangeException( "value", value, string.Format( "Value must be non greater than {0}", new LengthValue( max, AttributeKind.Absolute2 ) ) );
				return base.ValidateValue(section, value);
			}
			protected override string FormatDisplayText(LengthValue value) {
				return value.ToString();
			}
			/// <summary>
			/// The text is read through a TextScanner conversion of the string. The leading
			/// SkipWhitespace must return true and the number must read. The unit letters are then
			/// examined at the position where the number ended.
			/// </summary>
			protected override Exception ParseDisplayText(string s, out LengthValue value) {
				TextScanner b = (TextScanner) s;
				int i = 0;
				double d;
				if( b.SkipWhitespace( ref i ) && b.TryReadDouble( ref i, out d ) ) {
					AttributeKind u = AttributeKind.None;
					char ch;
					// '\0' stands in when the number ends the string. That leaves the unit as
					// None, so a bare number fails with FormatException.
					switch( ch = i < s.Length ? char.ToLower( s[i] ) : '\0' ) {
					// Example: for "10pt" or "10PX", after the number is read, the lowercased
					// second letter picks Absolute2 or Absolute3, and the position advances past
					// both letters.
					case 'p':
						switch( i + 1 < s.Length ? char.ToLower( s[i + 1] ) : '\0' ) {
						case 't':
							u = AttributeKind.Absolute2;
							i += 2;
							break;
						case 'x':
							u = AttributeKind.Absolute3;
							i += 2;
							break;
						}
						break;
					case 'm':
						if( i + 1 < s.Length && char.ToLower( s[i + 1] ) == 'm' ) {
							u = AttributeKind.Millimeter;
							i += 2;
						}
						break;
					case 'c':
						if( i + 1 < s.Length && char.ToLower( s[i + 1] ) == 'm' ) {
							u = AttributeKind.Centimeter;
							i += 2;
						}
						break;
					case 'i':
						if( i + 1 < s.Length && char.ToLower( s[i + 1] ) == 'n' ) {
							u = AttributeKind.Inch;
							i += 2;
						}
						break;
					}
					// Success needs a recognized unit and a trailing SkipWhitespace that returns
					// false. Any other pairing falls through to the failure below.
					if( !b.SkipWhitespace( ref i ) && u != AttributeKind.None ) {
						value = new LengthValue( d, u );
						return null;
					}
				}
				// On failure the out value is null and a FormatException is returned, not thrown.
				value = null;
				return new FormatException();
			}
		}
		/// <summary>
		/// Holds a double with inclusive Min and Max bounds. Stored text is not overridden, so XML
		/// values use the same Utils.FormatDouble with two digits as the grid.
		/// </summary>
		protected class DoubleProperty : ConfigProperty<double> {
			private double min = double.NegativeInfinity;
			private double max = double.PositiveInfinity;
			public DoubleProperty( string name, int index, double defaultValue )
				: base( name, index, defaultValue )
			{ }
			public double Min {
				get { return min; }
				set { min = value; }
			}
			public double Max {
				get { return max; }
				set { max = value; }
			}
			protected override Exception ValidateValue( ConfigSection section, double value ) {
				if( min > value )
					return new ArgumentOutOfRangeException( "value", value, string.Format( "Value must be non less than {0}", Utils.FormatDouble( min, 2 ) ) );
				if( max < value )
					return new ArgumentOutOfRangeException( "value", value, string.Format( "Value must be non greater than {0}", Utils.FormatDouble( max, 2 ) ) );

				return base.ValidateValue( section, value );
			}
			protected override string FormatDisplayText( double value ) {
				return Utils.FormatDouble( value, 2 );
			}
			protected override Exception ParseDisplayText( string s, out double value ) {
				TextScanner b = (TextScanner) s;
				int i = 0;
				// Succeeds only when the leading SkipWhitespace returns true, a double is read,
				// and the trailing SkipWhitespace returns false. Otherwise value becomes NaN and a
				// FormatException is returned.
				if( b.SkipWhitespace( ref i ) && b.TryReadDouble( ref i, out value ) && !b.SkipWhitespace( ref i ) )
					return null;
				value = double.NaN;
				return new FormatException( "data" );
			}
		}
		/// <summary>
		/// Display text and stored text both pass the string through unchanged. WriteXml skips null
		/// or empty text, so an empty value never appears in XML.
		/// </summary>
		protected class StringProperty : ConfigProperty<string> {
			public StringProperty( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{ }
			protected override Exception ParseDisplayText( string s, out string value ) {
				value = s;
				return null;
			}
			protected override string FormatDisplayText( string value ) { return value; }
		}
		/// <summary>
		/// Adds no members beyond those of StringProperty.
		/// </summary>
		protected class DerivedStringProperty : StringProperty {
			public DerivedStringProperty( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{
			}
		}
		/// <summary>
		/// Its value lives outside the section's dictionary: reads and writes go through the Getter
		/// and Setter delegates. Because SetValue is overridden, the read-only check and
		/// ValidateValue are bypassed.
		/// </summary>
		protected class DelegateStringProperty : ConfigProperty<string> {
			public GetterDelegate<string> Getter;
			public SetterDelegate<string> Setter;
			public DelegateStringProperty( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{
			}
			/// <summary>
			/// Throws InvalidOperationException when no Getter is assigned. That includes grid
			/// reads through GetValue(object).
			/// </summary>
			public override string GetValue( ConfigSection section ) {
				if( Getter != null )
					return Getter( section );
				throw new InvalidOperationException();
			}
		
			public override void SetValue( ConfigSection section, string value ) {
				if( Setter != null )
					Setter( section, value );
				else
					throw new InvalidOperationException();
			}
			protected override string FormatDisplayText( string value ) { return value; }
			protected override Exception ParseDisplayText( string s, out string value )
			{
				value = s;
				return null;
			}
			/// <summary>
			/// Throws when its own stored text is parsed, so ReadXml fails if such a property is
			/// serialized and appears in the input.
			/// </summary>
			protected override Exception ParseStoredText( string s, out string value )
			{
				throw new InvalidOperationException();
			}
			/// <summary>
			/// Null stored text makes WriteXml skip this property even when forced.
			/// </summary>
			protected override string FormatStoredText( string value ) { return null; }
		
			public override bool CanConvertFromString()
			{
				return Setter != null;
			}
		}
		protected delegate T GetterDelegate<T>( ConfigSection section );
		protected delegate void SetterDelegate<T>( ConfigSection section, T value );
				
		/// <summary>
		/// Fixed at construction. GetDefaultValue walks this chain to resolve values the section
		/// does not hold itself.
		/// </summary>
		private readonly ConfigSection parent;
		/// <summary>
		/// Checked only by ConfigProperty&lt;T&gt;.SetValue. Subclasses set it to freeze a section.
		/// </summary>
		protected bool isReadOnly;
		private readonly string sectionName;
		/// <summary>
		/// Used by the type descriptor and by Set. SerializedProperties decides which descriptors
		/// ReadXml recognizes and which ones WriteXml emits.
		/// </summary>
		protected abstract ConfigProperty[] AllProperties { get; }
		protected abstract ConfigProperty[] SerializedProperties { get; }
		/// <summary>
		/// Keys are descriptor indexes, so two descriptors that share an index share one value.
		/// </summary>
		private readonly ChainedDictionary<int, object> values = new ChainedDictionary<int, object>( 10 );
		/// <summary>
		/// Inits a new instance of <see cref="T:Dalronia.Publisher.Configuration.ConfigSection"></see>.
		/// </summary>
		/// <param name="name">
		/// Name of settings section.
		/// </param>
		protected ConfigSection( string name ) {
			sectionName = name;
		}
		/// <summary>
		/// Inits a new instance of <see cref="T:Dalronia.Publisher.Configuration.ConfigSection"></see>.
		/// </summary>
		/// <param name="name">
		/// Name of settings section.
		/// </param>
		/// <param name="parent">
		/// Parent settings section.
		/// </param>
		protected ConfigSection( string name, ConfigSection parent ) {
			this.parent = parent;
			sectionName = name;
		}

		/// <summary>
		/// Copies each property through Get, which resolves the source's inheritance. Inherited
		/// values become explicit entries here, and each copy is checked by the read-only check and
		/// validation.
		/// </summary>
		public void Set( ConfigSection source ) {
			foreach( ConfigProperty p in AllProperties )
				p.Set( this, p.Get( source ) );
		}

		public override string ToString()
		{
			return string.Empty;
		}
		/// <summary>
		/// Expects the reader on the section element. It applies each property child whose name is
		/// known and ignores unknown names, while parse and validation errors propagate. For a
		/// non-empty section it finishes just past the end element; an empty section leaves the
		/// reader where it was.
		/// </summary>
		public void ReadXml( XmlReader r )
		{
			ChainedDictionary<string,ConfigProperty> lookup = new ChainedDictionary<string,ConfigProperty>();
			foreach( ConfigProperty p in SerializedProperties )
				lookup.Add( p.Name, p );
			if( !r.IsEmptyElement ) {
				for( bool b = r.Read(); b; ) {
					switch( r.NodeType ) {
					case XmlNodeType.Element:
						if( r.LocalName == "property" ) {
							string name = r.GetAttribute( "name" );
							string value = r.GetAttribute( "value" );
							ConfigProperty p;
							if( lookup.TryGetValue( name, out p ) )
								p.ParseValue( this, value );
						}
						// Skip steps over an element's whole subtree, so nested content is
						// ignored. An empty element needs only a Read to move on.
						if( !r.IsEmptyElement ) {
							r.Skip();
							b = !r.EOF;
						} else
							b = r.Read();
						break;
				  	// The first end element reached belongs to the section itself. Reading past it
				  	// leaves the reader on the next node.
				  	case XmlNodeType.EndElement:
						b = false;
						r.Read();
						break;
					default:
						b = r.Read();
						break;
					}
				}
			}
		}

		public string SectionName { get { return sectionName; } }
		/// <summary>
		/// When forced is true, every serialized property is written. Otherwise only properties
		/// whose ShouldSerializeValue returns true are written, and the whole section element is
		/// omitted when none qualify. Values come from FormatValue, so inherited values are written
		/// too when forced.
		/// </summary>
		public void WriteXml( XmlWriter w, bool forced ) {
			IEnumerable<ConfigProperty> properties = this.SerializedProperties;
			bool serialize = true;
			if( !forced ) {
				serialize = false;
				properties = new List<ConfigProperty>();
				foreach( ConfigProperty p in this.SerializedProperties )
					if( p.ShouldSerializeValue( this ) ) {
						( (List<ConfigProperty>) properties ).Add( p );
						serialize = true;
					}
			}
			if( serialize ) {
				w.WriteStartElement( "section" );
				w.WriteAttributeString( "name", sectionName );
				foreach( ConfigProperty p in properties ) {
					string s = p.FormatValue( this );
					if( !string.IsNullOrEmpty( s ) ) {
						w.WriteStartElement( "property" );
						w.WriteAttributeString( "name", p.Name );
						w.WriteAttributeString( "value", s );
						w.WriteEndElement();
					}
				}
				w.WriteEndElement();
			}
		}
	}
}

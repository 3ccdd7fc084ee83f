using System;
using System.ComponentModel;
using LengthValue = Dalronia.Xml.Attributes.NumberAttribute;
using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;

namespace Dalronia.Publisher.Configuration {
	public abstract partial class ConfigSection {
		/// <summary>
		/// The common base of the typed properties, under the name the option-style sections
		/// (ConfigurableBase) list them by.
		/// </summary>
		protected abstract class ConfigurableProperty : ConfigProperty {
			protected ConfigurableProperty( string name, int index )
				: base( name, index )
			{ }

			public Attribute[] Attributes {
				set { ExtraAttributes = value; }
			}
		}
	}

	/// <summary>
	/// A settings section that declares its properties as options (BooleanOption, ChoiceOption,
	/// LengthProperty ...): Properties are the ones shown in the grid, PropertyList the ones
	/// written to and read from the configuration file.
	/// </summary>
	public abstract class ConfigurableBase : ConfigSection {
		public delegate T ValueFormatter<T>( ConfigurableBase owner );

		protected ConfigurableBase( string name )
			: base( name )
		{ }

		protected ConfigurableBase( string name, ConfigSection parent )
			: base( name, parent )
		{ }

		protected abstract ConfigurableProperty[] Properties { get; }
		protected abstract ConfigurableProperty[] PropertyList { get; }

		protected sealed override ConfigProperty[] AllProperties {
			get { return Properties; }
		}

		protected sealed override ConfigProperty[] SerializedProperties {
			get { return PropertyList; }
		}

		protected class BooleanOption : BooleanProperty {
			public BooleanOption( string name, int index, bool defaultValue )
				: base( name, index, defaultValue )
			{ }
		}

		protected class DoubleOption : DoubleProperty {
			public DoubleOption( string name, int index, double defaultValue )
				: base( name, index, defaultValue )
			{ }
		}

		protected class StringOption : StringProperty {
			public StringOption( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{ }
		}

		/// <summary>
		/// A text value offered with a list of choices; unless IsEditable is set, only the choices
		/// are accepted by the grid.
		/// </summary>
		protected class ChoiceOption : StringProperty {
			public ChoiceOption( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{ }

			public string[] Choices {
				set { StandardValues = value; }
			}

			public bool IsEditable {
				set { StandardValuesExclusive = !value; }
			}

			// The names other sections give the same two settings.
			public string[] PossibleValues {
				set { StandardValues = value; }
			}

			public string[] ValidValues {
				set { StandardValues = value; }
			}

			public bool ChoicesOnly {
				set { StandardValuesExclusive = value; }
			}

			public bool IsStrict {
				set { StandardValuesExclusive = value; }
			}

			public bool HasTypeConverter {
				set { StandardValuesExclusive = value; }
			}
		}

		/// <summary>
		/// A length with a unit; GetLength and SetLength work in points.
		/// </summary>
		protected class LengthProperty : MeasureProperty {
			public LengthProperty( string name, int index, LengthValue defaultValue )
				: base( name, index, defaultValue )
			{ }

			public double GetLength( ConfigSection section ) {
				return GetValue( section ).BaseValue;
			}

			public void SetLength( ConfigSection section, double value ) {
				SetValue( section, new LengthValue( value, AttributeKind.Scale ) );
			}

			// The bounds under the names the sections use.
			public double MinValue {
				set { Minimum = value; }
			}

			public double MaxValue {
				set { Maximum = value; }
			}
		}

		/// <summary>
		/// A grid entry that groups other options; its own text is what the renderer makes of the
		/// owner, and it is neither edited nor written to the file.
		/// </summary>
		protected class DefaultValueGridProperty : StringProperty {
			public ValueFormatter<string> DefaultValueRenderer;

			public DefaultValueGridProperty( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{ }

			public ConfigurableProperty[] GridProperties {
				set { ChildProperties = value; }
			}

			public override string GetValue( ConfigSection section ) {
				if( DefaultValueRenderer != null )
					return DefaultValueRenderer( (ConfigurableBase) section );
				return base.GetValue( section );
			}

			protected override string FormatStoredText( string value ) { return null; }

			public override bool CanConvertFromString() {
				return false;
			}
		}

		/// <summary>
		/// The bookmark entry: its text lists the enabled options (Formatter), which are shown
		/// under it.
		/// </summary>
		protected class BookmarkOption : StringProperty {
			public ValueFormatter<string> Formatter;

			public BookmarkOption( string name, int index, string defaultValue )
				: base( name, index, defaultValue )
			{ }

			public BooleanOption[] Options {
				set { ChildProperties = value; }
			}

			public override string GetValue( ConfigSection section ) {
				if( Formatter != null )
					return Formatter( (ConfigurableBase) section );
				return base.GetValue( section );
			}

			protected override string FormatStoredText( string value ) { return null; }

			public override bool CanConvertFromString() {
				return false;
			}
		}
	}
}

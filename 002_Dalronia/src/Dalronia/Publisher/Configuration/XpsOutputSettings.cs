namespace Dalronia.Publisher.Configuration
{
	using System.Xml.Serialization;

	/// <summary>
	/// Describes the XPS Output Options.
	/// </summary>
	internal class XpsOutputSettings : ConfigurableBase
	{
		/// <summary>
		/// Creates new instance.
		/// </summary>
		public XpsOutputSettings()
			: base("xps-output")
		{
		}

		/// <summary>
		/// Creates new instance.
		/// </summary>
		public XpsOutputSettings(ConfigurableBase parent)
			: base("xps-output", parent)
		{
		}
		
		/// <summary>
		/// Gets or sets the "subset fonts" property value.
		/// </summary>
		public bool SubsetFonts
		{
			get
			{
				// The descriptor is static and shared, so passing this is what ties the read to
				// this particular settings object; SetValue below works the same way.
				return subsetFontsOption.GetValue(this);
			}
			set
			{
				subsetFontsOption.SetValue(this, value);
			}
		}
        
		/// <summary>
        /// Gets or sets the "Obfuscate fonts" property value.
		/// </summary>
        public bool ObfuscateFonts
		{
			get
			{
                return obfuscateFontsOption.GetValue(this);
			}
			set
			{
                obfuscateFontsOption.SetValue(this, value);
			}
		}

		/// <summary>
		/// Gets the property descriptors.
		/// </summary>
		protected override ConfigurableBase.ConfigurableProperty[] Properties
		{
			get
			{
                // Properties and PropertyList return the same array instance, so an option added
                // to or removed from allProperties changes both views together.
                return allProperties;
			}
		}

		/// <summary>
		/// Gets the property descriptors.
		/// </summary>
		protected override ConfigurableBase.ConfigurableProperty[] PropertyList
		{
			get
			{
                return allProperties;
			}
		}

		/// <summary>
		/// Contains the metadata about 
		/// <see cref="SubsetFonts"/> property.
		/// </summary>
		private static readonly BooleanOption subsetFontsOption =
			new BooleanOption("subset-fonts", 0,
			                        true)
			{
				DisplayName = "Subset Fonts",
				Description = "Subset Fonts",
				Category	= "PS Output Options"
			};

		/// <summary>
		/// Contains the metadata about 
		/// <see cref="ObfuscateFonts"/> property.
		/// </summary>
		private static readonly BooleanOption obfuscateFontsOption =
			new BooleanOption("obfuscate-fonts", 1,
			                        true)
			{
				DisplayName = "Obfuscate fonts",
				Description = "Obfuscate font",
				Category	= "XPS Output Options"
			};

		/// <summary>
		/// Holds all properties.
		/// </summary>
        private static readonly ConfigurableProperty[] allProperties = new ConfigurableProperty[] { subsetFontsOption, obfuscateFontsOption };
	}
}

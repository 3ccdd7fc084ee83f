/*
 * Exposes three boolean settings under the "alt-output" name. Each is backed by a static
 * BooleanOption descriptor that reads and writes the value held by the instance passed to GetValue
 * or SetValue. Properties and PropertyList both return one shared static array.
 */
namespace Dalronia.Publisher.Configuration {
	internal class AltOutputSettings : ConfigurableBase {

		public AltOutputSettings()
			: base("alt-output") {
		}
		/// <summary>
		/// Uses the same "alt-output" name as the parameterless form, but also passes the parent to
		/// the base constructor.
		/// </summary>
		public AltOutputSettings(ConfigurableBase parent)
			: base("alt-output", parent) {
		}

		/// <summary>
		/// Static, so one descriptor serves every instance; the per-instance value is reached only
		/// through GetValue(this) and SetValue(this, value).
		/// </summary>
		private static readonly BooleanOption embedFontsOption = new BooleanOption("embed-fonts", 0, true)
			{ DisplayName = "Embed Fonts", Description = "Embed Fonts", Category = "Alt Output Options"};

		public bool EmbedFonts {
			get { return embedFontsOption.GetValue(this); }
			set { embedFontsOption.SetValue(this, value); }
		}

		private static readonly BooleanOption embedImagesOption = new BooleanOption("embed-images", 1, true)
			{ DisplayName = "Embed Images", Description = "Embed Images", Category = "Alt Output Options" };

		public bool EmbedImages {
			get { return embedImagesOption.GetValue(this); }
			set { embedImagesOption.SetValue(this, value); }
		}

		private static readonly BooleanOption writeGlyphsOption = new BooleanOption("write-glyphs", 2, false)
			{ DisplayName = "Write Glyphs", Description = "Allows to save glyph codes.", Category = "Alt Output Options" };
		/// <summary>
		/// Gets or sets write-glyphs parameter, default value is false.
		/// </summary>
		public bool WriteGlyphs {
			get { return writeGlyphsOption.GetValue(this); }
			set { writeGlyphsOption.SetValue(this, value); }
		}

		private static readonly ConfigurableBase.ConfigurableProperty[] propertyList = new ConfigurableBase.ConfigurableProperty[]
		{ embedFontsOption, embedImagesOption };

		protected override ConfigurableBase.ConfigurableProperty[] Properties
		{
			get { return propertyList; }
		}

		protected override ConfigurableBase.ConfigurableProperty[] PropertyList
		{
			get { return propertyList; }
		}
	}
}

/*
 * Describes the "alt-output" configuration section as a ConfigSection holding three boolean
 * settings in static property descriptors. Each public property forwards to its descriptor and
 * passes the section instance, so one descriptor serves every AltOutput object. The base class
 * reaches the settings through the property arrays returned by the two overrides.
 */
namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    ///     Provides configuration of the alt output options.
    /// </summary>
    public class AltOutput
        : ConfigSection
    {
        /// <summary>
        /// Shared by all instances. The section object is supplied on each GetValue or SetValue
        /// call rather than stored here.
        /// </summary>
        private static readonly BooleanProperty _embeddedFonts
            = new BooleanProperty("embed-fonts", 0, true)
            {
                DisplayName = "Embed Fonts",
                Description = "Embed Fonts",
                Category = "Alt Output Options"
            };

        private static readonly BooleanProperty _embeddedImages =
            new BooleanProperty("embed-images", 1, true)
            {
                DisplayName = "Embed Images",
                Description = "Embed Images",
                Category = "Alt Output Options"
            };

        private static readonly BooleanProperty _embeddedGlyphs =
            new BooleanProperty("write-glyphs", 2, false)
            {
                DisplayName = "Write Glyphs",
                Description = "Allows to save glyph codes.",
                Category = "Alt Output Options"
            };

        /// <summary>
        /// One static array backs both AllProperties and SerializedProperties, so any change to its
        /// contents would show up in both and in every instance.
        /// </summary>
        private static readonly ConfigProperty[] _properties = new ConfigProperty[]
                                                                   {
                                                                       _embeddedFonts,
                                                                       _embeddedImages
                                                                   };

        /// <summary>
        ///     Whether fonts are embedded.
        /// </summary>
        public bool EmbedFonts
        {
            // Reads through the shared descriptor for this particular section, so two AltOutput
            // objects can hold different values.
            get { return _embeddedFonts.GetValue(this); }
            set { _embeddedFonts.SetValue(this, value); }
        }

        /// <summary>
        ///     Whether images are embedded.
        /// </summary>
        public bool EmbedImages
        {
            get { return _embeddedImages.GetValue(this); }
            set { _embeddedImages.SetValue(this, value); }
        }

        /// <summary>
        ///     Whether glyph codes are written.
        /// </summary>
        public bool WriteGlyphs
        {
            get { return _embeddedGlyphs.GetValue(this); }
            set { _embeddedGlyphs.SetValue(this, value); }
        }

        /// <summary>
        /// Both constructors give the base class the same section name, "alt-output". This one
        /// takes no input section.
        /// </summary>
        public AltOutput()
            : base("alt-output")
        {
        }

        /// <summary>
        /// Hands the given section to the base class together with the section name.
        /// </summary>
        public AltOutput(ConfigSection input)
            : base("alt-output", input)
        {
        }

        /// <summary>
        ///     Gets object that are contained within element.
        /// </summary>
        protected override ConfigProperty[] AllProperties
        {
            get { return _properties; }
        }

        /// <summary>
        ///     Gets object that are contained within element.
        /// </summary>
        protected override ConfigProperty[] SerializedProperties
        {
            // Returns the same array instance as AllProperties.
            get { return _properties; }
        }
    }
}

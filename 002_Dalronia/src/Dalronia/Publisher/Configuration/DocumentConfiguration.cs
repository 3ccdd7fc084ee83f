/*
 * Defines the "general-input" configuration section with two settings: input pixels per inch and
 * WMF rasterization. The property definitions are static and shared, and the wrappers read and
 * store each section instance's values through them. The same array serves as both the serialized
 * and the full property list.
 */
namespace Dalronia.Publisher.Configuration {
    public class DocumentConfiguration : ConfigSection {
        public DocumentConfiguration()
            : base("general-input") {
        }
        /// <summary>
        /// Passes parent to the base section along with the same section name.
        /// </summary>
        public DocumentConfiguration(ConfigSection parent)
            : base("general-input", parent) {
        }
        public double PixelsPerInch {
            get { return pixelsPerInchProperty.GetValue(this); }
            set { pixelsPerInchProperty.SetValue(this, value); }
        }

        public bool RasterizeWmf {
            get { return rasterizeWmfProperty.GetValue(this); }
            set { rasterizeWmfProperty.SetValue(this, value); }
        }

        protected override ConfigSection.ConfigProperty[] SerializedProperties { get { return properties; } }
        protected override ConfigSection.ConfigProperty[] AllProperties { get { return properties; } }

        /// <summary>
        /// Defaults to 96, with allowed values from 36 to 600.
        /// </summary>
        private static readonly DoubleProperty pixelsPerInchProperty = new DoubleProperty("px-per-inch", 0, 96.0) {
            DisplayName = "Pixels Per Inch",
            Description = "Input resolution. Defines physical length of 1px.",
            Category = "General Options",
            Min = 36,
            Max = 600,
        };

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private static readonly BooleanProperty rasterizeWmfProperty = new BooleanProperty("raster-wmf", 1, true) {
            DisplayName = "Raster WMF",
            Description = "Supports WMF image format through rasterization.",
            Category = "General Options",
        };

        private static readonly ConfigSection.ConfigProperty[] properties = new ConfigSection.ConfigProperty[] { pixelsPerInchProperty, rasterizeWmfProperty };
    }
}

/*
 * Configuration section named "svg-input" with one boolean setting, print-not-found, read and
 * written on each instance through a shared static BooleanProperty descriptor.
 */
using System.ComponentModel;

namespace Dalronia.Publisher.Configuration {
	public class SvgInputOptions : ConfigSection {
       public bool PrintNotFound {
            get { return (bool) printNotFoundProperty.GetValue(this); }
            set { printNotFoundProperty.SetValue(this, value); }
        }

        static readonly BooleanProperty printNotFoundProperty = new BooleanProperty("print-not-found", 0, true) {
            DisplayName = "Print Not Found Images",
            Description = "Indicates wether not-found images are printed or not.",
            Category = "General"
        };

		/// <summary>
		/// The same array backs AllProperties and SerializedProperties, so each listed property is
		/// both exposed and saved.
		/// </summary>
		static readonly ConfigProperty[] properties = new ConfigProperty[] { printNotFoundProperty };

        protected override ConfigProperty[] AllProperties {
            get { return properties; }
        }

        protected override ConfigProperty[] SerializedProperties {
			get { return properties; }
		}

		public SvgInputOptions()
			: base("svg-input") {
		}

		/// <summary>
		/// Copies settings from source under the same section name.
		/// </summary>
		public SvgInputOptions(SvgInputOptions source)
			: base("svg-input", source) {
		}
	}
}

/*
 * Declares the options group registered under "svg-input" with a single boolean setting, exposed
 * as PrintNotFoundImages and stored through OptionsBase.
 */
namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    /// Options of the SVG input.
    /// </summary>
    internal class SvgInputOptions : OptionsBase
    {
        /// <summary>
        /// Shared static descriptor; reads and writes go through it with the owning instance passed
        /// in.
        /// </summary>
        private static readonly OptionsBase.BooleanOptionProperty printNotFoundProp = new OptionsBase.BooleanOptionProperty( "print-not-found", 0, true )
        {
            DisplayName = "Print Not Found Images",
            Description = "Indicates wether not-found images are printed or not.",
            Category = "General"
        };

        /// <summary>
        /// Indicates whether not-found images are printed or not.
        /// </summary>
        public bool PrintNotFoundImages
        {
            get
            {
                return printNotFoundProp.GetValue( this );
            }
            set
            {
                printNotFoundProp.SetValue( this, value );
            }
        }

        /// <summary>
        /// Both Properties and PropertyDescriptors return this one array, so a new option must be
        /// added here to appear in either.
        /// </summary>
        private static readonly OptionsBase.OptionProperty[] props = new OptionsBase.OptionProperty[]
		                                                     	{
                                                                       printNotFoundProp,
		                                                     	};
        protected override OptionsBase.OptionProperty[] Properties
        {
            get
            {
                return props;
            }
        }

        protected override OptionsBase.OptionProperty[] PropertyDescriptors
        {
            get
            {
                return props;
            }
        }

        public SvgInputOptions()
            : base( "svg-input" )
        {
        }

        /// <summary>
        /// Passes other to the base under the same group name, leaving the copying to OptionsBase.
        /// </summary>
        public SvgInputOptions( SvgInputOptions other )
            : base( "svg-input", other )
        {
        }
    }
}

using FontSource = Dalronia.ContentFile;
namespace Dalronia.Fonts
{
    /// <summary>
    /// Represents font family whose font data is provided by the application.
    /// </summary>
    public abstract class ProvidedFontFamily : FontFamily
    {
        /// <summary>
        /// Cached Font built from CreateFontData.
        /// </summary>
        private Font privateFont;

        /// <summary>
        /// Retrieves the font data.
        /// </summary>
        public abstract FontSource CreateFontData();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProvidedFontFamily(string familyName)
            : base(familyName)
        {
        }

        /// <summary>
        /// Retrieves Font object for the provided font family.
        /// </summary>
        public Font Font
        {
            get
            {
                // Built on first access and reused after that. CreateFontData runs once per
                // instance as long as Font.Create returns non-null.
                if (privateFont == null)
                    privateFont = Dalronia.Fonts.Font.Create(CreateFontData());
                return privateFont;
            }
        }

        /// <summary>
        /// Detects if the font data of the family is provided by the application rather than by the system.
        /// </summary>
        public override bool IsProvided
        {
            get
            {
                return true;
            }
        }
    }
}

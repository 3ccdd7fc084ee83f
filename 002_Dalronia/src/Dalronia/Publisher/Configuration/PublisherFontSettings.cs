/*
 * Exposes the publisher's font settings as typed properties over shared option descriptors. Each
 * property passes this instance to its static option's GetValue or SetValue. allOptions lists
 * every option for the base class through both Properties and PropertyList. The class also
 * supplies an ItalicInfo through MatchWeights and the scoring weights that FontResolver reads once
 * in its constructor.
 */
using Dalronia.Fonts;
using Dalronia.Fonts.Cache;
using Dalronia.IO;

namespace Dalronia.Publisher.Configuration
{
    /// <summary>
    /// Defines fonts settings for Publisher
    /// </summary>
    internal class PublisherFontSettings : ConfigurableBase
    {
        #region Properties

        #region DefaultFont

        /// <summary>
        /// Option descriptors are static and shared by all instances. Values for a particular
        /// settings object are read and written through GetValue(this) and SetValue(this, value).
        /// </summary>
        private static readonly ChoiceOption defaultFontOption =
            new ChoiceOption("font-family", 0, "Arial")
                          {
                              DisplayName = "Default Font",
                              Description = "Default Font Family",
                              Category = "Default Font"
                          };

        /// <summary>
        /// Returns or sets default Font Family Name such Arial, Times New Roman and etc.
        /// </summary>
        public string DefaultFont
        {
            get { return defaultFontOption.GetValue(this); }
            set { defaultFontOption.SetValue(this, value); }
        }

        #endregion

        #region DefaultFontSize

        /// <summary>
        /// A size option with a default of 10, Min 8 and Max 40.
        /// </summary>
        private static readonly DoubleOption defaultFontSizeOption =
            new DoubleOption("font-size", 1, 10.0)
                          {
                              DisplayName = "Default Font Size",
                              Description = "Default Font Size",
                              Category = "Default Font",
                              Min = 8,
                              Max = 40
                          };

        /// <summary>
        /// Returns or sets default font size (size of default glyph, in another words
        /// size of point "."
        /// </summary>
        public double DefaultFontSize
        {
            get { return defaultFontSizeOption.GetValue(this); }
            set { defaultFontSizeOption.SetValue(this, value); }
        }
        #endregion

        #region DefaultFontSizeScale

        /// <summary>
        /// A scaling option with a default of 1.2, Min 1 and Max 2.
        /// </summary>
        private static readonly DoubleOption fontSizeScaleOption =
            new DoubleOption("font-size-scale", 2, 1.2)
            {
                DisplayName = "Default Font Size Scaling",
                Description = "Default Font Size Scaling",
                Category = "Default Font",
                Min = 1,
                Max = 2
            };

        /// <summary>
        /// Returns or sets default font size scaling coefficient.
        /// </summary>
        public double FontSizeScale
        {
            get { return fontSizeScaleOption.GetValue(this); }
            set { fontSizeScaleOption.SetValue(this, value); }
        }
        #endregion

        #region UsePseudoFonts

        private static readonly BooleanOption usePseudoFontsOption =
            new BooleanOption("use-pseudo-fonts", 4, true)
                          {
                              DisplayName = "Use Pseudo Fonts",
                              Description = "Allows to use Pseudo fonts",
                              Category = "Default Font"
                          };

        /// <summary>
        /// Returns or sets whether to use the pseudo fonts for generic fonts
        /// </summary>
        public bool UsePseudoFonts
        {
            get { return usePseudoFontsOption.GetValue(this); }
            set { usePseudoFontsOption.SetValue(this, value); }
        }
        #endregion

        #region UsePostScriptFonts

        /// <summary>
        /// Defaults to true. When it is false, FontResolver skips faces of the kinds it tests in
        /// each pass: Type1, Type3 and OpenType in the first passes, and Type1, Cff and OpenType in
        /// the pass over all faces.
        /// </summary>
        private static readonly BooleanOption usePostScriptFontsOption =
            new BooleanOption("use-post-script-fonts", 5, true)
                          {
                              DisplayName = "Use PostScript Fonts",
                              Description = "Allows to use PostScript fonts",
                              Category = "Default Font"
                          };

        /// <summary>
        /// Returns and sets whether to use the PostScript fonts
        /// </summary>
        public bool UsePostScriptFonts
        {
            get { return usePostScriptFontsOption.GetValue(this); }
            set { usePostScriptFontsOption.SetValue(this, value); }
        }
        #endregion

        #region UserFontsPath

        /// <summary>
        /// Defaults to an empty string.
        /// </summary>
        private static readonly ChoiceOption userFontsPathOption =
            new ChoiceOption("user-fonts-path", 6, string.Empty)
                {
                    DisplayName = "User Fonts Path",
                    Description = "Path to folder containing user fonts",
                    Category = "Default Font"
                };

        /// <summary>
        /// Returns or sets path to folder containing additional user fonts
        /// </summary>
        public string UserFontsPath
        {
            get { return userFontsPathOption.GetValue(this); }
            set { userFontsPathOption.SetValue(this, value); }
        }
        #endregion

        #region Ideograph configure file path

        private static readonly ChoiceOption ideographConfigPathOption =
            new ChoiceOption("ideograph-config-path", 7, string.Empty)
                {
                    DisplayName = "Ideograph Config Path",
                    Description = "Path to ideograph config path",
                    Category = "Default Font"
                };

        /// <summary>
        /// Path to ideograph config path
        /// </summary>
        public string IdeographConfigPath
        {
            get { return ideographConfigPathOption.GetValue(this); }
            set { ideographConfigPathOption.SetValue(this, value); }
        }
        #endregion

        /// <summary>
        /// Both overrides return the same array, so the base class sees an identical list through
        /// either one.
        /// </summary>
        protected override ConfigurableProperty[] Properties
        {
            get { return allOptions; }
        }

        protected override ConfigurableProperty[] PropertyList
        {
            get { return allOptions; }
        }
        #endregion

        #region Methods

        public PublisherFontSettings() : base("fonts")
        {
            matchWeights = new ItalicInfo(false, 0.20943951023931953, 0.20943951023931953);
        }

        /// <summary>
        /// Passes source to the base constructor. matchWeights is built again from the same
        /// constants rather than read from source.
        /// </summary>
        public PublisherFontSettings(PublisherFontSettings source)
            : base("fonts", source)
        {
            matchWeights = new ItalicInfo(false, 0.20943951023931953, 0.20943951023931953);
        }

        private ItalicInfo matchWeights;
        public ItalicInfo MatchWeights
        {
            get { return matchWeights; }
        }

        /// <summary>
        /// Returns a fresh struct for FontProfile.Default on every call. Changes made to a returned
        /// value are not seen by the next caller.
        /// </summary>
        public FontScoreWeights ScoringWeights
        {
            get { return new FontScoreWeights(FontProfile.Default); }
        }

        #endregion

        /// <summary>
        /// Static fields are initialized in textual order, so this array must stay below the option
        /// fields it lists. Moved above them, it would capture null entries.
        /// </summary>
        private static readonly ConfigurableProperty[] allOptions = new ConfigurableProperty[]
                                                {
                                                    defaultFontOption,
                                                    defaultFontSizeOption,
                                                    fontSizeScaleOption,
                                                    usePseudoFontsOption,
                                                    usePostScriptFontsOption,
                                                    userFontsPathOption,
                                                    ideographConfigPathOption,
                                                };
    }
}

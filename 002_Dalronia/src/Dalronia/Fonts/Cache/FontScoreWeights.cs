/*
 * Holds the six penalty weights FontCandidate uses to score a face against a requested weight,
 * style and stretch. The values are chosen by a FontProfile.
 */
namespace Dalronia.Fonts.Cache
{
    /// <summary>
    /// This is a value type, so each copy carries its own weights, and changing a copy leaves the
    /// original as it was.
    /// </summary>
    internal struct FontScoreWeights
    {
        private int normalStretchPenalty;
        private int nonNormalStretchPenalty;
        private int italicStylePenalty;
        private int boldStylePenalty;
        private int weightUpPenalty;
        private int weightDownPenalty;

        /// <summary>
        /// The defaults are assigned first, so every field is set on every path. Default keeps
        /// them. Alternative raises NonNormalStretchPenalty to 1400 and lowers BoldStylePenalty to
        /// 160, leaving the other four unchanged. Any other profile returns with the defaults.
        /// </summary>
        public FontScoreWeights(FontProfile profile)
        {
            normalStretchPenalty = 40;
            nonNormalStretchPenalty = 80;
            italicStylePenalty = 80;
            // Going heavier costs far more than going lighter: with these values, a face 100 units
            // heavier than requested costs 100 * 1400 / 800 = 175, and one 100 units lighter costs
            // only 15.
            boldStylePenalty = 1400;
            weightUpPenalty = 1400;
            weightDownPenalty = 120;
            switch (profile)
            {
                case FontProfile.Default:
                    break;
                case FontProfile.Alternative:
                    normalStretchPenalty = 40;
                    nonNormalStretchPenalty = 1400;
                    italicStylePenalty = 80;
                    boldStylePenalty = 160;
                    weightUpPenalty = 1400;
                    weightDownPenalty = 120;
                    break;
                default:
                    return;
            }
        }
        public int NormalStretchPenalty
        {
            get
            {
                return normalStretchPenalty;
            }
            set
            {
                normalStretchPenalty = value;
            }
        }
        public int NonNormalStretchPenalty
        {
            get
            {
                return nonNormalStretchPenalty;
            }
            set
            {
                nonNormalStretchPenalty = value;
            }
        }
        public int ItalicStylePenalty
        {
            get
            {
                return italicStylePenalty;
            }
            set
            {
                italicStylePenalty = value;
            }
        }
        public int BoldStylePenalty
        {
            get
            {
                return boldStylePenalty;
            }
            set
            {
                boldStylePenalty = value;
            }
        }
        public int WeightUpPenalty
        {
            get
            {
                return weightUpPenalty;
            }
            set
            {
                weightUpPenalty = value;
            }
        }
        public int WeightDownPenalty
        {
            get
            {
                return weightDownPenalty;
            }
            set
            {
                weightDownPenalty = value;
            }
        }
    }
}

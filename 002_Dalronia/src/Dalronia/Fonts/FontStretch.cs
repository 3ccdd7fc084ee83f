namespace Dalronia.Fonts {

    /// <summary>
    /// Represents the stretch value of a font.
    /// </summary>
    public sealed class FontStretch {

        /// <summary>
        /// Specifies a ultra-condensed face in a font system.
        /// </summary>
        public const float UltraCondensed = 50f;
        /// <summary>
        /// Specifies an extra-condensed face in a font system.
        /// </summary>
        public const float ExtraCondensed = 62.5f;
        /// <summary>
        /// Specifies a condensed face in a font system.
        /// </summary>
        public const float Condensed = 75f;
        /// <summary>
        /// Specifies a semi-condensed face in a font system.
        /// </summary>
        public const float SemiCondensed = 87.5f;
        /// <summary>
        /// Specifies a normal face in a font system.
        /// </summary>
        public const float Normal = 100f;
        /// <summary>
        /// Specifies a semi-expanded face in a font system.
        /// </summary>
        public const float SemiExpanded = 112.5f;
        /// <summary>
        /// Specifies an expanded face in a font system.
        /// </summary>
        public const float Expanded = 125f;
        /// <summary>
        /// Specifies an extra-expanded face in a font system.
        /// </summary>
        public const float ExtraExpanded = 150f;
        /// <summary>
        /// Specifies a ultra-expanded face in a font system.
        /// </summary>
        public const float UltraExpanded = 200f;


        /// <summary>
        /// Gets the <see cref="FontStretch"/> percentage from CSS/CLDR font-stretch value.
        /// </summary>
        /// <param name="value">The CSS/CLDR font-stretch value.</param>
        /// <returns>The <see cref="FontStretch"/> percentage.</returns>
        public static double ToPercentage(int value) {
            // Maps indexes 1 to 9 to percentages, for example 3 gives 75 and 8 gives 150. Any
            // index outside 1..9 falls back to 100 (normal).
            switch (value) {
                case 1:
                    return UltraCondensed; // ultra-condensed
                case 2:
                    return ExtraCondensed; // extra-condensed
                case 3:
                    return Condensed; // condensed
                case 4:
                    return SemiCondensed; // semi-condensed
                default:
                case 5:
                    return Normal; // normal
                case 6:
                    return SemiExpanded; // semi-expanded
                case 7:
                    return Expanded; // expanded
                case 8:
                    return ExtraExpanded; // extra-expanded
                case 9:
                    return UltraExpanded; // ultra-expanded
            }
        }

        /// <summary>
        /// Gets the CSS/CLDR font-stretch value from <see cref="FontStretch"/>.
        /// </summary>
        /// <param name="value">The <see cref="FontStretch"/></param>
        /// <returns>The CSS/CLDR font-stretch value.</returns>
        public static int ToStretchIndex(double value) {
            // Exact float comparison, so only the nine named percentages map to an index. A value
            // like 80 is not rounded to the nearest step and returns 5.
            if (value == UltraCondensed)
                return 1; // ultra-condensed
            else if (value == ExtraCondensed)
                return 2; // extra-condensed
            else if (value == Condensed)
                return 3; // condensed
            else if (value == SemiCondensed)
                return 4; // semi-condensed
            else if (value == Normal)
                return 5; // normal
            else if (value == SemiExpanded)
                return 6; // semi-expanded
            else if (value == Expanded)
                return 7; // expanded
            else if (value == ExtraExpanded)
                return 8; // extra-expanded
            else if (value == UltraExpanded)
                return 9; // ultra-expanded

            return 5; // normal
        }



        /// <summary>
        /// Returns a <see cref="String"/> following 
        /// <see href="http://www.w3.org/TR/css3-fonts/#font-stretch-prop">CSS Fonts Module Level 3</see>
        /// specification that represents given <see cref="FontStretch"/>.
        /// </summary>
        /// <param name="value">The <see cref="FontStretch"/>.</param>
        /// <returns>A <see cref="String"/> that represents given <see cref="FontStretch"/>.</returns>
        public static string ToString(double value) {
            // Each threshold is the midpoint between two neighbouring constants, so a value goes
            // to the nearest named stretch. For example, 120 lies past 118.75 (between 112.5 and
            // 125) and gives "Expanded". A value exactly on a midpoint goes to the narrower name.
            if (value <= 56.25)
                return "UltraCondensed";
            else if (value <= 68.75)
                return "ExtraCondensed";
            else if (value <= 81.25)
                return "Condensed";
            else if (value <= 93.75)
                return "SemiCondensed";
            else if (value <= 106.25)
                return "Normal";
            else if (value <= 118.75)
                return "SemiExpanded";
            else if (value <= 137.5)
                return "Expanded";
            else if (value <= 175)
                return "ExtraExpanded";
            else
                return "UltraExpanded";
        }


        /// <summary>
        /// Calculates the next wider font-stretch percentage.
        /// </summary>
        /// <param name="value">The font-stretch percentage.</param>
        /// <returns>The next wider font-stretch percentage.</returns>
        public static float NextStretch(float value) {
            // Steps are 12.5 up to SemiExpanded and widen above that, so each named value moves to
            // the next one. For example, 100 gives 112.5, 112.5 gives 125, and 125 gives 150.
            // Values between two steps are scaled proportionally.
            if (value < 0)
                return ExtraCondensed;
            else if (value <= SemiExpanded)
                return value + 12.5f;
            else if (value <= Expanded)
                return Expanded + 2 * (value - SemiExpanded);
            else if (value <= ExtraExpanded)
                return ExtraExpanded + 2 * (value - Expanded);
            else
                return UltraExpanded;
        }

        /// <summary>
        /// Calculates the next narrower font-stretch percentage.
        /// </summary>
        /// <param name="value">The font-stretch percentage.</param>
        /// <returns>The next narrower font-stretch percentage.</returns>
        public static float PreviousStretch(float value) {
            // Inverse of NextStretch for the named values: 150 gives 125, 200 gives 150, and 75
            // gives 62.5. Anything at or below 62.5 gives 50, including zero and negative input.
            if (value <= ExtraCondensed)
                return UltraCondensed; // ultra-condensed
            else if (value <= Expanded)
                return value - 12.5f;
            else if (value <= ExtraExpanded)
                return SemiExpanded + (value - Expanded) / 2;
            else if (value <= UltraExpanded)
                return Expanded + (value - ExtraExpanded) / 2;
            else
                return ExtraExpanded; // extra-expanded
        }
    }
}

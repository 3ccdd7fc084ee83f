/*
 * Derives shaded colours from the system colours by mixing two of them with a fixed weight, one
 * slot per public method, and stores each result per slot and visual style in one dictionary.
 * Every public accessor goes through Get, which computes a colour only on the first request after
 * construction or after Reset. From construction the instance listens to Bootstrap.ColorsChanged
 * and clears its store on each raise, so the next request mixes the system colours current at that
 * time. Dispose detaches the handler and empties the store.
 */
namespace Ui.Rendering
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Styled colours of the MenuItem and IDE2005 styles, derived from the current system colours
    /// and kept per style until Reset (e.g. after the user changes the system colours). IDE2005
    /// mixes its shades lighter than MenuItem.
    /// </summary>
    public class ColorSchemeCache : IDisposable
    {
        /// <summary>
        /// Keyed by slot * 16 plus the style's numeric value. Get fills it on demand, and Reset and
        /// Dispose empty it.
        /// </summary>
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        /// <summary>
        /// The static event holds a reference to this instance until Dispose removes the handler,
        /// so a cache that is never disposed stays reachable and keeps being reset.
        /// </summary>
        public ColorSchemeCache()
        {
            // A change of the system colours makes every derived colour stale.
            Bootstrap.ColorsChanged += OnColorsChanged;
        }

        private void OnColorsChanged(object sender, EventArgs e)
        {
            Reset();
        }

        public void Reset()
        {
            colors.Clear();
        }

        public void Dispose()
        {
            // Only Dispose detaches the handler. A cache used after Dispose still mixes and stores
            // colours, but no longer clears them when the system colours change.
            Bootstrap.ColorsChanged -= OnColorsChanged;
            colors.Clear();
        }

        // Each colour is kept under its slot and style, so the two styles never share an entry.
        private Color Get(int slot, VisualStyle style, Color from, Color to, float weight)
        {
            // Worked example: slot 3 with a style whose value is 1 gives key 49.
            int key = slot * 16 + (int)style;
            Color color;
            if (!colors.TryGetValue(key, out color))
            {
                // The scaled weight is used only on a miss, and its result is what gets stored.
                // For example, StyledLightColor's 0.6 becomes 0.48 for IDE2005, which gives 0.52
                // of Base and 0.48 of Window.
                if (style == VisualStyle.IDE2005)
                    weight = weight * 0.8f;
                // The from colour gets 1 - weight and the to colour gets weight, so the two shares
                // always add up to 1.
                color = ColorHelper.MixColors(from, 1f - weight, to, weight);
                colors[key] = color;
            }
            return color;
        }

        /// <summary>
        /// These read SystemColors on every call, so a mix made after Reset uses the current system
        /// palette.
        /// </summary>
        private static Color Base { get { return SystemColors.Control; } }
        private static Color Window { get { return SystemColors.Window; } }
        private static Color Dark { get { return SystemColors.ControlDark; } }
        private static Color Accent { get { return SystemColors.Highlight; } }

        public Color StyledBaseColor(VisualStyle style) { return Get(0, style, Base, Window, 0.2f); }
        public Color StyledLightColor(VisualStyle style) { return Get(1, style, Base, Window, 0.6f); }
        public Color StyledShadowColor(VisualStyle style) { return Get(2, style, Base, Dark, 0.3f); }
        public Color StyledMidColor(VisualStyle style) { return Get(3, style, Base, Dark, 0.15f); }
        public Color StyledDarkColor(VisualStyle style) { return Get(4, style, Base, Dark, 0.6f); }
        public Color StyledDarkerColor(VisualStyle style) { return Get(5, style, Base, Dark, 0.9f); }
        /// <summary>
        /// The only slot mixed from Window toward Base, the reverse of the other Base/Window slots.
        /// </summary>
        public Color StyledPaleColor(VisualStyle style) { return Get(6, style, Window, Base, 0.1f); }
        public Color StyledAccentLight(VisualStyle style) { return Get(7, style, Window, Accent, 0.2f); }
        public Color StyledAccentLightAlt(VisualStyle style) { return Get(8, style, Window, Accent, 0.3f); }
        public Color StyledAccentMid(VisualStyle style) { return Get(9, style, Window, Accent, 0.4f); }
        public Color StyledAccentMidAlt(VisualStyle style) { return Get(10, style, Window, Accent, 0.5f); }
        public Color StyledAccentDark(VisualStyle style) { return Get(11, style, Window, Accent, 0.7f); }
        public Color StyledAccentDarkAlt(VisualStyle style) { return Get(12, style, Window, Accent, 0.8f); }
        public Color StyledAccentNeutral(VisualStyle style) { return Get(13, style, Base, Accent, 0.25f); }
        public Color StyledHighlight(VisualStyle style) { return Get(14, style, Window, Accent, 0.35f); }
        public Color StyledAccentNeutralAlt(VisualStyle style) { return Get(15, style, Base, Accent, 0.35f); }
        public Color StyledAccentNeutralBis(VisualStyle style) { return Get(16, style, Base, Accent, 0.45f); }
        public Color StyledAccentDeep(VisualStyle style) { return Get(17, style, Dark, Accent, 0.7f); }
        public Color StyledAccentBright(VisualStyle style) { return Get(18, style, Window, Accent, 0.15f); }
        public Color StyledAccentFaint(VisualStyle style) { return Get(19, style, Window, Accent, 0.08f); }
        public Color StyledLowShade(VisualStyle style) { return Get(20, style, Base, Dark, 0.2f); }
        public Color StyledHighlightAlt(VisualStyle style) { return Get(21, style, Window, Accent, 0.25f); }
        public Color StyledLowShadeAlt(VisualStyle style) { return Get(22, style, Base, Dark, 0.25f); }
        public Color StyledHighlightBis(VisualStyle style) { return Get(23, style, Window, Accent, 0.45f); }
        public Color StyledHighlightTri(VisualStyle style) { return Get(24, style, Window, Accent, 0.55f); }
        public Color StyledLowShadeBis(VisualStyle style) { return Get(25, style, Base, Dark, 0.35f); }
        public Color StyledHighlightQuad(VisualStyle style) { return Get(26, style, Window, Accent, 0.65f); }
        public Color StyledLowShadeTri(VisualStyle style) { return Get(27, style, Base, Dark, 0.45f); }
        public Color StyledLightest(VisualStyle style) { return Get(28, style, Base, Window, 0.8f); }
        public Color StyledLightestAlt(VisualStyle style) { return Get(29, style, Base, Window, 0.85f); }
        public Color StyledLightestBis(VisualStyle style) { return Get(30, style, Base, Window, 0.9f); }
        public Color StyledLightestTri(VisualStyle style) { return Get(31, style, Base, Window, 0.95f); }
        public Color StyledHighlightFive(VisualStyle style) { return Get(32, style, Window, Accent, 0.75f); }
        public Color LightLightBase(VisualStyle style) { return Get(33, style, Base, Window, 0.7f); }
        /// <summary>
        /// Mixes toward ControlDarkDark, a colour no other slot uses.
        /// </summary>
        public Color DarkDarkBase(VisualStyle style) { return Get(34, style, Base, SystemColors.ControlDarkDark, 0.7f); }
    }
}

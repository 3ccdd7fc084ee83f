/*
 * Derives a palette from a base color and an accent color and serves it through many color
 * properties. Each Styled property returns a color from a ColorSchemeCache, looked up for the
 * current Style, when its family's flag is on and Style is MenuItem or IDE2005. Otherwise it
 * returns one of the colors computed locally by SetBaseColor and SetAccentColor, or a ControlPaint
 * variant of them. Base, highlight, low-shade and lightest colors follow StyledBaseEnabled, and
 * accent colors follow StyledAccentEnabled. The named aliases at the end only forward to Styled
 * properties, so the same rules hold for them; Reset clears the cache and Dispose releases it.
 */
namespace Ui.Rendering
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class ColorScheme : IDisposable
    {
        #region Private fields
        /// <summary>
        /// Set once, from ColorHelper.ColorDepth() returning 8, and passed to every MenuPainter
        /// derivation; later changes in color depth are not picked up.
        /// </summary>
        private bool lowColorDepth;
        /// <summary>
        /// These flags gate the cached path for the base and the accent families separately; both
        /// start true.
        /// </summary>
        private bool baseStyled;
        private bool accentStyled;

        /// <summary>
        /// Locally derived fallback colors. SetBaseColor fills baseColor, darkColor, blendedColor,
        /// lightColor, gradientLight, shadowColor and paleColor, and SetAccentColor fills the
        /// accent fields.
        /// </summary>
        private Color baseColor;
        private Color blendedColor;
        private Color darkColor;
        private Color lightColor;

        private Color paleColor;
        private Color accentBegin;
        private Color accentMiddle;
        private Color accentEnd;

        private Color accentFace;
        private Color accentPressed;
        private Color accentHot;
        private Color accentOpen;

        private Color gradientLight;
        private Color shadowColor;

        private VisualStyle style;
        private ColorSchemeCache cache;
        #endregion

        #region Public members
        public ColorScheme()
        {
            lowColorDepth = ColorHelper.ColorDepth() == 8;

            cache = new ColorSchemeCache();

            baseStyled = true;
            accentStyled = true;

            // Starting in MenuItem means the Styled properties use the cache until Style is set to
            // something else; SplitterBar.ApplyStyle sets it from the bar's style.
            style = VisualStyle.MenuItem;

            // Fill in the default color table
            SetBaseColor(SystemColors.Control);
            // SetAccentColor must run after SetBaseColor, because accentEnd is derived from both
            // the accent and baseColor.
            SetAccentColor(SystemColors.Highlight);
        }

        public void Dispose()
        {
            // Only the cache is released here; the Color fields are values.
            cache.Dispose();
        }

        public virtual VisualStyle Style
        {
            get
            {
                return style;
            }

            set
            {
                // Setting Style leaves the cache alone. Every cached lookup passes the current
                // Style, so the change takes effect on the next read.
                style = value;
            }
        }

        public void Reset()
        {
            // Clears the cache only; the locally derived colors are kept and still reflect the
            // base and accent colors last set.
            cache.Reset();
        }

        public bool StyledBaseEnabled
        {
            get
            {
                return baseStyled;
            }
            set
            {
                baseStyled = value;
            }
        }

        public bool StyledAccentEnabled
        {
            get
            {
                return accentStyled;
            }
            set
            {
                accentStyled = value;
            }
        }

        public void SetBaseColor(Color color)
        {
            // Recomputes every base-derived color from one color. accentEnd is not refreshed here,
            // since SetAccentColor builds it from the baseColor of that moment, so SetAccentColor
            // has to run again after the base changes to keep it in step.
            baseColor = color;
            darkColor = MenuPainter.GetDarkColor(baseColor, lowColorDepth);
            // blendedColor mixes 95 percent of the base with 5 percent of darkColor, so darkColor
            // must be computed first.
            blendedColor = ColorHelper.MixColors(baseColor, 0.95f, darkColor, 0.05f);
            lightColor = MenuPainter.GetLightColor(baseColor, lowColorDepth);
            gradientLight = MenuPainter.GetBlendedColor(baseColor, lowColorDepth);
            shadowColor = MenuPainter.GetShadowColor(baseColor, lowColorDepth);
            paleColor = MenuPainter.GetBackColor(baseColor, lowColorDepth);
        }

        public void SetAccentColor(Color accent)
        {
            accentBegin = MenuPainter.GetGradientBegin(accent, lowColorDepth);
            accentMiddle = MenuPainter.GetGradientMiddle(accent, lowColorDepth);
            accentEnd = MenuPainter.GetGradientEnd(accent, baseColor, lowColorDepth);
            accentOpen = MenuPainter.GetOpenColor(accent, lowColorDepth);
            accentFace = MenuPainter.GetFaceColor(accent, lowColorDepth);
            accentHot = MenuPainter.GetHotColor(accent, lowColorDepth);
            accentPressed = MenuPainter.GetPressedColor(accent, lowColorDepth);
        }

        public Color StyledBaseColor
        {
            get
            {
                // The cached path applies only when the base flag is on and Style is MenuItem or
                // IDE2005. For example, with Style Office2007Blue this returns baseColor whatever
                // the flag says.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledBaseColor(Style);
                else
                    return baseColor;
            }
        }

        public Color BlendedColor
        {
            get
            {
                return blendedColor;
            }
        }

        public Color StyledLightColor
        {
            get
            {
                // Outside the cached path, StyledLightColor, StyledShadowColor and StyledMidColor
                // all return baseColor itself, not lightColor or shadowColor.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLightColor(Style);
                else
                    return baseColor;
            }
        }

        public Color StyledShadowColor
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledShadowColor(Style);
                else
                    return baseColor;
            }
        }

        public Color StyledMidColor
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledMidColor(Style);
                else
                    return baseColor;
            }
        }

        public Color StyledDarkColor
        {
            get
            {
                // Falls back to darkColor, the same color the highlight family falls back to.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledDarkColor(Style);
                else
                    return darkColor;
            }
        }

        public Color StyledDarkerColor
        {
            get
            {
                // Outside the cached path this is ControlPaint.Dark applied to darkColor, computed
                // on every read, so it is one step darker than the fallback of StyledDarkColor.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledDarkerColor(Style);
                else
                    return System.Windows.Forms.ControlPaint.Dark(darkColor);
            }
        }

        public Color StyledPaleColor
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledPaleColor(Style);
                else
                    return paleColor;
            }
        }

        public Color StyledAccentLight
        {
            get
            {
                // The accent family checks StyledAccentEnabled instead of the base flag. Its
                // fallbacks come in pairs: the Light pair gives accentBegin, the Mid pair
                // accentMiddle and the Dark pair accentEnd.
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentLight(Style);
                else
                    return accentBegin;
            }
        }

        public Color StyledAccentLightAlt
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentLightAlt(Style);
                else
                    return accentBegin;
            }
        }

        public Color StyledAccentMid
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentMid(Style);
                else
                    return accentMiddle;
            }
        }

        public Color StyledAccentMidAlt
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentMidAlt(Style);
                else
                    return accentMiddle;
            }
        }

        public Color StyledAccentDark
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentDark(Style);
                else
                    return accentEnd;
            }
        }

        public Color StyledAccentDarkAlt
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentDarkAlt(Style);
                else
                    return accentEnd;
            }
        }

        public Color StyledAccentNeutral
        {
            get
            {
                // All three Neutral properties fall back to accentOpen.
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentNeutral(Style);
                else
                    return accentOpen;
            }
        }

        public Color StyledHighlight
        {
            get
            {
                // Although it sits among the accent properties, this one uses the base flag and
                // falls back to darkColor, as do StyledHighlightAlt through StyledHighlightFive.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledHighlight(Style);
                else
                    return darkColor;
            }
        }

        public Color StyledAccentNeutralAlt
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentNeutralAlt(Style);
                else
                    return accentOpen;
            }
        }

        public Color StyledAccentNeutralBis
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentNeutralBis(Style);
                else
                    return accentOpen;
            }
        }

        public Color StyledAccentDeep
        {
            get
            {
                // Deep, Bright and Faint fall back to accentFace, accentHot and accentPressed
                // respectively.
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentDeep(Style);
                else
                    return accentFace;
            }
        }

        public Color StyledAccentBright
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentBright(Style);
                else
                    return accentHot;
            }
        }

        public Color StyledAccentFaint
        {
            get
            {
                if (accentStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledAccentFaint(Style);
                else
                    return accentPressed;
            }
        }

        public Color StyledLowShade
        {
            get
            {
                // The LowShade properties fall back to lightColor.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLowShade(Style);
                else
                    return lightColor;
            }
        }

        public Color StyledHighlightAlt
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledHighlightAlt(Style);
                else
                    return darkColor;
            }
        }

        public Color StyledLowShadeAlt
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLowShadeAlt(Style);
                else
                    return lightColor;
            }
        }

        public Color StyledHighlightBis
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledHighlightBis(Style);
                else
                    return darkColor;
            }
        }

        public Color StyledHighlightTri
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledHighlightTri(Style);
                else
                    return darkColor;
            }
        }

        public Color StyledLowShadeBis
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLowShadeBis(Style);
                else
                    return lightColor;
            }
        }

        public Color StyledHighlightQuad
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledHighlightQuad(Style);
                else
                    return darkColor;
            }
        }

        public Color StyledLowShadeTri
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLowShadeTri(Style);
                else
                    return lightColor;
            }
        }

        public Color StyledLightest
        {
            get
            {
                // The Lightest properties fall back to gradientLight.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLightest(Style);
                else
                    return gradientLight;
            }
        }

        public Color StyledLightestAlt
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLightestAlt(Style);
                else
                    return gradientLight;
            }
        }

        public Color StyledLightestBis
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLightestBis(Style);
                else
                    return gradientLight;
            }
        }

        public Color StyledLightestTri
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledLightestTri(Style);
                else
                    return gradientLight;
            }
        }

        public Color StyledHighlightFive
        {
            get
            {
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.StyledHighlightFive(Style);
                else
                    return darkColor;
            }
        }

        public Color LightLightBase
        {
            get
            {
                // Outside the cached path this is ControlPaint.LightLight of baseColor, computed
                // on each read.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.LightLightBase(Style);
                else
                    return System.Windows.Forms.ControlPaint.LightLight(baseColor);
            }
        }

        public Color DarkDarkBase
        {
            get
            {
                // Likewise ControlPaint.DarkDark of baseColor, which
                // ToolStripContentPanelGradientEnd forwards.
                if (baseStyled && (Style == VisualStyle.MenuItem ||
                    Style == VisualStyle.IDE2005))
                    return cache.DarkDarkBase(Style);
                else
                    return System.Windows.Forms.ControlPaint.DarkDark(baseColor);
            }
        }

        // The two edges of a docking border: its shadow and its dark shadow.
        // The gradients of the tree's group headers (TitleBarRenderer.GetNodeColors): the base tones for
        // a plain header, the pale menu tones, the accent tones for a selected and for a hot header.
        public Color BackLightColor
        {
            // The aliases add no logic, since each reads a Styled property. With Style
            // Office2007Blue, BackLightColor gives baseColor and BackDarkColor gives darkColor.
            get { return StyledLightColor; }
        }

        public Color BackDarkColor
        {
            get { return StyledDarkColor; }
        }

        public Color MenuLightColor
        {
            // Outside the cached path, MenuLightColor falls back to paleColor and MenuDarkColor to
            // baseColor.
            get { return StyledPaleColor; }
        }

        public Color MenuDarkColor
        {
            get { return StyledMidColor; }
        }

        public Color SelectedLightColor
        {
            // Selected and Hot colors follow the accent flag. Outside the cached path,
            // SelectedLightColor gives accentBegin, SelectedDarkColor accentEnd, HotLightColor
            // accentHot and HotDarkColor accentFace.
            get { return StyledAccentLight; }
        }

        public Color SelectedDarkColor
        {
            get { return StyledAccentDark; }
        }

        public Color HotLightColor
        {
            get { return StyledAccentBright; }
        }

        public Color HotDarkColor
        {
            get { return StyledAccentDeep; }
        }

        public Color BorderDarkColor
        {
            // Falls back to baseColor, since StyledShadowColor does.
            get { return StyledShadowColor; }
        }

        public Color ToolStripContentPanelGradientBegin
        {
            // The content panel gradient runs from StyledDarkColor to DarkDarkBase; outside the
            // cached path that is darkColor to ControlPaint.DarkDark(baseColor).
            get { return StyledDarkColor; }
        }

        public Color ToolStripContentPanelGradientEnd
        {
            get { return DarkDarkBase; }
        }
        #endregion
    }
}

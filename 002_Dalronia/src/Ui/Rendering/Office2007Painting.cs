/*
 * Holds three fixed Office 2007 palettes and maps named roles (backgrounds, borders, separators,
 * grips, header gradients, tab text) onto their entries. ItemPainter fills rectangles with
 * gradients drawn from the same entries. Every lookup goes through StyleColors.GetColor, which
 * picks a palette by style and indexes it by the StyleColor value, so the enum order and the array
 * order must match. Many role methods are aliases of one entry; for instance DarkBackground,
 * GetControlBorder, StripeGradientEnd and GetLightBorderColor all return Border. ItemPainter picks
 * a begin/end pair from the button state and outlines only states other than Normal.
 */
namespace Ui.Rendering
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// State of a painted button or menu item.
    /// </summary>
    public enum ButtonState
    {
        Normal,
        HotTrack,
        Pressed,
        /// <summary>
        /// ItemPainter.DrawItemBackground paints this state the same way as Pressed.
        /// </summary>
        Open,
    }

    /// <summary>
    /// Entries of an Office 2007 palette.
    /// </summary>
    public enum StyleColor
    {
        /// <summary>
        /// Each member's numeric value is its index into every palette array. Inserting or
        /// reordering members shifts every lookup, and a member past the ninth has no entry, so
        /// GetColor throws IndexOutOfRangeException for it.
        /// </summary>
        Light,
        Dark,
        Border,
        BackBegin,
        BackEnd,
        HotBegin,
        HotEnd,
        PressedBegin,
        PressedEnd,
    }

    /// <summary>
    /// The fixed palettes of the three Office 2007 styles (blue, silver and black).
    /// </summary>
    public static class StyleColors
    {
        /// <summary>
        /// Nine entries in StyleColor order. The last four (the hot and pressed pairs) are
        /// identical in all three palettes, so hot and pressed items look the same in every style;
        /// only the first five entries differ.
        /// </summary>
        private static readonly Color[] blue = {
            Color.FromArgb(21, 66, 139), Color.FromArgb(101, 147, 207), Color.FromArgb(141, 178, 227),
            Color.FromArgb(227, 239, 255), Color.FromArgb(175, 210, 255),
            Color.FromArgb(255, 245, 204), Color.FromArgb(255, 219, 117),
            Color.FromArgb(252, 151, 61), Color.FromArgb(255, 184, 94) };
        private static readonly Color[] silver = {
            Color.FromArgb(76, 83, 92), Color.FromArgb(111, 112, 116), Color.FromArgb(164, 168, 176),
            Color.FromArgb(243, 244, 250), Color.FromArgb(200, 204, 211),
            Color.FromArgb(255, 245, 204), Color.FromArgb(255, 219, 117),
            Color.FromArgb(252, 151, 61), Color.FromArgb(255, 184, 94) };
        private static readonly Color[] black = {
            Color.FromArgb(255, 255, 255), Color.FromArgb(83, 83, 83), Color.FromArgb(145, 153, 164),
            Color.FromArgb(240, 241, 242), Color.FromArgb(189, 193, 200),
            Color.FromArgb(255, 245, 204), Color.FromArgb(255, 219, 117),
            Color.FromArgb(252, 151, 61), Color.FromArgb(255, 184, 94) };

        public static Color GetColor(VisualStyle style, StyleColor color)
        {
            // Any style other than Office2007Silver and Office2007Black, IDE2005 included, falls
            // through to the blue palette.
            switch (style)
            {
                case VisualStyle.Office2007Silver:
                    return silver[(int)color];
                case VisualStyle.Office2007Black:
                    return black[(int)color];
                default:
                    return blue[(int)color];
            }
        }

        public static Color LightestBackground(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackBegin);
        }

        public static Color LightBackground(VisualStyle style)
        {
            // An even blend of the two back entries, halfway between LightestBackground and
            // MediumBackground.
            return ColorHelper.MixColors(GetColor(style, StyleColor.BackBegin), 0.5f, GetColor(style, StyleColor.BackEnd), 0.5f);
        }

        public static Color MediumBackground(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackEnd);
        }

        public static Color DarkBackground(VisualStyle style)
        {
            return GetColor(style, StyleColor.Border);
        }

        public static Color BorderColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.Dark);
        }

        // The back colours an OfficeExtender gives a control: the palette's border, dark and back
        // entries.
        public static Color GetControlBorder(VisualStyle style)
        {
            return GetColor(style, StyleColor.Border);
        }

        public static Color GetBorderColor(VisualStyle style)
        {
            return BorderColor(style);
        }

        public static Color GetSeparatorLight(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackEnd);
        }

        public static Color GetSeparatorDark(VisualStyle style)
        {
            // Uses the Light entry, the same one TextColor returns, while GetSeparatorLight uses
            // BackEnd.
            return GetColor(style, StyleColor.Light);
        }

        // Text on a styled panel, and the two tones of a status bar's sizing grip.
        public static Color TextColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.Light);
        }

        public static Color GetGripDark(VisualStyle style)
        {
            return GetColor(style, StyleColor.Dark);
        }

        public static Color GetGripLight(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackBegin);
        }

        // The two edges of a docking border in the Office 2007 styles.
        public static Color StripeGradientEnd(VisualStyle style)
        {
            return GetColor(style, StyleColor.Border);
        }

        public static Color ControlLightStripeGradientEnd(VisualStyle style)
        {
            return GetColor(style, StyleColor.Dark);
        }

        // The tree's group headers (TitleBarRenderer) and its Office 2007 presets: text, the header
        // gradient (vertical bars, horizontal side bars), the selected header and the two border tones.
        public static Color GetTextColor(VisualStyle style)
        {
            return TextColor(style);
        }

        public static Color GetBarTextColor(VisualStyle style)
        {
            return TextColor(style);
        }

        public static Color GetVerticalStartColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackBegin);
        }

        public static Color GetVerticalEndColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackEnd);
        }

        public static Color GetHorizontalStartColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackBegin);
        }

        public static Color GetHorizontalEndColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.BackEnd);
        }

        public static Color GetActiveStartColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.PressedBegin);
        }

        public static Color GetActiveEndColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.PressedEnd);
        }

        public static Color GetLightBorderColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.Border);
        }

        public static Color GetDarkBorderColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.Dark);
        }

        // Background of a splitter bar.
        public static Color GetBackColor(VisualStyle style)
        {
            // Splitter bars share BackEnd with MediumBackground, GetSeparatorLight and the end
            // colour of the header gradients.
            return MediumBackground(style);
        }

        // The tab colour schemes: Dark draws light text on the style's dark background, every other
        // scheme the style's text colour.
        private static bool IsDark(Ui.Controls.TabColorScheme scheme)
        {
            // Only TabColorScheme.Dark counts; every other value takes the non-dark branch in the
            // methods below.
            return scheme == Ui.Controls.TabColorScheme.Dark;
        }

        public static Color SelectedTextColor(VisualStyle style, Ui.Controls.TabColorScheme scheme)
        {
            // Under the Dark scheme this is white whatever the style; otherwise it is the same
            // entry TextColor returns.
            return IsDark(scheme) ? Color.White : GetColor(style, StyleColor.Light);
        }

        public static Color InactiveTextColor(VisualStyle style, Ui.Controls.TabColorScheme scheme)
        {
            return IsDark(scheme) ? GetColor(style, StyleColor.BackEnd) : GetColor(style, StyleColor.Dark);
        }

        public static Color HotTextColor(VisualStyle style, Ui.Controls.TabColorScheme scheme)
        {
            return IsDark(scheme) ? GetColor(style, StyleColor.HotBegin) : GetColor(style, StyleColor.PressedBegin);
        }

        /// <summary>
        /// These share names with ColorSchemeCache's instance methods but have nothing to do with
        /// them: they are static, take a tab scheme, and read the fixed palettes rather than system
        /// colours.
        /// </summary>
        public static Color StyledLowShadeTri(VisualStyle style, Ui.Controls.TabColorScheme scheme)
        {
            return IsDark(scheme) ? GetColor(style, StyleColor.Dark) : GetColor(style, StyleColor.BackEnd);
        }

        public static Color StyledHighlightQuad(VisualStyle style, Ui.Controls.TabColorScheme scheme)
        {
            return IsDark(scheme) ? GetColor(style, StyleColor.Border) : GetColor(style, StyleColor.BackBegin);
        }

        public static Color ButtonImageColor(VisualStyle style, Ui.Controls.TabColorScheme scheme)
        {
            // Makes the same choice as SelectedTextColor, so tab button images and selected tab
            // text always share a colour.
            return IsDark(scheme) ? Color.White : GetColor(style, StyleColor.Light);
        }

        /// <summary>
        /// Colour of an active caption in the style.
        /// </summary>
        public static Color ActiveCaptionColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.Dark);
        }

        /// <summary>
        /// Colour of an inactive caption in the style.
        /// </summary>
        public static Color InactiveCaptionColor(VisualStyle style)
        {
            return GetColor(style, StyleColor.Border);
        }
    }

    /// <summary>
    /// Paints items and backgrounds in the Office 2007 styles: vertical gradients of the style's
    /// palette, by item state.
    /// </summary>
    public static class ItemPainter
    {
        public static void DrawItemBackground(Graphics g, VisualStyle style, Orientation2 orientation, Rectangle rect,
                                              ButtonState state, ButtonType buttonType, bool schemeEnabled, bool drawBorder)
        {
            StyleColor begin, end;
            switch (state)
            {
                case ButtonState.HotTrack:
                    begin = StyleColor.HotBegin; end = StyleColor.HotEnd;
                    break;
                case ButtonState.Pressed:
                case ButtonState.Open:
                    begin = StyleColor.PressedBegin; end = StyleColor.PressedEnd;
                    break;
                default:
                    // A normal item is painted only when it takes the scheme; otherwise the
                    // control's own background shows.
                    if (!schemeEnabled)
                        return;
                    begin = StyleColor.BackBegin; end = StyleColor.BackEnd;
                    break;
            }
            // LinearGradientBrush measures its angle clockwise from the x axis. At 90 the gradient
            // runs from begin at the top edge to end at the bottom for a horizontal item; at 0 it
            // runs from left to right for a vertical one.
            float angle = orientation == Orientation2.Horizontal ? 90f : 0f;
            // The brush spans rect itself, so the begin and end colours sit at opposite edges of
            // this item, not of the whole control.
            using (Brush brush = new LinearGradientBrush(rect, StyleColors.GetColor(style, begin), StyleColors.GetColor(style, end), angle))
                g.FillRectangle(brush, rect);
            // A normal item never gets an outline, even when drawBorder is set and the scheme
            // paints it.
            if (drawBorder && state != ButtonState.Normal)
                DrawBorder(g, style, rect);
        }

        public static void DrawBorder(Graphics g, VisualStyle style, Rectangle rect)
        {
            using (Pen pen = new Pen(StyleColors.GetColor(style, StyleColor.Border)))
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }

        public static void DrawBackground(Graphics g, VisualStyle style, Rectangle rect)
        {
            // LinearGradientBrush rejects a rectangle of zero width or height, so empty or
            // negative areas are skipped before the brush is made.
            if ((rect.Width <= 0) || (rect.Height <= 0))
                return;
            // Always runs top to bottom from BackBegin to BackEnd, whatever the item state.
            using (Brush brush = new LinearGradientBrush(rect, StyleColors.GetColor(style, StyleColor.BackBegin), StyleColors.GetColor(style, StyleColor.BackEnd), 90f))
                g.FillRectangle(brush, rect);
        }
    }
}

/*
 * Base for the caption buttons. It holds per-style image arrays, the button's rectangle in frame
 * coordinates, and flags for visible, hover and pressed. It draws through a shared ImageAttributes
 * that turns magenta into transparent. The form drives it in a fixed cycle: LayoutButtons sets
 * Bounds and calls UpdateVisibility on each paint. The mouse handlers call UpdateHover or
 * ClearHover and set Pressed. PaintFrame calls Draw. Subclasses supply the visibility rule, the
 * hit-test code and the action, and may replace the glyph choice.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Forms2.Widgets.Win32;

namespace Skinning.Forms
{
    partial class StyledForm
    {
        private abstract class ChromeButton
        {
            #region Static Fields
            /// <summary>
            /// One ImageAttributes shared by every button and every draw call. The static
            /// constructor builds it once.
            /// </summary>
            private static ImageAttributes imageAttrib;
            #endregion
            #region Identity

            /// <summary>
            /// Each array is indexed by the form's style index. GetImage chooses among the four
            /// glyph sets; the four background sets are used only while the button is hovered.
            /// </summary>
            private Image[] normalImages;
            private Image[] hotImages;
            private Image[] pressedImages;
            private Image[] inactiveImages;
            private Image[] hotBackImages;
            private Image[] pressBackImages;
            private Image[] hotBackSmallImages;
            private Image[] pressBackSmallImages;
            private Rectangle bounds;
            private bool visible;
            /// <summary>
            /// Hover flag. Only UpdateHover, ClearHover and hiding the button change it.
            /// </summary>
            private bool hotTrack;
            private bool pressed;
            #endregion


            #region Overrides


            public abstract void UpdateVisibility(System.Windows.Forms.Form form);
            public abstract IntPtr HitTest { get; }
            public abstract ChromeAction GetAction(System.Windows.Forms.Form form);


            #endregion

            /// <summary>
            /// Pure magenta maps to transparent, so bitmap backgrounds drawn through imageAttrib
            /// disappear.
            /// </summary>
            static ChromeButton()
            {
                ColorMap map = new ColorMap();
                map.OldColor = Color.Magenta;
                map.NewColor = Color.Transparent;

                imageAttrib = new ImageAttributes();
                imageAttrib.SetRemapTable(new ColorMap[] { map });
            }

            public ChromeButton(Image[] normal, Image[] hot, Image[] pressedImgs, Image[] inactive,
                  Image[] buttonHot, Image[] buttonPress, Image[] buttonHotS, Image[] buttonPressS)
            {
                normalImages = normal;
                hotImages = hot;
                pressedImages = pressedImgs;
                inactiveImages = inactive;
                hotBackImages = buttonHot;
                pressBackImages = buttonPress;
                hotBackSmallImages = buttonHotS;
                pressBackSmallImages = buttonPressS;
            }

            #region Properties
            public Rectangle Bounds
            {
                get { return bounds; }
                set { bounds = value; }
            }

            public bool Visible
            {
                get { return visible; }
                // Only subclasses set visibility. Hiding a button also clears its hover flag, so a
                // button that comes back is not drawn as hot.
                protected set
                {
                    visible = value;
                    if (!visible)
                        hotTrack = false;
                }
            }

            public bool Pressed
            {
                get { return pressed; }
                set { pressed = value; }
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// Returns true only when the hover flag flips, so the caller redraws once on enter and
            /// once on leave rather than on every move. An invisible button never becomes hot. Any
            /// point outside the bounds, such as (-1, -1), clears the flag.
            /// </summary>
            public bool UpdateHover(Point hotPoint)
            {
                bool hot = (Visible && bounds.Contains(hotPoint));
                if (hotTrack != hot)
                {
                    hotTrack = hot;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Reports whether anything changed, like UpdateHover, so callers can skip the redraw.
            /// </summary>
            public bool ClearHover()
            {
                if (hotTrack)
                {
                    hotTrack = false;
                    return true;
                }

                return false;
            }

            public void Draw(Graphics g, FormWindowState state, bool active, int index)
            {
                // Draw caption hover state first
                if (hotTrack)
                {
                    Image hoverImage;
                    // Buttons taller than 16 pixels use the large hover backgrounds and shorter
                    // ones the small set. The chosen background is stretched to fill bounds.
                    if (bounds.Height > 16)
                    {
                        hoverImage = pressed ? pressBackImages[index] : hotBackImages[index];
                    }
                    else
                    {
                        hoverImage = pressed ? pressBackSmallImages[index] : hotBackSmallImages[index];
                    }

                    g.DrawImage(hoverImage, bounds, 0, 0, hoverImage.Width, hoverImage.Height,
                                GraphicsUnit.Pixel, imageAttrib);
                }


                // Draw button image second so its on top
                Image buttonImage = GetImage(state, active, hotTrack, pressed, index);

                // Centers the glyph horizontally as X + (W - w) / 2. Vertically, the odd pixel
                // goes to the top gap. With bounds height 20 and image height 13, selfH is 7 and y
                // = Y + 7 - 3 = Y + 4, which leaves 4 pixels above and 3 below.
                int x = bounds.X + (bounds.Width - buttonImage.Width) / 2;
                int selfH = bounds.Height - buttonImage.Height;
                int y = bounds.Y + selfH - (selfH / 2);

                g.DrawImage(buttonImage, new Rectangle(x, y, buttonImage.Width, buttonImage.Height),
                            0, 0, buttonImage.Width, buttonImage.Height, GraphicsUnit.Pixel, imageAttrib);
            }


            protected virtual Image GetImage(FormWindowState state, bool active, bool hot, bool pressed, int index)
            {
                // When hovered, the pressed glyph is used if Pressed is set, otherwise the hot
                // glyph. When not hovered, the normal or inactive glyph is chosen by the active
                // flag.
                if (hot)
                {
                    if (Pressed)
                        return pressedImages[index];
                    else
                        return hotImages[index];
                }
                else
                {
                    if (active)
                        return normalImages[index];
                    else
                        return inactiveImages[index];
                }
            }
            #endregion
        }
    }
}

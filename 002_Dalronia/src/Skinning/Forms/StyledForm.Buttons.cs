/*
 * Draws nothing itself: defines the three concrete caption buttons of the styled frame. Each one
 * decides its own visibility from the form's ControlBox, MaximizeBox or MinimizeBox and
 * FormBorderStyle settings, reports a hit-test code, and names the window command a click should
 * send. All image arrays go to ChromeButton, which keeps the hover and press state and does the
 * drawing. The maximize and minimize buttons also keep a second set of restore images and override
 * GetImage, so their glyph changes while the window is in that state. Every image array is indexed
 * by the form's style index, so each needs an entry for every style.
 */
using System;
using Forms2.Widgets.Win32;
using System.Windows.Forms;
using System.Drawing;

namespace Skinning.Forms
{
    partial class StyledForm
    {

        /// <summary>
        /// Close button. It shows whenever the form has a control box and a border, and a click
        /// always maps to the close command.
        /// </summary>
        private class CloseButton : ChromeButton
        {
            /// <summary>
            /// All four glyph arrays and the four shared hover and press backgrounds go straight to
            /// the base. The button adds no images of its own, so the close glyph does not change
            /// with window state.
            /// </summary>
            public CloseButton(Image[] closeActiveNon,
                Image[] closeActive,
                Image[] closeHot,
                Image[] closeInactive,
                Image[] buttonHot,
                Image[] buttonPress,
                Image[] buttonHotS,
                Image[] buttonPressS)
                : base(closeActiveNon, closeActive, closeHot, closeInactive, buttonHot, buttonPress, buttonHotS, buttonPressS)
            {
            }

            public override void UpdateVisibility(Form form)
            {
                // Match the CONTROLBOX setting
                bool show = false;

                // Unlike minimize and maximize, this needs only a control box and any border other
                // than None, so it also shows on both tool-window borders.
                if (form.ControlBox && (form.FormBorderStyle != FormBorderStyle.None))
                    show = true;

                Visible = show;
            }

            /// <summary>
            /// HitTestFrame returns this value when the point lies inside this button's Bounds.
            /// </summary>
            public override IntPtr HitTest { get { return (IntPtr)20; } } //CLOSE

            public override ChromeAction GetAction(Form form)
            {
                // The command is the same whatever the window state is.
                return ChromeAction.Close;
            }
        }

        /// <summary>
        /// Maximize button. Both the command and the glyph switch to restore while the window is
        /// maximized.
        /// </summary>
        private class MaximizeButton : ChromeButton
        {
            /// <summary>
            /// Restore glyph sets used instead of the base maximize images while the window is
            /// maximized. Like the base arrays, they are indexed by style.
            /// </summary>
            private Image[] restoreActiveNon;
            private Image[] restoreActive;
            private Image[] restoreHot;
            private Image[] restoreInactive;

            /// <summary>
            /// The parameters alternate max and restore for each of the four states. The max arrays
            /// go to the base and the restore arrays are kept here.
            /// </summary>
            public MaximizeButton(Image[] maxActiveNon,
                Image[] restoreActiveNon,
                Image[] maxActive,
                Image[] restoreActive,
                Image[] maxHot,
                Image[] restoreHot,
                Image[] maxInactive,
                Image[] restoreInactive,
                Image[] buttonHot,Image[] buttonPress,Image[] buttonHotS,Image[] buttonPressS)
                : base(maxActiveNon, maxActive, maxHot, maxInactive, buttonHot, buttonPress, buttonHotS, buttonPressS)
            {
                this.restoreActiveNon = restoreActiveNon;
                this.restoreActive = restoreActive;
                this.restoreHot = restoreHot;
                this.restoreInactive = restoreInactive;
            }

            public override void UpdateVisibility(Form form)
            {
                bool show = false;

                // Match the CONTROLBOX setting
                if (form.ControlBox && form.MaximizeBox)
                {
                    // Only these four full-caption borders qualify. None and both tool-window
                    // borders hide the button even when MaximizeBox is set.
                    if ((form.FormBorderStyle == FormBorderStyle.Sizable) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedSingle) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedDialog) ||
                        (form.FormBorderStyle == FormBorderStyle.Fixed3D))
                    {
                        show = true;
                    }
                }

                Visible = show;
            }

            public override IntPtr HitTest { get { return (IntPtr)9; } } //MAXBUTTON

            public override ChromeAction GetAction(Form form)
            {
                // A maximized window gets restore. Normal and minimized windows get maximize.
                if (form.WindowState == FormWindowState.Maximized)
                    return ChromeAction.Restore;
                else
                    return ChromeAction.Maximize;
            }

            // Uses restore images when window is maximized
            protected override Image GetImage(FormWindowState state, bool active, bool hot, bool pressed, int index)
            {
                // The state passed here comes from the window style bits, because PaintFrame calls
                // Draw with GetWindowStateFromStyle. It is not Form.WindowState.
                if (state == FormWindowState.Maximized)
                {
                    if (hot)
                    {
                        // Reads the Pressed property, as the base does. When hovered, pressed
                        // picks restoreHot and not pressed picks restoreActive.
                        if (Pressed)
                            return restoreHot[index];
                        else
                            return restoreActive[index];
                    }
                    else
                    {
                        // When not hovered, the choice follows the active flag that PaintFrame
                        // passes from IsActivated.
                        if (active)
                            return restoreActiveNon[index];
                        else
                            return restoreInactive[index];
                    }
                }
                else
                    return base.GetImage(state, active, hot, pressed, index);
            }
        }

        /// <summary>
        /// Minimize button. It mirrors MaximizeButton but is keyed on the minimized state and
        /// MinimizeBox.
        /// </summary>
        private class MinimizeButton : ChromeButton
        {
            private Image[] restoreActiveNon;
            private Image[] restoreActive;
            private Image[] restoreHot;
            private Image[] restoreInactive;

            public MinimizeButton(Image[] minActiveNon,
                Image[] restoreActiveNon,
                Image[] minActive,
                Image[] restoreActive,
                Image[] minHot,
                Image[] restoreHot,
                Image[] minInactive,
                Image[] restoreInactive,
                Image[] buttonHot, Image[] buttonPress, Image[] buttonHotS, Image[] buttonPressS)
                : base(minActiveNon, minActive, minHot, minInactive, buttonHot, buttonPress, buttonHotS, buttonPressS)
            {
                this.restoreActiveNon = restoreActiveNon;
                this.restoreActive = restoreActive;
                this.restoreHot = restoreHot;
                this.restoreInactive = restoreInactive;
            }

            public override void UpdateVisibility(Form form)
            {
                // Match the CONTROLBOX setting
                bool show = false;

                // Needs both ControlBox and MinimizeBox, followed by the same four-border check as
                // the maximize button.
                if (form.ControlBox && form.MinimizeBox)
                {
                    if ((form.FormBorderStyle == FormBorderStyle.Sizable) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedSingle) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedDialog) ||
                        (form.FormBorderStyle == FormBorderStyle.Fixed3D))
                    {
                        show = true;
                    }
                }

                Visible = show;
            }

            public override IntPtr HitTest { get { return (IntPtr)8; } } //MINBUTTON

            public override ChromeAction GetAction(Form form)
            {
                // A minimized window gets restore. Any other state gets minimize.
                if (form.WindowState == FormWindowState.Minimized)
                    return ChromeAction.Restore;
                else
                    return ChromeAction.Minimize;
            }

            // Uses restore images when window is minimized
            protected override Image GetImage(FormWindowState state, bool active, bool hot, bool pressed, int index)
            {
                // Restore glyphs are used while the style bits report minimized. The branch order
                // matches the maximize button.
                if (state == FormWindowState.Minimized)
                {
                    if (hot)
                    {
                        if (Pressed)
                            return restoreHot[index];
                        else
                            return restoreActive[index];
                    }
                    else
                    {
                        if (active)
                            return restoreActiveNon[index];
                        else
                            return restoreInactive[index];
                    }
                }
                else
                    return base.GetImage(state, active, hot, pressed, index);
            }
        }


        


    }
}

/*
 * Paints and drives the custom window frame. PaintFrame lays out the caption buttons, then draws
 * the border layers, the optional status band, the caption image and outline, the icon, the title
 * text and the buttons. The mouse overrides track hover and press on the buttons and turn a
 * completed click into a system command. HitTestFrame maps frame points to buttons, resize edges,
 * the icon area and the caption. The window region is rebuilt from a rounded outline, or a plain
 * rectangle when maximized, when the theme is applied, the form resizes, or a paint finds the
 * window newly maximized. OnStyleChanged picks the tool strip renderer and style index and
 * switches the theme on or off.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Painting;
using Forms2.Widgets.Win32;

namespace Skinning.Forms
{
    internal partial class StyledForm
    {
        /// <summary>
        /// Offset and flag bits that GetWindowStateFromStyle uses to read the minimized and
        /// maximized state straight from the window style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_MINIMIZE = 0x20000000;
        private const uint WS_MAXIMIZE = 0x01000000;

        #region Protected Overrides
        /// <summary>
        /// Rebuilds the rounded window region as soon as the theme becomes active.
        /// </summary>
        protected override void OnThemeApplied()
        {
            // Position the buttons
            SetRegion(CreateRegion(new System.Drawing.Rectangle(0, 0, Width, Height)));
        }

        /// <summary>
        /// A null region returns the plain rectangular window. SetRegion disposes the region it
        /// replaces.
        /// </summary>
        protected override void OnThemeRemoved()
        {
            SetRegion(null);
        }

        /// <summary>
        /// The order of checks matters. Visible buttons take priority, then resize edges and
        /// corners, then the icon, then the caption strip. Anything left goes to the base.
        /// </summary>
        protected override System.IntPtr HitTestFrame(System.Drawing.Point point)
        {
            // Give buttons a chance to be hit tested
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].Visible)
                {
                    if (buttons[i].Bounds.Contains(point))
                        return buttons[i].HitTest;
                }
            }


            // topThickness keeps the full top padding for the caption checks further down, before
            // borderThickness is changed.
            Padding borderThickness = GetNonClientPadding();
            int topThickness = borderThickness.Top;

            // Fixed borders and None get zero edge width, so for them only points at or beyond the
            // window edge reach the edge branches. Sizable borders keep their padding.
            switch (FormBorderStyle)
            {
                case FormBorderStyle.None:
                case FormBorderStyle.FixedSingle:
                case FormBorderStyle.Fixed3D:
                case FormBorderStyle.FixedDialog:
                case FormBorderStyle.FixedToolWindow:
                    borderThickness = Padding.Empty;
                    break;
            }

            // Clamps the top resize band to the side border width, so only a thin strip resizes
            // and the rest of the caption stays a caption. For example, top padding 30 with left
            // padding 4 gives a 4-pixel top band.
            if (borderThickness.Top > borderThickness.Left)
            {
                borderThickness.Top = borderThickness.Left;
            }

            // Check borders
            if (point.X <= borderThickness.Left)
            {
                if (point.Y <= cornerSize)
                    return (System.IntPtr)13; //TOPLEFT    
                else if (point.Y >= (Height - cornerSize))
                    return (System.IntPtr)16; //BOTTOMLEFT     
                else
                    return (System.IntPtr)10; //LEFT       
            }
            else if (point.X >= (Width - borderThickness.Right))
            {
                if (point.Y <= cornerSize)
                    return (System.IntPtr)14; //TOPRIGHT   
                else if (point.Y >= (Height - cornerSize))
                    return (System.IntPtr)17; //BOTTOMRIGHT
                else
                    return (System.IntPtr)11; //RIGHT     
            }
            else if (point.Y >= (Height - borderThickness.Bottom))
            {
                if (point.X <= cornerSize)
                    return (System.IntPtr)16; //BOTTOMLEFT  
                else if (point.X >= (Width - cornerSize))
                    return (System.IntPtr)17; //BOTTOMRIGHT 
                else
                    return (System.IntPtr)15; //BOTTOM    
            }
            else if (point.Y <= borderThickness.Top)
            {
                if (point.X <= cornerSize)
                    return (System.IntPtr)13; //TOPLEFT    
                else if (point.X >= (Width - cornerSize))
                    return (System.IntPtr)14; //TOPRIGHT    
                else
                    return (System.IntPtr)12; //TOP      
            }

            // The icon area is computed from a box spanning the full width and the full top
            // padding. A hit there returns the system menu code.
            if (ShowCaptionIcon())
            {
                // Calculate where the caption bar would be
                Rectangle captionRect = new Rectangle(0, 0, Width, topThickness);

                // Give icon a chance to be hit tested
                Rectangle iconRect = GetIconRect(ref captionRect);
                if (iconRect.Contains(point))
                    return (System.IntPtr)3; //SYSMENU  
            }

            // Any remaining point within the top padding counts as caption, which lets the window
            // be dragged by it.
            if (point.Y <= topThickness)
                return (System.IntPtr)2; // CAPTION 

            return base.HitTestFrame(point);
        }

        /// <summary>
        /// The same displayRect is later narrowed to the caption content area, so the steps must
        /// run in this order.
        /// </summary>
        protected override void PaintFrame(Graphics g, Rectangle displayRect)
        {
            // If the form has become maximized, then reset the region.
            if (GetWindowStateFromStyle() == FormWindowState.Maximized && windowState != FormWindowState.Maximized)
            {
                SetRegion(CreateRegion(new Rectangle(0, 0, Width, Height)));
            }

            // Records whether this paint had a bottom status bar. The strip event handlers compare
            // against it to decide whether the frame must be recomputed.
            hasStatusBars = HasBottomStatusBar;
            Padding borderThickness = GetNonClientPadding();

            // Every image and colour comes from the static per-style arrays at styleIndex.
            // IsActivated picks between the paired entries.
            Image captionImage = IsActivated ? captionActive[styleIndex] : captionInactive[styleIndex];
            Color captionFont = IsActivated ? captionFontActiveSD[styleIndex] : captionFontActiveD[styleIndex];
            Color borderDark = IsActivated ? captionFontInactiveSD[styleIndex] : captionFontInactiveD[styleIndex];
            Color borderLight = IsActivated ? captionBaseA[styleIndex] : captionBaseI[styleIndex];
            Color windowLight = IsActivated ? captionLightA[styleIndex] : captionLightI[styleIndex];
            Color windowDark = IsActivated ? captionBaseA[styleIndex] : captionDarkA[styleIndex];

            // Calculate the width of the caption buttons
            int captionSize = LayoutButtons(displayRect);

            // Fill the caption area
            if (GetWindowStateFromStyle() != FormWindowState.Minimized)
            {
                // When not minimized, four fills step inward by 0, 1, 2 and 3 pixels per side to
                // draw a layered border below the caption. Each bottom inset is capped by the
                // bottom padding. With bottom padding 2, the third and fourth fills both stop 2
                // pixels above the bottom.
                using (SolidBrush br = new SolidBrush(borderDark))
                using (SolidBrush br1 = new SolidBrush(borderLight))
                using (SolidBrush br2 = new SolidBrush(windowLight))
                using (SolidBrush br3 = new SolidBrush(windowDark))
                {
                    g.FillRectangle(br, displayRect.Left, displayRect.Top + borderThickness.Top,
                                     displayRect.Width, displayRect.Height - borderThickness.Top);

                    g.FillRectangle(br1, displayRect.Left + 1, displayRect.Top + borderThickness.Top,
                                     displayRect.Width - 2, displayRect.Height - borderThickness.Top -
                                     Math.Min(1, borderThickness.Bottom));

                    g.FillRectangle(br2, displayRect.Left + 2, displayRect.Top + borderThickness.Top,
                                     displayRect.Width - 4, displayRect.Height - borderThickness.Top -
                                     Math.Min(2, borderThickness.Bottom));

                    g.FillRectangle(br3, displayRect.Left + 3, displayRect.Top + borderThickness.Top,
                                     displayRect.Width - 6, displayRect.Height - borderThickness.Top -
                                     Math.Min(3, borderThickness.Bottom));


                    // The band is drawn only for a visible, bottom-docked strip in manager render
                    // mode. The private statusStrip is sized to the form width and to the real
                    // strip height plus the bottom padding, then passed to the current
                    // ToolStripManager renderer.
                    if (hasStatusBars && statusBar != null && statusStrip != null &&
                        statusBar.RenderMode == ToolStripRenderMode.ManagerRenderMode)
                    {
                        Padding padding = GetNonClientPadding();
                        ToolStripRenderer renderer = ToolStripManager.Renderer;
                        statusStrip.Width = Width;
                        statusStrip.Height = statusBar.Height + padding.Bottom;
                        // Converts the strip's client top to frame coordinates by adding the top
                        // padding.
                        int top = statusBar.Top + padding.Top;
                        try
                        {
                            // The translation lets the renderer draw at the band's origin. The
                            // finally block undoes it, so later drawing is not shifted even if
                            // rendering throws.
                            g.TranslateTransform(0, top);

                            renderer.DrawToolStripBorder(new ToolStripRenderEventArgs(g, statusStrip));
                            renderer.DrawToolStripBackground(new ToolStripRenderEventArgs(g, statusStrip));
                        }
                        finally
                        {
                            g.TranslateTransform(0, -top);
                        }

                        // Outlines the band's rounded bottom corners in the dark border colour.
                        using (GraphicsPath path = GetBottomShape(new Rectangle(displayRect.Left, top, displayRect.Width, statusStrip.Height - 1)))
                        using (Pen pen = new Pen(borderDark))
                        using (new GraphicsQualityScope(g))
                        {
                            g.DrawPath(pen, path);
                        }
                    }
                }

                // Draw the title bar image
                g.DrawImage(captionImage, new Rectangle(displayRect.X, displayRect.Y, displayRect.Width - 1, borderThickness.Top),
                                          new Rectangle(0, 0, 1, captionImage.Height), GraphicsUnit.Pixel);

                // Draw border around caption
                using (GraphicsPath path = GetTopShape(new Rectangle(displayRect.Left, displayRect.Top, displayRect.Width, borderThickness.Top)))
                using (Pen pen = new Pen(borderDark))
                using (new GraphicsQualityScope(g))
                {
                    // Drawn after the caption image, so the rounded outline sits on top of it.
                    g.DrawPath(pen, path);
                }
            }
            else
            {
                // Draw the title bar image
                g.DrawImage(captionImage, displayRect, new Rectangle(0, 0, 1, captionImage.Height), GraphicsUnit.Pixel);
            }

            // Define available space for icon, buttons and text
            displayRect.X = borderThickness.Left;
            // The caption content area is inset by the side border on both the left and the top.
            // Its height is the top padding minus that inset and captionOff, the same size
            // LayoutButtons gives each square button. For example, top padding 30 and left padding
            // 4 give Y 4 and height 24.
            displayRect.Y = borderThickness.Left;
            displayRect.Height = borderThickness.Top - borderThickness.Left - captionOff;
            // Removes both side paddings. With X already set, the area now spans between the side
            // borders.
            displayRect.Width -= borderThickness.Horizontal;

            // Paint icon
            if (ShowCaptionIcon())
            {
                // Shrink remaining caption display area to exclude icon
                Rectangle iconRect = GetIconRect(ref displayRect);

                // Draw icon in display area
                g.DrawIcon(Icon, iconRect);
            }

            // Remove space needed for the caption buttons
            displayRect.Width -= captionSize;

            // Display caption text within the remaining space
            if (!string.IsNullOrEmpty(Text))
            {
                // The title is a single line trimmed with an ellipsis. It is aligned to the far
                // side for right-to-left forms and centered vertically.
                using (StringFormat fmt = new StringFormat())
                {
                    fmt.Trimming = StringTrimming.EllipsisCharacter;
                    fmt.FormatFlags = StringFormatFlags.NoWrap;
                    fmt.Alignment = RightToLeft == RightToLeft.Yes ? StringAlignment.Far : StringAlignment.Near;
                    fmt.LineAlignment = StringAlignment.Center;

                    RectangleF captionRect = new RectangleF(displayRect.X, displayRect.Y, displayRect.Width, displayRect.Height);

                    using (SolidBrush captionBrush = new SolidBrush(captionFont))
                    using (new TextRenderingScope(g))
                    {
                        // Captions taller than 16 pixels lose a tenth of their height at the top
                        // and at the bottom. With Y 4 and height 24, the offset is 2.4, Y becomes
                        // (int)6.4 = 6 and height becomes (int)19.2 = 19.
                        if (captionRect.Height > 16f)
                        {
                            float offset = captionRect.Height / 10f;
                            captionRect.Y = (int)(captionRect.Y + offset);
                            captionRect.Height = (int)(captionRect.Height - offset * 2f);
                        }

                        // The point size comes from the box height: pixels divided by 1.333,
                        // converted with 72 / DpiY. At 96 DPI and height 19 this gives 0.75 × 19 /
                        // 1.333 ≈ 10.7 points. Sizes of 3 points or less skip the text entirely.
                        float fontSize = 72f / g.DpiY * (captionRect.Height / 1.333f);
                        if (fontSize > 3f)
                        {
                            using (Font captionFont2 = new Font("Segoe UI", fontSize, FontStyle.Regular))
                            {
                                g.DrawString(Text, captionFont2, captionBrush, captionRect, fmt);
                            }
                        }
                    }
                }
            }
            #region Buttons


            // Draw the caption buttons
            for (int index = 0; index < buttons.Length; index++)
            {
                // Visibility and Bounds were refreshed by LayoutButtons earlier in this same
                // paint.
                if (buttons[index].Visible)
                {
                    buttons[index].Draw(g, GetWindowStateFromStyle(), IsActivated, styleIndex);
                }
            }
            #endregion
        }

        /// <summary>
        /// Hover tracking pauses while a button is held down. Otherwise every button updates its
        /// hover flag, and |= is used instead of || so none is skipped after the first change. The
        /// frame repaints once if any flag changed.
        /// </summary>
        protected override void OnNcMouseMove(System.Drawing.Point point)
        {
            bool draw = false;

            if (pressedButton == -1)
            {
                for (int index = 0; index < buttons.Length; index++)
                {
                    draw |= buttons[index].UpdateHover(point);
                }
            }

            if (draw)
                RedrawFrame();
        }

        /// <summary>
        /// During a captured press the mouse arrives in client coordinates. Adding the padding
        /// moves it into the frame coordinates used by Bounds. The button shows as pressed only
        /// while the pointer is over it.
        /// </summary>
        protected override bool OnClientMouseMove(System.Drawing.Point point)
        {
            bool invalidate = false;
            bool handled = false;

            // Do we need to check for button press changes?
            if (pressedButton >= 0)
            {
                // Change the coords from window to form origin
                Padding borderThickness = GetNonClientPadding();

                point.Y += borderThickness.Top;
                point.X += borderThickness.Left;

                // Is point within the correct button?
                bool currentPressed = buttons[pressedButton].Pressed;
                bool nowPressed = buttons[pressedButton].Bounds.Contains(point);

                if (currentPressed != nowPressed)
                {
                    buttons[pressedButton].Pressed = nowPressed;
                    invalidate = true;
                }

                // Mouse is currently captured, so we handled it
                handled = true;
            }

            if (invalidate)
                RedrawFrame();

            // Returns true whenever a press is in progress, which tells the caller the move was
            // consumed.
            return handled;
        }

        /// <summary>
        /// The first visible button under the point becomes the pressed one. Capture sends later
        /// moves and the release to the client handlers above and below. Returns false when no
        /// button is hit, so the caller can handle the click.
        /// </summary>
        protected override bool OnNcLButtonDown(System.Drawing.Point point)
        {
            for (int index = 0; index < buttons.Length; index++)
            {
                if (buttons[index].Visible)
                {
                    if (buttons[index].Bounds.Contains(point))
                    {
                        buttons[index].Pressed = true;
                        pressedButton = index;
                        Capture = true;
                        RedrawFrame();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Press state and capture are cleared before anything else. The button's command is sent
        /// only if the release is still inside the same button.
        /// </summary>
        protected override bool OnClientLButtonUp(System.Drawing.Point point)
        {
            if (pressedButton >= 0)
            {
                int selected = pressedButton;

                // Change the coords from window to form origin
                Padding borderThickness = GetNonClientPadding();
                point.Y += borderThickness.Top;
                point.X += borderThickness.Left;

                // No button is pressed now
                buttons[pressedButton].Pressed = false;
                Capture = false;
                pressedButton = -1;

                // Is point within the correct button?
                if (buttons[selected].Bounds.Contains(point))
                {
                    // Hover is cleared with an off-button point before the command is sent,
                    // because the command can resize, minimize or close the window.
                    point = new Point(-1, -1);
                    buttons[selected].UpdateHover(point);
                    SendSysCommand(buttons[selected].GetAction(this));
                }
                else
                {
                    // When released outside, hover is recomputed from the real pointer position.
                    buttons[selected].UpdateHover(point);
                }

                // A close command can dispose the form, so the frame is redrawn only if the form
                // still exists.
                if (!IsDisposed && !Disposing)
                    RedrawFrame();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Leaving the window clears all hover flags, unless a press is in progress and capture is
        /// still delivering the mouse.
        /// </summary>
        protected override void OnMouseLeave()
        {
            if (pressedButton == -1)
            {
                bool draw = false;

                for (int index = 0; index < buttons.Length; index++)
                {
                    draw |= buttons[index].ClearHover();
                }

                if (draw)
                    RedrawFrame();
            }
        }

        #endregion

        #region Style
        /// <summary>
        /// Returns early until the handle exists, and OnLoad calls it again so settings made before
        /// then take effect. Only the three FramePainter styles can enable the chrome theme and set
        /// styleIndex. Every other style turns the theme off and leaves styleIndex unchanged.
        /// </summary>
        private void OnStyleChanged()
        {
            if (IsHandleCreated)
            {
                bool newApplyToChrome = false;

                // Decide on the renderer to use
                switch (activeStyle)
                {
                    case VisualStyle.IDE:
                        if (applyToToolStrip)
                            ToolStripManager.Renderer = new MenuStripRenderer();

                        break;
                    case VisualStyle.Office2003:
                        if (applyToToolStrip)
                            ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new ProfessionalColorTable() { UseSystemColors = true });

                        break;
                    case VisualStyle.Tiled:
                        if (applyToToolStrip)
                        {
                            // Major version 6 or later gets a professional renderer using system
                            // colours. Earlier versions switch the manager's render mode instead.
                            if (Environment.OSVersion.Version.Major >= 6)
                                ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new ProfessionalColorTable() { UseSystemColors = true });
                            else
                                ToolStripManager.RenderMode = ToolStripManagerRenderMode.Professional;
                        }

                        break;
                    case VisualStyle.Office2007Blue:
                        if (applyToToolStrip)
                            ToolStripManager.Renderer = new FramePainter(ColorScheme2.Blue);
                        newApplyToChrome = applyToChrome;
                        // Values 0, 1 and 2 select entries in every static image and colour array,
                        // so those arrays must keep this order.
                        styleIndex = 0;
                        break;
                    case VisualStyle.Standard:
                        if (applyToToolStrip)
                            ToolStripManager.Renderer = new FramePainter(ColorScheme2.Silver);
                        newApplyToChrome = applyToChrome;
                        styleIndex = 1;
                        break;
                    case VisualStyle.Office2007Black:
                        if (applyToToolStrip)
                            ToolStripManager.Renderer = new FramePainter(ColorScheme2.Black);
                        newApplyToChrome = applyToChrome;
                        styleIndex = 2;
                        break;
                }


                // ThemeApplied is assigned only when the value actually differs.
                if (newApplyToChrome != ThemeApplied)
                {
                    ThemeApplied = newApplyToChrome;
                }


                // The frame is repainted only while the window is live and not being disposed.
                if (Created && !IsDisposed && !Disposing)
                {
                    RedrawFrame();
                }
            }
        }
        #endregion

        #region Shape Generation
        /// <summary>
        /// With a visible, bottom-docked status strip, both the top and bottom corners are rounded.
        /// Otherwise the top-only shape is used.
        /// </summary>
        private GraphicsPath GetWindowShape(Rectangle displayRect)
        {
            if (HasBottomStatusBar)
            {
                GraphicsPath path = new GraphicsPath();

                path.AddLine(displayRect.Left, displayRect.Bottom - 5, displayRect.Left, displayRect.Top + 4);
                path.AddLine(displayRect.Left, displayRect.Top + 4, displayRect.Left + 1, displayRect.Top + 2);
                path.AddLine(displayRect.Left + 1, displayRect.Top + 2, displayRect.Left + 2, displayRect.Top + 1);
                path.AddLine(displayRect.Left + 2, displayRect.Top + 1, displayRect.Left + 4, displayRect.Top);
                path.AddLine(displayRect.Left + 4, displayRect.Top, displayRect.Right - 5, displayRect.Top);
                path.AddLine(displayRect.Right - 5, displayRect.Top, displayRect.Right - 3, displayRect.Top + 1);
                path.AddLine(displayRect.Right - 3, displayRect.Top + 1, displayRect.Right - 2, displayRect.Top + 2);
                path.AddLine(displayRect.Right - 2, displayRect.Top + 2, displayRect.Right - 1, displayRect.Top + 4);
                path.AddLine(displayRect.Right - 1, displayRect.Top + 4, displayRect.Right - 1, displayRect.Bottom - 6);
                path.AddLine(displayRect.Right - 1, displayRect.Bottom - 6, displayRect.Right - 2, displayRect.Bottom - 5);
                path.AddLine(displayRect.Right - 2, displayRect.Bottom - 5, displayRect.Right - 3, displayRect.Bottom - 3);
                path.AddLine(displayRect.Right - 3, displayRect.Bottom - 3, displayRect.Right - 6, displayRect.Bottom - 1);
                path.AddLine(displayRect.Right - 6, displayRect.Bottom - 1, displayRect.Left + 4, displayRect.Bottom - 2);
                path.AddLine(displayRect.Left + 4, displayRect.Bottom - 2, displayRect.Left + 2, displayRect.Bottom - 3);
                path.AddLine(displayRect.Left + 2, displayRect.Bottom - 3, displayRect.Left + 1, displayRect.Bottom - 4);
                path.AddLine(displayRect.Left + 1, displayRect.Bottom - 4, displayRect.Left, displayRect.Bottom - 6);
                path.AddLine(displayRect.Left, displayRect.Bottom - 6, displayRect.Left, displayRect.Top + 4);

                return path;
            }
            else
            {
                return GetTopShape(displayRect);
            }
        }

        /// <summary>
        /// Builds an open path from the bottom-left, up to a corner stepped in over 4 pixels,
        /// across the top, and down the right side, so only the top corners are cut. It is used
        /// both as a pen outline and as a region shape.
        /// </summary>
        private GraphicsPath GetTopShape(Rectangle displayRect)
        {
            GraphicsPath path = new GraphicsPath();

            path.AddLine(displayRect.Left, displayRect.Bottom - 1, displayRect.Left, displayRect.Top + 4);
            path.AddLine(displayRect.Left, displayRect.Top + 4, displayRect.Left + 1, displayRect.Top + 2);
            path.AddLine(displayRect.Left + 1, displayRect.Top + 2, displayRect.Left + 2, displayRect.Top + 1);
            path.AddLine(displayRect.Left + 2, displayRect.Top + 1, displayRect.Left + 4, displayRect.Top);
            path.AddLine(displayRect.Left + 4, displayRect.Top, displayRect.Right - 5, displayRect.Top);
            path.AddLine(displayRect.Right - 5, displayRect.Top, displayRect.Right - 3, displayRect.Top + 1);
            path.AddLine(displayRect.Right - 3, displayRect.Top + 1, displayRect.Right - 2, displayRect.Top + 2);
            path.AddLine(displayRect.Right - 2, displayRect.Top + 2, displayRect.Right - 1, displayRect.Top + 4);
            path.AddLine(displayRect.Right - 1, displayRect.Top + 4, displayRect.Right - 1, displayRect.Bottom - 1);

            return path;
        }

        /// <summary>
        /// GetTopShape flipped vertically: open at the top, with the bottom corners cut.
        /// </summary>
        private GraphicsPath GetBottomShape(Rectangle displayRect)
        {
            GraphicsPath path = new GraphicsPath();

            path.AddLine(displayRect.Left, displayRect.Top, displayRect.Left, displayRect.Bottom - 4);
            path.AddLine(displayRect.Left, displayRect.Bottom - 4, displayRect.Left + 1, displayRect.Bottom - 2);
            path.AddLine(displayRect.Left + 1, displayRect.Bottom - 2, displayRect.Left + 2, displayRect.Bottom - 1);
            path.AddLine(displayRect.Left + 2, displayRect.Bottom - 1, displayRect.Left + 4, displayRect.Bottom);
            path.AddLine(displayRect.Left + 4, displayRect.Bottom, displayRect.Right - 5, displayRect.Bottom);
            path.AddLine(displayRect.Right - 5, displayRect.Bottom, displayRect.Right - 3, displayRect.Bottom - 1);
            path.AddLine(displayRect.Right - 3, displayRect.Bottom - 1, displayRect.Right - 2, displayRect.Bottom - 2);
            path.AddLine(displayRect.Right - 2, displayRect.Bottom - 2, displayRect.Right - 1, displayRect.Bottom - 4);
            path.AddLine(displayRect.Right - 1, displayRect.Bottom - 4, displayRect.Right - 1, displayRect.Top);

            return path;
        }

        #region Methods
        /// <summary>
        /// Borderless forms get null, which SetRegion turns into no clipping. A maximized window
        /// gets a plain rectangle without the side and bottom padding, with its top clipped by the
        /// side width. Other states get the rounded shape.
        /// </summary>
        private Region CreateRegion(Rectangle displayRect)
        {
            // No region for chrome-less forms
            if (FormBorderStyle == FormBorderStyle.None)
            {
                return null;
            }

            // Stores the state this region was built for, which PaintFrame compares against.
            windowState = GetWindowStateFromStyle();
            if (GetWindowStateFromStyle() == FormWindowState.Maximized)
            {
                Padding borderThickness = GetNonClientPadding();
                // For example, an 800×600 window with 4-pixel left, right and bottom padding gives
                // a rectangle at (4, 4) sized 792×592.
                Rectangle contentRectangle = new Rectangle(borderThickness.Left, borderThickness.Left,
                                                            Width - borderThickness.Horizontal,
                                                            Height - borderThickness.Left -
                                                            borderThickness.Bottom);
                return new Region(contentRectangle);
            }
            else
            {
                // Grows the rectangle by one, so the path points at Right - 1 and near Bottom fall
                // on the window's last pixel column and row instead of one inside.
                displayRect.Width += 1;
                displayRect.Height += 1;
                return new Region(GetWindowShape(displayRect));
            }
        }

        /// <summary>
        /// The new region is assigned before the old one is disposed. Callers hand over the region
        /// they pass.
        /// </summary>
        private void SetRegion(Region region)
        {
            // Use the new region
            Region oldRegion = Region;
            Region = region;

            // Dispose the old region
            if (oldRegion != null)
                oldRegion.Dispose();
        }

        /// <summary>
        /// Places the visible buttons as squares of side captionHeight in array order. They run
        /// leftward from the right border, or rightward from the left border in mirrored layout.
        /// Returns their total width plus captionOff, or 0 when none show. For example, top padding
        /// 30 and side padding 4 give captionHeight 24 and top 4, and three buttons take 72 + 2 =
        /// 74.
        /// </summary>
        private int LayoutButtons(Rectangle displayRect)
        {
            // Decide on the order to draw the caption buttons
            bool rightToLeft = (RightToLeft == RightToLeft.Yes) && RightToLeftLayout;

            // Calculate the size and starting position
            Padding borderThickness = GetNonClientPadding();
            // Updates the captionHeight field. PaintFrame's text area uses the same height.
            captionHeight = borderThickness.Top - borderThickness.Left - captionOff;
            int left = rightToLeft ? borderThickness.Left : (displayRect.Right - borderThickness.Right - captionHeight);
            int top = borderThickness.Top - captionOff - captionHeight;

            int sizeLive = 0;

            for (int index = 0; index < buttons.Length; index++)
            {
                // Must call this to reset button visibility
                buttons[index].UpdateVisibility(this);

                // Hidden buttons keep their old Bounds but take no space.
                if (buttons[index].Visible)
                {
                    buttons[index].Bounds = new Rectangle(left, top, captionHeight, captionHeight);

                    if (rightToLeft)
                        left += captionHeight;
                    else
                        left -= captionHeight;

                    sizeLive += captionHeight;
                }
            }

            // captionOff leaves a gap between the button row and the title text.
            if (sizeLive > 0)
                sizeLive += captionOff;

            return sizeLive;
        }

        /// <summary>
        /// Reads the style bits from the handle instead of WindowState. Minimized is checked before
        /// maximized.
        /// </summary>
        private FormWindowState GetWindowStateFromStyle()
        {
            uint style = NativeMethods.GetWindowLong(Handle, GWL_STYLE);
            if ((style & WS_MINIMIZE) != 0)
                return FormWindowState.Minimized;
            else if ((style & WS_MAXIMIZE) != 0)
                return FormWindowState.Maximized;
            else
                return FormWindowState.Normal;
        }

        /// <summary>
        /// Requires ShowIcon, a non-null Icon and a control box, and then only these three borders.
        /// Dialog and tool-window borders never show the icon.
        /// </summary>
        private bool ShowCaptionIcon()
        {
            if (ShowIcon && Icon != null && ControlBox)
            {
                switch (FormBorderStyle)
                {
                    case FormBorderStyle.FixedSingle:
                    case FormBorderStyle.Fixed3D:
                    case FormBorderStyle.Sizable:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the icon box and shrinks the given rectangle by the icon space: small icon width
        /// plus borderW on each side. Left-aligned layouts also move X past that space. For
        /// example, a 16-pixel icon in a 24-pixel box gives top (24 - 16) / 2 - 1 = 3 and a space
        /// of 20.
        /// </summary>
        private Rectangle GetIconRect(ref Rectangle displayRect)
        {
            Rectangle iconRect;

            // Calculate where the icon will be located
            Size iconSize = SystemInformation.SmallIconSize;

            int top = (displayRect.Height - iconSize.Height) / 2 - 1;

            // Calculate the space needed
            int iconSpace = iconSize.Width + (borderW * 2);

            // Is the icon aligned to the left or right?
            if (RightToLeft == RightToLeft.Yes && RightToLeftLayout)
            {
                iconRect = new Rectangle(displayRect.Right - iconSize.Width - borderW,
                                         displayRect.Y + top, iconSize.Width, iconSize.Height);
            }
            else
            {
                iconRect = new Rectangle(displayRect.X + borderW, displayRect.Y + top, iconSize.Width,
                                         iconSize.Height);

                // Adjust the available display area to take into account icon area
                displayRect.X += iconSpace;
            }

            // Remove the icon display space from remaining display area
            displayRect.Width -= iconSpace;

            return iconRect;
        }

        /// <summary>
        /// Uses the same condition as HasBottomStatusBar and returns 0 when no strip qualifies.
        /// </summary>
        private int GetStatusBarHeight()
        {
            if ((statusBar != null) && statusBar.Visible && (statusBar.Dock == DockStyle.Bottom))
                return statusBar.Height;
            else
                return 0;
        }

        private bool HasBottomStatusBar
        {
            get { return ((statusBar != null) && statusBar.Visible && (statusBar.Dock == DockStyle.Bottom)); }
        }

        /// <summary>
        /// Detaches both handlers before dropping the reference. A new delegate removes the old one
        /// because delegates to the same method and target compare equal.
        /// </summary>
        private void UnhookStatusBar()
        {
            if (statusBar != null)
            {
                statusBar.VisibleChanged -= new EventHandler(OnStatusBarVisibleChanged);
                statusBar.DockChanged -= new EventHandler(OnStatusBarDockChanged);
                statusBar = null;
            }
        }

        /// <summary>
        /// Recomputes the frame only when the strip's status as a bottom status bar differs from
        /// what the last paint saw.
        /// </summary>
        private void OnStatusBarDockChanged(object sender, EventArgs ce)
        {
            if (hasStatusBars != HasBottomStatusBar)
                ApplyFrameChange();
        }

        private void OnStatusBarVisibleChanged(object sender, EventArgs ce)
        {
            if (hasStatusBars != HasBottomStatusBar)
                ApplyFrameChange();
        }

        #endregion
        #endregion

    }
}

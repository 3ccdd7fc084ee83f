/*
 * Paints a dockable pane's caption bar with a gradient, a dot gripper, the caption text and up to
 * three small menu-style buttons (close, hide/pin, maximize). The constructor sizes the bar from
 * the manager's caption font and subscribes to system preference changes so the color scheme can
 * be reset, and Dispose removes that subscription. ApplyState picks a horizontal bar docked to the
 * top or a vertical bar docked to the left, and LayoutButtons, OnPaint and the gripper hit test
 * all branch on that choice. Button glyphs come from one image list shared by all instances and
 * are tinted through CaptionBase's shared active and inactive ImageAttributes, whose
 * black-to-text-color remap UpdateColorRemap rebuilds.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using Ui.Rendering;

namespace App.Docking
{
    /// <summary>
    /// Caption bar drawn in the Office 2003 look with a gripper and menu style buttons.
    /// </summary>
    public class Office2003Caption : CaptionBase
    {
        /// <summary>
        /// The gripper strip starts 3 pixels in and is 6 pixels wide, so both the move-cursor area
        /// and the start of the text end 9 pixels from the gripper edge.
        /// </summary>
        private const int GripOffset = 3;
        private const int GripWidth = 6;
        /// <summary>
        /// Size of each cell cut from the button bitmap; the buttons (14x13) are slightly larger
        /// than the glyphs they show.
        /// </summary>
        private const int ImageWidth = 12;
        private const int ImageHeight = 11;
        private const int ButtonWidth = 14;
        private const int ButtonHeight = 13;

        /// <summary>
        /// Loaded once by the static constructor and shared by every instance; the CaptionButton
        /// values index into it.
        /// </summary>
        private static ImageList _images;
        /// <summary>
        /// Each instance keeps its own size, recomputed from its caption font.
        /// </summary>
        private int _captionSize;

        /// <summary>
        /// True only when docked left or right with side captions allowed; it switches layout,
        /// painting, the gripper hit test and the gradient angle between the two orientations.
        /// </summary>
        private bool _vertical;
        /// <summary>
        /// Owned by this instance: disposed in Dispose and reset whenever system user preferences
        /// change.
        /// </summary>
        private ColorScheme _colors;

        static Office2003Caption()
        {
            // The bitmap is split into ImageWidth x ImageHeight cells, and the order of those
            // cells must match the CaptionButton enum.
            _images = ResourceLoader.LoadImageList(typeof(IdeCaptionBar),
                                                   "Crownwood.DotNetMagic.Resources.ImagesCaptionOffice2003.bmp",
                                                   new Size(ImageWidth, ImageHeight),
                                                   new Point(0, 0));
        }

        /// <summary>
        /// Initialize a new instance of the Office2003Caption class.
        /// </summary>
        public Office2003Caption(DockManager manager,
                                 PaneHost host,
                                 EventHandler closeHandler,
                                 EventHandler hideHandler,
                                 EventHandler maxHandler,
                                 DockOptions options)
            : base(manager, host, Size.Empty, closeHandler, hideHandler, maxHandler, options)
        {
            _colors = new ColorScheme();
            // _vertical must be set before ApplyFontMetrics, which picks its minimum size from it.
            _vertical = false;

            // Sets _captionSize and the initial square Size, then lays out whatever buttons
            // already exist.
            ApplyFontMetrics(manager.CaptionFont);

            // A static event holds a reference to this instance until Dispose removes the handler.
            SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
        }

        /// <summary>
        /// Gets the color scheme used for drawing.
        /// </summary>
        public ColorScheme Colors
        {
            get { return _colors; }
        }

        /// <summary>
        /// Apply a changed appearance property.
        /// </summary>
        public override void ApplyProperty(AppearanceKey key, object value)
        {
            // The base class handles the property first; this override only adds the size and tint
            // reactions below.
            base.ApplyProperty(key, value);

            switch (key)
            {
                case AppearanceKey.CaptionFont:
                    // A new font recomputes the caption size and lays the buttons out again.
                    ApplyFontMetrics((Font)value);
                    break;
                case AppearanceKey.ActiveTextColor:
                case AppearanceKey.InactiveTextColor:
                    // Rebuilds the shared remap tables so button glyphs take the new text colors.
                    UpdateColorRemap();
                    Invalidate();
                    break;
            }
        }

        /// <summary>
        /// Called when the window gains the focus.
        /// </summary>
        public override void OnGotFocusState()
        {
            // Focus changes only swap the buttons' image attributes here; the gradient and text
            // color are chosen again in OnPaint from ParentWindow.ContainsFocus.
            UpdateButtonImages();
            Invalidate();
        }

        /// <summary>
        /// Called when the window loses the focus.
        /// </summary>
        public override void OnLostFocusState()
        {
            UpdateButtonImages();
            Invalidate();
        }

        /// <summary>
        /// Set the caption text.
        /// </summary>
        public override void SetCaption(string caption)
        {
            Text = caption;
            Invalidate();
        }

        /// <summary>
        /// Adjust docking of the caption to the new state.
        /// </summary>
        public override void ApplyState(State state)
        {
            // Left and right docking become vertical only when the manager allows side captions;
            // any state not listed leaves orientation and Dock unchanged.
            switch (state)
            {
                case State.DockLeft:
                case State.DockRight:
                    if (this.DockManager.AllowSideCaptions)
                    {
                        _vertical = true;
                        Dock = DockStyle.Left;
                    }
                    else
                    {
                        _vertical = false;
                        Dock = DockStyle.Top;
                    }
                    break;
                case State.Floating:
                case State.DockTop:
                case State.DockBottom:
                    _vertical = false;
                    Dock = DockStyle.Top;
                    break;
            }

            // Floating windows never show the hide button; LayoutButtons reads this flag, so it
            // must be set before the layout call.
            HideButtonSuppressed = (ParentWindow.State == State.Floating);

            LayoutButtons();
            Invalidate();
        }

        /// <summary>
        /// Remove the caption size from the window size.
        /// </summary>
        public override void ShrinkWindowSize(Window window)
        {
            // A left-docked caption takes width, any other docking takes height; with _captionSize
            // 23 and left docking, a minimal width of 200 becomes 177.
            if ((window != null) && (Dock != DockStyle.None))
            {
                Size size = window.MinimalSize;

                if (Dock == DockStyle.Left)
                    size.Width -= _captionSize;
                else
                    size.Height -= _captionSize;

                window.MinimalSize = size;
            }
        }

        /// <summary>
        /// Add the caption size to the window size.
        /// </summary>
        public override void GrowWindowSize(Window window)
        {
            // Inverse of ShrinkWindowSize; a shrink and a grow made under different Dock values do
            // not cancel out.
            if ((window != null) && (Dock != DockStyle.None))
            {
                Size size = window.MinimalSize;

                if (Dock == DockStyle.Left)
                    size.Width += _captionSize;
                else
                    size.Height += _captionSize;

                window.MinimalSize = size;
            }
        }

        /// <summary>
        /// Gets the images used for the buttons.
        /// </summary>
        protected override ImageList Images
        {
            get { return _images; }
        }

        /// <summary>
        /// Release resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same instance method compares equal to the one added, so
                // this removes the constructor's subscription.
                SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
                // The color scheme belongs to this caption alone, so it is released here.
                _colors.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the MouseMove event.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The move cursor appears only while the containing form holds the focus.
            Form form = FindForm();

            // Horizontally the gripper covers x 0 to 8; vertically it covers the bottom 9 pixels,
            // so with Height 120 it is y greater than 111.
            if ((form != null) && form.ContainsFocus)
            {
                // Show the move cursor over the gripper
                if ((!_vertical && (e.X < GripOffset + GripWidth)) ||
                    (_vertical && (e.Y > Height - GripOffset - GripWidth)))
                    Cursor = Cursors.SizeAll;
                else
                    Cursor = Cursors.Default;
            }
            else
                Cursor = Cursors.Default;

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Raises the MouseLeave event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Resets the cursor so SizeAll does not stay after the mouse leaves over the gripper.
            Cursor = Cursors.Default;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Map the black of the button images to the text colors.
        /// </summary>
        protected override void UpdateColorRemap()
        {
            // The glyphs are drawn in black, and each map turns pure black into a text color. Both
            // attribute objects are static on CaptionBase, so this change affects every caption
            // that shares them.
            ColorMap activeMap = new ColorMap();
            ColorMap inactiveMap = new ColorMap();

            activeMap.OldColor = Color.Black;
            activeMap.NewColor = this.DockManager.ActiveTextColor;
            inactiveMap.OldColor = Color.Black;
            inactiveMap.NewColor = this.DockManager.InactiveTextColor;

            CaptionBase.ActiveAttributes.SetRemapTable(new ColorMap[] { activeMap }, ColorAdjustType.Bitmap);
            CaptionBase.InactiveAttributes.SetRemapTable(new ColorMap[] { inactiveMap }, ColorAdjustType.Bitmap);
        }

        /// <summary>
        /// Apply size and style to the maximize button.
        /// </summary>
        protected override void ApplyButtonStyle()
        {
            // The button starts with the inactive tint, then UpdateButtonImages picks the tint
            // that matches the current focus.
            if (MaxButton != null)
            {
                MaxButton.Size = new Size(ButtonWidth, ButtonHeight);
                MaxButton.Style = VisualStyle.MenuItem;
                MaxButton.ImageAttributes = CaptionBase.InactiveAttributes;
                UpdateButtonImages();
                Invalidate();
            }
        }

        /// <summary>
        /// Show the pin image that matches the pinned state.
        /// </summary>
        protected override void UpdatePinImage()
        {
            // Pinned shows the Pin glyph and unpinned shows Restore; HideButton must already
            // exist, and LayoutButtons calls this only after showing it.
            if (PushPinned)
                HideButton.Image = Images.Images[(int)CaptionButton.Pin];
            else
                HideButton.Image = Images.Images[(int)CaptionButton.Restore];
        }

        /// <summary>
        /// Show or hide the maximize button and pick its image.
        /// </summary>
        protected override void UpdateAutoHideButton()
        {
            // Needs both the button and MaxInterface. Visible is checked first so Show and Hide
            // run only on a real change.
            if ((MaxButton != null) && (MaxInterface != null))
            {
                bool available = MaxInterface.IsMaximizeAvailable();

                if (!available)
                {
                    if (MaxButton.Visible)
                        MaxButton.Hide();
                }
                else
                {
                    bool maximized = MaxInterface.IsWindowMaximized(ParentWindow);

                    if (!MaxButton.Visible)
                        MaxButton.Show();

                    // The glyph toggles: a maximized window shows Minimize, any other shows
                    // Maximize.
                    if (maximized)
                        MaxButton.Image = Images.Images[(int)CaptionButton.Minimize];
                    else
                        MaxButton.Image = Images.Images[(int)CaptionButton.Maximize];
                }
            }
        }

        /// <summary>
        /// Update button image colors to reflect the focus state.
        /// </summary>
        protected void UpdateButtonImages()
        {
            if (ParentWindow != null)
            {
                // SubtleFocus keeps the inactive tint even while the window holds the focus.
                ImageAttributes attributes = (ParentWindow.ContainsFocus && !this.DockManager.SubtleFocus) ? CaptionBase.ActiveAttributes
                                                                                                             : CaptionBase.InactiveAttributes;

                // CloseButton is used without a null check, unlike the hide and maximize buttons.
                CloseButton.ImageAttributes = attributes;
                CloseButton.Invalidate();

                if (HideButton != null)
                {
                    HideButton.ImageAttributes = attributes;
                    HideButton.Invalidate();
                }

                if (MaxButton != null)
                {
                    MaxButton.ImageAttributes = attributes;
                    MaxButton.Invalidate();
                }
            }
        }

        /// <summary>
        /// Position the buttons within the caption.
        /// </summary>
        protected override void LayoutButtons()
        {
            if (_vertical)
            {
                // Vertical: buttons are centered across the width and stacked down from y 3, one
                // ButtonHeight apart. With Width 23, x = (23 - 14) / 2 + 1 = 5, close sits at y 3,
                // hide at 16 and maximize at 29.
                int x = (Width - ButtonWidth) / 2 + 1;
                int y = 3;

                if (ShowCloseButton)
                {
                    CloseButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
                    CloseButton.Anchor = AnchorStyles.Top;
                    CloseButton.Show();
                    y += ButtonHeight;
                }
                else
                    CloseButton.Hide();

                if (ShowHideButton && !HideButtonSuppressed)
                {
                    HideButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
                    HideButton.Anchor = AnchorStyles.Top;
                    HideButton.Show();
                    y += ButtonHeight;
                    UpdatePinImage();
                }
                else
                    HideButton.Hide();

                // The maximize button takes the next slot, but UpdateAutoHideButton decides
                // whether it shows.
                if (MaxButton != null)
                {
                    MaxButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
                    MaxButton.Anchor = AnchorStyles.Top;
                    UpdateAutoHideButton();
                }
            }
            else
            {
                // Horizontal: the rightmost button sits 3 pixels from the edge and each later one
                // steps left by ButtonWidth, centered vertically. With Width 200 and Height 23:
                // close at x 183, hide at 169, maximize at 155, all at y 5.
                int x = Width - ButtonWidth - 3;
                int y = (Height - ButtonHeight) / 2;

                if (ShowCloseButton)
                {
                    CloseButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
                    CloseButton.Anchor = AnchorStyles.Right;
                    CloseButton.Show();
                    x -= ButtonWidth;
                }
                else
                    CloseButton.Hide();

                if (ShowHideButton && !HideButtonSuppressed)
                {
                    HideButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
                    HideButton.Anchor = AnchorStyles.Right;
                    HideButton.Show();
                    x -= ButtonWidth;
                    UpdatePinImage();
                }
                else
                    HideButton.Hide();

                if (MaxButton != null)
                {
                    MaxButton.SetBounds(x, y, ButtonWidth, ButtonHeight);
                    MaxButton.Anchor = AnchorStyles.Right;
                    UpdateAutoHideButton();
                }
            }
        }

        /// <summary>
        /// Create the maximize button.
        /// </summary>
        protected override void CreateMainButton()
        {
            // The maximize button is only created here; it is not added to Controls in this
            // method.
            MaxButton = this.DockManager.Factory.CreateOfficeButton(this);
        }

        /// <summary>
        /// Create the close and hide buttons.
        /// </summary>
        protected override void CreateButtons()
        {
            // The guard keeps a second call from replacing existing buttons, while
            // base.CreateButtons still runs on every call.
            if (CloseButton == null)
            {
                CloseButton = this.DockManager.Factory.CreateOfficeButton(this);
                CloseButton.Image = Images.Images[(int)CaptionButton.Close];
                CloseButton.Style = VisualStyle.MenuItem;

                HideButton = this.DockManager.Factory.CreateOfficeButton(this);
                HideButton.Image = Images.Images[(int)CaptionButton.Restore];
                HideButton.Style = VisualStyle.MenuItem;

                CloseButton.Size = new Size(ButtonWidth, ButtonHeight);
                HideButton.Size = new Size(ButtonWidth, ButtonHeight);

                CloseButton.Anchor = AnchorStyles.Right;
                HideButton.Anchor = AnchorStyles.Right;

                // Initial positions use the square caption size; LayoutButtons later sets the
                // final bounds.
                CloseButton.Location = new Point(_captionSize - ButtonWidth - 3, (_captionSize - ButtonHeight) / 2);
                HideButton.Location = new Point(_captionSize - 22, (_captionSize - ButtonHeight) / 2);

                CloseButton.ImageAttributes = CaptionBase.InactiveAttributes;
                HideButton.ImageAttributes = CaptionBase.InactiveAttributes;

                Controls.Add(CloseButton);
                Controls.Add(HideButton);
            }

            base.CreateButtons();
        }

        /// <summary>
        /// Recalculate the caption size from the font.
        /// </summary>
        protected void ApplyFontMetrics(Font font)
        {
            // A font height of 13.5 gives (int)13.5 + 10 = 23. The floor is 15 when vertical and
            // 14 (ButtonWidth) when horizontal.
            _captionSize = (int)font.GetHeight() + 10;

            int minimum = _vertical ? 15 : ButtonWidth;

            if (_captionSize < minimum)
                _captionSize = minimum;

            // The size is square; docking then stretches the other dimension to fill the parent.
            Size = new Size(_captionSize, _captionSize);

            LayoutButtons();
            Invalidate();
        }

        /// <summary>
        /// Raises the PaintBackground event.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Refreshes button visibility and tint on every paint, so each paint reflects the
            // current maximize availability and focus.
            UpdateAutoHideButton();
            UpdateButtonImages();

            Color startColor;
            Color endColor;
            Color textColor;

            bool focused = false;
            if (ParentWindow != null)
                focused = ParentWindow.ContainsFocus;

            // When focused, colors come from the scheme by default, or else from light and dark
            // shades of ActiveColor; SubtleFocus keeps the inactive text color.
            if (focused)
            {
                if (this.DockManager.DefaultActiveColors)
                {
                    startColor = _colors.StyledLowShadeAlt;
                    endColor = _colors.StyledHighlightBis;
                }
                else
                {
                    startColor = ControlPaint.Light(this.DockManager.ActiveColor);
                    endColor = ControlPaint.Dark(this.DockManager.ActiveColor);
                }

                if (this.DockManager.SubtleFocus)
                    textColor = this.DockManager.InactiveTextColor;
                else
                    textColor = this.DockManager.ActiveTextColor;
            }
            else
            {
                // When unfocused, the scheme colors or light and dark shades of BackColor are
                // used, always with the inactive text color.
                if (this.DockManager.DefaultBackColor)
                {
                    startColor = _colors.StyledLowShade;
                    endColor = _colors.StyledHighlightAlt;
                }
                else
                {
                    startColor = ControlPaint.Light(this.DockManager.BackColor);
                    endColor = ControlPaint.Dark(this.DockManager.BackColor);
                }

                textColor = this.DockManager.InactiveTextColor;
            }

            // A LinearGradientBrush cannot be built on a zero-width or zero-height rectangle, so
            // painting the background is skipped then.
            if ((ClientRectangle.Width > 0) && (ClientRectangle.Height > 0))
            {
                // The angle 0 runs the gradient across the width for a vertical bar, and 90 runs
                // it down the height for a horizontal one.
                using (LinearGradientBrush backBrush = new LinearGradientBrush(ClientRectangle, startColor, endColor, _vertical ? 0f : 90f))
                {
                    // A sigma bell with focus 1 and scale 1 puts the full end color at the far
                    // edge and fades back toward the start color.
                    backBrush.SetSigmaBellShape(1f, 1f);
                    e.Graphics.FillRectangle(backBrush, ClientRectangle);
                }
            }

            Size clientSize = ClientSize;

            if (_vertical)
            {
                // The bottom ButtonWidth + 3 pixels are kept out of the text area, and the gripper
                // is drawn at the bottom of what remains.
                Rectangle textRect = new Rectangle(0, 0, clientSize.Width + 1, clientSize.Height - ButtonWidth - 3);

                // Gripper at the bottom end
                MenuPainter.DrawDotGrip(e.Graphics, VisualStyle.MenuItem,
                                        new Rectangle(textRect.X, textRect.Bottom - GripOffset - GripWidth, textRect.Width, GripWidth),
                                        _colors.StyledHighlightTri, _colors.StyledLowShadeBis, false);

                // Reserves 15 pixels at the bottom for the gripper and trims 1 pixel from each
                // side.
                textRect.Height -= 15;
                textRect.X += 1;
                textRect.Width -= 2;

                // Each visible button pushes the top of the text down by ButtonWidth, matching the
                // stack LayoutButtons builds from the top.
                if (ShowCloseButton)
                {
                    textRect.Y += ButtonWidth;
                    textRect.Height -= ButtonWidth;
                }

                if (ShowHideButton && !HideButtonSuppressed)
                {
                    textRect.Y += ButtonWidth;
                    textRect.Height -= ButtonWidth;
                }

                if ((MaxButton != null) && MaxInterface.IsMaximizeAvailable())
                {
                    textRect.Y += ButtonWidth;
                    textRect.Height -= ButtonWidth;
                }

                using (StringFormat format = new StringFormat())
                {
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    // DirectionVertical turns the text to run along the height, and NoWrap with
                    // EllipsisCharacter trims long captions instead of wrapping them.
                    format.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;

                    using (Brush textBrush = new SolidBrush(textColor))
                        GdiHelpers.DrawUpsideDownText(e.Graphics, Text, this.DockManager.CaptionFont, textRect, textBrush, format);
                }
            }
            else
            {
                // The right ButtonWidth + 3 pixels are excluded, and the gripper occupies the left
                // 9 pixels.
                Rectangle textRect = new Rectangle(0, 0, clientSize.Width - ButtonWidth - 3, clientSize.Height + 1);

                // Gripper at the left end
                MenuPainter.DrawDotGrip(e.Graphics, VisualStyle.MenuItem,
                                        new Rectangle(textRect.X + GripOffset, textRect.Y, GripWidth, textRect.Height),
                                        _colors.StyledHighlightTri, _colors.StyledLowShadeBis, true);

                // Moving X without narrowing Width keeps the right edge unchanged by the gripper.
                textRect.X += GripOffset + GripWidth;
                textRect.Y += 1;
                textRect.Height -= 2;

                // Each visible button removes ButtonWidth. With Width 200 and all three buttons
                // shown, the width goes 183 to 141, so the text spans x 9 to 150.
                if (ShowCloseButton)
                    textRect.Width -= ButtonWidth;

                if (ShowHideButton && !HideButtonSuppressed)
                    textRect.Width -= ButtonWidth;

                if ((MaxButton != null) && MaxInterface.IsMaximizeAvailable())
                    textRect.Width -= ButtonWidth;

                using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
                {
                    // Right-to-left controls align the caption to the far side.
                    format.Alignment = (RightToLeft == RightToLeft.Yes) ? StringAlignment.Far : StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.FormatFlags = StringFormatFlags.NoWrap;

                    using (Brush textBrush = new SolidBrush(textColor))
                        e.Graphics.DrawString(Text, this.DockManager.CaptionFont, textBrush, textRect, format);
                }
            }

            // Forces an immediate repaint of the close button over the freshly painted background.
            CloseButton.Refresh();
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only resets the scheme, so the next paint picks up the new system colors.
            _colors.Reset();
        }

        /// <summary>
        /// Indexes into the shared image list, so the values must match the cell order of the
        /// bitmap.
        /// </summary>
        private enum CaptionButton
        {
            Close = 0,
            Minimize = 1,
            Maximize = 2,
            Restore = 3,
            Pin = 4
        }
    }
}

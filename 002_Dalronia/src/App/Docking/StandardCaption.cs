/*
 * Paints a caption bar whose background is a system highlight gradient when focused and a flat
 * blend of the control colors otherwise, with transparent IDE-style buttons. It overrides fixed
 * padding and offset values and creates the buttons, while their placement is not done here.
 * Button tint follows focus through CaptionBase's shared active and inactive ImageAttributes.
 * OnPaint fills the background, draws the text in a rectangle reduced by each visible button's
 * width plus ButtonSpacing, and then draws a border on three sides.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Ui.Rendering;

namespace App.Docking
{
    /// <summary>
    /// Caption bar drawn with a simple gradient and IDE style buttons.
    /// </summary>
    public class StandardCaption : IdeCaptionBar
    {
        /// <summary>
        /// Size given to the maximize button; the close and hide buttons are not resized here.
        /// </summary>
        private const int ButtonWidth = 14;
        private const int ButtonHeight = 13;

        /// <summary>
        /// Initialize a new instance of the StandardCaption class.
        /// </summary>
        public StandardCaption(DockManager manager,
                               PaneHost host,
                               EventHandler closeHandler,
                               EventHandler hideHandler,
                               EventHandler maxHandler,
                               DockOptions options)
            : base(manager, host, closeHandler, hideHandler, maxHandler, options)
        {
        }

        /// <summary>
        /// Horizontal padding around the buttons.
        /// </summary>
        public override int PaddingX
        {
            // Fixed layout values returned as overrides; this class never reads them itself.
            get { return 3; }
        }

        /// <summary>
        /// Vertical padding around the buttons.
        /// </summary>
        public override int PaddingY
        {
            get { return 0; }
        }

        /// <summary>
        /// Offset of the first button.
        /// </summary>
        public override int StartOffset
        {
            get { return 1; }
        }

        /// <summary>
        /// Apply size and style to the maximize button.
        /// </summary>
        protected override void SetupAutoHideButton()
        {
            if (MaxButton != null)
            {
                // The button starts with the inactive tint, then UpdateButtonColors applies the
                // tint for the current focus.
                MaxButton.Size = new Size(ButtonWidth, ButtonHeight);
                MaxButton.Style = VisualStyle.Button2;
                MaxButton.ImageAttributes = CaptionBase.InactiveAttributes;
                UpdateButtonColors();
                Invalidate();
            }
        }

        /// <summary>
        /// Create the maximize button.
        /// </summary>
        protected override void CreateMainButton()
        {
            // A transparent back color lets the caption gradient show behind the button.
            MaxButton = this.DockManager.Factory.CreateIdeButton(this);
            MaxButton.BackColor = Color.Transparent;
        }

        /// <summary>
        /// Create the close and hide buttons.
        /// </summary>
        protected override void CreateButtons()
        {
            // Fresh close and hide buttons are created on every call, then the base class finishes
            // their setup.
            CloseButton = this.DockManager.Factory.CreateIdeButton(this);
            CloseButton.BackColor = Color.Transparent;
            HideButton = this.DockManager.Factory.CreateIdeButton(this);
            HideButton.BackColor = Color.Transparent;
            base.CreateButtons();
        }

        /// <summary>
        /// Update button image colors to reflect the focus state.
        /// </summary>
        protected override void UpdateButtonColors()
        {
            if (ParentWindow != null)
            {
                // No SubtleFocus check is made here, so a focused window always gets the active
                // tint.
                ImageAttributes attributes = ParentWindow.ContainsFocus ? CaptionBase.ActiveAttributes
                                                                        : CaptionBase.InactiveAttributes;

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
        /// Raises the Paint event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            bool focused = false;
            if (ParentWindow != null)
                focused = ParentWindow.ContainsFocus;

            // Both the base image update and this class's tint update run on every paint before
            // anything is drawn.
            UpdateButtonImages();
            UpdateButtonColors();

            using (SolidBrush activeBrush = new SolidBrush(this.DockManager.ActiveTextColor))
            using (SolidBrush inactiveBrush = new SolidBrush(this.DockManager.InactiveTextColor))
            {
                Color startColor;
                Color endColor;

                if (focused)
                {
                    // When focused, a light highlight shades to the full system highlight; when
                    // unfocused, an equal mix of Control and ControlDark is used for both ends,
                    // giving a flat fill.
                    startColor = ControlPaint.Light(SystemColors.Highlight);
                    endColor = SystemColors.Highlight;
                }
                else
                {
                    startColor = ColorHelper.MixColors(SystemColors.Control, 0.5f, SystemColors.ControlDark, 0.5f);
                    endColor = startColor;
                }

                // The angle 0 runs the gradient across the width when docked left, and 90 runs it
                // down the height otherwise.
                using (LinearGradientBrush backBrush = new LinearGradientBrush(new Rectangle(-1, -1, Width + 1, Height + 1),
                                                                               startColor, endColor,
                                                                               IsDockedLeft ? 0f : 90f))
                {
                    e.Graphics.FillRectangle(backBrush, ClientRectangle);
                }

                // The text color follows the same focus test as the background.
                Brush textBrush = focused ? activeBrush : inactiveBrush;
                Rectangle textRect = ClientRectangle;

                using (StringFormat format = new StringFormat(StringFormatFlags.NoClip))
                {
                    format.Alignment = (RightToLeft == RightToLeft.Yes) ? StringAlignment.Far : StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.FormatFlags = StringFormatFlags.NoWrap;

                    if (IsDockedLeft)
                    {
                        // For left docking the text runs vertically, and each visible button's
                        // width plus ButtonSpacing is taken from the top of the text area.
                        textRect.Height -= ButtonSpacing;
                        textRect.X += 1;
                        textRect.Width -= 2;
                        textRect.Y += CloseButton.Width + ButtonSpacing;
                        textRect.Height -= CloseButton.Width + ButtonSpacing;

                        if (ShowCloseButton)
                        {
                            textRect.Y += CloseButton.Width + ButtonSpacing;
                            textRect.Height -= CloseButton.Width + ButtonSpacing;
                        }

                        if (ShowHideButton && !HideButtonSuppressed)
                        {
                            textRect.Y += HideButton.Width + ButtonSpacing;
                            textRect.Height -= HideButton.Width + ButtonSpacing;
                        }

                        if (MaxButton != null && MaxInterface.IsMaximizeAvailable())
                        {
                            textRect.Y += MaxButton.Width + ButtonSpacing;
                            textRect.Height -= MaxButton.Width + ButtonSpacing;
                        }

                        // DirectionVertical is added to the flags only in this branch, so
                        // horizontal text keeps NoWrap alone.
                        format.FormatFlags |= StringFormatFlags.DirectionVertical;

                        GdiHelpers.DrawUpsideDownText(e.Graphics, Text, this.DockManager.CaptionFont, textRect, textBrush, format);
                    }
                    else
                    {
                        // Horizontal text starts ButtonSpacing in, and each visible button removes
                        // its width plus ButtonSpacing; with 14-pixel buttons and all three shown,
                        // the width drops by 42 + 3 * ButtonSpacing.
                        textRect.X += ButtonSpacing;
                        textRect.Y += 1;
                        textRect.Height -= 2;

                        if (ShowCloseButton)
                            textRect.Width -= CloseButton.Width + ButtonSpacing;

                        if (ShowHideButton && !HideButtonSuppressed)
                            textRect.Width -= HideButton.Width + ButtonSpacing;

                        if (MaxButton != null && MaxInterface.IsMaximizeAvailable())
                            textRect.Width -= MaxButton.Width + ButtonSpacing;

                        e.Graphics.DrawString(Text, this.DockManager.CaptionFont, textBrush, textRect, format);
                    }
                }

                // The border leaves the right edge open when docked left and leaves the bottom
                // edge open otherwise.
                if (IsDockedLeft)
                {
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, Height);
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
                }
                else
                {
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
                    e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, 0, Height);
                    e.Graphics.DrawLine(SystemPens.ControlDark, Width - 1, 0, Width - 1, Height - 1);
                }
            }

            // Forces an immediate repaint of the close button on top of the freshly drawn caption.
            CloseButton.Refresh();
        }
    }
}

/*
 * Draws a status bar cell from an optional image and single-line text, arranged by the Alignment
 * setting. Each property change is reported through its own event so an owner can lay the cell out
 * again. Text colour and rendering follow the Style of the PanelBar found as the parent's parent.
 * ContentWidth measures text plus image width for callers that size the panel. Many inherited
 * layout and scrolling properties are declared again as plain pass-throughs hidden from the
 * designer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
    /// <summary>
    /// A panel class specifically for use inside a StatusBar
    /// </summary>
    [ToolboxItem(false)]
    internal class StatusPanel : System.Windows.Forms.Panel
    {
        // Public variables
        public event System.EventHandler WidthChanged;
        public event System.EventHandler BorderChanged;
        public event System.EventHandler AlignmentChanged;
        public event System.EventHandler ImageChanged;
        public event System.EventHandler AutoSizeChanged;
        public event System.Windows.Forms.PaintEventHandler CustomBackgroundPaint;

        #region Instance variables
        private Image image;
        private int requestedWidth;
        private System.Drawing.StringAlignment alignment;
        private System.Windows.Forms.StatusBarPanelAutoSize panelAutoSize;
        private BorderStyle2 border;
        /// <summary>
        /// True from construction until Border is next assigned, since the Border setter always
        /// clears it.
        /// </summary>
        private bool isBorderDefault;
        /// <summary>
        /// Kept apart from the control's own visibility; see the Visible property.
        /// </summary>
        private bool visible;
        #endregion

        public StatusPanel()
        {
            // Setup double buffering optimized redraw style
            SetStyle(System.Windows.Forms.ControlStyles.UserPaint | 
                     System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | 
                     System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer 
                     , true);

            // Always on
            visible = true;

            // Instance fields
            ResetImage();

            // Set defaults
            ResetAutoSize();
            // Each Reset call goes through its property setter, giving a width of 100, a Solid
            // border, Near alignment, no auto-size and no image, and raising change events to any
            // handlers already attached.
            ResetAlignment();
            ResetWidth();
            // ResetBorder uses the Border setter, which clears isBorderDefault, so the flag has to
            // be set to true after this call or a fresh panel would report a non-default border.
            ResetBorder();

            // Enable interations
            isBorderDefault = true;
        }

        [Browsable(false)]
        public bool Visible
        {
            get{return visible;}
            // Only stores the flag and raises VisibleChanged when the value differs; the setter
            // itself does not assign base.Visible.
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnVisibleChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This and the following pass-through properties forward straight to the base Panel and
        /// differ only in being hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Size Size 
        { 
            get{return base.Size;}
            set{base.Size = value;}
        }
        
        [Browsable(false)]
        public System.Drawing.Point Location 
        { 
            get{return base.Location;}
            set{base.Location = value;}
        }
        
        [Browsable(false)]
        public System.Windows.Forms.DockStyle Dock 
        { 
            get{return base.Dock;}
            set{base.Dock = value;}
        }
        
        [Browsable(false)]
        public System.Windows.Forms.RightToLeft RightToLeft
        {
            get{return base.RightToLeft;}
            set{base.RightToLeft = value;}
        }

        [Browsable(false)]
        public bool TabStop
        {
            get{return base.TabStop;}
            set{base.TabStop = value;}
        }

        /// <summary>
        /// Text stays browsable; the setter ignores an unchanged value and calls OnTextChanged
        /// after storing a new one.
        /// </summary>
        [Browsable(true)]
        public string Text
        {
            get{return base.Text;}
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    OnTextChanged(System.EventArgs.Empty);
                }
            }
        }

        [Browsable(false)]
        public int TabIndex
        {
            get{return base.TabIndex;}
            set{base.TabIndex = value;}
        }

        [Browsable(false)]
        public System.Windows.Forms.BorderStyle BorderStyle
        {
            get{return base.BorderStyle;}
            set{base.BorderStyle = value;}
        }

        [Browsable(false)]
        public System.Windows.Forms.ScrollableControl.DockPaddingEdges DockPadding
        {
            get{return base.DockPadding;}
        }
        
        [Browsable(false)]
        public System.Windows.Forms.AnchorStyles Anchor
        {
            get{return base.Anchor;}
            set{base.Anchor = value;}
        }

        [Browsable(false)]
        public bool AutoScroll
        {
            get{return base.AutoScroll;}
            set{base.AutoScroll = value;}
        }
        
        [Browsable(false)]
        public System.Drawing.Size AutoScrollMinSize
        {
            get{return base.AutoScrollMinSize;}
            set{base.AutoScrollMinSize = value;}
        }
        
        [Browsable(false)]
        public Size AutoScrollMargin
        {
            get{return base.AutoScrollMargin;}
            set{base.AutoScrollMargin = value;}
        }

        [DefaultValue(100)]
        [Category("Appearance")]
        [Description("Requested width of the panel.")]
        public int RequestedWidth
        {
            get{return requestedWidth;}
            set
            {
                // WidthChanged is raised only when the requested width actually changes.
                if (requestedWidth != value) 
                {
                    requestedWidth = value;
                    OnWidthChanged();
                }
            }
        }

        public void ResetWidth()
        {
            RequestedWidth = 100;
        }

        [DefaultValue(typeof(BorderStyle2), "Solid")]
        [Description("Determine how the panel border is drawn."), Category("Appearance")]
        public BorderStyle2 Border
        {
            get {return border;}
            // Unlike the other setters, this raises BorderChanged even for an unchanged value and
            // always marks the border as no longer default.
            set
            {
                border = value;
                isBorderDefault = false;
                OnBorderChanged();
            }
        }

        public void ResetBorder()
        {
            this.Border = BorderStyle2.Solid;
        }

        [DefaultValue(typeof(System.Drawing.StringAlignment), "Near")]
        [Description("Determine how panel elements are drawn."), Category("Appearance")]
        public StringAlignment Alignment
        {
            get{return alignment;}
            set
            {
                if (alignment != value)
                {
                    alignment = value;
                    OnAlignmentChanged();
                }
            }
        }

        public void ResetAlignment()
        {
            Alignment = StringAlignment.Near;
        }

        [DefaultValue(typeof(System.Windows.Forms.StatusBarPanelAutoSize), "None")]
        [Description("Policy for sizing the panel width."), Category("Appearance")]
        public System.Windows.Forms.StatusBarPanelAutoSize PanelAutoSize
        {
            get{return panelAutoSize;}
            set
            {
                if (panelAutoSize != value)
                {
                    panelAutoSize = value;
                    OnAutoSizeChanged();
                }
            }
        }

        public void ResetAutoSize()
        {
            PanelAutoSize = System.Windows.Forms.StatusBarPanelAutoSize.None;
        }

        [DefaultValue(null)]
        [Description("Image to draw inside panel."), Category("Appearance")]
        public Image Image
        {
            get{return image;}
            set
            {
                // Compared by reference, so assigning the same Image instance raises no
                // ImageChanged.
                if (image != value)
                {
                    image = value;
                    OnImageChanged();
                }
            }
        }

        public void ResetImage()
        {
            Image = null;
        }

        protected override void OnResize(EventArgs e)
        {
            // Invalidated on resize because every layout in OnPaint depends on Width and Height.
            Invalidate();
            base.OnResize(e);
        }

        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // Handlers run after the base background, so they paint over it.
            if (CustomBackgroundPaint != null)
                CustomBackgroundPaint(this, e);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);

            // offset is the next free x position and remaining the width still unused, both
            // starting from the full panel.
            int offset = 0;
            int remaining = this.Width;

            switch(alignment) 
            {
                case System.Drawing.StringAlignment.Near:
                    // Need to draw image?
                    if (Image != null)
                    {
                        // Centres the image vertically: a 16-pixel image in a 20-pixel panel is
                        // drawn at y = 2.
                        int imageOffset = (Height - Image.Height) / 2;
                        e.Graphics.DrawImage(Image, offset, imageOffset);
                        offset += Image.Width;
                        remaining -= Image.Width;
                    }

                    // Need to draw any text?
                    if (remaining > 0)
                    {
                        // Text gets the space to the right of the image; nothing is drawn when the
                        // image takes the whole width or more.
                        DrawText(e.Graphics, offset, remaining);
                    }
                    break;

                case System.Drawing.StringAlignment.Center:
                    int textWidth = MeasureTextWidth(e.Graphics);

                    int totalWidth = textWidth;
                    if (Image != null)
                        totalWidth += Image.Width;

                    // Centres image and text as one block, clamped at the left edge: Width 200,
                    // text 60 and image 16 give start (200 - 76) / 2 = 62, the image at 62 and the
                    // text from 78 with 122 pixels.
                    int start = (Width - totalWidth) / 2;
                    
                    if (start < 0)
                        start = 0;

                    if (Image != null)
                    {
                        int imageOffset = (Height - Image.Height) / 2;
                        e.Graphics.DrawImage(Image, start, imageOffset);
                        start += Image.Width;
                    }

                    // The text box runs to the right edge with Near format, so the text begins
                    // right after the image instead of being centred a second time.
                    DrawText(e.Graphics, start, Width - start);
                    break;

                case System.Drawing.StringAlignment.Far:
                    int farTextWidth = MeasureTextWidth(e.Graphics);
                    
                    // Text sits flush right with the image just left of it; an empty Text skips
                    // the text step and puts the image against the right edge.
                    if ((farTextWidth > 0) && (remaining > 0))
                    {
                        if (Image != null)
                        {
                            // The text width is capped so the image still fits: Width 200, text 60
                            // and image 16 draw the text at 140 and the image at 124.
                            int limit = remaining - Image.Width;
                            if (farTextWidth > limit)
                                farTextWidth = limit;
                        }
                        else if (farTextWidth > remaining)
                            farTextWidth = remaining;

                        DrawText(e.Graphics, remaining - farTextWidth, farTextWidth);
                        remaining -= farTextWidth;
                    }

                    if (Image != null)
                    {
                        int imageOffset = (Height - Image.Height) / 2;
                        e.Graphics.DrawImage(Image, remaining - Image.Width, imageOffset);
                    }

                    break;
            }
        }

        /// <summary>
        /// The change raisers are virtual so subclasses can extend them; a null event means no
        /// subscribers and nothing is raised.
        /// </summary>
        protected virtual void OnWidthChanged()
        {
            if(WidthChanged != null)
                WidthChanged(this, System.EventArgs.Empty);
        }
        
        protected virtual void OnBorderChanged()
        {
            if(BorderChanged != null)
                BorderChanged(this, System.EventArgs.Empty);
        }
        
        protected virtual void OnAlignmentChanged()
        {
            if(AlignmentChanged != null)
                AlignmentChanged(this, System.EventArgs.Empty);
        }
        
        protected virtual void OnImageChanged()
        {
            if(ImageChanged != null)
                ImageChanged(this, System.EventArgs.Empty);
        }
        
        protected virtual void OnAutoSizeChanged()
        {
            if(AutoSizeChanged != null)
                AutoSizeChanged(this, System.EventArgs.Empty);
        }
        
        /// <summary>
        /// Lets the owner tell whether Border still holds the value set by the constructor.
        /// </summary>
        internal bool IsBorderDefault 
        { 
            get{return isBorderDefault;}
        }

        private void DrawText(Graphics g, int x, int width)
        {
            // Is there something to draw?
            if ((Text != null) && (Text.Length > 0))
            {
                // Single line, vertically centred, and trimmed with an ellipsis when the box is
                // too narrow.
                System.Drawing.StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.FitBlackBox;
                
                // Center is never set here, because OnPaint already computes a centred x; only Far
                // needs right alignment within the box.
                if (Alignment == System.Drawing.StringAlignment.Far)
                    stringFormat.Alignment = StringAlignment.Far;
                else
                    stringFormat.Alignment = StringAlignment.Near;
                                    
                RectangleF r = new RectangleF(x, 0, width, Height);
                // The grandparent is expected to be a PanelBar, and the direct cast throws for any
                // other control type; with no parent or grandparent the style checks are skipped.
                PanelBar panelBar = null;
                if (Parent != null && Parent.Parent != null)
                    panelBar = (PanelBar)Parent.Parent;
                System.Drawing.Color textColor = ForeColor;

                // A ForeColor still equal to the system default is replaced by the style's text
                // colour for Gradient, Standard and Glass; an explicitly set colour is kept.
                if (textColor == System.Windows.Forms.Control.DefaultForeColor && panelBar != null)
                {
                    switch (panelBar.Style)
                    {
                        case VisualStyle.Gradient:
                        case VisualStyle.Standard:
                        case VisualStyle.Glass:
                            textColor = StyleColors.TextColor(panelBar.Style);
                            break;
                    }
                }

                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(textColor))
                {
                    bool drawn = false;

                    // Those three styles draw inside a TextRenderingScope on the same Graphics;
                    // every other case, including no PanelBar, falls through to a plain DrawString
                    // through the drawn flag.
                    if (panelBar != null)
                    {
                        switch (panelBar.Style)
                        {
                            case VisualStyle.Gradient:
                            case VisualStyle.Standard:
                            case VisualStyle.Glass:
                                using (TextRenderingScope scope = new TextRenderingScope(g))
                                {
                                    g.DrawString(Text, Font, brush, r, stringFormat);
                                }
                                drawn = true;
                                break;
                        }
                    }

                    if (!drawn)
                        g.DrawString(Text, Font, brush, r, stringFormat);
                }

                stringFormat.Dispose();
            }
        }

        /// <summary>
        /// Returns 0 for null or empty Text; otherwise it truncates the measured width and adds
        /// one, so 59.6 becomes 60.
        /// </summary>
        private int MeasureTextWidth(System.Drawing.Graphics graphics)
        {
            int width = 0;

            // Is textual data?
            if ((Text != null) && (Text.Length > 0))
            {
                // Measure text using the correct font
                width = (int)graphics.MeasureString(Text, Font).Width + 1;
            }

            return width;
        }

        /// <summary>
        /// Total width that the text and image need, returning 0 once disposed, since
        /// CreateGraphics cannot be used on a disposed control; each read creates and disposes a
        /// Graphics to measure with.
        /// </summary>
        internal int ContentWidth 
        {
            get
            {
                // Need to work out total width for the panel?
                int panelWidth = 0;

                if (!IsDisposed)
                {
                    using (Graphics graphics = CreateGraphics())
                    {
                        panelWidth += MeasureTextWidth(graphics);
                    }

                    // Add room for an image as well
                    if (Image != null)
                        panelWidth += Image.Width;
                }

                return panelWidth;
            }
        }
    }
}

namespace Ui.Controls
{
    using Crownwood.DotNetMagic.Painting;
    using System;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;

    /// <summary>
    /// Provides a status bar panel that positions and paints a collection of status panels.
    /// </summary>
    [ToolboxBitmap(typeof(PanelBar))]
    internal class PanelBar : Panel
    {
        #region Instance Fields

        // Instance fields
        private static int iSizingGripWidth = 16;
        private static int iSizingGripLength = 16;
        private static int iLineThinner = 1;
        private static int iLineWidthHeight = 2;
        private static int iCornerSpacing = 3;
        private static int iCornerWidthHeight = 4;
        private static int iCorners = 3;
        private const int WM_NCHITTEST = 0x0084;
        private const int HTBOTTOMRIGHT = 17;
        private bool drawBackgroundGradient;
        private bool drawBackgroundGradientIDE;
        private int padLeft;
        private int padRight;
        private int padTop;
        private int padBottom;
        private bool showSizingGrip;
        private bool useStyleColors;
        private VisualStyle resolvedStyle;
        private PanelCollection panels;
        private ColorScheme palette;
        private VisualStyle _style;
        #endregion

        #region Identity
        /// <summary>
        /// Initialize a new instance of the PanelBar class.
        /// </summary>
        public PanelBar()
        {
            // The palette bitmap is generated before any style is applied, since ResetStyle
            // further down configures the color scheme.
            ControlSetup.GeneratePaletteBitmap();
            // Prevent control partially drawing itself at incorrect positions
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);

            // Set control so that tabs are not placed on it!
            SetStyle(ControlStyles.Selectable, false);

            // Create a collection for the panels that are to be placed around in handle creation
            panels = new PanelCollection();
            panels.Inserted += new ButtonEventHandler(this.OnInserted);
            panels.Removing += new ButtonEventHandler(this.OnRemoving);
            panels.Clearing += new ButtonsClearedHandler(this.OnClearing);
            panels.Cleared += new ButtonsClearedHandler(this.OnCleared);

            // Create custom palette handling object
            palette = new ColorScheme();

            // Default values start here
            useStyleColors = true;

            // Set the default back color
            ResetBackColor();

            // Define the default style
            ResetStyle();

            // Setup the default layout values
            ResetSizeGripVisible();
            ResetDock();
            ResetPadLeft();
            ResetPadRight();
            ResetPadTop();
            ResetPadBottom();
            ResetGradientOffice2003();
            ResetGradientIde2005();

            // Update height to reflect top/bottom padding values
            Height = Font.Height + PadTop + PadBottom + 4;
        }

        /// <summary>
        /// Release unmanaged resources.
        /// </summary>
        /// <param name="disposing">True for Dispose call; False for Finalize call</param>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
                palette.Dispose();

            base.Dispose(disposing);
        }
        #endregion

        #region BackColor
        /// <summary>
        /// Gets and sets the default background color.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }

            set
            {
                // Only accept changes if different from current
                if (value != base.BackColor)
                {
                    // Is this the default control color
                    useStyleColors = (value == SystemColors.Control);

                    // Pass base control the new value
                    base.BackColor = value;

                    // Ask for a repaint because we use BackColor property value
                    Invalidate();
                }
            }
        }

        // Should the property persist its value?
        private bool ShouldSerializeBackColor()
        {
            return (BackColor != SystemColors.Control);
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetBackColor()
        {
            BackColor = SystemColors.Control;
        }
        #endregion

        #region Dock
        /// <summary>
        /// Gets and sets the docking position of the panel.
        /// </summary>
        [DefaultValue(typeof(DockStyle), "Bottom")]
        public new DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetDock()
        {
            Dock = DockStyle.Bottom;
        }
        #endregion

        #region Style
        /// <summary>
        /// Gets and sets the drawing style of the control.
        /// </summary>
        [Category("Appearance")]
        [Description("Determine how the panels are drawn.")]
        [DefaultValue(typeof(VisualStyle), "Office2007Blue")]
        public VisualStyle Style
        {
            get { return _style; }

            set
            {
                if (_style != value)
                {
                    // Remember the new value
                    _style = value;

                    // Match the requested palette using the helper class
                    resolvedStyle = SplitterStyleResolver.MatchStyle(value);
                    this.palette.Style = resolvedStyle;

                    // Choose The border style supported by this palette
                    BorderStyle2 borderDefault = (resolvedStyle == VisualStyle.Standard ? BorderStyle2.Simple : BorderStyle2.FixedSingle);

                    // Inform all panels of the new values
                    foreach (BorderFrame frame in Controls)
                    {
                        // Child controls are visited in their own order, which OnHandleCreated and
                        // CreateCell keep equal to the panel order.
                        if (frame.Content.IsBorderDefault)
                            frame.Content.Border = borderDefault;

                        // Induce a repaint
                        frame.Invalidate();
                        frame.Content.Invalidate();
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetStyle()
        {
            Style = VisualStyle.Office2007Blue;
        }
        #endregion

        #region GradientOffice2003
        /// <summary>
        /// Gets and sets whether a background gradient should be drawn when using Office2003 style.
        /// </summary>
        [Category("Appearance")]
        [Description("Should the background be drawn with a gradient when using Office2003 style.")]
        [DefaultValue(false)]
        public bool GradientOffice2003
        {
            get { return drawBackgroundGradient; }

            set
            {
                if (drawBackgroundGradient != value)
                {
                    drawBackgroundGradient = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetGradientOffice2003()
        {
            GradientOffice2003 = false;
        }
        #endregion

        #region GradientIde2005
        /// <summary>
        /// Gets and sets whether a background gradient should be drawn when using IDE2005 style.
        /// </summary>
        [Category("Appearance")]
        [Description("Should the background be drawn with a gradient when using IDE2005 style.")]
        [DefaultValue(true)]
        public bool GradientIde2005
        {
            get { return drawBackgroundGradientIDE; }

            set
            {
                if (drawBackgroundGradientIDE != value)
                {
                    drawBackgroundGradientIDE = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetGradientIde2005()
        {
            GradientIde2005 = true;
        }
        #endregion

        #region SizeGripVisible
        /// <summary>
        /// Gets and sets whether to show a grip for sizing.
        /// </summary>
        [Category("Appearance")]
        [Description("Should a sizing grip be shown and operated.")]
        [DefaultValue(true)]
        public bool SizeGripVisible
        {
            get { return showSizingGrip; }

            set
            {
                if (showSizingGrip != value)
                {
                    showSizingGrip = value;
                    // Showing or hiding the grip changes how much width is reserved for it, so the
                    // panels are laid out again.
                    OnLayoutAlter(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetSizeGripVisible()
        {
            SizeGripVisible = true;
        }
        #endregion

        #region Panels
        /// <summary>
        /// Gets access to the collection of status panels.
        /// </summary>
        [Category("Appearance")]
        [Description("Collection of panels to display.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PanelCollection Panels
        {
            get { return panels; }
        }
        #endregion

        #region PadLeft
        /// <summary>
        /// Gets and sets the left padding for panels on the bar.
        /// </summary>
        [Category("Appearance")]
        [Description("Define starting offset for positioning panels.")]
        [DefaultValue(1)]
        public int PadLeft
        {
            get { return padLeft; }

            set
            {
                if (padLeft != value)
                {
                    padLeft = value;
                    OnLayoutAlter(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetPadLeft()
        {
            PadLeft = 1;
        }
        #endregion

        #region PadRight
        /// <summary>
        /// Gets and sets the right padding for panels on the bar.
        /// </summary>
        [Category("Appearance")]
        [Description("Define ending offset when positioning with spring.")]
        [DefaultValue(1)]
        public int PadRight
        {
            get { return padRight; }

            set
            {
                if (padRight != value)
                {
                    padRight = value;
                    OnLayoutAlter(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetPadRight()
        {
            PadRight = 1;
        }
        #endregion

        #region PadTop
        /// <summary>
        /// Gets and sets the top padding for panels on the bar.
        /// </summary>
        [Category("Appearance")]
        [Description("Define starting offset from top when positioning panels.")]
        [DefaultValue(1)]
        public int PadTop
        {
            get { return padTop; }

            set
            {
                if (padTop != value)
                {
                    padTop = value;
                    OnLayoutAlter(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetPadTop()
        {
            PadTop = 1;
        }
        #endregion

        #region PadBottom
        /// <summary>
        /// Gets and sets the bottom padding for panels on the bar.
        /// </summary>
        [Category("Appearance")]
        [Description("Define offset from bottom when positioning panels.")]
        [DefaultValue(1)]
        public int PadBottom
        {
            get { return padBottom; }

            set
            {
                if (padBottom != value)
                {
                    padBottom = value;
                    OnLayoutAlter(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reset the property to use the default value.
        /// </summary>
        public void ResetPadBottom()
        {
            PadBottom = 1;
        }
        #endregion

        #region OnResize
        /// <summary>
        /// Raises the Resize event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected override void OnResize(EventArgs e)
        {
            // Layout panels on a resize
            DoLayout();
            // The whole bar is repainted because the grip and the themed background both depend on
            // the current size.
            Invalidate();

            // Let base class do its own standard processing
            base.OnResize(e);
        }
        #endregion

        #region OnPaintBackground
        /// <summary>
        /// Paints the background of the control.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Drawing background is dependent on the default back color being used
            if (useStyleColors)
            {
                switch (resolvedStyle)
                {
                    case VisualStyle.IDE2005:
                        // Drawing background is as specified by call
                        ItemPainter.DrawControlBackground(e.Graphics, this, palette.GradientStart, palette.GradientEnd, palette.GradientBorder, drawBackgroundGradientIDE);
                        return;
                    case VisualStyle.Tiled:
                        // Drawing background is as specified by call
                        ItemPainter.DrawControlBackground(e.Graphics, this, palette.GradientStart, palette.GradientEnd, palette.GradientBorder, drawBackgroundGradient);
                        return;
                    case VisualStyle.Office2007Blue:
                    case VisualStyle.Standard:
                    case VisualStyle.Office2007Silver:
                        // Draw background gradient to match background of controls
                        FramePainter.DrawPanelRectangle(e.Graphics, resolvedStyle, this.ClientRectangle);
                        FramePainter.DrawRoundPanelCorners(e.Graphics, resolvedStyle, this.ClientRectangle);
                        return;
                }
            }

            // Let the base class do the standard drawing of the background
            base.OnPaintBackground(e);
        }
        #endregion

        #region OnPaint
        /// <summary>
        /// Perform painting of the sizing grip on the bottom right hand corner.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Only interested in painting over the top of the background if we
            // are asked to show the sizing grip
            if (showSizingGrip)
            {
                // Find the top level parent
                Form form = FindForm();

                // Only draw sizing grip when the form is in its normal state
                if ((form != null) && (form.WindowState == FormWindowState.Normal))
                {
                    // Find the correct color for the grip
                    Color colorDark, colorLight;

                    if (useStyleColors)
                    {
                        switch (resolvedStyle)
                        {
                            case VisualStyle.Tiled:
                                colorDark = palette.GripDark;
                                colorLight = palette.GripLight;
                                break;
                            case VisualStyle.IDE2005:
                                colorDark = SystemColors.ControlDark;
                                colorLight = palette.GripLight;
                                break;
                            case VisualStyle.Office2007Blue:
                            case VisualStyle.Standard:
                            case VisualStyle.Office2007Silver:
                                colorDark = StyleColors.GripColorDark(resolvedStyle);
                                colorLight = StyleColors.GripColorLight(resolvedStyle);
                                break;
                            default:
                                colorDark = ControlPaint.Dark(BackColor);
                                colorLight = ControlPaint.Light(BackColor);
                                break;
                        }
                    }
                    else
                    {
                        colorDark = ControlPaint.Dark(BackColor);
                        colorLight = ControlPaint.Light(BackColor);
                    }

                    // Drawing is done with pens
                    using(Pen pen1 = new Pen(colorDark),
                               pen2 = new Pen(colorLight))
                    {
                        switch (resolvedStyle)
                        {
                            case VisualStyle.Office2007Blue:
                            case VisualStyle.Standard:
                            case VisualStyle.Office2007Silver:
                                using(SolidBrush brush1 = new SolidBrush(colorDark),
                                                 brush2 = new SolidBrush(colorLight))
                                {
                                    bool isRTL = (RightToLeft == RightToLeft.Yes);
                                    // Squares are drawn in rows from the bottom row upward: three
                                    // in the bottom row, then two, then one, giving a triangle in
                                    // the corner. Each square has a light copy offset by one pixel
                                    // to give it depth.
                                    int y = Height - (iCornerSpacing * 2) + 1;

                                    // Draw rows of squares from bottom to top
                                    for (int i = iCorners; i >= 1; i--)
                                    {
                                        // With right-to-left layout the grip starts at the left
                                        // edge and steps rightward, so it sits in the mirrored
                                        // corner. Each row restarts from the same edge.
                                        int x = (isRTL ? 1 : Width - (iCornerSpacing * 2) + 1);

                                        // Draw row of squares
                                        for (int j = 0; j < i; j++)
                                        {
                                            // Draw a single grip square
                                            e.Graphics.FillRectangle(brush2, x + iLineThinner, y + iLineThinner, iLineWidthHeight, iLineWidthHeight);
                                            e.Graphics.FillRectangle(brush1, x, y, iLineWidthHeight, iLineWidthHeight);

                                            // Move left
                                            x -= isRTL ? -iCornerWidthHeight : iCornerWidthHeight;
                                        }

                                        // Move up
                                        y -= iCornerWidthHeight;
                                    }
                                }
                                break;
                            default:
                                // Calculate the connection points
                                int r = Width - 2;
                                int b = Height - 2;

                                // Right most diagonal
                                e.Graphics.DrawLine(pen1, new Point(r, b - 1), new Point(r - 1, b));
                                e.Graphics.DrawLine(pen1, new Point(r, b - 2), new Point(r - 2, b));
                                e.Graphics.DrawLine(pen2, new Point(r, b - 3), new Point(r - 3, b));

                                // Middle diagonal
                                e.Graphics.DrawLine(pen1, new Point(r, b - 5), new Point(r - 5, b));
                                e.Graphics.DrawLine(pen1, new Point(r, b - 6), new Point(r - 6, b));
                                e.Graphics.DrawLine(pen2, new Point(r, b - 7), new Point(r - 7, b));

                                // Left diagonal
                                e.Graphics.DrawLine(pen1, new Point(r, b - 9), new Point(r - 9, b));
                                e.Graphics.DrawLine(pen1, new Point(r, b - 10), new Point(r - 10, b));
                                e.Graphics.DrawLine(pen2, new Point(r, b - 11), new Point(r - 11, b));
                                break;
                        }
                    }
                }
            }

            // Let base class do remaining painting
            base.OnPaint(e);
        }
        #endregion

        #region WndProc
        /// <summary>
        /// Test the incoming window messages.
        /// </summary>
        /// <param name="m">A Windows Message to process.</param>
        protected override void WndProc(ref Message m)
        {
            // Test for windows message monitored
            if (m.Msg == WM_NCHITTEST)
            {
                // Find the top level parent
                Form form = FindForm();

                // Only interested in sizing grip when the form is in its normal state
                if ((form != null) && (form.WindowState == FormWindowState.Normal) && showSizingGrip)
                {
                    // Get mouse position of message
                    int x = unchecked((short)(long)m.LParam);
                    // The screen position arrives packed in LParam, x in the low 16 bits and y in
                    // the high 16 bits. Both halves are read as signed 16-bit values.
                    int y = unchecked((short)((long)m.LParam >> 16));

                    // Map mouse position of click into the panel location
                    Point clientMouse = PointToClient(new Point((int)x, (int)y));

                    // Is the click with the area of the sizing grip?
                    if ((clientMouse.X > Width - iSizingGripWidth) && 
                        (clientMouse.Y > Height - iSizingGripLength))
                    {
                        // Reporting the bottom-right sizing border makes Windows treat a drag on
                        // the grip as a resize of the top-level window, even though the grip is
                        // drawn on this child control.
                        m.Result = (System.IntPtr)HTBOTTOMRIGHT;
                        return;
                    }
                }
            }

            // Let base class get on with its normal processing
            base.WndProc(ref m);
        }
        #endregion

        #region OnHandleCreated
        /// <summary>
        /// Raises the HandleCreated event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // Layout all the created controls
            int index = 0;
            // Panels added before the handle exists are not turned into frames by OnInserted, so
            // all of them are built here in collection order. Layout then runs once for the whole
            // set.
            if (Controls.Count == 0)
                foreach (StatusPanel panel in panels)
                    CreateCell(index++, panel);

            // Do the layout of all the entries
            OnLayoutAlter(this, EventArgs.Empty);

            // Let base class process normally
            base.OnHandleCreated(e);
        }
        #endregion

        #region StyleSettings
        /// <summary>
        /// Gets access to the color scheme in use.
        /// </summary>
        internal ColorScheme StyleSettings
        {
            get { return palette; }
        }
        #endregion

        #region Implementation
        // Panels Event Handlers
        private void OnInserted(int index, object value)
        {
            // Only need to react if the control is already created
            if (IsHandleCreated && !IsDisposed)
            {
                // Cast to correct type
                StatusPanel panel = value as StatusPanel;

                // Add a panel
                CreateCell(index, panel);

                // Reposition all the panels
                OnLayoutAlter(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Frames sit at the same index as their panels, which is why Controls[index] is the frame
        /// for the panel being removed. Handlers are detached first so the removed panel can no
        /// longer trigger layout on this bar.
        /// </summary>
        private void OnRemoving(int index, object value)
        {
            // Only need to react if the control is already created
            if (IsHandleCreated && !IsDisposed)
            {
                // Get reference to panel
                StatusPanel panel = value as StatusPanel;

                // Remove event handlers
                panel.WidthChanged -= new EventHandler(OnLayoutAlter);
                panel.BorderChanged -= new EventHandler(OnLayoutAlter);
                panel.AlignmentChanged -= new EventHandler(OnLayoutAlter);
                panel.TextChanged -= new EventHandler(OnLayoutAlter);
                panel.ImageChanged -= new EventHandler(OnLayoutAlter);
                panel.VisibleChanged -= new EventHandler(OnLayoutAlter);
                panel.AutoSizeChanged -= new EventHandler(OnLayoutAlter);
                panel.CustomBackgroundPaint -= new PaintEventHandler(OnLabelPaint);

                // Remove component from the panel
                BorderFrame frame = (Controls[index] as BorderFrame);
                // The frame is removed before layout runs, so the spacing is worked out without
                // it.
                frame.CustomBackgroundPaint -= new PaintEventHandler(OnLabelPaint);
                this.Controls.Remove(frame);

                // Reposition all the panels
                OnLayoutAlter(this, EventArgs.Empty);
            }
        }

        // Remove event handlers
        private void OnClearing()
        {
            // Only need to react if the control is already created
            if (IsHandleCreated && !IsDisposed)
            {
                // This runs before the collection empties, while panels[i] and Controls[i] still
                // match up, so every handler attached in CreateCell can be detached. The frames
                // themselves are removed later in OnCleared.
                int count = panels.Count;
                for(int i=0; i<count; i++)
                {
                    // Remove event use
                    panels[i].WidthChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].BorderChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].AlignmentChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].TextChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].ImageChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].VisibleChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].AutoSizeChanged -= new EventHandler(OnLayoutAlter);
                    panels[i].CustomBackgroundPaint -= new PaintEventHandler(OnLabelPaint);

                    // Release frame for sitting on the panel
                    BorderFrame frame = (Controls[i] as BorderFrame);
                    frame.CustomBackgroundPaint -= new PaintEventHandler(OnLabelPaint);
                }
            }
        }

        private void OnCleared()
        {
            // Only need to react if the control is already created
            if (IsHandleCreated && !IsDisposed)
            {
                // Remove all contained controls
                this.Controls.Clear();

                // Reposition all the panels
                OnLayoutAlter(this, EventArgs.Empty);
            }
        }

        // Add a panel to the controls list
        private void CreateCell(int index, StatusPanel value)
        {
            // Create a frame
            BorderFrame frame = new BorderFrame(this);
            frame.CustomBackgroundPaint += new PaintEventHandler(OnLabelPaint);

            // Initialise its internals
            frame.Content = value;

            // Assign the correct border style based on the Style setting
            if (frame.Content.IsBorderDefault)
                frame.Content.Border = (resolvedStyle == VisualStyle.Standard) ? BorderStyle2.Simple : BorderStyle2.FixedSingle;

            // Add frame to panel controls
            this.Controls.Add(frame);

            // Position it at correct array position
            this.Controls.SetChildIndex(frame, index);

            // Monitor panels property changes
            value.WidthChanged += new EventHandler(OnLayoutAlter);
            value.BorderChanged += new EventHandler(OnLayoutAlter);
            value.AlignmentChanged += new EventHandler(OnLayoutAlter);
            value.TextChanged += new EventHandler(OnLayoutAlter);
            value.ImageChanged += new EventHandler(OnLayoutAlter);
            value.VisibleChanged += new EventHandler(OnLayoutAlter);
            value.AutoSizeChanged += new EventHandler(OnLayoutAlter);
            value.CustomBackgroundPaint += new PaintEventHandler(OnLabelPaint);
        }

        private void OnLabelPaint(object sender, PaintEventArgs e)
        {
            // Draw the background according to style
            if (useStyleColors)
            {
                switch (resolvedStyle)
                {
                    // In the remaining styles, or when a custom BackColor is set, frames draw no
                    // custom background here.
                    default:
                        break;
                    case VisualStyle.Tiled:
                        // Drawing background is as specified by call
                        ItemPainter.DrawControlBackground(e.Graphics, (sender as Control), palette.GradientStart, palette.GradientEnd, palette.GradientBorder, drawBackgroundGradient);
                        break;
                    case VisualStyle.IDE2005:
                        // Drawing background is as specified by call
                        ItemPainter.DrawControlBackground(e.Graphics, (sender as Control), palette.GradientStart, palette.GradientEnd, palette.GradientBorder, drawBackgroundGradientIDE);
                        break;
                    case VisualStyle.Office2007Blue:
                    case VisualStyle.Standard:
                    case VisualStyle.Office2007Silver:
                        {
                            // Control being painted
                            Control control = (sender as Control);

                            // Calculate point and rectangle to use to draw background to match status bar background
                            Point p = control.PointToClient(PointToScreen(new Point(0, 0)));
                            // The rectangle has the full bar height and starts at the offset found
                            // above, so the bar's painted background lines up vertically across
                            // every frame.
                            Rectangle r = new Rectangle(0, p.Y, control.Width, Height);

                            FramePainter.DrawPanelRectangle(e.Graphics, resolvedStyle, r);
                            FramePainter.DrawRoundPanelCorners(e.Graphics, resolvedStyle, r);
                        }
                        break;
                }
            }
        }

        // Panels property has changed
        private void OnLayoutAlter(object sender, EventArgs e)
        {
            // Only need to react if the control is already created
            if (IsHandleCreated && !IsDisposed)
            {
                // Position and size the controls
                DoLayout();

                // Need repaint to update too
                Invalidate();

                // Repaint every frame and its children so borders follow the new layout
                foreach(Control control in Controls)
                {
                    control.Invalidate();

                    foreach (Control child in control.Controls)
                        child.Invalidate();
                }
            }
        }

        // Position and size the panels
        private void DoLayout()
        {
            // Only position when the handle has been created
            if (IsHandleCreated && !IsDisposed)
            {
                // Default to zero for used and spring account values
                int used = 0;
                // Count of visible panels, used to reserve a 2 pixel gap between each neighbouring
                // pair; with three visible panels the gaps take (3 - 1) * 2 = 4 pixels.
                int count = 0;
                int springs = 0;

                // We need to grip area if form is visible
                int sizingGrip = 0;

                // Retrieve the form for the parent of this control
                Form form = FindForm();

                // Only reserve the grip when the form is in its normal state
                if ((form != null) && (form.WindowState == FormWindowState.Normal))
                {
                    // Remember size of grip
                    sizingGrip = (showSizingGrip ? iSizingGripWidth : 0);
                }

                // Phase 1: Running through all the panels and determining
                //          how much space the fixed content takes.

                foreach(BorderFrame frame in Controls)
                {
                    // Is this panel currently visible
                    if (frame.Content.Visible)
                    {
                        switch(frame.Content.PanelAutoSize)
                        {
                            case StatusBarPanelAutoSize.None:
                                // We have a fixed width set in the width field
                                used += 4 + frame.Content.RequestedWidth;
                                break;
                            case StatusBarPanelAutoSize.Contents:
                                // We have autowidth set so use the preferred width
                                used += 4 + frame.Content.ContentWidth;
                                break;
                            case StatusBarPanelAutoSize.Spring:
                                // Remember the panel that all free space goes to
                                springs++;
                                break;
                        }

                        // Track total number of panels visible
                        count++;
                    }
                }

                // Add space for left and right border on each panel
                used += ((count > 0) ? ((count - 1) * 2) : 0);

                // Phase 2: Using width left over after subtracting the total used
                //          by fixed contents, divide between the rest

                // We need spring panels to know how much space they have to work with
                int totalWidth = Width - padLeft - padRight - sizingGrip - used;

                // Make sure we have a reasonable limit
                if (totalWidth < 0) totalWidth = 0;

                // Find the average width of the spring panels
                int springWidth = 0;
                // Both tests guard the division: no springs would divide by zero, and no spare
                // space leaves every spring at zero width.
                if ((springs > 0) && (totalWidth > 0))
                    springWidth = totalWidth / springs;

                // Phase 3: Position every panel correctly starting with the requested
                //          pad offsets. This will result in the filling of the same panel
                //          with contents in the same order as the panel collection.

                int left = padLeft;
                int top = padTop;
                // Panels fill the full height between top and bottom padding. The constructor sets
                // Height to Font.Height + PadTop + PadBottom + 4, so at defaults each cell is
                // Font.Height + 4 high.
                int cellHeight = Height - padTop - padBottom;

                foreach(BorderFrame frame in this.Controls)
                {
                    // Copy the visible flag to ensure they are in sync
                    frame.Visible = frame.Content.Visible;

                    // Is this panel currently visible
                    if (frame.Content.Visible)
                    {
                        // Find out desired width of the panel
                        int cellWidth = 0;
                        switch(frame.Content.PanelAutoSize)
                        {
                            case StatusBarPanelAutoSize.None:
                                // We have a fixed width set in the width field
                                cellWidth = frame.Content.RequestedWidth + 4;
                                break;
                            case StatusBarPanelAutoSize.Contents:
                                // We have autowidth set so use the preferred width
                                cellWidth = frame.Content.ContentWidth + 4;
                                break;
                            case StatusBarPanelAutoSize.Spring :
                                // Assign whatever is left to this spring panel
                                springs--;
                                // Each spring takes the integer average and the last one also
                                // takes the remainder, so together they fill the spare width
                                // exactly. With 282 pixels over 4 springs the first three get 70
                                // and the last gets 70 + 2 = 72.
                                totalWidth -= springWidth;
                                if (springs == 0)
                                    cellWidth = springWidth + totalWidth;
                                else
                                    cellWidth = springWidth;
                                break;
                        }

                        // Position and size the panel
                        frame.SetBounds(left, top, cellWidth, cellHeight);

                        // Move left to position of next panel
                        left += cellWidth + 2;
                    }
                }
            }
        }
        #endregion
    }
}

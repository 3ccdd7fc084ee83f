/*
 * Hosts a FieldCollection of status panels, wrapping each in a PanelWrapper child control. The
 * wrappers are laid out left to right with fixed, content-sized or spring widths. The bar paints a
 * style-dependent background and a sizing grip, and it reports the grip area in hit tests.
 * Collection events keep Controls aligned index for index with Panels, but only once the window
 * handle exists. OnHandleCreated builds wrappers for panels added earlier. Every layout-affecting
 * change, whether a bar offset, the grip flag or a panel property, goes through OnPanelsChanged,
 * which calls LayoutPanels and invalidates the bar and its wrappers. The Style setter resolves the
 * style into _resolvedStyle and pushes it into the shared _colorScheme, which all painting reads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using BorderStyleKind = Ui.Controls.BorderStyle2;
using ImagePanelCollection = Ui.Controls.FieldCollection;

namespace Ui.Controls
{
	[System.Drawing.ToolboxBitmap(typeof(PanelStatusBar))]
	public class PanelStatusBar : Panel
	{
		#region Class Fields
		// Private fields
		int _startOffset;
		/// <summary>
		/// Pixel margins used by LayoutPanels. Start and end are the left and right margins; top
		/// and bottom are the vertical margins.
		/// </summary>
		int _endOffset;
		int _topOffset;
		int _bottomOffset;
		bool _showSizingGrip;
		/// <summary>
		/// True only while BackColor equals SystemColors.Control. Only then are the style-specific
		/// backgrounds and grip colors used; otherwise plain BackColor painting applies.
		/// </summary>
		bool _defaultBackColor;
		bool _gradientOffice2003, _gradientIde2005;
		/// <summary>
		/// Style after ColorHelper.ResolveVisualStyle. Painting, panel borders and grip drawing all
		/// switch on this value rather than on _style.
		/// </summary>
		Ui.Rendering.VisualStyle _resolvedStyle;
		ImagePanelCollection _panels;
		Ui.Rendering.ColorScheme _colorScheme;
		Ui.Rendering.VisualStyle _style;
		#endregion

		#region Static Fields
		// Constants
		static int GripWidth = 16;
		/// <summary>
		/// The 16x16 corner that WndProc treats as the grip. LayoutPanels also reserves GripWidth
		/// at the right edge for it.
		/// </summary>
		static int GripHeight = 16;

		// Constants
		static int GripOffset = 1;
		/// <summary>
		/// Geometry of the Office2007 dotted grip. Each square is 2px, its light copy sits 1px down
		/// and right, cells are 4px apart, and there are 3 rows.
		/// </summary>
		static int GripSquare = 2;
		static int GripSize = 3;
		static int GripMove = 4;
		static int GripLines = 3;

		// Windows messages
		private const int WM_NCHITTEST = 0x0084;
		/// <summary>
		/// Hit-test result naming the bottom-right sizing border. WndProc returns it in place of
		/// the default processing.
		/// </summary>
		private const int HTBOTTOMRIGHT = 17;
		#endregion

		#region Public Properties
		// Public properties

		/// <summary>
		///    Gets or sets the background color.
		/// </summary>
		public override Color BackColor
		{
			get 
			{
				return base.BackColor;
			}
			set
			{
				if (value != base.BackColor)
				{
					// The flag follows the new value. Setting SystemColors.Control again
					// re-enables styled painting; any other color switches to plain painting.
					_defaultBackColor = value == SystemColors.Control;

					base.BackColor = value;

					Invalidate();
				}
			}
		}

		/// <summary>
		///    Determines whether the background color differs from its default value.
		/// </summary>
		bool ShouldSerializeBackColor()
		{
			// Found by name by the designer. It persists BackColor only when it differs from
			// SystemColors.Control.
			return !(BackColor == SystemColors.Control);
		}

		/// <summary>
		///     Resets the background color to its default value.
		/// </summary>
		public void ResetBackColor()
		{
			BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Gets or sets which edges of the parent container the control is docked to.
		/// </summary>
		[DefaultValue(typeof(DockStyle), "Bottom")]
		public DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				base.Dock = value;
			}
		}

		/// <summary>
		/// Resets the property to its default value.
		/// </summary>
		public void ResetDock()
		{
			Dock = DockStyle.Bottom;
		}

		/// <summary>
		/// Gets and sets the panel style.
		/// </summary>
		[Category("Appearance")]
		[Description("Determine how the panels are drawn.")]
		[DefaultValue(typeof(Ui.Rendering.VisualStyle), "Office2007Blue")]
		public Ui.Rendering.VisualStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				if (_style != value)
				{
					_style = value;
					// Resolve first, then update the color scheme, so later painting and the
					// border choice below use the resolved value.
					_resolvedStyle = Ui.Rendering.ColorHelper.ResolveVisualStyle(value);
					_colorScheme.Style = _resolvedStyle;
					
					// Panels whose HasCustomBorder is true get Solid under IDE2005 and Sunken
					// otherwise. CreatePanelWrapper applies the same rule to newly added panels.
					BorderStyleKind spm = (_resolvedStyle == Ui.Rendering.VisualStyle.IDE2005) ? BorderStyleKind.Solid : BorderStyleKind.Sunken;
					// Every child control is expected to be a PanelWrapper. The same assumption is
					// made by the layout loops.
					foreach(PanelWrapper pc in Controls)
					{
						if (pc.StatusPanel.HasCustomBorder)
							pc.StatusPanel.Border = spm;
						
						pc.Invalidate();
						pc.StatusPanel.Invalidate();
					}
					
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Resets the property to its default value.
		/// </summary>
		public void ResetStyle()
		{
			Style = Ui.Rendering.VisualStyle.Office2007Blue;
		}

		/// <summary>
		/// Gets and sets if panels should have a gradient.
		/// </summary>
		[DefaultValue(false)]
		[Description("Should the background be drawn with a gradient when using Office2003 style.")]
		[Category("Appearance")]
		public bool GradientOffice2003
		{
			get
			{
				return _gradientOffice2003;
			}
			set
			{
				if (_gradientOffice2003 != value)
				{
					_gradientOffice2003 = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Resets the property to its default value.
		/// </summary>
		public void ResetGradientOffice2003()
		{
			GradientOffice2003 = false;
		}

		/// <summary>
		/// Gets and sets if panels should have a gradient.
		/// </summary>
		[DefaultValue(true)]
		[Category("Appearance")]
		[Description("Should the background be drawn with a gradient when using IDE2005 style.")]
		public bool GradientIde2005
		{
			get
			{
				return _gradientIde2005;
			}
			set
			{
				if (_gradientIde2005 != value)
				{
					_gradientIde2005 = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Resets the property to its default value.
		/// </summary>
		public void ResetGradientIde2005()
		{
			GradientIde2005 = true;
		}

		/// <summary>
		/// Gets and sets if the size grip should be shown.
		/// </summary>
		[Description("Should a sizing grip be shown and operated.")]
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool ShowSizingGrip
		{
			get
			{
				return _showSizingGrip;
			}
			set
			{
				if (_showSizingGrip != value)
				{
					_showSizingGrip = value;
					// The grip width is reserved in layout, so toggling the grip needs a full
					// re-layout, not just a repaint.
					OnPanelsChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Resets the property to its default value.
		/// </summary>
		public void ResetShowSizingGrip()
		{
			ShowSizingGrip = true;
		}
        /// <summary>
        /// Gets the collection of panels.
        /// </summary>
        [Description("Collection of panels to display.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        public ImagePanelCollection Panels
        {
            // No setter: the designer serializes the collection's contents, and the bar keeps the
            // same instance so its event hooks stay attached.
            get { return _panels; }
        }

        /// <summary>
        /// Gets and sets the starting offset.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(1)]
        [Description("Define starting offset for positioning panels.")]
        public int StartOffset
        {
            get { return _startOffset; }
            set
            {
                if (_startOffset != value)
                {
                    _startOffset = value;
                    OnPanelsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the property to its default value.
        /// </summary>
        public void ResetStartOffset()
        {
            StartOffset = 1;
        }

        /// <summary>
        /// Gets and sets the ending offset.
        /// </summary>
        [DefaultValue(1)]
        [Category("Appearance")]
        [Description("Define ending offset when positioning with spring.")]
        public int EndOffset
        {
            get { return _endOffset; }
            set
            {
                if (_endOffset != value)
                {
                    _endOffset = value;
                    OnPanelsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the property to its default value.
        /// </summary>
        public void ResetEndOffset()
        {
            EndOffset = 1;
        }

        /// <summary>
        /// Gets and sets the top offset.
        /// </summary>
        [Description("Define starting offset from top when positioning panels.")]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int TopOffset
        {
            get
            {
                return _topOffset;
            }
            set
            {
                if (_topOffset != value)
                {
                    _topOffset = value;
                    OnPanelsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the property to its default value.
        /// </summary>
        public void ResetTopOffset()
        {
            TopOffset = 1;
        }

		/// <summary>
		/// Gets and sets the bottom offset.
		/// </summary>
		[DefaultValue(1)]
		[Description("Define offset from bottom when positioning panels.")]
		[Category("Appearance")]
		public int BottomOffset
		{
			get
			{
				return _bottomOffset;
			}
			set
            {
                if (_bottomOffset != value)
                {
                    _bottomOffset = value;
                    OnPanelsChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the property to its default value.
        /// </summary>
        public void ResetBottomOffset()
        {
            BottomOffset = 1;
        }
        #endregion

		#region Class Methods
		// Class methods

		/// <summary>
		/// Releases resources used by the Control.
		/// </summary>
		/// <parameter name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</parameter>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The color scheme is created in the constructor and owned by this bar, so it is
				// released here.
				_colorScheme.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		///    Constructor.
		/// </summary>
		public PanelStatusBar()
		{
			Ui.Rendering.Bootstrap.Initialize();

			// Prevent flicker
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | 
				     ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);

			// Default values
			_panels = new ImagePanelCollection();
			// The collection events are hooked before any panel can be added. The handlers do
			// nothing until the handle exists.
			_panels.Inserted += new Ui.Rendering.ButtonAddedHandler(OnPanelInserted);
            _panels.Removed += new Ui.Rendering.ButtonAddedHandler(OnPanelRemoved);
            _panels.Clearing += new Ui.Rendering.ButtonsClearedHandler(OnPanelsClearing);
			_panels.Cleared += new Ui.Rendering.ButtonsClearedHandler(OnPanelsCleared);
			_colorScheme = new Ui.Rendering.ColorScheme();
			// Must be set before ResetBackColor. The BackColor setter updates the flag only when
			// the value differs, so assigning the current Control color would otherwise leave it
			// unset.
			_defaultBackColor = true;
			ResetBackColor();
			// The Reset calls route through the property setters, so the color scheme, offsets and
			// flags get their defaults the same way a user change would.
			ResetStyle();
			ResetShowSizingGrip();
			ResetDock();
			ResetStartOffset();
			ResetEndOffset();
			ResetTopOffset();
			ResetBottomOffset();
			ResetGradientOffice2003();
			ResetGradientIde2005();
			// Text height plus the vertical offsets plus 4px. For example, Font.Height 13 with
			// both offsets 1 gives 19.
			Height = Font.Height + TopOffset + BottomOffset + 4;
		}

        #region Private
        // Responds to Panels
        void OnPanelInserted(int index, object value)
        {
            // Before the handle exists, no wrapper is made here. OnHandleCreated creates them
            // later from the collection.
            if (IsHandleCreated && !IsDisposed)
            {
                // Create wrapper at the given index
                ImagePanel StatusBarPanel = value as ImagePanel;
                // Inserted at the same index, so Controls[i] always wraps Panels[i]. The removal
                // and clearing handlers rely on this.
                CreatePanelWrapper(index, StatusBarPanel);
                OnPanelsChanged(this, EventArgs.Empty);
            }
        }

        void OnPanelRemoved(int index, object value)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                // Removes every handler CreatePanelWrapper attached, so the removed panel no
                // longer triggers layout or painting on this bar.
                ImagePanel StatusBarPanel = value as ImagePanel;
                // Unhook from the status bar panel events we need
                StatusBarPanel.RequestedWidthChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.BorderChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.AlignmentChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.TextChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.ImageChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.VisibleChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.AutoSizeModeChanged -= new EventHandler(OnPanelsChanged);
                StatusBarPanel.BackgroundPainting -= new PaintEventHandler(OnPanelBackgroundPainting);

                // Remove the wrapper
                PanelWrapper me = Controls[index] as PanelWrapper;
                me.BackgroundPainting -= new PaintEventHandler(OnPanelBackgroundPainting);
                Controls.Remove(me);

                // Re-position needed
                OnPanelsChanged(this, EventArgs.Empty);
            }
        }

        void OnPanelsClearing()
        {
            if (IsHandleCreated && !IsDisposed)
            {
                // Runs before the collection empties, while the panels are still reachable by
                // index, so their handlers can be detached.
                int iCount = _panels.Count;
                // Unhook from events of all the collection items
                for (int i = 0; i < iCount; i++)
                {
                    // Unhook from the status bar panel events we need
                    _panels[i].RequestedWidthChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].BorderChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].AlignmentChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].TextChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].ImageChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].VisibleChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].AutoSizeModeChanged -= new EventHandler(OnPanelsChanged);
                    _panels[i].BackgroundPainting -= new PaintEventHandler(OnPanelBackgroundPainting);

                    // Hook the wrapper paint event
                    PanelWrapper me = Controls[i] as PanelWrapper;
                    me.BackgroundPainting += new PaintEventHandler(OnPanelBackgroundPainting);
                }
            }
        }

        // Responds to Panels
        void OnPanelsCleared()
        {
            if (IsHandleCreated && !IsDisposed)
            {
                // Throw away all the wrappers
                Controls.Clear();

                // Re-position needed
                OnPanelsChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        // Create and insert a new status bar wrapper
        void CreatePanelWrapper(int index, ImagePanel panel)
        {
            // The wrapper is given this bar as its host. Its BackgroundPainting is routed to the
            // styled background painter.
            PanelWrapper me = new PanelWrapper(this);
            me.BackgroundPainting += new PaintEventHandler(OnPanelBackgroundPainting);

            me.StatusPanel = panel;
            // Change panel style?
            if (me.StatusPanel.HasCustomBorder)
                me.StatusPanel.Border = (_resolvedStyle == Ui.Rendering.VisualStyle.IDE2005) ? BorderStyleKind.Solid : BorderStyleKind.Sunken;

            Controls.Add(me);

            // Set the correct index
            Controls.SetChildIndex(me, index);

            // Hook into properties that should be respected
            panel.RequestedWidthChanged += new EventHandler(OnPanelsChanged);
            panel.BorderChanged += new EventHandler(OnPanelsChanged);
            panel.AlignmentChanged += new EventHandler(OnPanelsChanged);
            panel.TextChanged += new EventHandler(OnPanelsChanged);
            panel.ImageChanged += new EventHandler(OnPanelsChanged);
            panel.VisibleChanged += new EventHandler(OnPanelsChanged);
            panel.AutoSizeModeChanged += new EventHandler(OnPanelsChanged);
            panel.BackgroundPainting += new PaintEventHandler(OnPanelBackgroundPainting);
        }

        // Respond to any panel having its Paint event occur
        void OnPanelBackgroundPainting(object sender, PaintEventArgs e)
        {
            // Paints a wrapper's background in the bar's style, so panels blend with the bar. A
            // non-default BackColor or an unlisted style draws nothing here.
            if (_defaultBackColor)
            {
                switch (_resolvedStyle)
                {
                    case Ui.Rendering.VisualStyle.MenuItem:
                        Ui.Rendering.MenuPainter.DrawBackground(e.Graphics, (sender as Control), _colorScheme.StyledBaseColor,
                                                _colorScheme.StyledLightColor, _colorScheme.StyledShadowColor, _gradientOffice2003);
                        break;
                    case Ui.Rendering.VisualStyle.IDE2005:
                        Ui.Rendering.MenuPainter.DrawBackground(e.Graphics, (sender as Control), _colorScheme.StyledBaseColor,
                                                _colorScheme.StyledLightColor, _colorScheme.StyledShadowColor, _gradientIde2005);
                        break;
                    case Ui.Rendering.VisualStyle.Office2007Blue:
                    case Ui.Rendering.VisualStyle.Office2007Silver:
                    case Ui.Rendering.VisualStyle.Office2007Black:
                    {
                        Control ctrl = (sender as Control);
                        // Maps the bar's origin into wrapper coordinates, so the gradient lines up
                        // with the bar behind it. For example, a wrapper at y=1 in the bar gives
                        // offset.Y=-1 and a rectangle (0,-1,width,Height).
                        Point offset = ctrl.PointToClient(PointToScreen(new Point(0, 0)));
                        Rectangle rect = new Rectangle(0, offset.Y, ctrl.Width, Height);
                        Ui.Rendering.ItemPainter.DrawBackground(e.Graphics, _resolvedStyle, rect);
                        Ui.Rendering.ItemPainter.DrawBorder(e.Graphics, _resolvedStyle, rect);
                        break;
                    }
                }
            }
        }

        // Something has changed about the collection; layout
        void OnPanelsChanged(object sender, EventArgs e)
        {
            // Re-layout first, then repaint the bar, each wrapper and each wrapper's direct
            // children.
            if (IsHandleCreated && !IsDisposed)
            {
                LayoutPanels();
                Invalidate();
                foreach (Control panel in Controls)
                {
                    panel.Invalidate();
                    foreach (Control child in panel.Controls)
                        child.Invalidate();
                }

            }
        }

        // Layout panels
        void LayoutPanels()
        {
            if (IsHandleCreated && !IsDisposed)
            {
                // Two passes. The first sums fixed and content widths and counts spring and
                // visible panels. The second places the panels. Example: Width 300, offsets 1,
                // grip 16, a 100px None panel and one Spring panel. Required is 104 + 2 = 106,
                // spare is 176, so the panels land at x=1 (width 104) and x=107 (width 176).
                int iRequired = 0, iVisible = 0, iSpring = 0, iGrip = 0;

                // Calculate the size grip offset
                Form fParent = FindForm();
                // The grip space is reserved only when the form is in the Normal state. A
                // maximized or minimized form, or no form at all, reserves nothing.
                if ((fParent != null) && (fParent.WindowState == FormWindowState.Normal))
                    iGrip = _showSizingGrip ? GripWidth : 0;

                // Find out all automatic sized panels and preferred size
                ImagePanel plItem;
                foreach (PanelWrapper pcItem in Controls)
                {
                    // Cache the property reference for faster access
                    plItem = pcItem.StatusPanel;

                    // We only care about visible panels
                    if (!plItem.Visible)
                        continue;

                    switch (plItem.AutoSizeMode)
                    {
                        case StatusBarPanelAutoSize.None:
                            // Each fixed or content panel takes 4px more than its width. The
                            // placement pass adds the same 4px.
                            iRequired += 4 + plItem.RequestedWidth;
                            break;
                        case StatusBarPanelAutoSize.Contents:
                            iRequired += 4 + plItem.PreferredWidth;
                            break;
                        case StatusBarPanelAutoSize.Spring:
                            iSpring++;
                            break;
                    }

                    iVisible++;
                }

                // Add in size for gaps		
                iRequired += (iVisible > 0) ? ((iVisible - 1) * 2) : 0;

                // Calculate space left available to a spring
                int iSpare = Width - StartOffset - EndOffset - iGrip - iRequired;
                // When fixed panels overflow the width, springs get zero width rather than a
                // negative one.
                if (iSpare < 0)
                    iSpare = 0;

                // Divide space up between each spring item
                int iSpringWidth = 0;
                // Integer share per spring. The remainder is handed to the last spring in the loop
                // below.
                if (iSpring > 0 && iSpare > 0)
                    iSpringWidth = iSpare / iSpring;

                // Position panels left to right
                int iLeft = StartOffset;
                int iTop = TopOffset;
                int iHeight = Height - TopOffset - BottomOffset;

                foreach (PanelWrapper wrapper in Controls)
                {
                    // Hidden panels hide their wrapper and take no horizontal space.
                    wrapper.Visible = wrapper.StatusPanel.Visible;

                    if (wrapper.StatusPanel.Visible)
                    {
                        int iWidth = 0;

                        // Calculate panel width
                        switch (wrapper.StatusPanel.AutoSizeMode)
                        {
                            case StatusBarPanelAutoSize.None:
                                iWidth = wrapper.StatusPanel.RequestedWidth + 4;
                                break;
                            case StatusBarPanelAutoSize.Contents:
                                iWidth = wrapper.StatusPanel.PreferredWidth + 4;
                                break;
                            case StatusBarPanelAutoSize.Spring:
                                // Spare is reduced by each share, so the last spring takes what is
                                // left. Example: spare 10 and 3 springs give widths 3, 3 and 4.
                                iSpring--;
                                iSpare -= iSpringWidth;
                                if (iSpring == 0)
                                    iWidth = iSpringWidth + iSpare;
                                else
                                    iWidth = iSpringWidth;
                                break;
                        }

                        wrapper.SetBounds(iLeft, iTop, iWidth, iHeight);

                        iLeft += iWidth + 2;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Gives other code in the assembly the bar's shared color scheme.
        /// </summary>
        internal Ui.Rendering.ColorScheme Renderer
        {
            get
            {
                return this._colorScheme;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Spring widths depend on Width, so every resize re-runs layout. LayoutPanels does
            // nothing before the handle exists.
            LayoutPanels();
            Invalidate();
            base.OnResize(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // A custom BackColor, or a style without a case here, falls back to the base Panel
            // background.
            if (_defaultBackColor)
            {
                switch (_resolvedStyle)
                {
                    case Ui.Rendering.VisualStyle.IDE2005:
                        Ui.Rendering.MenuPainter.DrawBackground(e.Graphics, this, _colorScheme.StyledBaseColor,
                            _colorScheme.StyledLightColor, _colorScheme.StyledShadowColor, _gradientIde2005);
                        break;
                    case Ui.Rendering.VisualStyle.MenuItem:
                        Ui.Rendering.MenuPainter.DrawBackground(e.Graphics, this, _colorScheme.StyledBaseColor,
                            _colorScheme.StyledLightColor, _colorScheme.StyledShadowColor, _gradientOffice2003);
                        break;
                    case Ui.Rendering.VisualStyle.Office2007Blue:
                    case Ui.Rendering.VisualStyle.Office2007Silver:
                    case Ui.Rendering.VisualStyle.Office2007Black:
                        Ui.Rendering.ItemPainter.DrawBackground(e.Graphics, _resolvedStyle, ClientRectangle);
                        Ui.Rendering.ItemPainter.DrawBorder(e.Graphics, _resolvedStyle, ClientRectangle);
                        break;
                    default:
                        base.OnPaintBackground(e);
                        break;
                }
            }
            else
                base.OnPaintBackground(e);
        }

        /// <summary>
        /// The grip is drawn over the already painted background, and only when the grip is enabled
        /// and the form is in the Normal state, the same condition layout uses.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Do we actually need to draw the size grip?
            if (_showSizingGrip)
            {
                // Must have drawable area to draw the grip into
                Form fParent = FindForm();
                if ((fParent != null) && (fParent.WindowState == FormWindowState.Normal))
                {
                    // Get the brush colors to use
                    Color colorDark, colorLight;
                    // Styled grip colors apply only with the default BackColor. Otherwise the dark
                    // and light variants are derived from BackColor itself.
                    if (_defaultBackColor)
                    {
                        switch (_resolvedStyle)
                        {
                            default:
                                colorDark = System.Windows.Forms.ControlPaint.Dark(BackColor);
                                colorLight = System.Windows.Forms.ControlPaint.Light(BackColor);
                                break;
                            case Ui.Rendering.VisualStyle.MenuItem:
                                colorDark = _colorScheme.StyledPaleColor;
                                colorLight = _colorScheme.StyledAccentNeutralBis;
                                break;
                            case Ui.Rendering.VisualStyle.IDE2005:
                                colorDark = SystemColors.ControlDark;
                                colorLight = _colorScheme.StyledAccentNeutralBis;
                                break;
                            case Ui.Rendering.VisualStyle.Office2007Blue:
                            case Ui.Rendering.VisualStyle.Office2007Silver:
                            case Ui.Rendering.VisualStyle.Office2007Black:
                                colorDark = Ui.Rendering.StyleColors.GetGripDark(_resolvedStyle);
                                colorLight = Ui.Rendering.StyleColors.GetGripLight(_resolvedStyle);
                                break;
                        }
                        
                    }
                    else
                    {
                        colorDark = System.Windows.Forms.ControlPaint.Dark(BackColor);
                        colorLight = System.Windows.Forms.ControlPaint.Light(BackColor);
                    }

                    using (Pen penDrawDark = new Pen(colorDark))
                    {
                        using (Pen penDrawLight = new Pen(colorLight))
                        {
                            switch (_resolvedStyle)
                            {
                                case Ui.Rendering.VisualStyle.Office2007Blue:
                                case Ui.Rendering.VisualStyle.Office2007Silver:
                                case Ui.Rendering.VisualStyle.Office2007Black:
                                    using (SolidBrush brDark = new SolidBrush(colorDark))
                                    {
                                        using (SolidBrush brLight = new SolidBrush(colorLight))
                                        {
                                            // Determine layout from reading order
                                            bool bRightToLeft = (RightToLeft == RightToLeft.Yes);

                                            // Draw the grip blocks
                                            int iY = Height - GripSize * 2 + 1;
                                            for (int iLine = GripLines; iLine >= 1; iLine--)
                                            {
                                                // Right-to-left layouts start the row at x=1 and
                                                // step right instead of left.
                                                int iX = bRightToLeft ? 1 : (Width - GripSize * 2 + 1);
                                                for (int iBlock = 0; iBlock < iLine; iBlock++)
                                                {
                                                    {
                                                        // The light square is drawn first and the dark
                                                        // square 1px up-left over it, so the light edge
                                                        // shows as a highlight.
                                                        e.Graphics.FillRectangle(brLight, iX + GripOffset, iY + GripOffset, GripSquare, GripSquare);
                                                        e.Graphics.FillRectangle(brDark, iX, iY, GripSquare, GripSquare);
                                                    }

                                                    iX -= bRightToLeft ? -GripMove : GripMove;
                                                }

                                                iY -= GripMove;
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    // Other styles draw diagonal strokes out from the corner 2px
                                    // inside the bottom-right. Each group is dark, dark, light,
                                    // and the groups sit at distances 1-3, 5-7 and 9-11, forming
                                    // three ridges.
                                    int iRight = Width - 2;
                                    int iBottom = Height - 2;

                                    {
                                        e.Graphics.DrawLine(penDrawDark, new Point(iRight, iBottom - 1), new Point(iRight - 1, iBottom));
                                        e.Graphics.DrawLine(penDrawDark, new Point(iRight, iBottom - 2), new Point(iRight - 2, iBottom));
                                        e.Graphics.DrawLine(penDrawLight, new Point(iRight, iBottom - 3), new Point(iRight - 3, iBottom));
                                        e.Graphics.DrawLine(penDrawDark, new Point(iRight, iBottom - 5), new Point(iRight - 5, iBottom));
                                        e.Graphics.DrawLine(penDrawDark, new Point(iRight, iBottom - 6), new Point(iRight - 6, iBottom));
                                        e.Graphics.DrawLine(penDrawLight, new Point(iRight, iBottom - 7), new Point(iRight - 7, iBottom));
                                        e.Graphics.DrawLine(penDrawDark, new Point(iRight, iBottom - 9), new Point(iRight - 9, iBottom));
                                        e.Graphics.DrawLine(penDrawDark, new Point(iRight, iBottom - 10), new Point(iRight - 10, iBottom));
                                        e.Graphics.DrawLine(penDrawLight, new Point(iRight, iBottom - 11), new Point(iRight - 11, iBottom));
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            base.OnPaint(e);
        }

        // Report the sizing grip as the bottom right corner of the form
		protected override void WndProc(ref Message m)
		{
			// Hit test request?
			if (m.Msg == WM_NCHITTEST)
			{
				// Must have drawable area to draw the grip into
				Form fParent = FindForm();
				if ((fParent != null) && (fParent.WindowState == FormWindowState.Normal) && ShowSizingGrip)
				{
					// Point is in screen coordinates
					int iXPos = (short)((int)(long)(m.LParam) & 0xffff);
					int iYPos = (short)(((int)(long)(m.LParam) >> 16) & 0xffff);

					// Turn into client coordinates
					Point mousePos = PointToClient(new Point(iXPos, iYPos));

					// Is point over top level form size grip?
					if (mousePos.X > (Width - GripWidth) &&
						mousePos.Y > (Height - GripHeight))
					{
						m.Result = (IntPtr)HTBOTTOMRIGHT;
						return;
					}
				}
			}

			base.WndProc(ref m);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
            // Create and remember each of the status bar panels
			int iIndex = 0;
			// Wrappers are built from the collection only if none exist, so a re-created handle
			// does not add a second set for the same panels.
			if (Controls.Count == 0)
				foreach(ImagePanel StatusPanel in Panels)
                    CreatePanelWrapper(iIndex++, StatusPanel);

			// Gives the first layout once the handle exists, since every earlier layout request
			// was skipped.
			OnPanelsChanged(this, EventArgs.Empty);

			// Finish by calling base class
			base.OnHandleCreated(e);
		}
	}
}

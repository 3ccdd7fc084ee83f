/*
 * A WinForms user control for multi-page wizard dialogs. It mirrors a WizardPageCollection into a
 * tab control, draws a header panel with a title, the current page's subtitle and a picture, and
 * lays out a row of command buttons in a bottom panel. Any change to mode, button settings, the
 * page list or the selection reruns UpdateControlButtons. That method decides each button's
 * visibility and enabled state from its tri-state setting, the mode and the selected index, then
 * places the visible buttons from right to left. A selection change switches between header and
 * full-page layout and raises SelectedIndexChanged, then PageHiding for the old page and
 * PageShowing for the new one. Next and Back raise cancellable events before moving the selection
 * by one.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using App.Ui.Styling;

namespace App.Ui.Controls
{
    /// <summary>
    /// Collection of properties to help with the generation of a multipage wizard dialog.
    /// </summary>
    [ToolboxBitmap(typeof(WizardControl))]
    [Designer(typeof(WizardControlDesigner))]
    [DefaultProperty("Profile")]
    internal class WizardControl : UserControl 
	{
		// Instance delegates
		public delegate void WizardPageEventHandler(WizardPage page, WizardControl wizard);
		/// <summary>
		/// Both events are raised from OnTabSelectionChanged after the selection has already moved,
		/// so a PageHiding handler sees SelectedIndex pointing at the new page. PageHiding is
		/// skipped when no page was current.
		/// </summary>
		public event WizardPageEventHandler PageShowing;
		public event WizardPageEventHandler PageHiding;
		/// <summary>
		/// Relays the ContentChanged event of any page in the collection, with this control as the
		/// sender and the page's event arguments passed through unchanged.
		/// </summary>
		public event EventHandler ContentChanged;
		public event EventHandler SelectedIndexChanged;
		/// <summary>
		/// These click events only notify subscribers; none of them changes the selection or closes
		/// anything by itself.
		/// </summary>
		public event EventHandler UpdateClicked;
        public event EventHandler CancelClicked;
        public event EventHandler FinishClicked;
        public event EventHandler CloseClicked;
		public event EventHandler HelpClicked;
		/// <summary>
		/// A handler that sets Cancel to true stops Next or Back from moving the selection.
		/// </summary>
		public event CancelEventHandler NextClicking;
		public event CancelEventHandler BackClicking;

        // Class constants
        private const int ButtonMargin = 10; // Margin size around buttons - right and bottom
        /// <summary>
        /// Extra gap in OnPaintTopPanel between the picture's left edge and the area the title text
        /// may use.
        /// </summary>
        private const int PictureMargin = 10; // Right adjustment to picture

        // Class fields
        private static Image defaultPicture;

        // Instance fields
        private Image picture;
        private string title;
		private Font titleFont;
        private Font subTitleFont;
        private Color titleColor;
        private Color subTitleColor;
		private WizardMode mode;
        private bool autoDefault;
        /// <summary>
        /// The page that last received PageShowing, so that PageHiding can be raised for it on the
        /// next selection change; it is null until a page is selected.
        /// </summary>
        private WizardPage currentPage;

        // Control buttons visibility and enabled
        private WizardButtonState updateVisible;
        private WizardButtonState updateSelectable;
        private WizardButtonState cancelVisible;
        private WizardButtonState cancelSelectable;
        private WizardButtonState backVisible;
        private WizardButtonState backSelectable;
        private WizardButtonState nextVisible;
        private WizardButtonState nextSelectable;
        private WizardButtonState finishVisible;
        private WizardButtonState finishSelectable;
        private WizardButtonState closeVisible;
        private WizardButtonState closeSelectable;
        private WizardButtonState helpVisible;
        private WizardButtonState helpSelectable;

        // Instance fields
        private WizardPageCollection pages;
        private Panel panelTop;
        private Panel panelBottom;
        private Button buttonUpdate;
        private Button buttonCancel;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonFinish;
        private Button buttonClose;
        private Button buttonHelp;

        private Tabs tabControl;
        /// <summary>
        /// Created enabled with a 1 ms interval. Each tick stops it and shrinks the header by one
        /// pixel, and OnWizardLoad restarts it.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private OfficeExtender officeExtender;
        private System.ComponentModel.IContainer components;
        
        // Class constructor
        static WizardControl()
        {
            // Load the bitmap to use as the default picture for the main panel
            defaultPicture = App.Ui.Styling.ResourceLoader.LoadBitmap(typeof(WizardControl), "Crownwood.DotNetMagic.Resources.WizardPicture.bmp");
        }

        // Instance constructor
        public WizardControl() 
		{
			// This call is required by the Windows.Forms Designer.
            App.Ui.Styling.ComponentSetup.Initialize();
			// Must come first, because every subscription below uses the tab control and panels
			// that InitializeComponent creates.
			InitializeComponent();

            currentPage = null;
            // Selection changes in the tab control drive button layout, the header layout and the
            // page events.
            tabControl.SelectionChanged += new TabSelectionChangedHandler(OnTabSelectionChanged);

			pages = new WizardPageCollection();
            // These three handlers are the only place where tabs are added, removed or cleared,
            // and where per-page event handlers are attached or detached.
            pages.Cleared += new App.Ui.Styling.CollectionClearedHandler(OnPagesCleared);
            pages.Inserted += new App.Ui.Styling.CollectionChangedHandler(OnPageInserted);
            pages.Removed += new App.Ui.Styling.CollectionChangedHandler(OnPageRemoved);
            // A resize of either panel repaints both, because each panel draws separator lines
            // that depend on its own size.
            panelTop.Resize += new EventHandler(OnRepaintPanels);
            panelTop.Paint += new PaintEventHandler(OnPaintTopPanel);
            panelBottom.Resize += new EventHandler(OnRepaintPanels);
            panelBottom.Paint += new PaintEventHandler(OnPaintBottomPanel);
			// Each of these setters returns early when the new value equals the field, so setting
			// a property here may do no work by itself.
			this.Mode = WizardMode.Standard;
            this.UpdateVisible = WizardButtonState.Default;
            this.UpdateSelectable = WizardButtonState.Default;
            this.CancelVisible = WizardButtonState.Default;
            this.CancelSelectable = WizardButtonState.Default;
            this.BackVisible = WizardButtonState.Default;
            this.BackSelectable = WizardButtonState.Default;
            this.NextVisible = WizardButtonState.Default;
            this.NextSelectable = WizardButtonState.Default;
            this.FinishVisible = WizardButtonState.Default;
            this.FinishSelectable = WizardButtonState.Default;
            this.CloseVisible = WizardButtonState.Default;
            this.CloseSelectable = WizardButtonState.Default;
            this.HelpVisible = WizardButtonState.Default;
            this.HelpSelectable = WizardButtonState.Default;
            // The Reset methods go through the property setters, which invalidate the header.
            // ResetSubTitleFont is the exception, because it writes its field directly.
            this.ResetTitle();
            this.ResetTitleFont();
            this.ResetTitleColor();
            this.ResetSubTitleFont();
            this.ResetSubTitleColor();
            this.ResetPicture();
            this.ResetAutoDefault();
            // Applies the Office2007Blue styling to the tab control and the bottom panel through
            // the Style setter.
            this.ResetStyle();
            // An explicit layout pass, since the setters above may have skipped theirs when the
            // values were unchanged.
            this.UpdateControlButtons();
        }

        protected override void Dispose( bool disposing )
        {
            // The components container owns the timer and the office extender, both created with
            // it in InitializeComponent, so disposing it releases them. Child controls are
            // disposed by the base call.
            if( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Creates the tab control, the two panels, seven buttons, the timer and the extender, and
        /// docks the header top, the trailer bottom and the tabs to fill. The button Locations set
        /// here are replaced by UpdateControlButtons, and the Load event is wired to start the
        /// timer.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.tabControl = new Tabs();
            this.panelTop = new System.Windows.Forms.Panel();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonFinish = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.officeExtender = new OfficeExtender(this.components);
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tabControl
            // 
            this.tabControl.Alignment = TabAlignment.Top2;
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.ShowClose = false;
            this.tabControl.Location = new System.Drawing.Point(0, 80);
            this.tabControl.Multiline = true;
            this.tabControl.MultilineFullWidth = true;
            this.tabControl.Name = "_tabControl";
            this.tabControl.ShowArrows = false;
            this.tabControl.ShowDropSelect = false;
            this.tabControl.ShowBorder = false;
            this.tabControl.ShowToolTips = false;
            this.tabControl.AllowDragReorder = false;
            this.tabControl.Size = new System.Drawing.Size(500, 172);
            this.tabControl.TabIndex = 0;
            this.tabControl.BoldSelectedPage = true;
            // 
            // _panelTop
            // 
            this.panelTop.BackColor = System.Drawing.SystemColors.Window;
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "_panelTop";
            this.panelTop.Size = new System.Drawing.Size(500, 80);
            this.panelTop.TabIndex = 1;
            // 
            // _panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
            this.panelBottom.Controls.Add(this.buttonUpdate);
            this.panelBottom.Controls.Add(this.buttonBack);
            this.panelBottom.Controls.Add(this.buttonNext);
            this.panelBottom.Controls.Add(this.buttonCancel);
            this.panelBottom.Controls.Add(this.buttonFinish);
            this.panelBottom.Controls.Add(this.buttonClose);
            this.panelBottom.Controls.Add(this.buttonHelp);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 252);
            this.panelBottom.Name = "_panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(500, 48);
            this.panelBottom.TabIndex = 2;
            // 
            // _buttonUpdate
            // 
            this.buttonUpdate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonUpdate.Location = new System.Drawing.Point(84, 14);
            this.buttonUpdate.Name = "_buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(75, 23);
            this.buttonUpdate.TabIndex = 4;
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.Click += new EventHandler(OnButtonUpdate);
            // 
            // _buttonBack
            // 
            this.buttonBack.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonBack.Location = new System.Drawing.Point(132, 14);
            this.buttonBack.Name = "_buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(75, 23);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.Text = "< Back";
            this.buttonBack.Click += new EventHandler(OnButtonBack);
            // 
            // _buttonNext
            // 
            this.buttonNext.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNext.Location = new System.Drawing.Point(196, 14);
            this.buttonNext.Name = "_buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(75, 23);
            this.buttonNext.TabIndex = 2;
            this.buttonNext.Text = "Next >";
            this.buttonNext.Click += new EventHandler(OnButtonNext);
            // 
            // _buttonCancel
            // 
            this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(260, 14);
            this.buttonCancel.Name = "_buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new EventHandler(OnButtonCancel);
            // 
            // _buttonFinish
            // 
            this.buttonFinish.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonFinish.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonFinish.Location = new System.Drawing.Point(324, 14);
            this.buttonFinish.Name = "_buttonFinish";
            this.buttonFinish.Size = new System.Drawing.Size(75, 23);
            this.buttonFinish.TabIndex = 0;
            this.buttonFinish.Text = "Finish";
            this.buttonFinish.Click += new EventHandler(OnButtonFinish);
            // 
            // _buttonClose
            // 
            this.buttonClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClose.Location = new System.Drawing.Point(380, 14);
            this.buttonClose.Name = "_buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 0;
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new EventHandler(OnButtonClose);
            // 
            // _buttonHelp
            // 
            this.buttonHelp.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.buttonHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonHelp.Location = new System.Drawing.Point(436, 14);
            this.buttonHelp.Name = "_buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 0;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new EventHandler(OnButtonHelp);
            // 
            // _timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1;
            this.timer.Tick += new EventHandler(OnTimerTick);
            // 
            // _officeExtender
            // 
            this.officeExtender.ColorScheme = ColorScheme.Blue;
            // 
            // WizardControl
            // 
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelBottom);
            this.Name = "WizardControl";
            this.Size = new System.Drawing.Size(500, 300);
            this.Load += new EventHandler(OnWizardLoad);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// The getter reads the style straight from the tab control, so no separate field is
        /// stored.
        /// </summary>
        [Category("Appearance"), DefaultValue(typeof(App.Ui.Styling.VisualStyle), "Office2007Blue"), Description("VisualStyle that should be applied to the WizardControl.")]
        public App.Ui.Styling.VisualStyle Style
        {
            get { return this.TabControl.Style; }

            set
            {
                // The tab control receives the style as given. The bottom panel's styling below
                // depends on the value returned by StyleHelper.GetRenderer.
                TabControl.Style = value;
                // Both extender styles go back to Light first, so a Medium or Dark setting left by
                // an earlier style does not carry over; the cases below then raise only what they
                // need.
                officeExtender.SetPanelStyle(panelBottom, ExtenderStyle.Light);
                officeExtender.SetGradientStyle(panelBottom, ExtenderStyle.Light);
                // For example, Office2007Black gives a Medium gradient with the Silver scheme, and
                // Office2007Black2 gives a Dark gradient with the Black scheme. A value matching
                // no case keeps the Light settings.
                switch (App.Ui.Styling.StyleHelper.GetRenderer(value))
                {
                    case App.Ui.Styling.VisualStyle.Office2003:
                    case App.Ui.Styling.VisualStyle.OfficeXP:
                        // Only these two styles set the trailer's BackColor; the other cases
                        // change only extender settings.
                        panelBottom.BackColor = System.Drawing.SystemColors.Control;
                        break;
                    case App.Ui.Styling.VisualStyle.Office2007:
                        officeExtender.SetPanelStyle(panelBottom, ExtenderStyle.Medium);
                        break;
                    case App.Ui.Styling.VisualStyle.Office2007Blue:
                        officeExtender.SetGradientStyle(panelBottom, ExtenderStyle.Medium);
                        officeExtender.ColorScheme = ColorScheme.Blue;
                        break;
                    case App.Ui.Styling.VisualStyle.Office2007Black:
                        officeExtender.SetGradientStyle(panelBottom, ExtenderStyle.Medium);
                        officeExtender.ColorScheme = ColorScheme.Silver;
                        break;
                    case App.Ui.Styling.VisualStyle.Office2007Black2:
                        officeExtender.SetGradientStyle(panelBottom, ExtenderStyle.Dark);
                        officeExtender.ColorScheme = ColorScheme.Black;
                        break;
                }
            }
        }

        public void ResetStyle()
        {
            // Matches the DefaultValue attribute on Style, so the designer treats this value as
            // unmodified.
            Style = App.Ui.Styling.VisualStyle.Office2007Blue;
        }

        #region Wizard

        /// <summary>
        /// Gets the tabcontrol instance.
        /// </summary>
        [Category("Wizard"), Description("Access to underlying TabControl instance")]
        public Tabs TabControl
        {
            // Pages should be added through Pages and not through this tab control's TabPages,
            // since only the collection's events keep the tabs, the page handlers and the
            // index-based lookups in step.
            get { return tabControl; }
        }

        /// <summary>
        /// Gets access to the header panel.
        /// </summary>
        [Category("Wizard"), Description("Access to underlying header panel"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Panel HeaderPanel
        {
           // Returns the header panel, which EnterStandardHeader shows and EnterFullPage hides;
           // OnPaintTopPanel draws its contents.
           get { return panelTop; }
        }

        /// <summary>
        /// Gets access to the trailer panel.
        /// </summary>
        [Category("Wizard"), Description("Access to underlying trailer panel"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Panel TrailerPanel
        {
            // Returns the trailer panel that holds the buttons. Its BackColor also sets the
            // colours of the separator lines on both panels.
            get { return panelBottom; }
        }

        /// <summary>
        /// Gets the collection wizard pages.
        /// </summary>
        [Category("Wizard"), Description("Collection of wizard pages"), Localizable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WizardPageCollection Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// Gets and sets the configure behavior of the buttons on the control.
        /// </summary>
        [Category("Wizard"), Description("Determine default operation of buttons"), DefaultValue(typeof(WizardMode), "Standard")]
        public WizardMode Mode
        {
            get { return mode; }

            set 
			{ 
				// An unchanged mode skips the whole layout and button refresh.
				if (mode != value) 
				{
					mode = value;

					switch(mode)
					{
						// Wizard97 and Standard share the same layout rule: the selected page's
						// FullPage flag chooses full page or header, and with no selection the
						// header is shown.
						case WizardMode.Wizard97:
						{
							if (tabControl.SelectedIndex != -1)
							{
								// Indexing pages by the tab control's index relies on the two
								// collections being kept in the same order.
								WizardPage page = pages[tabControl.SelectedIndex];

								if (page.FullPage)
										EnterFullPage();
								else if (mode != WizardMode.Configure)
										EnterStandardHeader();
							}
							else
							{
								if (mode != WizardMode.Configure)
										EnterStandardHeader();
							}

							// The tab strip is hidden, so the user moves between pages only with
							// the buttons.
							tabControl.HideTabsMode = HideTabsModes.HideAlways;
						}
						break;
						case WizardMode.Standard:
						{
							if (tabControl.SelectedIndex != -1)
							{
								WizardPage page = pages[tabControl.SelectedIndex];

								if (page.FullPage)
										EnterFullPage();
								else if (mode != WizardMode.Configure)
										EnterStandardHeader();
							}
							else
							{
								if (mode != WizardMode.Configure)
										EnterStandardHeader();
							}

							tabControl.HideTabsMode = HideTabsModes.HideAlways;
						}
						break;
						case WizardMode.Configure:
						{
							// Configure always drops the header and shows the tab strip, so pages
							// can be picked directly. OnTabSelectionChanged never re-enters the
							// header in this mode.
							EnterFullPage();
							tabControl.HideTabsMode = HideTabsModes.ShowAlways;
						}
						break;
					}
					// Visibility, enabled state and the default button all depend on the mode, so
					// they are recomputed after every mode change.
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Reset the property value for Mode.
        /// </summary>
		public void ResetMode()
		{
			Mode = WizardMode.Standard;
		}

        /// <summary>
        /// Gets and sets the picture drawn at the right of the main panel.
        /// </summary>
        [Category("Wizard"), Description("Main panel picture"), Localizable(true)]
        public Image Picture
        {
            get { return picture; }
            // Invalidating the header makes OnPaintTopPanel redraw with the new picture; a null
            // picture gives the title the header's full width.
            set { picture = value; panelTop.Invalidate(); }
        }

        protected bool ShouldSerializePicture()
        {
            // A designer serialization hook: the picture is written only when it differs from the
            // shared default bitmap.
            return !object.Equals(picture, defaultPicture);
        }

        public void ResetPicture()
        {
            Picture = defaultPicture;
        }

		/// <summary>
		/// Gets and sets the main title text.
		/// </summary>
        [Category("Wizard"), Description("Main title text"), Localizable(true)]
        public string Title
		{
            get { return title; }
            // Invalidating the header repaints the new title at once.
            set { title = value; panelTop.Invalidate(); }
		}

        protected bool ShouldSerializeTitle()
        {
            // Compares against the same literal that ResetTitle assigns, so a reset title is not
            // serialized.
            return !title.Equals("Welcome to the Wizard Control");
        }

        public void ResetTitle()
        {
            Title = "Welcome to the Wizard Control";
        }

		/// <summary>
		/// Gets and sets the font used when drawing main title text.
		/// </summary>
        [Category("Wizard"), Description("Font for drawing main title text")]
        public Font TitleFont
		{
            get { return titleFont; }
            set { titleFont = value; panelTop.Invalidate(); }
		}

        public void ResetTitleFont()
        {
            // Builds a new Font on each call.
            TitleFont = new Font("Tahoma", 10, FontStyle.Bold);
        }

        protected bool ShouldSerializeTitleFont()
        {
            // Font.Equals compares the font's properties, not its reference, so a Tahoma 10 bold
            // font built elsewhere counts as the default.
            return !titleFont.Equals(new Font("Tahoma", 10, FontStyle.Bold));
        }

        /// <summary>
        /// Gets and sets the font used when drawing main sub-title text.
        /// </summary>
        [Category("Wizard"), Description("Font for drawing main sub-title text")]
        public Font SubTitleFont
        {
            get { return subTitleFont; }
            set { subTitleFont = value; panelTop.Invalidate(); }
        }

        public void ResetSubTitleFont()
        {
            // Writes the field directly and does not invalidate the header, unlike the other Reset
            // methods.
            subTitleFont = new Font("Tahoma", 8, FontStyle.Regular);
        }

        protected bool ShouldSerializeSubTitleFont()
        {
            return !subTitleFont.Equals(new Font("Tahoma", 8, FontStyle.Regular));
        }

		/// <summary>
		/// Gets and sets the color used when drawing main title text.
		/// </summary>
        [Category("Wizard"), Description("Color for drawing main title text")]
        public Color TitleColor
		{
            get { return titleColor; }
            set { titleColor = value; panelTop.Invalidate(); }
		}

        public void ResetTitleColor()
        {
            // Copies the ForeColor in effect at reset time; a later change to ForeColor does not
            // flow into the title colour.
            TitleColor = base.ForeColor;
        }

        protected bool ShouldSerializeTitleColor()
        {
            // The title colour is serialized only when it differs from the control's current
            // ForeColor.
            return !titleColor.Equals(base.ForeColor);
        }


		/// <summary>
		/// Gets and sets whether a default button is auto-assigned.
		/// </summary>
        [Category("Wizard"), Description("Determine if a default button should be auto-assigned"), DefaultValue(false)]
        public bool AutoDefault
		{
            get { return autoDefault; }

            set 
			{ 
				if (autoDefault != value) 
				{
					autoDefault = value; 
					// Changing the flag reassigns, or clears, the parent form's AcceptButton at
					// once.
					AutoAssignDefaultButton();
				}
			}
		}

        public void ResetAutoDefault()
        {
            AutoDefault = false;
        }

        /// <summary>
        /// Gets and sets the color used when drawing main sub-title text.
        /// </summary>
        [Category("Wizard"), Description("Color for drawing main sub-title text")]
        public Color SubTitleColor
        {
            get { return subTitleColor; }
            // Invalidates the header so the subtitle is redrawn in the new colour.
            set { subTitleColor = value; panelTop.Invalidate(); }
        }

        public void ResetSubTitleColor()
        {
            // Copies the ForeColor in effect at reset time, as ResetTitleColor does.
            SubTitleColor = base.ForeColor;
        }

        protected bool ShouldSerializeSubTitleColor()
        {
            return !subTitleColor.Equals(base.ForeColor);
        }
        #endregion

        /// <summary>
        /// Gets the Update button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button UpdateButton { get { return buttonUpdate; } }

        /// <summary>
        /// Gets and sets the visibility of the Update button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Update button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState UpdateVisible
        {
            // The Visible and Selectable pairs for all seven buttons work the same way: a setter
            // stores the tri-state value and reruns UpdateControlButtons only when the value
            // changes.
            get { return updateVisible; }

            set 
			{ 
				if (updateVisible != value)
				{
					updateVisible = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the selectability of the Update button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Update button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState UpdateSelectable
        {
            get { return updateSelectable; }

            set 
			{ 
				if (updateSelectable != value)
				{
					updateSelectable = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the text for the Update button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Update control button"), DefaultValue("Update"), Localizable(true)]
        public string UpdateText
        {
            // Text passes straight through to the button, with no field and no relayout; the
            // button keeps its width, so a long text is not given more room.
            get { return buttonUpdate.Text; }
            set { buttonUpdate.Text = value; }
        }

        /// <summary>
        /// Gets the Cancel button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button CancelButton { get { return buttonCancel; } }

        /// <summary>
        /// Gets and sets the visibility of the Cancel button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Cancel button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState CancelVisible
        {
            get { return cancelVisible; }

            set 
			{ 
				if (cancelVisible != value)
				{
					cancelVisible = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the selectability of the Cancel button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Cancel button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState CancelSelectable
        {
            get { return cancelSelectable; }

            set 
			{ 
				if (cancelSelectable != value)
				{
					cancelSelectable = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the text for the Cancel button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Cancel control button"), DefaultValue("Cancel"), Localizable(true)]
        public string CancelText
        {
            get { return buttonCancel.Text; }
            set { buttonCancel.Text = value; }
        }

        /// <summary>
        /// Gets the Back button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button BackButton { get { return buttonBack; } }

        /// <summary>
        /// Gets and sets the visibility of the Back button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Back button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState BackVisible
        {
            get { return backVisible; }

            set 
			{ 
				if (backVisible != value)
				{
					backVisible = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the selectability of the Back button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Back button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState BackSelectable
        {
            get { return backSelectable; }

            set 
			{ 
				if (backSelectable != value)
				{
					backSelectable = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the text for the Back button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Back control button"), DefaultValue("< Back"), Localizable(true)]
        public string BackText
        {
            get { return buttonBack.Text; }
            set { buttonBack.Text = value; }
        }

        /// <summary>
        /// Gets the Next button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button NextButton { get { return buttonNext; } }

        /// <summary>
        /// Gets and sets the visibility of the Next button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Next button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState NextVisible
        {
            get { return nextVisible; }

            set
            {
                if (nextVisible != value)
                {
                    nextVisible = value;
                    UpdateControlButtons();
                }
            }
        }

        /// <summary>
        /// Gets and sets the selectability of the Next button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Next button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState NextSelectable
        {
            get { return nextSelectable; }

            set
            {
                if (nextSelectable != value)
                {
                    nextSelectable = value;
                    UpdateControlButtons();
                }
            }
        }

        /// <summary>
        /// Gets and sets the text for the Next button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Next control button"), DefaultValue("Next >"), Localizable(true)]
        public string NextText
        {
            get { return buttonNext.Text; }
            set { buttonNext.Text = value; }
        }

        /// <summary>
        /// Gets the Finish button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button FinishButton { get { return buttonFinish; } }

        /// <summary>
        /// Gets and sets the visibility of the Finish button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Finish button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState FinishVisible
        {
            get { return finishVisible; }

            set 
			{ 
				if (finishVisible != value)
				{
					finishVisible = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the selectability of the Finish button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Finish button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState FinishSelectable
        {
            get { return finishSelectable; }

            set 
			{ 
				if (finishSelectable != value)
				{
					finishSelectable = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the text for the Finish button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Finish control button"), DefaultValue("Finish"), Localizable(true)]
        public string FinishText
        {
            get { return buttonFinish.Text; }
            set { buttonFinish.Text = value; }
        }

        /// <summary>
        /// Gets the Close button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button CloseButton { get { return buttonClose; } }

        /// <summary>
        /// Gets and sets the visibility of the Close button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Close button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState CloseVisible
        {
            get { return closeVisible; }

            set
            {
                if (closeVisible != value)
                {
                    closeVisible = value;
                    UpdateControlButtons();
                }
            }
        }

        /// <summary>
        /// Gets and sets the selectability of the Close button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Close button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState CloseSelectable
        {
            get { return closeSelectable; }

            set
            {
                if (closeSelectable != value)
                {
                    closeSelectable = value;
                    UpdateControlButtons();
                }
            }
        }

        /// <summary>
        /// Gets and sets the text for the Close button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Close control button"), DefaultValue("Close"), Localizable(true)]
        public string CloseText
        {
            get { return buttonClose.Text; }
            set { buttonClose.Text = value; }
        }

        /// <summary>
        /// Gets the Help button instance.
        /// </summary>
        [Category("Control Buttons"), Description("Modify default button properties"), Browsable(false)]
        public Button HelpButton { get { return buttonHelp; } }

        /// <summary>
        /// Gets and sets the visibility of the Help button.
        /// </summary>
        [Category("Control Buttons"), Description("Define visibility of Help button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState HelpVisible
        {
            get { return helpVisible; }

            set 
			{ 
				if (helpVisible != value)
				{
					helpVisible = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the selectability of the Help button.
        /// </summary>
        [Category("Control Buttons"), Description("Define selectability of Help button"), DefaultValue(typeof(WizardButtonState), "Default")]
        public WizardButtonState HelpSelectable
        {
            get { return helpSelectable; }

            set 
			{ 
				if (helpSelectable != value)
				{
					helpSelectable = value;
					UpdateControlButtons();
				}
			}
        }

        /// <summary>
        /// Gets and sets the text for the Help button.
        /// </summary>
        [Category("Control Buttons"), Description("Modify the text for the Help control button"), DefaultValue("Help"), Localizable(true)]
        public string HelpText
        {
            get { return buttonHelp.Text; }
            set { buttonHelp.Text = value; }
        }
        /// <summary>
        /// Gets and sets the currently selected index.
        /// </summary>
        [Category("Wizard"), Description("Index of currently selected WizardPage")]
        public int SelectedIndex
        {
            // Reads and writes the tab control's index; -1 means no page is selected.
            get { return tabControl.SelectedIndex; }
            // Button and header updates follow from the tab control's SelectionChanged event, not
            // from this setter.
            set { tabControl.SelectedIndex = value; }
        }

        /// <summary>
        /// The protected virtual raise methods below let a derived class override or extend each
        /// event. Each one checks for null, so nothing happens when there are no subscribers.
        /// </summary>
        protected virtual void OnPageShowing(WizardPage page)
        {
            if (PageShowing != null)
                PageShowing(page, this);
        }

        protected virtual void OnPageHiding(WizardPage page)
        {
            if (PageHiding != null)
                PageHiding(page, this);
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, e);
        }
 
        // this is the onClicked Event Call chain
        protected virtual void OnCloseClicked(EventArgs e)
        {
            if (CloseClicked != null)
                CloseClicked(this, e);
        }

        protected virtual void OnFinishClicked(EventArgs e)
        {
            if (FinishClicked != null)
                FinishClicked(this, e);
        }

        protected virtual void OnNextClicking(System.ComponentModel.CancelEventArgs e)
        {
            if (NextClicking != null)
                NextClicking(this, e);
        }

        protected virtual void OnBackClicking(System.ComponentModel.CancelEventArgs e)
        {
            if (BackClicking != null)
                BackClicking(this, e);
        }

        protected virtual void OnCancelClicked(EventArgs e)
        {
            if (CancelClicked != null)
                CancelClicked(this, e);
        }

        protected virtual void OnUpdateClicked(EventArgs e)
        {
            if (UpdateClicked != null)
                UpdateClicked(this, e);
        }

        protected virtual void OnHelpClicked(EventArgs e)
        {
            if (HelpClicked != null)
                HelpClicked(this, e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Only requests a layout pass. The buttons keep their place on resize through their
            // Top|Right anchors, and their Left values are computed only when UpdateControlButtons
            // runs.
            PerformLayout();
        }

		private void UpdateControlButtons()
        {
            // Slots are filled from the right, starting one margin in from the edge. For example,
            // in Standard mode with default settings and a width of 500: Finish at 415, Next at
            // 330, Back at 245 and Cancel at 160, with Help, Close and Update hidden.
            int x = Width - ButtonMargin - buttonFinish.Width;
            bool showHelp = ShouldShowHelp();
            bool showClose = ShouldShowClose();
            bool showFinish = ShouldShowFinish();
            bool showNext = ShouldShowNext();
            bool showBack = ShouldShowBack();
            bool showCancel = ShouldShowCancel();
            bool showUpdate = ShouldShowUpdate();

            // The right-to-left order is Help, Close, Finish, Next, Back, Cancel, Update. A hidden
            // button takes no slot, so the buttons left of it shift right.
            if (showHelp)
            {
                buttonHelp.Left = x;
                x -= buttonHelp.Width + ButtonMargin;
                buttonHelp.Enabled = ShouldEnableHelp();
                buttonHelp.Show();
            }
            else
                buttonHelp.Hide();

            if (showClose)
            {
                buttonClose.Left = x;
                x -= buttonClose.Width + ButtonMargin;
                buttonClose.Enabled = ShouldEnableClose();
                buttonClose.Show();
            }
            else
                buttonClose.Hide();

            if (showFinish)
            {
                buttonFinish.Left = x;
                x -= buttonFinish.Width + ButtonMargin;
                buttonFinish.Enabled = ShouldEnableFinish();
                buttonFinish.Show();
            }
            else
                buttonFinish.Hide();

            if (showNext)
            {
                buttonNext.Left = x;
                x -= buttonNext.Width + ButtonMargin;
                buttonNext.Enabled = ShouldEnableNext();
                buttonNext.Show();
            }
            else
                buttonNext.Hide();

            if (showBack)
            {
                buttonBack.Left = x;
                x -= buttonBack.Width + ButtonMargin;
                buttonBack.Enabled = ShouldEnableBack();
                buttonBack.Show();
            }
            else
                buttonBack.Hide();

            if (showCancel)
            {
                buttonCancel.Left = x;
                x -= buttonCancel.Width + ButtonMargin;
                buttonCancel.Enabled = ShouldEnableCancel();
                buttonCancel.Show();
            }
            else
                buttonCancel.Hide();

            if (showUpdate)
            {
                buttonUpdate.Left = x;
                x -= buttonUpdate.Width + ButtonMargin;
                buttonUpdate.Enabled = ShouldEnableUpdate();
                buttonUpdate.Show();
            }
            else
                buttonUpdate.Hide();
            // Runs after layout so the default button matches the mode and selection just applied.
            AutoAssignDefaultButton();
        }

        private void AutoAssignDefaultButton()
        {
            // FindForm returns null until the control sits on a form, for example during the
            // constructor, and then the form's AcceptButton is left alone.
            Form parentForm = FindForm();
            if (parentForm != null)
            {
                // When autoDefault is off or no page is selected, AcceptButton is set to null,
                // replacing any button the form had assigned.
                if (autoDefault && tabControl.SelectedIndex >= 0)
                {
                    switch (mode)
                    {
                        // With 4 pages in Wizard97, index 3 gets Close, index 2 gets Cancel, and
                        // indexes 0 and 1 get Next.
                        case WizardMode.Wizard97:
                            if (tabControl.SelectedIndex == tabControl.TabPages.Count - 1)
                                parentForm.AcceptButton = buttonClose;
                            else if (tabControl.SelectedIndex == (tabControl.TabPages.Count - 2))
                                parentForm.AcceptButton = buttonCancel;
                            else
                                parentForm.AcceptButton = buttonNext;
                            break;
                        // In Standard mode only the last page makes Finish the default; every
                        // earlier page uses Next.
                        case WizardMode.Standard:
                            if (tabControl.SelectedIndex == tabControl.TabPages.Count - 1)
                                parentForm.AcceptButton = buttonFinish;
                            else
                                parentForm.AcceptButton = buttonNext;
                            break;
                        case WizardMode.Configure:
                            parentForm.AcceptButton = buttonUpdate;
                            break;
                    }
                }
                else
                    parentForm.AcceptButton = null;
            }
        }

        /// <summary>
        /// Under Default, Close appears only in Wizard97 and only on the last page.
        /// </summary>
        private bool ShouldShowClose()
        {
            bool a = false;
            switch (closeVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            if (tabControl.SelectedIndex != -1)
                                if (tabControl.SelectedIndex == tabControl.TabPages.Count - 1)
                                    a = true;
                            break;

                        case WizardMode.Standard:
                            break;

                        case WizardMode.Configure:
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// For Close, Default enables the button just like Yes.
        /// </summary>
        private bool ShouldEnableClose()
        {
            bool a = false;
            switch (closeSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    a = true;
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// Under Default, Finish is visible only in Standard mode, on every page.
        /// </summary>
        private bool ShouldShowFinish()
        {
            bool a = false;
            switch (finishVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            break;

                        case WizardMode.Standard:
                            a = true;
                            break;

                        case WizardMode.Configure:
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// For Finish, Default enables the button just like Yes.
        /// </summary>
        private bool ShouldEnableFinish()
        {
            bool a = false;
            switch (finishSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    a = true;
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// In Wizard97, Next is visible only before the last two pages. With 5 pages it shows on
        /// indexes 0 to 2 and is hidden on 3 and 4. In Standard it is always visible; in Configure
        /// it is hidden.
        /// </summary>
        private bool ShouldShowNext()
        {
            bool a = false;
            switch (nextVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            if (tabControl.SelectedIndex != -1)
                            {
                                if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 2))
                                    a = true;
                            }
                            break;

                        case WizardMode.Standard:
                            a = true;
                            break;

                        case WizardMode.Configure:
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// In Wizard97, enabling follows the visibility rule. In Standard and Configure, Next is
        /// enabled on every page but the last, for example disabled at index 4 of 5 pages, and
        /// disabled when nothing is selected.
        /// </summary>
        private bool ShouldEnableNext()
        {
            bool a = false;
            switch (nextSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            if (tabControl.SelectedIndex != -1)
                            {
                                if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 2))
                                    a = true;
                            }
                            break;

                        case WizardMode.Standard:
                            if (tabControl.SelectedIndex != -1)
                            {
                                if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 1))
                                    a = true;
                            }
                            break;

                        case WizardMode.Configure:
                            if (tabControl.SelectedIndex != -1)
                            {
                                if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 1))
                                    a = true;
                            }
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// In Wizard97, Back shows only strictly between the first page and the last two; with 5
        /// pages that is indexes 1 and 2. It is always shown in Standard and hidden in Configure.
        /// </summary>
        private bool ShouldShowBack()
        {
            bool a = false;
            switch (backVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            if (tabControl.SelectedIndex > 0)
                            {
                                if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 2))
                                    a = true;
                            }
                            break;

                        case WizardMode.Standard:
                            a = true;
                            break;

                        case WizardMode.Configure:
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// For Back, Default ignores the mode and enables the button on any page after the first.
        /// </summary>
        private bool ShouldEnableBack()
        {
            bool a = false;
            switch (backSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    if (tabControl.SelectedIndex > 0)
                        a = true;
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// In Wizard97, Cancel is hidden on the last page and when nothing is selected; in Standard
        /// and Configure it is always shown.
        /// </summary>
        private bool ShouldShowCancel()
        {
            bool a = false;
            switch (cancelVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            if (tabControl.SelectedIndex != -1)
                            {
                                if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 1))
                                    a = true;
                            }
                            break;

                        case WizardMode.Standard:
                            a = true;
                            break;

                        case WizardMode.Configure:
                            a = true;
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// For Cancel, Default enables the button just like Yes.
        /// </summary>
        private bool ShouldEnableCancel()
        {
            bool a = false;
            switch (cancelSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    a = true;
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// Under Default, Update appears only in Configure mode.
        /// </summary>
        private bool ShouldShowUpdate()
        {
            bool a = false;
            switch (updateVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    switch (mode)
                    {
                        case WizardMode.Wizard97:
                            break;

                        case WizardMode.Standard:
                            break;

                        case WizardMode.Configure:
                            a = true;
                            break;
                    }
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// For Update, Default enables the button just like Yes.
        /// </summary>
        private bool ShouldEnableUpdate()
        {
            bool a = false;
            switch (updateSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    a = true;
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// For Help, Default enables the button just like Yes.
        /// </summary>
        private bool ShouldEnableHelp()
        {
            bool a = false;
            switch (helpSelectable)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    a = true;
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        /// <summary>
        /// Default hides Help in every mode, so the button appears only when HelpVisible is Yes.
        /// </summary>
        private bool ShouldShowHelp()
        {
            bool a = false;
            switch (helpVisible)
            {
                case WizardButtonState.Yes:
                    a = true;
                    break;

                case WizardButtonState.Default:
                    break;

                case WizardButtonState.No:
                    break;
            }
            return a;
        }

        private void EnterStandardHeader()
        {
            panelTop.Show();
            // Places the tabs below the header, stopping one pixel above the trailer. With the
            // designer sizes (header 80, trailer top 252), the height is 252 - 80 - 1 = 171.
            tabControl.Top = panelTop.Height;
            tabControl.Height = panelBottom.Top - panelTop.Height - 1;
        }

        private void EnterFullPage()
        {
            // Hides the header and lets the tabs start at the top. With the trailer top at 252,
            // the height is 251.
            panelTop.Hide();
            tabControl.Top = 0;
            tabControl.Height = panelBottom.Top - 1;
        }

        #region Events-Set

        /// <summary>
        /// The order matters: buttons first, then layout, a header repaint for the new subtitle,
        /// SelectedIndexChanged, PageHiding for the old page and PageShowing for the new one. The
        /// old and new tab arguments are not consulted.
        /// </summary>
        private void OnTabSelectionChanged(Tabs tabs, WizardTabEventArgs oldTab, WizardTabEventArgs newTab)
        {
			UpdateControlButtons();

            if (tabControl.SelectedIndex != -1)
            {
                WizardPage page = pages[tabControl.SelectedIndex];

                // In Configure mode a page without FullPage leaves the layout as it is, which
                // stays full-page from the Mode setter.
                if (page.FullPage)
                    EnterFullPage();
				else if (mode != WizardMode.Configure)
                    EnterStandardHeader();
            }
            else
            {
				if (mode != WizardMode.Configure)
                    EnterStandardHeader();
            }
            panelTop.Invalidate();

            OnSelectedIndexChanged(EventArgs.Empty);

            // currentPage is cleared before the lookup, so a selection of -1 leaves it null and no
            // PageShowing is raised.
            if (currentPage != null)
            {
                OnPageHiding(currentPage);
                currentPage = null;
            }

            if (tabControl.SelectedIndex != -1)
            {
                currentPage = pages[tabControl.SelectedIndex];
            }

            if (currentPage != null)
            {
                OnPageShowing(currentPage);
            }
        }

        private void OnButtonHelp(object sender, EventArgs e)
        {
            // Every button handler raises its event with EventArgs.Empty rather than the click's
            // own arguments.
            OnHelpClicked(EventArgs.Empty);
        }

        private void OnButtonClose(object sender, EventArgs e)
        {
            OnCloseClicked(EventArgs.Empty);
        }

        private void OnButtonFinish(object sender, EventArgs e)
        {
            OnFinishClicked(EventArgs.Empty);
        }

        private void OnButtonNext(object sender, EventArgs e)
        {
            // The Enabled check also covers a click raised in code, so NextSelectable and the
            // Default rules still hold.
            if (buttonNext.Enabled)
            {
                CancelEventArgs ce = new CancelEventArgs(false);

                OnNextClicking(ce);
                if (!ce.Cancel)
                {
                    // Even when not cancelled, Next does nothing on the last page; otherwise the
                    // index moves by one and OnTabSelectionChanged follows.
                    if (tabControl.SelectedIndex < (tabControl.TabPages.Count - 1))
                        tabControl.SelectedIndex += 1;
                }
            }
        }

        private void OnButtonBack(object sender, EventArgs e)
        {
            // Back raises BackClicking without checking Enabled; if the event is not cancelled,
            // the index drops by one only when it is above 0.
            CancelEventArgs ce = new CancelEventArgs(false);

            OnBackClicking(ce);
            if (!ce.Cancel)
            {
                if (tabControl.SelectedIndex > 0)
                    tabControl.SelectedIndex -= 1;
            }
        }

        private void OnButtonCancel(object sender, EventArgs e)
        {
            OnCancelClicked(EventArgs.Empty);
        }

        private void OnButtonUpdate(object sender, EventArgs e)
        {
            OnUpdateClicked(EventArgs.Empty);
        }

        // Add/Remove pages from the tab control when the underlying collection changes
        private void OnPagesCleared()
        {
            // Handlers are detached before the tabs are cleared, so cleared pages stop calling
            // back. Removing with a new delegate works because delegates compare by target and
            // method. The typed foreach casts every tab to WizardPage.
            foreach (WizardPage page in tabControl.TabPages)
            {
                page.FullPageChanged -= new EventHandler(OnPageFullPageChanged);
                page.SubTitleChanged -= new EventHandler(OnPageSubTitleChanged);
                page.ContentChanged -= new EventHandler(OnPageContentChanged);
            }
            // Clears only the tabs; the collection has already emptied itself before raising
            // Cleared.
            tabControl.TabPages.Clear();

            UpdateControlButtons();
        }

        private void OnPageInserted(int index, object value)
        {
            // Items must be WizardPage instances; for anything else the as cast yields null and
            // the subscriptions below fail.
            WizardPage page = value as WizardPage;

            page.FullPageChanged += new EventHandler(OnPageFullPageChanged);
            page.SubTitleChanged += new EventHandler(OnPageSubTitleChanged);
            page.ContentChanged += new EventHandler(OnPageContentChanged);
            // Inserting at the collection's own index keeps pages[i] and tab i the same page.
            tabControl.TabPages.Insert(index, page);

            UpdateControlButtons();
        }

        private void OnPageRemoved(int index, object value)
        {
            // The page is read from the tab at the same index rather than from value, which relies
            // on the two collections sharing indices.
            WizardPage page = tabControl.TabPages[index] as WizardPage;

            page.FullPageChanged -= new EventHandler(OnPageFullPageChanged);
            page.SubTitleChanged -= new EventHandler(OnPageSubTitleChanged);
            page.ContentChanged -= new EventHandler(OnPageContentChanged);
            tabControl.TabPages.RemoveAt(index);

            UpdateControlButtons();
        }

        private void OnPageFullPageChanged(object sender, EventArgs e)
        {
            WizardPage page = sender as WizardPage;

            // Only the selected page's FullPage change alters the layout; other pages pick up
            // their flag when selected. In Configure mode, clearing the flag leaves the full-page
            // layout in place.
            if (tabControl.SelectedIndex == pages.IndexOf(page))
            {
                if (page.FullPage)
                    EnterFullPage();
				else if (mode != WizardMode.Configure)
                    EnterStandardHeader();
            }
        }

        private void OnPageSubTitleChanged(object sender, EventArgs e)
        {
            WizardPage page = sender as WizardPage;

            // Only the selected page's subtitle is drawn, so changes to other pages need no
            // repaint.
            if (tabControl.SelectedIndex == pages.IndexOf(page))
                panelTop.Invalidate();
        }

        private void OnPageContentChanged(object sender, EventArgs e)
        {
            // The sender is this control, not the page, so subscribers cannot tell from it which
            // page changed.
            if (ContentChanged != null)
                    ContentChanged(this, e);
        }

        private void OnRepaintPanels(object sender, EventArgs e)
        {
            // Both panels are invalidated because each draws two separator lines along an edge
            // across its width.
            panelTop.Invalidate();
            panelBottom.Invalidate();
        }

        #endregion

        #region Events-Paint
        private void OnPaintTopPanel(object sender, PaintEventArgs pe)
        {
            // x becomes the right limit of the text area: the full width without a picture,
            // otherwise the space left of the picture and PictureMargin.
            int x = panelTop.Width;
            if (picture != null)
            {
                // y centres the picture vertically and is reused as its right gap. For example, a
                // height of 80 with a 60x60 picture gives y = 10; at width 500 the picture is
                // drawn at 430, and x = 500 - 80 = 420.
                int y = ((panelTop.Height - picture.Height) / 2);
                pe.Graphics.DrawImage(picture, (panelTop.Width - picture.Width - y), y, picture.Width, picture.Height);
                x -= picture.Width + y + PictureMargin;
            }

            // The title box starts at (10,10) and is one title-font line high; its width x - 10
            // keeps the text clear of the picture.
            RectangleF rect = new Rectangle(10, 10, x - 10, titleFont.Height);
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;
                sf.Trimming = StringTrimming.EllipsisCharacter;

                // NoWrap with EllipsisCharacter keeps the title on one line and ends it with an
                // ellipsis when it is too long.
                sf.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                using (SolidBrush drawBrush = new SolidBrush(titleColor))
                    pe.Graphics.DrawString(title, titleFont, drawBrush, rect, sf);

                // The subtitle is drawn only when a page is selected.
                if (tabControl.SelectedIndex != -1)
                {
                    // The subtitle box sits 5 pixels below the title, is indented 10 more and ends
                    // 5 pixels above the header's bottom. For a 16-pixel title font, it starts at
                    // 31 and is 44 high in an 80-pixel header.
                    rect.Y = rect.Bottom + 5;
                    rect.X += 10;
                    rect.Width -= 10;
                    rect.Height = panelTop.Height - rect.Y - 5;

                    sf.LineAlignment = StringAlignment.Near;
                    // Only NoClip is set here, so unlike the title the subtitle may wrap over
                    // several lines.
                    sf.FormatFlags = StringFormatFlags.NoClip;
                    // Reads the page from the tab control, which holds the same WizardPage objects
                    // as pages.
                    WizardPage page = tabControl.TabPages[tabControl.SelectedIndex] as WizardPage;
                    using (SolidBrush drawBrush = new SolidBrush(subTitleColor))
                        pe.Graphics.DrawString(page.SubTitle, subTitleFont, drawBrush, rect, sf);
                }

                // The header's bottom edge gets a dark line above a light one, both taken from the
                // trailer's BackColor so the edge matches the trailer's styling.
                using (Pen lightPen = new Pen(ControlPaint.LightLight(panelBottom.BackColor)))
                {
                    using (Pen darkPen = new Pen(ControlPaint.Light(ControlPaint.Dark(panelBottom.BackColor))))
                    {
                        pe.Graphics.DrawLine(darkPen, 0, panelTop.Height - 2, panelTop.Width, panelTop.Height - 2);
                        pe.Graphics.DrawLine(lightPen, 0, panelTop.Height - 1, panelTop.Width, panelTop.Height - 1);
                    }
                }
            }
        }

        private void OnPaintBottomPanel(object sender, PaintEventArgs pe)
        {
            using (Pen lightPen = new Pen(ControlPaint.LightLight(panelBottom.BackColor)))
            {
                using (Pen darkPen = new Pen(ControlPaint.Light(ControlPaint.Dark(panelBottom.BackColor))))
                {
                    // Draws the same dark-then-light pair along the trailer's top edge, rows 0 and
                    // 1.
                    pe.Graphics.DrawLine(darkPen, 0, 0, panelBottom.Width, 0);
                    pe.Graphics.DrawLine(lightPen, 0, 1, panelBottom.Width, 1);
                }
            }
        }
        #endregion

        #region Events-Focus
        private void OnWizardLoad(object sender, EventArgs e)
        {
            // The timer was created enabled, so it may already have ticked once; Start restarts it
            // for another single tick.
            timer.Start();
        }

        private void OnTimerTick(object sender, System.EventArgs e)
        {
            // Stopping first means one tick does the work once per start.
            timer.Stop();
            // Shrinking the header by one pixel raises its Resize event, which runs
            // OnRepaintPanels and repaints both panels; each tick that runs takes away one pixel.
            panelTop.Height -= 1;
        }
        #endregion
    }
}

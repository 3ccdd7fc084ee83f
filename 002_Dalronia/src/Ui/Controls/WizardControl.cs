using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using OfficeColorScheme = Ui.Rendering.ColorScheme2;

namespace Ui.Controls
{
	/// <summary>
	/// Implements a wizard GUI environment
	/// </summary>
	[ToolboxBitmap(typeof(WizardControl))]
	[Designer(typeof(WizardControlDesigner))]
	[DefaultProperty("Profile")]
	public class WizardControl : System.Windows.Forms.UserControl
	{
		// Define class constants

		private const int Gap		= 10;
		private const int TextIndent		= 10;

		private static System.Drawing.Image _standardPicture;

		// Define instance fields
        private System.Drawing.Image _picture;
        private string _title;
		private System.Drawing.Font _fontTitle;
		private System.Drawing.Font _fontSubTitle;
		private System.Drawing.Color _colorTitle;
		private System.Drawing.Color _colorSubTitle;

		private ButtonMode _buttonBehavior;
		private bool _autoDefault;
		private WizardPage _selectedPage;

		private ButtonSetting _updateVisibility;
		private ButtonSetting _updateEnabled;
		private ButtonSetting _cancelVisibility;
		private ButtonSetting _cancelEnabled;
		private ButtonSetting _backVisibility;
		private ButtonSetting _backEnabled;
		private ButtonSetting _nextVisibility;
		private ButtonSetting _nextEnabled;
		private ButtonSetting _finishVisibility;
		private ButtonSetting _finishEnabled;
		private ButtonSetting _closeVisibility;
		private ButtonSetting _closeEnabled;
		private ButtonSetting _helpVisibility;
		private ButtonSetting _helpEnabled;
        private WizardPageCollection _pages;

		// Define instance controls
		private System.Windows.Forms.Panel _panelTop;
		private System.Windows.Forms.Panel _panelBottom;
		private System.Windows.Forms.Button _buttonUpdate;
		private System.Windows.Forms.Button _buttonCancel;
		private System.Windows.Forms.Button _buttonBack;
		private System.Windows.Forms.Button _buttonNext;
		private System.Windows.Forms.Button _buttonFinish;
		private System.Windows.Forms.Button _buttonClose;
		private System.Windows.Forms.Button _buttonHelp;
        private TabControl _tabControl;
		private System.Windows.Forms.Timer _pagesTimer;
		private OfficeExtender _officeExtender;
		// Required to support designer
		private System.ComponentModel.IContainer components = null;

		// Define delegates
		public delegate void PageEventHandler(WizardPage page, WizardControl wizard);

		// Define events
		public event PageEventHandler PageEntering;
		public event PageEventHandler PageLeaving;
		public event System.EventHandler ContentChanged;
		public event System.EventHandler SelectionChanged;
		public event System.EventHandler UpdateClicked;
		public event System.EventHandler CancelClicked;
		public event System.EventHandler FinishClicked;
		public event System.EventHandler CloseClicked;
		public event System.EventHandler HelpClicked;
		public event System.ComponentModel.CancelEventHandler NextClicking;
		public event System.ComponentModel.CancelEventHandler BackClicking;

		/// <summary>
		/// The default image is loaded once and shared by all instances. ShouldSerializeHeaderImage
		/// compares against this same object.
		/// </summary>
		static WizardControl()
		{
			// Cache the standard image
			_standardPicture = Ui.Rendering.ResourceLoader.LoadBitmap(typeof(WizardControl), "Crownwood.DotNetMagic.Resources.WizardPicture.bmp");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public WizardControl()
		{
			// Do startup hack
			Ui.Rendering.Bootstrap.Initialize();

			// Initialize instance variables
			InitializeComponent();

			// No page selected
			_selectedPage = null;

			// We want to handle the selection changed event
			_tabControl.SelectionChanged += new SelectedItemChangedHandler(OnTabSelectionChanged);

			// Define the collection class used by the wizard
			_pages = new WizardPageCollection();

			// Tell use when pages are added/removed
			_pages.Cleared += new Ui.Rendering.ButtonsClearedHandler(OnPagesCleared);
			_pages.Inserted += new Ui.Rendering.ButtonAddedHandler(OnPageInserted);
			_pages.Removed += new Ui.Rendering.ButtonAddedHandler(OnPageRemoved);

			// Hook into events
			_panelTop.Resize +=new System.EventHandler(OnPanelResize);
			_panelTop.Paint +=new PaintEventHandler(OnPaintHeader);
			_panelBottom.Resize +=new System.EventHandler(OnPanelResize);
			_panelBottom.Paint +=new PaintEventHandler(OnPaintTrailer);

			// Default settings for all control buttons
			_updateVisibility = _updateEnabled = ButtonSetting.Default;
			_cancelVisibility = _updateEnabled = ButtonSetting.Default;
			_backVisibility = _backEnabled = ButtonSetting.Default;
			_nextVisibility = _nextEnabled = ButtonSetting.Default;
			_finishVisibility = _finishEnabled = ButtonSetting.Default;
			_closeVisibility = _closeEnabled = ButtonSetting.Default;
			_helpVisibility = _helpEnabled = ButtonSetting.Default;

			// Call layout routines
			ResetButtonBehavior();
			ResetTitle();
			ResetTitleFont();
			ResetTitleColor();
			ResetSubtitleFont();
			ResetSubtitleColor();
			ResetHeaderImage();
			ResetAutoDefault();
			ResetStyle();
			UpdateControlButtons();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			this._tabControl = new TabControl();
			this._panelTop = new System.Windows.Forms.Panel();
			this._panelBottom = new System.Windows.Forms.Panel();
			this._buttonUpdate = new System.Windows.Forms.Button();
			this._buttonBack = new System.Windows.Forms.Button();
			this._buttonNext = new System.Windows.Forms.Button();
			this._buttonCancel = new System.Windows.Forms.Button();
			this._buttonFinish = new System.Windows.Forms.Button();
			this._buttonClose = new System.Windows.Forms.Button();
			this._buttonHelp = new System.Windows.Forms.Button();
			this._pagesTimer = new System.Windows.Forms.Timer(this.components);
			this._officeExtender = new OfficeExtender(this.components);
			this._panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// _tabControl
			// 
			this._tabControl.LayoutMode = TabAppearance.Single;
			this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tabControl.ShowGlow = false;
			this._tabControl.Location = new System.Drawing.Point(0, 80);
			this._tabControl.MultiLine = true;
			this._tabControl.ReserveExtraLine = true;
			this._tabControl.Name = "_tabControl";
			this._tabControl.GradientHeader = false;
			this._tabControl.ShowFrame = false;
			this._tabControl.ShowNavButtons = false;
			this._tabControl.ShowCloseButton = false;
			this._tabControl.ShowDropButton = false;
			this._tabControl.Size = new System.Drawing.Size(500, 172);
			this._tabControl.TabIndex = 0;
			this._tabControl.ShowTipOnHover = true;
			// 
			// _panelTop
			// 
			this._panelTop.BackColor = System.Drawing.SystemColors.Window;
			this._panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this._panelTop.Location = new System.Drawing.Point(0, 0);
			this._panelTop.Name = "_panelTop";
			this._panelTop.Size = new System.Drawing.Size(500, 80);
			this._panelTop.TabIndex = 1;
			// 
			// _panelBottom
			// 
			this._panelBottom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(191)), ((System.Byte)(219)), ((System.Byte)(255)));
			this._panelBottom.Controls.Add(this._buttonUpdate);
			this._panelBottom.Controls.Add(this._buttonBack);
			this._panelBottom.Controls.Add(this._buttonNext);
			this._panelBottom.Controls.Add(this._buttonCancel);
			this._panelBottom.Controls.Add(this._buttonFinish);
			this._panelBottom.Controls.Add(this._buttonClose);
			this._panelBottom.Controls.Add(this._buttonHelp);
			this._panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._panelBottom.Location = new System.Drawing.Point(0, 252);
			this._panelBottom.Name = "_panelBottom";
			this._panelBottom.Size = new System.Drawing.Size(500, 48);
			this._panelBottom.TabIndex = 2;
			// 
			// _buttonUpdate
			// 
			this._buttonUpdate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonUpdate.Location = new System.Drawing.Point(84, 14);
			this._buttonUpdate.Name = "_buttonUpdate";
			this._buttonUpdate.Size = new System.Drawing.Size(75, 23);
			this._buttonUpdate.TabIndex = 4;
			this._buttonUpdate.Text = "Update";
			this._buttonUpdate.Click += new System.EventHandler(this.OnButtonUpdateClick);
			// 
			// _buttonBack
			// 
			this._buttonBack.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonBack.Location = new System.Drawing.Point(132, 14);
			this._buttonBack.Name = "_buttonBack";
			this._buttonBack.Size = new System.Drawing.Size(75, 23);
			this._buttonBack.TabIndex = 3;
			this._buttonBack.Text = "< Back";
			this._buttonBack.Click += new System.EventHandler(this.OnButtonBackClick);
			// 
			// _buttonNext
			// 
			this._buttonNext.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonNext.Location = new System.Drawing.Point(196, 14);
			this._buttonNext.Name = "_buttonNext";
			this._buttonNext.Size = new System.Drawing.Size(75, 23);
			this._buttonNext.TabIndex = 2;
			this._buttonNext.Text = "Next >";
			this._buttonNext.Click += new System.EventHandler(this.OnButtonNextClick);
			// 
			// _buttonCancel
			// 
			this._buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonCancel.Location = new System.Drawing.Point(260, 14);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new System.Drawing.Size(75, 23);
			this._buttonCancel.TabIndex = 1;
			this._buttonCancel.Text = "Cancel";
			this._buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
			// 
			// _buttonFinish
			// 
			this._buttonFinish.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonFinish.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonFinish.Location = new System.Drawing.Point(324, 14);
			this._buttonFinish.Name = "_buttonFinish";
			this._buttonFinish.Size = new System.Drawing.Size(75, 23);
			this._buttonFinish.TabIndex = 0;
			this._buttonFinish.Text = "Finish";
			this._buttonFinish.Click += new System.EventHandler(this.OnButtonFinishClick);
			// 
			// _buttonClose
			// 
			this._buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonClose.Location = new System.Drawing.Point(380, 14);
			this._buttonClose.Name = "_buttonClose";
			this._buttonClose.Size = new System.Drawing.Size(75, 23);
			this._buttonClose.TabIndex = 0;
			this._buttonClose.Text = "Close";
			this._buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
			// 
			// _buttonHelp
			// 
			this._buttonHelp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this._buttonHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonHelp.Location = new System.Drawing.Point(436, 14);
			this._buttonHelp.Name = "_buttonHelp";
			this._buttonHelp.Size = new System.Drawing.Size(75, 23);
			this._buttonHelp.TabIndex = 0;
			this._buttonHelp.Text = "Help";
			this._buttonHelp.Click += new System.EventHandler(this.OnButtonHelpClick);
			// 
			// _pagesTimer
			// 
			this._pagesTimer.Enabled = true;
			this._pagesTimer.Interval = 1;
			this._pagesTimer.Tick += new EventHandler(this.OnPagesTimerTick);
			// 
			// WizardControl
			// 
			this._officeExtender.Theme = OfficeColorScheme.Blue;
			this.Controls.Add(this._tabControl);
			this.Controls.Add(this._panelTop);
			this.Controls.Add(this._panelBottom);
			this.Name = "WizardControl";
			this.Size = new System.Drawing.Size(500, 300);
			this.Load += new EventHandler(this.OnWizardLoad);
			this._panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

        /// <summary>
        /// Gets or sets the style values used when drawing tab elements.
        /// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Ui.Rendering.VisualStyle), "Office2007Blue")]
		[Description("VisualStyle that should be applied to the WizardControl.")]
		public Ui.Rendering.VisualStyle Style
		{
			// The style is stored on the tab control. This field-less property always reports the
			// tab control's current style.
			get { return this.Tabs.Style; }

			set 
			{
				// Apply to tab control
				this.Tabs.Style = value;

				// Sync with the office extender
				_officeExtender.SetOffice2007BackColor(_panelBottom, ExtenderStyle.Default2);
				_officeExtender.SetOffice2003BackColor(_panelBottom, ExtenderStyle.Default2);
			
				// The switch runs on the resolved style rather than the raw value passed in.
				switch(Ui.Rendering.ColorHelper.ResolveVisualStyle(value))
				{
					case Ui.Rendering.VisualStyle.Button2:
					case Ui.Rendering.VisualStyle.IDE2005:
						_panelBottom.BackColor = SystemColors.Control;
						break;
					case Ui.Rendering.VisualStyle.MenuItem:
						_officeExtender.SetOffice2007BackColor(_panelBottom, ExtenderStyle.Standard);
						break;
					case Ui.Rendering.VisualStyle.Office2007Blue:
						_officeExtender.SetOffice2003BackColor(_panelBottom, ExtenderStyle.Standard);
						_officeExtender.Theme = OfficeColorScheme.Blue;
						break;
					case Ui.Rendering.VisualStyle.Office2007Silver:
						_officeExtender.SetOffice2003BackColor(_panelBottom, ExtenderStyle.Standard);
						_officeExtender.Theme = OfficeColorScheme.Silver;
						break;
					case Ui.Rendering.VisualStyle.Office2007Black:
						_officeExtender.SetOffice2003BackColor(_panelBottom, ExtenderStyle.Dark);
						_officeExtender.Theme = OfficeColorScheme.Black;
						break;
				}
			}
		}

		/// <summary>
		/// Reset the Style property to its default value
		/// </summary>
		public void ResetStyle()
		{
			Style = Ui.Rendering.VisualStyle.Office2007Blue;
		}
		/// <summary>
		/// Access to the underlying tab control
		/// </summary>
		/// <value>A TabControl reference.</value>
		[Category("Wizard")]
		[Description("Access to underlying TabControl instance")]
		public TabControl Tabs
		{
			get { return _tabControl; }
		}

		/// <summary>
		/// Access to the underlying panel control
		/// </summary>
		/// <value>A Panel reference.</value>
		[Category("Wizard")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Access to underlying header panel")]
		public System.Windows.Forms.Panel HeaderPanel
		{
			get { return _panelTop; }
		}

		/// <summary>
		/// Access to the underlying panel control
		/// </summary>
		/// <value>A Panel reference.</value>
		[Category("Wizard")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Access to underlying trailer panel")]
		public System.Windows.Forms.Panel TrailerPanel
		{
			get { return _panelBottom; }
		}

        /// <summary>
        /// Gets a collection of TabPage objects to be displayed.
        /// </summary>
		[Category("Wizard")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Localizable(true)]
		[Description("Collection of wizard pages")]
		public WizardPageCollection Pages
		{
			get { return _pages; }
		}

        /// <summary>
        /// Gets or sets a value for the default operation to apply to buttons.
        /// </summary>
		[Category("Wizard")]
		[DefaultValue(typeof(ButtonMode), "Configure")]
        [Description("Determine default operation of buttons")]
		public ButtonMode ButtonBehavior 
		{
			get { return _buttonBehavior; }

			set 
			{ 
				// Work is done only when the mode changes, so setting the same value does not
				// relayout.
				if (_buttonBehavior != value)
				{
					_buttonBehavior = value;

					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
						case ButtonMode.Configure:
							if (_tabControl.SelectedIndex != -1) 
							{
								// This relies on _pages and the tab control holding the same pages
								// at the same indexes.
								WizardPage page = _pages[_tabControl.SelectedIndex];
								if (page.FullPage)
									HideHeader();
								else
								{
									if (_buttonBehavior != ButtonMode.Controller)
										ShowHeader();
								}
							}
							else 
							{
								if (_buttonBehavior != ButtonMode.Controller)
									ShowHeader();
							}
							// Install and Configure hide the tab strip and navigate with the
							// buttons. Controller shows the strip and hides the header.
							_tabControl.HeaderVisibility = TabHeaderVisibility.HideAlways;
							break;
						case ButtonMode.Controller:
							HideHeader();
							_tabControl.HeaderVisibility = TabHeaderVisibility.ShowAlways;
							break;
					}

					// Only ctrl buttons that are in default mode need alteration
					UpdateControlButtons();
				}
			}
		}

		/// <summary>
		/// Reset the ButtonBehavior property to its default value
		/// </summary>
		public void ResetButtonBehavior() 
		{ 
			ButtonBehavior = ButtonMode.Configure; 
		}

        /// <summary>
        /// Gets or sets the main picture to use.
        /// </summary>
		[Category("Wizard")]
        [Localizable(true)]
		[Description("Main panel picture")]
        public System.Drawing.Image HeaderImage 
		{
            get { return _picture; }

			set 
			{ 
				_picture = value; 
				_panelTop.Invalidate();
			}
		}
        protected bool ShouldSerializeHeaderImage() 
		{
            // The designer persists the image only when it differs from the shared default.
            return (object.Equals(_picture, _standardPicture) == false);
        }
        /// <summary>
        /// Remove persisted value and restore to default
        /// </summary>
        public void ResetHeaderImage()
        {
            HeaderImage = _standardPicture;
        }

        /// <summary>
        /// Gets or sets the text to use for the main title.
        /// </summary>
		[Category("Wizard")]
        [Localizable(true)]
		[Description("Main title text")]
		public string Title 
		{
			get { return _title; }

			set 
			{ 
				_title = value; 
				_panelTop.Invalidate();
			}
		}
		protected bool ShouldSerializeTitle()
		{
			return (_title.Equals("Welcome to the Wizard Control") == false);
		}

		/// <summary>
		/// Reset the Title property to its default value
		/// </summary>
		public void ResetTitle()  
		{ 
			Title = "Welcome to the Wizard Control"; 
		}

        /// <summary>
        /// Controls the font to use for rendering the main title.
        /// </summary>
		[Category("Wizard")]
		[Description("Font for drawing main title text")]
		public System.Drawing.Font TitleFont  
		{
			get { return _fontTitle; }

			set 
			{ 
				_fontTitle = value; 
				_panelTop.Invalidate();
			}
		}
		/// <summary>
		/// Reset the TitleFont property to its default value
		/// </summary>
		public void ResetTitleFont()  
		{ 
			TitleFont = new System.Drawing.Font("Tahoma", 10, FontStyle.Bold); 
		}
        protected bool ShouldSerializeTitleFont() 
		{
            // Font.Equals compares by value, so a new Tahoma 10 bold font counts as the default.
            return (_fontTitle.Equals(new System.Drawing.Font("Tahoma", 10, FontStyle.Bold)) == false);
        }

        /// <summary>
        /// Controls the font to use for rendering the main subtitle.
        /// </summary>
		[Category("Wizard")]
		[Description("Font for drawing main sub-title text")]
		public System.Drawing.Font SubtitleFont 
		{
			get { return _fontSubTitle; }

			set 
			{ 
				_fontSubTitle = value; 
				_panelTop.Invalidate();
			}
		}
		/// <summary>
		/// Reset the SubtitleFont property to its default value
		/// </summary>
		public void ResetSubtitleFont()  
		{ 
			_fontSubTitle = new System.Drawing.Font("Tahoma", 8, FontStyle.Regular); 
		}
        protected bool ShouldSerializeSubtitleFont() 
		{
            return (_fontSubTitle.Equals(new System.Drawing.Font("Tahoma", 8, FontStyle.Regular)) == false);
        }

        /// <summary>
        /// Controls the RGB color value of the main title text.
        /// </summary>
		[Category("Wizard")]
		[Description("Color for drawing main title text")]
		public System.Drawing.Color TitleColor  
		{
			get { return _colorTitle; }

			set 
			{ 
				_colorTitle = value; 
				_panelTop.Invalidate();
			}
		}
		/// <summary>
		/// Reset the TitleColor property to its default value
		/// </summary>
		public void ResetTitleColor()  
		{ 
			// The default colour is the control's ForeColor at the time of the reset.
			TitleColor = base.ForeColor; 
		}
        protected bool ShouldSerializeTitleColor() 
		{
            return (_colorTitle.Equals(base.ForeColor) == false);
        }

		/// <summary>
		/// Gets or sets a value indicating if a default pushbutton should be 
		/// auto-assigned when appropriate.
		/// </summary>
        [Category("Wizard")]
        [Description("Determine if a default button should be auto-assigned")]
        [DefaultValue(false)]
		public bool AutoDefault 
		{
			get { return _autoDefault; }

			set 
			{
				if (_autoDefault != value)
				{
					_autoDefault = value;
					UpdateAcceptButton();
				}
			}
		}

		/// <summary>
		/// Reset the AutoDefault property to its default value
		/// </summary>
		public void ResetAutoDefault() 
		{ 
			AutoDefault = false; 
		}

        /// <summary>
        /// Controls the RGB color value of the main subtitle text.
        /// </summary>
		[Category("Wizard")]
		[Description("Color for drawing main sub-title text")]
		public System.Drawing.Color SubtitleColor  
		{
			get { return _colorSubTitle; }

			set 
			{ 
				_colorSubTitle = value; 
				_panelTop.Invalidate();
			}
		}
		/// <summary>
		/// Reset the SubtitleColor property to its default value
		/// </summary>
		public void ResetSubtitleColor()  
		{ 
			SubtitleColor = base.ForeColor; 
		}
        protected bool ShouldSerializeSubtitleColor() 
		{
            return (_colorSubTitle.Equals(base.ForeColor) == false);
        }

        /// <summary>
        /// Gets access to the Update button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button UpdateButton 
		{
			get { return _buttonUpdate; }
		}

        /// <summary>
        /// Gets or sets whether the Update button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Update button")]
		public ButtonSetting UpdateVisibility
		{
			get { return _updateVisibility; }

			set 
			{
				if (_updateVisibility != value)
				{
					_updateVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Update button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Update button")]
		public ButtonSetting UpdateEnabled
		{
			get { return _updateEnabled; }

			set 
			{
				if (_updateEnabled != value)
				{
					_updateEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Update button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("Update")]
		[Description("Modify the text for the Update control button")]
		public string UpdateText  
		{
			get { return _buttonUpdate.Text; }
			set { _buttonUpdate.Text = value; }
		}

        /// <summary>
        /// Gets access to the Cancel button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button CancelButton 
		{
			get { return _buttonCancel; }
		}

        /// <summary>
        /// Gets or sets whether the Cancel button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Cancel button")]
		public ButtonSetting CancelVisibility
		{
			get { return _cancelVisibility; }

			set 
			{
				if (_cancelVisibility != value)
				{
					_cancelVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Cancel button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Cancel button")]
		public ButtonSetting CancelEnabled
		{
			get { return _cancelEnabled; }

			set 
			{
				if (_cancelEnabled != value)
				{
					_cancelEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Cancel button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("Cancel")]
		[Description("Modify the text for the Cancel control button")]
		public string CancelText  
		{
			get { return _buttonCancel.Text; }
			set { _buttonCancel.Text = value; }
		}

        /// <summary>
        /// Gets access to the Back button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button BackButton 
		{
			get { return _buttonBack; }
		}

        /// <summary>
        /// Gets or sets whether the Back button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Back button")]
		public ButtonSetting BackVisibility
		{
			get { return _backVisibility; }

			set 
			{
				if (_backVisibility != value)
				{
					_backVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Back button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Back button")]
		public ButtonSetting BackEnabled
		{
			get { return _backEnabled; }

			set 
			{
				if (_backEnabled != value)
				{
					_backEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Back button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("< Back")]
		[Description("Modify the text for the Back control button")]
		public string BackText  
		{
			get { return _buttonBack.Text; }
			set { _buttonBack.Text = value; }
		}

        /// <summary>
        /// Gets access to the Next button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button NextButton 
		{
			get { return _buttonNext; }
		}

        /// <summary>
        /// Gets or sets whether the Next button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Next button")]
		public ButtonSetting NextVisibility
		{
			get { return _nextVisibility; }

			set 
			{
				if (_nextVisibility != value)
				{
					_nextVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Next button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Next button")]
		public ButtonSetting NextEnabled
		{
			get { return _nextEnabled; }

			set 
			{
				if (_nextEnabled != value)
				{
					_nextEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Next button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("Next >")]
		[Description("Modify the text for the Next control button")]
		public string NextText  
		{
			get { return _buttonNext.Text; }
			set { _buttonNext.Text = value; }
		}

        /// <summary>
        /// Gets access to the Finish button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button FinishButton 
		{
			get { return _buttonFinish; }
		}

        /// <summary>
        /// Gets or sets whether the Finish button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Finish button")]
		public ButtonSetting FinishVisibility
		{
			get { return _finishVisibility; }

			set 
			{
				if (_finishVisibility != value)
				{
					_finishVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Finish button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Finish button")]
		public ButtonSetting FinishEnabled
		{
			get { return _finishEnabled; }

			set 
			{
				if (_finishEnabled != value)
				{
					_finishEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Finish button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("Finish")]
		[Description("Modify the text for the Finish control button")]
		public string FinishText  
		{
			get { return _buttonFinish.Text; }
			set { _buttonFinish.Text = value; }
		}

        /// <summary>
        /// Gets access to the Close button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button CloseButton 
		{
			get { return _buttonClose; }
		}

        /// <summary>
        /// Gets or sets whether the Close button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Close button")]
		public ButtonSetting CloseVisibility
		{
			get { return _closeVisibility; }

			set 
			{
				if (_closeVisibility != value)
				{
					_closeVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Close button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Close button")]
		public ButtonSetting CloseEnabled
		{
			get { return _closeEnabled; }

			set 
			{
				if (_closeEnabled != value)
				{
					_closeEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Close button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("Close")]
		[Description("Modify the text for the Close control button")]
		public string CloseText  
		{
			get { return _buttonClose.Text; }
			set { _buttonClose.Text = value; }
		}

        /// <summary>
        /// Gets access to the Help button instance
        /// </summary>
        [Category("Control Buttons")]
        [Browsable(false)]
		[Description("Modify default button properties")]
		public System.Windows.Forms.Button HelpButton 
		{
			get { return _buttonHelp; }
		}

        /// <summary>
        /// Gets or sets whether the Help button is visible with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define visibility of Help button")]
		public ButtonSetting HelpVisibility
		{
			get { return _helpVisibility; }

			set 
			{
				if (_helpVisibility != value)
				{
					_helpVisibility = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets whether the Help button is selectable with the control.
        /// </summary>
        [Category("Control Buttons")]
        [DefaultValue(typeof(ButtonSetting), "Default")]
		[Description("Define selectability of Help button")]
		public ButtonSetting HelpEnabled
		{
			get { return _helpEnabled; }

			set 
			{
				if (_helpEnabled != value)
				{
					_helpEnabled = value;
					UpdateControlButtons(); 
				}
			}
		}

        /// <summary>
        /// Gets or sets the text used on the Help button.
        /// </summary>
        [Category("Control Buttons")]
		[Localizable(true)]
        [DefaultValue("Help")]
		[Description("Modify the text for the Help control button")]
		public string HelpText  
		{
			get { return _buttonHelp.Text; }
			set { _buttonHelp.Text = value; }
		}

        /// <summary>
        /// Gets and sets the currently selected wizard page.
        /// </summary>
        [Category("Wizard")]
		[Description("Index of currently selected WizardPage")]
        public int SelectedIndex
        {
            // A value of -1 means no page is selected. Every button rule treats that as the
            // first-page or no-page case.
            get { return _tabControl.SelectedIndex; }
            set { _tabControl.SelectedIndex = value; }
        }

		/// <summary>
		/// Raises the PageEntering event.
		/// </summary>
		protected virtual void OnPageEntering(WizardPage page)
		{
			// Invokes the delegates. 
			if (PageEntering != null)
				PageEntering(page, this);
		}

		/// <summary>
		/// Raises the PageLeaving event.
		/// </summary>
		protected virtual void OnPageLeaving(WizardPage page)
		{
			// Invokes the delegates. 
			if (PageLeaving != null)
				PageLeaving(page, this);
		}

		/// <summary>
		/// Raises the SelectionChanged event.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			// Invokes the delegates. 
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}

		/// <summary>
		/// Raises the CloseClicked event.
		/// </summary>
		protected virtual void OnCloseClicked(EventArgs e)
		{
			// Invokes the delegates. 
			if (CloseClicked != null)
				CloseClicked(this, e);
		}

		/// <summary>
		/// Raises the FinishClicked event.
		/// </summary>
		protected virtual void OnFinishClicked(EventArgs e)
		{
			// Invokes the delegates. 
			if (FinishClicked != null)
				FinishClicked(this, e);
		}

		/// <summary>
		/// Raises the NextClicking event.
		/// </summary>
		protected virtual void OnNextClicking(CancelEventArgs e)
		{
			// Invokes the delegates. 
			if (NextClicking != null)
				NextClicking(this, e);
		}

		/// <summary>
		/// Raises the BackClicking event.
		/// </summary>
		protected virtual void OnBackClicking(CancelEventArgs e)
		{
			// Invokes the delegates. 
			if (BackClicking != null)
				BackClicking(this, e);
		}

		/// <summary>
		/// Raises the CancelClicked event.
		/// </summary>
		protected virtual void OnCancelClicked(EventArgs e)
		{
			// Invokes the delegates. 
			if (CancelClicked != null)
				CancelClicked(this, e);
		}

		/// <summary>
		/// Raises the UpdateClicked event.
		/// </summary>
		protected virtual void OnUpdateClicked(EventArgs e)
		{
			// Invokes the delegates. 
			if (UpdateClicked != null)
				UpdateClicked(this, e);
		}

		/// <summary>
		/// Raises the HelpClicked event.
		/// </summary>
		protected virtual void OnHelpClicked(EventArgs e)
		{
			// Invokes the delegates. 
			if (HelpClicked != null)
				HelpClicked(this, e);
		}

		/// <summary>
		/// OnResize - layout the components
		/// </summary>
		/// <param name="e">An EventArgs containing event data.</param>
		protected override void OnResize(EventArgs e)
		{
			PerformLayout();
		}

		/// <summary>
		/// Positions, shows and enables the control buttons
		/// </summary>
		private void UpdateControlButtons()
		{
			// Useful to save last position
			int left = this.Width - Gap - _buttonFinish.Width;

			// Decide what to show based on user properties
			bool showHelp = ShouldShowHelp();
			bool showClose = ShouldShowClose();
			bool showFinish = ShouldShowFinish();
			bool showNext = ShouldShowNext();
			bool showBack = ShouldShowBack();
			bool showCancel = ShouldShowCancel();
			bool showUpdate = ShouldShowUpdate();

			// Position each visible button from right to left
			if (showHelp)
			{
				_buttonHelp.Left = left;
				// Each placed button moves the cursor left by its width plus Gap. Hidden buttons
				// take no space, so the visible ones always pack against the right edge.
				left -= _buttonHelp.Width + Gap;
				// Enabled state is worked out only for buttons that are shown. Hidden buttons keep
				// whatever Enabled value they had before.
				_buttonHelp.Enabled = ShouldEnableHelp();
				_buttonHelp.Show();
			}
			else
				_buttonHelp.Hide();

			if (showClose)
			{
				_buttonClose.Left = left;
				left -= _buttonClose.Width + Gap;
				_buttonClose.Enabled = ShouldEnableClose();
				_buttonClose.Show();
			}
			else
				_buttonClose.Hide();

			if (showFinish)
			{
				_buttonFinish.Left = left;
				left -= _buttonFinish.Width + Gap;
				_buttonFinish.Enabled = ShouldEnableFinish();
				_buttonFinish.Show();
			}
			else
				_buttonFinish.Hide();

			if (showNext)
			{
				_buttonNext.Left = left;
				left -= _buttonNext.Width + Gap;
				_buttonNext.Enabled = ShouldEnableNext();
				_buttonNext.Show();
			}
			else
				_buttonNext.Hide();

			if (showBack)
			{
				_buttonBack.Left = left;
				left -= _buttonBack.Width + Gap;
				_buttonBack.Enabled = ShouldEnableBack();
				_buttonBack.Show();
			}
			else
				_buttonBack.Hide();

			if (showCancel)
			{
				_buttonCancel.Left = left;
				left -= _buttonCancel.Width + Gap;
				_buttonCancel.Enabled = ShouldEnableCancel();
				_buttonCancel.Show();
			}
			else
				_buttonCancel.Hide();

			if (showUpdate)
			{
				_buttonUpdate.Left = left;
				left -= _buttonUpdate.Width + Gap;
				_buttonUpdate.Enabled = ShouldEnableUpdate();
				_buttonUpdate.Show();
			}
			else
				_buttonUpdate.Hide();

			// The accept button is refreshed after every layout pass, because it depends on the
			// same page index.
			UpdateAcceptButton();
		}

		/// <summary>
		/// Assigns the accept button of the parent form
		/// </summary>
		private void UpdateAcceptButton()
		{
			// Before the control sits on a form, FindForm returns null and nothing is assigned. A
			// later layout pass assigns it once the control is parented.
			Form parentForm = FindForm();

			if (parentForm != null)
			{
				// When AutoDefault is off or no page is selected, the parent form's AcceptButton
				// is cleared. This also clears one the form set itself.
				if (_autoDefault && (_tabControl.SelectedIndex >= 0))
				{
					switch (_buttonBehavior)
					{
						case ButtonMode.Install:
							// In Install mode with 5 pages, index 4 (the last) accepts Close,
							// index 3 accepts Cancel, and indexes 0 to 2 accept Next.
							if (_tabControl.SelectedIndex == (_tabControl.Pages.Count - 1))
								parentForm.AcceptButton = _buttonClose;
							else if (_tabControl.SelectedIndex == (_tabControl.Pages.Count - 2))
								parentForm.AcceptButton = _buttonCancel;
							else
								parentForm.AcceptButton = _buttonNext;
							break;
						case ButtonMode.Configure:
							if (_tabControl.SelectedIndex == (_tabControl.Pages.Count - 1))
								parentForm.AcceptButton = _buttonFinish;
							else
								parentForm.AcceptButton = _buttonNext;
							break;
						case ButtonMode.Controller:
							parentForm.AcceptButton = _buttonUpdate;
							break;
					}
				}
				else
					parentForm.AcceptButton = null;
			}
		}

		// Should the close button be constructed
		private bool ShouldShowClose()
		{
			bool result = false;

			switch(_closeVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							// Install shows Close by default only on the last page.
							if ((_tabControl.SelectedIndex != -1) && (_tabControl.SelectedIndex == (_tabControl.Pages.Count - 1)))
								result = true;
							break;
						case ButtonMode.Configure:
							break;
						case ButtonMode.Controller:
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}

			return result;
		}

		// Should the close button be enabled
		private bool ShouldEnableClose()
		{
			bool result = false;

			switch(_closeEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					result = true;
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the finish button be constructed
		private bool ShouldShowFinish()
		{
			bool result = false;

			switch(_finishVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							break;
						case ButtonMode.Configure:
							// Finish is shown by default only in Configure mode, on every page. It
							// stays enabled on every page unless FinishEnabled is No.
							result = true;
							break;
						case ButtonMode.Controller:
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}

			return result;
		}

		// Should the finish button be enabled
		private bool ShouldEnableFinish()
		{
			bool result = false;

			switch(_finishEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					result = true;
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the next button be constructed
		private bool ShouldShowNext()
		{
			bool result = false;

			switch(_nextVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							// Install shows Next only before the last two pages. With 5 pages that
							// means indexes 0 to 2. The enable rule at 1513 matches this.
							if ((_tabControl.SelectedIndex != -1) && (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 2)))
								result = true;
							break;
						case ButtonMode.Configure:
							result = true;
							break;
						case ButtonMode.Controller:
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}

			return result;
		}

		// Should the next button be enabled
		private bool ShouldEnableNext()
		{
			bool result = false;

			switch(_nextEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							if ((_tabControl.SelectedIndex != -1) && (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 2)))
								result = true;
							break;
						case ButtonMode.Configure:
							// Configure and Controller enable Next on every page except the last.
							// With 5 pages that is indexes 0 to 3.
							if ((_tabControl.SelectedIndex != -1) && (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 1)))
								result = true;
							break;
						case ButtonMode.Controller:
							if ((_tabControl.SelectedIndex != -1) && (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 1)))
								result = true;
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the back button be constructed
		private bool ShouldShowBack()
		{
			bool result = false;

			switch(_backVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							// Install shows Back only from the second page up to three before the
							// end. With 5 pages only indexes 1 and 2 qualify.
							if ((_tabControl.SelectedIndex > 0) && (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 2)))
								result = true;
							break;
						case ButtonMode.Configure:
							result = true;
							break;
						case ButtonMode.Controller:
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the back button be enabled
		private bool ShouldEnableBack()
		{
			bool result = false;

			switch(_backEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					// Back is enabled past the first page in every mode, and never when nothing is
					// selected (-1).
					if (_tabControl.SelectedIndex > 0)
						result = true;
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the cancel button be constructed
		private bool ShouldShowCancel()
		{
			bool result = false;

			switch(_cancelVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							// Install shows Cancel on every page except the last, where Close is
							// shown instead.
							if ((_tabControl.SelectedIndex != -1) && (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 1)))
								result = true;
							break;
						case ButtonMode.Configure:
							result = true;
							break;
						case ButtonMode.Controller:
							result = true;
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}

			return result;
		}

		// Should the cancel button be enabled
		private bool ShouldEnableCancel()
		{
			bool result = false;

			switch(_cancelEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					result = true;
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the update button be constructed
		private bool ShouldShowUpdate()
		{
			bool result = false;

			switch(_updateVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					switch(_buttonBehavior)
					{
						case ButtonMode.Install:
							break;
						case ButtonMode.Configure:
							break;
						case ButtonMode.Controller:
							// Update is shown by default only in Controller mode.
							result = true;
							break;
					}
					break;
				case ButtonSetting.No:
					break;
			}

			return result;
		}

		// Should the update button be enabled
		private bool ShouldEnableUpdate()
		{
			bool result = false;

			switch(_updateEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					result = true;
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		// Should the help button be enabled
		private bool ShouldEnableHelp()
		{
			bool result = false;

			switch(_helpEnabled)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				case ButtonSetting.Default:
					result = true;
					break;
				case ButtonSetting.No:
					break;
			}

			return result;
		}

		// Should the help button be constructed
		private bool ShouldShowHelp()
		{
			bool result = false;

			switch(_helpVisibility)
			{
				case ButtonSetting.Yes:
					result = true;
					break;
				// Help is never shown by default. Only an explicit Yes shows it.
				case ButtonSetting.Default:
					break;
				case ButtonSetting.No:
					break;
			}
				
			return result;
		}

		private void ShowHeader()
		{
			_panelTop.Show();
			_tabControl.Top = _panelTop.Height;
			// The tab control fills the space between header and trailer, with a 1-pixel gap above
			// the trailer.
			_tabControl.Height = _panelBottom.Top - _panelTop.Height - 1;
		}

		private void HideHeader()
		{
			_panelTop.Hide();
			_tabControl.Top = 0;
			// With the header hidden, the tabs start at the top of the control.
			_tabControl.Height = _panelBottom.Top - 1;
		}

		private void OnTabSelectionChanged(TabControl sender, TabPage oldPage, TabPage newPage)
		{
			// Ensure that the buttons are up to date
			UpdateControlButtons();

			// Hide the top panel when we have selected a hidden page
			if (_tabControl.SelectedIndex != -1)
			{
				// This relies on _pages and the tab control holding the same pages at the same
				// indexes.
				WizardPage page = _pages[_tabControl.SelectedIndex];
				if (page.FullPage)
					HideHeader();
				else
				{
					if (_buttonBehavior != ButtonMode.Controller)
						ShowHeader();
				}
			}
			else 
			{
				if (_buttonBehavior != ButtonMode.Controller)
					ShowHeader();
			}

			_panelTop.Invalidate();
			
			// Generate the equivalent event
			OnSelectionChanged(EventArgs.Empty);

			// Events fire in a fixed order: SelectionChanged, then PageLeaving for the previous
			// page, then PageEntering for the new one. Handlers of all three already see the
			// updated buttons and header.
			if (_selectedPage != null)
			{
				OnPageLeaving(_selectedPage);
				_selectedPage = null;
			}

			if (_tabControl.SelectedIndex != -1)
				_selectedPage = _pages[_tabControl.SelectedIndex]; 

			if (_selectedPage != null)
				OnPageEntering(_selectedPage);		
		}

		private void OnButtonHelpClick(object sender, EventArgs e)
		{
			// Generate event indicating the help button has been clicked
			OnHelpClicked(EventArgs.Empty);
		}

		private void OnButtonCloseClick(object sender, EventArgs e)
		{
			// Generate event indicating the close button has been clicked
			OnCloseClicked(EventArgs.Empty);
		}

		private void OnButtonFinishClick(object sender, EventArgs e)
		{
			// Generate event indicating the finish button has been clicked
			OnFinishClicked(EventArgs.Empty);
		}

		private void OnButtonNextClick(object sender, EventArgs e)
		{
			// Next advances only while the button is enabled by the current settings.
			if (_buttonNext.Enabled)
			{
				// Ask to see if the action should be aborted
				CancelEventArgs ce = new CancelEventArgs(false);
				OnNextClicking(ce);

				// Abort means do nothing
				if (ce.Cancel == false)
				{
					// Update the index of selected page
					if (_tabControl.SelectedIndex < (_tabControl.Pages.Count - 1))
						_tabControl.SelectedIndex += 1;
				}
			}
		}

		private void OnButtonBackClick(object sender, EventArgs e)
		{
			// Ask to see if the action should be aborted
			CancelEventArgs ce = new CancelEventArgs(false);
			OnBackClicking(ce);

			// Abort means do nothing
			if (ce.Cancel == false)
			{
				// Update the index of selected page
				if (_tabControl.SelectedIndex > 0)
					_tabControl.SelectedIndex -= 1;
			}
		}

		private void OnButtonCancelClick(object sender, EventArgs e)
		{
			// Generate event indicating the cancel button has been clicked
			OnCancelClicked(EventArgs.Empty);
		}

		private void OnButtonUpdateClick(object sender, EventArgs e)
		{
			// Generate event indicating the update button has been clicked
			OnUpdateClicked(EventArgs.Empty);
		}

		private void OnPagesCleared()
		{
			// Remove event handlers from the collection being cleared
			foreach(WizardPage page in _tabControl.Pages)
			{
				// Removing a freshly created delegate works because delegates compare equal by
				// target and method. Handlers are detached before the tab pages are cleared, while
				// the pages can still be enumerated.
				page.FullPageChanged -= new System.EventHandler(OnPageFullPageChanged);
				page.SubTitleChanged -= new System.EventHandler(OnPageSubTitleChanged);
				page.ContentChanged -= new System.EventHandler(OnPageContentChanged);
			}

			// Blatant hack to clear the collection
			_tabControl.Pages.Clear();
			UpdateControlButtons();
		}

		private void OnPageInserted(int index, object value)
		{
			// Items added to Pages must be WizardPage instances. Any other type gives null here,
			// and the next line then throws.
			WizardPage page = value as WizardPage;
			page.FullPageChanged += new EventHandler(OnPageFullPageChanged);
			page.SubTitleChanged += new EventHandler(OnPageSubTitleChanged);
			page.ContentChanged += new EventHandler(OnPageContentChanged);
			// The tab is inserted at the same index as in _pages, so both lists stay in step.
			// _pages[_tabControl.SelectedIndex] elsewhere depends on this alignment.
			_tabControl.Pages.Insert(index, page);
			UpdateControlButtons();
		}

		private void OnPageRemoved(int index, object value)
		{
			// The page is read from the tab control at the same index, not from value, so the
			// handlers come off the page that is actually shown there. This must run before
			// RemoveAt, while the index still points at that page.
			WizardPage page = (object)_tabControl.Pages[index] as WizardPage;
			page.FullPageChanged -= new System.EventHandler(OnPageFullPageChanged);
			page.SubTitleChanged -= new System.EventHandler(OnPageSubTitleChanged);
			page.ContentChanged -= new System.EventHandler(OnPageContentChanged);
			_tabControl.Pages.RemoveAt(index);
			UpdateControlButtons();
		}

		private void OnPageFullPageChanged(object sender, EventArgs e)
		{
			WizardPage page = sender as WizardPage;
			// The header is only shown or hidden when the changed page is the one currently
			// displayed.
			if (_tabControl.SelectedIndex == _pages.IndexOf(page))
			{
				if (page.FullPage)
					HideHeader();
				else
				{
					if (_buttonBehavior != ButtonMode.Controller)
						ShowHeader();
				}
			}
		}

		private void OnPageSubTitleChanged(object sender, EventArgs e)
		{
			WizardPage page = sender as WizardPage;
			// The header is repainted only when the subtitle of the displayed page changes.
			if (_tabControl.SelectedIndex == _pages.IndexOf(page))
				_panelTop.Invalidate();
		}

		private void OnPageContentChanged(object sender, EventArgs e)
		{
			if (ContentChanged != null)
				ContentChanged(this, e);
		}

		private void OnPanelResize(object sender, EventArgs e)
		{
			// Invalidate on size change
			_panelTop.Invalidate();
			_panelBottom.Invalidate();
		}

		private void OnPaintHeader(object sender, PaintEventArgs pe)
		{
			// Start with entire width of top panel
			int sizeLeft = _panelTop.Width;

			// Paint the bitmap
			int sizeTop;
			if (_picture != null) 
			{
				// Work out where to position the bitmap
				sizeTop = (_panelTop.Height - _picture.Height) / 2;

				pe.Graphics.DrawImage(_picture,
					_panelTop.Width - _picture.Width - sizeTop, // Right aligned
					sizeTop,							 // Vertically centered alignment
					_picture.Width,  _picture.Height);
    
				// Remove the left space taken up by the bitmap
				sizeLeft -= _picture.Width + sizeTop + Gap;
			}

			// Create the area that defines the top strip and left by bitmap width
			RectangleF drawRect = new Rectangle(Gap, Gap,
				sizeLeft - Gap, _fontTitle.Height);

			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				// The title stays on one line and ends in an ellipsis when it is too long.
				format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

				using (SolidBrush titleBrush = new SolidBrush(_colorTitle))
					pe.Graphics.DrawString(_title, _fontTitle, titleBrush, drawRect, format);

				if (_tabControl.SelectedIndex != -1)
				{
					// Draw the page text
					drawRect.Y = drawRect.Bottom + 5;
					drawRect.X += 10;
					drawRect.Width -= 10;
					drawRect.Height = _panelTop.Height - drawRect.Y - 5;

					format.LineAlignment = StringAlignment.Near;
					format.FormatFlags = StringFormatFlags.NoClip;

					// The subtitle comes from the selected page, so it must be a WizardPage.
					WizardPage page = _tabControl.Pages[_tabControl.SelectedIndex] as WizardPage;
					using (SolidBrush titleBrush = new SolidBrush(_colorSubTitle))
						pe.Graphics.DrawString(page.SubTitle, _fontSubTitle, titleBrush, drawRect, format);
				}

				// The separator colours are derived from the bottom panel's back colour, so they
				// follow the current style.
				using (Pen lightPen = new Pen(ControlPaint.LightLight(_panelBottom.BackColor)))
				{
					using (Pen darkPen = new Pen(ControlPaint.Light(ControlPaint.Dark(_panelBottom.BackColor))))
					{
						// The two lines form a 2-pixel etched edge along the bottom of the header,
						// dark above light.
						pe.Graphics.DrawLine(darkPen, 0, _panelTop.Height - 2, _panelTop.Width, _panelTop.Height - 2 );        
						pe.Graphics.DrawLine(lightPen, 0, _panelTop.Height - 1, _panelTop.Width, _panelTop.Height - 1 );        
					}
				}
			}
		}

		private void OnPaintTrailer(object sender, PaintEventArgs pe)
		{
			// Create border around the footer
			using (Pen lightPen = new Pen(ControlPaint.LightLight(_panelBottom.BackColor)))
			{
				using (Pen darkPen = new Pen(ControlPaint.Light(ControlPaint.Dark(_panelBottom.BackColor))))
				{
					// The same dark-over-light edge runs along the top of the trailer.
					pe.Graphics.DrawLine(darkPen, 0, 0, _panelBottom.Width, 0);
					pe.Graphics.DrawLine(lightPen, 0, 1, _panelBottom.Width, 1);
				}
			}
		}

		private void OnWizardLoad(object sender, EventArgs e)
		{
			// The timer only starts once the control has loaded.
			_pagesTimer.Start();
		}

		// This is a hack to ensure the actual buttons are repainted is case of overdraw
		private void OnPagesTimerTick(object sender, EventArgs e)
		{
			_pagesTimer.Stop();
			// Shrinking the header by one pixel forces a single relayout and repaint of the
			// buttons after load. Stopping the timer first makes this happen only once.
			_panelTop.Height -= 1;
		}
	}
}

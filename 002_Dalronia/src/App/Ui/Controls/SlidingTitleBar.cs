using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using App.Ui.Styling;

namespace App.Ui.Controls {
	#region SlidingTitleBar

	[ToolboxBitmap(typeof(SlidingTitleBar))]
	[DefaultProperty("TitleBarText")]
	[DefaultEvent("TitleBarTextChanged")]
	internal class SlidingTitleBar : Control, ISupportInitialize, IMessageFilter {

        #region Private fields

		private bool initializing;

		private bool open;
		private bool showArrows;
		private bool expanded;

		private int length;
		private TitleBarEdge edge;

		private VisualStyle style;

		private Panel childPanel;
		private Panel innerPanel;
		private TitleBar titleBar;

		private BorderStyle borderStyle;
		private Color borderColor;
		private Size borderSize;

		private bool sliding;
		private bool leavePending;
		private bool hoverPending;
		private bool slideOnHover;

		private int slideStep;
		private int steps;
		private int duration;

		private System.Windows.Forms.Timer slideTimer;
		private System.Windows.Forms.Timer leaveTimer;
		private System.Windows.Forms.Timer hoverTimer;

        #endregion

        #region Constructor

		/// <summary>
		/// Constructor. The child panel lives inside innerPanel, next to the title bar, and the
		/// whole control is resized to slide that child in and out.
		/// </summary>
		public SlidingTitleBar() {
			StyleInitializer.Initialize();

			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			open = true;
			expanded = true;

			CreateTimers();
			CreateInnerPanel();
			CreateTitleBar();
			CreateChildPanel();

			// Holds off UpdateLayout while the Reset calls below run, so the layout is worked out
			// once at EndInit and not once per property.
			BeginInit();

			ResetLength();
			ResetEdge();
			// Has no effect here because open is already true, so OpenChanged is not raised during
			// construction.
			ResetOpen();
			ResetBorderStyle();
			ResetBorderColor();
			ResetSteps();
			ResetDuration();
			ResetSlideOnHover();
			ResetHoverDelay();
			ResetText();
			ResetTextAlignment();
			ResetLineAlignment();
			ResetTitleBarForeColor();
			ResetTitleBarBackColor();
			ResetTitleBarFont();
			ResetStyle();
			ResetPreText();
			ResetPostText();
			ResetSeparator();
			ResetSeparatorTwo();
			ResetPadLeft();
			ResetPadRight();
			ResetPadTop();
			ResetPadBottom();
			ResetGradientBackColor();
			ResetInactiveBackColor();
			ResetInactiveForeColor();
			ResetIcon();
			ResetImage();
			ResetImageList();
			ResetImageIndex();
			ResetImagePosition();
			ResetImageGap();
			ResetBackgroundMode();
			ResetGradientStyle();
			ResetActiveGradientColor();
			ResetInactiveGradientColor();
			ResetImageEdgeGap();
			ResetArrowGap();
			ResetArrowPosition();

			ResetTextRenderingHint();
			// Set after ResetTitleBarFont because the default height is two font heights, the same
			// rule ResetLength uses for Length.
			Size = new Size( 200, 2 * TitleBarFont.Height );

			EndInit();

			UpdateLayout();
			UpdateArrows();

			// Lets PreFilterMessage see every mouse move in the application. Dispose removes the
			// filter again.
			Application.AddMessageFilter(this);
		}

		#endregion Constructor

		#region Public methods

		/// <summary>
		/// Starts the initialization of a control that is used on a form or used by another control.
		/// </summary>
		public void BeginInit() {
			initializing = true;
		}

		/// <summary>
		/// Ends the initialization of a control that is used on a form or used by another control.
		/// </summary>
		public void EndInit() {
			// Clearing the flag before UpdateLayout is required, because UpdateLayout does nothing
			// while it is set.
			initializing = false;
			UpdateLayout();
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the SlidingTitleBar's collection of child controls.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Control.ControlCollection Controls {
			get { return base.Controls; }
		}

		/// <summary>
		/// Defines the child Panel shown by the SlidingTitleBar.
		/// </summary>
		[Category("Appearance")]
		[Description("Child panel displayed by the title bar.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel Panel {
			get { return childPanel; }
		}

		/// <summary>
		/// Defines whether the SlidingTitleBar is shown.
		/// </summary>
		[Category("Appearance")]
		[Description("Is the child control opened for viewing.")]
		[DefaultValue(true)]
		public bool Open {
			// open is the pinned state the user picks. expanded is whether the child is shown now,
			// and can be true while open is false when a hover slide has run.
			get { return open; }
			set {
				if (open != value) {
					open = value;
					// Opening or closing always sets the final shown state. Any hover slide in
					// progress is replaced by it.
					expanded = value;

					// Important that the timers are stopped, so the State is preserved
					slideTimer.Stop();
					leaveTimer.Stop();
					hoverTimer.Stop();

					// Always start at -1 or 0 to get a change displayed after first timer
					slideStep = steps - 1;

					// Use timer method to always layout in same way
					OnSlideTimerTick(slideTimer, EventArgs.Empty);
					OnOpenChanged();
				}
			}
		}

		public void ResetOpen() {
			 Open = true;
		}

		/// <summary>
		/// Immediately hides a child panel that was slid out while the control is closed.
		/// </summary>
		public void ForceClose() {
			// Only acts when the control is not pinned open but a hover has slid the child out. It
			// collapses the child at once with no animation, using the same step trick as Open.
			if (!Open) {
				if (expanded) {
					expanded = false;

					slideTimer.Stop();
					leaveTimer.Stop();
					hoverTimer.Stop();

					slideStep = steps - 1;

					// Use timer method to always layout in same way
					OnSlideTimerTick(slideTimer, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets and sets whether the sliding occurs also by hovering mouse over control.
		/// </summary>
		[Category("Appearance")]
		[Description("Slide out when mouse hovers over control.")]
		[DefaultValue(true)]
		public bool SlideOnHover {
			get { return slideOnHover; }
			set {
				if (slideOnHover != value) {
					slideOnHover = value;

					OnSlideOnHoverChanged();
				}
			}
		}

		public void ResetSlideOnHover() {
			SlideOnHover = true;
		}

		/// <summary>
		/// Gets and sets the number of steps provided when sliding in the child panel.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(4)]
		[Description("Number of steps when sliding child.")]
		public int Steps {
			get { return steps; }
			set {
				// Clamped to at least 1, because steps divides both the slide fraction and the
				// timer interval.
				if (value < 1)
					value = 1;

				if (steps != value) {
					steps = value;

					OnStepsChanged();
				}
			}
		}

		public void ResetSteps() {
			Steps = 4;
		}

		/// <summary>
		/// Gets and sets the ammount of time taken in total for the sliding to complete. The interval of the timer will be equal
		/// to the duration divided into the number of steps.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(150)]
		[Description("Number of milliseconds for toal slide duration.")]
		public int Duration {
			get { return duration; }
			set {
				if (duration != value) {
					// Clamped to at least 1 ms. The slide timer interval is Duration / Steps in
					// integer maths, so 150 / 4 gives 37 ms.
					if (value < 1)
						value = 1;

					duration = value;

					OnDurationChanged();
				}
			}
		}

		public void ResetDuration() {
			Duration = 150;
		}

		/// <summary>
		/// Gets and sets the number of milliseconds of mouse hover required before sliding operation takes place.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(333)]
		[Description("Number of milliseconds before hovering takes effect.")]
		public int HoverDelay {
			get { return hoverTimer.Interval; }
			set {
				if (hoverTimer.Interval != value) {
					// One delay is used both for starting a hover slide and for sliding back after
					// the mouse leaves.
					hoverTimer.Interval = value;
					leaveTimer.Interval = value;

					OnHoverDelayChanged();
				}
			}
		}

		public void ResetHoverDelay() {
			HoverDelay = 333;
		}
		
		/// <summary>
		/// Gets and sets the border style for the control.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(BorderStyle), "FixedSingle")]
		[Description("Indicates the presence of a border around the control.")]
		public BorderStyle BorderStyle {
			get { return borderStyle; }
			set {
				if (borderStyle != value) {
					borderStyle = value;
					// Stays Size.Empty for BorderStyle.None, so no space is set aside for a border
					// in layout or slide sizes.
					borderSize = Size.Empty;

					switch(borderStyle) {
						case BorderStyle.FixedSingle:
							borderSize = SystemInformation.BorderSize;
							break;
						case BorderStyle.Fixed3D:
							borderSize = SystemInformation.Border3DSize;
							break;
					}

					// The border width changes the inner panel bounds, so the layout is redone
					// before the repaint.
					UpdateLayout();
					OnBorderStyleChanged();
					Invalidate();
				}
			}
		}

		public void ResetBorderStyle() {
			BorderStyle = BorderStyle.FixedSingle;
		}

		/// <summary>
		/// Gets and sets the border color for the control.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "WindowFrame")]
		[Description("Color used to draw the border.")]
		public Color BorderColor {
			get { return borderColor; }
			set {
				if (borderColor != value) {
					borderColor = value;

					OnBorderColorChanged();
					Invalidate();
				}
			}
		}

		public void ResetBorderColor() {
			BorderColor = SystemColors.WindowFrame;
		}
		
		/// <summary>
		/// Gets and sets the font to use in the title bar.
		/// </summary>
		[Category("TitleBar")]
		[Description("Defines the font to use in the TitleBar.")]
		public Font TitleBarFont {
			get { return titleBar.Font; }
			set { titleBar.Font = value; }
		}

		public void ResetTitleBarFont() {
			titleBar.ResetFont();
		}
		
		/// <summary>
		/// Gets and sets the length of the title bar.
		/// </summary>
		[Category("TitleBar")]
		[Description("Length used for the TitleBar.")]
		public int Length {
			get { return length; }
			set {
				 length = value;
				 
				 UpdateLayout();

				 OnLengthChanged();
			}
		}

		/// <summary>
		/// The default depends on the title bar font, so a fixed DefaultValue attribute cannot
		/// express it.
		/// </summary>
		private bool ShouldSerializeLength() {
			// Example: a font 13 px high gives a default of 26, and only other values are
			// serialized.
			return (Length != 2 * titleBar.Font.Height);
		}
		
		public void ResetLength() {
			Length = 2 * titleBar.Font.Height;
		}
		
		/// <summary>
		/// Gets and sets which edge the title bar is to be placed against.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(TitleBarEdge), "Top")]
		[Description("Edge to place the TitleBar against.")]
		public TitleBarEdge Edge {
			get { return edge; }
			set {
				if (edge != value) {
					// The edge change is done with the control open, so the layout is worked out
					// with the child at full size. After that the closed state is restored.
					bool wasOpen = Open;

					if (!wasOpen)
						Open = true;

					edge = value;

					// Top and bottom bars run horizontally. Left and right bars run vertically.
					if ((edge == TitleBarEdge.Top) || (edge == TitleBarEdge.Bottom))
						titleBar.Direction = Orientation2.Horizontal;
					else
						titleBar.Direction = Orientation2.Vertical;

					switch(edge) {
						case TitleBarEdge.Top:
							titleBar.Dock = DockStyle.Top;
							break;
						case TitleBarEdge.Left:
							titleBar.Dock = DockStyle.Left;
							break;
						case TitleBarEdge.Right:
							titleBar.Dock = DockStyle.Right;
							break;
						case TitleBarEdge.Bottom:
							titleBar.Dock = DockStyle.Bottom;
							break;
					}
						
					// Lays out the new edge while open, then closes again, so the collapsed size
					// follows the new edge.
					if (!wasOpen) {
						UpdateLayout();
						Open = false;
					}

					UpdateLayout();

					UpdateArrows();

					OnEdgeChanged();
				}
			}
		}

		public void ResetEdge() {
			Edge = TitleBarEdge.Top;
		}
		
		/// <summary>
		/// Gets and sets whether the arrows and pin are shown or not.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(false)]
		[Description("Should arrows or a pin be shown.")]
		public bool ShowArrows {
			get { return showArrows; }
			set {
				if (showArrows != value) {
					showArrows = value;

					UpdateArrows();

					OnShowArrowsChanged();
				}
			}
		}

		public void ResetShowArrows() {
			ShowArrows = false;
		}
		
		/// <summary>
		/// Gets and sets the text associated with the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue("Sliding TitleBar")]
		public string Text {
			get { return titleBar.Text; }
			set { titleBar.Text = value; }
		}

		public new void ResetText() {
			Text = "Sliding TitleBar";
		}
		
		/// <summary>
		/// Gets and sets the background color of the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(Color), "ActiveCaption")]
		public Color TitleBarBackColor {
			get { return titleBar.BackColor; }
			set { titleBar.BackColor = value; }
		}

		public void ResetTitleBarBackColor() {
			TitleBarBackColor = SystemColors.ActiveCaption;
		}
		
		/// <summary>
		/// Gets and sets the text color of the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(Color), "ActiveCaptionText")]
		public Color TitleBarForeColor {
			get { return titleBar.ForeColor; }
			set { titleBar.ForeColor = value; }
		}

		public void ResetTitleBarForeColor() {
			TitleBarForeColor = SystemColors.ActiveCaptionText;
		}
		
		/// <summary>
		/// Gets and sets how the text is alligned accross the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(StringAlignment), "Near")]
		[Description("Determine where the text is postitioned across.")]
		public StringAlignment TextAlignment {
			get { return titleBar.TextAlignment; }
			set { titleBar.TextAlignment = value; }
		}

		public void ResetTextAlignment() {
			TextAlignment = StringAlignment.Near;
		}
		
		/// <summary>
		/// Gets and sets the style of the sliding titlebar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(VisualStyle), "Office2007Blue")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Visual style of the control.")]
		public VisualStyle Style {
			get { return style; }
			set {
				if (style != value) {
					style = value;

                    titleBar.Style = StyleHelper.GetRenderer(value);
					Invalidate();
				}
			}
		}

		public void ResetStyle() {
			Style = VisualStyle.Office2007Blue;
		}
		
		/// <summary>
		/// Gets and sets the pretext associated with the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue("")]
		[Localizable(true)]
		[Description("Text to prefix the title.")]
		public string PreText {
			get { return titleBar.PreText; }
			set { titleBar.PreText = value; }
		}

		public void ResetPreText() {
			PreText = string.Empty;
		}
		
		/// <summary>
		/// Gets and sets the posttext associated with the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue("")]
		[Localizable(true)]
		[Description("Text to postfix the title.")]
		public string PostText {
			get { return titleBar.PostText; }
			set { titleBar.PostText = value; }
		}

		public void ResetPostText() {
			PostText = string.Empty;
		}
		
		/// <summary>
		/// Gets and sets the separator between PreText and Text.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(" - ")]
		[Localizable(true)]
		[Description("Separator between PreText and Text.")]
		public string Separator {
			get { return titleBar.Separator; }
			set { titleBar.Separator = value; }
		}

		public void ResetSeparator() {
			Separator = " - ";
		}
		
		/// <summary>
		/// Gets and sets the separator between Text and PostText.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(" - ")]
		[Localizable(true)]
		[Description("Separator between Text and PostText.")]
		public string SeparatorTwo {
			get { return titleBar.SeparatorTwo; }
			set { titleBar.SeparatorTwo = value; }
		}

		public void ResetSeparatorTwo() {
			SeparatorTwo = " - ";
		}
		
		/// <summary>
		/// Gets and sets the left pad.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(3)]
		[Description("Gap between left edge and start of drawn items.")]
		public int PadLeft {
			get { return titleBar.PadLeft; }
			set { titleBar.PadLeft = value; }
		}

		public void ResetPadLeft() {
			PadLeft = 3;
		}
		
		/// <summary>
		/// Gets and sets the right pad.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(3)]
		[Description("Gap between right edge and end of drawn items.")]
		public int PadRight {
			get { return titleBar.PadRight; }
			set { titleBar.PadRight = value; }
		}

		public void ResetPadRight() {
			PadRight = 3;
		}
		
		/// <summary>
		/// Gets and sets the top pad.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(3)]
		[Description("Gap between top edge and start of drawn items.")]
		public int PadTop {
			get { return titleBar.PadTop; }
			set { titleBar.PadTop = value; }
		}

		public void ResetPadTop() {
			PadTop = 3;
		}
		
		/// <summary>
		/// Gets and sets the bottom pad.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(3)]
		[Description("Gap between bottom edge and end of drawn items.")]
		public int PadBottom {
			get { return titleBar.PadBottom; }
			set { titleBar.PadBottom = value; }
		}

		public void ResetPadBottom() {
			PadBottom = 3;
		}
		
		/// <summary>
		/// Gets and sets the colors used when drawing the gradient.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(Color), "Empty")]
		[Description("Determine colors used when drawing a gradient background.")]
		public Color GradientBackColor {
			get { return titleBar.GradientBackColor; }
			set { titleBar.GradientBackColor = value; }
		}

		public void ResetGradientBackColor() {
			GradientBackColor = Color.Empty;
		}
		
		/// <summary>
		/// Gets and sets the text rendering hint for the control.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(System.Drawing.Text.TextRenderingHint), "SystemDefault")]
		[Description("Specifies the rendering hint to use when drawing text.")]
		public System.Drawing.Text.TextRenderingHint TextRenderingHint {
			get { return titleBar.TextRenderingHint; }
			set { titleBar.TextRenderingHint = value; }
		}

		public void ResetTextRenderingHint() {
			TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
		}
		
		/// <summary>
		/// Gets and sets how the text is alligned down the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(StringAlignment), "Center")]
		[Description("Determine where items are postitioned downwards.")]
		public StringAlignment LineAlignment {
			get { return titleBar.LineAlignment; }
			set { titleBar.LineAlignment = value; }
		}

		public void ResetLineAlignment() {
			LineAlignment = StringAlignment.Center;
		}
		
		/// <summary>
		/// Gets and sets the background color to use when drawing inactive.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(Color), "InactiveCaption")]
		[Description("Background color used when drawing the control inactive.")]
		public Color InactiveBackColor {
			get { return titleBar.InactiveBackColor; }
			set { titleBar.InactiveBackColor = value; }
		}

		public void ResetInactiveBackColor() {
			InactiveBackColor = SystemColors.InactiveCaption;
		}
		
		/// <summary>
		/// Gets and sets the text color to use when drawing inactive.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(Color), "InactiveCaptionText")]
		[Description("Text color used when drawing the control inactive.")]
		public Color InactiveForeColor {
			get { return titleBar.InactiveForeColor; }
			set { titleBar.InactiveForeColor = value; }
		}

		public void ResetInactiveForeColor() {
			InactiveForeColor = SystemColors.InactiveCaptionText;
		}
		
		/// <summary>
		/// Gets and sets the icon to draw in the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(null)]
		[Description("Icon to draw in the title.")]
		public Icon Icon {
			get { return titleBar.Icon; }
			set { titleBar.Icon = value; }
		}

		public void ResetIcon() {
			Icon = null;
		}
		
		/// <summary>
		/// Gets and sets the image to draw in the title bar.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(null)]
		[Description("Image to draw in the title.")]
		public System.Drawing.Image Image {
			get { return titleBar.Image; }
			set { titleBar.Image = value; }
		}

		public void ResetImage() {
			Image = null;
		}
		
		/// <summary>
		/// Gets and sets the source of images associated with the ImageIndex property.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(null)]
		[Description("Source of images associated with ImageIndex.")]
		public System.Windows.Forms.ImageList ImageList {
			get { return titleBar.ImageList; }
			set { titleBar.ImageList = value; }
		}

		public void ResetImageList() {
			ImageList = null;
		}
		
		/// <summary>
		/// Gets and sets the index into the above ImageList.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(0)]
		[Description("Index into associated ImageList.")]
		public int ImageIndex {
			get { return titleBar.ImageIndex; }
			set { titleBar.ImageIndex = value; }
		}

		public void ResetImageIndex() {
			ImageIndex = 0;
		}
		
		/// <summary>
		/// Gets and sets the image relative position.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(ImageAlignment), "Near")]
		[Description("Position of image/icon.")]
		public ImageAlignment ImagePosition {
			get { return titleBar.ImagePosition; }
			set { titleBar.ImagePosition = value; }
		}

		public void ResetImagePosition() {
			this.ImagePosition = ImageAlignment.Near;
		}
		
		/// <summary>
		/// Gets and sets the gap between the image and the position of text.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(3)]
		[Description("Gap between image and start of text.")]
		public int ImageGap {
			get { return titleBar.ImageGap; }
			set { titleBar.ImageGap = value; }
		}

		public void ResetImageGap() {
			ImageGap = 3;
		}
		
		/// <summary>
		/// Gets and sets the style used when drawing the background.
		/// </summary>
		[Category("TitleBar")]
		[Description("Policy used to draw the background.")]
		public BackgroundPolicy BackgroundMode {
			get { return titleBar.BackgroundMode; }
			set { titleBar.BackgroundMode = value; }
		}

		private bool ShouldSerializeBackgroundMode() {
			return (BackgroundMode != BackgroundPolicy.None);
		}
		
		public void ResetBackgroundMode() {
			titleBar.ResetBackgroundMode();
		}
		
		/// <summary>
		/// Gets and sets the style of gradient used for the background.
		/// </summary>
		[Category("TitleBar")]
		[Description("Determine colors used when drawing a gradient background.")]
		public GradientType GradientStyle {
			get { return titleBar.GradientStyle; }
			set { titleBar.GradientStyle = value; }
		}

		private bool ShouldSerializeGradientStyle() {
			return (this.GradientStyle != GradientType.Vertical);
		}
		
		public void ResetGradientStyle() {
			titleBar.ResetGradientStyle();
		}
		
		/// <summary>
		/// Gets and sets the second color available for the gradient in the active state.
		/// </summary>
		[Category("TitleBar")]
		[Description("Second color available for active gradients.")]
		public Color ActiveGradientColor {
			get { return titleBar.ActiveGradientColor; }
			set { titleBar.ActiveGradientColor = value; }
		}

		private bool ShouldSerializeActiveGradientColor() {
			return (ActiveGradientColor != titleBar.DefaultActiveGradientColor());
		}
		
		public void ResetActiveGradientColor() {
			titleBar.ResetActiveGradientColor();
		}
		
		/// <summary>
		/// Gets and sets the second color available for the gradient in the inactive state.
		/// </summary>
		[Category("TitleBar")]
		[Description("Second color available for inactive gradients.")]
		public Color InactiveGradientColor {
			get { return titleBar.InactiveGradientColor; }
			set { titleBar.InactiveGradientColor = value; }
		}

		private bool ShouldSerializeInactiveGradientColor() {
			return (InactiveGradientColor != titleBar.DefaultInactiveGradientColor());
		}
		
		public void ResetInactiveGradientColor() {
			titleBar.ResetInactiveGradientColor();
		}
		

		/// <summary>
		/// Gets and sets the gap between the edge and the start of the image.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(0)]
		[Description("Gap between edge and start of image.")]
		public int ImageEdgeGap {
			get { return titleBar.ImageEdgeGap; }
			set { titleBar.ImageEdgeGap = value; }
		}

		public void ResetImageEdgeGap() {
			ImageEdgeGap = 0;
		}
		
		/// <summary>
		/// Gets and sets the gap between the edge and the start of the arrow.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(3)]
		[Description("Gap between edge and start of arrow.")]
		public int ArrowGap {
			get { return titleBar.ArrowGap; }
			set { titleBar.ArrowGap = value; }
		}

		public void ResetArrowGap() {
			ArrowGap = 3;
		}

		/// <summary>
		/// Gets and sets the arrow relative position.
		/// </summary>
		[Category("TitleBar")]
		[DefaultValue(typeof(ImageAlignment), "Far")]
		[Description("Position of arrow.")]
		public ImageAlignment ArrowPosition {
			get { return titleBar.ArrowPosition; }
			set { titleBar.ArrowPosition = value; }
		}

		public void ResetArrowPosition() {
			ArrowPosition = ImageAlignment.Far;
		}
        #endregion

        #region Public events

		/// <summary>
		/// Occurs when the value of the Edge property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler EdgeChanged;

		/// <summary>
		/// Occurs when the value of the ShowArrows property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler ArrowsChanged;

		/// <summary>
		/// Occurs when the value of the Length property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler LengthChanged;

		/// <summary>
		/// Occurs when the value of the Open property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler OpenChanged;

		/// <summary>
		/// Occurs when the value of the SlideOnHover property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler SlideOnHoverChanged;

		/// <summary>
		/// Occurs when the value of the Steps property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler StepsChanged;

		/// <summary>
		/// Occurs when the value of the Duration property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler DurationChanged;

		/// <summary>
		/// Occurs when the value of the HoverDelay property has changed.
		/// </summary>
		[Category("SlidingTitleBar")]
		public event EventHandler HoverDelayChanged;

		/// <summary>
		/// Occurs when the value of the BorderStyle property has changed.
		/// </summary>
		[Category("Appearance")]
		public event EventHandler BorderStyleChanged;

		/// <summary>
		/// Occurs when the value of the BorderColor property has changed.
		/// </summary>
		[Category("Appearance")]
		public event EventHandler BorderColorChanged;

		/// <summary>
		/// Occurs when the text of the title bar has changed.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler TitleBarTextChanged;

		/// <summary>
		/// Occurs when the title bar reports a font change.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler TitleBarFontChanged;

		/// <summary>
		/// Occurs when the ForeColor of the title bar has changed.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler TitleBarForeColorChanged;

		/// <summary>
		/// Occurs when the BackColor of the title bar has changed.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler TitleBarBackColorChanged;

		/// <summary>
		/// Occurs when the value of InactiveBackColor changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler InactiveBackColorChanged;

		/// <summary>
		/// Occurs when the value of InactiveForeColor changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler InactiveForeColorChanged;

		/// <summary>
		/// Occurs when value of PreText has changed.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler PreTextChanged;

		/// <summary>
		/// Occurs when value of PostText has changed.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler PostTextChanged;

		/// <summary>
		/// Occurs when the value of Separator changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler SeparatorChanged;

		/// <summary>
		/// Occurs when the value of SeparatorTwo changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler SeparatorTwoChanged;

		/// <summary>
		/// Occurs when the value of TextAlignment changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler TextAlignmentChanged;

		/// <summary>
		/// Occurs when the value of LineAlignment changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler LineAlignmentChanged;

		/// <summary>
		/// Occurs when the value of PadLeft changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler PadLeftChanged;

		/// <summary>
		/// Occurs when the value of PadRight changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler PadRightChanged;

		/// <summary>
		/// Occurs when the value of PadTop changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler PadTopChanged;

		/// <summary>
		/// Occurs when the value of PadBottom changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler PadBottomChanged;

		/// <summary>
		/// Occurs when the value of GradientBackColor changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler GradientBackColorChanged;

		/// <summary>
		/// Occurs when the value of Icon changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler IconChanged;

		/// <summary>
		/// Occurs when the value of Image changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ImageChanged;

		/// <summary>
		/// Occurs when the value of ImageList changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ImageListChanged;

		/// <summary>
		/// Occurs when the value of TextRenderingHint changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler TextRenderingHintChanged;

		/// <summary>
		/// Occurs when the value of ImageIndex changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ImageIndexChanged;

		/// <summary>
		/// Occurs when the value of ImagePosition changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ImagePositionChanged;

		/// <summary>
		/// Occurs when the value of ImageGap changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ImageGapChanged;

		/// <summary>
		/// Occurs when the value of BackgroundMode changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler BackgroundModeChanged;

		/// <summary>
		/// Occurs when the value of GradientStyle changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler GradientStyleChanged;

		/// <summary>
		/// Occurs when the value of InactiveGradientColor changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler InactiveGradientColorChanged;

		/// <summary>
		/// Occurs when the value of ArrowPosition changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ArrowPositionChanged;

		/// <summary>
		/// Occurs when the value of ImageEdgeGap changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ImageEdgeGapChanged;

		/// <summary>
		/// Occurs when the value of ActiveGradientColor changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ActiveGradientColorChanged;

		/// <summary>
		/// Occurs when the value of ArrowGap changes.
		/// </summary>
		[Category("TitleBar")]
		public event EventHandler ArrowGapChanged;

		#endregion

		#region Private methods

		/// <summary>
		/// Timers are created first because the property resets in the constructor write their
		/// intervals and stop them.
		/// </summary>
		private void CreateTimers() {
			slideTimer = new System.Windows.Forms.Timer();
			slideTimer.Tick += new EventHandler(OnSlideTimerTick);

			hoverTimer = new System.Windows.Forms.Timer();
			hoverTimer.Tick += new EventHandler(OnHoverTimerTick);

			leaveTimer = new System.Windows.Forms.Timer();
			leaveTimer.Tick += new EventHandler(OnLeaveTimerTick);
		}

		private void CreateInnerPanel() {
			innerPanel = new Panel();

			Controls.Add(innerPanel);
		}

		/// <summary>
		/// The title bar's change events are forwarded as this control's events, with this control
		/// as the sender. Mouse enter and leave drive the hover slide.
		/// </summary>
		private void CreateTitleBar() {
			titleBar = new TitleBar();
			titleBar.MouseEnter += new EventHandler(OnTitleBarMouseEnter);
			titleBar.MouseLeave += new EventHandler(OnTitleBarMouseLeave);
            titleBar.TextChanged += new EventHandler(OnTitleBarTextChanged);
            titleBar.TextAlignmentChanged += new EventHandler(OnTextAlignmentChanged);
            titleBar.LineAlignmentChanged += new EventHandler(OnLineAlignmentChanged);
            titleBar.ForeColorChanged += new EventHandler(OnTitleBarForeColorChanged);
            titleBar.BackColorChanged += new EventHandler(OnTitleBarBackColorChanged);
            titleBar.TitleBarFontChanged += new EventHandler(OnTitleBarFontChanged);
            titleBar.PadLeftChanged += new EventHandler(OnPadLeftChanged);
            titleBar.PadRightChanged += new EventHandler(OnPadRightChanged);
            titleBar.PadTopChanged += new EventHandler(OnPadTopChanged);
            titleBar.PadBottomChanged += new EventHandler(OnPadBottomChanged);
            titleBar.GradientBackColorChanged += new EventHandler(OnGradientBackColorChanged);
            titleBar.IconChanged += new EventHandler(OnIconChanged);
            titleBar.ImageChanged += new EventHandler(OnImageChanged);
            titleBar.ImageListChanged += new EventHandler(OnImageListChanged);
            titleBar.ActiveGradientColorChanged += new EventHandler(OnActiveGradientColorChanged);
            titleBar.InactiveBackColorChanged += new EventHandler(OnInactiveBackColorChanged);
            titleBar.InactiveForeColorChanged += new EventHandler(OnInactiveForeColorChanged);
            titleBar.BackgroundModeChanged += new EventHandler(OnBackgroundModeChanged);
            titleBar.ImageGapChanged += new EventHandler(OnImageGapChanged);
            titleBar.InactiveGradientColorChanged += new EventHandler(OnInactiveGradientColorChanged);
            titleBar.GradientStyleChanged += new EventHandler(OnGradientStyleChanged);
            titleBar.ArrowPositionChanged += new EventHandler(OnArrowPositionChanged);
            titleBar.TextRenderingHintChanged += new EventHandler(OnTextRenderingHintChanged);
            titleBar.SeparatorChanged += new EventHandler(OnSeparatorChanged);
            titleBar.SeparatorTwoChanged += new EventHandler(OnSeparatorTwoChanged);
            titleBar.PreTextChanged += new EventHandler(OnPreTextChanged);
            titleBar.PostTextChanged += new EventHandler(OnPostTextChanged);
            titleBar.ImageIndexChanged += new EventHandler(OnImageIndexChanged);
            titleBar.ImagePositionChanged += new EventHandler(OnImagePositionChanged);
            titleBar.ImageEdgeGapChanged += new EventHandler(OnImageEdgeGapChanged);
            titleBar.PinToggled += new EventHandler(OnTitleBarPinToggled);
            titleBar.ArrowGapChanged += new EventHandler(OnArrowGapChanged);

			innerPanel.Controls.Add(titleBar);
		}

		private void CreateChildPanel() {
			childPanel = new Panel();
			childPanel.BackColor = SystemColors.ControlLight;

			innerPanel.Controls.Add(childPanel);
		}

		/// <summary>
		/// Lays out the border, the title bar and the child panel inside the current client area.
		/// It does nothing during initialization or before the title bar exists.
		/// </summary>
		private void UpdateLayout() {
			// When creating then ignore
			if (!initializing && (titleBar != null)) {
				// Remove the border from the drawing rect
				System.Drawing.Rectangle rect = ClientRectangle;
				rect.Inflate(-borderSize.Width, -borderSize.Height);
				innerPanel.SetBounds(rect.X, rect.Y, rect.Width, rect.Height);

				rect = innerPanel.ClientRectangle;

				// Size title bar correctly
				int barLength = length;

				// The bar never gets longer than the space across the inner panel, so a short
				// control shows only a clipped bar.
				if ((Edge == TitleBarEdge.Top) || (Edge == TitleBarEdge.Bottom)) {
					if (barLength > rect.Height)
						barLength = rect.Height;
				} else {
                    if (barLength > rect.Width)
						barLength = rect.Width;
				}

				// The bar is docked against the chosen edge. rect is then shrunk to the area left
				// over for the child.
				switch(Edge) {
					case TitleBarEdge.Top:
						titleBar.SetBounds(rect.Left, rect.Top, rect.Width, barLength);
						rect.Y += barLength;
						rect.Height -= barLength;
						break;
					case TitleBarEdge.Bottom:
						titleBar.SetBounds(rect.Left, rect.Bottom - barLength, rect.Width, length);
						rect.Height -= barLength;
						break;
					case TitleBarEdge.Left:
						titleBar.SetBounds(rect.Left, rect.Top, barLength, rect.Height);
						rect.X += barLength;
						rect.Width -= barLength;
						break;
					case TitleBarEdge.Right:
						titleBar.SetBounds(rect.Right - barLength, rect.Top, barLength, rect.Height);
						rect.Width -= barLength;
						break;
				}

				// Should we position the child at top,left instead of letting is slide in
				if (sliding) {
					switch(Edge) {
						case TitleBarEdge.Top:
							childPanel.Location = new Point(rect.Left, innerPanel.Height - childPanel.Height);
							break;
						case TitleBarEdge.Left:
							childPanel.Location = new Point(innerPanel.Width - childPanel.Width, rect.Top);
							break;
						case TitleBarEdge.Bottom:
						case TitleBarEdge.Right:
							childPanel.Location = new Point(rect.Left, rect.Top);
							break;
					}

					childPanel.Visible = true;
				} else {
					// Only show the window if the panel has valid dimension
					if (expanded) {
						// A zero or negative area leaves the child's old bounds in place, so its
						// size is kept for the next slide.
						if ((rect.Width > 0) && (rect.Height > 0))
							childPanel.SetBounds(rect.Left, rect.Top, rect.Width, rect.Height);

						childPanel.Visible = true;
					} else {
						childPanel.Visible = false;		
					}
				}
			}
		}

		/// <summary>
		/// One animation step. It also serves as the single-call layout path for Open and
		/// ForceClose, which start at steps - 1.
		/// </summary>
		private void OnSlideTimerTick(object sender, System.EventArgs e) {
			slideStep++;
	
			// On the last step the slide ends, so that UpdateLayout goes back to sizing the child
			// to fill the free area.
			if (slideStep >= steps) {
				slideTimer.Stop();
                sliding = false;

                UpdateArrows();
			}

			// Example with Steps 4: ticks give fractions 0.25, 0.5, 0.75 and 1.0.
			double fraction = (double)slideStep / (double)Steps;

			// Calculate new drawing requirements
			if (Edge == TitleBarEdge.Top) {
				// The bar plus the border on both sides. With Length 26 and a 1 px border this is
				// 28. If the child is 100 high, half way gives 78 on the way out, and 28 + 100 -
				// 50 = 78 on the way back.
				int barLength = length + 2 * borderSize.Height;

				// Fake the height up to a maximum value
				if (expanded)
					Height = (int)(barLength + (double)childPanel.Height * fraction);
				else
					Height = (int)(barLength + childPanel.Height - (double)childPanel.Height * fraction);
			} else if (Edge == TitleBarEdge.Bottom) {
				// We want a redraw of the parent area covering two areas, the old position and new position
				int barLength = length + 2 * borderSize.Height;
				// For Bottom the control grows upward, so the top moves and the bottom edge stays
				// fixed.
				int height = 0;

				if (expanded)
					height = (int)(barLength + (double)childPanel.Height * fraction);
				else
					height = (int)(barLength + childPanel.Height - (double)childPanel.Height * fraction);

				// Get bounds that need repainting after control is repositioned
				Rectangle oldBounds = Bounds;

				// Suspend drawing while the bounds change
                Crownwood.DotNetMagic.Win32.NativeMethods.SendMessage(Handle, 11, 0, 0);
                // Keeps Bottom where it is while changing the height, then lays out the children
                // for the new size before drawing resumes.
                SetBounds(Left, Bottom-height, Width, height);
                UpdateLayout();
                Crownwood.DotNetMagic.Win32.NativeMethods.SendMessage(Handle, 11, 1, 0);

				// Force the parent to repaint
				if (Parent != null)
					Parent.Invalidate(oldBounds);

                // The old bounds on the parent are repainted, because shrinking uncovers parent
                // area that this control no longer paints.
                InvalidateAll(this);
			} else if (Edge == TitleBarEdge.Left) {
				int barLength = length + 2 * borderSize.Width;

				if (expanded)
					Width = (int)(barLength + (double)childPanel.Width * fraction);
				else
					Width = (int)(barLength + childPanel.Width - (double)childPanel.Width * fraction);
			} else if (Edge == TitleBarEdge.Right) {
				// For Right the control grows to the left, so Left moves and the right edge stays
				// fixed.
				int barLength = length + 2 * borderSize.Width;
				int width = 0;

				if (expanded)
					width = (int)(barLength + (double)childPanel.Width * fraction);
				else
					width = (int)(barLength + childPanel.Width - (double)childPanel.Width * fraction);

				// Get bounds that need repainting after control is repositioned
				Rectangle oldBounds = Bounds;

				// Suspend drawing while the bounds change
                Crownwood.DotNetMagic.Win32.NativeMethods.SendMessage(Handle, 11, 0, 0);
                // Keeps Right where it is while changing the width.
                SetBounds(Right-width, Top, width, Height);
                UpdateLayout();
                Crownwood.DotNetMagic.Win32.NativeMethods.SendMessage(Handle, 11, 1, 0);

				// Force the parent to repaint
				if (Parent != null)
					Parent.Invalidate(oldBounds);

                InvalidateAll(this);
			}
		}

		/// <summary>
		/// Repaints this control and all nested children, since drawing was held off while the
		/// bounds changed.
		/// </summary>
		private void InvalidateAll(Control control) {
			control.Invalidate();

			foreach(Control c in control.Controls)
				InvalidateAll(c);
		}

		/// <summary>
		/// Without arrows, a pin shows the pinned state. With arrows, an open bar points toward its
		/// own edge, the way it would collapse, and a closed bar points the other way.
		/// </summary>
		private void UpdateArrows() {
			if (!showArrows)
				titleBar.ArrowButton = (Open ? ArrowButton.Pinned : ArrowButton.Unpinned);
			else {
				if (Edge == TitleBarEdge.Top) {
					if (Open)
						titleBar.ArrowButton = ArrowButton.Up;
					else
						titleBar.ArrowButton = ArrowButton.Down;
				} else if (Edge == TitleBarEdge.Bottom) {
					if (Open)
						titleBar.ArrowButton = ArrowButton.Down;
					else
						titleBar.ArrowButton = ArrowButton.Up;
				} else if (Edge == TitleBarEdge.Left) {
					if (Open)
						titleBar.ArrowButton = ArrowButton.Left;
					else
						titleBar.ArrowButton = ArrowButton.Right;
				} else if (Edge == TitleBarEdge.Right) {
					if (Open)
						titleBar.ArrowButton = ArrowButton.Right;
					else
						titleBar.ArrowButton = ArrowButton.Left;
				}
			}
		}

		/// <summary>
		/// Clicking the pin or arrow flips the pinned state, with the same jump to the end size as
		/// setting Open in code.
		/// </summary>
		private void OnTitleBarPinToggled(object sender, EventArgs e) {
			Open = !Open;
		}

		/// <summary>
		/// Entering the bar cancels any pending slide-back. A hover slide is only queued when hover
		/// sliding is on and the control is not pinned open.
		/// </summary>
		private void OnTitleBarMouseEnter(object sender, EventArgs e) {
			leavePending = false;
			hoverPending = false;

			leaveTimer.Stop();
			hoverTimer.Stop();

			if (SlideOnHover && !Open) {
				hoverTimer.Start();
				hoverPending = true;
			}
		}

		/// <summary>
		/// Leaving the bar queues a slide-back only when not pinned open. The leave tick still
		/// checks that the child is expanded.
		/// </summary>
		private void OnTitleBarMouseLeave(object sender, EventArgs e) {
			leavePending = false;
			hoverPending = false;

			leaveTimer.Stop();
			hoverTimer.Stop();

            if (!Open)
            {
                leaveTimer.Start();
                leavePending = true;
            }
		}

		/// <summary>
		/// Both flag checks let a tick that was overtaken by a later mouse event or an Open change
		/// do nothing.
		/// </summary>
		private void OnHoverTimerTick(object sender, EventArgs e) {
			hoverTimer.Stop();

			if (hoverPending && !expanded) {
				expanded = true;
				sliding = true;

				// Starts from step 0, so the first tick already shows 1/Steps of the child.
				slideStep = 0;
				slideTimer.Stop();
				slideTimer.Interval = Duration / Steps;
				slideTimer.Start();
			}
		}

		private void OnLeaveTimerTick(object sender, EventArgs e) {
			leaveTimer.Stop();

			// A slide-back runs only if the leave is still pending and the child is shown.
			if (leavePending && expanded) {
				expanded = false;
				sliding = true;

				slideStep = 0;
				slideTimer.Stop();
				slideTimer.Interval = Duration / Steps;
				slideTimer.Start();
			}
		}

		#endregion

		#region Public IMessageFilter.PreFilterMessage

		/// <summary>
		/// Filters out a message before it is dispatched.
		/// </summary>
		public bool PreFilterMessage(ref Message message) {
			// Is message within our form?
			Form form = this.FindForm();

			// Only watches mouse moves while this control's form is the active form and has focus,
			// and only while not pinned open.
			if ((form != null) && (form == Form.ActiveForm) && form.ContainsFocus && !IsDisposed) {
				// Check for mosue moving over the control
				if ((message.Msg == (int)Crownwood.DotNetMagic.Win32.NativeMethods.Msgs.WM_MOUSEMOVE) && !Open) {
					// Mouse has moved over our window
                    Crownwood.DotNetMagic.Win32.NativePoint point;
                    // Low word of LParam is x and high word is y, in the client coordinates of the
                    // window that got the message. They are changed to screen coordinates so they
                    // can be compared with this control.
                    point.x = (int)message.LParam & 0xffff;
                    point.y = (int)((uint)((int)message.LParam & 0xffff0000) >> 16);
					Crownwood.DotNetMagic.Win32.NativeMethods.ClientToScreen(message.HWnd, ref point);

					// Then within our control?
					Rectangle bounds = RectangleToScreen(ClientRectangle);
					if (bounds.Contains(new Point(point.x, point.y))) {
						// The mouse is back over the control, so a pending slide-back is
						// cancelled.
						if (leavePending) {
							leaveTimer.Stop();
							leavePending = false;
						}
					} else {
                        // Only operate if we are able to slide open
                        if (!leavePending && expanded)
                        {
							// Starts one slide-back only. The leavePending flag stops the timer
							// from being restarted on every later mouse move.
							leaveTimer.Start();
							leavePending = true;
						}
					}
				}
			}

			// Always returns false, so messages are only watched and still reach their targets.
			return false;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Performs the tasks associated with freeing, releasing, or resetting resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Timers are stopped before they are disposed, so no tick runs into a disposed
				// control.
				slideTimer.Stop();
				leaveTimer.Stop();
				hoverTimer.Stop();

				slideTimer.Dispose();
				leaveTimer.Dispose();
				hoverTimer.Dispose();

				// Without this, the application would keep calling PreFilterMessage on this
				// control after disposal.
				Application.RemoveMessageFilter(this);

				titleBar.TextChanged -= new EventHandler(OnTitleBarTextChanged);
                titleBar.TextAlignmentChanged -= new EventHandler(OnTextAlignmentChanged);
                titleBar.LineAlignmentChanged -= new EventHandler(OnLineAlignmentChanged);
                titleBar.ForeColorChanged -= new EventHandler(OnTitleBarForeColorChanged);
                titleBar.BackColorChanged -= new EventHandler(OnTitleBarBackColorChanged);
                titleBar.TitleBarFontChanged -= new EventHandler(OnTitleBarFontChanged);
                titleBar.PadLeftChanged -= new EventHandler(OnPadLeftChanged);
                titleBar.PadRightChanged -= new EventHandler(OnPadRightChanged);
                titleBar.PadTopChanged -= new EventHandler(OnPadTopChanged);
                titleBar.PadBottomChanged -= new EventHandler(OnPadBottomChanged);
                titleBar.GradientBackColorChanged -= new EventHandler(OnGradientBackColorChanged);
                titleBar.IconChanged -= new EventHandler(OnIconChanged);
                titleBar.ImageChanged -= new EventHandler(OnImageChanged);
                titleBar.ImageListChanged -= new EventHandler(OnImageListChanged);
                titleBar.ActiveGradientColorChanged -= new EventHandler(OnActiveGradientColorChanged);
                titleBar.InactiveBackColorChanged -= new EventHandler(OnInactiveBackColorChanged);
                titleBar.InactiveForeColorChanged -= new EventHandler(OnInactiveForeColorChanged);
                titleBar.BackgroundModeChanged -= new EventHandler(OnBackgroundModeChanged);
                titleBar.ImageGapChanged -= new EventHandler(OnImageGapChanged);
                titleBar.InactiveGradientColorChanged -= new EventHandler(OnInactiveGradientColorChanged);
                titleBar.GradientStyleChanged -= new EventHandler(OnGradientStyleChanged);
                titleBar.ArrowPositionChanged -= new EventHandler(OnArrowPositionChanged);
                titleBar.TextRenderingHintChanged -= new EventHandler(OnTextRenderingHintChanged);
                titleBar.SeparatorChanged -= new EventHandler(OnSeparatorChanged);
                titleBar.SeparatorTwoChanged -= new EventHandler(OnSeparatorTwoChanged);
                titleBar.PreTextChanged -= new EventHandler(OnPreTextChanged);
                titleBar.PostTextChanged -= new EventHandler(OnPostTextChanged);
                titleBar.ImageIndexChanged -= new EventHandler(OnImageIndexChanged);
                titleBar.ImagePositionChanged -= new EventHandler(OnImagePositionChanged);
                titleBar.ImageEdgeGapChanged -= new EventHandler(OnImageEdgeGapChanged);
                titleBar.ArrowGapChanged -= new EventHandler(OnArrowGapChanged);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Raises the Resize event.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);

			UpdateLayout();
		}

		/// <summary>
		/// Raises the Paint event.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);

			switch(BorderStyle) {
				case BorderStyle.FixedSingle:
					Color color = BorderColor;
					// WindowFrame is taken to mean no chosen colour. For the Office 2007 styles
					// the style's own border colour is used in its place.
					if (color == SystemColors.WindowFrame) {
						switch(titleBar.Style) {
							case VisualStyle.Office2007Blue:
							case VisualStyle.Office2007Black:
							case VisualStyle.Office2007Black2:
							{
									color = BorderPainter.GetBorderColor(Style);
								}
								break;
						}
					}

					// Drawn on the full client area. UpdateLayout has shrunk innerPanel by
					// borderSize, so the border is left uncovered.
					ControlPaint.DrawBorder(e.Graphics, ClientRectangle, color, ButtonBorderStyle.Solid);
					break;
				case BorderStyle.Fixed3D:
					ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
					break;
			}
		}

		/// <summary>
		/// Raises the OpenChanged event.
		/// </summary>
		protected virtual void OnOpenChanged() {
			if (OpenChanged != null)
				OpenChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the EdgeChanged event.
		/// </summary>
		protected virtual void OnEdgeChanged() {
			if (EdgeChanged != null)
				EdgeChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the ArrowsChanged event.
		/// </summary>
		protected virtual void OnShowArrowsChanged() {
			if (ArrowsChanged != null)
				ArrowsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the LengthChanged event.
		/// </summary>
		protected virtual void OnLengthChanged() {
			if (LengthChanged != null)
				LengthChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the BorderStyleChanged event.
		/// </summary>
		protected virtual void OnBorderStyleChanged() {
			if (BorderStyleChanged != null)
				BorderStyleChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the BorderColorChanged event.
		/// </summary>
		protected virtual void OnBorderColorChanged() {
			if (BorderColorChanged != null)
				BorderColorChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the StepsChanged event.
		/// </summary>
		protected virtual void OnStepsChanged() {
			if (StepsChanged != null)
				StepsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the DurationChanged event.
		/// </summary>
		protected virtual void OnDurationChanged() {
			if (DurationChanged != null)
				DurationChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the HoverDelayChanged event.
		/// </summary>
		protected virtual void OnHoverDelayChanged() {
			if (HoverDelayChanged != null)
				HoverDelayChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the SlideOnHoverChanged event.
		/// </summary>
		protected virtual void OnSlideOnHoverChanged() {
			if (SlideOnHoverChanged != null)
				SlideOnHoverChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the TitleBarTextChanged event.
		/// </summary>
		protected virtual void OnTitleBarTextChanged(object sender, EventArgs e) {
			if (TitleBarTextChanged != null)
				TitleBarTextChanged(this, e);
		}

		/// <summary>
		/// Raises the TextAlignmentChanged event.
		/// </summary>
		protected virtual void OnTextAlignmentChanged(object sender, EventArgs e) {
			if (TextAlignmentChanged != null)
				TextAlignmentChanged(this, e);
		}

		/// <summary>
		/// Raises the LineAlignmentChanged event.
		/// </summary>
		protected virtual void OnLineAlignmentChanged(object sender, EventArgs e) {
			if (LineAlignmentChanged != null)
				LineAlignmentChanged(this, e);
		}

		/// <summary>
		/// Raises the TitleBarForeColorChanged event.
		/// </summary>
		protected virtual void OnTitleBarForeColorChanged(object sender, EventArgs e) {
			if (TitleBarForeColorChanged != null)
				TitleBarForeColorChanged(this, e);
		}

		/// <summary>
		/// Raises the TitleBarBackColorChanged event.
		/// </summary>
		protected virtual void OnTitleBarBackColorChanged(object sender, EventArgs e) {
			if (TitleBarBackColorChanged != null)
				TitleBarBackColorChanged(this, e);
		}

	    private void OnTitleBarFontChanged(object sender, EventArgs e) {
			if (TitleBarFontChanged != null)
				TitleBarFontChanged(this, e);
		}

		/// <summary>
		/// Raises the LineAlignmentChanged event.
		/// </summary>
		protected virtual void OnTitleBarMiscChanged(object sender, EventArgs e) {
			if (LineAlignmentChanged != null)
				LineAlignmentChanged(this, e);
		}

		/// <summary>
		/// Raises the PadLeftChanged event.
		/// </summary>
		protected virtual void OnPadLeftChanged(object sender, EventArgs e) {
			if (PadLeftChanged != null)
				PadLeftChanged(this, e);
		}

		/// <summary>
		/// Raises the PadRightChanged event.
		/// </summary>
		protected virtual void OnPadRightChanged(object sender, EventArgs e) {
			if (PadRightChanged != null)
				PadRightChanged(this, e);
		}

		/// <summary>
		/// Raises the PadTopChanged event.
		/// </summary>
		protected virtual void OnPadTopChanged(object sender, EventArgs e) {
			if (PadTopChanged != null)
				PadTopChanged(this, e);
		}

		/// <summary>
		/// Raises the PadBottomChanged event.
		/// </summary>
		protected virtual void OnPadBottomChanged(object sender, EventArgs e) {
			if (PadBottomChanged != null)
				PadBottomChanged(this, e);
		}

		/// <summary>
		/// Raises the GradientBackColorChanged event.
		/// </summary>
		protected virtual void OnGradientBackColorChanged(object sender, EventArgs e) {
			if (GradientBackColorChanged != null)
				GradientBackColorChanged(this, e);
		}

		/// <summary>
		/// Raises the IconChanged event.
		/// </summary>
		protected virtual void OnIconChanged(object sender, EventArgs e) {
			if (IconChanged != null)
				IconChanged(this, e);
		}

		/// <summary>
		/// Raises the ImageChanged event.
		/// </summary>
		protected virtual void OnImageChanged(object sender, EventArgs e) {
			if (ImageChanged != null)
				ImageChanged(this, e);
		}

		/// <summary>
		/// Raises the ImageListChanged event.
		/// </summary>
		protected virtual void OnImageListChanged(object sender, EventArgs e) {
			if (ImageListChanged != null)
				ImageListChanged(this, e);
		}

		/// <summary>
		/// Raises the ActiveGradientColorChanged event.
		/// </summary>
		protected virtual void OnActiveGradientColorChanged(object sender, EventArgs e) {
			if (ActiveGradientColorChanged != null)
				ActiveGradientColorChanged(this, e);
		}

		/// <summary>
		/// Raises the ArrowGapChanged event.
		/// </summary>
		protected virtual void OnArrowGapChanged(object sender, EventArgs e) {
			if (ArrowGapChanged != null)
				ArrowGapChanged(this, e);
		}

		/// <summary>
		/// Raises the InactiveBackColorChanged event.
		/// </summary>
		protected virtual void OnInactiveBackColorChanged(object sender, EventArgs e) {
			if (InactiveBackColorChanged != null)
				InactiveBackColorChanged(this, e);
		}

		/// <summary>
		/// Raises the InactiveForeColorChanged event.
		/// </summary>
		protected virtual void OnInactiveForeColorChanged(object sender, EventArgs e) {
			if (InactiveForeColorChanged != null)
				InactiveForeColorChanged(this, e);
		}

		/// <summary>
		/// Raises the BackgroundModeChanged event.
		/// </summary>
		protected virtual void OnBackgroundModeChanged(object sender, EventArgs e) {
			if (BackgroundModeChanged != null)
				BackgroundModeChanged(this, e);
		}

		/// <summary>
		/// Raises the ImageGapChanged event.
		/// </summary>
		protected virtual void OnImageGapChanged(object sender, EventArgs e) {
			if (ImageGapChanged != null)
				ImageGapChanged(this, e);
		}

		/// <summary>
		/// Raises the InactiveGradientColorChanged event.
		/// </summary>
		protected virtual void OnInactiveGradientColorChanged(object sender, EventArgs e) {
			if (InactiveGradientColorChanged != null)
				InactiveGradientColorChanged(this, e);
		}

		/// <summary>
		/// Raises the GradientStyleChanged event.
		/// </summary>
		protected virtual void OnGradientStyleChanged(object sender, EventArgs e) {
			if (GradientStyleChanged != null)
				GradientStyleChanged(this, e);
		}

		/// <summary>
		/// Raises the ArrowPositionChanged event.
		/// </summary>
		protected virtual void OnArrowPositionChanged(object sender, EventArgs e) {
			if (ArrowPositionChanged != null)
				ArrowPositionChanged(this, e);
		}

		/// <summary>
		/// Raises the TextRenderingHintChanged event.
		/// </summary>
		protected virtual void OnTextRenderingHintChanged(object sender, EventArgs e) {
			if (TextRenderingHintChanged != null)
				TextRenderingHintChanged(this, e);
		}

		/// <summary>
		/// Raises the SeparatorChanged event.
		/// </summary>
	    protected virtual void OnSeparatorChanged(object sender, EventArgs e) {
			if (SeparatorChanged != null)
				SeparatorChanged(this, e);
		}

		/// <summary>
		/// Raises the SeparatorTwoChanged event.
		/// </summary>
		protected virtual void OnSeparatorTwoChanged(object sender, EventArgs e) {
			if (SeparatorTwoChanged != null)
				SeparatorTwoChanged(this, e);
		}

		/// <summary>
		/// Raises the PreTextChanged event.
		/// </summary>
		protected virtual void OnPreTextChanged(object sender, EventArgs e) {
			if (PreTextChanged != null)
				PreTextChanged(this, e);
		}

		/// <summary>
		/// Raises the PostTextChanged event.
		/// </summary>
		protected virtual void OnPostTextChanged(object sender, EventArgs e) {
			if (PostTextChanged != null)
				PostTextChanged(this, e);
		}

		/// <summary>
		/// Raises the ImageIndexChanged event.
		/// </summary>
		protected virtual void OnImageIndexChanged(object sender, EventArgs e) {
			if (ImageIndexChanged != null)
				ImageIndexChanged(this, e);
		}

		/// <summary>
		/// Raises the ImagePositionChanged event.
		/// </summary>
		protected virtual void OnImagePositionChanged(object sender, EventArgs e) {
			if (ImagePositionChanged != null)
				ImagePositionChanged(this, e);
		}

		/// <summary>
		/// Raises the ImageEdgeGapChanged event.
		/// </summary>
		protected virtual void OnImageEdgeGapChanged(object sender, EventArgs e) {
			if (ImageEdgeGapChanged != null)
				ImageEdgeGapChanged(this, e);
		}

		#endregion
	}

	#endregion
	
}

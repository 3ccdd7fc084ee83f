/*
 * Paints a caption bar in a fixed order: a gradient or flat background, then an optional arrow
 * glyph, an icon or image, a row of child buttons, and finally the composed title string. Each
 * step after the background draws into a layout rectangle passed by reference and shrinks it, so
 * later items fit into what remains. Nearly every property setter stores a value only when it
 * differs, raises its own change event through a private delegate, and calls Invalidate, so any
 * appearance change ends in a repaint. Mouse handlers track hover and left-button press for the
 * whole control and for the arrow area, and raise ArrowClick on release according to
 * ClickBehavior. Entries in the Buttons collection get a child control created, wired and
 * positioned during painting, and torn down when removed or cleared.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Design;
using Forms2.Widgets.Win32;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
    /// <summary>
    /// Painting is fully custom and double buffered, and the control never takes focus. Style is
    /// resolved once per change into _resolvedStyle, which then picks the default colours,
    /// background angle and text rendering path used in OnPaint.
    /// </summary>
    [ToolboxBitmap(typeof(TitleBar)), DefaultProperty("Text")]
    internal class TitleBar : Control
    {
        /// <summary>
        /// Shared by every TitleBar instance and filled once by the static constructor with six 10
        /// by 10 glyphs. The order in which they are added is the index DrawArrow computes from
        /// ArrowDisplay.
        /// </summary>
        static ImageList _imageList = null;

        private int _padLeft;
        private int _padRight;
        private int _padTop;
        private int _padBottom;
        private int _imageTextGap;
        private int _imageEdgeGap;
        private int _arrowEdgeGap;
        private int _imageIndex;
        private bool _active;
        /// <summary>
        /// True only while OnPaint is running. A paint request that arrives while drawing is in
        /// progress is skipped instead of re-entering the drawing code.
        /// </summary>
        private bool _painting;
        private Icon _icon;
        private Image _image;
        /// <summary>
        /// Cached greyed copy of the current image, built on the first inactive paint that needs
        /// it. The Image, ImageList and ImageIndex setters reset it to null so it is rebuilt from
        /// the new source.
        /// </summary>
        private Image _disabledImage;
        private string _preText;
        private string _postText;
        private string _preSeparator;
        private string _postSeparator;
        private TabOrientation _direction;
        private ImageList _titleImageList;
        private ArrowButton _arrowDisplay;
        private DragState _clickBehavior;
        private System.Drawing.Color _activeGradientColor;
        private System.Drawing.Color _inactiveGradientColor;
        private System.Drawing.Color _inactiveBackColor;
        private System.Drawing.Color _inactiveTextColor;
        private System.Drawing.Color _hoverColor;
        /// <summary>
        /// Reused for every arrow draw. DrawArrow replaces its remap table on each paint so that
        /// white pixels in the glyph are drawn in the current text colour.
        /// </summary>
        private ImageAttributes _imageAttributes;
        private Alignment2 _imageAlign;
        private Alignment2 _arrowAlign;
        private StringAlignment _textAlignment;
        private StringAlignment _lineAlignment;
        private GradientMode _gradient;
        private RotationAngle _background;
        private System.Drawing.Text.TextRenderingHint _textRenderingHint;
        private ButtonCollection _buttons;
        private ColorScheme _colorScheme;
        /// <summary>
        /// Result of SplitterStyleResolver.Resolve applied to _style. Text colour, background
        /// colours, background defaults and the text drawing path all switch on this value. The raw
        /// _style is only handed on to the button controls.
        /// </summary>
        private VisualStyle _resolvedStyle;
        private VisualStyle _style;
        /// <summary>
        /// _mouseOver and _mouseOverArrow follow the pointer. _mouseDown and _mouseDownArrow record
        /// a left-button press on the control and inside the arrow hit area. OnMouseUp, IsPressed
        /// and IsArrowPressed combine these four flags.
        /// </summary>
        private bool _mouseOver;
        private bool _mouseOverArrow;
        private bool _mouseDown;
        private bool _mouseDownArrow;

        /// <summary>
        /// Backing delegates for the public events below. Each stays null until a handler is added,
        /// which is why every On method checks for null before invoking.
        /// </summary>
        private EventHandler _arrowClick;
        private EventHandler _activeChanged;
        private EventHandler _styleChanged;
        private EventHandler _clickBehaviorChanged;
        private EventHandler _inactiveBackColorChanged;
        private EventHandler _inactiveTextColorChanged;
        private EventHandler _activeGradientColorChanged;
        private EventHandler _inactiveGradientColorChanged;
        private EventHandler _backgroundChanged;
        private EventHandler _gradientChanged;
        private EventHandler _textAlignmentChanged;
        private EventHandler _lineAlignmentChanged;
        private EventHandler _preTextChanged;
        private EventHandler _postTextChanged;
        private EventHandler _preSeparatorChanged;
        private EventHandler _postSeparatorChanged;
        private EventHandler _padLeftChanged;
        private EventHandler _padRightChanged;
        private EventHandler _padTopChanged;
        private EventHandler _padBottomChanged;
        private EventHandler _imageTextGapChanged;
        private EventHandler _imageEdgeGapChanged;
        private EventHandler _arrowEdgeGapChanged;
        private EventHandler _imageChanged;
        private EventHandler _iconChanged;
        private EventHandler _imageIndexChanged;
        private EventHandler _imageListChanged;
        private EventHandler _imageAlignChanged;
        private EventHandler _arrowAlignChanged;
        private EventHandler _directionChanged;
        private EventHandler _arrowDisplayChanged;
        private EventHandler _textRenderingHintChanged;
        private EventHandler _hoverColorChanged;

        #region Public Events

        /// <summary>
        /// Every event in this region uses explicit add and remove accessors over a private
        /// delegate field, so subscribing only combines delegates. ArrowClick is raised from
        /// OnMouseUp or RaiseArrowClick. The other events are raised by their property setters, and
        /// only when the stored value actually changes.
        /// </summary>
        [Category("TitleBar")]
        public event EventHandler ArrowClick
        {
            add { _arrowClick += value; }
            remove { _arrowClick -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ActiveChanged
        {
            add { _activeChanged += value; }
            remove { _activeChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler StyleChanged
        {
            add { _styleChanged += value; }
            remove { _styleChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ClickBehaviorChanged
        {
            add { _clickBehaviorChanged += value; }
            remove { _clickBehaviorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler InactiveBackColorChanged
        {
            add { _inactiveBackColorChanged += value; }
            remove { _inactiveBackColorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler InactiveTextColorChanged
        {
            add { _inactiveTextColorChanged += value; }
            remove { _inactiveTextColorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ActiveGradientColorChanged
        {
            add { _activeGradientColorChanged += value; }
            remove { _activeGradientColorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler InactiveGradientColorChanged
        {
            add { _inactiveGradientColorChanged += value; }
            remove { _inactiveGradientColorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler BackgroundChanged
        {
            add { _backgroundChanged += value; }
            remove { _backgroundChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler GradientChanged
        {
            add { _gradientChanged += value; }
            remove { _gradientChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler TextAlignmentChanged
        {
            add { _textAlignmentChanged += value; }
            remove { _textAlignmentChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler LineAlignmentChanged
        {
            add { _lineAlignmentChanged += value; }
            remove { _lineAlignmentChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PreTextChanged
        {
            add { _preTextChanged += value; }
            remove { _preTextChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PostTextChanged
        {
            add { _postTextChanged += value; }
            remove { _postTextChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PreSeparatorChanged
        {
            add { _preSeparatorChanged += value; }
            remove { _preSeparatorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PostSeparatorChanged
        {
            add { _postSeparatorChanged += value; }
            remove { _postSeparatorChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PadLeftChanged
        {
            add { _padLeftChanged += value; }
            remove { _padLeftChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PadRightChanged
        {
            add { _padRightChanged += value; }
            remove { _padRightChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PadTopChanged
        {
            add { _padTopChanged += value; }
            remove { _padTopChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler PadBottomChanged
        {
            add { _padBottomChanged += value; }
            remove { _padBottomChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ImageTextGapChanged
        {
            add { _imageTextGapChanged += value; }
            remove { _imageTextGapChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ImageEdgeGapChanged
        {
            add { _imageEdgeGapChanged += value; }
            remove { _imageEdgeGapChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ArrowEdgeGapChanged
        {
            add { _arrowEdgeGapChanged += value; }
            remove { _arrowEdgeGapChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ImageChanged
        {
            add { _imageChanged += value; }
            remove { _imageChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler IconChanged
        {
            add { _iconChanged += value; }
            remove { _iconChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ImageIndexChanged
        {
            add { _imageIndexChanged += value; }
            remove { _imageIndexChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ImageListChanged
        {
            add { _imageListChanged += value; }
            remove { _imageListChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ImageAlignChanged
        {
            add { _imageAlignChanged += value; }
            remove { _imageAlignChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ArrowAlignChanged
        {
            add { _arrowAlignChanged += value; }
            remove { _arrowAlignChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler DirectionChanged
        {
            add { _directionChanged += value; }
            remove { _directionChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler ArrowDisplayChanged
        {
            add { _arrowDisplayChanged += value; }
            remove { _arrowDisplayChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler TextRenderingHintChanged
        {
            add { _textRenderingHintChanged += value; }
            remove { _textRenderingHintChanged -= value; }
        }
        [Category("TitleBar")]
        public event EventHandler HoverColorChanged
        {
            add { _hoverColorChanged += value; }
            remove { _hoverColorChanged -= value; }
        }

        #endregion

        /// <summary>
        /// Runs once, before the first TitleBar is used. It builds the shared glyph list at 4-bit
        /// colour depth with a 10 by 10 image size. DrawArrow and ArrowRectangle read that
        /// ImageSize for every position and size calculation, so changing it moves both the drawn
        /// arrow and its hit area.
        /// </summary>
        static TitleBar()
        {
            _imageList = new ImageList();
            _imageList.ColorDepth = ColorDepth.Depth4Bit;
            _imageList.ImageSize = new Size(10, 10);

            // Assign images for the buttons
            Image iUp     = ImageLoader.LoadBitmap(typeof(TitleBar), "Crownwood.DotNetMagic.Controls.TitleBar.ImageUp.bmp", Point.Empty);
            // Each glyph is loaded by ImageLoader from a named resource located through TitleBar's
            // type. The list keeps images only in the order they are added below, not by resource
            // name.
            Image iDown   = ImageLoader.LoadBitmap(typeof(TitleBar), "Crownwood.DotNetMagic.Controls.TitleBar.ImageDown.bmp", Point.Empty);
            Image iLeft   = ImageLoader.LoadBitmap(typeof(TitleBar), "Crownwood.DotNetMagic.Controls.TitleBar.ImageLeft.bmp", Point.Empty);
            Image iRight  = ImageLoader.LoadBitmap(typeof(TitleBar), "Crownwood.DotNetMagic.Controls.TitleBar.ImageRight.bmp", Point.Empty);
            Image iPinned = ImageLoader.LoadBitmap(typeof(TitleBar), "Crownwood.DotNetMagic.Controls.TitleBar.Pinned.bmp", Point.Empty);
            Image iUnpinned = ImageLoader.LoadBitmap(typeof(TitleBar), "Crownwood.DotNetMagic.Controls.TitleBar.Unpinned.bmp", Point.Empty);

            // Fill up the image list
            _imageList.Images.Add(iUp);
            // The add order gives up, down, left, right, pinned and unpinned the indexes 0 through
            // 5. DrawArrow indexes with (int)ArrowDisplay - 1, so an ArrowDisplay value of 1 shows
            // the up glyph. Reordering these calls changes which glyph every ArrowDisplay value
            // shows.
            _imageList.Images.Add(iDown);
            _imageList.Images.Add(iLeft);
            _imageList.Images.Add(iRight);
            _imageList.Images.Add(iPinned);
            _imageList.Images.Add(iUnpinned);
        }

        public TitleBar()
        {
            ControlSetup.Initialize();
            // User painting, painting only in WM_PAINT and optimized double buffering together let
            // OnPaint draw the whole surface without a separate background erase. Turning
            // Selectable off keeps the control out of focus handling.
            SetStyle(ControlStyles.UserPaint |   
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);

            _mouseOver = false;
            _mouseOverArrow = false;
            _mouseDown = false;
            _mouseDownArrow = false;

            _imageAttributes = new ImageAttributes();

            _colorScheme = new ColorScheme();

            // The three collection handlers are attached before any button can be added. Every
            // entry inserted into Buttons, including by the designer, therefore gets its
            // BrowseButton child created in OnButtonInserted.
            _buttons = new ButtonCollection();
            _buttons.InsertRequest += new ButtonEventHandler(OnButtonInserted);
            _buttons.RemoveRequest += new ButtonEventHandler(OnButtonRemoved);
            _buttons.ClearRequest += new ButtonsClearedHandler(OnButtonsCleared);

            // ResetStyle runs first so that _resolvedStyle is set before ResetBackground reads it.
            // Every reset goes through its property setter, so change events fire, but no outside
            // handler can be attached yet. Each Invalidate only queues a repaint. The order of the
            // later resets does not matter, because none of them reads another property.
            ResetStyle();
            ResetActive();
            ResetClickBehavior();
            ResetDirection();
            ResetBackColor();
            RestoreForeColor();
            ResetInactiveBackColor();
            ResetInactiveTextColor();
            ResetActiveGradientColor();
            ResetInactiveGradientColor();
            ResetBackground();
            ResetGradient();
            ResetHoverColor();
            ResetTextAlignment();
            ResetLineAlignment();
            ResetPreText();
            ResetPostText();
            ResetPreSeparator();
            ResetPostSeparator();
            ResetPadLeft();
            ResetPadRight();
            ResetPadTop();
            ResetPadBottom();
            ResetImageTextGap();
            ResetImageEdgeGap();
            ResetArrowEdgeGap();
            ResetIcon();
            ResetImage();
            ResetImageIndex();
            ResetImageList();
            ResetImageAlign();
            ResetArrowDisplay();
            ResetArrowAlign();
            ResetTextRenderingHint();
        }

        /// <summary>
        /// When disposing explicitly, releases the colour scheme created in the constructor and
        /// then lets the base class complete disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _colorScheme.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Declared without override, so it hides Control.BackColor and can carry its own
        /// DefaultValue. The setter ignores a repeated value and repaints on change. Leaving it
        /// equal to SystemColors.ActiveCaption is what makes DrawBackground substitute
        /// style-specific caption colours.
        /// </summary>
        [DefaultValue(typeof(System.Drawing.Color), "ActiveCaption")]
        public System.Drawing.Color BackColor
        {
            get { return base.BackColor; }

            set
            {
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Restores the system active caption colour, which DrawBackground treats as the signal to
        /// use the style's own gradient pair while Active is true.
        /// </summary>
        public void ResetBackColor()
        {
            BackColor = SystemColors.ActiveCaption;
        }

        /// <summary>
        /// Hides Control.ForeColor in the same way as BackColor. Keeping it equal to
        /// SystemColors.ActiveCaptionText lets TextColor swap in a style-specific text colour.
        /// </summary>
        [DefaultValue(typeof(System.Drawing.Color), "ActiveCaptionText")]
        public System.Drawing.Color ForeColor
        {
            get { return base.ForeColor; }

            set
            {
                if (base.ForeColor != value)
                {
                    base.ForeColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Puts ForeColor back to the system active caption text colour, the value TextColor
        /// recognises as meaning "use the style's colour".
        /// </summary>
        public void RestoreForeColor()
        {
            ForeColor = SystemColors.ActiveCaptionText;
        }

        /// <summary>
        /// Hides Control.Dock so that docking also sets Direction. None, Top and Bottom give
        /// Horizontal; Left and Right give Vertical. Fill matches no case, so Direction keeps its
        /// current value. Direction can still be changed on its own afterwards.
        /// </summary>
        [DefaultValue(typeof(DockStyle), "None")]
        public DockStyle Dock
        {
            get { return base.Dock; }

            set
            {
                if (base.Dock != value)
                {
                    base.Dock = value;

                    switch (value)
                    {
                        case DockStyle.None:
                        case DockStyle.Top:
                        case DockStyle.Bottom:
                            Direction = TabOrientation.Horizontal;
                            break;

                        case DockStyle.Left:
                        case DockStyle.Right:
                            Direction = TabOrientation.Vertical;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Setting None through the property also forces Direction back to Horizontal.
        /// </summary>
        public void ResetDock()
        {
            Dock = DockStyle.None;
        }

        /// <summary>
        /// Read-only reference to the collection, whose contents the designer serializes.
        /// Inserting, removing or clearing entries runs the handlers wired in the constructor,
        /// which create or dispose the matching child controls.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance"), Description("Collection of buttons to show on titlebar.")]
        public ButtonCollection Buttons
        {
            get { return _buttons; }
        }

        /// <summary>
        /// RefreshProperties.All makes the property grid re-read everything, because a style change
        /// also resets Background and Gradient. The setter resolves the style, overwrites any
        /// custom Background and Gradient with their defaults (raising their events before
        /// StyleChanged), and pushes the raw style value to each button control that exists.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Appearance"), Description("Visual style of the control."), DefaultValue(typeof(VisualStyle), "Office2007Blue")]
        public VisualStyle Style
        {
            get { return _style; }

            set
            {
                if (_style != value)
                {
                    _style = value;
                    _resolvedStyle = SplitterStyleResolver.Resolve(value);

                    // Force update of content
                    ResetBackground();
                    ResetGradient();

                    // Set visual style for each assocaited control
                    foreach (ImageButton tbc in _buttons)
                    {
                        if (tbc.Control != null)
                        {
                            tbc.Control.Style = _style;
                        }
                    }

                    OnStyleChanged();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Goes through the setter, so Background and Gradient are reset as well whenever the style
        /// actually changes.
        /// </summary>
        public void ResetStyle()
        {
            Style = VisualStyle.Office2007Blue;
        }

        /// <summary>
        /// Decides what a left click does. JustArrow raises ArrowClick only for a press that began
        /// on the arrow. WholeControl raises it for a press anywhere on the control and also shifts
        /// the content while it is held. Nothing never raises it. IsPressed and IsArrowPressed read
        /// this too, for the pressed look.
        /// </summary>
        [Category("Behavior"), Description("Should control act like a button."), DefaultValue(typeof(DragState), "JustArrow")]
        public DragState ClickBehavior
        {
            get { return _clickBehavior; }

            set
            {
                if (_clickBehavior != value)
                {
                    _clickBehavior = value;
                    OnClickBehaviorChanged();
                    Invalidate();
                }
            }
        }

        public void ResetClickBehavior()
        {
            this.ClickBehavior = DragState.JustArrow;
        }

        /// <summary>
        /// Vertical makes OnPaint draw text with the vertical flag and adds 90 to the gradient
        /// angle. It also makes the arrow, image and buttons take space from the height instead of
        /// the width. The Dock setter writes this property as well.
        /// </summary>
        [Category("Appearance"), Description("Direction that text and images are positioned."), DefaultValue(typeof(TabOrientation), "Horizontal")]
        public TabOrientation Direction
        {
            get { return _direction; }

            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    OnDirectionChanged();
                    Invalidate();
                }
            }
        }

        public void ResetDirection()
        {
            Direction = TabOrientation.Horizontal;
        }

        /// <summary>
        /// None hides the arrow and makes ArrowRectangle empty, which disables arrow hit testing.
        /// Any other value selects the glyph at index value minus one in the shared list.
        /// </summary>
        [Category("Appearance"), Description("Which (if any) arrow button should be displayed."), DefaultValue(typeof(ArrowButton), "None")]
        public ArrowButton ArrowDisplay
        {
            get { return _arrowDisplay; }

            set
            {
                if (_arrowDisplay != value)
                {
                    _arrowDisplay = value;
                    OnArrowDisplayChanged();
                    Invalidate();
                }
            }
        }

        public void ResetArrowDisplay()
        {
            this.ArrowDisplay = ArrowButton.None;
        }

        /// <summary>
        /// Base background colour while Active is false. Leaving it equal to
        /// SystemColors.InactiveCaption lets the Tiled style and the three grouped styles use their
        /// own inactive gradient pair.
        /// </summary>
        [Category("Appearance"), Description("Background color used when drawing the control inactive."), DefaultValue(typeof(System.Drawing.Color), "InactiveCaption")]
        public System.Drawing.Color InactiveBackColor
        {
            get { return _inactiveBackColor; }

            set
            {
                if (_inactiveBackColor != value)
                {
                    _inactiveBackColor = value;
                    OnInactiveBackColorChanged();
                    Invalidate();
                }
            }
        }

        public void ResetInactiveBackColor()
        {
            InactiveBackColor = SystemColors.InactiveCaption;
        }

        /// <summary>
        /// Has no DefaultValue attribute, because its default depends on the resolved style;
        /// ShouldSerializeBackground and ResetBackground supply it. DrawBackground casts the value
        /// to float and uses it directly as the gradient angle.
        /// </summary>
        [Category("Appearance"), Description("Policy used to draw the background.")]
        public RotationAngle Background
        {
            get { return _background; }

            set
            {
                if (_background != value)
                {
                    _background = value;
                    OnBackgroundChanged();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Called by the designer by naming convention. It returns true only when Background
        /// differs from the style's default: Degrees90 for the five styles listed, None for any
        /// other.
        /// </summary>
        private bool ShouldSerializeBackground()
        {
            switch (_resolvedStyle)
            {
                case VisualStyle.Tiled: return (Background != RotationAngle.Degrees90);
                case VisualStyle.Office2003: return (Background != RotationAngle.Degrees90);
                case VisualStyle.Office2007Blue: return (Background != RotationAngle.Degrees90);
                case VisualStyle.Standard: return (Background != RotationAngle.Degrees90);
                case VisualStyle.Office2007Silver: return (Background != RotationAngle.Degrees90);
                default: return (Background != RotationAngle.None);
            }
        }

        /// <summary>
        /// Uses the same table as ShouldSerializeBackground, so the two always agree on the
        /// default. The Style setter calls this, so switching style discards a custom Background.
        /// </summary>
        public void ResetBackground()
        {
			switch (_resolvedStyle)
            {
                case VisualStyle.Tiled: Background = RotationAngle.Degrees90; break;
                case VisualStyle.Office2003: Background = RotationAngle.Degrees90; break;
                case VisualStyle.Office2007Blue: Background = RotationAngle.Degrees90; break;
                case VisualStyle.Standard: Background = RotationAngle.Degrees90; break;
                case VisualStyle.Office2007Silver: Background = RotationAngle.Degrees90; break;
                default: Background = RotationAngle.None; break;
            }
        }

        /// <summary>
        /// Chooses how the start and end colours are derived from the base colour. DrawBackground
        /// consults it only when the style has not already supplied its own colour pair.
        /// </summary>
        [Category("Appearance"), Description("Determine colors used when drawing a gradient background.")]
        public GradientMode Gradient
        {
            get { return _gradient; }

            set
            {
                if (_gradient != value)
                {
                    _gradient = value;
                    OnGradientChanged();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Pairs with ResetGradient. LightToDark is the default, so only other values are written
        /// out.
        /// </summary>
        private bool ShouldSerializeGradient()
        {
            return (Gradient != GradientMode.LightToDark);
        }

        public void ResetGradient()
        {
            Gradient = GradientMode.LightToDark;
        }

        /// <summary>
        /// Empty turns the hover override off. When non-empty and the pointer is over the control,
        /// TextColor returns this colour. That recolours the title text and also the arrow glyph,
        /// through the remap table in DrawArrow.
        /// </summary>
        [Category("Appearance"), Description("Determine colors used when drawing a gradient background."), DefaultValue(typeof(System.Drawing.Color), "Empty")]
        public System.Drawing.Color HoverColor
        {
            get { return _hoverColor; }

            set
            {
                if (_hoverColor != value)
                {
                    _hoverColor = value;
                    OnHoverColorChanged();
                    Invalidate();
                }
            }
        }

        public void ResetHoverColor()
        {
            HoverColor = System.Drawing.Color.Empty;
        }

        /// <summary>
        /// Text colour while Active is false. Leaving it equal to SystemColors.InactiveCaptionText
        /// lets TextColor substitute Black for Tiled or the style's own colour for the three
        /// grouped styles.
        /// </summary>
        [Category("Appearance"), Description("Text color used when drawing the control inactive."), DefaultValue(typeof(System.Drawing.Color), "InactiveCaptionText")]
        public System.Drawing.Color InactiveTextColor
        {
            get { return _inactiveTextColor; }

            set
            {
                if (_inactiveTextColor != value)
                {
                    _inactiveTextColor = value;
                    OnInactiveTextColorChanged();
                    Invalidate();
                }
            }
        }

        public void ResetInactiveTextColor()
        {
            InactiveTextColor = SystemColors.InactiveCaptionText;
        }

        /// <summary>
        /// End colour for the BaseToSecond and LightToSecond gradients while active. The default is
        /// read from the system each time it is asked for, so it cannot be a constant DefaultValue.
        /// ShouldSerializeActiveGradientColor compares against the current system value instead.
        /// </summary>
        [Category("Appearance"), Description("Second color available for active gradients.")]
        public System.Drawing.Color ActiveGradientColor
        {
            get { return _activeGradientColor; }

            set
            {
                if (_activeGradientColor != value)
                {
                    _activeGradientColor = value;
                    OnActiveGradientColorChanged();
                    Invalidate();
                }
            }
        }

        private bool ShouldSerializeActiveGradientColor()
        {
            return (ActiveGradientColor != DefaultActiveGradientColor());
        }

        public void ResetActiveGradientColor()
        {
            ActiveGradientColor = DefaultActiveGradientColor();
        }

        /// <summary>
        /// The inactive counterpart of ActiveGradientColor. It is used for the same two gradient
        /// modes while Active is false, and its default is likewise read from the system at call
        /// time.
        /// </summary>
        [Category("Appearance"), Description("Second color available for inactive gradients.")]
        public System.Drawing.Color InactiveGradientColor
        {
            get { return _inactiveGradientColor; }

            set
            {
                if (_inactiveGradientColor != value)
                {
                    _inactiveGradientColor = value;
                    OnInactiveGradientColorChanged();
                    Invalidate();
                }
            }
        }

        private bool ShouldSerializeInactiveGradientColor()
        {
            return (InactiveGradientColor != DefaultInactiveGradientColor());
        }

        public void ResetInactiveGradientColor()
        {
            InactiveGradientColor = DefaultInactiveGradientColor();
        }

        /// <summary>
        /// Copied unchanged into StringFormat.Alignment on every paint, in both directions.
        /// </summary>
        [Category("Appearance"), Description("Determine where the text is postitioned across."), DefaultValue(typeof(StringAlignment), "Near")]
        public StringAlignment TextAlignment
        {
            get { return this._textAlignment; }

            set
            {
                if (_textAlignment != value)
                {
                    this._textAlignment = value;
                    OnTextAlignmentChanged();
                    Invalidate();
                }
            }
        }

        public void ResetTextAlignment()
        {
            TextAlignment = StringAlignment.Near;
        }

        /// <summary>
        /// Copied into StringFormat.LineAlignment, with Near and Far swapped in vertical mode.
        /// DrawImageOrIcon also uses it to place the icon or image across the bar: Near puts it at
        /// the top when horizontal or the right when vertical, Far at the bottom or the left, and
        /// Center centres it.
        /// </summary>
        [Category("Appearance"), Description("Determine where items are postitioned downwards."), DefaultValue(typeof(StringAlignment), "Center")]
        public StringAlignment LineAlignment
        {
            get { return this._lineAlignment; }

            set
            {
                if (_lineAlignment != value)
                {
                    _lineAlignment = value;
                    OnLineAlignmentChanged();
                    Invalidate();
                }
            }
        }

        public void ResetLineAlignment()
        {
            LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// Written before the title, followed by PreSeparator, only when it is non-null and
        /// non-empty. CompositeText treats null and empty the same way.
        /// </summary>
        [Category("Appearance"), Description("Text to prefix the title."), Localizable(true), DefaultValue("")]
        public string PreText
        {
            get { return _preText; }

            set
            {
                if (_preText != value)
                {
                    _preText = value;
                    OnPreTextChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPreText()
        {
            PreText = string.Empty;
        }

        /// <summary>
        /// Written after the title, preceded by PostSeparator, only when it is non-null and
        /// non-empty.
        /// </summary>
        [Category("Appearance"), Description("Text to postfix the title."), Localizable(true), DefaultValue("")]
        public string PostText
        {
            get { return _postText; }

            set
            {
                if (_postText != value)
                {
                    _postText = value;
                    OnPostTextChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPostText()
        {
            PostText = string.Empty;
        }

        /// <summary>
        /// Never shown unless PreText is non-empty. Changing it still raises its event and repaints
        /// either way.
        /// </summary>
        [Category("Appearance"), Description("Separator between PreText and Text."), Localizable(true), DefaultValue(" - ")]
        public string PreSeparator
        {
            get { return _preSeparator; }

            set
            {
                if (_preSeparator != value)
                {
                    _preSeparator = value;
                    OnPreSeparatorChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPreSeparator()
        {
            PreSeparator = " - ";
        }

        /// <summary>
        /// Shown only between Text and a non-empty PostText.
        /// </summary>
        [Category("Appearance"), Description("Separator between Text and PostText."), Localizable(true), DefaultValue(" - ")]
        public string PostSeparator
        {
            get { return _postSeparator; }

            set
            {
                if (_postSeparator != value)
                {
                    _postSeparator = value;
                    OnPostSeparatorChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPostSeparator()
        {
            PostSeparator = " - ";
        }

        /// <summary>
        /// Assigned to the Graphics object just before the title is drawn on each paint. It does
        /// not affect the arrow, images or background.
        /// </summary>
        [Category("Appearance"), Description("Specifies the rendering hint to use when drawing text."), DefaultValue(typeof(System.Drawing.Text.TextRenderingHint), "SystemDefault")]
        public System.Drawing.Text.TextRenderingHint TextRenderingHint
        {
            get { return _textRenderingHint; }

            set
            {
                if (_textRenderingHint != value)
                {
                    _textRenderingHint = value;
                    OnTextRenderingHintChanged();
                    Invalidate();
                }
            }
        }

        public void ResetTextRenderingHint()
        {
            TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
        }

        /// <summary>
        /// The four pads shrink the starting layout rectangle in both OnPaint and ArrowRectangle.
        /// With a width of 100 and the default 3 on each side, the layout width is 94. Values are
        /// not range-checked, so pads wider than the control give a negative layout width.
        /// </summary>
        [Category("Appearance"), Description("Gap between left edge and start of drawn items."), DefaultValue(3)]
        public int PadLeft
        {
            get { return _padLeft; }

            set
            {
                if (_padLeft != value)
                {
                    _padLeft = value;
                    OnPadLeftChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPadLeft()
        {
            PadLeft = 3;
        }

        /// <summary>
        /// Trims the trailing side of the layout rectangle in the horizontal direction; it pairs
        /// with PadLeft in the same calculation.
        /// </summary>
        [Category("Appearance"), Description("Gap between right edge and end of drawn items."), DefaultValue(3)]
        public int PadRight
        {
            get { return _padRight; }

            set
            {
                if (_padRight != value)
                {
                    _padRight = value;
                    OnPadRightChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPadRight()
        {
            PadRight = 3;
        }

        /// <summary>
        /// Together with PadBottom, sets the layout height; for a height of 20 with both at 3, the
        /// arrow and image are centred within 14 pixels.
        /// </summary>
        [Category("Appearance"), Description("Gap between top edge and start of drawn items."), DefaultValue(3)]
        public int PadTop
        {
            get { return _padTop; }

            set
            {
                if (_padTop != value)
                {
                    _padTop = value;
                    OnPadTopChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPadTop()
        {
            PadTop = 3;
        }

        /// <summary>
        /// Removed from the bottom of the layout rectangle; in vertical mode a Far arrow and the
        /// buttons are placed against the edge this leaves.
        /// </summary>
        [Category("Appearance"), Description("Gap between bottom edge and end of drawn items."), DefaultValue(3)]
        public int PadBottom
        {
            get { return _padBottom; }

            set
            {
                if (_padBottom != value)
                {
                    _padBottom = value;
                    OnPadBottomChanged();
                    Invalidate();
                }
            }
        }

        public void ResetPadBottom()
        {
            PadBottom = 3;
        }

        /// <summary>
        /// Added after both the arrow and the image or icon. With defaults, a Near arrow uses 3 +
        /// 10 + 3 = 16 pixels before the next item starts.
        /// </summary>
        [Category("Appearance"), Description("Gap between image and start of text."), DefaultValue(3)]
        public int ImageTextGap
        {
            get { return _imageTextGap; }

            set
            {
                if (_imageTextGap != value)
                {
                    _imageTextGap = value;
                    OnImageTextGapChanged();
                    Invalidate();
                }
            }
        }

        public void ResetImageTextGap()
        {
            ImageTextGap = 3;
        }

        /// <summary>
        /// Offset of the image or icon from its edge of the current layout rectangle, which has
        /// already been reduced by any arrow drawn on the same side.
        /// </summary>
        [Category("Appearance"), Description("Gap between edge and start of image."), DefaultValue(0)]
        public int ImageEdgeGap
        {
            get { return _imageEdgeGap; }

            set
            {
                if (_imageEdgeGap != value)
                {
                    _imageEdgeGap = value;
                    OnImageEdgeGapChanged();
                    Invalidate();
                }
            }
        }

        public void ResetImageEdgeGap()
        {
            ImageEdgeGap = 0;
        }

        /// <summary>
        /// ArrowRectangle uses this as well, so the hit area always moves together with the drawn
        /// glyph.
        /// </summary>
        [Category("Appearance"), Description("Gap between edge and start of arrow."), DefaultValue(3)]
        public int ArrowEdgeGap
        {
            get { return _arrowEdgeGap; }

            set
            {
                if (_arrowEdgeGap != value)
                {
                    _arrowEdgeGap = value;
                    OnArrowEdgeGapChanged();
                    Invalidate();
                }
            }
        }

        public void ResetArrowEdgeGap()
        {
            ArrowEdgeGap = 3;
        }

        /// <summary>
        /// Takes precedence over Image and ImageList in DrawImageOrIcon. The icon is drawn the same
        /// whether Active is true or false, and this control never disposes it.
        /// </summary>
        [Category("Appearance"), Description("Icon to draw in the title."), DefaultValue(null)]
        public Icon Icon
        {
            get { return _icon; }

            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    OnIconChanged();
                    Invalidate();
                }
            }
        }

        public void ResetIcon()
        {
            Icon = null;
        }

        /// <summary>
        /// Used only when there is no icon and ImageList cannot supply an in-range image. Assigning
        /// a new value drops the cached disabled copy.
        /// </summary>
        [Category("Appearance"), Description("Image to draw in the title."), DefaultValue(null)]
        public Image Image
        {
            get { return _image; }

            set
            {
                if (_image != value)
                {
                    _image = value;
                    _disabledImage = null;

                    OnImageChanged();
                    Invalidate();
                }
            }
        }

        public void ResetImage()
        {
            Image = null;
        }

        /// <summary>
        /// When set and ImageIndex is within range, the image from this list overrides Image.
        /// Changing the list drops the cached disabled copy.
        /// </summary>
        [Category("Appearance"), Description("Source of images associated with ImageIndex."), DefaultValue(null)]
        public ImageList ImageList
        {
            get { return _titleImageList; }

            set
            {
                if (_titleImageList != value)
                {
                    _titleImageList = value;
                    _disabledImage = null;
                    OnImageListChanged();
                    Invalidate();
                }
            }
        }

        public void ResetImageList()
        {
            ImageList = null;
        }

        /// <summary>
        /// Near draws the image at the leading edge (left or top) and moves the layout rectangle's
        /// start past it. Far draws it at the trailing edge and only reduces the width or height.
        /// </summary>
        [Category("Appearance"), Description("Position of image/icon."), DefaultValue(typeof(Alignment2), "Near")]
        public Alignment2 ImageAlign
        {
            get { return _imageAlign; }

            set
            {
                if (_imageAlign != value)
                {
                    _imageAlign = value;
                    OnImageAlignChanged();
                    Invalidate();
                }
            }
        }

        public void ResetImageAlign()
        {
            ImageAlign = Alignment2.Near;
        }

        /// <summary>
        /// Same meaning as ImageAlign, but for the arrow glyph. The default Far puts the arrow at
        /// the right, or at the bottom in vertical mode.
        /// </summary>
        [Category("Appearance"), Description("Position of arrow."), DefaultValue(typeof(Alignment2), "Far")]
        public Alignment2 ArrowAlign
        {
            get { return _arrowAlign; }

            set
            {
                if (_arrowAlign != value)
                {
                    _arrowAlign = value;
                    OnArrowAlignChanged();
                    Invalidate();
                }
            }
        }

        public void ResetArrowAlign()
        {
            ArrowAlign = Alignment2.Far;
        }

        /// <summary>
        /// An index that is negative or not less than the list's count does not throw;
        /// DrawImageOrIcon falls back to Image instead. Changing it drops the cached disabled copy.
        /// </summary>
        [Category("Appearance"), Description("Index into associated ImageList."), DefaultValue(0)]
        public int ImageIndex
        {
            get { return _imageIndex; }

            set
            {
                if (_imageIndex != value)
                {
                    _imageIndex = value;
                    _disabledImage = null;
                    OnImageIndexChanged();
                    Invalidate();
                }
            }
        }

        public void ResetImageIndex()
        {
            ImageIndex = 0;
        }

        /// <summary>
        /// Chooses between the active and inactive colour sets, and whether an image is drawn in
        /// its cached greyed form. Toggling it does not clear that cache.
        /// </summary>
        [DefaultValue(true), Category("Appearance"), Description("Value indicating if control should be drawn active.")]
        public bool Active
        {
            get { return _active; }

            set
            {
                if (_active != value)
                {
                    _active = value;
                    OnActiveChanged();
                    Invalidate();
                }
            }
        }

        public void ResetActive()
        {
            Active = true;
        }

        /// <summary>
        /// Raises ArrowClick directly, whatever ClickBehavior is and whatever the mouse state is;
        /// OnMouseUp uses it too.
        /// </summary>
        public void RaiseArrowClick()
        {
            OnArrowClick();
        }

        /// <summary>
        /// Each On method passes this control as sender with EventArgs.Empty. Derived classes can
        /// override them to react before, after or instead of the handlers.
        /// </summary>
        protected virtual void OnArrowClick()
        {
            if (_arrowClick != null)
                _arrowClick(this, EventArgs.Empty);
        }

        protected virtual void OnStyleChanged()
        {
            if (_styleChanged != null)
                _styleChanged(this, EventArgs.Empty);
        }

        protected virtual void OnClickBehaviorChanged()
        {
            if (_clickBehaviorChanged != null)
                _clickBehaviorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnArrowDisplayChanged()
        {
            if (_arrowDisplayChanged != null)
                _arrowDisplayChanged(this, EventArgs.Empty);
        }

        protected virtual void OnTextAlignmentChanged()
        {
            if (_textAlignmentChanged != null)
                _textAlignmentChanged(this, EventArgs.Empty);
        }

        protected virtual void OnLineAlignmentChanged()
        {
            if (_lineAlignmentChanged != null)
                _lineAlignmentChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPreTextChanged()
        {
            if (_preTextChanged != null)
                _preTextChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPostTextChanged()
        {
            if (_postTextChanged != null)
                _postTextChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPreSeparatorChanged()
        {
            if (_preSeparatorChanged != null)
                _preSeparatorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPostSeparatorChanged()
        {
            if (_postSeparatorChanged != null)
                _postSeparatorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPadLeftChanged()
        {
            if (_padLeftChanged != null)
                _padLeftChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPadRightChanged()
        {
            if (_padRightChanged != null)
                _padRightChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPadTopChanged()
        {
            if (_padTopChanged != null)
                _padTopChanged(this, EventArgs.Empty);
        }

        protected virtual void OnPadBottomChanged()
        {
            if (_padBottomChanged != null)
                _padBottomChanged(this, EventArgs.Empty);
        }

        protected virtual void OnImageTextGapChanged()
        {
            if (_imageTextGapChanged != null)
                _imageTextGapChanged(this, EventArgs.Empty);
        }

        protected virtual void OnImageEdgeGapChanged()
        {
            if (_imageEdgeGapChanged != null)
                _imageEdgeGapChanged(this, EventArgs.Empty);
        }

        protected virtual void OnArrowEdgeGapChanged()
        {
            if (_arrowEdgeGapChanged != null)
                _arrowEdgeGapChanged(this, EventArgs.Empty);
        }

        protected virtual void OnActiveChanged()
        {
            if (_activeChanged != null)
                _activeChanged(this, EventArgs.Empty);
        }

        protected virtual void OnInactiveBackColorChanged()
        {
            if (_inactiveBackColorChanged != null)
                _inactiveBackColorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnInactiveTextColorChanged()
        {
            if (_inactiveTextColorChanged != null)
                _inactiveTextColorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnActiveGradientColorChanged()
        {
            if (_activeGradientColorChanged != null)
                _activeGradientColorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnInactiveGradientColorChanged()
        {
            if (_inactiveGradientColorChanged != null)
                _inactiveGradientColorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnBackgroundChanged()
        {
            if (_backgroundChanged != null)
                _backgroundChanged(this, EventArgs.Empty);
        }

        protected virtual void OnGradientChanged()
        {
            if (_gradientChanged != null)
                _gradientChanged(this, EventArgs.Empty);
        }

        protected virtual void OnHoverColorChanged()
        {
            if (_hoverColorChanged != null)
                _hoverColorChanged(this, EventArgs.Empty);
        }

        protected virtual void OnImageChanged()
        {
            if (_imageChanged != null)
                _imageChanged(this, EventArgs.Empty);
        }

        protected virtual void OnImageAlignChanged()
        {
            if (_imageAlignChanged != null)
                _imageAlignChanged(this, EventArgs.Empty);
        }

        protected virtual void OnArrowAlignChanged()
        {
            if (_arrowAlignChanged != null)
                _arrowAlignChanged(this, EventArgs.Empty);
        }

        protected virtual void OnIconChanged()
        {
            if (_iconChanged != null)
                _iconChanged(this, EventArgs.Empty);
        }

        protected virtual void OnImageListChanged()
        {
            if (_imageListChanged != null)
                _imageListChanged(this, EventArgs.Empty);
        }

        protected virtual void OnImageIndexChanged()
        {
            if (_imageIndexChanged != null)
                _imageIndexChanged(this, EventArgs.Empty);
        }

        protected virtual void OnDirectionChanged()
        {
            if (_directionChanged != null)
                _directionChanged(this, EventArgs.Empty);
        }

        protected virtual void OnTextRenderingHintChanged()
        {
            if (_textRenderingHintChanged != null)
                _textRenderingHintChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The text is part of the composite title, so a repaint is queued before the base class
        /// raises TextChanged.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        /// <summary>
        /// The background gradient and all item positions depend on the size, so the whole surface
        /// is invalidated on every resize.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Invalidate();
            base.OnResize(e);
        }

        /// <summary>
        /// EventArgs carries no position here, so the cursor position is read from MousePosition
        /// and converted to client coordinates. The arrow hit area is the glyph rectangle inflated
        /// by 2 on every side; a 10 by 10 glyph gives a 14 by 14 target.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            _mouseOver = true;

            Rectangle drawRect = ArrowRectangle();
            if (drawRect == Rectangle.Empty)
                _mouseOverArrow = false;
            else
            {
                drawRect.Inflate(2, 2);
                _mouseOverArrow = drawRect.Contains(PointToClient(MousePosition));
            }

            Invalidate();

            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Uses the same inflated hit test with the event's own coordinates. It invalidates on
        /// every move so the pressed arrow state and hover colour follow the pointer immediately.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            _mouseOver = true;

            Rectangle drawRect = ArrowRectangle();
            if (drawRect == Rectangle.Empty)
                _mouseOverArrow = false;
            else
            {
                drawRect.Inflate(2, 2);
                _mouseOverArrow = drawRect.Contains(new Point(e.X, e.Y));
            }

            Invalidate();

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Clears both hover flags. The press flags are left as they are until the next left-button
        /// release.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            _mouseOver = false;
            _mouseOverArrow = false;

            Invalidate();

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Only the left button is tracked. The arrow hit rectangle is recomputed from the current
        /// properties, so a press counts as an arrow press only inside the inflated glyph area at
        /// that moment.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _mouseDown = true;

                Rectangle drawRect = ArrowRectangle();
                if (drawRect == Rectangle.Empty)
                    _mouseDownArrow = false;
                else
                {
                    drawRect.Inflate(2, 2);
                    _mouseDownArrow = drawRect.Contains(new Point(e.X, e.Y));
                }

                Invalidate();
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// JustArrow needs the press to have started on the arrow and the pointer to still be over
        /// the control; the release point is not checked against the arrow. WholeControl needs only
        /// a press and the pointer still over the control. Both press flags are then cleared, so
        /// the next click starts fresh. Other buttons are ignored.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                switch (ClickBehavior)
                {
                    case DragState.JustArrow:
                        if (_mouseDown && _mouseOver && _mouseDownArrow)
                            RaiseArrowClick();
                        break;

                    case DragState.Nothing:
                        break;

                    case DragState.WholeControl:
                        if (_mouseDown && _mouseOver)
                            RaiseArrowClick();
                        break;
                }

                _mouseDown = false;
                _mouseDownArrow = false;

                Invalidate();
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Draws the background first, then lets the arrow, image and buttons each claim part of
        /// the padded rectangle. The text receives whatever space is left.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!_painting)
            {
                _painting = true;

                DrawBackground(e);

                // Setup drawing area rectangle
                using (StringFormat format = new StringFormat())
                {
                    // Trimming with an ellipsis and NoWrap keep the title on one line, shortened
                    // with an ellipsis when it does not fit the remaining rectangle.
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.Alignment = TextAlignment;
                    format.LineAlignment = LineAlignment;
                    format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap;

                    // DirectionVertical rotates the text. Near and Far line alignment are then
                    // swapped, while Center stays as it is.
                    if (Direction == TabOrientation.Vertical)
                    {
                        format.FormatFlags |= StringFormatFlags.DirectionVertical;

                        // Need to reverse the Alignment concept when rotated
                        if (format.LineAlignment == StringAlignment.Near)
                            format.LineAlignment = StringAlignment.Far;
                        else if (format.LineAlignment == StringAlignment.Far)
                            format.LineAlignment = StringAlignment.Near;
                    }

                    // Start of with maximum allowed size
                    Rectangle rect = new Rectangle(PadLeft, PadTop,
						                            Width - PadLeft - PadRight,
						                            Height - PadTop - PadBottom);

                    // Adjust for button press
                    if (IsPressed())
                    {
                        // Only in WholeControl mode while the press is held. Moving X and Y by 2
                        // and shrinking the size by 2 keeps the right and bottom edges fixed: X
                        // goes from 3 to 5 and the width from 94 to 92, so the right edge stays at
                        // 97.
                        rect.X += 2;
                        rect.Y += 2;
                        rect.Width -= 2;
                        rect.Height -= 2;
                    }

                    // The order decides who gets space first. A Near arrow comes before a Near
                    // image, and buttons only get what the arrow and image left. Changing the
                    // order changes which item is squeezed out on a narrow bar.
                    DrawArrow(e, ref rect);
                    DrawImageOrIcon(e, ref rect);
                    PositionButtons(e, ref rect);

                    // Set just before the title is drawn, after the arrow and images, so the hint
                    // applies only to the text.
                    e.Graphics.TextRenderingHint = TextRenderingHint;

                    // Draw the string
                    switch (_resolvedStyle)
                    {
                        // The three grouped styles draw the title inside a TextRenderingScope,
                        // which is disposed right after the string is drawn. All other styles draw
                        // it directly. Both paths use the same brush colour, font, rectangle and
                        // format.
                        case VisualStyle.Office2007Blue:
                        case VisualStyle.Standard:
                        case VisualStyle.Office2007Silver:
                            // Must use generic ClearType support
                            using (TextRenderingScope scope = new TextRenderingScope(e.Graphics))
                            {
                                using (SolidBrush brush = new SolidBrush(TextColor()))
                                {
                                    e.Graphics.DrawString(CompositeText(), this.Font, brush, rect, format);
                                }
                            }
                            break;
                        default:
                            // Handled for us by automatic ClearType support
                            using (SolidBrush brush = new SolidBrush(TextColor()))
                            {
                                e.Graphics.DrawString(CompositeText(), this.Font, brush, rect, format);
                            }
                            break;
                    }
                }

                // Cleared only after the whole drawing sequence completes.
                _painting = false;
            }
        }

        /// <summary>
        /// Creates one BrowseButton child per inserted entry. Its Tag points back to the entry for
        /// OnButtonClick, and it copies Enabled and Visible and takes a clone of the entry's image.
        /// A transparent back colour with DrawBackground off lets the title gradient show through.
        /// SetChildIndex puts the child at the same index in Controls as in the collection.
        /// </summary>
        private void OnButtonInserted(int index, object value)
        {
            ImageButton tbc = (value as ImageButton);

            // Hook into change events for the button
            tbc.StateChanged += new EventHandler(OnButtonStateChanged);

            tbc.Control = new BrowseButton();
            tbc.Control.DrawBackground = false;
            tbc.Control.Tag = tbc;
            tbc.Control.Click += new EventHandler(OnButtonClick);
            tbc.Control.Enabled = tbc.Enabled;
            tbc.Control.Visible = tbc.Visible;
            tbc.Control.Image = ((tbc.Image == null) ? null : (Image)tbc.Image.Clone());
            tbc.Control.BackColor = System.Drawing.Color.Transparent;

            this.Controls.Add(tbc.Control);
            this.Controls.SetChildIndex(tbc.Control, index);
            Invalidate();
        }

        /// <summary>
        /// Reverses OnButtonInserted. It unhooks both handlers (delegates compare equal by target
        /// and method, so the new ones match the originals), removes and disposes the child, and
        /// clears the entry's Control reference.
        /// </summary>
        private void OnButtonRemoved(int index, object value)
        {
            ImageButton tbc = (value as ImageButton);

            // Unhook from change events for the button
            tbc.StateChanged -= new EventHandler(OnButtonStateChanged);

            tbc.Control.Click -= new EventHandler(OnButtonClick);

            this.Controls.Remove(tbc.Control);
            tbc.Control.Dispose();
            tbc.Control = null;
            Invalidate();
        }

        /// <summary>
        /// For each entry that still holds a child control, unhooks its handlers, disposes the
        /// child and clears the reference. Entries without a control are skipped.
        /// </summary>
        private void OnButtonsCleared()
        {
            foreach (ImageButton tbc in _buttons)
            {
                if (tbc.Control != null)
                {
                    // Unhook from change events for the button
                    tbc.StateChanged -= new EventHandler(OnButtonStateChanged);

                    tbc.Control.Click -= new EventHandler(OnButtonClick);

                    tbc.Control.Dispose();
                    tbc.Control = null;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// Brings the child control back in line with its entry each time the entry's state
        /// changes. A fresh clone of the image is assigned on every change.
        /// </summary>
        private void OnButtonStateChanged(object sender, EventArgs e)
        {
            ImageButton tbc = (sender as ImageButton);

            if (tbc.Control != null)
            {
                tbc.Control.Enabled = tbc.Enabled;
                tbc.Control.Visible = tbc.Visible;
                tbc.Control.Image = ((tbc.Image == null) ? null : (Image)tbc.Image.Clone());
            }
            Invalidate();
        }

        /// <summary>
        /// Turns a click on a child BrowseButton into a click on its ImageButton entry, found
        /// through the Tag set at insertion.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            BrowseButton tb = (sender as BrowseButton);
            if (tb != null)
            {
                ImageButton tbc = (tb.Tag as ImageButton);
                tbc.PerformClick();
            }
        }

        /// <summary>
        /// Only WholeControl gives the 2-pixel content shift in OnPaint. Every other mode reports
        /// not pressed.
        /// </summary>
        private bool IsPressed()
        {
            switch (ClickBehavior)
            {
                case DragState.WholeControl:
                    return _mouseDown && _mouseOver;
                default:
                    return false;
            }
        }

        /// <summary>
        /// In WholeControl, a held press over the control also shows the arrow as pressed. In
        /// JustArrow, the press must have started on the arrow and the pointer must still be over
        /// it, so the glyph pops back when the pointer leaves the arrow.
        /// </summary>
        private bool IsArrowPressed()
        {
            switch (ClickBehavior)
            {
                case DragState.WholeControl:
                    return _mouseDown && _mouseOver;
                case DragState.JustArrow:
                    return _mouseDownArrow && _mouseOverArrow;
                default:
                    return false;
            }

        }

        /// <summary>
        /// Starts from ForeColor or InactiveTextColor, depending on Active. Only when that value is
        /// still the system default is it replaced: Tiled gives White when active and Black when
        /// inactive, and the three grouped styles take the StyleColors value. A non-empty
        /// HoverColor then wins while the pointer is over the control. The result colours both the
        /// text and the arrow.
        /// </summary>
        private System.Drawing.Color TextColor()
        {
            System.Drawing.Color textColor = (Active ? ForeColor : InactiveTextColor);

            switch (_resolvedStyle)
            {
                case VisualStyle.Tiled:
                    if (Active)
                    {
                        if (ForeColor == SystemColors.ActiveCaptionText)
                            textColor = System.Drawing.Color.White;
                    }
                    else
                    {
                        if (InactiveTextColor == SystemColors.InactiveCaptionText)
                            textColor = System.Drawing.Color.Black;
                    }
                    break;

                case VisualStyle.Office2007Blue:
                case VisualStyle.Standard:
                case VisualStyle.Office2007Silver:
                    if (Active)
                    {
                        if (ForeColor == SystemColors.ActiveCaptionText)
                            textColor = StyleColors.ActiveCaptionText(_resolvedStyle);
                    }
                    else
                    {
                        if (InactiveTextColor == SystemColors.InactiveCaptionText)
                            textColor = StyleColors.InactiveCaptionText(_resolvedStyle);
                    }
                    break;
            }

            // Check for overrides
            if (_mouseOver && (_hoverColor != System.Drawing.Color.Empty))
                textColor = _hoverColor;

            return textColor;
        }

        /// <summary>
        /// The Plain style starts with calculated set to true and start equal to end, giving a flat
        /// fill of the base colour. Tiled and the three grouped styles supply a gradient pair only
        /// while the relevant colour is still the system default. Otherwise Gradient derives the
        /// pair; with LightToDark the gradient runs from Light(base) to Dark(base). A Gradient
        /// value not handled below leaves a flat fill.
        /// </summary>
        private void DrawBackground(PaintEventArgs e)
        {
            // Get three colors for gradient check, starting point and end point
            System.Drawing.Color baseColor = (Active ? BackColor : InactiveBackColor);
            System.Drawing.Color startColor = baseColor;
            System.Drawing.Color endColor = baseColor;
            bool calculated = (_resolvedStyle == VisualStyle.Plain);

            switch (_resolvedStyle)
            {
                case VisualStyle.Tiled:
                    if (Active)
                    {
                        if (BackColor == SystemColors.ActiveCaption)
                        {
                            startColor = _colorScheme.ActiveCaptionStart;
                            endColor = _colorScheme.ActiveCaptionEnd;
                            calculated = true;
                        }
                    }
                    else
                    {
                        if (InactiveBackColor == SystemColors.InactiveCaption)
                        {
                            startColor = _colorScheme.InactiveCaptionStart;
                            endColor = _colorScheme.InactiveCaptionEnd;
                            calculated = true;
                        }
                    }
                    break;

                case VisualStyle.Office2007Blue:
                case VisualStyle.Standard:
                case VisualStyle.Office2007Silver:
                    if (Active)
                    {
                        if (BackColor == SystemColors.ActiveCaption)
                        {
                            startColor = StyleColors.ActiveCaptionStart(_resolvedStyle);
                            endColor = StyleColors.ActiveCaptionEnd(_resolvedStyle);
                            calculated = true;
                        }
                    }
                    else
                    {
                        if (InactiveBackColor == SystemColors.InactiveCaption)
                        {
                            startColor = StyleColors.InactiveCaptionStart(_resolvedStyle);
                            endColor = StyleColors.InactiveCaptionEnd(_resolvedStyle);
                            calculated = true;
                        }
                    }
                    break;
            }

            // Do we need to cacluate colors to use
            if (!calculated)
            {
                switch (Gradient)
                {
                    case GradientMode.LightToMedium:
                        startColor = System.Windows.Forms.ControlPaint.Light(baseColor);
                        endColor = System.Windows.Forms.ControlPaint.Light(System.Windows.Forms.ControlPaint.Dark(baseColor));
                        break;
                    case GradientMode.LightToDark:
                        startColor = System.Windows.Forms.ControlPaint.Light(baseColor);
                        endColor = System.Windows.Forms.ControlPaint.Dark(baseColor);
                        break;
                    case GradientMode.BaseToDark:
                        startColor = baseColor;
                        endColor = System.Windows.Forms.ControlPaint.Dark(baseColor);
                        break;
                    case GradientMode.BaseToSecond:
                        startColor = baseColor;
                        endColor = (Active ? ActiveGradientColor : InactiveGradientColor);
                        break;
                    case GradientMode.LightToSecond:
                        startColor = System.Windows.Forms.ControlPaint.Light(baseColor);
                        endColor = (Active ? ActiveGradientColor : InactiveGradientColor);
                        break;
                }
            }

            // Inflate the rect because the drawing seems to miss a pixel on the bottom right
            Rectangle fillRect = ClientRectangle;
            // The brush covers a rectangle one pixel larger on each side than the client area, but
            // the fill below covers only the client area, so the gradient's end points fall just
            // outside the visible surface.
            fillRect.Inflate(1, 1);

            // The numeric value of Background becomes the angle in degrees. Vertical mode adds 90
            // so the gradient turns together with the text.
            float angle = (float)Background;
            if (Direction == TabOrientation.Vertical)
                angle += 90;

            // Avoid exceptions thrown by a LinearGradientBrush being created of zero length dimension
            if (fillRect.Width > 0 && fillRect.Height > 0)
            {
                // A new brush is created and disposed on every paint, because the colours, angle
                // and size can change between paints.
                using (LinearGradientBrush brush = new LinearGradientBrush(fillRect, startColor, endColor, angle))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
        }

        /// <summary>
        /// Example: layout X 3, width 94, height 14, with a Far horizontal arrow and defaults. Then
        /// yOffset is (14-10)/2 = 2, the glyph goes at x 97-3-10 = 84 and y 3+2 = 5, and the width
        /// shrinks by 3+10+3 to 78. A held arrow press adds 1 to both x and y.
        /// </summary>
        private void DrawArrow(PaintEventArgs e, ref Rectangle rect)
        {
            // Work out what image to draw
            if (ArrowDisplay != ArrowButton.None)
            {
                // Only the colour white is remapped, so other glyph pixels keep their own colours.
                ColorMap colorMap = new ColorMap();
                colorMap.OldColor = System.Drawing.Color.White;
                colorMap.NewColor = TextColor();
                _imageAttributes.SetRemapTable(new ColorMap[] { colorMap }, ColorAdjustType.Bitmap);

                // Centres the glyph across the bar. Integer division rounds down, so a 15-pixel
                // height gives an offset of 2.
                int yOffset = (rect.Height - _imageList.ImageSize.Height) / 2;
                int xOffset = (rect.Width - _imageList.ImageSize.Width) / 2;
                bool pressed = IsArrowPressed();

                if (ArrowAlign == Alignment2.Near)
                {
                    if (Direction == TabOrientation.Horizontal)
                    {
                        // Each branch takes the glyph from the shared list and disposes that image
                        // right after drawing it; nothing is held between paints.
                        Image arrow = _imageList.Images[(int)ArrowDisplay - 1];
                        e.Graphics.DrawImage(arrow, new Rectangle(rect.Left + ArrowEdgeGap + (pressed ? 1 : 0),
                                                                      rect.Top + yOffset + (pressed ? 1 : 0),
                                                                      _imageList.ImageSize.Width,
                                                                      _imageList.ImageSize.Height),
                                                                      0, 0, _imageList.ImageSize.Width, _imageList.ImageSize.Height, GraphicsUnit.Pixel, _imageAttributes);
                        arrow.Dispose();

                        // Adjust client area to stop overlap
                        int used = ArrowEdgeGap + _imageList.ImageSize.Width + ImageTextGap;
                        // Near moves the layout rectangle's start past the arrow and its gaps, so
                        // the image and text begin after it.
                        rect.X += used;
                        rect.Width -= used;
                    }
                    else
                    {
                        Image arrow = _imageList.Images[(int)ArrowDisplay - 1];
                        e.Graphics.DrawImage(arrow, new Rectangle(rect.Left + xOffset + (pressed ? 1 : 0),
                                                                      rect.Top + ArrowEdgeGap + (pressed ? 1 : 0),
                                                                      _imageList.ImageSize.Width,
                                                                      _imageList.ImageSize.Height),
                                                                      0, 0, _imageList.ImageSize.Width, _imageList.ImageSize.Height, GraphicsUnit.Pixel, _imageAttributes);
                        arrow.Dispose();

                        // Adjust client area to stop overlap
                        int used = ArrowEdgeGap + _imageList.ImageSize.Height + ImageTextGap;
                        rect.Y += used;
                        rect.Height -= used;
                    }
                }
                else
                {
                    if (Direction == TabOrientation.Horizontal)
                    {
                        Image arrow = _imageList.Images[(int)ArrowDisplay - 1];
                        e.Graphics.DrawImage(arrow, new Rectangle(rect.Right - ArrowEdgeGap - _imageList.ImageSize.Width + (pressed ? 1 : 0),
                                                                     rect.Top + yOffset + (pressed ? 1 : 0),
                                                                     _imageList.ImageSize.Width,
                                                                     _imageList.ImageSize.Height), 
                                                                     0, 0, _imageList.ImageSize.Width, _imageList.ImageSize.Height, GraphicsUnit.Pixel, _imageAttributes);
                        arrow.Dispose();

                        // Adjust client area to stop overlap
                        rect.Width -= (ArrowEdgeGap + _imageList.ImageSize.Width + ImageTextGap);
                    }
                    else
                    {
                        Image arrow = _imageList.Images[(int)ArrowDisplay - 1];
                        e.Graphics.DrawImage(arrow, new Rectangle(rect.Left + xOffset + (pressed ? 1 : 0),
                                                                      rect.Bottom - ArrowEdgeGap - _imageList.ImageSize.Height + (pressed ? 1 : 0),
                                                                      _imageList.ImageSize.Width, 
                                                                      _imageList.ImageSize.Height), 
                                                                      0, 0, _imageList.ImageSize.Width, _imageList.ImageSize.Height, GraphicsUnit.Pixel, _imageAttributes);
                        arrow.Dispose();

                        // Adjust client area to stop overlap
                        rect.Height -= (ArrowEdgeGap + _imageList.ImageSize.Height + ImageTextGap);
                    }
                }
            }
        }

        /// <summary>
        /// An icon wins over any image. Otherwise an in-range ImageList entry wins over Image. The
        /// across-bar offset is centred unless LineAlignment is Near or Far, which move it to one
        /// side. The item then takes its space from the Near or Far end of the rectangle. Example:
        /// a 16-pixel icon in a 14-pixel-high rectangle gives a centred yOffset of (14-16)/2 = -1.
        /// </summary>
        private void DrawImageOrIcon(PaintEventArgs e, ref Rectangle rect)
        {
            if (Icon != null)
            {
                // Only yOffset is used when horizontal and only xOffset when vertical; both are
                // computed so either direction can use them below.
                int yOffset = (rect.Height - Icon.Height) / 2;
                int xOffset = (rect.Width - Icon.Width) / 2;

                // When text is rotated, use a 'swapped' alignment for image/icon
                if (LineAlignment == StringAlignment.Near)
                {
                    yOffset = 0;
                    xOffset = rect.Width - Icon.Width;
                }
                else if (LineAlignment == StringAlignment.Far)
                {
                    yOffset = rect.Height - Icon.Height;
                    xOffset = 0;
                }

                if (ImageAlign == Alignment2.Near)
                {
                    if (Direction == TabOrientation.Horizontal)
                    {
                        e.Graphics.DrawIcon(Icon, rect.Left + ImageEdgeGap, rect.Top + yOffset);

                        // Adjust client area to stop overlap
                        int used = ImageEdgeGap + Icon.Width + ImageTextGap;
                        rect.X += used;
                        rect.Width -= used;
                    }
                    else
                    {
                        e.Graphics.DrawIcon(Icon, rect.Left + xOffset, rect.Top + ImageEdgeGap);

                        // Adjust client area to stop overlap
                        int used = ImageEdgeGap + Icon.Height + ImageTextGap;
                        rect.Y += used;
                        rect.Height -= used;
                    }
                }
                else
                {
                    if (Direction == TabOrientation.Horizontal)
                    {
                        e.Graphics.DrawIcon(Icon, rect.Right - ImageEdgeGap - Icon.Width, rect.Top + yOffset);
                        // Adjust client area to stop arrow from drawing over the top
                        rect.Width -= (ImageEdgeGap + Icon.Width + ImageTextGap);
                    }
                    else
                    {
                        e.Graphics.DrawIcon(Icon, rect.Left + xOffset, rect.Bottom - ImageEdgeGap - Icon.Height);

                        // Adjust client area to stop arrow from drawing over the top
                        rect.Height -= (ImageEdgeGap + Icon.Height + ImageTextGap);
                    }
                }
            }
            else
            {
                // The image from Image is only borrowed and never disposed here. An image fetched
                // from ImageList is marked so that it is disposed after drawing.
                Image image = Image;
                bool disposeImage = false;

                if (ImageList != null)
                {
                    if ((ImageIndex >= 0) && (ImageIndex < ImageList.Images.Count))
                    {
                        image = ImageList.Images[ImageIndex];
                        disposeImage = true;
                    }
                }

                if (image != null)
                {
                    int yOffset = (rect.Height - image.Height) / 2;
                    int xOffset = (rect.Width - image.Width) / 2;

                    // When text is rotated, use a 'swapped' alignment for image/icon
                    if (LineAlignment == StringAlignment.Near)
                    {
                        yOffset = 0;
                        xOffset = rect.Width - image.Width;
                    }
                    else if (LineAlignment == StringAlignment.Far)
                    {
                        yOffset = rect.Height - image.Height;
                        xOffset = 0;
                    }

                    if (ImageAlign == Alignment2.Near)
                    {
                        if (Direction == TabOrientation.Horizontal)
                        {
                            // An inactive bar draws the cached greyed image, which is built on
                            // first need from whichever image is current. It is reused across
                            // later inactive paints until one of the image-source setters clears
                            // it.
                            if (Active)
                                e.Graphics.DrawImage(image, rect.Left + ImageEdgeGap, rect.Top + yOffset);
                            else
                            {
                                // Built once and then reused until Image, ImageList or ImageIndex is assigned again.
                                if (_disabledImage == null)
                                    _disabledImage = ImageTools.CreateDisabledImage(image);
                                e.Graphics.DrawImage(_disabledImage, rect.Left + ImageEdgeGap, rect.Top + yOffset);
                            }

                            // Adjust client area to stop overlap
                            int used = ImageEdgeGap + image.Width + ImageTextGap;
                            rect.X += used;
                            rect.Width -= used;
                        }
                        else
                        {
                            if (Active)
                                e.Graphics.DrawImage(image, rect.Left + xOffset, rect.Top + ImageEdgeGap);
                            else
                            {
                                if (_disabledImage == null)
                                    _disabledImage = ImageTools.CreateDisabledImage(image);
                                e.Graphics.DrawImage(_disabledImage, rect.Left + xOffset, rect.Top + ImageEdgeGap);
                            }

                            // Adjust client area to stop overlap
                            int used = ImageEdgeGap + image.Height + ImageTextGap;
                            rect.Y += used;
                            rect.Height -= used;
                        }
                    }
                    else
                    {
                        if (Direction == TabOrientation.Horizontal)
                        {
                            if (Active)
                                e.Graphics.DrawImage(image, rect.Right - ImageEdgeGap - image.Width, rect.Top + yOffset);
                            else
                            {
                                if (_disabledImage == null)
                                    _disabledImage = ImageTools.CreateDisabledImage(image);
                                e.Graphics.DrawImage(_disabledImage, rect.Right - ImageEdgeGap - image.Width, rect.Top + yOffset);
                            }

                            // Adjust client area to stop arrow from drawing over the top
                            int used = ImageEdgeGap + image.Width + ImageTextGap;
                            // Far placement leaves X unchanged and takes the image and both gaps
                            // from the end of the width.
                            rect.Width -= used;
                        }
                        else
                        {
                            if (Active)
                                e.Graphics.DrawImage(image, rect.Left + xOffset, rect.Bottom - ImageEdgeGap - image.Height);
                            else
                            {
                                if (_disabledImage == null)
                                    _disabledImage = ImageTools.CreateDisabledImage(image);
                                e.Graphics.DrawImage(_disabledImage, rect.Left + xOffset, rect.Bottom - ImageEdgeGap - image.Height);
                            }

                            // Adjust client area to stop arrow from drawing over the top
                            rect.Height -= ImageEdgeGap + image.Height + ImageTextGap;
                        }
                    }

                    // Only the image fetched from ImageList is disposed; the Image property's
                    // object is left to whoever assigned it.
                    if (disposeImage)
                        image.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs during painting and places the child controls rather than drawing them. Entries are
        /// visited from last to first, each placed against the trailing edge, so the first entry
        /// ends up leftmost or topmost. Size is twice BorderSpace plus the image size; a
        /// BorderSpace of 2 with a 16 by 16 image gives 20 by 20. An exception while reading the
        /// image size is swallowed, leaving only the border size.
        /// </summary>
        private void PositionButtons(PaintEventArgs e, ref Rectangle rect)
        {
            if (_buttons.Count > 0)
            {
                // Reverse loop so that controls are arranged from right to left
                for (int i = _buttons.Count - 1; i >= 0; i--)
                {
                    ImageButton tbc = _buttons[i];
                    if (tbc.Visible)
                    {
                        // Calculate total size required by button
                        System.Drawing.Size size = new System.Drawing.Size(tbc.BorderSpace * 2, tbc.BorderSpace * 2);

                        if (tbc.Image != null)
                        {
                            try
                            {
                                size.Width += tbc.Image.Width;
                                size.Height += tbc.Image.Height;
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // If there is enough space for the visible button
                        if (Direction == TabOrientation.Horizontal)
                        {
                            // Horizontal: the button is placed at the right end and centred
                            // vertically, and its width comes off the layout rectangle. When less
                            // width remains, its bounds are left as they were for this pass.
                            if (rect.Width >= size.Width)
                            {
                                int yOffset = (rect.Height - size.Height) / 2;

                                // Position control appropriately
                                tbc.Control.SetBounds((rect.Right - size.Width),
                                                      rect.Top + yOffset,
                                                      size.Width,
                                                      size.Height);

                                // Update space left over
                                rect.Width -= size.Width;
                            }
                        }
                        else
                        {
                            // Vertical: the button is placed at the bottom and centred
                            // horizontally, and its height comes off the layout rectangle.
                            if (rect.Height >= size.Height)
                            {
                                int xOffset = (rect.Width - size.Width) / 2;

                                // Position control appropriately
                                tbc.Control.SetBounds((rect.Left + xOffset),
                                                      rect.Bottom - size.Height,
                                                      size.Width,
                                                      size.Height);

                                // Update space left over
                                rect.Height -= size.Height;
                            }
                        }

                        // A visible entry's child is shown, and its Enabled state is synced, on
                        // every paint, whether or not it was repositioned above.
                        tbc.Control.Visible = true;
                        tbc.Control.Enabled = tbc.Enabled;
                    }
                    else
                        tbc.Control.Visible = false;
                }
            }
        }

        /// <summary>
        /// Joins the title parts. For PreText "A", Text "B" and an empty PostText with default
        /// separators, the result is "A - B". With only Text set, the result is just Text; if Text
        /// is empty the separators are still added around any non-empty PreText or PostText.
        /// </summary>
        private string CompositeText()
        {
            StringBuilder builder = new StringBuilder();

            // Build up the composite string
            if ((PreText != null) && (PreText.Length > 0))
            {
                builder.Append(PreText);
                builder.Append(PreSeparator);
            }

            builder.Append(Text);

            if ((PostText != null) && (PostText.Length > 0))
            {
                builder.Append(PostSeparator);
                builder.Append(PostText);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Repeats DrawArrow's geometry on the padded rectangle. It leaves out the 2-pixel
        /// WholeControl shift and the 1-pixel pressed offset, so the hit test stays fixed while the
        /// glyph moves. It returns Rectangle.Empty when ArrowDisplay is None, which the mouse
        /// handlers check for. Example: Width 100, Height 20, defaults and Far gives (84, 5, 10,
        /// 10).
        /// </summary>
        private System.Drawing.Rectangle ArrowRectangle()
        {
            System.Drawing.Rectangle arrowRect = System.Drawing.Rectangle.Empty;

            if (ArrowDisplay != ArrowButton.None)
            {
                Rectangle rect = new Rectangle(PadLeft, PadTop, Width - PadLeft - PadRight, Height - PadTop - PadBottom);
                int yOffset = (rect.Height - _imageList.ImageSize.Height) / 2;
                int xOffset = (rect.Width - _imageList.ImageSize.Width) / 2;

                if (ArrowAlign == Alignment2.Near)
                {
                    if (Direction == TabOrientation.Horizontal)
                        arrowRect = new Rectangle(rect.Left + ArrowEdgeGap, rect.Top + yOffset, _imageList.ImageSize.Width, _imageList.ImageSize.Height);
                    else
                        arrowRect = new Rectangle(rect.Left + xOffset, rect.Top + ArrowEdgeGap, _imageList.ImageSize.Width, _imageList.ImageSize.Height);
                }
                else
                {
                    if (Direction == TabOrientation.Horizontal)
                        arrowRect = new Rectangle(rect.Right - ArrowEdgeGap - _imageList.ImageSize.Width, rect.Top + yOffset, _imageList.ImageSize.Width, _imageList.ImageSize.Height);
                    else
                        arrowRect = new Rectangle(rect.Left + xOffset, rect.Bottom - ArrowEdgeGap - _imageList.ImageSize.Height, _imageList.ImageSize.Width, _imageList.ImageSize.Height);
                }
            }

            return arrowRect;
        }

        /// <summary>
        /// Reads the system colour value and builds an opaque colour from its bytes: the lowest
        /// byte becomes red, the next green, and the third blue. For example, 0x00332211 gives red
        /// 0x11, green 0x22 and blue 0x33. The value is read again on each call, so the default
        /// follows the current system colours.
        /// </summary>
        internal System.Drawing.Color DefaultActiveGradientColor()
        {
            uint sysColor = NativeMethods.GetSysColor(SysColor.GradientActiveCaption);
            return System.Drawing.Color.FromArgb(0xff, (int)(byte)sysColor, (int)(byte)(sysColor >> 8), (int)(byte)(sysColor >> 16));
        }

        /// <summary>
        /// Same byte unpacking as DefaultActiveGradientColor, applied to the inactive gradient
        /// system colour. ResetInactiveGradientColor and its serialization check both call this.
        /// </summary>
        internal System.Drawing.Color DefaultInactiveGradientColor()
        {
            uint sysColor = NativeMethods.GetSysColor(SysColor.GradientInactiveCaption);
            return System.Drawing.Color.FromArgb(0xff, (int)(byte)sysColor, (int)(byte)(sysColor >> 8), (int)(byte)(sysColor >> 16));
        }

    }
}

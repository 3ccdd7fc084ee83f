/*
 * Replaces the standard window frame of a Windows Forms form with a custom-painted caption, a
 * layered border and three caption buttons, themed by one of three color schemes chosen through
 * Style. SetStyle maps the style to an application-wide tool strip renderer and to a scheme index.
 * That index selects one entry from each per-scheme image and palette array. Painting, hit testing
 * and button layout all take their geometry from GetNonClientInsets, and the window region is
 * rebuilt as a rounded path on resize and on state changes. Mouse handlers track hover and a
 * single pressed button through _dragButtonIndex, capturing the mouse until a release sends the
 * matching system command.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Ui.Rendering;
using Crownwood.DotNetMagic.Win32;


namespace NonClient.Forms
{
    /// <summary>
    /// Overrides NonClientForm's non-client hooks for painting, hit testing and mouse input, and
    /// answers them from the fields below. A visible StatusStrip docked to the bottom is extended
    /// visually into the bottom border.
    /// </summary>
    public class StyledForm : NonClientForm
    {
        // Class constants
        private const int EXTEND_CAPTION = 2;
        /// <summary>
        /// Spacing on each side of the small icon; DrawIcon reserves twice this value plus the icon
        /// width.
        /// </summary>
        private const int GAP_SMALL_ICON_TEXT = 2;
        /// <summary>
        /// GetNonClientHitTest uses this as the length of the diagonal-resize zone along each
        /// border edge, measured from a corner.
        /// </summary>
        private const int GAP_MAXIMUM_ICON_SIZE = 8;

        // Hit test results
        private const int HTCAPTION = 2;
        /// <summary>
        /// Win32 non-client hit-test codes, as returned for WM_NCHITTEST. The caption buttons
        /// report HTCLOSE, HTMAXBUTTON and HTMINBUTTON through HitTestCode.
        /// </summary>
        private const int HTSYSMENU = 3;
        private const int HTMINBUTTON = 8;
        private const int HTMAXBUTTON = 9;
        private const int HTLEFT = 10;
        private const int HTRIGHT = 11;
        private const int HTTOP = 12;
        private const int HTTOPLEFT = 13;
        private const int HTTOPRIGHT = 14;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMLEFT = 16;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTCLOSE = 20;

        // Window style bits
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Style bits tested against the value read with GWL_STYLE in GetWindowState. The minimized
        /// bit is checked before the maximized bit.
        /// </summary>
        private const uint WS_MINIMIZE = 0x20000000u;
        private const uint WS_MAXIMIZE = 0x01000000u;

        private static Blend _resizeBlend;

        /// <summary>
        /// Each palette array holds one color per scheme index (0, 1, 2). PaintNonClientFrame picks
        /// from the first or second array of a pair depending on whether the form is active.
        /// </summary>
        private static Color[] _colorsLightSilver = new Color[] { Color.FromArgb(59, 90, 130),
                                                                  Color.FromArgb(152, 152, 152),
                                                                  Color.FromArgb(47, 47, 47)};

        private static Color[] _colorsDarkSilver = new Color[] { Color.FromArgb(151, 165, 183),
                                                                 Color.FromArgb(204, 204, 204),
                                                                 Color.FromArgb(146, 146, 146)};

        private static Color[] _colorsLightBlue = new Color[] { Color.FromArgb(59, 90, 130),
                                                                Color.FromArgb(53, 110, 176),
                                                                Color.FromArgb(174, 209, 226) };

        private static Color[] _colorsDarkBlue = new Color[] { Color.FromArgb(151, 165, 183),
                                                               Color.FromArgb(138, 138, 138),
                                                               Color.FromArgb(225, 225, 213) };

        private static Color[] _colorsLightMetro = new Color[] { Color.FromArgb(59, 90, 130),
                                                                 Color.FromArgb(114, 120, 128),
                                                                 Color.FromArgb(47, 47, 47) };

        private static Color[] _colorsDarkMetro = new Color[] { Color.FromArgb(192, 198, 206),
                                                                Color.FromArgb(180, 185, 192),
                                                                Color.FromArgb(146, 146, 146) };

        private static Color[] _borderDarkBlue = new Color[] { Color.FromArgb(177, 198, 225),
                                                               Color.FromArgb(222, 221, 222),
                                                               Color.FromArgb(77, 77, 77) };

        private static Color[] _borderLightBlue = new Color[] { Color.FromArgb(204, 214, 226),
                                                                Color.FromArgb(240, 240, 240),
                                                                Color.FromArgb(159, 159, 159) };

        private static Color[] _borderLight = new Color[] { Color.FromArgb(194, 217, 247),
                                                            Color.FromArgb(187, 186, 186),
                                                            Color.FromArgb(102, 102, 102) };

        private static Color[] _borderDark = new Color[] { Color.FromArgb(212, 222, 236),
                                                           Color.FromArgb(224, 224, 224),
                                                           Color.FromArgb(171, 171, 171) };

        private static Color[] _borderSilver = new Color[] { Color.FromArgb(204, 216, 232),
                                                             Color.FromArgb(230, 229, 229),
                                                             Color.FromArgb(153, 153, 153) };

        private static Color[] _lightPrimary = new Color[]{ Color.White,
                                                            Color.FromArgb(231, 232, 235), 
                                                            Color.FromArgb(216, 215, 216)};

        private static Color[] _lightWindowText = new Color[] { Color.FromArgb(86, 125, 176),
                                                                Color.FromArgb(114, 120, 128),
                                                                Color.FromArgb(51, 51, 51)};

        private static Color[] _darkPrimary = new Color[]{ Color.FromArgb(215, 229, 247),
                                                           Color.FromArgb(230, 232, 237), 
                                                           Color.FromArgb(178, 177, 178)};

        private static Color[] _darkWindowText = new Color[] { Color.FromArgb(172, 201, 238),
                                                               Color.FromArgb(189, 195, 202),
                                                               Color.FromArgb(131, 132, 132)};

        /// <summary>
        /// Each image array below holds three bitmaps, one per scheme index. They are loaded once
        /// in the static constructor and shared by every StyledForm instance, and the buttons index
        /// them with the scheme index passed at draw time.
        /// </summary>
        private static System.Drawing.Image[] _buttonTracking;
        private static System.Drawing.Image[] _buttonTrackingS;
        private static System.Drawing.Image[] _buttonPressed;
        private static System.Drawing.Image[] _buttonPressedS;
        private static System.Drawing.Image[] _buttonCloseActive;
        private static System.Drawing.Image[] _buttonCloseActiveTracking;
        private static System.Drawing.Image[] _buttonCloseActivePressed;
        private static System.Drawing.Image[] _buttonCloseInactive;
        private static System.Drawing.Image[] _buttonMaxActive;
        private static System.Drawing.Image[] _buttonMaxActiveTracking;
        private static System.Drawing.Image[] _buttonMaxActivePressed;
        private static System.Drawing.Image[] _buttonMaxInactive;
        private static System.Drawing.Image[] _buttonRestoreActive;
        private static System.Drawing.Image[] _buttonRestoreActiveTracking;
        private static System.Drawing.Image[] _buttonRestoreActivePressed;
        private static System.Drawing.Image[] _buttonRestoreInactive;
        private static System.Drawing.Image[] _buttonMinActive;
        private static System.Drawing.Image[] _buttonMinActiveTracking;
        private static System.Drawing.Image[] _buttonMinActivePressed;
        private static System.Drawing.Image[] _buttonMinInactive;
        private static System.Drawing.Image[] _captionActive;
        private static System.Drawing.Image[] _captionInactive;

        // Instance fields
        private int _buttonSize;
        /// <summary>
        /// Set to 0, 1 or 2 by SetStyle for the three styles that theme the window chrome; other
        /// styles leave the previous value in place.
        /// </summary>
        private int _schemeIndex;
        /// <summary>
        /// Index into _buttons of the button pressed by a non-client left click, or -1 when none.
        /// While it is set, hover tracking and mouse-leave resets are suspended, and client mouse
        /// messages drive the pressed state.
        /// </summary>
        private int _dragButtonIndex;
        /// <summary>
        /// The last StatusStrip added as a child control, with its VisibleChanged and DockChanged
        /// handlers attached; RemoveStatusStripEvents detaches them and clears it.
        /// </summary>
        private StatusStrip _statusStrip;
        /// <summary>
        /// A StatusStrip created and owned by this form and used only as a render target. It gives
        /// the tool strip renderer a sized strip to paint the border extension below the real
        /// status strip.
        /// </summary>
        private StatusStrip _statusStripBlankOfficeOrMetro;
        /// <summary>
        /// Snapshot of DrawStatusStrip, taken at the start of each frame paint. The status strip
        /// event handlers compare against it to decide whether the frame must be recomputed.
        /// </summary>
        private bool _drawStatusStrip;
        /// <summary>
        /// Backing fields for StyleWindowChrome and StyleToolStrips. Both start false, so the
        /// constructor's assignments of true pass the change check and run SetStyle.
        /// </summary>
        private bool _applyToWindow;
        private bool _applyToToolStrips;
        /// <summary>
        /// Caption buttons in the order close, maximize, minimize; LayoutButtons places them in
        /// this order from the outer edge inward.
        /// </summary>
        private CaptionButton[] _buttons;
        private VisualStyle _style;
        /// <summary>
        /// Window state recorded when GetControlBoxDimensions last built a region.
        /// PaintNonClientFrame compares it with the live state so it can rebuild the region after a
        /// switch to maximized.
        /// </summary>
        private FormWindowState _windowState;

        /// <summary>
        /// Loads every per-scheme bitmap once per process. For the close, maximize, restore and
        /// minimize glyphs, the tracking and pressed arrays reuse the plain active bitmap for the
        /// first two schemes. Only the third scheme's tracking arrays load separate bitmaps.
        /// </summary>
        static StyledForm()
        {
            _resizeBlend = new Blend();
            _resizeBlend.Positions = new Single[] { 0.0f, 0.25f, 0.25f, 0.57f, 0.86f, 1.0f };
            _resizeBlend.Factors = new Single[] { 0.10f, 0.60f, 1.0f, 0.40f, 0.00f, 0.95f };

            // Hover and pressed button backgrounds. The plain arrays are drawn behind buttons
            // taller than 16 pixels and the S arrays behind smaller ones; see DrawButton.
            _buttonTracking = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonTracking.bmp"),
                                            ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonTracking.bmp"),
                                            ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonTracking.bmp") };

            _buttonPressed = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonPressed.bmp"),
                                           ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonPressed.bmp"),
                                           ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonPressed.bmp") };

            _buttonTrackingS = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonTrackingS.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonTrackingS.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonTrackingS.bmp") };

            _buttonPressedS = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonPressedS.bmp"),
                                            ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonPressedS.bmp"),
                                            ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonPressedS.bmp") };

            _buttonCloseActive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseA.bmp"),
                                               ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseA.bmp"),
                                               ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseA.bmp") };

            _buttonCloseActiveTracking = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseA.bmp"),
                                                       ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseA.bmp"),
                                                       ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseAH.bmp") };

            _buttonCloseActivePressed = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseA.bmp"),
                                                      ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseA.bmp"),
                                                      ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseA.bmp") };

            _buttonCloseInactive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonCloseI.bmp"),
                                                 ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonCloseI.bmp"),
                                                 ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonCloseI.bmp") };

            _buttonMaxActive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxA.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxA.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxA.bmp") };

            _buttonMaxActiveTracking = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxA.bmp"),
                                                     ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxA.bmp"),
                                                     ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxAH.bmp") };

            _buttonMaxActivePressed = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxA.bmp"),
                                                    ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxA.bmp"),
                                                    ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxA.bmp") };

            _buttonMaxInactive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMaxI.bmp"),
                                               ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMaxI.bmp"),
                                               ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMaxI.bmp") };

            _buttonRestoreActive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreA.bmp"),
                                                 ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreA.bmp"),
                                                 ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreA.bmp") };

            _buttonRestoreActiveTracking = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreA.bmp"),
                                                         ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreA.bmp"),
                                                         ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreAH.bmp") };

            _buttonRestoreActivePressed = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreA.bmp"),
                                                        ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreA.bmp"),
                                                        ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreA.bmp") };

            _buttonRestoreInactive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonRestoreI.bmp"),
                                                   ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonRestoreI.bmp"),
                                                   ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonRestoreI.bmp") };

            _buttonMinActive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinA.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinA.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinA.bmp") };

            _buttonMinActiveTracking = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinA.bmp"),
                                                     ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinA.bmp"),
                                                     ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinAH.bmp") };

            _buttonMinActivePressed = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinA.bmp"),
                                                    ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinA.bmp"),
                                                    ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinA.bmp") };

            _buttonMinInactive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueButtonMinI.bmp"),
                                               ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverButtonMinI.bmp"),
                                               ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackButtonMinI.bmp") };

            // Caption strips for the active and inactive form; PaintNonClientFrame stretches the
            // first pixel column of these across the caption.
            _captionActive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueCaptionA.bmp"),
                                           ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverCaptionA.bmp"),
                                           ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackCaptionA.bmp") };

            _captionInactive = new Image[] { ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlueCaptionI.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.SilverCaptionI.bmp"),
                                             ResourceLoader.GetImage(typeof(StyledForm), "Crownwood.DotNetMagic.Resources.BlackCaptionI.bmp") };
        }

        /// <summary>
        /// Initialize a new instance of the StyledForm class.
        /// </summary>
        public StyledForm()
        {   
            Bootstrap.Initialize();

            // Default setting
            _style = VisualStyle.Office2007Blue;

            // Default fields
            _statusStrip = null;
            // _drawStatusStrip is refreshed on every paint, so this false only matters to status
            // strip events raised before the first paint. In that case any visible bottom strip
            // counts as a change.
            _drawStatusStrip = false;
            _windowState = FormWindowState.Normal;
            // The blank strip lives as long as the form and is disposed in Dispose.
            _statusStripBlankOfficeOrMetro = new StatusStrip();
            // Initial button size only; LayoutButtons overwrites it from the insets on every
            // paint.
            _buttonSize = 24;
            _dragButtonIndex = -1;

            // Create the caption buttons
            _buttons = new CaptionButton[] { new CloseButton(_buttonCloseActive, _buttonCloseActiveTracking, _buttonCloseActivePressed, _buttonCloseInactive,
                                                             _buttonTracking, _buttonPressed, _buttonTrackingS, _buttonPressedS),
                                             new MaximizeButton(_buttonMaxActive, _buttonRestoreActive, _buttonMaxActiveTracking, _buttonRestoreActiveTracking,
                                                                _buttonMaxActivePressed, _buttonRestoreActivePressed, _buttonMaxInactive, _buttonRestoreInactive,
                                                                _buttonTracking, _buttonPressed, _buttonTrackingS, _buttonPressedS),
                                             new MinimizeButton(_buttonMinActive, _buttonRestoreActive, _buttonMinActiveTracking, _buttonRestoreActiveTracking,
                                                                _buttonMinActivePressed, _buttonRestoreActivePressed, _buttonMinInactive, _buttonRestoreInactive,
                                                                _buttonTracking, _buttonPressed, _buttonTrackingS, _buttonPressedS) };

            // Assigned through the properties after the fields above exist, because each setter
            // calls SetStyle. Before the handle is created SetStyle does nothing, and OnLoad
            // applies the style later.
            StyleWindowChrome = true;
            StyleToolStrips = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">Are we disposing or finalizing.</param>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal; the finalizer path leaves the managed strip alone. The
            // field is nulled so that a second Dispose call and the paint path's null check both
            // see it gone.
            if (disposing && (_statusStripBlankOfficeOrMetro != null))
            {
                _statusStripBlankOfficeOrMetro.Dispose();
                _statusStripBlankOfficeOrMetro = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Should the Style be applied to the window chrome.
        /// </summary>
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description("Should the Style be applied to the window chrome.")]
        public bool StyleWindowChrome
        {
            get { return _applyToWindow; }
            
            set
            {
                // Setters run SetStyle only on a real change, so assigning the same value does not
                // replace the application-wide tool strip renderer again.
                if (_applyToWindow != value)
                {
                    _applyToWindow = value;
                    SetStyle();
                }
            }
        }

        /// <summary>
        /// Should the Style be used to render ToolStrips.
        /// </summary>
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description("Should the Style be used to render ToolStrips.")]
        public bool StyleToolStrips
        {
            get { return _applyToToolStrips; }

            set
            {
                // Same change check as StyleWindowChrome. Turning this off stops SetStyle from
                // replacing ToolStripManager.Renderer, but leaves whatever renderer is already
                // installed.
                if (_applyToToolStrips != value)
                {
                    _applyToToolStrips = value;
                    SetStyle();
                }
            }
        }

        /// <summary>
        /// VisualStyle that shoudl be applied to the Form.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(VisualStyle), "Office2007Blue")]
        [Description("VisualStyle that shoudl be applied to the Form.")]
        public virtual VisualStyle Style
        {
            get { return _style; }

            set
            {
                // Changing the style can switch chrome styling on or off, because only the three
                // schemed styles let SetStyle enable it.
                if (_style != value)
                {
                    _style = value;
                    SetStyle();
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Only the most recent StatusStrip is tracked; adding a second one unhooks the first
            // before hooking the new one. Any StatusStrip counts here whatever its dock, and
            // DrawStatusStrip later checks dock and visibility.
            if (e.Control is StatusStrip)
            {
                // Remove existing reference/event
                RemoveStatusStripEvents();

                // Add new reference/event
                _statusStrip = (e.Control as StatusStrip);
                _statusStrip.VisibleChanged += new EventHandler(OnStatusStripVisibleChanged);
                _statusStrip.DockChanged += new EventHandler(OnStatusStripDockChanged);

                // Runs after the handlers are attached so the frame is recomputed with the new
                // strip in place.
                ApplyFrameChange();
            }

            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // Reference comparison: removing any other control, including an untracked earlier
            // StatusStrip, leaves the tracked strip in place.
            if (_statusStrip == e.Control)
            {
                RemoveStatusStripEvents();
                ApplyFrameChange();
            }

            base.OnControlRemoved(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Only while chrome styling is applied, because the rounded region is sized from Width
            // and Height. When styling is off, OnVisualStylesRemoved has cleared the region and it
            // stays null.
            if (VisualStylesApplied)
                SetRegion(GetControlBoxDimensions(new Rectangle(0, 0, Width, Height)));

            base.OnResize(e);
        }

        /// <summary>
        /// Raises the Load event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Base load runs first. SetStyle needs the window handle, so styles assigned before
            // this point take effect here, followed by a frame recompute.
            base.OnLoad(e);

           SetStyle();
           ApplyFrameChange();
        }

        /// <summary>
        /// Installs the rounded region for the current size when chrome styling is turned on.
        /// </summary>
        protected override void OnVisualStylesApplied()
        {
            SetRegion(GetControlBoxDimensions(new Rectangle(0, 0, Width, Height)));
        }

        protected override void OnVisualStylesRemoved()
        {
            // A null region restores the default rectangular window; SetRegion still disposes the
            // previous one.
            SetRegion(null);
        }

        /// <summary>
        /// Classifies a point in window coordinates in this order: visible caption buttons, then
        /// resize edges and corners, then the system menu icon, then the caption strip; anything
        /// else is left to the base class. Example with a sizable 400x300 form and insets Left 4,
        /// Right 4, Top 30, Bottom 4: the top band is clamped to 4, so (2, 5) gives HTTOPLEFT,
        /// (200, 2) gives HTTOP, and (200, 20) gives HTCAPTION unless it lies on the icon.
        /// </summary>
        protected override IntPtr GetNonClientHitTest(Point hitArea)
        {
            // Check for hits on the caption buttons first
            for (int index = 0; index < _buttons.Length; index++)
            {
                // Should we check for hits on the button?
                if (_buttons[index].Visible)
                {
                    if (_buttons[index].Bounds.Contains(hitArea))
                        return _buttons[index].HitTestCode;
                }
            }

            // The caption height is read before fixed border styles zero the padding, so
            // fixed-border forms still report HTCAPTION over the caption strip and can be dragged.
            Padding paddingBorder = GetNonClientInsets();
            int captionHeight = paddingBorder.Top;

            // Fixed borders cannot be used for sizing
            switch (FormBorderStyle)
            {
                case FormBorderStyle.None:
                case FormBorderStyle.FixedSingle:
                case FormBorderStyle.Fixed3D:
                case FormBorderStyle.FixedDialog:
                case FormBorderStyle.FixedToolWindow:
                    paddingBorder = Padding.Empty;
                    break;
            }

            // Top sizing edge is no thicker than the side edges
            if (paddingBorder.Top > paddingBorder.Left)
                paddingBorder.Top = paddingBorder.Left;

            // Side edges are tested before the bottom and top, so a point near a corner of a side
            // band resolves to a corner code here. The diagonal zone reaches GAP_MAXIMUM_ICON_SIZE
            // pixels along the edge. Because the top band was clamped to the side width, the rest
            // of the caption stays free for dragging.
            if (hitArea.X <= paddingBorder.Left)
            {
                if (hitArea.Y <= GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTTOPLEFT;

                if (hitArea.Y >= Height - GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTBOTTOMLEFT;

                return (IntPtr)HTLEFT;
            }

            if (hitArea.X >= Width - paddingBorder.Right)
            {
                if (hitArea.Y <= GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTTOPRIGHT;

                if (hitArea.Y >= Height - GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTBOTTOMRIGHT;

                return (IntPtr)HTRIGHT;
            }

            // The bottom and top bands repeat the corner checks along X, so each corner can be
            // reached from either adjoining edge.
            if (hitArea.Y >= Height - paddingBorder.Bottom)
            {
                if (hitArea.X <= GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTBOTTOMLEFT;

                if (hitArea.X >= Width - GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTBOTTOMRIGHT;

                return (IntPtr)HTBOTTOM;
            }

            if (hitArea.Y <= paddingBorder.Top)
            {
                if (hitArea.X <= GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTTOPLEFT;

                if (hitArea.X >= Width - GAP_MAXIMUM_ICON_SIZE)
                    return (IntPtr)HTTOPRIGHT;

                return (IntPtr)HTTOP;
            }

            // Is the mouse over the system menu icon?
            if (HaveIcon())
            {
                // Locates the icon with the same DrawIcon helper the painter uses, applied to a
                // strip at the window origin with the unclamped caption height. DrawIcon adjusts
                // the rectangle passed in, and that rectangle is then discarded.
                Rectangle captionRectangle = new Rectangle(0, 0, Width, captionHeight);
                Rectangle iconRectangle = DrawIcon(ref captionRectangle);
                if (iconRectangle.Contains(hitArea))
                    return (IntPtr)HTSYSMENU;
            }

            // Anything within the caption height that is not a button, an edge or the icon drags
            // the window.
            if (hitArea.Y <= captionHeight)
                return (IntPtr)HTCAPTION;

            // Below the caption, the base class decides the result.
            return base.GetNonClientHitTest(hitArea);
        }

        /// <summary>
        /// Paints the whole frame in window coordinates. It first rebuilds the region if the window
        /// became maximized since the region was last built, because maximized windows use a plain
        /// rectangle region. It then draws the layered border fills, the optional status strip
        /// extension, the stretched caption bitmap and its outline. The icon, caption text and
        /// buttons go on top. clientRectangle is reused afterwards as the caption text band.
        /// </summary>
        protected override void PaintNonClientFrame(Graphics g, Rectangle clientRectangle)
        {
            // Ensure the layout is correct based on window state
            if ((GetWindowState() == FormWindowState.Maximized) && (_windowState != FormWindowState.Maximized))
                SetRegion(GetControlBoxDimensions(new Rectangle(0, 0, Width, Height)));

            _drawStatusStrip = DrawStatusStrip;

            // Top is the caption height and the other insets are border widths; all geometry below
            // is derived from them.
            Padding paddingBorder = GetNonClientInsets();
            
            // Find images to use for this style
            Image caption = IsActive ? _captionActive[_schemeIndex] : _captionInactive[_schemeIndex];

            // Find style colors to use for painting
            Color colorCaptionActive = IsActive ? _colorsLightBlue[_schemeIndex] : _colorsDarkBlue[_schemeIndex];

            // Each color is chosen from a palette array by active state and scheme index. The
            // fills below use them from the outermost ring inward, and colorCaptionActive colors
            // the caption text.
            Color colorBorderDark = IsActive ? _colorsLightMetro[_schemeIndex] : _colorsDarkMetro[_schemeIndex];

            Color colorBorderLight = IsActive ? _borderDarkBlue[_schemeIndex] : _borderLightBlue[_schemeIndex];

            Color colorCaptionInactive = IsActive ? _borderLight[_schemeIndex] : _borderDark[_schemeIndex];

            Color colorBorderInactive = IsActive ? _borderDarkBlue[_schemeIndex] : _borderSilver[_schemeIndex];

            // Position the caption buttons and find the space they need
            int iconWidthGapOrTextAreaOffset = LayoutButtons(clientRectangle);

            // Minimized windows skip the border rings, the status strip and the outline; they get
            // only the caption bitmap, in the else branch.
            if (GetWindowState() != FormWindowState.Minimized)
            {
                using (SolidBrush darkBorder = new SolidBrush(colorBorderDark))
                {
                    using (SolidBrush lightBorder = new SolidBrush(colorBorderLight), lightCaption = new SolidBrush(colorCaptionInactive))
                    {
                        using (SolidBrush darkBorderInactive = new SolidBrush(colorBorderInactive))
                        {
                            // Four nested fills below the caption build a layered border. Each is
                            // inset one more pixel on the left and right, and its bottom is raised
                            // by the same count but never by more than the bottom inset. With
                            // Bottom 4 the rings step up 0, 1, 2 and 3 pixels; with Bottom 0 all
                            // four reach the same bottom, so only the side rings show.
                            g.FillRectangle(darkBorder,
                                            clientRectangle.Left,
                                            clientRectangle.Top + paddingBorder.Top,
                                            clientRectangle.Width,
                                            clientRectangle.Height - paddingBorder.Top);

                            g.FillRectangle(lightBorder,
                                            clientRectangle.Left + 1,
                                            clientRectangle.Top + paddingBorder.Top,
                                            clientRectangle.Width - 2,
                                            clientRectangle.Height - paddingBorder.Top - Math.Min(1, paddingBorder.Bottom));

                            g.FillRectangle(lightCaption,
                                            clientRectangle.Left + 2,
                                            clientRectangle.Top + paddingBorder.Top,
                                            clientRectangle.Width - 4,
                                            clientRectangle.Height - paddingBorder.Top - Math.Min(2, paddingBorder.Bottom));

                            g.FillRectangle(darkBorderInactive,
                                            clientRectangle.Left + 3,
                                            clientRectangle.Top + paddingBorder.Top,
                                            clientRectangle.Width - 6,
                                            clientRectangle.Height - paddingBorder.Top - Math.Min(3, paddingBorder.Bottom));

                            // Are we drawing the status strip?
                            if ((_drawStatusStrip) && (_statusStrip != null) && (_statusStripBlankOfficeOrMetro != null) &&
                                (_statusStrip.RenderMode == ToolStripRenderMode.ManagerRenderMode))
                            {
                                // Work out how to process each renderer
                                Padding paddingBorderNew = GetNonClientInsets();
                                // The extension is painted only for a visible, bottom-docked strip
                                // in ManagerRenderMode, because it is drawn with
                                // ToolStripManager.Renderer to match the strip itself.
                                ToolStripRenderer renderer = ToolStripManager.Renderer;

                                // Position the background fill area
                                _statusStripBlankOfficeOrMetro.Width = Width;
                                // The blank strip spans the window width and is as tall as the
                                // real strip plus the bottom inset, so its background covers the
                                // strip's row and the border beneath it. The top adds the caption
                                // inset to the strip's client Top to get window coordinates; for
                                // example, a strip at client Y 250 under a 30-pixel caption is
                                // painted from window Y 280.
                                _statusStripBlankOfficeOrMetro.Height = _statusStrip.Height + paddingBorderNew.Bottom;
                                int top = _statusStrip.Top + paddingBorderNew.Top;

                                try
                                {
                                    // Pass on our translation to the graphics context
                                    g.TranslateTransform(0, top);

                                    // Ask the standard renderer to paint with the translated origin
                                    renderer.DrawToolStripBorder(new ToolStripRenderEventArgs(g, _statusStripBlankOfficeOrMetro as ToolStrip));
                                    // The renderer paints the blank strip's border and background
                                    // at the translated origin, so the fill lines up under the
                                    // real strip.
                                    renderer.DrawToolStripBackground(new ToolStripRenderEventArgs(g, _statusStripBlankOfficeOrMetro as ToolStrip));
                                }
                                finally 
                                {
                                    // Return the translation back again otherwise it will accumulate
                                    g.TranslateTransform(0, -top);
                                }

                                // Define a path for the border area
                                using (GraphicsPath extendBorder = GetControlBoxDimensionsFor(new Rectangle(clientRectangle.Left,
                                                                                                             top,
                                                                                                             clientRectangle.Width,
                                                                                                             _statusStripBlankOfficeOrMetro.Height - 1)))
                                {
                                    // The outline uses the dark border color and has rounded
                                    // bottom corners and an open top. Its rectangle is one pixel
                                    // shorter than the blank strip, so the bottom line stays
                                    // inside the painted area.
                                    using (Pen borderPen = new Pen(colorBorderDark))
                                    {
                                        using (new SmoothingScope(g))
                                            g.DrawPath(borderPen, extendBorder);
                                    }
                                }
                            }
                        }
                    }
                }

                // Draw the caption background
                g.DrawImage(caption,
                            new Rectangle(clientRectangle.X, clientRectangle.Y, clientRectangle.Width - 1, paddingBorder.Top),
                            new Rectangle(0, 0, 1, caption.Height),
                            GraphicsUnit.Pixel);

                // Define a path for the extended border/caption area
                using (GraphicsPath extendBorder = GetExtendBorderDimensionsSBFor(new Rectangle(clientRectangle.Left,
                                                                                                  clientRectangle.Top,
                                                                                                  clientRectangle.Width,
                                                                                                  paddingBorder.Top)))
                {
                    // The caption outline is an open path along the left, top and right edges of
                    // the caption with rounded top corners, leaving its bottom unstroked.
                    using (Pen borderPen = new Pen(colorBorderDark))
                    {
                        // Draw border for extended area
                        using (new SmoothingScope(g))
                            g.DrawPath(borderPen, extendBorder);
                    }
                }

            }
            else
            {
                // Only a one-pixel-wide column of the caption bitmap is the source, stretched to
                // the destination width and scaled to its height. The normal branch does the same
                // for the caption strip, one pixel narrower than the frame.
                g.DrawImage(caption,
                            clientRectangle,
                            new Rectangle(0, 0, 1, caption.Height),
                            GraphicsUnit.Pixel);
            }

            // From here clientRectangle becomes the caption text band: it starts inside the left
            // border and Left pixels from the top, and its height stops EXTEND_CAPTION above the
            // caption bottom. Example with Left 4, Right 4, Top 30 and a 400-pixel frame: X 4, Y
            // 4, height 24, width 392.
            clientRectangle.X = paddingBorder.Left;
            clientRectangle.Y = paddingBorder.Left;
            clientRectangle.Height = paddingBorder.Top - paddingBorder.Left - EXTEND_CAPTION;
            clientRectangle.Width -= paddingBorder.Horizontal;

            // Draw the icon, if requested
            if (HaveIcon())
            {
                // DrawIcon shifts the band past the icon and narrows it. Continuing the example
                // with a 16x16 small icon: the icon goes at (6, 7), and the band becomes X 24,
                // width 372.
                Rectangle iconRectangle = DrawIcon(ref clientRectangle);

                g.DrawIcon(Icon, iconRectangle);
            }

            // Take off the button area
            clientRectangle.Width -= iconWidthGapOrTextAreaOffset;

            // Do we have any text to draw?
            if (!String.IsNullOrEmpty(Text))
            {
                // The band was narrowed just before by the button width from LayoutButtons; with
                // three 24-pixel buttons that is 74, leaving 298 pixels in the example. Text stays
                // on one line and is trimmed with an ellipsis when it does not fit.
                using (StringFormat format = new StringFormat())
                {
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    format.FormatFlags = StringFormatFlags.NoWrap;

                    // Right-to-left forms align the title to the far edge. Unlike DrawIcon, this
                    // needs only RightToLeft and not RightToLeftLayout.
                    format.Alignment = (RightToLeft == RightToLeft.Yes) ? StringAlignment.Far : StringAlignment.Near;

                    format.LineAlignment = StringAlignment.Center;

                    RectangleF clientRectangleF = new RectangleF(clientRectangle.X, clientRectangle.Y, clientRectangle.Width, clientRectangle.Height);

                    using (SolidBrush fontBrush = new SolidBrush(colorCaptionActive))
                    {
                        using (new TextRenderingScope(g))
                        {
                            // Normalize the text area rather than constantly adjusting to odd values
                            if (clientRectangleF.Height > 16)
                            {
                                // Bands taller than 16 pixels lose a tenth of their height at the
                                // top and at the bottom, with both results truncated to whole
                                // pixels. Example: Y 4 and height 24 give an adjustment of 2.4, so
                                // Y becomes 6 and height 19.
                                float adjustHeight = clientRectangleF.Height / 10.0f;
                                clientRectangleF.Y = (Int32)(clientRectangleF.Y + adjustHeight);
                                clientRectangleF.Height = (Int32)(clientRectangleF.Height - (adjustHeight * 2));
                            }

                            // Calculate size of font based on size of the caption 'bar'
                            float fontSize = ((72f / g.DpiY)) * (((clientRectangleF.Height) / (1.333f)));

                            // Do not draw text if too small
                            if (fontSize > 3.0f)
                            {
                                // The point size converts the band height from pixels to points at
                                // the device's vertical DPI, then divides by 1.333. At 96 DPI a
                                // 19-pixel band gives 0.75 × 19 / 1.333 ≈ 10.7 points. Sizes of 3
                                // points or less are not drawn, and the font is created for each
                                // paint and disposed right after drawing.
                                using (Font captionFont = new Font("Segoe UI", fontSize, FontStyle.Regular))
                                {
                                    g.DrawString(Text, captionFont, fontBrush, clientRectangleF, format);
                                }
                            }
                        }
                    }
                }
            }

            // Finally draw any of the chrome buttons
            for (int index = 0; index < _buttons.Length; index++)
            {
                if (_buttons[index].Visible)
                {
                    // Buttons are drawn last so they sit on top of the caption bitmap and text.
                    // Each receives the native window state so the maximize and minimize buttons
                    // can show their restore glyphs.
                    _buttons[index].DrawButton(g, GetWindowState(), IsActive, _schemeIndex);
                }
            }

        }

        /// <summary>
        /// Updates hover on every button and repaints the frame only if at least one changed. Hover
        /// is frozen while a button is pressed, so moving across another button during a press does
        /// not highlight it.
        /// </summary>
        protected override void OnNonClientMouseMove(Point hitArea)
        {
            bool needPaint = false;

            // Only track when no button is being dragged
            if (_dragButtonIndex == -1)
            {
                // Update view state of all buttons
                for (int index = 0; index < _buttons.Length; index++)
                {
                    needPaint |= _buttons[index].UpdateHoverState(hitArea);
                }
            }

            if (needPaint)
                RefreshNonClient();
        }

        /// <summary>
        /// During a button press, mouse moves arrive here in client coordinates. The point is
        /// shifted by the left and top insets into the window coordinates used by button bounds.
        /// The pressed look then follows whether the pointer is still over that button, so dragging
        /// off releases it visually and dragging back presses it again. Returns true only during
        /// such a press, which consumes the message.
        /// </summary>
        protected override bool OnClientMouseMove(Point hitArea)
        {
            bool needPaint = false;
            bool acceptMessage = false;

            if (_dragButtonIndex >= 0)
            {
                // Ensure correct area is highlighted
                Padding paddingBorder = GetNonClientInsets();
                // Example: insets Left 4, Top 30 turn client point (368, -20) into window point
                // (372, 10), which lies inside a close button at (372, 4, 24, 24).
                hitArea.Y += paddingBorder.Top;
                hitArea.X += paddingBorder.Left;

                // Toggle button state
                bool oldDown = _buttons[_dragButtonIndex].Pressed;
                bool newDown = _buttons[_dragButtonIndex].Bounds.Contains(hitArea);

                if (oldDown != newDown)
                {
                    _buttons[_dragButtonIndex].Pressed = newDown;
                    needPaint = true;
                }

                // Message was accepted
                acceptMessage = true;
            }

            if (needPaint)
                RefreshNonClient();

            return acceptMessage;
        }

        /// <summary>
        /// Starts a press when a non-client left click lands on a visible button: the button is
        /// marked pressed, its index is stored and the frame repaints. The first matching button in
        /// _buttons order wins. Returns false when no button is hit, so other non-client clicks
        /// such as caption drags and edge resizes are not consumed here.
        /// </summary>
        protected override bool OnNcLButtonDown(Point hitArea)
        {
            // Iterate over all buttons
            for (int index = 0; index < _buttons.Length; index++)
            {
                // Should we check for hits on the button?
                if (_buttons[index].Visible)
                {
                    if (_buttons[index].Bounds.Contains(hitArea))
                    {
                        _buttons[index].Pressed = true;

                        // Remember which button is pressed
                        _dragButtonIndex = index;

                        // All mouse messages turn into Non client mouse
                        // events without the following call
                        Capture = true;

                        RefreshNonClient();

                        // Message was accepted
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ends a press started by OnNcLButtonDown. The pressed flag, the capture and
        /// _dragButtonIndex are all cleared before the button's command is sent, so the form is
        /// back in its idle state even if the command closes or resizes it. Only a release over the
        /// same button sends the command; a release elsewhere just recomputes hover from the
        /// release point.
        /// </summary>
        protected override bool OnClientLButtonUp(Point hitArea)
        {
            if (_dragButtonIndex >= 0)
            {
                // The index is copied because _dragButtonIndex is reset to -1 before the button is
                // used again.
                int originalButtonIndex = _dragButtonIndex;

                Padding extendBorderDimensions = GetNonClientInsets();
                // Same client-to-window shift as in OnClientMouseMove.
                hitArea.Y += extendBorderDimensions.Top;
                hitArea.X += extendBorderDimensions.Left;

                // Undo state of the button
                _buttons[_dragButtonIndex].Pressed = false;

                // No more mouse related work
                Capture = false;
                _dragButtonIndex = -1;

                // Is new mouse position object on the button
                if (_buttons[originalButtonIndex].Bounds.Contains(hitArea))
                {
                    // Hover is cleared with a point outside the button before the command runs, so
                    // the button is drawn without its highlight afterwards.
                    hitArea = new Point(-1, -1);

                    _buttons[originalButtonIndex].UpdateHoverState(hitArea);

                    // Perform the action of the button
                    SendSystemCommand(_buttons[originalButtonIndex].GetHitTestValue(this));
                }
                else
                {
                    // The release point, now in window coordinates, decides whether the button
                    // still shows hover.
                    _buttons[originalButtonIndex].UpdateHoverState(hitArea);
                }

                // The command may have closed and disposed the form, so the final repaint is
                // skipped in that case.
                if (!IsDisposed && !Disposing)
                    RefreshNonClient();

                // Returning true consumes the release; false lets it through when no press was in
                // progress.
                return true;
            }

            return false;
        }

        protected override void OnNcMouseLeave()
        {
            // Leaving the non-client area clears hover on every button, but not during a press,
            // where capture keeps the interaction going until release.
            if (_dragButtonIndex == -1)
            {
                bool needPaint = false;

                // Remove hover state from all buttons
                for (int index = 0; index < _buttons.Length; index++)
                {
                    needPaint |= _buttons[index].ResetHover();
                }

                if (needPaint)
                    RefreshNonClient();
            }
        }

        /// <summary>
        /// Applies _style once the window handle exists. It installs a renderer on
        /// ToolStripManager, which all forms in the application share, and chooses the scheme
        /// index. Chrome styling is turned on only for the three schemed styles, and only when
        /// StyleWindowChrome is true; every other style turns it off. Styles missing from the
        /// switch also leave the renderer untouched. Before the handle exists nothing happens,
        /// which is why OnLoad calls this again.
        /// </summary>
        private void SetStyle()
        {
            // Ensure correct renderers are setup to match the style
            if (this.IsHandleCreated)
            {
                bool newApplyToWindow = false;

                // Set appropriate renderer and remember which scheme to use
                switch (_style)
                {
                    case VisualStyle.Button2:
                        if (_applyToToolStrips)
                            ToolStripManager.Renderer = new Office2003Renderer();
                        break;
                    case VisualStyle.IDE2005:
                        if (_applyToToolStrips)
                            ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new ProfessionalColorTable() { UseSystemColors = true });
                        break;
                    case VisualStyle.MenuItem:
                        if (_applyToToolStrips)
                        {
                            // OS major version 6 or later gets a professional renderer on system
                            // colors; older systems fall back to the manager's Professional render
                            // mode instead of a renderer object.
                            if (Environment.OSVersion.Version.Major >= 6)
                                ToolStripManager.Renderer = new ToolStripProfessionalRenderer(new ProfessionalColorTable() { UseSystemColors = true });
                            else
                                ToolStripManager.RenderMode = ToolStripManagerRenderMode.Professional;
                        }
                        break;
                    case VisualStyle.Office2007Blue:
                        if (_applyToToolStrips)
                            ToolStripManager.Renderer = new ItemPainter(ColorScheme2.Blue);
                        newApplyToWindow = StyleWindowChrome;
                        // Scheme indexes 0, 1 and 2 match the order of entries in every per-scheme
                        // image and palette array.
                        _schemeIndex = 0;
                        break;
                    case VisualStyle.Office2007Silver:
                        if (_applyToToolStrips)
                            ToolStripManager.Renderer = new ItemPainter(ColorScheme2.Silver);
                        newApplyToWindow = StyleWindowChrome;
                        _schemeIndex = 1;
                        break;
                    case VisualStyle.Office2007Black:
                        if (_applyToToolStrips)
                            ToolStripManager.Renderer = new ItemPainter(ColorScheme2.Black);
                        newApplyToWindow = StyleWindowChrome;
                        _schemeIndex = 2;
                        break;
                }

                // Will the window chrome need to be redone
                if (VisualStylesApplied != newApplyToWindow)
                    VisualStylesApplied = newApplyToWindow;

                // Repaint ourself to display new border images
                if ((Created) && (!IsDisposed) && (!Disposing))
                    RefreshNonClient();
            }
        }

        /// <summary>
        /// Builds the window outline used for the region. Without a drawn status strip it returns
        /// the caption path, whose open bottom fills as a straight edge with square bottom corners.
        /// With a bottom status strip it traces a closed loop with all four corners rounded in
        /// small fixed pixel steps.
        /// </summary>
        private GraphicsPath GetExtendBorderDimensionsSB(Rectangle rect)
        {
            // Without a status strip only the top corners are rounded
            if (!DrawStatusStrip)
                return GetExtendBorderDimensionsSBFor(rect);

            GraphicsPath path = new GraphicsPath();
            // The path starts on the left edge near the bottom and climbs to the rounded top-left
            // corner. It crosses the top and descends the right side, then rounds the bottom-right
            // and bottom-left corners before returning up the left edge.
            path.AddLine(rect.Left, rect.Bottom - 5, rect.Left, rect.Top + 4);
            path.AddLine(rect.Left, rect.Top + 4, rect.Left + 1, rect.Top + 2);
            path.AddLine(rect.Left + 1, rect.Top + 2, rect.Left + 2, rect.Top + 1);
            path.AddLine(rect.Left + 2, rect.Top + 1, rect.Left + 4, rect.Top);
            path.AddLine(rect.Left + 4, rect.Top, rect.Right - 5, rect.Top);
            path.AddLine(rect.Right - 5, rect.Top, rect.Right - 3, rect.Top + 1);
            path.AddLine(rect.Right - 3, rect.Top + 1, rect.Right - 2, rect.Top + 2);
            path.AddLine(rect.Right - 2, rect.Top + 2, rect.Right - 1, rect.Top + 4);
            path.AddLine(rect.Right - 1, rect.Top + 4, rect.Right - 1, rect.Bottom - 6);
            path.AddLine(rect.Right - 1, rect.Bottom - 6, rect.Right - 2, rect.Bottom - 5);
            path.AddLine(rect.Right - 2, rect.Bottom - 5, rect.Right - 3, rect.Bottom - 3);
            path.AddLine(rect.Right - 3, rect.Bottom - 3, rect.Right - 6, rect.Bottom - 1);
            path.AddLine(rect.Right - 6, rect.Bottom - 1, rect.Left + 4, rect.Bottom - 2);
            path.AddLine(rect.Left + 4, rect.Bottom - 2, rect.Left + 2, rect.Bottom - 3);
            path.AddLine(rect.Left + 2, rect.Bottom - 3, rect.Left + 1, rect.Bottom - 4);
            path.AddLine(rect.Left + 1, rect.Bottom - 4, rect.Left, rect.Bottom - 6);
            path.AddLine(rect.Left, rect.Bottom - 6, rect.Left, rect.Top + 4);

            return path;
        }

        /// <summary>
        /// Returns the region for the current size, or null for borderless forms so no region is
        /// applied, and records the native window state in _windowState. A maximized window gets a
        /// plain rectangle that cuts off the border: with insets of 8 on every side, a 1000x700
        /// window gets the region (8, 8, 984, 684). Other states use the rounded outline.
        /// </summary>
        private Region GetControlBoxDimensions(Rectangle rect)
        {
            // Don't add a region if no borders
            if (FormBorderStyle == FormBorderStyle.None)
                return null;
            
            _windowState = GetWindowState();

            // If maximized then just use a simple rectangle region
            if (GetWindowState() == FormWindowState.Maximized)
            {
                Padding paddingBorder = GetNonClientInsets();
                Rectangle rectangleMax = new Rectangle(paddingBorder.Left, paddingBorder.Left, Width - (paddingBorder.Horizontal), Height - paddingBorder.Left - paddingBorder.Bottom);
                Region regionMax = new Region(rectangleMax);
                return regionMax;
            }
            
            // Deflate for border area corners
            rect.Width += 1;
            rect.Height += 1;

            return new Region(GetExtendBorderDimensionsSB(rect));
        }

        /// <summary>
        /// Swaps the form's region, disposing the previous one only after the new one is assigned
        /// so the form never holds a disposed region. The caller hands over ownership of the region
        /// it passes in.
        /// </summary>
        private void SetRegion(Region region)
        {
            // Save existing clipping region
            Region saveRegion = Region;

            // Set new clipping region
            Region = region;

            // If there is an existing region then dispose it
            if (saveRegion != null)
                saveRegion.Dispose();
        }

        /// <summary>
        /// Positions the visible caption buttons and returns the width they take from the caption
        /// text band. Buttons are square, sized to the caption height minus the left inset and
        /// EXTEND_CAPTION, and sit on a row ending EXTEND_CAPTION above the caption bottom.
        /// Example: insets Left 4, Right 4, Top 30 and a 400-pixel rectangle give size 24 and Y 4.
        /// In left-to-right layout, close sits at X 372, maximize at 348 and minimize at 324, and
        /// the result is 72 + 2 = 74.
        /// </summary>
        private int LayoutButtons(Rectangle rectangle)
        {
            // Prefer right to left presentations
            bool rtlLayout = (RightToLeft == RightToLeft.Yes && RightToLeftLayout);

            Padding paddingBorder = GetNonClientInsets();

            // Buttons are square and fill the caption height
            _buttonSize = paddingBorder.Top - paddingBorder.Left - EXTEND_CAPTION;

            int drawAtX = rtlLayout ? paddingBorder.Left : rectangle.Right - paddingBorder.Right - _buttonSize;
            int drawAtY = paddingBorder.Top - EXTEND_CAPTION - _buttonSize;

            // Width we need for drawing the buttons
            int widthButtonArea = 0;

            for (int index = 0; index < _buttons.Length; index++)
            {
                // Visibility is recomputed from the form's current settings on every layout, so
                // hidden buttons take no space and the next visible button closes the gap.
                _buttons[index].UpdateVisibility(this);

                if (_buttons[index].Visible)
                {
                    _buttons[index].Bounds = new Rectangle(drawAtX, drawAtY, _buttonSize, _buttonSize);

                    if (rtlLayout)
                        drawAtX += _buttonSize;
                    else
                        drawAtX -= _buttonSize;

                    widthButtonArea += _buttonSize;
                }
            }

            // The extra EXTEND_CAPTION gap is added only when at least one button is visible; with
            // none, the text band keeps its full width.
            if (widthButtonArea > 0)
                widthButtonArea += EXTEND_CAPTION;

            return widthButtonArea;
        }

        /// <summary>
        /// Reads the minimized and maximized bits from the native window style rather than the
        /// Form.WindowState property, so it needs a created handle. Minimized is checked first, so
        /// a style with both bits set reports Minimized.
        /// </summary>
        private FormWindowState GetWindowState()
        {
            uint style = NativeMethods.GetWindowLong(this.Handle, GWL_STYLE);

            if ((style & WS_MINIMIZE) != 0)
                return FormWindowState.Minimized;

            if ((style & WS_MAXIMIZE) != 0)
                return FormWindowState.Maximized;

            return FormWindowState.Normal;
        }

        /// <summary>
        /// An icon is shown only when ShowIcon, a non-null Icon and ControlBox all hold, and only
        /// with the single, 3D or sizable border. Dialog, tool window and borderless frames never
        /// show it, so they also never report HTSYSMENU.
        /// </summary>
        private bool HaveIcon()
        {
            if (ShowIcon && (Icon != null) && ControlBox)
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
        /// Computes where the small icon goes inside the given band and narrows the band by the
        /// icon width plus a gap on each side. The icon is centered vertically and then raised one
        /// pixel. In left-to-right layout the band's X also moves right past the icon; in mirrored
        /// layout the icon sits at the right end and only the width shrinks.
        /// </summary>
        private Rectangle DrawIcon(ref Rectangle rectangle)
        {
            Rectangle iconPosition;

            // Calculate size of icon to draw
            Size drawSize = SystemInformation.SmallIconSize;

            // Position in caption area
            int drawAtY = ((rectangle.Height - drawSize.Height) / 2) - 1;

            // Calculate total width we need
            int requiredWidth = drawSize.Width + (GAP_SMALL_ICON_TEXT * 2);

            if (RightToLeft == RightToLeft.Yes && RightToLeftLayout)
            {
                iconPosition = new Rectangle(rectangle.Right - drawSize.Width - GAP_SMALL_ICON_TEXT,
                                    rectangle.Y + drawAtY, drawSize.Width, drawSize.Height);
            }
            else
            {
                iconPosition = new Rectangle(rectangle.X + GAP_SMALL_ICON_TEXT, rectangle.Y + drawAtY, drawSize.Width, drawSize.Height);

                rectangle.X += requiredWidth;
            }

            // Reduce size to fit
            rectangle.Width -= requiredWidth;

            return iconPosition;
        }

        private int StatusStripHeight()
        {
            if (DrawStatusStrip)
                return _statusStrip.Height;

            return 0;
        }

        /// <summary>
        /// True only for a tracked strip that is visible and docked to the bottom; the border
        /// extension and the rounded bottom of the region depend on it.
        /// </summary>
        private bool DrawStatusStrip
        {
            get { return (_statusStrip != null) && _statusStrip.Visible && (_statusStrip.Dock == DockStyle.Bottom); }
        }

        /// <summary>
        /// Detaching with new delegate instances works because delegates compare by target and
        /// method, so the handlers added in OnControlAdded are removed.
        /// </summary>
        private void RemoveStatusStripEvents()
        {
            // Remove from event if we already has a reference
            if (_statusStrip != null)
            {
                _statusStrip.VisibleChanged -= new EventHandler(OnStatusStripVisibleChanged);
                _statusStrip.DockChanged -= new EventHandler(OnStatusStripDockChanged);
                _statusStrip = null;
            }
        }

        /// <summary>
        /// Compares against the snapshot from the last paint, so only a change that adds or removes
        /// the border extension recomputes the frame. For example, redocking a drawn strip from
        /// Bottom to Top triggers it.
        /// </summary>
        private void OnStatusStripDockChanged(object sender, EventArgs e)
        {
            // We only need to resize if the dock style changed
            if (_drawStatusStrip != DrawStatusStrip)
                ApplyFrameChange();
        }

        /// <summary>
        /// Same check as for dock changes; hiding a bottom strip that was being drawn triggers a
        /// frame change.
        /// </summary>
        private void OnStatusStripVisibleChanged(object sender, EventArgs e)
        {
            // We only need to resize if the visiblity changed
            if (_drawStatusStrip != DrawStatusStrip)
                ApplyFrameChange();
        }

        /// <summary>
        /// Traces the left, top and right edges of a rectangle as one open figure, rounding the two
        /// top corners with short diagonal steps. PaintNonClientFrame strokes it as the caption
        /// outline; filled as a region, it closes with a straight bottom edge.
        /// </summary>
        private GraphicsPath GetExtendBorderDimensionsSBFor(Rectangle rect)
        {
            // Create a new clipping region
            GraphicsPath path = new GraphicsPath();
            path.AddLine(rect.Left, rect.Bottom - 1, rect.Left, rect.Top + 4);
            path.AddLine(rect.Left, rect.Top + 4, rect.Left + 1, rect.Top + 2);
            path.AddLine(rect.Left + 1, rect.Top + 2, rect.Left + 2, rect.Top + 1);
            path.AddLine(rect.Left + 2, rect.Top + 1, rect.Left + 4, rect.Top);
            path.AddLine(rect.Left + 4, rect.Top, rect.Right - 5, rect.Top);
            path.AddLine(rect.Right - 5, rect.Top, rect.Right - 3, rect.Top + 1);
            path.AddLine(rect.Right - 3, rect.Top + 1, rect.Right - 2, rect.Top + 2);
            path.AddLine(rect.Right - 2, rect.Top + 2, rect.Right - 1, rect.Top + 4);
            path.AddLine(rect.Right - 1, rect.Top + 4, rect.Right - 1, rect.Bottom - 1);

            return path;
        }

        /// <summary>
        /// Mirror of the caption path: the left, bottom and right edges with rounded bottom corners
        /// and an open top, used to outline the status strip extension.
        /// </summary>
        private GraphicsPath GetControlBoxDimensionsFor(Rectangle rect)
        {
            // Create a new clipping region
            GraphicsPath path = new GraphicsPath();
            path.AddLine(rect.Left, rect.Top, rect.Left, rect.Bottom - 4);
            path.AddLine(rect.Left, rect.Bottom - 4, rect.Left + 1, rect.Bottom - 2);
            path.AddLine(rect.Left + 1, rect.Bottom - 2, rect.Left + 2, rect.Bottom - 1);
            path.AddLine(rect.Left + 2, rect.Bottom - 1, rect.Left + 4, rect.Bottom);
            path.AddLine(rect.Left + 4, rect.Bottom, rect.Right - 5, rect.Bottom);
            path.AddLine(rect.Right - 5, rect.Bottom, rect.Right - 3, rect.Bottom - 1);
            path.AddLine(rect.Right - 3, rect.Bottom - 1, rect.Right - 2, rect.Bottom - 2);
            path.AddLine(rect.Right - 2, rect.Bottom - 2, rect.Right - 1, rect.Bottom - 4);
            path.AddLine(rect.Right - 1, rect.Bottom - 4, rect.Right - 1, rect.Top);

            return path;
        }

        /// <summary>
        /// Holds shared state and drawing for one caption button. Its bounds are set by
        /// LayoutButtons, its visibility by subclasses from form settings, and its hover and
        /// pressed flags by the form's mouse handlers. Subclasses supply the hit-test code, the
        /// system command and, for maximize and minimize, the restore glyphs.
        /// </summary>
        private abstract class CaptionButton
        {
            /// <summary>
            /// One ImageAttributes shared by every button of every form; DrawButton passes it to
            /// each image draw.
            /// </summary>
            private static ImageAttributes _remapMagenta;

            private Image[] _activeImages;
            private Image[] _activeTrackingImages;
            private Image[] _activePressedImages;
            private Image[] _inactiveImages;
            private Image[] _trackingImages;
            private Image[] _pressedImages;
            private Image[] _trackingSmallImages;
            private Image[] _pressedSmallImages;
            private Rectangle _bounds;
            private bool _visible;
            private bool _hover;
            private bool _pressed;

            public abstract void UpdateVisibility(Form form);

            public abstract IntPtr HitTestCode { get; }

            public abstract CaptionHitTest GetHitTestValue(Form form);

            static CaptionButton()
            {
                // Magenta in the bitmaps is drawn as transparent
                ColorMap colorMap = new ColorMap();
                colorMap.OldColor = Color.Magenta;
                colorMap.NewColor = Color.Transparent;

                _remapMagenta = new ImageAttributes();
                _remapMagenta.SetRemapTable(new ColorMap[] { colorMap });
            }

            /// <summary>
            /// The arrays are stored by reference, so all buttons of all forms share the static
            /// bitmaps; this class does not dispose them.
            /// </summary>
            public CaptionButton(Image[] active, Image[] activeTracking, Image[] activePressed, Image[] inactive,
                                 Image[] tracking, Image[] pressed, Image[] trackingSmall, Image[] pressedSmall)
            {
                _activeImages = active;
                _activeTrackingImages = activeTracking;
                _activePressedImages = activePressed;
                _inactiveImages = inactive;
                _trackingImages = tracking;
                _pressedImages = pressed;
                _trackingSmallImages = trackingSmall;
                _pressedSmallImages = pressedSmall;
            }

            public Rectangle Bounds
            {
                get { return _bounds; }
                set { _bounds = value; }
            }

            public bool Visible
            {
                get { return _visible; }

                protected set
                {
                    _visible = value;

                    // A hidden button cannot be hovered
                    if (!_visible)
                        _hover = false;
                }
            }

            public bool Pressed
            {
                get { return _pressed; }
                set { _pressed = value; }
            }

            /// <summary>
            /// Returns true only when hover changed, so callers can combine the results and repaint
            /// once. A hidden button never hovers.
            /// </summary>
            public bool UpdateHoverState(Point hitArea)
            {
                bool hover = Visible && _bounds.Contains(hitArea);

                if (_hover != hover)
                {
                    _hover = hover;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Returns whether hover was on, which tells the caller a repaint is needed.
            /// </summary>
            public bool ResetHover()
            {
                if (_hover)
                {
                    _hover = false;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Draws the hover background, if any, stretched to the button bounds, then the glyph
            /// centered at its natural size. Buttons taller than 16 pixels use the large
            /// backgrounds and smaller ones the small set; the pressed variant is chosen by the
            /// pressed flag.
            /// </summary>
            public void DrawButton(Graphics g, FormWindowState windowState, bool active, int schemeIndex)
            {
                // Draw the hover/pressed background
                if (_hover)
                {
                    Image background;

                    if (_bounds.Height > 16)
                        background = _pressed ? _pressedImages[schemeIndex] : _trackingImages[schemeIndex];
                    else
                        background = _pressed ? _pressedSmallImages[schemeIndex] : _trackingSmallImages[schemeIndex];

                    g.DrawImage(background, _bounds, 0, 0, background.Width, background.Height, GraphicsUnit.Pixel, _remapMagenta);
                }

                // Draw the glyph centered in the button
                Image image = SelectImage(windowState, active, _hover, _pressed, schemeIndex);
                // Centering example: bounds (372, 4, 24, 24) and a 9x9 glyph leave 15 spare pixels
                // each way. X becomes 372 + 7 = 379 and Y becomes 4 + (15 - 7) = 12, so the odd
                // pixel goes above the glyph.
                int drawAtX = _bounds.X + (_bounds.Width - image.Width) / 2;
                int spareHeight = _bounds.Height - image.Height;
                int drawAtY = _bounds.Y + (spareHeight - spareHeight / 2);

                g.DrawImage(image, new Rectangle(drawAtX, drawAtY, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, _remapMagenta);
            }

            /// <summary>
            /// While hovered, returns the pressed or tracking glyph from the active set regardless
            /// of the form's activity; otherwise returns the active or inactive glyph. The pressed
            /// check reads the button's own Pressed flag.
            /// </summary>
            protected virtual Image SelectImage(FormWindowState windowState, bool active, bool hover, bool pressed, int schemeIndex)
            {
                if (hover)
                {
                    if (Pressed)
                        return _activePressedImages[schemeIndex];

                    return _activeTrackingImages[schemeIndex];
                }

                if (active)
                    return _activeImages[schemeIndex];

                return _inactiveImages[schemeIndex];
            }
        }

        /// <summary>
        /// Always reports HTCLOSE and the close command.
        /// </summary>
        private class CloseButton : CaptionButton
        {
            public CloseButton(Image[] active, Image[] activeTracking, Image[] activePressed, Image[] inactive,
                               Image[] tracking, Image[] pressed, Image[] trackingSmall, Image[] pressedSmall)
                : base(active, activeTracking, activePressed, inactive, tracking, pressed, trackingSmall, pressedSmall)
            {
            }

            /// <summary>
            /// The close button shows whenever the form has a control box and any border.
            /// </summary>
            public override void UpdateVisibility(Form form)
            {
                bool visible = false;

                if (form.ControlBox && (form.FormBorderStyle != FormBorderStyle.None))
                    visible = true;

                Visible = visible;
            }

            public override IntPtr HitTestCode
            {
                get { return (IntPtr)HTCLOSE; }
            }

            public override CaptionHitTest GetHitTestValue(Form form)
            {
                return CaptionHitTest.Close;
            }
        }

        /// <summary>
        /// Switches between minimize and restore glyphs and commands depending on the window state.
        /// </summary>
        private class MinimizeButton : CaptionButton
        {
            /// <summary>
            /// Restore glyph sets used only while the native window state is minimized.
            /// </summary>
            private Image[] _restoreActiveImages;
            private Image[] _restoreActiveTrackingImages;
            private Image[] _restoreActivePressedImages;
            private Image[] _restoreInactiveImages;

            public MinimizeButton(Image[] active, Image[] restoreActive, Image[] activeTracking, Image[] restoreActiveTracking,
                                  Image[] activePressed, Image[] restoreActivePressed, Image[] inactive, Image[] restoreInactive,
                                  Image[] tracking, Image[] pressed, Image[] trackingSmall, Image[] pressedSmall)
                : base(active, activeTracking, activePressed, inactive, tracking, pressed, trackingSmall, pressedSmall)
            {
                _restoreActiveImages = restoreActive;
                _restoreActiveTrackingImages = restoreActiveTracking;
                _restoreActivePressedImages = restoreActivePressed;
                _restoreInactiveImages = restoreInactive;
            }

            /// <summary>
            /// Minimize and maximize need ControlBox and their own box flag, and appear only with
            /// the four standard border styles, so tool windows and borderless forms hide them.
            /// </summary>
            public override void UpdateVisibility(Form form)
            {
                bool visible = false;

                if (form.ControlBox && form.MinimizeBox)
                {
                    if ((form.FormBorderStyle == FormBorderStyle.Sizable) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedSingle) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedDialog) ||
                        (form.FormBorderStyle == FormBorderStyle.Fixed3D))
                        visible = true;
                }

                Visible = visible;
            }

            public override IntPtr HitTestCode
            {
                get { return (IntPtr)HTMINBUTTON; }
            }

            /// <summary>
            /// Chosen from Form.WindowState at release time: a minimized form is restored, and any
            /// other state is minimized.
            /// </summary>
            public override CaptionHitTest GetHitTestValue(Form form)
            {
                if (form.WindowState == FormWindowState.Minimized)
                    return CaptionHitTest.Restore;

                return CaptionHitTest.Minimize;
            }

            /// <summary>
            /// In the minimized native state the restore glyph set replaces the minimize glyphs,
            /// with the same hover, pressed and active rules as the base.
            /// </summary>
            protected override Image SelectImage(FormWindowState windowState, bool active, bool hover, bool pressed, int schemeIndex)
            {
                // When minimized the button shows the restore glyph
                if (windowState == FormWindowState.Minimized)
                {
                    if (hover)
                    {
                        if (Pressed)
                            return _restoreActivePressedImages[schemeIndex];

                        return _restoreActiveTrackingImages[schemeIndex];
                    }

                    if (active)
                        return _restoreActiveImages[schemeIndex];

                    return _restoreInactiveImages[schemeIndex];
                }

                return base.SelectImage(windowState, active, hover, pressed, schemeIndex);
            }
        }

        /// <summary>
        /// Switches between maximize and restore glyphs and commands depending on the window state.
        /// </summary>
        private class MaximizeButton : CaptionButton
        {
            /// <summary>
            /// Restore glyph sets used only while the native window state is maximized.
            /// </summary>
            private Image[] _restoreActiveImages;
            private Image[] _restoreActiveTrackingImages;
            private Image[] _restoreActivePressedImages;
            private Image[] _restoreInactiveImages;

            public MaximizeButton(Image[] active, Image[] restoreActive, Image[] activeTracking, Image[] restoreActiveTracking,
                                  Image[] activePressed, Image[] restoreActivePressed, Image[] inactive, Image[] restoreInactive,
                                  Image[] tracking, Image[] pressed, Image[] trackingSmall, Image[] pressedSmall)
                : base(active, activeTracking, activePressed, inactive, tracking, pressed, trackingSmall, pressedSmall)
            {
                _restoreActiveImages = restoreActive;
                _restoreActiveTrackingImages = restoreActiveTracking;
                _restoreActivePressedImages = restoreActivePressed;
                _restoreInactiveImages = restoreInactive;
            }

            public override void UpdateVisibility(Form form)
            {
                bool visible = false;

                if (form.ControlBox && form.MaximizeBox)
                {
                    if ((form.FormBorderStyle == FormBorderStyle.Sizable) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedSingle) ||
                        (form.FormBorderStyle == FormBorderStyle.FixedDialog) ||
                        (form.FormBorderStyle == FormBorderStyle.Fixed3D))
                        visible = true;
                }

                Visible = visible;
            }

            public override IntPtr HitTestCode
            {
                get { return (IntPtr)HTMAXBUTTON; }
            }

            /// <summary>
            /// A maximized form is restored and any other form is maximized; SelectImage below
            /// swaps in the matching glyphs.
            /// </summary>
            public override CaptionHitTest GetHitTestValue(Form form)
            {
                if (form.WindowState == FormWindowState.Maximized)
                    return CaptionHitTest.Restore;

                return CaptionHitTest.Maximize;
            }

            /// <summary>
            /// Same rule for the maximized state: the restore glyphs replace the maximize glyphs,
            /// and all other states fall back to the base selection.
            /// </summary>
            protected override Image SelectImage(FormWindowState windowState, bool active, bool hover, bool pressed, int schemeIndex)
            {
                // When maximized the button shows the restore glyph
                if (windowState == FormWindowState.Maximized)
                {
                    if (hover)
                    {
                        if (Pressed)
                            return _restoreActivePressedImages[schemeIndex];

                        return _restoreActiveTrackingImages[schemeIndex];
                    }

                    if (active)
                        return _restoreActiveImages[schemeIndex];

                    return _restoreInactiveImages[schemeIndex];
                }

                return base.SelectImage(windowState, active, hover, pressed, schemeIndex);
            }
        }
    }
}

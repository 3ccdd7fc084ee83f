/*
 * Implements a custom-drawn Windows Forms tree control whose look is driven by a large set of
 * per-instance colours, pens, brushes, fonts and layout numbers held in fields. A static
 * constructor loads one strip of 13 by 13 indicator images that every instance shares. The
 * instance constructor turns on full user painting with double buffering and creates theme hosts,
 * a brush cache, the node collection and four idle UI timers. It then wires theme, indent and
 * system preference changes to handlers and runs a fixed chain of Reset calls that sets the
 * defaults. A long list of change events, several of them hiding same-named Control events, lets
 * callers observe property changes.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.ComponentModel;
using System.Windows.Forms.ComponentModel.Com2Interop;
using System.Collections;
using Microsoft.Win32;
using App.Ui.Styling;

namespace App.Ui.Controls
{
	// ToolboxBitmap makes the designer toolbox look up an icon resource keyed by this type, and
	// DefaultProperty names the property the property grid selects first when the control is
	// picked in the designer.
	[ToolboxBitmap(typeof(GroupTreeView))]
	[DefaultProperty("ViewControllers")]
#region Class GroupTreeView
	internal partial class GroupTreeView: System.Windows.Forms.Control
	{
		#region Constants
		private const int DefaultWidth = 120;
		/// <summary>
		/// IndicatorWidth and IndicatorHeight also give the 13 by 13 size passed to the loader in
		/// the static constructor.
		/// </summary>
		private const int IndicatorWidth = 13;
		private const int IndicatorHeight = 13;
		private const int DefaultItemHeight = 15;
		#endregion

		#region Instance variables
		/// <summary>
		/// Static, so a single ImageList is shared by all instances and loaded once, unlike the
		/// per-instance fields below, which are set up again for each control created.
		/// </summary>
		private static ImageList indicatorImages;
		private bool drawBorder;
		private Size borderSize;
		private Color borderColor;
		private FrameStyle frameStyle;
		private Border3DStyle border3DStyle;
		private IndentSettings indentSettings;
		private ButtonBorderStyle buttonBorderStyle;
		private SizeMode lineSizeMode;
		private bool linesVisible;
		private int lineWidth;
		private int lineIndent;
		private int lineOffset;
		private Color lineColor;
		private Color lineAltColor;
		private Color lineHotColor;
		private Color lineShadowColor;
		private LineStyle lineStyle;
		/// <summary>
		/// Pens and brushes are cached next to the colours they are built from; GDI+ Pen and Brush
		/// objects hold native handles and are IDisposable.
		/// </summary>
		private Pen linePen;
		private Pen lineAltPen;
		private Pen lineHotPen;
		private Brush lineBrush;
		private Alignment boxAlignment;
		private Alignment checkAlignment;
		private BoxKind checkStyle;
		private SizeMode boxSizeMode;
		private int boxWidth;
		private int boxHeight;
		private int boxIndent;
		private int boxOffset;
		private Color boxBorderColor;
		private Color boxInsideColor;
		private Color boxSignColor;
		private Color checkBorderColor;
		private Color checkInsideColor;
		private Color checkInsideHotColor;
		private Color checkTickColor;
		private Pen boxBorderPen;
		private Pen checkBorderPen;
		private Brush boxInsideBrush;
		private Brush boxSignBrush;
		private Brush checkInsideBrush;
		private Brush checkInsideHotBrush;
		private Brush checkTickBrush;
		private Brush checkTickHotBrush;
		private Brush checkMixedBrush;
		private Point mousePoint;
		private Panel cornerPanel;
		private VScrollBar verticalScrollBar;
		private HScrollBar horizontalScrollBar;
		private bool verticalScrollShown;
		private bool horizontalScrollShown;
		private bool verticalScrollEnabled;
		private bool horizontalScrollEnabled;
		private int verticalOffset;
		private int horizontalOffset;
		private int verticalSmallChange;
		private int horizontalSmallChange;
		private ConnectorKind verticalScrollMode;
		private ConnectorKind horizontalScrollMode;
		private IndentMode scrollGranularity;
		private ImageList imageList;
		private int imageIndex;
		private int selectedImageIndex;
		private int itemHeight;
		private int itemWidth;
		private Font groupFont;
		private bool groupFontDefault;
		private bool groupNodesVisible;
		private bool groupAutoEdges;
		private bool groupHotTrack;
		private bool groupImageBox;
		private bool groupArrows;
		private bool groupUseHotFont;
		private bool groupHotFontStyleUsed;
		private bool groupSelectedFontStyleUsed;
		private bool groupSingleLine;
		private int groupIndent;
		private int groupImageBoxWidth;
		private int groupImageBoxGap;
		private int groupCornerWidth;
		private int groupCornerHeight;
		private Color groupBackColor;
		private Color groupForeColor;
		private Color groupLineColor;
		private Color groupHotBackColor;
		private Color groupHotForeColor;
		private Color groupSelectedBackColor;
		private Color groupSelectedForeColor;
		private Color groupSelectedInactiveBackColor;
		private IconAlignment groupColoring;
		private FontStyle groupHotFontStyle;
		private FontStyle groupSelectedFontStyle;
		private ScrollMode groupBorders;
		private BorderStyle3D groupGradientMode;
		private BackgroundPolicy groupBackgroundPolicy;
		private ExpandMode groupClickAction;
		private ExpandMode groupDoubleClickAction;
		private TextRenderingHint groupTextRenderingHint;
		private Pen groupLinePen;
		private int headerIndent;
		private int headerSpacing;
		private bool headerVisible;
		private bool headerHotTrack;
		private bool headerGradient;
		private bool headerUnderline;
		private Color headerBackColor;
		private Color headerForeColor;
		private Color headerLineColor;
		private Color headerGradientColor;
		private BorderStyle3D headerGradientMode;
		private BackgroundPolicy headerBackgroundPolicy;
		private Brush headerBrush;
		private Pen headerPen;
		private TreeViewNode hotNode;
		private TreeViewNode lastHotNode;
		private TreeViewNode focusNode;
		private Point hotPoint;
		private bool hotTracking;
		private bool labelEdit;
		private bool fullRowSelect;
		private bool pathTooltips;
		private bool autoCollapse;
		private bool tooltipsEnabled;
		private bool hotFontStyleUsed;
		private bool selectedFontStyleUsed;
		private bool dragDropEnabled;
		private bool dropHighlight;
		private bool hotUnderline;
		private int nodeIndent;
		private int nodeVerticalGap;
		private int nodeHorizontalGap;
		private string pathSeparator;
		private Color hotForeColor;
		private Color hotBackColor;
		private Color selectedForeColor;
		private Color selectedInactiveBackColor;
		private Color selectedBackColor;
		private ContextMenuStrip nodeContextMenu;
		private ContextMenuStrip spaceContextMenu;
		private PopupMenu toolTip;
		private FontStyle hotFontStyle;
		private FontStyle selectedFontStyle;
		private SortMode indicators;
		private ExpandMode clickAction;
		private ExpandMode doubleClickAction;
		private TextRenderingHint textRenderingHint;
		private Brush hotBackBrush;
		private Brush selectedBackBrush;
		private Brush selectedInactiveBackBrush;
		private Timer tipTimer;
		private bool tipShowing;
		private bool tipPending;
		private TreeViewNode tipNode;
		private TreeViewNode lastTipNode;
		private TextBox editTextBox;
		private Timer editTimer;
		private TreeViewNode editNode;
		private ClickMode selectionMode;
		/// <summary>
		/// These Hashtable fields are non-generic, so keys and values are stored as object and
		/// reads need a cast back to the stored type.
		/// </summary>
		private Hashtable selectedNodes;
		private TreeViewNode anchorNode;
		private bool dragStarted;
		private Timer scrollTimer;
		private Timer hoverExpandTimer;
		private Hashtable dragNodes;
		private DragDropEffects dragEffects;
		private TreeViewNode dropNode;
		private Point dragPoint;
		private int fontHeight;
		private int altFontHeight;
		private Font boldItalicFont;
		private Font boldItalicAltFont;
		private bool mouseDown;
		private bool layoutDirty;
		private bool refreshPending;
		private bool verticalScrollPending;
		private bool horizontalScrollPending;
		private Rectangle dragRectangle;
		private Rectangle innerRectangle;
		private Rectangle nodeRectangle;
		private ArrayList displayNodes;
		private Hashtable nodeSizes;
		private Size totalSize;
		private ViewTabHost treeViewTheme;
		private ViewTabHost buttonTheme;
		private BrushCache registry;
		private NodeCollection nodes;
		private NodeObserver nodeController;
		private NodeObserver defaultNodeController;
		private NodeObserver alternateNodeController;
		private IViewController viewController;
		private IViewController defaultViewController;
		private IViewController layoutViewController;
		private StyleKind viewControllers;
		#endregion

		/// <summary>
		/// Runs once, before the first instance is created or a static member is used; if the
		/// resource load throws, the runtime raises TypeInitializationException and the type stays
		/// unusable for the rest of the application domain.
		/// </summary>
		static GroupTreeView()
		{
			// The Size argument passes the 13 by 13 indicator dimensions, so the constants above
			// and the images in the resource strip must agree.
			indicatorImages = ResourceLoader.LoadBitmapStrip( typeof( GroupTreeView ), "Crownwood.DotNetMagic.Resources.Indicators.bmp", new Size( IndicatorWidth, IndicatorHeight), new Point(0, 0));
		}

		public GroupTreeView()
		{
			ThemeSupport.Initialize();

			// UserPaint with AllPaintingInWmPaint sends all drawing through the paint handler and
			// skips the separate background erase, OptimizedDoubleBuffer draws into an off-screen
			// buffer first, and ResizeRedraw invalidates the whole client area on every resize;
			// together they keep redraws from flickering.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// StandardDoubleClick lets a second click within the system double-click time raise
			// DoubleClick as well as Click.
			SetStyle(ControlStyles.StandardDoubleClick, true);

			// Both theme hosts send ThemeChanged and ThemeClosed to the same OnLayoutRequired
			// handler, so a theme switch or close on either host is handled as one layout request.
			treeViewTheme = new ViewTabHost(this, "TreeView");
			buttonTheme = new ViewTabHost(this, "Button");
			registry = new BrushCache();
			nodes = new NodeCollection(this);

			indentSettings = new IndentSettings();
			// Indent setting changes go to OnVisualStyleChanged, not to the layout handler used
			// for theme events.
			indentSettings.Changed += new EventHandler(OnVisualStyleChanged);

			treeViewTheme.ThemeChanged += new EventHandler(OnLayoutRequired);
			treeViewTheme.ThemeClosed += new EventHandler(OnLayoutRequired);
			buttonTheme.ThemeChanged += new EventHandler(OnLayoutRequired);
			buttonTheme.ThemeClosed += new EventHandler(OnLayoutRequired);

			defaultNodeController = new DefaultAnimator();
			defaultViewController = new DefaultThumbTracker();
			alternateNodeController = new ViewMetrics();
			layoutViewController = new ViewLayoutManager();

			// These are Windows Forms timers: they are created disabled and do nothing until
			// started, and their Tick handlers run on the UI thread, so they can touch the control
			// directly. Intervals are in milliseconds: 1000 for hover expand, 250 for scrolling,
			// 500 each for editing and tooltips.
			hoverExpandTimer = new Timer();
			hoverExpandTimer.Interval = 1000;
			hoverExpandTimer.Tick += new EventHandler(OnHoverExpandTimerTick);

			scrollTimer = new Timer();
			scrollTimer.Interval = 250;
			scrollTimer.Tick += new EventHandler(OnScrollTimerTick);

			editTimer = new Timer();
			editTimer.Interval = 500;
			editTimer.Tick += new EventHandler(OnEditTimerTick);

			tipTimer = new Timer();
			tipTimer.Interval = 500;
			tipTimer.Tick += new EventHandler(OnTipTimerTick);

			CreateInternalControls();

			mousePoint = Point.Empty;
			// The working collections start empty and are allocated before the Reset chain below
			// runs.
			displayNodes = new ArrayList();
			selectedNodes = new Hashtable();
			nodeSizes = new Hashtable();

			// The Reset chain runs last, after every timer, handler, collection and internal
			// control above exists, and puts layout, appearance, images, selection, caption,
			// tooltip and behaviour settings at their defaults.
			ResetFontHeight();
			DisposeBoldItalicFont();
			ResetAltFontHeight();
			DisposeBoldItalicAltFont();
			ResetHoverPoint();
			RefreshLayout();
			ResetAppearance();
			ResetGraphicsCache();
			ResetImageList();
			ResetSelectedIndex();
			ResetFocusedIndex();
			ResetCaption();
			ResetTooltip();
			ResetIconAlignment();
			ResetPathSeparator();
			ResetTriStateCheck();
			ResetTrimming();
			ResetAutoRefresh();
			ResetAutoLayout();
			ResetDoubleBuffer();
			ResetCornerSize();
			ResetCornerRadius();
			ResetUseAnimation();
			ResetAutoScroll();

			// SystemEvents is static and holds a reference to this handler, so the control stays
			// reachable from it until the handler is removed with -=; it fires when the user
			// changes system settings such as colours or fonts.
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		#region Events
		/// <summary>
		/// Category("Property Changed") groups every event below under that heading in the
		/// designer's event list; each is a field-like event that is null until a handler is
		/// attached, so raising one needs a null check.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ActiveViewChanged;

		[Category("Property Changed")]
		public event EventHandler TitleChanged;

		[Category("Property Changed")]
		public event EventHandler IconChanged;

		/// <summary>
		/// The new modifier hides Control.FontChanged instead of overriding it: code that holds
		/// this object as a Control and subscribes gets the base event, while code typed as
		/// GroupTreeView gets this one, and the two keep separate handler lists.
		/// </summary>
		[Category("Property Changed")]
		public new event EventHandler FontChanged;

		[Category("Property Changed")]
		public event EventHandler ColorChanged;

		[Category("Property Changed")]
		public event EventHandler BorderChanged;

		[Category("Property Changed")]
		public event EventHandler SelectionChanged;

		[Category("Property Changed")]
		public event EventHandler ExpandedChanged;

		[Category("Property Changed")]
		public event EventHandler CollapsedChanged;

		[Category("Property Changed")]
		public event EventHandler ImageListChanged;

		[Category("Property Changed")]
		public event EventHandler MenuChanged;

		/// <summary>
		/// SizeChanged, LocationChanged, TextChanged, EnabledChanged, VisibleChanged and
		/// DockChanged are hidden the same way; the base Control keeps raising its own events
		/// independently, and raising these is left to this class.
		/// </summary>
		[Category("Property Changed")]
		public new event EventHandler SizeChanged;

		[Category("Property Changed")]
		public new event EventHandler LocationChanged;

		[Category("Property Changed")]
		public new event EventHandler TextChanged;

		[Category("Property Changed")]
		public new event EventHandler EnabledChanged;

		[Category("Property Changed")]
		public new event EventHandler VisibleChanged;

		[Category("Property Changed")]
		public new event EventHandler DockChanged;

		[Category("Property Changed")]
		public event EventHandler DragChanged;

		[Category("Property Changed")]
		public event EventHandler DropChanged;

		[Category("Property Changed")]
		public event EventHandler ScrollChanged;

		/// <summary>
		/// PaddingChanged, MarginChanged and StyleChanged also hide same-named Control events, with
		/// the same split between base and derived subscribers.
		/// </summary>
		[Category("Property Changed")]
		public new event EventHandler PaddingChanged;

		[Category("Property Changed")]
		public new event EventHandler MarginChanged;

		[Category("Property Changed")]
		public event EventHandler AlignmentChanged;

		[Category("Property Changed")]
		public new event EventHandler StyleChanged;

		[Category("Property Changed")]
		public event EventHandler HeightChanged;

		[Category("Property Changed")]
		public event EventHandler WidthChanged;

		[Category("Property Changed")]
		public event EventHandler CaptionChanged;

		[Category("Property Changed")]
		public event EventHandler TooltipChanged;

		[Category("Property Changed")]
		public event EventHandler ModeChanged;

		[Category("Property Changed")]
		public event EventHandler StateChanged;

		[Category("Property Changed")]
		public event EventHandler LayoutChanged;

		[Category("Property Changed")]
		public event EventHandler OrderChanged;

		[Category("Property Changed")]
		public event EventHandler ContentChanged;

		[Category("Property Changed")]
		public event EventHandler SourceChanged;

		[Category("Property Changed")]
		public event EventHandler TargetChanged;

		[Category("Property Changed")]
		public event EventHandler OpenChanged;

		[Category("Property Changed")]
		public event EventHandler CloseChanged;

		[Category("Property Changed")]
		public event EventHandler FocusChanged;

		/// <summary>
		/// ResizeChanged, MoveChanged and ScrollOffsetChanged are plain new events without the new
		/// modifier, because their names do not clash with Control's Resize, Move or Scroll
		/// members.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ResizeChanged;

		[Category("Property Changed")]
		public event EventHandler MoveChanged;

		[Category("Property Changed")]
		public event EventHandler ScrollOffsetChanged;
		#endregion
	}
#endregion
}

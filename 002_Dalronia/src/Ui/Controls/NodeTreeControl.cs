using System;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Win32;
using Ui.Rendering;

namespace Ui.Controls
{
	[ToolboxBitmap(typeof(NodeTreeControl))]
	[DefaultProperty("ViewControllers")]
	public partial class NodeTreeControl : Control
	{
		// Definitions
		private const int DefaultColumnWidth = 120;
		/// <summary>
		/// These match the 13 by 13 cell size passed when the indicator strip is loaded, so the two
		/// must change together.
		/// </summary>
		private const int IndicatorWidth = 13;
		private const int IndicatorHeight = 13;
		private const int DefaultNodeHeight = 15;

		// Event handlers
		private EventHandler activeViewChanged;
		private EventHandler titleChanged;
		private EventHandler subtitleChanged;
		private EventHandler selectionChanged;
		private EventHandler viewAdded;
		private EventHandler viewRemoved;
		private EventHandler viewMoved;
		private EventHandler tabStyleChanged;
		private EventHandler tabPositionChanged;
		private EventHandler tabFontChanged;
		private EventHandler tabColorChanged;
		private EventHandler tabBorderChanged;
		private EventHandler tabWidthChanged;
		private EventHandler tabHeightChanged;
		private EventHandler tabSpacingChanged;
		private EventHandler themeChanged;
		private EventHandler iconChanged;
		private EventHandler closeButtonVisibleChanged;
		private EventHandler scrollBarsChanged;
		private EventHandler dragStarted;
		private EventHandler dragCompleted;
		private EventHandler dragOver;
		private EventHandler dropChanged;
		private EventHandler hoverChanged;
		private EventHandler focusChanged;
		private EventHandler contextMenuOpened;
		private EventHandler contextMenuClosed;
		private EventHandler layoutChanged;
		private EventHandler sizeChanged;
		private EventHandler paddingChanged;
		private EventHandler marginChanged;
		private EventHandler borderChanged;
		private EventHandler shadowChanged;
		private EventHandler gradientChanged;
		private EventHandler imageChanged;
		private EventHandler textChanged;
		private EventHandler alignmentChanged;
		private EventHandler enabledChanged;
		private EventHandler visibilityChanged;
		private EventHandler scrollChanged;
		private EventHandler selectionModeChanged;
		private EventHandler changedEvent42;
		private EventHandler changedEvent43;
		private EventHandler changedEvent44;
		private EventHandler changedEvent45;
		private EventHandler changedEvent46;
		private EventHandler changedEvent47;
		private EventHandler changedEvent48;
		private EventHandler changedEvent49;
		private EventHandler changedEvent50;
		private EventHandler changedEvent51;
		private EventHandler changedEvent52;
		private EventHandler changedEvent53;
		private EventHandler changedEvent54;
		private EventHandler changedEvent55;
		private EventHandler changedEvent56;
		private EventHandler changedEvent57;
		private EventHandler changedEvent58;
		private EventHandler changedEvent59;
		private EventHandler changedEvent60;
		private EventHandler changedEvent61;
		private EventHandler changedEvent62;
		private EventHandler changedEvent63;
		private EventHandler changedEvent64;
		private EventHandler changedEvent65;
		private EventHandler changedEvent66;
		private EventHandler changedEvent67;
		private EventHandler changedEvent68;
		private EventHandler changedEvent69;
		private EventHandler changedEvent70;
		private EventHandler changedEvent71;
		private EventHandler changedEvent72;
		private EventHandler changedEvent73;
		private EventHandler changedEvent74;
		private EventHandler changedEvent75;
		private EventHandler changedEvent76;
		private EventHandler changedEvent77;
		private EventHandler changedEvent78;
		private EventHandler changedEvent79;
		private EventHandler changedEvent80;
		private EventHandler changedEvent81;
		private EventHandler changedEvent82;
		private EventHandler changedEvent83;
		private EventHandler changedEvent84;
		private EventHandler changedEvent85;
		private EventHandler changedEvent86;
		private EventHandler changedEvent87;
		private EventHandler changedEvent88;
		private EventHandler changedEvent89;
		private EventHandler changedEvent90;
		private EventHandler changedEvent91;
		private EventHandler changedEvent92;
		private EventHandler changedEvent93;
		private EventHandler changedEvent94;
		private EventHandler changedEvent95;
		private EventHandler changedEvent96;
		private EventHandler changedEvent97;
		private EventHandler changedEvent98;
		private EventHandler changedEvent99;
		private EventHandler changedEvent100;
		private EventHandler changedEvent101;
		private EventHandler changedEvent102;
		private EventHandler changedEvent103;
		private EventHandler changedEvent104;
		private EventHandler changedEvent105;
		private EventHandler changedEvent106;
		private EventHandler changedEvent107;
		private EventHandler changedEvent108;
		private EventHandler changedEvent109;
		private EventHandler changedEvent110;
		private EventHandler changedEvent111;
		private EventHandler changedEvent112;
		private EventHandler changedEvent113;
		private DragEventHandler dragEnterHandler;
		private EventHandler dragLeaveHandler;
		private DragEventHandler dragOverHandler;
		private DragEventHandler dragDropHandler;
		private ButtonRenderer buttonRenderer1;
		private NodeMouseEventHandler nodeMouseHandler1;
		private ButtonRenderer buttonRenderer2;
		private ButtonRenderer buttonRenderer3;
		private BorderStyleInfo borderStyleInfoHandler;
		private ImageRenderer imageRenderer1;
		private NodeMouseEventHandler nodeMouseHandler2;
		private NodeMouseEventHandler nodeMouseHandler3;
		private ImageRenderer imageRenderer2;
		private NodeMouseEventHandler nodeMouseHandler4;
		private ImageRenderer imageRenderer3;
		private NodeMouseEventHandler nodeMouseHandler5;
		private ImageRenderer imageRenderer4;
		private NodeMouseEventHandler nodeMouseHandler6;
		private NodeBeforeEventHandler nodeBeforeHandler1;
		private NodeBeforeEventHandler nodeBeforeHandler2;
		private EventHandler changedEvent114;
		private LayoutEngine layoutEngineHandler;
		private ImageRenderer imageRenderer5;
		private CancelEventHandler cancelHandler;
		private ButtonRenderer buttonRenderer4;
		private NodeMouseEventHandler nodeMouseHandler7;
		private ButtonRenderer buttonRenderer5;
		private ButtonRenderer buttonRenderer6;

		// Class resources
		private static ImageList indicatorImages = ResourceLoader.LoadImageList(typeof(NodeTreeControl), "Crownwood.DotNetMagic.Resources.Indicators.bmp", new Size(13,13), new Point(0,0));

		// Border
		private bool useBorder3D;
		private Size borderSize;
		private Color borderColor;
		private TreeBorderStyle borderStyle;
		private Border3DStyle border3DStyle;
		private EdgePadding padding;
		private ButtonBorderStyle buttonBorderStyle;

		// Lines and nodes
		private ScrollKind scrollKind;
		private bool showLines;
		private int indent;
		private int nodeHeight;
		private int imageSpacing;
		private Color lineColor;
		private Color boxColor;
		private Color boxInsideColor;
		private Color plusMinusColor;
		private LineStyle lineStyle;
		private Pen lightPen;
		private Pen darkPen;
		private Pen hotPen;
		private Brush hotBrush;
		private ButtonKind expandButton;
		private ButtonKind collapseButton;
		private CheckBoxStyle checkStyle;
		private ScrollKind secondaryScrollKind;
		private int verticalNodeGap;
		private int horizontalNodeGap;
		private int minimumNodeHeight;
		private int maximumNodeHeight;
		private Color hotBackColor;
		private Color hotForeColor;
		private Color selectedBackColor;
		private Color selectedForeColor;
		private Color selectedNoFocusBackColor;
		private Color selectedNoFocusForeColor;
		private Color dropColor;
		private Pen selectionPen;
		private Pen dropPen;
		private Brush selectionBrush;
		private Brush lineBrush;
		private Brush textBrush;
		private Brush hoverBrush;
		private Brush disabledBrush;
		private Brush backgroundBrush;
		private Brush highlightBrush;

		// Scrolling
		private Point scrollOffset;
		private Panel scrollCorner;
		private VScrollBar verticalScrollBar;
		private HScrollBar horizontalScrollBar;
		private bool layoutValid;
		private bool enableDrag;
		private bool hideSelection;
		private bool hotTracking;
		private int fullyVisibleCount;
		private int visibleItemCount;
		private int horizontalExtent;
		private int verticalExtent;
		private ScrollBarVisibility verticalScrollBarVisibility;
		private ScrollBarVisibility horizontalScrollBarVisibility;
		private ScrollUnit scrollGranularity;

		// Images
		private ImageList imageList;
		private int imageIndex;
		private int selectedImageIndex;
		private int groupImageIndex;
		private int groupSelectedImageIndex;

		// Groups
		private Font groupFont;
		private bool groupNodesEnabled;
		private bool groupAutoCollapse;
		private bool groupAutoAllocate;
		private bool groupExpandOnSelect;
		private bool groupHotTrack;
		private bool groupUnderlineHot;
		private bool groupImageBox;
		private bool groupImageColumn;
		private bool groupGradient;
		private bool groupTextBold;
		private int groupIndent;
		private int groupNodeHeight;
		private int groupImageSpacing;
		private int groupVerticalGap;
		private int groupHorizontalGap;
		private Color groupBackColor;
		private Color groupForeColor;
		private Color groupLineColor;
		private Color groupHotBackColor;
		private Color groupHotForeColor;
		private Color groupSelectedBackColor;
		private Color groupSelectedForeColor;
		private Color groupBorderColor;
		private ContextMenuKind groupColorMode;
		private FontStyle groupFontStyle;
		private FontStyle groupHotFontStyle;
		private GroupBorderStyle groupBorderStyle;
		private BevelStyle groupBevel;
		private Rotation groupRotation;
		private NodeExpandAction groupClickAction;
		private NodeExpandAction groupDoubleClickAction;
		private TextRenderingHint groupTextRendering;
		private Pen guidePen;
		private int groupMinimumHeight;
		private int groupMaximumHeight;
		private bool groupHotBorder;
		private bool groupSelectedBorder;
		private bool groupUseHotColors;
		private bool groupShowImage;
		private Color groupGradientStart;
		private Color groupGradientEnd;
		private Color groupHotGradientStart;
		private Color groupHotGradientEnd;
		private BevelStyle groupHotBevel;
		private Rotation groupHotRotation;
		private Brush guideBrush;
		private Pen linePen;

		// Node state
		private TreeNode2 hoverNode;
		private TreeNode2 tooltipNode;
		private TreeNode2 focusedNode;
		private Point tooltipLocation;
		private bool labelEdit;
		private bool autoExpand;
		private bool clickExpand;
		private bool doubleClickExpand;
		private bool instantUpdate;
		private bool extendToRight;
		private bool showTooltips;
		private bool tooltipFromText;
		private bool doubleClickCollapse;
		private bool keyboardExpand;
		private bool pathIncludesRoot;
		private int extraIndent;
		private int checkSpacing;
		private int iconSpacing;
		private string pathDelimiter;
		private Color tooltipBackColor;
		private Color tooltipForeColor;
		private Color tooltipBorderColor;
		private Color disabledForeColor;
		private Color disabledBackColor;
		private ContextMenuStrip nodeContextMenu;
		private ContextMenuStrip groupContextMenu;
		private ContextPopup tooltip;
		private FontStyle nodeFontStyle;
		private FontStyle hotFontStyle;
		private ControlFlags indicators;
		private NodeExpandAction clickAction;
		private NodeExpandAction doubleClickAction;
		private TextRenderingHint textRenderingHint;
		private Brush arrowBrush;
		private Brush arrowHoverBrush;
		private Brush arrowPressedBrush;
		private Timer tooltipTimer;

		// Label editing
		private bool editPending;
		private bool editCancelled;
		private TreeNode2 editingNode;
		private TreeNode2 clickedNode;
		private TextBox editBox;
		private Timer editTimer;

		// Selection
		private TreeNode2 anchorNode;
		private SelectionMode selectionMode;
		private Hashtable selectedNodes;

		// Drag and drop
		private TreeNode2 dragCandidateNode;
		private bool dragging;
		private Timer dragScrollTimer;
		private Timer dragExpandTimer;
		private Hashtable dragNodes;
		private DragDropEffects dragEffect;
		private TreeNode2 dragTargetNode;
		private Point dragStartPoint;
		private int dropIndex;
		private int dropLevel;

		// Fonts
		private Font nodeFont;
		private Font boldNodeFont;

		// Layout state
		private bool invalidatePending;
		private bool indexDirty;
		private bool nodesLaidOut;
		private bool clientRectValid;
		private bool viewportValid;
		private Rectangle clientBounds;
		private Rectangle viewport;
		private Rectangle clipBounds;
		private ArrayList visibleNodes;
		private Hashtable nodeLookup;
		private Size lastClientSize;

		// Theming and collaborators
		private ThemeRenderer themeRenderer;
		private ThemeRenderer buttonThemeRenderer;
		private Ui.Rendering.ColorScheme colorScheme;
		private BookmarkNodeCollection nodes;
		private IViewController primaryController;
		private IViewController defaultViewController;
		private IViewController titleBarViewController;
		private IControlLayout secondaryController;
		private IControlLayout defaultLayout;
		private IControlLayout firstColumnLayout;
		private ViewControllerStyle viewControllerMode;

		/// <summary>
		/// Construction runs in this order: rendering bootstrap, paint styles, theme renderers,
		/// node storage, timers, scroll bars, default values, and finally the system preference
		/// hook.
		/// </summary>
		public NodeTreeControl()
		{
			// This runs before any renderer below is created.
			Ui.Rendering.Bootstrap.Initialize();

			// UserPaint and AllPaintingInWmPaint make the control draw everything in its paint
			// handler and skip the separate background erase. OptimizedDoubleBuffer renders to an
			// off-screen buffer, so together they avoid flicker. ResizeRedraw invalidates the
			// whole client area on every resize, not only the newly exposed strip.
			SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.StandardDoubleClick, true);

			// Create theme renderers for drawing
			themeRenderer = new ThemeRenderer(this, "TreeView");
			buttonThemeRenderer = new ThemeRenderer(this, "Button");

			colorScheme = new Ui.Rendering.ColorScheme();

			nodes = new BookmarkNodeCollection(this);

			// The handler is subscribed right after creation, so every later change to the padding
			// object is reported.
			padding = new EdgePadding();
			padding.Changed+=new EventHandler(RaiseEvent005);

			// Attach to theme changes
			themeRenderer.ThemeOpened+=new EventHandler(HandleThemeChanged);
			themeRenderer.ThemeClosed+=new EventHandler(HandleThemeChanged);
			buttonThemeRenderer.ThemeOpened+=new EventHandler(HandleThemeChanged);
			buttonThemeRenderer.ThemeClosed+=new EventHandler(HandleThemeChanged);

			defaultViewController = new NodeRenderer2();
			defaultLayout = new NodeRenderer();
			titleBarViewController = new TitleBarRenderer();
			firstColumnLayout = new FirstColumnRenderer();

			// Create timers
			dragExpandTimer = new Timer();
			dragExpandTimer.Interval = 1000;
			dragExpandTimer.Tick+=new EventHandler(OnDragExpandTick);

			// At 250 ms, drag scrolling gets four ticks per second once started.
			dragScrollTimer = new Timer();
			dragScrollTimer.Interval = 250;
			dragScrollTimer.Tick+=new EventHandler(OnDragScrollTick);

			// Half a second, the same interval the tooltip timer below uses.
			editTimer = new Timer();
			editTimer.Interval = 500;
			editTimer.Tick+=new EventHandler(OnEditTick);

			tooltipTimer = new Timer();
			tooltipTimer.Interval = 500;
			tooltipTimer.Tick+=new EventHandler(OnTooltipTick);

			InitializeScrollBars();

			// These are allocated ahead of the Reset calls below, and the selection and lookup
			// tables start empty.
			scrollOffset = System.Drawing.Point.Empty;
			visibleNodes = new ArrayList();
			selectedNodes = new Hashtable();
			nodeLookup = new Hashtable();

			// Apply default property values
			ResetBorderSettings();
			ResetLineSettings();
			ResetColors();
			ResetScrollSettings();
			ResetGroupSettings();
			RecalculateLayout();
			ResetLayout();
			ResetNodeFonts();
			ResetImageList();
			ResetImageIndex();
			ResetSelectedIndex();
			ResetHoverNode();
			ResetCurrentNode();
			ResetLayoutKind();
			ResetPathSeparator();
			ResetAutoRepeat();
			ResetShowIcons();
			ResetHorizontalScroll();
			ResetVerticalScroll();
			ResetSmoothScroll();
			ResetTopMargin();
			ResetBottomMargin();
			ResetAutoSize();
			ResetWordWrap();

			// SystemEvents is static, so this subscription keeps the control reachable until the
			// handler is removed. It is attached last, once every default above is in place.
			SystemEvents.UserPreferenceChanged+=new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		/// <summary>
		/// Lists the event under "Property Changed" in the designer's event grid.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ActiveViewChanged
		{
			// The field is null until the first handler is added, and it becomes null again when
			// the last one is removed, so whatever raises it must check for null first. Unlike a
			// field-like event, these accessors do no atomic update, so add and remove handlers
			// from the UI thread. Every accessor pair below follows this pattern.
			add { activeViewChanged += value; }
			remove { activeViewChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TitleChanged
		{
			add { titleChanged += value; }
			remove { titleChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler SubtitleChanged
		{
			add { subtitleChanged += value; }
			remove { subtitleChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler SelectionChanged
		{
			add { selectionChanged += value; }
			remove { selectionChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewAdded
		{
			add { viewAdded += value; }
			remove { viewAdded -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewRemoved
		{
			add { viewRemoved += value; }
			remove { viewRemoved -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewMoved
		{
			add { viewMoved += value; }
			remove { viewMoved -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabStyleChanged
		{
			add { tabStyleChanged += value; }
			remove { tabStyleChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabPositionChanged
		{
			add { tabPositionChanged += value; }
			remove { tabPositionChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabFontChanged
		{
			add { tabFontChanged += value; }
			remove { tabFontChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabColorChanged
		{
			add { tabColorChanged += value; }
			remove { tabColorChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabBorderChanged
		{
			add { tabBorderChanged += value; }
			remove { tabBorderChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabWidthChanged
		{
			add { tabWidthChanged += value; }
			remove { tabWidthChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabHeightChanged
		{
			add { tabHeightChanged += value; }
			remove { tabHeightChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabSpacingChanged
		{
			add { tabSpacingChanged += value; }
			remove { tabSpacingChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ThemeChanged
		{
			add { themeChanged += value; }
			remove { themeChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler IconChanged
		{
			add { iconChanged += value; }
			remove { iconChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler CloseButtonVisibleChanged
		{
			add { closeButtonVisibleChanged += value; }
			remove { closeButtonVisibleChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ScrollBarsChanged
		{
			add { scrollBarsChanged += value; }
			remove { scrollBarsChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler DragStarted
		{
			add { dragStarted += value; }
			remove { dragStarted -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler DragCompleted
		{
			add { dragCompleted += value; }
			remove { dragCompleted -= value; }
		}

		/// <summary>
		/// The new modifier hides Control.DragOver, and this event is a plain EventHandler rather
		/// than a DragEventHandler. Handlers attached through a NodeTreeControl reference go into
		/// the private field, while code holding the control as a plain Control subscribes to the
		/// base event instead. SizeChanged, PaddingChanged, MarginChanged, TextChanged and
		/// EnabledChanged below are hidden in the same way.
		/// </summary>
		[Category("Property Changed")]
		public new event EventHandler DragOver
		{
			add { dragOver += value; }
			remove { dragOver -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler DropChanged
		{
			add { dropChanged += value; }
			remove { dropChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler HoverChanged
		{
			add { hoverChanged += value; }
			remove { hoverChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler FocusChanged
		{
			add { focusChanged += value; }
			remove { focusChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ContextMenuOpened
		{
			add { contextMenuOpened += value; }
			remove { contextMenuOpened -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ContextMenuClosed
		{
			add { contextMenuClosed += value; }
			remove { contextMenuClosed -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler LayoutChanged
		{
			add { layoutChanged += value; }
			remove { layoutChanged -= value; }
		}

		[Category("Property Changed")]
		public new event EventHandler SizeChanged
		{
			add { sizeChanged += value; }
			remove { sizeChanged -= value; }
		}

		[Category("Property Changed")]
		public new event EventHandler PaddingChanged
		{
			add { paddingChanged += value; }
			remove { paddingChanged -= value; }
		}

		[Category("Property Changed")]
		public new event EventHandler MarginChanged
		{
			add { marginChanged += value; }
			remove { marginChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler BorderChanged
		{
			add { borderChanged += value; }
			remove { borderChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ShadowChanged
		{
			add { shadowChanged += value; }
			remove { shadowChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler GradientChanged
		{
			add { gradientChanged += value; }
			remove { gradientChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ImageChanged
		{
			add { imageChanged += value; }
			remove { imageChanged -= value; }
		}

		/// <summary>
		/// Control keeps raising its own TextChanged through OnTextChanged, so this event and the
		/// base one have separate subscriber lists.
		/// </summary>
		[Category("Property Changed")]
		public new event EventHandler TextChanged
		{
			add { textChanged += value; }
			remove { textChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler AlignmentChanged
		{
			add { alignmentChanged += value; }
			remove { alignmentChanged -= value; }
		}

		[Category("Property Changed")]
		public new event EventHandler EnabledChanged
		{
			add { enabledChanged += value; }
			remove { enabledChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler VisibilityChanged
		{
			add { visibilityChanged += value; }
			remove { visibilityChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ScrollChanged
		{
			add { scrollChanged += value; }
			remove { scrollChanged -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler SelectionModeChanged
		{
			add { selectionModeChanged += value; }
			remove { selectionModeChanged -= value; }
		}
	}
}

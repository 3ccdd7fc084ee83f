/*
 * Declares a custom-painted Windows Forms control: its constants, a large block of private state
 * fields, its construction sequence and a set of public events. The static constructor loads one
 * 13 by 13 indicator image list that every instance shares. The instance constructor turns on user
 * painting with double buffering and creates two theme drawers, a color scheme, a NodeCollection
 * bound to this control and four renderer objects. It then wires theme and padding notifications
 * to handlers, creates four timers that stay stopped, allocates the node collections, runs a fixed
 * chain of reset and enable calls, and finally subscribes to system user-preference changes. Each
 * public event keeps its subscribers in a private delegate field through explicit add and remove
 * accessors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Collections;
using Microsoft.Win32;

namespace Ui.Controls
{
	[ToolboxBitmap(typeof(NodeTree))]
	[DefaultProperty("ViewControllers")]
	internal partial class NodeTree : Control
	{
		#region Constants

		private const int MinimumExtent = 120;
		/// <summary>
		/// The 13 pixel width and height match the literal Size(13, 13) passed to the image loader
		/// in the static constructor, so a change to the indicator size has to be made in both
		/// places.
		/// </summary>
		private const int IndicatorWidth = 13;
		private const int IndicatorHeight = 13;
		private const int DefaultTextLength = 15;

		#endregion

		#region Instance Fields

		/// <summary>
		/// Static, so every NodeTree instance shares one image list. It is assigned once in the
		/// static constructor, which runs before the first instance is constructed.
		/// </summary>
		private static ImageList indicatorImages;
		private bool border3DEnabled;
		private Size borderSize;
		private Color borderColor;
		private BorderDrawStyle tabBorderStyleValue;
		private Border3DStyle border3DStyle;
		/// <summary>
		/// Created in the constructor; its PaddingChanged event is routed to OnLayoutRequested, so
		/// a padding edit reaches the control without the caller requesting anything further.
		/// </summary>
		private PaddingProperties contentPadding;
		private ButtonBorderStyle borderButtonStyle;

		private ColorSource tabFormat;
		private bool showToolTips;
		private int tabHeight;
		private int tabSpacing;
		private int tabPadding;
		private Color tabTextColor;
		private Color tabSelectedColor;
		private Color tabHotColor;
		private Color tabDisabledColor;
		private LineStyle tabButtonStyle;
		private Pen borderPenLight;
		private Pen borderPenDark;
		private Pen borderPenFocus;
		private Brush backgroundBrush;
		private BoxVisibility leftScrollFormat;
		private BoxVisibility rightScrollFormat;

		private CheckBoxStyle tabPainter;
		private ColorSource closeButtonFormat;
		private int leftMargin;
		private int rightMargin;
		private int topMargin;
		private int bottomMargin;
		private Color gradientStartColor;
		private Color gradientEndColor;
		private Color shadowColor;
		private Color highlightColor;
		private Color separatorColor;
		private Color activeBorderColor;
		private Color inactiveBorderColor;
		private Pen focusPen;
		private Pen dividerPen;
		private Brush selectBrush;
		private Brush hotTabBrush;
		private Brush disabledTabBrush;
		private Brush backBrush;
		private Brush disabledBrush;
		private Brush highlightBrush;
		private Brush shadowBrush;

		/// <summary>
		/// Reset to Point.Empty in the constructor, after the scroll bars are initialized. It is a
		/// Point, distinct from the int field scrollOffset2.
		/// </summary>
		private Point scrollOffset;
		private Panel cornerPanel;
		private VScrollBar verticalScrollBar;
		private HScrollBar horizontalScrollBar;
		private bool isMultiline;
		private bool isAutoScrolling;
		private bool isDragging;
		private bool isTabDragging;
		private int scrollOffset2;
		private int scrollTarget;
		private int firstVisibleIndex;
		private int lastVisibleIndex;
		private ScrollBarVisibility leftScrollButton;
		private ScrollBarVisibility rightScrollButton;
		private NodeViewMode closeButton;
		private ImageList tabImages;
		private int tabCount;
		private int dropIndex;
		private int hoverIndex;
		private int pressedIndex;
		private Font tabFont;
		private bool isBoldFont;
		private bool isItalicFont;
		private bool isShowingClose;
		private bool isShowingScrollers;
		private bool isMouseDown;
		private bool isMouseOver;
		private bool isFocused;
		private bool isRightToLeft;
		private bool isVertical;
		private bool isEnabledTabs;
		private int leftEdgeX;
		private int rightEdgeX;
		private int topEdgeY;
		private int bottomEdgeY;
		private int tabBarWidth;
		private Color outlineColor;
		private Color fillColor;
		private Color glowColor;
		private Color dividerColor;
		private Color closeIconColor;
		private Color scrollIconColor;
		private Color disabledIconColor;
		private Color hoverIconColor;
		private GroupColorScheme tabRenderer;
		private FontStyle normalFontStyle;
		private FontStyle selectedFontStyle;
		private BorderEdges tabLayout;
		private GradientColorMode scrollerRenderer;
		private RotationAngle closeRenderer;
		private ExpandAction normalTextFormat;
		private ExpandAction hoverTextFormat;
		private TextRenderingHint textRenderingHint;
		private Pen dragPen;
		private int titleOffsetX;
		private int titleOffsetY;
		private bool isHorizontalScrolling;
		private bool isVerticalScrolling;
		private bool isSelectedTabVisible;
		private bool isOverflowing;
		private Color gripColor;
		private Color gripHighlightColor;
		private Color gripShadowColor;
		private Color backgroundColor;
		private GradientColorMode contentRenderer;
		private RotationAngle contentPainter;
		private Brush contentBrush;
		private Pen contentPen;
		/// <summary>
		/// These TreeNode2 references start as null, because the constructor shown assigns none of
		/// them directly.
		/// </summary>
		private TreeNode2 firstNode;
		private TreeNode2 contextNode;
		private TreeNode2 focusedNode;
		private Point dragOrigin;
		private bool isTextEditing;
		private bool isLabelEditable;
		private bool isDropAllowed;
		private bool isCloseEnabled;
		private bool isTabsReordering;
		private bool isDoubleClickPending;
		private bool isAutoHide;
		private bool isResizing;
		private bool isHotTrackEnabled;
		private bool isSelectionVisible;
		private bool isDesignMode;
		private int hotTabIndex;
		private int dragSourceIndex;
		private int dropTargetIndex;
		private string viewControllerText;
		private Color menuTextColor;
		private Color menuBackColor;
		private Color menuBorderColor;
		private Color menuHighlightColor;
		private Color menuDisabledColor;
		private ContextMenuStrip tabContextMenu;
		private ContextMenuStrip emptyAreaContextMenu;
		private HintPopup dropPopup;
		private FontStyle menuFontStyle;
		private FontStyle menuHoverFontStyle;
		private IndentStyle toolTipProvider;
		private ExpandAction toolTipTextFormat;
		private ExpandAction toolTipTitleFormat;
		private TextRenderingHint toolTipRenderingHint;
		private Brush expandBrush;
		private Brush collapseBrush;
		private Brush markBrush;
		/// <summary>
		/// One of the four Windows Forms timers. They tick on the UI thread and begin disabled, so
		/// none fires until code elsewhere starts it.
		/// </summary>
		private Timer dragScrollTimer;
		private bool isDragScrolling;
		private bool isHoverScrolling;
		private TreeNode2 hotNode;
		private TreeNode2 collapseNode;
		private TextBox editBox;
		private Timer collapseTimer;
		private TreeNode2 anchorNode;
		private DropMode tabCollectionState;
		/// <summary>
		/// Created empty in the constructor, before the reset chain runs.
		/// </summary>
		private Hashtable checkedNodes;
		private TreeNode2 dropTabState;
		private bool isDropIndicatorShown;
		private Timer autoScrollTimer;
		private Timer expandTimer;
		private Hashtable viewControllerMap;
		private DragDropEffects dragEffect;
		private TreeNode2 dragTabState;
		private Point dragOffset;
		private int dragThresholdX;
		private int dragThresholdY;
		private Font selectedFont;
		private Font hoverFont;
		private bool invalidated;
		private bool isRefreshPending;
		private bool isInitialized;
		private bool clientRectCached;
		private bool contentRectCached;
		private System.Drawing.Rectangle clientArea;
		private System.Drawing.Rectangle closeBounds;
		private System.Drawing.Rectangle dirtyRegion;
		/// <summary>
		/// Allocated as an empty ArrayList in the constructor, ahead of the reset and enable calls,
		/// so those calls never see it as null.
		/// </summary>
		private ArrayList visibleNodes;
		private Hashtable viewControllerLookup;
		private Size tabSize;
		/// <summary>
		/// Bound to the "TreeView" visual-style class. Its ThemeOpened and ThemeClosed events both
		/// go to OnLoadMetrics.
		/// </summary>
		private Crownwood.DotNetMagic.Painting.ThemeDrawer expandRenderer;
		/// <summary>
		/// Bound to the "Button" visual-style class. Like expandRenderer, it sends both theme
		/// events to OnLoadMetrics, so metrics reload whichever drawer changes.
		/// </summary>
		private Crownwood.DotNetMagic.Painting.ThemeDrawer buttonTheme;
		private Crownwood.DotNetMagic.Painting.ColorScheme itemStyle;
		/// <summary>
		/// Constructed with this control as its owner argument.
		/// </summary>
		private NodeCollection tabLayoutManager;
		/// <summary>
		/// The constructor assigns colorTheme a TreeNodeRenderer and metricTheme a TreeNodePainter,
		/// both held only through the IViewController interface.
		/// </summary>
		private IViewController fontTheme;
		private IViewController colorTheme;
		private IViewController metricTheme;
		/// <summary>
		/// The constructor assigns selectedTabPainter a TreeRenderer and hotTabPainter a
		/// TreeLinesRenderer, both held only through the IControlLayout interface.
		/// </summary>
		private IControlLayout normalTabPainter;
		private IControlLayout selectedTabPainter;
		private IControlLayout hotTabPainter;
		private DisplayMode tabStripLayout;

		#endregion

		#region Fields

		#region Events

		/// <summary>
		/// Backing delegates for the public events below. Each field is null while it has no
		/// subscribers, so any code that raises one must check for null first.
		/// </summary>
		private EventHandler viewAddedHandler;
		private EventHandler viewRemovedHandler;
		private EventHandler viewSelectedHandler;
		private EventHandler viewRenamedHandler;
		private EventHandler viewMovedHandler;
		private EventHandler viewClosingHandler;
		private EventHandler viewClosedHandler;
		private EventHandler tabClickedHandler;
		private EventHandler tabDoubleClickedHandler;
		private EventHandler tabDraggedHandler;
		private EventHandler tabDroppedHandler;
		private EventHandler tabsScrolledHandler;
		private EventHandler themeAppliedHandler;
		private EventHandler layoutChangedHandler;
		private EventHandler toolTipShownHandler;
		private EventHandler selectionChangedHandler;
		private EventHandler headerStyleChangedHandler;
		private EventHandler fontChangedHandler;
		private EventHandler colorsChangedHandler;
		private EventHandler scrollPositionChangedHandler;
		private EventHandler dirtyStateChangedHandler;
		private EventHandler propertyChanged01;
		private EventHandler propertyChanged02;
		private EventHandler propertyChanged03;
		private EventHandler propertyChanged04;
		private EventHandler propertyChanged05;
		private EventHandler propertyChanged06;
		private EventHandler propertyChanged07;
		private EventHandler propertyChanged08;
		private EventHandler propertyChanged09;
		private EventHandler propertyChanged10;
		private EventHandler propertyChanged11;
		private EventHandler propertyChanged12;
		private EventHandler propertyChanged13;
		private EventHandler propertyChanged14;
		private EventHandler propertyChanged15;
		private EventHandler propertyChanged16;
		private EventHandler propertyChanged17;
		private EventHandler propertyChanged18;
		private EventHandler propertyChanged19;
		private EventHandler propertyChanged20;
		private EventHandler propertyChanged21;
		private EventHandler propertyChanged22;
		private EventHandler propertyChanged23;
		private EventHandler propertyChanged24;
		private EventHandler propertyChanged25;
		private EventHandler propertyChanged26;
		private EventHandler propertyChanged27;
		private EventHandler propertyChanged28;
		private EventHandler propertyChanged29;
		private EventHandler propertyChanged30;
		private EventHandler propertyChanged31;
		private EventHandler propertyChanged32;
		private EventHandler propertyChanged33;
		private EventHandler propertyChanged34;
		private EventHandler propertyChanged35;
		private EventHandler propertyChanged36;
		private EventHandler propertyChanged37;
		private EventHandler propertyChangedHandler01;
		private EventHandler propertyChangedHandler02;
		private EventHandler propertyChangedHandler03;
		private EventHandler propertyChangedHandler04;
		private EventHandler propertyChangedHandler05;
		private EventHandler propertyChangedHandler06;
		private EventHandler propertyChangedHandler07;
		private EventHandler propertyChangedHandler08;
		private EventHandler propertyChangedHandler09;
		private EventHandler propertyChangedHandler10;
		private EventHandler propertyChangedHandler11;
		private EventHandler propertyChangedHandler12;
		private EventHandler propertyChangedHandler13;
		private EventHandler propertyChangedHandler14;
		private EventHandler propertyChangedHandler15;
		private EventHandler propertyChangedHandler16;
		private EventHandler propertyChangedHandler17;
		private EventHandler propertyChangedHandler18;
		private EventHandler propertyChangedHandler19;
		private EventHandler propertyChangedHandler20;
		private EventHandler propertyChangedHandler21;
		private EventHandler propertyChangedHandler22;
		private EventHandler propertyChangedHandler23;
		private EventHandler propertyChangedHandler24;
		private EventHandler propertyChangedHandler25;
		private EventHandler propertyChangedHandler26;
		private EventHandler propertyChangedHandler27;
		private EventHandler propertyChangedHandler28;
		private EventHandler propertyChangedHandler29;
		private EventHandler propertyChangedHandler30;
		private EventHandler propertyChangedHandler31;
		private EventHandler propertyChangedHandler32;
		private EventHandler propertyChangedHandler33;
		private EventHandler propertyChangedHandler34;
		private EventHandler propertyChangedHandler35;
		private EventHandler propertyChangedHandler36;
		private EventHandler propertyChangedHandler37;
		private EventHandler viewModeChangedHandler;
		private EventHandler viewportChangedHandler;
		private EventHandler zoomChangedHandler;
		private EventHandler scrollOffsetChangedHandler;
		private EventHandler selectionModeChangedHandler;
		private EventHandler highlightChangedHandler;
		private EventHandler filterChangedHandler;
		private EventHandler sortOrderChangedHandler;
		private EventHandler groupingChangedHandler;
		private EventHandler indentChangedHandler;
		private EventHandler spacingChangedHandler;
		private EventHandler itemStyleChangedHandler;
		private EventHandler themeChangedHandler;
		private EventHandler labelFontChangedHandler;
		private EventHandler iconSetChangedHandler;
		private EventHandler columnWidthChangedHandler;
		private EventHandler densityChangedHandler;
		private EventHandler animationChangedHandler;
		private DragEventHandler nodeDragBegunHandler;
		private EventHandler nodeLayoutUpdatedHandler;
		private DragEventHandler nodeDroppedHandler;
		private DragEventHandler nodeDragHoverHandler;
		private GroupHandler nodeBeforeExpandHandler;
		private GroupSelectHandler nodeAfterExpandHandler;
		private GroupHandler nodeBeforeCollapseHandler;
		private GroupHandler nodeAfterCollapseHandler;
		private NodeCancelEventHandler nodeBeforeSelectHandler;
		private NodeSelectHandler nodeAfterSelectHandler;
		private GroupSelectHandler nodeBeforeCheckHandler;
		private GroupSelectHandler nodeAfterCheckHandler;
		private NodeSelectHandler nodeBeforeLabelEditHandler;
		private GroupSelectHandler nodeAfterLabelEditHandler;
		private NodeSelectHandler nodeBeforeDragHandler;
		private GroupSelectHandler nodeAfterDragHandler;
		private NodeSelectHandler nodeRenderingHandler;
		private GroupSelectHandler nodeRenderedHandler;
		private HitTester nodeMeasuringHandler;
		private HitTester nodeMeasuredHandler;
		private EventHandler pageStateChangedHandler;
		private NodeClickHandler pageMeasurer;
		private NodeSelectHandler pageTextRenderer;
		private CancelEventHandler pageClosingHandler;
		private GroupHandler pageBorderRenderer;
		private GroupSelectHandler pageBorderPainter;
		private GroupHandler pageBackgroundRenderer;
		private GroupHandler pageOverlayRenderer;

		#endregion

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Runs once, before the first instance is created or any static member is touched, so
		/// indicatorImages is ready for every constructor call.
		/// </summary>
		static NodeTree()
		{
			// The resource name is looked up against the assembly of NodeTree, and each image cell
			// is 13 by 13 pixels.
			indicatorImages = Crownwood.DotNetMagic.Painting.ImageLoader.LoadImageList(typeof(NodeTree), "Crownwood.DotNetMagic.Resources.Indicators.bmp", new Size(13, 13), new Point(0, 0));
		}

		/// <summary>
		/// Initialize a new instance of the NodeTree class.
		/// </summary>
		public NodeTree()
		{
			// Called before any other setup, so everything it prepares exists before the theme
			// drawers and renderers are created.
			Crownwood.DotNetMagic.Painting.ControlSetup.EnsureInitialized();

			// Prevent flicker when drawing using double buffer
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// With StandardDoubleClick set, the base Control raises DoubleClick and
			// MouseDoubleClick for a second click inside the system double-click time.
			SetStyle(ControlStyles.StandardDoubleClick, true);

			// Setup themes support
			expandRenderer = new Crownwood.DotNetMagic.Painting.ThemeDrawer(this, "TreeView");
			// The theme drawers must exist before the four ThemeOpened and ThemeClosed
			// subscriptions below, because those lines dereference them.
			buttonTheme = new Crownwood.DotNetMagic.Painting.ThemeDrawer(this, "Button");
			// A fresh color scheme for this instance; each control gets its own.
			itemStyle = new Crownwood.DotNetMagic.Painting.ColorScheme();
			// The collection receives this control, so nodes added through it can be tied back to
			// this control.
			tabLayoutManager = new NodeCollection(this);

			// Default property settings
			contentPadding = new PaddingProperties();
			// Subscribing right after creating contentPadding means every later padding change,
			// including any made by the reset calls below, reaches OnLayoutRequested.
			contentPadding.PaddingChanged += new EventHandler(OnLayoutRequested);
			// The open and close events share one handler, so switching visual styles on or off
			// reloads metrics in either direction.
			expandRenderer.ThemeOpened += new EventHandler(OnLoadMetrics);
			expandRenderer.ThemeClosed += new EventHandler(OnLoadMetrics);
			buttonTheme.ThemeOpened += new EventHandler(OnLoadMetrics);
			buttonTheme.ThemeClosed += new EventHandler(OnLoadMetrics);

			// Renderers are set before the reset chain below runs.
			colorTheme = new TreeNodeRenderer();
			selectedTabPainter = new TreeRenderer();

			metricTheme = new TreeNodePainter();
			hotTabPainter = new TreeLinesRenderer();

			expandTimer = new Timer();
			// Interval is in milliseconds, so OnExpandTimerTick fires once a second while this
			// timer is enabled.
			expandTimer.Interval = 1000;
			expandTimer.Tick += new EventHandler(OnExpandTimerTick);

			autoScrollTimer = new Timer();
			// A 250 ms interval means up to four OnScrollTimerTick calls per second while enabled.
			autoScrollTimer.Interval = 250;
			autoScrollTimer.Tick += new EventHandler(OnScrollTimerTick);

			collapseTimer = new Timer();
			// OnCollapseTimerTick runs every 500 ms while this timer is enabled.
			collapseTimer.Interval = 500;
			collapseTimer.Tick += new EventHandler(OnCollapseTimerTick);

			dragScrollTimer = new Timer();
			// Despite its name, this timer's Tick goes to OnPopupTimerTick, every 500 ms while
			// enabled.
			dragScrollTimer.Interval = 500;
			dragScrollTimer.Tick += new EventHandler(OnPopupTimerTick);

			// Called after all four timers exist and before scrollOffset is reset.
			InitializeScrollBars();

			scrollOffset = Point.Empty;

			// All three collections are allocated before the reset and enable chain, so none of
			// those calls meets a null collection.
			visibleNodes = new ArrayList();
			checkedNodes = new Hashtable();
			viewControllerLookup = new Hashtable();

			// These calls run in this fixed order after fonts, collections, timers and renderers
			// exist. Moving one ahead of the collection allocations above would let it run against
			// null fields.
			ResetFontHeight();
			DisposeBoldItalicFont();
			ResetFonts();
			ResetColors();
			ResetHoverPoint();
			FinishUpdate();
			ResetLayout();
			ResetAllSettings();
			ClearImageList();
			ResetImageIndex();
			ResetSelectedIndex();
			ResetHoverNode();
			ResetAnchorNode();
			ResetLabelStyle();
			ResetPathSeparator();
			EnableHighlight();
			DisableSelection();
			DisableLegend();
			EnableLegend();
			EnableTooltips();
			ResetCornerRadius();
			ResetShadowOffset();
			DisableAutoSize();
			DisableWrapping();

			// SystemEvents is static, so this subscription keeps the control reachable until the
			// handler is removed with -=. It is attached last, after all state is built, so the
			// handler never sees a half-built control.
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		#endregion

		#region Public Events

		/// <summary>
		/// The Category attribute puts this event under the "Property Changed" group in the
		/// designer's property grid. The event itself just adds or removes handlers on
		/// viewAddedHandler.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ViewAdded
		{
			// Delegate += on a null field yields the single added handler, and -= of the last
			// handler sets the field back to null.
			add { viewAddedHandler += value; }
			remove { viewAddedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewRemoved
		{
			add { viewRemovedHandler += value; }
			remove { viewRemovedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewSelected
		{
			add { viewSelectedHandler += value; }
			remove { viewSelectedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewRenamed
		{
			add { viewRenamedHandler += value; }
			remove { viewRenamedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewMoved
		{
			add { viewMovedHandler += value; }
			remove { viewMovedHandler -= value; }
		}

		/// <summary>
		/// Declared as a plain EventHandler, so subscribers receive EventArgs and have no Cancel
		/// flag here.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ViewClosing
		{
			add { viewClosingHandler += value; }
			remove { viewClosingHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ViewClosed
		{
			add { viewClosedHandler += value; }
			remove { viewClosedHandler -= value; }
		}

		/// <summary>
		/// Like every event in this region, it only stores subscribers; raising tabClickedHandler
		/// is left to whatever code invokes that field.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler TabClicked
		{
			add { tabClickedHandler += value; }
			remove { tabClickedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabDoubleClicked
		{
			add { tabDoubleClickedHandler += value; }
			remove { tabDoubleClickedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabDragged
		{
			add { tabDraggedHandler += value; }
			remove { tabDraggedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabDropped
		{
			add { tabDroppedHandler += value; }
			remove { tabDroppedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler TabsScrolled
		{
			add { tabsScrolledHandler += value; }
			remove { tabsScrolledHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ThemeApplied
		{
			add { themeAppliedHandler += value; }
			remove { themeAppliedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler LayoutChanged
		{
			add { layoutChangedHandler += value; }
			remove { layoutChangedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ToolTipShown
		{
			add { toolTipShownHandler += value; }
			remove { toolTipShownHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler SelectionChanged
		{
			add { selectionChangedHandler += value; }
			remove { selectionChangedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler HeaderStyleChanged
		{
			add { headerStyleChangedHandler += value; }
			remove { headerStyleChangedHandler -= value; }
		}

		/// <summary>
		/// The new modifier hides Control.FontChanged. Subscribers that attach through a NodeTree
		/// reference are stored in fontChangedHandler, while code attaching through a Control
		/// reference reaches the base event instead.
		/// </summary>
		[Category("Property Changed")]
		public new event EventHandler FontChanged
		{
			add { fontChangedHandler += value; }
			remove { fontChangedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler ColorsChanged
		{
			add { colorsChangedHandler += value; }
			remove { colorsChangedHandler -= value; }
		}

		/// <summary>
		/// Subscribers land in scrollPositionChangedHandler, which is a separate field from
		/// scrollOffsetChangedHandler.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ScrollPositionChanged
		{
			add { scrollPositionChangedHandler += value; }
			remove { scrollPositionChangedHandler -= value; }
		}

		[Category("Property Changed")]
		public event EventHandler DirtyStateChanged
		{
			// Adding the same handler twice stores it twice, and each -= removes only the last
			// matching entry, so a duplicate subscription needs two removals.
			add { dirtyStateChangedHandler += value; }
			remove { dirtyStateChangedHandler -= value; }
		}

		#endregion
	}
}

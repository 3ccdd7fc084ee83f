/*
 * Holds the state of a self-painted tree control: layout constants, the delegate fields behind its
 * change events, backing fields for its many settings, and the timers, fonts, pens and tables it
 * shares, plus the constructor that builds them. Many private properties give a second name to one
 * field, so hoverTimer and dragHoverTimer are one Timer and nodesByKey and tagTable are one
 * Hashtable; a change made through either name shows through both. The constructor creates the
 * theme renderers, the node collection, four built-in view and layout controllers, four timers and
 * the scroll bars. Only then does it run the reset groups that apply defaults, and it subscribes
 * to system preference changes last. Bold fonts are built on first request and dropped when the
 * font they derive from changes, so the next request builds them again.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using Microsoft.Win32;
using Ui.Rendering;
using Ui.Win32;
// Some node events of NodeTreeControl.Resets.cs (and their fields in NodeTreeControl.cs) name their handler
// types under names nothing declares as delegates; nothing raises them, so they carry the tree's node arguments.
using NodeMouseEventHandler = Ui.Controls.NodeEventHandler;
using NodeBeforeEventHandler = Ui.Controls.NodeCancelEventHandler;

namespace Ui.Controls
{
	[ToolboxBitmap(typeof(NodeTreeControl))]
	[DefaultProperty("ViewControllers")]
	public partial class NodeTreeControl : Control
	{
		// Definitions
		private const int DefaultColumnWidth = 120;
		/// <summary>
		/// Each indicator glyph is 13 by 13 pixels, the same size the static indicator image list
		/// is cut into. That list is loaded once, when the type is first used, and every instance
		/// shares it.
		/// </summary>
		private const int IndicatorWidth = 13;
		private const int IndicatorHeight = 13;
		private const int DefaultNodeHeight = 15;

		// Event handlers
		private EventHandler activeViewChanged;
		/// <summary>
		/// Each event field holds the combined subscribers of one event. The public add and remove
		/// accessors at the end of the class combine into it with += and -=. The field stays null
		/// until a first handler is added and goes back to null when the last one is removed.
		/// </summary>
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
		/// <summary>
		/// From changedEvent42 to changedEvent113, the number in the field name is the number of
		/// the EventNNN property that reads it, so Event057 returns changedEvent57.
		/// </summary>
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
		/// <summary>
		/// The drag fields keep the framework's DragEventHandler and EventHandler types. Their
		/// subscribers therefore get DragEventArgs, which carry the data, the allowed effects and
		/// the cursor position, unlike the change events above, which pass plain EventArgs.
		/// </summary>
		private DragEventHandler dragEnterHandler;
		private EventHandler dragLeaveHandler;
		private DragEventHandler dragOverHandler;
		private DragEventHandler dragDropHandler;
		/// <summary>
		/// NodeMouseEventHandler is an alias that the using directives resolve to NodeEventHandler.
		/// The nodeMouseHandler fields therefore have exactly the type of the buttonRenderer and
		/// imageRenderer fields and accept the same handlers.
		/// </summary>
		private NodeEventHandler buttonRenderer1;
		private NodeMouseEventHandler nodeMouseHandler1;
		private NodeEventHandler buttonRenderer2;
		private NodeEventHandler buttonRenderer3;
		private NodeEventHandler borderStyleInfoHandler;
		private NodeEventHandler imageRenderer1;
		private NodeMouseEventHandler nodeMouseHandler2;
		private NodeMouseEventHandler nodeMouseHandler3;
		private NodeEventHandler imageRenderer2;
		private NodeMouseEventHandler nodeMouseHandler4;
		private NodeEventHandler imageRenderer3;
		private NodeMouseEventHandler nodeMouseHandler5;
		private NodeEventHandler imageRenderer4;
		private NodeMouseEventHandler nodeMouseHandler6;
		/// <summary>
		/// NodeBeforeEventHandler resolves to NodeCancelEventHandler; the two before-handlers are
		/// the only fields in the class declared through that alias.
		/// </summary>
		private NodeBeforeEventHandler nodeBeforeHandler1;
		private NodeBeforeEventHandler nodeBeforeHandler2;
		/// <summary>
		/// changedEvent114 sits among the node handlers but still belongs to the numbered set,
		/// because Event114 is the property that reads it.
		/// </summary>
		private EventHandler changedEvent114;
		private EventHandler layoutEngineHandler;
		private NodeEventHandler imageRenderer5;
		/// <summary>
		/// cancelHandler uses the CancelEventHandler of System.ComponentModel, whose
		/// CancelEventArgs let a subscriber set Cancel to true.
		/// </summary>
		private CancelEventHandler cancelHandler;
		private NodeEventHandler buttonRenderer4;
		private NodeMouseEventHandler nodeMouseHandler7;
		private NodeEventHandler buttonRenderer5;
		private NodeEventHandler buttonRenderer6;

		// RaiseEvent001..114 (NodeTreeControl.Overrides.cs) raise the handler fields above in declaration order
		// (changedEvent42 is Event042 ...); dragLeaveHandler is the DragLeave relay, not one of them.
		private EventHandler Event001 { get { return activeViewChanged; } }
		/// <summary>
		/// Each EventNNN property returns its field's current delegate, which is null while nothing
		/// is subscribed, so a caller must test for null before invoking what it gets. Event001 to
		/// Event041 read the named fields in the order they are declared, starting with
		/// activeViewChanged.
		/// </summary>
		private EventHandler Event002 { get { return titleChanged; } }
		private EventHandler Event003 { get { return subtitleChanged; } }
		private EventHandler Event004 { get { return selectionChanged; } }
		private EventHandler Event005 { get { return viewAdded; } }
		private EventHandler Event006 { get { return viewRemoved; } }
		private EventHandler Event007 { get { return viewMoved; } }
		private EventHandler Event008 { get { return tabStyleChanged; } }
		private EventHandler Event009 { get { return tabPositionChanged; } }
		private EventHandler Event010 { get { return tabFontChanged; } }
		private EventHandler Event011 { get { return tabColorChanged; } }
		private EventHandler Event012 { get { return tabBorderChanged; } }
		private EventHandler Event013 { get { return tabWidthChanged; } }
		private EventHandler Event014 { get { return tabHeightChanged; } }
		private EventHandler Event015 { get { return tabSpacingChanged; } }
		private EventHandler Event016 { get { return themeChanged; } }
		private EventHandler Event017 { get { return iconChanged; } }
		private EventHandler Event018 { get { return closeButtonVisibleChanged; } }
		private EventHandler Event019 { get { return scrollBarsChanged; } }
		private EventHandler Event020 { get { return dragStarted; } }
		private EventHandler Event021 { get { return dragCompleted; } }
		private EventHandler Event022 { get { return dragOver; } }
		private EventHandler Event023 { get { return dropChanged; } }
		private EventHandler Event024 { get { return hoverChanged; } }
		private EventHandler Event025 { get { return focusChanged; } }
		private EventHandler Event026 { get { return contextMenuOpened; } }
		private EventHandler Event027 { get { return contextMenuClosed; } }
		private EventHandler Event028 { get { return layoutChanged; } }
		private EventHandler Event029 { get { return sizeChanged; } }
		private EventHandler Event030 { get { return paddingChanged; } }
		private EventHandler Event031 { get { return marginChanged; } }
		private EventHandler Event032 { get { return borderChanged; } }
		private EventHandler Event033 { get { return shadowChanged; } }
		private EventHandler Event034 { get { return gradientChanged; } }
		private EventHandler Event035 { get { return imageChanged; } }
		private EventHandler Event036 { get { return textChanged; } }
		private EventHandler Event037 { get { return alignmentChanged; } }
		private EventHandler Event038 { get { return enabledChanged; } }
		private EventHandler Event039 { get { return visibilityChanged; } }
		private EventHandler Event040 { get { return scrollChanged; } }
		private EventHandler Event041 { get { return selectionModeChanged; } }
		private EventHandler Event042 { get { return changedEvent42; } }
		private EventHandler Event043 { get { return changedEvent43; } }
		private EventHandler Event044 { get { return changedEvent44; } }
		private EventHandler Event045 { get { return changedEvent45; } }
		private EventHandler Event046 { get { return changedEvent46; } }
		private EventHandler Event047 { get { return changedEvent47; } }
		private EventHandler Event048 { get { return changedEvent48; } }
		private EventHandler Event049 { get { return changedEvent49; } }
		private EventHandler Event050 { get { return changedEvent50; } }
		private EventHandler Event051 { get { return changedEvent51; } }
		private EventHandler Event052 { get { return changedEvent52; } }
		private EventHandler Event053 { get { return changedEvent53; } }
		private EventHandler Event054 { get { return changedEvent54; } }
		private EventHandler Event055 { get { return changedEvent55; } }
		private EventHandler Event056 { get { return changedEvent56; } }
		private EventHandler Event057 { get { return changedEvent57; } }
		private EventHandler Event058 { get { return changedEvent58; } }
		private EventHandler Event059 { get { return changedEvent59; } }
		private EventHandler Event060 { get { return changedEvent60; } }
		private EventHandler Event061 { get { return changedEvent61; } }
		private EventHandler Event062 { get { return changedEvent62; } }
		private EventHandler Event063 { get { return changedEvent63; } }
		private EventHandler Event064 { get { return changedEvent64; } }
		private EventHandler Event065 { get { return changedEvent65; } }
		private EventHandler Event066 { get { return changedEvent66; } }
		private EventHandler Event067 { get { return changedEvent67; } }
		private EventHandler Event068 { get { return changedEvent68; } }
		private EventHandler Event069 { get { return changedEvent69; } }
		private EventHandler Event070 { get { return changedEvent70; } }
		private EventHandler Event071 { get { return changedEvent71; } }
		private EventHandler Event072 { get { return changedEvent72; } }
		private EventHandler Event073 { get { return changedEvent73; } }
		private EventHandler Event074 { get { return changedEvent74; } }
		private EventHandler Event075 { get { return changedEvent75; } }
		private EventHandler Event076 { get { return changedEvent76; } }
		private EventHandler Event077 { get { return changedEvent77; } }
		private EventHandler Event078 { get { return changedEvent78; } }
		private EventHandler Event079 { get { return changedEvent79; } }
		private EventHandler Event080 { get { return changedEvent80; } }
		private EventHandler Event081 { get { return changedEvent81; } }
		private EventHandler Event082 { get { return changedEvent82; } }
		private EventHandler Event083 { get { return changedEvent83; } }
		private EventHandler Event084 { get { return changedEvent84; } }
		private EventHandler Event085 { get { return changedEvent85; } }
		private EventHandler Event086 { get { return changedEvent86; } }
		private EventHandler Event087 { get { return changedEvent87; } }
		private EventHandler Event088 { get { return changedEvent88; } }
		private EventHandler Event089 { get { return changedEvent89; } }
		private EventHandler Event090 { get { return changedEvent90; } }
		private EventHandler Event091 { get { return changedEvent91; } }
		private EventHandler Event092 { get { return changedEvent92; } }
		private EventHandler Event093 { get { return changedEvent93; } }
		private EventHandler Event094 { get { return changedEvent94; } }
		private EventHandler Event095 { get { return changedEvent95; } }
		private EventHandler Event096 { get { return changedEvent96; } }
		private EventHandler Event097 { get { return changedEvent97; } }
		private EventHandler Event098 { get { return changedEvent98; } }
		private EventHandler Event099 { get { return changedEvent99; } }
		private EventHandler Event100 { get { return changedEvent100; } }
		private EventHandler Event101 { get { return changedEvent101; } }
		private EventHandler Event102 { get { return changedEvent102; } }
		private EventHandler Event103 { get { return changedEvent103; } }
		private EventHandler Event104 { get { return changedEvent104; } }
		private EventHandler Event105 { get { return changedEvent105; } }
		private EventHandler Event106 { get { return changedEvent106; } }
		private EventHandler Event107 { get { return changedEvent107; } }
		private EventHandler Event108 { get { return changedEvent108; } }
		private EventHandler Event109 { get { return changedEvent109; } }
		private EventHandler Event110 { get { return changedEvent110; } }
		private EventHandler Event111 { get { return changedEvent111; } }
		private EventHandler Event112 { get { return changedEvent112; } }
		private EventHandler Event113 { get { return changedEvent113; } }
		private EventHandler Event114 { get { return changedEvent114; } }
		// The padding's Changed event is relayed as the tree's fifth property event.
		private void RaiseEvent005(object sender, EventArgs e) { RaiseEvent005(); }

		// Backing fields of the properties in NodeTreeControl.Properties.cs and .GroupProperties.cs, under the names those files read
		// (the declarations above that would match them are used nowhere).
		private bool allowGroupSelection;
		/// <summary>
		/// These fields start at their type defaults (false, 0, Color.Empty or null) until
		/// something assigns them; the constructor body assigns none of them directly.
		/// </summary>
		private ContextMenuStrip backgroundContextMenu;
		private Color boxBorderColor;
		private Color boxFillColor;
		private ScrollKind boxRenderStyle;
		private Color boxSignColor;
		private int boxSize;
		private ButtonKind boxVisibility;
		private Color checkBorderColor;
		private int checkBorderWidth;
		private Color checkFillColor;
		private Color checkHotFillColor;
		private Color checkHotMixedColor;
		private Color checkHotTickColor;
		private int checkIndent;
		private Color checkMixedColor;
		private ScrollKind checkRenderStyle;
		private int checkSize;
		private Color checkTickColor;
		private bool editGroupOnDelayedClick;
		private int groupBottomPadding;
		private int groupLeftPadding;
		private int groupTopPadding;
		private Color groupUnfocusedSelectedBackColor;
		private int imageGap;
		private ButtonKind lineVisibility;
		private int lineWidth;
		private int linesColumnWidth;
		private bool mouseWheelScrolling;
		private bool preserveHorizontalScroll;
		private bool preserveVerticalScroll;
		private int scrollButtonAmount;
		private bool showBoxWithoutChildren;
		private bool showGroupArrows;
		private int wheelScrollAmount;
		/// <summary>
		/// The underscore-prefixed fields form a second set of backing fields. Several match a
		/// field of the first set by meaning, such as _imageIndex beside imageIndex or
		/// _textRenderingHint beside textRenderingHint, but each is separate storage, so writing
		/// one leaves the other unchanged.
		/// </summary>
		private bool _alwaysCollapseGroupOtherNodesAtSameLevel;
		private bool _alwaysCollapseNormalOtherNodesAtSameLevel;
		private bool _autoShowToolTips;
		private bool _expandCollapseUser;
		private bool _expandDropHilight;
		private bool _expandGroupToAvailableSpace;
		private GroupBorderStyle _groupBorderEdges;
		private bool _groupDropHilight;
		private NodeExpandAction _groupExpandActionClick;
		private NodeExpandAction _groupExpandActionDoubleClick;
		private int _groupExtraHeightPadding;
		private int _groupExtraLeftPadding;
		private bool _groupGradientBackground;
		private Rotation _groupGradientOrientation;
		private BevelStyle _groupGradientStyle;
		private FontStyle _groupHotFontStyle;
		private int _groupImageBoxAreaWidth;
		private Color _groupImageBoxBackColor;
		private bool _groupImageBoxBorder;
		private Color _groupImageBoxColumnColor;
		private bool _groupImageBoxGradientBackground;
		private Rotation _groupImageBoxGradientOrientation;
		private BevelStyle _groupImageBoxGradientStyle;
		private Color _groupImageBoxLineColor;
		private Color _groupImageBoxSelectedBackColor;
		private int _groupImageBoxTextGap;
		private FontStyle _groupSelectedFontStyle;
		private int _imageIndex;
		private ImageList _imageList;
		private int _imageToLeftGap;
		private int _imageToTextGap;
		private bool _immediatelyShowChanges;
		private ControlFlags _indicators;
		private bool _labelEditOnSlowDoubleClick;
		private NodeExpandAction _nodeExpandActionClick;
		private NodeExpandAction _nodeExpandActionDoubleClick;
		private int _nodeGap;
		private int _nodeHeightMaximum;
		private int _nodeHeightMinimum;
		private Color _nodeHotBackColor;
		private Color _nodeHotColor;
		private FontStyle _nodeHotFontStyle;
		private bool _nodeLabelsEditable;
		private Color _nodeSelectedBackColor;
		private Color _nodeSelectedColor;
		private FontStyle _nodeSelectedFontStyle;
		private Color _nodeSelectedNoFocusBackColor;
		private bool _nodesSelectable;
		private SelectionMode _selectByMouse;
		private bool _selectSameLevelOnly;
		private int _selectedImageIndex;
		private bool _showFullNode;
		private bool _showImageBoxNodeArea;
		private bool _showImageBoxNodeColumn;
		private TextRenderingHint _textRenderingHint;
		private bool _useGroupHotFontStyle;
		private bool _useGroupHotTracking;
		private bool _useGroupSelectedFontStyle;
		private bool _useNodeHotFontStyle;
		private bool _useNodeSelectedFontStyle;
		private bool _useNodeSpecificToolTips;

		// Names the other parts give to the collaborators declared above.
		private BookmarkNodeCollection rootNodes { get { return nodes; } }
		/// <summary>
		/// Each alias is a get-only property over a field rather than a copy, so it always returns
		/// that field's current value. For example, outlookLayoutController returns
		/// firstColumnLayout, the FirstColumnRenderer the constructor creates.
		/// </summary>
		private IControlLayout defaultLayoutController { get { return defaultLayout; } }
		private IControlLayout outlookLayoutController { get { return firstColumnLayout; } }
		/// <summary>
		/// outlookViewController returns titleBarViewController, which the constructor sets to a
		/// TitleBarRenderer. With outlookLayoutController, it names the second pair of built-in
		/// controllers, beside defaultViewController and defaultLayout.
		/// </summary>
		private IViewController outlookViewController { get { return titleBarViewController; } }
		/// <summary>
		/// The constructor does not create editBox, so inlineEditor stays null until something
		/// assigns that field.
		/// </summary>
		private TextBox inlineEditor { get { return editBox; } }
		// One table keyed by the nodes' keys (RegisterNodeKey in .6 fills it; FindNodeByTag in .4 reads it).
		private Hashtable nodesByKey { get { return nodeLookup; } }
		/// <summary>
		/// tagTable and nodesByKey both return nodeLookup, so an entry stored under one name is
		/// found under the other, and clearing either one empties both.
		/// </summary>
		private Hashtable tagTable { get { return nodeLookup; } }
		/// <summary>
		/// savedSelection both reads and writes dragNodes. The constructor does not create that
		/// table, so it is null until something assigns it.
		/// </summary>
		private Hashtable savedSelection { get { return dragNodes; } set { dragNodes = value; } }
		// The button theme renderer also draws the check boxes (ThemesEnabled, DrawCheckBox in .7).
		private ThemeRenderer imeFilter { get { return buttonThemeRenderer; } }
		/// <summary>
		/// imeFilter and checkBoxRenderer both return buttonThemeRenderer, the renderer the
		/// constructor opens for the Button theme class.
		/// </summary>
		private ThemeRenderer checkBoxRenderer { get { return buttonThemeRenderer; } }
		// Dispose (.5) stops four timers: edit, hover, scroll and tooltip.
		private Timer hoverTimer { get { return dragExpandTimer; } }
		/// <summary>
		/// hoverTimer and dragHoverTimer are both dragExpandTimer, which ticks every 1000 ms into
		/// OnHoverTimerTick. Starting or stopping it through one name does the same for the other.
		/// </summary>
		private Timer dragHoverTimer { get { return dragExpandTimer; } }
		/// <summary>
		/// scrollTimer and autoScrollTimer are both dragScrollTimer, which ticks every 250 ms into
		/// OnAutoScrollTimerTick.
		/// </summary>
		private Timer scrollTimer { get { return dragScrollTimer; } }
		private Timer autoScrollTimer { get { return dragScrollTimer; } }
		/// <summary>
		/// clickTimer is editTimer, which ticks every 500 ms into OnClickTimerTick.
		/// </summary>
		private Timer clickTimer { get { return editTimer; } }
		// The hover timer runs while something is dragged over a node (OnDragOver in .6); its tick expands that node.
		private TreeNode2 mouseOverNode { get { return dragTargetNode; } }
		// Dispose (.5) releases the colour table last, with the theme renderers.
		private Ui.Rendering.ColorScheme renderCache { get { return colorScheme; } }
		/// <summary>
		/// dragScrollUp is the writable flag; autoScrollUp only reads it, so the scroll direction
		/// can be changed only through dragScrollUp.
		/// </summary>
		private bool dragScrollUp;
		private bool autoScrollUp { get { return dragScrollUp; } }
		// Width of the bands at the top and bottom of the viewport that scroll while dragging (OnDragOver's example).
		private int dragScrollMargin = 20;
		// One notch of the mouse wheel.
		private const int wheelDeltaUnit = 120;
		private int mouseOverArea;
		private Point mouseLocation;
		private Size themePartSize;
		// Cached font metrics (.7: GetFontHeight, GetGroupFontHeight, GetEmphasisFont ...); -1 = not measured yet.
		private int fontHeight = -1;
		private int groupFontHeight = -1;
		private Font emphasisFont;
		private Font groupEmphasisFont;

		// A node was clicked: the left button went up over it (OnMouseUp in .6). The preview's bookmark tree
		// follows the clicked bookmark.
		public event NodeEventHandler NodeClick;

		/// <summary>
		/// Derived controls can override this to act before, after or instead of raising NodeClick.
		/// When no handler is attached, no NodeEventArgs is allocated.
		/// </summary>
		protected virtual void RaiseNodeClick(TreeNode2 node)
		{
			if (NodeClick != null)
				NodeClick(this, new NodeEventArgs(node));
		}

		// Raised by RaiseEditorOpened (.6) when the inline label editor is shown.
		public event EditorEventHandler EditorOpened;

		// After the scroll offset or the layout changed: the scroll bars and the viewport are settled again on the next paint.
		private void UpdateView() { InvalidateScrollBars(); }
		/// <summary>
		/// RefreshView does exactly what UpdateView does; both only mark the scroll bars stale
		/// through InvalidateScrollBars.
		/// </summary>
		private void RefreshView() { InvalidateScrollBars(); }

		// OnFontChanged (.6): the cached font metrics go, node sizes and the scroll range are measured again.
		private void UpdateFontMetrics()
		{
			// The order is: the measured height first, then the emphasis font, then the cached
			// bold node font. The bold font is disposed and set to null, so GetNodeFont builds a
			// new one from the current Font on its next call instead of handing out a disposed
			// font.
			ResetFontHeight();
			DisposeEmphasisFont();
			if (boldNodeFont != null)
			{
				boldNodeFont.Dispose();
				boldNodeFont = null;
			}
		}

		// After a change of controller or of a setting that changes what they reserve: every node is measured
		// and placed again by the controllers.
		private void LayoutViewControllers()
		{
			// The Nodes property is passed rather than the nodes field, so the layout request
			// covers whatever collection that property returns.
			RequestNodeLayout(Nodes);
		}

		// GroupFont changed (NodeTreeControl.Properties.cs): the group font's cached metrics go; then the nodes are measured
		// again and the scroll range follows.
		private void DoSoftFontChanged()
		{
			// These are the same three steps as UpdateFontMetrics, applied to the group font.
			// Setting boldGroupFont to null makes GetDefaultBoldGroupFont build a fresh copy from
			// the new GroupFont rather than return the disposed one.
			ResetGroupFontHeight();
			DisposeGroupEmphasisFont();
			if (boldGroupFont != null)
			{
				boldGroupFont.Dispose();
				boldGroupFont = null;
			}
		}

		/// <summary>
		/// Node sizes are measured again first, and the layout reset follows, so the reset works
		/// from the new sizes.
		/// </summary>
		private void DoNormalFontChanged()
		{
			UpdateItemHeight();
			UpdateScrollRange();
		}

		// The bold group font TitleBarRenderer measures group text with; owned here.
		private Font boldGroupFont;
		/// <summary>
		/// Built on the first call from the current GroupFont with only the style changed, so a 9
		/// pt regular group font yields a 9 pt bold font of the same family. Later calls return
		/// that same instance. Callers must not dispose it, because DoSoftFontChanged disposes it
		/// when the group font changes.
		/// </summary>
		internal Font GetDefaultBoldGroupFont()
		{
			if (boldGroupFont == null) boldGroupFont = new Font(GroupFont, FontStyle.Bold);
			return boldGroupFont;
		}

		// The bold node font NodeRenderer2 measures emphasized text with (hot or selected font style); owned here.
		internal Font GetNodeFont()
		{
			// Built on first call from the control's Font, not from groupFont or nodeFont. Later
			// calls return the same instance until UpdateFontMetrics disposes it and sets it to
			// null.
			if (boldNodeFont == null) boldNodeFont = new Font(Font, FontStyle.Bold);
			return boldNodeFont;
		}
		private void UpdateItemHeight() { RecalculateNodeSizes(); }
		private void UpdateScrollRange() { ResetLayout(); }

		// Brings the node into view, scrolling in both directions as needed (IsNodeVisible in .3 passes both fixed flags).
		public bool ScrollNodeIntoView(TreeNode2 node) { return ScrollNodeIntoView(node, false, false); }

		// Defaults the constructor applies, one group each, in the order NodeTreeControl.Resets.cs declares the resets.
		private void ResetBorderSettings()
		{
			// the built-in view controllers of the current mode first (resizing and layout go through them), then
			// padding and border
			ResetViewMode();
			ResetPrimaryViewController();
			ResetTooltip();
			ResetBackColor();
			ResetLayoutParts();
			ResetBorderStyle();
			ResetForeColor();
		}
		private void ResetLineSettings()
		{
			// lines, expand boxes and check boxes
			ResetIndent();
			ResetLineColor();
			ResetLineStyle();
			ResetItemSpacing();
			ResetAlignment();
			ResetAllowDrag();
			ResetSelectionColor();
			ResetDisabledColor();
			ResetHotAlignment();
			ResetGridBackColor();
			ResetDropBackColor();
			ResetHoverAlignment();
			ResetScrollBars();
			ResetTextPadding();
			ResetCornerRadius();
			ResetMaxLines();
			ResetRowCount();
			ResetButtonAlignment();
			ResetButtonStyle();
			ResetHeaderBackColor();
			ResetFooterBackColor();
			ResetTitleForeColor();
			ResetSubtitleForeColor();
			ResetCaptionForeColor();
			ResetBadgeForeColor();
		}
		private void ResetScrollSettings()
		{
			// scrolling
			ResetTopMargin();
			ResetBottomMargin();
			ResetUnitKind();
			ResetAutoSize();
			ResetWordWrap();
			ResetStartMode();
			ResetEndMode();
			ResetDoubleBuffered();
		}
		private void ResetGroupSettings()
		{
			// groups and the image box
			ResetShowLines();
			ResetTextQuality();
			ResetMenuFont();
			ResetShowIcons();
			ResetShowMarkers();
			ResetColumnSpacing();
			ResetRowSpacing();
			ResetPaddingWidth();
			ResetLayoutKind();
			ResetSeparatorColor();
			ResetSeparatorTextColor();
			ResetSecondaryTextColor();
			ResetHotTrackColor();
			ResetSelectedBackColor();
			ResetFocusRectangle();
			ResetSelectedBorderColor();
			ResetSelectedTextColor();
			ResetSelectedHoverTextColor();
			ResetAnimated();
			ResetInfoTextColor();
			ResetInfoBackColor();
			ResetTipBackColor();
			ResetControlBackColor();
			ResetSelectable();
			ResetDefaultAlignment();
			ResetDefaultMode();
			ResetImageLayout();
			ResetHeaderFontStyle();
			ResetHeaderVisible();
			ResetFooterFontStyle();
			ResetFooterVisible();
			ResetTitleAlignment();
			ResetTitleMode();
			ResetTitleVisible();
			ResetGutterWidth();
			ResetGutterHeight();
			ResetWrapContent();
			ResetPrimaryAction();
			ResetSecondaryAction();
			ResetBorderVisible();
			ResetEnabledState();
			ResetExpandable();
			ResetCollapsible();
			ResetSortable();
			ResetFilterable();
			ResetItemHeight();
			ResetMaxItems();
		}
		private void ResetColors()
		{
			// node behaviour, images and colours
			ResetSelectionMode();
			ResetDefaultSelection();
			ResetMultiSelect();
			ResetAutoExpand();
			ResetHorizontalScroll();
			ResetVerticalScroll();
			ResetSmoothScroll();
			ResetLoop();
			ResetAutoRepeat();
			ResetTabStop();
			ResetHotKey();
			ResetReadOnly();
			ResetGroupMode();
			ResetDelay();
			ResetRowHeight();
			ResetMaxWidth();
			ResetImageList();
			ResetImageIndex();
			ResetSelectedIndex();
			ResetLeftOffset();
			ResetRightOffset();
			ResetTextRenderingHint();
			ResetHoverBackColor();
			ResetHoverForeColor();
			ResetPressedBackColor();
			ResetFaceColor();
			ResetShadowColor();
		}
		private void ResetNodeFonts()
		{
			// font styles and selection
			ResetCaptionStyle();
			ResetCaptionVisible();
			ResetRenderMode();
			ResetFontStyle();
		}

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
		/// <summary>
		/// The Pen and Brush fields hold GDI+ objects, which keep native handles until they are
		/// disposed. A replaced pen or brush has to be disposed before its field is overwritten, or
		/// the handle lingers until finalization.
		/// </summary>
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
		/// <summary>
		/// Created empty by the constructor; selected nodes are kept as keys of this table.
		/// </summary>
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
		/// <summary>
		/// Created lazily by GetNodeFont and disposed and set to null by UpdateFontMetrics; no
		/// other code in this class writes it.
		/// </summary>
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
		/// <summary>
		/// Created empty by the constructor, together with selectedNodes and nodeLookup.
		/// </summary>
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
		/// Every collaborator is created before the first reset call, so the resets and
		/// RecalculateLayout find the renderers, node collection, controllers, timers, scroll bars
		/// and tables already in place. Moving a creation below the resets would leave that field
		/// null while they run.
		/// </summary>
		public NodeTreeControl()
		{
			// Runs before any renderer or colour scheme of Ui.Rendering is constructed below.
			Ui.Rendering.Bootstrap.Initialize();

			// UserPaint with AllPaintingInWmPaint makes the control draw everything itself in the
			// paint message and skip the separate background erase. OptimizedDoubleBuffer draws
			// into an off-screen buffer first to avoid flicker, and ResizeRedraw repaints the
			// whole client area whenever the size changes.
			SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true);
			// With StandardDoubleClick, a second click within the system double-click time raises
			// DoubleClick as well as Click.
			SetStyle(ControlStyles.StandardDoubleClick, true);

			// Create theme renderers for drawing
			themeRenderer = new ThemeRenderer(this, "TreeView");
			// These are two renderers, for the TreeView and Button theme classes.
			// buttonThemeRenderer is the one reached through the checkBoxRenderer and imeFilter
			// aliases.
			buttonThemeRenderer = new ThemeRenderer(this, "Button");

			// This is the same object the renderCache alias returns.
			colorScheme = new Ui.Rendering.ColorScheme();

			// The collection is given this control as its owner; rootNodes returns it.
			nodes = new BookmarkNodeCollection(this);

			padding = new EdgePadding();
			// Changed passes (sender, e), so the small wrapper with that signature near the top of
			// the class adapts it to the parameterless raiser. Each change to the padding object
			// therefore raises an event of the control.
			padding.Changed+=new EventHandler(RaiseEvent005);

			// Attach to theme changes
			themeRenderer.ThemeOpened+=new EventHandler(OnThemeChanged);
			// One handler serves all four notifications, so it gets no hint of which renderer
			// fired or whether a theme opened or closed.
			themeRenderer.ThemeClosed+=new EventHandler(OnThemeChanged);
			buttonThemeRenderer.ThemeOpened+=new EventHandler(OnThemeChanged);
			buttonThemeRenderer.ThemeClosed+=new EventHandler(OnThemeChanged);

			// There are four built-in controllers, created once and kept for the control's
			// lifetime. defaultViewController and defaultLayout are the NodeRenderer2 and
			// NodeRenderer pair; titleBarViewController and firstColumnLayout are reached as
			// outlookViewController and outlookLayoutController.
			defaultViewController = new NodeRenderer2();
			defaultLayout = new NodeRenderer();
			titleBarViewController = new TitleBarRenderer();
			firstColumnLayout = new FirstColumnRenderer();

			// Create timers
			dragExpandTimer = new Timer();
			// Interval is in milliseconds. A Windows Forms Timer does not tick until Start is
			// called or Enabled is set, so creating the four timers here starts none of them.
			dragExpandTimer.Interval = 1000;
			dragExpandTimer.Tick+=new EventHandler(OnHoverTimerTick);

			dragScrollTimer = new Timer();
			dragScrollTimer.Interval = 250;
			dragScrollTimer.Tick+=new EventHandler(OnAutoScrollTimerTick);

			editTimer = new Timer();
			editTimer.Interval = 500;
			editTimer.Tick+=new EventHandler(OnClickTimerTick);

			tooltipTimer = new Timer();
			tooltipTimer.Interval = 500;
			tooltipTimer.Tick+=new EventHandler(OnTooltipTimerTick);

			// The scroll bars are created before scrollOffset is set and before any default is
			// applied.
			InitializeScrollBars();

			// The scroll position starts at the origin, and the three tables start empty;
			// nodeLookup is the table that nodesByKey and tagTable share.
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
			// ResetImageList, ResetImageIndex and ResetSelectedIndex already ran inside
			// ResetColors. Calling them again here puts their effect after RecalculateLayout and
			// ResetLayout.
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

			// SystemEvents raises UserPreferenceChanged from a static event, so while this handler
			// stays attached it keeps the control reachable. It must be detached when the control
			// is torn down, or the control is never collected.
			SystemEvents.UserPreferenceChanged+=new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		/// <summary>
		/// Every event accessor from here on carries the Property Changed category, which groups
		/// these events under that heading in the designer's event list.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler ActiveViewChanged
		{
			add { activeViewChanged += value; }
			// Delegate subtraction removes only the last occurrence of a handler. A handler added
			// twice therefore stays subscribed once after one removal, and removing a handler that
			// was never added changes nothing.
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
		/// new hides Control.DragOver with a plain EventHandler event, so its subscribers get no
		/// DragEventArgs. Code that subscribes through a Control reference still reaches the base
		/// DragOver, which has its own subscriber list.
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

		/// <summary>
		/// SizeChanged, PaddingChanged and MarginChanged hide the Control events of the same names.
		/// Subscribing through a reference typed as Control attaches to the base event, not to
		/// these fields, so the two lists never share handlers.
		/// </summary>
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
		/// TextChanged and EnabledChanged also hide their Control counterparts. The base events and
		/// these fields keep separate subscriber lists, and which one a caller joins depends on the
		/// static type of the reference it uses.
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
			// Like the other accessors, this one only combines into and removes from its field.
			// Whether and when the handler runs depends on the code that reads the field through
			// its EventNNN property.
			add { selectionModeChanged += value; }
			remove { selectionModeChanged -= value; }
		}
	}
}

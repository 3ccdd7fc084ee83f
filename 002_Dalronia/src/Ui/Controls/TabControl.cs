namespace Ui.Controls;

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Ui.Rendering;
using PageCollection = Ui.Controls.TabPageCollection;
using ColorScheme = Ui.Controls.TabColorScheme;

[DefaultProperty("Appearance")]
[Designer(typeof(TabControlDesigner))]
[ToolboxBitmap(typeof(TabControl))]
[DefaultEvent("SelectionChanged")]
public class TabControl
	: System.Windows.Forms.Panel
{
	#region Constants
	/// <summary>
	/// Each row holds thirteen layout metrics for one visual style, indexed by the MetricIndex
	/// columns; UpdateMetricsRow picks the row, so the row count must cover every style value cast
	/// to int there.
	/// </summary>
	private static int[,] _metrics = {{6,2,2,3,3,1,1,0,1,1,2,0,5},
										{1,1,0,2,3,2,1,1,2,1,3,2,0},
										{1,1,0,1,3,2,1,1,2,1,3,2,0},
										{1,1,0,2,3,2,1,1,2,1,3,2,0},
										{1,1,0,2,3,2,1,1,2,1,3,2,0},
										{1,1,0,2,3,2,1,1,2,1,3,2,0}};

	private static int _borderInset	= 3;
	private static int _borderWidth	= 6;
	private static int _rightGap	= 5;
	private static int _buttonGap	= 3;
	private static int _buttonWidth	= 14;
	private static int _buttonHeight	= 14;
	private static int _imageStripWidth	= 12;
	private static int _imageStripHeight	= 12;
	private static int _plainTopOffset	= 2;
	private static int _plainBottomOffset	= 1;

	private static int _scrollZone	= 20;
	private static int _officeExtraGap	= 5;
	private static int _ideExtraGap	= 5;
	/// <summary>
	/// Pages scrolled off the left edge get this off-screen empty rectangle, so hit tests never
	/// match them and OnDoubleClick can skip them by comparing against it.
	/// </summary>
	private static Rectangle _hiddenRect	= new Rectangle(-999, -999, 0, 0);
	/// <summary>
	/// Shared by every instance and loaded once; button images are picked by position in this
	/// strip, so the order of frames in the bitmap is part of the contract.
	/// </summary>
	private static ImageList _internalImages 	= ResourceLoader.LoadImageList(typeof(TabControl),
															 "Crownwood.DotNetMagic.Resources.ImagesTabControl.bmp",
															 new Size(_imageStripWidth, _imageStripHeight),
															 new Point(0, 0));
	#endregion

	#region Instance varables
	private int _fontHeight;

	// Image display related
	private int _imageWidth;
	private int _imageHeight;
	private int _imageGapTop;
	private int _imageGapBottom;

	private Rectangle _pageAreaRect;
	private Rectangle _contentRect;
	private Rectangle _headerRect;
	private int _headerPaddingY;
	private int _headerPaddingX;
	private int _itemPaddingX;
	private int _itemPaddingY;
	private int _itemPaddingTop;
	private int _itemPaddingBottom;
	private int _metricRow;
	private int _selectedIndex;
	private int _firstVisible;
	private int _hotTrackIndex;
	private int _rowTop;
	private int _lastRowTop;
	private int _hoverDelay;
	private int _hoverZoneSize;
	private int _mouseDownIndex;
	private int _dragIndex;
	private int _maxTitleWidth;

	// Status variables
	private bool _selectOnHover;
	private bool _showTipOnHover;
	private bool _mouseOver;
	private bool _multiLine;
	private bool _reserveExtraLine;
	private bool _fixedWidth;
	private bool _notifyAfterRemove;
	private bool _alignBottom;
	private bool _showCloseButton;
	private bool _showNavButtons;
	private bool _showDropButton;
	private bool _showContentBorder;
	private bool _showBorderFrame;
	private bool _showOnlySelectedTitle;
	private bool _canScrollRight;
	private bool _canScrollLeft;
	private bool _dimUnselectedText;
	private bool _boldSelected;
	private bool _hotTrack;
	private bool _autoSelectOnHover;
	private bool _recalculate;
	private bool _leftMouseDown;
	private bool _dragging;
	private bool _ignoreDrag;
	private bool _defaultBackColor;
	private bool _defaultFont;
	private bool _keepFocus;
	private bool _showTabIcons;
	private bool _ownerDrawTitle;
	private bool _useExtraTopGap;
	private bool _showFrame;
	private bool _useExtraBottomGap;
	private bool _showGlow;
	private bool _rounded;
	private bool _gradientHeader;
	private bool _selectOnDragOver;
	private bool _allowDragOutside;
	private bool _dragInside;
	private bool _layoutSuspended;
	private bool _scrollLeft;
	private bool _reorderable;
	private bool _parentBorderEnabled;
	private bool _menuShowing;

	// Mouse Positioning
	private Point _dragStart;
	private Point _lastDragOver;
	private Point _lastMouseMove;

	// Styling
	private Color _selectedTabColor;
	private Color _textColor;
	private Color _inactiveTextColor;
	private Color _officeBackColor;
	private Color _hoverBorderColor;
	private Color _inactiveBorderColor;
	private Color _backLight;
	private Color _backLightLight;
	private Color _backDark;
	private Color _backDarkDark;

	private ContextPopup _toolTip;
	private Rectangle _toolTipArea;
	private VisualStyle _style;
	private VisualStyle _requestedStyle;
	private ColorScheme _colorScheme;
	private TabLook _tabStyle;
	private TabHeaderVisibility _headerVisibility;

	// Child components
	private Timer _hoverTimer;
	private Timer _dragOverTimer;
	private Timer _toolTipTimer;
	private Timer _dragScrollTimer;
	private TabAppearance _appearance;
	private System.Drawing.Text.HotkeyPrefix _hotkeyPrefix;
	private TabPage _removedPage;
	private ImageList _imageList;
	/// <summary>
	/// Parallel to _pages: entry i is the header rectangle of page i, so every insert or remove on
	/// the collection must keep the two lists the same length.
	/// </summary>
	private ArrayList _tabRects;
	private PageCollection _pages;
	private TabPage _dragPage;
	/// <summary>
	/// Counts how many pages share one hosted control, so it is attached once and only detached
	/// when the last page using it goes away.
	/// </summary>
	private Hashtable _controlRefs;

	// Component handling
	private Ui.Rendering.ColorScheme _colorManager;
	private ImageAttributes _imageAttributes;
	private ThemedButton _closeButton;
	private ThemedButton _leftButton;
	private ThemedButton _rightButton;
	private ThemedButton _dropButton;
	#endregion

	#region Events
	[Category("Action")]
	public event EventHandler CloseRequested;

	[Category("Behavior")]
	public event SelectedItemChangedHandler SelectionChanging;

	[Category("Property Changed")]
	public event SelectedItemChangedHandler SelectionChanged;

	[Category("Focus")]
	public event EventHandler TabFocused;

	[Category("Focus")]
	public event EventHandler TabLostFocus;

	[Category("Behavior")]
	public event TabPageEventHandler TipRequested;

	[Category("Behavior")]
	public event CancelEventHandler ContextMenuOpening;

	[Category("Drag Drop")]
	public event PageMouseHandler PageDraggedOut;

	[Category("Drag Drop")]
	public event MouseEventHandler PageDragMove;

	[Category("Drag Drop")]
	public event MouseDragHandler PageDragDropped;

	[Category("Drag Drop")]
	public event MouseDragHandler PageDragCancelled;

	[Category("Drag Drop")]
	public event TabMovedHandler PageMoved;

	[Category("Action")]
	public event TabPageHandler PageDoubleClicked;

	[Category("Property Changed")]
	public event EventHandler LayoutChanged;

	protected virtual void OnLayoutChanged()
	{
		if (LayoutChanged != null)
			LayoutChanged(this, EventArgs.Empty);
	}

	/// <summary>
	/// Runs before the collection empties, while the selected page can still be read, so
	/// SelectionChanging can report it; HandlePagesRefreshed raises the matching SelectionChanged
	/// afterwards.
	/// </summary>
	protected virtual void HandlePagesCleared()
	{
		_removedPage = null;
		if (_selectedIndex != -1)
		{
			_removedPage = _pages[_selectedIndex];
			DeselectPage(_removedPage);

			// All other contents are blown away
			_selectedIndex = -1;
			_firstVisible = -1;
		}
		// Raised even when nothing was selected, with both pages possibly null, so handlers must
		// accept null on either side.
		OnSelectionChanging(_removedPage, null);

		// Every page loses its property hook and its hosted control here, because the Cleared
		// event gives no per-page removal notifications.
		foreach (TabPage c in _pages)
		{
			c.PropertyChanged -= new TabPage.PropertyChangedHandler(this.OnPagePropertyChanged);
			DetachPage(c);
		}
		_tabRects.Clear();
	}

	/// <summary>
	/// Completes the clear begun in HandlePagesCleared; _removedPage carries the old selection
	/// across the two events and is dropped once reported.
	/// </summary>
	protected virtual void HandlePagesRefreshed()
	{
		this.UpdateLayout();
		OnSelectionChanged(_removedPage, null);
		_removedPage = null;
		this.Invalidate();
	}

	/// <summary>
	/// Runs before the insert, so a selection at or after the new slot is shifted by one to keep
	/// pointing at the same page.
	/// </summary>
	protected virtual void HandlePageInserting(int index, object value)
	{
		// While a tab is being dragged the collection is reshuffled by the drag code itself, which
		// sets _selectedIndex directly, so the usual bookkeeping is skipped.
		if (!_dragging)
		{
			// During suspended layout _selectedIndex only records an intended index, which
			// EndSuspendedLayout validates later, so it is not shifted.
			if (!_layoutSuspended)
			{
				// Do we need to adjust current selection?
				if ((_selectedIndex!=-1) && (_selectedIndex>=index))
					_selectedIndex++;
			}
		}
	}

	/// <summary>
	/// A new page becomes selected if nothing was selected yet or if it arrives already marked
	/// Selected.
	/// </summary>
	protected virtual void HandlePageInserted(int index, object value)
	{
		if (!_dragging)
		{
			bool fChanged = false;

			TabPage tp = (TabPage)value;
			tp.PropertyChanged += new TabPage.PropertyChangedHandler(this.OnPagePropertyChanged);
			AttachPage(tp);

			// Add to array of rectangles
			_tabRects.Add(new Rectangle(0, 0, 0, 0));

			// Is this page selected and not during initialization?
			TabPage por = null;
			// While layout is suspended selection is only recorded, without events or showing
			// controls; EndSuspendedLayout replays it through SelectedIndex.
			if (_layoutSuspended)
			{
				if (tp.Selected)
					_selectedIndex = index;

				if (_firstVisible==-1)
					_firstVisible = 0;
			}
			else if ((_selectedIndex == -1) || (tp.Selected))
			{
				if (_selectedIndex != -1)
					por = _pages[_selectedIndex];

				OnSelectionChanging(por, tp);

				if (_selectedIndex != -1)
					DeselectPage(_pages[_selectedIndex]);

				// IndexOf rather than index, because the page is already in the collection at this
				// point and this gives its actual slot.
				_selectedIndex = _pages.IndexOf(tp);

				if (_firstVisible==-1)
					_firstVisible = 0;

				fChanged = true;
			}

			if (!_layoutSuspended)
			{
				if (fChanged)
				{
					// Layout runs before SelectPage so the page control is sized for the content
					// area before it is shown and focused.
					UpdateLayout();
					SelectPage(tp);
					OnSelectionChanged(por, tp);
				}

				// Runs for every insert so new tab rectangles get real bounds even when the
				// selection did not change.
				UpdateLayout();
				Invalidate();
			}
		}
	}

	/// <summary>
	/// Runs before the page leaves the collection, so neighbours can still be read to name the page
	/// that will inherit the selection.
	/// </summary>
	protected virtual void HandlePageRemoving(int index, object value)
	{
		if (!_dragging)
		{
			_removedPage = (TabPage)value;
			_removedPage.PropertyChanged -= new TabPage.PropertyChangedHandler(this.OnPagePropertyChanged);
			DetachPage(_removedPage);

			_notifyAfterRemove = false;

			// Is this the selected one?
			if (_selectedIndex == index)
			{
				// Find new page to receive notifications
				TabPage por = null;
				// Removing the last page hands the selection to its left neighbour; any other
				// position hands it to the right neighbour, which slides into the removed slot.
				if (index == _pages.Count - 1)
				{
					if (index > 0)
						por = _pages[index - 1];
				}
				else
					por = _pages[index + 1];

				// Notify removal where about to!
				OnSelectionChanging(_removedPage, por);
				// Tells HandlePageRemoved to raise SelectionChanged once the new selection index
				// is known.
				_notifyAfterRemove = true;

				// Actually removing the selected, so no new one can be selected
				DeselectPage(_removedPage);
			}
		}
	}

	/// <summary>
	/// Runs after the page has left the collection, so _pages.Count is already one smaller.
	/// </summary>
	protected virtual void HandlePageRemoved(int index, object value)
	{
		if (!_dragging)
		{
			// Keep the first visible page in range
			if (_firstVisible >= index)
			{
				_firstVisible --;
				if ((_firstVisible==-1) && (_pages.Count > 0))
					_firstVisible = 0;
			}

			// Do we need to adjust current selection?
			if (_selectedIndex >= index)
			{
				if ((_selectedIndex != index) || (_selectedIndex >= _pages.Count))
					_selectedIndex --;

				if ((_selectedIndex==-1) && (_pages.Count > 0))
					_selectedIndex = 0;

				// Showing the page that inherited the selection; a selection before the removed
				// slot is shown again too, which is harmless.
				if (_selectedIndex != -1)
					SelectPage(_pages[_selectedIndex]);
			}

			// Should we notify page selection changed?
			if (_notifyAfterRemove)
			{
				_notifyAfterRemove = false;
				TabPage cef = null;
				if (_selectedIndex >= 0)
					cef = _pages[_selectedIndex];

				OnSelectionChanged(_removedPage, cef);
			}

			_tabRects.RemoveAt(0);
			_removedPage = null;

			UpdateLayout();
			Invalidate();
		}
	}

	#endregion

	#region Construction
	/// <summary>
	/// The four pages events are wired before anything can be added, so every page passes through
	/// the attach and detach handlers.
	/// </summary>
	public TabControl()
		: base()
	{
		// Hook into static events
		Bootstrap.Initialize();

		// Work out styling for owner draw
		SetStyle(ControlStyles.UserPaint |
			ControlStyles.AllPaintingInWmPaint |
			ControlStyles.OptimizedDoubleBuffer, true);

		// Create collections
		_tabRects = new ArrayList();

		// Create default styles and collections
		_pages = new PageCollection();
		_pages.Clearing += new ButtonsClearedHandler(this.HandlePagesCleared);
		_pages.Cleared += new ButtonsClearedHandler(this.HandlePagesRefreshed);
		_pages.Inserting += new ButtonAddedHandler(this.HandlePageInserting);
		_pages.Inserted += new ButtonAddedHandler(this.HandlePageInserted);
		_pages.Removing += new ButtonAddedHandler(this.HandlePageRemoving);
		_pages.Removed += new ButtonAddedHandler(this.HandlePageRemoved);
		// -1 in these fields means "none": no first visible tab, no selection, no hot tab, no
		// hover zone size, no pressed tab, no title width cap.
		_firstVisible = -1;
		_selectedIndex = -1;
		_hotTrackIndex = -1;
		_hoverZoneSize = -1;
		_mouseDownIndex = -1;
		_maxTitleWidth = -1;

		// standard resources
		_imageList = null;
		_imageAttributes = null;

		_toolTip = null;

		// Default constructor values
		_showContentBorder = true;
		_multiLine = false;
		_reserveExtraLine = false;
		_mouseOver = false;
		_canScrollLeft = false;
		_defaultFont = true;
		_defaultBackColor = true;
		_canScrollRight = false;
		_autoSelectOnHover = false;
		_showDropButton = false;
		_reorderable = true;
		_leftMouseDown = false;
		_ignoreDrag = true;
		_showOnlySelectedTitle = false;
		_dragging = false;
		_showBorderFrame = false;
		_dragInside = false;
		_allowDragOutside = false;
		_layoutSuspended = false;
		_selectOnHover = false;
		_showTipOnHover = true;
		_rounded = true;
		_selectOnDragOver = true;
		_useExtraTopGap = false;
		_useExtraBottomGap = false;
		_parentBorderEnabled = false;

		_hotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
		_headerVisibility = TabHeaderVisibility.ShowAlways;
		_keepFocus = true;

		// Default metrics row
		_metricRow = 1;

		// Default delay of 200ms
		_hoverDelay = 200;

		// Set all sizing minimums
		_headerPaddingY = 0;
		_headerPaddingX = 0;
		_itemPaddingX = 0;
		_itemPaddingY = 0;
		_itemPaddingTop = 0;
		_itemPaddingBottom = 0;

		// Not returned by GetDefaultValue, since set in c/tor, so set explicitly
		_gradientHeader = false;

		// Create the default style
		_style = VisualStyle.Office2007Blue;
		_requestedStyle = VisualStyle.Office2007Blue;
		_colorScheme = ColorScheme.LightWhite;
		_tabStyle = TabLook.Standard;

		// Derive colours used when unselected tabs should be drawn
		_hoverBorderColor = Color.FromArgb(128, ForeColor);
		_inactiveBorderColor = _hoverBorderColor;

		// Default forecolour for text
		_textColor = Control.DefaultForeColor;
		_inactiveTextColor = Color.FromArgb(128, _textColor);

		// Default selected headder colour
		_selectedTabColor = SystemColors.ActiveCaption;

		// Create the container
		_controlRefs = new Hashtable();

		// Create the manager
		_colorManager = new Ui.Rendering.ColorScheme();

		// Create buttons used for scrolling
		_closeButton = new BackgroundPanel(this);
		_leftButton = new BackgroundPanel(this);
		_rightButton = new BackgroundPanel(this);
		_dropButton = new BackgroundPanel(this);

		// Buttons do not use the gradient drawing
		_closeButton.GradientOffice2003 = false;
		_leftButton.GradientOffice2003 = false;
		_rightButton.GradientOffice2003 = false;
		_dropButton.GradientOffice2003 = false;

		_closeButton.AlwaysEnabled = true;
		_leftButton.AlwaysEnabled = true;
		_rightButton.AlwaysEnabled = true;
		_dropButton.AlwaysEnabled = true;

		// Indices into the shared image strip; UpdateNavButtons swaps between these and their
		// disabled neighbours, so keep them in step.
		_closeButton.Image = _internalImages.Images[4];
		_leftButton.Image = _internalImages.Images[0];
		_rightButton.Image = _internalImages.Images[2];
		_dropButton.Image = _internalImages.Images[7];

		// Handel all the click events
		_closeButton.Click += new EventHandler(this.OnCloseClick);
		_leftButton.Click += new EventHandler(this.OnScrollLeftClick);
		_rightButton.Click += new EventHandler(this.OnScrollRightClick);
		_dropButton.Click += new EventHandler(this.OnDropDownClick);

		// These will be positioned and made visible or not in the UpdateLayout method
		_dropButton.Size = _leftButton.Size = _rightButton.Size = _closeButton.Size = new Size(_buttonWidth, _buttonHeight);
		// Buttons become child controls of the tab control, so page controls added later are
		// siblings and can overlap them.
		Controls.AddRange(new System.Windows.Forms.Control[] {_closeButton, _leftButton, _rightButton, _dropButton});

		_imageWidth = _imageHeight = 16;

		// Must run before the timers and fonts below since it sets the flags UpdateLayout reads
		// and picks the metric row.
		ApplyAppearance(TabAppearance.MultiForm);

		// Timers
		_hoverTimer = new Timer();
		_hoverTimer.Interval = _hoverDelay;
		_hoverTimer.Tick += new EventHandler(this.OnHoverTimerTick);

		_dragOverTimer = new Timer();
		_dragOverTimer.Interval = 200;
		_dragOverTimer.Tick += new EventHandler(this.OnDragOverTimerTick);

		_dragScrollTimer = new Timer();
		_dragScrollTimer.Interval = 333;
		_dragScrollTimer.Tick += new EventHandler(this.OnDragScrollTimerTick);

		_toolTipTimer = new Timer();
		_toolTipTimer.Interval = 500;
		_toolTipTimer.Tick += new EventHandler(this.OnToolTipTimerTick);

		// Setup for runtime events
		Microsoft.Win32.SystemEvents.UserPreferenceChanged += new Microsoft.Win32.UserPreferenceChangedEventHandler(this.HandleUserPreferenceChanged);

		// Set initial font and layout
		ApplyFont(new Font(SystemInformation.MenuFont, FontStyle.Regular));

		// Set initial color scheme
		ApplyBackColor(SystemColors.Control);

		// Load the resources
		UpdateImageAttributes();

		// Set initial layout
		ResetAllowDrop();
		ResetSelectOnDragOver();
		ResetSelectOnHover();
		ResetRounded();
		UpdateLayout();
	}

	/// <summary>
	/// ImageAttributes is detached from every button before being disposed so no button paints with
	/// a disposed object.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Cleanup supporting objects
			if (_imageAttributes != null)
			{
				_leftButton.ImageAttributes = null;
				_rightButton.ImageAttributes = null;
				_closeButton.ImageAttributes = null;
				_dropButton.ImageAttributes = null;
				_imageAttributes.Dispose();
				_imageAttributes = null;
			}

			// Detach event handlers
			_hoverTimer.Tick -= new EventHandler(this.OnHoverTimerTick);
			_dragOverTimer.Tick -= new EventHandler(this.OnDragOverTimerTick);
			_toolTipTimer.Tick -= new EventHandler(this.OnToolTipTimerTick);
			_dragScrollTimer.Tick -= new EventHandler(this.OnDragScrollTimerTick);

			// Stop and dispose are wrapped so a failure on one timer during teardown does not skip
			// base.Dispose.
			try
			{
				// Terminate the timer
				_hoverTimer.Stop();
				_dragOverTimer.Stop();
				_toolTipTimer.Stop();
				_dragScrollTimer.Stop();
				_hoverTimer.Dispose();
				_dragOverTimer.Dispose();
				_toolTipTimer.Dispose();
				_dragScrollTimer.Dispose();
			}
			catch{}

			// Unhooking the static event is what lets this control be collected after disposal.
			Microsoft.Win32.SystemEvents.UserPreferenceChanged -= new Microsoft.Win32.UserPreferenceChangedEventHandler(this.HandleUserPreferenceChanged);

			// Remove reference on the color manager
			_colorManager.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Hides the base method so _layoutSuspended is set; selection changes are then only recorded
	/// until ResumeLayout.
	/// </summary>
	public new void SuspendLayout()
	{
		_layoutSuspended = true;
		base.SuspendLayout();
	}

	/// <summary>
	/// The selection replay must happen before base.ResumeLayout so the final layout sees the
	/// resolved selection.
	/// </summary>
	public new void ResumeLayout()
	{
		EndSuspendedLayout();
		base.ResumeLayout();
	}

	public new void ResumeLayout(bool performLayout)
	{
		EndSuspendedLayout();
		base.ResumeLayout(performLayout);
	}

	#endregion

	#region Properties
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public new System.Windows.Forms.Control.ControlCollection Controls
	{
		get
		{
			return base.Controls;
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("Appearance")]
	public virtual PageCollection Pages
	{
		get
		{
			return _pages;
		}
	}

	[Category("Appearance")]
	public override Font Font
	{
		get
		{
			return base.Font;
		}

		// Null and unchanged fonts are ignored; otherwise _defaultFont records whether this is the
		// menu font, which decides if system preference changes may replace it.
		set
		{
			if ((value!=null) && (value!=base.Font))
			{
				// The temporary font is compared and disposed at once; only the equality result is
				// kept.
				using (Font def = new Font(SystemInformation.MenuFont, FontStyle.Regular))
					_defaultFont = def.Equals(value);

				ApplyFont(value);
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsFontChanged()
	{
		return !_defaultFont;
	}

	[Category("Behavior")]
	[DefaultValue(true)]
	public override bool AllowDrop
	{
		get
		{
			return base.AllowDrop;
		}
		set
		{
			base.AllowDrop = value;
		}
	}

	public void ResetAllowDrop()
	{
		AllowDrop = true;
	}

	[Category("Appearance")]
	[DefaultValue(System.Drawing.Text.HotkeyPrefix.Show)]
	public System.Drawing.Text.HotkeyPrefix HotkeyPrefix
	{
		get
		{
			return _hotkeyPrefix;
		}

		set
		{
			if (value != _hotkeyPrefix)
			{
				// Change property and repaint
				_hotkeyPrefix = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetHotkeyPrefix()
	{
		HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
	}

	[Category("Appearance")]
	[DefaultValue(typeof(Size), "16,16")]
	[Description("Size of images that appear in tab headers.")]
	public Size ImageSize
	{
		get
		{
			return new Size(_imageWidth, _imageHeight);
		}

		set
		{
			// Each dimension is clamped to at least 1 so image areas never collapse to zero width
			// or height.
			_imageWidth = Math.Max(value.Width, 1);
			_imageHeight = Math.Max(value.Height, 1);

			_recalculate = true;
			Invalidate();
		}
	}

	public void ResetImageSize()
	{
		ImageSize = new Size(16,16);
	}

	[DefaultValue(true)]
	[Category("Behavior")]
	public bool Reorderable
	{
		get
		{
			return _reorderable;
		}
		set
		{
			_reorderable = value;
		}
	}

	public void ResetReorderable()
	{
		Reorderable = true;
	}

	[Category("Appearance")]
	public override Color ForeColor
	{
		get
		{
			return _textColor;
		}
		// ForeColor and TextColor share _textColor, so setting either changes title colour for
		// both.
		set
		{
			if (_textColor != value)
			{
				_textColor = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsForeColorChanged()
	{
		return (_textColor != Control.DefaultForeColor);
	}

	[Category("Appearance")]
	public override Color BackColor
	{
		get
		{
			return base.BackColor;
		}

		set
		{
			if (BackColor != value)
			{
				// Tracks whether the back colour is still the system default; many colour getters
				// switch to style colours only while this is true.
				_defaultBackColor = (value == SystemColors.Control);
				ApplyBackColor(value);
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsBackColorChanged()
	{
		return (BackColor != SystemColors.Control);
	}

	[Category("Appearance")]
	public Color HoverBorderColor
	{
		get
		{
			return _hoverBorderColor;
		}

		set
		{
			if (_hoverBorderColor != value)
			{
				// Change property and load new resources
				_hoverBorderColor = value;
				UpdateImageAttributes();
			}
		}
	}

	private bool IsHoverBorderColorChanged()
	{
		return (_hoverBorderColor != Color.FromArgb(128, ForeColor));
	}

	public void ResetHoverBorderColor()
	{
		HoverBorderColor = Color.FromArgb(128, ForeColor);
	}

	[Category("Appearance")]
	public virtual Color InactiveBorderColor
	{
		get
		{
			return _inactiveBorderColor;
		}

		set
		{
			if (_inactiveBorderColor != value)
			{
				// Change property and load new resources
				_inactiveBorderColor = value;
				UpdateImageAttributes();
			}
		}
	}

	private bool IsInactiveBorderColorChanged()
	{
		return (_inactiveBorderColor != Color.FromArgb(128, ForeColor));
	}

	public void ResetInactiveBorderColor()
	{
		InactiveBorderColor = Color.FromArgb(128, ForeColor);
	}

	[RefreshProperties(RefreshProperties.All)]
	[DefaultValue(TabAppearance.MultiForm)]
	[Category("Appearance")]
	public virtual TabAppearance LayoutMode
	{
		get
		{
			return _appearance;
		}

		set
		{
			if (_appearance != value)
			{
				ApplyAppearance(value);
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetLayoutMode()
	{
		LayoutMode = TabAppearance.MultiForm;
	}

	[DefaultValue(typeof(VisualStyle), "Office2007Blue")]
	[Category("Appearance")]
	public virtual VisualStyle Style
	{
		get
		{
			return _requestedStyle;
		}

		set
		{
			// The requested style is kept for the getter, while drawing uses the resolved style,
			// so Style can read back a value that differs from _style.
			if (_requestedStyle != value)
			{
				// Set values
				_requestedStyle = value;

				// Map onto the style actually used for drawing
				_style = ColorHelper.ResolveVisualStyle(value);

				// Inform the relevant components
				_colorManager.Style = _style;
				_closeButton.Style = _style;
				_leftButton.Style = _style;
				_rightButton.Style = _style;
				_dropButton.Style = _style;

				// Refresh the display
				UpdateMetricsRow();
				UpdateImageAttributes();
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetStyle()
	{
		Style = VisualStyle.Office2007Blue;
	}

	[DefaultValue(typeof(ColorScheme), "LightWhite")]
	[Category("Office")]
	public virtual ColorScheme ColorScheme
	{
		get
		{
			return _colorScheme;
		}

		set
		{
			// Only interested if its a new value
			if (_colorScheme != value)
			{
				_colorScheme = value;

				// Refresh the display
				UpdateMetricsRow();
				UpdateImageAttributes();
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetColorScheme()
	{
		this.ColorScheme = ColorScheme.LightWhite;
	}

	[Category("Office")]
	[DefaultValue(typeof(TabLook), "Standard")]
	public virtual TabLook TabStyle
	{
		get
		{
			return _tabStyle;
		}

		set
		{
			// Only interested if its a new value
			if (_tabStyle != value)
			{
				_tabStyle = value;

				// Refresh the display
				UpdateMetricsRow();
				UpdateImageAttributes();
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetTabStyle()
	{
		this.TabStyle = TabLook.Standard;
	}

	[DefaultValue(true)]
	[Category("Behavior")]
	public virtual bool SelectOnDragOver
	{
		get
		{
			return _selectOnDragOver;
		}

		set
		{
			_selectOnDragOver = value;
		}
	}

	public void ResetSelectOnDragOver()
	{
		SelectOnDragOver = true;
	}

	[Category("Behavior")]
	[DefaultValue(false)]
	[Description("Indicates if dragging outside the tab area is allowed.")]
	public virtual bool AllowDragOutside
	{
		get
		{
			return _allowDragOutside;
		}

		set
		{
			_allowDragOutside = value;
		}
	}

	public void ResetAllowDragOutside()
	{
		AllowDragOutside = false;
	}

	[Category("Behavior")]
	[DefaultValue(false)]
	public virtual bool SelectOnHover
	{
		get
		{
			return _selectOnHover;
		}

		set
		{
			_selectOnHover = value;
		}
	}

	public void ResetSelectOnHover()
	{
		SelectOnHover = false;
	}

	[Category("Behavior")]
	[DefaultValue(false)]
	public virtual bool ShowTipOnHover
	{
		get
		{
			return _showTipOnHover;
		}

		set
		{
			_showTipOnHover = value;
		}
	}

	public void ResetShowTipOnHover()
	{
		ShowTipOnHover = false;
	}

	[Category("Appearance")]
	[DefaultValue(false)]
	public virtual bool HotTrack
	{
		get
		{
			return _hotTrack;
		}

		set
		{
			if (_hotTrack != value)
			{
				_hotTrack = value;

				// Cannot have an index when not enabled
				if (!_hotTrack)
					_hotTrackIndex = -1;

				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetHotTrack()
	{
		HotTrack = false;
	}

	[Category("Appearance")]
	public virtual Color SelectedTabColor
	{
		get
		{
			return _selectedTabColor;
		}

		set
		{
			if (_selectedTabColor != value)
			{
				_selectedTabColor = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsSelectedTabColorChanged()
	{
		return (_selectedTabColor != SystemColors.ActiveCaption);
	}

	public void ResetSelectedTabColor()
	{
		SelectedTabColor = SystemColors.ActiveCaption;
	}

	[Category("Appearance")]
	public virtual Color TextColor
	{
		get
		{
			return _textColor;
		}

		set
		{
			if (_textColor != value)
			{
				_textColor = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsTextColorChanged()
	{
		return (_textColor != Control.DefaultForeColor);
	}

	public void ResetTextColor()
	{
		TextColor = Control.DefaultForeColor;
	}

	[Category("Appearance")]
	public virtual Color InactiveTextColor
	{
		get
		{
			return _inactiveTextColor;
		}

		set
		{
			if (_inactiveTextColor != value)
			{
				_inactiveTextColor = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsInactiveTextColorChanged()
	{
		return (_inactiveTextColor != Color.FromArgb(128, Control.DefaultForeColor));
	}

	public void ResetInactiveTextColor()
	{
		InactiveTextColor = Color.FromArgb(128, Control.DefaultForeColor);
	}

	[Browsable(false)]
	public virtual Rectangle HeaderBounds
	{
		get
		{
			return _headerRect;
		}
	}

	private bool IsHeaderBoundsChanged()
	{
		return false;
	}

	[Browsable(false)]
	public virtual Rectangle ContentBounds
	{
		get
		{
			return _contentRect;
		}
	}

	private bool IsContentBoundsChanged()
	{
		return false;
	}

	[Category("Appearance")]
	public virtual ImageList ImageList
	{
		get
		{
			return _imageList;
		}

		set
		{
			if (_imageList != value)
			{
				_imageList = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	private bool IsImageListSet()
	{
		return (_imageList != null);
	}

	public void ResetImageList()
	{
		ImageList = null;
	}

	[Category("Appearance")]
	public virtual bool AlignBottom
	{
		get
		{
			return _alignBottom;
		}

		set
		{
			if (_alignBottom != value)
			{
				_alignBottom = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	/// <summary>
	/// In MultiForm and Plain the flag is used as stored; in other modes its meaning is inverted.
	/// The other Resolve and Toggle pairs follow the same rule.
	/// </summary>
	protected bool ResolveAlignBottom()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				return _alignBottom;
			default:
				return !_alignBottom;
		}
	}

	/// <summary>
	/// Sets the flag to the value that means "not aligned to bottom" for the current mode rather
	/// than flipping it.
	/// </summary>
	public void ToggleAlignBottom()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				AlignBottom = false;
				break;
			default:
				AlignBottom = true;
				break;
		}
	}

	[Category("Appearance")]
	public virtual bool ShowCloseButton
	{
		get
		{
			return _showCloseButton;
		}

		set
		{
			if (_showCloseButton != value)
			{
				_showCloseButton = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	protected bool ResolveShowCloseButton()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				return _showCloseButton;
			default:
				return !_showCloseButton;
		}
	}

	public void ToggleShowCloseButton()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				ShowCloseButton = false;
				break;
			default:
				ShowCloseButton = true;
				break;
		}
	}

	[Category("Appearance")]
	public virtual bool ShowNavButtons
	{
		get
		{
			return _showNavButtons;
		}

		set
		{
			if (_showNavButtons != value)
			{
				_showNavButtons = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	protected bool ResolveShowNavButtons()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				return _showNavButtons;
			default:
				return !_showNavButtons;
		}
	}

	public void ToggleShowNavButtons()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				ShowNavButtons = false;
				break;
			default:
				ShowNavButtons = true;
				break;
		}
	}

	[Category("Appearance")]
	[DefaultValue(true)]
	public virtual bool ShowDropButton
	{
		get
		{
			return _showDropButton;
		}

		set
		{
			if (_showDropButton != value)
			{
				_showDropButton = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetShowDropButton()
	{
		ShowDropButton = true;
	}

	[Category("Appearance")]
	public virtual bool FixedWidth
	{
		get
		{
			return _fixedWidth;
		}

		set
		{
			if (_fixedWidth != value)
			{
				_fixedWidth = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	/// <summary>
	/// Unlike the other Resolve methods, MultiForm and Plain invert this flag, because
	/// ApplyAppearance sets it true in those modes.
	/// </summary>
	protected bool ResolveFixedWidth()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				return !_fixedWidth;
			default:
				return _fixedWidth;
		}
	}

	public void ToggleFixedWidth()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				FixedWidth = true;
				break;
			default:
				FixedWidth = false;
				break;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public virtual bool GradientHeader
	{
		get
		{
			return _gradientHeader;
		}

		set
		{
			if (_gradientHeader != value)
			{
				_gradientHeader = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetGradientHeader()
	{
		GradientHeader = false;
	}

	[Category("Appearance")]
	public virtual bool BoldSelected
	{
		get
		{
			return _boldSelected;
		}

		set
		{
			if (_boldSelected != value)
			{
				_boldSelected = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	protected bool ResolveBoldSelected()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				return _boldSelected;
			default:
				return !_boldSelected;
		}
	}

	public void ToggleBoldSelected()
	{
		switch(_appearance)
		{
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				BoldSelected = false;
				break;
			default:
				BoldSelected = true;
				break;
		}
	}

	[DefaultValue(false)]
	[Category("Appearance")]
	public virtual bool ReserveExtraLine
	{
		get
		{
			return _reserveExtraLine;
		}

		set
		{
			if (_reserveExtraLine != value)
			{
				_reserveExtraLine = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetReserveExtraLine()
	{
		ReserveExtraLine = false;
	}

	[DefaultValue(false)]
	[Category("Appearance")]
	public virtual bool MultiLine
	{
		get
		{
			return _multiLine;
		}

		set
		{
			if (_multiLine != value)
			{
				_multiLine = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetMultiLine()
	{
		MultiLine = false;
	}

	[Category("Appearance")]
	[DefaultValue(0)]
	public virtual int HeaderPaddingX
	{
		get
		{
			return _headerPaddingX;
		}

		set
		{
			if (_headerPaddingX != value)
			{
				_headerPaddingX = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetHeaderPaddingX()
	{
		HeaderPaddingX = 0;
	}

	[Category("Appearance")]
	[DefaultValue(0)]
	public virtual int HeaderPaddingY
	{
		get
		{
			return _headerPaddingY;
		}

		set
		{
			if (_headerPaddingY != value)
			{
				_headerPaddingY = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetHeaderPaddingY()
	{
		HeaderPaddingY = 0;
	}

	[Category("Appearance")]
	[DefaultValue(0)]
	public virtual int ItemPaddingX
	{
		get
		{
			return _itemPaddingX;
		}

		set
		{
			if (_itemPaddingX != value)
			{
				_itemPaddingX = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetItemPaddingX()
	{
		ItemPaddingX = 0;
	}

	[Category("Appearance")]
	[DefaultValue(0)]
	public virtual int ItemPaddingY
	{
		get
		{
			return _itemPaddingY;
		}

		set
		{
			if (_itemPaddingY != value)
			{
				_itemPaddingY = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetItemPaddingY()
	{
		ItemPaddingY = 0;
	}

	[Category("Appearance")]
	[DefaultValue(0)]
	public virtual int ItemPaddingTop
	{
		get
		{
			return _itemPaddingTop;
		}

		set
		{
			if (_itemPaddingTop != value)
			{
				_itemPaddingTop = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	[DefaultValue(0)]
	[Category("Appearance")]
	public virtual int ItemPaddingBottom
	{
		get
		{
			return _itemPaddingBottom;
		}

		set
		{
			if (_itemPaddingBottom != value)
			{
				_itemPaddingBottom = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	/// <summary>
	/// Extra left offset before the first tab: Office styles use the top-gap setting, IDE2005 the
	/// bottom-gap setting, other styles none.
	/// </summary>
	private int GetTabsLeftOffset()
	{
		if (IsOfficeStyle)
		{
			if (_useExtraTopGap)
				return _officeExtraGap;
			else
				return _itemPaddingTop;
		}
		else
		{
			if (_style == VisualStyle.IDE2005)
			{
				if (_useExtraBottomGap)
					return _ideExtraGap;
				else
					return _itemPaddingBottom;
			}
		}

		return 0;
	}

	public void ResetItemPaddingTop()
	{
		ItemPaddingTop = 0;
	}

	[DefaultValue(true)]
	[Category("Appearance")]
	public virtual bool ShowContentBorder
	{
		get
		{
			return _showContentBorder;
		}

		set
		{
			if (_showContentBorder != value)
			{
				_showContentBorder = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetShowContentBorder()
	{
		ShowContentBorder = true;
	}

	[Category("Appearance")]
	[DefaultValue(false)]
	public virtual bool ShowBorderFrame
	{
		get
		{
			return _showBorderFrame;
		}

		set
		{
			if (_showBorderFrame != value)
			{
				_showBorderFrame = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetShowBorderFrame()
	{
		ShowBorderFrame = true;
	}

	[DefaultValue(true)]
	[Category("Office")]
	public virtual bool ShowFrame
	{
		get
		{
			return _showFrame;
		}

		set
		{
			if (_showFrame != value)
			{
				_showFrame = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetShowFrame()
	{
		ShowFrame = true;
	}

	[DefaultValue(false)]
	[Category("Office")]
	public virtual bool UseExtraTopGap
	{
		get
		{
			return _useExtraTopGap;
		}

		set
		{
			if (_useExtraTopGap != value)
			{
				_useExtraTopGap = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetUseExtraTopGap()
	{
		UseExtraTopGap = false;
	}

	[Category("Appearance")]
	[DefaultValue(false)]
	public virtual bool OwnerDrawTitle
	{
		get
		{
			return _ownerDrawTitle;
		}

		set
		{
			if (_ownerDrawTitle != value)
			{
				_ownerDrawTitle = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetOwnerDrawTitle()
	{
		OwnerDrawTitle = false;
	}

	[Category("Appearance")]
	[DefaultValue(true)]
	public virtual bool ShowTabIcons
	{
		get
		{
			return _showTabIcons;
		}

		set
		{
			if (_showTabIcons != value)
			{
				_showTabIcons = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetShowTabIcons()
	{
		ShowTabIcons = true;
	}

	[Category("IDE2005")]
	[DefaultValue(true)]
	public virtual bool ShowGlow
	{
		get
		{
			return _showGlow;
		}

		set
		{
			if (_showGlow != value)
			{
				_showGlow = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetShowGlow()
	{
		ShowGlow = true;
	}

	[Category("IDE2005")]
	[DefaultValue(false)]
	public virtual bool UseExtraBottomGap
	{
		get
		{
			return _useExtraBottomGap;
		}

		set
		{
			if (_useExtraBottomGap != value)
			{
				_useExtraBottomGap = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	public void ResetUseExtraBottomGap()
	{
		UseExtraBottomGap = false;
	}

	[DefaultValue(true)]
	[Category("IDE2005")]
	public virtual bool Rounded
	{
		get
		{
			return _rounded;
		}

		set
		{
			if (_rounded != value)
			{
				_rounded = value;
				Invalidate();
			}
		}
	}

	public void ResetRounded()
	{
		Rounded = true;
	}

	[DefaultValue(false)]
	[Category("Appearance")]
	public virtual bool ShowOnlySelectedTitle
	{
		get
		{
			return _showOnlySelectedTitle;
		}

		set
		{
			if (_showOnlySelectedTitle != value)
			{
				_showOnlySelectedTitle = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetShowOnlySelectedTitle()
	{
		ShowOnlySelectedTitle = false;
	}

	[DefaultValue(200)]
	[Category("Behavior")]
	public int HoverDelay
	{
		get
		{
			return _hoverDelay;
		}

		set
		{
			if (_hoverDelay != value)
			{
				_hoverDelay = value;
				_hoverTimer.Interval = value;
			}
		}
	}

	public void ResetHoverDelay()
	{
		HoverDelay = 200;
	}

	[DefaultValue(typeof(TabHeaderVisibility), "ShowAlways")]
	[Category("Appearance")]
	public virtual TabHeaderVisibility HeaderVisibility
	{
		get
		{
			return _headerVisibility;
		}

		set
		{
			if (_headerVisibility != value)
			{
				_headerVisibility = value;
				UpdateLayout();
				Invalidate();
			}
		}
	}

	protected bool IsHeaderVisible()
	{
		return (HeaderVisibility != TabHeaderVisibility.ShowAlways);
	}

	public void ResetHeaderVisibility()
	{
		HeaderVisibility = TabHeaderVisibility.ShowAlways;
	}

	[Category("Behavior")]
	[DefaultValue(-1)]
	[Description("Vector used to test if mouse over should show tab headers")]
	public int HoverZoneSize
	{
		get
		{
			return _hoverZoneSize;
		}
		set
		{
			_hoverZoneSize = value;
		}
	}

	public void ResetHoverZoneSize()
	{
		HoverZoneSize = -1;
	}

	[Category("Appearance")]
	[DefaultValue(false)]
	public virtual bool AutoSelectOnHover
	{
		get
		{
			return _autoSelectOnHover;
		}

		set
		{
			if (_autoSelectOnHover != value)
			{
				_autoSelectOnHover = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetAutoSelectOnHover()
	{
		AutoSelectOnHover = false;
	}

	[DefaultValue(-1)]
	[Category("Appearance")]
	public int MaxTitleWidth
	{
		get
		{
			return _maxTitleWidth;
		}
		set
		{
			if (_maxTitleWidth != value)
			{
				_maxTitleWidth = value;
				_recalculate = true;
				Invalidate();
			}
		}
	}

	public void ResetMaxTitleWidth()
	{
		MaxTitleWidth = -1;
	}

	[DefaultValue(true)]
	[Category("Behavior")]
	public virtual bool KeepFocus
	{
		get
		{
			return _keepFocus;
		}

		set
		{
			if (_keepFocus != value)
			{
				_keepFocus = value;
			}
		}
	}

	public void ResetKeepFocus()
	{
		KeepFocus = true;
	}
	#endregion

	#region Public Methods
	[DefaultValue(-1)]
	[Browsable(false)]
	public virtual int SelectedIndex
	{
		get
		{
			return _selectedIndex;
		}

		// While suspended any value is stored without range checks; EndSuspendedLayout clamps it
		// to the page count.
		set
		{
			if (_layoutSuspended)
			{
				// Just remember the index for later use when ResumeLayout is called
				_selectedIndex = value;
			}
			else if ((value>=0) && (value<_pages.Count) && (_selectedIndex!=value))
			{
				// Get the newly selected page and the old selected page
				TabPage por = null;
				TabPage cef = null;

				if (_selectedIndex!=-1)
					por = _pages[_selectedIndex];

				if (value!=-1)
					cef = _pages[value];

				// Raise events and change internal values
				OnSelectionChanging(por, cef);
				if (por!=null)
					DeselectPage(por);

				_selectedIndex = value;

				if (cef!=null)
				{
					// The newly selected page needs to be shown
					SelectPage(cef);

					// And scroll into view if not visible
					ScrollToPage(cef);
				}

				UpdateLayout();
				Invalidate();
				OnSelectionChanged(por, cef);
			}
		}
	}

	[DefaultValue(null)]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public virtual TabPage SelectedPage
	{
		get
		{
			// The index can be stale relative to the collection while it is being changed, so an
			// out-of-range read returns null instead of throwing.
			try
			{
				if (_selectedIndex==-1)
					return null;
				else
					return _pages[_selectedIndex];
			}
			catch
			{
				// prevent exceptions when the TabPages collection is empty
				return null;
			}
		}

		set
		{
			if (value != null)
			{
				// Find the index of the page object
				int i = _pages.IndexOf(value);

				// Ignore requests to select unknown pages
				if (i!=-1)
					SelectedIndex = i;
			}
		}
	}

	public TabPage FindPageByControl(System.Windows.Forms.Control control)
	{
		foreach(TabPage tp in Pages)
		{
			if (tp.Control == control)
				return tp;
		}

		return null;
	}

	/// <summary>
	/// Returns the page whose header contains the point, but not where the header lies under the
	/// first visible button from the right group.
	/// </summary>
	public TabPage GetPageAtPoint(Point pt)
	{
		// Check that point appears in the display area
		for(int i=0; i<_pages.Count; i++)
		{
			// Check if mouse is over page header
			if (((Rectangle)_tabRects[i]).Contains(pt))
			{
				// Ignore if this point is part of any scrolling button
				if (_dropButton.Visible)
				{
					if (pt.X >= _dropButton.Left)
						return null;
				}
				else if (_leftButton.Visible)
				{
					if (pt.X >= _leftButton.Left)
						return null;
				}
				else if (_closeButton.Visible && (pt.X >= _closeButton.Left))
					return null;

				// Return the matching page reference
				return _pages[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Drag hit test: each tab is widened up to the next tab's left edge and stretched to the full
	/// screen height, so moving up or down while dragging keeps a target.
	/// </summary>
	public TabPage ResolvePageUnderMouse(Point pt)
	{
		TabPage tp = null;
		int i = -1;

		// Tabs starting right of the leftmost visible button count as hidden; width ends up as
		// that button's left edge minus one.
		int width = this.Width;
		if (_closeButton.Visible)
			width = _closeButton.Left - 1;

		if (_leftButton.Visible)
			width = _leftButton.Left - 1;

		if (_dropButton.Visible)
			width = _dropButton.Left - 1;

		Rectangle rectScreen = Screen.GetBounds(pt);

		// Check that point appears in the display area
		for(int i1=_firstVisible; i1<_pages.Count; i1++)
		{
			Rectangle r = (Rectangle)_tabRects[i1];

			// Include all visible tabs
			if (r.Left < width)
				i = i1;

			// Extend the tab up to the start of the next one
			if (i1 < _pages.Count - 1)
			{
				Rectangle r1 = (Rectangle)_tabRects[i1 + 1];
				r.Width = r1.Left - r.Left;
			}

			r.Y = rectScreen.Top;
			r.Height = rectScreen.Height;

			// Check if mouse is over this page
			if (r.Contains(pt))
			{
				// Ignore if this point is part of any scrolling button
				if (_dropButton.Visible)
				{
					if (pt.X >= _dropButton.Left)
						break;
				}
				else if (_leftButton.Visible)
				{
					if (pt.X >= _leftButton.Left)
						break;
				}
				else if (_closeButton.Visible && (pt.X >= _closeButton.Left))
					break;

				// When hovering just right of the selected tab, the selected tab's own extended
				// area is checked first so the dragged page does not flip back and forth between
				// the two.
				if ((_selectedIndex != -1) && (_selectedIndex == (i1-1)))
				{
					Rectangle f = (Rectangle)_tabRects[i1-1];
					f.Width = r.Width;
					f.Y=rectScreen.Top;
					f.Height=rectScreen.Height;

					// Is it the previous one?
					if (f.Contains(pt))
					{
						tp = _pages[i1-1];
						break;
					}
				}

				// Return the matching page reference
				tp = _pages[i1];
				break;
			}
		}

		// Default to scrolling in the correct direction
		bool scroll = false;
		// Near either edge of the control, or off every tab, the target comes from the edge zones:
		// within 20 pixels of the first visible tab scrolls left, near the last visible tab
		// scrolls right.
		if ((tp==null) || ((pt.X <= _scrollZone) || (pt.X >= (this.Width-_scrollZone))))
		{
			if (_pages.Count > 0)
			{
				Rectangle r = (Rectangle)_tabRects[_firstVisible];
				if (pt.X <= (r.Left + _scrollZone))
				{
					tp = _pages[_firstVisible];

					// Should we scroll?
					if (_firstVisible>0)
					{
						scroll = true;
						_scrollLeft = true;
					}
				}
				else if (i >= 0)
				{
					r = (Rectangle)_tabRects[i];
					if (pt.X >= (r.Left - _scrollZone))
					{
						tp = _pages[i];

						if (_canScrollRight)
						{
							scroll = true;
							_scrollLeft = false;
						}
					}
					else
						tp = _pages[_mouseDownIndex];
				}
				else
					tp = _pages[_mouseDownIndex];
			}
		}

		// Update timer state?
		if (_dragScrollTimer.Enabled != scroll)
		{
			try
			{
				if (scroll)
					_dragScrollTimer.Start();
				else
					_dragScrollTimer.Stop();
			}
			catch{}
		}

		return tp;
	}

	public virtual void ScrollToPage(TabPage page)
	{
		ScrollToPage(_pages.IndexOf(page));
	}

	/// <summary>
	/// Scrolling only applies to the single-row, non-fixed-width layout; other layouts show every
	/// tab.
	/// </summary>
	public virtual void ScrollToPage(int index)
	{
		// Only work for valid indexes and when we are allowed to scroll
		if ((!_fixedWidth) && (!_multiLine) && (index>=0) && (index<_pages.Count))
		{
			// Is the page already visible?
			if (index < _firstVisible)
			{
				// The new page is before the current page, so just move to it
				_firstVisible = index;
				_recalculate = true;
				Invalidate();
			}
			else
			{
				// Calculate number of pixels to content
				int wh = GetAvailableWidth();

				// Calculate the position and width of this new page
				Rectangle ps = (Rectangle)_tabRects[index];

				// Is the newly selected page out of visibility
				if (ps.Right >= wh)
				{
					int width = index;
					// Room left of the target tab: available width minus the tab's width and the
					// left margins. E.g. 300 available, tab 80 wide, margins 5 gives 215 pixels
					// for earlier tabs.
					int total = wh - ps.Width - _headerRect.Left - _metrics[_metricRow,12] + GetTabsLeftOffset();

					// Find the starting page that will ensure that the selected page is visible
					while (true)
					{
						// Ensure we do not run off the start
						if (width == 0)
							break;

						// Find the previous entry
						Rectangle prev = (Rectangle)_tabRects[width-1];
						if (prev.Width > total)
							break;

						// Update sizes
						width --;
						total -= prev.Width;
					}

					// Finally we can update the position we start showing tabs from
					_firstVisible = width;
					_recalculate = true;
					Invalidate();
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the window handle is one of the buttons, or when the point lies in a
	/// visible button's rectangle; for its own handle it also fires the button's action.
	/// </summary>
	public bool IsOverNavButton(System.IntPtr hWnd, Point pt)
	{
		return CheckNavButton(hWnd, pt, _leftButton) ||
				CheckNavButton(hWnd, pt, _rightButton) ||
				CheckNavButton(hWnd, pt, _dropButton) ||
				CheckNavButton(hWnd, pt, _closeButton);
	}

	/// <summary>
	/// Clicks on nav buttons are forwarded first; anything else selects the tab under the point.
	/// </summary>
	public void HandleWindowMouseMove(System.IntPtr hWnd, Point pt)
	{
		if (!ClickNavButton(hWnd, pt, _leftButton) &&
			!ClickNavButton(hWnd, pt, _rightButton) &&
			!ClickNavButton(hWnd, pt, _dropButton) &&
			!ClickNavButton(hWnd, pt, _closeButton))
		{
			SelectPageAtPoint(pt);
		}
	}
	#endregion

	#region Public Overrides
	protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
	{
		// Shift and Control are masked out so Tab is matched whatever modifiers are held.
		System.Windows.Forms.Keys key = keyData & ~(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.Control);
		bool shift = (keyData & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift;
		bool control = (keyData & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control;
		bool tab = key == System.Windows.Forms.Keys.Tab;

		if (tab)
		{
			if (control)
			{
				// Shift the selection
				if (Pages.Count > 1)
				{
					// Wraps around the ends: with 5 pages, Ctrl+Tab from index 4 goes to 0 and
					// Ctrl+Shift+Tab from 0 goes to 4.
					if (shift)
					{
						// Move to previous tabpage with wrap around.
						int i1 = SelectedIndex - 1;
						if (i1<0)
							i1=Pages.Count - 1;
						SelectedIndex = i1;
					}
					else
					{
						// Move to next tabpage with wrap around.
						int i1 = SelectedIndex + 1;
						if (i1>=Pages.Count)
							i1=0;
						SelectedIndex = i1;
					}
				}
				// Ctrl+Tab is consumed even with one page so it never moves focus out of the
				// control.
				return true;
			}
		}

		// Let base class process this key
		return base.ProcessDialogKey(keyData);
	}

	protected override bool ProcessMnemonic(char charCode)
	{
		int l = _pages.Count;
		// Search starts after the current selection and wraps, so pressing the same mnemonic
		// repeatedly cycles through pages that share it.
		int start = SelectedIndex + 1;
		for(int i=0; i<l; i++, start++)
		{
			if (start>=l)
				start=0;

			TabPage tp = _pages[start];
			if (Control.IsMnemonic(charCode, tp.Title))
			{
				SelectedPage = tp;
				return true;
			}
		}
		return false;
	}

	protected override void OnResize(EventArgs e)
	{
		UpdateLayout();
		Invalidate();

		base.OnResize(e);
	}

	protected override void OnSizeChanged(EventArgs e)
	{
		UpdateLayout();
		Invalidate();

		base.OnSizeChanged(e);
	}
	#endregion

	#region Buttons and Drawing
	private void OnCloseClick(object sender, System.EventArgs e)
	{
		OnCloseRequested(EventArgs.Empty);
	}

	/// <summary>
	/// No range check here; callers only reach it through the left button, which UpdateNavButtons
	/// disables when _firstVisible is 0.
	/// </summary>
	protected virtual void OnScrollLeftClick(object sender, System.EventArgs e)
	{
		_firstVisible --;

		_recalculate = true;
		Invalidate();
	}

	protected virtual void OnDropDownClick(object sender, System.EventArgs e)
	{
		if (_pages.Count > 0)
		{
			// A new menu is built on every click from the current pages, with each item's Tag
			// holding its page.
			ContextMenuStrip cms = new ContextMenuStrip();
			ToolStripMenuItem tsmi;

			foreach (TabPage page in _pages)
			{
				tsmi = new ToolStripMenuItem(page.Title);

				// Does the page have an image or an image list index?
				if (page.Image != null)
					tsmi.Image = page.Image;
				else if (page.ImageIndex >= 0)
				{
					// Use the ImageList that could be supplied by the user
					if (page.ImageList != null)
						tsmi.Image = page.ImageList.Images[page.ImageIndex];
					else
						tsmi.Image = ImageList.Images[page.ImageIndex];
				}

				// Is the page selected?
				if (page.Selected)
					tsmi.Checked = true;

				tsmi.Click += new EventHandler(OnDropDownItemClick);

				// Keep a reference to the page that was clicked on
				tsmi.Tag = page;

				cms.Items.Add(tsmi);
			}

			// Opens just below the drop button, converted to screen coordinates.
			cms.Show(PointToScreen(new Point(_dropButton.Left, _dropButton.Bottom + 5)));
			_dropButton.Invalidate();
		}
	}

	private void OnDropDownItemClick(object sender, System.EventArgs e)
	{
		ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
		TabPage page = tsmi.Tag as TabPage;
		// Selection goes through the page's Selected property, so OnPagePropertyChanged performs
		// the actual change and scrolling.
		page.Selected = true;
	}

	protected virtual void OnScrollRightClick(object sender, System.EventArgs e)
	{
		_firstVisible ++;

		_recalculate = true;
		Invalidate();
	}

	/// <summary>
	/// Precomputes the 3D shades from the back colour once, since the Button2 and plain painting
	/// use them on every paint.
	/// </summary>
	protected virtual void ApplyBackColor(Color backColor)
	{
		// Create standard colour shades
		base.BackColor = backColor;
		_backLight = ControlPaint.Light(backColor);
		_backLightLight = ControlPaint.LightLight(backColor);
		_backDark = ControlPaint.Dark(backColor);
		_backDarkDark = ControlPaint.DarkDark(backColor);

		// Create background colour that matches office 2003
		_officeBackColor = ColorHelper.LightenColor(backColor);
	}

	/// <summary>
	/// Recomputes header, content and tab rectangles, sizes page controls and positions the
	/// buttons; it also clears _recalculate so OnPaint does not repeat it.
	/// </summary>
	protected virtual void UpdateLayout()
	{
		// Do not adjust dimensions once disposed
		if (IsDisposed)
			return;

		// Minimum height of the text area
		int minText = _metrics[_metricRow,4] + _imageGapTop + _imageHeight + _imageGapBottom + _metrics[_metricRow,6] + _metrics[_metricRow,2];

		// Height of the header area
		int minHeight = _metrics[_metricRow,0] + minText + _metrics[_metricRow,10];

		// Create bounding rectangles
		bool closure = AreHeadersHidden();
		// Kept to raise LayoutChanged only when the header area actually moved or resized.
		Rectangle oldTabRect = new Rectangle(_headerRect.Location, _headerRect.Size);
		if (closure)
		{
			_contentRect = new Rectangle(0, 0, this.Width, this.Height);
			_headerRect = new Rectangle(0, 0, 0, 0);
		}
		else if (_alignBottom)
		{
			_contentRect = new Rectangle(0, minHeight, this.Width, this.Height - minHeight);
			_headerRect = new Rectangle(0, 0, this.Width, minHeight);
		}
		else
		{
			_headerRect = new Rectangle(0, this.Height - minHeight, this.Width, minHeight);
			_contentRect = new Rectangle(0, 0, this.Width, this.Height - minHeight);
		}

		// Start tabs off remembering to leave pixels to display left/forward scroll buttons
		int following = 0;

		// Need to display tabs and scroll buttons?
		if (!closure && (_pages.Count > 0))
		{
			// Dynamically calculate page position and size
			Rectangle pagePos;
			if (_alignBottom)
				pagePos = new Rectangle(0, (_headerRect.Bottom - minText) - _metrics[_metricRow,0], _metrics[_metricRow,1] + _metrics[_metricRow,3], minText);
			else
				pagePos = new Rectangle(0, _headerRect.Top + _metrics[_metricRow,0], _metrics[_metricRow,1] + _metrics[_metricRow,3], minText);

			// Calculate pixels available for displaying pages
			int left = _headerRect.Left + _metrics[_metricRow,12] + GetTabsLeftOffset();

			// Right limit for tabs after reserving room for the visible buttons; reused below to
			// decide whether scrolling right is possible.
			following = GetAvailableWidth();
			int totalWidth = following - left;

			if (_multiLine)
				LayoutMultiLine(left, following, pagePos, minText);
			else
				LayoutScrollable(totalWidth, left, pagePos);
		}

		// If not dragging do not mess with the layout
		if (!_dragging)
		{
			// Cache current position and size
			_pageAreaRect = _contentRect;

			// Button2 draws a raised border around the content, so pages are inset by the border
			// width on each side.
			if ((_style == VisualStyle.Button2) && (_appearance != TabAppearance.Plain))
			{
				// Calculate the boundary for page contents
				_pageAreaRect = _contentRect;
				_pageAreaRect.X += _borderWidth;
				_pageAreaRect.Width -= _borderWidth * 2 - 1;
				if (!_alignBottom)
					_pageAreaRect.Y += _borderWidth;

				_pageAreaRect.Height -= _borderWidth - 1;
				if (closure)
				{
					_pageAreaRect.Height -= _borderWidth;
					if (_alignBottom)
						_pageAreaRect.Y += _borderWidth;
				}
			}

			// Minimum sizes around control to display pages
			int left = _headerPaddingX;
			int right = _itemPaddingX;
			int top = _headerPaddingY;
			int bottom = _itemPaddingY;
			// A one-pixel frame is drawn around the control in these styles, so pages are inset by
			// one pixel on framed sides.
			if ((_showFrame && IsOfficeStyle) ||
				(_showGlow && _style == VisualStyle.IDE2005))
			{
				left ++;
				right ++;
				if (_alignBottom || closure)
					bottom ++;
				if (!_alignBottom || closure)
					top ++;
			}
			else if (_gradientHeader && IsOfficeStyle && !_alignBottom)
			{
				bool horz = false;

				// Check if is docked horizontally
				if (ParentBorderEnabled)
				{
					if ((Parent!= null) && (Parent.Parent!=null))
					{
						if ((Parent.Parent.Dock == DockStyle.Top) || (Parent.Parent.Dock == DockStyle.Bottom))
							horz = true;
					}
				}

				right ++;
				if (horz)
					top ++;
				else
					left ++;

				if (closure)
					bottom ++;
			}
			Point pageLoc = new Point(_pageAreaRect.Left + left, _pageAreaRect.Top + top);
			Size pageSize = new Size(_pageAreaRect.Width - left - right, _pageAreaRect.Height - top - bottom);

			// With a border frame, Button2 pages extend back over the border on the sides where
			// the frame replaces it.
			if ((_style == VisualStyle.Button2) && _showBorderFrame)
			{
				pageLoc.X -= _borderWidth;
				pageSize.Width += _borderWidth * 2;
				if (closure || _alignBottom)
					pageSize.Height += _borderWidth;
				if (closure || !_alignBottom)
				{
					pageLoc.Y -= _borderWidth;
					pageSize.Height += _borderWidth;
				}
			}

			// Position all pages in the content area
			foreach(TabPage tp in _pages)
			{
				if (tp.Control != null)
					tp.Control.SetBounds(pageLoc.X, pageLoc.Y, pageSize.Width, pageSize.Height);
				else
					tp.SetBounds(pageLoc.X, pageLoc.Y, pageSize.Width, pageSize.Height);
			}

			// See if the last tab is visible (also means all previous tabs are visible)
			if (_pages.Count > 0)
			{
				// Last tabs position and size
				Rectangle tabPos = (Rectangle)_tabRects[_pages.Count-1];
				// All earlier tabs are placed left of the last one, so the last tab fitting means
				// nothing is hidden to the right.
				_canScrollRight = (tabPos.Right > following);
			}
			else
				_canScrollRight = false;

			// Scroll back button is enabled if position counter is not zero
			_canScrollLeft = (_firstVisible > 0);

			UpdateNavButtons();
		}

		if (!oldTabRect.Equals(_headerRect))
			OnLayoutChanged();

		// Layout is now up to date
		_recalculate = false;
	}

	/// <summary>
	/// Lays tabs out in rows, starting a new row whenever the next tab would pass the right limit,
	/// then stretches rows and moves the selected row next to the content.
	/// </summary>
	protected virtual void LayoutMultiLine(int start, int following, Rectangle pagePos, int minText)
	{
		using (Graphics g = CreateGraphics())
		{
			// Plain mode keeps two pixels clear at the right end of each row.
			if (_appearance == TabAppearance.Plain)
				following -= 2;

			// Handle multiline...
			int row = 0;
			_rowTop = pagePos.Y;
			int position = start;
			int startY = pagePos.Y;
			int lastRow = 0;
			int yStep = minText + 1;
			int lastIndex = 0;
			int lastOffset = 0;
			ArrayList ar = new ArrayList();
			ar.Add(new ArrayList());
			for(int i=0; i<_pages.Count; i++)
			{
				TabPage tp = _pages[i];
				int width = MeasureTabWidth(g, tp);

				// The first tab always stays on the first row, however wide it is.
				if (row > 0)
				{
					// Move to the next row when the tab does not fit
					if (position + width > following)
					{
						position = start;
						// Each new row grows the header by one row step and shrinks the content;
						// with headers on the content side of the top, rows grow upward and
						// lastOffset records the shift.
						startY += yStep;
						_lastRowTop = pagePos.Y;
						_headerRect.Height += yStep;
						_contentRect.Height -= yStep;
						if (_alignBottom)
							_contentRect.Y += yStep;
						else
						{
							lastOffset -= yStep;
							_headerRect.Y -= yStep;
						}
						ar.Add(new ArrayList());
						lastRow ++;
					}
				}

				// Clip back to visible limit
				if (width > (following-start))
					width = following - start;

				// Create boundary rectangle
				Rectangle pageBounds = new Rectangle(position, startY, width, minText);

				// Remember that we need it on this row
				ArrayList cr = ar[ar.Count - 1] as ArrayList;
				TabSlot cs = new TabSlot(pageBounds, i);
				cr.Add(cs);

				// Is this the selected one?
				if (i == _selectedIndex)
					lastIndex = lastRow;

				position += width + 1;
				row ++;
			}

			// Use whitespace to fill each row
			int total=0;
			// Counting one extra row means the last row is also stretched, which otherwise keeps
			// its natural widths.
			if (_reserveExtraLine)
				lastRow ++;

			foreach(ArrayList ca in ar)
			{
				if (total < lastRow)
				{
					// Find amount of whitespace needed
					int lastIndex2 = ca.Count;
					TabSlot lastPage = (TabSlot)ca[lastIndex2-1];
					Rectangle lastR = lastPage.Bounds;
					if (lastR.Right < (following-1))
					{
						// Leftover space is shared equally and the rounding remainder goes to the
						// last tab. E.g. 30 spare pixels over 4 tabs gives 7 each, the last tab
						// also gets the remaining 2.
						int space = (following - lastPage.Bounds.Right - 1) / lastIndex2;
						int added = 0;
						for(int i=0; i<lastIndex2; i++)
						{
							TabSlot tp = (TabSlot)ca[i];
							tp.X += added;
							tp.Width += space;
							added += space;
						}
						lastPage.Width += (following - lastPage.Bounds.Right - 1);
					}
				}

				total ++;
			}

			// The row holding the selected page is moved next to the content area
			if (_alignBottom)
			{
				if (lastIndex != ar.Count - 1)
				{
					// Find the Y of tabs in last rendered row
					ArrayList wb = (ArrayList)ar[ar.Count-1];
					Rectangle rc = ((TabSlot)wb[0]).Bounds;
					int lastY = rc.Y;

					// Move the following rows up
					for(int i=lastIndex+1; i<ar.Count; i++)
					{
						ArrayList wd = (ArrayList)ar[i];
						for(int y=0; y<wd.Count; y++)
						{
							TabSlot we = (TabSlot)wd[y];
							we.Y -= yStep;
						}
					}

					// Next move the current row so that it will occupy the last rendered rows space
					ArrayList wf = (ArrayList)ar[lastIndex];
					for(int i=0; i<wf.Count; i++)
					{
						TabSlot tp = (TabSlot)wf[i];
						tp.Y = lastY;
					}
				}
			}
			else
			{
				if (lastIndex != 0)
				{
					// Find the Y of tabs in first rendered row
					ArrayList wg = (ArrayList)ar[0];
					int firstY = ((TabSlot)wg[0]).Bounds.Y;

					// Move the previous rows down
					for(int i=0; i<lastIndex; i++)
					{
						ArrayList wh = (ArrayList)ar[i];
						for(int y=0; y<wh.Count; y++)
						{
							TabSlot wi = (TabSlot)wh[y];
							wi.Y += yStep;
						}
					}

					// Next move the current row so that it will occupy the first rendered rows space
					ArrayList wj = (ArrayList)ar[lastIndex];
					for(int i=0; i<wj.Count; i++)
					{
						TabSlot tp = (TabSlot)wj[i];
						tp.Y = firstY;
					}
				}
			}

			// Save the rectangles to the real array
			foreach(ArrayList ws in ar)
			{
				foreach(TabSlot wt in ws)
				{
					Rectangle wu = wt.Bounds;
					// Applies the upward shift collected while rows were added, so all rows move
					// with the header.
					wu.Y += lastOffset;
					_tabRects[wt.Index] = wu;
				}
			}
		}
	}

	/// <summary>
	/// Single-row layout: tabs get a minimum width, then share the remaining space until they reach
	/// their measured width; if space is left over and tabs are scrolled off, it scrolls back and
	/// lays out again.
	/// </summary>
	protected virtual void LayoutScrollable(int totalWidth, int start, Rectangle pagePos)
	{
		using (Graphics g = CreateGraphics())
		{
			bool startPosChanged;
			int position = start;
			do
			{
				startPosChanged = true;

				// Remember starting position for each call of this routine
				position = start;

				// Remember spanning position for hot tracking
				_rowTop = pagePos.Y;

				// Default as all tabs should span as one on the single row
				_lastRowTop = _rowTop;

				// Prepare all page rectangles by setting them all to the default
				// tab height and 0 width to start
				for(int i=0; i<_pages.Count; i++)
				{
					// Tabs before the first visible one get the off-screen rectangle so hit tests
					// ignore them.
					if (i < _firstVisible)
						_tabRects[i] = _hiddenRect;
					else
						_tabRects[i] = pagePos;
				}

				// Calculate how much extra if any, is needed
				totalWidth -= (_pages.Count * (pagePos.Width + 1));

				// Do we need to find an alternative size?
				if (totalWidth > 0)
				{
					// Start by list containing all the tab pages
					ArrayList pages = new ArrayList();
					ArrayList da = new ArrayList();
					for(int i=_firstVisible; i<_pages.Count; i++)
						pages.Add(_pages[i]);

					// Calculate the extra needed per tab
					int maxWidth;
					// Repeats while some tab was capped: with fixed width each pass gives at most
					// an equal share, and capped tabs compete again for what others left.
					do
					{
						da = pages;
						pages = new ArrayList();

						// Calculate starting maximum
						if (_fixedWidth)
							maxWidth = totalWidth / _pages.Count;
						else
							maxWidth = 999;

						// Process all visible pages
						foreach(TabPage tp in da)
						{
							// Find index into tabpages
							int i1 = _pages.IndexOf(tp);
							Rectangle r = (Rectangle)_tabRects[i1];

							// How much width needed
							int width = MeasureTabWidth(g, tp) - r.Width;

							// More than the maximum per tab?
							if (width > maxWidth)
							{
								width = maxWidth;

								// Add to the list of all that not all the requested width
								pages.Add(tp);
							}

							// Update the width of the tab
							r.Width += width;
							_tabRects[i1] = r;

							// Update amount of width left
							totalWidth -= width;
						}
					}
					while ((pages.Count > 0) && ((maxWidth > 0) && (totalWidth > 0)));
				}

				// Update the X position of all the rectangles
				for(int i=_firstVisible; i<_pages.Count; i++)
				{
					Rectangle r = (Rectangle)_tabRects[i];
					r.X = position;
					_tabRects[i] = r;
					position += r.Width + 1;
				}

				// Should we scroll back so as to fill the screen?
				if ((totalWidth > pagePos.Width) && (_firstVisible > 0))
				{
					// How much are we currently over filling
					int last = MeasureTabWidth(g, _pages[_firstVisible-1]);

					if (totalWidth >= last)
					{
						// Scroll back and calculate the layout again
						_firstVisible --;
						startPosChanged = false;
					}
				}
			}
			while(startPosChanged == false);
		}
	}

	/// <summary>
	/// Places the buttons from the right edge leftwards in the order close, scroll right, scroll
	/// left, drop, each hidden if it would leave the control.
	/// </summary>
	protected virtual void UpdateNavButtons()
	{
		// Hide/Show the scroll buttons according to whether there are some pages
		bool tabsExist = (_pages.Count > 0);

		// Set enabled states
		if (_dropButton.Enabled != tabsExist)
		{
			_dropButton.Enabled = tabsExist;
			_dropButton.Image = _internalImages.Images[tabsExist ? 7 : 6];
		}

		// Position scoll buttons at top or bottom as required
		int yPos=0;
		if (_multiLine)
		{
			int minText = _metrics[_metricRow,4] + _imageGapTop + _imageHeight + _imageGapBottom + _metrics[_metricRow,6] + _metrics[_metricRow,2];
			int minHeight = _metrics[_metricRow,0] + minText + _metrics[_metricRow,10];
			// With several rows the buttons sit beside the row nearest the content, so the
			// position is worked from one row's height, not the whole header.
			yPos = _metrics[_metricRow,11] + ((minHeight - _buttonHeight)/2);
			if (!_alignBottom)
				yPos = (_headerRect.Height - yPos) - _buttonHeight;
		}
		else
			yPos = _metrics[_metricRow,11] + (_headerRect.Height - _buttonHeight)/2;

		// Work out postion of right most button
		int xPos = _headerRect.Right - _buttonWidth - _buttonGap;

		if (_showCloseButton)
		{
			// Work out positions required
			_closeButton.Location = new Point(xPos, _headerRect.Top + yPos);

			// Work out whether button should be shown
			if (xPos < 1)
				_closeButton.Hide();
			else if ((_closeButton.Bottom >= Height) || (_closeButton.Top <= 1))
				_closeButton.Hide();
			else
				_closeButton.Show();

			// Dont overlap with button just positioned
			xPos -= _buttonWidth;
		}
		else
			_closeButton.Hide();

		if (_showNavButtons)
		{
			// Work out positions required
			_rightButton.Location = new Point(xPos, _headerRect.Top + yPos);

			// Work out whether button should be shown
			if (xPos < 1)
				_rightButton.Hide();
			else if ((_rightButton.Bottom >= Height) || (_rightButton.Top <= 1))
				_rightButton.Hide();
			else
				_rightButton.Show();

			// Dont overlap with button just positioned
			xPos -= _buttonWidth;

			// Work out positions required
			_leftButton.Location = new Point(xPos, _headerRect.Top + yPos);

			// Work out whether button should be shown
			if (xPos < 1)
				_leftButton.Hide();
			else if ((_leftButton.Bottom >= Height) || (_leftButton.Top <= 1))
				_leftButton.Hide();
			else
				_leftButton.Show();

			// Dont overlap with button just positioned
			xPos -= _buttonWidth;

			// Should back button be enabled?
			if (_leftButton.Enabled != _canScrollLeft)
			{
				_leftButton.Enabled = _canScrollLeft;
				if (_canScrollLeft)
					_leftButton.Image = _internalImages.Images[0];
				else
					_leftButton.Image = _internalImages.Images[1];
			}

			// Should forward button be enabled?
			if (_rightButton.Enabled != _canScrollRight)
			{
				_rightButton.Enabled = _canScrollRight;
				if (_canScrollRight)
					_rightButton.Image = _internalImages.Images[2];
				else
					_rightButton.Image = _internalImages.Images[3];
			}
		}
		else
		{
			// Make sure we hide the buttons
			_leftButton.Hide();
			_rightButton.Hide();
			_dropButton.Hide();
		}

		if (_showDropButton)
		{
			// Work out positions required
			_dropButton.Location = new Point(xPos, _headerRect.Top + yPos);

			// Work out whether button should be shown
			if (xPos < 1)
				_dropButton.Hide();
			else if ((_dropButton.Bottom >= Height) || (_dropButton.Top <= 1))
				_dropButton.Hide();
			else
				_dropButton.Show();

			if (_dropButton.Enabled != (_pages.Count > 0))
			{
				_dropButton.Enabled = (_pages.Count > 0);
				if (_dropButton.Enabled)
					_dropButton.Image = _internalImages.Images[7];
				else
					_dropButton.Image = _internalImages.Images[6];
			}

			// Dont overlap with button just positioned
			xPos -= _buttonWidth;
		}
		else
			_dropButton.Hide();

		// Button backgrounds are set to match what PaintHeaderBackground paints behind them.
		if (IsOfficeStyle || (_style == VisualStyle.IDE2005))
		{
			// Do we need to let the background through?
			Color back = BackColor;
			if (_defaultBackColor)
			{
				if (IsOfficeStyle)
					back = HeaderBackColor;
				else
				{
					switch(TabStyle)
					{
						case TabLook.Standard:
						case TabLook.Soft:
							back = Color.Transparent;
							break;
						case TabLook.Flat2:
						case TabLook.Classic:
							back = TabFaceColor;
							break;
					}
				}
			}

			// Use correct background colour
			_dropButton.BackColor = _closeButton.BackColor = _leftButton.BackColor = _rightButton.BackColor = back;
		}
		else if ((_appearance == TabAppearance.Plain) || (_style == VisualStyle.Button2))
			_dropButton.BackColor = _closeButton.BackColor = _leftButton.BackColor = _rightButton.BackColor = Color.Transparent;
		else
			_dropButton.BackColor = _closeButton.BackColor = _leftButton.BackColor = _rightButton.BackColor = _officeBackColor;
	}

	/// <summary>
	/// Right limit for tab drawing: header right minus a fixed gap and the width reserved for each
	/// enabled button. E.g. a 300 wide header with close and nav buttons gives 300 - 5 - 17 - 28 =
	/// 250.
	/// </summary>
	protected virtual int GetAvailableWidth()
	{
		int x = _headerRect.Right - _rightGap;
		if (_showCloseButton)
			x -= _buttonWidth + _buttonGap;
		if (_showNavButtons)
			x -= _buttonWidth * 2;
		if (_showDropButton)
			x -= _buttonWidth;

		return x;
	}

	/// <summary>
	/// Width a tab needs: image area if any image source exists, title text if it is shown, capped
	/// by MaxTitleWidth, then the tab's left and right padding added after the cap.
	/// </summary>
	protected virtual int MeasureTabWidth(System.Drawing.Graphics g, TabPage tp)
	{
		int width = 0;
		if ((tp.Icon!=null) || (tp.Image!=null) ||
			((_imageList!=null) || (tp.ImageList!=null)) && (tp.ImageIndex!=-1))
		{
			width += _metrics[_metricRow,5] + _imageWidth + _metrics[_metricRow,7];
		}

		if ((tp.Title!=null) && (tp.Title.Length>0))
		{
			// With ShowOnlySelectedTitle, unselected tabs are measured without text so they shrink
			// to icon width.
			if ((!_showOnlySelectedTitle) || ((_showOnlySelectedTitle) && (_selectedIndex==_pages.IndexOf(tp))))
			{
				Font font = Font;
				bool fontCreated = false;

				// Bold selected titles are wider, which is why ChangeSelection re-runs layout when
				// BoldSelected is set.
				if (_boldSelected && tp.Selected)
				{
					font = new Font(Font, FontStyle.Bold);
					fontCreated = true;
				}

				try
				{
					SizeF textSize;

					if ((_style == VisualStyle.Office2007Blue) ||
						(_style == VisualStyle.Office2007Silver) ||
						(_style == VisualStyle.Office2007Black))
					{
						// The Office 2007 styles draw text under TextRenderingScope, so measuring
						// uses the same scope to match the drawn width.
						using(new TextRenderingScope(g))
							textSize = g.MeasureString(tp.Title, font);
					}
					else
						textSize = g.MeasureString(tp.Title, font);

					// Truncated to whole pixels and padded by one so the text is not clipped at
					// the right edge.
					width += _metrics[_metricRow,9] + (int)textSize.Width + 1;
				}
				catch
				{
					// Recreate fonts and styles
					RefreshDefaultFont();
					_recalculate = true;
					Invalidate();
				}

				if (fontCreated)
					font.Dispose();
			}
		}

		if ((_maxTitleWidth > 0) && (width > _maxTitleWidth))
			width = _maxTitleWidth;

		width += _metrics[_metricRow,1] + _metrics[_metricRow,3];
		return width;
	}

	/// <summary>
	/// Left empty because OnPaint fills every area itself; letting the base paint too would
	/// flicker.
	/// </summary>
	protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
	{
		// All painting is handled in the OnPaint override
	}

	protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
	{
		// Property setters only set _recalculate, so layout is brought up to date here, once per
		// paint.
		if (_recalculate)
			UpdateLayout();

		// Prepare graphics
		PaintHeaderBackground(e.Graphics);
		PaintBorder(e.Graphics);
		// Clipping is set after the border is drawn so tabs never paint under the buttons while
		// the border still spans the full width.
		ClipHeader(e.Graphics);

		foreach(TabPage tp in _pages)
			PaintTab(tp, e.Graphics, _pages.IndexOf(tp)==_hotTrackIndex);

		base.OnPaint(e);
	}

	/// <summary>
	/// Fills the content area and the header area separately because the header often uses a
	/// different colour from the page area.
	/// </summary>
	protected virtual void PaintHeaderBackground(System.Drawing.Graphics g)
	{
		Color standardBack = BackColor;
		Color client = BackColor;
		if (_defaultBackColor)
		{
			// Use the appropriate colour for the active page
			if (_style == VisualStyle.IDE2005)
			{
				client = HeaderHighlightColor;
				standardBack = HeaderFillColor;
			}
			else if (IsOfficeStyle)
			{
				client = HeaderBackColor;
				standardBack = HeaderFillColor;
			}
		}

		using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(standardBack))
			g.FillRectangle(b, _contentRect);

		if ((_style == VisualStyle.Button2) || (_appearance == TabAppearance.Plain))
		{
			using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(client))
				g.FillRectangle(b, _headerRect);
		}
		else if (IsOfficeStyle || (_style == VisualStyle.IDE2005))
		{
			using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(client))
				g.FillRectangle(b, _headerRect);
		}
		else
		{
			using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(_officeBackColor))
				g.FillRectangle(b, _headerRect);
		}
	}

	protected virtual System.Drawing.Color SelectedBackColor
	{
		get
		{
			if (_defaultBackColor)
			{
				switch(_colorScheme)
				{
					case ColorScheme.Light:
						if (_style == VisualStyle.MenuItem)
							return _colorManager.StyledLightColor;
						else
							return StyleColors.LightBackground(_style);
					case ColorScheme.Dark:
						if (_style == VisualStyle.MenuItem)
							return _colorManager.StyledShadowColor;
						else
							return StyleColors.DarkBackground(_style);
					case ColorScheme.Blue:
					case ColorScheme.Olive:
					case ColorScheme.Green2:
						if (_style == VisualStyle.MenuItem)
							return _colorManager.StyledAccentMidAlt;
						else
							return StyleColors.MediumBackground(_style);
					default:
					case ColorScheme.Silver2:
						return Color.White;
				}
			}
			else
				return ControlPaint.LightLight(base.BackColor);
		}
	}

	/// <summary>
	/// Fill for the selected tab face in IDE2005 and plain painting; it depends on the tab look
	/// rather than the colour scheme.
	/// </summary>
	protected virtual System.Drawing.Color SelectedFillColor
	{
		get
		{
			switch(_tabStyle)
			{
				case TabLook.Standard:
				case TabLook.Flat2:
					if (_defaultBackColor)
						return ControlPaint.LightLight(base.BackColor);
					else
						return SystemColors.Window;
				case TabLook.Soft:
				case TabLook.Classic:
					return _colorManager.StyledAccentMidAlt;
				default:
					return Color.White;
			}
		}
	}

	protected virtual System.Drawing.Color TabFaceColor
	{
		get
		{
			switch(_tabStyle)
			{
				case TabLook.Standard:
				case TabLook.Soft:
					return _colorManager.StyledLightColor;
				case TabLook.Flat2:
				case TabLook.Classic:
					return _colorManager.BlendedColor;
				default:
					return Color.White;
			}
		}
	}

	protected virtual System.Drawing.Color TabEdgeColor
	{
		get
		{
			switch(_tabStyle)
			{
				case TabLook.Standard:
				case TabLook.Soft:
					return _colorManager.StyledShadowColor;
				case TabLook.Flat2:
				case TabLook.Classic:
					return _colorManager.BlendedColor;
				default:
					return Color.White;
			}
		}
	}

	protected virtual System.Drawing.Color HeaderFillColor
	{
		get
		{
			switch(_colorScheme)
			{
				case ColorScheme.Light:
					if ((_style == VisualStyle.MenuItem) || (_style == VisualStyle.IDE2005))
						return _colorManager.StyledLightColor;
					else
						return StyleColors.LightBackground(_style);
				case ColorScheme.Dark:
					if ((_style == VisualStyle.MenuItem) || (_style == VisualStyle.IDE2005))
						return _colorManager.StyledShadowColor;
					else
						return StyleColors.DarkBackground(_style);
				case ColorScheme.Blue:
				case ColorScheme.Olive:
				case ColorScheme.Green2:
					if ((_style == VisualStyle.MenuItem) || (_style == VisualStyle.IDE2005))
						return _colorManager.StyledAccentMidAlt;
					else
						return StyleColors.MediumBackground(_style);
				default:
				case ColorScheme.Silver2:
					return Color.White;
			}
		}
	}

	protected virtual System.Drawing.Color HeaderBackColor
	{
		get
		{
			if (_defaultBackColor)
			{
				switch(_colorScheme)
				{
					case ColorScheme.Rose:
					case ColorScheme.Green2:
					case ColorScheme.Light:
						if (_style == VisualStyle.MenuItem)
							return _colorManager.StyledShadowColor;
						else
							return StyleColors.DarkBackground(_style);
					case ColorScheme.Silver2:
					case ColorScheme.Blue:
						if (_style == VisualStyle.MenuItem)
							return _colorManager.StyledLightest;
						else
							return StyleColors.LightestBackground(_style);
					default:
					case ColorScheme.Dark:
						if (_style == VisualStyle.MenuItem)
							return _colorManager.StyledLightColor;
						else
							return StyleColors.LightBackground(_style);
				}
			}
			else
				return base.BackColor;
		}
	}

	protected virtual System.Drawing.Color HeaderHighlightColor
	{
		get
		{
			if (_defaultBackColor)
			{
				switch(_tabStyle)
				{
					default:
					case TabLook.Standard:
					case TabLook.Soft:
						return _colorManager.StyledBaseColor;
					case TabLook.Flat2:
					case TabLook.Classic:
						return _colorManager.BlendedColor;
				}
			}
			else
				return base.BackColor;
		}
	}

	protected virtual void PaintBorder(System.Drawing.Graphics g)
	{
		if (_appearance != TabAppearance.Plain)
		{
			bool closure = AreHeadersHidden();
			switch(_style)
			{
				default:
					break;
				case VisualStyle.Button2:
					// Button2 border height covers the content plus the border width on the header
					// side; with headers hidden that extra width is removed.
					int fromAbove = _contentRect.Height + _borderWidth;
					int top = _contentRect.Top;
					if (closure)
						fromAbove -= _borderWidth;
					else
					{
						if (_alignBottom)
							top -= _borderWidth;
					}

					// With a border frame only the header-side edge is drawn, across the full
					// control width.
					if (_showBorderFrame)
					{
						// Only when the headers are shown
						if (!closure)
						{
							// Draw edge around the border
							GdiHelpers.DrawRaisedEdgeSide(g, new System.Drawing.Rectangle(0, top, this.Width, fromAbove),
										_backLightLight, base.BackColor, _backDark, _backDarkDark, _alignBottom);
						}
					}
					else
					{
						// Draw edge around the border
						GdiHelpers.DrawRaisedEdge(g, new System.Drawing.Rectangle(_contentRect.Left, top, _contentRect.Width, fromAbove),
									_backLightLight, base.BackColor, _backDark, _backDarkDark);
					}

					// The sunken edge inside the raised one gives the double border; it is skipped
					// when there are no pages.
					if ((_pages.Count > 0) && _showContentBorder)
					{
						System.Drawing.Rectangle interior = new System.Drawing.Rectangle(_contentRect.Left + _borderInset, top + _borderInset, _contentRect.Width - _borderWidth, fromAbove - _borderWidth);
						if (_showBorderFrame)
						{
							// Only when the headers are shown
							if (!closure)
							{
								// Reverse the edge to remove border
								GdiHelpers.DrawSunkenEdgeSide(g, new System.Drawing.Rectangle(0, interior.Top, this.Width, interior.Height),
										_backLightLight, base.BackColor, _backDark, _backDarkDark, _alignBottom);
							}
						}
						else
						{
							// Reverse the edge to remove border
							GdiHelpers.DrawSunkenEdge(g, new System.Drawing.Rectangle(interior.Left, interior.Top, interior.Width, interior.Height),
									_backLightLight, base.BackColor, _backDark, _backDarkDark);
						}
					}
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					System.Drawing.Color lineColor = _backDarkDark;
					System.Drawing.Color topColor = base.BackColor;
					System.Drawing.Color topColor2 = base.BackColor;
					if (_defaultBackColor)
					{
						topColor = HeaderBackColor;
						if (_style == VisualStyle.MenuItem)
						{
							lineColor = _colorManager.StyledHighlightFive;
							topColor2 = _colorManager.StyledHighlightAlt;
						}
						else
						{
							lineColor = StyleColors.BorderColor(_style);
							topColor2 = lineColor;
						}
					}

					using(Pen p = new System.Drawing.Pen(lineColor))
					{
						// Lower border is common to all the docking styles
						int dockHeight = _metrics[_metricRow,0];
						if (_alignBottom)
						{
							using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(topColor))
								g.FillRectangle(b, 0, _headerRect.Bottom - dockHeight, _headerRect.Width, dockHeight);

							int opening = 0;
							if (_showFrame)
							{
								// Need to adjust for point if selected tab
								int cliptabs = _headerRect.Bottom - dockHeight;
								// With the extra gap or hidden headers the frame runs round the
								// whole control instead of stopping at the header.
								if (_useExtraTopGap || closure)
									cliptabs = 0;

								g.DrawLine(p, 0, this.Height-1, 0, cliptabs);
								g.DrawLine(p, 0, cliptabs, this.Width-1, cliptabs);
								g.DrawLine(p, this.Width-1, cliptabs, this.Width-1, this.Height-1);
								g.DrawLine(p, this.Width-1, this.Height-1, 0, this.Height-1);
								opening ++;
							}

							// Draw the closure line?
							if (!closure)
								g.DrawLine(p, opening, _headerRect.Bottom - dockHeight, _headerRect.Width - (opening * 2), _headerRect.Bottom - dockHeight);
						}
						else
						{
							using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(topColor))
								g.FillRectangle(b, 0, _headerRect.Top, _headerRect.Width, dockHeight);

							int opening = 0;
							if (_showFrame)
							{
								// Need to adjust for point if selected tab
								int cliptabs = _headerRect.Top;
								if (_useExtraTopGap || closure)
									cliptabs = this.Height - 1;

								g.DrawLine(p, 0, cliptabs, 0, 0);
								g.DrawLine(p, 0, 0, this.Width-1, 0);
								g.DrawLine(p, this.Width-1, 0, this.Width-1, cliptabs);
								g.DrawLine(p, this.Width-1, cliptabs, 0, cliptabs);
							}
							else if (_gradientHeader)
							{
								bool horz = false;

								// Check if is docked horizontally
								if (ParentBorderEnabled)
								{
									if ((Parent!= null) && (Parent.Parent!=null))
									{
										if ((Parent.Parent.Dock == DockStyle.Top) || (Parent.Parent.Dock == DockStyle.Bottom))
											horz = true;
									}
								}

								int height = closure ? this.Height - 1 : _headerRect.Top;
								using(System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Rectangle(-1, -1, this.Width + 1, this.Height + 1), topColor2, lineColor, 90.0f))
								{
									if (horz)
										g.FillRectangle(lgb, 0, 0, this.Width-1, 1);
									else
										g.FillRectangle(lgb, 0, 0, 1, height+1);
									g.FillRectangle(lgb, this.Width-1, 0, 1, height+1);
								}
							}

							// Draw the closure line?
							if (!closure)
								g.DrawLine(p, opening, _headerRect.Top, _headerRect.Width - (opening * 2), _headerRect.Top);
							else if (_gradientHeader)
							{
								using(System.Drawing.Drawing2D.LinearGradientBrush lgb = new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Rectangle(-1, -1, this.Width + 1, this.Height + 1), topColor2, lineColor, 90.0f))
									g.FillRectangle(lgb, 0, this.Height - 1, this.Width, 1);
							}
						}
					}
					break;
				case VisualStyle.IDE2005:
					System.Drawing.Color borderColor = _backDarkDark;
					if (_defaultBackColor)
						borderColor = SystemColors.ControlDark;

					using(System.Drawing.Pen p = new System.Drawing.Pen(borderColor))
					{
						int dockHeight = _metrics[_metricRow,0];
						if (_alignBottom)
						{
							int opening = 0;
							if (_showGlow)
							{
								int cliptabs = _headerRect.Bottom - dockHeight;
								if (_useExtraBottomGap || closure)
									cliptabs = 0;

								g.DrawLine(p, 0, this.Height-1, 0, cliptabs);
								g.DrawLine(p, 0, cliptabs, this.Width-1, cliptabs);
								g.DrawLine(p, this.Width-1, cliptabs, this.Width-1, this.Height-1);
								g.DrawLine(p, this.Width-1, this.Height-1, 0, this.Height-1);
								opening ++;
							}

							// Draw the closure line?
							if (!closure)
								g.DrawLine(p, opening, _headerRect.Bottom - dockHeight, _headerRect.Width - (opening * 2), _headerRect.Bottom - dockHeight);
						}
						else
						{
							int opening = 0;
							if (_showGlow)
							{
								int cliptabs = _headerRect.Top;
								if (_useExtraBottomGap || closure)
									cliptabs = this.Height - 1;

								g.DrawLine(p, 0, cliptabs, 0, 0);
								g.DrawLine(p, 0, 0, this.Width-1, 0);
								g.DrawLine(p, this.Width-1, 0, this.Width-1, cliptabs);
								g.DrawLine(p, this.Width-1, cliptabs, 0, cliptabs);
							}

							// Draw the closure line?
							if (!closure)
								g.DrawLine(p, opening, _headerRect.Top, _headerRect.Width - (opening * 2), _headerRect.Top);
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// Clip area for tab painting: the header minus the button area on the right, kept off the
	/// one-pixel outer border rows in styles that draw one.
	/// </summary>
	protected virtual System.Drawing.Rectangle GetHeaderClipRect()
	{
		// Calculate space used by scroll buttons
		int buttonSpace = _headerRect.Width - GetAvailableWidth();

		// Setup a clipping area to front of scroll buttons
		System.Drawing.Rectangle clipRect = new System.Drawing.Rectangle(_headerRect.Left, _headerRect.Top, _headerRect.Width-buttonSpace, _headerRect.Height);

		// Higher than the bottom border?
		if (_appearance != TabAppearance.Plain)
		{
			if (clipRect.Bottom >= (this.Height - 1))
				clipRect.Height = (this.Height - 1) - clipRect.Top;

			if (clipRect.Top <= 1)
			{
				// Moves the top down to y = 1. E.g. a top of -3 gives an adjust of 4, so Y becomes
				// 1 and height shrinks by 4.
				int adjust = -clipRect.Top + 1;
				clipRect.Y += adjust;
				clipRect.Height -= adjust;
			}
		}

		return clipRect;
	}

	protected virtual void ClipHeader(System.Drawing.Graphics g)
	{
		// Setup a clipping area to front of scroll buttons
		System.Drawing.Rectangle clipRect = GetHeaderClipRect();

		// Install the clipping region
		using(System.Drawing.Region clipReg = new System.Drawing.Region(clipRect))
			g.Clip = clipReg;
	}

	/// <summary>
	/// Draws one tab using its stored rectangle; the background step may move the rectangle, and
	/// the icon step advances the left edge the title starts from.
	/// </summary>
	protected virtual void PaintTab(TabPage page, System.Drawing.Graphics g, bool hot)
	{
		// Retrieve the calculated page position and size
		Rectangle r = (Rectangle)_tabRects[_pages.IndexOf(page)];

		// Draw the border and background
		PaintTabBackground(ref r, page, g);

		// Calculate left and right
		int leftWidth = r.Left + _metrics[_metricRow,1];
		int rightWidth = r.Right - _metrics[_metricRow,3];

		// Draw image or icon
		PaintTabIcon(r, page, g, rightWidth, ref leftWidth);

		// Draw text
		PaintTabTitle(r, page, g, hot, rightWidth, leftWidth);
	}

	protected virtual void PaintTabIcon(System.Drawing.Rectangle bounds, TabPage page, System.Drawing.Graphics g, int right, ref int left)
	{
		// Use the supplied Icon and Image for this page (if present)
		System.Drawing.Icon icon = page.Icon;
		System.Drawing.Image image = page.Image;
		bool disposeImage = false;

		// If no icon and image has been supplied then lookup info in image list
		if ((image==null) && (icon==null) && (page.ImageIndex!=-1))
		{
			try
			{
				ImageList il = page.ImageList;
				if (il == null)
					il = _imageList;

				// Can only decode image list array if one is actually supplied
				if (il!=null)
				{
					image = il.Images[page.ImageIndex];
					disposeImage = true;
				}
			}
			catch(System.Exception)
			{
				// Use error 'X' as the placeholder
				image = _internalImages.Images[(int)IconKind.Error];
				disposeImage = true;
			}
		}

		if ((image != null) || (icon != null))
		{
			// Can we display the image? (ie. is there any space to its right?)
			if (left + _metrics[_metricRow,5] <= right)
			{
				left += _metrics[_metricRow,5];
				int imageY = bounds.Top + _metrics[_metricRow,4] + _imageGapTop;

				if ((left + _imageWidth) <= right)
				{
					// Great, just display the image
					if (image != null)
						g.DrawImage(image, new Rectangle(left, imageY, _imageWidth, _imageHeight));
					else
						g.DrawIcon(icon, new Rectangle(left, imageY, _imageWidth, _imageHeight));

					// Update position visible position
					left += _imageWidth + _metrics[_metricRow,7];
				}
				else
				{
					// Only display what we can see
					int adjustX = right - left;
					if (adjustX > 0)
					{
						if (image != null)
						{
							// The three-point DrawImage copies only the visible left part of the
							// image instead of squeezing the whole image.
							g.DrawImage(image, new Point[] {new Point(left, imageY), new Point(left + adjustX, imageY), new Point(left, imageY + _imageHeight)},
								new Rectangle(0, 0, adjustX, _imageHeight), System.Drawing.GraphicsUnit.Pixel);
						}
						left = right;
					}
				}
			}
		}

		// Dispose of image if obtained from an ImageList and therefore a 'new' one
		if (disposeImage)
			image.Dispose();
	}

	/// <summary>
	/// Picks the text colour with this precedence: hot, per-page selected colour, style colour,
	/// control colour; the ArithmeticException handler covers paints during a resize.
	/// </summary>
	protected virtual void PaintTabTitle(System.Drawing.Rectangle bounds, TabPage page, System.Drawing.Graphics g, bool hot, int right, int left)
	{
		try
		{
			if ((!_showOnlySelectedTitle) || ((_showOnlySelectedTitle) && (page.Selected)))
			{
				// Is there any space to display the text?
				if (left < right)
				{
					// Select the color used to draw the text
					Color dt;

					if (hot)
					{
						if (IsOfficeStyle && (_style != VisualStyle.MenuItem))
							dt = StyleColors.HotTextColor(_style, _colorScheme);
						else
							dt = _selectedTabColor;
					}
					else if (page.Selected)
					{
						// Allow per page setting of text color
						if (page.SelectedTextColor != Color.Empty)
							dt = page.SelectedTextColor;
						else if (IsOfficeStyle && (_style != VisualStyle.MenuItem) && !IsTextColorChanged())
							dt = StyleColors.SelectedTextColor(_style, _colorScheme);
						else
							dt = _textColor;
					}
					else if (page.InactiveTextColor != Color.Empty)
						dt = page.InactiveTextColor;
					else if (IsOfficeStyle && (_style != VisualStyle.MenuItem))
					{
						if (!IsInactiveTextColorChanged())
							dt = StyleColors.InactiveTextColor(_style, _colorScheme);
						else
							dt = _inactiveTextColor;
					}
					else if (_dimUnselectedText && (_style != VisualStyle.IDE2005))
						dt = _inactiveTextColor;
					else
						dt = _textColor;

					// Use bold font for selected tabs?
					Font font = Font;
					bool fontCreated = false;
					if (_boldSelected && page.Selected)
					{
						font = new Font(font, FontStyle.Bold);
						fontCreated = true;
					}

					// Create drawing tools
					System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(dt);

					using(System.Drawing.StringFormat sf = new System.Drawing.StringFormat())
					{
						// NoWrap with ellipsis trimming keeps a long title on one line and ends it
						// with an ellipsis inside the tab.
						sf.FormatFlags = System.Drawing.StringFormatFlags.NoWrap |
							System.Drawing.StringFormatFlags.NoClip;
						sf.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
						sf.Alignment = System.Drawing.StringAlignment.Center;
						sf.LineAlignment = System.Drawing.StringAlignment.Center;
						sf.HotkeyPrefix = _hotkeyPrefix;

						// Calculate the position of the text on the screen
						int adjustDown = bounds.Top + _metrics[_metricRow,4] - 1;
						int bottom = bounds.Bottom - _metrics[_metricRow,6] - _metrics[_metricRow,2];

						// Offset for the style specific text adjustment
						adjustDown += _metrics[_metricRow,8];

						// Allow left gap
						left += _metrics[_metricRow,9];

						if (left < right)
						{
							System.Drawing.Rectangle textBounds = new System.Drawing.Rectangle(left, adjustDown, right - left, bottom - adjustDown);
							if (page.Selected)
							{
								if (page.SelectedTextBackColor != Color.Empty)
								{
									using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(page.SelectedTextBackColor))
										g.FillRectangle(b, textBounds);
								}
							}
							else
							{
								if (page.InactiveTextBackColor != Color.Empty)
								{
									using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(page.InactiveTextBackColor))
										g.FillRectangle(b, textBounds);
								}
							}

							try
							{
								if ((_style == VisualStyle.Office2007Blue) ||
									(_style == VisualStyle.Office2007Silver) ||
									(_style == VisualStyle.Office2007Black))
								{
									using(new TextRenderingScope(g))
										g.DrawString(page.Title, font, textBrush, textBounds, sf);
								}
								else
									g.DrawString(page.Title, font, textBrush, textBounds, sf);
							}
							catch
							{
								// Recreate fonts and styles
								RefreshDefaultFont();
								_recalculate = true;
								Invalidate();
							}
						}

						if (fontCreated)
							font.Dispose();

						textBrush.Dispose();
					}
				}
			}
		}
		catch(System.ArithmeticException)
		{
			// This will always happen when the user resizes while the control is still
			// painting itself. The simple cure is to invalidate the whole area which will
			// cause a repaint, and this time we should have sufficient space.
			Invalidate(bounds);
		}
	}

	protected virtual void PaintTabBackground(ref System.Drawing.Rectangle bounds, TabPage page, System.Drawing.Graphics g)
	{
		if (_appearance == TabAppearance.Plain)
		{
			// expand the bounds so as the borders coincide with outer item borders
			if (_alignBottom)
				bounds.Y -= _plainTopOffset;
			else
				bounds.Y += _plainBottomOffset;

			// Draw page border
			PaintPlainTab(page, g, bounds);
		}
		else
		{
			switch (_style)
			{
				default:
					break;
				case VisualStyle.Button2:
					// Draw page border
					PaintDefaultTab(page, g, bounds);
					break;
				case VisualStyle.IDE2005:
					PaintClassicTab(page, g, bounds);
					break;
				case VisualStyle.MenuItem:
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					PaintOfficeTab(page, g, bounds);
					break;
			}
		}
	}

	protected virtual void PaintPlainTab(TabPage page, System.Drawing.Graphics g, System.Drawing.Rectangle rect)
	{
		// Paint background
		if (page.Selected)
		{
			Color back = _backLightLight, fore = _backDarkDark;
			if (_defaultBackColor)
			{
				if (_style == VisualStyle.IDE2005)
				{
					back = SelectedFillColor;
					fore = SystemColors.ControlDark;
				}
				else if (_style == VisualStyle.MenuItem)
				{
					back = SelectedBackColor;
					fore = _colorManager.StyledHighlightFive;
				}
				else if (IsOfficeStyle)
				{
					back = SelectedBackColor;
					fore = StyleColors.BorderColor(_style);
				}
			}
			using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(back))
				g.FillRectangle(b, rect);

			// Draw the border
			using(System.Drawing.Pen p = new System.Drawing.Pen(fore))
				g.DrawRectangle(p, rect);
		}
		else
		{
			Color back = BackColor;
			if (IsOfficeStyle && _defaultBackColor)
				back = HeaderBackColor;

			if ((_style == VisualStyle.IDE2005) && _defaultBackColor)
				back = HeaderHighlightColor;

			using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(back))
				g.FillRectangle(b, rect.X + 1, rect.Y, rect.Width - 1, rect.Height);

			int index = _pages.IndexOf(page);
			// The separator on the right is left out next to a selected tab, whose own border
			// already marks the edge.
			bool renderLine = (index == (_pages.Count - 1)) ||
								((index < (_pages.Count - 1)) && !_pages[index+1].Selected);

			// Override line drawing if they can all fit on one line
			if (_multiLine && !renderLine)
			{
				renderLine = true;
				if ((index < (_pages.Count - 1)) && _pages[index+1].Selected)
				{
					// Are the two tabs on the same 'row'?
					Rectangle r1 = (Rectangle)_tabRects[index];
					Rectangle r2 = (Rectangle)_tabRects[index+1];
					if (r1.Y == r2.Y)
						renderLine = false;
				}
			}

			// Draw right hand line if current page is unselected
			if (renderLine)
			{
				Color fore = _backLightLight;
				Color shadow = _backDark;
				if (_defaultBackColor)
				{
					if ((_style == VisualStyle.IDE2005) || (_style == VisualStyle.MenuItem))
					{
						fore = _colorManager.StyledLowShadeTri;
						shadow = _colorManager.StyledHighlightQuad;
					}
					else if (IsOfficeStyle)
					{
						fore = StyleColors.StyledLowShadeTri(_style, _colorScheme);
						shadow = StyleColors.StyledHighlightQuad(_style, _colorScheme);
					}
				}
				using(System.Drawing.Pen pFore = new System.Drawing.Pen(fore))
				{
					using(System.Drawing.Pen pShadow = new System.Drawing.Pen(shadow))
					{
						g.DrawLine(pShadow, rect.Right, rect.Top + 2, rect.Right, (rect.Bottom - _metrics[_metricRow,10]) - 1);
						g.DrawLine(pFore, rect.Right + 1, rect.Top + 2, rect.Right + 1, (rect.Bottom - _metrics[_metricRow,10]) - 1);
					}
				}
			}
		}
	}

	protected virtual void PaintDefaultTab(TabPage page, System.Drawing.Graphics g, System.Drawing.Rectangle rect)
	{
		Color topLeft = _backLightLight;
		Color mainColor = base.BackColor;
		Color shadow = _backDark;
		Color border = _backDarkDark;

		// Overwrite colors are we drawing the selected tab?
		if (page.Selected)
		{
			// Allow per page setting of color
			if (page.SelectedBackColor != Color.Empty)
			{
				mainColor = page.SelectedBackColor;

				topLeft = ControlPaint.LightLight(mainColor);
				shadow = ControlPaint.Dark(mainColor);
				border = ControlPaint.DarkDark(mainColor);
			}
		}
		else if (page.InactiveBackColor != Color.Empty)
		{
			mainColor = page.InactiveBackColor;

			topLeft = ControlPaint.LightLight(mainColor);
			shadow = ControlPaint.Dark(mainColor);
			border = ControlPaint.DarkDark(mainColor);
		}

		using(System.Drawing.Pen bp1 = new System.Drawing.Pen(topLeft))
		{
			using(System.Drawing.Pen bp2 = new System.Drawing.Pen(shadow))
			{
				using(System.Drawing.Pen bp3 = new System.Drawing.Pen(border))
				{
					// Allow selected tab to be super-imposed on the border
					int extraTopAdj = 0;
					int extraBotAdj = 0;
					using(System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(mainColor))
					{
						// Dont overwrite the border
						int adjTop = rect.Top;
						int adjust = 0;
						// The selected tab is extended by half the border height so it overlaps
						// the border and joins the content area.
						if (page.Selected)
						{
							if (_alignBottom)
								adjust = _metrics[_metricRow,0] / 2;
							else
							{
								adjTop = rect.Top - (_metrics[_metricRow,0] / 2);
								adjust = _metrics[_metricRow,0] / 2;
							}
						}

						System.Drawing.Rectangle r = new System.Drawing.Rectangle(rect.Left + 1, adjTop, rect.Width - 2, rect.Height + adjust);
						g.FillRectangle(sb, r);
						if (page.Selected)
						{
							extraTopAdj = -2;
							extraBotAdj = -1;
						}
					}

					if (_alignBottom)
					{
						g.DrawLine(bp1, rect.Left, rect.Bottom, rect.Left, rect.Top + 2);
						g.DrawLine(bp1, rect.Left + 1, rect.Top + 1, rect.Left+1, rect.Top + 2);
						g.DrawLine(bp1, rect.Left + 2, rect.Top + 1, rect.Right - 2, rect.Top + 1);
						g.DrawLine(bp3, rect.Right, rect.Bottom - extraBotAdj, rect.Right, rect.Top + 2);
						g.DrawLine(bp2, rect.Right - 1, rect.Bottom - extraBotAdj, rect.Right - 1, rect.Top + 2);
						g.DrawLine(bp2, rect.Right - 2, rect.Top + 1, rect.Right - 2, rect.Top + 2);
						g.DrawLine(bp3, rect.Right - 2, rect.Top + 0, rect.Right, rect.Top + 2);
					}
					else
					{
						g.DrawLine(bp1, rect.Left, rect.Top + extraTopAdj, rect.Left, rect.Bottom - 2);
						g.DrawLine(bp2, rect.Left + 1, rect.Bottom - 1, rect.Left+1, rect.Bottom - 2);
						g.DrawLine(bp2, rect.Left + 2, rect.Bottom - 1, rect.Right - 2, rect.Bottom - 1);
						g.DrawLine(bp3, rect.Left + 2, rect.Bottom, rect.Right - 2, rect.Bottom);
						g.DrawLine(bp3, rect.Right, rect.Top, rect.Right, rect.Bottom - 2);
						g.DrawLine(bp2, rect.Right - 1, rect.Top + extraBotAdj, rect.Right - 1, rect.Bottom - 2);
						g.DrawLine(bp2, rect.Right - 2, rect.Bottom - 1, rect.Right - 2, rect.Bottom - 2);
						g.DrawLine(bp3, rect.Right - 2, rect.Bottom, rect.Right, rect.Bottom - 2);
					}
				}
			}
		}
	}

	protected virtual void PaintFlatTab(TabPage page, System.Drawing.Graphics g, System.Drawing.Rectangle rect)
	{
		Color topLeft = _backLightLight;
		Color mainColor = base.BackColor;
		Color standard = _officeBackColor;
		Color shadow = _backDark;
		Color border = _backDarkDark;

		// Overwrite colors are we drawing the selected tab?
		if (page.Selected)
		{
			// Allow per page setting of color
			if (page.SelectedBackColor != Color.Empty)
			{
				mainColor = page.SelectedBackColor;

				topLeft = ControlPaint.LightLight(mainColor);
				shadow = ControlPaint.Dark(mainColor);
				border = ControlPaint.DarkDark(mainColor);
			}
		}
		else if (page.InactiveBackColor != Color.Empty)
			standard = page.InactiveBackColor;

		using(System.Drawing.Pen bp1 = new System.Drawing.Pen(topLeft))
		{
			using(System.Drawing.Pen bp2 = new System.Drawing.Pen(mainColor))
			{
				using(System.Drawing.Pen bp3 = new System.Drawing.Pen(shadow))
				{
					using(System.Drawing.Pen bp4 = new System.Drawing.Pen(border))
					{
						if (page.Selected)
						{
							using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(mainColor))
								g.FillRectangle(b, rect);

							if (_alignBottom)
							{
								g.DrawLine(bp2, rect.Left, rect.Bottom, rect.Right - 1, rect.Bottom);
								g.DrawLine(bp4, rect.Right, rect.Top, rect.Right, rect.Bottom);
							}
							else
							{
								g.DrawLine(bp1, rect.Left, rect.Top-1, rect.Left, rect.Bottom);
								g.DrawLine(bp4, rect.Left+1, rect.Bottom, rect.Right, rect.Bottom);
								g.DrawLine(bp4, rect.Right, rect.Top-1, rect.Right, rect.Bottom);
								g.DrawLine(bp2, rect.Left + 1, rect.Top - 1, rect.Right - 1, rect.Top - 1);
							}
						}
						else
						{
							using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(standard))
								g.FillRectangle(b, rect);

							int index = _pages.IndexOf(page);
							bool renderLine = (index == (_pages.Count - 1)) ||
								((index < (_pages.Count - 1)) && !_pages[index+1].Selected);

							// Override line drawing if they can all fit on one line
							if (_multiLine && !renderLine)
							{
								renderLine = true;
								if ((index < (_pages.Count - 1)) && _pages[index+1].Selected)
								{
									// Are the two tabs on the same 'row'?
									Rectangle r1 = (Rectangle)_tabRects[index];
									Rectangle r2 = (Rectangle)_tabRects[index+1];
									if (r1.Y == r2.Y)
										renderLine = false;
								}
							}

							// Draw right hand line if current page is unselected
							if (renderLine)
							{
								using(System.Drawing.Pen p = new System.Drawing.Pen(_inactiveTextColor))
									g.DrawLine(p, rect.Right, rect.Top + 2, rect.Right, (rect.Bottom - _metrics[_metricRow,10]) - 1);
							}
						}
					}
				}
			}
		}
	}

	protected virtual void PaintClassicTab(TabPage page, System.Drawing.Graphics g, System.Drawing.Rectangle rect)
	{
		bool draw = ((rect.Width > 0) && (rect.Height > 0));
		if (draw)
		{
			Color back = ControlPaint.Dark(base.BackColor);
			Color client = SelectedFillColor;
			Color selBack = ControlPaint.Light(base.BackColor);
			Color selFade = client;

			// Adjust starting position to allow for line overlap
			if (rect.Left > 0)
			{
				rect.Width ++;
				rect.X --;
			}

			// Use system colors when not customized
			if (_defaultBackColor)
			{
				back = SystemColors.ControlDark;
				selBack = _colorManager.StyledShadowColor;
				selFade = _colorManager.StyledLightColor;
			}

			if (page.Selected)
			{
				if (page.SelectedBackColor != Color.Empty)
					client = page.SelectedBackColor;
			}
			else
			{
				if (page.InactiveBackColor != Color.Empty)
				{
					selBack = page.InactiveBackColor;
					selFade = ControlPaint.Light(page.InactiveBackColor);
				}
			}

			using(System.Drawing.Pen p1 = new System.Drawing.Pen(back))
			{
				System.Drawing.Rectangle fillRect = rect;
				fillRect.X++;
				fillRect.Width--;

				System.Drawing.Brush b;
				if (page.Selected)
					b = new System.Drawing.SolidBrush(client);
				else
					b = new System.Drawing.Drawing2D.LinearGradientBrush(fillRect, selBack, selFade, 90f);

				if (_alignBottom)
				{
					fillRect.Y++;
					// A rounded selected tab keeps its full height so it merges with the content
					// edge.
					if (!page.Selected || !_rounded)
						fillRect.Height--;

					g.FillRectangle(b, fillRect);

					g.DrawLine(p1, rect.Left, rect.Bottom, rect.Left, rect.Top + 2);
					g.DrawLine(p1, rect.Left, rect.Top + 2, rect.Left + 2, rect.Top);
					g.DrawLine(p1, rect.Right, rect.Bottom, rect.Right, rect.Top + 2);
					g.DrawLine(p1, rect.Right, rect.Top + 2, rect.Right - 2, rect.Top);
					g.DrawLine(p1, rect.Left + 2, rect.Top, rect.Right - 2, rect.Top);
				}
				else
				{
					if (page.Selected && _rounded)
					{
						fillRect.Y--;
						fillRect.Height++;
					}

					g.FillRectangle(b, fillRect);

					g.DrawLine(p1, rect.Left, rect.Top - 1, rect.Left, rect.Bottom - 2);
					g.DrawLine(p1, rect.Left, rect.Bottom - 2, rect.Left + 2, rect.Bottom);
					g.DrawLine(p1, rect.Right, rect.Top - 1, rect.Right, rect.Bottom - 2);
					g.DrawLine(p1, rect.Right, rect.Bottom - 2, rect.Right - 2, rect.Bottom);

					g.DrawLine(p1, rect.Left + 2, rect.Bottom, rect.Right - 2, rect.Bottom);
				}

				b.Dispose();
			}
		}
	}

	protected virtual void PaintOfficeTab(TabPage page, System.Drawing.Graphics g, System.Drawing.Rectangle rect)
	{
		Color topLeft1 = _backDarkDark;
		Color client = SelectedBackColor;
		Color topLeft2 = ControlPaint.Dark(base.BackColor);
		Color control = ControlPaint.Light(base.BackColor);

		// Use the style colors when not customized
		if (_defaultBackColor)
		{
			if (_style == VisualStyle.MenuItem)
			{
				topLeft1 = _colorManager.StyledHighlightFive;
				topLeft2 = _colorManager.StyledHighlightQuad;
				control = _colorManager.StyledLowShadeTri;
			}
			else
			{
				topLeft1 = StyleColors.BorderColor(_style);
				topLeft2 = StyleColors.StyledHighlightQuad(_style, _colorScheme);
				control = StyleColors.StyledLowShadeTri(_style, _colorScheme);
			}
		}

		// Allow per page setting of background
		if (page.Selected && (page.SelectedBackColor != Color.Empty))
			client = page.SelectedBackColor;

		using(System.Drawing.Pen bp1 = new System.Drawing.Pen(topLeft1))
		{
			using(System.Drawing.Pen bp2 = new System.Drawing.Pen(topLeft2))
			{
				using(System.Drawing.Pen bp3 = new System.Drawing.Pen(control))
				{
					using(System.Drawing.Pen bp4 = new System.Drawing.Pen(client))
					{
						// The fill is one pixel narrower on the left and extended towards the
						// content so the outline lines stay visible.
						System.Drawing.Rectangle fillRect = rect;
						fillRect.X++;
						fillRect.Width--;
						if (_alignBottom)
							fillRect.Y ++;
						else
						{
							fillRect.Y--;
							fillRect.Height++;
						}

						// Selected tabs are filled and outlined
						if (page.Selected)
						{
							using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(client))
								g.FillRectangle(b, fillRect);

							if (_alignBottom)
							{
								g.DrawLine(bp1, rect.Left, rect.Bottom, rect.Left, rect.Top + 2);
								g.DrawLine(bp1, rect.Left, rect.Top + 2, rect.Left + 2, rect.Top);
								g.DrawLine(bp1, rect.Right, rect.Bottom, rect.Right, rect.Top + 2);
								g.DrawLine(bp1, rect.Right, rect.Top + 2, rect.Right - 2, rect.Top);
								g.DrawLine(bp1, rect.Left + 2, rect.Top, rect.Right - 2, rect.Top);
							}
							else
							{
								g.DrawLine(bp1, rect.Left, rect.Top - 1, rect.Left, rect.Bottom - 2);
								g.DrawLine(bp1, rect.Left, rect.Bottom - 2, rect.Left + 2, rect.Bottom);
								g.DrawLine(bp1, rect.Right, rect.Top - 1, rect.Right, rect.Bottom - 2);
								g.DrawLine(bp1, rect.Right, rect.Bottom - 2, rect.Right - 2, rect.Bottom);
								g.DrawLine(bp1, rect.Left + 2, rect.Bottom, rect.Right - 2, rect.Bottom);
							}
						}
						else
						{
							int index = _pages.IndexOf(page);
							bool renderLine = (index < (_pages.Count - 1)) && !_pages[index+1].Selected;

							// Override line drawing if they can all fit on one line
							if (_multiLine && !renderLine)
							{
								renderLine = true;
								if ((index < (_pages.Count - 1)) && _pages[index+1].Selected)
								{
									// Are the two tabs on the same 'row'?
									Rectangle r1 = (Rectangle)_tabRects[index];
									Rectangle r2 = (Rectangle)_tabRects[index+1];
									if (r1.Y == r2.Y)
										renderLine = false;
								}
							}

							// Draw right hand line if current page is unselected
							if (renderLine)
							{
								g.DrawLine(bp3, rect.Right - 1, rect.Top + 2, rect.Right - 1, (rect.Bottom - _metrics[_metricRow,10]) - 2);
								g.DrawLine(bp2, rect.Right, rect.Top + 3, rect.Right, (rect.Bottom - _metrics[_metricRow,10]) - 1);
							}
						}
					}
				}
			}
		}
	}
	#endregion

	#region Page Handling
	/// <summary>
	/// Hooks focus and mouse events, hides the control and makes it a child; a control already used
	/// by another page only has its count raised.
	/// </summary>
	protected virtual void AttachPage(TabPage page)
	{
		if (page.Control != null)
		{
			// Already attached for another page?
			if (_controlRefs[page.Control] != null)
			{
				int count = (int)_controlRefs[page.Control];
				_controlRefs[page.Control] = count + 1;
				return;
			}

			_controlRefs.Add(page.Control, 1);
			// Reset so the page is treated as never shown on first display.
			page.HasBeenShown = false;

			Form form = page.Control as Form;
			page.Control.Hide();

			// Plain controls are docked None because UpdateLayout sets their bounds directly.
			if (form == null)
			{
				page.Control.Dock = DockStyle.None;
				page.Control.GotFocus += new EventHandler(this.HandlePageGotFocus);
				page.Control.LostFocus += new EventHandler(this.OnPageLostFocus);
				page.Control.MouseEnter += new EventHandler(this.OnChildMouseEnter);
				page.Control.MouseMove += new MouseEventHandler(this.OnChildMouseMove);
				page.Control.MouseLeave += new EventHandler(this.OnChildMouseLeave);
				Controls.Add(page.Control);
			}
			else
			{
				form.GotFocus += new EventHandler(this.HandlePageGotFocus);
				form.LostFocus += new EventHandler(this.OnPageLostFocus);
				form.Activated += new EventHandler(this.HandlePageGotFocus);
				form.Deactivate += new EventHandler(this.OnPageLostFocus);
				form.MouseEnter += new EventHandler(this.OnChildMouseEnter);
				form.MouseMove += new MouseEventHandler(this.OnChildMouseMove);
				form.MouseLeave += new EventHandler(this.OnChildMouseLeave);

				// Host the form as a child window
				form.TopLevel = false;
				form.Parent = this;
				form.FormBorderStyle = FormBorderStyle.None;
			}

			// Forms and panels do not take focus on their own when clicked, so a mouse down
			// handler focuses them.
			if ((page.Control is Form) || (page.Control is Panel))
				page.Control.MouseDown += new MouseEventHandler(this.OnChildMouseDown);

			HookChildControls(page.Control, true);
		}
		else
		{
			page.HasBeenShown = false;
			page.Hide();

			page.GotFocus += new EventHandler(this.HandlePageGotFocus);
			page.LostFocus += new EventHandler(this.OnPageLostFocus);
			page.MouseEnter += new EventHandler(this.OnChildMouseEnter);
			page.MouseMove += new MouseEventHandler(this.OnChildMouseMove);
			page.MouseLeave += new EventHandler(this.OnChildMouseLeave);
			page.Dock = DockStyle.None;
			page.MouseDown += new MouseEventHandler(this.OnChildMouseDown);

			HookChildControls(page, true);
			Controls.Add(page);
		}
	}

	protected virtual void DetachPage(TabPage page)
	{
		if (page.Control != null)
			ReleaseControl(page.Control);
		else
			DetachSoloPage(page);
	}

	/// <summary>
	/// Decrements the shared-use count and only detaches events and removes the control when it
	/// reaches one.
	/// </summary>
	protected virtual void ReleaseControl(Control control)
	{
		// Still in use by another page?
		int count = (int)_controlRefs[control];
		if (count > 1)
		{
			_controlRefs[control] = count - 1;
			return;
		}

		_controlRefs.Remove(control);
		HookChildControls(control, false);

		Form form = control as Form;

		if ((control is Form) || (control is Panel))
			control.MouseDown -= new MouseEventHandler(this.OnChildMouseDown);

		if (form == null)
		{
			control.GotFocus -= new EventHandler(this.HandlePageGotFocus);
			control.LostFocus -= new EventHandler(this.OnPageLostFocus);
			control.MouseEnter -= new EventHandler(this.OnChildMouseEnter);
			control.MouseMove -= new MouseEventHandler(this.OnChildMouseMove);
			control.MouseLeave -= new EventHandler(this.OnChildMouseLeave);
			ControlHelper.Remove(Controls, control);
		}
		else
		{
			form.GotFocus -= new EventHandler(this.HandlePageGotFocus);
			form.LostFocus -= new EventHandler(this.OnPageLostFocus);
			form.Activated -= new EventHandler(this.HandlePageGotFocus);
			form.Deactivate -= new EventHandler(this.OnPageLostFocus);
			form.MouseEnter -= new EventHandler(this.OnChildMouseEnter);
			form.MouseMove -= new MouseEventHandler(this.OnChildMouseMove);
			form.MouseLeave -= new EventHandler(this.OnChildMouseLeave);
			ControlHelper.DetachFromForm(this, form);
		}
	}

	protected virtual void DetachSoloPage(TabPage page)
	{
		HookChildControls(page, false);

		page.MouseDown -= new MouseEventHandler(this.OnChildMouseDown);
		page.GotFocus -= new EventHandler(this.HandlePageGotFocus);
		page.LostFocus -= new EventHandler(this.OnPageLostFocus);
		page.MouseEnter -= new EventHandler(this.OnChildMouseEnter);
		page.MouseMove -= new MouseEventHandler(this.OnChildMouseMove);
		page.MouseLeave -= new EventHandler(this.OnChildMouseLeave);

		ControlHelper.Remove(Controls, page);
	}

	/// <summary>
	/// Focus reaching a page or its control is redirected to the child that had focus when the page
	/// was last left.
	/// </summary>
	protected virtual void HandlePageGotFocus(object sender, EventArgs e)
	{
		TabPage page = sender as TabPage;
		if (page != null)
		{
			// Restore focus to the remembered child
			if (page.StartFocus != null)
				page.StartFocus.Focus();
		}
		else
		{
			Control control = sender as Control;
			if ((control != null) && (_controlRefs[control] != null))
			{
				TabPage owner = FindPageByControl(control);
				if (owner.StartFocus != null)
					owner.StartFocus.Focus();
			}
		}

		OnTabFocused(e);
	}

	protected virtual void OnPageLostFocus(object sender, EventArgs e)
	{
		OnTabLostFocus(e);
	}

	/// <summary>
	/// The focused child is saved before hiding, because hiding moves focus away and ContainsFocus
	/// would then be false.
	/// </summary>
	protected virtual void DeselectPage(TabPage page)
	{
		page.Selected = false;

		if (page.Control != null)
		{
			// Remember which child had the focus
			if (_keepFocus && page.Control.ContainsFocus)
			{
				Control focused = FindFocusedControl(page.Control);
				if (focused != null)
					page.StartFocus = focused;
			}

			page.Control.Hide();
		}
		else
		{
			// Remember which child had the focus
			if (_keepFocus && page.ContainsFocus)
			{
				Control focused = FindFocusedControl(page);
				if (focused != null)
					page.StartFocus = focused;
			}

			page.Hide();
		}
	}

	protected virtual void SelectPage(TabPage page)
	{
		page.Selected = true;

		if (page.Control != null)
			ShowPageControl(page, page.Control);
		else
			ShowPageControl(page, page);
	}

	/// <summary>
	/// Showing happens before focusing since a hidden control cannot take focus.
	/// </summary>
	protected virtual void ShowPageControl(TabPage page, Control control)
	{
		control.Show();

		// Restore the focus to the remembered child
		if (page.StartFocus != null)
			page.StartFocus.Focus();
		else
			control.Focus();

		OnTabFocused(EventArgs.Empty);
	}

	/// <summary>
	/// Selection change used by clicks, hover and property changes; it raises the events around the
	/// swap but does not scroll.
	/// </summary>
	protected virtual void ChangeSelection(TabPage page)
	{
		int index = _pages.IndexOf(page);
		if (index != _selectedIndex)
		{
			TabPage oldPage = null;
			TabPage newPage = null;

			if (_selectedIndex != -1)
				oldPage = _pages[_selectedIndex];

			if (index != -1)
				newPage = _pages[index];

			OnSelectionChanging(oldPage, newPage);
			if (oldPage != null)
				DeselectPage(oldPage);

			_selectedIndex = index;

			if (newPage != null)
				SelectPage(newPage);

			// Tab sizes may depend on the selection
			if (_boldSelected || _showOnlySelectedTitle || !_fixedWidth || _multiLine)
			{
				UpdateLayout();
				Invalidate();
			}

			OnSelectionChanged(oldPage, newPage);
			Invalidate();
		}
	}
	#endregion

	#region Protected Overrides
	protected override void OnDoubleClick(EventArgs e)
	{
		// Double-click gives no position, so the current screen pointer position is tested against
		// each tab converted to screen coordinates.
		System.Drawing.Point mp = Control.MousePosition;
		int count = _tabRects.Count;
		for(int i=0; i<count; i++)
		{
			Rectangle r = (Rectangle)_tabRects[i];
			// Ignore hidden rectangles of pages scrolled out of view
			if (r != _hiddenRect)
			{
				if (RectangleToScreen(r).Contains(mp))
				{
					// Tell the user about the double click
					OnPageDoubleClicked(_pages[i]);
					break;
				}
			}
		}

		base.OnDoubleClick(e);
	}

	/// <summary>
	/// Ends a drag. A page dragged outside was removed from the collection, so it goes back at its
	/// last index before notifications are turned back on.
	/// </summary>
	protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
	{
		// End any tab dragging
		if (_dragging)
		{
			// End any autoscrolling
			try{_dragScrollTimer.Stop();}catch{}

			// Was the page dragged outside the header?
			if (!_dragInside)
			{
				// Set the tab page as selected
				_selectedIndex = _dragIndex;

				// Put the dragged page back
				Pages.Insert(_dragIndex, _dragPage);

				// No longer dragging a tab
				_dragging = false;

				// Restore collection notifications
				Pages.ResumeEvents();

				// Raise event about having dropped a page into a new position
				if (_dragIndex != _mouseDownIndex)
					OnPageMoved(_pages[_dragIndex], _dragIndex);

				// Send notifications
				if (e.Button != MouseButtons.Left)
					OnPageDragCancelled(e);
				else
					OnPageDragDropped(e);

				// Update the display
				UpdateLayout();
				Invalidate();
			}
			else
			{
				// No longer dragging a tab
				_dragging = false;

				// Restore collection notifications
				Pages.ResumeEvents();

				// Raise event about having dropped a page into a new position
				if (_dragIndex != _mouseDownIndex)
					OnPageMoved(_pages[_dragIndex], _dragIndex);
			}

			// Do not start another drag until the next mouse down
			_ignoreDrag = true;
		}

		if (e.Button == MouseButtons.Left)
			_leftMouseDown = false;
		else if (e.Button == System.Windows.Forms.MouseButtons.Right)
		{
			Point mp = new Point(e.X, e.Y);
			if (_headerRect.Contains(mp))
			{
				// Allow the menu to be canceled
				System.ComponentModel.CancelEventArgs ce = new System.ComponentModel.CancelEventArgs();
				OnContextMenuOpening(ce);

				if (!ce.Cancel && (ContextMenuStrip != null))
				{
					// Ensure the tooltip is no longer displayed before showing the context menu
					// as once the context menu is displayed we get no events to detect this
					HideToolTip();

					// Pretend that we have focus, whilst we are displaying our context menu!
					_menuShowing = true;

					// Show the menu at the click position
					this.ContextMenuStrip.Show(this.PointToScreen(new Point(e.X, e.Y)));
					_menuShowing = false;
				}
			}
		}

		base.OnMouseUp(e);
	}

	/// <summary>
	/// A second button pressed during a drag cancels it, restoring a page dragged outside.
	/// </summary>
	protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
	{
		// If another button is pressed then terminate the drag operation
		if (_dragging)
		{
			// End any autoscrolling
			try{_dragScrollTimer.Stop();}catch{}

			// Was the page dragged outside the header?
			if (!_dragInside)
			{
				// Set the tab page as selected
				_selectedIndex = _dragIndex;

				// Put the dragged page back
				Pages.Insert(_dragIndex, _dragPage);

				// No longer dragging a tab
				_dragging = false;

				// Restore collection notifications
				Pages.ResumeEvents();

				// Tell the user the drag was cancelled
				OnPageDragCancelled(e);

				// Update the display
				UpdateLayout();
				Invalidate();
			}
			else
			{
				// No longer dragging a tab
				_dragging = false;

				// Restore collection notifications
				Pages.ResumeEvents();
			}

			// Do not start another drag until the next mouse down
			_ignoreDrag = true;
		}
		else
			SelectPageAtPoint(new System.Drawing.Point(e.X, e.Y));

		// Allow base class
		base.OnMouseDown(e);
	}

	/// <summary>
	/// Picks the tab under the point, records a possible drag start for left presses and moves
	/// selection and focus there.
	/// </summary>
	protected virtual void SelectPageAtPoint(Point pt)
	{
		// Point must actually be in the display head
		if (_headerRect.Contains(pt))
		{
			// Ignore if this point is part of any scrolling button
			if (_dropButton.Visible)
			{
				if (pt.X >= _dropButton.Left)
					return;
			}
			else if (_leftButton.Visible)
			{
				if (pt.X >= _leftButton.Left)
					return;
			}
			else if (_closeButton.Visible && (pt.X >= _closeButton.Left))
				return;

			// See if the point corresponds to any display rectangles
			// The array is effectively ordered from left to right
			_mouseDownIndex = -1;
			// Tab rectangles are ordered left to right, so the first match is the only one.
			for(int i=0; i<_pages.Count; i++)
			{
				if (((Rectangle)_tabRects[i]).Contains(pt))
				{
					// Found the new mouse button down page
					_mouseDownIndex = i;
					break;
				}
			}

			// If we found a matching page
			if ((_mouseDownIndex >= 0) && (_mouseDownIndex < _pages.Count))
			{
				// Remember the drag starting position
				if (Control.MouseButtons == MouseButtons.Left)
				{
					_leftMouseDown = true;
					_ignoreDrag = false;
					_dragging = false;
					_dragStart = pt;
				}

				// Remember the clicked on page
				if (_mouseDownIndex != _selectedIndex)
				{
					ChangeSelection(_pages[_mouseDownIndex]);

					// Scroll the selection into view so we do not select a non visible tab?
					ScrollToPage(_pages[_mouseDownIndex]);

					// Move the focus to the page contents
					if (_pages[_mouseDownIndex].Control != null)
						_pages[_mouseDownIndex].Control.Focus();
					else
						_pages[_mouseDownIndex].Focus();

					// Send notification event about the selected change
					OnTabFocused(EventArgs.Empty);
				}
				else
				{
					// Clicking the already selected tab only moves focus into its content, and
					// TabFocused fires only if focus actually moved.
					bool focusChanged = false;

					if (_pages[_mouseDownIndex].Control != null)
					{
						if (!_pages[_mouseDownIndex].Control.ContainsFocus)
						{
							_pages[_mouseDownIndex].Control.Focus();
							focusChanged = true;
						}
					}
					else if (!_pages[_mouseDownIndex].ContainsFocus)
					{
						_pages[_mouseDownIndex].Focus();
						focusChanged = true;
					}

					if (focusChanged)
					{
						// Send notification event about the focus change
						OnTabFocused(EventArgs.Empty);
					}
				}
			}
		}
	}

	protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
	{
		// Check if mouse position has changed since this message was last processed - fix for ALT key repaints
		Point mp = new System.Drawing.Point(e.X, e.Y);
		// Same-position moves are ignored for tooltips, since some key presses generate them
		// without the pointer moving.
		if (mp != _lastMouseMove)
		{
			_lastMouseMove = mp;
			ScheduleToolTip();
		}

		// Are we in the process of dragging a tab?
		if (_leftMouseDown)
		{
			Point pt = new System.Drawing.Point(e.X, e.Y);

			// If not currently dragging
			if (!_dragging)
			{
				// Ignore movements if a single left-click
				bool test = false;
				// The pointer must leave a box the size of the system double-click area around the
				// press point before a drag begins, so a plain click never drags.
				Rectangle r = new System.Drawing.Rectangle(_dragStart, new System.Drawing.Size(0, 0));
				r.Inflate(SystemInformation.DoubleClickSize);
				test = !r.Contains(pt);

				// If the pointer has left the starting rectangle - drag mode!
				if (test && !_ignoreDrag)
				{
					// Reordering within the row takes precedence over dragging outside; multi-line
					// layouts cannot reorder.
					if (!_multiLine && _reorderable)
					{
						// Stop collection notifications while dragging
						Pages.SuspendEvents();

						// Take a copy of the tabpage to be dragged
						_dragPage = Pages[_mouseDownIndex];

						// Remember the position of the drag tabpage
						_dragIndex = _mouseDownIndex;

						// We are dragging a tab from now on
						_dragging = true;
						_dragInside = true;
					}
					else if (_allowDragOutside)
					{
						// Stop collection notifications while dragging
						Pages.SuspendEvents();

						// Dragging outside the header
						_dragging = true;
						_dragInside = false;

						// Take a copy of the tabpage to be dragged
						_dragPage = Pages[_mouseDownIndex];

						// Remember the position of the drag tabpage
						_dragIndex = _mouseDownIndex;

						// Raised before the page is removed so handlers still see it in the
						// collection.
						OnPageDraggedOut(_dragPage, e);

						// Remove tabpage being dragged
						_selectedIndex = -1;
						Pages.RemoveAt(_dragIndex);

						// Update the display
						UpdateLayout();
						Refresh();
					}
				}
			}
			else
			{
				if (!_multiLine && _reorderable)
				{
					if (!AllowDragOutside || _dragInside)
					{
						// Find the matching tab page
						TabPage tp = ResolvePageUnderMouse(pt);

						// Find the tab position
						int i = (tp!=null)?Pages.IndexOf(tp):-1;

						// Move tabpage?
						if (_dragIndex != i)
						{
							// Remove previous landing point
							if (_dragIndex >= 0)
							{
								_selectedIndex = -1;
								Pages.RemoveAt(_dragIndex);
							}

							// If there is a tab that we are over
							_dragIndex = i;
							if (_dragIndex >= 0)
							{
								_selectedIndex = _dragIndex;
								Pages.Insert(_dragIndex, _dragPage);
							}

							// Update the display
							UpdateLayout();
							Refresh();
						}
					}

					// If requested we change boundary switch to dragging outside the tab display
					if (AllowDragOutside)
					{
						// Crossing the header edge switches between reorder and outside drag,
						// putting the page back in or taking it out.
						bool nState = _headerRect.Contains(pt);
						if (nState != _dragInside)
						{
							if (nState)
							{
								// Set the tab page as selected
								_selectedIndex = _dragIndex;

								// Put the dragged page back
								Pages.Insert(_dragIndex, _dragPage);

								// Dragging outside has been cancelled
								OnPageDragCancelled(e);

								// Update the display
								UpdateLayout();
								Invalidate();
							}
							else
							{
								// End any autoscrolling
								try{_dragScrollTimer.Stop();}catch{}

								// Send user event about object dragged outside boundary
								OnPageDraggedOut(_dragPage, e);

								// Remove tabpage being dragged
								_selectedIndex = -1;
								Pages.RemoveAt(_dragIndex);

								// Update the display
								UpdateLayout();
								Refresh();
							}

							_dragInside = nState;
						}
						else if (!_dragInside)
							OnPageDragMove(e);
					}
				}
				else
					OnPageDragMove(e);
			}
		}
		else
		{
			if (_hotTrack || _autoSelectOnHover)
			{
				// Remember current hot tracking information and default
				// change detection to false
				int trackIndex = -1;
				bool state = false;
				Point pt = new System.Drawing.Point(e.X, e.Y);

				// Check that point appears in the display area
				for(int i=0; i<_pages.Count; i++)
				{
					if (((Rectangle)_tabRects[i]).Contains(pt))
					{
						trackIndex = i;
						break;
					}
				}

				// Hover selection is skipped in multi-line mode, since changing the selection
				// moves rows under the pointer.
				if (_autoSelectOnHover && !_multiLine)
				{
					if ((trackIndex != -1) && (trackIndex != _selectedIndex))
					{
						ChangeSelection(_pages[trackIndex]);
						state = true;
					}
				}

				// Only need repaint if the state has changed
				if (_hotTrack)
				{
					// When hover just changed the selection, a full repaint is already queued, so
					// the hot tab is not redrawn here.
					if (!state && (trackIndex != _hotTrackIndex))
					{
						// Office styles repaint fully; others redraw only the old and new hot tabs
						// straight onto the screen.
						if (IsOfficeStyle && (_style != VisualStyle.MenuItem))
						{
							// Remember the new page that we are hot tracking
							_hotTrackIndex = trackIndex;

							// Redraw to update appearance
							Invalidate();
						}
						else
						{
							// Get the graphics contect
							System.Drawing.Graphics g = CreateGraphics();

							// Prepare clipping
							ClipHeader(g);

							// Remove existing hot tracking
							if ((_hotTrackIndex != -1) && (_hotTrackIndex < _pages.Count))
								PaintTab(_pages[_hotTrackIndex], g, false);

							// Remember the new page that we are hot tracking
							_hotTrackIndex = trackIndex;

							// Add hot tracking highlight
							if ((_hotTrackIndex != -1) && (_hotTrackIndex < _pages.Count))
								PaintTab(_pages[_hotTrackIndex], g, true);

							// Finished updating tabs!
							g.Dispose();
						}
					}
				}
			}
		}

		// Raise inherited event
		base.OnMouseMove(e);
	}

	protected override void OnMouseEnter(System.EventArgs e)
	{
		try
		{
			// Force the next mouse move to be processed
			_lastMouseMove = new System.Drawing.Point(System.Int32.MaxValue, System.Int32.MaxValue);
			_mouseOver = true;
			_hoverTimer.Stop();

			base.OnMouseEnter(e);
		}
		catch(System.Exception){}
	}

	protected override void OnMouseLeave(System.EventArgs e)
	{
		// Leaving the control stops a pending drag from starting on re-entry.
		_ignoreDrag = true;

		// Cannot be tracking as we have just left the boundary!
		HideToolTip();

		// Will be no current tab as just left so remove if were tracking
		if (_hotTrack)
		{
			int newTrackIndex = -1;
			if (newTrackIndex != _hotTrackIndex)
			{
				if (IsOfficeStyle && (_style != VisualStyle.MenuItem))
				{
					_hotTrackIndex = newTrackIndex;
					Invalidate();
				}
				else
				{
					// Get the graphics contect
					System.Drawing.Graphics g = this.CreateGraphics();

					// Prepare clipping
					ClipHeader(g);

					// Remove existing hot tracking
					if ((_hotTrackIndex != -1) && (_hotTrackIndex < _pages.Count))
						PaintTab(_pages[_hotTrackIndex], g, false);

					// Remember the new page that we are hot tracking
					_hotTrackIndex = newTrackIndex;

					// Finished updating tabs!
					g.Dispose();
				}
			}
		}

		// Start timing the hover state
		try{_hoverTimer.Start();}catch{}

		// Raise inherited event
		base.OnMouseLeave(e);
	}

	protected override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
	{
		// Dragging a new object onto the display, so nothing already slected
		_lastDragOver = new System.Drawing.Point(-1, -1);

		// Raise inherited event
		base.OnDragEnter(e);
	}

	protected override void OnDragOver(System.Windows.Forms.DragEventArgs e)
	{
		// Select the tab under the dragged object after a delay
		if (_selectOnDragOver)
		{
			// Check if mouse position has changed since this message was last processed
			System.Drawing.Point mp = PointToClient(new System.Drawing.Point(e.X, e.Y));
			// The timer is restarted on each move, so a tab is selected only after the pointer
			// rests on it for the timer interval.
			if (mp != _lastDragOver)
			{
				_lastDragOver = mp;

				// Change detection, reset tick count
				try
				{
					_dragOverTimer.Stop();
					_dragOverTimer.Start();
				}
				catch{}
			}
		}

		// Raise inherited event
		base.OnDragOver(e);
	}

	protected override void OnDragLeave(System.EventArgs e)
	{
		try{_dragOverTimer.Stop();}catch{}

		// Raise inherited event
		base.OnDragLeave(e);
	}

	/// <summary>
	/// Focus on the tab control itself is handed to the selected page's content, preferring the
	/// child remembered when the page was left.
	/// </summary>
	protected override void OnGotFocus(EventArgs e)
	{
		// Get the currently selected tabpage
		TabPage tp = SelectedPage;

		// Ignore if nothing selected
		if (tp != null)
		{
			if (tp.StartFocus != null)
				tp.StartFocus.Focus();
			else if (tp.Control != null)
				tp.Control.Focus();
			else
				tp.Focus();
		}
		else
			base.OnGotFocus(e);
	}
	#endregion

	#region Support Methods
	/// <summary>
	/// System settings changes can alter the menu font and colours, so the default font, button
	/// images and layout are rebuilt.
	/// </summary>
	protected virtual void HandleUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
	{
		RefreshDefaultFont();
		UpdateImageAttributes();
		UpdateLayout();
		Invalidate();
		_colorManager.Reset();
	}

	protected override void OnSystemColorsChanged(System.EventArgs e)
	{
		if (_defaultBackColor)
			ApplyBackColor(Control.DefaultBackColor);

		UpdateImageAttributes();
		UpdateLayout();
		Invalidate();

		base.OnSystemColorsChanged(e);
	}
	#endregion

	#region Event Invokers
	protected virtual void OnTipRequested(ToolTipCancelEventArgs e)
	{
		if (TipRequested != null)
			TipRequested(this, e);
	}

	protected virtual void OnContextMenuOpening(System.ComponentModel.CancelEventArgs e)
	{
		if (ContextMenuOpening != null)
			ContextMenuOpening(this, e);
	}

	protected virtual void OnSelectionChanging(TabPage oldPage, TabPage newPage)
	{
		if (SelectionChanging != null)
			SelectionChanging(this, oldPage, newPage);
	}

	protected virtual void OnSelectionChanged(TabPage oldPage, TabPage newPage)
	{
		if (SelectionChanged != null)
			SelectionChanged(this, oldPage, newPage);
	}

	protected virtual void OnCloseRequested(System.EventArgs e)
	{
		if (CloseRequested != null)
			CloseRequested(this, e);
	}

	protected virtual void OnTabFocused(System.EventArgs e)
	{
		if (TabFocused != null)
			TabFocused(this, e);
	}

	protected virtual void OnTabLostFocus(System.EventArgs e)
	{
		if (TabLostFocus != null)
			TabLostFocus(this, e);
	}

	protected virtual void OnPageMoved(TabPage page, int newIndex)
	{
		if (PageMoved != null)
			PageMoved(this, page, newIndex);
	}

	/// <summary>
	/// The drag events only fire when dragging outside is allowed, whatever triggered them.
	/// </summary>
	protected virtual void OnPageDraggedOut(TabPage page, System.Windows.Forms.MouseEventArgs e)
	{
		if (AllowDragOutside && (PageDraggedOut!=null))
			PageDraggedOut(this, page, e);
	}

	protected virtual void OnPageDragMove(System.Windows.Forms.MouseEventArgs e)
	{
		if (AllowDragOutside && (PageDragMove!=null))
			PageDragMove(this, e);
	}

	protected virtual void OnPageDragDropped(System.Windows.Forms.MouseEventArgs e)
	{
		if (AllowDragOutside && (PageDragDropped!=null))
			PageDragDropped(this, e);
	}

	protected virtual void OnPageDragCancelled(System.Windows.Forms.MouseEventArgs e)
	{
		if (AllowDragOutside && (PageDragCancelled!=null))
			PageDragCancelled(this, e);
	}

	protected virtual void OnPageDoubleClicked(TabPage page)
	{
		if (PageDoubleClicked != null)
			PageDoubleClicked(this, page);
	}
	#endregion

	#region Internal Methods
	internal bool ParentBorderEnabled
	{
		get{return _parentBorderEnabled;}
		set{_parentBorderEnabled = value;}
	}

	internal Ui.Rendering.ColorScheme Renderer
	{
		get{return _colorManager;}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Only a font still at the default is replaced; a font chosen by the caller is kept.
	/// </summary>
	private void RefreshDefaultFont()
	{
		if (_defaultFont)
			ApplyFont(new Font(SystemInformation.MenuFont, FontStyle.Regular));
	}

	/// <summary>
	/// Replays the selection recorded while suspended: none becomes page 0, an index past the end
	/// becomes the last page.
	/// </summary>
	private void EndSuspendedLayout()
	{
		if (_layoutSuspended)
		{
			// No longer suspended, so move to correct tab position
			_layoutSuspended = false;

			// Was a SelectedIndex already defined?
			if (_selectedIndex == -1)
			{
				// No, so default to first page
				if (_pages.Count > 0)
				{
					// Clearing the index first makes the SelectedIndex setter see a change and run
					// the full selection path.
					_selectedIndex = -1;
					SelectedIndex = 0;
				}
			}
			else
			{
				// Remember current selection
				int temp = _selectedIndex;

				// Default to last page if not big enough and re-SelectIndex to it
				if (temp > (_pages.Count - 1))
					temp = _pages.Count - 1;

				_selectedIndex = -1;
				SelectedIndex = temp;
			}

			// Update the display
			UpdateLayout();
			Invalidate();
		}
	}

	private void ApplyFont(Font newFont)
	{
		// Set new font
		base.Font = newFont;

		// Find standard font height
		_fontHeight = newFont.Height;

		// Image size bigger than font?
		if (_imageHeight >= _fontHeight)
		{
			// Remove the font centering
			_imageGapTop = 0;
			_imageGapBottom = 0;
		}
		else
		{
			// Center the image next to font height
			int spare = _fontHeight - _imageHeight;
			_imageGapTop = spare / 2;
			_imageGapBottom = spare - _imageGapTop;
		}
	}

	/// <summary>
	/// Recreates the colour remap that recolours black and white pixels in the button images to the
	/// current style colours.
	/// </summary>
	private void UpdateImageAttributes()
	{
		if (_imageAttributes != null)
		{
			_leftButton.ImageAttributes = null;
			_rightButton.ImageAttributes = null;
			_closeButton.ImageAttributes = null;
			_dropButton.ImageAttributes = null;
			_imageAttributes.Dispose();
			_imageAttributes = null;
		}

		_imageAttributes = new System.Drawing.Imaging.ImageAttributes();

		// Remap the button image colors
		System.Drawing.Imaging.ColorMap blackMap = new System.Drawing.Imaging.ColorMap();
		System.Drawing.Imaging.ColorMap whiteMap = new System.Drawing.Imaging.ColorMap();
		blackMap.OldColor = Color.Black;
		whiteMap.OldColor = Color.White;

		if (_defaultBackColor)
		{
			switch(_style)
			{
				default:
					// Use the control properties
					blackMap.NewColor = _hoverBorderColor;
					whiteMap.NewColor = _inactiveBorderColor;
					break;
				case VisualStyle.IDE2005:
					// Use style specific colors
					blackMap.NewColor = SystemColors.ControlText;
					whiteMap.NewColor = SystemColors.GrayText;
					break;
				case VisualStyle.MenuItem:
					// Use style specific colors
					blackMap.NewColor = _colorManager.DarkDarkBase;
					whiteMap.NewColor = _colorManager.StyledPaleColor;
					break;
				case VisualStyle.Office2007Blue:
				case VisualStyle.Office2007Silver:
				case VisualStyle.Office2007Black:
					blackMap.NewColor = StyleColors.ButtonImageColor(_style, _colorScheme);
					whiteMap.NewColor = Color.FromArgb(128, blackMap.NewColor);
					break;
			}
		}
		else
		{
			// Use the control properties
			blackMap.NewColor = _hoverBorderColor;
			whiteMap.NewColor = _inactiveBorderColor;
		}

		// The remap applies to bitmaps only, which is how the button images are drawn.
		_imageAttributes.SetRemapTable(new System.Drawing.Imaging.ColorMap[] {blackMap, whiteMap},
							System.Drawing.Imaging.ColorAdjustType.Bitmap);

		_leftButton.ImageAttributes = _imageAttributes;
		_rightButton.ImageAttributes = _imageAttributes;
		_closeButton.ImageAttributes = _imageAttributes;
		_dropButton.ImageAttributes = _imageAttributes;
	}

	private bool IsOfficeStyle
	{
		get
		{
			return ((_style == VisualStyle.MenuItem) ||
					(_style == VisualStyle.Office2007Blue) ||
					(_style == VisualStyle.Office2007Silver) ||
					(_style == VisualStyle.Office2007Black));
		}
	}

	/// <summary>
	/// Sets the defaults for a layout mode, turns off hot tracking and resets scrolling to the
	/// first tab.
	/// </summary>
	private void ApplyAppearance(TabAppearance appearance)
	{
		switch(appearance)
		{
			default:
				break;
			case TabAppearance.MultiForm:
			case TabAppearance.Plain:
				_fixedWidth = true;
				_alignBottom = false;
				_showCloseButton = false;
				_showNavButtons = false;
				_boldSelected = false;
				_showTabIcons = true;
				_ownerDrawTitle = false;
				_showFrame = true;
				_showGlow = true;
				break;
			case TabAppearance.Single:
				_fixedWidth = false;
				_alignBottom = true;
				_showCloseButton = true;
				_showNavButtons = true;
				_boldSelected = true;
				_showTabIcons = true;
				_ownerDrawTitle = false;
				_showFrame = true;
				_showGlow = true;
				break;
		}

		_hotTrack = false;
		_dimUnselectedText = true;
		if (_pages.Count > 0)
			_firstVisible = 0;
		else
			_firstVisible = -1;

		_appearance = appearance;
		UpdateMetricsRow();
	}

	/// <summary>
	/// Plain always uses row 1; other modes use the row indexed by the style's numeric value.
	/// </summary>
	private void UpdateMetricsRow()
	{
		switch(_appearance)
		{
			default:
				break;
			case TabAppearance.Plain:
				_metricRow = 1;
				break;
			case TabAppearance.Single:
			case TabAppearance.MultiForm:
				_metricRow = (int)_style;
				break;
		}
	}

	/// <summary>
	/// Headers stay visible while a tab is being dragged, whatever the visibility setting.
	/// </summary>
	private bool AreHeadersHidden()
	{
		bool closure = false;

		// Never hide while dragging a tab
		if (!_dragging)
		{
			switch(_headerVisibility)
			{
				default:
				case TabHeaderVisibility.ShowAlways:
					closure = false;
					break;
				case TabHeaderVisibility.HideAlways:
					closure = true;
					break;
				case TabHeaderVisibility.HideWhenSingle:
					closure = _pages.Count <= 1;
					break;
				case TabHeaderVisibility.ShowOnHover:
					closure = !_mouseOver;
					break;
			}
		}

		return closure;
	}
	#endregion

	#region Implementation
	private void OnChildMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		System.Windows.Forms.Control control = sender as System.Windows.Forms.Control;
		if (!control.ContainsFocus)
			control.Focus();
	}

	/// <summary>
	/// Hooks or unhooks the whole child tree recursively, including ControlAdded and
	/// ControlRemoved, so later children are covered too.
	/// </summary>
	private void HookChildControls(System.Windows.Forms.Control ctl, bool hook)
	{
		if (hook)
		{
			ctl.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnChildControlAdded);
			ctl.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.OnChildControlRemoved);
		}
		else
		{
			ctl.ControlAdded -= new System.Windows.Forms.ControlEventHandler(this.OnChildControlAdded);
			ctl.ControlRemoved -= new System.Windows.Forms.ControlEventHandler(this.OnChildControlRemoved);
		}

		foreach(System.Windows.Forms.Control child in ctl.Controls)
		{
			if (hook)
			{
				child.GotFocus += new System.EventHandler(this.HandlePageGotFocus);
				child.LostFocus += new System.EventHandler(this.OnPageLostFocus);
				child.MouseEnter += new System.EventHandler(this.OnChildMouseEnter);
				child.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseMove);
				child.MouseLeave += new System.EventHandler(this.OnChildMouseLeave);
			}
			else
			{
				child.GotFocus -= new System.EventHandler(this.HandlePageGotFocus);
				child.LostFocus -= new System.EventHandler(this.OnPageLostFocus);
				child.MouseEnter -= new System.EventHandler(this.OnChildMouseEnter);
				child.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnChildMouseMove);
				child.MouseLeave -= new System.EventHandler(this.OnChildMouseLeave);
			}

			HookChildControls(child, hook);
		}
	}

	private void OnChildControlAdded(object sender, System.Windows.Forms.ControlEventArgs e)
	{
		e.Control.GotFocus += new System.EventHandler(this.HandlePageGotFocus);
		e.Control.LostFocus += new System.EventHandler(this.OnPageLostFocus);
		e.Control.MouseEnter += new System.EventHandler(this.OnChildMouseEnter);
		e.Control.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnChildMouseMove);
		e.Control.MouseLeave += new System.EventHandler(this.OnChildMouseLeave);
		HookChildControls(e.Control, true);
	}

	private void OnChildControlRemoved(object sender, System.Windows.Forms.ControlEventArgs e)
	{
		e.Control.GotFocus -= new System.EventHandler(this.HandlePageGotFocus);
		e.Control.LostFocus -= new System.EventHandler(this.OnPageLostFocus);
		e.Control.MouseEnter -= new System.EventHandler(this.OnChildMouseEnter);
		e.Control.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.OnChildMouseMove);
		e.Control.MouseLeave -= new System.EventHandler(this.OnChildMouseLeave);
		HookChildControls(e.Control, false);
	}

	/// <summary>
	/// Page content counts as being over the control, so the ShowOnHover headers appear and the
	/// hide timer stops.
	/// </summary>
	private void OnChildMouseEnter(object sender, System.EventArgs e)
	{
		try
		{
			if (IsMouseInHoverZone())
			{
				// Dont allow ticks around mouse over position
				_mouseOver = true;
				try{_hoverTimer.Stop();}catch{}
			}

			if (_headerVisibility == TabHeaderVisibility.ShowOnHover)
			{
				UpdateLayout();
				Refresh();
			}
		}
		catch(System.Exception){}
	}

	private void OnChildMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		try
		{
			if (_mouseOver != IsMouseInHoverZone())
			{
				_mouseOver = !_mouseOver;
				if (_mouseOver)
				{
					// Dont allow ticks around mouse over position
					try{_hoverTimer.Stop();}catch{}

					if (_headerVisibility == TabHeaderVisibility.ShowOnHover)
					{
						UpdateLayout();
						Refresh();
					}
				}
				else
					_hoverTimer.Start();
			}
		}
		catch(System.Exception){}
	}

	private void OnChildMouseLeave(object sender, System.EventArgs e)
	{
		try{_hoverTimer.Start();}catch(System.Exception){}
	}

	/// <summary>
	/// With a zone size set, only a strip of that height on the header side counts as hover; -1
	/// uses the whole control.
	/// </summary>
	private bool IsMouseInHoverZone()
	{
		System.Drawing.Rectangle r = RectangleToScreen(ClientRectangle);
		if (HoverZoneSize >= 0)
		{
			if (AlignBottom)
				r.Height = HoverZoneSize;
			else
			{
				r.Y = r.Bottom - HoverZoneSize;
				r.Height = HoverZoneSize;
			}
		}

		// Obtain the current mouse state
		return r.Contains(Control.MousePosition);
	}

	/// <summary>
	/// Fires once after the pointer leaves: marks it gone and hides ShowOnHover headers.
	/// </summary>
	private void OnHoverTimerTick(object sender, System.EventArgs e)
	{
		try
		{
			// No need for further mouse move detection
			_mouseOver = false;
			_hoverTimer.Stop();

			// Repaint to remove headers
			if (_headerVisibility == TabHeaderVisibility.ShowOnHover)
			{
				UpdateLayout();
				Invalidate();
			}
		}
		catch(System.Exception){}
	}

	private void OnDragOverTimerTick(object sender, System.EventArgs e)
	{
		try
		{
			// Only want a single selection event
			_dragOverTimer.Stop();

			if (_selectOnDragOver)
			{
				TabPage tp = GetPageAtPoint(_lastDragOver);
				if ((tp != null) && !tp.Selected)
					tp.Selected = true;
			}
		}
		catch(System.Exception){}
	}

	/// <summary>
	/// Shows a tip after the pointer rests on a tab; without SelectOnHover the tip only appears
	/// when the title is truncated.
	/// </summary>
	private void OnToolTipTimerTick(object sender, System.EventArgs e)
	{
		try
		{
			// Must stop timer otherwise the tooltip is shown continuously!
			if (_toolTipTimer.Enabled)
				_toolTipTimer.Stop();

			// Obtain the page we are over
			TabPage tp = GetPageAtPoint(PointToClient(Control.MousePosition));
			if ((tp != null) && !_leftMouseDown && !_dragging && !_menuShowing)
			{
				if (_selectOnHover)
					ShowToolTip(tp);
				else if (_showTipOnHover)
				{
					using(Graphics g = CreateGraphics())
					{
						// Calculate the size of the header
						Rectangle r = (Rectangle)_tabRects[Pages.IndexOf(tp)];
						// Space for the title is the tab width minus paddings and the image area,
						// matching MeasureTabWidth.
						int xAdjust = _metrics[_metricRow,1] + _metrics[_metricRow,3];

						if ((tp.Icon != null) || (tp.Image != null) ||
							((_imageList!=null) || (tp.ImageList!=null)) && (tp.ImageIndex!=-1))
						{
							xAdjust += _metrics[_metricRow,5] + _imageWidth + _metrics[_metricRow,7];
						}
						xAdjust += _metrics[_metricRow,9];

						// Calculate the available display space
						int maxX = r.Width - xAdjust;

						// Find the size of the text as it will be displayed
						Font font = Font;
						if (_boldSelected && tp.Selected)
							font = new Font(font, FontStyle.Bold);

						int textWidth = (int)g.MeasureString(tp.Title, font, System.Int32.MaxValue, StringFormat.GenericTypographic).Width;

						// Is the title truncated?
						if (maxX < textWidth)
						{
							ShowToolTip(tp);
						}
					}
				}
			}
		}
		catch(System.Exception){}
	}

	private void ShowToolTip(TabPage page)
	{
		// The tip stays up while the pointer stays in this box around where it was shown; leaving
		// it hides the tip.
		_toolTipArea = new System.Drawing.Rectangle(Control.MousePosition, System.Drawing.Size.Empty);
		_toolTipArea.Inflate(SystemInformation.DoubleClickSize.Width*2, SystemInformation.DoubleClickSize.Height*2);
		_toolTipArea.Offset(-SystemInformation.DoubleClickSize.Width*1, -SystemInformation.DoubleClickSize.Height*1);

		// Create the tooltip to display it full name
		_toolTip = new ContextPopup(_style);
		ToolTipCancelEventArgs e = new ToolTipCancelEventArgs(page);
		OnTipRequested(e);
		if (!e.Cancel)
		{
			_toolTip.ToolTipText = e.ToolTipText;
			_toolTip.ShowWithoutFocus(new System.Drawing.Point(Control.MousePosition.X,
											Control.MousePosition.Y + 24));
		}
	}

	/// <summary>
	/// Drag autoscroll: each tick scrolls one tab and moves the dragged page one slot with it, then
	/// updates the button states directly.
	/// </summary>
	private void OnDragScrollTimerTick(object sender, System.EventArgs e)
	{
		try
		{
			if (_scrollLeft)
			{
				// Scroll one page to the left
				_firstVisible --;

				// Move the dragged page along
				_dragIndex --;
				_selectedIndex = _dragIndex;

				// Update the page positions
				Pages.RemoveAt(_dragIndex+1);
				Pages.Insert(_dragIndex, _dragPage);

				// Update display
				UpdateLayout();

				// Work out new state of scroll buttons
				_canScrollLeft = (_firstVisible > 0);
				int wh = GetAvailableWidth();
				Rectangle ps = (Rectangle)_tabRects[_pages.Count-1];
				_canScrollRight = (ps.Right > wh);

				// Change button state to reflect the state changes
				if (_leftButton.Enabled != _canScrollLeft)
				{
					// Enable or disable the button
					_leftButton.Enabled = _canScrollLeft;

					// Set correct button image
					if (_canScrollLeft)
						_leftButton.Image = _internalImages.Images[0];
					else
						_leftButton.Image = _internalImages.Images[1];
				}

				if (_rightButton.Enabled != _canScrollRight)
				{
					// Enable or disable the button
					_rightButton.Enabled = _canScrollRight;

					// Set correct button image
					if (_canScrollRight)
						_rightButton.Image = _internalImages.Images[2];
					else
						_rightButton.Image = _internalImages.Images[3];
				}

				// If the first page is now visible then remove timer
				if (_firstVisible <= 0)
					_dragScrollTimer.Stop();

				// Show the new frame
				Refresh();
			}
			else
			{
				// Scroll one page to the right
				_firstVisible ++;

				// Move the dragged page along
				if (_dragIndex < (_pages.Count-1))
				{
					_dragIndex ++;
					_selectedIndex = _dragIndex;

					// Update the page positions
					Pages.RemoveAt(_dragIndex-1);
					Pages.Insert(_dragIndex, _dragPage);
				}

				// Update display
				UpdateLayout();

				// Work out new state of scroll buttons
				_canScrollLeft = (_firstVisible > 0);
				int wh = GetAvailableWidth();
				Rectangle ps = (Rectangle)_tabRects[_pages.Count-1];
				_canScrollRight = (ps.Right > wh);

				// Change button state to reflect the state changes
				if (_leftButton.Enabled != _canScrollLeft)
				{
					// Enable or disable the button
					_leftButton.Enabled = _canScrollLeft;

					// Set correct button image
					if (_canScrollLeft)
						_leftButton.Image = _internalImages.Images[0];
					else
						_leftButton.Image = _internalImages.Images[1];
				}

				if (_rightButton.Enabled != _canScrollRight)
				{
					// Enable or disable the button
					_rightButton.Enabled = _canScrollRight;

					// Set correct button image
					if (_canScrollRight)
						_rightButton.Image = _internalImages.Images[2];
					else
						_rightButton.Image = _internalImages.Images[3];
				}

				// If the last page is now visible then remove timer
				if (!_canScrollRight)
					_dragScrollTimer.Stop();

				// Show the new frame
				Refresh();
			}
		}
		catch(System.Exception){}
	}

	private void OnPagePropertyChanged(TabPage page, TabPage.Property prop, object oldValue)
	{
		switch(prop)
		{
			default:
				break;
			// A page that switched control is detached from the old one and attached to the new
			// one; if it is selected it is shown again.
			case TabPage.Property.Control:
				System.Windows.Forms.Control control = oldValue as System.Windows.Forms.Control;
				if (control != null)
					ReleaseControl(control);
				else
					DetachSoloPage(page);

				AttachPage(page);

				// If we are modifying the selected one then update as if selected!
				if (_selectedIndex != -1)
				{
					if (page == _pages[_selectedIndex])
						SelectPage(page);
				}

				// Update display
				UpdateLayout();
				Invalidate();
				break;
			case TabPage.Property.SelectedBackColor:
			case TabPage.Property.SelectedTextColor:
			case TabPage.Property.SelectedTextBackColor:
			case TabPage.Property.InactiveBackColor:
			case TabPage.Property.InactiveTextColor:
			case TabPage.Property.InactiveTextBackColor:
				Invalidate();
				break;
			// An icon of the same size only needs a repaint; a size change needs a new layout.
			case TabPage.Property.Icon:
				// Do we need to perform a full repaint or just on the header?
				bool repaintAll = true;
				if ((oldValue!=null) && (page.Icon!=null))
				{
					System.Drawing.Icon oldIcon = (System.Drawing.Icon)oldValue;
					System.Drawing.Size w = oldIcon.Size;
					if (w.Width == page.Icon.Width)
						if (oldIcon.Size.Height == page.Icon.Height)
							repaintAll = false;
				}

				// Only need to recalculate sizes if the dimensions change
				if (repaintAll)
					_recalculate = true;

				Invalidate();
				break;
			case TabPage.Property.Title:
			case TabPage.Property.ImageIndex:
			case TabPage.Property.ImageList:
			case TabPage.Property.Image:
				_recalculate = true;
				Invalidate();
				break;
			// Only becoming selected is handled; clearing Selected on a page does not change the
			// selection.
			case TabPage.Property.Selected:
				// Was the page just selected?
				if (page.Selected)
				{
					ChangeSelection(page);
					ScrollToPage(page);
				}
				break;
			case TabPage.Property.ToolTip:
				break;
		}
	}

	/// <summary>
	/// Depth-first search for the control holding focus, checking the parent before its children.
	/// </summary>
	private System.Windows.Forms.Control FindFocusedControl(System.Windows.Forms.Control parent)
	{
		// Does this control have focus?
		if (parent.Focused)
			return parent;

		// Stop at when a child has focus and return it to caller...
		foreach(System.Windows.Forms.Control child in parent.Controls)
		{
			System.Windows.Forms.Control focused = FindFocusedControl(child);
			if (focused != null)
				return focused;
		}
		return null;
	}

	/// <summary>
	/// Handle match fires the button's action; a point inside a visible button also returns true,
	/// without an action, so the caller treats it as over a button.
	/// </summary>
	private bool CheckNavButton(System.IntPtr hWnd, Point pt, System.Windows.Forms.Control button)
	{
		// Make sure control is visible
		if (button.Visible)
		{
			// Can the control accept clicks?
			if (button.Enabled)
			{
				// Is it one of our scrolling button controls?
				if (hWnd == button.Handle)
				{
					// Now decide which event to raise
					if (button == _dropButton)
						OnDropDownClick(null, System.EventArgs.Empty);

					if (button == _leftButton)
						OnScrollLeftClick(null, System.EventArgs.Empty);

					if (button == _rightButton)
						OnScrollRightClick(null, System.EventArgs.Empty);

					return true;
				}
			}

			// Ensure that the mouse is inside the rectangle
			Rectangle r;
			System.Drawing.Point p1 = button.Location;

			r = new Rectangle(p1.X, button.Location.Y, button.Width, button.Height);
			if (r.Contains(pt))
				return true;
		}

		return false;
	}

	private bool ClickNavButton(System.IntPtr hWnd, Point pt, System.Windows.Forms.Control button)
	{
		// Is mouse over the control?
		if ((hWnd == button.Handle) && button.Visible && button.Enabled)
		{
			// Is the position inside the button
			if (button.ClientRectangle.Contains(pt))
			{
				// Now decide which event to raise
				if (button == _dropButton)
					OnDropDownClick(null, System.EventArgs.Empty);

				if (button == _leftButton)
					OnScrollLeftClick(null, System.EventArgs.Empty);

				if (button == _rightButton)
					OnScrollRightClick(null, System.EventArgs.Empty);

				return true;
			}
		}

		return false;
	}

	private void ScheduleToolTip()
	{
		// Only interested when shown
		if (_toolTip != null)
		{
			if (!_toolTipArea.Contains(Control.MousePosition))
				HideToolTip();
		}
		else
		{
			// Schedule display of tooltips
			try
			{
				if (_toolTipTimer.Enabled)
					_toolTipTimer.Stop();

				// Only when our owning window has the focus
				System.Windows.Forms.Form form = FindForm();
				// Tips are only scheduled while the owning form has focus, or when there is no
				// form.
				if ((form == null) || ((form != null) && form.ContainsFocus))
					_toolTipTimer.Start();
			}
			catch
			{}
		}
	}

	private void HideToolTip()
	{
		// Only interested when shown
		if (_toolTip != null)
		{
			try
			{
				// Terminate the timer as this point onwards the tooltip is visible for sure!
				if (_toolTipTimer.Enabled)
					_toolTipTimer.Stop();

				_toolTip.Close();
				_toolTip.Dispose();
				_toolTip = null;
			}
			catch{}
		}
	}
	#endregion

	#region Support Class
	/// <summary>
	/// Mutable holder for a tab's bounds and page index while rows are built and moved in
	/// LayoutMultiLine.
	/// </summary>
	private class TabSlot
	{
		protected Rectangle slotBounds;
		protected int slotIndex;

		public TabSlot(Rectangle bounds, int index)
		{
			slotBounds	= bounds;
			slotIndex	= index;
		}

		#region Public Properties
		public int Index
		{
			get{return slotIndex;}
		}

		public Rectangle Bounds
		{
			get{return slotBounds;}
			set{slotBounds = value;}
		}

		public int X
		{
			get{return slotBounds.X;}
			set{slotBounds.X = value;}
		}

		public int Y
		{
			get{return slotBounds.Y;}
			set{slotBounds.Y = value;}
		}

		public int Width
		{
			get{return slotBounds.Width;}
			set{slotBounds.Width = value;}
		}

		public int Height
		{
			get{return slotBounds.Height;}
			set{slotBounds.Height = value;}
		}
		#endregion
	}
	#endregion

	#region Internal Enumerations
	private enum IconKind
	{
		Page,
		PageHot,
		Menu,
		MenuHot,
		Close,
		Error,
		Left,
		Right
	}

	private enum MetricIndex
	{
		BorderTop,
		TabLeftPad,
		TextBottomPad,
		TabRightPad,
		ContentTop,
		ImageLeft,
		ContentBottom,
		ImageRight,
		TextTopAdjust,
		TextLeft,
		BorderBottom,
		ButtonTopOffset,
		TabsAreaLeft
	}
	#endregion
}

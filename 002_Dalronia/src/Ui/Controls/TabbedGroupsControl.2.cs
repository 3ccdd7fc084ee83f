#region Using directives

using System;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Drawing;
using System.Drawing.Design; 
using System.Drawing.Text;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design; 
using Ui.Rendering;
using ColorScheme = Ui.Controls.TabColorScheme;

#endregion

namespace Ui.Controls 
{
	/// <summary>
	/// Contains multiple Windows using a dynamic tabbed navigation interface.
	/// </summary>
    [ToolboxBitmap(typeof(TabbedGroupsControl))]
    public class TabbedGroupsControl : System.Windows.Forms.UserControl, System.ComponentModel.ISupportInitialize
	{
		// Private instance fields
		private int				_leafCount;
		private int				_horizontalMargin;
		private int				_verticalMargin;
		private int				_newTabIndex;
		private int				_suspendCount;
		private int				_selectionUpdateCount;
		private string			_closeText;
		private string			_prominentText;
		private string			_rebalanceText;
		private string			_movePreviousText;
		private string			_moveNextText;
		private string			_newVerticalGroupText;
		private string			_newHorizontalGroupText;
		private ImageList		_imageList;
		private bool			_dirty;
		private bool			_trackChanges;
		private bool			_enableDrag;
		private bool			_initializing;
		private bool			_disposing;
		private bool			_autoSelectActive;
		private bool			_restoreSelection;
		private bool			_recovering;
		private bool			_showCloseButton;
		private bool			_disableTabs;
		private bool			_showDragHandles;
		private bool			_disableDialogKeys;
		private bool			_hideEmptyGroups;
		private bool			_showTabGroupTabs;
		private ColorScheme			_softWhiteScheme;
		private ColorScheme			_softEnhancedScheme;
		private ColorScheme			_darkEnhancedScheme;
		private TabLook			_standardStyle;
		private TabLook			_enhancedStyle;
		private TabLook			_enhancedDarkStyle;
		private HotkeyPrefix	_hotkeyPrefix;
		private System.Drawing.Color		_tabBackColor;
		private System.Drawing.Color		_tabDarkColor;
		private System.Drawing.Color		_tabLightColor;
		private Keys			_closeShortcut;
		private Keys			_newTabShortcut;
		private Keys			_rebalanceShortcut;
		private Keys			_prominentShortcut;
		private Keys			_nextGroupShortcut;
		private Keys			_verticalGroupShortcut;
		private Keys			_horizontalGroupShortcut;
		private AnchorFlags _tabScope;
		private TabDisplayMode _displayMode;
		private TabPage			_selectedItem;
		private TabLeaf			_activeLeaf;
		private TabLeaf			_selectedLeaf;
		private TabGroup			_rootSequence; 
		private Ui.Rendering.VisualStyle _resolvedStyle;
		private Ui.Rendering.VisualStyle _style;
		private Ui.Rendering.DragFeedbackStyle _tabShape;
		private Type			_contextType;

		public event TabCreatingHandler TabCreating { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabCreating += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabCreating -= value; } }
		private TabCreatingHandler _tabCreating;
		public event TabAddedHandler TabAdded { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabAdded += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabAdded -= value; } }
		private TabAddedHandler _tabAdded;
		public event TabRemovedHandler TabRemoved { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabRemoved += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabRemoved -= value; } }
		private TabRemovedHandler _tabRemoved;
		public event SequenceChangingHandler SequenceChanging { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _sequenceChanging += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _sequenceChanging -= value; } }
		private SequenceChangingHandler _sequenceChanging;
		public event SequenceChangedHandler SequenceChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _sequenceChanged += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _sequenceChanged -= value; } }
		private SequenceChangedHandler _sequenceChanged;
		public event CustomDataSavingHandler CustomDataSaving { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _customDataSaving += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _customDataSaving -= value; } }
		private CustomDataSavingHandler _customDataSaving;
		public event CustomDataLoadingHandler CustomDataLoading { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _customDataLoading += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _customDataLoading -= value; } }
		private CustomDataLoadingHandler _customDataLoading;
		public event TabGroupChangedHandler TabGroupChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabGroupChanged += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabGroupChanged -= value; } }
		private TabGroupChangedHandler _tabGroupChanged;
		public event TabGroupSelectedHandler TabGroupSelected { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabGroupSelected += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabGroupSelected -= value; } }
		private TabGroupSelectedHandler _tabGroupSelected;
		public event EventHandler ActiveLeafChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _activeLeafChanged += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _activeLeafChanged -= value; } }
		private EventHandler _activeLeafChanged;
		public event EventHandler SelectionChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _selectionChanged += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _selectionChanged -= value; } }
		private EventHandler _selectionChanged;
		public event EventHandler DirtyChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _dirtyChanged += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _dirtyChanged -= value; } }
		private EventHandler _dirtyChanged;
		public event TabDragHandler TabDragOver { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabDragOver += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabDragOver -= value; } }
		private TabDragHandler _tabDragOver;
		public event TabDragHandler TabDragDrop { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabDragDrop += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabDragDrop -= value; } }
		private TabDragHandler _tabDragDrop;
		public event TabDropHandler TabDropped { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabDropped += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabDropped -= value; } }
		private TabDropHandler _tabDropped;
		public event TabDragEnterHandler TabDragEntered { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabDragEntered += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabDragEntered -= value; } }
		private TabDragEnterHandler _tabDragEntered;
		public event TabDragLeaveHandler TabDragLeft { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _tabDragLeft += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _tabDragLeft -= value; } }
		private TabDragLeaveHandler _tabDragLeft;
		public event SelectedPageChangedHandler SelectedPageChanged { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _selectedPageChanged += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _selectedPageChanged -= value; } }
		private SelectedPageChangedHandler _selectedPageChanged;
		public event SequenceClosingHandler SequenceClosing { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _sequenceClosing += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _sequenceClosing -= value; } }
		private SequenceClosingHandler _sequenceClosing;
		public event SequenceHandler SequenceClosed { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] add { _sequenceClosed += value; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] remove { _sequenceClosed -= value; } }
		private SequenceHandler _sequenceClosed;

		/// <summary>
		/// Initializes a new instance of the <see cref="TabbedGroupsControl"/> class.
		/// </summary>
		public TabbedGroupsControl() 
		{		
			// Default to requested style
			InitializeControl(Ui.Rendering.VisualStyle.Office2007Blue);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TabbedGroupsControl"/> class with the specific style.
		/// </summary>
		/// <param name="style">Visual style.</param>
		public TabbedGroupsControl(Ui.Rendering.VisualStyle style)
		{		
			// Default to requested style
			InitializeControl(style);
		}

		private void InitializeControl(Ui.Rendering.VisualStyle style)
		{
			// Turn on double buffering for no flicker repainting 
			Ui.Rendering.Bootstrap.EnsureInitialized(); 
			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			// Enable drag and drop for windows
			AllowDrop = true;

			// Override the defaults
			_style = style;	
			// The requested style is resolved into a concrete one, which is kept next to the
			// requested value.
			_resolvedStyle = Ui.Rendering.ColorHelper.ResolveVisualStyle(style);

			// Initialize fields
			_leafCount	= 0;
			_recovering		= false;
			_initializing	= false;
			_disposing	= false;
			_suspendCount		= 0;
			_selectionUpdateCount	= 0;
			_selectedItem		= null;

			_tabShape = Ui.Rendering.DragFeedbackStyle.Squares;

			// Create the root node
			_rootSequence = new TabGroup(this);

			// Create default property values
			ResetActiveLeaf();
			// Each reset goes through its property setter, so the root must already exist to
			// receive the change broadcasts.
			ResetNewTabIndex();
			ResetTabBackColor();			
			ResetTabDarkColor();			
			ResetTabLightColor();			
			ResetShowTabGroupTabs();			
			ResetShowCloseButton();			
			ResetDisableTabs();			
			ResetTabScope();			
			ResetHorizontalMargin();
			ResetVerticalMargin();			
			ResetSelectedLeaf();
			ResetRestoreSelection();
			// Auto-select is switched on while no groups exist, so a first group is created and
			// selected during construction.
			ResetAutoSelectActive();
			ResetCloseText();
			ResetProminentText();
			ResetRebalanceText();
			ResetMovePreviousText();
			ResetMoveNextText();
			ResetNewVerticalGroupText();
			ResetNewHorizontalGroupText();
			ResetCloseShortcut();
			ResetNewTabShortcut();
			ResetRebalanceShortcut();
			ResetProminentShortcut();
			ResetNextGroupShortcut();
			ResetVerticalGroupShortcut();
			ResetHorizontalGroupShortcut();
			ResetImageList();
			ResetDisplayMode();
			ResetEnableDrag();
			ResetTrackChanges();
			ResetDirty();
			ResetShowDragHandles();
			ResetDisableDialogKeys();
			ResetHideEmptyGroups();
			ResetContextType();
			ResetHotkeyPrefix();
			ResetSoftWhiteScheme();
			ResetSoftEnhancedScheme();
			ResetDarkEnhancedScheme();
			ResetStandardStyle();
			ResetEnhancedStyle();
			ResetEnhancedDarkStyle();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing ) 
		{
			// Set before the tree is disposed so that RecoverAllVisible and RefreshSelection,
			// which can be triggered by the removals, do nothing during teardown.
			_disposing = true;
			// The getter is used for the test but the field is disposed and cleared. After this,
			// NotifyChange skips the tree because it checks for null.
			if (disposing && RootSequence != null)
			{
				_rootSequence.Dispose();
				_rootSequence = null;
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Gets and sets the required style for the control.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(Ui.Rendering.VisualStyle), "Office2007Blue")]
		public Ui.Rendering.VisualStyle Style 
		{ 
			get { return _style; }

			set
			{
				// Only interested in real changes
				if (_style != value)
				{
					_style = value;
					_resolvedStyle = Ui.Rendering.ColorHelper.ResolveVisualStyle(value);
					NotifyChange(TabNode.TabNodeChange.Style);
				}
			}
		}

		/// <summary>
		/// Resets the Style property to its default value.
		/// </summary>
		public void ResetStyle()
		{
			Style = Ui.Rendering.VisualStyle.Office2007Blue;
		}

		/// <summary>
		/// Gets and sets the drag feedback shape.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(Ui.Rendering.DragFeedbackStyle), "Squares")]
		public Ui.Rendering.DragFeedbackStyle TabShape 
		{ 
			get { return _tabShape; }

			set { _tabShape = value; }
		}

		/// <summary>
		/// Resets the TabShape property to its default value.
		/// </summary>
		public void ResetTabShape()
		{
			TabShape = Ui.Rendering.DragFeedbackStyle.Squares;
		}

		/// <summary>
		/// Gets and sets the color scheme for unselected tab groups.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(ColorScheme), "SoftWhite")]
		public ColorScheme SoftWhiteScheme 
		{ 
			get { return _softWhiteScheme; }

			set 
			{ 	
				if (_softWhiteScheme != value)
				{
					_softWhiteScheme = value;
					NotifyChange(TabNode.TabNodeChange.ColorScheme);
				}
			}
		}

		/// <summary>
		/// Resets the SoftWhiteScheme property to its default value.
		/// </summary>
		public void ResetSoftWhiteScheme()
		{
			SoftWhiteScheme = ColorScheme.Silver2;
		}

		/// <summary>
		/// Gets and sets the color scheme for the selected tab group.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(ColorScheme), "SoftEnhanced")]
		public ColorScheme SoftEnhancedScheme 
		{ 
			get { return _softEnhancedScheme; }

			set 
			{ 	
				if (_softEnhancedScheme != value)
				{
					_softEnhancedScheme = value;
					NotifyChange(TabNode.TabNodeChange.ColorScheme);
				}
			}
		}

		/// <summary>
		/// Resets the SoftEnhancedScheme property to its default value.
		/// </summary>
		public void ResetSoftEnhancedScheme()
		{
			SoftEnhancedScheme = ColorScheme.Blue;
		}

		/// <summary>
		/// Gets and sets the dark color scheme for tab groups.
		/// </summary>
		[DefaultValue(typeof(ColorScheme), "DarkEnhanced")]
		[Category("TabbedGroups")]
		public ColorScheme DarkEnhancedScheme 
		{ 
			get { return _darkEnhancedScheme; }

			set 
			{ 	
				if (_darkEnhancedScheme != value)
				{
					_darkEnhancedScheme = value;
					NotifyChange(TabNode.TabNodeChange.ColorScheme);
				}
			}
		}

		/// <summary>
		/// Resets the DarkEnhancedScheme property to its default value.
		/// </summary>
		public void ResetDarkEnhancedScheme()
		{
			DarkEnhancedScheme = ColorScheme.Green2;
		}

		/// <summary>
		/// Gets and sets the tab look for unselected tab groups.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(TabLook), "Standard")]
		public TabLook StandardStyle 
		{ 
			get { return _standardStyle; }

			set 
			{	
				if (_standardStyle != value)
				{
					_standardStyle = value;
					NotifyChange(TabNode.TabNodeChange.TabLook);
				}
			}
		}

		/// <summary>
		/// Resets the StandardStyle property to its default value.
		/// </summary>
		public void ResetStandardStyle()
		{
			StandardStyle = TabLook.Standard;
		}

		/// <summary>
		/// Gets and sets the tab look for the selected tab group.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(TabLook), "Enhanced")]
		public TabLook EnhancedStyle 
		{ 
			get { return _enhancedStyle; }

			set 
			{	
				if (_enhancedStyle != value)
				{
					_enhancedStyle = value;
					NotifyChange(TabNode.TabNodeChange.TabLook);
				}
			}
		}

		/// <summary>
		/// Resets the EnhancedStyle property to its default value.
		/// </summary>
		public void ResetEnhancedStyle()
		{
			EnhancedStyle = TabLook.Soft;
		}

		/// <summary>
		/// Gets and sets the dark tab look of the tab groups.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(TabLook), "EnhancedDark")]
		public TabLook EnhancedDarkStyle 
		{ 
			get { return _enhancedDarkStyle; }

			set 
			{	
				if (_enhancedDarkStyle != value)
				{
					_enhancedDarkStyle = value;
					NotifyChange(TabNode.TabNodeChange.TabLook);
				}
			}
		}

		/// <summary>
		/// Resets the EnhancedDarkStyle property to its default value.
		/// </summary>
		public void ResetEnhancedDarkStyle()
		{
			EnhancedDarkStyle = TabLook.Classic;
		}

		/// <summary>
		/// Gets and sets the root of the Tab Group node hierarchy.
		/// </summary>
		[Browsable(false)]
		public TabGroup RootSequence
		{
			get { return _rootSequence; }

			set 
			{ 
				if (value != null)
				{
					// Must be empty to avoid extra consequences of moving entire trees of nodes around.
					if (value.Count > 0)
						throw new ApplicationException("New RootSequence must be empty");

					// Remove the contents of the old RootSequence
					if (_rootSequence != null)
					{
						// _recovering is raised while the old tree is cleared so that
						// RecoverAllVisible and RefreshSelection ignore the removals. The previous
						// value is restored rather than forced to false, so a clear nested inside
						// a recovery does not end that recovery early.
						bool wasRecovering = _recovering;
						if (!wasRecovering)
							_recovering = true;

						_rootSequence.Clear();

						if (!wasRecovering)
							_recovering = false;
					}
					
					_rootSequence = value;
					// The new root must start empty (checked above) so only its own state has to
					// be refreshed, not a moved subtree.
					_rootSequence.UpdateChildren();
				}
			}
		}
	
		/// <summary>
		/// Gets and sets the Direction of the root sequence.
		/// </summary>
		[DefaultValue(typeof(Ui.Rendering.Orientation2), "Horizontal")]
		[Category("TabbedGroups")]
		public Ui.Rendering.Orientation2 Direction 
		{
			get { return _rootSequence.Direction; }
			set { _rootSequence.Direction = value; }
		}

		/// <summary>
		/// Resets the Direction property to its default value.
		/// </summary>
		public void ResetDirection() 
		{
			Direction = Ui.Rendering.Orientation2.Horizontal;
		}

		#region NewTabIndex
		/// <summary>
		/// Gets and sets the index used for new tabs.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(-1)]
		public int NewTabIndex 
		{
			get { return _newTabIndex; }
			set 
			{ 
				if (_newTabIndex != value)
				{
					_newTabIndex = value; 
					NotifyChange(TabNode.TabNodeChange.NewTabIndex);
				}
			}
		}

		/// <summary>
		/// Resets the NewTabIndex property to its default value.
		/// </summary>
		public void ResetNewTabIndex() 
		{
			NewTabIndex = -1;
		}
		#endregion

		#region TabBackColor
		/// <summary>
		/// Gets and sets the color used for the tab background.
		/// </summary>
		[Category("TabbedGroups")]
		public System.Drawing.Color TabBackColor 
		{
			get { return _tabBackColor; }
			set
			{
				if (!_tabBackColor.Equals(value))
				{
					_tabBackColor = value;
					NotifyChange(TabNode.TabNodeChange.TabBackColor);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.TabBackColor"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeTabBackColor() 
		{
			// Compared with the control's BackColor, which is also what Reset uses, so the
			// designer writes the value only when it differs.
			return _tabBackColor != base.BackColor;
		}

		/// <summary>
		/// Resets the TabBackColor property to its default value.
		/// </summary>
		public void ResetTabBackColor() 
		{
			TabBackColor = base.BackColor;
		}
		#endregion

		#region TabDarkColor
		/// <summary>
		/// Gets and sets the dark color of the tab group border.
		/// </summary>
		[Category("TabbedGroups")]
		public System.Drawing.Color TabDarkColor 
		{
			get { return _tabDarkColor; }
			set 
			{ 
				if (!_tabDarkColor.Equals(value))
				{
					_tabDarkColor = value; 
					NotifyChange(TabNode.TabNodeChange.TabDarkColor);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.TabDarkColor"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeTabDarkColor()
		{
			return TabDarkColor != SystemColors.ControlDark;
		}

		/// <summary>
		/// Resets the TabDarkColor property to its default value.
		/// </summary>
		public void ResetTabDarkColor() 
		{
			TabDarkColor = SystemColors.ControlDark;
		}
		#endregion

		#region TabLightColor
		/// <summary>
		/// Gets and sets the light color of the tab group border.
		/// </summary>
		[Category("TabbedGroups")]
		public System.Drawing.Color TabLightColor 
		{
			get { return _tabLightColor; }
			set 
			{ 
				if (!_tabLightColor.Equals(value))
				{
					_tabLightColor = value; 
					NotifyChange(TabNode.TabNodeChange.TabLightColor);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.TabLightColor"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeTabLightColor()
		{
			return TabLightColor != SystemColors.ControlLight;
		}

		/// <summary>
		/// Resets the TabLightColor property to its default value.
		/// </summary>
		public void ResetTabLightColor() 
		{
			TabLightColor = SystemColors.ControlLight;
		}
		#endregion

		#region ShowCloseButton
		/// <summary>
		/// Gets and sets whether the close button is shown.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(false)]
		public bool ShowCloseButton 
		{
			get { return _showCloseButton; }
			set { _showCloseButton = value; }
		}

		/// <summary>
		/// Resets the ShowCloseButton property to its default value.
		/// </summary>
		public void ResetShowCloseButton() 
		{
			ShowCloseButton = false;
		}
		#endregion

		#region DisableTabs
		/// <summary>
		/// Gets and sets whether the keyboard shortcuts are disabled.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(false)]
		public bool DisableTabs
		{
			get { return _disableTabs; }
			set { _disableTabs = value; }
		}

		/// <summary>
		/// Resets the DisableTabs property to its default value.
		/// </summary>
		public void ResetDisableTabs() 
		{
			DisableTabs = false;
		}
		#endregion

		#region ActiveLeaf
		/// <summary>
		/// Gets and sets the active tab group.
		/// </summary>
		[Browsable(false)]
		public TabLeaf ActiveLeaf
		{
			get { return _activeLeaf; }

			set 
			{ 
				if (_activeLeaf != value)
				{
					_activeLeaf = value;

					// Cause the Dirty property to indicate change
					if (_trackChanges)
						_dirty = true;

					NotifyChange(TabNode.TabNodeChange.ActiveLeaf);

					// Notify change event
					OnActiveLeafChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Resets the ActiveLeaf property to its default value.
		/// </summary>
		public void ResetActiveLeaf() 
		{
			ActiveLeaf = null;
		}
		#endregion

		#region HideEmptyGroups
		/// <summary>
		/// Gets and sets whether empty tab groups are hidden.
		/// </summary>
		[DefaultValue(false)]
		[Category("TabbedGroups")]
		public bool HideEmptyGroups 
		{
			get { return _hideEmptyGroups; }
			set 
			{ 
				if (_hideEmptyGroups != value)
				{
					_hideEmptyGroups = value;

					// Only matters when a leaf is active
					if (ActiveLeaf != null)
					{
						// Cause the Dirty property to indicate change
						if (_trackChanges)
							_dirty = true;

						// Ensure children are notified of the change
						_rootSequence.UpdateChildren();
					}
				}
			}
		}

		/// <summary>
		/// Resets the HideEmptyGroups property to its default value.
		/// </summary>
		public void ResetHideEmptyGroups() 
		{
			HideEmptyGroups = false;
		}
		#endregion

		#region ShowTabGroupTabs
		/// <summary>
		/// Gets and sets whether tab group tabs are shown.
		/// </summary>
		[DefaultValue(true)]
		[Category("TabbedGroups")]
		public bool ShowTabGroupTabs
		{
			get { return _showTabGroupTabs; }
			set { _showTabGroupTabs = value; }
		}

		/// <summary>
		/// Resets the ShowTabGroupTabs property to its default value.
		/// </summary>
		public void ResetShowTabGroupTabs()
		{
			ShowTabGroupTabs = true;
		}
		#endregion

		#region TabScope
		/// <summary>
		/// Gets and sets the tabs affected when recovering visibility.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(AnchorFlags), "All")]
		public AnchorFlags TabScope
		{
			get { return _tabScope; }
			set { _tabScope = value; }
		}

		/// <summary>
		/// Resets the TabScope property to its default value.
		/// </summary>
		public void ResetTabScope() 
		{
			TabScope = AnchorFlags.All;
		}
		#endregion

		/// <summary>
		/// Gets and sets the context type.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		public Type ContextType
		{
			get { return _contextType; }
			set { _contextType = value; }
		}

		/// <summary>
		/// Resets the ContextType property to its default value.
		/// </summary>
		public void ResetContextType() 
		{
			ContextType = null;
		}
		#region HorizontalMargin
		/// <summary>
		/// Gets and sets the horizontal margin.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(4)]
		public int HorizontalMargin
		{
			get { return _horizontalMargin; }

			set 
			{
				if (_horizontalMargin != value)
				{
					_horizontalMargin = value;

					// Cause the tabpages to re layout
					NotifyChange(TabNode.TabNodeChange.Margins);
				}
			}
		}

		/// <summary>
		/// Resets the HorizontalMargin property to its default value.
		/// </summary>
		public void ResetHorizontalMargin() 
		{
			HorizontalMargin = 4;
		}
		#endregion

		#region VerticalMargin
		/// <summary>
		/// Gets and sets the vertical margin.
		/// </summary>
		[DefaultValue(4)]
		[Category("TabbedGroups")]
		public int VerticalMargin
		{
			get { return _verticalMargin; }

			set 
			{
				if (_verticalMargin != value)
				{
					_verticalMargin = value;

					// Cause the items to re layout
					NotifyChange(TabNode.TabNodeChange.Margins);
				}
			}
		}

		/// <summary>
		/// Resets the VerticalMargin property to its default value.
		/// </summary>
		public void ResetVerticalMargin() 
		{
			VerticalMargin = 4;
		}

		#endregion

		#region CloseText
		/// <summary>
		/// Gets and sets the text of the close menu item.
		/// </summary>
		[Localizable(true)]
		[DefaultValue("&Close")]
		[Category("Text String")]
		public string CloseText 
		{
			get { return _closeText; }

			set { _closeText = value; }
		}

		/// <summary>
		/// Resets the CloseText property to its default value.
		/// </summary>
		public void ResetCloseText()
		{
			CloseText = "&Close";
		}
		#endregion

		#region ProminentText
		/// <summary>
		/// Gets and sets the text of the prominent menu item.
		/// </summary>
		[DefaultValue("Pro&minent")]
		[Localizable(true)]
		[Category("Text String")]
		public string ProminentText 
		{
			get { return _prominentText; }

			set { _prominentText = value; }
		}

		/// <summary>
		/// Resets the ProminentText property to its default value.
		/// </summary>
		public void ResetProminentText()
		{
			ProminentText = "Pro&minent";
		}
		#endregion

		#region RebalanceText
		/// <summary>
		/// Gets and sets the text of the rebalance menu item.
		/// </summary>
		[Category("Text String")]
		[DefaultValue("&Rebalance")]
		[Localizable(true)]
		public string RebalanceText 
		{
			get { return _rebalanceText; }

			set { _rebalanceText = value; }
		}

		/// <summary>
		/// Resets the RebalanceText property to its default value.
		/// </summary>
		public void ResetRebalanceText()
		{
			RebalanceText = "&Rebalance";
		}
		#endregion

		#region MovePreviousText
		/// <summary>
		/// Gets and sets the text of the move to previous tab group menu item.
		/// </summary>
		[Localizable(true)]
		[DefaultValue("Move to &Previous Tab Group")]
		[Category("Text String")]
		public string MovePreviousText 
		{
			get { return _movePreviousText; }

			set { _movePreviousText = value; }
		}

		/// <summary>
		/// Resets the MovePreviousText property to its default value.
		/// </summary>
		public void ResetMovePreviousText()
		{
			MovePreviousText = "Move to &Previous Tab Group";
		}
		#endregion

		#region MoveNextText
		/// <summary>
		/// Gets and sets the text of the move to next tab group menu item.
		/// </summary>
		[DefaultValue("Move to &Next Tab Group")]
		[Localizable(true)]
		[Category("Text String")]
		public string MoveNextText 
		{
			get { return _moveNextText; }

			set { _moveNextText = value; }
		}

		/// <summary>
		/// Resets the MoveNextText property to its default value.
		/// </summary>
		public void ResetMoveNextText()
		{
			MoveNextText = "Move to &Next Tab Group";
		}

		#endregion

		#region NewVerticalGroupText
		/// <summary>
		/// Gets and sets the text of the new vertical tab group menu item.
		/// </summary>
		[Category("Text String")]
		[DefaultValue("New &Vertical Tab Group")]
		[Localizable(true)]
		public string NewVerticalGroupText 
		{
			get { return _newVerticalGroupText; }

			set { _newVerticalGroupText = value; }
		}

		/// <summary>
		/// Resets the NewVerticalGroupText property to its default value.
		/// </summary>
		public void ResetNewVerticalGroupText()
		{
			NewVerticalGroupText = "New &Vertical Tab Group";
		}
		#endregion

		#region NewHorizontalGroupText
		/// <summary>
		/// Gets and sets the text of the new horizontal tab group menu item.
		/// </summary>
		[DefaultValue("New &Horizontal Tab Group")]
		[Localizable(true)]
		[Category("Text String")]
		public string NewHorizontalGroupText 
		{
			get { return _newHorizontalGroupText; }

			set { _newHorizontalGroupText = value; }
		}

		/// <summary>
		/// Resets the NewHorizontalGroupText property to its default value.
		/// </summary>
		public void ResetNewHorizontalGroupText()
		{
			NewHorizontalGroupText = "New &Horizontal Tab Group";
		}
		#endregion

		#region CloseShortcut
		/// <summary>
		/// Gets and sets the close shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys CloseShortcut 
		{
			get { return _closeShortcut; }

			set { _closeShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.CloseShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeCloseShortcut() 
		{
			return !_closeShortcut.Equals(Keys.C | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the CloseShortcut property to its default value.
		/// </summary>
		public void ResetCloseShortcut() 
		{
			CloseShortcut = Keys.C | Keys.Shift | Keys.Control;
		}
		#endregion
		
		#region NewTabShortcut
		/// <summary>
		/// Gets and sets the new tab shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys NewTabShortcut
		{
			get { return _newTabShortcut; }

			set { _newTabShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.NewTabShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeNewTabShortcut() 
		{
			return !_newTabShortcut.Equals(Keys.T | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the NewTabShortcut property to its default value.
		/// </summary>
		public void ResetNewTabShortcut() 
		{
			NewTabShortcut = Keys.T | Keys.Shift | Keys.Control;
		}
		#endregion

		#region RebalanceShortcut
		/// <summary>
		/// Gets and sets the rebalance shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys RebalanceShortcut 
		{
			get { return _rebalanceShortcut; }

			set { _rebalanceShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.RebalanceShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeRebalanceShortcut() 
		{
			return !_rebalanceShortcut.Equals(Keys.R | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the RebalanceShortcut property to its default value.
		/// </summary>
		public void ResetRebalanceShortcut() 
		{
			RebalanceShortcut = Keys.R | Keys.Shift | Keys.Control;
		}

		#endregion

		#region ProminentShortcut
		/// <summary>
		/// Gets and sets the prominent shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys ProminentShortcut 
		{
			get { return _prominentShortcut; }

			set { _prominentShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.ProminentShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeProminentShortcut() 
		{
			return !_prominentShortcut.Equals(Keys.P | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the ProminentShortcut property to its default value.
		/// </summary>
		public void ResetProminentShortcut() 
		{
			ProminentShortcut = Keys.P | Keys.Shift | Keys.Control;
		}
		#endregion

		#region NextGroupShortcut
		/// <summary>
		/// Gets and sets the next tab group shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys NextGroupShortcut 
		{
			get { return _nextGroupShortcut; }

			set { _nextGroupShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.NextGroupShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeNextGroupShortcut() 
		{
			return !_nextGroupShortcut.Equals(Keys.N | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the NextGroupShortcut property to its default value.
		/// </summary>
		public void ResetNextGroupShortcut() 
		{
			NextGroupShortcut = Keys.N | Keys.Shift | Keys.Control;
		}
		#endregion

		#region VerticalGroupShortcut
		/// <summary>
		/// Gets and sets the vertical tab group shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys VerticalGroupShortcut 
		{
			get { return _verticalGroupShortcut; }

			set { _verticalGroupShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.VerticalGroupShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeVerticalGroupShortcut() 
		{
			return !_verticalGroupShortcut.Equals(Keys.V | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the VerticalGroupShortcut property to its default value.
		/// </summary>
		public void ResetVerticalGroupShortcut() 
		{
			VerticalGroupShortcut = Keys.V | Keys.Shift | Keys.Control;
		}
		#endregion

		#region HorizontalGroupShortcut
		/// <summary>
		/// Gets and sets the horizontal tab group shortcut keys.
		/// </summary>
		[Category("Shortcuts")]
		public Keys HorizontalGroupShortcut 
		{
			get { return _horizontalGroupShortcut; }

			set { _horizontalGroupShortcut = value; }
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.HorizontalGroupShortcut"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeHorizontalGroupShortcut() 
		{
			return !_horizontalGroupShortcut.Equals(Keys.H | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets the HorizontalGroupShortcut property to its default value.
		/// </summary>
		public void ResetHorizontalGroupShortcut() 
		{
			HorizontalGroupShortcut = Keys.H | Keys.Shift | Keys.Control;
		}

		#endregion

		#region ImageList
		/// <summary>
		/// Gets and sets the ImageList property.
		/// </summary>
		[Category("TabbedGroups")]
		public ImageList ImageList 
		{
			get { return _imageList; }
			set 
			{ 
				if (_imageList != value)
				{
					// Children are told about the removal while the old ImageList is still in
					// place so they can detach from it before the new one is assigned.
					NotifyChange(TabNode.TabNodeChange.ImageListRemoving);
					_imageList = value;
					NotifyChange(TabNode.TabNodeChange.ImageList);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.ImageList"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeImageList() 
		{
			return _imageList != null;
		}

		/// <summary>
		/// Resets the ImageList property to its default value.
		/// </summary>
		public void ResetImageList()
		{
			ImageList = null;
		}
		#endregion

		#region DisplayMode
		/// <summary>
		/// Gets and sets the display mode of the tab headers.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(TabDisplayMode), "ShowAll")]
		public TabDisplayMode DisplayMode
		{
			get { return _displayMode; }
			set 
			{ 
				if (_displayMode != value)
				{
					_displayMode = value;
					NotifyChange(TabNode.TabNodeChange.DisplayMode);
				}
			}
		}

		/// <summary>
		/// Resets the DisplayMode property to its default value.
		/// </summary>
		public void ResetDisplayMode()
		{
			DisplayMode = TabDisplayMode.ShowAll;
		}
		#endregion

		#region HotkeyPrefix
		/// <summary>
		/// Gets and sets the hotkey prefix property.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(typeof(HotkeyPrefix), "Show")]
		public HotkeyPrefix HotkeyPrefix
		{
			get { return _hotkeyPrefix; }
			set 
			{ 
				if (_hotkeyPrefix != value)
				{
					_hotkeyPrefix = value;
					NotifyChange(TabNode.TabNodeChange.HotkeyPrefix);
				}
			}
		}
	
		/// <summary>
		/// Resets the HotkeyPrefix property to its default value.
		/// </summary>
		public void ResetHotkeyPrefix() 
		{
			HotkeyPrefix = HotkeyPrefix.Show;
		}
		#endregion

		#region EnableDrag
		/// <summary>
		/// Gets and sets the EnableDrag property.
		/// </summary>
		[DefaultValue(true)]
		[Category("TabbedGroups")]
		public bool EnableDrag
		{
			get { return _enableDrag; }
			set { _enableDrag = value; }
		}

		/// <summary>
		/// Resets the EnableDrag property to its default value.
		/// </summary>
		public void ResetEnableDrag() 
		{
			EnableDrag = true;
		}
		#endregion

		#region Dirty
		/// <summary>
		/// Gets and sets whether the layout has been changed.
		/// </summary>
		[Category("TabbedGroups")]
		public bool Dirty 
		{
			get { return _dirty; }

			set 
			{ 
				if (_dirty != value)
				{
					_dirty = value;

					// Notify anyone interested
					OnDirtyChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.Dirty"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeDirty() 
		{
			// The dirty state is runtime only and never written by the designer.
			return false;
		}

		/// <summary>
		/// Resets the Dirty property to its default value.
		/// </summary>
		public void ResetDirty() 
		{
			Dirty = false;
		}
		#endregion

		#region ShowDragHandles
		/// <summary>
		/// Gets and sets the ShowDragHandles property.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(false)]
		public bool ShowDragHandles
		{
			get { return _showDragHandles; }
			set { _showDragHandles = value; }
		}

		/// <summary>
		/// Resets the ShowDragHandles property to its default value.
		/// </summary>
		public void ResetShowDragHandles() 
		{
			ShowDragHandles = false;
		}
		#endregion

		#region DisableDialogKeys
		/// <summary>
		/// Gets and sets whether dialog keys are passed on unprocessed.
		/// </summary>
		[DefaultValue(false)]
		[Category("TabbedGroups")]
		public bool DisableDialogKeys 
		{
			get { return _disableDialogKeys; }
			set { _disableDialogKeys = value; }
		}

		/// <summary>
		/// Resets the DisableDialogKeys property to its default value.
		/// </summary>
		public void ResetDisableDialogKeys() 
		{
			DisableDialogKeys = false;
		}
		#endregion

		#region TrackChanges
		/// <summary>
		/// Gets and sets whether changes update the Dirty property.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(true)]
		public bool TrackChanges
		{
			get { return _trackChanges; }
			set { _trackChanges = value; }
		}

		/// <summary>
		/// Resets the TrackChanges property to its default value.
		/// </summary>
		public void ResetTrackChanges() 
		{
			TrackChanges = true;
		}
		#endregion

		#region SelectedLeaf
		/// <summary>
		/// Gets and sets the currently selected tab group.
		/// </summary>
		[Category("TabbedGroups")]
		public TabLeaf SelectedLeaf
		{
			get { return _selectedLeaf; }

			set 
			{ 
				if (_selectedLeaf != value)
				{
					// When auto selecting, a selection must always be present
					if (_autoSelectActive && value == null)
						return;

					// Cause the Dirty property to indicate change
					if (_trackChanges)
						_dirty = true;

					// Unselect the current leaf
					if (_selectedLeaf != null)
					{
						if (_selectedLeaf.Control != null)
						{
							// The previous leaf goes back to the unselected scheme and look so
							// that only one group ever shows the enhanced appearance.
							TabControl previousTabControl = _selectedLeaf.Control as TabControl;

							// Remove the selected highlight
							previousTabControl.BoldSelected = false;

							// Restore appearance attributes
							previousTabControl.ColorScheme = SoftWhiteScheme;
							previousTabControl.TabStyle = StandardStyle;
						}

						// Cleared before the new value is applied, so the handlers raised below
						// never see a leaf that is half deselected.
						_selectedLeaf = null;
					}
				
					// Select the new leaf
					if (value != null)
					{
						// Get hold of the tab control
						TabControl tabControl = value.Control as TabControl;

						// Show the selected highlight
						tabControl.BoldSelected = true;
					
						// If we have child pages...
						if (tabControl.Pages.Count > 0)
						{
							// Override appearance attributes to active values
							tabControl.ColorScheme = SoftEnhancedScheme;
							tabControl.TabStyle = EnhancedStyle;
						}

						// Store selection node
						_selectedLeaf = value;
					}

					// These display modes depend on the selection
					if (_displayMode == TabDisplayMode.ShowSelected || _displayMode == TabDisplayMode.ShowSelectedMultiple)
					{
						// The ShowSelected modes decide header visibility from the selection, so
						// every group has to recompute it when the selection moves.
						NotifyChange(TabNode.TabNodeChange.DisplayMode);
					}

					// Notify change event
					OnSelectionChanged(EventArgs.Empty);

					// Update the selected item
					UpdateSelectedItem();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="TabbedGroupsControl.SelectedLeaf"/> property has changed.
		/// </summary>
		/// <returns>true if property has been changed; otherwise false.</returns>
		protected bool ShouldSerializeSelectedLeaf() 
		{
			// The selection refers to runtime objects, so the designer never writes it.
			return false;
		}

		/// <summary>
		/// Resets the SelectedLeaf property to its default value.
		/// </summary>
		public void ResetSelectedLeaf() 
		{
			SelectedLeaf = null;
		}
		#endregion

		#region SelectedItem
		/// <summary>
		/// Gets the selected page.
		/// </summary>
		[Category("TabbedGroups")]
		public TabPage SelectedItem
		{
			get { return _selectedItem; }
		}
		#endregion

		#region AutoSelectActive
		/// <summary>
		/// Gets and sets whether a tab group is always selected.
		/// </summary>
		[Category("TabbedGroups")]
		public bool AutoSelectActive
		{
			get { return _autoSelectActive; }

			set 
			{ 
				if (_autoSelectActive != value)
				{
					// Store the new value
					_autoSelectActive = value;

					// Switching auto-select on when no groups exist creates a visible first group
					// and selects it, so a selection is present from then on.
					if (_autoSelectActive)
					{
						// Only when there are no groups yet
						if (_leafCount == 0)
						{
							// Make initial window visible 
							_rootSequence.MakeFirstVisible();
						
							// Select the first leaf
							SelectedLeaf = GetFirstLeaf();

							// Cause the Dirty property to indicate change
							if (_trackChanges)
								_dirty = true;
						}
					}
					else
					{
						// Switching auto-select off brings hidden pages back only when
						// RestoreSelection is set and groups exist.
						if (_leafCount > 0 && _restoreSelection)
						{
							// Make all the windows visible again
							RecoverAllVisible();
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets the AutoSelectActive property to its default value.
		/// </summary>
		public void ResetAutoSelectActive() 
		{
			AutoSelectActive = true;
		}
		#endregion

		#region RestoreSelection
		/// <summary>
		/// Gets and sets the RestoreSelection property.
		/// </summary>
		[DefaultValue(true)]
		[Category("TabbedGroups")]
		public bool RestoreSelection
		{
			get { return _restoreSelection; }
			set { _restoreSelection = value; }
		}

		/// <summary>
		/// Resets the RestoreSelection property to its default value.
		/// </summary>
		public void ResetRestoreSelection() 
		{
			RestoreSelection = true;
		}
		#endregion
		
		/// <summary>
		/// Activate every window so we can save their state.
		/// </summary>
		public void ActivateAll()
		{
			_rootSequence.ActivateAll(true);
		}

		/// <summary>
		/// Activate every window so we can save their state.
		/// </summary>
		/// <param name="updateSelection">Flag indicating whether to update the selection.</param>
		public void ActivateAll(bool updateSelection)
		{
			_rootSequence.ActivateAll(updateSelection);
		}

		/// <summary>
		/// Recover all the given tabpages back to visible.
		/// </summary>
		public void RecoverAllVisible()
		{
			if (!_disposing)
			{
				RecoverAllVisible(_tabScope);
			}
		}
		
		/// <summary>
		/// Recover the given tabpages back to visible.
		/// </summary>
		/// <param name="scope">Type of pages to recover.</param>
		public void RecoverAllVisible(AnchorFlags scope)
		{
			// The three flags stop this from re-entering itself and from running during loading or
			// disposal. RefreshSelection runs only after _recovering is lowered, because it checks
			// the same flag.
			if (!_recovering && !_initializing && !_disposing)
			{
				_recovering = true;

				_rootSequence.RecoverAllVisible(scope);

				_recovering = false;

				// Ensure the correct group has selection highlight
				RefreshSelection();
			}
		}

		/// <summary>
		/// Gets the tab group containing the given page.
		/// </summary>
		/// <param name="page">The page to look for its containing group.</param>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		public TabLeaf FindLeafForItem(TabPage page)
		{
			// Can we locate the tab group?
			TabLeaf found = null;

			// Pass null...get null back!
			if (page != null)
			{
				// Linear walk over every group in tree order. A page held in more than one group
				// is reported in the first such group.
				for(TabLeaf leaf = GetFirstLeaf(); leaf != null; leaf = GetNextLeaf(leaf))
				{
					// Is one its children the same as the one to look for
					if (leaf.Pages.Contains(page))
					{
						// Can return this
						found = leaf;
						break;
					}
				}
			}

			return found;
		}

		/// <summary>
		/// Returns the first tab group in the hierarchy.
		/// </summary>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		public TabLeaf GetFirstLeaf() 
		{
			return FindLeaf(_rootSequence, true);
		}

		/// <summary>
		/// Returns the last tab group in the hierarchy.
		/// </summary>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		public TabLeaf GetLastLeaf() 
		{
			return FindLeaf(_rootSequence, false);
		}

		/// <summary>
		/// Returns the next tab group relative to one specified.
		/// </summary>
		/// <param name="current">The current tab group.</param>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		public TabLeaf GetNextLeaf(TabLeaf current) 
		{
			// A leaf with no parent group has no siblings to search, so null is returned.
			TabGroup parent = current.Parent as TabGroup;
			if (parent != null)
				return FindLeaf(parent, current, true);
			return null;
		}

		/// <summary>
		/// Returns the previous tab group relative to one specified.
		/// </summary>
		/// <param name="current">The current tab group.</param>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		public TabLeaf GetPreviousLeaf(TabLeaf current) 
		{
			TabGroup parent = current.Parent as TabGroup;
			if (parent != null)
				return FindLeaf(parent, current, false);
			return null;
		}

		/// <summary>
		/// Signals the beginning of the initialization.
		/// </summary>
		public void BeginInit() 
		{
			_initializing = true;
		}

		/// <summary>
		/// Signals the end of the initialization.
		/// </summary>
		public void EndInit() 
		{
			EndInit(true);
		}

		/// <summary>
		/// Signals the end of the initialization.
		/// </summary>
		/// <param name="notifyAdded">Should the TabAdded event be raised for every tab group.</param>
		public void EndInit(bool notifyAdded) 
		{
			_initializing = false;
			
			// Once loading finishes, pages hidden during initialization are made visible again
			// unless auto-select manages visibility.
			if (!AutoSelectActive)
				RecoverAllVisible();

			// Notify about every tab group
			if (notifyAdded && _tabAdded != null)
			{
				// Raises TabAdded for each existing group in tree order. OnTabAdded has already
				// raised it for groups created outside initialization, which is why ReadXml passes
				// false here.
				for(TabLeaf leaf = GetFirstLeaf(); leaf != null; leaf = GetNextLeaf(leaf))
					_tabAdded(this, leaf.View);
			}

			// Children pick up settings that changed while initialization blocked updates.
			_rootSequence.UpdateChildren();
		}

		/// <summary>
		/// Save the configuration to a byte sequence.
		/// </summary>
		/// <returns>Byte array of configuration data.</returns>
		public byte[] SaveToBytes()
		{
			// Unicode is the default encoding, so bytes saved this way need a matching reader. The
			// XML declaration records the encoding.
			return SaveToBytes(System.Text.Encoding.Unicode);
		}

		/// <summary>
		/// Save the configuration to a byte sequence.
		/// </summary>
		/// <param name="encoding">Encoding to use.</param>
		/// <returns>Byte array of configuration data.</returns>
		public byte[] SaveToBytes(System.Text.Encoding encoding) 
		{
			// Create a memory based stream
			MemoryStream memStream = new MemoryStream();

			// Save the configuration to a stream
			SaveToStream(memStream, encoding);

			// Close the stream
			memStream.Close();

			// Copy only the written bytes of the stream
			return memStream.ToArray();
		}


		/// <summary>
		/// Save the configuration to a file.
		/// </summary>
		/// <param name="filename">File path to save.</param>
		public void SaveToFile(string filename) 
		{
			SaveToFile(filename, System.Text.Encoding.Unicode);
		}

		/// <summary>
		/// Save the configuration to a file.
		/// </summary>
		/// <param name="filename">File path to save.</param>
		/// <param name="encoding">Encoding to use.</param>
		public void SaveToFile(string filename, System.Text.Encoding encoding) 
		{
			// Create a file based stream
			System.IO.FileStream fileStream = new System.IO.FileStream(filename, FileMode.Create);

			try
			{
				// Save the configuration to the stream
				SaveToStream(fileStream, encoding);
			}
			finally
			{
				// Make sure file is closed
				fileStream.Close();
			}
		}

		/// <summary>
		/// Save the configuration to a stream.
		/// </summary>
		/// <param name="stream">Stream to save to.</param>
		/// <param name="encoding">Encoding to use.</param>
		public void SaveToStream(Stream stream, System.Text.Encoding encoding)
		{
			// Create an XmlTextWriter to write to the persistence file
			XmlTextWriter xmlOut = new XmlTextWriter(stream, encoding);

 			// Use indenting for readability
			xmlOut.Formatting = System.Xml.Formatting.Indented;

			// Always begin file with identification and warning
			xmlOut.WriteStartDocument();
			xmlOut.WriteComment(" DotNetMagic, The User Interface library for .NET (www.crownwood.net) ");
			xmlOut.WriteComment(" Modifying this generated file will probably render it invalid ");
	
			// Write out the main XML elements
			WriteXml(xmlOut);

			// End file						 
			xmlOut.WriteEndDocument();

			// Finally close it to ensure integrity when the caller want to use the stream again!
			xmlOut.Close();
		}

		/// <summary>
		/// Save the configuration to an Xml writer.
		/// </summary>
		/// <param name="xmlOut">Writer to save to.</param>
		public void WriteXml(XmlTextWriter xmlOut)
		{
			// The thread culture is captured and restored in finally, so a CustomDataSaving
			// handler that changes the culture does not affect the caller, even when writing
			// throws.
			CultureInfo original = Thread.CurrentThread.CurrentCulture;

			try 
			{
				// New element encompassing entire control
				xmlOut.WriteStartElement("TabbedGroups");

				// Identify the version of the file format!
				xmlOut.WriteAttributeString("FormatVersion", "1");

				// Record the selected tab group
				if (_selectedLeaf != null)
					xmlOut.WriteAttributeString("ActiveLeaf", _selectedLeaf.Id.ToString());
				else
					xmlOut.WriteAttributeString("ActiveLeaf", "-1");  // -1 indicates null 

				// Block for custom data
				xmlOut.WriteStartElement("CustomGlobalData");

				// Write out any of the custom data!
				OnSavingCustomData(xmlOut);
				// The custom block is always written, even when empty, because ReadXml requires
				// CustomGlobalData before the sequence.
				xmlOut.WriteEndElement();

				// Write out the main layout sequence!
				_rootSequence.WriteXml(xmlOut);

				// Must end with this!
				xmlOut.WriteEndElement();

				// Saved state is now current
				if (_trackChanges)
					_dirty = false;
			}
			finally
			{
				// Restore original culture
				Thread.CurrentThread.CurrentCulture = original;
			}
		}

		/// <summary>
		/// Restore the configuration from a byte sequence.
		/// </summary>
		/// <param name="buffer">Byte array of configuration data.</param>
		public void LoadFromBytes(byte[] buffer) 
		{
			// Create a memory based stream
			MemoryStream memStream = new MemoryStream(buffer);

			// Load the configuration from the stream
			LoadFromStream(memStream);

			// Close the stream
			memStream.Close();
		}

		/// <summary>
		/// Restore the configuration from a file.
		/// </summary>
		/// <param name="filename">File path to load.</param>
		public void LoadFromFile(string filename) 
		{
			// Create a file based stream
			System.IO.FileStream fileStream = new System.IO.FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

			try
			{
				// Load the configuration from the stream
				LoadFromStream(fileStream);
			}
			finally
			{
				// Make sure file is closed
				fileStream.Close();
			}
		}

		/// <summary>
		/// Restore the configuration from a stream.
		/// </summary>
		/// <param name="stream">Stream to load from.</param>
		public void LoadFromStream(Stream stream)
		{
			// Create an XmlTextReader to read from the persistence file
			XmlTextReader xmlIn = new XmlTextReader(stream);

			// Layout files never contain document type definitions
			xmlIn.DtdProcessing = DtdProcessing.Prohibit;

			// Ignore all whitespace in the Xml file
			xmlIn.WhitespaceHandling = System.Xml.WhitespaceHandling.None;

			// Move onto the first element
			xmlIn.MoveToContent();

			// Load in the elements contents
			ReadXml(xmlIn);

			// We have finished with the reader
			xmlIn.Close();
		}

		/// <summary>
		/// Restore the configuration from an Xml reader.
		/// </summary>
		/// <param name="xmlIn">Reader to load from.</param>
		public void ReadXml(XmlTextReader xmlIn)
		{
			// The culture is restored the same way for CustomDataLoading handlers and for the
			// number conversions below.
			CultureInfo original = Thread.CurrentThread.CurrentCulture;

			try 
			{
				// Must be correct element name
				if (xmlIn.Name != "TabbedGroups")
					throw new ArgumentException("Root element must be 'TabbedGroups'");

				// Attributes are read by position, not by name, so this relies on WriteXml writing
				// FormatVersion first and ActiveLeaf second. Reordering or inserting attributes
				// there breaks loading unless this is changed too.
				string versionText = xmlIn.GetAttribute(0);
				string activeLeafText = xmlIn.GetAttribute(1);

				// Will not be null as we always write it
				int version = (int)Convert.ToDouble(versionText);

				// Get attribute which identifies the selected tab group
				int activeLeafId = Convert.ToInt32(activeLeafText);

				// This version of the file format we can process!
				if (version < 1)
					throw new ArgumentException("Can only load Version 1 and upwards TabbedGroups Configuration files");

				// The finally block runs even when parsing throws part way. It still chooses a
				// selection and calls EndInit, so the control never stays stuck with _initializing
				// set.
				try
				{
					// Block population of the tab groups...
					BeginInit();

					// Reset the root array 
					_rootSequence.Clear();

					// Jump over root element start
					if (!xmlIn.Read())
						throw new ArgumentException("An element was expected but could not be read in");

					// Must be the custom data element
					if (xmlIn.Name != "CustomGlobalData")
						throw new ArgumentException("Expected 'CustomGlobalData' element was not found");

					// If not an empty element
					bool finished = xmlIn.IsEmptyElement;

					// Allow application to load custom data
					OnLoadingCustomData(xmlIn);

					// Walk to end of element
					while(!finished)
					{
						// Is this the end of the custom data?
						if (xmlIn.NodeType == XmlNodeType.EndElement)
							finished = (xmlIn.Name == "CustomGlobalData");

						// Keep reading in until we locate the end element
						if (!finished)
						{
							// Skips whatever the CustomDataLoading handler left unread, up to the
							// matching CustomGlobalData end element. A handler may consume any
							// part of the block or none of it. Hitting end of stream first throws.
							if (!xmlIn.Read())
								throw new ArgumentException("An element was expected but could not be read in");
						}
					}

					// Jump over custom data end

					if (!xmlIn.Read())
						throw new ArgumentException("An element was expected but could not be read in");

					// Must be the correct element
					if (xmlIn.Name != "Sequence")
						throw new ArgumentException("Element 'Sequence' was expected but not found");

					// Load in the layout sequence
					_rootSequence.ReadXml(xmlIn);

					// Jump over layout end

					if (!xmlIn.Read())
						throw new ArgumentException("Could not read in next expected node");
					// After the layout sequence, the next node must be the closing TabbedGroups
					// element. Trailing content makes the load throw, but the finally block has
					// already run.
					if (xmlIn.NodeType != XmlNodeType.EndElement)
						throw new ArgumentException("EndElement expected but not found");
				}
				finally
				{
					// Leaf to be selected
					TabLeaf selected = null;

					// Locate the recorded leaf
					for(TabLeaf leaf = GetFirstLeaf(); leaf != null; leaf = GetNextLeaf(leaf))
					{
						// The first leaf found is kept as a fallback. When the recorded id matches
						// no leaf, including the -1 written for "no selection", the first leaf is
						// selected instead.
						if (selected == null)
							selected = leaf;

						// Is this the recorded selection
						if (leaf.Id == activeLeafId)
						{
							// Cause chosen tab group to be selected
							selected = leaf;
							// Stops at the first leaf whose id matches, so with duplicate ids the
							// earliest one in tree order wins.
							break;
						}
					}

					//  Make sure we have successfully loaded one leaf
					if (selected != null)
						SelectedLeaf = selected;
	
					// Let user know that all load activity is finished
					EndInit(false);
				}

				// Loaded state is now current
				if (_trackChanges)
					_dirty = false;
			}
			finally
			{
				// Restore original culture
				Thread.CurrentThread.CurrentCulture = original;
			}
		}
		
		/// <summary>
		/// Used to request the type of tab control to create.
		/// </summary>
		/// <returns>Type to create.</returns>
		public virtual Type ResolveTabType() 
		{
			// The handler can replace the type in the setting object, and the setting's own value
			// is returned when no handler does.
			TabControlTypeSetting setting = new TabControlTypeSetting();

			// Let someone provide an alternative if they want to
			if (_tabCreating != null)
				_tabCreating(this, setting);

			return setting.TabControlType;
		}

		/// <summary>
		/// Called once a new tab control is ready for use.
		/// </summary>
		/// <param name="tabControl">The newly created tab control.</param>
		public virtual void OnTabAdded(TabControl tabControl) 
		{
			// If not in middle of initialization then...
			if (_suspendCount == 0)
			{
				// Increment group counter
				_leafCount++;
			}

			// Establish values from configuration settings
			tabControl.LayoutMode	= TabAppearance.Single;
			tabControl.HotkeyPrefix	= _hotkeyPrefix;
			tabControl.BoldSelected = false;
			tabControl.SelectOnDragOver = false;
			tabControl.OwnerDrawTitle = true;
			tabControl.ColorScheme = SoftWhiteScheme;
			tabControl.TabStyle = StandardStyle;
			tabControl.UseExtraTopGap = true;
			tabControl.ImageList			= _imageList;
			tabControl.Style			= _style;
			// The ShowSelected modes are not set here. They depend on the selection and are
			// applied when the DisplayMode change is broadcast.
			switch(_displayMode)
			{
				case TabDisplayMode.ShowAll:
					tabControl.HeaderVisibility = TabHeaderVisibility.ShowAlways;
					break;
				case TabDisplayMode.HideAll:
					tabControl.HeaderVisibility = TabHeaderVisibility.HideAlways;
					break;
				case TabDisplayMode.ShowMultiple:
					tabControl.HeaderVisibility = TabHeaderVisibility.HideWhenSingle;
					break;
			}

			// We need to know when the selected page changes
			tabControl.SelectionChanged += new SelectedItemChangedHandler(OnTabSelectionChanged);

			// Let user perform additional actions
			if (_tabAdded != null)
				_tabAdded(this, tabControl);
		}

		/// <summary>
		/// Called when a tab control is destroyed.
		/// </summary>
		/// <param name="tabControl">The tab control in question.</param>
		public virtual void OnTabRemoved(TabControl tabControl)
		{
			// Let user perform additional actions
			if (_tabRemoved != null)
				_tabRemoved(this, tabControl);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.SequenceChanging"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnSequenceChanging(TabEventArgs e)
		{
			if (_sequenceChanging != null)
				_sequenceChanging(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.SequenceChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnSequenceChanged(TabContextMenuEventArgs e)
		{
			if (_sequenceChanged != null)
				_sequenceChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.CustomDataSaving"/> event.
		/// </summary>
		/// <param name="xmlOut">Writer used for saving.</param>
		public virtual void OnSavingCustomData(System.Xml.XmlTextWriter xmlOut)
		{
			if (_customDataSaving != null)
				_customDataSaving(this, xmlOut);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.CustomDataLoading"/> event.
		/// </summary>
		/// <param name="xmlIn">Reader used for loading.</param>
		public virtual void OnLoadingCustomData(System.Xml.XmlTextReader xmlIn)
		{
			if (_customDataLoading != null)
				_customDataLoading(this, xmlIn);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabGroupChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnTabGroupChanged(TabWriteEventArgs e)
		{
			if (_tabGroupChanged != null)
				_tabGroupChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabGroupSelected"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnTabGroupSelected(TabReadEventArgs e)
		{
			if (_tabGroupSelected != null)
				_tabGroupSelected(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.ActiveLeafChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnActiveLeafChanged(System.EventArgs e)
		{
			if (_activeLeafChanged != null)
				_activeLeafChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnSelectionChanged(System.EventArgs e)
		{
			if (_selectionChanged != null)
				_selectionChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.DirtyChanged"/> event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		public virtual void OnDirtyChanged(System.EventArgs e)
		{
			if (_dirtyChanged != null)
				_dirtyChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabDropped"/> event.
		/// </summary>
		/// <param name="leaf">Tab group in question.</param>
		/// <param name="tabControl">Tab control in question.</param>
		/// <param name="tagHolder">Dropped data.</param>
		public virtual void OnTabDropped(TabLeaf leaf, TabControl tabControl, TabbedGroupsControl.TagHolder tagHolder)
		{
			if (_tabDropped != null)
				_tabDropped(this, leaf, tabControl, tagHolder);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabDragEntered"/> event.
		/// </summary>
		/// <param name="leaf">Tab group in question.</param>
		/// <param name="tabControl">Tab control in question.</param>
		/// <param name="data">Drag data.</param>
		public virtual void OnTabDragEntered(TabLeaf leaf, TabControl tabControl, object data)
		{
			if (_tabDragEntered != null)
				_tabDragEntered(this, leaf, tabControl, data);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabDragLeft"/> event.
		/// </summary>
		/// <param name="leaf">Tab group in question.</param>
		/// <param name="tabControl">Tab control in question.</param>
		/// <param name="e">Drag details.</param>
		public virtual void OnTabDragLeft(TabLeaf leaf, TabControl tabControl, DragEventArgs e)
		{
			if (_tabDragLeft != null)
				_tabDragLeft(this, leaf, tabControl, e);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabDragOver"/> event.
		/// </summary>
		/// <param name="leaf">Tab group in question.</param>
		/// <param name="tabControl">Tab control in question.</param>
		/// <param name="e">Drag details.</param>
		/// <returns>True if handled; otherwise false.</returns>
		public bool OnTabDragOver(TabLeaf leaf, TabControl tabControl, DragEventArgs e)
		{
			bool handled = false;

			// Without a handler, the drag is reported as not handled so default processing runs.
			if (_tabDragOver != null)
				handled = _tabDragOver(this, leaf, tabControl, e);

			return handled;
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.TabDragDrop"/> event.
		/// </summary>
		/// <param name="leaf">Tab group in question.</param>
		/// <param name="tabControl">Tab control in question.</param>
		/// <param name="e">Drag details.</param>
		/// <returns>True if handled; otherwise false.</returns>
		public bool OnTabDragDrop(TabLeaf leaf, TabControl tabControl, DragEventArgs e)
		{
			bool handled = false;

			if (_tabDragDrop != null)
				handled = _tabDragDrop(this, leaf, tabControl, e);

			return handled;
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.SelectedPageChanged"/> event.
		/// </summary>
		/// <param name="page">New selected page.</param>
		public virtual void OnSelectedPageChanged(TabPage page)
		{
			if (_selectedPageChanged != null)
				_selectedPageChanged(this, page);
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.SequenceClosing"/> event.
		/// </summary>
		/// <param name="sequence">The sequence to be removed.</param>
		/// <returns>True if the removal was cancelled.</returns>
		public virtual bool OnSequenceClosing(TabGroup sequence)
		{
			// Removal goes ahead unless a handler sets Cancel.
			CancelEventArgs e = new CancelEventArgs(false);

			if (_sequenceClosing != null)
				_sequenceClosing(this, sequence, e);

			return e.Cancel;
		}

		/// <summary>
		/// Raises the <see cref="TabbedGroupsControl.SequenceClosed"/> event.
		/// </summary>
		/// <param name="sequence">The sequence removed.</param>
		public virtual void OnSequenceClosed(TabGroup sequence)
		{
			if (_sequenceClosed != null)
				_sequenceClosed(this, sequence);
		}

		/// <summary>
		/// Processes dialog characters such as TAB, RETURN, ESCAPE, and arrow keys.
		/// </summary>
		/// <param name="keyData">One of the Keys values that represents the key to process.</param>
		/// <returns>True if character was processed by the control; otherwise, false.</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// If we are not interested in the message...
			if (_disableDialogKeys)
				return base.ProcessDialogKey(keyData);

			// We only want to process keys when enabled
			if (this.Enabled)
			{
				// Key code without the modifier flags
				int keyCode = (int)keyData & ~(int)(Keys.Shift | Keys.Control | Keys.Alt);

				// Are we interested in either of the modifier keys
				bool shift = (keyData & Keys.Shift) == Keys.Shift;
				bool control = (keyData & Keys.Control) == Keys.Control;

				// Ctrl-TAB and Ctrl-Shift-TAB move between tabs
				if (keyCode == (int)Keys.Tab)
				{
					// Ctrl+Tab cycles forwards and Ctrl+Shift+Tab backwards. Tab without Control
					// falls through and is tested against the shortcuts instead.
					if (control)
					{
						// Using shift?
						if (shift)
							return SelectPreviousTab();

						// Tab cycling always reports the key as handled, even when no group
						// exists.
						return SelectNextTab();
					}
				}

				// Add the shift flag
				if (shift)
					keyCode += (int)Keys.Shift;

				// Add the control flag
				if (control)
					keyCode += (int)Keys.Control;

				// Convert back to enumerated Key
				Keys shortcut = (Keys)keyCode;
				
				// Let us see if these are any interesting keyboard mappings we support
				if (ProcessShortcut(shortcut))
					return true;
			}

			// Must pass messages on if we did not process them completely!
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Moves the selection to a leaf next to the given node. 
		/// </summary>
		/// <param name="node">Node to move from.</param>
		internal void SelectAdjacentLeaf(TabNode node)
		{
			if (node != null)
			{
				// Find the parent node
				TabGroup parent = node.Parent as TabGroup;
				if (parent != null)
					SelectNearestLeaf(parent, node);
			}
		}

		/// <summary>
		/// Moves selection away from a sequence being removed.
		/// </summary>
		/// <param name="sequence">Sequence being removed.</param>
		internal void SelectAdjacentOnRemoval(TabGroup sequence)
		{
			// Special case for root node
			if (_rootSequence == sequence)
			{
				// Remove old selection..no longer valid
				SelectedLeaf = null;
			}
			else
			{
				// Find the parent node
				TabGroup parent = sequence.Parent as TabGroup;
				if (sequence != null)
					SelectNearestLeaf(parent, sequence);
			}
		}

		internal bool IsInitializing 
		{ 
			get { return _initializing; }
		}

		/// <summary>
		/// Suspend updates of the selected item.
		/// </summary>
		internal void BeginSelectionUpdate()
		{
			// Calls nest. Begin and End must pair, because updates resume only when the counter is
			// back at zero.
			_selectionUpdateCount++;
		}

		/// <summary>
		/// Resume updates of the selected item.
		/// </summary>
		internal void EndSelectionUpdate()
		{
			_selectionUpdateCount--;

			// Must update now
			UpdateSelectedItem();
		}

		/// <summary>
		/// Take note of layout rebuilding to avoid counting new tab groups until finished.
		/// </summary>
		internal void BeginSuspend()
		{
			_suspendCount++;
		}

		/// <summary>
		/// Take note that layout rebuilding has finished.
		/// </summary>
		/// <param name="count">Number of tab groups created meanwhile.</param>
		internal void EndSuspend(int count)
		{
			// The count passed in is added to the leaf total. For example, a rebuild that creates
			// three groups under a suspend adds 3 once, after the counter has been decremented.
			_suspendCount--;
			_leafCount += count;
		}

		/// <summary>
		/// Update the selected leaf to a visible node.
		/// </summary>
		internal void RefreshSelection()
		{
			// Same guards as RecoverAllVisible. A first group is created and selected only when
			// auto-select is on and no groups are left, for example after the last group has been
			// closed.
			if (!_recovering && !_initializing && !_disposing)
			{
				// Only if property is supported and there are no groups
				if (_autoSelectActive && _leafCount == 0)
				{
					// Make initial window visible 
					_rootSequence.MakeFirstVisible();
						
					TabLeaf which = GetFirstLeaf();
					SelectedLeaf = which;

					// Cause the Dirty property to indicate change
					if (_trackChanges)
						_dirty = true;
				}
			}
		}

		/// <summary>
		/// Runs only when no rebuild is suspended, because leaves created or removed during loading
		/// are accounted for separately. With propagate set, a removed group's children are removed
		/// depth first, so each leaf inside it decrements the count exactly once.
		/// </summary>
		internal void RemoveElement(TabNode node, bool propagate)
		{
			// Do not process while loading layout!
			if (_suspendCount == 0)
			{
				// If we removed the active leaf clear it!
				if (node == _activeLeaf)
					ActiveLeaf = null;

				// Remember whether a individual group or entire hierarchy removal
				if (node.IsLeaf)
				{
					// Then decrement the leaf count
					_leafCount--;

					// If the last group has just been removed
					if (_leafCount == 0 && _autoSelectActive)
					{
						// Make the property point to nothing!
						SelectedLeaf = null;
					}
				}
				else if (propagate)
				{
					// Can only be a sequence
					TabGroup sequence = node as TabGroup;
					
					// Call remove on all children
					for(int i=0; i<sequence.Count; i++)
						RemoveElement(sequence[i], propagate);
				}

				// Cause the Dirty property to indicate change
				if (_trackChanges)
					_dirty = true;
			}
		}

		/// <summary>
		/// Returns the first group in the sequence hierarchy.
		/// </summary>
		/// <param name="sequence">The start node.</param>
		/// <param name="forwards">Direction of search.</param>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		private TabLeaf FindLeaf(TabGroup sequence, bool forwards)
		{
			// Walk this sequence
			for(int i=sequence.Count, count=0; count<i; count++)
			{
				// Calculate direction we are searching
				int pos = (forwards ? count : sequence.Count - 1 - count);
				
				// Is this a node holding a window
				if (sequence[pos].IsLeaf)
					return sequence[pos] as TabLeaf;

				// Can only be a sequence
				TabLeaf leaf = FindLeaf(sequence[pos] as TabGroup, forwards);

				// Return leaf if located
				if (leaf != null)
					return leaf;
			}

			// Nothing found
			return null;
		}

		/// <summary>
		/// Returns the next group relative to one specified in the sequence hierarchy.
		/// </summary>
		/// <param name="sequence">The start node.</param>
		/// <param name="node">The relative node.</param>
		/// <param name="forwards">Direction of search.</param>
		/// <returns>TabLeaf instance if found; otherwise null.</returns>
		private TabLeaf FindLeaf(TabGroup sequence, TabNode node, bool forwards)
		{
			// Walk this sequence
			int i = sequence.Count;
			// The search resumes beside the given child and then climbs to the parent, so it
			// covers every leaf after (or before) the node in tree order. The root returns null
			// when nothing remains.
			int count = sequence.IndexOf(node);

			// Search forwards
			if (forwards)
			{
				// Calculate position to start search
				for(int pos = count + 1; pos<i; pos++)
				{
					// Is this a node holding a window
					if (sequence[pos].IsLeaf)
						return sequence[pos] as TabLeaf;

					// Can only be a sequence
					TabLeaf leaf = FindLeaf(sequence[pos] as TabGroup, forwards);

					// Return leaf if located
					if (leaf != null)
						return leaf;
				}
			}
			else
			{
				// Calculate position to start search
				for(int pos = count - 1; pos >= 0; pos--)
				{
					// Is this a node holding a window
					if (sequence[pos].IsLeaf)
						return sequence[pos] as TabLeaf;

					// Can only be a sequence
					TabLeaf leaf = FindLeaf(sequence[pos] as TabGroup, forwards);

					// Return leaf if located
					if (leaf != null)
						return leaf;
				}
			}
			
			// If still not found, recurse up tree to see if more siblings to search
			if (sequence.Parent != null)
				return FindLeaf(sequence.Parent as TabGroup, sequence, forwards);

			// Not found
			return null; 
		}

		/// <summary>
		/// Moves selection to an appropiate tab group.
		/// </summary>
		/// <param name="sequence">Sequence containing nodes.</param>
		/// <param name="node">Node to search from.</param>
		private void SelectNearestLeaf(TabGroup sequence, TabNode node)
		{
			// Walk this sequence
			int count = sequence.Count;
			// Leaves after the removed node are preferred to those before it, and then the search
			// climbs a level. If nothing is found anywhere, the selection is left unchanged.
			int index = sequence.IndexOf(node);
			
			// Search forwards for a group
			for(int pos = index + 1; pos < count; pos++)
			{
				// Is this a node holding a tab group
				if (sequence[pos].IsLeaf)
				{
					// Store node as selection!
					SelectedLeaf = sequence[pos] as TabLeaf;
					return;
				}

				// Search tree
				if (SelectFirstLeafIn(sequence[pos] as TabGroup, true))
					return;
			}
			
			// Search backwards for a group
			for(int pos = index - 1; pos >= 0; pos--)
			{
				// Is this a node holding a tab group
				if (sequence[pos].IsLeaf)
				{
					// Store node as selection!
					SelectedLeaf = sequence[pos] as TabLeaf;
					return;
				}

				// Search tree
				if (SelectFirstLeafIn(sequence[pos] as TabGroup, false))
					return;
			}
			
			// If still not found, recurse up tree to see if more siblings to search
			if (sequence.Parent != null)
				SelectNearestLeaf(sequence.Parent as TabGroup, sequence);
		}

		/// <summary>
		/// Search the elements of the sequence for a tabgroup to make selected.
		/// </summary>
		/// <param name="sequence">Sequence to search.</param>
		/// <param name="forwards">Direction of search.</param>
		/// <returns>True if a tab group was found and selected.</returns>
		private bool SelectFirstLeafIn(TabGroup sequence, bool forwards)
		{
			// Walk this sequence
			for(int i=sequence.Count, count=0; count<i; count++)
			{
				// Calculate direction we are searching
				int pos = (forwards ? count : sequence.Count - 1 - count);
				
				// Is this a node holding a window
				if (sequence[pos].IsLeaf)
				{
					// Store node as selection!
					SelectedLeaf = sequence[pos] as TabLeaf;
					return true;
				}

				// Recurse into each sequence element trying to find a window
				if (SelectFirstLeafIn(sequence[pos] as TabGroup, forwards))
					return true;
			}

			// Not found
			return false;
		}

		/// <summary>
		/// Every appearance change is broadcast from the root to the whole tree. Before the root
		/// exists, during construction, the broadcast is skipped.
		/// </summary>
		private void NotifyChange(TabNode.TabNodeChange change) 
		{
			// Inform the whole hierarchy through the root
			if (_rootSequence != null)
				_rootSequence.OnNodeChanged(change);
		}

		/// <summary>
		/// Gives each type of action a chance to process the key.
		/// </summary>
		/// <param name="shortcut">One of the Keys.</param>
		/// <returns>True if an action was processed using the key; otherwise false.</returns>
		private bool ProcessShortcut(Keys shortcut)
		{
			// Processed?
			bool processed = false;

			// Shortcuts need a selected group and are all ignored while DisableTabs is set. The
			// page-based actions also need a selected page.
			if (_selectedLeaf != null && !DisableTabs)
			{
				TabControl tabControl = _selectedLeaf.Control as TabControl;

				// Block if empty!
				if (tabControl.SelectedPage != null)
				{
					if (shortcut == _closeShortcut)
					{
						// The active leaf is cleared before each structural action so it cannot
						// keep pointing at a group the action removes or moves.
						if (ActiveLeaf != null)
							ActiveLeaf = null;

						_selectedLeaf.OnClosePage(_selectedLeaf, EventArgs.Empty);
						processed = true;
					}
					// Each shortcut is tested separately rather than with else-if, so if two
					// properties are given the same keys, both actions run.
					if (shortcut == _newTabShortcut)
					{
						_selectedLeaf.OnToggleSelected(_selectedLeaf, EventArgs.Empty);
						processed = true;
					}
					if (shortcut == _nextGroupShortcut)
					{
						if (ActiveLeaf != null)
							ActiveLeaf = null;
						_selectedLeaf.OnMoveNext(_selectedLeaf, EventArgs.Empty);
						processed = true;
					}
					if (shortcut == _prominentShortcut)
					{
						if (ActiveLeaf != null)
							ActiveLeaf = null;

						_selectedLeaf.OnMovePrevious(_selectedLeaf, EventArgs.Empty);
						processed = true;
					}

					// Must have more than one tab before these are usefull
					if (tabControl.Pages.Count > 1)
					{
						if (shortcut == _verticalGroupShortcut)
						{
							if (ActiveLeaf != null)
								ActiveLeaf = null;

							_selectedLeaf.MoveNodeAfter(_selectedLeaf, false);
							processed = true;
						}
						if (shortcut == _horizontalGroupShortcut)
						{
							if (ActiveLeaf != null)
								ActiveLeaf = null;

							_selectedLeaf.MoveNodeBefore(_selectedLeaf, false);
							processed = true;
						}
					}
				}

				// Always available!
				if (shortcut == _rebalanceShortcut)
				{
					if (ActiveLeaf != null)
						ActiveLeaf = null;

					_selectedLeaf.OnCloseAll(_selectedLeaf, EventArgs.Empty);
					processed = true;
				}
			}

			return processed;
		}

		/// <summary>
		/// Handle the request to move selection to the next tab.
		/// </summary>
		/// <returns>True if processed; otherwise false.</returns>
		private bool SelectNextTab()
		{
			// Current selection must have precedence
			if (_selectedLeaf == null)
				SelectFirstPath();
			else
			{
				// Have we moved past the current tab group?
				bool fNext = false;
				
				// Begin search from the current selection
				TabLeaf start = _selectedLeaf;
				TabLeaf current = start;
				// Walks the groups in tree order, wrapping from the last to the first, and stops
				// after a full circle. Empty groups are skipped.
				do
				{
					TabControl tabControl = current.Control as TabControl;
					
					// Only interested in non-empty tab groups
					if (tabControl.Pages.Count > 0)
					{
						// If we are looking for the next sibling!
						if (fNext)
						{
							// Select the first tab
							tabControl.SelectedIndex = 0;
							
							// Already the selected group?
							if (current == _selectedLeaf)
								break;

							// Mark as new selection
							SelectedLeaf = current;

							break;
						}
						else
						{
							// Do we match the last tab?
							if (tabControl.SelectedIndex < tabControl.Pages.Count - 1)
							{
								// Select the next tab
								tabControl.SelectedIndex++;
								break;
							}
						}
					}
					
					// Mark to start using first sibling encountered
					fNext = true;

					// Find the next group in the hierarchy
					current = GetNextLeaf(current);
					
					// Wrap around to start?
					if (current == null)
						current = GetFirstLeaf();
			
					// Check for single window
					if (current == start && tabControl.SelectedIndex > 0)
						tabControl.SelectedIndex = 0;
				}
				while(current != start); // Keep looking until back to where we started
			}
			return true;
		}

		/// <summary>
		/// Handle the request to move selection to the previous tab.
		/// </summary>
		/// <returns>True if processed; otherwise false.</returns>
		private bool SelectPreviousTab()
		{
			// Current selection must have precedence
			if (_selectedLeaf == null)
				SelectLastPath();
			else
			{
				// Have we moved past the current tab group?
				bool fPrevious = false;

				// Begin search from the current selection
				TabLeaf start = _selectedLeaf;
				TabLeaf current = start;

				// Mirror of SelectNextTab. It moves one tab backwards, otherwise to the last tab
				// of the previous non-empty group, wrapping from the first group to the last.
				do
				{
					TabControl tabControl = current.Control as TabControl;

					// Only interested in non-empty tab groups
					if (tabControl.Pages.Count > 0)
					{
						// If we are looking for the previous sibling!
						if (fPrevious)
						{
							// Select the last tab
							tabControl.SelectedIndex = tabControl.Pages.Count - 1;

							// Already the selected group?
							if (current == _selectedLeaf)
								break;

							// Mark as new selection
							SelectedLeaf = current;

							break;
						}
						else
						{
							// Do we match the first tab?
							if (tabControl.SelectedIndex > 0)
							{
								// Select the previous tab
								tabControl.SelectedIndex--;
								break;
							}
						}
					}

					// Mark to start using first sibling encountered
					fPrevious = true;

					// Find the previous group in the hierarchy
					current = GetPreviousLeaf(current);

					// Wrap around to end?
					if (current == null)
						current = GetLastLeaf();
				
					// Check for single window
					if (current == start && tabControl.SelectedIndex == 0)
						tabControl.SelectedIndex = tabControl.Pages.Count - 1;
				}
				while(current != start); // Keep looking until back to where we started
			}
			return true;		
		}

		/// <summary>
		/// Select the first tab group and its first page.
		/// </summary>
		private void SelectFirstPath()
		{
			// Locate a group
			SelectedLeaf = GetFirstLeaf();

			// Select first page in the group
			if (_selectedLeaf != null)
			{
				// Ensure the group is not empty
				if (_selectedLeaf.Pages.Count > 0)
				{
					_selectedLeaf.Pages[0].Selected = true;
				}
			}
		}

		/// <summary>
		/// Select the last tab group and its last page.
		/// </summary>
		private void SelectLastPath()
		{
			// Locate a group
			SelectedLeaf = GetLastLeaf();
			
			// Select last page in the group
			if (_selectedLeaf != null)
			{
				// Ensure the group is not empty
				if (_selectedLeaf.Pages.Count > 0)
				{
					_selectedLeaf.Pages[_selectedLeaf.Pages.Count - 1].Selected = true;
				}
			}
		}

		/// <summary>
		/// Called when a tab control changes its selected page.
		/// </summary>
		/// <param name="tabControl">Source for the event.</param>
		/// <param name="oldPage">Previously selected page.</param>
		/// <param name="newPage">Newly selected page.</param>
		private void OnTabSelectionChanged(TabControl tabControl, TabPage oldPage, TabPage newPage)
		{
			UpdateSelectedItem();
		}

		/// <summary>
		/// Update the SelectedItem property.
		/// </summary>
		private void UpdateSelectedItem()
		{
			// Ignore while updates are suspended
			if (_selectionUpdateCount == 0)
			{
				// The selected page is null when no group is selected or the group has no selected
				// index. Subscribers hear only about real changes.
				TabPage page = null;

				// Get hold of the selected leaf
				TabLeaf leaf = SelectedLeaf;
				
				// Did we locate one?
				if (leaf != null)
				{
					TabControl tabControl = leaf.Control as TabControl;
					
					// Only interested if selection has been made
					if (tabControl.SelectedIndex != -1)
						page = tabControl.Pages[tabControl.SelectedIndex];
				}

				// Did selection change?
				if (_selectedItem != page)
				{
					// Remember for next time
					_selectedItem = page;

					// Let anyone interested know about the change!
					OnSelectedPageChanged(_selectedItem);
				}
			}
		}

		/// <summary>
		/// Holds an arbitrary object for a drop operation.
		/// </summary>
		public class TagHolder
		{
			/// <summary>
			/// Lets drop handlers pass back any object, including null.
			/// </summary>
			private object _tag;

			public TagHolder()
			{
				_tag = null;
			}

			public TagHolder(object tag)
			{
				_tag = tag;
			}

			public object Tag
			{
				get { return _tag; }
				set { _tag = value; }
			}
		}

		public delegate void TabCreatingHandler(TabbedGroupsControl tabbedGroups, TabControlTypeSetting e);
		public delegate void TabAddedHandler(TabbedGroupsControl tabbedGroups, TabControl tabControl);
		public delegate void TabRemovedHandler(TabbedGroupsControl tabbedGroups, TabControl tabControl);
		public delegate void SequenceChangingHandler(TabbedGroupsControl tabbedGroups, TabEventArgs e);
		public delegate void SequenceChangedHandler(TabbedGroupsControl tabbedGroups, TabContextMenuEventArgs e);
		public delegate void CustomDataSavingHandler(TabbedGroupsControl tabbedGroups, System.Xml.XmlTextWriter xmlOut);
		public delegate void CustomDataLoadingHandler(TabbedGroupsControl tabbedGroups, System.Xml.XmlTextReader xmlIn);
		public delegate void TabGroupChangedHandler(TabbedGroupsControl tabbedGroups, TabWriteEventArgs e);
		public delegate void TabGroupSelectedHandler(TabbedGroupsControl tabbedGroups, TabReadEventArgs e);
		public delegate bool TabDragHandler(TabbedGroupsControl tabbedGroups, TabLeaf leaf, TabControl tabControl, DragEventArgs e);
		public delegate void TabDropHandler(TabbedGroupsControl tabbedGroups, TabLeaf leaf, TabControl tabControl, TabbedGroupsControl.TagHolder tagHolder);
		public delegate void TabDragEnterHandler(TabbedGroupsControl tabbedGroups, TabLeaf leaf, TabControl tabControl, object data);
		public delegate void TabDragLeaveHandler(TabbedGroupsControl tabbedGroups, TabLeaf leaf, TabControl tabControl, DragEventArgs e);
		public delegate void SelectedPageChangedHandler(TabbedGroupsControl tabbedGroups, TabPage page);
		public delegate void SequenceHandler(TabbedGroupsControl tabbedGroups, TabGroup sequence);
		public delegate void SequenceClosingHandler(TabbedGroupsControl tabbedGroups, TabGroup sequence, CancelEventArgs e);
	}
}

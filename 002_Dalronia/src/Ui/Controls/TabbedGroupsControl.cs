using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.ComponentModel.Design.Serialization;
using System.Threading;
using System.Globalization;
using Crownwood.DotNetMagic.Painting;

namespace Ui.Controls
{
	/// <summary>
	/// Provides a general purpose view manager.
	/// </summary>
	[ToolboxBitmap(typeof(TabbedGroupsControl))]
	internal class TabbedGroupsControl : UserControl, ISupportInitialize
	{
		public TabbedGroupsControl() : this( VisualStyle.Office2007Blue )
		{
		}

		public TabbedGroupsControl(VisualStyle style)
		{
			InternalConstruct( style );
		}

		private void InternalConstruct(VisualStyle style)
		{
			ControlSetup.EnsureInitialized();
			SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			
			// Default values
			AllowDrop = true;
			visualStyle = style;
			// The resolved style is kept in step with visualStyle here and in the Style setter.
			resolvedStyle = SplitterStyleResolver.Resolve( style );
			leafCount = 0;
			rebalancing = false;
			initializing = false;
			isDisposing = false;
			silentCount = 0;
			refreshCount = 0;
			selectedTab = null;
			shape = TabDragStyle.Squares;
		
			// The root must exist before the Reset calls below, because they go through setters
			// that call ApplyChange, Reposition or ClearFocus on it.
			rootSequence = new TabGroupContainer( this );

			// Every default is applied through its public setter, so each one raises the same
			// changes a caller's assignment would.
			ResetActiveGroup();
			ResetActiveIndex();
			ResetBackgroundColor();
			ResetTabBorderColor();
			ResetTabHighlightColor();
			ResetAllowNesting();
			ResetShowCloseButtons();
			ResetDisableShortcuts();
			ResetVisibleTabs();
			ResetTabSpacing();
			ResetTabPadding();
			ResetFocusedGroup();
			ResetReactivateOnRemove();
			// With no leaves yet, FirstLeaf returns null and the FocusedGroup setter refuses it,
			// so this leaves focus empty.
			ResetAutoActivate();
			ResetCloseText();
			ResetProminentText();
			ResetRebalanceText();
			ResetMovePreviousText();
			ResetMoveNextText();
			ResetNewVerticalText();
			ResetNewHorizontalText();
			ResetCloseShortcut();
			ResetProminentShortcut();
			ResetRebalanceShortcut();
			ResetPreviousGroupShortcut();
			ResetNextGroupShortcut();
			ResetNewVerticalShortcut();
			ResetNewHorizontalShortcut();
			ResetImageList();
			ResetTabDisplayMode();
			ResetAllowDragging();
			ResetTrackChanges();
			ResetIsDirty();
			ResetUseSingleLine();
			ResetPassKeysThrough();
			ResetShowHeaders();
			ResetDefaultPageType();
			ResetHotkeyPrefix();
			ResetLightScheme();
			ResetLightEnhancedScheme();
			ResetDarkEnhancedScheme();
			ResetStandardStyle();
			ResetEnhancedStyle();
			ResetEnhancedDarkStyle();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{	
			// Set before the sequence is disposed, so that removals during teardown do not
			// rebalance or refocus.
			isDisposing = true;
			
			if (disposing && RootSequence != null)
			{
				// Will remove all event handlers from the RootSequence 
				rootSequence.Dispose();
				rootSequence = null;
			}
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets or sets the visual style to use when drawing the control.
		/// </summary>
		[DefaultValue(typeof(VisualStyle), "Office2007Blue"), Category("TabbedGroups")]
		public VisualStyle Style 
		{
			get { return visualStyle; }
			set 
			{ 
				if (visualStyle != value)
				{
					visualStyle = value;
					resolvedStyle = SplitterStyleResolver.Resolve( value );
					ApplyChange( TabChangeKind.Style );
				}
			}
		}
		
		/// <summary>
		/// Resets Style to its default value
		/// </summary>
		public void ResetStyle()
		{
			Style = VisualStyle.Office2007Blue;
		}
		
		/// <summary>
		/// Gets or sets the drag style.
		/// </summary>
		[DefaultValue(typeof(TabDragStyle), "Squares"), Category("TabbedGroups")]
		public TabDragStyle Shape 
		{
			get { return shape; }
			set { shape = value; }
		}

		/// <summary>
		/// Resets Shape to its default value
		/// </summary>
		public void ResetShape()
		{
			Shape = TabDragStyle.Squares;
		}
		
		/// <summary>
		/// Gets or sets the theme used for groups that are not focused.
		/// </summary>
		[DefaultValue(typeof(ThemeMode), "SoftWhite"), Category("TabbedGroups")]
		public ThemeMode LightScheme 
		{
			get { return lightScheme; }
			set 
			{ 
				if (lightScheme != value)
				{
					lightScheme = value;
					ApplyChange( TabChangeKind.Appearance );
				}
			}
		}
		
		/// <summary>
		/// Resets LightScheme to its default value
		/// </summary>
		public void ResetLightScheme()
		{
			LightScheme = ThemeMode.SoftWhite;
		}
		
		/// <summary>
		/// Gets or sets the theme used for the focused group.
		/// </summary>
		[DefaultValue(typeof(ThemeMode), "SoftEnhanced"), Category("TabbedGroups")]
		public ThemeMode LightEnhancedScheme 
		{
			get { return lightEnhancedScheme; }
			set 
			{ 
				if (lightEnhancedScheme != value)
				{
					lightEnhancedScheme = value;
					ApplyChange( TabChangeKind.Appearance );
				}
			}
		}
		
		/// <summary>
		/// Resets LightEnhancedScheme to its default value
		/// </summary>
		public void ResetLightEnhancedScheme()
		{
			LightEnhancedScheme = ThemeMode.SoftEnhanced;
		}
		
		[DefaultValue(typeof(ThemeMode), "DarkEnhanced"), Category("TabbedGroups")]
		public ThemeMode DarkEnhancedScheme 
		{
			get { return darkEnhancedScheme; }
			set 
			{ 
				if (darkEnhancedScheme != value)
				{
					darkEnhancedScheme = value;
					ApplyChange( TabChangeKind.Appearance );
				}
			}
		}
		
		/// <summary>
		/// Resets DarkEnhancedScheme to its default value
		/// </summary>
		public void ResetDarkEnhancedScheme()
		{
			DarkEnhancedScheme = ThemeMode.DarkEnhanced;
		}
		
		/// <summary>
		/// Gets or sets the style used for groups that are not focused.
		/// </summary>
		[DefaultValue(typeof(OfficeStyle), "Standard"), Category("TabbedGroups")]
		public OfficeStyle StandardStyle 
		{
			get { return standardStyle; }
			set 
			{ 
				if (standardStyle != value)
				{
					standardStyle = value;
					ApplyChange( TabChangeKind.OfficeStyle );
				}
			}
		}
		
		/// <summary>
		/// Resets StandardStyle to its default value
		/// </summary>
		public void ResetStandardStyle()
		{
			StandardStyle = OfficeStyle.Standard;
		}
		
		/// <summary>
		/// Gets or sets the style used for the focused group.
		/// </summary>
		[DefaultValue(typeof(OfficeStyle), "Enhanced"), Category("TabbedGroups")]
		public OfficeStyle EnhancedStyle 
		{
			get { return enhancedStyle; }
			set 
			{ 
				if (enhancedStyle != value)
				{
					enhancedStyle = value;
					ApplyChange( TabChangeKind.OfficeStyle );
				}
			}
		}
		
		/// <summary>
		/// Resets EnhancedStyle to its default value
		/// </summary>
		public void ResetEnhancedStyle()
		{
			EnhancedStyle = OfficeStyle.Enhanced;
		}
		
		[DefaultValue(typeof(OfficeStyle), "EnhancedDark"), Category("TabbedGroups")]
		public OfficeStyle EnhancedDarkStyle 
		{
			get { return enhancedDarkStyle; }
			set 
			{ 
				if (enhancedDarkStyle != value)
				{
					enhancedDarkStyle = value;
					ApplyChange( TabChangeKind.OfficeStyle );
				}
			}
		}
		
		/// <summary>
		/// Resets EnhancedDarkStyle to its default value
		/// </summary>
		public void ResetEnhancedDarkStyle()
		{
			EnhancedDarkStyle = OfficeStyle.EnhancedDark;
		}
		
		/// <summary>
		/// Gets or sets the root sequence of the control.
		/// </summary>
		[Browsable(false)]
		public TabGroupContainer RootSequence 
		{
			get { return rootSequence; }
			set
			{
				if (value != null)
				{
					// Insure it is empty
					if (value.Count > 0)
						throw new ApplicationException("New RootSequence must be empty");

					if (rootSequence != null)
					{
						// Rebalancing is raised for the duration of Clear so that removals do not
						// trigger Rebalance or automatic focus part way through. A flag already
						// set by a caller is left alone.
						bool currentRaise = rebalancing;
						if (!currentRaise)
							rebalancing = true;
						
						rootSequence.Clear();
						
						if (!currentRaise)
							rebalancing = false;
					}
					
					rootSequence = value;
					// The new root must lay itself out, because it was created outside the
					// control's layout pass.
					rootSequence.Reposition();
				}
			}
		}

		/// <summary>
		/// Gets or sets the direction the top level sequence is displayed.
		/// </summary>
		[DefaultValue(typeof(TabOrientation), "Horizontal"), Category("TabbedGroups")]
		public TabOrientation Orientation
		{
			get { return rootSequence.Direction; }
			set { rootSequence.Direction = value; }
		}
		
		/// <summary>
		/// Resets Orientation to its default value
		/// </summary>
		public void ResetOrientation()
		{
			Orientation = TabOrientation.Horizontal;
		}
		
		[DefaultValue(-1), Category("TabbedGroups")]
		public int ActiveIndex
		{
			get { return activeIndex; }
			set 
			{ 
				if (activeIndex != value)
				{
					activeIndex = value;
					ApplyChange( TabChangeKind.ActiveIndex );
				}
			}
		}
		
		/// <summary>
		/// Resets ActiveIndex to its default value
		/// </summary>
		public void ResetActiveIndex()
		{
			ActiveIndex = -1;
		}

		/// <summary>
		/// Gets or sets the background color of the tabs.
		/// </summary>
		[Category("TabbedGroups")]
		public Color TabBackgroundColor
		{
			get { return tabBackgroundColor; }
			set
			{
				if ( !tabBackgroundColor.Equals( value ) )
				{
					tabBackgroundColor = value;
					ApplyChange( TabChangeKind.BackgroundColor );
				}
			}
		}
		
		/// <summary>
		/// Returns whether the TabBackgroundColor property should be persisted.
		/// </summary>
		protected bool ShouldSerializeTabBackgroundColor()
		{
			// The default follows the control's BackColor, so the value is persisted only when it
			// differs from BackColor at design time.
			return (tabBackgroundColor != BackColor);
		}

		/// <summary>
		/// Resets TabBackgroundColor to its default value
		/// </summary>
		public void ResetBackgroundColor()
		{
			TabBackgroundColor = BackColor;
		}

		/// <summary>
		/// Gets or sets the border color of the tabs.
		/// </summary>
		[Category("TabbedGroups")]
		public Color TabBorderColor
		{
			get { return tabBorderColor; }
			set
			{
				if ( !tabBorderColor.Equals( value ) )
				{
					tabBorderColor = value;
					ApplyChange( TabChangeKind.ShadowColor );
				}
			}
		}
		
		/// <summary>
		/// Returns whether the TabBorderColor property should be persisted.
		/// </summary>
		protected bool ShouldSerializeTabBorderColor()
		{
			return (TabBorderColor != SystemColors.ControlDark);
		}

		/// <summary>
		/// Resets TabBorderColor to its default value
		/// </summary>
		public void ResetTabBorderColor()
		{
			TabBorderColor = SystemColors.ControlDark;
		}

		/// <summary>
		/// Gets or sets the highlight color of the tabs.
		/// </summary>
		[Category("TabbedGroups")]
		public Color TabHighlightColor
		{
			get { return tabHighlightColor; }
			set
			{
				if ( !tabHighlightColor.Equals( value ) )
				{
					tabHighlightColor = value;
					ApplyChange( TabChangeKind.HilightColor );
				}
			}
		}
		
		/// <summary>
		/// Returns whether the TabHighlightColor property should be persisted.
		/// </summary>
		protected bool ShouldSerializeTabHighlightColor()
		{
			return (TabHighlightColor != SystemColors.ControlLight);
		}

		/// <summary>
		/// Resets TabHighlightColor to its default value
		/// </summary>
		public void ResetTabHighlightColor()
		{
			TabHighlightColor = SystemColors.ControlLight;
		}

		[DefaultValue(false), Category("TabbedGroups")]
		public bool ShowCloseButtons
		{
			get { return showCloseButtons; }
			set { showCloseButtons = value; }
		}
		
		/// <summary>
		/// Resets ShowCloseButtons to its default value
		/// </summary>
		public void ResetShowCloseButtons()
		{
			ShowCloseButtons = false;
		}

		/// <summary>
		/// Gets or sets whether keyboard shortcuts are ignored.
		/// </summary>
		[DefaultValue(false), Category("TabbedGroups")]
		public bool DisableShortcuts
		{
			get { return disableShortcuts; }
			set { disableShortcuts = value; }
		}
		
		/// <summary>
		/// Resets DisableShortcuts to its default value
		/// </summary>
		public void ResetDisableShortcuts()
		{
			DisableShortcuts = false;
		}
		
		[Browsable(false)]
		public TabLeaf ActiveGroup
		{
			get { return activeGroup; }
			set 
			{ 
				if (activeGroup != value)
				{
					activeGroup = value;
				
					// A change of prominent group counts as a layout change when tracking is on.
					// Setting the field directly skips the ModifiedChanged event.
					if (trackChanges)
						dirty = true;

					ApplyChange( TabChangeKind.ActiveGroup );

					// Fire event for public consumption
					OnSelectedPageChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Resets ActiveGroup to its default value
		/// </summary>
		public void ResetActiveGroup()
		{
			ActiveGroup = null;
		}

		[DefaultValue(false), Category("TabbedGroups")]
		public bool ShowHeaders 
		{
			get { return showHeaders; }
			set
			{
				if (showHeaders != value)
				{
					showHeaders = value;

					// Headers only affect layout while a group is prominent, so a reposition
					// happens only then.
					if (ActiveGroup != null)
					{
						if (trackChanges)
							dirty = true;

						rootSequence.Reposition();
					}
				}
			}
		}
		
		/// <summary>
		/// Resets ShowHeaders to its default value
		/// </summary>
		public void ResetShowHeaders()
		{
			ShowHeaders = false;
		}
		
		[DefaultValue(true), Category("TabbedGroups")]
		public bool AllowNesting
		{
			get { return allowNesting; }
			set { allowNesting = value; }
		}
		
		/// <summary>
		/// Resets AllowNesting to its default value
		/// </summary>
		public void ResetAllowNesting()
		{
			AllowNesting = true;
		}
		
		[DefaultValue(typeof(TabVisibility), "All"), Category("TabbedGroups")]
		public TabVisibility VisibleTabs
		{
			get { return visibleTabs; }
			set { visibleTabs = value; }
		}

		/// <summary>
		/// Resets VisibleTabs to its default value
		/// </summary>
		public void ResetVisibleTabs()
		{
			VisibleTabs = TabVisibility.All;
		}

		/// <summary>
		/// Gets or sets the default Type to use when creating new pages.
		/// </summary>
		[DefaultValue(null), Browsable(false)]
		public Type DefaultPageType
		{
			get { return defaultPageType; }
			set { defaultPageType = value;	}
		}
		
		/// <summary>
		/// Resets DefaultPageType to its default value
		/// </summary>
		public void ResetDefaultPageType()
		{
			DefaultPageType = null;
		}

		[DefaultValue(4), Category("TabbedGroups")]
		public int TabSpacing
		{
			get { return tabSpacing; }
			set 
			{ 
				if (tabSpacing != value)
				{
					tabSpacing = value;
					ApplyChange( TabChangeKind.Spacing );
				}
			}
		}
		
		/// <summary>
		/// Resets TabSpacing to its default value
		/// </summary>
		public void ResetTabSpacing()
		{
			TabSpacing = 4;
		}
		
		[DefaultValue(4), Category("TabbedGroups")]
		public int TabPadding
		{
			get { return tabPadding; }
			set 
			{ 
				if (tabPadding != value)
				{
					tabPadding = value;
					ApplyChange( TabChangeKind.Spacing );
				}
			}
		}
		
		/// <summary>
		/// Resets TabPadding to its default value
		/// </summary>
		public void ResetTabPadding()
		{
			TabPadding = 4;
		}
		
		/// <summary>
		/// Gets or set the text used for the close menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("&Close"), Localizable(true)]
		public string CloseText
		{
			get { return closeText; }
			set { closeText = value; }
		}
		
		/// <summary>
		/// Resets CloseText to its default value
		/// </summary>
		public void ResetCloseText()
		{
			CloseText = "&Close";
		}
		
		/// <summary>
		/// Gets or set the text used for the prominent menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("Pro&minent"), Localizable(true)]
		public string ProminentText
		{
			get { return prominentText; }
			set { prominentText = value; }
		}
		
		/// <summary>
		/// Resets ProminentText to its default value
		/// </summary>
		public void ResetProminentText()
		{
			ProminentText = "Pro&minent";
		}
		
		/// <summary>
		/// Gets or set the text used for the rebalance menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("&Rebalance"), Localizable(true)]
		public string RebalanceText
		{
			get { return rebalanceText; }
			set { rebalanceText = value; }
		}
		
		/// <summary>
		/// Resets RebalanceText to its default value
		/// </summary>
		public void ResetRebalanceText()
		{
			RebalanceText = "&Rebalance";
		}
		
		/// <summary>
		/// Gets or set the text used for the previous group menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("Move to &Previous Tab Group"), Localizable(true)]
		public string MovePreviousText
		{
			get { return movePreviousText; }
			set { movePreviousText = value; }
		}
		
		/// <summary>
		/// Resets MovePreviousText to its default value
		/// </summary>
		public void ResetMovePreviousText()
		{
			MovePreviousText = "Move to &Previous Tab Group";
		}
		
		/// <summary>
		/// Gets or set the text used for the next group menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("Move to &Next Tab Group"), Localizable(true)]
		public string MoveNextText
		{
			get { return moveNextText; }
			set { moveNextText = value; }
		}
		
		/// <summary>
		/// Resets MoveNextText to its default value
		/// </summary>
		public void ResetMoveNextText()
		{
			MoveNextText = "Move to &Next Tab Group";
		}
		
		/// <summary>
		/// Gets or set the text used for the create vertical group menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("New &Vertical Tab Group"), Localizable(true)]
		public string NewVerticalText
		{
			get { return newVerticalText; }
			set { newVerticalText = value; }
		}
		
		/// <summary>
		/// Resets NewVerticalText to its default value
		/// </summary>
		public void ResetNewVerticalText()
		{
			NewVerticalText = "New &Vertical Tab Group";
		}
		
		/// <summary>
		/// Gets or set the text used for the create horizontal group menu entry text.
		/// </summary>
		[Category("Text String"), DefaultValue("New &Horizontal Tab Group"), Localizable(true)]
		public string NewHorizontalText
		{
			get { return newHorizontalText; }
			set { newHorizontalText = value; }
		}
		
		/// <summary>
		/// Resets NewHorizontalText to its default value
		/// </summary>
		public void ResetNewHorizontalText()
		{
			NewHorizontalText = "New &Horizontal Tab Group";
		}

		/// <summary>
		/// Gets or sets the keyboard shortcut for closing the page.
		/// </summary>
		[Category("Shortcuts")]
		public Keys CloseShortcut
		{
			get { return closeShortcut; }
			set { closeShortcut = value; }
		}

		/// <summary>
		/// Returns whether the CloseShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializeCloseShortcut()
		{
			return !this.closeShortcut.Equals(Keys.C | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets CloseShortcut to its default value
		/// </summary>
		public void ResetCloseShortcut()
		{
			CloseShortcut = Keys.C | Keys.Shift | Keys.Control;
		}
		
		/// <summary>
		/// Gets or sets the keyboard shortcut for making the group prominent.
		/// </summary>
		[Category("Shortcuts")]
		public Keys ProminentShortcut
		{
			get { return prominentShortcut; }
			set { prominentShortcut = value; }
		}

		/// <summary>
		/// Returns whether the ProminentShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializeProminentShortcut()
		{
			return !this.prominentShortcut.Equals(Keys.T | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets ProminentShortcut to its default value
		/// </summary>
		public void ResetProminentShortcut()
		{
			ProminentShortcut = Keys.T | Keys.Shift | Keys.Control;
		}
		
		/// <summary>
		/// Gets or sets the keyboard shortcut for rebalancing the groups.
		/// </summary>
		[Category("Shortcuts")]
		public Keys RebalanceShortcut
		{
			get { return rebalanceShortcut; }
			set { rebalanceShortcut = value; }
		}

		/// <summary>
		/// Returns whether the RebalanceShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializeRebalanceShortcut()
		{
			return !this.rebalanceShortcut.Equals(Keys.R | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets RebalanceShortcut to its default value
		/// </summary>
		public void ResetRebalanceShortcut()
		{
			RebalanceShortcut = Keys.R | Keys.Shift | Keys.Control;
		}
		
		/// <summary>
		/// Gets or sets the keyboard shortcut for moving the page into the previous group.
		/// </summary>
		[Category("Shortcuts")]
		public Keys PreviousGroupShortcut
		{
			get { return previousGroupShortcut; }
			set { previousGroupShortcut = value; }
		}

		/// <summary>
		/// Returns whether the PreviousGroupShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializePreviousGroupShortcut()
		{
			return !this.previousGroupShortcut.Equals(Keys.P | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets PreviousGroupShortcut to its default value
		/// </summary>
		public void ResetPreviousGroupShortcut()
		{
			PreviousGroupShortcut = Keys.P | Keys.Shift | Keys.Control;
		}
		
		/// <summary>
		/// Gets or sets the keyboard shortcut for moving the page into the next group.
		/// </summary>
		[Category("Shortcuts")]
		public Keys NextGroupShortcut
		{
			get { return nextGroupShortcut; }
			set { nextGroupShortcut = value; }
		}

		/// <summary>
		/// Returns whether the NextGroupShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializeNextGroupShortcut()
		{
			return !this.nextGroupShortcut.Equals(Keys.N | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets NextGroupShortcut to its default value
		/// </summary>
		public void ResetNextGroupShortcut()
		{
			NextGroupShortcut = Keys.N | Keys.Shift | Keys.Control;
		}
		
		/// <summary>
		/// Gets or sets the keyboard shortcut for creating a new vertical group.
		/// </summary>
		[Category("Shortcuts")]
		public Keys NewVerticalShortcut
		{
			get { return newVerticalShortcut; }
			set { newVerticalShortcut = value; }
		}

		/// <summary>
		/// Returns whether the NewVerticalShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializeNewVerticalShortcut()
		{
			return !this.newVerticalShortcut.Equals(Keys.V | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets NewVerticalShortcut to its default value
		/// </summary>
		public void ResetNewVerticalShortcut()
		{
			NewVerticalShortcut = Keys.V | Keys.Shift | Keys.Control;
		}
		
		/// <summary>
		/// Gets or sets the keyboard shortcut for creating a new horizontal group.
		/// </summary>
		[Category("Shortcuts")]
		public Keys NewHorizontalShortcut
		{
			get { return newHorizontalShortcut; }
			set { newHorizontalShortcut = value; }
		}

		/// <summary>
		/// Returns whether the NewHorizontalShortcut property should be persisted.
		/// </summary>
		protected bool ShouldSerializeNewHorizontalShortcut()
		{
			return !this.newHorizontalShortcut.Equals(Keys.H | Keys.Shift | Keys.Control);
		}

		/// <summary>
		/// Resets NewHorizontalShortcut to its default value
		/// </summary>
		public void ResetNewHorizontalShortcut()
		{
			NewHorizontalShortcut = Keys.H | Keys.Shift | Keys.Control;
		}

		/// <summary>
		/// Gets or sets the ImageList to use for the default image indices.
		/// </summary>
		[Category("TabbedGroups")]
		public ImageList ImageList
		{
			get { return imageList; }
			set
			{
				if (imageList != value)
				{
					// The change is applied once before the new list is stored and once after with
					// a forced refresh. Tabs can then release the old list and redraw with the new
					// one.
					ApplyChange( TabChangeKind.ImageList );
					imageList = value;
					ApplyChange( TabChangeKind.ForceRefresh );
				}
			}
		}

		/// <summary>
		/// Returns whether the ImageList property should be persisted.
		/// </summary>
		protected bool ShouldSerializeImageList()
		{
			return (imageList != null);
		}

		/// <summary>
		/// Reset the ImageList property to its default value
		/// </summary>
		public void ResetImageList()
		{
			ImageList = null;
		}

		/// <summary>
		/// Gets or sets how the tab buttons of the groups are shown.
		/// </summary>
		[Category("TabbedGroups"), DefaultValue(typeof(SequenceDisplay), "ShowAll")]
		public SequenceDisplay TabDisplayMode
		{
			get { return tabDisplayMode; }
			set 
			{ 
				if (tabDisplayMode != value)
				{
					tabDisplayMode = value;
					ApplyChange( TabChangeKind.TabDisplayMode );
				}
			}
		}
		
		/// <summary>
		/// Resets TabDisplayMode to its default value
		/// </summary>
		public void ResetTabDisplayMode()
		{
			TabDisplayMode = SequenceDisplay.ShowAll;
		}
				
		/// <summary>
		/// Gets or sets the method used to display accelerator hotkeys on the page tab.
		/// </summary>
		[Category("TabbedGroups"), DefaultValue(typeof(HotkeyPrefix), "Show")]
		public HotkeyPrefix HotkeyPrefix 
		{
			get { return hotkeyPrefix; }
			set 
			{ 
				if (hotkeyPrefix != value)
				{
					hotkeyPrefix = value;
					ApplyChange( TabChangeKind.HotkeyPrefix );
				}
			}
		}
		
		/// <summary>
		/// Resets HotkeyPrefix to its default value
		/// </summary>
		public void ResetHotkeyPrefix()
		{
			HotkeyPrefix = HotkeyPrefix.Show;
		}
		
		[Category("TabbedGroups"), DefaultValue(true)]
		public bool AllowDragging 
		{
			get { return allowDragging; }
			set { allowDragging = value; }
		}
		
		/// <summary>
		/// Resets AllowDragging to its default value
		/// </summary>
		public void ResetAllowDragging()
		{
			AllowDragging = true;
		}
		
		/// <summary>
		/// Gets or sets whether the layout has been changed and not yet saved.
		/// </summary>
		[Category("TabbedGroups")]
		public bool IsDirty
		{
			get { return dirty; }
			set 
			{ 
				if (dirty != value)
				{
					dirty = value;

					// Fire event for public consumption
					OnModifiedChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Returns whether the IsDirty property should be persisted.
		/// </summary>
		protected bool ShouldSerializeIsDirty()
		{
			// The dirty state is runtime only and is never persisted by the designer.
			return false;
		}
		
		/// <summary>
		/// Resets IsDirty to its default value
		/// </summary>
		public void ResetIsDirty()
		{
			IsDirty = false;
		}
		
		[Category("TabbedGroups")]
		[DefaultValue(false)]
		public bool UseSingleLine
		{
			get { return useSingleLine; }
			set { useSingleLine = value; }
		}
		
		/// <summary>
		/// Resets UseSingleLine to its default value
		/// </summary>
		public void ResetUseSingleLine()
		{
			UseSingleLine = false;
		}

		/// <summary>
		/// Gets or sets whether keys are passed through without shortcut processing.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(false)]
		public bool PassKeysThrough
		{
			get { return passKeysThrough; }
			set { passKeysThrough = value; }
		}
		
		/// <summary>
		/// Resets PassKeysThrough to its default value
		/// </summary>
		public void ResetPassKeysThrough()
		{
			PassKeysThrough = false;
		}
		
		/// <summary>
		/// Gets or sets whether changes to the layout mark the control as dirty.
		/// </summary>
		[Category("TabbedGroups")]
		[DefaultValue(true)]
		public bool TrackChanges
		{
			get { return trackChanges; }
			set { trackChanges = value; }
		}
		
		/// <summary>
		/// Resets TrackChanges to its default value
		/// </summary>
		public void ResetTrackChanges()
		{
			TrackChanges = true;
		}

		/// <summary>
		/// Gets or sets the leaf that has the focus.
		/// </summary>
		[Category("TabbedGroups")]
		public TabLeaf FocusedGroup
		{
			get { return focusedGroup; }
			set 
			{ 
				if (focusedGroup != value)
				{
					// Refuse to exist in a state where there is no focused leaf
					if ((autoActivate) && (value == null))
						return;

					if (trackChanges)
						dirty = true;

					// Was there an existing focused leaf?
					if (focusedGroup != null)
					{
						// Mark as not-selected
						if (focusedGroup.ContentControlView != null)
						{
							TabStripPanel current = focusedGroup.ContentControlView as TabStripPanel;
							current.BoldSelected = false;
							current.OfficeThemeProperty = LightScheme;
							current.OfficeStyleProperty = StandardStyle;
						}
						
						focusedGroup = null;
					}

					if (value != null)
					{
						TabStripPanel current = value.ContentControlView as TabStripPanel;
						// Mark as being selected
						current.BoldSelected = true;

						// Change back colors to match the new state
						if (current.TabPages.Count > 0)
						{
							current.OfficeThemeProperty = LightEnhancedScheme;
							current.OfficeStyleProperty = EnhancedStyle;
						}

						focusedGroup = value;
					}

					// Need to update the sequence if the display depends on the focused leaf
					if (tabDisplayMode == SequenceDisplay.ShowActiveLeaf || tabDisplayMode == SequenceDisplay.ShowActiveAndMouseOver)
						ApplyChange( TabChangeKind.TabDisplayMode );

					// Fire event for public consumption
					OnActiveLeafChanged(EventArgs.Empty);
					// This runs after the focus event, so SelectedTabChanged fires after
					// ActiveLeafChanged and reflects the new leaf's selected page.
					UpdateSelectedTab();
				}
			}
		}

		/// <summary>
		/// Returns whether the FocusedGroup property should be persisted.
		/// </summary>
		protected bool ShouldSerializeFocusedGroup()
		{
			// Focus refers to runtime leaves and is never persisted by the designer.
			return false;
		}

		/// <summary>
		/// Resets FocusedGroup to its default value
		/// </summary>
		public void ResetFocusedGroup()
		{
			FocusedGroup = null;
		}

		/// <summary>
		/// Gets the page within the focused leaf that is selected.
		/// </summary>
		[Category("TabbedGroups")]
		public DocumentTab SelectedTab
		{
			get { return selectedTab; }
		}
		
		/// <summary>
		/// Gets or sets whether a leaf is always kept focused.
		/// </summary>
		[Category("TabbedGroups")]
		public bool AutoActivate
		{
			get { return autoActivate; }
			set 
			{ 
				if (autoActivate != value)
				{
					autoActivate = value;
					
					if (autoActivate)
					{
						// Focus is forced onto the first leaf only when leafCount is zero. That is
						// the same condition ActivateFirstLeafIfTracking uses.
						if (leafCount == 0)
						{
							// Pretend we have no current focus
							rootSequence.ClearFocus();
							
							// Select the first leaf
							FocusedGroup = FirstLeaf();

							if (trackChanges)
								dirty = true;
						}
					}
					else
					{
						// Turning AutoActivate off rebalances existing leaves only when
						// ReactivateOnRemove is set.
						if (leafCount > 0)
						{
							if (reactivateOnRemove)
								Rebalance( );
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Resets AutoActivate to its default value
		/// </summary>
		public void ResetAutoActivate()
		{
			AutoActivate = true;
		}

		[Category("TabbedGroups"), DefaultValue(true)]
		public bool ReactivateOnRemove
		{
			get { return reactivateOnRemove; }
			set { reactivateOnRemove = value;	}
		}
		
		/// <summary>
		/// Resets ReactivateOnRemove to its default value
		/// </summary>
		public void ResetReactivateOnRemove()
		{
			ReactivateOnRemove = true;
		}
		
		/// <summary>
		/// Refreshes the tabs of all groups.
		/// </summary>
		public void RefreshTabs()
		{
			rootSequence.RefreshTabs(true);
		}

		/// <summary>
		/// Refreshes the tabs of all groups.
		/// </summary>
		public void RefreshTabs(bool recurse)
		{
			rootSequence.RefreshTabs(recurse);
		}

		/// <summary>
		/// Rebalances the groups using the current tab visibility.
		/// </summary>
		public void Rebalance()
		{
			if (!isDisposing)
				Rebalance(visibleTabs);
		}

		/// <summary>
		/// Rebalances the groups using the given tab visibility.
		/// </summary>
		public void Rebalance(TabVisibility visibility)
		{
			// Re-entry is blocked while a rebalance is in progress, and nothing happens during
			// initialisation or disposal. ActivateFirstLeafIfTracking runs only after the flag is
			// cleared, because it checks that same flag.
			if (!rebalancing && !initializing && !isDisposing)
			{
				rebalancing = true;
				rootSequence.Rebalance(visibility);
				rebalancing = false;
				ActivateFirstLeafIfTracking();
			}
		}

		/// <summary>
		/// Finds the leaf that contains the given page.
		/// </summary>
		public TabLeaf FindGroupOfTab(DocumentTab tabPage)
		{
			TabLeaf found = null;

			if (tabPage != null)
			{
				for (TabLeaf leaf = FirstLeaf(); leaf != null; leaf = NextLeaf(leaf))
				{
					if (leaf.Pages.Contains(tabPage))
					{
						found = leaf;
						break;
					}
				}
			}

			return found;
		}

		public TabLeaf FirstLeaf()
		{
			return FindLeaf(rootSequence, true);
		}

		public TabLeaf LastLeaf()
		{
			return FindLeaf(rootSequence, false);
		}

		/// <summary>
		/// Returns null for a leaf without a container parent.
		/// </summary>
		public TabLeaf NextLeaf(TabLeaf current)
		{
			TabGroupContainer parent = current.Parent as TabGroupContainer;

			if (parent != null)
				return FindLeaf(parent, current, true);

			return null;
		}

		public TabLeaf PreviousLeaf(TabLeaf current)
		{
			TabGroupContainer parent = current.Parent as TabGroupContainer;

			if (parent != null)
				return FindLeaf(parent, current, false);

			return null;
		}

		public void BeginInit()
		{
			initializing = true;
		}

		public void EndInit()
		{
			EndInit(true);
		}

		public void EndInit(bool raiseEvents)
		{
			initializing = false;

			// With AutoActivate off, a deferred rebalance runs now that initialising has ended.
			// With it on, focus handling covers the layout.
			if (!AutoActivate)
				Rebalance();

			if (raiseEvents && PageCreating != null)
			{
				// PageCreating handlers attached after the leaves were built still get a call for
				// every leaf.
				for (TabLeaf leaf = FirstLeaf(); leaf != null; leaf = NextLeaf(leaf))
					PageCreating(this, leaf.TabControl);
			}

			// Layout is skipped during initialisation, so one reposition here applies the final
			// tree.
			rootSequence.Reposition();
		}

		/// <summary>
		/// Saves the layout into an array of bytes.
		/// </summary>
		public byte[] SaveToBytes()
		{
			return SaveToBytes(Encoding.Unicode);
		}

		/// <summary>
		/// Saves the layout into an array of bytes.
		/// </summary>
		public byte[] SaveToBytes(Encoding encoding)
		{
			MemoryStream stream = new MemoryStream();
			SaveToStream(stream, encoding);
			stream.Close();
			// MemoryStream still allows ToArray after Close, so the buffer is returned complete
			// with everything the writer flushed.
			return stream.ToArray();
		}

		/// <summary>
		/// Saves the layout into a file.
		/// </summary>
		public void SaveToFile(string filename)
		{
			SaveToFile(filename, Encoding.Unicode);
		}

		/// <summary>
		/// Saves the layout into a file.
		/// </summary>
		public void SaveToFile(string filename, Encoding encoding)
		{
			FileStream stream = new FileStream(filename, FileMode.Create);

			try
			{
				SaveToStream(stream, encoding);
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Saves the layout into a stream.
		/// </summary>
		public void SaveToStream(Stream stream, Encoding encoding)
		{
			XmlTextWriter writer = new XmlTextWriter(stream, encoding);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteComment(" DotNetMagic, The User Interface library for .NET (www.crownwood.net) ");
			writer.WriteComment(" Modifying this generated file will probably render it invalid ");
			WriteLayoutXml(writer);
			writer.WriteEndDocument();
			writer.Close();
		}

		/// <summary>
		/// Writes the layout as XML.
		/// </summary>
		public void WriteLayoutXml(XmlTextWriter writer)
		{
			// The culture is saved and restored in the finally block, so any switch made by the
			// node writers or LayoutSaving handlers does not leak to the caller's thread.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;

			try
			{
				writer.WriteStartElement("TabbedGroups");
				writer.WriteAttributeString("FormatVersion", "1");

				// -1 is written when no leaf has focus. On load this matches no leaf, so focus
				// falls back to the first leaf.
				if (focusedGroup != null)
					writer.WriteAttributeString("ActiveLeaf", focusedGroup.Unique.ToString());
				else
					writer.WriteAttributeString("ActiveLeaf", "-1");

				// LayoutSaving handlers write inside this element. The loader skips whatever in it
				// they do not consume, so handlers may write any content here.
				writer.WriteStartElement("CustomGlobalData");
				OnLayoutSaving(writer);
				writer.WriteEndElement();

				rootSequence.WriteXml(writer);

				writer.WriteEndElement();

				// Saving marks the layout clean, mirroring the load path.
				if (trackChanges)
					dirty = false;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// Loads the layout from an array of bytes.
		/// </summary>
		public void LoadFromBytes(byte[] data)
		{
			MemoryStream stream = new MemoryStream(data);
			LoadFromStream(stream);
			stream.Close();
		}

		/// <summary>
		/// Loads the layout from a file.
		/// </summary>
		public void LoadFromFile(string filename)
		{
			FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);

			try
			{
				LoadFromStream(stream);
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>
		/// Loads the layout from a stream.
		/// </summary>
		public void LoadFromStream(Stream stream)
		{
			XmlTextReader reader = new XmlTextReader(stream);
			// DTDs are refused and no resolver is set, so a layout file cannot pull in external
			// entities. Only the element structure checked below is accepted.
			reader.DtdProcessing = DtdProcessing.Prohibit;
			reader.XmlResolver = null;
			// Whitespace nodes are dropped so that each Read in ReadLayoutXml lands directly on
			// the next element or end tag.
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// Moves past the XML declaration and comments, so ReadLayoutXml starts on the root
			// element.
			reader.MoveToContent();
			ReadLayoutXml(reader);
			reader.Close();
		}

		/// <summary>
		/// Reads the layout from XML.
		/// </summary>
		public void ReadLayoutXml(XmlTextReader reader)
		{
			// The current culture is captured here and restored in the finally block. Whatever
			// culture the node readers or handlers switch to, the thread gets its original culture
			// back.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;

			try
			{
				if (reader.Name != "TabbedGroups")
					throw new ArgumentException("Root element must be 'TabbedGroups'");

				// Attributes are read by position, not by name. This relies on WriteLayoutXml
				// writing FormatVersion first and ActiveLeaf second, so reordering those writes
				// breaks loading.
				string attrVersion = reader.GetAttribute(0);
				string attrActiveLeaf = reader.GetAttribute(1);

				// The version goes through double and is then truncated, so "1" gives 1 and "1.9"
				// also gives 1. Anything below 1, including "0.5", is rejected next.
				int version = (int)Convert.ToDouble(attrVersion);
				int activeLeaf = Convert.ToInt32(attrActiveLeaf);

				if (version < 1)
					throw new ArgumentException("Can only load Version 1 and upwards TabbedGroups Configuration files");

				try
				{
					// BeginInit sets initializing, which makes Rebalance and
					// ActivateFirstLeafIfTracking do nothing while the tree is cleared and
					// rebuilt. EndInit in the finally block turns them back on.
					BeginInit();

					rootSequence.Clear();

					if (!reader.Read())
						throw new ArgumentException("An element was expected but could not be read in");

					if (reader.Name != "CustomGlobalData")
						throw new ArgumentException("Expected 'CustomGlobalData' element was not found");

					// Capture this before the handlers run, because LayoutLoading handlers may
					// move the reader and change what IsEmptyElement reports. An empty element has
					// no end tag, so the skip loop must not run for it.
					bool finished = reader.IsEmptyElement;

					OnLayoutLoading(reader);

					// Skip over any custom data the handlers did not read
					while (!finished)
					{
						// Reads forward until the closing CustomGlobalData tag. This steps over
						// anything the LayoutLoading handlers left unread, whether they read all,
						// some or none of their data.
						if (reader.NodeType == XmlNodeType.EndElement)
							finished = (reader.Name == "CustomGlobalData");

						// Running out of nodes before the closing tag means the file is truncated,
						// so loading stops here.
						if (!finished && !reader.Read())
							throw new ArgumentException("An element was expected but could not be read in");
					}

					if (!reader.Read())
						throw new ArgumentException("An element was expected but could not be read in");

					if (reader.Name != "Sequence")
						throw new ArgumentException("Element 'Sequence' was expected but not found");

					// The root sequence reads its own subtree and leaves the reader on that
					// subtree's last node. The next Read must then land on the closing
					// TabbedGroups tag.
					rootSequence.ReadXml(reader);

					if (!reader.Read())
						throw new ArgumentException("Could not read in next expected node");

					if (reader.NodeType != XmlNodeType.EndElement)
						throw new ArgumentException("EndElement expected but not found");
				}
				finally
				{
					// This runs even when loading failed part way. Focus then goes to whatever
					// leaves were built: the leaf whose Unique equals the saved ActiveLeaf, or
					// else the first leaf. A saved value of -1 normally matches no leaf and so
					// falls back to the first leaf.
					TabLeaf newFocus = null;

					for (TabLeaf leaf = FirstLeaf(); leaf != null; leaf = NextLeaf(leaf))
					{
						if (newFocus == null)
							newFocus = leaf;

						if (leaf.Unique == activeLeaf)
						{
							newFocus = leaf;
							break;
						}
					}

					if (newFocus != null)
						FocusedGroup = newFocus;

					// Passing false stops EndInit from raising PageCreating again for leaves that
					// were already set up while they were read in.
					EndInit(false);
				}

				// A freshly loaded layout counts as saved, so dirty is cleared, but only when
				// changes are tracked.
				if (trackChanges)
					dirty = false;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// Process keyboard shortcuts.
		/// </summary>
		protected override bool ProcessDialogKey(Keys key) 
		{
			// If keys are passed through then no shortcut processing occurs
			if (passKeysThrough)
				return base.ProcessDialogKey(key);
			
			if (this.Enabled)
			{
				// Remove the modifier keys from the key code
				int keyCode = (int)key & ~((int)(Keys.Shift | Keys.Control | Keys.Alt));
				bool shift = (key & Keys.Shift) == Keys.Shift;
				bool control = (key & Keys.Control) == Keys.Control;
				
				// Handle [CTRL][SHIFT] [Backward / Forward] Tab
				if (keyCode == (int)Keys.Tab) 
				{
					if (control)
					{
						if (shift)
							return SelectPreviousTab();
						
						return SelectNextTab();
					}
				}

				// Recreate the key value ignoring [ALT]
				if (shift)
					keyCode += (int)Keys.Shift;
				if (control)
					keyCode += (int)Keys.Control;
				
				Keys shortCut = (Keys)keyCode;

				// Returning true marks the key as consumed, so base dialog handling such as focus
				// moves never sees it.
				if (ProcessShortcut(shortCut))
					return true;
			}	
			
			return base.ProcessDialogKey(key);
		}

		internal void RefreshNodeParent(TabGroupBase node)
		{
			if (node != null)
			{
				if (node.Parent is TabGroupContainer parent)
					SelectSibling(parent, node);
			}
		}

		/// <summary>
		/// Removing the root sequence clears focus. With AutoActivate on, the FocusedGroup setter
		/// refuses this.
		/// </summary>
		internal void RefreshSequenceParent(TabGroupContainer sequence)
		{
			// Is being told to remove the root sequence?
			if (rootSequence == sequence)
			{
				// Remove the focused status
				FocusedGroup = null;
				return;
			}

			// Find parent of where the change took place
			TabGroupContainer visibleParent = sequence.Parent as TabGroupContainer;
			
			if (sequence != null)
				SelectSibling(visibleParent, sequence);
		}

		internal bool IsInitializing 
		{
			get { return initializing; }
		}

		internal void BeginRefresh()
		{
			// While refreshCount is above zero, UpdateSelectedTab does nothing. EndRefresh catches
			// up once the count is decremented.
			refreshCount++;
		}

		internal void EndRefresh()
		{
			refreshCount--;
			UpdateSelectedTab();
		}

		internal void BeginSilent()
		{
			silentCount++;		
		}

		/// <summary>
		/// Removals and creations inside a silent block do not adjust leafCount one by one. The
		/// caller supplies the net number of leaves added when the block ends.
		/// </summary>
		internal void EndSilent(int addedLeafs) 
		{
			silentCount--;
			leafCount += addedLeafs;
		}

		internal void ActivateFirstLeafIfTracking()
		{
			if ((!rebalancing) &&
				(!initializing) &&
				(!isDisposing) &&
				(autoActivate) &&
				(leafCount == 0))
			{
				// Pretend we have no current focus
				rootSequence.ClearFocus();

				FocusedGroup = FirstLeaf();
				
				if (trackChanges)
					dirty = true;
			}		
		}

		internal void UnregisterNode(TabGroupBase node, bool recurse)
		{
			// While silent, nothing is unregistered: no focus change, no count change, no dirty
			// flag.
			if (silentCount == 0)
			{
				if (node == activeGroup)
					ActiveGroup = null;
				
				// Is this a leaf node?
				if (node.IsLeaf == true)
				{
					// Once the last leaf is gone, focus is cleared even though AutoActivate is on.
					// The FocusedGroup setter refuses null in that case, so the old leaf stays
					// assigned.
					leafCount --;

					// Is the only leaf instance being removed?
					if ((leafCount == 0) && (autoActivate == true)) 
					{
						// Remove the focused leaf
						FocusedGroup = null;
					}
				}
				else if (recurse)
				{
					// Recurse through the child nodes
					TabGroupContainer sequence = node as TabGroupContainer;
								
					// Children are visited only when recurse is set. Otherwise a container's
					// leaves stay counted.
					for(int index=0; index<sequence.Count; index++)
						UnregisterNode(sequence[index], recurse);
				}

				if (trackChanges)
					dirty = true;
			}
		}

		/// <summary>
		/// Depth first, taking the first leaf found or the last leaf when running backwards.
		/// Returns null when the subtree holds only empty containers.
		/// </summary>
		private TabLeaf FindLeaf(TabGroupContainer sequence, bool forwards) 
		{
			int count = sequence.Count;
			for(int index=0; index<count; index++)
			{
				// Run backwards?
				int subIndex = forwards ? index : sequence.Count - index - 1;
				
				// Get reference to child node
				TabGroupBase node = sequence[subIndex];

				// Is it a leaf node?
				if (node.IsLeaf == true)
				{
					return node as TabLeaf;
				}
				else
				{
					TabLeaf subGroup = FindLeaf(node as TabGroupContainer, forwards);

					if (subGroup != null)
						return subGroup;
				}
			}

			// No result found
			return null;
		}			

		/// <summary>
		/// Searches the siblings after or before the given node, then climbs to the parent and
		/// repeats. Reaching the root without a match returns null, so there is no wrap-around
		/// here.
		/// </summary>
		private TabLeaf FindLeaf(TabGroupContainer sequence, TabGroupBase node, bool forwards) 
		{
			// Get a count of how many items
			int count = sequence.Count;
			
			// Find the numeric index of the starting child
			int index = sequence.IndexOf(node);

			if (forwards)
			{
				// Search the following nodes
				for(int nextIndex=index+1; nextIndex<count; nextIndex++)
				{
					// Get reference to child node
					TabGroupBase child = sequence[nextIndex];

					// Is it a leaf node?
					if (child.IsLeaf == true)
					{
						return child as TabLeaf;
					}
					else
					{
						// Recurse through the child nodes
						TabLeaf subGroup = FindLeaf(child as TabGroupContainer, forwards);

						if (subGroup != null)
							return subGroup;
					}
				}
			}
			else
			{
				// Search the previous nodes
				for(int nextIndex=index-1; nextIndex>=0; nextIndex--)
				{
					// Get reference to child node
					TabGroupBase child = sequence[nextIndex];

					// Is it a leaf node?
					if (child.IsLeaf == true)
					{
						return child as TabLeaf;
					}
					else
					{
						// Recurse through the child nodes
						TabLeaf subGroup = FindLeaf(child as TabGroupContainer, forwards);

						if (subGroup != null)
							return subGroup;
					}
				}
			}
		
			// Does the sequence have a parent?
			if (sequence.Parent != null)
				return FindLeaf(sequence.Parent as TabGroupContainer, sequence, forwards);
			
			// No more leafs
			return null;
		}			

		/// <summary>
		/// Prefers the following siblings, taking each one's first leaf, then the preceding
		/// siblings, taking each one's last leaf, then climbs the tree. When no leaf is left
		/// anywhere, focus is not changed.
		/// </summary>
		private void SelectSibling(TabGroupContainer sequence, TabGroupBase child) 
		{			
			// Search the following nodes first
			int count = sequence.Count;
			int index = sequence.IndexOf(child);
			
			for (int subIndex=index+1; subIndex<count; subIndex++)
			{
				// Get reference to child node
				TabGroupBase node = sequence[subIndex];

				// Is it a leaf node?
				if (node.IsLeaf == true)
				{
					// Make it the new focused value
					FocusedGroup = node as TabLeaf;
					return;
				}
				else
				{
					// Try and select the first leaf
					if (SelectFirstLeaf(node as TabGroupContainer, true))
						return;
				}
			}

			// Search the previous nodes
			for (int subIndex=index-1; subIndex>=0; subIndex--)
			{
				// Get reference to child node
				TabGroupBase node = sequence[subIndex];

				// Is it a leaf node?
				if (node.IsLeaf == true)
				{
					// Make it the new focused value
					FocusedGroup = node as TabLeaf;
					return;
				}
				else
				{
					// Try and select the last leaf
					if (SelectFirstLeaf(node as TabGroupContainer, false))
						return;
				}
			}

			// Does the sequence have a parent?
			if (sequence.Parent != null)
				SelectSibling(sequence.Parent as TabGroupContainer, sequence);
		}			

		private bool SelectFirstLeaf(TabGroupContainer sequence, bool forwards) 
		{
			int count = sequence.Count;
			for(int index=0; index<count; index++)
			{
				// Run backwards?
				int subIndex = forwards ? index : sequence.Count - index - 1;
				
				// Get reference to child node
				TabGroupBase node = sequence[subIndex];

				// Is it a leaf node?
				if (node.IsLeaf == true)
				{
					// Make it the new focused value
					FocusedGroup = node as TabLeaf;
					return true;
				}
				else if (SelectFirstLeaf(node as TabGroupContainer, forwards))
					return true;
			}

			// Not any leaf children
			return false;
		}			

		private void ApplyChange(TabChangeKind change)
		{
			if (rootSequence != null)
				rootSequence.ApplyChange(change);
		}
		
		private bool ProcessShortcut(Keys shortcut) 
		{
			bool eventHooked = false;
			
			// Nothing is handled without a focused leaf or while shortcuts are disabled. The key
			// then continues to base handling.
			if ((focusedGroup != null) && (!DisableShortcuts))
			{
				TabStripPanel firstTab = focusedGroup.ContentControlView as TabStripPanel;
				
				// Close, prominent and move shortcuts act on the selected page, so they need one.
				// Rebalance below works even when the focused leaf has no selected page.
				if (firstTab.SelectedTab != null)
				{
					if (shortcut == closeShortcut)
					{
						// Remove the prominent state before we pass the request up to the user
						if (ActiveGroup != null)
							ActiveGroup = null;
						
						focusedGroup.OnClosePage(focusedGroup, EventArgs.Empty);

						eventHooked = true;
					}
					
					if (shortcut == prominentShortcut)
					{
						focusedGroup.OnToggleSelect(focusedGroup, EventArgs.Empty);
						
						eventHooked = true;					
					}
					
					if (shortcut == nextGroupShortcut)
					{
						// Remove the prominent state before we pass the request up to the user
						if (ActiveGroup != null)
							ActiveGroup = null;
						
						focusedGroup.OnMovePageRight(focusedGroup, EventArgs.Empty);
						
						eventHooked = true;
					}

					if (shortcut == previousGroupShortcut)
					{
						// Remove the prominent state before we pass the request up to the user
						if (ActiveGroup != null)
							ActiveGroup = null;
						
						focusedGroup.OnMovePageLeft(focusedGroup, EventArgs.Empty);
						
						eventHooked = true;					
					}
					
					// Splitting into a new group needs at least two pages, so that the source
					// group keeps one. With a single page these shortcuts are not consumed.
					if (firstTab.TabPages.Count > 1)
					{
						if (shortcut == newVerticalShortcut)
						{
							// Remove the prominent state before we pass the request up to the user
							if (ActiveGroup != null)
								ActiveGroup = null;
							
							focusedGroup.MoveToPreviousGroup(focusedGroup, false);

							eventHooked = true;
						}
						
						if (shortcut == newHorizontalShortcut)
						{
							// Remove the prominent state before we pass the request up to the user
							if (ActiveGroup != null)
								ActiveGroup = null;
							
							focusedGroup.MoveToNextGroup(focusedGroup, false);
							
							eventHooked = true;
						}
					}
				}
				
				// This check sits outside the selected-page block, so rebalance applies to an
				// empty focused leaf as well.
				if (shortcut == rebalanceShortcut)
				{
					// Remove the prominent state before we pass the request up to the user
					if (ActiveGroup != null)
						ActiveGroup = null;
						
					focusedGroup.OnDeselectAll(focusedGroup, EventArgs.Empty);
					
					eventHooked = true;
				}
			}
			
			return eventHooked;
		}

		private bool SelectNextTab()
		{
			// With no focused leaf, Ctrl+Tab starts at the first page of the first leaf.
			if (focusedGroup == null)
				SelectFirstTab();
			else
			{
				// Move into the following page
				bool foundSelected = false;
				
				TabLeaf startNode = focusedGroup;
				TabLeaf currentNode = startNode;
				
				do
				{
					TabStripPanel currentTab = currentNode.ContentControlView as TabStripPanel;
						
					if (currentTab.TabPages.Count > 0)
					{
						// Have we moved past the starting leaf?
						if (foundSelected)
						{
							// Select the first tab within the new leaf
							currentTab.SelectedIndex = 0;

							// Was the node selected at the end of the search the same as we started with?
							if (currentNode == focusedGroup)
								break;

							FocusedGroup = currentNode;
							break;
						}
						else
						{
							// Is not the index of the last page
							if (currentTab.SelectedIndex < (currentTab.TabPages.Count - 1))
							{
								currentTab.SelectedIndex = currentTab.SelectedIndex + 1;
								break;
							}
						}
					}
					
					foundSelected = true;

					// Move onto next leaf
					currentNode = NextLeaf(currentNode);

					// Wrap around if neccessary
					if (currentNode == null)
						currentNode = FirstLeaf();

					// If back at the start then select the first tab within current leaf
					if ((currentNode == startNode) && (currentTab.SelectedIndex > 0))
						currentTab.SelectedIndex = 0;
				}
				while(currentNode != startNode);
			}

			// Always reports handled, so Ctrl+Tab is consumed even when only one page exists.
			return true;
		}
		
		private bool SelectPreviousTab()
		{
			if (focusedGroup == null)
				SelectLastTab();
			else
			{
				// Move into the previous page
				bool foundSelected = false;
				
				TabLeaf startNode = focusedGroup;
				TabLeaf currentNode = startNode;
				
				do
				{
					TabStripPanel currentTab = currentNode.ContentControlView as TabStripPanel;
						
					if (currentTab.TabPages.Count > 0)
					{
						// Have we moved past the starting leaf?
						if (foundSelected)
						{
							// Select the last tab within the new leaf
							currentTab.SelectedIndex = currentTab.TabPages.Count - 1;

							// Was the node selected at the end of the search the same as we started with?
							if (currentNode == focusedGroup)
								break;

							FocusedGroup = currentNode;
							break;
						}
						else
						{
							// Is not the index of the first page
							if (currentTab.SelectedIndex > 0)
							{
								currentTab.SelectedIndex = currentTab.SelectedIndex - 1;
								break;
							}
						}
					}

					foundSelected = true;

					// Move onto previous leaf
					currentNode = PreviousLeaf(currentNode);

					// Wrap around if neccessary
					if (currentNode == null)
						currentNode = LastLeaf();

					// If back at the start then select the last tab within current leaf
					if ((currentNode == startNode) && (currentTab.SelectedIndex == 0))
						currentTab.SelectedIndex = currentTab.TabPages.Count - 1;
				}
				while(currentNode != startNode);
			}

			return true;
		}
		
		private void SelectFirstTab()
		{
			// Find the first leaf
			FocusedGroup = FirstLeaf();
			
			// Initialize the first page to have focus
			if ((focusedGroup != null) && (focusedGroup.Pages.Count > 0))
				focusedGroup.Pages[0].Selected = true;
		}
		
		private void SelectLastTab()
		{
			// Find the last leaf
			FocusedGroup = LastLeaf();
			
			// Initialize the last page to have focus
			if ((focusedGroup != null) && (focusedGroup.Pages.Count > 0))
				focusedGroup.Pages[focusedGroup.Pages.Count - 1].Selected = true;
		}
		
		private void OnTabSelectionChanged(TabStripPanel sender, DocumentTab oldTab, DocumentTab newTab)
		{
			// Keep track of the selected page
			UpdateSelectedTab();
		}

		private void UpdateSelectedTab()
		{
			// Skipped during a refresh so that intermediate selections raise no
			// SelectedTabChanged. The event fires only when the page actually differs.
			if (refreshCount == 0)
			{
				DocumentTab state = null;
				
				TabLeaf leaf = FocusedGroup;
				
				if (leaf != null)
				{
					TabStripPanel tabControl = leaf.ContentControlView as TabStripPanel;
					
					// -1 means the focused leaf has no selected page, so SelectedTab becomes null.
					if (tabControl.SelectedIndex != -1)
						state = tabControl.TabPages[tabControl.SelectedIndex];
				}
				
				if (selectedTab != state)
				{
					selectedTab = state;
					OnSelectedTabChanged(selectedTab);
				}
			}
		}

		/// <summary>
		/// Requests the Type to use for a new page.
		/// </summary>
		public event RequestTypeHandler TypeRequested;

		/// <summary>
		/// Occurs when a new tab control is being set up.
		/// </summary>
		public event PageCreatingHandler PageCreating;

		/// <summary>
		/// Occurs after a new tab control has been set up.
		/// </summary>
		public event PageCreatedHandler PageCreated;

		/// <summary>
		/// Occurs when a group has been added.
		/// </summary>
		public event GroupAddedHandler GroupAdded;
		
		/// <summary>
		/// Occurs when an item has been removed.
		/// </summary>
		public event ItemRemovedHandler ItemRemoved;

		/// <summary>
		/// Add custom data to the saved layout.
		/// </summary>
		public event LayoutSavingHandler LayoutSaving;

		/// <summary>
		/// Read custom data from the saved layout.
		/// </summary>
		public event LayoutLoadingHandler LayoutLoading;

		/// <summary>
		/// Save custom data for a node.
		/// </summary>
		public event NodeChangedHandler NodeChanged;
		
		/// <summary>
		/// Load custom data for a node.
		/// </summary>
		public event NodeRemovedHandler NodeRemoved;

		/// <summary>
		/// Occurs when the prominent group changes.
		/// </summary>
		public event System.EventHandler SelectedPageChanged;

		/// <summary>
		/// Occurs when the focused leaf changes.
		/// </summary>
		public event System.EventHandler ActiveLeafChanged;

		/// <summary>
		/// Occurs when the dirty state changes.
		/// </summary>
		public event System.EventHandler ModifiedChanged;

		/// <summary>
		/// Asks whether a drag over should be handled.
		/// </summary>
		public event DragQueryHandler DragQuery;

		/// <summary>
		/// Asks whether a drop should be handled.
		/// </summary>
		public event DragQueryHandler DropQuery;
		
		/// <summary>
		/// Occurs when a page drag enters.
		/// </summary>
		public event PageDragEnterHandler PageDragEnter;

		/// <summary>
		/// Occurs when page drag data is requested.
		/// </summary>
		public event PageDragDataHandler PageDragData;
		
		/// <summary>
		/// Occurs when a page is dropped.
		/// </summary>
		public event PageDragDropHandler PageDragDrop;

		/// <summary>
		/// Occurs when the selected page changes.
		/// </summary>
		public event SelectedTabChangedHandler SelectedTabChanged;

		/// <summary>
		/// Occurs when a sequence is to be closed.
		/// </summary>
		public event SequenceClosingHandler SequenceClosing;

		/// <summary>
		/// Occurs when a sequence has changed.
		/// </summary>
		public event SequenceChangedHandler SequenceChanged;

		private int leafCount;
		private int tabSpacing;
		private int tabPadding;
		private int activeIndex;
		private int silentCount;
		private int refreshCount;
		private string closeText;
		private string prominentText;
		private string rebalanceText;
		private string movePreviousText;
		private string moveNextText;
		private string newVerticalText;
		private string newHorizontalText;
		private ImageList imageList;
		private bool dirty;
		private bool trackChanges;
		private bool allowDragging;
		private bool initializing;
		private bool isDisposing;
		private bool autoActivate;
		private bool reactivateOnRemove;
		private bool rebalancing;
		private bool showCloseButtons;
		private bool disableShortcuts;
		private bool useSingleLine;
		private bool passKeysThrough;
		private bool showHeaders;
		private bool allowNesting;
		private ThemeMode lightScheme;
		private ThemeMode lightEnhancedScheme;
		private ThemeMode darkEnhancedScheme;
		private OfficeStyle standardStyle;
		private OfficeStyle enhancedStyle;
		private OfficeStyle enhancedDarkStyle;
		private HotkeyPrefix hotkeyPrefix;
		private Color tabBackgroundColor;
		private Color tabBorderColor;
		private Color tabHighlightColor;
		private Keys closeShortcut;
		private Keys prominentShortcut;
		private Keys rebalanceShortcut;
		private Keys previousGroupShortcut;
		private Keys nextGroupShortcut;
		private Keys newVerticalShortcut;
		private Keys newHorizontalShortcut;
		private TabVisibility visibleTabs;
		private SequenceDisplay tabDisplayMode;
		private DocumentTab selectedTab;
		private TabLeaf activeGroup;
		private TabLeaf focusedGroup;
		private TabGroupContainer rootSequence;
		private VisualStyle resolvedStyle;
		private VisualStyle visualStyle;
		private TabDragStyle shape;
		private Type defaultPageType;

		/// <summary>
		/// Asks the handlers for the Type of a new page.
		/// </summary>
		public virtual Type RequestPageType()
		{
			TabTypeSelector args = new TabTypeSelector();
			
			if (TypeRequested != null)
				TypeRequested(this, args);

			return args.TabType;
		}
		
		/// <summary>
		/// Sets up a new tab control from the settings of this control.
		/// </summary>
		public virtual void OnPageCreating(TabStripPanel tabControl)
		{
			// Track for initialisation purposes
			if (silentCount == 0)
				leafCount ++;
			
			// Setup the tab control from the settings
			tabControl.DisplayMode			= TabAlignment.Document;
			tabControl.HotkeyPrefix		= hotkeyPrefix;
			tabControl.BoldSelected			= false;
			tabControl.DragEnabled		= false;
			tabControl.HeaderShadow			= true;
			tabControl.OfficeThemeProperty   	    = LightScheme;
			tabControl.OfficeStyleProperty			= StandardStyle;
			tabControl.TabsOnTop		= true;
			tabControl.ImageList			= imageList;
			tabControl.Style				= visualStyle;
	
			// Other display modes leave ShowMode as the panel has it. The focus-dependent modes
			// are applied through ApplyChange.
			switch(tabDisplayMode)
			{
				case SequenceDisplay.ShowAll:
					tabControl.ShowMode = ButtonSide.ShowAlways;
					break;
				case SequenceDisplay.HideAll:
					tabControl.ShowMode = ButtonSide.HideAlways;
					break;
				case SequenceDisplay.ShowMouseOver:
					tabControl.ShowMode = ButtonSide.HideWithoutMouse;
					break;
			}
	
			// Create event chain, so that we receive events from the component
			tabControl.PropertyChangedTabs += new SelectionChangedHandler(OnTabSelectionChanged);
	
			if (PageCreating != null)
				PageCreating(this, tabControl);
		}

		public virtual void OnPageCreated(TabStripPanel tabControl)
		{
			if (PageCreated != null)
				PageCreated(this, tabControl);
		}

		public virtual void OnGroupAdded(TabEventArgs e)
		{
			if (GroupAdded != null)
				GroupAdded(this, e);
		}

		public virtual void OnItemRemoved(TabContextMenuEventArgs e)
		{
			if (ItemRemoved != null)
				ItemRemoved(this, e);
		}
	
		public virtual void OnLayoutSaving(XmlTextWriter writer)
		{
			if (LayoutSaving != null)
				LayoutSaving(this, writer);
		}
	
		public virtual void OnLayoutLoading(XmlTextReader reader)
		{
			if (LayoutLoading != null)
				LayoutLoading(this, reader);
		}
	
		public virtual void OnNodeChanged(TabWriteEventArgs e)
		{
			if (NodeChanged != null)
				NodeChanged(this, e);
		}
		
		public virtual void OnNodeRemoved(TabReadEventArgs e)
		{
			if (NodeRemoved != null)
				NodeRemoved(this, e);
		}
	
		public virtual void OnSelectedPageChanged(EventArgs e)
		{
			if (SelectedPageChanged != null)
				SelectedPageChanged(this, e);
		}

		public virtual void OnActiveLeafChanged(EventArgs e)
		{
			if (ActiveLeafChanged != null)
				ActiveLeafChanged(this, e);
		}

		public virtual void OnModifiedChanged(EventArgs e)
		{
			if (ModifiedChanged != null)
				ModifiedChanged(this, e);
		}
		
		public virtual void OnPageDragEnter(TabLeaf leaf, TabStripPanel tabControl, TagHolder holder)
		{
			if (PageDragEnter != null)
				PageDragEnter(this, leaf, tabControl, holder);
		}
		
		public virtual void OnPageDragData(TabLeaf leaf, TabStripPanel tabControl, object data)
		{
			if (PageDragData != null)
				PageDragData(this, leaf, tabControl, data);
		}
	
		public virtual void OnPageDragDrop(TabLeaf leaf, TabStripPanel tabControl, DragEventArgs drgevent)
		{
			if (PageDragDrop != null)
				PageDragDrop(this, leaf, tabControl, drgevent);
		}
	
		public bool QueryDragOver(TabLeaf leaf, TabStripPanel tabControl, DragEventArgs e)
		{
			// Without a DragQuery handler the drag is reported as not handled.
			bool eventHandled = false;
			
			if (DragQuery != null)
				eventHandled = DragQuery(this, leaf, tabControl, e);
			
			return eventHandled;
		}
	
		public bool QueryDrop(TabLeaf leaf, TabStripPanel tabControl, DragEventArgs e)
		{
			// Without a DropQuery handler the drop is reported as not handled.
			bool eventHandled = false;
			
			if (DropQuery != null)
				eventHandled = DropQuery(this, leaf, tabControl, e);
			
			return eventHandled;
		}

		public virtual void OnSelectedTabChanged(DocumentTab tab)
		{
			if (SelectedTabChanged != null)
				SelectedTabChanged(this, tab);
		}

		/// <summary>
		/// Returns true when a handler cancelled closing the sequence.
		/// </summary>
		public virtual bool OnSequenceClosing(TabGroupContainer sequence)
		{
			// Starts as not cancelled, so closing proceeds when no handler is attached. Returns
			// true when a handler cancelled.
			CancelEventArgs e = new CancelEventArgs(false);
			
			if (SequenceClosing != null)
				SequenceClosing(this, sequence, e);
			
			return e.Cancel;
		}

		public virtual void OnSequenceChanged(TabGroupContainer sequence)
		{
			if (SequenceChanged != null)
				SequenceChanged(this, sequence);
		}

		/// <summary>
		/// Holds a tag passed with a drag event.
		/// </summary>
		public class TagHolder
		{
			private object tag;

			public TagHolder()
			{
				tag = null;
			}
			
			public TagHolder(object tag)
			{
				this.tag = tag;
			}

			public object Tag
			{
				get {return tag;}
				set {tag = value;}
			}
		}

		public delegate void RequestTypeHandler(TabbedGroupsControl sender, TabTypeSelector e);	
		public delegate void PageCreatingHandler(TabbedGroupsControl sender, TabStripPanel tabControl);	
		public delegate void PageCreatedHandler(TabbedGroupsControl sender, TabStripPanel tabControl);	
		public delegate void GroupAddedHandler(TabbedGroupsControl sender, TabEventArgs e);	
		public delegate void ItemRemovedHandler(TabbedGroupsControl sender, TabContextMenuEventArgs e);	
		public delegate void LayoutSavingHandler(TabbedGroupsControl sender, XmlTextWriter writer);	
		public delegate void LayoutLoadingHandler(TabbedGroupsControl sender, XmlTextReader reader);	
		public delegate void NodeChangedHandler(TabbedGroupsControl sender, TabWriteEventArgs e);	
		public delegate void NodeRemovedHandler(TabbedGroupsControl sender, TabReadEventArgs e);
		public delegate bool DragQueryHandler(TabbedGroupsControl sender, TabLeaf leaf, TabStripPanel tabControl, DragEventArgs e);
		public delegate void PageDragEnterHandler(TabbedGroupsControl sender, TabLeaf leaf, TabStripPanel tabControl, TabbedGroupsControl.TagHolder holder);
		public delegate void PageDragDataHandler(TabbedGroupsControl sender, TabLeaf leaf, TabStripPanel tabControl, object data);
		public delegate void PageDragDropHandler(TabbedGroupsControl sender, TabLeaf leaf, TabStripPanel tabControl, DragEventArgs drgevent);
		public delegate void SelectedTabChangedHandler(TabbedGroupsControl sender, DocumentTab tab);
		public delegate void SequenceChangedHandler(TabbedGroupsControl sender, TabGroupContainer sequence);
		public delegate void SequenceClosingHandler(TabbedGroupsControl sender, TabGroupContainer sequence, CancelEventArgs e);
	}
}

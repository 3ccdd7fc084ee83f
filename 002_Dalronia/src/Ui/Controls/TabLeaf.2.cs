using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;

using Ui.Rendering;
using PageCollection = Ui.Controls.TabPageCollection;

namespace Ui.Controls
{
	public class TabLeaf : TabNode
	{
		// Private constants
		private const int			ImageWidth = 16;
		private const int			ImageHeight = 16;
		private const int			TransparentX = 0;
		private const int			TransparentY = 1;

		// Private statics
		private static System.Windows.Forms.ImageList images;

		// Private Context Menu of Tab
		private System.Windows.Forms.ToolStripMenuItem closeMenuItem;
		private System.Windows.Forms.ToolStripSeparator closeSeparator;
		private System.Windows.Forms.ToolStripMenuItem prominentMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rebalanceMenuItem;
		private System.Windows.Forms.ToolStripSeparator moveSeparator;
		private System.Windows.Forms.ToolStripMenuItem movePreviousMenuItem;
		private System.Windows.Forms.ToolStripMenuItem moveNextMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newVerticalMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newHorizontalMenuItem;

		private Cursor savedCursor;
		private bool dropAllowed; // true if we called Start for drag rectangle
		private bool allowDrop;	// true if we want to allow dragging
		private Color backColor;		// Stored version of tab color
		private Color foreColor;		// Stored version of tab color
		private Ui.Rendering.OverlayRenderer overlay;

		private TabDragHandlerBase dragHandler;
		private TabControl tabControl;

		// The owning control (TabNode.Context), under the name this file reads.
		private TabbedGroupsControl TabbedGroups { get { return Context; } }

		static TabLeaf()
		{
			images = Ui.Rendering.ResourceLoader.LoadImageList(typeof(TabbedGroupsControl), "Crownwood.DotNetMagic.Resources.ImagesTabbedGroups.bmp", 
																	new System.Drawing.Size(ImageWidth, ImageHeight), 
																	new Point(0, 0));
		}

		public TabLeaf(TabbedGroupsControl tabbedGroups, TabNode parent) : base(tabbedGroups, parent)
		{
			// Create an instance of the tab control type requested by the owning control
			System.Type tabType = tabbedGroups.ResolveTabType();
			// The owning control picks the concrete TabControl type, so it must have a public
			// parameterless constructor.
			tabControl = (TabControl)System.Activator.CreateInstance(tabType);

			// Allow dragging as default
			allowDrop = true;

			// We have not called try DoDragDrop yet
			dropAllowed = false;

			// Control always accepts drops
			tabControl.AllowDrop = true;

			// Setup special behaviour
			tabControl.AllowDragOutside = true;
			tabControl.ShowGlow = true;
			tabControl.UseExtraBottomGap = true;

			// Hook into drag and drop events
			tabControl.DragDrop += new DragEventHandler(this.OnViewDragDrop);
			tabControl.DragEnter += new DragEventHandler(this.OnViewDragEnter);
			tabControl.DragOver += new DragEventHandler(this.OnViewDragOver);
			tabControl.DragLeave += new EventHandler(this.OnViewDragLeave);

			// Hook into custom events
			tabControl.PageDraggedOut += new PageMouseHandler(this.OnPageDragStarted);
			tabControl.PageDragMove += new MouseEventHandler(this.OnPageDragMoved);
			tabControl.PageDragDropped += new MouseDragHandler(this.OnPageDragEnded);
			tabControl.PageDragCancelled += new MouseDragHandler(this.OnPageDragAborted);

			// Hook into page events
			tabControl.Pages.Cleared += new Ui.Rendering.ButtonsClearedHandler(this.OnPagesCleared);
			tabControl.Pages.Inserted += new Ui.Rendering.ButtonAddedHandler(this.OnPageInserted);
			tabControl.Pages.Removed += new Ui.Rendering.ButtonAddedHandler(this.OnPageRemoved);
			tabControl.GotFocus += new EventHandler(this.OnViewFocused);
			tabControl.TabFocused += new EventHandler(this.OnViewFocused);
			tabControl.CloseRequested += new EventHandler(this.OnClosePage);

			// Define a needed state variable
			dragHandler = null;
			overlay = null;

			// Define ContextMenu for control
			DefineContextMenu(tabControl);

			// Must set running values before we add the control
			OnNodeChanged(TabNodeChange.DisplayMode);

			// Add the remote control to the container
			TabbedGroups.OnTabAdded(tabControl);

			// Remember stored values for selection color, used when owning window is 
			// not the active window to know what to restore when the selection is removed
			backColor = tabControl.BackColor;
			foreColor = tabControl.ForeColor;

			// If a leaf is currently active then start in the disabled appearance
			if(TabbedGroups.ActiveLeaf != null)
				tabControl.Enabled = false;
		}

		public override void Dispose() 
		{
			// Unhook from context menu
			closeMenuItem.Click -= new EventHandler(this.OnClosePage);
			prominentMenuItem.Click -= new EventHandler(this.OnToggleSelected);
			rebalanceMenuItem.Click -= new EventHandler(this.OnCloseAll);
			newHorizontalMenuItem.Click -= new EventHandler(this.OnMoveBefore);
			newVerticalMenuItem.Click -= new EventHandler(this.OnMoveAfter);
			moveNextMenuItem.Click -= new EventHandler(this.OnMoveNext);
			movePreviousMenuItem.Click -= new EventHandler(this.OnMovePrevious);
		
			// Dispose of the pane connected controls
			closeMenuItem.Dispose();
			prominentMenuItem.Dispose();
			rebalanceMenuItem.Dispose();
			newHorizontalMenuItem.Dispose();
			newVerticalMenuItem.Dispose();
			moveNextMenuItem.Dispose();
			movePreviousMenuItem.Dispose();

			// Dispose the control
			if (tabControl != null)
			{
				// Remove from container
				TabbedGroups.OnTabRemoved(tabControl);

				// Unhook
				tabControl.DragDrop -= new DragEventHandler(this.OnViewDragDrop);
				tabControl.DragEnter -= new DragEventHandler(this.OnViewDragEnter);
				tabControl.DragOver -= new DragEventHandler(this.OnViewDragOver);
				tabControl.DragLeave -= new EventHandler(this.OnViewDragLeave);
				tabControl.PageDraggedOut -= new PageMouseHandler(this.OnPageDragStarted);
				tabControl.PageDragMove -= new MouseEventHandler(this.OnPageDragMoved);
				tabControl.PageDragDropped -= new MouseDragHandler(this.OnPageDragEnded);
				tabControl.PageDragCancelled -= new MouseDragHandler(this.OnPageDragAborted);

				// Unhook page events
				tabControl.Pages.Cleared -= new Ui.Rendering.ButtonsClearedHandler(this.OnPagesCleared);
				tabControl.Pages.Inserted -= new Ui.Rendering.ButtonAddedHandler(this.OnPageInserted);
				tabControl.Pages.Removed -= new Ui.Rendering.ButtonAddedHandler(this.OnPageRemoved);
				tabControl.GotFocus -= new EventHandler(this.OnViewFocused);
				tabControl.TabFocused -= new EventHandler(this.OnViewFocused);
				tabControl.CloseRequested -= new EventHandler(this.OnClosePage);

				// Unhook context menu
				tabControl.ContextMenuOpening -= new System.ComponentModel.CancelEventHandler(this.OnViewContextMenuOpening);
				if(tabControl.ContextMenu != null) tabControl.ContextMenu.Dispose(); 
				Ui.Rendering.ControlHelper.RemoveAll(tabControl);

				tabControl.Dispose();
				tabControl = null;
			}
		}

		public TabControl View 
		{
			get {return tabControl;}
		}

		public PageCollection Pages
		{
			get { return tabControl.Pages; }
		}

		public bool AllowDrop
		{
			get { return allowDrop; }
			set { allowDrop = value; }
		}

		public override void OnNodeChanged(TabNodeChange change)
		{
			switch(change)
			{
				case TabNodeChange.TabDarkColor:
					// Explicit colours apply only to the focused leaf while group tab colours are
					// shown. Other leaves keep their stored or scheme colours.
					if (this == TabbedGroups.ActiveLeaf)
					{
						if (TabbedGroups.ShowTabGroupTabs)
							tabControl.BackColor = TabbedGroups.TabDarkColor;
					}
					break;
				case TabNodeChange.TabLightColor:
					if (this == TabbedGroups.ActiveLeaf)
					{
						if (TabbedGroups.ShowTabGroupTabs)
							tabControl.ForeColor = TabbedGroups.TabLightColor;
					}
					break;
				case TabNodeChange.ActiveLeaf:
					// No leaf is focused, so every enabled leaf goes back to its unfocused look
					// and is re-enabled.
					if (TabbedGroups.ActiveLeaf == null)
					{ 
						// there is no focused pane
						if ((tabControl.Enabled) && (TabbedGroups.ShowTabGroupTabs))
						{
							// Take value from our stored non-highlighted version
							switch(TabbedGroups.Style)
							{
								case Ui.Rendering.VisualStyle.MenuItem:
								case Ui.Rendering.VisualStyle.IDE2005:
								case Ui.Rendering.VisualStyle.Office2007Blue:
								case Ui.Rendering.VisualStyle.Office2007Silver:
								case Ui.Rendering.VisualStyle.Office2007Black:
									if (TabbedGroups.SelectedLeaf == this)
									{
										if (tabControl.Pages.Count > 0)
										{
											tabControl.ColorScheme = TabbedGroups.SoftEnhancedScheme;
											tabControl.TabStyle = TabbedGroups.EnhancedStyle;
										}
										else
										{
											tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
											tabControl.TabStyle = TabbedGroups.StandardStyle;
										}
									}
									else 
									{
										tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
										tabControl.TabStyle = TabbedGroups.StandardStyle;
									}
									break;
								default:
									tabControl.BackColor = backColor;
									tabControl.ForeColor = foreColor;
									break;			
							}
						}

						// Do not call again or we mess up what we have stored
						tabControl.Enabled = true;
					}
					else 
					{ 
						// there must be a focused pane for us to know 
						// what values to stored for restoral in the disabled state
						if(this == TabbedGroups.ActiveLeaf)
						{
							tabControl.Enabled = true;
							// The current colours are saved before highlighting, so the unfocused
							// look can be restored later.
							backColor = tabControl.BackColor;
							foreColor = tabControl.ForeColor;

							if(TabbedGroups.ShowTabGroupTabs) // If TabColors are enabled
							{
								// Take our different values for the focused state
								switch(TabbedGroups.Style)
								{
									case Ui.Rendering.VisualStyle.MenuItem:
									case Ui.Rendering.VisualStyle.IDE2005:
									case Ui.Rendering.VisualStyle.Office2007Blue:
									case Ui.Rendering.VisualStyle.Office2007Silver:
									case Ui.Rendering.VisualStyle.Office2007Black:
										tabControl.ColorScheme = TabbedGroups.DarkEnhancedScheme;
										tabControl.TabStyle = TabbedGroups.EnhancedDarkStyle;
										break;
									default:
										tabControl.BackColor = TabbedGroups.TabDarkColor;
										tabControl.ForeColor = TabbedGroups.TabLightColor;
										break;			
								}
							}
						}
						else 
						{
							// Only a leaf that was still enabled gets restored here. An already
							// disabled leaf was restored on an earlier change.
							if(tabControl.Enabled)
							{
								// We are not focused but the owning window is, so let valuesbe
								// since they are probably set to the window colors.
								if (TabbedGroups.ShowTabGroupTabs)
								{
									switch(TabbedGroups.Style)
									{
										case Ui.Rendering.VisualStyle.MenuItem:
										case Ui.Rendering.VisualStyle.IDE2005:
										case Ui.Rendering.VisualStyle.Office2007Blue:
										case Ui.Rendering.VisualStyle.Office2007Silver:
										case Ui.Rendering.VisualStyle.Office2007Black:
											if (TabbedGroups.SelectedLeaf == this)
											{
												if (tabControl.Pages.Count > 0)
												{
													tabControl.ColorScheme = TabbedGroups.SoftEnhancedScheme;
													tabControl.TabStyle = TabbedGroups.EnhancedStyle;
												}
												else
												{
													tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
													tabControl.TabStyle = TabbedGroups.StandardStyle;
												}
											}
											else 
											{
												tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
												tabControl.TabStyle = TabbedGroups.StandardStyle;
											}
											break;
										default:
											tabControl.BackColor = backColor;
											tabControl.ForeColor = foreColor;
											break;			
									}
								}
							}

							// Do not call again or we mess up what we have stored
							tabControl.Enabled = false;
						}
					}
					break;
				case TabNode.TabNodeChange.ImageListChanging:
					// The control's list is dropped only if it is the group's shared list, which
					// is about to change. A page-specific list is left alone.
					if (TabbedGroups.ImageList == tabControl.ImageList)
						tabControl.ImageList = null;
					break;
				case TabNode.TabNodeChange.ImageListChanged:
					if (tabControl.ImageList == null)
						tabControl.ImageList = TabbedGroups.ImageList;
					break;
				case TabNodeChange.Style:
					// Setting Style resets ColorScheme and TabStyle, so they must be set again
					// after it.
					tabControl.Style = TabbedGroups.Style;

					// Tab presentation values will be set by above line, so get them again
					if (TabbedGroups.SelectedLeaf == this) 
					{
						// we are the selected one
						if (tabControl.Pages.Count > 0)
						{
							tabControl.ColorScheme = TabbedGroups.SoftEnhancedScheme;
							tabControl.TabStyle = TabbedGroups.EnhancedStyle;
						}
						else
						{
							tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
							tabControl.TabStyle = TabbedGroups.StandardStyle;
						}
					}
					else 
					{
						// we are not the selected one
						tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
						tabControl.TabStyle = TabbedGroups.StandardStyle;
					}
					break;
				
				case TabNodeChange.DisplayMode:
					switch(TabbedGroups.DisplayMode)
					{
						case TabDisplayMode.ShowAll:
							tabControl.HeaderVisibility = TabHeaderVisibility.ShowAlways;
							break;
						case TabDisplayMode.HideAll:
							tabControl.HeaderVisibility = TabHeaderVisibility.HideAlways;
							break;
						case TabDisplayMode.ShowSelected:
							// Headers show only on the selected leaf, so a change of SelectedLeaf
							// needs a fresh DisplayMode update to take effect.
							tabControl.HeaderVisibility = (TabbedGroups.SelectedLeaf == this ? TabHeaderVisibility.ShowAlways : TabHeaderVisibility.HideAlways);
							break;
						case TabDisplayMode.ShowTabsOnHover:
							tabControl.HeaderVisibility = TabHeaderVisibility.ShowOnHover;
							break;
						case TabDisplayMode.ShowSelectedTabsOnHover:
							tabControl.HeaderVisibility = (TabbedGroups.SelectedLeaf == this ? TabHeaderVisibility.ShowAlways : TabHeaderVisibility.ShowOnHover);
							break;
						case TabDisplayMode.ShowMultiple:
							tabControl.HeaderVisibility = TabHeaderVisibility.HideWhenSingle;
							break;
					}
					break;
				case TabNodeChange.HotkeyPrefix:
					tabControl.HotkeyPrefix = TabbedGroups.HotkeyPrefix;
					break;
			}
		}

		public override int Count 
		{ 
			get {return tabControl.Pages.Count;}
		}

		public override bool IsLeaf
		{ 
			get {return true;}
		}

		public override bool IsGroup
		{ 
			get {return false;}
		}

		public override Control Control
		{ 
			get {return tabControl;}
		}

		public override bool IsActive(bool checkFocus)
		{
			TabLeaf active = TabbedGroups.ActiveLeaf;
			// The checkFocus argument is ignored. Only matching ActiveLeaf counts.
			if ((active == null) || (this != active)) 
				return false;

			return true;
		}

		public override void WriteXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Leaf");
			writer.WriteAttributeString("Count", Count.ToString());
			writer.WriteAttributeString("Unique", Id.ToString());
			writer.WriteAttributeString("Space", Ui.Rendering.TypeConversions.DecimalToString(PercentDecimal));

			foreach(TabPage page in tabControl.Pages)
			{
				string											controlTypeName = "null";
				// Only allow the recording of the internal type name if enabled
				if(TabbedGroups.EnableDrag && page.Control != null)
					controlTypeName = page.Control.GetType().AssemblyQualifiedName;

				writer.WriteStartElement("Page");
				writer.WriteAttributeString("Title", page.Title);
				// Only whether an image list was used is saved. On load it means the group's
				// shared list.
				writer.WriteAttributeString("ImageList", (page.ImageList != null).ToString());
				writer.WriteAttributeString("ImageIndex", page.ImageIndex.ToString());
				writer.WriteAttributeString("Selected", page.Selected.ToString());
				writer.WriteAttributeString("Control", controlTypeName);
				writer.WriteAttributeString("UniqueName", page.UniqueName);

				// Add custom page data
				writer.WriteStartElement("CustomPageData");
				// The owner writes its own page data between the CustomPageData tags. Anything it
				// writes must stay inside that element.
				TabbedGroups.OnTabGroupChanged(new TabWriteEventArgs(page, writer));
				writer.WriteEndElement();

				// Close the page element
				writer.WriteEndElement();
			}
		
			// Close the leaf element
			writer.WriteEndElement();
		}

		public override void ReadXml(XmlTextReader reader)
		{
			// Extract the count
			string											countText = reader.GetAttribute(0);

			// Extract the unique number
			string											uniqueText = reader.GetAttribute(1);

			// Extract the storage value
			string											spaceText = reader.GetAttribute(2);

			// Convert values back into original type
			int												pageCount = System.Convert.ToInt32(countText);
			int												uniqueValue = System.Convert.ToInt32(uniqueText);
			decimal											spaceValue = Ui.Rendering.TypeConversions.StringToDecimal(spaceText);

			// Restore values
			Id = uniqueValue;
			PercentDecimal = spaceValue;

			// Expects exactly Count page elements. A file with fewer raises ArgumentException.
			for(int index = 0; index < pageCount; index++)
			{
				if (reader.Read() == false)	
					throw new ArgumentException("An element was expected but could not be read in");

				if(reader.Name == "Page")
				{
					TabPage page = new TabPage();

					string title = reader.GetAttribute(0);
					string imgList = reader.GetAttribute(1);
					string imgIndex = reader.GetAttribute(2);
					string selected = reader.GetAttribute(3);
					string controlType = reader.GetAttribute(4);
					string uniqueName = String.Empty;
					// Older saves have no UniqueName attribute, so an empty name is used for them.
					if (reader.AttributeCount >= 6)
						uniqueName = reader.GetAttribute(5);

					bool propUseImageList = System.Convert.ToBoolean(imgList);
					int propImageIndex = System.Convert.ToInt32(imgIndex);
					bool propSelected = System.Convert.ToBoolean(selected);

					// Set properties in strict order!
					page.Title = title;
					page.UniqueName = uniqueName;
					// The order of title, name and index comes from the page's own property rules.
					// Do not reorder these.
					page.ImageIndex = propImageIndex;

					// Selected must be set before added to collection
					page.Selected = propSelected;

					// Use the group image list if one was recorded
					if (propUseImageList)
						page.ImageList = TabbedGroups.ImageList;
	
					if (controlType != "null")
					{
						try
						{
							// Create type from the saved string
							System.Type type = System.Type.GetType(controlType);

							// Only windows forms controls may be created for a page
							if ((type != null) && typeof(Control).IsAssignableFrom(type) && !type.IsAbstract)
							{
								// Extract the assembly for the instance type
								System.Reflection.Assembly assembly = type.Assembly;

								if (assembly != null)
								{
									// Create an instance of the control
									object instance = assembly.CreateInstance(type.FullName);

									// Is the control a windows forms control
									Control control = instance as Control;
									if (control != null)
										page.Control = control;
								}
							}
						}
						catch{}
					}
					
					// Move on to the custom data element
					if (reader.Read() == false)	
						throw new ArgumentException("An element was expected but could not be read in");

					if(reader.Name != "CustomPageData")
						throw new ArgumentException("Expected 'CustomPageData' element was not found");

					// Read before the handler runs, because the handler may move the reader
					// forward.
					bool									isEmpty = reader.IsEmptyElement;

					// Allow handler to extract PageData information
					TabReadEventArgs									readArgs = new TabReadEventArgs(page, reader);
					TabbedGroups.OnTabGroupSelected(readArgs);
				
					// Only add node out if event handler says so
					if (readArgs.Cancel == false)
						tabControl.Pages.Add(page);

					// Skips the rest of the custom data until its end tag. An empty element has no
					// end tag to look for.
					while(isEmpty == false  &&  ((reader.NodeType != XmlNodeType.EndElement)  ||  (reader.Name != "CustomPageData")))
					{
						if (reader.Read() == false)	
							throw new ArgumentException("An element was expected but could not be read in");
					}

					// Move past the custom data
					if (reader.Read() == false)	
						throw new ArgumentException("An element was expected but could not be read in");

					// We need to find the closing element to continue on from
					if (reader.NodeType != XmlNodeType.EndElement)
						throw new ArgumentException("End of 'page' element expected but missing");
				}
				else
					throw new ArgumentException("Unknown element was encountered");
			}
		}

		internal void OnClosePage(object sender, EventArgs e)
		{
			// As long as we are allowed to remove the last page, go ahead and remove the selected page
			if ((tabControl.Pages.Count > 0) || (TabbedGroups.ShowDragHandles == true))
			{
				// Create event arguments instance for event firing
				TabEventArgs							args = new TabEventArgs(this, tabControl, tabControl.SelectedPage);

				// Fire the event
				TabbedGroups.OnSequenceChanging(args);

				// Callee does not want to cancel or last page and not allowed then do action
				if ((args.Cancel == false)  &&  (tabControl.Pages.Count > 0))
				{
					// If a group is focused then clear the focus
					if (TabbedGroups.ActiveLeaf != null)
						TabbedGroups.ActiveLeaf = null;

					// Remove the selected page
					tabControl.Pages.Remove(tabControl.SelectedPage);
				}
			}
		}

		internal void OnToggleSelected(object sender, EventArgs e)
		{
			if ((TabbedGroups.ActiveLeaf == this))
				TabbedGroups.ActiveLeaf = null;
			else
				TabbedGroups.ActiveLeaf = this;
		}

		internal void OnCloseAll(object sender, EventArgs e)
		{
			// If we are currently selected
			if (TabbedGroups.ActiveLeaf != null)
				TabbedGroups.ActiveLeaf = null;

			// Grow ourselves to fill parent
			TabbedGroups.RecoverAllVisible();
		}

		internal void OnMovePrevious(object sender, EventArgs e)
		{
			// Find first previous sibling that is a leaf instance
			TabLeaf sibling = TabbedGroups.GetPreviousLeaf(this);
			if (sibling != null)
			{
				// If a group is focused then clear the focus
				if (TabbedGroups.ActiveLeaf != null)
					TabbedGroups.ActiveLeaf = null;

				// Switch position around with the sibling
				MovePageTo(sibling);
			}
		}

		internal void OnMoveNext(object sender, EventArgs e)
		{
			// Find first next sibling that is a leaf instance
			TabLeaf sibling = TabbedGroups.GetNextLeaf(this);
			if (sibling != null)
			{
				// If a group is focused then clear the focus
				if (TabbedGroups.ActiveLeaf != null)
					TabbedGroups.ActiveLeaf = null;

				// Switch position around with the sibling
				MovePageTo(sibling);
			}
		}

		internal void OnMoveBefore(object sender, EventArgs e)
		{
			MoveNodeBefore(this, false);
		}

		internal void OnMoveAfter(object sender, EventArgs e)
		{
			MoveNodeAfter(this, false);
		}

		internal void MoveNodeBefore(TabLeaf source, bool first)
		{
			// Cast parent to relavent type
			TabGroup sequence = Parent as TabGroup;
			if (sequence != null) 
			{
				// If a group is focused then clear the focus
				if (TabbedGroups.ActiveLeaf != null)
					TabbedGroups.ActiveLeaf = null;

				// Split across horizontally
				if (sequence.Direction == Ui.Rendering.Orientation2.Vertical) 
					MoveToSibling(sequence, source, first);
				else 
					SplitLeaf(sequence, source, first);
			}
		}

		internal void MoveNodeAfter(TabLeaf source, bool first)
		{
			// Cast parent to relavent type
			TabGroup sequence = Parent as TabGroup;
			if (sequence != null) 
			{
				// If a group is focused then clear the focus
				if (TabbedGroups.ActiveLeaf != null)
					TabbedGroups.ActiveLeaf = null;

				// Split across horizontally
				if (sequence.Direction == Ui.Rendering.Orientation2.Horizontal) 
					MoveToSibling(sequence, source, first);
				else 
					SplitLeaf(sequence, source, first);
			}
		}
		
		internal void DockToRoot(bool first)
		{
			// Cast parent to relavent type
			TabGroup sequence = TabbedGroups.RootSequence;
			if (sequence != null) 
			{
				// Split across horizontally
				if (sequence.Direction == Ui.Rendering.Orientation2.Horizontal) 
					MoveToSequence(sequence, first);
				else 
					SplitSequence(sequence, first);
			}
		}
		
		internal void DockToRootVertical(bool first)
		{
			// Cast parent to relavent type
			TabGroup sequence = TabbedGroups.RootSequence;
			if (sequence != null) 
			{
				// Split across horizontally
				if (sequence.Direction == Ui.Rendering.Orientation2.Vertical)
					MoveToSequence(sequence, first);
				else 
					SplitSequence(sequence, first);
			}
		}
		
		internal void MovePageTo(TabLeaf target)
		{
			// Each move follows the same pattern. It stops selection renumbering, makes the
			// change, restores the saved flag, and then updates once if the flag was set.
			TabbedGroups.BeginSelectionUpdate();
			
			// Prevent sub-actions from causing a renumber until we are finished
			bool restore = TabbedGroups.RestoreSelection;
			TabbedGroups.RestoreSelection = false;

			// Remove from existing collection
			TabPage page = tabControl.SelectedPage;
			tabControl.Pages.Remove(page);
			// Adding the page to the target runs OnPageInserted there, which restyles it if it is
			// already the selected leaf.
			target.Pages.Add(page);
			TabbedGroups.SelectedLeaf = target;

			// Need to select correct tab in new owner
			TabControl targetControl = target.Control as TabControl;
			// The target's Control is its TabControl, so this cast holds for any TabLeaf.
			targetControl.SelectedPage = page;
			targetControl.ScrollToPage(page);

			// Restore numbering preference
			TabbedGroups.RestoreSelection = restore;
			if (TabbedGroups.RestoreSelection)
				TabbedGroups.RecoverAllVisible();

			TabbedGroups.EndSelectionUpdate();
		}

		private void DefineContextMenu(TabControl view)
		{
			// Define Menu of tab
			closeMenuItem						= new System.Windows.Forms.ToolStripMenuItem("");
			closeSeparator						= new System.Windows.Forms.ToolStripSeparator();
			prominentMenuItem						= new System.Windows.Forms.ToolStripMenuItem("");
			rebalanceMenuItem						= new System.Windows.Forms.ToolStripMenuItem("");
			moveSeparator						= new System.Windows.Forms.ToolStripSeparator();
			newHorizontalMenuItem						= new System.Windows.Forms.ToolStripMenuItem("", images.Images[0]);
			newVerticalMenuItem						= new System.Windows.Forms.ToolStripMenuItem("", images.Images[1]);
			moveNextMenuItem						= new System.Windows.Forms.ToolStripMenuItem("");
			movePreviousMenuItem						= new System.Windows.Forms.ToolStripMenuItem("");

			// Hook into context menu
			closeMenuItem.Click += new EventHandler(this.OnClosePage);
			prominentMenuItem.Click += new EventHandler(this.OnToggleSelected);
			rebalanceMenuItem.Click += new EventHandler(this.OnCloseAll);
			newHorizontalMenuItem.Click += new EventHandler(this.OnMoveBefore);
			newVerticalMenuItem.Click += new EventHandler(this.OnMoveAfter);
			moveNextMenuItem.Click += new EventHandler(this.OnMoveNext);
			movePreviousMenuItem.Click += new EventHandler(this.OnMovePrevious);
			view.ContextMenuOpening += new System.ComponentModel.CancelEventHandler(this.OnViewContextMenuOpening);
		}

		// Set this pane as the selected one
		private void OnViewFocused(object sender, EventArgs e)
		{
			TabbedGroups.SelectedLeaf = this;
		}

		// All pages have been removed
		private void OnPagesCleared()
		{
			if (TabbedGroups.RestoreSelection)
				TabbedGroups.RecoverAllVisible();

			// If we have a container then notify it of change
			if (TabbedGroups.TrackChanges)
				TabbedGroups.Dirty = true;
		}

		// A page has been inserted at index position value
		private void OnPageInserted(int index, object value)
		{
			// Ensure we are selected
			if (TabbedGroups.SelectedLeaf == null)
				TabbedGroups.SelectedLeaf = this;

			if (TabbedGroups.SelectedLeaf == this)
			{
				tabControl.ColorScheme = TabbedGroups.SoftEnhancedScheme;
				tabControl.TabStyle = TabbedGroups.EnhancedStyle;
			}

			// If we have a container then notify it of change
			if (TabbedGroups.TrackChanges)
				TabbedGroups.Dirty = true;
		}

		// A page has been removed, when no page is left we need to alter view
		private void OnPageRemoved(int index, object value)
		{			
			// An empty leaf drops the enhanced look, since the selected styling needs at least one
			// page.
			if (tabControl.Pages.Count == 0)
			{
				tabControl.ColorScheme = TabbedGroups.SoftWhiteScheme;
				tabControl.TabStyle = TabbedGroups.StandardStyle;

				if (TabbedGroups.RestoreSelection)
					TabbedGroups.RecoverAllVisible();
			}

			// If we have a container then notify it of change
			if (TabbedGroups.TrackChanges)
				TabbedGroups.Dirty = true;
		}

		private void OnViewContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool createdMenu = false;

			if (tabControl.ContextMenuStrip == null)
			{
				tabControl.ContextMenuStrip = new ContextMenuStrip();
				createdMenu = true;
			}
			else
			{
				// A reused strip is emptied first so the shared menu items are not added twice.
				tabControl.ContextMenuStrip.Items.Clear();
			}

			// A Closed handler is added on every opening. OnContextMenuClosed removes it and
			// detaches the strip, so the handler does not pile up.
			tabControl.ContextMenuStrip.Closed += new ToolStripDropDownClosedEventHandler(OnContextMenuClosed);

			tabControl.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { closeMenuItem, closeSeparator, prominentMenuItem, rebalanceMenuItem, moveSeparator, 
			 													newHorizontalMenuItem, newVerticalMenuItem, moveNextMenuItem, movePreviousMenuItem});
		
			if (!TabbedGroups.DisableTabs)
			{
				bool								hasSelection = tabControl.SelectedIndex != -1;

				// Update entry text based on state
				closeMenuItem.Text = TabbedGroups.CloseText;
				prominentMenuItem.Text = TabbedGroups.ProminentText;
				rebalanceMenuItem.Text = TabbedGroups.RebalanceText;
				movePreviousMenuItem.Text = TabbedGroups.MovePreviousText;
				moveNextMenuItem.Text = TabbedGroups.MoveNextText;
				newVerticalMenuItem.Text = TabbedGroups.NewVerticalGroupText;
				newHorizontalMenuItem.Text = TabbedGroups.NewHorizontalGroupText;

				closeMenuItem.ShortcutKeys = TabbedGroups.CloseShortcut;
				prominentMenuItem.ShortcutKeys = TabbedGroups.NewTabShortcut;
				rebalanceMenuItem.ShortcutKeys = TabbedGroups.RebalanceShortcut;
				movePreviousMenuItem.ShortcutKeys = TabbedGroups.ProminentShortcut;
				moveNextMenuItem.ShortcutKeys = TabbedGroups.NextGroupShortcut;
				newVerticalMenuItem.ShortcutKeys = TabbedGroups.VerticalGroupShortcut;
				newHorizontalMenuItem.ShortcutKeys = TabbedGroups.HorizontalGroupShortcut;

				prominentMenuItem.Visible = true;
				rebalanceMenuItem.Visible = true;

				// Close is offered only when the control shows a close button and a page is
				// selected.
				closeMenuItem.Visible = tabControl.ShowCloseButton ? hasSelection : false;
				closeSeparator.Visible = tabControl.ShowCloseButton ? hasSelection : false;

				prominentMenuItem.Checked = (TabbedGroups.ActiveLeaf == this);
				
				// Splitting needs at least two pages, so the source leaf keeps one page and never
				// ends up empty.
				bool canSplit = hasSelection && (tabControl.Pages.Count > 1);
				newVerticalMenuItem.Visible = canSplit;
				newHorizontalMenuItem.Visible = canSplit;
				moveSeparator.Visible = canSplit;

				moveNextMenuItem.Visible = hasSelection && (TabbedGroups.GetNextLeaf(this) != null);
				movePreviousMenuItem.Visible = hasSelection && (TabbedGroups.GetPreviousLeaf(this) != null);

				// The separator shows when either split or move items are visible, so it stays
				// when only move items are available.
				moveSeparator.Visible |= moveNextMenuItem.Visible | movePreviousMenuItem.Visible;
			}
			else
			{
				closeMenuItem.Visible = false;
				prominentMenuItem.Visible = false;
				rebalanceMenuItem.Visible = false;
				movePreviousMenuItem.Visible = false;
				moveNextMenuItem.Visible = false;
				newVerticalMenuItem.Visible = false;
				newHorizontalMenuItem.Visible = false;
			
				closeSeparator.Visible = false;
				moveSeparator.Visible = false;
			}

			// Finally fire the event for external handling
			TabContextMenuEventArgs menuArgs = new TabContextMenuEventArgs(this, tabControl, tabControl.SelectedPage, tabControl.ContextMenuStrip);
			// The menu is passed to external handlers after the built-in items are set, so those
			// handlers can add items, hide items or cancel.
			TabbedGroups.OnSequenceChanged(menuArgs);

			// See if we have any 'visible' items in the context menu item collection
			int visibleCount = 0;
			
			foreach(ToolStripItem item in tabControl.ContextMenuStrip.Items)
			{
				if (item.Visible)
					visibleCount++;
			}

			// The menu is suppressed when a handler cancels, or when nothing is visible on a strip
			// this leaf did not just create. A strip created on this opening is kept even if it
			// has no visible items.
			e.Cancel = menuArgs.Cancel || ((visibleCount == 0) && !createdMenu);

			// Detaches the strip so the next opening starts fresh. On this path
			// OnContextMenuClosed never runs, so its Closed hook stays attached.
			if(e.Cancel)
			{
				tabControl.ContextMenuStrip.Items.Clear();
				tabControl.ContextMenuStrip = null;
			}
		}

		private void MoveToSequence(TabGroup sequence, bool first)
		{
			TabbedGroups.BeginSelectionUpdate();

			// Prevent sub-actions from causing a renumber until we are finished
			bool restore = TabbedGroups.RestoreSelection;
			TabbedGroups.RestoreSelection = false;

			TabLeaf target = null;
			if (first) 
				target = sequence.InsertNewLeaf(0);
			else 
				target = sequence.AddNewLeaf();

			TabPage page = tabControl.SelectedPage;
			tabControl.Pages.Remove(page);
			target.Pages.Add(page);
			TabbedGroups.SelectedLeaf = target;

			// Restore numbering preference
			TabbedGroups.RestoreSelection = restore;
			if (TabbedGroups.RestoreSelection)
				TabbedGroups.RecoverAllVisible();

			TabbedGroups.EndSelectionUpdate();
		}

		private void MoveToSibling(TabGroup sequence, TabLeaf source, bool first)
		{
			TabbedGroups.BeginSelectionUpdate();

			// Prevent sub-actions from causing a renumber until we are finished
			bool  restore = TabbedGroups.RestoreSelection;
			TabbedGroups.RestoreSelection = false;

			// When first is true the new leaf goes before this one. Otherwise it goes right after
			// this one, and at the end of the parent it is appended.
			int position = sequence.IndexOf(this);
			TabLeaf target = null;
			if(first) 
				target = sequence.InsertNewLeaf(position); 
			else if (position == (sequence.Count - 1)) 
				target = sequence.AddNewLeaf(); 
			else 
				target = sequence.InsertNewLeaf(position + 1);
			
			// Extract from dragging source
			TabControl sourceControl = source.Control as TabControl;
			TabPage page = sourceControl.SelectedPage;
			sourceControl.Pages.Remove(page);

			// Add into new target destination
			target.Pages.Add(page);
			TabbedGroups.SelectedLeaf = target;
			
			// Restore numbering preference
			TabbedGroups.RestoreSelection = restore;
			if (TabbedGroups.RestoreSelection)
				TabbedGroups.RecoverAllVisible();

			TabbedGroups.EndSelectionUpdate();
		}

		private void SplitSequence(TabGroup sequence, bool first)
		{
			TabbedGroups.BeginSelectionUpdate();

			// Prevent sub-actions from causing a renumber until we are finished
			bool restore = TabbedGroups.RestoreSelection;
			TabbedGroups.RestoreSelection = false;

			TabbedGroups.BeginSuspend();

			// The new parent runs across the root's direction. Example: a Vertical root gives a
			// Horizontal parent holding the old contents plus the new leaf.
			Ui.Rendering.Orientation2 direction = ((sequence.Direction == Ui.Rendering.Orientation2.Vertical) ? Ui.Rendering.Orientation2.Horizontal : Ui.Rendering.Orientation2.Vertical);

			TabGroup newParent = new TabGroup(TabbedGroups, sequence, direction);
			TabGroup newChild = new TabGroup(TabbedGroups, newParent, sequence.Direction);

			// Move the existing sequence across 
			int total = sequence.Count;
			for(int index = 0; index < total; index++)
			{
				// Always takes index 0, because each RemoveAt shifts the rest down. The loop count
				// is fixed before the loop because Count shrinks as it runs.
				TabNode node = sequence[0];
				sequence.RemoveAt(0, false, false);
				node.SetParent(newChild);
				newChild.Add(node, false);
			}

			// Add horizontal sub splitter
			newParent.Add(newChild, true);

			TabLeaf target = null;
			if (first)
				target = newParent.InsertNewLeaf(0);
			else
				target = newParent.AddNewLeaf();

			// Remove page for existing leaf
			TabPage page = tabControl.SelectedPage;
			tabControl.Pages.Remove(page);

			// Add into new leaf destination
			target.Pages.Add(page);

			// Add new parent under the main one
			sequence.Add(newParent, true);

			// Layout is held off from BeginSuspend until here, so the tree is never drawn half
			// rebuilt.
			TabbedGroups.EndSuspend(1);
			TabbedGroups.SelectedLeaf = target;

			// Restore numbering preference
			TabbedGroups.RestoreSelection = restore;
			if (TabbedGroups.RestoreSelection)
				TabbedGroups.RecoverAllVisible();

			TabbedGroups.EndSelectionUpdate();
		}

		private void SplitLeaf(TabGroup sequence, TabLeaf source, bool first)
		{
			TabbedGroups.BeginSelectionUpdate();

			// Prevent sub-actions from causing a renumber until we are finished
			bool restore = TabbedGroups.RestoreSelection;
			TabbedGroups.RestoreSelection = false;

			// Re-calculate the direction
			Ui.Rendering.Orientation2 direction = ((sequence.Direction == Ui.Rendering.Orientation2.Vertical) ? Ui.Rendering.Orientation2.Horizontal : Ui.Rendering.Orientation2.Vertical);

			// Create new parent in the opposite direction to the original parent
			TabGroup newParent = new TabGroup(TabbedGroups, sequence, direction);

			// Create two new leaves
			TabLeaf remainingLeaf = newParent.AddNewLeaf();
			TabLeaf movedLeaf = newParent.AddNewLeaf();
			
			if(first)
			{
				// Moved page is to appear at the top or left hand side
				TabLeaf target = remainingLeaf;
				remainingLeaf = movedLeaf;
				movedLeaf = target;
			}
			
			TabControl sourceControl = source.Control as TabControl;
			TabPage page = sourceControl.SelectedPage;
			// The source can be another leaf, as when a drag drops here. So the page is taken from
			// the source, while the remaining pages always come from this leaf.
			sourceControl.Pages.Remove(page);
			movedLeaf.Pages.Add(page);
			
			// Move remaining pages from old leaf to new leaf
			int total = tabControl.Pages.Count;
			// Loops over a fixed count and takes index 0 each time, which keeps the original page
			// order in the remaining leaf.
			for(int index = 0; index < total; index++)
			{
				// Always extract the first page
				page = tabControl.Pages[0];
				tabControl.Pages.RemoveAt(0);

				// Add to the new leaf in the same order
				remainingLeaf.Pages.Add(page);
			}
			
			// Put the new parent where the originally leaf was
			sequence.Replace(this, newParent);

			// Dispose of unwanted control
			TabbedGroups.RemoveElement(this,false);

			TabbedGroups.SelectedLeaf = movedLeaf;
			
			// Restore numbering preference
			TabbedGroups.RestoreSelection = restore;
			if (TabbedGroups.RestoreSelection)
				TabbedGroups.RecoverAllVisible();

			TabbedGroups.EndSelectionUpdate();

			// Finally dispose of the unwanted leaf control
			Dispose();
		}

		private void OnContextMenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			ContextMenuStrip			cms = (ContextMenuStrip)sender;

			// Remove the context menu from the sender when the menu element closes.
			if(tabControl.ContextMenuStrip != null)
			{
				tabControl.ContextMenuStrip.Closed -= new ToolStripDropDownClosedEventHandler(OnContextMenuClosed);
				// Detaching the strip means the next ContextMenuOpening creates or rebuilds the
				// menu from the current state.
				tabControl.ContextMenuStrip = null;
			}
		}

		private void OnPageDragStarted(TabControl sender, TabPage page, MouseEventArgs e)
		{
			if (!TabbedGroups.DisableTabs)
			{
				// Saved so the cursor can be put back when the drag ends or is cancelled.
				savedCursor = tabControl.Cursor;

				switch(TabbedGroups.TabShape)
				{
					case Ui.Rendering.DragFeedbackStyle.Ghost:
						dragHandler = new GhostDragHandler(true, TabbedGroups, this, tabControl);	
						break;
					case Ui.Rendering.DragFeedbackStyle.Solid:
						dragHandler = new OutlineDragHandler(true, TabbedGroups, this, tabControl);	
						break;
					case Ui.Rendering.DragFeedbackStyle.Indicator:
						dragHandler = new TabStrip(true, TabbedGroups, this, tabControl);	
						break;
					case Ui.Rendering.DragFeedbackStyle.NoIndicator:
						dragHandler = new TabStrip(false, TabbedGroups, this, tabControl);	
						break;
				}
			}
		}

		private void OnPageDragMoved(object sender, MouseEventArgs e)
		{
			if (!TabbedGroups.DisableTabs)
			{
				// The drag handler works in screen coordinates while the mouse event gives client
				// coordinates.
				Point							screenPoint = tabControl.PointToScreen(new Point(e.X, e.Y));
				// dragHandler is only assigned when DisableTabs is false at drag start and
				// TabShape matches one of the four listed styles. Otherwise it is null here.
				dragHandler.MouseMove(screenPoint);
			}
		}

		private void OnPageDragEnded(TabControl sender, MouseEventArgs e)
		{
			if (!TabbedGroups.DisableTabs)
			{
				// Exit runs inside the overlay scope, so whatever the handler paints or changes
				// during the drop is tied to that scope's lifetime.
				using(new Crownwood.DotNetMagic.Painting.ScreenOverlay(TabbedGroups))
				{
					dragHandler.Exit();
				}
				
				dragHandler = null;
				
				// Exit can move this leaf's last page or split the leaf, which may dispose this
				// control and null tabControl. That is why this check is here.
				if (tabControl != null)
					tabControl.Cursor = savedCursor;
			}
		}

		private void OnPageDragAborted(TabControl sender, MouseEventArgs e)
		{
			if (!TabbedGroups.DisableTabs)
			{
				dragHandler.EndFeedback();
				dragHandler = null;
				tabControl.Cursor = savedCursor;
			}
		}

		private void OnViewDragEnter(object sender, DragEventArgs e)
		{
			// Disable as default
			e.Effect = DragDropEffects.None;
			dropAllowed = false;

			// Ignore drops while tabs are disabled
			if (!TabbedGroups.DisableTabs)
			{
				// Check for compatible content
				dropAllowed = IsDropAllowed(e, true);
				if (dropAllowed)
				{
					// A new accumulator is made for each drag entry. It is dropped again on leave
					// or drop, so it never outlives a drag.
					overlay = new Ui.Rendering.RegionAccumulator();

					// Begin feedback using the control style
					overlay.Start(TabbedGroups.Style);

					// Show the drag rectangle
					ShowDropRectangle();

					// Show goodness
					e.Effect = DragDropEffects.Copy;
				}
			}
		}
	
		private void OnViewDragOver(object sender, DragEventArgs e)
		{
			// Disable as default
			e.Effect = DragDropEffects.None;

			// Ignore drops while tabs are disabled
			if (!TabbedGroups.DisableTabs)
			{
				// Check for compatible content
				bool			allowed = IsDropAllowed(e, false);

				// Only need to change if current value is different than new value
				if (allowed != dropAllowed)
				{
					if (allowed) 
					{
						// Create the accumulator if the drag was refused on entry
						if (overlay == null)
						{
							overlay = new Ui.Rendering.RegionAccumulator();
							overlay.Start(TabbedGroups.Style);
						}

						// Show the drag rectangle
						ShowDropRectangle();
					}
					else
						// Remove the drag rectangle
						overlay.UpdateDirtyRegion(Rectangle.Empty);
				}

				// Remember new value
				dropAllowed = allowed;

				if (dropAllowed)
					// Show goodness
					e.Effect = DragDropEffects.Copy;
			}
		}
		
		private void OnViewDragDrop(object sender, DragEventArgs e)
		{
			// The overlay exists only while dropAllowed is true, so checking this flag first keeps
			// Flush from running on a null overlay.
			if (dropAllowed)
			{
				// Remove the drag rectangle
				overlay.Flush();
				overlay = null;

				// Check what type of content it is...

				// Is a TabGroupLeaf object?
				if (HasTagHolder(e))
					TabbedGroups.OnTabDropped(this, tabControl, GetTagHolder(e));
				// or has user defined type?
				else if ((TabbedGroups.ContextType != null) && HasContextData(e))
					TabbedGroups.OnTabDragEntered(this, tabControl, GetContextData(e));
				else
					// Note, GetData is the the raw data
					TabbedGroups.OnTabDragLeft(this, tabControl, e);
			}

			// In actual fact this line is not needed since OnDragEnter will always be fired
			// before the drag can happen and every OnDragEnter should always get an OnDragLeave . . .
			dropAllowed = false;
		}

		private void OnViewDragLeave(object sender, EventArgs e)
		{
			// Only a drag that was allowed created an overlay, so only that case has a rectangle
			// to flush.
			if (dropAllowed)
			{
				// Remove the drag rectangle
				overlay.Flush();
				overlay = null;
			}

			dropAllowed = false;
		}

		private bool IsDropAllowed(DragEventArgs e, bool entering)
		{
			// Data from another group in this layout is accepted first. A user-defined type is
			// checked only when the owning control declares a ContextType. Anything else is
			// accepted only if the owner's handler says so.
			bool									allowed = HasTagHolder(e);

			// Do not bother with alowing user types if the groups has no dragdrop type
			if (!allowed)
				if (TabbedGroups.ContextType != null)
					allowed = HasContextData(e);
			
			// No known data present
			if (!allowed)
			{
				// Allow user to override any settings
				if (entering)
					allowed = TabbedGroups.OnTabDragOver(this, tabControl, e);
				else
					allowed = TabbedGroups.OnTabDragDrop(this, tabControl, e);
			}	
			
			return allowed;
		}

		private bool HasTagHolder(DragEventArgs e)
		{
			return e.Data.GetDataPresent(typeof(TabbedGroupsControl.TagHolder));
		}

		private bool HasContextData(DragEventArgs e)
		{
			return e.Data.GetDataPresent(TabbedGroups.ContextType as System.Type);
		}

		private TabbedGroupsControl.TagHolder GetTagHolder(DragEventArgs e)
		{
			return (TabbedGroupsControl.TagHolder)e.Data.GetData(typeof(TabbedGroupsControl.TagHolder));
		}

		private object GetContextData(DragEventArgs e)
		{
			return e.Data.GetData(TabbedGroups.ContextType as System.Type);
		}

		private void ShowDropRectangle()
		{
			// Paint in client area of control
			Rectangle								clientRect = new Rectangle(new Point(0,0), tabControl.ClientSize);	
			// Converts the client rectangle to screen coordinates because the overlay paints
			// across the whole screen rather than inside this control.
			overlay.UpdateDirtyRegion(tabControl.RectangleToScreen(clientRect));
		}
	}
}

/*
 * Keeps one leaf of a tab-group tree: a TabStripPanel whose pages it owns, tied to the
 * TabbedGroupsControl held in _manager. The constructor builds the panel from a type the manager
 * supplies and hooks its drag, focus and page-collection events, so most behaviour runs as event
 * handlers that call back into the manager. Page moves and splits change the tree inside
 * BeginRefresh/EndRefresh and switch ReactivateOnRemove off during the move, so emptying a leaf
 * mid-move does not trigger Rebalance early. ApplyChange applies the manager's look and enabled
 * state for each change kind it receives. WriteXml and ReadXml save and restore the pages, with
 * attributes read back by position, so both must keep the same order.
 */
namespace Ui.Controls {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Imaging;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// Leaf node of the group tree: it holds pages directly, reports IsLeaf true and
    /// IsGroupContainer false, and offers its TabStripPanel as the content view.
    /// </summary>
    internal class TabLeaf : TabGroupBase {
        private const int ImageWidth = 16;
        private const int ImageHeight = 16;
        /// <summary>
        /// Indexes into _menuImages for the images on the new-horizontal and new-vertical menu
        /// items built in CreateMenuItems.
        /// </summary>
        private const int ImageNewHorizontal = 0;
        private const int ImageNewVertical = 1;
        /// <summary>
        /// Static, so the image list is loaded once by the static constructor and shared by every
        /// leaf.
        /// </summary>
        private static ImageList _menuImages;
        private ToolStripMenuItem _closeItem;
        private ToolStripSeparator _closeSeparator;
        private ToolStripMenuItem _prominentItem;
        private ToolStripMenuItem _rebalanceItem;
        private ToolStripSeparator _moveSeparator;
        private ToolStripMenuItem _movePreviousItem;
        private ToolStripMenuItem _moveNextItem;
        private ToolStripMenuItem _newVerticalItem;
        private ToolStripMenuItem _newHorizontalItem;
        /// <summary>
        /// Cursor saved when a tab drag starts and put back when the drag ends or is cancelled.
        /// </summary>
        private Cursor _savedCursor;
        /// <summary>
        /// True while an external drag is over this leaf and IsValidDrop accepted it; OnDragDrop
        /// and OnDragLeave only act on the feedback when it is set.
        /// </summary>
        private bool _dragInside;
        /// <summary>
        /// Set true in the constructor and read or written only through the AllowDrop property.
        /// </summary>
        private bool _allowDrop;
        /// <summary>
        /// Colours captured after construction and each time the leaf becomes active; the
        /// deactivation paths of ApplyChange restore them for styles outside the office family.
        /// </summary>
        private Color _backColor;
        private Color _foreColor;
        /// <summary>
        /// Feedback line shown during an external drag; created in OnDragEnter or OnDragOver and
        /// quit in OnDragDrop or OnDragLeave.
        /// </summary>
        private Crownwood.DotNetMagic.Painting.DragFeedbackBase _dragFeedback;
        /// <summary>
        /// Created by OnTabDragStarted from the manager's Shape and set back to null when the drag
        /// ends or is cancelled.
        /// </summary>
        private ZoneDragHandler _dragHandler;
        /// <summary>
        /// The panel that shows this leaf's pages; Dispose sets it to null.
        /// </summary>
        private TabStripPanel _tabControl;

        /// <summary>
        /// Loads the menu bitmap embedded next to TabbedGroupsControl and cuts it into 16x16 images
        /// for the two new-group menu items.
        /// </summary>
        static TabLeaf() {
            _menuImages = Crownwood.DotNetMagic.Painting.ImageLoader.LoadImageList(typeof(TabbedGroupsControl), "Crownwood.DotNetMagic.Resources.ImagesTabbedGroups.bmp", new System.Drawing.Size(16, 16), new System.Drawing.Point(0, 0));
        }

        /// <summary>
        /// The page control comes from RequestPageType, so the manager picks the TabStripPanel
        /// type; Activator needs a public parameterless constructor on it. The order is events
        /// first, then menu items (which hook ClosingTab), then the initial ShowMode, then
        /// OnPageCreating, and only then the colour capture.
        /// </summary>
        public TabLeaf(TabbedGroupsControl manager, TabGroupBase parent)
         : base(manager, parent) {
            // Create an instance of the control that we use to visually display leaf
            System.Type pageType = manager.RequestPageType();
            // Throws InvalidCastException if the manager returns a type that does not derive from
            // TabStripPanel.
            _tabControl = (TabStripPanel)System.Activator.CreateInstance(pageType);
            _allowDrop = true;
            _dragInside = false;
            // Setup drag and drop operations
            _tabControl.AllowDrop = true;
            _tabControl.DragOutsideEnabled = true;
            _tabControl.ShowBottomBorderLine = true;
            _tabControl.HeaderShadowFlagProperty = true;
            // Link events we require
            _tabControl.DragDrop += new System.Windows.Forms.DragEventHandler(OnDragDrop);
            _tabControl.DragEnter += new System.Windows.Forms.DragEventHandler(OnDragEnter);
            _tabControl.DragOver += new System.Windows.Forms.DragEventHandler(OnDragOver);
            _tabControl.DragLeave += new System.EventHandler(OnDragLeave);
            _tabControl.TabDragStarted += new TabDragEventHandler(OnTabDragStarted);
            _tabControl.TabDragMove += new System.Windows.Forms.MouseEventHandler(OnTabDragMove);
            _tabControl.TabDragEnter += new TabMouseEventHandler(OnTabDragEnded);
            _tabControl.TabDragLeave += new TabMouseEventHandler(OnTabDragCancelled);
            _tabControl.TabPages.Cleared += new Crownwood.DotNetMagic.Painting.ButtonsClearedHandler(OnPagesCleared);
            _tabControl.TabPages.Inserted += new Crownwood.DotNetMagic.Painting.ButtonEventHandler(OnPageInserted);
            _tabControl.TabPages.Removed += new Crownwood.DotNetMagic.Painting.ButtonEventHandler(OnPageRemoved);
            // Both focus events lead to OnControlGotFocus, so the leaf becomes FocusedGroup
            // however the panel reports focus.
            _tabControl.GotFocus += new EventHandler(OnControlGotFocus);
            _tabControl.GotFocusEvent += new EventHandler(OnControlGotFocus);
            _tabControl.SelectionChanged += new System.EventHandler(OnClosePage);
            _dragHandler = null;
            _dragFeedback = null;
            // Menu items are made once and reused each time a menu is requested; Dispose expects
            // them to be non-null.
            CreateMenuItems(_tabControl);
            // Sets the first ShowMode from the manager's TabDisplayMode before the manager sees
            // the control.
            ApplyChange(TabGroupBase.TabChangeKind.TabDisplayMode);
            // Give the manager access to the control
            _manager.OnPageCreating(_tabControl);
            // Captured after OnPageCreating, so the colours later restored are the ones the
            // manager may have set.
            _backColor = _tabControl.BackColor;
            _foreColor = _tabControl.ForeColor;
            // While any group is active, ApplyChange leaves only that group enabled; a new leaf
            // cannot be that group, so it starts disabled.
            if (_manager.ActiveGroup != null) _tabControl.Enabled = false;
        }

        /// <summary>
        /// Unhooks and disposes the seven click items, then, if the panel still exists, reports it
        /// to the manager through OnPageCreated, unhooks all its events and disposes it. Because
        /// _tabControl is set to null, a later call skips the panel block.
        /// </summary>
        public override void Dispose() {
            _closeItem.Click -= new System.EventHandler(OnClosePage);
            _prominentItem.Click -= new System.EventHandler(OnToggleSelect);
            _rebalanceItem.Click -= new System.EventHandler(OnDeselectAll);
            _newHorizontalItem.Click -= new System.EventHandler(OnMoveNext);
            _newVerticalItem.Click -= new System.EventHandler(OnMovePrevious);
            _moveNextItem.Click -= new System.EventHandler(OnMovePageRight);
            _movePreviousItem.Click -= new System.EventHandler(OnMovePageLeft);
            _closeItem.Dispose();
            _prominentItem.Dispose();
            _rebalanceItem.Dispose();
            _newHorizontalItem.Dispose();
            _newVerticalItem.Dispose();
            _moveNextItem.Dispose();
            _movePreviousItem.Dispose();
            if (_tabControl != null) {
                _manager.OnPageCreated(_tabControl);
                _tabControl.DragDrop -= new System.Windows.Forms.DragEventHandler(OnDragDrop);
                _tabControl.DragEnter -= new System.Windows.Forms.DragEventHandler(OnDragEnter);
                _tabControl.DragOver -= new System.Windows.Forms.DragEventHandler(OnDragOver);
                _tabControl.DragLeave -= new System.EventHandler(OnDragLeave);
                _tabControl.TabDragStarted -= new TabDragEventHandler(OnTabDragStarted);
                _tabControl.TabDragMove -= new System.Windows.Forms.MouseEventHandler(OnTabDragMove);
                _tabControl.TabDragEnter -= new TabMouseEventHandler(OnTabDragEnded);
                _tabControl.TabDragLeave -= new TabMouseEventHandler(OnTabDragCancelled);
                _tabControl.TabPages.Cleared -= new Crownwood.DotNetMagic.Painting.ButtonsClearedHandler(OnPagesCleared);
                _tabControl.TabPages.Inserted -= new Crownwood.DotNetMagic.Painting.ButtonEventHandler(OnPageInserted);
                _tabControl.TabPages.Removed -= new Crownwood.DotNetMagic.Painting.ButtonEventHandler(OnPageRemoved);
                _tabControl.GotFocus -= new EventHandler(OnControlGotFocus);
                _tabControl.GotFocusEvent -= new EventHandler(OnControlGotFocus);
                _tabControl.SelectionChanged -= new System.EventHandler(OnClosePage);
                _tabControl.ClosingTab -= new System.ComponentModel.CancelEventHandler(OnContextMenuRequested);
                // The legacy ContextMenu is disposed here; ContextMenuStrip is handled by
                // OnContextMenuRequested and OnContextMenuClosed.
                if (_tabControl.ContextMenu != null) _tabControl.ContextMenu.Dispose();
                // Registry entries for the panel are removed before the panel is disposed.
                Crownwood.DotNetMagic.Painting.ControlRegistry.RemoveAll(_tabControl);
                _tabControl.Dispose();
                // Nulling the panel lets OnTabDragEnded and repeat Dispose calls see that the leaf
                // is gone.
                _tabControl = null;
            }
        }

        public TabStripPanel TabControl {
            get {
                return _tabControl;
            }
        }

        /// <summary>
        /// Live collection of the panel: adding or removing here raises OnPageInserted or
        /// OnPageRemoved.
        /// </summary>
        public TabPageCollection Pages {
            get {
                return _tabControl.TabPages;
            }
        }

        public bool AllowDrop {
            get {
                return _allowDrop;
            }
            set {
                _allowDrop = value;
            }
        }

        /// <summary>
        /// The manager sends one change kind at a time, and each case reads just the manager
        /// settings for that kind. Kinds not listed here leave the panel unchanged.
        /// </summary>
        public override void ApplyChange(TabGroupBase.TabChangeKind change) {
            switch (change) {
                case TabGroupBase.TabChangeKind.TabBorderColor:
                    // Border and highlight colours are applied at once only to the active group
                    // when nesting is allowed; other leaves pick them up when they become active.
                    if (this == _manager.ActiveGroup && _manager.AllowNesting) _tabControl.BackColor = _manager.TabBorderColor;
                    break;
                case TabGroupBase.TabChangeKind.TabHighlightColor:
                    if (this == _manager.ActiveGroup && _manager.AllowNesting) _tabControl.ForeColor = _manager.TabHighlightColor;
                    break;
                // Three states: no active group (every leaf enabled with its normal look), this
                // leaf active (enabled, dark or highlight look), or another leaf active (normal
                // look, disabled).
                case TabGroupBase.TabChangeKind.ActiveGroup:
                    if (_manager.ActiveGroup == null) {
                        // Only enabled leaves are restyled: leaves that were disabled already got
                        // their normal look when another group became active.
                        if (_tabControl.Enabled && _manager.AllowNesting) {
                            switch (_manager.Style) {
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Tiled:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Blue:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Silver:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Standard:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Black:
                                    // Office-family styles use the scheme and style properties.
                                    // The focused leaf with at least one page gets the light
                                    // enhanced scheme, and every other leaf gets the light scheme,
                                    // the same rule as the Style case and the page handlers.
                                    if (_manager.FocusedGroup == this && _tabControl.TabPages.Count > 0) {
                                        _tabControl.OfficeThemeProperty = _manager.LightEnhancedScheme;
                                        _tabControl.OfficeStyleProperty = _manager.EnhancedStyle;
                                    } else {
                                        _tabControl.OfficeThemeProperty = _manager.LightScheme;
                                        _tabControl.OfficeStyleProperty = _manager.StandardStyle;
                                    }
                                    break;
                                // Other styles restore the colours saved at construction or when
                                // this leaf last became active.
                                default:
                                    _tabControl.BackColor = _backColor;
                                    _tabControl.ForeColor = _foreColor;
                                    break;
                            }
                        }
                        _tabControl.Enabled = true;
                    }
                    else if (this == _manager.ActiveGroup) {
                        _tabControl.Enabled = true;
                        // Saved before they are overwritten below, so the deactivation branches
                        // can put them back.
                        _backColor = _tabControl.BackColor;
                        _foreColor = _tabControl.ForeColor;
                        if (_manager.AllowNesting) {
                            switch (_manager.Style) {
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Tiled:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Blue:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Silver:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Standard:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Black:
                                    _tabControl.OfficeThemeProperty = _manager.DarkEnhancedScheme;
                                    _tabControl.OfficeStyleProperty = _manager.EnhancedDarkStyle;
                                    break;
                                default:
                                    _tabControl.BackColor = _manager.TabBorderColor;
                                    _tabControl.ForeColor = _manager.TabHighlightColor;
                                    break;
                            }
                        }
                    }
                    else {
                        // Same restyle as the no-active-group branch; the leaf is then disabled so
                        // only the active group takes input.
                        if (_tabControl.Enabled && _manager.AllowNesting) {
                            switch (_manager.Style) {
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Tiled:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Blue:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Silver:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Standard:
                                case Crownwood.DotNetMagic.Painting.VisualStyle.Office2007Black:
                                    if (_manager.FocusedGroup == this && _tabControl.TabPages.Count > 0) {
                                        _tabControl.OfficeThemeProperty = _manager.LightEnhancedScheme;
                                        _tabControl.OfficeStyleProperty = _manager.EnhancedStyle;
                                    } else {
                                        _tabControl.OfficeThemeProperty = _manager.LightScheme;
                                        _tabControl.OfficeStyleProperty = _manager.StandardStyle;
                                    }
                                    break;
                                default:
                                    _tabControl.BackColor = _backColor;
                                    _tabControl.ForeColor = _foreColor;
                                    break;
                            }
                        }
                        _tabControl.Enabled = false;
                    }
                    break;
                // Only the manager's own list is detached, and a new one is attached only into an
                // empty slot. Example: a leaf using list A when the manager moves to B drops A on
                // Changing and takes B on Changed. A leaf whose panel holds its own list C keeps C
                // both times.
                case TabGroupBase.TabChangeKind.ImageListChanging:
                    if (_manager.ImageList == _tabControl.ImageList) _tabControl.ImageList = null;
                    break;
                case TabGroupBase.TabChangeKind.ImageListChanged:
                    if (_tabControl.ImageList == null) _tabControl.ImageList = _manager.ImageList;
                    break;
                // The style is applied whatever the nesting or active state, then the theme is
                // chosen by the focused-with-pages rule.
                case TabGroupBase.TabChangeKind.Style:
                    _tabControl.Style = _manager.Style;
                    if (_manager.FocusedGroup == this && _tabControl.TabPages.Count > 0) {
                        _tabControl.OfficeThemeProperty = _manager.LightEnhancedScheme;
                        _tabControl.OfficeStyleProperty = _manager.EnhancedStyle;
                    } else {
                        _tabControl.OfficeThemeProperty = _manager.LightScheme;
                        _tabControl.OfficeStyleProperty = _manager.StandardStyle;
                    }
                    break;
                // The two modes that depend on focus read FocusedGroup at the moment of this call;
                // ShowUsingLogic and ShowMouseOver hand the choice to the panel.
                case TabGroupBase.TabChangeKind.TabDisplayMode:
                    switch (_manager.TabDisplayMode) {
                        case SequenceDisplay.ShowAll:
                            _tabControl.ShowMode = ButtonSide.ShowAlways;
                            break;
                        case SequenceDisplay.HideAll:
                            _tabControl.ShowMode = ButtonSide.HideAlways;
                            break;
                        case SequenceDisplay.ShowActiveLeaf:
                            _tabControl.ShowMode = _manager.FocusedGroup == this ? ButtonSide.ShowAlways : ButtonSide.HideAlways;
                            break;
                        case SequenceDisplay.ShowMouseOver:
                            _tabControl.ShowMode = ButtonSide.HideWithoutMouse;
                            break;
                        case SequenceDisplay.ShowActiveAndMouseOver:
                            _tabControl.ShowMode = _manager.FocusedGroup == this ? ButtonSide.ShowAlways : ButtonSide.HideWithoutMouse;
                            break;
                        case SequenceDisplay.ShowUsingLogic:
                            _tabControl.ShowMode = ButtonSide.HideUsingLogic;
                            break;
                    }
                    break;
                case TabGroupBase.TabChangeKind.HotkeyPrefix:
                    _tabControl.HotkeyPrefix = _manager.HotkeyPrefix;
                    break;
            }
        }

        /// <summary>
        /// Count is the number of pages on this leaf's panel.
        /// </summary>
        public override int Count {
            get {
                return _tabControl.TabPages.Count;
            }
        }

        public override bool IsLeaf {
            get {
                return true;
            }
        }

        public override bool IsGroupContainer {
            get {
                return false;
            }
        }

        public override System.Windows.Forms.Control ContentControlView {
            get {
                return _tabControl;
            }
        }

        /// <summary>
        /// makeVisible is ignored; the result is true only when this leaf is the manager's
        /// ActiveGroup.
        /// </summary>
        public override bool IsActiveGroup(bool makeVisible) {
            TabLeaf activeGroup = _manager.ActiveGroup;
            return activeGroup != null && (this == activeGroup);
        }

        /// <summary>
        /// Writes a Leaf element with Count, Unique and Space, then one Page element per tab.
        /// ReadXml reads these attributes by index, so the order written here is the format.
        /// </summary>
        public override void WriteXml(System.Xml.XmlTextWriter xmlOut) {
            xmlOut.WriteStartElement("Leaf");
            xmlOut.WriteAttributeString("Count", Count.ToString());
            xmlOut.WriteAttributeString("Unique", _unique.ToString());
            xmlOut.WriteAttributeString("Space", Crownwood.DotNetMagic.Painting.SpaceCodec.Encode(_space));
            foreach (DocumentTab page in _tabControl.TabPages) {
                // The control's assembly-qualified type name is saved only when AllowDragging is
                // on and the page has a control; otherwise the literal "null" is written, which
                // ReadXml treats as no control.
                string controlName = "null";
                if (_manager.AllowDragging && page.Control != null) {
                    controlName = page.Control.GetType().AssemblyQualifiedName;
                }
                xmlOut.WriteStartElement("Page");
                xmlOut.WriteAttributeString("Title", page.Title);
                // Only whether the page had an image list is saved, as "True" or "False"; on load
                // the manager's current list is attached instead.
                xmlOut.WriteAttributeString("ImageList", (page.ImageList != null).ToString());
                xmlOut.WriteAttributeString("ImageIndex", page.ImageIndex.ToString());
                xmlOut.WriteAttributeString("Selected", page.Selected.ToString());
                xmlOut.WriteAttributeString("Control", controlName);
                xmlOut.WriteAttributeString("UniqueName", page.UniqueName);
                // CustomPageData is always written, possibly empty, and the manager's
                // OnNodeChanged handler writes its content through the same writer.
                xmlOut.WriteStartElement("CustomPageData");
                _manager.OnNodeChanged(new TabWriteEventArgs(page, xmlOut));
                xmlOut.WriteEndElement();
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader on the Leaf element and reads Count, Unique and Space by position, as
        /// WriteXml ordered them. Bad numbers throw from Convert, and a missing or unexpected
        /// element throws ArgumentException.
        /// </summary>
        public override void ReadXml(System.Xml.XmlTextReader xmlIn) {
            string attrCount = xmlIn.GetAttribute(0);
            string attrUnique = xmlIn.GetAttribute(1);
            string attrSpace = xmlIn.GetAttribute(2);
            int count = System.Convert.ToInt32(attrCount);
            int unique = System.Convert.ToInt32(attrUnique);
            decimal space = Crownwood.DotNetMagic.Painting.SpaceCodec.Decode(attrSpace);
            _unique = unique;
            _space = space;
            // Each pass reads to a Page, builds a DocumentTab from its attributes, reads into
            // CustomPageData for the manager, skips to its end tag, and finally expects the Page
            // end tag.
            for (int i = 0; i < count; i++) {
                if (!xmlIn.Read()) throw new System.ArgumentException("An element was expected but could not be read in");
                if (xmlIn.Name == "Page") {
                    DocumentTab page = new DocumentTab();
                    string title = xmlIn.GetAttribute(0);
                    string haveImageList = xmlIn.GetAttribute(1);
                    string imageIndex = xmlIn.GetAttribute(2);
                    string selected = xmlIn.GetAttribute(3);
                    string controlName = xmlIn.GetAttribute(4);
                    string uniqueName = string.Empty;
                    // UniqueName is optional: a Page with only five attributes loads with an empty
                    // unique name.
                    if (xmlIn.AttributeCount >= 6) uniqueName = xmlIn.GetAttribute(5);
                    bool hadImageList = System.Convert.ToBoolean(haveImageList);
                    int index = System.Convert.ToInt32(imageIndex);
                    bool isSelected = System.Convert.ToBoolean(selected);
                    page.Title = title;
                    page.UniqueName = uniqueName;
                    page.ImageIndex = index;
                    page.Selected = isSelected;
                    if (hadImageList) page.ImageList = _manager.ImageList;
                    // The control is recreated by reflection from the saved type name with its
                    // parameterless constructor. A type that cannot be found, a failed
                    // construction or an instance that is not a Control leaves the page without a
                    // control, and the catch hides any exception.
                    if (controlName != "null") {
                        try {
                            System.Type type = System.Type.GetType(controlName);
                            if (type != null) {
                                System.Reflection.Assembly controlAssembly = type.Assembly;
                                if (controlAssembly != null) {
                                    object instance = controlAssembly.CreateInstance(type.FullName);
                                    if (instance is System.Windows.Forms.Control) {
                                        page.Control = (System.Windows.Forms.Control)instance;
                                    }
                                }
                            }
                        }
                        catch {
                        }
                    }
                    if (!xmlIn.Read()) throw new System.ArgumentException("An element was expected but could not be read in");
                    if (xmlIn.Name != "CustomPageData") throw new System.ArgumentException("Expected 'CustomPageData' element was not found");
                    // Taken before the manager handler runs, because the handler reads custom data
                    // from the same reader and may move it.
                    bool isEmpty = xmlIn.IsEmptyElement;
                    TabReadEventArgs eventArgs = new TabReadEventArgs(page, xmlIn);
                    // The manager reads its custom data here and may set Cancel; a cancelled page
                    // is not added, but its XML is still consumed so the next Page lines up.
                    _manager.OnNodeRemoved(eventArgs);
                    if (!eventArgs.Cancel) _tabControl.TabPages.Add(page);
                    // Reads forward until the CustomPageData end tag. If the manager already
                    // stopped on that tag, no extra read happens. An empty element such as
                    // <CustomPageData/> has no end tag, so the loop is skipped.
                    while (!isEmpty) {
                        if (xmlIn.NodeType == System.Xml.XmlNodeType.EndElement) isEmpty = xmlIn.Name == "CustomPageData";
                        if (!isEmpty) {
                            if (!xmlIn.Read()) throw new System.ArgumentException("An element was expected but could not be read in");
                        }
                    }
                    // One more read must land on the Page end tag, or the data is rejected.
                    if (!xmlIn.Read()) throw new System.ArgumentException("An element was expected but could not be read in");
                    if (xmlIn.NodeType != System.Xml.XmlNodeType.EndElement) throw new System.ArgumentException("End of 'page' element expected but missing");
                }
                else
                    throw new System.ArgumentException("Unknown element was encountered");
            }
        }

        /// <summary>
        /// Asks the manager, through OnGroupAdded, about removing the selected tab and removes it
        /// unless cancelled. With UseSingleLine set, the event is raised even with no pages, but
        /// nothing is removed then.
        /// </summary>
        internal void OnClosePage(object sender, System.EventArgs e) {
            if (_tabControl.TabPages.Count > 0 || _manager.UseSingleLine) {
                TabEventArgs removingArgs = new TabEventArgs(this, _tabControl, _tabControl.SelectedTab);
                _manager.OnGroupAdded(removingArgs);
                if (!removingArgs.Cancel && _tabControl.TabPages.Count > 0) {
                    // Prominent mode is left before the page is removed.
                    if (_manager.ActiveGroup != null) _manager.ActiveGroup = null;
                    _tabControl.TabPages.Remove(_tabControl.SelectedTab);
                }
            }
        }

        /// <summary>
        /// Switches this leaf in and out of being the manager's ActiveGroup.
        /// </summary>
        internal void OnToggleSelect(object sender, System.EventArgs e) {
            if (_manager.ActiveGroup == this)
                _manager.ActiveGroup = null;
            else
                _manager.ActiveGroup = this;
        }

        /// <summary>
        /// Clears any active group, then asks the manager to refresh all tabs.
        /// </summary>
        internal void OnDeselectAll(object sender, System.EventArgs e) {
            if (_manager.ActiveGroup != null) _manager.ActiveGroup = null;
            _manager.RefreshTabs();
        }

        /// <summary>
        /// Moves the selected page to the leaf before this one; the first leaf, with no
        /// predecessor, does nothing.
        /// </summary>
        internal void OnMovePageLeft(object sender, System.EventArgs e) {
            TabLeaf previousLeaf = _manager.PreviousLeaf(this);
            if (previousLeaf != null) {
                if (_manager.ActiveGroup != null) _manager.ActiveGroup = null;
                MovePageTo(previousLeaf);
            }
        }

        /// <summary>
        /// Mirror of OnMovePageLeft using NextLeaf.
        /// </summary>
        internal void OnMovePageRight(object sender, System.EventArgs e) {
            TabLeaf nextLeaf = _manager.NextLeaf(this);
            if (nextLeaf != null) {
                if (_manager.ActiveGroup != null) _manager.ActiveGroup = null;
                MovePageTo(nextLeaf);
            }
        }

        /// <summary>
        /// Reached from the new-horizontal item; OnMovePrevious below is reached from the
        /// new-vertical item.
        /// </summary>
        internal void OnMoveNext(object sender, System.EventArgs e) {
            MoveToNextGroup(this, false);
        }

        internal void OnMovePrevious(object sender, System.EventArgs e) {
            MoveToPreviousGroup(this, false);
        }

        /// <summary>
        /// Does nothing when the parent is not a container. A Vertical parent gets a new sibling
        /// leaf beside this one; any other parent has this leaf replaced by a new container of the
        /// opposite direction. MoveToPreviousGroup tests Horizontal instead. Example: Horizontal
        /// parent plus MoveToNextGroup calls SplitIntoNewGroup.
        /// </summary>
        internal void MoveToNextGroup(TabLeaf leaf, bool atStart) {
            TabGroupContainer group = Parent as TabGroupContainer;
            if (group != null) {
                if (_manager.ActiveGroup != null) _manager.ActiveGroup = null;
                if (group.Direction == Crownwood.DotNetMagic.Painting.TabOrientation.Vertical) {
                    MovePageToAdjacentLeaf(group, leaf, atStart);
                } else {
                    SplitIntoNewGroup(group, leaf, atStart);
                }
            }
        }

        internal void MoveToPreviousGroup(TabLeaf leaf, bool atStart) {
            TabGroupContainer group = Parent as TabGroupContainer;
            if (group != null) {
                if (_manager.ActiveGroup != null) _manager.ActiveGroup = null;
                if (group.Direction == Crownwood.DotNetMagic.Painting.TabOrientation.Horizontal) {
                    MovePageToAdjacentLeaf(group, leaf, atStart);
                } else {
                    SplitIntoNewGroup(group, leaf, atStart);
                }
            }
        }

        /// <summary>
        /// Works on the manager's root sequence, not this leaf's parent: a Horizontal root gets a
        /// new leaf at the start or end, and a Vertical root has all its children wrapped.
        /// SplitActiveByOrientation below does the reverse test.
        /// </summary>
        internal void SplitActiveInDirection(bool atStart) {
            TabGroupContainer group = _manager.RootSequence;
            if (group != null) {
                if (group.Direction == Crownwood.DotNetMagic.Painting.TabOrientation.Horizontal) {
                    AddPageToNewLeaf(group, atStart);
                } else {
                    AddPageToWrappedGroup(group, atStart);
                }
            }
        }

        internal void SplitActiveByOrientation(bool atStart) {
            TabGroupContainer group = _manager.RootSequence;
            if (group != null) {
                if (group.Direction == Crownwood.DotNetMagic.Painting.TabOrientation.Vertical) {
                    AddPageToNewLeaf(group, atStart);
                } else {
                    AddPageToWrappedGroup(group, atStart);
                }
            }
        }

        /// <summary>
        /// The leaf may empty when its page leaves; ReactivateOnRemove is off meanwhile so
        /// OnPageRemoved does not rebalance halfway, and one Rebalance runs at the end if the
        /// setting was on. The target leaf becomes focused, selects the page and scrolls it into
        /// view.
        /// </summary>
        internal void MovePageTo(TabLeaf newLeaf) {
            _manager.BeginRefresh();
            bool oldReactivate = _manager.ReactivateOnRemove;
            _manager.ReactivateOnRemove = false;
            DocumentTab thePage = _tabControl.SelectedTab;
            _tabControl.TabPages.Remove(thePage);
            newLeaf.Pages.Add(thePage);
            _manager.FocusedGroup = newLeaf;
            TabStripPanel targetControl = newLeaf.ContentControlView as TabStripPanel;
            targetControl.SelectedTab = thePage;
            targetControl.EnsureTabVisible(thePage);
            _manager.ReactivateOnRemove = oldReactivate;
            if (_manager.ReactivateOnRemove) _manager.Rebalance();
            _manager.EndRefresh();
        }

        /// <summary>
        /// Items start with empty text; OnContextMenuRequested sets text, shortcuts and visibility
        /// each time the menu is built. Only the two new-group items get images.
        /// </summary>
        private void CreateMenuItems(TabStripPanel control) {
            _closeItem = new ToolStripMenuItem("");
            _closeSeparator = new ToolStripSeparator();
            _prominentItem = new ToolStripMenuItem("");
            _rebalanceItem = new ToolStripMenuItem("");
            _moveSeparator = new ToolStripSeparator();
            _newHorizontalItem = new ToolStripMenuItem("", _menuImages.Images[ImageNewHorizontal]);
            _newVerticalItem = new ToolStripMenuItem("", _menuImages.Images[ImageNewVertical]);
            _moveNextItem = new ToolStripMenuItem("");
            _movePreviousItem = new ToolStripMenuItem("");
            _closeItem.Click += new EventHandler(OnClosePage);
            _prominentItem.Click += new EventHandler(OnToggleSelect);
            _rebalanceItem.Click += new EventHandler(OnDeselectAll);
            _newHorizontalItem.Click += new EventHandler(OnMoveNext);
            _newVerticalItem.Click += new EventHandler(OnMovePrevious);
            _moveNextItem.Click += new EventHandler(OnMovePageRight);
            _movePreviousItem.Click += new EventHandler(OnMovePageLeft);
            // The panel's ClosingTab event drives the building of the context menu, and its
            // CancelEventArgs decides whether the menu is kept.
            control.ClosingTab += new System.ComponentModel.CancelEventHandler(OnContextMenuRequested);
        }

        /// <summary>
        /// Whichever way the panel gets focus, this leaf becomes the manager's FocusedGroup.
        /// </summary>
        private void OnControlGotFocus(object sender, System.EventArgs e) {
            _manager.FocusedGroup = this;
        }

        /// <summary>
        /// Clearing all pages can rebalance the layout and, when change tracking is on, marks the
        /// manager dirty.
        /// </summary>
        private void OnPagesCleared() {
            if (_manager.ReactivateOnRemove) _manager.Rebalance();
            if (_manager.TrackChanges) _manager.IsDirty = true;
        }

        /// <summary>
        /// The first page into a layout with no focused group makes this leaf focused; a focused
        /// leaf that now has pages gets the enhanced theme.
        /// </summary>
        private void OnPageInserted(int index, object value) {
            if (_manager.FocusedGroup == null) _manager.FocusedGroup = this;
            if (_manager.FocusedGroup == this) {
                _tabControl.OfficeThemeProperty = _manager.LightEnhancedScheme;
                _tabControl.OfficeStyleProperty = _manager.EnhancedStyle;
            }
            if (_manager.TrackChanges) _manager.IsDirty = true;
        }

        /// <summary>
        /// A leaf that has just become empty goes back to the plain theme and may trigger a
        /// Rebalance, subject to ReactivateOnRemove.
        /// </summary>
        private void OnPageRemoved(int index, object value) {
            if (_tabControl.TabPages.Count == 0) {
                _tabControl.OfficeThemeProperty = _manager.LightScheme;
                _tabControl.OfficeStyleProperty = _manager.StandardStyle;
                if (_manager.ReactivateOnRemove) _manager.Rebalance();
            }
            if (_manager.TrackChanges) _manager.IsDirty = true;
        }

        /// <summary>
        /// Reuses the panel's strip or makes a new one, refills it with the nine shared items, and
        /// sets them up from the manager unless DisableShortcuts hides them all. The manager then
        /// sees the menu through OnItemRemoved and may change it or cancel it.
        /// </summary>
        private void OnContextMenuRequested(object sender, System.ComponentModel.CancelEventArgs e) {
            bool newMenu = false;
            if (_tabControl.ContextMenuStrip == null) {
                _tabControl.ContextMenuStrip = new ContextMenuStrip();
                newMenu = true;
            } else {
                _tabControl.ContextMenuStrip.Items.Clear();
            }
            // OnContextMenuClosed detaches this handler and clears ContextMenuStrip, so the next
            // request starts with a fresh strip.
            _tabControl.ContextMenuStrip.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(OnContextMenuClosed);
            _tabControl.ContextMenuStrip.Items.AddRange(new ToolStripItem[] { _closeItem, _closeSeparator, _prominentItem, _rebalanceItem, _moveSeparator, _newHorizontalItem, _newVerticalItem, _moveNextItem, _movePreviousItem });
            if (!_manager.DisableShortcuts) {
                // SelectedIndex -1 means no tab is selected, which hides close and move items.
                bool atLeastOnePage = _tabControl.SelectedIndex != -1;
                _closeItem.Text = _manager.CloseText;
                _prominentItem.Text = _manager.ProminentText;
                _rebalanceItem.Text = _manager.RebalanceText;
                _movePreviousItem.Text = _manager.MovePreviousText;
                _moveNextItem.Text = _manager.MoveNextText;
                _newVerticalItem.Text = _manager.NewVerticalText;
                _newHorizontalItem.Text = _manager.NewHorizontalText;
                _closeItem.ShortcutKeys = _manager.CloseShortcut;
                _prominentItem.ShortcutKeys = _manager.ProminentShortcut;
                _rebalanceItem.ShortcutKeys = _manager.RebalanceShortcut;
                _movePreviousItem.ShortcutKeys = _manager.PreviousGroupShortcut;
                _moveNextItem.ShortcutKeys = _manager.NextGroupShortcut;
                _newVerticalItem.ShortcutKeys = _manager.NewVerticalShortcut;
                _newHorizontalItem.ShortcutKeys = _manager.NewHorizontalShortcut;
                _prominentItem.Visible = true;
                _rebalanceItem.Visible = true;
                _closeItem.Visible = _tabControl.ShowCloseButton && atLeastOnePage;
                _closeSeparator.Visible = _tabControl.ShowCloseButton && atLeastOnePage;
                _prominentItem.Checked = (_manager.ActiveGroup == this);
                // Split items need at least two pages, so the source leaf keeps one. Example: one
                // page leaves both new-group items and the separator hidden.
                bool manyPages = atLeastOnePage && (_tabControl.TabPages.Count > 1);
                _newVerticalItem.Visible = manyPages;
                _newHorizontalItem.Visible = manyPages;
                _moveSeparator.Visible = manyPages;
                _moveNextItem.Visible = atLeastOnePage && (_manager.NextLeaf(this) != null);
                _movePreviousItem.Visible = atLeastOnePage && (_manager.PreviousLeaf(this) != null);
                // The separator also shows when only the move-next or move-previous item is
                // visible.
                _moveSeparator.Visible |= _moveNextItem.Visible | _movePreviousItem.Visible;
            } else {
                _closeItem.Visible = false;
                _prominentItem.Visible = false;
                _rebalanceItem.Visible = false;
                _movePreviousItem.Visible = false;
                _moveNextItem.Visible = false;
                _newVerticalItem.Visible = false;
                _newHorizontalItem.Visible = false;
                _closeSeparator.Visible = false;
                _moveSeparator.Visible = false;
            }
            // The handler may add or hide items, so visibility is counted after it returns.
            TabContextMenuEventArgs contextArgs = new TabContextMenuEventArgs(this, _tabControl, _tabControl.SelectedTab, _tabControl.ContextMenuStrip);
            _manager.OnItemRemoved(contextArgs);
            int visibleCount = 0;
            foreach (System.Windows.Forms.ToolStripItem item in _tabControl.ContextMenuStrip.Items) {
                if (item.Visible) visibleCount++;
            }
            // Example: a reused strip with every item hidden gives a count of 0 and is cancelled;
            // a strip created in this call is only cancelled if the manager asks. Cancelling
            // removes the strip from the panel.
            e.Cancel = contextArgs.Cancel || (visibleCount == 0 && !newMenu);
            if (e.Cancel) {
                _tabControl.ContextMenuStrip.Items.Clear();
                _tabControl.ContextMenuStrip = null;
            }
        }

        /// <summary>
        /// Adds a new leaf at index 0 or at the end of the given container and moves this leaf's
        /// selected page to it, using the same suspend-and-rebalance pattern as MovePageTo.
        /// </summary>
        private void AddPageToNewLeaf(TabGroupContainer group, bool atStart) {
            _manager.BeginRefresh();
            bool oldReactivate = _manager.ReactivateOnRemove;
            _manager.ReactivateOnRemove = false;
            TabLeaf newLeaf = null;
            if (atStart)
                newLeaf = group.InsertNewLeaf(0);
            else
                newLeaf = group.AddNewLeaf();
            DocumentTab thePage = _tabControl.SelectedTab;
            _tabControl.TabPages.Remove(thePage);
            newLeaf.Pages.Add(thePage);
            _manager.FocusedGroup = newLeaf;
            _manager.ReactivateOnRemove = oldReactivate;
            if (_manager.ReactivateOnRemove) _manager.Rebalance();
            _manager.EndRefresh();
        }

        /// <summary>
        /// Places the new leaf by this leaf's index but takes the page from leaf. Example: three
        /// children with this at index 1 gives an insert at 1 with atStart and at 2 without; at
        /// index 2 (the last), AddNewLeaf appends instead.
        /// </summary>
        private void MovePageToAdjacentLeaf(TabGroupContainer group, TabLeaf leaf, bool atStart) {
            _manager.BeginRefresh();
            bool oldReactivate = _manager.ReactivateOnRemove;
            _manager.ReactivateOnRemove = false;
            int index = group.IndexOf(this);
            TabLeaf newLeaf = null;
            if (atStart) {
                newLeaf = group.InsertNewLeaf(index);
            } else if (index == group.Count - 1) {
                newLeaf = group.AddNewLeaf();
            } else {
                newLeaf = group.InsertNewLeaf(index + 1);
            }
            TabStripPanel sourceControl = leaf.ContentControlView as TabStripPanel;
            DocumentTab thePage = sourceControl.SelectedTab;
            sourceControl.TabPages.Remove(thePage);
            newLeaf.Pages.Add(thePage);
            _manager.FocusedGroup = newLeaf;
            _manager.ReactivateOnRemove = oldReactivate;
            if (_manager.ReactivateOnRemove) _manager.Rebalance();
            _manager.EndRefresh();
        }

        /// <summary>
        /// Moves every child of group into an inner container of the same direction, places it in a
        /// wrapper of the opposite direction next to a new leaf, and adds the wrapper back to
        /// group. Example: Vertical root [A, B] becomes root [wrapper Horizontal: [inner Vertical:
        /// A, B], new leaf], with the new leaf first when atStart.
        /// </summary>
        private void AddPageToWrappedGroup(TabGroupContainer group, bool atStart) {
            _manager.BeginRefresh();
            bool oldReactivate = _manager.ReactivateOnRemove;
            _manager.ReactivateOnRemove = false;
            _manager.BeginSilent();
            Crownwood.DotNetMagic.Painting.TabOrientation otherDirection = (group.Direction == Crownwood.DotNetMagic.Painting.TabOrientation.Vertical) ? Crownwood.DotNetMagic.Painting.TabOrientation.Horizontal : Crownwood.DotNetMagic.Painting.TabOrientation.Vertical;
            TabGroupContainer wrapperGroup = new TabGroupContainer(_manager, group, otherDirection);
            TabGroupContainer innerGroup = new TabGroupContainer(_manager, wrapperGroup, group.Direction);
            int countChildren = group.Count, index = 0;
            TabGroupBase child;
            for (index = 0; index < countChildren; index++) {
                // Always index 0, since each RemoveAt shifts the rest down; the count is fixed
                // before the loop.
                child = group[0];
                group.RemoveAt(0, false, false);
                child.Reparent(innerGroup);
                innerGroup.Add(child, false);
            }
            wrapperGroup.Add(innerGroup, true);
            TabLeaf newLeaf = null;
            if (atStart)
                newLeaf = wrapperGroup.InsertNewLeaf(0);
            else
                newLeaf = wrapperGroup.AddNewLeaf();
            DocumentTab thePage = _tabControl.SelectedTab;
            _tabControl.TabPages.Remove(thePage);
            newLeaf.Pages.Add(thePage);
            group.Add(wrapperGroup, true);
            _manager.EndSilent(1);
            _manager.FocusedGroup = newLeaf;
            _manager.ReactivateOnRemove = oldReactivate;
            if (_manager.ReactivateOnRemove) _manager.Rebalance();
            _manager.EndRefresh();
        }

        /// <summary>
        /// Replaces this leaf in its parent with a wrapper of the opposite direction holding two
        /// new leaves. The selected page goes to the second leaf and the rest to the first; atStart
        /// swaps them, so the moved page's leaf comes first.
        /// </summary>
        private void SplitIntoNewGroup(TabGroupContainer group, TabLeaf leaf, bool atStart) {
            _manager.BeginRefresh();
            bool oldReactivate = _manager.ReactivateOnRemove;
            _manager.ReactivateOnRemove = false;
            Crownwood.DotNetMagic.Painting.TabOrientation otherDirection = (group.Direction == Crownwood.DotNetMagic.Painting.TabOrientation.Vertical) ? Crownwood.DotNetMagic.Painting.TabOrientation.Horizontal : Crownwood.DotNetMagic.Painting.TabOrientation.Vertical;
            TabGroupContainer wrapperGroup = new TabGroupContainer(_manager, group, otherDirection);
            TabLeaf firstLeaf = wrapperGroup.AddNewLeaf();
            TabLeaf secondLeaf = wrapperGroup.AddNewLeaf();
            if (atStart) {
                TabLeaf tempLeaf = secondLeaf;
                secondLeaf = firstLeaf;
                firstLeaf = tempLeaf;
            }
            TabStripPanel sourceControl = leaf.ContentControlView as TabStripPanel;
            DocumentTab thePage = sourceControl.SelectedTab;
            sourceControl.TabPages.Remove(thePage);
            secondLeaf.Pages.Add(thePage);
            // Count taken first and index 0 reused, since each RemoveAt shifts the remaining pages
            // down.
            int countPages = _tabControl.TabPages.Count;
            for (int i = 0; i < countPages; i++) {
                thePage = _tabControl.TabPages[0];
                _tabControl.TabPages.RemoveAt(0);
                firstLeaf.Pages.Add(thePage);
            }
            // The wrapper takes this leaf's place before the leaf is unregistered and focus moves
            // to the leaf with the moved page.
            group.Replace(this, wrapperGroup);
            _manager.UnregisterNode(this, false);
            _manager.FocusedGroup = secondLeaf;
            _manager.ReactivateOnRemove = oldReactivate;
            if (_manager.ReactivateOnRemove) _manager.Rebalance();
            _manager.EndRefresh();
            // Dispose comes last because every step above still uses _tabControl, which Dispose
            // sets to null.
            Dispose();
        }

        /// <summary>
        /// Detaches the close handler and clears the panel's strip so OnContextMenuRequested builds
        /// a new one next time.
        /// </summary>
        private void OnContextMenuClosed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e) {
            System.Windows.Forms.ContextMenuStrip menu = (System.Windows.Forms.ContextMenuStrip)sender;
            if (_tabControl.ContextMenuStrip != null) {
                _tabControl.ContextMenuStrip.Closed -= new System.Windows.Forms.ToolStripDropDownClosedEventHandler(OnContextMenuClosed);
                _tabControl.ContextMenuStrip = null;
            }
        }

        /// <summary>
        /// Picks a drag handler from the manager's Shape; the two indicator styles differ only in
        /// the first constructor argument. A Shape not listed leaves _dragHandler as it was.
        /// </summary>
        private void OnTabDragStarted(TabStripPanel sender, DocumentTab thePage, System.Windows.Forms.MouseEventArgs e) {
            if (!_manager.DisableShortcuts) {
                _savedCursor = _tabControl.Cursor;
                switch (_manager.Shape) {
                    case Crownwood.DotNetMagic.Painting.TabDragStyle.Outline:
                        _dragHandler = new LineFeedbackDragHandler(true, _manager, this, _tabControl);
                        break;
                    case Crownwood.DotNetMagic.Painting.TabDragStyle.Solid:
                        _dragHandler = new FeedbackDragHandler(true, _manager, this, _tabControl);
                        break;
                    case Crownwood.DotNetMagic.Painting.TabDragStyle.Indicators:
                        _dragHandler = new ComposedDragHandler(true, _manager, this, _tabControl);
                        break;
                    case Crownwood.DotNetMagic.Painting.TabDragStyle.IndicatorsNoSplit:
                        _dragHandler = new ComposedDragHandler(false, _manager, this, _tabControl);
                        break;
                }
            }
        }

        private void OnTabDragMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (!_manager.DisableShortcuts) {
                // The handler works in screen coordinates, so the panel-relative mouse position is
                // converted first.
                System.Drawing.Point pt = _tabControl.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                _dragHandler.MouseMove(pt);
            }
        }

        /// <summary>
        /// Reached from the panel's TabDragEnter event. Exit runs under a ScreenOverlay for the
        /// manager; the null check skips the cursor restore for a leaf already disposed.
        /// </summary>
        private void OnTabDragEnded(TabStripPanel sender, System.Windows.Forms.MouseEventArgs e) {
            if (!_manager.DisableShortcuts) {
                using (new Crownwood.DotNetMagic.Painting.ScreenOverlay(_manager)) {
                    _dragHandler.Exit();
                }
                _dragHandler = null;
                if (_tabControl != null) _tabControl.Cursor = _savedCursor;
            }
        }

        /// <summary>
        /// Clears the handler's zones without calling Exit, so the drag ends without the Exit step.
        /// </summary>
        private void OnTabDragCancelled(TabStripPanel sender, System.Windows.Forms.MouseEventArgs e) {
            if (!_manager.DisableShortcuts) {
                _dragHandler.ClearZones();
                _dragHandler = null;
                _tabControl.Cursor = _savedCursor;
            }
        }

        /// <summary>
        /// External drags start at effect None; when IsValidDrop accepts one, a feedback line is
        /// drawn over the panel and the effect becomes Copy.
        /// </summary>
        private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
            e.Effect = System.Windows.Forms.DragDropEffects.None;
            _dragInside = false;
            if (!_manager.DisableShortcuts) {
                _dragInside = IsValidDrop(e, true);
                if (_dragInside) {
                    _dragFeedback = new Crownwood.DotNetMagic.Painting.DragFeedbackLine();
                    _dragFeedback.Start(_manager.Style);
                    DrawDragIndicator();
                    e.Effect = System.Windows.Forms.DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// Feedback changes only when validity flips; here IsValidDrop asks the manager through
        /// QueryDrop instead of QueryDragOver.
        /// </summary>
        private void OnDragOver(object sender, System.Windows.Forms.DragEventArgs e) {
            e.Effect = System.Windows.Forms.DragDropEffects.None;
            if (!_manager.DisableShortcuts) {
                bool newInside = IsValidDrop(e, false);
                if (newInside != _dragInside) {
                    if (newInside) {
                        if (_dragFeedback == null) {
                            _dragFeedback = new Crownwood.DotNetMagic.Painting.DragFeedbackLine();
                            _dragFeedback.Start(_manager.Style);
                        }
                        DrawDragIndicator();
                    } else {
                        // Hidden with an empty rectangle rather than quit, so the same object is
                        // reused if the drag turns valid again.
                        _dragFeedback.Show(System.Drawing.Rectangle.Empty);
                    }
                }
                _dragInside = newInside;
                if (_dragInside) e.Effect = System.Windows.Forms.DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Tab data is checked first, then data of DefaultPageType when one is set; anything else
        /// goes to the manager with the raw event args. A drop that was never accepted does nothing
        /// but reset the flag.
        /// </summary>
        private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
            if (_dragInside) {
                _dragFeedback.Quit();
                _dragFeedback = null;
                if (IsTabDrag(e)) {
                    _manager.OnPageDragEnter(this, _tabControl, GetTabDragData(e));
                } else if (_manager.DefaultPageType != null && IsPageTypeDrag(e)) {
                    _manager.OnPageDragData(this, _tabControl, GetPageTypeData(e));
                } else {
                    _manager.OnPageDragDrop(this, _tabControl, e);
                }
            }
            _dragInside = false;
        }

        /// <summary>
        /// Quits the feedback only if it was started, which _dragInside tells.
        /// </summary>
        private void OnDragLeave(object sender, System.EventArgs e) {
            if (_dragInside) {
                _dragFeedback.Quit();
                _dragFeedback = null;
            }
            _dragInside = false;
        }

        /// <summary>
        /// A tab drag is accepted at once, then data of DefaultPageType if that is set; otherwise
        /// the manager decides through QueryDragOver when showIndicator is true, or QueryDrop when
        /// it is false.
        /// </summary>
        private bool IsValidDrop(System.Windows.Forms.DragEventArgs e, bool showIndicator) {
            bool isValid = IsTabDrag(e);
            if (!isValid && _manager.DefaultPageType != null) isValid = IsPageTypeDrag(e);
            if (!isValid) {
                if (showIndicator)
                    isValid = _manager.QueryDragOver(this, _tabControl, e);
                else
                    isValid = _manager.QueryDrop(this, _tabControl, e);
            }
            return isValid;
        }

        private bool IsTabDrag(System.Windows.Forms.DragEventArgs e) {
            return e.Data.GetDataPresent(typeof(TabbedGroupsControl.TagHolder));
        }

        private bool IsPageTypeDrag(System.Windows.Forms.DragEventArgs e) {
            return e.Data.GetDataPresent(_manager.DefaultPageType);
        }

        private TabbedGroupsControl.TagHolder GetTabDragData(System.Windows.Forms.DragEventArgs e) {
            return (TabbedGroupsControl.TagHolder)e.Data.GetData(typeof(TabbedGroupsControl.TagHolder));
        }

        private object GetPageTypeData(System.Windows.Forms.DragEventArgs e) {
            return e.Data.GetData(_manager.DefaultPageType);
        }

        /// <summary>
        /// The feedback covers the panel's whole client area, converted to screen coordinates.
        /// </summary>
        private void DrawDragIndicator() {
            Rectangle bounds = new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), _tabControl.ClientSize);
            _dragFeedback.Show(_tabControl.RectangleToScreen(bounds));
        }
    }
}

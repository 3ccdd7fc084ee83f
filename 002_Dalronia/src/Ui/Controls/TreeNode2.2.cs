/*
 * Models one node of a tree shown by NodeTreeControl. It holds text, font, colors, images, check
 * state and the visible, expanded and selectable flags, and links to a parent, the
 * BookmarkNodeCollection it sits in, and its own child nodes. Most property setters follow one
 * pattern: return if the value is unchanged, store it, mark the NodeContext stale, raise the
 * matching change event, then ask the owner tree to redo its layout. Appearance getters fall back
 * to the owner tree's values when the node has none of its own. Attach and SetOwner move the node
 * into a collection or tree and re-register its key with that tree. Navigation properties walk
 * sibling collections and parent links in depth-first order, and Clone copies a node together with
 * its whole subtree.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;


namespace Ui.Controls {
	/// <summary>
	/// Hidden from the toolbox; in the designer, Text is the default property and TextChanged the
	/// default event.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	[DefaultEvent("TextChanged")]
	public class TreeNode2 : System.ComponentModel.Component, System.ICloneable
	{
		/// <summary>
		/// Text given by ResetText and by the parameterless constructor; ShouldSerializeText leaves
		/// the text out of designer output while it equals this value.
		/// </summary>
		const string DefaultText = "Node";

		/// <summary>
		/// Holds parent, owner tree and layout data. Initialize creates it before any Reset call,
		/// because the setters call Context.Invalidate.
		/// </summary>
		NodeContext  context;

		/// <summary>
		/// Collection this node sits in, set by Attach; null for a node outside any collection,
		/// which Index, Remove and the navigation properties test for.
		/// </summary>
		BookmarkNodeCollection container = null;
		string text;
		string toolTipText;
		/// <summary>
		/// Node's own font; null means the tree's font is used. boldItalicFont and fontHeight are
		/// caches derived from it, cleared when NodeFont changes, and -1 marks fontHeight as not
		/// yet measured.
		/// </summary>
		System.Drawing.Font font;
		System.Drawing.Font boldItalicFont;
		int fontHeight = -1;
		/// <summary>
		/// Color.Empty means the node has no color of its own, so the getters fall back to the
		/// owner tree.
		/// </summary>
		System.Drawing.Color backColor = Color.Empty;
		System.Drawing.Color foreColor=Color.Empty;
		int imageIndex = -1;
		int selectedImageIndex = -1;
		System.Drawing.Icon icon;
		System.Drawing.Icon selectedIcon;
		System.Drawing.Image image;
		System.Drawing.Image selectedImage;
		CheckState checkState;
		CheckBoxStyle2 checkStyle = CheckBoxStyle2.Inherit;
		MessageIcon indicator = MessageIcon.None;
		/// <summary>
		/// A new node starts visible and selectable with Expanded and Detached clear, which is the
		/// value 6.
		/// </summary>
		Flags flags = Flags.Visible | Flags.Selectable;
		object key;
		object tag;
		BookmarkNodeCollection nodes;
		/// <summary>
		/// Per-node controller; while null, Observer falls back to the owner tree's LayoutStyle.
		/// </summary>
		IViewController observer = null;
		/// <summary>
		/// Node this one was cloned from; set by Clone and by the internal ClonedFrom setter.
		/// </summary>
		TreeNode2 clonedFrom = null;

		#region Events
		[Category("Appearance")]
		public event EventHandler TextChanged;
		[Category("Appearance")]
		public event EventHandler ToolTipTextChanged;
		[Category("Appearance")]
		public event EventHandler FontChanged;
		[Category("Appearance")]
		public event EventHandler BackColorChanged;
		[Category("Appearance")]
		public event EventHandler ForeColorChanged;
		[Category("Appearance")]
		public event EventHandler ImageIndexChanged;
		[Category("Appearance")]
		public event EventHandler SelectedImageIndexChanged;
		[Category("Appearance")]
		public event EventHandler IconChanged;
		[Category("Appearance")]
		public event EventHandler SelectedIconChanged;
		[Category("Appearance")]
		public event EventHandler ImageChanged;
		[Category("Appearance")]
		public event EventHandler SelectedImageChanged;
		[Category("Appearance")]
		public event EventHandler IndicatorChanged;
		[Category("Appearance")]
		public event EventHandler CheckStateChanged;
		[Category("Appearance")]
		public event EventHandler CheckStyleChanged;
		[Category("Behavior")]
		public event EventHandler VisibleChanged;
		[Category("Behavior")]
		public event EventHandler SelectableChanged;
		/// <summary>
		/// Raised by both Expand and Collapse after the flag has changed; handlers read Expanded to
		/// learn the direction.
		/// </summary>
		[Category("Behavior")]
		public event EventHandler Expanded2;
		[Category("Data")]
		public event EventHandler KeyChanged;
		[Category("Data")]
		public event EventHandler TagChanged;
		[Browsable(false)]
		public event EventHandler ObserverChanged;
		#endregion

		#region Constructors

		public TreeNode2() {
			Initialize();
		}

		/// <summary>
		/// The field is set after Initialize, so the given text replaces the default without
		/// raising TextChanged or invalidating anything.
		/// </summary>
		public TreeNode2 (string text) {
			Initialize();
			this.text = text;
		}

		/// <summary>
		/// Each Reset call goes through a public setter, so context must already exist when they
		/// run. On a fresh node most of them find the value unchanged and do nothing.
		/// </summary>
		void Initialize() {
			this.container = null;
			nodes = new BookmarkNodeCollection(this);
			context = new NodeContext();

			observer = null;
			clonedFrom = null;

            ResetText();
            ResetToolTipText();
            ResetNodeFont();
			ResetForeColor();
            ResetBackColor();
            ResetIcon();
            ResetImage();
            ResetImageIndex();
            ResetSelectedIcon();
            ResetSelectedImage();
            ResetSelectedImageIndex();
            ResetIndicator();
            ResetCheckStyle();
            ResetCheckState();
			ResetExpanded();
			ResetVisible();
            ResetSelectable();
            ResetKey();
            ResetTag();
		}

		#endregion

		#region Properties
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeNode2 Parent {
			get { return Context.ParentNode; }
		}

		/// <summary>
		/// The new modifier hides the inherited Component.Container; this one returns the
		/// BookmarkNodeCollection holding the node.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new BookmarkNodeCollection Container {
			get { return container; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NodeTreeControl OwnerTree {
			get { return Context.OwnerTree; }
		}
						
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IViewController Observer {
			// The node's own observer comes first, then the owner tree's LayoutStyle, and null
			// when neither exists.
			get {
				if (observer != null)
					return observer;
				if (Context.OwnerTree != null)
					return Context.OwnerTree.LayoutStyle;
				return null;
			}
			
			// Only the node's own field changes; assigning null makes the getter fall back to the
			// tree's LayoutStyle again.
			set {
				if (observer != value) {
					observer = value;
					OnObserverChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		[Category("Data"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The collection of child nodes in the node.")]
		public BookmarkNodeCollection Nodes { get { return nodes; } }
		#endregion

		#region Appearance Traits
		[Category("Appearance")]
		[Localizable(true)]
		[Description("The text contained in the node.")]
		public string Text {
			get {
				return text;
			}

			set {
				if (text != value) {
					text = value;
					Context.Invalidate();
					OnTextChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();					
				}
			}
		}

		/// <summary>
		/// Designer serialization hooks found by name. Text is written only when it differs from
		/// the default, and ResetText restores it through the setter, so the usual events fire.
		/// </summary>
		bool ShouldSerializeText() { return (Text != DefaultText); }
		public void ResetText() { Text = DefaultText; }
		#endregion

		#region Localizable Attributes
		[Category("Appearance")]
		[Description("The tooltip for the node.")]
		[Localizable(true), DefaultValue("")]
		public string ToolTipText {
            get {
                return toolTipText;
            }
            set {
				if (toolTipText != value) {
					toolTipText = value;
					OnToolTipTextChanged();
				}
			}
		}

		public void ResetToolTipText() { ToolTipText = ""; }

		#endregion

		#region Appearance Traits
        [Category("Appearance")]
        [Description("The font used to display Node text.")]
		public System.Drawing.Font NodeFont {
			// Returns the node's own font, else the owner tree's font, else null. GetBaseFont
			// returns only the node's own font.
			get {
				if (font != null)
					return font;
				if (Context.OwnerTree != null)
					return Context.OwnerTree.Font;
				return null;
			}
            set {
                if (font != value) {
                    font = value;
                    // Drops the caches derived from the old font; GetBoldItalicFont, GetHeight and
                    // GetMinimumHeight rebuild them on demand.
                    boldItalicFont = null;
                    fontHeight = -1;

                    Context.Invalidate();
                    OnFontChanged();

                    if (Context.OwnerTree != null)
                        Context.OwnerTree.InvalidateLayout();
                }
            }
        }

		/// <summary>
		/// Only a font set on this node is serialized; an inherited font is not.
		/// </summary>
		bool ShouldSerializeNodeFont() { return !(font == null); }
		public void ResetNodeFont() { NodeFont = null; }

		[Category("Appearance")]
		[Description("The foreground color used to draw text and graphics.")]
        public System.Drawing.Color ForeColor {
			// With no color of its own, a node in a tree whose ForeColor is black returns black;
			// outside any tree it returns Color.Empty.
			get {
				if (foreColor != Color.Empty)
					return foreColor;
				if (Context.OwnerTree != null)
					return Context.OwnerTree.ForeColor;
				return Color.Empty;
			}

			set {
				if (foreColor != value) {
					foreColor = value;

					Context.Invalidate();
					OnForeColorChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		bool ShouldSerializeForeColor() { return foreColor != Color.Empty; }
        public void ResetForeColor() { ForeColor = Color.Empty; }

		[Category("Appearance")]
		[Description("The background color used to draw text and graphics.")]
        public System.Drawing.Color BackColor {
			get {
				if (backColor != Color.Empty)
					return backColor;
				if (Context.OwnerTree != null)
					return Context.OwnerTree.BackColor;
				return Color.Empty;
			}

			set {
				if (backColor != value) {
					backColor = value;

					Context.Invalidate();
					OnBackColorChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		bool ShouldSerializeBackColor() { return backColor != Color.Empty; }
        public void ResetBackColor() { BackColor = Color.Empty; }

		[Category("Appearance")]
		[DefaultValue(-1)]
		[Description("The image index for node.")]
		public int ImageIndex {
			get {
				return imageIndex;
			}

			// Values below -1 are stored as -1, so setting -5 leaves -1.
			set {
				if (imageIndex != value) {
					imageIndex = value;
					if (imageIndex < -1)
						imageIndex = -1;

					OnImageIndexChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetImageIndex() { ImageIndex = -1; }

		[Category("Appearance")]
		[DefaultValue(-1)]
		[Description("The selected image index for node.")]
		public int SelectedImageIndex {
			get {
				return selectedImageIndex;
			}

			set {
				if (selectedImageIndex != value) {
					selectedImageIndex = value;
					if (selectedImageIndex < -1)
						selectedImageIndex = -1;

					OnSelectedImageIndexChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetSelectedImageIndex() { SelectedImageIndex = -1; }

		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The icon for node.")]
		public System.Drawing.Icon Icon {
			get {
				return icon;
			}
			set {
				if (icon != value) {
					icon = value;
					Context.Invalidate();
					OnIconChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetIcon() { Icon = null; }

		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The selected icon for node.")]
        public System.Drawing.Icon SelectedIcon {
			get {
				return selectedIcon;
			}
			set {
				if (selectedIcon != value) {
					selectedIcon = value;
					Context.Invalidate();
					OnSelectedIconChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetSelectedIcon() { SelectedIcon = null; }

		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The image for node.")]
        public System.Drawing.Image Image {
			get {
				return image;
			}
			set {
				if (image != value) {
					image = value;
					Context.Invalidate();
					OnImageChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetImage() { Image = null; }

		[Category("Appearance")]
		[DefaultValue(null)]
		[Description("The selected image for node.")]
        public System.Drawing.Image SelectedImage {
			get {
				return selectedImage;
			}
			set {
				if (selectedImage != value) {
					selectedImage = value;
					Context.Invalidate();
					OnSelectedImageChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetSelectedImage() { SelectedImage = null; }

		[Category("Appearance")]
		[DefaultValue(MessageIcon.None)]
		[Description("Indicator symbol for this node.")]
		public MessageIcon Indicator {
			get {
				return indicator;
			}
			set {
				if (indicator != value) {
					indicator = value;
					OnIndicatorChanged();
					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetIndicator() { this.Indicator = Ui.Controls.MessageIcon.None; }

		[Category("Appearance")]
		[DefaultValue(CheckBoxStyle2.Inherit)]
		[Description("Define the style of checkboxes.")]
		public CheckBoxStyle2 CheckStyle {
			get {
				return checkStyle;
			}
			set {
				if (checkStyle != value) {
					checkStyle = value;
					Context.Invalidate();
					OnCheckStyleChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetCheckStyle() { this.CheckStyle = Ui.Controls.CheckBoxStyle2.Inherit; }
		
		[Category("Appearance")]
		[DefaultValue(CheckState.Unchecked)]
		[Description("Check state of the node.")]
		public CheckState CheckState {
			get {
				return checkState;
			}
			// The owner tree's RaiseNodeCollapsing can veto the change: on false the old state
			// stays and no event fires. After storing the value, the tree gets RaiseNodeActivated
			// and a layout pass before OnCheckStateChanged notifies the observer and the
			// listeners.
			set {
				if (checkState != value) {
					if (Context.OwnerTree != null && !Context.OwnerTree.RaiseNodeCollapsing(this))
						return;					
					checkState = value;

					if (Context.OwnerTree != null) {
						Context.OwnerTree.RaiseNodeActivated(this);
						Context.OwnerTree.InvalidateLayout();
					}

					OnCheckStateChanged();
				}
			}
    }

		[Browsable(false)]
		public bool Checked {
			// Indeterminate reads as false. The setter maps true to Checked and false to
			// Unchecked, so it never yields Indeterminate.
			get {
				return this.CheckState == CheckState.Checked;
			}
			set {
				this.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
			}
		}

		public void ResetCheckState() { this.CheckState = CheckState.Unchecked; }
		#endregion

		#region Node Traits
		[Category("Behavior")]
		[Description("Should the Node be visible.")]
		[DefaultValue(true)]
		public bool Visible {
			get {
				return GetFlag(Flags.Visible);
			}
			set {
				if (GetFlag(Flags.Visible) != value) {
					SetFlag(Flags.Visible, value);
					OnVisibleChanged();

					if (Context.OwnerTree != null)
						Context.OwnerTree.InvalidateLayout();
				}
			}
		}

		public void ResetVisible() { Visible = true; }

		/// <summary>
		/// Reflects only this node's flag; a visible node under a hidden parent still reports true.
		/// </summary>
		[Browsable(false)]
		public bool IsVisible { get { return Visible; } }
		public void Show() { Visible = true; }
		public void Hide() { Visible = false; }

		[Category("Behavior")]
		[Description("Should the Node be expanded.")]
		[DefaultValue(false)]
		public bool Expanded {
			get {
				return GetFlag(Flags.Expanded);
			}

			// Routes through Expand and Collapse so that tree vetoes and events apply; assigning
			// the current value does nothing.
			set {
				if (value)
					Expand();
				else
					Collapse();
			}
		}

		public void ResetExpanded() { Expanded = false; }

		[Browsable(false)]
		public bool IsExpanded { get { return Expanded; } }
		/// <summary>
		/// Does nothing if the node is already expanded. The owner tree's RaiseNodeBeforeEdit can
		/// cancel by returning false. Otherwise the flag is set, RaiseNodeAfterEdit is called, the
		/// layout is invalidated and Expanded2 fires. Without an owner tree the node expands with
		/// no veto.
		/// </summary>
		public void Expand() {
			if (!IsExpanded) {
				if (Context.OwnerTree != null && !Context.OwnerTree.RaiseNodeBeforeEdit(this))
					return;

				SetFlag(Flags.Expanded, true);

				if (Context.OwnerTree != null)
					Context.OwnerTree.RaiseNodeAfterEdit(this);


				if (Context.OwnerTree != null)
					Context.OwnerTree.InvalidateLayout();

				OnExpanded();				
			}		
		}

		public void ExpandAll() {			
			ExpandRecursive(this, true);
		}

		/// <summary>
		/// Works like Expand, with RaiseBeforeNodeSelect as the veto and RaiseAfterNodeSelect after
		/// the flag is cleared. Children keep their own Expanded flags.
		/// </summary>
		public void Collapse() {
			if (IsExpanded) {
				if (Context.OwnerTree != null && !Context.OwnerTree.RaiseBeforeNodeSelect(this))
					return;

				SetFlag(Flags.Expanded, false);

				if (Context.OwnerTree != null) {
					Context.OwnerTree.RaiseAfterNodeSelect(this);
					Context.OwnerTree.InvalidateLayout();
				}

				OnExpanded();
			}			
		}

		public void CollapseAll() {
			ExpandRecursive(this, false);
		}

		public void Toggle() {
			if (IsExpanded)
				Collapse();
			else
				Expand();
		}

		[Category("Behavior")]
		[Description("Can the Node be selected.")]
		[DefaultValue(true)]
		public bool Selectable {
			get {
				return GetFlag(Flags.Selectable);
			}
			// Unlike most setters, this one neither invalidates the context nor requests a layout;
			// it only notifies the observer and the listeners.
			set {
				if (GetFlag(Flags.Selectable) != value) {
					SetFlag(Flags.Selectable, value);
					OnSelectableChanged();
				}
			}
		}

		public void ResetSelectable() { Selectable = true; }

		/// <summary>
		/// Selection state lives in the owner tree rather than in the node, so a node without a
		/// tree always reports false.
		/// </summary>
		[Browsable(false)]
		public bool IsSelected { get { return Context.OwnerTree != null && Context.OwnerTree.IsNodeTracked(this); } }

		/// <summary>
		/// Does nothing without an owner tree or when the node is already selected; the tree does
		/// the selection work.
		/// </summary>
		public void Select() {
			if (Context.OwnerTree != null && !IsSelected)
				Context.OwnerTree.ApplySelectionWithModifiers(this, false, true);
		}

		public void Unselect() {
			if (Context.OwnerTree != null && IsSelected)
				Context.OwnerTree.DeselectNode(this, false);
		}

		public void NotifyObserverClick()
		{
        // Reads Observer once, so the node's own controller or the tree's LayoutStyle is used.
        // Nothing happens without an owner tree.
        IViewController controller = Observer;
			if (controller != null && Context.OwnerTree != null) {
				controller.NodeClicked(Context.OwnerTree, this);
			}
		}
		#endregion

		#region Data Traits
		[Category("Data")]
		[Description("Get the path from root node to this node.")]
		[Browsable(false)]
		public string FullPath {
			// Prepends each ancestor's Text, joined by the tree's PathDelimiter. With delimiter
			// '/', root 'A', child 'B' and this node 'C', the result is 'A/B/C'. Without an owner
			// tree only this node's Text is returned, even if it has parents.
			get {
				string path = Text;

				if (Context.OwnerTree != null) {
					string delimiter = Context.OwnerTree.PathDelimiter;

					for (TreeNode2 node = Parent; node != null; node = node.Parent) {
						path = node.Text + delimiter + path;
					}
				}

				return path;
			}
		}

		[Category("Data")]
		[Description("User defined unique key to associate with node.")]
		[DefaultValue(null)]
		[Browsable(false)]
		public object Key { 
			get {
				return key;
			}

			// The owner tree swaps the old key for the new one before the field changes, so it
			// still sees the old key. The test is reference inequality on object, so two
			// separately boxed equal values count as a change.
			set {
				if (key != value) {
					if (Context.OwnerTree != null)
						Context.OwnerTree.ReplaceNodeKey(this, key, value);
					key = value;
					OnKeyChanged();
				}
			}
		}

		public void ResetKey() { Key = null; }

		[Category("Data")]
		[Description("User defined data associated with node.")]
		[DefaultValue(null)]
		[Browsable(false)]
		public object Tag { 
			get {
				return tag;
			}

			set {
				if (tag != value) {
					tag = value;
					OnTagChanged();
				}
			}
		}

		public void ResetTag() { Tag = null; }
		#endregion

		#region Geometry

		[Browsable(false)]
        public System.Drawing.Size Size { get { return Context.Size; } }

		[Browsable(false)]
        public System.Drawing.Rectangle Bounds { get { return Context.Bounds; } }

		[Browsable(false)]
		public Rectangle ItemBounds { get { return Context.ItemBounds; } }

		[Browsable(false)]
		public bool IsInTreeView { get { return Context.IsInTreeView; } }

		/// <summary>
		/// Position in the containing collection, or -1 for a node outside any collection.
		/// </summary>
		[Browsable(false)]
		public int Index {
			get {
				if (Container == null)
					return -1;
				return Container.IndexOf(this);
			}
		}

		#endregion

		#region API

		/// <summary>
		/// Does nothing for a node outside any collection.
		/// </summary>
		public void Remove() {
			if (Container != null)
				Container.Remove(this);
		}		

		public int GetChildCount() {
			return Nodes.Count;
		}

		#endregion

		#region Navigation

		[Browsable(false)]
		public TreeNode2 Self {
			get { return this; }
		}

		[Browsable(false)]
		public TreeNode2 VisibleSelf {
			get { return Visible ? this : null; }
		}

		[Browsable(false)]
		public TreeNode2 LastNode {
			// Finds the deepest last descendant, ignoring visibility and expansion. The last
			// child's own collection is asked first; if that gives null, the last child itself is
			// used, and a leaf returns itself.
			get {
				TreeNode2 result = this;

				if (Nodes.Count > 0) {
					int lastIndex = Nodes.Count - 1;
					result = Nodes[lastIndex].Nodes.GetLastNode();
					if (result == null)
						result = Nodes[lastIndex];
				}

				return result;
			}
		}

		[Browsable(false)]
		public TreeNode2 LastVisibleNode	{
			get {
				// Null when this node is hidden. A collapsed node returns itself, and an expanded
				// one returns the last visible node its children report, or itself if they report
				// none.
				TreeNode2 result = Visible ? this : null;
				
				if (result != null && Expanded) {
					TreeNode2 last = Nodes.GetLastVisibleNode();
					if (last != null)	result = last;
				}

				return result;
			}
		}

		[Browsable(false)]
		public TreeNode2 NextNode {
			// Pre-order successor that ignores visibility: the first child if there are children,
			// else the next sibling of this node or of the nearest ancestor that has one. In
			// A{B{C}, D}, C has no children and no later sibling, so the walk climbs to B, whose
			// next sibling D is returned.
			get {
				TreeNode2 result = null;

				if (Nodes.Count > 0)
					result = Nodes.GetFirstNode();
				else {
					for (TreeNode2 node = this; node != null; node = node.Parent) {
						// The walk stops at the first node that has no Container, which gives
						// null when no later node was found.
						if (node.Container == null)
							break;
						int index = node.Container.IndexOf(node);
						if (node.Container.Count > index + 1) {
							result = node.Container[index + 1];
							break;
						}
					}
				}

				return result;
			}
		}

		[Browsable(false)]
		public TreeNode2 NextVisibleNode {
			get {
				// Like NextNode, but it skips hidden nodes and does not enter collapsed ones. It
				// returns the first visible child when expanded, else the first visible later
				// sibling of this node or of an ancestor.
				TreeNode2 result = Expanded ? Nodes.GetFirstVisibleNode() : null;
				if (result == null) {
					for (TreeNode2 node = this; node != null; node = node.Parent) {
						int index = node.Container.IndexOf(node);
						if (node.Container.Count > index + 1) {
							for (int i = index + 1; i < node.Container.Count; i++) {
								if (node.Container[i].Visible) {
									result = node.Container[i];
									break;
								}
							}
							if (result != null)
								break;
						}
					}
				}

				return result;
			}		
		}

		[Browsable(false)]
		public TreeNode2 PreviousNode {
			// Pre-order predecessor: the previous sibling's deepest last descendant, or the parent
			// when this is the first child. Null outside any collection.
			get {
				if (Container != null) {
					int index = Container.IndexOf(this);
					if (index > 0) {
                        TreeNode2 previous = Container[index - 1];
                        return previous.LastNode;
					}
					return Parent;
				}

				return null;
			}		
		}

		[Browsable(false)]
		public TreeNode2 PreviousVisibleNode {
			// Searches backwards for the nearest visible earlier sibling and, if that sibling is
			// expanded, descends to its last visible node. With no such sibling it returns Parent
			// without checking whether the parent is visible.
			get {
				if (Container != null) {
					int index = Container.IndexOf(this);
					TreeNode2 previous = null;
					
					for (int i = index - 1; i >= 0; i--)
						if (Container[i].Visible) {
							previous = Container[i];
							break;
						}

					if (previous != null) {
						if (previous.Expanded)
							previous = previous.LastVisibleNode;
						return previous;
					}
					return Parent;
				}
				return null;
			}
		}

		#endregion

		#region ICloneable Implementation
		/// <summary>
		/// Copies field values directly, so no change events or tree notifications run, and fonts,
		/// images and icons are shared rather than duplicated. Key is not copied, and the copy gets
		/// a fresh NodeContext and no containing collection. Children are cloned recursively and
		/// added to the copy's Nodes, and each copy records its source in clonedFrom.
		/// </summary>
		public object Clone() {
			TreeNode2 copy = new TreeNode2();
			copy.text = text;
			copy.font = font;
			copy.boldItalicFont = boldItalicFont;
			copy.fontHeight = fontHeight;
			copy.backColor = backColor;
			copy.foreColor = foreColor;
			copy.imageIndex = imageIndex;
			copy.selectedImageIndex = selectedImageIndex;
			copy.icon = icon;
			copy.selectedIcon = selectedIcon;
			copy.image = image;
			copy.selectedImage = selectedImage;
			copy.checkState = checkState;
			copy.checkStyle = checkStyle;
			copy.indicator = indicator;
			copy.flags = flags;
			copy.tag = tag;
			copy.observer = observer;
			copy.clonedFrom = this;

			foreach (TreeNode2 child in Nodes) {
				copy.Nodes.Add((TreeNode2) child.Clone());
			}

			return copy;
		}

		/// <summary>
		/// Overwrites the same fields Clone copies, but leaves children, Key, context, container
		/// and clonedFrom as they are. Fields are written directly, so no event fires and nothing
		/// is invalidated or laid out here.
		/// </summary>
		public void CopyFrom(TreeNode2 source) {
			#region Copy basic properties
			text   = source.text;
			font   = source.font;
			boldItalicFont   = source.boldItalicFont;
			fontHeight   = source.fontHeight;
			backColor   = source.backColor;
			foreColor   = source.foreColor;
			imageIndex   = source.imageIndex;
			selectedImageIndex   = source.selectedImageIndex;
			icon   = source.icon;
			selectedIcon   = source.selectedIcon;
			image  = source.image;
			selectedImage  = source.selectedImage;
			checkState = source.checkState;
			checkStyle = source.checkStyle;
			indicator = source.indicator;
			flags  = source.flags;
			tag    = source.tag;			
			observer  = source.observer;
			#endregion
		}
		#endregion

		#region Event Raising
		protected virtual void OnTextChanged() {
			if (TextChanged != null) TextChanged(this, EventArgs.Empty);
		}

		protected virtual void OnToolTipTextChanged() {
			if (ToolTipTextChanged != null) ToolTipTextChanged(this, EventArgs.Empty);
		}

		protected virtual void OnFontChanged() {
			if (FontChanged != null) FontChanged(this, EventArgs.Empty);
		}

		protected virtual void OnForeColorChanged() {
			if (ForeColorChanged != null) ForeColorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnBackColorChanged() {
			if (BackColorChanged != null) BackColorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedImageIndexChanged()	{
			if (SelectedImageIndexChanged != null) SelectedImageIndexChanged(this, EventArgs.Empty);
		}

		protected virtual void OnImageIndexChanged()	{
			if (ImageIndexChanged != null)	ImageIndexChanged(this, EventArgs.Empty);
		}

		protected virtual void OnIndicatorChanged() {
			if (IndicatorChanged != null) IndicatorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnIconChanged() {
			if (IconChanged != null) IconChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedIconChanged() {
			if (SelectedIconChanged != null) SelectedIconChanged(this, EventArgs.Empty);
		}

		protected virtual void OnImageChanged() {
			if (ImageChanged != null) ImageChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedImageChanged() {
			if (SelectedImageChanged != null) SelectedImageChanged(this, EventArgs.Empty);
		}

		protected virtual void OnCheckStateChanged() {
            // The observer is told before the CheckStateChanged listeners, and only when the node
            // has an owner tree.
            IViewController controller = Observer;
			if (controller != null && Context.OwnerTree != null)
				controller.NodeCheckStateChanged(Context.OwnerTree, this);

			if (CheckStateChanged != null) CheckStateChanged(this, EventArgs.Empty);
		}

		protected virtual void OnCheckStyleChanged() {
			if (CheckStyleChanged != null) CheckStyleChanged(this, EventArgs.Empty);
		}

		protected virtual void OnVisibleChanged() {
            IViewController controller = Observer;
			if (controller != null && Context.OwnerTree != null)
				controller.NodeVisibleChanged(Context.OwnerTree, this);

			if (VisibleChanged != null) VisibleChanged(this, EventArgs.Empty);
		}

		protected virtual void OnExpanded() {
            IViewController controller = Observer;
			if (controller != null && Context.OwnerTree != null)
				controller.NodeExpandedChanged(Context.OwnerTree, this);

			if (Expanded2 != null) Expanded2(this, EventArgs.Empty);
		}

		protected virtual void OnSelectableChanged() {
            IViewController controller = Observer;
			if (controller != null && Context.OwnerTree != null)
				controller.NodeSelectableChanged(Context.OwnerTree, this);

			if (SelectableChanged != null) SelectableChanged(this, EventArgs.Empty);
		}

		protected virtual void OnKeyChanged() {
			if (KeyChanged != null) KeyChanged(this, EventArgs.Empty);
		}

		protected virtual void OnTagChanged() {
			if (TagChanged != null) TagChanged(this, EventArgs.Empty);
		}

		protected virtual void OnObserverChanged() {
			if (ObserverChanged != null) ObserverChanged(this, EventArgs.Empty);
		}
		#endregion
		
		#region Implementation
		public NodeContext Context { get { return context; } }

		/// <summary>
		/// Returns only the node's own font, with no fallback to the tree; null while the node
		/// inherits.
		/// </summary>
		internal System.Drawing.Font GetBaseFont() {
			return font;
		}

		/// <summary>
		/// Built once from the node's own font and cached until NodeFont changes; null while the
		/// node has no font of its own.
		/// </summary>
		internal System.Drawing.Font GetBoldItalicFont() {
			if (boldItalicFont == null && font != null)
				boldItalicFont = new Font(font, FontStyle.Bold | FontStyle.Italic);
			return boldItalicFont;
		}

		internal System.Drawing.Color GetForeColor() {
			return foreColor;
		}

		/// <summary>
		/// Moves the key registration from the old tree to the new one before switching OwnerTree,
		/// then passes the tree on to the children through Nodes.SetOwner. Passing null unregisters
		/// the key and passes null to the children.
		/// </summary>
		internal void SetOwner(NodeTreeControl tree) {
			if (Context.OwnerTree != null)
				Context.OwnerTree.UnregisterNodeKey(this);

			if (tree != null)
				tree.RegisterNodeKey(this);

			Context.OwnerTree = tree;

			Nodes.SetOwner(tree);
		}

		/// <summary>
		/// Does the same key re-registration as SetOwner, reading the old OwnerTree before it is
		/// replaced. It also clears the Detached flag and records the parent and the containing
		/// collection.
		/// </summary>
		internal void Attach(TreeNode2 parent, BookmarkNodeCollection container, NodeTreeControl tree) {
            IsDetached = false;

			if (Context.OwnerTree != null)
				Context.OwnerTree.UnregisterNodeKey(this);

			if (tree != null)
				tree.RegisterNodeKey(this);

			this.container = container;
			Context.ParentNode = parent;
			Context.OwnerTree = tree;
			Nodes.SetOwner(tree);
		}

		/// <summary>
		/// A node without its own font needs an owner tree here, because the tree's font height is
		/// read. Otherwise font.Height is measured once and cached in fontHeight until NodeFont
		/// changes.
		/// </summary>
		internal int GetHeight() {
			if (font == null)
				return Context.OwnerTree.GetFontHeight();

			if (fontHeight == -1)
				fontHeight = font.Height;

			return fontHeight;
		}

		/// <summary>
		/// Uses the same caching as GetHeight, but falls back to the tree's CustomFontHeight
		/// instead of GetFontHeight.
		/// </summary>
		internal int GetMinimumHeight() {
			if (font == null)
				return Context.OwnerTree.CustomFontHeight;
			
			if (fontHeight == -1)
				fontHeight = font.Height;

			return fontHeight;
		}

		internal bool IsDetached {
			get {
				return GetFlag(Flags.Detached);
			}

			set {
				SetFlag(Flags.Detached, value);
			}
		}

        internal TreeNode2 ClonedFrom {
			get { return clonedFrom; }
			set { clonedFrom = value; }
		}

		/// <summary>
		/// Depth-first: a node changes before its children. Recursion continues into the children
		/// even when a veto leaves the node itself unchanged.
		/// </summary>
		void ExpandRecursive(TreeNode2 node, bool expand) {
			if (expand) node.Expand();
			else node.Collapse();

			foreach (TreeNode2 child in node.Nodes)
				ExpandRecursive(child, expand);
		}		

		/// <summary>
		/// True only when every bit of the mask is set.
		/// </summary>
		bool GetFlag(Flags flag) {
			return ((flags & flag) == flag);
		}

		void SetFlag(Flags flag, bool value) {
			if (value)
				flags |= flag;
			else
				flags &= ~flag;
		}

		#endregion

		#region Flags
		/// <summary>
		/// Bit values combine in the flags field; a visible, expanded node holds 3.
		/// </summary>
		[Flags()]
		enum Flags {
			Expanded = 1,
			Visible = 2,
			Selectable = 4,
			Detached = 8,
		}
		#endregion
	}
}

/*
 * Holds one node of a tree control: its text, colours, font, images, check state and flag bits,
 * plus a child collection and a host object that records the parent, the owner tree and the
 * layout. Almost every property setter works the same way: it compares the new value with the old
 * one, stores it, invalidates the host, raises the matching event and, while the node belongs to a
 * tree, calls the tree's FinishUpdate. Font and colours fall back to the owner tree's values while
 * the node has none of its own. Attaching a node to a tree or detaching it goes through AttachTo
 * or SetTree, which keep the tree's key registry in step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ui.Controls
{
	/// <summary>
	/// Designer-visible node component; each Reset method pairs with a ShouldSerialize method or a
	/// DefaultValue attribute so the designer can tell which values differ from their defaults.
	/// </summary>
	[DefaultEvent("TextChanged")]
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	internal class TreeNode2 : Component, ICloneable
	{
		private const string DefaultText = "Node";

		/// <summary>
		/// Created once in Initialize and never replaced; it holds the parent, the owner tree,
		/// bounds and editing state that several properties read through.
		/// </summary>
		private NodeHost host;
		/// <summary>
		/// The collection this node currently sits in; null until AttachTo sets it, which makes
		/// Index return -1 and Remove do nothing.
		/// </summary>
		private NodeCollection siblings;
		private string text;
		private string toolTipText;
		private Font font;
		private Font boldFont;
		/// <summary>
		/// Cached height of the own font; -1 means it must be read again from the font.
		/// </summary>
		private int fontHeight;
		private Color backColor;
		private Color foreColor;
		private int imageIndex;
		private int selectedImageIndex;
		private Icon icon;
		private Icon selectedIcon;
		private Image image;
		private Image selectedImage;
		private CheckState checkState;
		private CheckBoxStyle2 checkStyle;
		private IconKind indicator;
		/// <summary>
		/// Bit set for Expanded, Visible, Selectable and Measured, read and written only through
		/// GetFlag and SetFlag.
		/// </summary>
		private Flags flags;
		private object key;
		private object tag;
		private NodeCollection nodes;
		private IViewController controller;
		/// <summary>
		/// Set by Clone to the node that was copied; a hand-built node has null here.
		/// </summary>
		private TreeNode2 clonedFrom;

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
		public event EventHandler CheckedChanged;

		[Category("Appearance")]
		public event EventHandler CheckBoxStyleChanged;

		[Category("Behavior")]
		public event EventHandler VisibleChanged;

		[Category("Behavior")]
		public event EventHandler SelectableChanged;

		[Category("Behavior")]
		public event EventHandler ExpandedChanged;

		[Category("Data")]
		public event EventHandler KeyChanged;

		[Category("Data")]
		public event EventHandler TagChanged;

		[Browsable(false)]
		public event EventHandler TreeChangedEvent;

		public TreeNode2()
		{
			Initialize();
		}

		/// <summary>
		/// Initialize runs first, so the defaults and events fire before the text is assigned
		/// straight to the field, and this assignment raises no TextChanged.
		/// </summary>
		public TreeNode2(string text)
		{
			Initialize();
			this.text = text;
		}

		/// <summary>
		/// The child collection and the host must exist before the Reset calls, because every
		/// setter those calls reach reads Host. Each Reset goes through its property setter, so
		/// change events can fire during construction. ResetExpanded does nothing here, because
		/// Collapse returns early while the Expanded bit is clear. ResetVisible and ResetSelectable
		/// do set their bits, because flags starts at zero.
		/// </summary>
		private void Initialize()
		{
			siblings = null;
			nodes = new NodeCollection(this);
			host = new NodeHost();
			controller = null;
			clonedFrom = null;
			ResetText();
			ResetToolTip();
			ResetFont();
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

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeNode2 Parent
		{
			get { return Host.ParentNode; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NodeCollection Siblings
		{
			get { return siblings; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NodeTree OwnerTree
		{
			get { return Host.OwnerTree; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IViewController Tree
		{
			// A controller assigned to this node takes precedence; otherwise the owner tree's
			// ItemRenderer is used, and a detached node with no controller gets null.
			get
			{
				if (controller != null)
					return controller;
				if (Host.OwnerTree != null)
					return Host.OwnerTree.ItemRenderer;
				return null;
			}
			set
			{
				if (controller != value)
				{
					controller = value;
					OnTreeChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		[Description("The collection of child nodes in the node.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Data")]
		[Browsable(false)]
		public NodeCollection Nodes
		{
			get { return nodes; }
		}

		[Localizable(true)]
		[Category("Appearance")]
		[Description("The text contained in the node.")]
		public string Text
		{
			get { return text; }
			set
			{
				// Ordinary string comparison, so setting the same text again raises no event and
				// triggers no repaint.
				if (text != value)
				{
					text = value;
					Host.Invalidate();
					OnTextChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		/// <summary>
		/// The text is written out only when it differs from the "Node" default that ResetText
		/// restores.
		/// </summary>
		private bool ShouldSerializeText()
		{
			return Text != DefaultText;
		}

		public void ResetText()
		{
			Text = DefaultText;
		}

		[Localizable(true)]
		[DefaultValue("")]
		[Category("Appearance")]
		[Description("The tooltip for the node.")]
		public string ToolTipText
		{
			get { return toolTipText; }
			set
			{
				if (toolTipText != value)
				{
					toolTipText = value;
					OnToolTipTextChanged();
				}
			}
		}

		public void ResetToolTip()
		{
			ToolTipText = "";
		}

		[Description("The font used to display Node text.")]
		[Category("Appearance")]
		public Font Font
		{
			// Returns the node's own font, else the owner tree's font, else null for a detached
			// node with none set.
			get
			{
				if (font != null)
					return font;
				if (Host.OwnerTree != null)
					return Host.OwnerTree.Font;
				return null;
			}
			set
			{
				// Compared by reference, so assigning a different Font object with the same
				// description still counts as a change. The cached bold font and height are
				// discarded, so the next GetBoldFont or GetHeight rebuilds them from the new font.
				if (!ReferenceEquals(font, value))
				{
					font = value;
					boldFont = null;
					fontHeight = -1;
					Host.Invalidate();
					OnFontChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		/// <summary>
		/// Only a font set on this node is serialized; an inherited one is not.
		/// </summary>
		private bool ShouldSerializeFont()
		{
			return font != null;
		}

		public void ResetFont()
		{
			Font = null;
		}

		[Description("The foreground color used to draw text and graphics.")]
		[Category("Appearance")]
		public Color ForeColor
		{
			get
			{
				// Color.Empty marks an unset colour; the owner tree's colour is used in its place,
				// and a detached node returns Empty.
				if (foreColor != Color.Empty)
					return foreColor;
				if (Host.OwnerTree != null)
					return Host.OwnerTree.ForeColor;
				return Color.Empty;
			}
			set
			{
				if (foreColor != value)
				{
					foreColor = value;
					Host.Invalidate();
					OnForeColorChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		private bool ShouldSerializeForeColor()
		{
			return foreColor != Color.Empty;
		}

		public void ResetForeColor()
		{
			ForeColor = Color.Empty;
		}

		[Category("Appearance")]
		[Description("The background color used to draw text and graphics.")]
		public Color BackColor
		{
			get
			{
				if (backColor != Color.Empty)
					return backColor;
				if (Host.OwnerTree != null)
					return Host.OwnerTree.BackColor;
				return Color.Empty;
			}
			set
			{
				if (backColor != value)
				{
					backColor = value;
					Host.Invalidate();
					OnBackColorChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		private bool ShouldSerializeBackColor()
		{
			return backColor != Color.Empty;
		}

		public void ResetBackColor()
		{
			BackColor = Color.Empty;
		}

		[Category("Appearance")]
		[Description("The image index for node.")]
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }
			set
			{
				// Values below -1 are clamped after the comparison, so setting -5 stores -1; -1
				// appears to be the "no image" value that ResetImageIndex and DefaultValue use.
				if (imageIndex != value)
				{
					imageIndex = value;
					if (imageIndex < -1)
						imageIndex = -1;
					OnImageIndexChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetImageIndex()
		{
			ImageIndex = -1;
		}

		[DefaultValue(-1)]
		[Description("The selected image index for node.")]
		[Category("Appearance")]
		public int SelectedImageIndex
		{
			get { return selectedImageIndex; }
			set
			{
				if (selectedImageIndex != value)
				{
					selectedImageIndex = value;
					if (selectedImageIndex < -1)
						selectedImageIndex = -1;
					OnSelectedImageIndexChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetSelectedImageIndex()
		{
			SelectedImageIndex = -1;
		}

		[Category("Appearance")]
		[Description("The icon for node.")]
		[DefaultValue((string)null)]
		public Icon Icon
		{
			get { return icon; }
			set
			{
				if (!ReferenceEquals(icon, value))
				{
					icon = value;
					Host.Invalidate();
					OnIconChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetIcon()
		{
			Icon = null;
		}

		[Description("The selected icon for node.")]
		[Category("Appearance")]
		[DefaultValue((string)null)]
		public Icon SelectedIcon
		{
			get { return selectedIcon; }
			set
			{
				if (!ReferenceEquals(selectedIcon, value))
				{
					selectedIcon = value;
					Host.Invalidate();
					OnSelectedIconChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetSelectedIcon()
		{
			SelectedIcon = null;
		}

		[Category("Appearance")]
		[DefaultValue((string)null)]
		[Description("The image for node.")]
		public Image Image
		{
			get { return image; }
			set
			{
				if (!ReferenceEquals(image, value))
				{
					image = value;
					Host.Invalidate();
					OnImageChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetImage()
		{
			Image = null;
		}

		[Description("The selected image for node.")]
		[Category("Appearance")]
		[DefaultValue((string)null)]
		public Image SelectedImage
		{
			get { return selectedImage; }
			set
			{
				if (!ReferenceEquals(selectedImage, value))
				{
					selectedImage = value;
					Host.Invalidate();
					OnSelectedImageChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetSelectedImage()
		{
			SelectedImage = null;
		}

		[Category("Appearance")]
		[Description("Indicator symbol for this node.")]
		[DefaultValue(typeof(IconKind), "None")]
		public IconKind Indicator
		{
			get { return indicator; }
			set
			{
				if (indicator != value)
				{
					indicator = value;
					OnIndicatorChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetIndicator()
		{
			Indicator = IconKind.None;
		}

		[Category("Appearance")]
		[DefaultValue(typeof(CheckBoxStyle2), "Inherit")]
		[Description("Define the style of checkboxes.")]
		public CheckBoxStyle2 CheckStyle
		{
			get { return checkStyle; }
			set
			{
				if (checkStyle != value)
				{
					checkStyle = value;
					Host.Invalidate();
					OnCheckStyleChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetCheckStyle()
		{
			CheckStyle = CheckBoxStyle2.Inherit;
		}

		[Category("Appearance")]
		[DefaultValue(typeof(CheckState), "Unchecked")]
		[Description("Check state of the node.")]
		public CheckState CheckState
		{
			get { return checkState; }
			set
			{
				// The owner tree can cancel the change: when its before-call returns false, the
				// state stays unchanged and no event is raised. The after-call and FinishUpdate
				// run only while the node is attached, and OnCheckedChanged runs last in both
				// cases.
				if (checkState != value)
				{
					if (Host.OwnerTree != null && !Host.OwnerTree.RaiseBeforeCollapse(this))
						return;
					checkState = value;
					if (Host.OwnerTree != null)
					{
						Host.OwnerTree.RaiseAfterCollapse(this);
						Host.OwnerTree.FinishUpdate();
					}
					OnCheckedChanged();
				}
			}
		}

		[Browsable(false)]
		public bool Checked
		{
			// Only Checked counts as true, so an Indeterminate node reads as false; setting false
			// always stores Unchecked.
			get { return CheckState == CheckState.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}

		public void ResetCheckState()
		{
			CheckState = CheckState.Unchecked;
		}

		[Description("Should the Node be visible.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool Visible
		{
			get { return GetFlag(Flags.Visible); }
			set
			{
				if (GetFlag(Flags.Visible) != value)
				{
					SetFlag(Flags.Visible, value);
					OnVisibleChanged();
					if (Host.OwnerTree != null)
						Host.OwnerTree.FinishUpdate();
				}
			}
		}

		public void ResetVisible()
		{
			Visible = true;
		}

		[Browsable(false)]
		public bool IsVisible
		{
			get { return Visible; }
		}

		public void Show()
		{
			Visible = true;
		}

		public void Hide()
		{
			Visible = false;
		}

		[DefaultValue(false)]
		[Description("Should the Node be expanded.")]
		[Category("Behavior")]
		public bool Expanded
		{
			get { return GetFlag(Flags.Expanded); }
			set
			{
				// Routes through Expand or Collapse so that the tree's veto, the refresh and
				// ExpandedChanged all apply, and setting the current value again does nothing.
				if (value)
				{
					Expand();
					return;
				}
				Collapse();
			}
		}

		public void ResetExpanded()
		{
			Expanded = false;
		}

		[Browsable(false)]
		public bool IsExpanded
		{
			get { return Expanded; }
		}

		public void Expand()
		{
			if (IsExpanded)
				return;
			// Returns early when already expanded. The owner tree can refuse the expansion,
			// leaving the flag unchanged and raising no event.
			if (Host.OwnerTree != null && !Host.OwnerTree.RaiseBeforeEdit(this))
				return;
			SetFlag(Flags.Expanded, true);
			if (Host.OwnerTree != null)
			{
				Host.OwnerTree.RaiseAfterEdit(this);
				Host.OwnerTree.FinishUpdate();
			}
			OnExpandedChanged();
		}

		public void ExpandAll()
		{
			SetExpandedRecursive(this, true);
		}

		public void Collapse()
		{
			if (!IsExpanded)
				return;
			// Mirrors Expand: it returns early when already collapsed, the tree may veto the
			// change, and only an accepted change clears the flag and notifies the view.
			if (Host.OwnerTree != null && !Host.OwnerTree.RaiseBeforeRemove(this))
				return;
			SetFlag(Flags.Expanded, false);
			if (Host.OwnerTree != null)
			{
				Host.OwnerTree.RaiseAfterRemove(this);
				Host.OwnerTree.FinishUpdate();
			}
			OnExpandedChanged();
		}

		public void CollapseAll()
		{
			SetExpandedRecursive(this, false);
		}

		public void Toggle()
		{
			if (IsExpanded)
			{
				Collapse();
				return;
			}
			Expand();
		}

		[Category("Behavior")]
		[Description("Can the Node be selected.")]
		[DefaultValue(true)]
		public bool Selectable
		{
			get { return GetFlag(Flags.Selectable); }
			set
			{
				if (GetFlag(Flags.Selectable) != value)
				{
					SetFlag(Flags.Selectable, value);
					OnSelectableChanged();
				}
			}
		}

		public void ResetSelectable()
		{
			Selectable = true;
		}

		[Browsable(false)]
		public bool IsSelected
		{
			get { return Host.OwnerTree != null && Host.OwnerTree.IsSelected(this); }
		}

		/// <summary>
		/// Does nothing for a detached node or one that is already selected.
		/// </summary>
		public void Select()
		{
			if (Host.OwnerTree != null && !IsSelected)
				Host.OwnerTree.Select(this, false, true);
		}

		public void Deselect()
		{
			if (Host.OwnerTree != null && IsSelected)
				Host.OwnerTree.RemoveSelection(this, false);
		}

		public void RefreshInTree()
		{
			IViewController view = Tree;
			if (view != null && Host.OwnerTree != null)
				view.InvalidateNode(Host.OwnerTree, this);
		}

		[Category("Data")]
		[Description("Get the path from root node to this node.")]
		[Browsable(false)]
		public string FullPath
		{
			// Built by prepending each ancestor's text with the owner tree's delimiter. With
			// ancestors "A" and "B" and delimiter "\", a node named "C" yields "A\B\C". A detached
			// node returns only its own Text.
			get
			{
				string path = Text;
				if (Host.OwnerTree != null)
				{
					string delimiter = Host.OwnerTree.PathDelimiter;
					for (TreeNode2 ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
						path = ancestor.Text + delimiter + path;
				}
				return path;
			}
		}

		[Category("Data")]
		[Description("User defined unique key to associate with node.")]
		[DefaultValue((string)null)]
		[Browsable(false)]
		public object Key
		{
			get { return key; }
			set
			{
				// For an object, != compares references, so two separately boxed equal values
				// count as a change. The tree is told the old key and the new key before the field
				// changes, so its registry can swap the entry.
				if (key != value)
				{
					if (Host.OwnerTree != null)
						Host.OwnerTree.ReplaceKey(this, key, value);
					key = value;
					OnKeyChanged();
				}
			}
		}

		public void ResetKey()
		{
			Key = null;
		}

		[Description("User defined data associated with node.")]
		[Category("Data")]
		[DefaultValue((string)null)]
		[Browsable(false)]
		public object Tag
		{
			get { return tag; }
			set
			{
				// Same reference comparison as Key, but the tag is never registered with the tree.
				if (tag != value)
				{
					tag = value;
					OnTagChanged();
				}
			}
		}

		public void ResetTag()
		{
			Tag = null;
		}

		[Browsable(false)]
		public Size Size
		{
			get { return Host.Size; }
		}

		[Browsable(false)]
		public Rectangle Bounds
		{
			get { return Host.Bounds; }
		}

		[Browsable(false)]
		public Rectangle LabelBounds
		{
			get { return Host.LabelBounds; }
		}

		[Browsable(false)]
		public bool IsEditing
		{
			get { return Host.IsEditing; }
		}

		[Browsable(false)]
		public int Index
		{
			get
			{
				// -1 means the node is not in any collection.
				if (Siblings == null)
					return -1;
				return Siblings.IndexOf(this);
			}
		}

		public void Remove()
		{
			if (Siblings != null)
				Siblings.Remove(this);
		}

		public int GetChildCount()
		{
			return Nodes.Count;
		}

		[Browsable(false)]
		public TreeNode2 Self
		{
			get { return this; }
		}

		[Browsable(false)]
		public TreeNode2 VisibleNode
		{
			get { return Visible ? this : null; }
		}

		[Browsable(false)]
		public TreeNode2 LastNode
		{
			// With no children this is the node itself. Otherwise it uses the result of the last
			// child's collection NextNode(), and falls back to that last child when the result is
			// null.
			get
			{
				TreeNode2 last = this;
				if (Nodes.Count > 0)
				{
					int lastIndex = Nodes.Count - 1;
					last = Nodes[lastIndex].Nodes.NextNode();
					if (last == null)
						last = Nodes[lastIndex];
				}
				return last;
			}
		}

		[Browsable(false)]
		public TreeNode2 LastVisibleNode
		{
			get
			{
				// A hidden node yields null. A visible, expanded node defers to its child
				// collection's PreviousNode(), keeping itself when that returns null.
				TreeNode2 result = Visible ? this : null;
				if (result != null && Expanded)
				{
					TreeNode2 deepest = Nodes.PreviousNode();
					if (deepest != null)
						result = deepest;
				}
				return result;
			}
		}

		[Browsable(false)]
		public TreeNode2 NextNode
		{
			get
			{
				// Pre-order successor: the first child when there is one. Otherwise the walk
				// climbs from this node through its ancestors and takes the first following
				// sibling found. The climb stops at a node with no sibling collection, and null
				// then means there is no successor.
				TreeNode2 next = null;
				if (Nodes.Count > 0)
				{
					next = Nodes.FirstNode2();
				}
				else
				{
					for (TreeNode2 current = this; current != null && current.Siblings != null; current = current.Parent)
					{
						int position = current.Siblings.IndexOf(current);
						if (current.Siblings.Count > position + 1)
						{
							next = current.Siblings[position + 1];
							break;
						}
					}
				}
				return next;
			}
		}

		[Browsable(false)]
		public TreeNode2 NextVisible
		{
			get
			{
				// An expanded node starts from its child collection's LastNode(). Failing that,
				// each level from this node upward is scanned for the nearest later sibling that
				// is visible. Null means no visible node follows.
				TreeNode2 next = Expanded ? Nodes.LastNode() : null;
				if (next != null)
					return next;
				for (TreeNode2 current = this; current != null; current = current.Parent)
				{
					int position = current.Siblings.IndexOf(current);
					if (current.Siblings.Count <= position + 1)
						continue;
					for (int i = position + 1; i < current.Siblings.Count; i++)
					{
						if (current.Siblings[i].Visible)
						{
							next = current.Siblings[i];
							break;
						}
					}
					if (next != null)
						break;
				}
				return next;
			}
		}

		[Browsable(false)]
		public TreeNode2 PreviousNode
		{
			get
			{
				// Pre-order predecessor: the deepest last node under the previous sibling, or the
				// parent when this node is first among its siblings.
				if (Siblings == null)
					return null;
				int position = Siblings.IndexOf(this);
				if (position > 0)
					return Siblings[position - 1].LastNode;
				return Parent;
			}
		}

		[Browsable(false)]
		public TreeNode2 PreviousVisible
		{
			get
			{
				if (Siblings == null)
					return null;
				// Scans backwards for the nearest visible sibling and falls back to the parent
				// when there is none. An expanded sibling is replaced by its last visible
				// descendant, so the result is the row drawn directly above this one.
				int position = Siblings.IndexOf(this);
				TreeNode2 previous = null;
				for (int i = position - 1; i >= 0; i--)
				{
					if (Siblings[i].Visible)
					{
						previous = Siblings[i];
						break;
					}
				}
				if (previous == null)
					return Parent;
				if (previous.Expanded)
					previous = previous.LastVisibleNode;
				return previous;
			}
		}

		public object Clone()
		{
			// Fields are assigned directly, so no events, invalidation or FinishUpdate occur.
			// Font, icons, images and tag are shared by reference. Key and tooltip keep the new
			// node's defaults, and the copy gets its own host, so it starts detached. Children are
			// cloned recursively, which makes the subtree copy deep.
			TreeNode2 copy = new TreeNode2();
			copy.text = text;
			copy.font = font;
			copy.boldFont = boldFont;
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
			copy.controller = controller;
			copy.clonedFrom = this;
			foreach (TreeNode2 child in Nodes)
				copy.Nodes.Add((TreeNode2)child.Clone());
			return copy;
		}

		/// <summary>
		/// Copies the same field set as Clone but leaves children, key, tooltip, host and
		/// ClonedFrom untouched, and raises no events and triggers no repaint.
		/// </summary>
		public void CopyFrom(TreeNode2 source)
		{
			text = source.text;
			font = source.font;
			boldFont = source.boldFont;
			fontHeight = source.fontHeight;
			backColor = source.backColor;
			foreColor = source.foreColor;
			imageIndex = source.imageIndex;
			selectedImageIndex = source.selectedImageIndex;
			icon = source.icon;
			selectedIcon = source.selectedIcon;
			image = source.image;
			selectedImage = source.selectedImage;
			checkState = source.checkState;
			checkStyle = source.checkStyle;
			indicator = source.indicator;
			flags = source.flags;
			tag = source.tag;
			controller = source.controller;
		}

		protected virtual void OnTextChanged()
		{
			if (TextChanged != null)
				TextChanged(this, EventArgs.Empty);
		}

		protected virtual void OnToolTipTextChanged()
		{
			if (ToolTipTextChanged != null)
				ToolTipTextChanged(this, EventArgs.Empty);
		}

		protected virtual void OnFontChanged()
		{
			if (FontChanged != null)
				FontChanged(this, EventArgs.Empty);
		}

		protected virtual void OnForeColorChanged()
		{
			if (ForeColorChanged != null)
				ForeColorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnBackColorChanged()
		{
			if (BackColorChanged != null)
				BackColorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedImageIndexChanged()
		{
			if (SelectedImageIndexChanged != null)
				SelectedImageIndexChanged(this, EventArgs.Empty);
		}

		protected virtual void OnImageIndexChanged()
		{
			if (ImageIndexChanged != null)
				ImageIndexChanged(this, EventArgs.Empty);
		}

		protected virtual void OnIndicatorChanged()
		{
			if (IndicatorChanged != null)
				IndicatorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnIconChanged()
		{
			if (IconChanged != null)
				IconChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedIconChanged()
		{
			if (SelectedIconChanged != null)
				SelectedIconChanged(this, EventArgs.Empty);
		}

		protected virtual void OnImageChanged()
		{
			if (ImageChanged != null)
				ImageChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedImageChanged()
		{
			if (SelectedImageChanged != null)
				SelectedImageChanged(this, EventArgs.Empty);
		}

		protected virtual void OnCheckedChanged()
		{
			// The view controller is notified before the event's own subscribers; a detached node
			// skips the controller step.
			IViewController view = Tree;
			if (view != null && Host.OwnerTree != null)
				view.NodeCheckedChanged(Host.OwnerTree, this);
			if (CheckedChanged != null)
				CheckedChanged(this, EventArgs.Empty);
		}

		protected virtual void OnCheckStyleChanged()
		{
			if (CheckBoxStyleChanged != null)
				CheckBoxStyleChanged(this, EventArgs.Empty);
		}

		protected virtual void OnVisibleChanged()
		{
			// Same order as the checked notification: the view first, then the subscribers.
			IViewController view = Tree;
			if (view != null && Host.OwnerTree != null)
				view.NodeVisibleChanged(Host.OwnerTree, this);
			if (VisibleChanged != null)
				VisibleChanged(this, EventArgs.Empty);
		}

		protected virtual void OnExpandedChanged()
		{
			IViewController view = Tree;
			if (view != null && Host.OwnerTree != null)
				view.NodeExpandedChanged(Host.OwnerTree, this);
			if (ExpandedChanged != null)
				ExpandedChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectableChanged()
		{
			IViewController view = Tree;
			if (view != null && Host.OwnerTree != null)
				view.NodeSelectableChanged(Host.OwnerTree, this);
			if (SelectableChanged != null)
				SelectableChanged(this, EventArgs.Empty);
		}

		protected virtual void OnKeyChanged()
		{
			if (KeyChanged != null)
				KeyChanged(this, EventArgs.Empty);
		}

		protected virtual void OnTagChanged()
		{
			if (TagChanged != null)
				TagChanged(this, EventArgs.Empty);
		}

		protected virtual void OnTreeChanged()
		{
			if (TreeChangedEvent != null)
				TreeChangedEvent(this, EventArgs.Empty);
		}

		public NodeHost Host
		{
			get { return host; }
		}

		internal Font GetOwnFont()
		{
			return font;
		}

		/// <summary>
		/// The derived font is both bold and italic and is built lazily from the node's own font.
		/// It is null while the node inherits its font, and the Font setter clears it.
		/// </summary>
		internal Font GetBoldFont()
		{
			if (boldFont == null && font != null)
				boldFont = new Font(font, FontStyle.Bold | FontStyle.Italic);
			return boldFont;
		}

		internal Color GetOwnForeColor()
		{
			return foreColor;
		}

		internal void SetTree(NodeTree tree)
		{
			// The old tree must drop this node's key before OwnerTree is overwritten, because
			// afterwards the old tree can no longer be reached. The child collection then carries
			// the same tree down to the subtree.
			if (Host.OwnerTree != null)
				Host.OwnerTree.UnregisterKey(this);
			if (tree != null)
				tree.RegisterKey(this);
			Host.OwnerTree = tree;
			Nodes.SetTree(tree);
		}

		internal void AttachTo(TreeNode2 parent, NodeCollection siblings, NodeTree tree)
		{
			// Clearing IsMeasured makes the node's size count as unknown after a move. The key
			// registry is then moved to the new tree, and the parent, siblings and owner tree are
			// recorded.
			IsMeasured = false;
			if (Host.OwnerTree != null)
				Host.OwnerTree.UnregisterKey(this);
			if (tree != null)
				tree.RegisterKey(this);
			this.siblings = siblings;
			Host.ParentNode = parent;
			Host.OwnerTree = tree;
			Nodes.SetTree(tree);
		}

		internal int GetHeight()
		{
			// With no font of its own the node needs an owner tree to ask. Otherwise the own
			// font's height is cached in fontHeight until the Font setter resets it to -1.
			if (font == null)
				return Host.OwnerTree.GetFontHeight();
			if (fontHeight == -1)
				fontHeight = font.Height;
			return fontHeight;
		}

		internal int GetDefaultHeight()
		{
			// Same caching as GetHeight; only the tree-level fallback differs, using the tree's
			// item height instead of its font height.
			if (font == null)
				return Host.OwnerTree.GetItemHeight();
			if (fontHeight == -1)
				fontHeight = font.Height;
			return fontHeight;
		}

		internal bool IsMeasured
		{
			get { return GetFlag(Flags.Measured); }
			set { SetFlag(Flags.Measured, value); }
		}

		internal TreeNode2 ClonedFrom
		{
			get { return clonedFrom; }
			set { clonedFrom = value; }
		}

		/// <summary>
		/// Parent before children, depth first. A node whose change the tree vetoes still has its
		/// children visited.
		/// </summary>
		private void SetExpandedRecursive(TreeNode2 node, bool expand)
		{
			if (expand)
				node.Expand();
			else
				node.Collapse();
			foreach (TreeNode2 child in node.Nodes)
				SetExpandedRecursive(child, expand);
		}

		private bool GetFlag(Flags flag)
		{
			// True only when every bit of the given value is set; each member here is a single
			// bit.
			return (flags & flag) == flag;
		}

		private void SetFlag(Flags flag, bool value)
		{
			if (value)
				flags |= flag;
			else
				flags &= ~flag;
		}

		/// <summary>
		/// Single-bit values so they can be combined; a node that is visible and selectable but
		/// collapsed holds 2 | 4 = 6.
		/// </summary>
		[Flags]
		private enum Flags
		{
			Expanded = 1,
			Visible = 2,
			Selectable = 4,
			Measured = 8,
		}
	}
}

/*
 * Defines a tree node component for GroupTreeView. Most setters follow one pattern: ignore an
 * unchanged value, store the field, often invalidate the node's context, raise a change event and
 * ask the owning tree view to redraw. The node's place in the tree is held in two spots: its
 * NodeContext (parent, tree view, layout data) and the NodeCollection that owns it. Attach and
 * AttachTreeView set these, move the node's registration between tree views and pass the tree view
 * on to the children. Fonts, colors and the observer fall back to the tree view when the node has
 * no own value. Traversal properties walk siblings and ancestors for depth-first next and previous
 * nodes, and Clone and CopyFrom copy a node's state.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// Designer attributes: TextChanged is the default event, Text is the default property, and the
	/// component is kept off the toolbox.
	/// </summary>
	[DefaultEvent("TextChanged")]
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	internal class TreeViewNode : Component, ICloneable
	{
		/// <summary>
		/// Default and reset value of Text; ShouldSerializeText compares against it, so the
		/// designer writes Text only when it differs.
		/// </summary>
		private const string DefaultText = "Node";
		/// <summary>
		/// Holds the node's parent, its tree view and its layout values; Parent, TreeView, Size,
		/// Bounds and IsMeasured all read through it.
		/// </summary>
		private NodeContext context;
		/// <summary>
		/// Collection the node currently sits in; null until Attach sets it, and Index, Remove and
		/// PreviousNode treat null as a node that is not in any collection.
		/// </summary>
		private NodeCollection ownerNodes;
		private string text;
		private string toolTipText;
		private Font font;
		/// <summary>
		/// Bold variant of the own font, built lazily in GetBoldFont and cleared whenever NodeFont
		/// changes.
		/// </summary>
		private Font boldFont;
		/// <summary>
		/// Cached height of the own font; -1 means not yet computed, and GetItemHeight or
		/// GetItemHeightAlt fills it in, while the NodeFont setter resets it to -1.
		/// </summary>
		private int itemHeight;
		/// <summary>
		/// In both color fields Color.Empty means no own color, so the getters return the tree
		/// view's color instead.
		/// </summary>
		private Color backColor;
		private Color foreColor;
		private int imageIndex;
		private int selectedImageIndex;
		private Icon icon;
		private Icon selectedIcon;
		private Image image;
		private Image selectedImage;
		private CheckState checkState;
		private CheckBoxDisplay checkBoxStyle;
		private NodeIndicator indicator;
		/// <summary>
		/// Bit set holding the Expanded, Visible, Selectable and Dirty states, read and written
		/// only through GetFlag and SetFlag.
		/// </summary>
		private Flags flags;
		/// <summary>
		/// Each member is a distinct bit, so several states fit in one value; a visible, selectable
		/// but collapsed node holds 0x02 | 0x04 = 0x06.
		/// </summary>
		[Flags()]
		enum Flags
		{
			Expanded = 0x01,
			Visible	= 0x02,
			Selectable = 0x04,
			Dirty	= 0x08,
		}

		/// <summary>
		/// Changes to key are passed to the tree view's UpdateNodeKey with the old and new value;
		/// tag is plain user data with no such link.
		/// </summary>
		private object key;
		private object tag;
		private NodeCollection nodes;
		/// <summary>
		/// Observer set on this node itself; when null, the Observer getter falls back to the tree
		/// view's NodeController.
		/// </summary>
		private NodeObserver observer;
		/// <summary>
		/// Node this one was cloned from, set by Clone; null for nodes created directly.
		/// </summary>
		private TreeViewNode original;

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
		public event EventHandler ObserverChanged;

		public TreeViewNode()
		{
			Initialize();
		}

		/// <summary>
		/// Initialize runs first and raises change events with its defaults; the given text is then
		/// stored directly, so no TextChanged is raised for it.
		/// </summary>
		public TreeViewNode(string text)
		{
			Initialize();
			this.text = text;
		}

		/// <summary>
		/// The collection and context are created before the Reset calls, because those calls go
		/// through the public setters, which use Context. The setters act only on changed values,
		/// and fields start from their CLR defaults. Text is null, so ResetText stores "Node".
		/// Flags is 0, so ResetVisible and ResetSelectable set their bits, while ResetExpanded
		/// finds nothing to collapse. ImageIndex is 0, so ResetImageIndex moves it to -1.
		/// </summary>
		private void Initialize()
		{
			this.ownerNodes = null;
			this.nodes = new NodeCollection(this);
			this.context = new NodeContext();
			this.observer = null;
			this.original = null;
			this.ResetText();
			this.ResetToolTipText();
			this.ResetFont();
			this.ResetForeColor();
			ResetBackColor();
			this.ResetIcon();
			this.ResetImage();
			this.ResetImageIndex();
			this.ResetSelectedIcon();
			this.ResetSelectedImage();
			this.ResetSelectedImageIndex();
			this.ResetIndicator();
			this.ResetCheckBoxStyle();
			this.ResetCheckState();
			this.ResetExpanded();
			this.ResetVisible();
			this.ResetSelectable();
			this.ResetKey();
			this.ResetTag();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public TreeViewNode Parent
		{
			get
			{
				return this.Context.Parent;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public NodeCollection OwnerNodes
		{
			get
			{
				return this.ownerNodes;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GroupTreeView TreeView
		{
			get
			{
				return this.Context.TreeView;
			}
		}

		/// <summary>
		/// Resolution order is the node's own observer, then the tree view's NodeController, else
		/// null. The setter compares only the own field, raises ObserverChanged and redraws an
		/// attached tree view.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public NodeObserver Observer
		{
			get
			{
				if (observer != null)
					return observer;
				else if (this.Context.TreeView != null)
					return this.Context.TreeView.NodeController;
				else
					return null;
			}
			set
			{
				if (this.observer != value)
				{
					this.observer = value;
					this.OnObserverChanged();

					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Data")]
		[Description("The collection of child nodes in the node.")]
		public NodeCollection Nodes
		{
			get
			{
				return this.nodes;
			}
		}

		[Localizable(true)]
		[Description("The text contained in the node.")]
		[Category("Appearance")]
		public string Text
		{
			get
			{
				return this.text;
			}
			// The context is invalidated before TextChanged listeners run, and the tree view
			// redraws after them; assigning the same string does nothing.
			set
			{
				if (this.text != value ) 
				{
					this.text = value;
					this.Context.Invalidate();
					this.OnTextChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		/// <summary>
		/// Designer convention method: Text is serialized only when it differs from "Node".
		/// </summary>
		private bool ShouldSerializeText()
		{
			return this.Text != DefaultText;
		}

		public void ResetText()
		{
			this.Text = DefaultText;
		}

		[Localizable(true)]
		[Description("The tooltip for the node.")]
		[Category("Appearance")]
		[DefaultValue("")]
		public string ToolTipText
		{
			get
			{
				return this.toolTipText;
			}
			set
			{
				if (this.toolTipText != value) 
				{
					this.toolTipText = value;
					this.OnToolTipTextChanged();
				}
			}
		}

		public void ResetToolTipText()
		{
			this.ToolTipText = "";
		}

		[Description("The font used to display Node text.")]
		[Category("Appearance")]
		public Font NodeFont
		{
			// Returns the node's own font or, failing that, the tree view's Font; null when
			// neither exists. GetOwnFont gives only the own value.
			get
			{
				if (this.font != null)
					return this.font;
				else if (this.Context.TreeView != null)
					return this.Context.TreeView.Font;
				else
					return null;
			}
			// Clearing boldFont and setting itemHeight to -1 makes both be rebuilt from the new
			// font on next use; otherwise the old bold font and height would stay cached.
			set
			{
				if (this.font != value) 
				{
					this.font = value;
					this.boldFont = null;
					this.itemHeight = -1;
					this.Context.Invalidate();
					this.OnFontChanged();

					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		/// <summary>
		/// Serializes only a font set on this node, never the one inherited from the tree view.
		/// </summary>
		private bool ShouldSerializeNodeFont()
		{
			return this.font != null;
		}

		public void ResetFont()
		{
			this.NodeFont = null;
		}
		
		[Description("The foreground color used to draw text and graphics.")]
		[Category("Appearance")]
		public Color ForeColor
		{
			// Color.Empty means no own color, so the tree view's ForeColor is used; with no tree
			// view the result stays Color.Empty.
			get
			{
				if (this.foreColor != Color.Empty)
					return this.foreColor;
				else if (this.Context.TreeView != null)
					return this.Context.TreeView.ForeColor;
				else
					return Color.Empty;
			}
			set
			{
				if (this.foreColor != value) 
				{
					this.foreColor = value;
					this.Context.Invalidate();
					this.OnForeColorChanged();
					
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		private bool ShouldSerializeForeColor()
		{
			return this.foreColor != Color.Empty;
		}

		public void ResetForeColor()
		{
			this.ForeColor = Color.Empty;
		}

		[Description("The background color used to draw text and graphics.")]
		[Category("Appearance")]
		public Color BackColor
		{
			// Same inheritance rule as ForeColor, falling back to the tree view's BackColor.
			get
			{
				if (this.backColor != Color.Empty)
					return this.backColor;
				else if (this.Context.TreeView != null)
					return this.Context.TreeView.BackColor;
				else
					return Color.Empty;
			}
			set
			{
				if (this.backColor != value) 
				{
					this.backColor = value;
					this.Context.Invalidate();
					this.OnBackColorChanged();
					
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		private bool ShouldSerializeBackColor()
		{
			return this.backColor != Color.Empty;
		}

		public void ResetBackColor()
		{
			this.BackColor = Color.Empty;
		}

		[DefaultValue(-1)]
		[Category("Appearance")]
		[Description("The image index for node.")]
		public int ImageIndex
		{
			get
			{
				return this.imageIndex;
			}
			// Values below -1 are clamped, so -7 is stored as -1, which is also the default.
			// Unlike the icon and image setters, this one does not invalidate the context.
			set
			{
				if (this.imageIndex != value) 
				{
					this.imageIndex = value;
					if (this.imageIndex < -1)
						this.imageIndex = -1;

					this.OnImageIndexChanged();
					
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetImageIndex()
		{
			this.ImageIndex = -1;
		}

		[Category("Appearance")]
		[Description("The selected image index for node.")]
		[DefaultValue(-1)]
		public int SelectedImageIndex
		{
			get
			{
				return this.selectedImageIndex;
			}
			// Same clamping to -1 as ImageIndex.
			set
			{
				if (this.selectedImageIndex != value) 
				{
					this.selectedImageIndex = value;
					if (this.selectedImageIndex < -1)
						this.selectedImageIndex = -1;
					
					this.OnSelectedImageIndexChanged();
					
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetSelectedImageIndex()
		{
			this.SelectedImageIndex = -1;
		}

		[DefaultValue(null)]
		[Category("Appearance")]
		[Description("The icon for node.")]
		public Icon Icon
		{
			get
			{
				return this.icon;
			}
			set
			{
				if (this.icon != value) 
				{
					this.icon = value;
					this.Context.Invalidate();
					this.OnIconChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetIcon()
		{
			this.Icon = null;
		}

		[DefaultValue(null)]
		[Category("Appearance")]
		[Description("The selected icon for node.")]
		public Icon SelectedIcon
		{
			get
			{
				return this.selectedIcon;
			}
			set
			{
				if (this.selectedIcon != value) 
				{
					this.selectedIcon = value;
					this.Context.Invalidate();
					this.OnSelectedIconChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetSelectedIcon()
		{
			this.SelectedIcon = null;
		}

		[Description("The image for node.")]
		[DefaultValue(null)]
		[Category("Appearance")]
		public Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				if (this.image != value) 
				{
					this.image = value;
					this.Context.Invalidate();
					this.OnImageChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetImage()
		{
			this.Image = null;
		}

		[Description("The selected image for node.")]
		[Category("Appearance")]
		[DefaultValue(null)]
		public Image SelectedImage
		{
			get
			{
				return this.selectedImage;
			}
			set
			{
				if (this.selectedImage != value) 
				{
					this.selectedImage = value;
					this.Context.Invalidate();
					this.OnSelectedImageChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetSelectedImage()
		{
			this.SelectedImage = null;
		}

		[DefaultValue(typeof(NodeIndicator), "None")]
		[Category("Appearance")]
		[Description("Indicator symbol for this node.")]
		public NodeIndicator Indicator
		{
			get
			{
				return this.indicator;
			}
			set
			{
				if (this.indicator != value) 
				{
					this.indicator = value;
					this.OnIndicatorChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetIndicator()
		{
			this.Indicator = NodeIndicator.None;
		}

		[DefaultValue(typeof(CheckBoxDisplay), "Inherit")]
		[Category("Appearance")]
		[Description("Define the style of checkboxes.")]
		public CheckBoxDisplay CheckBoxStyle
		{
			get
			{
				return this.checkBoxStyle;
			}
			set
			{
				if (this.checkBoxStyle != value) 
				{
					this.checkBoxStyle = value;
					this.Context.Invalidate();
					this.OnCheckBoxStyleChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetCheckBoxStyle()
		{
			this.CheckBoxStyle = CheckBoxDisplay.Inherit;
		}

		[Category("Appearance")]
		[DefaultValue(typeof(CheckState), "Unchecked")]
		[Description("Check state of the node.")]
		public CheckState CheckState
		{
			get
			{
				return this.checkState;
			}
			// An attached tree view is consulted first and can cancel the change by returning
			// false; the field then stays as it was and no events are raised. After the store, the
			// tree view is notified and redraws, and then OnCheckStateChanged informs the observer
			// and listeners.
			set
			{
				if (this.checkState != value) 
				{
					if (this.Context.TreeView != null)
						if (!this.Context.TreeView.OnGroupExpanding(this))
							return ;

					checkState = value;

					if (Context.TreeView != null)
					{
						this.Context.TreeView.OnGroupExpanded(this);
						Context.TreeView.UpdateView();
					}

					OnCheckStateChanged();
				}
			}
		}

		[Browsable(false)]
		public bool Checked
		{
			get
			{
				return this.CheckState == CheckState.Checked;
			}
			// Maps true to Checked and false to Unchecked; the getter reports Indeterminate as
			// false.
			set
			{
				this.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
			}
		}

		public void ResetCheckState()
		{
			this.CheckState = CheckState.Unchecked;
		}

		[DefaultValue(true)]
        [Category("Behavior")]
		[Description("Should the Node be visible.")]
		public bool Visible
		{
			get
			{
				return this.GetFlag(Flags.Visible);
			}
			// Only the node's own flag changes; IsVisible returns the same value and does not look
			// at hidden or collapsed ancestors.
			set
			{
				if (this.GetFlag(Flags.Visible) != value) 
				{
					this.SetFlag(Flags.Visible, value);
					this.OnVisibleChanged();
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateView();
				}
			}
		}

		public void ResetVisible()
		{
			this.Visible = true;
		}

		[Browsable(false)]
		public bool IsVisible
		{
			get
			{
				return this.Visible;
			}
		}

		public void Show()
		{
			this.Visible = true;
		}
		
		public void Hide()
		{
			this.Visible = false;
		}

		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Should the Node be expanded.")]
		public bool Expanded
		{
			get
			{
				return this.GetFlag(Flags.Expanded);
			}
			// Delegates to Expand or Collapse, so assigning the property goes through the tree
			// view's cancellable check and notification.
			set
			{
				if (value)
					this.Expand();
				else
					this.Collapse();
			}
		}

		public void ResetExpanded()
		{
			this.Expanded = false;
		}

		[Browsable(false)]
		public bool IsExpanded
		{
			get
			{
				return this.Expanded;
			}
		}

		/// <summary>
		/// Does nothing if already expanded. When attached, the tree view is consulted before the
		/// flag changes and can cancel by returning false. After the change it is notified and
		/// redraws, and only then are the observer and ExpandedChanged listeners told.
		/// </summary>
		public void Expand()
		{
			if (!this.IsExpanded) 
			{
				if (this.Context.TreeView != null)
					if (!this.Context.TreeView.OnGroupCollapsing(this))
						return ;
						
				this.SetFlag(Flags.Expanded, true);
						
				if (this.Context.TreeView != null)
				{
					this.Context.TreeView.OnGroupCollapsed(this);
					this.Context.TreeView.UpdateView();
				}

				this.OnExpandedChanged();
			}
		}

		public void ExpandAll()
		{
			this.SetExpandedRecursive(this, true);
		}
		
		/// <summary>
		/// Mirrors Expand with its own pair of tree view calls: a cancellable check first, then the
		/// flag, then notification, redraw and OnExpandedChanged.
		/// </summary>
		public void Collapse()
		{
			if (this.IsExpanded) 
			{
				if (this.Context.TreeView != null)
					if (!this.Context.TreeView.OnNodeRemoving(this))
						return ;
						
				this.SetFlag(Flags.Expanded, false);
					
				if (this.Context.TreeView != null)
				{	
					this.Context.TreeView.OnNodeRemoved(this);
					this.Context.TreeView.UpdateView();
				}

				this.OnExpandedChanged();
			}
		}

		public void CollapseAll()
		{
			this.SetExpandedRecursive(this, false);
		}

		public void Toggle()
		{
			if (this.IsExpanded)
				this.Collapse();
			else
				this.Expand();
		}

		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Can the Node be selected.")]
		public bool Selectable
		{
			get
			{
				return this.GetFlag(Flags.Selectable);
			}
			// Unlike most setters, this one neither invalidates the context nor asks the tree view
			// to redraw; it only informs the observer and listeners.
			set
			{
				if (this.GetFlag(Flags.Selectable) != value) 
				{
					this.SetFlag(Flags.Selectable, value);
					this.OnSelectableChanged();
				}
			}
		}

		public void ResetSelectable()
		{
			this.Selectable = true;
		}

		[Browsable(false)]
		public bool IsSelected
		{
			get
			{
				// Selection state is kept by the tree view, so a detached node always reports
				// false.
				return this.Context.TreeView != null && this.Context.TreeView.IsNodeSelected(this);
			}
		}

		public void Select()
		{
			// Skipped when detached or already selected, so repeated calls do not reach the tree
			// view.
			if (this.Context.TreeView != null && !this.IsSelected)
				this.Context.TreeView.SelectNode(this, false, true);
		}

		public void Deselect()
		{
			if (this.Context.TreeView != null && this.IsSelected)
				this.Context.TreeView.DeselectNode(this, false);
		}

		/// <summary>
		/// Uses the resolved Observer, so a tree-wide NodeController is told when the node has no
		/// observer of its own; nothing happens without a tree view.
		/// </summary>
		public void NotifyObserverAttached()
		{
			NodeObserver observer = this.Observer;

			if (observer != null && this.Context.TreeView != null)
				observer.OnNodeAttached(this.Context.TreeView, this);
		}

		[Browsable(false)]
		[Category("Data")]
		[Description("Get the path from root node to this node.")]
		public string FullPath
		{
			// Walks up through Parent and prepends each ancestor's Text with the tree view's
			// PathSeparator. For example, root "A", child "B", this node "C" and separator "/"
			// give "A/B/C". A node without a tree view returns only its own Text.
			get
			{
				string result = this.Text;

				if (this.Context.TreeView != null)
				{
					string delimiter = this.Context.TreeView.PathSeparator;

					for (TreeViewNode node = this.Parent; node != null; node = node.Parent)
						result = node.Text + delimiter + result;
				}

				return result;
			}
		}

		[DefaultValue(null)]
		[Category("Data")]
		[Browsable(false)]
		[Description("User defined unique key to associate with node.")]
		public object Key
		{
			get
			{
				return this.key;
			}
			// The tree view receives the old and new key before the field changes, so during that
			// call the node still holds the old key. The object != comparison is by reference, so
			// an equal but separately boxed value counts as a change.
			set
			{
				if(this.key != value)
				{
					if (this.Context.TreeView != null)
						this.Context.TreeView.UpdateNodeKey(this, this.key, value);

					this.key = value;
					this.OnKeyChanged();
				}
			}
		}

		public void ResetKey()
		{
			this.Key = null;
		}

		[DefaultValue(null)]
		[Category("Data")]
		[Description("User defined data associated with node.")]
		[Browsable(false)]
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				if (this.tag != value)
				{
					this.tag = value;
					this.OnTagChanged();
				}
			}
		}

		public void ResetTag()
		{
			this.Tag = null;
		}

		[Browsable(false)]
		public Size Size
		{
			get
			{
				return this.Context.Size;
			}
		}

		[Browsable(false)]
		public Rectangle Bounds
		{
			get
			{
				return this.Context.Bounds;
			}
		}

		[Browsable(false)]
		public Rectangle ExtendedBounds
		{
			get
			{
				return this.Context.ExtendedBounds;
			}
		}

		[Browsable(false)]
		public bool IsMeasured
		{
			get
			{
				return this.Context.IsMeasured;
			}
		}

		[Browsable(false)]
		public int Index
		{
			// Position in the owning collection, or -1 for a node that is not in one.
			get
			{
				if (this.OwnerNodes == null)
					return -1;
				else
					return this.OwnerNodes.IndexOf(this);
			}
		}

		/// <summary>
		/// Removal goes through the owning collection; a node without one is left as it is.
		/// </summary>
		public void Remove()
		{
			if (this.OwnerNodes != null)
				this.OwnerNodes.Remove(this);
		}

		public int GetChildCount()
		{
			return this.Nodes.Count;
		}

		[Browsable(false)]
		public TreeViewNode SelfNode
		{
			get
			{
				return this;
			}
		}

		[Browsable(false)]
		public TreeViewNode VisibleOrNull
		{
			get
			{
				// Returns this node only when its own Visible flag is set, else null.
				if (!Visible)
					return null;
				else
					return this;
			}
		}

		[Browsable(false)]
		public TreeViewNode LastDescendant
		{
			// Goes to the last child and asks that child's collection for its last descendant; if
			// that yields null, the last child itself is used. A node without children is its own
			// last descendant.
			get
			{
				TreeViewNode result = this;

				if (this.Nodes.Count > 0) 
				{
					int index = this.Nodes.Count - 1;
					result = this.Nodes[index].Nodes.GetLastDescendant();

					if (result == null)
						result = this.Nodes[index];
				}

				return result;
			}
		}

		[Browsable(false)]
		public TreeViewNode LastVisible
		{
			// Null when the node itself is hidden. When it is expanded, the last visible node from
			// its child collection replaces it, if there is one; a collapsed or childless visible
			// node returns itself.
			get
			{
				TreeViewNode result = this.Visible ? this : null;

				if (result != null && this.Expanded) 
				{
					TreeViewNode node = this.Nodes.GetLastVisible();

					if (node != null)
						result = node;
				}

				return result;
			}
		}

		[Browsable(false)]
		public TreeViewNode NextNode
		{
			// Depth-first successor: the first child if there are children, otherwise the next
			// sibling of this node or of the nearest ancestor that has one. For the last child of
			// A, where A has a following sibling B, the result is B. The result stays null when
			// the upward walk finds no later sibling.
			get
			{
				TreeViewNode result = null;

				if (this.Nodes.Count > 0) 
				{
					result = this.Nodes.GetFirst();
				}
				else 
				{
					for (TreeViewNode node = this; node != null; node = node.Parent) 
					{
						int index = node.OwnerNodes.IndexOf(node);

						if (node.OwnerNodes.Count > index + 1)
						{
							result = node.OwnerNodes[index + 1];
							break;
						}
					}
				}

				return result;
			}
		}

		[Browsable(false)]
		public TreeViewNode NextVisibleNode
		{
			// Like NextNode, but children count only when this node is expanded, and siblings are
			// scanned forward for the first one with Visible set, climbing through ancestors until
			// one is found. For a collapsed node at index 0 with a hidden sibling at 1 and a
			// visible one at 2, the result is the sibling at 2.
			get
			{
				TreeViewNode result = this.Expanded ? this.Nodes.GetFirstVisible() : null;

				if (result == null)
				{
					for (TreeViewNode node = this; node != null; node = node.Parent)
					{
						int index = node.OwnerNodes.IndexOf(node);

						if (node.OwnerNodes.Count > index + 1) 
						{
							for (int i = index + 1; i < node.OwnerNodes.Count; i++) 
							{
								if (node.OwnerNodes[i].Visible)
								{
									result = node.OwnerNodes[i];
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
		public TreeViewNode PreviousNode
		{
			get
			{
				// Depth-first predecessor: the last descendant of the previous sibling, or the
				// parent for a first child; null when the node is not in a collection.
				if (this.OwnerNodes != null) 
				{
					int index = OwnerNodes.IndexOf(this);

					if (index > 0) 
					{
						TreeViewNode node = OwnerNodes[index - 1];
						return node.LastDescendant;
					}
					else 
					{
						return this.Parent;
					}
				}
				else
					return null;
			}
		}

		[Browsable(false)]
		public TreeViewNode PreviousVisibleNode
		{
			get
			{
				// Scans earlier siblings backward for the nearest visible one. If that sibling is
				// expanded, its LastVisible is returned, which descends into its shown children.
				// With no visible earlier sibling, the parent is returned. For siblings at 0
				// (visible, expanded, last visible child X) and 1 (hidden), calling this on 2
				// gives X.
				if (this.OwnerNodes != null) 
				{
					int index = OwnerNodes.IndexOf(this);

					TreeViewNode node = null;
					for (int i = index - 1; i >= 0; i--) 
					{
						if (OwnerNodes[i].Visible)
						{
							node = OwnerNodes[i];
							break;
						}
					}

					if (node != null) 
					{
						if (node.Expanded)
							node = node.LastVisible;

						return node;
					}
					else
						return this.Parent;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// Copies fields directly, so no setter logic, events or tree view calls run. Key,
		/// ToolTipText, owner and context are not copied: the clone starts detached, with Original
		/// pointing at this node. Children are cloned recursively into the clone's collection,
		/// giving a deep copy of the subtree.
		/// </summary>
		public object Clone()
		{
			TreeViewNode clone = new TreeViewNode();

			clone.text = this.text;
			clone.font = this.font;
			clone.boldFont = this.boldFont;
			clone.itemHeight = this.itemHeight;
			clone.backColor = this.backColor;
			clone.foreColor = this.foreColor;
			clone.imageIndex = this.imageIndex;
			clone.selectedImageIndex = this.selectedImageIndex;
			clone.icon = this.icon;
			clone.selectedIcon = this.selectedIcon;
			clone.image = this.image;
			clone.selectedImage = this.selectedImage;
			clone.checkState = this.checkState;
			clone.checkBoxStyle = this.checkBoxStyle;
			clone.indicator = this.indicator;
			clone.flags = this.flags;
			clone.tag = this.tag;
			clone.observer = this.observer;
			clone.original = this;

			foreach (TreeViewNode node in this.Nodes)
				clone.Nodes.Add((TreeViewNode) node.Clone());

			return clone;
		}

		/// <summary>
		/// Copies the same state fields as Clone onto this node, without children, Key, ToolTipText
		/// or Original. Fields are written directly, so no invalidation, events or redraw happen;
		/// the view shows the new values only after something else refreshes it.
		/// </summary>
		public void CopyFrom(TreeViewNode source)
		{
			this.text = source.text;
			this.font = source.font;
			this.boldFont = source.boldFont;
			this.itemHeight = source.itemHeight;
			this.backColor = source.backColor;
			this.foreColor = source.foreColor;
			this.imageIndex = source.imageIndex;
			this.selectedImageIndex = source.selectedImageIndex;
			this.icon = source.icon;
			this.selectedIcon = source.selectedIcon;
			this.image = source.image;
			this.selectedImage = source.selectedImage;
			this.checkState = source.checkState;
			this.checkBoxStyle = source.checkBoxStyle;
			this.indicator = source.indicator;
			this.flags = source.flags;
			this.tag = source.tag;
			this.observer = source.observer;
		}

		/// <summary>
		/// Each change hook is protected virtual and raises its event with EventArgs.Empty only
		/// when a handler is attached.
		/// </summary>
		protected virtual void OnTextChanged()
		{
			if (this.TextChanged != null)
				this.TextChanged(this, EventArgs.Empty);
		}

		protected virtual void OnToolTipTextChanged()
		{
			if (this.ToolTipTextChanged != null)
				this.ToolTipTextChanged(this, EventArgs.Empty);
		}

		protected virtual void OnFontChanged()
		{
			if (this.FontChanged != null)
				this.FontChanged(this, EventArgs.Empty);
		}

		protected virtual void OnForeColorChanged()
		{
			if (this.ForeColorChanged != null)
				this.ForeColorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnBackColorChanged()
		{
			if (this.BackColorChanged != null)
				this.BackColorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedImageIndexChanged()
		{
			if (this.SelectedImageIndexChanged != null)
				this.SelectedImageIndexChanged(this, EventArgs.Empty);
		}

		protected virtual void OnImageIndexChanged()
		{
			if (this.ImageIndexChanged != null)
				this.ImageIndexChanged(this, EventArgs.Empty);
		}

		protected virtual void OnIndicatorChanged()
		{
			if (this.IndicatorChanged != null)
				this.IndicatorChanged(this, EventArgs.Empty);
		}

		protected virtual void OnIconChanged()
		{
			if (this.IconChanged != null)
				this.IconChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedIconChanged()
		{
			if (this.SelectedIconChanged != null)
				this.SelectedIconChanged(this, EventArgs.Empty);
		}

		protected virtual void OnImageChanged()
		{
			if (this.ImageChanged != null)
				this.ImageChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectedImageChanged()
		{
			if (this.SelectedImageChanged != null)
				this.SelectedImageChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The resolved Observer is told before CheckStateChanged listeners, and only while a tree
		/// view is attached, since the observer call takes the tree view as an argument.
		/// </summary>
		protected virtual void OnCheckStateChanged()
		{
			NodeObserver observer = this.Observer;

			if (observer != null && this.Context.TreeView != null)
				observer.OnNodeCheckStateChanged(this.Context.TreeView, this);

			if (this.CheckStateChanged != null)
				this.CheckStateChanged(this, EventArgs.Empty);
		}

		protected virtual void OnCheckBoxStyleChanged()
		{
			if (this.CheckBoxStyleChanged != null)
				this.CheckBoxStyleChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Same order as OnCheckStateChanged: the observer first, when a tree view is attached,
		/// then the listeners.
		/// </summary>
		protected virtual void OnVisibleChanged()
		{
			NodeObserver observer = this.Observer;

			if (observer != null && this.Context.TreeView != null)
				observer.OnNodeVisibleChanged(this.Context.TreeView, this);

			if (this.VisibleChanged != null)
				this.VisibleChanged(this, EventArgs.Empty);
		}
        
		protected virtual void OnExpandedChanged()
		{
			NodeObserver observer = this.Observer;

			if (observer != null && this.Context.TreeView != null)
				observer.OnNodeExpandedChanged(this.Context.TreeView, this);

			if (ExpandedChanged != null)
				ExpandedChanged(this, EventArgs.Empty);
		}

		protected virtual void OnSelectableChanged()
		{
			NodeObserver observer = this.Observer;

			if (observer != null && this.Context.TreeView != null)
				observer.OnNodeSelectableChanged(this.Context.TreeView, this);

			if (SelectableChanged != null)
				SelectableChanged(this, EventArgs.Empty);
        }
		

		protected virtual void OnKeyChanged()
		{
			if (this.KeyChanged != null)
				this.KeyChanged(this, EventArgs.Empty);
		}

		protected virtual void OnTagChanged()
		{
			if (this.TagChanged != null)
				this.TagChanged(this, EventArgs.Empty);
		}

		protected virtual void OnObserverChanged()
		{
			if (this.ObserverChanged != null)
				this.ObserverChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Initialize creates the context, and the getters above read it without a null check.
		/// </summary>
		public NodeContext Context
		{
			get
			{
				return this.context;
			}
		}

		/// <summary>
		/// Returns the node's own font with no fallback to the tree view, unlike NodeFont; null
		/// means the font is inherited.
		/// </summary>
		internal Font GetOwnFont()
		{
			return this.font;
		}

		/// <summary>
		/// Built on first use from the own font and cached until NodeFont changes; null when the
		/// node has no own font.
		/// </summary>
		internal Font GetBoldFont()
		{
			if (this.boldFont == null && this.font != null)
				this.boldFont = new Font(this.font, FontStyle.Bold);
			return this.boldFont;
		}

		/// <summary>
		/// Raw own color with no fallback; Color.Empty means inherited.
		/// </summary>
		internal Color GetOwnForeColor()
		{
			return this.foreColor;
		}

		/// <summary>
		/// Moves the node's registration from the current tree view to the new one, then stores it
		/// in the context and passes it to the child collection. Unregistering reads
		/// Context.TreeView, so it must happen before the assignment. Passing null only
		/// unregisters.
		/// </summary>
		internal void AttachTreeView(GroupTreeView treeView)
		{
			if (this.Context.TreeView != null)
				this.Context.TreeView.UnregisterNode(this);

			if (treeView != null)
				treeView.RegisterNode(this);

			this.Context.TreeView = treeView;
			this.Nodes.AttachTreeView(treeView);
		}

		/// <summary>
		/// Places the node in a collection: clears the Dirty flag, moves the registration from the
		/// old tree view to the new one, records owner, parent and tree view, and passes the tree
		/// view to the children. Unlike AttachTreeView, this also sets owner and parent, which
		/// Index, Remove, Parent and the sibling walks rely on.
		/// </summary>
		internal void Attach(TreeViewNode parent, NodeCollection ownerNodes, GroupTreeView treeView)
		{
			this.IsDirty = false;

			if (this.Context.TreeView != null)
				this.Context.TreeView.UnregisterNode(this);

			if (treeView != null)
				treeView.RegisterNode(this);

			this.ownerNodes = ownerNodes;
			this.Context.Parent = parent;
			this.Context.TreeView = treeView;

			Nodes.AttachTreeView(treeView);
		}

		/// <summary>
		/// Without an own font, the tree view's default height is used, which needs an attached
		/// tree view. With an own font, font.Height is cached in itemHeight, where -1 marks it
		/// stale after a font change.
		/// </summary>
		internal int GetItemHeight()
		{
			if (this.font == null)
				return this.Context.TreeView.GetDefaultItemHeight();

			if (this.itemHeight == -1)
				this.itemHeight = this.font.Height;
			
			return this.itemHeight;
		}

		/// <summary>
		/// Same as GetItemHeight, except the fallback comes from GetDefaultItemHeightAlt; both
		/// share the one cached itemHeight.
		/// </summary>
		internal int GetItemHeightAlt()
		{
			if (font == null)
				return this.Context.TreeView.GetDefaultItemHeightAlt();

			if (this.itemHeight == -1)
				this.itemHeight = this.font.Height;
			
			return itemHeight;
		}

		/// <summary>
		/// Stored as a flag bit: Attach clears it, and Clone and CopyFrom carry it over with the
		/// other flags.
		/// </summary>
		internal bool IsDirty
		{
			get
			{
				return this.GetFlag(Flags.Dirty);
			}
			set
			{
				this.SetFlag(Flags.Dirty, value);
			}
		}

		/// <summary>
		/// Source node of a clone, also settable from within the assembly.
		/// </summary>
		internal TreeViewNode Original
		{
			get
			{
				return this.original;
			}
			set
			{
				this.original = value;
			}
		}

		/// <summary>
		/// Pre-order: each node is expanded or collapsed before its children. A change the tree
		/// view cancels on one node does not stop the walk, so that node's children are still
		/// processed.
		/// </summary>
		private void SetExpandedRecursive(TreeViewNode node, bool expand)
		{
			if (expand)
				node.Expand();
			else
				node.Collapse();

			foreach (TreeViewNode child in node.Nodes)
				SetExpandedRecursive(child, expand);
		}

		/// <summary>
		/// True only when every bit in flag is set: with flags 0x06 (Visible | Selectable),
		/// Expanded gives 0x06 &amp; 0x01 = 0, so false.
		/// </summary>
		private bool GetFlag(Flags flag)
		{
			return (flags & flag) == flag;
		}

		/// <summary>
		/// Sets bits with OR and clears them with AND of the complement, leaving other bits alone:
		/// clearing Visible from 0x06 gives 0x06 &amp; ~0x02 = 0x04.
		/// </summary>
		private void SetFlag(Flags flag, bool value)
		{
			if (value)
				flags |= flag;
			else
				flags &= ~ flag;
		}
	}
}

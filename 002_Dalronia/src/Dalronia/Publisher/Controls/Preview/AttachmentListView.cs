/*
 * Shows a document's attachments as owner-drawn tiles in a ListView and lets the user sort, open
 * or locate them through a context menu. Setting Document clears the items and builds one
 * AttachmentItem per source element, each tagged with this view as Owner. A sort menu click sets
 * the shared sortOrder field and calls Sort, which runs AttachmentItemComparer; the comparer reads
 * the order back through the items' Owner. Double-click and the Open file item launch an
 * attachment, while the browse item opens Explorer at the file, its folder or the parent folder.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Dalronia.Publisher.Collections;

/// <summary>
///	Description:	Displays attachment entries as a list view.
///	Name	-	Dalronia.Publisher.Controls.AttachmentList.cs
/// </summary>

namespace Dalronia.Publisher.Controls.Preview {
	using AttachmentSource = Dalronia.Publisher.Rendering.AttachedFile;
	using ImageResources = Dalronia.Publisher.Controls.EmbeddedImages;

	/// <summary>
	/// Displays the attachments of a document as tiles.
	/// </summary>
	internal class AttachmentListView : ListView {

		#region Fields

		#region Private

		/// <summary>
		/// Source of the items; set through the Document setter so that the list is cleared and
		/// rebuilt along with it.
		/// </summary>
		private Document document;

		/// <summary>
		/// Bitmap copy of each item's icon, filled in LoadItems and keyed by the item itself.
		/// </summary>
		private Dictionary<AttachmentItem, Image> icons;
		/// <summary>
		/// Maps each sort menu item to a two-entry array: index 0 is its ascending order and index
		/// 1 its descending order, which HandleSortItemClick toggles between.
		/// </summary>
		private Dictionary<ToolStripMenuItem, SortOrder []> sortOrders;

		private ToolStripMenuItem sortByNameItem;
		private ToolStripMenuItem sortBySizeItem;
		private ToolStripMenuItem sortByTypeItem;
		private ToolStripMenuItem sortByDescriptionItem;
		private ToolStripMenuItem openFileItem;
		private ToolStripMenuItem browseFolderItem;
		/// <summary>
		/// Sort menu items in the order they appear under Sort by; ClearSortImages walks this array
		/// to remove the arrow from all of them.
		/// </summary>
		private ToolStripMenuItem [] sortItems;

		/// <summary>
		/// Current sort order, None until a sort menu item is first clicked; the comparer reads it
		/// through CurrentSortOrder.
		/// </summary>
		private SortOrder sortOrder;

		private IContainer components = null;
		private ColumnHeader columnHeader;

		#endregion Private

		#endregion Fields

		#region Properties

		#region Public

		/// <summary>
		/// Gets or sets the document publication output.
		/// </summary>
		public Document Document {
			get { return document; }
			// The old items are cleared before the new document is stored, because ClearItems
			// checks the old document; when no document was set before, nothing is removed.
			set {
				ClearItems();
				document = value;
				LoadItems();
			}
		}

		#endregion Public

		/// <summary>
		/// Read by AttachmentItemComparer through each item's Owner, so the comparer needs no
		/// reference of its own to the view.
		/// </summary>
		public SortOrder CurrentSortOrder {
			get { return sortOrder; }
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public AttachmentListView() {
			InitializeComponent();
			// The sorter is set before any item is added, so Sort goes through
			// AttachmentItemComparer; under the initial None order every comparison returns 0.
			ListViewItemSorter = new AttachmentItemComparer();
			DrawItem += new DrawListViewItemEventHandler(HandleDrawItem);
			// Tiles span the control width less 5 pixels and are 68 pixels high, e.g. a
			// 300-pixel-wide view gives 295 by 68 tiles; HandleResize repeats this so tiles follow
			// the width.
			TileSize = new Size(this.Width - 5, 68);
			this.ResizeRedraw = true;
			this.Resize += new EventHandler(HandleResize);
			icons = new Dictionary<AttachmentItem, Image>();
			SelectedIndexChanged += new EventHandler(HandleSelectedIndexChanged);
			this.MouseDoubleClick += new MouseEventHandler(HandleMouseDoubleClick);

			//sort properties
			sortOrder = SortOrder.None;
			sortByNameItem = new ToolStripMenuItem("Name", null, new EventHandler(HandleSortItemClick));
			sortBySizeItem = new ToolStripMenuItem("Size", null, new EventHandler(HandleSortItemClick));
			sortByTypeItem = new ToolStripMenuItem("Type", null, new EventHandler(HandleSortItemClick));
			sortByDescriptionItem = new ToolStripMenuItem("Description", null, new EventHandler(HandleSortItemClick));
			openFileItem = new ToolStripMenuItem("Open file...", null, new EventHandler(HandleOpenFileClick));
			browseFolderItem = new ToolStripMenuItem("Browse containing folder...", null, new EventHandler(HandleBrowseFolderClick));
			// This order sets the order of the entries under Sort by: Description, Name, Size,
			// Type.
			sortItems = new ToolStripMenuItem[] { sortByDescriptionItem, sortByNameItem, sortBySizeItem, sortByTypeItem };

			ToolStripMenuItem sortByItem = new ToolStripMenuItem("Sort by", null, sortItems);
			this.ContextMenuStrip = new ContextMenuStrip();
			this.ContextMenuStrip.Items.Add(sortByItem);
			this.ContextMenuStrip.Items.Add(new ToolStripSeparator());
			this.ContextMenuStrip.Items.Add(browseFolderItem);
			this.ContextMenuStrip.Items.Add(openFileItem);
			this.ContextMenuStrip.Opened += new EventHandler(HandleContextMenuOpened);
			// Each pair is ascending then descending, the index order HandleSortItemClick relies
			// on.
			sortOrders = new Dictionary<ToolStripMenuItem, SortOrder []>();
			sortOrders[sortByNameItem] = new SortOrder [] { SortOrder.NameAscending, SortOrder.NameDescending };
			sortOrders[sortBySizeItem] = new SortOrder [] { SortOrder.SizeAscending, SortOrder.SizeDescending };
			sortOrders[sortByTypeItem] = new SortOrder [] { SortOrder.TypeAscending, SortOrder.TypeDescending };
			sortOrders[sortByDescriptionItem] = new SortOrder [] { SortOrder.DescriptionAscending, SortOrder.DescriptionDescending };
			DoubleBuffered = true;
		}

		/// <summary>
		/// This constructor runs the parameterless constructor first, so it sets up the same
		/// comparer, drawing, menu and sort map.
		/// </summary>
		public AttachmentListView(IContainer container) : this() {
			// Registers the control with the container, so disposing the container also disposes
			// this control.
			container.Add(this);
		}

		#endregion Constructors

		#region Methods

		#region Private

		private void ClearItems() {
			if (document == null) {
				return;
			}
			Items.Clear();
		}

		private void LoadItems() {
			if (document == null) {
				return;
			}
			// Layout is suspended while all items are added and resumed once at the end.
			SuspendLayout();
			// A document whose Source has no Elements leaves the list empty.
			if (document.Source.Elements != null) {
				for (int i = 0; i < document.Source.Elements.Items.Count; i++) {
					AttachmentItem item = new AttachmentItem(document.Source.Elements.Items[i]);
					// Every item needs this Owner: AttachmentItemComparer throws when two items
					// have different owners and reads the sort order from Owner.
					item.Owner = this;
					icons[item] = item.Icon.ToBitmap();
					Items.Add(item);
				}
			}
			ResumeLayout();
		}

		private void ClearSortImages() {
			for (int i = 0; i < sortItems.Length; i++) {
				sortItems[i].Image = null;
			}
		}

		private void OpenAttachment(AttachmentItem item) {
			if (item == null) {
				return;
			}
			string path = item.Path;
			// A missing file only plays the exclamation sound; no dialog is shown.
			if (File.Exists(path) == false) {
				System.Media.SystemSounds.Exclamation.Play();
				return;
			}
			try {
				// Starting the path itself opens it with the application the shell associates with
				// it; any exception leads to the warning below.
				Process.Start(path);
			}
			catch {
				MessageBox.Show("Could not open selected attachment: no application is associated with it", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#endregion Private

		#region Events

		private void HandleResize(object sender, EventArgs e) {
			TileSize = new Size(this.Width - 5, 68);
		}
	
		private void HandleDrawItem(object sender, DrawListViewItemEventArgs e) {
			// The painter is initialized with this event's Graphics on every draw, before the item
			// type is checked.
			FileInfoPainter.Initialize(e.Graphics);
			AttachmentItem item = e.Item as AttachmentItem;
			if (item == null) {
				return;
			}
			// The selected state comes from SelectedIndices; the padding is 4 on every side and
			// the full control width is passed along.
			FileInfoPainter.DrawItem(SelectedIndices.Contains(e.ItemIndex), item, e.Bounds, new Padding(4), this.Width);
		}
		
		private void HandleSelectedIndexChanged(object sender, EventArgs e) {
			// Repaints the whole control so the owner-drawn tiles show the new selection.
			this.Refresh();
		}
		
		private void HandleMouseDoubleClick(object sender, MouseEventArgs e) {
			// Only the left button opens; GetItemAt returns null over empty space, which
			// OpenAttachment ignores.
			if (e.Button != MouseButtons.Left) {
				return;
			}
			AttachmentItem item = GetItemAt(e.X, e.Y) as AttachmentItem;
			OpenAttachment(item);
		}

		private void HandleOpenFileClick(object sender, EventArgs e) {
			// Uses the focused item, since the menu entry has no click point to look up.
			AttachmentItem item = FocusedItem as AttachmentItem;
			OpenAttachment(item);
		}

		private void HandleSortItemClick(object sender, EventArgs e) {
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem == null) {
				return;
			}
			// All arrows are cleared first so only the clicked entry shows one.
			ClearSortImages();
			// If the current order is this entry's ascending order it switches to descending with
			// a down arrow; any other order, including another column's, starts this column
			// ascending with an up arrow. E.g. clicking Name three times from None gives
			// NameAscending, NameDescending, NameAscending.
			if (sortOrder == sortOrders[menuItem][0]) {
				sortOrder = sortOrders[menuItem][1];
				menuItem.Image = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.sort_down_24.png");
			}
			else {
				sortOrder = sortOrders[menuItem][0];
				menuItem.Image = (Image)ImageResources.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.sort_up_24.png");
			}
			// Reorders the items through ListViewItemSorter using the new sortOrder.
			Sort();
		}

		private void HandleBrowseFolderClick(object sender, EventArgs e) {
			AttachmentItem item = null;
			if (FocusedItem != null) {
				item = FocusedItem as AttachmentItem;
			}
			if (item == null) {
				return;
			}
			// An existing file opens Explorer with that file selected; the path is quoted so
			// spaces survive.
			if (File.Exists(item.Path)) {
				Process.Start("explorer.exe", "/select,\"" + item.Path + "\"");
				return;
			}
			// Otherwise the path is tried as a folder, and failing that its parent folder is
			// opened; if neither exists nothing happens.
			DirectoryInfo directory = new DirectoryInfo(item.Path);
			if (directory == null) {
				return;
			}
			if (Directory.Exists(directory.FullName)) {
				Process.Start("explorer.exe", "\"" + directory.FullName + "\"");
				return;
			}
			if (directory.Parent != null && Directory.Exists(directory.Parent.FullName)) {
				Process.Start("explorer.exe", "\"" + directory.Parent.FullName + "\"");
			}
		}

		private void HandleContextMenuOpened(object sender, EventArgs e) {
			AttachmentItem item = null;
			if (FocusedItem != null) {
				item = FocusedItem as AttachmentItem;
			}
			// With no focused AttachmentItem, both entries keep the Enabled state left by the
			// previous opening.
			if (item == null) {
				return;
			}
			if (File.Exists(item.Path) == false) {
				openFileItem.Enabled = false;
			}
			else {
				openFileItem.Enabled = true;
			}
			DirectoryInfo directory = new DirectoryInfo(item.Path);
			if (directory == null) {
				return;
			}
			// Browse is enabled when the path's folder or its parent exists, matching the cases
			// HandleBrowseFolderClick can open; an existing file counts through its parent folder.
			if (Directory.Exists(directory.FullName) == false && (directory.Parent == null || Directory.Exists(directory.Parent.FullName) == false)) {
				browseFolderItem.Enabled = false;
			}
			else {
				browseFolderItem.Enabled = true;
			}
		}

		#endregion
		#endregion Events

		#region Dispose
		
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion Dispose

		#region Component Designer generated code
		
		/// <summary>
		/// OwnerDraw makes the control raise DrawItem for HandleDrawItem, and View.Tile makes
		/// TileSize set the item size; the single column header is hidden.
		/// </summary>
		private void InitializeComponent() {
			#region Instantiation
			columnHeader = new ColumnHeader();
			#endregion Instantiation

			#region Initialization

			SuspendLayout();

			//
			// listView1
			//
			BackColor = SystemColors.Window;
			Columns.AddRange(new System.Windows.Forms.ColumnHeader [] { columnHeader });
			FullRowSelect = true;
			HeaderStyle = ColumnHeaderStyle.None;
			MultiSelect = false;
			OwnerDraw = true;
			View = View.Tile;
			ResumeLayout(false);
			#endregion Initialization
		}
		#endregion Component Designer generated code
		#region Types

		#region Public
		
		/// <summary>
		/// The constructor copies Description from the source; Owner, set by LoadItems, is the only
		/// settable property and is how AttachmentItemComparer finds the sort order.
		/// </summary>
		public class AttachmentItem : ListViewItem {

			#region Fields

			#region Private

			private AttachmentListView owner;
			private string name;
			private string path;
			private string type;
			private string category;
			private System.Int64 size;
			private string description;
			private Icon icon;

			#endregion Private

			#endregion Fields
			
			#region Constructors
			
			public AttachmentItem(AttachmentSource source) {
				description = source.Description;
			}

			#endregion Constructors
			#region Properties
			
			#region Public

			public AttachmentListView Owner {
				get { return owner; }
				set { owner = value; }
			}
			
			public string Name {
				get { return name; }
			}

			public string Type {
				get { return type; }
			}

			public string Category {
				get { return category; }
			}

			public System.Int64 Size {
				get { return size; }
			}

			public string Description {
				get { return description; }
			}

			public string Path {
				get { return path; }
			}

			public Icon Icon {
				get { return icon; }
			}
			
			#endregion Public

			#endregion Properties
			
		} // AttachmentItem

		/// <summary>
		/// Orders AttachmentItems by the owning view's CurrentSortOrder.
		/// </summary>
		public class AttachmentItemComparer : IComparer {
			
			#region Methods

			#region Public
			
			/// <summary>
			/// Both arguments must be AttachmentItems with the same Owner, otherwise
			/// ArgumentException; the order is read from that owner on each call. Descending cases
			/// invert the ascending result, e.g. sizes 10 and 20 give -1 ascending and 1
			/// descending.
			/// </summary>
			public int Compare(object x, object y) {
				AttachmentItem first = x as AttachmentItem;
				AttachmentItem second = y as AttachmentItem;
				if (first == null || second == null) {
					throw new ArgumentException("AttachmentItem type objects only allowed for comparison");
				}
				if (first.Owner != second.Owner) {
					throw new ArgumentException("AttachmentItem type objects from the same parentattachment list only allowed for comparison");
				}
				switch (first.Owner.CurrentSortOrder) {
					case AttachmentListView.SortOrder.NameAscending: { // sort by name ascending
						// String.Compare is culture-sensitive and orders null before any string.
						return String.Compare(first.Name, second.Name);
					}
					case AttachmentListView.SortOrder.NameDescending: { // sort by name descending
						int result = String.Compare(first.Name, second.Name);
						if (result > 0) {
							return -1;
						}
						if (result < 0) {
							return 1;
						}
						return 0;
					}
					case AttachmentListView.SortOrder.SizeAscending: { // sort by size ascending
						if (first.Size > second.Size) {
							return 1;
						}
						if (first.Size < second.Size) {
							return -1;
						}
						return 0;
					}
					case AttachmentListView.SortOrder.SizeDescending: { // sort by size descending
						if (first.Size > second.Size) {
							return -1;
						}
						if (first.Size < second.Size) {
							return 1;
						}
						return 0;
					}
					case AttachmentListView.SortOrder.TypeAscending: { // sort by mime type ascending
						return String.Compare(first.Type, second.Type);
					}
					case AttachmentListView.SortOrder.TypeDescending: { // sort by mime type descending
						int typeResult = String.Compare(first.Type, second.Type);
						if (typeResult > 0) {
							return -1;
						}
						if (typeResult < 0) {
							return 1;
						}
						return 0;
					}
					case AttachmentListView.SortOrder.DescriptionAscending: { // sort by description ascending
						return String.Compare(first.Description, second.Description);
					}
					case AttachmentListView.SortOrder.DescriptionDescending: { // sort by description descending
						int descriptionResult = String.Compare(first.Description, second.Description);
						if (descriptionResult > 0) {
							return -1;
						}
						if (descriptionResult < 0) {
							return 1;
						}
						return 0;
					}
					case AttachmentListView.SortOrder.None: { // default sorting: FIFO
						return 0;
					}
					// Any value outside the enum's nine members throws.
					default: {
						throw new ArgumentException("Invalid sort order type");
					}
				}
			}
			
			#endregion Public

			#endregion Methods
			
		} // AttachmentItemComparer

		/// <summary>
		/// None is the starting value set in the constructor; the other eight come in ascending and
		/// descending pairs stored in sortOrders.
		/// </summary>
		public enum SortOrder {
			NameAscending, // sort by name ascending
			NameDescending, // sort by name descending
			SizeAscending, // sort by size ascending
			SizeDescending, // sort by size descending
			TypeAscending, // sort by mime type ascending
			TypeDescending, // sort by mime type descending
			DescriptionAscending, // sort by description ascending
			DescriptionDescending, // sort by description descending
			None // default
		}

		#endregion Public
		
		#endregion Types

	} // AttachmentListView
}

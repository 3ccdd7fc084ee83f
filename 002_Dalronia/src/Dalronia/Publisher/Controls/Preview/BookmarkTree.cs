/*
 * A WinForms tree control that lists a document's bookmarks. Setting Document clears the old nodes
 * and rebuilds them recursively from the first section's bookmark items. Each node shows the
 * bookmark's title, font style and color. Clicking a node raises NodeInvoked with the bookmark's
 * Group, and moving the mouse over any node shows a hand cursor.
 */
namespace Dalronia.Publisher.Controls.Preview {
  using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;
	using Dalronia.Publisher.Controls.Rendering;
	using System;
	using Dalronia.Drawing.Layout;
	using Dalronia.Drawing.Colors;

  using Ui.Controls;
	using ImageResource = Dalronia.Drawing.Markup.Fragments.ImageResource;
	using FontStyle2 = Dalronia.Drawing.Destinations.FontStyle2;

	internal class BookmarkTree : WrappedTreeView
	{
		private IContainer components = null;
    /// <summary>
    /// Backing delegate for NodeInvoked; it stays null until a handler is added.
    /// </summary>
    private ControlEventHandler nodeInvoked = null;
    private Document document = null;

		/// <summary>
		/// With MethodImplOptions.Synchronized on these instance accessors, adding and removing
		/// handlers lock the control instance, so changes to the handler list from several threads
		/// do not interleave.
		/// </summary>
		public event ControlEventHandler NodeInvoked {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
				nodeInvoked += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
				nodeInvoked -= value;
			}
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Component Designer generated code
    /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {

			this.SuspendLayout();
			EditOnDelayedClick = false;
      HorizontalScrollBarVisibility = Ui.Controls.ScrollBarVisibility.Never;
			HotFontStyle = System.Drawing.FontStyle.Underline;
			SelectionBehavior = Ui.Controls.SelectionMode.Single;
			ShowNodeHints = false;
			UseHotFontStyle = true;
			WrapText = true;
			NodeClick += new Ui.Controls.NodeEventHandler(OnNodeClicked);
			this.ResumeLayout(false);
		}
		#endregion
		
		public BookmarkTree() {
			InitializeComponent();
			AttachEvents();
		}

		public BookmarkTree(System.ComponentModel.IContainer container) {
			// Adding the control to the container lets the container dispose it.
			container.Add(this);

			InitializeComponent();
			AttachEvents();
		}

		private void AttachEvents() {
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(OnTreeMouseMove);
		}
		public void NotifyNodeChanged(PageView page) {
		}

    public Document Document {
      get {
        return document;
      }
      // ClearNodes runs before the field is replaced because it tests the old document. If the old
      // document was null, existing nodes are left in place.
      set {
        ClearNodes();

        document = value;

        FillNodes();
      }
    }

    private void ClearNodes() {
      if(document == null) return;

      Nodes.Clear();
    }

		/// <summary>
		/// Only the first section's top-level items are used, and null entries are skipped.
		/// SuspendLayout and ResumeLayout wrap the whole rebuild so the control lays out once.
		/// </summary>
		private void FillNodes() {
      if(document == null) return;

      SuspendLayout();

      if(document.Source.Sections.Items.Count != 0) {
        var mobjBookmarkItem = document.Source.Sections.Items[0];

        for(int i = 0; i < mobjBookmarkItem.Items.Items.Count; i++) {
          var myBookmarkItem = mobjBookmarkItem.Items.Items[i];

          if(myBookmarkItem == null) continue;

          AddBookmark(myBookmarkItem, Nodes);
        }
      }
      
      ResumeLayout();
		}

    /// <summary>
    /// A single static mapper is shared by every BookmarkNode to convert bookmark colors.
    /// </summary>
    private static Dalronia.Drawing.Colors.ColorMapper colorMapper = new ColorMapper();
    /// <summary>
    /// Depth-first: the parent node is added before its children, and each child is added into that
    /// node's own Nodes. Null children are skipped.
    /// </summary>
    private void AddBookmark(Dalronia.Drawing.Layout.BookmarkItem bookmark, BookmarkNodeCollection nodes) {
			
      BookmarkNode myNode = new BookmarkNode(bookmark);
			nodes.Add(myNode);

			for(int i = 0; i < bookmark.Items.Items.Count; i++) {
        var myItem = bookmark.Items.Items[i];

        if(myItem == null) continue;

				AddBookmark(myItem, myNode.Nodes);
			}
		}

		/// <summary>
		/// Calls Expand only on the top-level nodes.
		/// </summary>
		public void ExpandAll() {
			for(int i = 0; i < Nodes.Count; i++) {
				Nodes[i].Expand();
			}
		}

    private void OnTreeMouseMove(Object sender, MouseEventArgs e)
    {
      // The cursor is a hand whenever GetNodeAt finds a node under the pointer, and the default
      // cursor otherwise.
      if (GetNodeAt(e.X, e.Y) != null)
      {
        this.Cursor = System.Windows.Forms.Cursors.Hand;
      }
      else
      {
        this.Cursor = System.Windows.Forms.Cursors.Default;
      }
    }

    private void OnNodeClicked(NodeTreeControl tree, NodeEventArgs e) {
      BookmarkNode myItem = e.Node as BookmarkNode;

      // The Group is cast with as, so a Group that is not an ImageResource reaches the handlers as
      // null. Clicks on nodes that are not BookmarkNode are ignored.
      if(myItem != null && nodeInvoked != null) {
        nodeInvoked(this, myItem.Bookmark.Group as ImageResource);
      }
    }
   
		private class BookmarkNode : TextControl
		{
			private Dalronia.Drawing.Layout.BookmarkItem bookmark = null;
			
			public BookmarkNode(Dalronia.Drawing.Layout.BookmarkItem bookmark) {
        this.bookmark = bookmark;

        this.Text = bookmark.Title;
        Text2 = bookmark.Title;

        Font myFont;
        // Only Bold, BoldItalic and Italic are mapped; any other style falls back to Regular.
        switch (bookmark.Style)
        {
          case FontStyle2.Bold:
            myFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
            break;
          case FontStyle2.BoldItalic:
            myFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic);
            break;
          case FontStyle2.Italic:
            myFont = new Font(SystemFonts.DefaultFont, FontStyle.Italic);
            break;
          default:
            myFont = new Font(SystemFonts.DefaultFont, FontStyle.Regular);
            break;
        }

        // Keeps the family and style from above but fixes the size at 11 points.
        NodeFont = new Font(myFont.FontFamily, 11f, myFont.Style);

        this.ForeColor = colorMapper.ToColor(bookmark.Color);

        // The same embedded bitmap is loaded again for each node.
        this.Image = EmbeddedImages.LoadEmbeddedBitmap("Dalronia.Publisher.Controls.Resources.bookmarks_16_desaturated.png");
			}

      public Dalronia.Drawing.Layout.BookmarkItem Bookmark {
        get {
          return bookmark;
        }
      }
		}

  }
}

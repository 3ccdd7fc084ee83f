/*
 * Shows a publication's bookmark outline as a wrapping tree and reports the bookmark the user
 * picks. Assigning Document clears the old nodes, then rebuilds the tree depth-first from
 * Publication.Annotations with one BookmarkNode per ContentNode, and each node keeps its source
 * ContentNode. Picking a node raises LinkSelected with that bookmark's anchor as a GoToAction,
 * which INavigator.AttachBookmarks routes into navigation. While the pointer is over any node, the
 * cursor turns into a hand.
 */
using System;

using Colors = Dalronia.Drawing.Colors;
using ContentNode = Dalronia.Drawing.Destinations.ContentNode;
using FontStyle2 = Dalronia.Drawing.Destinations.FontStyle2;
using GoToAction = Dalronia.Drawing.Navigation.GoToAction;

namespace Dalronia.Publisher.Controls.Attachments
{
    internal class BookmarksPanel: Dalronia.Publisher.Controls.Rendering.WrappingTreeView
    {
        /// <summary>
        /// Tree node for one bookmark, styled from the bookmark's title, font style and color. The
        /// Bookmark property hands the source ContentNode back when the node is picked.
        /// </summary>
        private class BookmarkNode: Dalronia.Publisher.Controls.Rendering.WrappingTreeNode
        {
            private ContentNode bookmark;

            public BookmarkNode(ContentNode bookmark)
            {
                this.bookmark = bookmark;
                this.Text = bookmark.Title;
                OriginalText = bookmark.Title;

                System.Drawing.Font baseFont;
                // Maps the bookmark's FontStyle2 onto System.Drawing styles. Any value other than
                // Bold, BoldItalic or Italic falls back to Regular.
                switch (bookmark.Style)
                {
                    case FontStyle2.Bold:
                        baseFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
                        break;
                    case FontStyle2.BoldItalic:
                        baseFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
                        break;
                    case FontStyle2.Italic:
                        baseFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Italic);
                        break;
                    default:
                        baseFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Regular);
                        break;
                }

                // Only the style of baseFont is kept, so every node uses the default family at 11
                // points. For example, a BoldItalic bookmark gets an 11-point bold italic default
                // font.
                NodeFont = new System.Drawing.Font(baseFont.FontFamily, 11f, baseFont.Style);
                ForeColor = BookmarksPanel.ColorsNames.ToSystemColor(bookmark.Color);
                Image = ImageLoader.LoadBitmap("Dalronia.Publisher.Controls.Resources.bookmarks_16_desaturated.png");
            }

            public ContentNode Bookmark
            {
                get { return bookmark; }
            }
        }

        /// <summary>
        /// One converter shared by all nodes; it turns a bookmark's color into the System.Drawing
        /// color used as the node's ForeColor.
        /// </summary>
        private static Colors::ColorSpaceConverter ColorsNames = new global::Dalronia.Drawing.Colors.ColorSpaceConverter();

        private Document _doc = null;
        private new System.ComponentModel.IContainer components = null;

        public event PageEventHandler LinkSelected;

        public Document Document
        {
            get { return _doc; }
            // The old nodes are cleared before the field changes. execute_doc_closed clears only
            // when a document was set, and assigning null just leaves the tree empty.
            set
            {
                execute_doc_closed();
                _doc = value;
                execute_doc_opened();
            }
        }

        public BookmarksPanel()
        {
            InitializeComponent();
            init_itself();
        }

        public BookmarksPanel(
            System.ComponentModel.IContainer container)
        {
            container.Add(this);

            InitializeComponent();
            init_itself();
        }

        private void init_itself()
        {
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(HandleMouseMove);
        }

        public void BindNavigator(INavigator navigator)
        {
        }

        private void execute_doc_closed()
        {
            if (_doc == null)
                return;

            this.Nodes.Clear();
        }

        private void execute_doc_opened()
        {
            if (_doc == null)
                return;

            this.SuspendLayout();

            // Only top-level annotations are iterated here; AddNode recurses into their children,
            // and layout stays suspended until the whole tree is built.
            foreach (ContentNode index in _doc.Publication.Annotations.Items)
            {
                AddNode(index, this.Nodes);
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Adds the new node to its parent collection before recursing, so the children attach
        /// under n.Nodes. For example, a chapter with two sections yields one top node with two
        /// children. Depth follows the ContentNode nesting with no limit of its own.
        /// </summary>
        private void AddNode(ContentNode item, global::Ui.Controls.NodeCollection nodes)
        {
            BookmarkNode n = new BookmarkNode(item);
            nodes.Add(n);

            foreach (ContentNode index in item.Items.Items)
            {
                AddNode(index, n.Nodes);
            }
        }

        /// <summary>
        /// Expands only the first level; deeper nodes keep their expanded or collapsed state.
        /// </summary>
        public void ExpandTopLevel()
        {
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                this.Nodes[i].Expand();
            }
        }

        private void HandleMouseMove(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // NodeAt gives null when the point is over no node, which restores the default cursor.
            if (NodeAt(e.X, e.Y) != null)
            {
                this.Cursor = System.Windows.Forms.Cursors.Hand;
            }
            else
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Wired to NodeBeforeCheck in InitializeComponent. The anchor is cast with as, so an
        /// anchor that is not a GoToAction arrives as null, and INavigator.HandleBookmarkSelected
        /// ignores null. Nothing is raised when no handler is subscribed.
        /// </summary>
        private void HandleNodeBeforeCheck(global::Ui.Controls.NodeTree sender, global::Ui.Controls.NodeEventArgs e)
        {
            BookmarkNode node = e.Node as BookmarkNode;
            if (node != null && this.LinkSelected != null)
            {
                LinkSelected(this, node.Bookmark.Anchor as GoToAction);
            }
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.EditOnSecondClick = false;
            this.HorizontalScrollBar = global::Ui.Controls.ScrollBarVisibility.Never;
            this.HotFontStyle = System.Drawing.FontStyle.Underline;
            this.SelectionMode = global::Ui.Controls.DropMode.Single;
            this.NodeShowTooltips = false;
            this.UseHotFontStyle = true;
            this.WrapNodeText = true;
            this.NodeBeforeCheck += new global::Ui.Controls.GroupSelectHandler(this.HandleNodeBeforeCheck);

            this.ResumeLayout(false);
        }

        #endregion
    }
}

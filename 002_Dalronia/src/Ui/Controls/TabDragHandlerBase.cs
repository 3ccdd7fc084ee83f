/*
 * Shared drag logic for moving a tab leaf: subclasses supply hit testing, feedback drawing and
 * their setup, and this base tracks the target under the mouse. MouseMove hit-tests each position,
 * sets the valid or invalid cursor on the tab host, and redraws feedback only when the target
 * changes. Exit ends the feedback and then applies the last target: its HitArea picks one move of
 * SourcePage or of the target node, after which the root sequence is repositioned.
 */
using System.Drawing;
using System.Windows.Forms;
using Ui.Rendering;

namespace Ui.Controls
{
    /// <summary>
    /// Implement base functionality used by the drag mechanisms
    /// </summary>
	public abstract class TabDragHandlerBase
	{
        /// <summary>
        /// Loaded once in the static constructor and shared by every handler.
        /// </summary>
        private static Cursor _cursorValid;
        private static Cursor _cursorInvalid;
        private bool _doOriginal;
        private NodeHitInfo _lastTarget;
        private TabbedGroupsControl _tabControl;
        private TabLeaf _dragPage;
        private TabControl _dragTabs;

        static TabDragHandlerBase()
		{
            _cursorValid = ResourceLoader.LoadCursor(typeof(TabbedGroupsControl), "Crownwood.DotNetMagic.Resources.TabbedValid.cur");
            _cursorInvalid = ResourceLoader.LoadCursor(typeof(TabbedGroupsControl), "Crownwood.DotNetMagic.Resources.TabbedInvalid.cur");
		}

        public TabDragHandlerBase(bool doOriginal, TabbedGroupsControl tabControl, 
                                    TabLeaf page, TabControl tabs)
        {
            _doOriginal = doOriginal;
            _tabControl = tabControl;
            _dragPage = page;
            _dragTabs = tabs;
            _lastTarget = null;

            // Initialize is virtual and runs here, before a subclass constructor body, so
            // subclasses build their zones and renderers in it rather than in their constructors.
            Initialize();
        }

        public bool CanDragOut
        {
            get { return _doOriginal; }
        }

        public TabbedGroupsControl DragContainer
        {
            get { return _tabControl; }
        }

        public TabLeaf SourcePage
        {
            get { return _dragPage; }
        }

        public TabControl TabHost
        {
            get { return _dragTabs; }
        }

        public abstract void EndFeedback();
		protected abstract void Initialize();
        protected abstract NodeHitInfo HitTest(Point screenPos);
		protected abstract void UpdateFeedback(NodeHitInfo target);

		public virtual void MouseMove(Point screenPos)
        {
            // Find the target under the mouse
            NodeHitInfo target = HitTest(screenPos);

            // Update the cursor
            if (target != null)
                TabHost.Cursor = _cursorValid;
            else
                TabHost.Cursor = _cursorInvalid;

            // Does the target differ from the current?
            if (target != _lastTarget)
            {
                UpdateFeedback(target);
                _lastTarget = target;
            }
        }

        public virtual void Exit()
        {
            // Remove outline from view
            EndFeedback();

            // With no target at drop time nothing moves and the layout is left alone.
            if (_lastTarget != null)
            {
                // Root edge zones carry Label, Row, Padding and Spacer and go to DockToRoot or
                // DockToRootVertical; leaf zones carry None or one of the four side areas and act
                // relative to the hit node.
                switch(_lastTarget.Area)
                {
                    case NodeHitInfo.HitArea.None:

                        SourcePage.MovePageTo(_lastTarget.Node);
                        break;

                    case NodeHitInfo.HitArea.Indent:

                        _lastTarget.Node.MoveNodeAfter(SourcePage, true);
                        break;

                    case NodeHitInfo.HitArea.Expander:

                        _lastTarget.Node.MoveNodeAfter(SourcePage, false);
                        break;

                    case NodeHitInfo.HitArea.CheckBox:

                        _lastTarget.Node.MoveNodeBefore(SourcePage, true);
                        break;

                    case NodeHitInfo.HitArea.Icon:

                        _lastTarget.Node.MoveNodeBefore(SourcePage, false);
                        break;

                    case NodeHitInfo.HitArea.Label:

                        SourcePage.DockToRoot(true);
                        break;

                    case NodeHitInfo.HitArea.Row:

                        SourcePage.DockToRoot(false);
                        break;

                    case NodeHitInfo.HitArea.Padding:

                        SourcePage.DockToRootVertical(true);
                        break;

                    case NodeHitInfo.HitArea.Spacer:

                        SourcePage.DockToRootVertical(false);
                        break;
                }

                // Runs after every move so the new arrangement is laid out.
                DragContainer.RootSequence.Reposition();

            }
		}
	}
}

/*
 * Declares the public events of the NodeTree control in two groups: one reports changes to display
 * settings, and the other covers node dragging, expanding, collapsing, selecting, checking, label
 * editing, rendering and measuring. Each event has explicit add and remove accessors that put a
 * subscriber into, or take it out of, a private delegate field named after the event with a
 * Handler suffix. The invocation list therefore lives in those fields and not in
 * compiler-generated storage. The Category attribute puts each event under a heading in the
 * designer's event list. Nothing in these declarations raises an event.
 */
namespace Ui.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal partial class NodeTree : System.Windows.Forms.Control
    {
        #region Property Changed Events

        /// <summary>
        /// Every event in this group uses the plain EventHandler signature, so a subscriber learns
        /// only that something changed and has to read the control's current state itself.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler ViewModeChanged
        {
            // A += on a delegate field calls Delegate.Combine and stores a new delegate. Adding
            // null leaves the list as it was. Adding the same method twice makes it run twice each
            // time the event is raised.
            add { viewModeChangedHandler += value; }
            // A -= calls Delegate.Remove, which takes out the last matching entry. Removing a
            // method that was never added changes nothing. Removing the only subscriber leaves the
            // field null, so anything that invokes it has to check for null first.
            remove { viewModeChangedHandler -= value; }
        }

        /// <summary>
        /// ViewportChanged, ZoomChanged and ScrollOffsetChanged are separate events with separate
        /// fields. A handler that needs all three kinds of change has to subscribe to each one.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler ViewportChanged
        {
            add { viewportChangedHandler += value; }
            remove { viewportChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler ZoomChanged
        {
            add { zoomChangedHandler += value; }
            remove { zoomChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler ScrollOffsetChanged
        {
            add { scrollOffsetChangedHandler += value; }
            remove { scrollOffsetChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler SelectionModeChanged
        {
            add { selectionModeChangedHandler += value; }
            remove { selectionModeChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler HighlightChanged
        {
            add { highlightChangedHandler += value; }
            remove { highlightChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler FilterChanged
        {
            add { filterChangedHandler += value; }
            remove { filterChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler SortOrderChanged
        {
            add { sortOrderChangedHandler += value; }
            remove { sortOrderChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler GroupingChanged
        {
            add { groupingChangedHandler += value; }
            remove { groupingChangedHandler -= value; }
        }

        /// <summary>
        /// IndentChanged, SpacingChanged and DensityChanged each have their own field, so
        /// subscribing to one of them does not cover the others.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler IndentChanged
        {
            add { indentChangedHandler += value; }
            remove { indentChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler SpacingChanged
        {
            add { spacingChangedHandler += value; }
            remove { spacingChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler ItemStyleChanged
        {
            add { itemStyleChangedHandler += value; }
            remove { itemStyleChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler ThemeChanged
        {
            add { themeChangedHandler += value; }
            remove { themeChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler LabelFontChanged
        {
            add { labelFontChangedHandler += value; }
            remove { labelFontChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler IconSetChanged
        {
            add { iconSetChangedHandler += value; }
            remove { iconSetChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler ColumnWidthChanged
        {
            add { columnWidthChangedHandler += value; }
            remove { columnWidthChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler DensityChanged
        {
            add { densityChangedHandler += value; }
            remove { densityChangedHandler -= value; }
        }

        [Category("Property Changed")]
        public event EventHandler AnimationChanged
        {
            add { animationChangedHandler += value; }
            remove { animationChangedHandler -= value; }
        }
        #endregion

        #region Node Events

        /// <summary>
        /// NodeDragBegun, NodeDropped and NodeDragHover use the WinForms DragEventHandler. Its
        /// DragEventArgs carries the dragged data object, the key state, the cursor position and an
        /// Effect value that handlers may set. NodeLayoutUpdated is the only event in this group
        /// with the plain EventHandler signature.
        /// </summary>
        [Category("Nodes")]
        public event DragEventHandler NodeDragBegun
        {
            add { nodeDragBegunHandler += value; }
            remove { nodeDragBegunHandler -= value; }
        }

        [Category("Nodes")]
        public event EventHandler NodeLayoutUpdated
        {
            add { nodeLayoutUpdatedHandler += value; }
            remove { nodeLayoutUpdatedHandler -= value; }
        }

        [Category("Nodes")]
        public event DragEventHandler NodeDropped
        {
            add { nodeDroppedHandler += value; }
            remove { nodeDroppedHandler -= value; }
        }

        [Category("Nodes")]
        public event DragEventHandler NodeDragHover
        {
            add { nodeDragHoverHandler += value; }
            remove { nodeDragHoverHandler -= value; }
        }

        /// <summary>
        /// Before and after events do not share a delegate type here. NodeBeforeExpand is a
        /// GroupHandler and NodeAfterExpand is a GroupSelectHandler, so one method can handle both
        /// only if the two types have the same signature.
        /// </summary>
        [Category("Nodes")]
        public event GroupHandler NodeBeforeExpand
        {
            add { nodeBeforeExpandHandler += value; }
            remove { nodeBeforeExpandHandler -= value; }
        }

        [Category("Nodes")]
        public event GroupSelectHandler NodeAfterExpand
        {
            add { nodeAfterExpandHandler += value; }
            remove { nodeAfterExpandHandler -= value; }
        }

        /// <summary>
        /// NodeBeforeCollapse and NodeAfterCollapse are both GroupHandler, like NodeBeforeExpand,
        /// so one method can be attached to all three.
        /// </summary>
        [Category("Nodes")]
        public event GroupHandler NodeBeforeCollapse
        {
            add { nodeBeforeCollapseHandler += value; }
            remove { nodeBeforeCollapseHandler -= value; }
        }

        [Category("Nodes")]
        public event GroupHandler NodeAfterCollapse
        {
            add { nodeAfterCollapseHandler += value; }
            remove { nodeAfterCollapseHandler -= value; }
        }

        /// <summary>
        /// NodeBeforeSelect is the only event declared with NodeCancelEventHandler. The matching
        /// NodeAfterSelect uses NodeSelectHandler.
        /// </summary>
        [Category("Nodes")]
        public event NodeCancelEventHandler NodeBeforeSelect
        {
            add { nodeBeforeSelectHandler += value; }
            remove { nodeBeforeSelectHandler -= value; }
        }

        [Category("Nodes")]
        public event NodeSelectHandler NodeAfterSelect
        {
            add { nodeAfterSelectHandler += value; }
            remove { nodeAfterSelectHandler -= value; }
        }

        /// <summary>
        /// NodeBeforeCheck and NodeAfterCheck both use GroupSelectHandler, the same type as
        /// NodeAfterExpand, NodeAfterLabelEdit, NodeAfterDrag and NodeRendered.
        /// </summary>
        [Category("Nodes")]
        public event GroupSelectHandler NodeBeforeCheck
        {
            add { nodeBeforeCheckHandler += value; }
            remove { nodeBeforeCheckHandler -= value; }
        }

        [Category("Nodes")]
        public event GroupSelectHandler NodeAfterCheck
        {
            add { nodeAfterCheckHandler += value; }
            remove { nodeAfterCheckHandler -= value; }
        }

        /// <summary>
        /// NodeBeforeLabelEdit and NodeBeforeDrag share the NodeSelectHandler type with
        /// NodeAfterSelect and NodeRendering, so a single handler method fits any of these four.
        /// </summary>
        [Category("Nodes")]
        public event NodeSelectHandler NodeBeforeLabelEdit
        {
            add { nodeBeforeLabelEditHandler += value; }
            remove { nodeBeforeLabelEditHandler -= value; }
        }

        [Category("Nodes")]
        public event GroupSelectHandler NodeAfterLabelEdit
        {
            add { nodeAfterLabelEditHandler += value; }
            remove { nodeAfterLabelEditHandler -= value; }
        }

        [Category("Nodes")]
        public event NodeSelectHandler NodeBeforeDrag
        {
            add { nodeBeforeDragHandler += value; }
            remove { nodeBeforeDragHandler -= value; }
        }

        [Category("Nodes")]
        public event GroupSelectHandler NodeAfterDrag
        {
            add { nodeAfterDragHandler += value; }
            remove { nodeAfterDragHandler -= value; }
        }

        /// <summary>
        /// NodeRendering and NodeRendered have different delegate types (NodeSelectHandler and
        /// GroupSelectHandler), so a handler written for one does not automatically fit the other.
        /// </summary>
        [Category("Nodes")]
        public event NodeSelectHandler NodeRendering
        {
            add { nodeRenderingHandler += value; }
            remove { nodeRenderingHandler -= value; }
        }

        [Category("Nodes")]
        public event GroupSelectHandler NodeRendered
        {
            add { nodeRenderedHandler += value; }
            remove { nodeRenderedHandler -= value; }
        }

        /// <summary>
        /// NodeMeasuring and NodeMeasured are the only events typed HitTester. One method can
        /// subscribe to both, and each has its own field, so removing it from one leaves it on the
        /// other.
        /// </summary>
        [Category("Nodes")]
        public event HitTester NodeMeasuring
        {
            add { nodeMeasuringHandler += value; }
            remove { nodeMeasuringHandler -= value; }
        }

        [Category("Nodes")]
        public event HitTester NodeMeasured
        {
            add { nodeMeasuredHandler += value; }
            remove { nodeMeasuredHandler -= value; }
        }
        #endregion
    }
}

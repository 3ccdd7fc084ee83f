/*
 * Collects drawing commands for one layer of a canvas into a tree of graphics groups. Path
 * commands accumulate in currentPath while the current and origin points are tracked. FlushPath,
 * DrawPath and the image, layer and text methods turn input into elements in the active group.
 * Before each element is added, PushGroup nests one group per saved canvas state, and UnwindGroups
 * closes groups back down to that depth, merging each into its parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Text;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Graphics;

namespace Dalronia.Publisher.Rendering {
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using TextStyle = Dalronia.PathCommandKind;
    using PathBuilder = Dalronia.Drawing.Sinks.PathBuilder;
	class GraphicsLayer : PathBuilder {
        internal StateTrackingCanvas page;
        private LayerKey zIndex;
        internal GraphicsGroup currentGroup;
        private bool resolved;
        internal GraphicsGroup activeGroup;
        internal ClipPath<double> currentPath = new ClipPath<double>();
		private Stack<GraphicsGroup> groupStack = new Stack<GraphicsGroup>();
        internal GraphicsLayer(StateTrackingCanvas page, LayerKey zIndex) {
			this.page = page;
			this.zIndex = zIndex;
			this.currentGroup = new GraphicsGroup(page.State);
		}
		/// <summary>
		/// Only the first read simplifies. Later reads return that result even if elements were
		/// added after it.
		/// </summary>
		public GraphicsGroup ResolvedGroup {
			get {
				if (!resolved) {
					currentGroup = currentGroup.Simplify(page.Context);
					resolved = true;
				}
				return currentGroup;
			}
		}
        public LayerKey ZIndex {
			get {
				return zIndex;
			}
		}
		public GraphicsGroup ActiveGroup {
			get {
                return activeGroup;
			}
		}
		/// <summary>
		/// While more groups are stacked than the canvas has saved states, the active group is
		/// simplified into its parent's items, the parent becomes active, and the canvas is marked
		/// pending. For example, with 3 stacked groups and 1 saved state, two groups are merged.
		/// </summary>
		public void UnwindGroups() {
			while (groupStack.Count > page.SavedStates.Count) {
                GraphicsGroup group = activeGroup;
                activeGroup = groupStack.Pop();
                group.SimplifyInto(activeGroup.Items, page.Context);
				page.CurrentFlags |= StateTrackingCanvas.StateFlags.Pending;
			}
		}
		public void PushGroup() {
			page.CurrentFlags |= StateTrackingCanvas.StateFlags.Pending;
			// The first element on this layer creates a root group from the state at depth 0 and
			// makes it both current and active, replacing the constructor's group.
			if (activeGroup == null) {
				Utils.ReleaseReference<GraphicsGroup>(currentGroup = activeGroup = new GraphicsGroup(page.GetStateAt(0)));
			}
			// One group is pushed per missing level. For example, with 2 saved states and an empty
			// stack, the root is pushed, then the group for state 1, leaving the group for state 2
			// active.
			while (groupStack.Count < page.SavedStates.Count) {
				groupStack.Push(activeGroup);
                Utils.ReleaseReference<GraphicsGroup>(activeGroup = new GraphicsGroup(page.GetStateAt(groupStack.Count)));
			}
		}
		public override void RoundedRect(double x, double y, double width, double height, double rx, double ry) {
			currentPath.RoundedRect(x, y, width, height, rx, ry);
			// Closed shapes leave no current or origin point, so both are set to NaN.
			originX = currentX = originY = currentY = double.NaN;
		}
		public override void ArcTo(double x1, double y1, double x2, double y2, double rx, double ry, double angle, bool largeArc, bool sweep) {
			currentPath.ArcTo(x1, y1, x2, y2, rx, ry, angle, largeArc, sweep);
			originX = currentX = originY = currentY = double.NaN;
		}
		public override void MoveTo(double x, double y) {
			currentPath.SetOrigin(x, y);
			base.MoveTo(x, y);
		}
		public override void LineTo(double x, double y) {
			currentPath.LineTo(x, y);
			base.LineTo(x, y);
		}
		public void AppendPath(IPathEffect<double> effect) {
			currentPath.AppendPath(effect);
		}
		public override void Rect(double x, double y, double width, double height) {
			// A NaN in any argument makes the sum NaN, so one check rejects them all.
			if (Double.IsNaN(x + width + y + height)) {
				throw new InvalidOperationException();
			}
			currentPath.Rect(x, y, width, height);
			originX = currentX = originY = currentY = double.NaN;
		}
		public override void Circle(double x, double y, double r) {
			currentPath.Circle(x, y, r);
			originX = currentX = originY = currentY = double.NaN;
		}
		public override void Arc(double x, double y, double r, double startAngle, double endAngle, bool counterClockwise) {
			currentPath.Arc(x, y, r, startAngle, endAngle, counterClockwise);
			// The current point moves to the end angle on the circle; for example, centre (0, 0),
			// r 10 and end angle 0 give (10, 0). The origin is left as it was.
			currentX = x + r * Math.Cos(endAngle);
			currentY = y + r * Math.Sin(endAngle);
		}
		public override void Ellipse(double x, double y, double rx, double ry) {
			currentPath.Ellipse(x, y, rx, ry);
			originX = currentX = originY = currentY = double.NaN;
		}
		public override void EllipticArc(double x, double y, double rx, double ry, double startAngle, double endAngle, bool counterClockwise) {
			currentPath.EllipticArc(x, y, rx, ry, startAngle, endAngle, counterClockwise);
			currentX = x + rx * Math.Cos(endAngle);
			currentY = y + ry * Math.Sin(endAngle);
		}
		public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3) {
			currentPath.CurveTo(x1, y1, x2, y2, x3, y3);
			currentX = x3;
			currentY = y3;
		}
		public override void QuadTo(double x1, double y1, double x2, double y2) {
			currentPath.QuadTo(x1, y1, x2, y2);
			currentX = x2;
			currentY = y2;
		}
		public override void ClosePath() {
			currentPath.ResetToOrigin();
			currentX = originX;
			currentY = originY;
		}
		public override void EndPath() {
			currentPath.EndPath();
		}
		public void DrawPath(ClipPath<double> path, PaintMode mode) {
			if (!path.IsEmpty) {
				PushGroup();
                activeGroup.Items.Add(new PathElement(path, mode, page.State));
			}
		}
		public void FlushPath(PaintMode mode) {
			// An empty path adds nothing and opens no group. The element takes currentPath itself,
			// so a new empty path is started afterwards.
			if (!currentPath.IsEmpty) {
				PushGroup();
				activeGroup.Items.Add(new PathElement(currentPath, mode, page.State));
				currentPath = new ClipPath<double>();
			}
		}
		public void FlushPath(PaintMode mode, string alternativeContent) {
			if (!currentPath.IsEmpty) {
				PushGroup();
				activeGroup.Items.Add(new PathElement(currentPath, mode, page.State));
				currentPath.Label = alternativeContent;
				currentPath = new ClipPath<double>();
			}
		}
		public StateTrackingCanvas Parent {
			get {
				return page;
			}
		}
		public void FillPath() {
			FlushPath(PaintMode.Fill);
		}
		public void StrokePath() {
			FlushPath(PaintMode.Stroke);
		}
		public void FillStrokePath() {
			FlushPath(PaintMode.StrokeAndFill);
		}
        public void DrawImage(Drawing.IImageResource image, BoundingBox bounds) {
			PushGroup();
			activeGroup.Items.Add(new BitmapElement(image, bounds));
		}
		public void DrawImageFromStream(Stream stream, BoundingBox bounds) {
			PushGroup();
			activeGroup.Items.Add(new StreamGraphicsElement(stream, bounds));
		}
		public void DrawLayer(GraphicsLayer layer, BoundingBox bounds) {
			PushGroup();
			activeGroup.Items.Add(new FormElement(layer, bounds));
		}
		public void DrawText(TextRange text, AffineMatrix matrix, TextStyle style, PaintMode mode) {
			PushGroup();
			activeGroup.Items.Add(new TextElement(text, mode, page.State, style, matrix));
		}
		public TextElement DrawText(TextRange text, double x, double y, TextStyle style) {
			PushGroup();
			TextElement element = new TextElement(text, PaintMode.Fill, page.State, style, AffineMatrix.Translation(x, y));
			activeGroup.Items.Add(element);
			return element;
		}
	}
}

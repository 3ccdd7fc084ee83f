/*
 * Records drawing calls as an ordered list of elements instead of drawing at once, and replays
 * that list onto a System.Drawing Graphics in Render. Path, text, image and transform calls arrive
 * in bottom-up page coordinates and are flipped with y' = PageHeight - y before they reach State
 * or a recorded element. Style setters only change the current PathStyle, while SaveState,
 * RestoreState, ConcatMatrix, PaintPath, ShowText and DrawImage append elements built from State.
 * Optional-content nesting is tracked by combining visibility rules in State.Owner, which
 * DrawImage passes on to the image element.
 */
using System;
using System.Collections;
using Core=Dalronia.Core;
using TransformMatrix = Dalronia.Drawing.AffineMatrix;
using ShapeOptions = Dalronia.Drawing.Document.PageFlags;
using VisibilityFlags = Dalronia.Drawing.Document.VisibilityOptions;

namespace Dalronia.Drawing.Document.Rendering {
	//--------------------------------------------------------------------------
	internal class ContentRecorder : ContentWriter {
		//----------------------------------------------------------------------
		protected internal double PageHeight;
		/// <summary>
		/// Elements in recording order; Render replays them front to back and Dispose disposes each
		/// one, so every entry must be an ElementBase or the foreach casts throw.
		/// </summary>
		protected ArrayList Commands = new ArrayList();

		//--------------------------------------------------------------------------
		public ContentRecorder(Page2 page, OutlineLevel level) : base(page, level) {
			PageHeight = page.Bounds.Bottom+page.Bounds.Top;
			State.Rotation = PageHeight;
			State.Bounds = page.Bounds;
		}
		//--------------------------------------------------------------------------
		public void Render(System.Drawing.Graphics graphics, TransformMatrix transform, VisibilityFlags flags) {
			// Any SaveState still open is unwound first; each RestoreState here also appends a
			// Restore node to Commands, so the list replayed below ends balanced. Once the stack
			// is empty, later Render calls add nothing here.
			while (StateStack.Count > 0) {
				RestoreState();
			}

			// The explicit conversion yields a Matrix owned by this method, which is disposed once
			// it has been assigned to the Graphics.
			var matrix = (System.Drawing.Drawing2D.Matrix)transform;
			graphics.Transform = matrix;
			matrix.Dispose();
			
			// One fresh stack per replay is handed to every element, so whatever one element
			// leaves on it is seen by later elements in the same call but never carried into the
			// next Render.
			var stack = new Stack();
			foreach (ElementBase item in Commands) {
				item.Render(graphics, stack, transform, flags);
			}
		}

		//--------------------------------------------------------------------------
		public void AddCommand(ElementBase command) {
			Commands.Add(command);
		}

		//--------------------------------------------------------------------------
		protected override void Dispose(bool disposing) {
			// The disposed flag makes a second Dispose a no-op; with disposing false only the base
			// runs, leaving the elements and the current state untouched.
			if (!disposed) {
				if (disposing) {
					foreach (ElementBase item in Commands) {
						item.Dispose();
					}

					Commands.Clear();
					((PathStyle)CurrentState).Dispose();
				}

				base.Dispose(disposing);
			}
		}
		//--------------------------------------------------------------------------
		public PathStyle State {
			get {
				return (PathStyle)CurrentState;
			}
		}
		//--------------------------------------------------------------------------
		#region ContentWriter Members
		//--------------------------------------------------------------------------
		public override ContentWriter SaveState() {
			// base.SaveState runs before the Save node is added, so the node is built from State
			// as it stands after the base call.
			base.SaveState();
			Commands.Add(new TransformNode(State, TransformNode.NodeKind.Save));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter RestoreState() {
			// When the stack is empty, restoring only adds a warning, and CurrentState is kept
			// as it is, not disposed.
			if (StateStack.Count > 0) {
				((PathStyle)CurrentState).Dispose();
				// The popped entry is cast to PenStyle, and State later casts the same object to
				// PathStyle, so entries on StateStack have to be PathStyle instances.
				CurrentState = (PenStyle)StateStack.Pop();				
			} else {
				Parent.Document.Tracker.Warnings.Add(new Core.Error("Invalid LoadGS - stack is empty.", "Drawing", "LoadGS"));
			}

			// The Restore node is recorded in both branches, including the empty-stack case
			// described above.
			Commands.Add(new TransformNode(State, TransformNode.NodeKind.Restore));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter ApplyState(PenStyle style) {
			// Pushes every attribute of the given style through the setters so the current state
			// ends up matching it; these setters only change CurrentState and record nothing on
			// their own.
			SetFont(style.Text.Font, style.Text.FontSize);
			SetCharacterSpacing(style.Text.CharSpacing);
			SetWordSpacing(style.Text.WordSpacing);
			SetHorizontalScale(style.Text.HorizontalScale);
			SetLeading(style.Text.Leading);
			SetTextRise(style.Text.Rise);
			SetFillColor(style.Stroke);
			SetStrokeColor(style.Fill);
			SetLineWidth(style.Width);
			SetDashPattern(style.DashArray);
			SetLineJoin(style.LineJoin);
			SetLineCap(style.LineCap);
			SetMiterLimit(style.MiterLimit);
			SetImage(style.Image);
			// Instead of replacing the transform, the step from the current transform to the
			// style's one, built from the current inverse and the target, is concatenated, so a
			// single Transform node is recorded and the usual y flip of ConcatMatrix applies.
			ConcatMatrix(CurrentState.Transform.Invert().Multiply(style.Transform));

			return this;
		}

		//--------------------------------------------------------------------------
		public override ContentWriter SetLineWidth(double width) {
			// The line attribute setters write straight into CurrentState with no command; a
			// change reaches the output only through elements recorded after it that take State.
			CurrentState.Width = width;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetDashPattern(double[] pattern) {
			CurrentState.DashArray = pattern;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetMiterLimit(double limit) {
			CurrentState.MiterLimit = limit;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetLineJoin(System.Drawing.Drawing2D.LineJoin join) {
			CurrentState.LineJoin = join;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetLineCap(System.Drawing.Drawing2D.LineCap cap) {
			CurrentState.LineCap = cap;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetStrokeColor(Colors.IColor color) {
			CurrentState.Fill = color;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetFillColor(Colors.IColor color) {
			CurrentState.Stroke = color;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter ConcatMatrix(TransformMatrix matrix) {
			// The flip (1,0,0,-1,0,PageHeight) maps y to PageHeight - y and is its own inverse;
			// wrapping the given matrix between it and flip.Invert() expresses a bottom-up matrix
			// in the top-down coordinates State uses. Trace: a translation of +50 in y becomes y
			// -> PageHeight - (PageHeight - y + 50) = y - 50.
			TransformMatrix flip = new TransformMatrix(1, 0, 0, -1, 0, PageHeight);
			CurrentState.Transform.Multiply(flip);
			CurrentState.Transform.Multiply(matrix);
			CurrentState.Transform.Multiply(flip.Invert());
			CurrentState.Text.Matrix.OffsetX = 0;
			CurrentState.Text.Matrix.OffsetY = 0;

			// The Transform2 node captures State after the update, so replay applies the new
			// transform at this point in the sequence.
			Commands.Add(new TransformNode(State, TransformNode.NodeKind.Transform2));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter MoveTo(double x, double y) {
			// Starting a new point closes any figure that already holds points, so each subpath
			// followed by a MoveTo is closed whether or not it was closed by the caller; an empty
			// path is left alone.
			if (State.Path.PointCount > 0) {
				ClosePath();
			}

			// Only the current point is set; nothing enters the path until a LineTo or CurveTo.
			State.X = (float)x;
			State.Y = (float)(PageHeight-y);			
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter LineTo(double x, double y) {
			// Arguments are evaluated left to right, so the start uses the old current point
			// before the assignments move it to the flipped end: from (10,700) with PageHeight
			// 800, LineTo(50,20) adds a segment to (50,780).
			State.Path.AddLine(State.X, State.Y, State.X = (float)x, State.Y = (float)(PageHeight - y));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter DrawLine(double x1, double y1, double x2, double y2) {
			// The start comes from the arguments, not the current point, but the current point is
			// still moved to the flipped second end.
			State.Path.AddLine((float)x1, (float)(PageHeight-y1), State.X = (float)x2, State.Y = (float)(PageHeight-y2));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter PolyLine(params double[] coordinates) {
			// Coordinates are read as x,y pairs; with an odd count the last value is dropped by
			// integer division. Each point is flipped and becomes the current point, so after the
			// loop it is the last pair; the line does not start from the earlier current point.
			System.Drawing.PointF[] points = new System.Drawing.PointF[coordinates.Length/2];
			for (int i = 0; i < coordinates.Length/2; i++) {
				double x = coordinates[i*2];				
				double y = PageHeight-coordinates[i*2+1];
				points[i] = new System.Drawing.PointF(State.X = (float)x, State.Y = (float)y);
			}

			State.Path.AddLines(points);
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter AddRectangle(double x, double y, double width, double height) {
			// The y span flips as a whole: y to y+height becomes PageHeight-y-height to
			// PageHeight-y, so with PageHeight 800, y 100 and height 50 the rectangle covers 650
			// to 700. The current point does not move.
			State.Path.AddRectangle(new Core.Rectangle2(x, PageHeight-y-height, x+width, PageHeight-y));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter CurveTo(double x1, double y1, double x2, double y2, double x3, double y3) {
			// The curve starts at the current point, and its end becomes the new current point
			// through the same left-to-right evaluation as LineTo.
			State.Path.AddBezier(State.X, State.Y, (float)x1, (float)(PageHeight-y1), (float)x2, (float)(PageHeight-y2), State.X=(float)x3, State.Y = (float)(PageHeight-y3));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter AddEllipse(double x, double y, double width, double height) {
			// Uses the same flipped bounding box as AddRectangle.
			State.Path.AddEllipse(new Core.Rectangle2(x, PageHeight - y - height, x + width, PageHeight - y));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter AddCircle(double x, double y, double radius) {
			// The bounding box is the centre plus or minus the radius on both axes, flipped in y.
			State.Path.AddEllipse(new Core.Rectangle2(x - radius, PageHeight - y - radius, x + radius, PageHeight - y + radius));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter ClosePath() {
			State.Path.CloseFigure();
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter PaintPath(ShapeOptions options) {
			// With the Close flag set the figure is closed before the PathElement is built from
			// State.
			if ((options & ShapeOptions.Close) != 0) {
				State.Path.CloseFigure();
			}

			Commands.Add(new PathElement(State, options ^ ShapeOptions.Close));			
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter SetTextMatrix(TransformMatrix matrix) {
			// The same flip is applied on both sides of the text matrix using raw element arrays,
			// and the result replaces the text matrix rather than being combined with it.
			TransformMatrix textMatrix = new TransformMatrix(TransformMatrix.Multiply(new double[] {1, 0, 0, -1, 0, PageHeight},
				TransformMatrix.Multiply(matrix.Elements, new double[] {1, 0, 0, -1, 0, PageHeight})));
			CurrentState.Text.Matrix = textMatrix;
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter MoveTextPosition(double x, double y) {
			// Only y is flipped; the move itself is left to the base writer.
			return base.MoveTextPosition(x, PageHeight-y);
		}
		//--------------------------------------------------------------------------
		public override ContentWriter ShowText(string text) {			
			// The element is recorded before the glyph loop; each character then goes through
			// HasGlyph with true, whose result is discarded, so only the call's effect on the font
			// matters.
			Commands.Add(new TextElement(State, text, this));

			foreach (char c in text) {
				CurrentState.Text.Font.HasGlyph(c, true);
			}

			return this;
		}

		//--------------------------------------------------------------------------
		public override ContentWriter ShowText(ArrayList positions, ArrayList codes) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < codes.Count; i++) {				
				// Each entry is unboxed to int and narrowed to char, so entries must be boxed ints
				// or the unboxing throws, and values above 0xFFFF lose their upper bits.
				sb.Append((char)(int)codes[i]);
			}

			Commands.Add(new TextElement(State, sb.ToString(), this));
			return this;
		}

		//--------------------------------------------------------------------------
		public override ContentWriter DrawImage(System.Drawing.Image image, Core.Rectangle2 bounds) {
			// Top and bottom are flipped separately, and the image element takes the current
			// visibility rule from State.Owner.
			Commands.Add(new ImageElement(image, new Core.Rectangle2(bounds.Left, PageHeight-bounds.Top, bounds.Right, PageHeight-bounds.Bottom), State.Owner));
			return this;
		}
		//--------------------------------------------------------------------------
		public override ContentWriter BeginOptionalContent(Content.IVisibilityRule rule) {
			// Rules nest: the first one becomes Owner, later ones wrap the existing Owner and the
			// new rule in a two-item And group.
			if (State.Owner == null) {
				State.Owner = rule;
			} else {
				State.Owner = new Content.ClipGroup(Content.ClipGroup.ClipGroupKind.And, new Content.IVisibilityRule[] {State.Owner, rule});
			}
			return base.BeginOptionalContent(rule);
		}
		//--------------------------------------------------------------------------
		public override ContentWriter EndOptionalContent(Content.IVisibilityRule rule) {
			// Unwinds one level only when Owner is a two-item And group whose second item equals
			// rule. Trace: Begin A sets A, Begin B gives And(A,B), End B returns to A, and End A
			// finds no group, so Owner stays A.
			if (State.Owner != null && State.Owner is Content.ClipGroup) {
				Content.ClipGroup group = (Content.ClipGroup)State.Owner;
				if (group.Kind == Content.ClipGroup.ClipGroupKind.And && group.Items.Length == 2 && group.Items[1].Equals(rule)) {
					State.Owner = group.Items[0];
				}
			}
			return base.EndOptionalContent(rule);
		}
		#endregion
		//--------------------------------------------------------------------------
	}
}

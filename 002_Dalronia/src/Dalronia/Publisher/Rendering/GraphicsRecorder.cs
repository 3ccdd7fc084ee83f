/*
 * Records drawing into GraphicsGroup objects. The PathBuilder overrides grow a pending path and
 * track the last point and origin. EmitPath, DrawPath, DrawBitmap, DrawNested and DrawText each
 * add one item, tagged with the parent's current state, to activePage. Before adding,
 * EnsureCurrentPage grows a stack of groups until its depth matches the parent's savedStates, and
 * RestorePageStack folds deeper groups back into outer ones when states are restored; both mark
 * the parent dirty with DirtyFlags.Pending. CurrentPage returns current after simplifying it once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalronia.Publisher.Collections;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Graphics;
using Dalronia.Drawing;
using Dalronia.Drawing.Graphics;
using Dalronia.Text;

namespace Dalronia.Publisher.Rendering
{
	using Token = Dalronia.Publisher.Rendering.LayerKey;
	using ProcessOptions = Dalronia.BoundingBox;
	using IDrawingSurface = Dalronia.Drawing.IImageResource;
	public class GraphicsRecorder : PathBuilder
	{
		//#####################################################################
		#region Constructors

		internal GraphicsRecorder(GraphicsContext parent, Token resources)
		{
			this.parent = parent;
			this.resources=resources;
			// current starts as a group on the parent's state, and activePage stays null until the
			// first draw call.
			this.current = new GraphicsGroup(parent.State);
		}

		#endregion Constructors

		//#####################################################################
		#region Fields

		internal GraphicsGroup current;

		internal readonly GraphicsContext parent;

		#endregion Fields

		//#####################################################################
		#region Properties

		private bool simplified;
		public GraphicsGroup CurrentPage
		{
			get
			{
				// simplified is never cleared, so Simplify runs at most once per recorder, and
				// items added after that first read are never simplified.
				if (!simplified)
				{
					current = current.Simplify(parent.Host);
					simplified = true;
				}
				return current;
			}
		}

		private readonly Token resources;
		public Token Resources
		{
			get
			{
				return resources;
			}
		}

		/// <summary>
		/// The group this layer records into (the field the constructor sets); the painting code
		/// clears its canvas after swapping the layer in.
		/// </summary>
		public GraphicsGroup State
		{
			get
			{
				return current;
			}
		}

		/// <summary>
		/// Drops a path that was begun but not emitted, so drawing on a layer that was just swapped
		/// in starts with an empty path, as EmitPath leaves it.
		/// </summary>
		public void Reset()
		{
			path = new Drawing.Graphics.ClipPath<double> ();
			// NaN marks the last point and origin as unknown, as the line and curve overrides do.
			lastX = lastY = originX = originY = Double.NaN;
		}

		internal GraphicsGroup activePage;
		internal Drawing.Graphics.ClipPath<double> path = new Drawing.Graphics.ClipPath<double> ();
		private readonly Stack<GraphicsGroup> pageStack = new Stack<GraphicsGroup> ();

		public GraphicsGroup ActivePage
		{
			get
			{
				return activePage;
			}
		}

		public void RestorePageStack()
		{
			// Each step pops one level: the group being left is merged into the items of the group
			// below it, which becomes active. With pageStack holding 3 groups and savedStates at
			// 1, two merges run.
			while (pageStack.Count > parent.savedStates.Count)
			{
				GraphicsGroup oldGroup = activePage;
				activePage = pageStack.Pop ();
				
				oldGroup.MergeInto (activePage.Items, parent.Host);
				parent.dirty |= GraphicsContext.DirtyFlags.Pending;
			}
		}
		
		public void EnsureCurrentPage()
		{
			// Pending is set even when no group is created, since the caller is about to add an
			// item.
			parent.dirty |= GraphicsContext.DirtyFlags.Pending;
			if (activePage == null) 
				Utils.ReleaseReference<GraphicsGroup>(current = activePage = new GraphicsGroup(parent.GetStateAt(0)));
			// Pushes until the depths match. Starting empty with savedStates at 2, it creates
			// groups on states 0, 1 and 2, leaving the state-2 group active and the other two
			// stacked.
			while (pageStack.Count < parent.savedStates.Count) 
			{
				pageStack.Push (activePage);
				Utils.ReleaseReference (activePage = new GraphicsGroup(parent.GetStateAt (pageStack.Count)));
			}
		}

		#endregion Properties

		//#####################################################################
		#region Overriden methods
		
		public override void CubicCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			path.CubicCurveTo (x1, y1, x2, y2, x3, y3);
			// Curves and lines leave no tracked end point here, so the last point and origin
			// become NaN.
			lastX = lastY = originX = originY = Double.NaN;
		}
		
		public override void AddSvgArc(double x1, double y1, double x2, double y2, double radiusX, double radiusY, double rotation, bool largeArc, bool sweep)
		{
			path.AddSvgArc (x1, y1, x2, y2, radiusX, radiusY, rotation, largeArc, sweep);
			lastX = lastY = originX = originY = Double.NaN;
		}

		public override void SetOrigin(double x, double y)
		{
			// path gets the call first, then the base PathBuilder runs its own handling.
			path.SetOrigin(x, y);
			base.SetOrigin (x, y);
		}

		public override void MoveTo(double x, double y)
		{
			path.MoveTo(x, y);
			base.MoveTo (x, y);
		}

		public void Append(IPathVisitor<double> visitor)
		{
			path.Append(visitor);
		}

		public override void LineTo(double x1, double y1, double x2, double y2)
		{
			path.LineTo(x1, y1, x2, y2);
			lastX = lastY = originX = originY = Double.NaN;
		}
		
		public override void AddCircle(double x, double y, double radius)
		{
			path.AddCircle (x, y, radius);
			lastX = lastY = originX = originY = Double.NaN;
		}
		
		public override void AddArc(double x, double y, double radius, double startAngle, double endAngle, bool clockwise)
		{
			path.AddArc (x, y, radius, startAngle, endAngle, clockwise);
			// The end point lies on the circle at endAngle, in radians. A centre of (0,0), radius
			// 10 and endAngle π/2 give about (0,10); the origin is kept.
			lastX = x + radius * Math.Cos (endAngle);
			lastY = y + radius * Math.Sin (endAngle);
		}

		public override void AddRectangle(double x, double y, double width, double height)
		{
			path.AddRectangle (x, y, width, height);
			lastX = lastY = originX = originY = Double.NaN;
		}
		
		public override void AddRoundedRectangle(double x, double y, double radiusX, double radiusY, double startAngle, double endAngle, bool clockwise)
		{
			path.AddRoundedRectangle (x, y, radiusX, radiusY, startAngle, endAngle, clockwise);
			// Same calculation, on an ellipse with radii radiusX and radiusY.
			lastX = x + radiusX * Math.Cos (endAngle);
			lastY = y + radiusY * Math.Sin (endAngle);
		}

		public override void SetLastPoint(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			path.SetLastPoint (x1, y1, x2, y2, x3, y3);
			lastX = x3;
			lastY = y3;
		}
		
		public override void QuadraticCurveTo(double x1, double y1, double x2, double y2)
		{
			path.QuadraticCurveTo(x1, y1, x2, y2);
			// The end point of the quadratic becomes the last point.
			lastX = x2;
			lastY = y2;
		}

		public override void ResetToOrigin()
		{
			path.ResetToOrigin();
			// The last point returns to the tracked origin, which is NaN if unknown.
			lastX = originX;
			lastY = originY;
		}
		
		public override void ClosePath()
		{
			// Closing leaves the tracked points as they are.
			path.ClosePath();
		}
		#endregion Ovveriden methods

		//#####################################################################
		#region Methods

		public void DrawPath(Drawing.Graphics.ClipPath<double> shape, PenStyle style)
		{
			// An empty shape adds nothing and leaves the parent's dirty flags alone.
			if (!shape.IsEmpty)
			{
				EnsureCurrentPage ();
				// The item takes the parent's state as of this call.
				activePage.Items.Add(new PathItem(shape, style, this.parent.State));
			}
		}

		public void EmitPath(PenStyle style)
		{
			if (!path.IsEmpty)
			{
				EnsureCurrentPage ();
				activePage.Items.Add(new PathItem((ClipPath<double>)path, style, this.parent.State));
				// A fresh path replaces the emitted one, so later segments start a new path
				// instead of joining the recorded item.
				path = new Drawing.Graphics.ClipPath<double> ();
			}
		}
		public void EmitPath(PenStyle style, string label)
		{
			if (!path.IsEmpty)
			{
				EnsureCurrentPage ();
				activePage.Items.Add(new PathItem((ClipPath<double>)path, style, this.parent.State));
				// The label is set on path before the field is swapped for a new path.
				path.Label = label;
				path = new Drawing.Graphics.ClipPath<double> ();
			}
		}

		public GraphicsContext Parent
		{
			get
			{
				return parent;
			}
		}

		public void FillPath()
		{
			// FillPath, StrokePath and ClipPath differ only in the PenStyle they emit with.
			EmitPath(PenStyle.Fill);
		}

		public void StrokePath()
		{
			EmitPath(PenStyle.Stroke);
		}
		
		public void ClipPath()
		{
			EmitPath(PenStyle.Clip);
		}

		public void DrawBitmap(IDrawingSurface bitmap, ProcessOptions position)
		{
			EnsureCurrentPage ();
			// BitmapDrawOp releases this bitmap when it is disposed.
			activePage.Items.Add(new BitmapDrawOp(bitmap, position));
		}
		
		public void DrawNested(GraphicsRecorder child, ProcessOptions position)
		{
			EnsureCurrentPage ();
			// The whole child recorder is wrapped in a FormGraphic placed at position.
			activePage.Items.Add(new FormGraphic(child, position));
		}
		
		internal void DrawText(TextRange text, Matrix2 transform, PathCommandKind kind, PenStyle style)
		{
			EnsureCurrentPage ();
			// Uses the caller's transform and pen style, with the parent's current state.
			activePage.Items.Add(new TextGraphic(text, style, parent.State, kind, transform));
		}
		internal TextGraphic DrawText(TextRange text, double x, double y, PathCommandKind kind)
		{
			EnsureCurrentPage ();
			// Positions the text by a translation to (x, y) and fills it; the item is returned so
			// the caller can keep working with it.
			TextGraphic result = new TextGraphic(text, PenStyle.Fill, parent.State, kind, Matrix2.Translation (x, y));
			activePage.Items.Add(result);
			return result;
		}
		#endregion Methods
	}
}

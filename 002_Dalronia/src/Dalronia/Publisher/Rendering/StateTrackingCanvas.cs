using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Drawing;
using Dalronia.Drawing.Destinations;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Text;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Drawing.Graphics;
using GraphicsState = Dalronia.Publisher.Rendering.Graphics.GraphicsState;

namespace Dalronia.Publisher.Rendering
{
    using TextStyle = Dalronia.PathCommandKind;
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using DashArray = Dalronia.Drawing.DashPattern;
    using PathBuilder = Dalronia.Drawing.Sinks.PathBuilder;
    using ColorPalette2 = Dalronia.Publisher.Collections.ColorCollection;
    using ResourceManager = Dalronia.Publisher.Rendering.DocumentResources;
	/// <summary>
	/// Canvas used for drawing to the page description. It keeps the current
	/// graphics state with a save stack and passes path operations to the current layer.
	/// </summary>
	internal class StateTrackingCanvas : PathBuilder
	{
        #region Private variables
	    private readonly Document2 document;
        private BoundingBox                   bbox;
        private Collections.LayerCollection layers;
        private GraphicsState            state;
        private GraphicsLayer           currentLayer;
	    public bool IsCached = false;
        private readonly List<IPlacedElement>            pathElements = new List<IPlacedElement>();
        /// <summary>
        /// A value of -1 means no tolerance has been set.
        /// </summary>
        private double                          flatnessTolerance = -1;

        internal List<SavedState> SavedStates = new List<SavedState>();
	    internal StateFlags CurrentFlags;

	    private bool disposed;
        #endregion 

        #region Internal constructors
        /// <summary>
        /// Starts on the layer with the empty key. The layer collection is expected to create it on
        /// lookup.
        /// </summary>
        internal StateTrackingCanvas(Document2 document, BoundingBox bbox, GraphicsState initialState)
        {
            this.document = document;
            this.bbox = bbox;
            state = initialState;
            layers = new Collections.LayerCollection(this);
            currentLayer = layers[LayerKey.Empty];
        }

        /// <summary>
        /// This constructor leaves state, layers and the current layer null. Any drawing, state or
        /// layer member throws until they are assigned.
        /// </summary>
        public StateTrackingCanvas(Document2 document)
        {
            this.document = document;
            bbox = null;
            state = null;
            layers = null;
            currentLayer = null;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Get document object.
        /// </summary>
        public Document2 Context
        {
            get { return document; }
        }

        /// <summary>
        /// Get resources of the document.
        /// </summary>
        public virtual ResourceManager Resources
        {
            get { return document.resourceManager; }
        }
        /// <summary>
        /// Get or set bounding box for this graphics object.
        /// </summary>
        public BoundingBox BBox
        {
            get { return bbox; }
            set { bbox = value; }
        }

        /// <summary>
        /// Get list of placed elements.
        /// </summary>
        public List<IPlacedElement> PathElements
        {
            get { return pathElements; }
        }

		/// <summary>
		/// Get Current page state. 
		/// </summary>
        public GraphicsState State
		{
            get { return state; }
            internal set { state = value; }
		}

        /// <summary>
        /// Get color palette of the document.
        /// </summary>
        public ColorPalette2 Colors
        {
            get { return document.Colors; }
        }


        public LayerCollection Layers
        {
            get { return layers; }
            internal set { layers = value; }
        }
        /// <summary>
        /// Extends the bounding box by a point given in the current coordinate system.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="flatness">The distance around the point.</param>
        public void Extend(Vector point, double flatness)
        {
            // The point is mapped with the inverse matrix, and the flatness is scaled as a length
            // by that same matrix.
            var transformed = state.InverseMatrix.Transform(point);
            var r = state.inverseMatrix.TransformDistance(flatness);
            bbox.DrawLine(transformed, Vector.Undefined, r);
        }

        /// <summary>
        /// Extends the bounding box by a point given in the current coordinate system.
        /// </summary>
        /// <param name="x">The x-coordinate of the point.</param>
        /// <param name="y">The y-coordinate of the point.</param>
        /// <param name="flatness">The distance around the point.</param>
        public void Extend(double x, double y, double flatness)
        {
            var transformed = state.InverseMatrix.Transform(x, y);
            var r = state.inverseMatrix.TransformDistance(flatness);
            bbox.DrawLine(transformed, Vector.Undefined, r);
        }

        /// <summary>
        /// Get or set flatness tolerance.
        /// </summary>
        public double FlatnessTolerance { get { return flatnessTolerance; } set { flatnessTolerance = value; } }

        /// <summary>
        /// Get current layer.
        /// </summary>
        public GraphicsLayer CurrentLayer
		{
            get { return currentLayer; }
            internal set { currentLayer = value; }
		}

        #endregion
        
        #region Public methods
        /// <summary>
        /// Switches to the layer with a given key.
        /// </summary>
        /// <param name="key">Layer key.</param>
        /// <returns>Previous layer key.</returns>
        public virtual LayerKey SwapLayer(LayerKey key)
        {
            // LayerKey is checked with ReferenceEquals so that any overloaded equality is
            // bypassed.
            if (object.ReferenceEquals(key, null)) throw new ArgumentNullException();
            
            // The ZIndex of the current layer serves as its key, and that key is returned so the
            // caller can switch back.
            LayerKey colorSpace = currentLayer.ZIndex;
            currentLayer = layers[key];
            return colorSpace;
        }

        /// <summary>
        /// Switches to the layer with a given key.
        /// </summary>
        /// <param name="key">Layer key value.</param>
        /// <returns>Previous layer key.</returns>
        public LayerKey SwapLayer(double key)
        {
            return SwapLayer(LayerKey.Create(key));
        }


        /// <summary>
        /// Switches to the layer composed of the current layer key and a given key.
        /// </summary>
        /// <param name="key">Layer key.</param>
        /// <returns>Previous layer key.</returns>
        public virtual LayerKey ComposeLayer(LayerKey key)
        {
            if (object.ReferenceEquals(key, null)) throw new ArgumentNullException();

            LayerKey colorSpace = currentLayer.ZIndex;
            // The new key is built from the current key and the given key. Calling this repeatedly
            // therefore nests keys deeper each time.
            currentLayer = layers[LayerKey.Create(colorSpace, key)];
            return colorSpace;
        }

        /// <summary>
        /// Switches to the layer composed of the current layer key and a given key.
        /// </summary>
        /// <param name="key">Layer key value.</param>
        /// <returns>Previous layer key.</returns>
        public LayerKey ComposeLayer(double key)
        {
            return ComposeLayer(LayerKey.Create(key));
        }

        /// <summary>
        /// Append a rounded rectangle to the current path as a complete subpath.
        /// </summary>
        public override void RoundedRect(double x1, double y1, double x2, double y2, double rx, double ry)
        {
            currentLayer.RoundedRect(x1, y1, x2, y2, rx, ry);
        }

        /// <summary>
        /// Append an elliptical arc to the current path.
        /// </summary>
        public override void ArcTo(double x1, double y1, double x2, double y2, double rx, double ry, double rotation, bool largeArc, bool sweep)
        {
            currentLayer.ArcTo(x1, y1, x2, y2, rx, ry, rotation, largeArc, sweep);
        }

        /// <summary>
        /// Begin a new subpath by moving the current point to coordinates (x, y),
        /// omitting any connecting line segment.
        /// </summary>
        /// <param name="x">x-coordinate.</param>
        /// <param name="y">y-coordinate.</param>
        public override void MoveTo(double x, double y)
        {
            currentLayer.MoveTo(x, y);
        }


        public void MoveTo(Vector point)
        {
            MoveTo(point.X, point.Y);
        }

        /// <summary>
        /// Append a straight line segment to the current path from the
        /// current point to the point (x, y). The new current point becomes
        /// (x, y).
        /// </summary>
        /// <param name="x">x-coordinate.</param>
        /// <param name="y">y-coordinate.</param>
        public override void LineTo(double x, double y)
        {
            currentLayer.LineTo(x, y);
        }

        public void LineTo(Vector point)
        {
            LineTo(point.X, point.Y);
        }

        /// <summary>
        /// Passes a path effect to the current layer.
        /// </summary>
        /// <param name="effect">Path effect.</param>
        public void SetDashPattern(Drawing.IPathEffect<double> effect)
        {
            currentLayer.AppendPath(effect);
        }


        /// <summary>
        /// Append a rectangle to the current path as a complete subpath.
        /// </summary>
        public override void Rect(double x1, double y1, double x2, double y2)
        {
            currentLayer.Rect(x1, y1, x2, y2);
        }

        public void Rect(BoundingBox box)
        {
            Rect(box.Left, box.Bottom, box.Right, box.Top);
        }

        /// <summary>
        /// Append a circle with a given radius to the current path as a complete subpath.
        /// </summary>
        /// <param name="x">x-coordinate of the center of the circle</param>
        /// <param name="y">y-coordinate of the center of the circle</param>
        /// <param name="r">Radius.</param>
        public override void Circle(double x, double y, double r)
        {
            currentLayer.Circle(x, y, r);
        }

        public void AddCircle(Vector point, double r)
        {
            Circle(point.X, point.Y, r);
        }

        /// <summary>
        /// Append an arc with a given radius to the current path.
        /// </summary>
        /// <param name="x">x-coordinate of the center of the arc.</param>
        /// <param name="y">y-coordinate of the center of the arc.</param>
        /// <param name="r">The radius.</param>
        /// <param name="startAngle">Start angle.</param>
        /// <param name="endAngle">End angle.</param>
        /// <param name="counterClockwise">Direction of the arc.</param>
        public override void Arc(double x, double y, double r, double startAngle, double endAngle, bool counterClockwise)
        {
            currentLayer.Arc(x, y, r, startAngle, endAngle, counterClockwise);
        }

        /// <summary>
        /// Append an ellipse to the current path as a complete subpath.
        /// </summary>
        /// <param name="x">x-coordinate of the center.</param>
        /// <param name="y">y-coordinate of the center.</param>
        /// <param name="rx">Horizontal radius.</param>
        /// <param name="ry">Vertical radius.</param>
        public override void Ellipse(double x, double y, double rx, double ry)
        {
            currentLayer.Ellipse(x, y, rx, ry);
        }

        /// <summary>
        /// Append an elliptical arc to the current path.
        /// </summary>
        /// <param name="x">x-coordinate of the center.</param>
        /// <param name="y">y-coordinate of the center.</param>
        /// <param name="rx">Horizontal radius.</param>
        /// <param name="ry">Vertical radius.</param>
        /// <param name="startAngle">Start angle.</param>
        /// <param name="endAngle">End angle.</param>
        /// <param name="counterClockwise">Direction of the arc.</param>
        public override void EllipticArc(double x, double y, double rx, double ry, double startAngle, double endAngle, bool counterClockwise)
        {
            currentLayer.EllipticArc(x, y, rx, ry, startAngle, endAngle, counterClockwise);
        }

        /// <summary>
        /// Append a cubic Bezier curve to the current path. The curve shall extend
        /// from the current point to the point (x3, y3), using (x1, y1) and
        /// (x2, y2) as the Bezier control points.
        /// </summary>
        /// <param name="x1">x-coordinate of the first control point</param>
        /// <param name="y1">y-coordinate of the first control point</param>
        /// <param name="x2">x-coordinate of the second control point</param>
        /// <param name="y2">y-coordinate of the second control point</param>
        /// <param name="x3">x-coordinate of the end point</param>
        /// <param name="y3">y-coordinate of the end point</param>
        public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            currentLayer.CurveTo(x1, y1, x2, y2, x3, y3);
        }

        public void AddCubic(Vector p1, Vector p2, Vector p3)
        {
            CurveTo(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
        }

        public override void QuadTo(double x1, double y1, double x2, double y2)
        {
            currentLayer.QuadTo(x1, y1, x2, y2);
        }

        public void QuadraticTo(Vector p1, Vector p2)
        {
            QuadTo(p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Close the current subpath by appending a straight line segment from the
        /// current point to the starting point of the subpath. This operator
        /// terminates the current subpath. Appending another segment to the current
        /// path begins a new subpath.
        /// </summary>
        public override void ClosePath()
        {
            currentLayer.ClosePath();
        }

        /// <summary>
        /// End current path without filling or stroking it.
        /// </summary>
        public override void EndPath()
        {
            currentLayer.EndPath();
        }

        /// <summary>
        /// Performs a given path painting operation.
        /// </summary>
        public virtual void PaintPath(PaintMode mode)
        {
            // A stroke width at or below 1e-6 is treated as hairline, and the outline part of the
            // mode is removed. This happens only when a stroke is set.
            if (State.stroke != null && State.StrokeWidth <= 1e-6)
            {
                // On some devices when line width equals to 0, it not draws, and on some devices it draws line with in width 1.
                // Don't draw anything in hair mode.
                mode &= ~PaintMode.Stroke;
            }
            currentLayer.FlushPath(mode);
        }

        /// <summary>
        /// Fills the current path with the current non stroking color.
        /// </summary>
        public void FillPath()
        {
            PaintPath(PaintMode.Fill);
        }

        /// <summary>
        /// Strokes the current path.
        /// </summary>
        public void StrokePath()
        {
            PaintPath(PaintMode.Stroke);
        }

        /// <summary>
        /// Fills and strokes the current path.
        /// </summary>
        public void FillAndStrokePath()
        {
            PaintPath(PaintMode.StrokeAndFill);
        }


        #endregion

        #region Layer drawing members

        public override double MaxX
        {
            get { return currentLayer.MaxX; }
            set { currentLayer.MaxX = value; }
        }

        public override double MaxY
        {
            get { return currentLayer.MaxY; }
            set { currentLayer.MaxY = value; }
        }

        public override double MinX
        {
            get { return currentLayer.MinX; }
            set { currentLayer.MinX = value; }
        }

        public override double MinY
        {
            get { return currentLayer.MinY; }
            set { currentLayer.MinY = value; }
        }

        public virtual void DrawImage(IImageResource image, BoundingBox bounds)
        {
            currentLayer.DrawImage(image, bounds);
        }

        public virtual void DrawImageStream(Stream stream, BoundingBox bounds)
        {
            currentLayer.DrawImageFromStream(stream, bounds);
        }

        public virtual void DrawLayer(GraphicsLayer layer, BoundingBox bounds)
        {
            currentLayer.DrawLayer(layer, bounds);
        }

        /// <summary>
        /// Draws each layer of the other canvas into a layer keyed by the current key combined with
        /// that layer's key. The original layer is restored after the loop.
        /// </summary>
        public virtual void DrawCanvasLayers(StateTrackingCanvas canvas, BoundingBox bounds)
        {
            var previousKey = currentLayer.ZIndex;
            foreach(var layer in canvas.layers)
            {
                // currentLayer changes on every pass, so the prefix is always taken from
                // previousKey.
                SwapLayer(LayerKey.Create(previousKey, layer.ZIndex));
                currentLayer.DrawLayer(layer, bounds);
            }
            SwapLayer(previousKey);
        }


        #endregion Layer drawing members


        #region Text
        public virtual void DrawText(TextRange text, AffineMatrix transform, TextStyle style, PaintMode mode)
        {
            currentLayer.DrawText(text, transform, style, mode);
        }

        /// <summary>
        /// Paints string and returns the painted text element.
        /// </summary>
        /// <param name="text">String to draw.</param>
        /// <param name="x">x-coordinate of the position.</param>
        /// <param name="y">y-coordinate of the position.</param>
        /// <param name="style">Text state.</param>
        /// <returns>The painted text element.</returns>
        public virtual TextElement DrawText(TextRange text, double x, double y, TextStyle style)
        {
            return currentLayer.DrawText(text, x, y, style);
        }
        #endregion

        #region Target properties

        public virtual void SetFillColor(ColorValue color)
        {
            state.FillColor = color;
        }

        public virtual void SetFillColor(Colors color)
        {
            state.FillColor = Colors[color];
        }

        public virtual void SetStrokeColor(ColorValue color)
        {
            state.StrokeColor = color;
        }

        public virtual void SetStrokeColor(Colors color)
        {
            state.StrokeColor = Colors[color];
        }

        public virtual void SetLineWidth(double width)
        {
            state.StrokeWidth = width;
        }

        /// <summary>
        /// The array is wrapped in a DashArray and stored in the state. It takes effect on later
        /// paints.
        /// </summary>
        public virtual void SetDashArray(params double[] dashes)
        {
            SetDashArray(new DashArray(dashes));
        }

        public virtual void SetDashArray(DashArray dashStyle)
        {
            state.DashPattern = dashStyle;
        }

        /// <summary>
        /// Despite the name, this method sets the line join.
        /// </summary>
        public virtual void SetLineCap(LineJoin2 lineJoin)
        {
            state.LineJoin = lineJoin;
        }

        /// <summary>
        /// Despite the name, this method sets the line cap.
        /// </summary>
        public virtual void SetLineJoin(LineCap2 lineCap)
        {
            state.LineCap = lineCap;
        }

        public virtual void SetMiterLimit(double miterLimit)
        {
            state.MiterLimit = miterLimit;
        }

        public virtual void ConcatTransform(AffineMatrix transform)
        {
            if (!AffineMatrix.IsIdentity(transform))
            {
                // A transform change after a pending or clip change opens a new stack level, so
                // restoring that level undoes the transform and the clip together. Otherwise the
                // flag is only added to the current level.
                if ((CurrentFlags & (StateFlags.Pending | StateFlags.Clip)) != 0)
                {
                    PushState();
                    CurrentFlags = StateFlags.TransformChanged;
                }
                else
                    CurrentFlags |= StateFlags.TransformChanged;

                // Both matrices are multiplied by the same transform in the same order. A null
                // matrix is treated as identity, so the first transform is taken as given.
                state.inverseMatrix = state.inverseMatrix != null ? state.inverseMatrix.Multiply(transform) : transform;
                state.matrix = state.matrix != null ? state.matrix.Multiply(transform) : transform;
            }
        }
        #endregion

        #region Graphics state save stack

        /// <summary>
        /// Saves a graphics state.
        /// </summary>
        /// <returns>Token of the saved state.</returns>
        public virtual int Save()
        {
            PushState();
            // The new level starts with no flags, so the first transform or clip after Save is
            // added without another push.
            CurrentFlags = StateFlags.None;
            return SavedStates.Count - 1;
        }

        /// <summary>
        /// Restores graphics states to a specified state.
        /// </summary>
        /// <param name="token">Token of the state to restore.</param>
        public virtual void RestoreTo(int token)
        {
            while (SavedStates.Count > token) PopState();
        }
		#endregion

		/// <summary>
		/// Append the current path to the current clipping path by intersecting the current clipping path with the current path. 
		/// </summary>
		public virtual void IntersectClip()
		{
			// The current path is taken as the clip and replaced with a fresh empty path, so it is
			// consumed instead of being painted later. An empty path is left in place and nothing
			// is clipped.
			if (!currentLayer.currentPath.IsEmpty)
			{
			    var clipPath = currentLayer.currentPath;
			    currentLayer.currentPath = new ClipPath<double>();
                IntersectClip(clipPath);
			}
		}

		public virtual void IntersectClip(ClipPath<double> clipPath)
		{
			if (clipPath == null) throw new ArgumentNullException("clipPath");
			// An empty clip path changes neither the flags nor the stack.
			if (!clipPath.IsEmpty)
			{
				// Same rule as ConcatTransform: a clip after a pending or clip change at this
				// level pushes a new level. Two clips in a row therefore sit on separate levels
				// and can be restored one at a time.
				if ((CurrentFlags & (StateFlags.Pending | StateFlags.Clip)) != 0)
				{
					PushState();
					CurrentFlags = StateFlags.Clip;
				}
				else
					CurrentFlags |= StateFlags.Clip;
				// The clip is applied to the stroke and fill patterns by reference, so the state
				// may end up holding new pattern objects.
				Dalronia.Drawing.Graphics.ClipRegion.Intersect(ref state.strokePattern, clipPath);
				Dalronia.Drawing.Graphics.ClipRegion.Intersect(ref state.fillPattern, clipPath);
			}
		}

		/// <summary>
		/// With a filter, pushes a state and combines the filter into both stroke and fill content.
		/// The returned value is the depth to pass to RestoreDepth. Example: with 3 saved states
		/// this returns 3, and the count becomes 4. Without a filter nothing is pushed and the
		/// current count is returned, so RestoreDepth with it pops nothing.
		/// </summary>
		public virtual int BeginOptionalContent(IVisibilityFilter filter)
		{
			if (filter != null)
			{
				PushState();
				CurrentFlags = StateFlags.None;
				state.strokeContent = document.OptionalContent.CombineOr(state.strokeContent, filter);
				state.fillContent = document.OptionalContent.CombineOr(state.fillContent, filter);
				return SavedStates.Count - 1;
			}
			return SavedStates.Count;
		}

		public virtual void RestoreDepth(int depth)
		{
			while (SavedStates.Count > depth) 
				PopState();
		}

		#region Private Methods

		public int SaveDepth
		{
            get { return SavedStates.Count; }
		}

        /// <summary>
        /// Pushes the live state object onto the stack and continues with a clone, so later edits
        /// never touch the saved entry. The current CurrentFlags are saved with it and come back on
        /// pop.
        /// </summary>
        private void PushState()
        {
            var copy = state.Clone();
            SavedStates.Add(new SavedState(state, CurrentFlags));
            state = copy;
        }

        /// <summary>
        /// Indexes below the count return saved states. An index equal to the count returns the
        /// live state. Anything higher throws.
        /// </summary>
        internal GraphicsState GetStateAt(int index)
        {
            if (index < SavedStates.Count)
                return SavedStates[index].State;
            if (index == SavedStates.Count)
                return state;
            throw new ArgumentOutOfRangeException("index");
        }

		/// <summary>
		/// Releases the fill and stroke of the state being dropped, then reinstates the saved state
		/// object and its flags. Every layer unwinds its groups after each pop, so group nesting
		/// follows the save stack. Throws when the stack is empty.
		/// </summary>
		public void PopState()
        {
            Utils.Release(ref state.fill);
            Utils.Release(ref state.stroke);
            SavedState saved = SavedStates[SavedStates.Count - 1];
            SavedStates.RemoveAt(SavedStates.Count - 1);
            state = saved.State;
            CurrentFlags = saved.Flags;
		    foreach (var layer in layers)
		        layer.UnwindGroups();
        }

		#endregion

        /// <summary>
        /// Holds a state together with the flags that were current when it was pushed.
        /// </summary>
        internal struct SavedState
        {
            internal GraphicsState State;
            internal StateFlags Flags;
            public SavedState(GraphicsState state, StateFlags flags)
            {
                this.State = state;
                this.Flags = flags;
            }
        }

        /// <summary>
        /// Flags record what changed at the current stack level, and they decide whether the next
        /// transform or clip needs its own level.
        /// </summary>
        [Flags]
        internal enum StateFlags
        {
            None = 0,
            Pending = 0x1,
            TransformChanged = 0x8,
            Clip = 0x10,
        }

        /// <summary>
        /// Pops every saved state so each popped state's fill and stroke are released. It then
        /// disposes each layer's current group and clears its group references. Later calls do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                while (SavedStates.Count > 0) PopState();
                foreach (var layer in layers)
                {
                    layer.currentGroup.Dispose();
                    layer.currentGroup = null;
                    layer.activeGroup = null;
                }
            }
        }
    }
}

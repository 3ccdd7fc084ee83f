/*
 * Records vector drawing for a publishing host by sending path commands to the GraphicsRecorder
 * currently selected from a collection keyed by layer tokens, while keeping a stack of graphics
 * states. SwapCurrent and ComposeCurrent change the target recorder and return the old key so
 * callers can switch back, and DrawSubContext relies on this to replay another context's recorders
 * under combined keys. Colour, line, transform, clip and visibility calls edit the live state.
 * ConcatMatrix, IntersectClip, SaveState and AddClip first push a clone when needed, and
 * RestoreDepth, RestoreTo, PopState and Dispose unwind that stack.
 */
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using System;
using System.Collections.Generic;

namespace Dalronia.Publisher.Rendering
{
    using Token = Dalronia.Publisher.Rendering.LayerKey;
    using ProcessOptions = Dalronia.BoundingBox;
    using ResourceSet = Dalronia.Publisher.ElementPublisher;
    using IDrawingSurface = Dalronia.Drawing.IImageResource;
    using IVisibilityRule = Dalronia.Drawing.OptionalContent.IVisibilityFilter;
    /// <summary>
    /// Overrides the PathBuilder path members so that each call is forwarded to the recorder held
    /// in current.
    /// </summary>
    public class GraphicsContext : Dalronia.Drawing.PathBuilder
    {
        private readonly PublishingContext host;
        private ProcessOptions bounds = null;
        /// <summary>
        /// Maps layer tokens to recorders; it is enumerated when unwinding the stack, when
        /// disposing and when another context is replayed through DrawSubContext.
        /// </summary>
        private Dalronia.Publisher.Collections.ZIndexCollection elements;
        private Dalronia.Publisher.Graphics.GraphicsState state;
        /// <summary>
        /// Receives every forwarded path, text and image command, so switching it changes which
        /// layer the following calls write into.
        /// </summary>
        private GraphicsRecorder current;
        public bool enabled = false;
        /// <summary>
        /// Records what the live state level has changed since its last push; ConcatMatrix and
        /// IntersectClip read it to decide whether a change needs a new saved level.
        /// </summary>
        internal GraphicsContext.DirtyFlags dirty = GraphicsContext.DirtyFlags.None;
        private readonly List<Dalronia.Drawing.Layout.IPositioned> pendingOps = new List<Dalronia.Drawing.Layout.IPositioned>();
        /// <summary>
        /// Used as a stack: the last entry is the most recent save, and its Count is the depth
        /// returned by SaveState and AddClip and accepted by RestoreDepth and RestoreTo.
        /// </summary>
        internal List<GraphicsContext.SavedState> savedStates = new List<GraphicsContext.SavedState>();
        internal GraphicsContext(PublishingContext host, ProcessOptions bounds, Dalronia.Publisher.Graphics.GraphicsState initialState)
        {
            this.host = host;
            this.bounds = bounds;
            this.state = initialState;
            this.elements = new Dalronia.Publisher.Collections.ZIndexCollection(this);
            // Selects the recorder stored under Token.Empty, so drawing goes to that layer until
            // SwapCurrent or ComposeCurrent picks another.
            this.current = this.elements[Token.Empty];
        }
        /// <summary>
        /// Leaves bounds, state, elements and current null, so path, state and stack calls
        /// dereference null until these are assigned.
        /// </summary>
        public GraphicsContext(PublishingContext host)
        {
            this.host = host;
            this.bounds = null;
            this.state = null;
            this.elements = null;
            this.current = null;
        }
        public PublishingContext Host
        {
            get   { return this.host; }
        }
        public virtual ResourceSet Resources
        {
            get   { return host.resourceManager; }
        }
        public ProcessOptions Bounds
        {
            get   { return bounds; }
            set   { bounds = value; }
        }
        public List<Dalronia.Drawing.Layout.IPositioned> PendingOps
        {
            get   { return pendingOps; }
        }
        public Dalronia.Publisher.Graphics.GraphicsState State
        {
            get   { return state; }
            internal set   { state = value; }
        }
        public Dalronia.Publisher.Collections.ColorCollection Colors
        {
            get   { return host.Colors; }
        }
        public Dalronia.Publisher.Collections.ZIndexCollection Elements
        {
            get   { return elements; }
            internal set   { elements = value; }
        }
        public void DrawCircle(PointD center, double radius)
        {
            // The centre is mapped through EndArrow2 and the radius through EndArrow's distance
            // transform, then the circle is drawn into bounds rather than into the current
            // recorder; both state and bounds must be non-null.
            PointD point = state.EndArrow2.Transform(center);
            double length = state.EndArrow.TransformDistance(radius);
            this.bounds.DrawCircle(point, PointD.Zero, length);
        }
        public void DrawCircle(double x, double y, double radius)
        {
            PointD point = state.EndArrow2.Transform(x, y);
            double length = state.EndArrow.TransformDistance(radius);
            this.bounds.DrawCircle(point, PointD.Zero, length);
        }
        public GraphicsRecorder Current
        {
            get   { return current; }
            internal set   { current = value; }
        }
        /// <summary>
        /// Returns the key of the recorder being left, so SwapCurrent(previous) later returns to
        /// it; a null key throws before current changes.
        /// </summary>
        public virtual Token SwapCurrent(Token key)
        {
            if (object.ReferenceEquals(key, null)) throw new ArgumentNullException();
            Token previous = this.current.Resources;
            this.current = this.elements[key];
            return previous;
        }
        public Token SwapCurrent(double key)
        {
            return this.SwapCurrent(Token.Create(key));
        }
        /// <summary>
        /// Picks the recorder keyed by Token.Create(previous, key), nesting the new key under the
        /// current one; for example, from the Token.Empty recorder, ComposeCurrent(k) selects
        /// Create(Empty, k) and returns Empty.
        /// </summary>
        public virtual Token ComposeCurrent(Token key)
        {
            if (object.ReferenceEquals(key, null)) throw new ArgumentNullException();
            Token previous = this.current.Resources;
            this.current = this.elements[Token.Create(previous, key)];
            return previous;
        }
        public Token ComposeCurrent(double key)
        {
            return this.ComposeCurrent(Token.Create(key));
        }
        public override void CubicCurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            current.CubicCurveTo(x1, y1, x2, y2, x3, y3);
        }
        public override void AddSvgArc(double x0, double y0, double rx, double ry, double x, double y, double rotation, bool largeArc, bool sweep)
        {
            current.AddSvgArc(x0, y0, rx, ry, x, y, rotation, largeArc, sweep);
        }
        public override void SetOrigin(double x, double y)
        {
            current.SetOrigin(x, y);
        }
        public void MoveTo(PointD point)
        {
            SetOrigin(point.X, point.Y);
        }
        public override void MoveTo(double x, double y)
        {
            current.MoveTo(x, y);
        }
        public void LineTo(PointD point)
        {
            MoveTo(point.X, point.Y);
        }
        public void AddPath(IPathVisitor<double> visitor)
        {
            current.Append(visitor);
        }
        public override void LineTo(double x1, double y1, double x2, double y2)
        {
            current.LineTo(x1, y1, x2, y2);
        }
        public void AddRectangle(ProcessOptions box)
        {
            this.LineTo(box.Left, box.Bottom, box.Right, box.Top);
        }
        public override void AddCircle(double x, double y, double radius)
        {
            current.AddCircle(x, y, radius);
        }
        public void AddCircle(PointD center, double radius)
        {
            this.AddCircle(center.X, center.Y, radius);
        }
        public override void AddArc(double x, double y, double radius, double startAngle, double endAngle, bool clockwise)
        {
            current.AddArc(x, y, radius, startAngle, endAngle, clockwise);
        }
        public override void AddRectangle(double x, double y, double width, double height)
        {
            current.AddRectangle(x, y, width, height);
        }
        public override void AddRoundedRectangle(double x, double y, double width, double height, double startAngle, double endAngle, bool clockwise)
        {
            current.AddRoundedRectangle(x, y, width, height, startAngle, endAngle, clockwise);
        }
        public override void SetLastPoint(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            current.SetLastPoint(x1, y1, x2, y2, x3, y3);
        }
        public void CubicTo(PointD p1, PointD p2, PointD p3)
        {
            this.SetLastPoint(p1.X, p1.Y, p2.X, p2.Y, p3.X, p3.Y);
        }
        public override void QuadraticCurveTo(double x1, double y1, double x2, double y2)
        {
            current.QuadraticCurveTo(x1, y1, x2, y2);
        }
        public void QuadTo(PointD p1, PointD p2)
        {
            this.QuadraticCurveTo(p1.X, p1.Y, p2.X, p2.Y);
        }
        public override void ResetToOrigin()
        {
            current.ResetToOrigin();
        }
        public override void ClosePath()
        {
            current.ClosePath();
        }
        /// <summary>
        /// Passes the style to the current recorder's EmitPath; FillPath, StrokePath and
        /// FillEvenOdd call it with Fill, Stroke and EvenOdd.
        /// </summary>
        public virtual void SetFillMode(Dalronia.Drawing.PenStyle style)
        {
            current.EmitPath(style);
        }
        public void FillPath()
        {
            SetFillMode(Dalronia.Drawing.PenStyle.Fill);
        }
        public void StrokePath()
        {
            SetFillMode(Dalronia.Drawing.PenStyle.Stroke);
        }
        public void FillEvenOdd()
        {
            SetFillMode(Dalronia.Drawing.PenStyle.EvenOdd);
        }
        /// <summary>
        /// These position properties read and write the selected recorder, so their values change
        /// whenever current is swapped.
        /// </summary>
        public override double LastX
        {
            get   { return current.LastX; }
            set   { current.LastX = value; }
        }
        public override double LastY
        {
            get   { return current.LastY; }
            set   { current.LastY = value; }
        }
        public override double OriginX
        {
            get   { return current.OriginX; }
            set   { current.OriginX = value; }
        }
        public override double OriginY
        {
            get   { return current.OriginY; }
            set   { current.OriginY = value; }
        }
        public virtual void DrawShape(IDrawingSurface surface, ProcessOptions options)
        {
            current.DrawBitmap(surface, options);
        }
        public virtual void DrawChild(GraphicsRecorder child, ProcessOptions options)
        {
            current.DrawNested(child, options);
        }
        public virtual void DrawSubContext(GraphicsContext other, ProcessOptions options)
        {
            // Each recorder of the other context is replayed under a key combining this context's
            // current key with that recorder's key, and the original key is selected again at the
            // end; if other has no recorders, only the final swap runs.
            Token saved = current.Resources;
            foreach (GraphicsRecorder recorder in other.elements)
            {
                this.SwapCurrent(Token.Create(saved, recorder.Resources));
                current.DrawNested(recorder, options);
            }
            this.SwapCurrent(saved);
        }
        internal virtual void DrawText(Dalronia.Text.TextRange text, Dalronia.Drawing.Matrix2 matrix, PathCommandKind kind, Dalronia.Drawing.PenStyle style)
        {
            current.DrawText(text, matrix, kind, style);
        }
        internal virtual Dalronia.Publisher.Graphics.TextGraphic DrawText(Dalronia.Text.TextRange text, double x, double y, PathCommandKind kind)
        {
            return current.DrawText(text, x, y, kind);
        }
        /// <summary>
        /// The colour and line setters edit only the live state object, so a later PopState that
        /// removes this level discards their changes.
        /// </summary>
        public virtual void SetFillColor(ColorValue color)
        {
            state.FillColor = color;
        }
        public virtual void SetFillColor(Dalronia.Drawing.Colors.Colors color)
        {
            // Named colours are looked up through the host's colour collection before being
            // stored.
            state.FillColor = this.Colors[color];
        }
        public virtual void SetStrokeColor(ColorValue color)
        {
            state.StrokeColor = color;
        }
        public virtual void SetStrokeColor(Dalronia.Drawing.Colors.Colors color)
        {
            state.StrokeColor = this.Colors[color];
        }
        public virtual void SetLineWidth(double width)
        {
            state.StrokeWidth = width;
        }
        public virtual void SetDash(params double[] dashes)
        {
            this.SetDash(new DashPattern(dashes));
        }
        public virtual void SetDash(DashPattern dashStyle)
        {
            state.StrokeDash = dashStyle;
        }
        public virtual void SetLineCap(Dalronia.Drawing.LineJoin2 join)
        {
            state.StrokeJoin = join;
        }
        public virtual void SetLineJoin(LineCap2 cap)
        {
            state.StrokeCap = cap;
        }
        public virtual void SetMiterLimit(double miterLimit)
        {
            state.MiterLimit = miterLimit;
        }
        public virtual void ConcatMatrix(Matrix2 matrix)
        {
            // An identity matrix changes nothing and sets no flag. If Pending or Clip is set, a
            // new level is pushed and dirty becomes MatrixChanged alone; otherwise the flag is
            // added in place. Trace: after a clip, dirty is Clip, so ConcatMatrix pushes; a second
            // ConcatMatrix then finds no Pending or Clip and does not push again.
            if (!Matrix2.IsIdentity(matrix))
            {
                if ((dirty & (GraphicsContext.DirtyFlags.Pending | GraphicsContext.DirtyFlags.Clip)) != 0)
                {
                    PushState();
                    dirty = GraphicsContext.DirtyFlags.MatrixChanged;
                }
                else
                {
                    dirty |= GraphicsContext.DirtyFlags.MatrixChanged;
                }
                // Both transforms are multiplied by the same matrix so they stay in step.
                state.EndArrow = state.EndArrow.Multiply(matrix);
                state.StartArrow = state.StartArrow.Multiply(matrix);
            }
        }
        /// <summary>
        /// Returns the depth to restore to later: with two saved entries it pushes a third and
        /// returns 2, and RestoreDepth(2) pops exactly that entry, bringing back the state that was
        /// live at the call.
        /// </summary>
        public virtual int SaveState()
        {
            PushState();
            dirty = GraphicsContext.DirtyFlags.None;
            return savedStates.Count - 1;
        }
        public virtual void RestoreDepth(int depth)
        {
            // A depth equal to or above Count pops nothing.
            while (savedStates.Count > depth)
            {
                PopState();
            }
        }
        public virtual void IntersectClip()
        {
            // Moves the recorder's accumulated path into the clip and gives the recorder a fresh
            // empty path; an empty path leaves both the recorder and the state unchanged.
            if (!current.path.IsEmpty)
            {
                Dalronia.Drawing.Graphics.ClipPath<double> clipPath = current.path;
                current.path = new Dalronia.Drawing.Graphics.ClipPath<double>();
                IntersectClip(clipPath);
            }
        }
        public virtual void IntersectClip(Dalronia.Drawing.Graphics.ClipPath<double> clipPath)
        {
            // A null path throws, while an empty path is accepted and ignored.
            if (object.ReferenceEquals(clipPath, null)) throw new System.ArgumentNullException("clipPath");
            if (!clipPath.IsEmpty)
            {
                // From a clean level the first clip adds Clip in place; a second clip then finds
                // Clip set and pushes, so each later clip gets its own saved level and can be
                // undone separately.
                if ((dirty & (GraphicsContext.DirtyFlags.Pending | GraphicsContext.DirtyFlags.Clip)) != 0)
                {
                    PushState();
                    dirty = GraphicsContext.DirtyFlags.Clip;
                }
                else
                {
                    dirty |= GraphicsContext.DirtyFlags.Clip;
                }
                // Both clip shapes are narrowed through ref so the state's own fields are
                // replaced.
                Dalronia.Drawing.Graphics.ClipRegion.Intersect(ref state.EndArrowShape, clipPath);
                Dalronia.Drawing.Graphics.ClipRegion.Intersect(ref state.StartArrowShape, clipPath);
            }
        }
        /// <summary>
        /// For a null rule nothing is pushed and the current Count is returned, so RestoreTo with
        /// that value is a no-op. Otherwise, with three saved entries it pushes a fourth, combines
        /// the rule into both decorations and returns 3.
        /// </summary>
        public virtual int AddClip(IVisibilityRule rule)
        {
            if (rule != null)
            {
                PushState();
                dirty = GraphicsContext.DirtyFlags.None;
                state.EndDecoration = host.Selections.Combine(new IVisibilityRule[] { state.EndDecoration, rule });
                state.StartDecoration = host.Selections.Combine(new IVisibilityRule[] { state.StartDecoration, rule });
                return savedStates.Count - 1;
            }
            return savedStates.Count;
        }
        public virtual void RestoreTo(int depth)
        {
            while (savedStates.Count > depth)
            {
                PopState();
            }
        }
        public int SaveDepth
        {
            get   { return savedStates.Count; }
        }
        /// <summary>
        /// The clone is taken before the save so the stored entry keeps the original object
        /// unchanged and later edits go only to the copy.
        /// </summary>
        private void PushState()
        {
            Dalronia.Publisher.Graphics.GraphicsState copy = state.Clone();
            savedStates.Add(new GraphicsContext.SavedState(state, dirty));
            state = copy;
        }
        /// <summary>
        /// Indexes 0 to Count-1 return saved states, index Count returns the live state, and
        /// anything larger throws.
        /// </summary>
        internal Dalronia.Publisher.Graphics.GraphicsState GetStateAt(int index)
        {
            if (index < savedStates.Count)
            {
                return savedStates[index].state;
            }
            if (index == savedStates.Count)
            {
                return state;
            }
            throw new ArgumentOutOfRangeException("index");
        }
        public void PopState()
        {
            // The fill and stroke options of the state being discarded are handed to
            // ReleaseIfUnshared before the saved state replaces it.
            Utils.ReleaseIfUnshared<Dalronia.Publisher.Graphics.FillOptions>(state.FillStyle);
            Utils.ReleaseIfUnshared<Dalronia.Publisher.Graphics.StrokeOptions>(state.StrokeStyle);
            // With no saved entries, indexing at -1 throws, so PopState needs a matching earlier
            // push.
            GraphicsContext.SavedState saved = savedStates[savedStates.Count - 1];
            savedStates.RemoveAt(savedStates.Count - 1);
            state = saved.state;
            dirty = saved.dirty;
            // Every recorder is told to restore its page stack, keeping them in step with the
            // popped graphics state.
            foreach (GraphicsRecorder recorder in elements)
            {
                recorder.RestorePageStack();
            }
        }
        private bool disposed = false;
        public void Dispose()
        {
            // The flag makes a repeated Dispose do nothing; all saved levels are popped first so
            // their styles are released before the recorders are torn down.
            if (!disposed)
            {
                disposed = true;
                while (savedStates.Count > 0)
                {
                    PopState();
                }
                foreach (GraphicsRecorder recorder in elements)
                {
                    // Each recorder's current object is disposed and its references cleared, so
                    // the recorders cannot be drawn into afterwards.
                    recorder.current.Dispose();
                    recorder.current = null;
                    recorder.activePage = null;
                }
            }
        }
        /// <summary>
        /// Pairs a saved graphics state with the dirty flags of that level so PopState can restore
        /// both together.
        /// </summary>
        internal struct SavedState
        {
            internal Dalronia.Publisher.Graphics.GraphicsState state;
            internal Dalronia.Publisher.Rendering.GraphicsContext.DirtyFlags dirty;
            public SavedState(Dalronia.Publisher.Graphics.GraphicsState state, Dalronia.Publisher.Rendering.GraphicsContext.DirtyFlags dirty)
            {
                this.state = state;
                this.dirty = dirty;
            }
        }
        /// <summary>
        /// Flags are combined with bitwise operations; ConcatMatrix sets MatrixChanged,
        /// IntersectClip sets Clip, and pushes through SaveState or AddClip reset them to None.
        /// </summary>
        [Flags]
        internal enum DirtyFlags
        {
            None = 0,
            Pending = 1,
            MatrixChanged = 8,
            Clip = 16
        }
    }
}

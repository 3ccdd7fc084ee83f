using System;
using Dalronia.Drawing.Rendering;
using Color = Dalronia.Drawing.Colors.ColorValue;

namespace Dalronia.Publisher.Graphics {
	using IVisibilityRule = Dalronia.Drawing.OptionalContent.IVisibilityFilter;
	using Canvas = Dalronia.Publisher.Rendering.GraphicsContext;
	/// <summary>
	/// Represented abstraction using as stroking/filling brush/pen state into graphics state stack.
	/// Also allows access to stroking/filling color objects.
	/// </summary>
	public class GraphicsState : ICloneable<GraphicsState>, System.ICloneable {
		internal FillOptions FillStyle;
		internal StrokeOptions StrokeStyle;
		internal Drawing.Matrix2 StartArrow;
		internal Drawing.Matrix2 EndArrow;
		internal Drawing.Graphics.ClipRegion StartArrowShape;
		internal Drawing.Graphics.ClipRegion EndArrowShape;
		internal IVisibilityRule StartDecoration;
		internal IVisibilityRule EndDecoration;
		internal Canvas pattern;

		internal GraphicsState() {
			FillStyle = new FillOptions();
			StrokeStyle = new StrokeOptions();
		}

		internal GraphicsState(FillOptions fillStyle, StrokeOptions strokeStyle) {
			this.FillStyle = fillStyle;
			this.StrokeStyle = strokeStyle;
		}

		/// <summary>
		/// Gets or sets a pattern for the drawing.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> can not be null.</exception>
		public Canvas Pattern {
			get { return pattern; }
			set {
				if (ReferenceEquals(value, null))
					throw new ArgumentNullException("value");

				// Assigning the same instance again does nothing.
				if (!ReferenceEquals(pattern, value)) {
					Utils.ReleaseReference(pattern = value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a filling color of the graphics.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> can not be null.</exception>
		public Color FillColor {
			get { return FillStyle.FillColor; }
			set {
				if (ReferenceEquals(value, null))
					throw new ArgumentNullException("value");
				// Copy on write: a style with a nonzero reference count is shared with other
				// states, so it is cloned before changing so those states keep their value.
				if (!Utils.Equals<Color>(FillStyle.FillColor, value)) {
					if (FillStyle.RefCount != 0)
						FillStyle = FillStyle.Clone();
					Utils.ReleaseReference(FillStyle.FillColor = value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a stroking color of the graphics.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="value"/> can not be null.</exception>
		public Color StrokeColor {
			get { return StrokeStyle.color; }
			set {
				if (ReferenceEquals(value, null))
					throw new ArgumentNullException("value");
				if (!Utils.Equals<Color>(StrokeStyle.color, value)) {
					if (StrokeStyle.RefCount != 0)
						StrokeStyle = StrokeStyle.Clone();
					Utils.ReleaseReference(StrokeStyle.color = value);
				}
			}
		}

		public Drawing.DashPattern StrokeDash {
			get { return StrokeStyle.dashStyle; }
			set {
				if (!Utils.Equals<Drawing.DashPattern>(StrokeStyle.dashStyle, value)) {
					if (StrokeStyle.RefCount != 0)
						StrokeStyle = StrokeStyle.Clone();
					StrokeStyle.dashStyle = value;
				}
			}
		}

		public Drawing.LineCap2 StrokeCap {
			get { return StrokeStyle.Cap; }
			set {
				if (value != StrokeStyle.Cap) {
					if (StrokeStyle.RefCount != 0)
						StrokeStyle = StrokeStyle.Clone();
					StrokeStyle.Cap = value;
				}
			}
		}

		public Drawing.LineJoin2 StrokeJoin {
			get { return StrokeStyle.Join; }
			set {
				if (value != StrokeStyle.Join) {
					if (StrokeStyle.RefCount != 0)
						StrokeStyle = StrokeStyle.Clone();
					StrokeStyle.Join = value;
				}
			}
		}

		public Double StrokeWidth {
			get { return StrokeStyle.width; }
			set {
				// Written as a negated comparison so NaN is rejected as well as negative widths.
				if (!(value >= 0)) throw new ArgumentOutOfRangeException("value");
				if (value != StrokeStyle.width) {
					if (StrokeStyle.RefCount != 0) StrokeStyle = StrokeStyle.Clone();
					StrokeStyle.width = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the miter limit, in points. When the line-join style is mitered and two lines meet at an acute angle, 
		/// the corner can be very long. The miter limit puts an upper bound on the length of the corner. If a corner exceeds 
		/// the miter limit, it is truncated.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"/>
		public Double MiterLimit {
			get { return StrokeStyle.miterLimit; }
			set {
				// The accepted range is 1 to 20 inclusive; NaN fails the check too.
				if (!(value >= 1 && value <= 20)) throw new ArgumentOutOfRangeException("value");
				if (value != StrokeStyle.miterLimit) {
					if (StrokeStyle.RefCount != 0)
						StrokeStyle = StrokeStyle.Clone();
					StrokeStyle.miterLimit = value;
				}
			}
		}

		public Drawing.Matrix2 StartArrow2 {
			get { return StartArrow; }
		}

		public Drawing.Matrix2 EndArrow2 {
			get { return EndArrow; }
		}

		public Drawing.Graphics.ClipRegion StartArrowShape2 {
			get { return StartArrowShape; }
		}

		public Drawing.Graphics.ClipRegion EndArrowShape2 {
			get { return EndArrowShape; }
		}

		public IVisibilityRule StartDecoration2 {
			get { return StartDecoration; }
		}

		public IVisibilityRule EndDecoration2 {
			get { return EndDecoration; }
		}

		/// <summary>
		/// The copy gets its own stroke and fill styles; the start arrow, start arrow shape and
		/// start decoration are reset to identity, an empty region and null, while the end side is
		/// carried over.
		/// </summary>
		public GraphicsState Clone() {
			GraphicsState clone = new GraphicsState();
			clone.StrokeStyle = Utils.Clone<StrokeOptions>(StrokeStyle);
			clone.FillStyle = Utils.Clone<FillOptions>(FillStyle);
			clone.StartArrow = Drawing.Matrix2.Identity;
			clone.EndArrow = EndArrow;
			clone.StartArrowShape = Drawing.Graphics.ClipRegion.NullRegion();
			clone.EndArrowShape = Utils.Clone<Drawing.Graphics.ClipRegion>(EndArrowShape);
			clone.StartDecoration = null;
			clone.EndDecoration = EndDecoration;
			return clone;
		}

		object System.ICloneable.Clone() {
			return Clone();
		}
	}
}

/*
 * ElementFrame is a text element that holds drawing state: outline, fill, clip, bounds, path data
 * and eight optional numeric slots. Load fills this state once per instance. ResolveValue then
 * answers shape variables from it, such as slot values, geometry entries, bounds measures and
 * style flags. PathShape fixes the drawing sequence: Begin, Load, ComputeBounds, the renderer's
 * apply and draw steps, End. Subclasses override LoadGeometry to build PathData and ComputeBounds
 * to hand their box to the renderer. ReportScale logs one scale per instance from the Divisor of
 * the outermost frame in a run of directly nested frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalronia.Shapes.Attributes;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;

namespace Dalronia.Layout.TextPaths {
	class ElementFrame : TextElement {
		protected internal OutlineStyle Outline;
		protected internal GradientFill Fill;
		protected internal ShapeStyle Clip;

		protected internal PathText Arrow;
		protected internal ListAttribute PathData;

		protected bool loaded;
		
		/// <summary>
		/// Eight slots filled by Load from a list attribute; a slot left null reads as 0 in
		/// ResolveValue.
		/// </summary>
		protected internal double?[] Values = new double?[] { null, null, null, null, null, null, null, null };
		
		protected internal PositionAttribute Anchor;
		protected internal Rectangle2 Bounds;
		protected internal ListAttribute Marks;

		public double Spacing = double.NaN;

        public double Padding = double.NaN;

		private ListAttribute geometry = new ListAttribute();

		public ListAttribute Geometry {
			get { return geometry; }
			set { geometry = value; }
		}

        /// <summary>
        /// Indexes of Geometry entries being evaluated right now, used by ResolveValue to stop an
        /// entry from resolving through itself.
        /// </summary>
        public Stack<int> ActiveReferences = new Stack<int>();
		
		public ElementFrame(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) {
			Fill = new GradientFill();
			Outline = new OutlineStyle();
			Clip = new ShapeStyle();
		}

        /// <summary>
        /// Climbs while the current frame's parent is also a frame, so it stops at the top of the
        /// unbroken chain. For frame A inside frame B inside a non-frame node, it returns B. It
        /// returns the frame itself when the parent is not a frame, so the result is never null.
        /// </summary>
        private static ElementFrame FindOuterFrame(ElementFrame frame){
	        XmlNode node = frame;
			for (; node != null && !(node is ElementFrame && !(node.Parent is ElementFrame)); node = node.Parent) {}
			return node as ElementFrame;
		}

		private bool scaleReported = false;
		internal int Divisor = 0;

		/// <summary>
		/// Runs only in the first render phase and only once per instance, because the flag is
		/// never cleared here. A Divisor of 4 logs a scale of 0.25, and a Divisor of 0 logs 0
		/// instead of dividing.
		/// </summary>
		protected void ReportScale(RenderContext renderer) {
			if (renderer.Phase == RenderPhase.First && !scaleReported) {
				scaleReported = true;
				int divisor = FindOuterFrame(this).Divisor;
				renderer.Log.SetScale(divisor == 0 ? 0 : 1.0/divisor);
			}
		}

		#region CompositeFactory

		public static TextElement Create(ElementContext context, XmlNode node, ParseContext parseContext) { return new ElementFrame(context, node, parseContext); }

		internal static ElementFrame Create(ElementContext context, XmlNode node, ParseContext parseContext, string name, bool flag) { return new ElementFrame(context, node, parseContext); }

		#endregion

		#region Shape Members

		protected double GetRadius(LengthAttribute radius, RenderContext renderer) { return radius.GetLength(LengthUnit.Point, renderer, Drawing.Dimension.Axis.R); }

		public virtual void Load(RenderContext renderer) {
			// Later calls return at once, so the state read the first time stays for every later
			// render.
			if (loaded) { return; }
			PositionAttribute size, position;
			// Position and size give a box from the position to position plus size. Position alone
			// gives a 1000 by 1000 point box. Size alone gives a box at the origin. With neither,
			// Bounds keeps whatever it held.
			if ((position = Attributes.Get(1113) as PositionAttribute) != null) {
				if ((size = this.Attributes.Get(1115) as PositionAttribute) != null) {
					Bounds = new Rectangle2(position.GetXLength(renderer), position.GetYLength(renderer), position.GetXLength(renderer) + size.GetWidthLength(renderer), position.GetYLength(renderer) + size.GetHeightLength(renderer));
				} else {
					Bounds = new Rectangle2(position.GetXLength(renderer), position.GetYLength(renderer), position.GetXLength(renderer) + 1000, position.GetYLength(renderer) + 1000);
				}
			} else if ((size = Attributes.Get(1115) as PositionAttribute) != null) {
				Bounds = new Rectangle2(0, 0, size.GetWidthLength(renderer), size.GetHeightLength(renderer));
			}
			
            // Load "useableble" values
			ListAttribute valueList = Attributes.Get(61) as ListAttribute;
			if (valueList != null) {
				for (int i = 0; i < valueList.Items.Count; ++i) {
					Values[i] = valueList[i].GetLength(LengthUnit.None, renderer, Drawing.Dimension.Axis.R);
				}
			}

			// The flag is set before the sub-loads, so any call back into Load while they run
			// returns immediately.
			loaded = true;

			if (Outline != null) {
				Outline.Load(renderer, this);
			}

			LoadGeometry(renderer);

			if (Fill != null) {
				Fill.Load(renderer, this);
			}
			
			if (Clip != null) {
				Clip.Load(renderer, this);
			}

			// The ?? keeps an Arrow that is already set and only looks up the linked element when
			// Arrow is null.
			Arrow = Arrow ?? FindLinked(117446019) as PathText;

			if (Arrow != null) {
				Arrow.Load(renderer);
			}
		}

		protected virtual void LoadGeometry(RenderContext renderer) {
			// A linked element supplies Anchor, PathData and Marks. This element's own attribute
			// supplies PathData only when the link gave none.
			TextElement linked = FindLinked(117444484);
			if(linked != null) {
				Anchor = linked.Attributes.Get(3041) as PositionAttribute;
				PathData = linked.Attributes.Get(5854) as ListAttribute;
				Marks = linked.Attributes.Get(5470) as ListAttribute;
			}
			PathData = PathData ?? (Attributes.Get(3972) as ListAttribute);
		}

		#endregion

		public virtual void Draw(RenderContext renderer) {
		}

	    /// <summary>
	    /// Returns the nearest ElementFrame at or above node, or null if no ancestor is a frame.
	    /// </summary>
	    public static ElementFrame FindShape(XmlNode node) {
			ElementFrame frame = null;
			for (; node != null && (frame = node as ElementFrame) == null; node = node.Parent) {}
			return frame;
		}

		/// <summary>
		/// Bounds measures are converted from points through a factor for the X axis, whatever axis
		/// is passed. Value and Geometry results use the axis argument instead. Cases with no
		/// matching index, and kinds not listed, fall through to NaN.
		/// </summary>
		public double ResolveValue(ShapeVariable variable, LengthUnit unit, LengthContext context, object axis) {
	        double scale = context.GetFactor(LengthUnit.Point, unit, Drawing.Dimension.Axis.X);
	        double relativeScale = context.GetFactor(LengthUnit.Point, LengthUnit.Relative, Drawing.Dimension.Axis.X);
			switch (variable.Kind) {
				case VariableKind.Value:
					return (Values[variable.Index] ?? 0) * context.GetFactor(LengthUnit.None, unit, axis);
				case VariableKind.Geometry:
					// Returns NaN for a missing entry and for an entry already on the stack. For
					// example, if entry 2 refers to entry 2, the inner lookup returns NaN instead
					// of recursing without end.
					if(ActiveReferences.Contains(variable.Index) || Geometry.Items.Count <= variable.Index) { return double.NaN; }
					ActiveReferences.Push(variable.Index);
					double result = Geometry[variable.Index].GetLength(LengthUnit.None, context, axis) * context.GetFactor(LengthUnit.None, unit, axis);
					ActiveReferences.Pop();
					return result;
				case VariableKind.ItemWidth:		// item_width
					return Bounds.Width * scale;
				case VariableKind.ItemHeight:		// item_height
					return Bounds.Height * scale;
				case VariableKind.ItemX:		// item_x
					// Horizontal centre of the box: for Left 10 and Width 40 this gives 30, before
					// scaling.
					return (Bounds.Left + 0.5*Bounds.Width) * scale;
				case VariableKind.ItemY:		// item_y
					return (Bounds.Right + 0.5 * Bounds.Height) * scale;
				case VariableKind.ItemOffsetX:		// item_ofs_x
					return Anchor.X.GetLength(unit, context, axis);
				case VariableKind.ItemOffsetY:		// item_ofs_y
					return Anchor.Y.GetLength(unit, context, axis);
				case VariableKind.HasOutline:
					// Reports 1 or 0 so the flag can be used in numeric expressions.
					return Outline != null && Outline.IsVisible ? 1 : 0;
				case VariableKind.HasFill:
					return Fill != null && Fill.IsVisible ? 1 : 0;
				case VariableKind.OutlineWidth:
					return Outline.Width * context.GetFactor(LengthUnit.Point, LengthUnit.Pixel, axis);
				case VariableKind.Spacing:
					return Spacing * context.GetFactor(LengthUnit.Point, LengthUnit.Pixel, axis);
				case VariableKind.Padding:
					return Padding * context.GetFactor(LengthUnit.Point, LengthUnit.Pixel, axis);
				case VariableKind.RelativeWidth:		// relative width
					return Bounds.Width * relativeScale;
				case VariableKind.RelativeHeight:		// relative height
					return Bounds.Height * relativeScale;
				case VariableKind.HalfRelativeWidth:		// relative width / 2
					return Bounds.Width * relativeScale / 2;
				case VariableKind.HalfRelativeHeight:		// relative height / 2
					return Bounds.Height * relativeScale / 2;
				case VariableKind.Previous:		// prev_x / prev_y
					if (variable.Index == 0) { return Bounds.Left * scale; } else if(variable.Index == 1) { return Bounds.Right * scale; }
					break;
				case VariableKind.PreviousEnd:		// prev_x2 / prev_y2
					if(variable.Index == 0) { return (Bounds.Left + Bounds.Width) * scale; } else if(variable.Index == 1) { return (Bounds.Right + Bounds.Height) * scale; }
					break;
				case VariableKind.PreviousCenter:		// prev_hcenter / prev_vcenter
					if(variable.Index == 0) { return (Bounds.Left + 0.5 * Bounds.Width) * scale; } else if(variable.Index == 1) { return (Bounds.Right + 0.5 * Bounds.Height) * scale; }
					break;
			}
			return double.NaN;
		}
	}

	class PathShape : ElementFrame {
		public PathShape(ElementContext context, XmlNode node, ParseContext parseContext) : base(context, node, parseContext) { }
		/// <summary>
		/// Empty on purpose for this branch, so the base lookup of a linked element and of the path
		/// attribute does not happen. Subclasses build PathData themselves.
		/// </summary>
		protected override void LoadGeometry(RenderContext renderer) {}
		public override void Draw(RenderContext renderer) {
			renderer.Begin(this);
			Load(renderer);
			ComputeBounds(renderer);
            renderer.ApplyTransform();
            renderer.ApplyStyle();
            renderer.ApplyClip();
            renderer.ApplyFill();
            renderer.ApplyStroke();
            renderer.DrawPath();
            renderer.DrawMarks();
            renderer.DrawArrow();
            renderer.DrawLabels();
            
			renderer.End(this);
		    ReportScale(renderer);
		}
		/// <summary>
		/// Every concrete subclass must override this, because the base version throws.
		/// </summary>
		protected virtual void ComputeBounds(RenderContext renderer) { throw new InvalidOperationException(); }
		/// <summary>
		/// Runs Load and ComputeBounds between Begin and End, the same as Draw. It reads
		/// renderer.Bounds before End and draws nothing.
		/// </summary>
		public virtual Rectangle2 GetBounds(RenderContext renderer) {
			renderer.Begin(this);
			Load(renderer);

            ComputeBounds(renderer);
			Rectangle2 bounds = renderer.Bounds;
			renderer.End(this);
			return bounds;
		}
	}
}

/*
 * Works out once, in Initialize, the marker's size, its view-to-bounds transform under
 * preserveAspectRatio, its reference point and its orient angle, all from the element's
 * attributes. Each result is kept in a field. Accept reuses those fields for whatever vertex
 * segment holds: it rotates and shifts the marker onto that vertex, clips to the placed bounds and
 * has the visitor render the children.
 */
using Dalronia.Drawing;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.PathFlattening;
using System;

namespace Dalronia.Xml.Svg.Elements
{
	using ISvgVisitor = Dalronia.Xml.Svg.RenderContext;
	using ISvgElement = Dalronia.Xml.Svg.XmlElementNode;
	using SvgElementContext = Dalronia.Xml.QualifiedName;
	using SvgNode = Dalronia.Xml.IXmlNode;
	using SvgDocumentContext = Dalronia.Xml.XmlTree;
	using BoxSize = Dalronia.BoundingBox;
	/// <summary>
	/// Draws one marker at a path vertex. Initialize must run before Accept, and segment must be set
	/// before Accept, which reads its point and its OutLength and InLength angles.
	/// </summary>
	internal class AnimationElement : ISvgElement
	{
		/// <summary>
		/// Chooses which segment angle Accept uses when no orient angle is set: the outgoing angle
		/// at Start, the incoming angle at End, and their average at Middle.
		/// </summary>
		public enum Type
		{
			Start,
			Middle,
			End
		}
		/// <summary>
		/// Maps view coordinates into bounds; set by Initialize.
		/// </summary>
		private Dalronia.Drawing.Matrix2 transform;
		/// <summary>
		/// The reference point after this.transform, in bounds coordinates.
		/// </summary>
		private double refX;
		private double refY;
		/// <summary>
		/// Orient in radians, or NaN when the orient attribute is not a LengthAttribute; NaN makes
		/// Accept follow the path angles.
		/// </summary>
		private double orient;
		/// <summary>
		/// The marker box from the origin, markerWidth by markerHeight, each times scale.
		/// </summary>
		private BoxSize bounds;
		public PathSegment segment;
		internal AnimationElement(SvgElementContext context, SvgNode node, SvgDocumentContext document) : base(context, node, document)
		{
		}
		internal static ISvgElement CreateElement(SvgElementContext context, SvgNode node, SvgDocumentContext document)
		{
			return new Dalronia.Xml.Svg.Elements.AnimationElement(context, node, document);
		}
		public void Initialize(ISvgVisitor visitor)
		{
			double scale = 1.0;
			// When MarkerUnits has Type 1, scale is the current element's stroke width divided by
			// the length visitor.GetLength3 returns; otherwise the marker size is used unscaled.
			if (Attributes[visitor.names.MarkerUnits].Type == 1)
			{
				scale = ((Dalronia.Xml.Attributes.LengthAttribute)visitor.CurrentElement.Attributes[visitor.names.StrokeWidth]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Radius) / visitor.GetLength3(Dalronia.Xml.Attributes.AttributeKind.None, Dalronia.Xml.Attributes.AttributeKind.Absolute2, Dalronia.Drawing.UnitResolverBase.LengthProperty.Radius);
			}
			double width = ((Dalronia.Xml.Attributes.LengthAttribute)Attributes[visitor.names.MarkerWidth]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Width);
			double height = ((Dalronia.Xml.Attributes.LengthAttribute)Attributes[visitor.names.MarkerHeight]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Height);
			this.bounds = new BoxSize(0.0, 0.0, width * scale, height * scale);
			double viewX;
			double viewY;
			double viewWidth;
			double viewHeight;
			Dalronia.Xml.Attributes.ListAttribute viewBox = (Dalronia.Xml.Attributes.ListAttribute)Attributes[visitor.names.ViewBox];
			// Without a viewBox the view is the bounds box from the origin, so both scale ratios
			// below come out as 1.
			if (viewBox == null)
			{
				viewX = (viewY = 0.0);
				viewWidth = this.bounds.Width;
				viewHeight = this.bounds.Height;
			}
			else
			{
				// The viewBox items are read in order as x, y, width and height.
				viewX = ((Dalronia.Xml.Attributes.NumberAttribute)viewBox.Items[0]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.X);
				viewY = ((Dalronia.Xml.Attributes.NumberAttribute)viewBox.Items[1]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Y);
				viewWidth = ((Dalronia.Xml.Attributes.NumberAttribute)viewBox.Items[2]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Width);
				viewHeight = ((Dalronia.Xml.Attributes.NumberAttribute)viewBox.Items[3]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Height);
			}
			Dalronia.Xml.Attributes.ListAttribute aspectRatio = (Dalronia.Xml.Attributes.ListAttribute)Attributes[visitor.names.PreserveAspectRatio];
			// Type 1 on the alignment item scales each axis on its own, mapping the view exactly
			// onto bounds. The switch below has no case for 1, so this matrix is kept.
			if (aspectRatio.Items[1].Type == 1)
			{
				this.transform = new Dalronia.Drawing.Matrix2(this.bounds.Width / viewWidth, 0.0, 0.0, this.bounds.Height / viewHeight, this.bounds.Left - viewX * this.bounds.Width / viewWidth, this.bounds.Bottom - viewY * this.bounds.Height / viewHeight);
			}
			double fit;
			// Type 11 on the third item picks the smaller ratio, so the whole view fits inside
			// bounds; any other value picks the larger ratio, so the view covers them. Example:
			// bounds of 10 by 10 and a view of 20 by 40 give ratios 0.5 and 0.25, so fit is 0.25
			// or 0.5.
			if (aspectRatio.Items[2].Type == 11)
			{
				fit = System.Math.Min(this.bounds.Width / viewWidth, this.bounds.Height / viewHeight);
			}
			else
			{
				fit = System.Math.Max(this.bounds.Width / viewWidth, this.bounds.Height / viewHeight);
			}
			// Each case scales uniformly by fit and chooses a translation. Horizontally, the
			// view's left edge goes to bounds.Left, its centre to the bounds centre, or its right
			// edge to bounds.Right. Vertically, its y start goes to bounds.Bottom, its centre to
			// the centre, or its y end to bounds.Top. Example: case 2 with view x 5 and fit 0.5
			// gives an x offset of bounds.Left - 2.5.
			switch (aspectRatio.Items[1].Type)
			{
			case 10:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Right - fit * (viewX + viewWidth), this.bounds.Top - fit * (viewY + viewHeight));
				break;
			case 7:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Right - fit * (viewX + viewWidth), this.bounds.Bottom + this.bounds.Height / 2.0 - fit * (viewY + viewHeight / 2.0));
				break;
			case 4:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Right - fit * (viewX + viewWidth), this.bounds.Bottom - fit * viewY);
				break;
			case 9:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Left + this.bounds.Width / 2.0 - fit * (viewX + viewWidth / 2.0), this.bounds.Top - fit * (viewY + viewHeight));
				break;
			case 6:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Left + this.bounds.Width / 2.0 - fit * (viewX + viewWidth / 2.0), this.bounds.Bottom + this.bounds.Height / 2.0 - fit * (viewY + viewHeight / 2.0));
				break;
			case 3:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Left + this.bounds.Width / 2.0 - fit * (viewX + viewWidth / 2.0), this.bounds.Bottom - fit * viewY);
				break;
			case 8:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Left - fit * viewX, this.bounds.Top - fit * (viewY + viewHeight));
				break;
			case 5:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Left - fit * viewX, this.bounds.Bottom + this.bounds.Height / 2.0 - fit * (viewY + viewHeight / 2.0));
				break;
			case 2:
				this.transform = new Dalronia.Drawing.Matrix2(fit, 0.0, 0.0, fit, this.bounds.Left - fit * viewX, this.bounds.Bottom - fit * viewY);
				break;
			}
			// refX and refY are read as view coordinates and moved through this.transform, so
			// Accept can pin that point to the vertex.
			this.refX = ((Dalronia.Xml.Attributes.LengthAttribute)Attributes[visitor.names.RefX]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.X);
			this.refY = ((Dalronia.Xml.Attributes.LengthAttribute)Attributes[visitor.names.RefY]).GetLength(Dalronia.Xml.Attributes.AttributeKind.Absolute2, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Y);
			this.transform.Transform(ref this.refX, ref this.refY);
			Dalronia.Xml.Attributes.LengthAttribute orientAttribute = Attributes[visitor.names.Orient] as Dalronia.Xml.Attributes.LengthAttribute;
			if (orientAttribute != null)
			{
				// orient is resolved in radians; any value that is not a LengthAttribute leaves
				// NaN.
				this.orient = orientAttribute.GetLength(Dalronia.Xml.Attributes.AttributeKind.Radian, visitor, Dalronia.Drawing.UnitResolverBase.LengthProperty.Auto);
				return;
			}
			this.orient = double.NaN;
		}
		public void Accept(ISvgVisitor visitor, Dalronia.Xml.Svg.Elements.AnimationElement.Type type)
		{
			visitor.Begin(this);
			// Negating NaN still gives NaN, so the path angles are used only when orient was not a
			// length.
			double angle = -this.orient;
			if (double.IsNaN(angle))
			{
				switch (type)
				{
				case Dalronia.Xml.Svg.Elements.AnimationElement.Type.Start:
					angle = this.segment.OutLength.Value;
					break;
				case Dalronia.Xml.Svg.Elements.AnimationElement.Type.Middle:
					// Example: out 3.0 and in -3.0 average to 0 but differ by 6, which is more
					// than π, so the angle becomes π, the direction between them on their near
					// side.
					angle = (this.segment.OutLength.Value + this.segment.InLength.Value) / 2.0;
					// When the two angles differ by more than π, the averaged angle is turned by π.
					if (System.Math.Abs(this.segment.OutLength.Value - this.segment.InLength.Value) > 3.141592653589793)
					{
						angle += 3.141592653589793;
					}
					break;
				case Dalronia.Xml.Svg.Elements.AnimationElement.Type.End:
					angle = this.segment.InLength.Value;
					break;
				}
			}
			// placement combines a rotation by angle about the vertex with a shift by the vertex
			// minus the transformed reference point. The reference point lands on the vertex, and
			// the marker turns around it.
			Dalronia.Drawing.Matrix2 placement = Dalronia.Drawing.Matrix2.CreateRotation(angle, this.segment.Point.X, this.segment.Point.Y).Multiply(new Dalronia.Drawing.Matrix2(1.0, 0.0, 0.0, 1.0, this.segment.Point.X - this.refX, this.segment.Point.Y - this.refY));
			// The clip is the axis-aligned box around the placed bounds, so a rotated marker is
			// clipped to that box, not to its exact outline.
			visitor.IntersectClip(placement.Transform(this.bounds).BBox);
			// Appends placement combined with the view transform, the same pair applied to the
			// reference point, so children drawn in view coordinates land on the vertex.
			visitor.AppendTransform(placement.Multiply(this.transform));
			visitor.RenderChildren();
			visitor.End(this);
		}
	}
}

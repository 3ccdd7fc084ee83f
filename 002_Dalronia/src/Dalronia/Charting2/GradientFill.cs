/*
 * Reads gradient fill settings from a shape element and later sets the canvas fill to either a
 * flat color or an axial shading. Load fills the inherited ElementStyle properties from a child
 * element, with some values falling back to attributes on the element itself. Set reads those
 * properties back. When ZOrder is 1, CreateGradientColor maps a unit box onto the renderer's
 * current box and rotates it by the angle kept in StrokeWidthValue. It then lets AddGradientStops
 * turn the stop list in DashArrayRef, which it extends in place, into stops on a stitching
 * function.
 */
namespace Dalronia.Charting2 {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.XPath;
    
    internal class GradientFill : ElementStyle {
        /// <summary>
        /// Attributes inside the child element are read only when that child exists. Without it,
        /// ZOrder, opacity, both colors, the stop list and focus keep whatever values they already
        /// held.
        /// </summary>
        public override void Load(ShapeRenderer renderer, ElementBase element) {
            ElementBase fillElement;
            this.VisibleFlag = ElementStyle.ReadFlag((fillElement = element.FindChild(117442541)), 3777);
            bool? visible = this.VisibleFlag;
            // The element's own flag is used only when the child gave null, so an explicit false
            // from the child is kept.
            this.VisibleFlag = (visible.HasValue ? visible : ElementStyle.ReadFlag(element, 2034));
            this.EnabledFlag = ElementStyle.ReadFlag(element.FindChild(117444484), 2047);
            if (fillElement != null) {
                this.ZOrder = ElementStyle.ReadIntAttribute(fillElement, 5695);
                this.OpacityValue = ElementStyle.ReadNumberAttribute(fillElement, 3815);
                this.StrokeColorValue = ElementStyle.ReadColorAttribute(fillElement, 940);
                this.FillColorValue = ElementStyle.ReadColorAttribute(fillElement, 941);
                this.DashArrayRef = fillElement.Attributes.Get(956) as Dalronia.Xml.Attributes.ListAttribute;
                this.FocusValue = ElementStyle.ReadNumberAttribute(fillElement, 2155);
                // This attribute is read as an angle and stored in StrokeWidthValue.
                // CreateGradientColor passes it to Math.Cos and Math.Sin, so it is used there as
                // radians, and a negative value reverses the stop order.
                Dalronia.Xml.Attributes.LengthAttribute angleAttribute = fillElement.Attributes.Get(174) as Dalronia.Xml.Attributes.LengthAttribute;
                if (angleAttribute != null) {
                    this.StrokeWidthValue = new double?(angleAttribute.GetLength(Dalronia.Xml.Attributes.AttributeKind.Angle, renderer, Dalronia.Drawing.ViewportBase.Reference.Angle));
                }
            }
            // This runs whether or not the child exists, so the element-level color fills in for a
            // missing child attribute.
            this.StrokeColorValue = this.StrokeColorValue ?? ElementStyle.ReadColorAttribute(element, 2031);
        }
        
        /// <summary>
        /// Returns true when the fill is handled, including Skip mode where the canvas is left
        /// untouched. Returns false, with nothing set, when the style is not rendered.
        /// </summary>
        public bool Set(ShapeRenderer renderer, Dalronia.Publisher.Rendering.StateTrackingCanvas canvas) {
            if (renderer.Mode == ShapeRenderer.RenderMode2.Skip) {
                return true;
            }
            if (!this.IsRendered) {
                return false;
            }
            // The flat fill uses the stroke color, not FillColor, scaled by Opacity.
            Dalronia.Drawing.Colors.ColorValue color = StrokeColor.WithOpacity(this.Opacity);
            int? zOrder = this.ZOrder;
            // Only an explicit ZOrder of 1 switches to the gradient; null or any other value keeps
            // the flat color.
            if (((zOrder.GetValueOrDefault() == 1) && zOrder.HasValue)) {
                color = this.CreateGradientColor(renderer);
            }
            canvas.SetFillColor(color);
            return true;
        }
        
        private Dalronia.Drawing.Colors.ColorValue CreateGradientColor(ShapeRenderer renderer) {
            BoundingBox box = renderer.TransformBox(renderer.CurrentBox);
            // Maps the square from (-0.5, -0.5) to (0.5, 0.5) onto the device box, so the shading
            // is built in unit coordinates.
            Dalronia.Drawing.AffineMatrix mapping = Dalronia.Drawing.AffineMatrix.FromRect(new BoundingBox(-0.5, -0.5, 0.5, 0.5), box);
            Dalronia.Drawing.AffineMatrix rotation = Dalronia.Drawing.AffineMatrix.Rotation(-this.StrokeWidth, 0, 0);
            Dalronia.Drawing.AffineMatrix shadingMatrix = mapping.Multiply(rotation);
            double cos = System.Math.Cos(this.StrokeWidth);
            double sin = System.Math.Sin(this.StrokeWidth);
            // Worked example for angle 0: cos is 1 and sin is 0, so radius is about 0.7071. The
            // cosine of the constant is also about 0.7071, giving start (0.5, -0.5) and end (0.5,
            // 0.5), two corners of the unit square. The inverse rotation is the identity at angle
            // 0.
            double radius = ((System.Math.Abs(cos) + System.Math.Abs(sin)) / System.Math.Sqrt(2));
            Point2 startPoint = rotation.Invert().Transform(new Point2((radius * System.Math.Cos((-0.7853981633974483 + this.StrokeWidth))), (radius * System.Math.Sin((-0.7853981633974483 + this.StrokeWidth)))));
            Point2 endPoint = rotation.Invert().Transform(new Point2((radius * System.Math.Cos((0.7853981633974483 + this.StrokeWidth))), (radius * System.Math.Sin((0.7853981633974483 + this.StrokeWidth)))));
            Dalronia.Drawing.Colors.ColorTriple start = new Dalronia.Drawing.Colors.ColorTriple(startPoint);
            Dalronia.Drawing.Colors.ColorTriple end = new Dalronia.Drawing.Colors.ColorTriple(endPoint);
            // The stop list starts null; AddGradientStops supplies the stops afterward.
            Dalronia.Drawing.Colors.StitchingFunction function = new Dalronia.Drawing.Colors.StitchingFunction(start, end, Dalronia.Drawing.Colors.ColorValue2.ShadingKind.Axial, (System.Collections.Generic.IEnumerable<Dalronia.Drawing.Colors.ColorStop>)null, shadingMatrix);
            double focus = this.Focus;
            bool reversed = false;
            double? angle = this.StrokeWidthValue;
            // A negative angle and a negative focus each toggle the reversal, so both together
            // cancel out. Example: focus -0.3 becomes 0.7 and toggles reversed.
            if ((angle.GetValueOrDefault() < 0) && angle.HasValue) {
                reversed = true;
            }
            if (focus < 0) {
                focus = (1 + focus);
                reversed = !reversed;
            }
            if (this.DashArrayRef == null) {
                this.DashArrayRef = new Dalronia.Xml.Attributes.ListAttribute();
            }
            // The list is read as (number, color) pairs. This puts offset 0 with StrokeColor at
            // the front and offset 1 with FillColor at the end, around any stops the element
            // supplied.
            this.DashArrayRef.Items.Insert(0, new Dalronia.Xml.Attributes.NumberAttribute(0.0));
            this.DashArrayRef.Items.Insert(1, new Dalronia.Xml.Attributes.ColorAttribute(this.StrokeColor, null));
            this.DashArrayRef.Items.Add(new Dalronia.Xml.Attributes.NumberAttribute(1.0));
            this.DashArrayRef.Items.Add(new Dalronia.Xml.Attributes.ColorAttribute(this.FillColor, null));
            this.AddGradientStops(function, focus, reversed, this.DashArrayRef, renderer);
            Dalronia.Drawing.Colors.ColorValue2 shading = new Dalronia.Drawing.Colors.ColorValue2(function, 1);
            // The box is passed through the current graphics state matrix, and IdentityColor
            // returns each color unchanged.
            return shading.CreateColor(renderer.Context.State.Matrix.Transform((Shape)box), new Dalronia.Drawing.Colors.ColorValue2.ColorMapper(IdentityColor));
        }
        
        /// <summary>
        /// Each pair gives a position, mirrored when reversed, then scaled to position times (1 -
        /// focus). A non-zero focus also adds a mirrored stop at 1 - position times focus. Example
        /// with focus 0.5 and stops 0:A and 1:B: offset 0 gets A, 1 gets A, and 0.5 gets B twice,
        /// giving stops 0:A, 0.5:B, 1:A.
        /// </summary>
        private void AddGradientStops(Dalronia.Drawing.Colors.StitchingFunction function, double focus, bool reversed, Dalronia.Xml.Attributes.ListAttribute stops, ShapeRenderer renderer) {
            // A focus of 1 would press every primary offset to 0, so it is treated as focus 0 with
            // the order flipped.
            if ((focus == 1)) {
                focus = 0;
                reversed = !reversed;
            }
            Dalronia.Collections.TagMap<double, System.Collections.Generic.List<Dalronia.Drawing.Colors.ColorValue>> colorsByOffset = new Dalronia.Collections.TagMap<double, System.Collections.Generic.List<Dalronia.Drawing.Colors.ColorValue>>();
            double offset;
            double position;
            // Integer division pairs the items, so an odd trailing item is ignored.
            for (int index = 0; (index < (stops.Items.Count / 2)); index++) {
                System.Collections.Generic.List<Dalronia.Drawing.Colors.ColorValue> colors;
                // Even indexes must hold NumberAttribute values, and odd indexes ColorAttribute
                // values, for the casts below to give non-null results.
                Dalronia.Xml.Attributes.NumberAttribute number = (stops[(2 * index)] as Dalronia.Xml.Attributes.NumberAttribute);
                // F-kind numbers are scaled by a value the renderer resolves; other kinds are read
                // as plain lengths.
                if ((number.Kind == Dalronia.Xml.Attributes.AttributeKind.F)) {
                    position = (number.Number * renderer.ResolveAttributeValue(Dalronia.Xml.Attributes.AttributeKind.F, Dalronia.Xml.Attributes.AttributeKind.None, Dalronia.Drawing.ViewportBase.Reference.R));
                }
                else {
                    position = number.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 1d);
                }
                if (reversed) {
                    position = (1 - position);
                }
                offset = (position * (1 - focus));
                // Stops landing on the same offset share one list, so several colors can collect
                // at a single offset.
                if (!colorsByOffset.TryGetValue(offset, out colors)) {
                    colorsByOffset.Add(offset, colors = new System.Collections.Generic.List<Dalronia.Drawing.Colors.ColorValue>());
                }
                else {
                    colors = colorsByOffset[offset];
                }
                colors.Add((stops.Items[((2 * index) + 1)] as Dalronia.Xml.Attributes.ColorAttribute).Color);
                // With focus 0 no mirrored stop is added.
                if (((focus != 0) 
                            && ((2 * index) != stops.Items.Count))) {
                    offset = (1 - (position * focus));
                    if (!colorsByOffset.TryGetValue(offset, out colors)) {
                        colorsByOffset.Add(offset, colors = new System.Collections.Generic.List<Dalronia.Drawing.Colors.ColorValue>());
                    }
                    else {
                        colors = colorsByOffset[offset];
                    }
                    colors.Add((stops.Items[((2 * index) + 1)] as Dalronia.Xml.Attributes.ColorAttribute).Color);
                }
            }
            // Each distinct offset becomes one stop, passing the first and the last color
            // collected there.
            foreach (System.Collections.Generic.KeyValuePair<double, List<Dalronia.Drawing.Colors.ColorValue>> entry in colorsByOffset) {
                function.AddStop(entry.Key, entry.Value[0], entry.Value[(entry.Value.Count - 1)]);
            }
        }
        
        /// <summary>
        /// Serves as the color mapper for the shading; it returns its input unchanged.
        /// </summary>
        private static Dalronia.Drawing.Colors.ColorValue IdentityColor(Dalronia.Drawing.Colors.ColorValue color) {
            return color;
        }
    }
}

/*
 * Holds the shadow settings of a chart shape and draws the shadow by preparing the chart again
 * under an altered transform. Load reads a shadow child element. MergeFrom fills still-empty
 * fields from a parent effect, so values set nearer the shape win. Set then draws according to
 * Type. The properties give defaults for absent attributes: grey colors, opacity 1 and type 3. The
 * static Read helpers return null for a missing element or attribute, so callers can tell unset
 * from set.
 */
namespace Dalronia.Charting2 {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.XPath;
    
    internal class ShapeEffect {
        
        /// <summary>
        /// Null means unset; IsActive treats null as disabled, and MergeFrom takes the parent's
        /// value only in that case.
        /// </summary>
        protected bool? enabledFlag;
        
        /// <summary>
        /// Set by Load once a shadow child is found, and combined by OR in MergeFrom, so it never
        /// goes back to false.
        /// </summary>
        protected bool isPresent = false;
        
        protected double? opacityValue;
        
        protected Dalronia.Drawing.Colors.ColorValue fillColor;
        
        /// <summary>
        /// Kept as the attribute rather than just its color, because ShadowColor checks the
        /// attribute's text.
        /// </summary>
        protected Dalronia.Xml.Attributes.ColorAttribute shadowAttribute;
        
        protected Dalronia.Charting.Attributes.PointAttribute offset;
        
        protected Dalronia.Charting.Attributes.PointAttribute secondaryOffset;
        
        protected Dalronia.Charting.Attributes.PointAttribute originOffset;
        
        protected Dalronia.Xml.Attributes.ListAttribute matrixAttribute;
        
        /// <summary>
        /// Selects the Set branch: 3, 0 or 2. Any other value draws nothing.
        /// </summary>
        protected int? kind;
        
        /// <summary>
        /// With no attribute, a fixed grey is used. When the attribute text starts with "shadow",
        /// each component is FillColor's component plus the attribute's component divided by 255.
        /// For example, 51 adds 0.2. Otherwise the attribute's own color is returned.
        /// </summary>
        public virtual Dalronia.Drawing.Colors.ColorValue ShadowColor {
            get {
                if ((this.shadowAttribute == null)) {
                    return new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] {
                                0.796078431372549,
                                0.796078431372549,
                                0.796078431372549});
                }
                if (this.shadowAttribute.ToString().StartsWith("shadow")) {
                    return new Dalronia.Drawing.Colors.ColorValue(this.FillColor.ColorSpace, new double[] {
                                (this.FillColor.Components[0] + (this.shadowAttribute.Color.Components[0] / 255)),
                                (this.FillColor.Components[1] + (this.shadowAttribute.Color.Components[1] / 255)),
                                (this.FillColor.Components[2] + (this.shadowAttribute.Color.Components[2] / 255))});
                }
                return this.shadowAttribute.Color;
            }
        }
        
        /// <summary>
        /// A stored null color falls back to a fixed grey with three equal sRGB components.
        /// </summary>
        public virtual Dalronia.Drawing.Colors.ColorValue FillColor {
            get {
                Dalronia.Drawing.Colors.ColorValue color = this.fillColor;
                if ((color == null)) {
                    color = new Dalronia.Drawing.Colors.ColorValue(Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] {
                                0.5019607843137255,
                                0.5019607843137255,
                                0.5019607843137255});
                }
                return color;
            }
        }
        
        public bool IsActive {
            get {
                // Both conditions are needed: a shadow element must have been seen, and the
                // enabled flag must be explicitly true.
                return (this.isPresent && this.enabledFlag.GetValueOrDefault(false));
            }
        }
        
        public double Opacity {
            get {
                return this.opacityValue.GetValueOrDefault(1);
            }
        }
        
        public int Type {
            get {
                int? value = this.kind;
                if (!value.HasValue) {
                    return 3;
                }
                return value.GetValueOrDefault();
            }
        }
        
        /// <summary>
        /// enabledFlag is overwritten even when the child is missing, while all other fields keep
        /// their earlier values in that case.
        /// </summary>
        public virtual void Load(ShapeRenderer renderer, ElementBase element) {
            ElementBase shadowElement;
            this.enabledFlag = ReadFlag((shadowElement = element.FindChild(117445241)), 3777);
            if ((shadowElement != null)) {
                this.isPresent = true;
                this.kind = ReadKind(shadowElement, 5695);
                this.opacityValue = ReadLength(shadowElement, 3815);
                this.offset = (shadowElement.Attributes.Get(3736) as Dalronia.Charting.Attributes.PointAttribute);
                this.secondaryOffset = (shadowElement.Attributes.Get(3737) as Dalronia.Charting.Attributes.PointAttribute);
                this.originOffset = (shadowElement.Attributes.Get(3836) as Dalronia.Charting.Attributes.PointAttribute);
                this.fillColor = ReadColor(shadowElement, 940);
                this.shadowAttribute = (shadowElement.Attributes.Get(941) as Dalronia.Xml.Attributes.ColorAttribute);
                this.matrixAttribute = (shadowElement.Attributes.Get(3300) as Dalronia.Xml.Attributes.ListAttribute);
            }
        }
        
        /// <summary>
        /// Field by field, this effect's value wins and the parent's is used only where this one is
        /// null. Call it before Set so inherited settings take part in drawing.
        /// </summary>
        public virtual void MergeFrom(ShapeRenderer renderer, ShapeEffect parent) {
            this.isPresent = (this.isPresent || parent.isPresent);
            bool? enabled = this.enabledFlag;
            this.enabledFlag = (enabled.HasValue ? enabled : parent.enabledFlag);
            double? opacity = this.opacityValue;
            this.opacityValue = (opacity.HasValue ? opacity : parent.opacityValue);
            this.fillColor = this.fillColor ?? parent.fillColor;
            this.shadowAttribute = this.shadowAttribute ?? parent.shadowAttribute;
            this.offset = this.offset ?? parent.offset;
            this.secondaryOffset = this.secondaryOffset ?? parent.secondaryOffset;
            this.originOffset = this.originOffset ?? parent.originOffset;
            this.matrixAttribute = this.matrixAttribute ?? parent.matrixAttribute;
            int? effectKind = this.kind;
            this.kind = (effectKind.HasValue ? effectKind : parent.kind);
        }
        
        /// <summary>
        /// Returns false without drawing when inactive. Otherwise returns true, even for a Type
        /// with no matching branch. Every branch brackets its transform with Save and RestoreTo so
        /// the shift does not leak into later drawing.
        /// </summary>
        public bool Set(ShapeRenderer renderer, Dalronia.Publisher.Rendering.StateTrackingCanvas canvas, ChartElement chart) {
            if (!this.IsActive) {
                return false;
            }
            // Both colors are scaled by the same opacity.
            Dalronia.Drawing.Colors.ColorValue primaryColor = this.FillColor.WithOpacity(this.Opacity);
            Dalronia.Drawing.Colors.ColorValue shadowColor = this.ShadowColor.WithOpacity(this.Opacity);
            int state;
            switch (this.Type) {
                // Single copy in the fill color, shifted by offset, or by (2, -2) without one. The
                // Y component is negated here.
                case 3:
                    canvas.SetFillColor(primaryColor);
                    canvas.SetStrokeColor(primaryColor);
                    state = renderer.Context.Save();
                    renderer.Context.ConcatTransform(((this.offset == null) 
                                    ? new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 2, -2) : new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, this.offset.ComputeX(renderer), -this.offset.ComputeY(renderer))));
                    chart.Prepare(renderer);
                    renderer.Context.RestoreTo(state);
                    break;
                // Two copies: the shadow color at the secondary offset, or unshifted without one,
                // is drawn first so the fill-colored copy lies over it.
                case 0:
                    canvas.SetFillColor(shadowColor);
                    canvas.SetStrokeColor(shadowColor);
                    state = renderer.Context.Save();
                    if ((this.secondaryOffset != null)) {
                        renderer.Context.ConcatTransform(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, this.secondaryOffset.ComputeX(renderer), -this.secondaryOffset.ComputeY(renderer)));
                    }
                    chart.Prepare(renderer);
                    renderer.Context.RestoreTo(state);
                    canvas.SetFillColor(primaryColor);
                    canvas.SetStrokeColor(primaryColor);
                    state = renderer.Context.Save();
                    renderer.Context.ConcatTransform(((this.offset == null) 
                                    ? new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 2, -2) : new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, this.offset.ComputeX(renderer), -this.offset.ComputeY(renderer))));
                    chart.Prepare(renderer);
                    renderer.Context.RestoreTo(state);
                    break;
                // A transformed copy: a matrix from the list, held fixed about a center point,
                // then shifted and mirrored vertically around the box.
                case 2:
                    state = renderer.Context.Save();
                    canvas.SetFillColor(primaryColor);
                    canvas.SetStrokeColor(primaryColor);
                    Dalronia.Drawing.AffineMatrix matrix = Dalronia.Drawing.AffineMatrix.Identity;
                    BoundingBox box = renderer.TransformBox(renderer.CurrentBox);
                    double scaleX = box.Width;
                    double scaleY = box.Height;
                    // Offsets whose X or Y is not F-kind make that translation component scale by
                    // 12700 instead of the box size.
                    if ((this.offset != null)) {
                        if (((Dalronia.Xml.Attributes.NumberAttribute)(this.offset.X)).Kind != Dalronia.Xml.Attributes.AttributeKind.F) {
                            scaleX = 12700;
                        }
                        if (((Dalronia.Xml.Attributes.NumberAttribute)(this.offset.Y)).Kind != Dalronia.Xml.Attributes.AttributeKind.F) {
                            scaleY = 12700;
                        }
                    }
                    if ((this.matrixAttribute != null)) {
                        // List items are passed in the order 0, 2, 1, 3, 4, 5, and items 4 and 5
                        // are multiplied by the chosen scales.
                        matrix = new Dalronia.Drawing.AffineMatrix(((Dalronia.Xml.Attributes.NumberAttribute)(this.matrixAttribute[0])).Number, ((Dalronia.Xml.Attributes.NumberAttribute)(this.matrixAttribute[2])).Number, ((Dalronia.Xml.Attributes.NumberAttribute)(this.matrixAttribute[1])).Number, ((Dalronia.Xml.Attributes.NumberAttribute)(this.matrixAttribute[3])).Number, (((Dalronia.Xml.Attributes.NumberAttribute)(this.matrixAttribute[4])).Number * scaleX), (((Dalronia.Xml.Attributes.NumberAttribute)(this.matrixAttribute[5])).Number * scaleY));
                    }
                    double centerX = ((box.Left + box.Right) 
                                / 2);
                    double centerY = ((box.Top + box.Bottom) 
                                / 2);
                    // The origin offset moves the center by fractions of the box width and height.
                    if ((this.originOffset != null)) {
                        centerX += (((Dalronia.Xml.Attributes.NumberAttribute)(this.originOffset.X)).Number * box.Width);
                        centerY += (((Dalronia.Xml.Attributes.NumberAttribute)(this.originOffset.Y)).Number * box.Height);
                    }
                    Point2 mapped = matrix.Transform(centerX, centerY);
                    // The correction keeps the center in place. Example: a uniform scale of 2 with
                    // center (10, 10) maps the center to (20, 20), giving a shift of (-10, -10).
                    matrix = new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, (centerX - mapped.X), (centerY - mapped.Y)).Multiply(matrix);
                    // Unlike the other branches, the default shift is (2, 2) and Y is not negated
                    // here; the flip below handles the vertical direction.
                    matrix = ((this.offset == null) 
                                ? new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 2, 2).Multiply(matrix) : new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, this.offset.ComputeX(renderer), this.offset.ComputeY(renderer)).Multiply(matrix));
                    // The flip maps y to top + bottom - y. For example, with top 0 and bottom 100,
                    // y = 30 becomes 70. Wrapping the matrix between the flip and its inverse
                    // applies it in the mirrored frame.
                    Dalronia.Drawing.AffineMatrix flip = new Dalronia.Drawing.AffineMatrix(1, 0, 0, -1, 0, (box.Top + box.Bottom));
                    matrix = flip.Multiply(matrix.Multiply(flip.Invert()));
                    renderer.Context.ConcatTransform(matrix);
                    chart.Prepare(renderer);
                    renderer.Context.RestoreTo(state);
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// A null element or an absent attribute gives null. Otherwise a Type of 2 or more means
        /// true; for example, Type 1 gives false and Type 2 gives true.
        /// </summary>
        internal static bool? ReadFlag(ElementBase element, int attributeId) {
            if ((element == null)) {
                return null;
            }
            Dalronia.Xml.Attributes.AttributeValue value = (element.Attributes.Get(attributeId) as Dalronia.Xml.Attributes.AttributeValue);
            if ((value != null)) {
                int flag = ((value.Type >= 2) ? 1 : 0);
                return (flag != 0);
            }
            return null;
        }
        
        /// <summary>
        /// Returns the raw Type as the kind, or null when the element or attribute is missing.
        /// </summary>
        internal static int? ReadKind(ElementBase element, int attributeId) {
            if ((element == null)) {
                return null;
            }
            Dalronia.Xml.Attributes.AttributeValue value = (element.Attributes.Get(attributeId) as Dalronia.Xml.Attributes.AttributeValue);
            if ((value != null)) {
                return value.Type;
            }
            return null;
        }
        
        /// <summary>
        /// A NaN length is treated like an absent attribute.
        /// </summary>
        internal static double? ReadLength(ElementBase element, int attributeId) {
            if ((element == null)) {
                return null;
            }
            Dalronia.Xml.Attributes.LengthAttribute length = (element.Attributes.Get(attributeId) as Dalronia.Xml.Attributes.LengthAttribute);
            if ((length != null)) {
                double value = length.GetLength(Dalronia.Xml.Attributes.AttributeKind.None, null, 1d);
                if (!Double.IsNaN(value)) {
                    return value;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns null when the attribute is not a ColorAttribute.
        /// </summary>
        internal static Dalronia.Drawing.Colors.ColorValue ReadColor(ElementBase element, int attributeId) {
            if ((element == null)) {
                return null;
            }
            Dalronia.Xml.Attributes.ColorAttribute color = (element.Attributes[attributeId] as Dalronia.Xml.Attributes.ColorAttribute);
            if ((color != null)) {
                return color.Color;
            }
            return null;
        }
    }
}

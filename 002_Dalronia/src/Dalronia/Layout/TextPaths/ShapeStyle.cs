/*
 * Holds shadow settings read from a child of a text element and redraws a shape with them. Load
 * fills the fields from that child, and MergeFrom copies in any still unset from another style.
 * Set then draws the given shape once or twice under a translation or a full matrix in the shadow
 * colors, saving and restoring the target state around each copy. The static Read helpers turn
 * attributes into values where null means absent.
 */
namespace Dalronia.Layout.TextPaths
{
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Shapes.Attributes;
    using Dalronia.Publisher.Layouts;
    using Dalronia.Xml;
    using Dalronia.Xml.Attributes;
    using System;

    internal class ShapeStyle
    {
        /// <summary>
        /// Null means unset, which lets MergeFrom tell an absent value from an explicit false.
        /// </summary>
        protected bool? Visible;
        /// <summary>
        /// True once a shadow child was found here or in a merged style; Set does nothing without
        /// it.
        /// </summary>
        protected bool HasStyle;
        protected double? OpacityValue;
        protected Color2 FillColor;
        protected ColorAttribute ColorSetting;
        protected PositionAttribute Offset;
        protected PositionAttribute ShadowOffset;
        protected PositionAttribute Origin;
        protected ListAttribute TransformValues;
        protected int? FillType;
        
        virtual public Color2 ResolvedColor
        {
            get
            {
                // Without a color setting, the second color is a fixed RGB gray.
                if (this.ColorSetting == null)
                {
                    return new Color2(RgbColorSpace.Instance, new double[] {0.796078431372549, 0.796078431372549, 0.796078431372549});
                }
                // A setting whose text starts with "shadow" is relative. Each of its components,
                // divided by 255, is added to the fill color's component, so a fill of 0.5 and a
                // component of 51 give 0.7. Sums are not clamped.
                if (this.ColorSetting.ToString().StartsWith("shadow"))
                {
                    return new Color2(this.DefaultFillColor.ColorSpace, new double[] {
                        this.DefaultFillColor.Components[0] + (this.ColorSetting.Color.Components[0] / 255.0),
                        this.DefaultFillColor.Components[1] + (this.ColorSetting.Color.Components[1] / 255.0),
                        this.DefaultFillColor.Components[2] + (this.ColorSetting.Color.Components[2] / 255.0)});
                }
                return this.ColorSetting.Color;
            }
        }
        
        virtual public Color2 DefaultFillColor
        {
            get
            {
                // An unset fill color falls back to a mid gray in RGB.
                Color2 color = this.FillColor ?? new Color2(RgbColorSpace.Instance, new double[] {0.5019607843137255, 0.5019607843137255, 0.5019607843137255});
                return color;
            }
        }
        
        public bool IsActive
        {
            get
            {
                // A null Visible counts as hidden.
                return this.HasStyle && this.Visible.GetValueOrDefault(false);
            }
        }
        
        public double Opacity
        {
            get
            {
                return this.OpacityValue.GetValueOrDefault(1.0);
            }
        }
        
        public int Type
        {
            get
            {
                int? fillType = this.FillType;
                // An unset type reads as 3, the single offset copy in Set.
                if (!fillType.HasValue)
                {
                    return 3;
                }
                return fillType.GetValueOrDefault();
            }
        }
        
        virtual public void Load(RenderContext context, TextElement element)
        {
            TextElement shadow;
            // Visible is read even when the child is missing, and the helper then returns null.
            this.Visible = ReadBool(shadow = element.GetChild(117445241), 0xec1);
            if (shadow != null)
            {
                // The other fields change only when the child exists, so a missing child leaves
                // earlier values in place.
                this.HasStyle = true;
                this.FillType = ReadInt(shadow, 0x163f);
                this.OpacityValue = ReadDouble(shadow, 0xee7);
                this.Offset = shadow.Attributes.Get(0xe98) as PositionAttribute;
                this.ShadowOffset = shadow.Attributes.Get(0xe99) as PositionAttribute;
                this.Origin = shadow.Attributes.Get(0xefc) as PositionAttribute;
                this.FillColor = ReadColor(shadow, 0x3ac);
                this.ColorSetting = shadow.Attributes.Get(0x3ad) as ColorAttribute;
                this.TransformValues = shadow.Attributes.Get(0xce4) as ListAttribute;
            }
        }
        
        virtual public void MergeFrom(RenderContext context, ShapeStyle other)
        {
            // Values already set here always win, and only nulls are filled. HasStyle is true if
            // either side had a shadow child.
            this.HasStyle = this.HasStyle || other.HasStyle;
            this.Visible = this.Visible ?? other.Visible;
            this.OpacityValue = this.OpacityValue ?? other.OpacityValue;
            this.FillColor = this.FillColor ?? other.FillColor;
            this.ColorSetting = this.ColorSetting ?? other.ColorSetting;
            this.Offset = this.Offset ?? other.Offset;
            this.ShadowOffset = this.ShadowOffset ?? other.ShadowOffset;
            this.Origin = this.Origin ?? other.Origin;
            this.TransformValues = this.TransformValues ?? other.TransformValues;
            this.FillType = this.FillType ?? other.FillType;
        }
        
        public bool Set(RenderContext context, Canvas canvas, ElementFrame shape)
        {
            if (!IsActive)
            {
                return false;
            }
            // Both colors take the same opacity. Type 3 and the final copy of type 0 use
            // mainColor; the first copy of type 0 uses secondColor.
            Color2 mainColor = this.DefaultFillColor.WithOpacity(this.Opacity);
            Color2 secondColor = this.ResolvedColor.WithOpacity(this.Opacity);
            int state;
            switch (Type)
            {
                // Type 3 draws one copy shifted by Offset with its Y negated. Without Offset the
                // shift is (2, -2), the same as an Offset of (2, 2).
                case 3:
                    {
                        canvas.SetFillColor(mainColor);
                        canvas.SetStrokeColor(mainColor);
                        // Save and Restore bracket each copy, so its matrix does not reach later
                        // drawing.
                        state = context.Target.Save();
                        context.Target.ConcatMatrix(this.Offset == null ? new Matrix2(1, 0, 0, 1, 2, -2) : new Matrix2(1, 0, 0, 1, this.Offset.GetXLength(context), -this.Offset.GetYLength(context)));
                        shape.Draw(context);
                        context.Target.Restore(state);
                        break;
                    }
                // Type 0 draws a copy at ShadowOffset (unshifted if missing) in the second color,
                // then a copy at Offset as in type 3.
                case 0:
                    {
                        canvas.SetFillColor(secondColor);
                        canvas.SetStrokeColor(secondColor);
                        state = context.Target.Save();
                        if (this.ShadowOffset != null)
                        {
                            context.Target.ConcatMatrix(new Matrix2(1, 0, 0, 1, this.ShadowOffset.GetXLength(context), -this.ShadowOffset.GetYLength(context)));
                        }
                        shape.Draw(context);
                        context.Target.Restore(state);
                        canvas.SetFillColor(mainColor);
                        canvas.SetStrokeColor(mainColor);
                        state = context.Target.Save();
                        context.Target.ConcatMatrix(this.Offset == null ? new Matrix2(1, 0, 0, 1, 2, -2) : new Matrix2(1, 0, 0, 1, this.Offset.GetXLength(context), -this.Offset.GetYLength(context)));
                        shape.Draw(context);
                        context.Target.Restore(state);
                        break;
                    }
                // Type 2 applies a general matrix about a center point. Any other type draws
                // nothing but still returns true.
                case 2:
                    {
                        state = context.Target.Save();
                        canvas.SetFillColor(mainColor);
                        canvas.SetStrokeColor(mainColor);
                        Matrix2 matrix = Matrix2.Identity;
                        Rectangle2 bounds = context.ToDevice(context.CurrentBounds);
                        double width = bounds.Width;
                        double height = bounds.Height;
                        if (this.Offset != null)
                        {
                            // An offset given with a unit swaps that axis's scale for the
                            // translation terms to a fixed 12700.
                            if (((LengthValue) this.Offset.X).Unit != LengthUnit.None)
                            {
                                width = 12700.0;
                            }
                            if (((LengthValue) this.Offset.Y).Unit != LengthUnit.None)
                            {
                                height = 12700.0;
                            }
                        }
                        if (this.TransformValues != null)
                        {
                            // Six list entries are used: [0], [2], [1], [3] fill the linear part
                            // in that order, and [4], [5] are fractions of width and height.
                            matrix = new Matrix2((this.TransformValues[0] as LengthValue).Number, ((this.TransformValues[2] as LengthValue).Number), ((this.TransformValues[1] as LengthValue).Number), ((this.TransformValues[3] as LengthValue).Number), (this.TransformValues[4] as LengthValue).Number * width, (this.TransformValues[5] as LengthValue).Number * height);
                        }
                        double centerX = (bounds.Left + bounds.Right) / 2.0;
                        double centerY = (bounds.Top + bounds.Bottom) / 2.0;
                        // Origin moves the center by a fraction of the bounds, so an X of -0.5
                        // puts it on the left edge.
                        if (this.Origin != null)
                        {
                            centerX += ((LengthValue) Origin.X).Number * bounds.Width;
                            centerY += ((LengthValue) Origin.Y).Number * bounds.Height;
                        }
                        Vector center = matrix.Transform(centerX, centerY);
                        // Prepending this translation keeps the center point fixed under the
                        // matrix.
                        matrix = new Matrix2(1, 0, 0, 1, centerX - center.X, centerY - center.Y).Multiply(matrix);
                        // Unlike types 0 and 3, the offset is not negated here, because the flip
                        // below reverses the Y axis.
                        matrix = this.Offset == null ? new Matrix2(1, 0, 0, 1, 2, 2).Multiply(matrix) : new Matrix2(1, 0, 0, 1, this.Offset.GetXLength(context), this.Offset.GetYLength(context)).Multiply(matrix);
                        // Conjugating with a flip about the bounds' horizontal midline (y → Top +
                        // Bottom − y) applies the matrix with Y reversed in device space.
                        Matrix2 flip = new Matrix2(1, 0, 0, -1, 0, bounds.Top + bounds.Bottom);
                        matrix = flip.Multiply(matrix.Multiply(flip.Invert()));
                        context.Target.ConcatMatrix(matrix);
                        shape.Draw(context);
                        context.Target.Restore(state);
                        break;
                    }
            }
            return true;
        }
        
        internal static bool? ReadBool(TextElement element, int id)
        {
            if (element == null)
            {
                return null;
            }
            EnumAttribute attribute = element.Attributes.Get(id) as EnumAttribute;
            if (attribute != null)
            {
                bool value;
                // Enum values of 2 and above read as true; 0 and 1 read as false.
                value = attribute.Type >= 2;
                return value;
            }
            return null;
        }
        
        internal static int? ReadInt(TextElement element, int id)
        {
            if (element == null)
            {
                return null;
            }
            EnumAttribute attribute = element.Attributes.Get(id) as EnumAttribute;
            if (attribute == null)
            {
                return null;
            }
            return attribute.Type;
        }
        
        internal static double? ReadDouble(TextElement element, int id)
        {
            if (element == null)
            {
                return null;
            }
            LengthAttribute attribute = element.Attributes.Get(id) as LengthAttribute;
            if (attribute != null)
            {
                // NaN lengths are reported as absent.
                double value = attribute.GetLength(LengthUnit.None, null, 1.0);
                if (!double.IsNaN(value))
                {
                    return value;
                }
            }
            return null;
        }
        
        internal static Color2 ReadColor(TextElement element, int id)
        {
            if (element == null)
            {
                return null;
            }
            // Unlike the other helpers, this reads through the indexer instead of Get.
            ColorAttribute attribute = element.Attributes[id] as ColorAttribute;
            if (attribute != null)
            {
                return attribute.Color;
            }
            return null;
        }
    }
}

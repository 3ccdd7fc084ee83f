/*
 * Turns chart element attributes into line drawing settings. Load reads attributes from an element
 * and some of its child elements into nullable fields. InheritFrom then fills only the fields
 * still null from a parent style, so calling it after Load keeps the element's own values. The
 * getters replace any remaining nulls with defaults, and LineStyle.Set sends the resolved width,
 * miter limit, join, cap, dash and stroke color to a StateTrackingCanvas according to the
 * renderer's mode.
 */
using System;

using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml.Attributes;

namespace Dalronia.Charting2
{
    /// <summary>
    /// Base style of a chart element
    /// </summary>
    internal class ElementStyle
    {
        /// <summary>
        /// Style fields are nullable, and null means unset. This lets InheritFrom tell an explicit
        /// value from a missing one, and lets the getters apply their defaults only when nothing
        /// was set.
        /// </summary>
        protected bool? VisibleFlag;
        protected bool? EnabledFlag;
        protected double? OpacityValue;
        protected double? FocusValue;
        protected ColorValue StrokeColorValue = null;
        protected ColorValue FillColorValue = null;
        protected LengthListAttribute DashArrayRef = null;
        protected double? StrokeWidthValue;
        protected int? ZOrder;

        /// <summary>
        /// Gets the fill color
        /// </summary>
        public virtual ColorValue FillColor => FillColorValue ?? new ColorValue(SRgbColorSpace.Instance, 1, 1, 1);

        /// <summary>
        /// Gets the stroke color
        /// </summary>
        public virtual ColorValue StrokeColor => StrokeColorValue ?? new ColorValue(SRgbColorSpace.Instance, 1, 1, 1);

        /// <summary>
        /// Gets whether the element is rendered
        /// </summary>
        public bool IsRendered => (VisibleFlag ?? true) && (EnabledFlag ?? true);

        /// <summary>
        /// Gets Opacity
        /// </summary>
        public double Opacity => OpacityValue ?? 1.0;

        /// <summary>
        /// Gets Focus
        /// </summary>
        public double Focus
        {
            get
            {
                // Magnitudes above 1 are read as percentages. For example, 50 becomes 0.5, while
                // 1.0 and 0.3 are returned unchanged. The 1.00001 margin keeps values just over 1
                // from being divided.
                double value = FocusValue ?? 0.0;
                if (Math.Abs(value) > 1.00001) value /= 100.0;
                return value;
            }
        }

        /// <summary>
        /// Gets the stroke width
        /// </summary>
        public double StrokeWidth => StrokeWidthValue ?? 0;

        /// <summary>
        /// Method Load
        /// </summary>
        public virtual void Load(ShapeRenderer renderer, ElementBase element)
        {
        }

        /// <summary>
        /// Takes unset values from the parent style
        /// </summary>
        public virtual void InheritFrom(ShapeRenderer renderer, ElementStyle parent)
        {
            // Each field keeps its own value and takes the parent's value only when it is null.
            // Parent must not be null, because the first dereference would throw.
            VisibleFlag = VisibleFlag ?? parent.VisibleFlag;
            EnabledFlag = EnabledFlag ?? parent.EnabledFlag;
            OpacityValue = OpacityValue ?? parent.OpacityValue;
            FocusValue = FocusValue ?? parent.FocusValue;
            StrokeColorValue = StrokeColorValue ?? parent.StrokeColorValue;
            FillColorValue = FillColorValue ?? parent.FillColorValue;
            DashArrayRef = DashArrayRef ?? parent.DashArrayRef;
            StrokeWidthValue = StrokeWidthValue ?? parent.StrokeWidthValue;
            ZOrder = ZOrder ?? parent.ZOrder;
        }

        /// <summary>
        /// Reads a boolean flag attribute
        /// </summary>
        internal static bool? ReadFlag(ElementBase element, int attributeId)
        {
            // A null element gives null, so callers can pass a GetChild result directly and chain
            // the result with ??.
            if (element == null) return null;
            AttributeValue attribute = element.Attributes.Get(attributeId) as AttributeValue;
            // An attribute Type of 2 or more reads as true and anything lower as false. An
            // attribute that is missing or of another class gives null.
            return attribute == null ? null : (bool?)(attribute.Type >= 2);
        }

        /// <summary>
        /// Reads an integer attribute
        /// </summary>
        internal static int? ReadIntAttribute(ElementBase element, int attributeId)
        {
            if (element == null) return null;
            AttributeValue attribute = element.Attributes.Get(attributeId) as AttributeValue;
            // The integer value is the attribute's Type. A missing attribute or one of another
            // class gives null.
            return attribute?.Type;
        }

        /// <summary>
        /// Reads a length attribute
        /// </summary>
        internal static double? ReadLengthAttribute(ElementBase element, int attributeId, ShapeRenderer renderer)
        {
            if (element == null) return null;
            LengthAttribute attribute = element.Attributes.Get(attributeId) as LengthAttribute;
            if (attribute != null)
            {
                // The length is resolved through the renderer with the Scale kind. A NaN result is
                // treated as unset rather than returned.
                double length = attribute.GetLength(AttributeKind.Scale, renderer, ViewportBase.Dimension.R);
                if (!double.IsNaN(length)) return length;
            }
            return null;
        }

        /// <summary>
        /// Reads a number attribute
        /// </summary>
        internal static double? ReadNumberAttribute(ElementBase element, int attributeId)
        {
            if (element == null) return null;
            LengthAttribute attribute = element.Attributes.Get(attributeId) as LengthAttribute;
            if (attribute != null)
            {
                // The value is read as a plain number, with no renderer and a factor of 1.0. NaN
                // again becomes null.
                double length = attribute.GetLength(AttributeKind.None, null, 1.0);
                if (!double.IsNaN(length)) return length;
            }
            return null;
        }

        /// <summary>
        /// Reads a color attribute
        /// </summary>
        internal static ColorValue ReadColorAttribute(ElementBase element, int attributeId)
        {
            if (element == null) return null;
            // Colors are fetched through the indexer rather than Attributes.Get.
            ColorAttribute attribute = element.Attributes[attributeId] as ColorAttribute;
            return attribute?.Color;
        }

    }

    /// <summary>
    /// Line style of a chart element
    /// </summary>
    internal class LineStyle : ElementStyle
    {
        protected double? ThicknessValue;
        protected int? JoinStyleValue;
        protected int? CapStyleValue;
        protected int? DashOffsetValue;
        protected double? MiterLimitValue;
        protected LengthListAttribute DashPattern = null;

        /// <summary>
        /// Gets the line thickness
        /// </summary>
        public double Thickness => ThicknessValue ?? 0.75;

        /// <summary>
        /// Gets the line join style
        /// </summary>
        public int JoinStyle => JoinStyleValue ?? 2;

        /// <summary>
        /// Gets the dash offset
        /// </summary>
        public int DashOffset => DashOffsetValue ?? 0;

        /// <summary>
        /// Gets the line cap style
        /// </summary>
        public int CapStyle => CapStyleValue ?? 1;

        /// <summary>
        /// Gets MiterLimit
        /// </summary>
        public double MiterLimit => MiterLimitValue ?? 8.0;

        /// <summary>
        /// Gets the fill color
        /// </summary>
        public override ColorValue FillColor => FillColorValue;

        /// <summary>
        /// Gets the stroke color
        /// </summary>
        public override ColorValue StrokeColor => StrokeColorValue ?? new ColorValue(SRgbColorSpace.Instance, 0, 0, 0);

        /// <summary>
        /// Method Load
        /// </summary>
        public override void Load(ShapeRenderer renderer, ElementBase element)
        {
            // Most line settings come from this child. Attributes on the element itself serve only
            // as fallbacks for visibility, stroke color and thickness.
            ElementBase child = element.GetChild(117445688);
            // The child's flag wins, and the element's own flag is used only when the child gives
            // none.
            VisibleFlag = ElementStyle.ReadFlag(child, 3777) ?? ElementStyle.ReadFlag(element, 5180);
            // The enabled flag comes from a different child. ReadFlag returns null if that child
            // is absent.
            EnabledFlag = ElementStyle.ReadFlag(element.GetChild(117444484), 5193);

            if (child != null)
            {
                ThicknessValue = ElementStyle.ReadLengthAttribute(child, 5986, renderer);
                MiterLimitValue = ElementStyle.ReadLengthAttribute(child, 3441, renderer);
                JoinStyleValue = ElementStyle.ReadIntAttribute(child, 2840);
                DashOffsetValue = ElementStyle.ReadIntAttribute(child, 3074);
                CapStyleValue = ElementStyle.ReadIntAttribute(child, 1812);
                DashPattern = child.Attributes.Get(1286) as LengthListAttribute;
                ZOrder = ElementStyle.ReadIntAttribute(child, 5695);
                OpacityValue = ElementStyle.ReadNumberAttribute(child, 3815);
                StrokeColorValue = ElementStyle.ReadColorAttribute(child, 940);
                FillColorValue = ElementStyle.ReadColorAttribute(child, 941);
                DashArrayRef = child.Attributes.Get(956) as LengthListAttribute;
                // The stroke width is set only when the attribute is a LengthAttribute, and it is
                // measured along the Width dimension.
                if (child.Attributes.Get(174) is LengthAttribute widthAttribute) StrokeWidthValue = widthAttribute.GetLength(AttributeKind.Width, renderer, ViewportBase.Dimension.Width);
            }
            // These fallbacks run after the child is read, so the child's values win. They also
            // apply when the child is missing.
            StrokeColorValue = StrokeColorValue ?? ElementStyle.ReadColorAttribute(element, 5178);
            ThicknessValue = ThicknessValue ?? ElementStyle.ReadLengthAttribute(element, 5195, renderer);
        }

        /// <summary>
        /// Takes unset values from the parent style
        /// </summary>
        public override void InheritFrom(ShapeRenderer renderer, ElementStyle parent)
        {
            // A parent that is not a LineStyle contributes nothing, not even the base fields.
            if (!(parent is LineStyle other)) return;

            base.InheritFrom(renderer, parent);
            ThicknessValue = ThicknessValue ?? other.ThicknessValue;
            JoinStyleValue = JoinStyleValue ?? other.JoinStyleValue;
            DashOffsetValue = DashOffsetValue ?? other.DashOffsetValue;
            CapStyleValue = CapStyleValue ?? other.CapStyleValue;
            DashPattern = DashPattern ?? other.DashPattern;
            MiterLimitValue = MiterLimitValue ?? other.MiterLimitValue;
        }

        /// <summary>
        /// Applies the line style to the canvas
        /// </summary>
        public bool Set(ShapeRenderer renderer, StateTrackingCanvas canvas)
        {
            // In Normal mode a style that is not rendered returns false without touching the
            // canvas. Other modes set the line state regardless of visibility.
            if (renderer.Mode == ShapeRenderer.RenderMode2.Normal && !IsRendered) return false;
            // The thickness is scaled by the renderer. This scaled width also scales the dash
            // lengths below.
            double width = renderer.Scale(Thickness);
            canvas.SetLineWidth(width);
            canvas.SetMiterLimit(MiterLimit);
            // Codes outside 0 to 2 leave the canvas's current setting unchanged, and the same
            // holds for the next switch.
            switch (JoinStyle)
            {
                case 2: canvas.SetLineCap(LineJoin2.Round); break;
                case 0: canvas.SetLineCap(LineJoin2.Bevel); break;
                case 1: canvas.SetLineCap(LineJoin2.Miter); break;
            }

            switch (CapStyle)
            {
                case 1: canvas.SetLineJoin(LineCap2.Round); break;
                case 2: canvas.SetLineJoin(LineCap2.Square); break;
                case 0: canvas.SetLineJoin(LineCap2.Butt); break;
            }

            if (DashPattern != null && DashPattern.Items.Count > 0)
            {
                // The array gets one extra slot at the end, which is forced to zero after the cap
                // adjustment.
                double[] dashes = new double[DashPattern.Items.Count + 1];
                // Dash entries are multiples of the line width. For example, the pattern [3,1]
                // with width 2 gives [6,2,0].
                for (int i = 0; i < DashPattern.Items.Count; i++) dashes[i] = DashPattern[i].GetLength(AttributeKind.None, null, null) * width;
                // With cap style 1 (Round in the switch above), each dash is shortened by 0.99
                // width and the following gap lengthened by the same amount, so the period stays
                // the same. Continuing the example, [6,2,0] becomes [4.02,3.98,0].
                if (CapStyle == 1)
                {
                    // The loop runs length/2 times, truncated. For a pattern of 3 entries the
                    // length is 4, so indices 0 to 3 are adjusted, including the extra slot that
                    // is zeroed next.
                    for (int i = 0; i < (int)Math.Truncate((double)dashes.Length / 2); i++)
                    {
                        dashes[2 * i] -= 0.99 * width;
                        dashes[2 * i + 1] += 0.99 * width;
                    }
                }
                // Setting the last slot after the adjustment ensures the trailing entry is 0
                // whatever the loop did to it.
                dashes[dashes.Length - 1] = 0;

                canvas.SetDashArray(new DashArray(dashes));
            }
            else
            {
                // An empty or missing pattern passes a null array, which replaces any dash
                // previously set on the canvas.
                canvas.SetDashArray(new DashArray(null));
            }

            // Skip mode applies the geometry settings but leaves the stroke color untouched, and
            // still reports true.
            if (renderer.Mode == ShapeRenderer.RenderMode2.Skip) return true;
            // Opacity is applied as the alpha of the stroke color. It defaults to 1.0 when unset.
            canvas.SetStrokeColor(StrokeColor.WithAlpha(Opacity));

            return true;
        }

    }
}

/*
 * Turns the fill settings of a text element into one canvas fill color, either solid or a linear
 * gradient. Load reads most values from a child element picked by a numeric id, and falls back to
 * the element's own attributes for visibility and color. At draw time, Set calls CreateGradient
 * for fill type 1. CreateGradient maps a rotated axis onto the device bounds and passes a flat
 * position/color list to AddStops. Load must run before Set, because Set reads the fields that
 * Load fills.
 */
using System.Linq;
namespace Dalronia.Layout.TextPaths
{
    using Dalronia.Collections;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Xml.Attributes;
    using System;
    
    internal class GradientFill : FillBase
    {
        public override void Load(RenderContext context, TextElement element)
        {
            TextElement fill;
            // The child is kept in fill for the block below. If the child gives no visibility, the
            // element's own attribute is tried next.
            this.Visible = FillBase.ReadBool(fill = element.GetChild(117442541), 0xec1);
            if (!this.Visible.HasValue)
            {
                this.Visible = FillBase.ReadBool(element, 0x7f2);
            }
            this.AlignShape = FillBase.ReadBool(element.GetChild(0x7000f84), 0x7ff);
            // Without the child, only the fallback color below is read, and the other fields keep
            // their previous values.
            if (fill != null)
            {
                this.FillType = FillBase.ReadInt(fill, 0x163f);
                this.OpacityValue = FillBase.ReadDouble(fill, 0xee7);
                this.FillColor = FillBase.ReadColor(fill, 0x3ac);
                this.SecondColor = FillBase.ReadColor(fill, 0x3ad);
                this.Colors = fill.Attributes.Get(0x3bc) as ListAttribute;
                this.FocusValue = FillBase.ReadDouble(fill, 0x86b);
                LengthAttribute att = fill.Attributes.Get(0xae) as LengthAttribute;
                if (att != null)
                {
                    this.AngleValue = new double?(att.GetLength(LengthUnit.Degree, context, Dalronia.Drawing.LengthConverter.Direction.Angle));
                }
            }
            // A color from the child wins; the element's attribute only fills the gap.
            this.FillColor = this.FillColor ?? FillBase.ReadColor(element, 0x7ef);
        }
        
        public bool Set(RenderContext context, Dalronia.Publisher.Layouts.Canvas canvas)
        {
            // A clip path needs geometry only, so no color is set, yet the shape still counts as
            // filled.
            if (context.Mode == RenderContext.RenderMode.ClipPath)
            {
                return true;
            }
            if (!this.IsFilled)
            {
                return false;
            }
            Color2 color = DefaultFillColor.WithOpacity(this.Opacity);
            int? fillType = this.FillType;
            // Only a fill type of exactly 1 makes a gradient. A missing type or any other value
            // keeps the solid color with opacity.
            if (fillType.GetValueOrDefault() == 1 ? fillType.HasValue : false)
            {
                color = this.CreateGradient(context);
            }
            canvas.SetFillColor(color);
            return true;
        }
        
        private Color2 CreateGradient(RenderContext context)
        {
            GradientPoint start;
            GradientPoint end;
            Rectangle2 bounds = context.ToDevice(context.CurrentBounds);
            // Gradient coordinates live in a unit square centered on the origin, and this matrix
            // stretches that square over the device bounds.
            Matrix2 matrix = Matrix2.MapRect(new Rectangle2(-0.5, -0.5, 0.5, 0.5), bounds);
            Matrix2 rotation = Matrix2.Rotation(-this.Angle, 0.0, 0.0);
            matrix = matrix.Multiply(rotation);
            double cos = Math.Cos(this.Angle);
            double sin = Math.Sin(this.Angle);
            // The factor (|cos|+|sin|)/√2 is about 0.707 at angle 0 and exactly 1 at π/4.
            double scale = (Math.Abs(cos) + Math.Abs(sin)) / Math.Sqrt(2);
            // Start and end sit π/4 on either side of the angle. With Angle 0 the rotation drops
            // out, so they land at (0.5, -0.5) and (0.5, 0.5), corners of the square.
            Vector startPoint = rotation.Invert().Transform(new Vector(scale * Math.Cos(-0.7853981633974483 + this.Angle), scale * Math.Sin(-0.7853981633974483 + this.Angle)));
            Vector endPoint = rotation.Invert().Transform(new Vector(scale * Math.Cos(0.7853981633974483 + this.Angle), scale * Math.Sin(0.7853981633974483 + this.Angle)));
            start = new GradientPoint(startPoint);
            end = new GradientPoint(endPoint);
            LinearGradient gradient = new LinearGradient(start, end, Brush.GradientSpread.Pad, null, matrix);
            double focus = this.Focus;
            bool reverse = false;
            Brush brush;
            double? angle = this.AngleValue;
            if (((double) angle.GetValueOrDefault() < 0.0) ? angle.HasValue : false)
            {
                reverse = true;
            }
            // A negative focus counts back from 1 and toggles the order, so focus -0.3 becomes 0.7
            // with reverse flipped.
            if (focus < 0.0)
            {
                focus = 1.0 + focus;
                reverse = !reverse;
            }
            // The empty list is stored on the field itself, so later calls never see null.
            if (this.Colors == null)
            {
                this.Colors = new ListAttribute();
            }
            // Each call inserts fixed end stops into a copy, so the stored Colors keeps only the
            // user stops.
            ListAttribute colors = new ListAttribute();
            foreach (var item in this.Colors.Items)
            {
                colors.Items.Add(item);
            }
            // Items alternate position and color. The fill color is added as a stop at 0 and the
            // resolved color as a stop at 1.
            colors.Items.Insert(0, new LengthValue(0.0));
            colors.Items.Insert(1, new ColorAttribute(this.DefaultFillColor, null));
            colors.Items.Add(new LengthValue(1.0));
            colors.Items.Add(new ColorAttribute(this.ResolvedColor, null));
            this.AddStops(gradient, focus, reverse, colors, context);
            brush = new Brush(gradient, 1.0);
            // The brush is reduced to one Color2 over the bounds in target space, and KeepColor
            // passes each color through unchanged.
            return brush.ToColor(context.Target.State.Matrix.Transform(bounds), new Brush.ColorFilter(this.KeepColor));
        }
        
        private void AddStops(LinearGradient gradient, double focus, bool reverse, ListAttribute colors, RenderContext context)
        {
            // Focus 1 is handled as focus 0 with the order flipped; otherwise the key below would
            // put every stop at offset 0.
            if (focus == 1.0)
            {
                focus = 0.0;
                reverse = !reverse;
            }
            // Stops are grouped by offset, so colors that land on the same offset share a single
            // stop.
            OrderedMap<double, System.Collections.Generic.List<Color2>> stops = new OrderedMap<double, System.Collections.Generic.List<Color2>>();
            {
                // Items are read in pairs, and an odd trailing item is dropped by the integer
                // division.
                for (int i = 0; i < (colors.Items.Count / 2); i++)
                {
                    double position;
                    LengthValue value = colors[2 * i] as LengthValue;
                    // Positions in unit F go through the context's conversion; any other unit is
                    // read as a plain number.
                    if (value.Unit == LengthUnit.F)
                    {
                        position = value.Number * context.ConvertUnit(LengthUnit.F, LengthUnit.None, Dalronia.Drawing.LengthConverter.Direction.R);
                    }
                    else
                    {
                        position = value.GetLength(LengthUnit.None, null, 1.0);
                    }
                    if (reverse)
                    {
                        position = 1.0 - position;
                    }
                    // The first copy is squeezed into [0, 1 - focus]. With focus 0.25, a stop at 1
                    // lands at 0.75.
                    double key = position * (1.0 - focus);
                    System.Collections.Generic.List<Color2> list = null;
                    if (!stops.TryGetValue(key, out list))
                    {
                        stops.Add(key, list = new System.Collections.Generic.List<Color2>());
                    }
                    else
                    {
                        list = stops[key];
                    }
                    list.Add((colors.Items[(2 * i) + 1] as ColorAttribute).Color);
                    // With a nonzero focus each color is also mirrored to 1 - position × focus, so
                    // the gradient runs out and back. With focus 0.5, a stop at 0 goes to 1 and a
                    // stop at 1 goes to 0.5.
                    if ((focus != 0.0) && ((2 * i) != colors.Items.Count))
                    {
                        key = 1.0 - (position * focus);
                        if (!stops.TryGetValue(key, out list))
                        {
                            stops.Add(key, list = new System.Collections.Generic.List<Color2>());
                        }
                        else
                        {
                            list = stops[key];
                        }
                        list.Add((colors.Items[(2 * i) + 1] as ColorAttribute).Color);
                    }
                }
            }
            foreach (System.Collections.Generic.KeyValuePair<double, System.Collections.Generic.List<Color2>> kvp in stops)
            {
                // Each offset gets the first and the last color collected for it.
                gradient.AddStop(kvp.Key, kvp.Value[0], kvp.Value[kvp.Value.Count - 1]);
            }
        }
        
        private static Color2 KeepColor(Color2 color)
        {
            return color;
        }
    }
}

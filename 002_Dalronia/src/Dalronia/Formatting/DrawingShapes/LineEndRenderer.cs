using System;
using System.Collections.Generic;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Spreadsheet.Functions.Attributes;

namespace Dalronia.Formatting.DrawingShapes
{
    /// <summary>
    /// Base class for path transformation
    /// </summary>
    internal abstract class LineEndRenderer
    {
        public abstract void Process(ShapeRecord record,ShapeGroup group);
    }


    /// <summary>
    /// Places the shapes of a group on a circle inside the bounding box
    /// and draws the segments between neighbouring shapes
    /// </summary>
    internal class ArrowRenderer : LineEndRenderer
    {
        /// <summary>
        /// Angles are in radians, since they go straight into Math.Cos and Math.Sin. The ratio
        /// tables below are indexed by the shape count, 1 to 10; index 0 is a placeholder.
        /// </summary>
        double startAngle;
        double sweepAngle;
        /// <summary>
        /// ratios used when the bounding box is square
        /// </summary>
        public static double[] SolidLengths = new double[] {0, 1, 0.396, 0.396, 0.316, 0.286, 0.246, 0.226, 0.196, 0.180, 0.164};
        /// <summary>
        /// ratios used when the bounding box is taller than wide
        /// </summary>
        public static double[] OpenLengths = new double[] { 0, 1, 0.396, 0.396, 0.316, 0.286, 0.272, 0.226, 0.196, 0.180, 0.172 };
        /// <summary>
        /// ratios used when the bounding box is wider than tall
        /// </summary>
        public static double[] NotchedLengths = new double[] { 0, 1, 0.432, 0.432, 0.316, 0.292, 0.246, 0.226, 0.196, 0.184, 0.160 };
        
        /// <summary>
        /// Initializes the instance
        /// </summary>
        /// <param name="startAngle">angle of the first shape</param>
        /// <param name="sweepAngle">angle over which the shapes are distributed</param>
        public ArrowRenderer(double startAngle, double sweepAngle)
        {
            this.startAngle = startAngle;
            this.sweepAngle = sweepAngle;
        }
        
        public override void Process(ShapeRecord record, ShapeGroup group)
        {
            // ширина и височина на обема
            double w = record.Graphics.BBox.Width / DrawingMlFormat.EmuScale;
            // The box size is divided by EmuScale for the geometry and multiplied back when
            // transforms are built.
            double h = record.Graphics.BBox.Height / DrawingMlFormat.EmuScale;
            
            // най-голям вписан кръг/овал, ако не е разтегнат
            double radius;
            // разтегнатост
            double stretch;
            if (group.ShapeCount > 10)
            {
                // не е разтегнатост, овалът има дебелина Width/Height, описана окръжност
                radius = System.Math.Min(w / 2, h / 2);
                // Beyond 10 shapes the ratio comes from a formula. For example, 12 shapes give
                // stretch 7, so l = radius / 7.
                stretch = (group.ShapeCount + 2d) / 2d;
            }
            else if (w==h)
            {
                radius = w / 2;
                // l becomes radius times the table ratio. For example, a square box with 4 shapes
                // gives l = 0.316 · radius.
                stretch = 1 / SolidLengths[group.ShapeCount];
            }
            else if (w<h)
            {
                radius = w / 2;
                stretch = 1 / OpenLengths[group.ShapeCount];
            }
            else
            {
                radius = h / 2;
                stretch = 1 / NotchedLengths[group.ShapeCount];
            }
            // Each shape is drawn 2l by 2l.
            double l = radius / stretch;
            // ъгъл на разтегнатостта lamda
            double step = sweepAngle / group.ShapeCount;
            // радиус на описаната окръжност
            double ringRadius = 3*l/2/System.Math.Sin(step / 2);
            // отместването по Y поради разтегнатост
            double offsetY = w > h ? 2 * radius - (ringRadius + l)
                : h / 2 + radius - (ringRadius + l);
            // трансформация към центъра на фигурата
            Dalronia.Drawing.AffineTransform transform = new Dalronia.Drawing.AffineTransform(1, 0, 0, 1,
                System.Math.Max(radius, w/2)*DrawingMlFormat.EmuScale, offsetY * DrawingMlFormat.EmuScale);
            // Save and Restore bracket every transform below, so the caller's graphics state comes
            // back unchanged.
            int savedState = record.Graphics.Save();
            record.Graphics.ConcatTransform(transform);
            // t decreases, so shapes are placed in the negative angle direction starting from
            // -startAngle.
            double t = -startAngle;
            double x0, y0, x, y;
            // текущата фигура
            group.GetShape(0).DrawSegment(
                x0 = ringRadius * System.Math.Cos(t),
                y0 = ringRadius * System.Math.Sin(t),
                2 * l, 2 * l, record);
            t -= step;
            double x1, y1, a;
            int i = 1;
            for (; i < group.ShapeCount; i++)
            {
                // приставям следващата фигура и съседните ъгли
                group.GetShape(i).DrawSegment(
                    x1 = ringRadius * System.Math.Cos(t),
                    y1 = ringRadius * System.Math.Sin(t),
                    2 * l, 2 * l, record);
                t -= step;
                // The connector starts l past the previous point and ends l before the current
                // one, so it spans a - 2l. With a = 3l, that is l.
                a = System.Math.Sqrt(
                    (x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
                if (group.GroupCount >= i)
                    group.GetGroup(i - 1).DrawSegment(
                        x1 - (a - l) / a * (x1 - x0), y1 - (a - l) / a * (y1 - y0),
                        x1 - l / a * (x1 - x0), y1 - l / a * (y1 - y0), record);
                x0 = x1; y0 = y1;
            }
            // приставям последната фигура и съседния ъгъл
            x1 = ringRadius * System.Math.Cos(startAngle);
            y1 = ringRadius * System.Math.Sin(-startAngle);
            a=System.Math.Sqrt(
                (x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
            if (group.GroupCount >= i)
                group.GetGroup(i-1).DrawSegment(
                    x1 - (a - l) / a * (x1 - x0), y1 - (a - l) / a * (y1 - y0),
                    x1 - l / a * (x1 - x0), y1 - l / a * (y1 - y0), record);
            record.Graphics.Restore(savedState);
        }
    }

    /// <summary>
    /// Draws one segment of a shape group: sets up the segment size,
    /// evaluates the shape formulas and applies the segment transform
    /// </summary>
    internal class GroupInfo
    {
        ElementNode geometry,template;
        ShapeGroup owner;
        public int Number;

        /// <summary>
        /// Initializes the instance
        /// </summary>
        /// <param name="geometry"><link cref="ElementNode"/> that defines the geometry
        /// of the segment</param>
        /// <param name="template">template node</param>
        /// <param name="owner">the group the segment belongs to</param>
        /// <param name="number">number of the segment</param>
        public GroupInfo(ElementNode geometry, ElementNode template, ShapeGroup owner, int number)
        {
            this.geometry = geometry;
            this.template = template;
            this.owner = owner;
            Number = number;
        }

        /// <summary>
        /// Applies translation, rotation and scaling for the segment and
        /// draws its shadow, overlay and shape
        /// </summary>
        public void DrawSegment(double x1, double y1, double x2, double y2, ShapeRecord record)
        {
            #region Init substitution dimension
            // Q0,P0 and Q,P lie at fractions k and 1 - k along the segment. k = 0.225 leaves 0.55
            // of the length between them.
            double k = 0.225;
            double r = 1.35;
            double a = System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            // перпендикулярно на вектора от I до K минаващо през J
            double Q0 = x2 - (1 - k) * (x2 - x1);
            double P0 = y2 - (1 - k) * (y2 - y1);
            // перпендикулярно на вектора от I до K минаващо през L
            double Q = x2 - k * (x2 - x1);
            double P = y2 - k * (y2 - y1);
            // The offsets are replaced on every call so values from the previous segment do not
            // leak. For example, a = 100 gives w = 22.5 and h = 30.375.
            owner.offsets = new Dictionary<string, double>();
            // разстоянието по вектора от J до L
            owner.offsets.Add("w", a * k);
            // височината през J и L
            owner.offsets.Add("h", r * a * k);
            #endregion
            #region Adjusting
            ElementNode found;
            ElementNode shape = null;
            // Ако фигурата е зададена чрез uid
            if ((found = geometry.FindChild(436211634)) != null)
            {
                if ((found = found.FindChild(620760303)) != null)
                // Вземам фигурата с uid-а
                {
                    shape=record.Shapes[found.Attributes[3308].ToString()];
                }
            }
            shape = shape ?? record.Shapes[owner.Label];
            ElementNode formulas = shape.FindChild(620757279);
            if (formulas != null)
            // фигурата определя формули (например наклона) спрямо шаблонната координатна система
            {
                // Values are stored by name, so a later formula overwrites an earlier one with the
                // same name.
                foreach (XmlNode node in formulas.Children)
                    owner.offsets[node.Attributes[2755].ToString()] = (node.Attributes[1671] as ArithmeticFunction).GetLength(LengthUnit.None, record, ShapeRecord.ShapeKind.Custom);
            }
            formulas = shape.FindChild(620758801);
            if (formulas != null)
                foreach (XmlNode node in formulas.Children)
                    owner.offsets[node.Attributes[2755].ToString()] = (node.Attributes[1671] as ArithmeticFunction).GetLength(LengthUnit.None, record, ShapeRecord.ShapeKind.Custom);
            {
                // задавам преобразования
                int savedState = record.Graphics.Save();
                {
                    // пренос към началото
                    Dalronia.Drawing.AffineTransform translation = new Dalronia.Drawing.AffineTransform
                        (1, 0, 0, 1, (Q0 + (r / 2d) * (P - P0)) * DrawingMlFormat.EmuScale, (P0 - (r / 2d) * (Q - Q0)) * DrawingMlFormat.EmuScale);
                    // завъртане към текущата посока, завъртане с 180'
                    {
                        // The entries are the direction cosines times (1 - 2k) / k ≈ 2.44, so this
                        // matrix scales as well as rotates.
                        Dalronia.Drawing.AffineTransform rotation = new Dalronia.Drawing.AffineTransform
                            ((Q - Q0) / a / k, (P - P0) / a / k, -(P - P0) / a / k, (Q - Q0) / a / k, 0, 0);
                        // The last factor mirrors y and shifts by the height h = r·a·k, so the
                        // shape is drawn within its own height.
                        record.Graphics.ConcatTransform(translation.Multiply(rotation.Multiply
                            (new Dalronia.Drawing.AffineTransform(1, 0, 0, -1, 0, r * a * k * DrawingMlFormat.EmuScale))));
                        // Генерираме графиката на сянката
                        record.DrawShadow(template, geometry, Number, ShapeRecord.ShapeKind.Custom);
                        // Shadow, overlay and shape are drawn in that order, so each later layer
                        // covers the earlier ones.
                        record.DrawOverlay(template, geometry, Number, ShapeRecord.ShapeKind.Custom);
                        record.DrawShape(shape, ShapeRecord.ShapeKind.Custom);
                        // This restores the state saved before the segment transform, so the next
                        // segment starts from the ring transform.
                        record.Graphics.Restore(savedState);
                    }
                }
            }
            #endregion
        }
    }
}

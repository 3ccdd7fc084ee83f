/*
 * Lays out and draws a radical sign around a base box, with an optional index box. Format must run
 * before Paint: it formats child 0 as the base and child 1 as the index, derives the sign's height
 * and width from their extents, and sets this box's extent and both children's offsets. Paint then
 * draws the base and strokes the sign as one four-segment path, using the rule thickness and slope
 * factor that Format left. The index is drawn last.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Publisher.Documents;

namespace Dalronia.Xml.Layout.Radicals
{
    internal class RadicalBox : MathBox
    {
        private MathBox baseBox;
        private MathBox indexBox;
        private Double ruleThickness;
        /// <summary>
        /// The slanted part of the sign spans its height divided by this factor horizontally.
        /// </summary>
        private Double slopeFactor = 4;

        public RadicalBox(
            SchemaRegistry element, MathBox parent,
            MathStyle style)
            : base(element, parent, style)
        {
        }

        public override void Paint(Form2 canvas, Location origin)
        {
            Location position = origin + Offset;
            baseBox.Paint(canvas, position);
            canvas.SetLineWidth(ruleThickness);
            canvas.MoveTo(position);
            // Path points are relative to position. The second and third points sit at the base's
            // left offset minus the ascent divided by slopeFactor.
            canvas.LineTo(
                position.X +
                    baseBox.Offset.X - Extent.ValueOf(
                    Edge.Top) / slopeFactor,
                position.Y);

            canvas.LineTo(
                position.X +
                    baseBox.Offset.X - Extent.ValueOf(
                    Edge.Top) / slopeFactor,
                position.Y - Extent[Edge.Bottom]);

            canvas.LineTo(
                position.X + baseBox.Offset.X,
                position.Y + Extent[Edge.Top]);

            canvas.LineTo(
                position.X +
                    Extent.ValueOf(Edge.Right),
                position.Y + Extent[Edge.Top]);

            canvas.DrawPath(PaintOperation.Stroke);

            if (indexBox != null)
                indexBox.Paint(canvas, position);
        }

        public override void Format()
        {
            baseBox = FormatChild(0, true);

            // The second argument is true only when the element's local-name id equals 2708.
            // indexBox may be null afterwards, and every later use checks for that.
            indexBox = FormatChild(1,
                Element.Name.LocalName.Id == 2708);

            ruleThickness = GetLength(
                Style.Values.RuleThickness);

            Double baseHeight = baseBox.Extent.ValueOf(
                Edge.Top);

            Double baseWidth = baseBox.Extent.ValueOf(
                Edge.Right);

            Double indexHeight = indexBox != null ?
                indexBox.Extent.ValueOf(Edge.Top) : 0;

            Double indexWidth = indexBox != null ?
                indexBox.Extent.ValueOf(Edge.Right) : 0;

            // Worked example: baseHeight 10 and no index give radicalHeight = 5.1667 + max(0, 5.5)
            // = 10.6667, ascent 5.1667 and descent 5.5. With baseWidth 20, totalWidth = 20 +
            // 10.6667 / 4 = 22.6667.
            Double radicalHeight = 0.51666666666666672 *
                baseHeight +
                Math.Max(indexHeight, 0.55 * baseHeight);

            Double totalWidth = baseWidth + indexWidth +
                radicalHeight / slopeFactor;

            Double descent = radicalHeight -
                0.51666666666666672 * baseHeight;

            Double ascent = 0.51666666666666672 *
                baseHeight;

            Extent = new EdgeValues(
                0, ascent, totalWidth, descent);

            // Centres the base vertically against the sign. In the example, 5.5 - 10.6667 / 2 =
            // 0.1667.
            baseBox.Offset[Edge.Bottom] =
                Extent[Edge.Bottom] - radicalHeight / 2;

            if (indexBox != null)
                indexBox.Offset[Edge.Top] =
                    indexBox.Extent[Edge.Bottom];

            // Moves the base right past the index and the slanted stroke. Extent's left value is 0
            // as set above, so the last term is just the base's own left extent.
            baseBox.Offset[Edge.Right] =
                indexWidth + radicalHeight / slopeFactor +
                (baseBox.Extent[Edge.Left] -
                    Extent[Edge.Left]);

            if (indexBox != null)
                indexBox.Offset[Edge.Right] =
                    indexBox.Extent[Edge.Left] -
                    Extent[Edge.Left];
        }
    }
}

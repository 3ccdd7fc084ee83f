/*
 * Draws four pie-family charts: a plain pie, a pie whose last points are gathered into a stacked
 * bar, a pie whose last points are gathered into a second pie, and a doughnut with one ring per
 * series. The constructor reads optional settings from config children as percentages or degrees,
 * each with a fixed default. Render picks the drawing method from the style's alignment. Each
 * method computes centres and radii from the owner area's size and sums values with
 * AccumulateTotals. It then draws slice by slice through DrawSlice, which paints a wedge and also
 * advances the shared angle field. The fields angle, explosion, total and secondaryTotal are
 * working state carried between these calls.
 */
namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using Dalronia.Drawing.Colors;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Xml;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    internal class PolarSeriesRenderer : ElementRenderer
    {
        /// <summary>
        /// True only when the split-position child exists and its value parses; otherwise the
        /// pie-of-pie and bar-of-pie layouts send a third of the points to the secondary part.
        /// </summary>
        private bool hasSplitPosition;
        /// <summary>
        /// Current explosion as a fraction of the radius; Render sets it first and UpdateExplosion
        /// replaces it per slice.
        /// </summary>
        private double explosion;
        private double gapWidth;
        private int splitPosition;
        private double secondPieSize;
        private double holeSize;
        private double firstSliceAngle;
        private Alignment2 layout;
        /// <summary>
        /// Running sums from AccumulateTotals, which adds to them rather than resetting them.
        /// </summary>
        private double total;
        private double secondaryTotal;
        /// <summary>
        /// Start angle of the next slice in radians; DrawSlice moves it down by each slice's sweep.
        /// </summary>
        private double angle = 1.5707963267948966;

        public PolarSeriesRenderer(List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style) : base(rows, owner, canvas, config, style)
        {
            this.layout = style.Align;
            StyledElement holeSizeNode = null;
            if (config != null)
            {
                holeSizeNode = config.FindChild(0x130009e8);
            }
            // Each setting is read from attribute 0x16e0 of its child, and a missing child or
            // unparseable value falls back to the default. Hole size defaults to 50 and is stored
            // as the fraction 0.5.
            if ((holeSizeNode == null) || !double.TryParse(holeSizeNode.Attributes[0x16e0].ToString(), out this.holeSize))
            {
                this.holeSize = 50.0;
            }
            this.holeSize /= 100.0;
            StyledElement firstSliceAngleNode = null;
            if (config != null)
            {
                firstSliceAngleNode = config.FindChild(0x1300082f);
            }
            if ((firstSliceAngleNode == null) || !double.TryParse(firstSliceAngleNode.Attributes[0x16e0].ToString(), out this.firstSliceAngle))
            {
                this.firstSliceAngle = 0.0;
            }
            // Degrees become radians, negated so a larger setting turns the same way slices
            // advance, then shifted by π/2. So 0 degrees starts at π/2 and 90 degrees starts at 0.
            this.firstSliceAngle = -3.1415926535897931 * (this.firstSliceAngle / 180.0);
            this.firstSliceAngle += 1.5707963267948966;
            StyledElement gapWidthNode = null;
            if (config != null)
            {
                gapWidthNode = config.FindChild(0x13000910);
            }
            if ((gapWidthNode == null) || !double.TryParse(gapWidthNode.Attributes[0x16e0].ToString(), out this.gapWidth))
            {
                // Gap width defaults to 100, which is 1.0 once divided.
                this.gapWidth = 100.0;
            }
            this.gapWidth /= 100.0;
            StyledElement secondPieSizeNode = null;
            if (config != null)
            {
                secondPieSizeNode = config.FindChild(0x13001226);
            }
            if ((secondPieSizeNode == null) || !double.TryParse(secondPieSizeNode.Attributes[0x16e0].ToString(), out this.secondPieSize))
            {
                // Second pie size defaults to 75, or 0.75 of the main radius.
                this.secondPieSize = 75.0;
            }
            this.secondPieSize /= 100.0;
            StyledElement splitPositionNode = null;
            if (config != null)
            {
                splitPositionNode = config.FindChild(0x130013bf);
            }
            // With no child, splitValue stays 0 and the flag stays false; a child that fails to
            // parse clears the flag again. The value is truncated to an integer count.
            double splitValue = 0.0;
            if (splitPositionNode != null)
            {
                this.hasSplitPosition = true;
                if (!double.TryParse(splitPositionNode.Attributes[0x16e0].ToString(), out splitValue))
                {
                    this.hasSplitPosition = false;
                }
            }
            this.splitPosition = (int) splitValue;
        }

        private void AccumulateTotals(int secondaryCount, int row)
        {
            // Adds each non-NaN value of the row to total, and values in the last secondaryCount
            // columns to secondaryTotal as well. For example, 6 columns with secondaryCount 2 send
            // columns 4 and 5 to both sums.
            for (int i = 0; i < base.ColumnCount; i++)
            {
                double value = Rows[row][i];
                if (!double.IsNaN(value))
                {
                    this.total += value;
                    if (i >= (base.ColumnCount - secondaryCount))
                    {
                        this.secondaryTotal += value;
                    }
                }
            }
        }

        private void UpdateExplosion(int row, int index)
        {
            // A point explosion of -1 means none is set, so the series explosion applies; both are
            // percentages divided by 100.
            if (Rows[row].GetPointExplosion(index) != -1)
            {
                this.explosion = Rows[row].GetPointExplosion(index) / 100.0;
            }
            else
            {
                this.explosion = Rows[row].Explosion / 100.0;
            }
        }

        private void DrawSlice(double centerX, double centerY, double radius, double value, double sliceTotal, int index, double innerRadius, int row)
        {
            bool hasFill;
            bool hasStroke;
            // Fill and stroke colours are applied even when the slice is then skipped.
            this.ApplyFill(index, row, out hasFill);
            this.ApplyStroke(index, row, out hasStroke);
            // A NaN value or a zero total draws nothing and leaves the angle unchanged.
            if (!double.IsNaN(value) && !sliceTotal.Equals(0.0))
            {
                // The sweep is the value's share of a full turn; for example, 25 out of 100 gives
                // π/2.
                double sweep = (6.2831853071795862 * value) / sliceTotal;
                // Only the last row is pushed out, by explosion times radius along the slice's
                // mid-angle. In a single-series pie that row is row 0; in a doughnut it is the
                // outer ring.
                double x = (row < (base.RowCount - 1)) ? centerX : (centerX + ((this.explosion * radius) * Math.Cos(this.angle - (sweep / 2.0))));
                double y = (row < (base.RowCount - 1)) ? centerY : (centerY + ((this.explosion * radius) * Math.Sin(this.angle - (sweep / 2.0))));
                // Any pending path is stroked before the slice's own path starts.
                this.Canvas.StrokePath();
                if (hasFill || hasStroke)
                {
                    // The wedge starts at the outer edge, runs along the outer arc, crosses to the
                    // inner radius, runs back along the inner arc and returns to the start. With
                    // innerRadius 0 the inner arc collapses into a pie wedge.
                    this.Canvas.SetOrigin(x + (Math.Cos(this.angle) * radius), y + (Math.Sin(this.angle) * radius));
                    this.Canvas.AddArc(x, y, radius, this.angle, this.angle - sweep, true);
                    this.Canvas.MoveTo(x + (Math.Cos(this.angle - sweep) * innerRadius), y + (Math.Sin(this.angle - sweep) * innerRadius));
                    this.Canvas.AddArc(x, y, innerRadius, this.angle - sweep, this.angle, false);
                    this.Canvas.MoveTo(x + (Math.Cos(this.angle) * radius), y + (Math.Sin(this.angle) * radius));
                }
                // The angle advances even when neither fill nor stroke is set, so later slices
                // keep their place.
                this.angle -= sweep;
                if (hasFill)
                {
                    if (hasStroke)
                    {
                        // Fill plus stroke goes through SetFillMode(FillStroke); fill alone uses
                        // FillPath and stroke alone uses StrokePath.
                        this.Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                    }
                    else
                    {
                        this.Canvas.FillPath();
                    }
                }
                else if (hasStroke)
                {
                    this.Canvas.StrokePath();
                }
            }
        }

        private void ApplyFill(int index, int row, out bool hasFill)
        {
            // A null fill only clears hasFill and leaves the canvas fill colour as it was.
            ColorValue fill = Rows[row].GetPointFill(index);
            if (fill != null)
            {
                hasFill = true;
                this.Canvas.SetFillColor(fill);
            }
            else
            {
                hasFill = false;
            }
        }

        private void ApplyStroke(int index, int row, out bool hasStroke)
        {
            ColorValue stroke = Rows[row].GetPointStroke(index);
            if (stroke != null)
            {
                hasStroke = true;
                this.Canvas.SetStrokeColor(stroke);
            }
            else
            {
                hasStroke = false;
            }
        }

        private void DrawPie()
        {
            double centerX = base.Owner.Width / 2.0;
            double centerY = base.Owner.Height / 2.0;
            // The radius is shrunk by 1 + explosion so an exploded slice still fits. For example,
            // maxRadius 100 with explosion 0.25 gives radius 80, and 80 + 20 reaches 100. The
            // explosion used here is the one Render set.
            double maxRadius = Math.Min(base.Owner.Width, base.Owner.Height) / 2.0;
            this.AccumulateTotals(0, 0);
            this.angle = this.firstSliceAngle;
            double radius = maxRadius / (1.0 + this.explosion);
            for (int i = 0; i < base.ColumnCount; i++)
            {
                double value = Rows[0][i];
                this.UpdateExplosion(0, i);
                this.DrawSlice(centerX, centerY, radius, value, this.total, i, 0.0, 0);
            }
        }

        private void DrawBarOfPie()
        {
            // The gap is 14.5% of the area width, scaled by the gap width.
            double gap = (0.145 * this.gapWidth) * base.Owner.Width;
            double centerY = base.Owner.Height / 2.0;
            // Width needed for a pie as tall as the area plus a bar half that diameter times the
            // second size wide. For example, height 200 and size 0.75 need 275.
            double requiredWidth = base.Owner.Height * (1.0 + (this.secondPieSize / 2.0));
            double radius;
            double centerX;
            double barLeft;
            double barRight;
            // If that width plus the gap fits, the radius is half the height and the leftover
            // width is split evenly on both sides. For example, width 400 and gap 58 give margin
            // 33.5, centre x 133.5 and a bar from 291.5 to 366.5. Otherwise the width decides the
            // radius: 2r + gap + r × size = width.
            if ((requiredWidth + gap) < base.Owner.Width)
            {
                radius = base.Owner.Height / 2.0;
                double margin = ((base.Owner.Width - requiredWidth) - gap) / 2.0;
                centerX = radius + margin;
                barLeft = (margin + (2.0 * radius)) + gap;
                barRight = barLeft + (radius * this.secondPieSize);
            }
            else
            {
                radius = (base.Owner.Width - gap) / (2.0 + this.secondPieSize);
                centerX = radius;
                barLeft = (2.0 * radius) + gap;
                barRight = barLeft + (radius * this.secondPieSize);
            }
            // The bar is centred vertically and is 2r × size tall; for example, r 100 gives a bar
            // 150 tall from y 25.
            double barTop = centerY - (radius * this.secondPieSize);
            double barHeight = (2.0 * radius) * this.secondPieSize;
            // The pie shrinks for explosion only after the bar geometry is fixed, so the bar keeps
            // its size.
            radius /= 1.0 + this.explosion;
            int secondaryCount = 0;
            // Without a split setting, the last third of the points, rounded up, go to the bar;
            // for example, 7 columns give 3.
            if (!this.hasSplitPosition)
            {
                secondaryCount = base.ColumnCount / 3;
                if ((base.ColumnCount % 3) != 0)
                {
                    secondaryCount++;
                }
            }
            else
            {
                secondaryCount = this.splitPosition;
            }
            this.AccumulateTotals(secondaryCount, 0);
            // Starting at -π × secondaryTotal / total centres the combined slice, which is drawn
            // last, on angle 0. For example, with a quarter of the total in the bar, that slice
            // spans π/4 to -π/4.
            this.angle = (-3.1415926535897931 * this.secondaryTotal) / this.total;
            // The connectors meet the pie at plus and minus this half-angle, capped at π/2.
            double connectorAngle = -this.angle;
            if (connectorAngle > 1.5707963267948966)
            {
                connectorAngle = 1.5707963267948966;
            }
            // Point index ColumnCount is used for the combined slice, both for its explosion and
            // for its colours.
            this.UpdateExplosion(0, base.ColumnCount);
            // Two lines join the bar's left corners to the pie's edge, shifted right by the
            // combined slice's explosion.
            this.Canvas.SetOrigin(barLeft, barTop);
            this.Canvas.MoveTo(centerX + (radius * (this.explosion + Math.Cos(connectorAngle))), centerY - (radius * Math.Sin(connectorAngle)));
            this.Canvas.SetOrigin(barLeft, barTop + barHeight);
            this.Canvas.MoveTo(centerX + ((radius * (this.explosion + Math.Cos(connectorAngle)))), (centerY + (radius * Math.Sin(connectorAngle))));
            this.Canvas.StrokePath();
            // The inclusive bound adds one pass after the main points, and that pass draws the
            // combined slice from secondaryTotal.
            for (int i = 0; i <= (base.ColumnCount - secondaryCount); i++)
            {
                double value = this.Rows[0][i];
                this.UpdateExplosion(0, (i == (base.ColumnCount - secondaryCount)) ? base.ColumnCount : i);
                if (i != (base.ColumnCount - secondaryCount))
                {
                    this.DrawSlice(centerX, centerY, radius, value, this.total, i, 0.0, 0);
                    continue;
                }
                this.DrawSlice(centerX, centerY, radius, this.secondaryTotal, this.total, base.ColumnCount, 0.0, 0);
            }
            // Bar segments run from the last point back to the first secondary one, and each takes
            // its absolute share of the bar height, stacking from barTop. For example, values 30
            // and 10 with secondaryTotal 40 take 75% and 25%.
            for (int j = base.ColumnCount - 1; j >= (base.ColumnCount - secondaryCount); j--)
            {
                double value = this.Rows[0][j];
                if (!double.IsNaN(value) && !this.secondaryTotal.Equals(0.0))
                {
                    bool hasFill;
                    bool hasStroke;
                    this.ApplyStroke(j, 0, out hasStroke);
                    this.ApplyFill(j, 0, out hasFill);
                    double share = Math.Abs(value) / this.secondaryTotal;
                    double segmentHeight = share * barHeight;
                    // LineTo receives the segment's corner coordinates, and barTop then moves past
                    // the segment.
                    this.Canvas.LineTo(barLeft, barTop, barRight, barTop + segmentHeight);
                    barTop += segmentHeight;
                    if (hasFill && hasStroke)
                    {
                        this.Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                    }
                    else if (hasFill)
                    {
                        this.Canvas.FillPath();
                    }
                    else if (hasStroke)
                    {
                        this.Canvas.StrokePath();
                    }
                }
            }
        }

        private void DrawDoughnut()
        {
            double centerX = base.Owner.Width / 2.0;
            double centerY = base.Owner.Height / 2.0;
            // The outer radius is half the smaller side, shrunk for explosion. The hole takes
            // holeSize of it, and the rest is split evenly among the series. For example, outer
            // 100, holeSize 0.5 and two series give a hole of 50 and rings at 50–75 and 75–100.
            double ringWidth = Math.Min(base.Owner.Width, base.Owner.Height) / 2.0;
            ringWidth /= 1.0 + this.explosion;
            double holeRadius = ringWidth * this.holeSize;
            ringWidth *= (1.0 - this.holeSize) / base.RowCount;
            for (int i = 0; i < base.RowCount; i++)
            {
                // Each ring restarts at the first slice angle with its own total; secondaryTotal
                // is never touched here because secondaryCount is 0.
                this.angle = this.firstSliceAngle;
                this.total = 0.0;
                this.AccumulateTotals(0, i);
                for (int j = 0; j < base.ColumnCount; j++)
                {
                    double value = Rows[i][j];
                    this.UpdateExplosion(i, j);
                    this.DrawSlice(centerX, centerY, holeRadius + (ringWidth * (i + 1)), value, this.total, j, holeRadius + (ringWidth * i), i);
                }
            }
        }

        public override void Render()
        {
            int state = this.Canvas.SaveState();
            // The explosion starts from the last series' own setting, and the drawing methods size
            // their radii with it before per-point overrides apply.
            this.explosion = Rows[base.RowCount - 1].Explosion / 100.0;
            // Any other alignment value draws nothing.
            switch (this.layout)
            {
                case Alignment2.Default:
                    this.DrawPie();
                    break;

                case Alignment2.BarOfPie:
                    this.DrawBarOfPie();
                    break;

                case Alignment2.PieOfPie:
                    this.DrawPieOfPie();
                    break;

                case Alignment2.Doughnut:
                    this.DrawDoughnut();
                    break;
            }
            this.Canvas.RestoreTo(state);
        }

        private void DrawPieOfPie()
        {
            // The gap is 20% of the width, scaled by the gap width, and the two diameters plus the
            // gap fill the width: 2r + 2r × size + gap = width. For example, width 400, gap 80 and
            // size 0.75 give r ≈ 91.4 and a second radius ≈ 68.6, with the pies centred at x ≈
            // 91.4 and ≈ 331.4.
            double gap = (0.2 * base.Owner.Width) * this.gapWidth;
            double radius = (base.Owner.Width - gap) / (2.0 * (1.0 + this.secondPieSize));
            double secondRadius = this.secondPieSize * radius;
            double centerX = radius;
            double secondCenterX = base.Owner.Width - secondRadius;
            double centerY = base.Owner.Height / 2.0;
            double secondCenterY = centerY;
            // The split count is computed as in DrawBarOfPie.
            int secondaryCount = 0;
            if (!this.hasSplitPosition)
            {
                secondaryCount = base.ColumnCount / 3;
                if ((base.ColumnCount % 3) != 0)
                {
                    secondaryCount++;
                }
            }
            else
            {
                secondaryCount = this.splitPosition;
            }
            this.AccumulateTotals(secondaryCount, 0);
            this.angle = (-3.1415926535897931 * this.secondaryTotal) / this.total;
            // Both radii shrink for explosion only after the centres are fixed.
            radius /= 1.0 + this.explosion;
            secondRadius /= 1.0 + this.explosion;
            int topIndex = 0;
            int bottomIndex = 0;
            double topAngle = 0.0;
            double bottomAngle = 0.0;
            double startAngle = 0.0;
            double connectorAngle = -this.angle;
            // The connector half-angle is capped at the constant shown.
            if (connectorAngle > 1.413716694115407)
            {
                connectorAngle = 1.413716694115407;
            }
            // A zero total leaves startAngle at 0.
            if (!this.total.Equals(0.0))
            {
                startAngle = (-3.1415926535897931 * this.secondaryTotal) / this.total;
            }
            // This loop only measures. It walks the second pie's slices from the same start angle
            // and counts full turns. It records which slice crosses -π/2 and which crosses -3π/2,
            // each shifted by whole turns, together with their mid-angles, to place the connector
            // ends.
            int turns = 0;
            for (int i = base.ColumnCount - secondaryCount; i < base.ColumnCount; i++)
            {
                double value = Rows[0][i];
                double sweep = (6.2831853071795862 * value) / this.secondaryTotal;
                double endAngle = startAngle - sweep;
                if (endAngle < (-6.2831853071795862 * (turns + 1)))
                {
                    turns++;
                }
                if ((startAngle > (-1.5707963267948966 - (6.2831853071795862 * turns))) && (endAngle < (-1.5707963267948966 - (6.2831853071795862 * turns))))
                {
                    topIndex = i;
                    topAngle = startAngle - (sweep / 2.0);
                }
                if ((startAngle > (-4.71238898038469 - (6.2831853071795862 * turns))) && (endAngle < (-4.71238898038469 - (6.2831853071795862 * turns))))
                {
                    bottomIndex = i;
                    bottomAngle = startAngle - (sweep / 2.0);
                }
                startAngle = endAngle;
            }
            this.UpdateExplosion(0, base.ColumnCount);
            // Each connector starts on the main pie at plus or minus connectorAngle, offset by the
            // combined slice's explosion. It ends one radius off the second pie's centre in y,
            // offset by the crossing slice's explosion along its mid-angle.
            this.Canvas.SetOrigin(centerX + (radius * (this.explosion + Math.Cos(connectorAngle))), centerY - (radius * Math.Sin(connectorAngle)));
            this.UpdateExplosion(0, topIndex);
            this.Canvas.MoveTo(secondCenterX + ((secondRadius * this.explosion) * Math.Cos(topAngle)), (secondCenterY + ((secondRadius * this.explosion) * Math.Sin(topAngle))) - secondRadius);
            this.UpdateExplosion(0, base.ColumnCount);
            this.Canvas.SetOrigin(centerX + (radius * (this.explosion + Math.Cos(connectorAngle))), centerY + (radius * Math.Sin(connectorAngle)));
            this.UpdateExplosion(0, bottomIndex);
            this.Canvas.MoveTo(secondCenterX + ((secondRadius * this.explosion) * Math.Cos(bottomAngle)), (secondCenterY + ((secondRadius * this.explosion) * Math.Sin(bottomAngle))) + secondRadius);
            this.Canvas.StrokePath();
            // The main pie is drawn as in DrawBarOfPie: primary slices first, then the combined
            // slice at index ColumnCount.
            for (int j = 0; j <= (base.ColumnCount - secondaryCount); j++)
            {
                double value = this.Rows[0][j];
                this.UpdateExplosion(0, (j == (base.ColumnCount - secondaryCount)) ? base.ColumnCount : j);
                if (j != (base.ColumnCount - secondaryCount))
                {
                    this.DrawSlice(centerX, centerY, radius, value, this.total, j, 0.0, 0);
                    continue;
                }
                this.DrawSlice(centerX, centerY, radius, this.secondaryTotal, this.total, base.ColumnCount, 0.0, 0);
            }
            // Drawing the main pie moved the angle, so it is reset to its starting value before
            // the second pie.
            if (!this.total.Equals(0.0))
            {
                this.angle = (-3.1415926535897931 * this.secondaryTotal) / this.total;
            }
            for (int k = base.ColumnCount - secondaryCount; k < base.ColumnCount; k++)
            {
                double value = Rows[0][k];
                this.UpdateExplosion(0, k);
                // Secondary slices are sized against secondaryTotal, so together they fill the
                // whole second pie.
                this.DrawSlice(secondCenterX, secondCenterY, secondRadius, value, this.secondaryTotal, k, 0.0, 0);
            }
        }
    }
}

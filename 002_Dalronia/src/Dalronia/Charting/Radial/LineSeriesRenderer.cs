/*
 * Draws a line chart in which each series is a polyline across evenly spaced category columns,
 * with more strokes and markers layered on top. Render saves the canvas state, and DrawChart
 * paints in a fixed order. First come the series lines and per-segment colour overrides. Then a
 * vertical line is drawn per column from the lowest to the highest value across all series,
 * followed by optional floating bars between the first and last series and, last, every marker.
 * All x positions come from the owner area's width divided by the column count, and all y
 * positions come from the base Scale.
 */
namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using PlotPoint = Dalronia.Vector;
    using Dalronia.Drawing.Colors;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Xml;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    internal class LineSeriesRenderer : ElementRenderer
    {
        /// <summary>
        /// Fallback stroke colour for the per-column low-high lines when the config gives none.
        /// </summary>
        private ColorValue Black = new ColorValue(SRgbColorSpace.Instance, new double[3]);
        /// <summary>
        /// Colour read from the config in the constructor; it stays null when the nested node is
        /// missing.
        /// </summary>
        private ColorValue color;
        private FloatingBarRenderer floatingBars;
        private ColorValue White = new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 1.0 });

        public LineSeriesRenderer(List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style) : base(rows, owner, canvas, config, style)
        {
            // The floating bars get the same config and style; DrawChart uses them only when they
            // report a custom style.
            this.floatingBars = new FloatingBarRenderer(config, style);
            StyledElement node = null;
            // The node is found through a nested path of element ids, and its colour is parsed
            // with the first series' style.
            node = config.SelectSingleNode(new int[] { 0x130009db, 0x130013c3, 0x25000c3b, 0x25001353 });
            if (node != null)
            {
                this.color = rows[0].Style.ParseColor(node);
            }
        }

        private void DrawLines()
        {
            // Each column gets an equal slot, and points sit at slot centres. For example, width
            // 400 over 4 columns gives step 100 and x = 50, 150, 250, 350.
            double step = base.Owner.Width / ((double) base.ColumnCount);
            for (int i = 0; i < base.RowCount; i++)
            {
                // A row is drawn when it has an explicit line colour or its line is not hidden.
                // Its colour falls back to the style's colour for index i out of RowCount.
                if ((Rows[i].LineColor != null) || !Rows[i].LineHidden)
                {
                    double x = step / 2.0;
                    double y = 0.0;
                    base.Canvas.SetStrokeColor(Rows[i].LineColor ?? Rows[0].Style.GetSeriesColor(i, base.RowCount));
                    for (int j = 0; j < base.ColumnCount; j++)
                    {
                        // A missing value only advances x, which leaves a gap. The next present
                        // value then starts a new run, because its predecessor is NaN.
                        if (double.IsNaN(Rows[i][j]))
                        {
                            x += step;
                        }
                        else
                        {
                            y = base.Scale.ValueToY(Rows[i][j]);
                            // SetOrigin begins a run at the first column, at a point flagged by
                            // StartsNewSegment, or after a gap; MoveTo extends the current run.
                            if (((j == 0) || Rows[i].StartsNewSegment(j)) || double.IsNaN(Rows[i][j - 1]))
                            {
                                base.Canvas.SetOrigin(x, y);
                            }
                            else
                            {
                                base.Canvas.MoveTo(x, y);
                            }
                            x += step;
                        }
                    }
                    // One StrokePath per row strokes all of that row's runs in its colour.
                    base.Canvas.StrokePath();
                }
            }
        }

        private void DrawChart()
        {
            double step = base.Owner.Width / ((double) base.ColumnCount);
            double x = step / 2.0;
            this.DrawLines();
            for (int i = 0; i < base.RowCount; i++)
            {
                // Overrides start at column 1 because each one covers the span from column j - 1
                // to j. For example, j = 1 with step 100 goes from x 50 to 150, matching
                // DrawLines. A segment touching a NaN is skipped.
                for (int j = 1; j < base.ColumnCount; j++)
                {
                    if (this.Rows[i].GetSegmentColor(j) != null)
                    {
                        this.Canvas.SetStrokeColor(this.Rows[i].GetSegmentColor(j));
                        if (!double.IsNaN(this.Rows[i][j - 1]) && !double.IsNaN(this.Rows[i][j]))
                        {
                            double previousY = base.Scale.ValueToY(this.Rows[i][j - 1]);
                            double currentY = base.Scale.ValueToY(this.Rows[i][j]);
                            this.Canvas.SetOrigin(step * (j - 0.5), previousY);
                            this.Canvas.MoveTo(step * (j + 0.5), currentY);
                            this.Canvas.StrokePath();
                        }
                    }
                }
            }
            this.Canvas.SetStrokeColor(this.color ?? this.Black);
            for (int k = 0; k < base.ColumnCount; k++)
            {
                // Low and high track the minimum and maximum across all rows for this column,
                // ignoring NaN. A column with no values draws nothing, but x still advances.
                double low = double.NaN;
                double high = double.NaN;
                for (int m = 0; m < base.RowCount; m++)
                {
                    if (!double.IsNaN(this.Rows[m][k]))
                    {
                        low = double.IsNaN(low) ? this.Rows[m][k] : Math.Min(low, this.Rows[m][k]);
                        high = double.IsNaN(high) ? this.Rows[m][k] : Math.Max(high, this.Rows[m][k]);
                    }
                }
                if (!double.IsNaN(low) && !double.IsNaN(high))
                {
                    this.Canvas.SetOrigin(x, base.Scale.ValueToY(low));
                    this.Canvas.MoveTo(x, base.Scale.ValueToY(high));
                    this.Canvas.StrokePath();
                }
                x += step;
            }
            // The y positions of the first and last series in each column, NaN values included,
            // feed the floating bars.
            List<double> firstValues = new List<double>();
            List<double> lastValues = new List<double>();
            for (int n = 0; n < base.ColumnCount; n++)
            {
                firstValues.Add(base.Scale.ValueToY(this.Rows[0][n]));
                lastValues.Add(base.Scale.ValueToY(this.Rows[base.RowCount - 1][n]));
            }
            if (this.floatingBars.HasCustomStyle)
            {
                this.floatingBars.Draw(firstValues, lastValues, this.Canvas, base.ColumnCount);
            }
            // Marker positions are gathered for every non-NaN value, keyed by row and column, then
            // painted in a second pass after all lines and bars.
            Dictionary<KeyValuePair<int, int>, PlotPoint> points = new Dictionary<KeyValuePair<int, int>, PlotPoint>();
            for (int row = 0; row < base.RowCount; row++)
            {
                for (int column = 0; column < base.ColumnCount; column++)
                {
                    if (!double.IsNaN(this.Rows[row][column]))
                    {
                        double pointX = step * (0.5 + column);
                        double pointY = base.Scale.ValueToY(this.Rows[row][column]);
                        KeyValuePair<int, int> key = new KeyValuePair<int, int>(row, column);
                        points[key] = new PlotPoint(pointX, pointY);
                    }
                }
            }
            for (int row = 0; row < base.RowCount; row++)
            {
                for (int column = 0; column < base.ColumnCount; column++)
                {
                    KeyValuePair<int, int> key = new KeyValuePair<int, int>(row, column);
                    PlotPoint point;
                    if (points.TryGetValue(key, out point))
                    {
                        this.Rows[row].Marker.Draw(point.X, point.Y, column, row, this.Canvas, base.RowCount);
                    }
                }
            }
        }

        public override void Render()
        {
            // Save and restore keep the stroke colours and paths set while drawing from reaching
            // later drawing.
            int state = this.Canvas.SaveState();
            this.DrawChart();
            this.Canvas.RestoreTo(state);
        }
    }
}

/*
 * Draws a chart's data series in one of three styles, chosen by the shading mode: plain lines per
 * row, areas stacked by running totals, or areas stacked as shares of each column's total. Render
 * saves the canvas state, calls one drawing method and restores the state, so line widths and
 * colors set while drawing do not carry into later drawing. Each drawing method first works out
 * screen positions for every row and column through Scale. It then strokes lines segment by
 * segment, fills bands or areas when the fill mode is Stacked, and draws markers otherwise. Last,
 * it passes the first and last rows' screen positions to the floating-bar renderer when that
 * renderer has a custom style.
 */
namespace Dalronia.Charting.Radial {
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using PlotPoint = Dalronia.Vector;
    using System;
    using System.Collections.Generic;
    using Dalronia.Publisher;
    using Dalronia.Xml;
    using Dalronia.Publisher.Rendering;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    
    
    internal class ChartSeriesRenderer : ElementRenderer {
        
        /// <summary>
        /// Draws bars between the first and last rows' screen positions at the end of each drawing
        /// method, and only when HasCustomStyle is true.
        /// </summary>
        private FloatingBarRenderer floatingBars;
        
        /// <summary>
        /// Taken from the element style at construction. None strokes per-segment lines, and
        /// Stacked fills bands or areas in place of drawing markers. In the line and percent modes
        /// it also picks column-centered x positions (None) or edge-to-edge positions (any other
        /// value).
        /// </summary>
        private FillMode2 fillMode;
        
        public ChartSeriesRenderer(System.Collections.Generic.List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style) : 
                base(rows, owner, canvas, config, style) {
            fillMode = style.Fill;
            floatingBars = new FloatingBarRenderer(config, Spec);
        }
        
        /// <summary>
        /// Looks up the line color for one data point and, when there is one, makes it the stroke
        /// color. Callers skip stroking when applied is false, so a point without a line color gets
        /// no segment or outline rather than reusing the previous stroke color.
        /// </summary>
        private void ApplyLineColor(int row, int column, out bool applied) {
            Dalronia.Drawing.Colors.ColorValue color;
            color = Rows[row].GetLineColor(column);
            if ((color != null)) {
                applied = true;
                Canvas.SetStrokeColor(color);
            }
            else {
                applied = false;
            }
        }
        
        /// <summary>
        /// Works like ApplyLineColor for the fill color: a null color leaves the canvas fill color
        /// unchanged and reports false, which keeps the band or area from being filled.
        /// </summary>
        private void ApplyFillColor(int row, int column, out bool applied) {
            Dalronia.Drawing.Colors.ColorValue color;
            color = Rows[row].GetFillColor(column);
            if ((color != null)) {
                applied = true;
                Canvas.SetFillColor(color);
            }
            else {
                applied = false;
            }
        }
        
        /// <summary>
        /// Draws a marker for each stored point, walking every row and column and skipping keys
        /// missing from the dictionary. This is how NaN values in line mode get no marker.
        /// </summary>
        private void DrawMarkers(System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<int, int>, PlotPoint> value) {
            for (int row = 0; (row < RowCount); row = (row + 1)) {
                for (int column = 0; (column < ColumnCount); column = (column + 1)) {
                    int state;
                    // The state is saved and restored around each cell so that whatever one marker
                    // sets does not reach the next.
                    state = Canvas.SaveState();
                    PlotPoint point;
                    System.Collections.Generic.KeyValuePair<int, int> key;
                    key = new System.Collections.Generic.KeyValuePair<int, int>(row, column);
                    if (value.TryGetValue(key, out point)) {
                        Rows[row].Marker.Draw(point.X, point.Y, column, row, Canvas, RowCount);
                    }
                    Canvas.RestoreTo(state);
                }
            }
        }
        
        /// <summary>
        /// Plots each row at its running total down the column, so row r sits at the sum of rows 0
        /// to r, with NaN counted as 0.
        /// </summary>
        private void RenderStacked() {
            Canvas.SetLineWidth(1.5);
            Canvas.SetLineCap(Dalronia.Drawing.LineJoin2.Round);
            Canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Round);
            double[,] totals;
            totals = new double[RowCount, ColumnCount];
            int column;
            int row;
            double value;
            // Row 0 takes its own value and each later row adds its value to the total of the row
            // above, so rows must be visited in order. For a column holding 2, NaN and 3, the
            // totals are 2, 2 and 5.
            for (column = 0; (column < ColumnCount); column = (column + 1)) {
                for (row = 0; (row < RowCount); row = (row + 1)) {
                    value = Rows[row][column];
                    if (double.IsNaN(value)) {
                        value = 0;
                    }
                    if ((row == 0)) {
                        totals[row, column] = value;
                    }
                    else {
                        totals[row, column] = (totals[row - 1, column] + value);
                    }
                }
            }
            // A row with a hidden line still passes this test when there is a fill, but nothing is
            // stroked in this loop unless the fill mode is None.
            for (row = 0; (row < RowCount); row = (row + 1)) {
                Scale.ToCoordinate(0);
                if (((Rows[row].LineHidden == false) 
                            || (fillMode != Dalronia.Charting.Radial.FillMode2.None))) {
                    for (column = 0; (column < ColumnCount); column = (column + 1)) {
                        double x;
                        double y;
                        bool stroked;
                        // Lines sit at the center of each column's slot: with a width of 300 and 3
                        // columns, x is 50, 150 and 250.
                        x = ((Owner.Width / ColumnCount) 
                                    * (0.5 + column));
                        y = Scale.ToCoordinate(totals[row, column]);
                        if ((fillMode == Dalronia.Charting.Radial.FillMode2.None)) {
                            ApplyLineColor(row, column, out stroked);
                            if ((stroked == true)) {
                                // Each segment is stroked on its own so each column can have its
                                // own line color. The first column only sets the origin; later
                                // columns extend from the previous origin, stroke, and set a new
                                // origin at this point for the next segment.
                                if ((column == 0)) {
                                    Canvas.SetOrigin(x, y);
                                }
                                else {
                                    Canvas.MoveTo(x, y);
                                    Canvas.StrokePath();
                                    Canvas.SetOrigin(x, y);
                                }
                            }
                        }
                    }
                }
            }
            // Fills one band per row, from the row below's totals up to this row's, with colors
            // taken from column 0 of the upper row. Here x runs edge to edge, Width / (ColumnCount
            // - 1) apart, unlike the centered line positions.
            if ((fillMode == Dalronia.Charting.Radial.FillMode2.Stacked)) {
                // lower runs from -1 to RowCount - 2, giving one band per row; lower == -1 is the
                // band from the zero line up to row 0.
                for (int lower = -1; (lower < (RowCount - 1)); lower = (lower + 1)) {
                    bool filled;
                    bool stroked;
                    ApplyFillColor((lower + 1), 0, out filled);
                    ApplyLineColor((lower + 1), 0, out stroked);
                    if (((filled == true) 
                                || (stroked == true))) {
                        if ((lower == -1)) {
                            // The first band rises from the zero line at the left edge, follows
                            // row 0's totals, and closes along the zero line from the right edge
                            // back to the left.
                            Canvas.SetOrigin(0, Scale.ToCoordinate(0));
                            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                                Canvas.MoveTo(((Owner.Width / (ColumnCount - 1)) * i), 
                                    Scale.ToCoordinate(totals[0, i]));
                            }
                            Canvas.MoveTo(Owner.Width, Scale.ToCoordinate(0));
                            Canvas.MoveTo(0, Scale.ToCoordinate(0));
                        }
                        else {
                            // Later bands follow the lower row left to right, cross to the upper
                            // row at the last column, follow it right to left and return to the
                            // start, which closes the outline.
                            Canvas.SetOrigin(0, Scale.ToCoordinate(totals[lower, 0]));
                            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                                Canvas.MoveTo(((Owner.Width / (ColumnCount - 1)) * i), 
                                    Scale.ToCoordinate(totals[lower, i]));
                            }
                            Canvas.MoveTo(Owner.Width, Scale.ToCoordinate(totals[(lower + 1), 
                                    (ColumnCount - 1)]));
                            for (int i = (ColumnCount - 1); (i >= 0); i = (i - 1)) {
                                Canvas.MoveTo(((Owner.Width / (ColumnCount - 1)) * i), 
                                    Scale.ToCoordinate(totals[(lower + 1), i]));
                            }
                            Canvas.MoveTo(0, Scale.ToCoordinate(totals[lower, 0]));
                        }
                        // With both colors set, the band is filled and stroked through the fill
                        // mode; with only a fill color it is filled, and with only a line color
                        // its outline is stroked.
                        if ((((filled == true) 
                                    && (stroked != false)) == true)) {
                            Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                        }
                        else if ((filled == true)) {
                            Canvas.FillPath();
                        }
                        else {
                            Canvas.StrokePath();
                        }
                    }
                }
            }
            // Markers are drawn only when there is no stacked fill. They sit at the
            // column-centered x and the running total, for every row, whether or not its line is
            // hidden.
            if ((fillMode != Dalronia.Charting.Radial.FillMode2.Stacked)) {
                for (row = 0; (row < RowCount); row = (row + 1)) {
                    for (column = 0; (column < ColumnCount); column = (column + 1)) {
                        int state;
                        state = Canvas.SaveState();
                        Rows[row].Marker.Draw(((Owner.Width / ColumnCount) 
                                        * (0.5 + column)), Scale.ToCoordinate(totals[row, column]), column, row, Canvas, RowCount);
                        Canvas.RestoreTo(state);
                    }
                }
            }
            // The floating-bar edges are the screen positions of the first and last rows' running
            // totals in each column.
            System.Collections.Generic.List<double> lowerEdge;
            System.Collections.Generic.List<double> upperEdge;
            lowerEdge = new System.Collections.Generic.List<double>();
            upperEdge = new System.Collections.Generic.List<double>();
            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                lowerEdge.Add(Scale.ToCoordinate(totals[0, i]));
                upperEdge.Add(Scale.ToCoordinate(totals[(RowCount - 1), i]));
            }
            if ((floatingBars.HasCustomStyle == true)) {
                floatingBars.Draw(lowerEdge, upperEdge, Canvas, ColumnCount);
            }
        }
        
        /// <summary>
        /// Plots each row as its cumulative share of the column's total of absolute values, scaled
        /// between the screen positions of 0 and 100. Example: the column values 1 and 3 give
        /// shares of 0.25 and 1.0. A column whose values are all 0 or NaN stays at the baseline.
        /// </summary>
        private void RenderPercent() {
            Canvas.SetLineWidth(1.5);
            Canvas.SetLineCap(Dalronia.Drawing.LineJoin2.Round);
            Canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Round);
            double[] columnTotals;
            columnTotals = new double[ColumnCount];
            double[] runningShares;
            runningShares = new double[ColumnCount];
            double[,] levels;
            levels = new double[RowCount, ColumnCount];
            double baseline;
            baseline = Scale.ToCoordinate(0);
            int column;
            for (column = 0; (column < ColumnCount); column = (column + 1)) {
                columnTotals[column] = 0;
                runningShares[column] = 0;
            }
            int row;
            double value;
            // The column total sums absolute values, while the shares below use signed values, so
            // a negative value pulls the running share down. Values -1 and 3 give a total of 4 and
            // running shares of -0.25, then 0.5.
            for (column = 0; (column < ColumnCount); column = (column + 1)) {
                for (row = 0; (row < RowCount); row = (row + 1)) {
                    value = Rows[row][column];
                    if (double.IsNaN(value)) {
                        value = 0;
                    }
                    columnTotals[column] = (columnTotals[column] 
                                + Math.Abs(value));
                }
            }
            double span;
            // Screen distance covered by the values 0 to 100; a running share of 1 lands at
            // baseline + span.
            span = (Scale.ToCoordinate(100) - Scale.ToCoordinate(0));
            System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<int, int>, PlotPoint> points;
            points = new System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<int, int>, PlotPoint>();
            double x;
            double share;
            for (row = 0; (row < RowCount); row = (row + 1)) {
                for (column = 0; (column < ColumnCount); column = (column + 1)) {
                    // With no fill, x is centered in each column's slot; otherwise the first and
                    // last columns sit on the plot's sides. For a width of 300 and 3 columns, that
                    // is 50, 150, 250 versus 0, 150, 300.
                    x = ((fillMode == Dalronia.Charting.Radial.FillMode2.None) 
                                    ? ((Owner.Width / ColumnCount) * (0.5 + column)) 
                                    : ((Owner.Width / (ColumnCount - 1)) * column));
                    share = Rows[row][column];
                    if (double.IsNaN(Rows[row][column])) {
                        share = 0;
                    }
                    runningShares[column] = (runningShares[column] 
                                + ((columnTotals[column] == 0) ? 0 : (share / columnTotals[column])));
                    value = (runningShares[column] * span);
                    value = (value + baseline);
                    // levels keeps the screen y for the floating-bar edges, and points keeps the
                    // same position keyed by (row, column) for the fills and markers.
                    levels[row, column] = value;
                    PlotPoint point;
                    point = new PlotPoint(x, value);
                    System.Collections.Generic.KeyValuePair<int, int> key;
                    key = new System.Collections.Generic.KeyValuePair<int, int>(row, column);
                    points[key] = point;
                    // Without a fill, each segment is stroked on its own, as in RenderStacked;
                    // here the first column sets the origin even when it has no line color.
                    if ((fillMode == Dalronia.Charting.Radial.FillMode2.None)) {
                        if ((column == 0)) {
                            Canvas.SetOrigin(x, 
                                value);
                        }
                        else {
                            bool stroked;
                            ApplyLineColor(row, column, out stroked);
                            if ((stroked == true)) {
                                Canvas.MoveTo(x, value);
                                Canvas.StrokePath();
                                Canvas.SetOrigin(x, value);
                            }
                        }
                    }
                }
            }
            // Bands are traced through the stored points rather than recomputed, with the same
            // layout as RenderStacked: each band lies between row lower and row lower + 1, colored
            // from column 0 of the upper row.
            if ((fillMode == Dalronia.Charting.Radial.FillMode2.Stacked)) {
                for (int lower = -1; (lower < (RowCount - 1)); lower = (lower + 1)) {
                    bool filled;
                    bool stroked;
                    ApplyFillColor((lower + 1), 0, out filled);
                    ApplyLineColor((lower + 1), 0, out stroked);
                    if (((filled == true) 
                                || (stroked == true))) {
                        System.Collections.Generic.KeyValuePair<int, int> key;
                        PlotPoint point;
                        if ((lower == -1)) {
                            // The first band starts on the baseline at the left edge, rises
                            // through row 0's points, and returns along the baseline.
                            Canvas.SetOrigin(0, Scale.ToCoordinate(0));
                            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                                key = new System.Collections.Generic.KeyValuePair<int, int>((lower + 1), i);
                                if (points.TryGetValue(key, out point)) {
                                    Canvas.LineTo(point);
                                }
                            }
                            Canvas.MoveTo(Owner.Width, 
                                Scale.ToCoordinate(0));
                            Canvas.MoveTo(0, Scale.ToCoordinate(0));
                        }
                        else {
                            // Later bands start at the lower row's first point, follow the lower
                            // row, cross to the upper row's last point, follow it back and close
                            // at the start.
                            key = new System.Collections.Generic.KeyValuePair<int, int>(lower, 0);
                            if (points.TryGetValue(key, out point)) {
                                Canvas.MoveTo(point);
                            }
                            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                                key = new System.Collections.Generic.KeyValuePair<int, int>(lower, i);
                                if (points.TryGetValue(key, out point)) {
                                    Canvas.LineTo(point);
                                }
                            }
                            key = new System.Collections.Generic.KeyValuePair<int, int>((lower + 1), (ColumnCount - 1));
                            if (points.TryGetValue(key, out point)) {
                                Canvas.LineTo(point);
                            }
                            for (int i = (ColumnCount - 1); (i >= 0); i = (i - 1)) {
                                key = new System.Collections.Generic.KeyValuePair<int, int>((lower + 1), i);
                                if (points.TryGetValue(key, out point)) {
                                    Canvas.LineTo(point);
                                }
                            }
                            key = new System.Collections.Generic.KeyValuePair<int, int>(lower, 0);
                            if (points.TryGetValue(key, out point)) {
                                Canvas.LineTo(point);
                            }
                        }
                        if ((((filled == true) 
                                    && (stroked != false)) == true)) {
                            Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                        }
                        else if ((filled == true)) {
                            Canvas.FillPath();
                        }
                        else {
                            Canvas.StrokePath();
                        }
                    }
                }
            }
            // Markers are drawn from the same stored points, and only when the areas are not
            // stacked.
            if ((fillMode != Dalronia.Charting.Radial.FillMode2.Stacked)) {
                DrawMarkers(points);
            }
            System.Collections.Generic.List<double> lowerEdge;
            System.Collections.Generic.List<double> upperEdge;
            lowerEdge = new System.Collections.Generic.List<double>();
            upperEdge = new System.Collections.Generic.List<double>();
            // levels already holds screen positions, so the edges need no scale conversion here.
            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                lowerEdge.Add(levels[0, i]);
                upperEdge.Add(levels[(RowCount - 1), i]);
            }
            if ((floatingBars.HasCustomStyle == true)) {
                floatingBars.Draw(lowerEdge, upperEdge, Canvas, ColumnCount);
            }
        }
        
        /// <summary>
        /// Plots raw values as one polyline per row with gaps at NaN values. A NaN point is never
        /// stored, so it gets no segment and no marker, and it splits the stacked fill.
        /// </summary>
        private void RenderLines() {
            Canvas.SetLineWidth(1.5);
            Canvas.SetLineCap(Dalronia.Drawing.LineJoin2.Round);
            Canvas.SetLineJoin(Dalronia.Drawing.LineCap2.Round);
            System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<int, int>, PlotPoint> points;
            points = new System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<int, int>, PlotPoint>();
            int row;
            // Every row's points are stored in this first pass so that the fill pass can look up
            // neighbors by key.
            for (row = 0; (row < RowCount); row = (row + 1)) {
                double x;
                double y;
                PlotPoint point;
                double[] values;
                values = new double[ColumnCount];
                int column;
                for (column = 0; (column < ColumnCount); column = (column + 1)) {
                    values[column] = Rows[row][column];
                }
                Scale.ToCoordinate(0);
                for (column = 0; (column < ColumnCount); column = (column + 1)) {
                    if ((double.IsNaN(values[column]) == false)) {
                        x = ((fillMode == Dalronia.Charting.Radial.FillMode2.None) 
                                    ? ((Owner.Width / ColumnCount) * (0.5 + column)) 
                                    : ((Owner.Width / (ColumnCount - 1)) * column));
                        y = Scale.ToCoordinate(values[column]);
                        point = new PlotPoint(x, y);
                        System.Collections.Generic.KeyValuePair<int, int> key;
                        key = new System.Collections.Generic.KeyValuePair<int, int>(row, column);
                        points[key] = point;
                        bool stroked;
                        // A new run starts at column 0, after a NaN, and where the series reports
                        // a break. column == 0 is tested first, so values[column - 1] is never
                        // read at column 0. A break restarts only the line: both points stay
                        // stored, so the fill below still joins across it.
                        if (((column == 0) 
                                    || ((double.IsNaN(values[(column - 1)]) 
                                    || (Rows[row].IsBreak(column) == true)) == true))) {
                            Canvas.SetOrigin(x, y);
                        }
                        else if ((fillMode == Dalronia.Charting.Radial.FillMode2.None)) {
                            ApplyLineColor(row, column, out stroked);
                            if ((stroked == true)) {
                                Canvas.MoveTo(x, y);
                                Canvas.StrokePath();
                                Canvas.SetOrigin(x, y);
                            }
                        }
                    }
                }
            }
            // With a stacked fill, each unbroken run of stored points in a row becomes one area
            // closed down to the zero line, colored from column 0 of the row.
            if ((fillMode == Dalronia.Charting.Radial.FillMode2.Stacked)) {
                for (row = 0; (row < RowCount); row = (row + 1)) {
                    bool started;
                    PlotPoint first;
                    bool filled;
                    bool stroked;
                    started = false;
                    first = new PlotPoint(0, 0);
                    ApplyFillColor(row, 0, out filled);
                    ApplyLineColor(row, 0, out stroked);
                    if (((filled == true) 
                                || (stroked == true))) {
                        for (int column = 0; (column < ColumnCount); column = (column + 1)) {
                            System.Collections.Generic.KeyValuePair<int, int> current;
                            System.Collections.Generic.KeyValuePair<int, int> next;
                            PlotPoint point;
                            current = new System.Collections.Generic.KeyValuePair<int, int>(row, column);
                            next = new System.Collections.Generic.KeyValuePair<int, int>(row, (column + 1));
                            // A stored point either opens a run, and is kept as first, or extends
                            // the current run; a missing point ends any run, so the next stored
                            // point opens a new one.
                            if (points.TryGetValue(current, out point)) {
                                if ((started == false)) {
                                    started = true;
                                    first = point;
                                    Canvas.MoveTo(point);
                                }
                                else {
                                    Canvas.LineTo(point);
                                }
                                PlotPoint following;
                                // When the next column has no point, which includes the column
                                // past the last one, the run is closed. The outline goes down to
                                // the zero line under this point, along it to below the first
                                // point and back up to the first point, then is filled and/or
                                // stroked. Points in columns 0, 1, 3 and 4 give two areas.
                                if ((points.TryGetValue(next, out following) != true)) {
                                    Canvas.MoveTo(point.X, 
                                        Scale.ToCoordinate(0));
                                    Canvas.MoveTo(first.X, Scale.ToCoordinate(0));
                                    Canvas.LineTo(first);
                                    if ((((filled == true) 
                                                && (stroked != false)) == true)) {
                                        Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                                    }
                                    else if ((filled == true)) {
                                        Canvas.FillPath();
                                    }
                                    else {
                                        Canvas.StrokePath();
                                    }
                                }
                            }
                            else {
                                started = false;
                            }
                        }
                    }
                }
            }
            if ((fillMode != Dalronia.Charting.Radial.FillMode2.Stacked)) {
                DrawMarkers(points);
            }
            System.Collections.Generic.List<double> lowerEdge;
            System.Collections.Generic.List<double> upperEdge;
            lowerEdge = new System.Collections.Generic.List<double>();
            upperEdge = new System.Collections.Generic.List<double>();
            for (int i = 0; (i < ColumnCount); i = (i + 1)) {
                // The edges convert the first and last rows' raw values through the scale, NaN
                // values included.
                lowerEdge.Add(Scale.ToCoordinate(Rows[0][i]));
                upperEdge.Add(Scale.ToCoordinate(Rows[(RowCount - 1)][i]));
            }
            if ((floatingBars.HasCustomStyle == true)) {
                floatingBars.Draw(lowerEdge, upperEdge, Canvas, ColumnCount);
            }
        }
        
        public override void Render() {
            int state;
            state = Canvas.SaveState();
            // Default is drawn the same as Lines. A shading not listed here draws nothing, and the
            // saved state is still restored.
            switch (Spec.Shading) {
                case Dalronia.Charting.Radial.DefaultMode.Default:
                case Dalronia.Charting.Radial.DefaultMode.Lines:
                    RenderLines();
                    break;
                case Dalronia.Charting.Radial.DefaultMode.PercentArea:
                    RenderPercent();
                    break;
                case Dalronia.Charting.Radial.DefaultMode.StackedArea:
                    RenderStacked();
                    break;
            }
            Canvas.RestoreTo(state);
        }
    }
}

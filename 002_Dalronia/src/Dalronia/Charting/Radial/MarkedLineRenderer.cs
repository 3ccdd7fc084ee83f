/*
 * Render draws the chart in two passes inside one saved graphics state. The first pass traces a
 * path through the points of each visible series. The second draws every series' markers on top of
 * those lines. Every point goes through GetPoint, which maps it through the two axis renderers
 * taken at construction. A point that maps to NaN is left out and breaks its series' line.
 */
using System;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    /// <summary>
    /// Scatter chart form (AxisKind.LineMarked; its axes read the X and Y values): each point is
    /// placed by its own X on the first axis and Y on the second, as PointRenderer places bubbles;
    /// the points of a series are joined by its line unless the line is hidden, and marked.
    /// </summary>
    internal class MarkedLineRenderer : ElementRenderer
    {
        /// <summary>
        /// Null when the first series is not an AxisRenderer. Render then draws nothing. The same
        /// holds for the vertical axis and the second series.
        /// </summary>
        private AxisRenderer horizontalAxis;
        private AxisRenderer verticalAxis;

        public MarkedLineRenderer( List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style )
            : base( rows, owner, canvas, config, style )
        {
            this.horizontalAxis = this.FirstSeries as AxisRenderer;
            this.verticalAxis = this.SecondSeries as AxisRenderer;
        }

        private bool GetPoint( int row, int column, out double x, out double y )
        {
            // X comes from the row's own X value, not from the column position, so points need not
            // be evenly spaced.
            x = this.horizontalAxis.ValueToX( this.Rows[row].GetX( column ) );
            y = this.verticalAxis.ValueToY( this.Rows[row].GetY( column ) );
            return !Double.IsNaN( x ) && !Double.IsNaN( y );
        }

        public override void Render()
        {
            if ( this.horizontalAxis == null || this.verticalAxis == null )
                return;
            // The saved state is restored at the end, so the line width and colours set here do
            // not outlast Render.
            int state = this.Canvas.SaveState();
            this.Canvas.SetLineWidth( 1.5 );
            for ( int row = 0; row < this.RowCount; row++ )
            {
                if ( this.Rows[row].LineHidden )
                    continue;
                // Tracks whether a segment is in progress. A missing point clears it, so the next
                // valid point starts a new segment instead of joining across the gap. Example:
                // valid points in columns 0, 1 and 3 give one segment for 0 to 1 and a new start
                // at 3.
                bool open = false;
                for ( int column = 0; column < this.ColumnCount; column++ )
                {
                    double x, y;
                    if ( !GetPoint( row, column, out x, out y ) )
                    {
                        open = false;
                        continue;
                    }
                    // The series can also force a new segment at a column through
                    // StartsNewSegment.
                    if ( !open || this.Rows[row].StartsNewSegment( column ) )
                        this.Canvas.SetOrigin( x, y );
                    else
                        this.Canvas.MoveTo( x, y );
                    open = true;
                }
                // Only the colour of column 0 is used for the whole line. Without a colour the
                // path is not stroked.
                Dalronia.Drawing.Colors.ColorValue color = this.Rows[row].GetLineColor( 0 );
                if ( color != null )
                {
                    this.Canvas.SetStrokeColor( color );
                    this.Canvas.StrokePath();
                }
                else
                    this.Canvas.SetFillMode( Dalronia.Drawing.PenStyle.None );
            }
            // Markers are drawn for every row, including rows whose line is hidden. Each marker
            // runs in its own saved state so its settings do not carry over to the next one.
            for ( int row = 0; row < this.RowCount; row++ )
                for ( int column = 0; column < this.ColumnCount; column++ )
                {
                    double x, y;
                    if ( !GetPoint( row, column, out x, out y ) )
                        continue;
                    int marker = this.Canvas.SaveState();
                    this.Rows[row].Marker.Draw( x, y, column, row, this.Canvas, this.RowCount );
                    this.Canvas.RestoreTo( marker );
                }
            this.Canvas.RestoreTo( state );
        }
    }
}

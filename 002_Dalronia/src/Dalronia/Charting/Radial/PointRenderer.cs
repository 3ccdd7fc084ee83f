/*
 * Draws a bubble chart. Each point of each series is placed by mapping its X value through the
 * first axis and its Y value through the second, and is drawn as a circle whose size comes from
 * the series. Points whose mapped X, mapped Y or size is NaN are skipped, and a point with neither
 * a fill nor a stroke color adds no circle. The canvas state is saved before drawing and restored
 * afterwards.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using System;
using System.Collections.Generic;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    /// <summary>
    /// Bubble chart form that handles a simple bubble chart.
    /// </summary>
    internal class PointRenderer : ElementRenderer
    {
        /// <summary>
        /// Taken from FirstSeries in the constructor; null when that part is not an AxisRenderer.
        /// </summary>
        private AxisRenderer horizontalAxis; // horizontal axis
        private AxisRenderer verticalAxis; // vertical axis

        /// <summary>
        /// Initializes an instance of the <see cref="PointRenderer"/> class.
        /// </summary>
        /// <param name="rows">Collection of series objects.</param>
        /// <param name="owner">Chart area.</param>
        /// <param name="canvas">Form context.</param>
        /// <param name="config">The underlying node that defines this chart.</param>
        public PointRenderer( List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style )
            : base( rows, owner, canvas, config, style )
        {
            // The casts are done once, here. Render calls both axes for every point, so both parts
            // must be AxisRenderer instances before Render runs.
            this.horizontalAxis = this.FirstSeries as AxisRenderer;
            this.verticalAxis = this.SecondSeries as AxisRenderer;
        }

        /// <summary>
        /// Sets the canvas stroke color only when the series has one for this point, and reports
        /// through stroked whether it did.
        /// </summary>
        private void TryStrokePoint( int row, int column, out bool stroked )
        {
            Dalronia.Drawing.Colors.ColorValue color = this.Rows[row].GetStrokeColor( column );

            if ( color != null )
            {
                stroked = true;
                this.Canvas.SetStrokeColor( color );
            }
            else
            {
                stroked = false;
            }
        }

        /// <summary>
        /// Fill counterpart of TryStrokePoint: it changes the canvas fill color only when the
        /// series has a fill for this point.
        /// </summary>
        public void TryFillPoint( int row, int column, out bool filled )
        {
            Dalronia.Drawing.Colors.ColorValue color = this.Rows[row].GetFillColor( column );

            if ( color != null )
            {
                filled = true;
                this.Canvas.SetFillColor( color );
            }
            else
            {
                filled = false;
            }
        }

        /// <summary>
        /// Renders the bubble form.
        /// </summary>
        public override void Render()
        {
            int state = Canvas.SaveState();

            for ( int r = 0; r < this.RowCount; r++ )
            {
                for ( int column = 0; column < this.ColumnCount; column++ )
                {
                    // Both axis mappings run before the NaN check, so a NaN coming out of either
                    // mapping also skips the point.
                    double x = this.horizontalAxis.ValueToX( this.Rows[r].GetX( column ) );
                    double y = this.verticalAxis.ValueToY( this.Rows[r].GetY( column ) );
                    double size = this.Rows[r].GetSize( column );

                    if ( Double.IsNaN( x ) == false &&
                         Double.IsNaN( y ) == false &&
                         Double.IsNaN( size ) == false )
                    {
                        bool filled;
                        TryFillPoint( r, column, out filled );

                        bool stroked;
                        TryStrokePoint( r, column, out stroked );

                        if ( filled || stroked )
                            Canvas.AddCircle( x, y, size );

                        if ( filled && stroked )
                            Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                        else if ( filled )
                            Canvas.FillPath();
                        else if ( stroked )
                            Canvas.StrokePath();
                    }
                }
            }

            Canvas.RestoreTo( state );
        }
    }
}

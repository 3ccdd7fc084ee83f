using System;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    /// <summary>
    /// Radar chart form (AxisKind.Line; its axis draws the polar grid): each series is a closed
    /// polygon around the centre of the area, one corner per category. The corners follow the
    /// grid of AxisRenderer.DrawPolarGrid: the first on the vertical through the centre, then
    /// 2*PI/count further on each, at half of the axis' height for the value.
    /// </summary>
    internal class LineChartRenderer : ElementRenderer
    {
        public LineChartRenderer( List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style )
            : base( rows, owner, canvas, config, style )
        {
        }

        private bool GetCorner( int row, int column, out double x, out double y )
        {
            double value = this.Rows[row][column];
            double angle = -Math.PI - column * ( Math.PI * 2 / this.ColumnCount );
            double radius = ( Double.IsNaN( value ) || this.Scale == null ) ? Double.NaN : this.Scale.ValueToY( value ) / 2;
            x = this.Owner.Width / 2 + radius * Math.Sin( angle );
            y = this.Owner.Height / 2 - radius * Math.Cos( angle );
            return !Double.IsNaN( radius );
        }

        public override void Render()
        {
            if ( this.ColumnCount == 0 )
                return;
            int state = this.Canvas.SaveState();
            this.Canvas.SetLineWidth( 1.5 );
            for ( int row = 0; row < this.RowCount; row++ )
            {
                // The outline, closed back to the first corner; a missing value breaks it.
                double x, y, firstX = 0, firstY = 0;
                bool open = false, closed = true;
                for ( int column = 0; column < this.ColumnCount; column++ )
                {
                    if ( !GetCorner( row, column, out x, out y ) )
                    {
                        closed = false;
                        open = false;
                        continue;
                    }
                    if ( !open || this.Rows[row].IsBreak( column ) )
                    {
                        if ( column == 0 ) { firstX = x; firstY = y; }
                        else closed = false;
                        this.Canvas.SetOrigin( x, y );
                        open = true;
                    }
                    else
                        this.Canvas.MoveTo( x, y );
                }
                if ( closed && this.ColumnCount > 1 && !this.Rows[row].IsBreak( 0 ) )
                    this.Canvas.MoveTo( firstX, firstY );
                Dalronia.Drawing.Colors.ColorValue color = this.Rows[row].GetLineColor( 0 );
                if ( color != null )
                {
                    this.Canvas.SetStrokeColor( color );
                    this.Canvas.StrokePath();
                }
                else
                    this.Canvas.SetFillMode( Dalronia.Drawing.PenStyle.None );
            }
            for ( int row = 0; row < this.RowCount; row++ )
                for ( int column = 0; column < this.ColumnCount; column++ )
                {
                    double x, y;
                    if ( !GetCorner( row, column, out x, out y ) )
                        continue;
                    int marker = this.Canvas.SaveState();
                    this.Rows[row].Marker.Draw( x, y, column, row, this.Canvas, this.RowCount );
                    this.Canvas.RestoreTo( marker );
                }
            this.Canvas.RestoreTo( state );
        }
    }
}

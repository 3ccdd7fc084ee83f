/*
 * Draws a column chart in one of three layouts: clustered, stacked or percent-stacked. The
 * constructor reads the gap width, the overlap and the trend-line settings from the config node.
 * Render works out the bar width from those settings and the chart width, then picks a layout from
 * Spec.Shading. The stacked layouts first store each visible point's rectangle in two dictionaries
 * keyed by (series, category), then may draw a trend line, and then paint the bars through
 * DrawVerticalBars. The clustered layout paints each bar as soon as it is placed. ApplyFill and
 * ApplyStroke set the canvas colors for a point and report whether it has a fill or a stroke.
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
    /// Column chart form that handles a simple column chart.
    /// </summary>
    internal class ColumnRenderer : ElementRenderer
    {
        /// <summary>
        /// Set in Render to Owner.Width divided by ColumnCount: the horizontal space given to one
        /// category, gaps included.
        /// </summary>
        private double categoryWidth;   // chart width / number of categories
        /// <summary>
        /// Set in Render so that the leading gap, the RowCount bar advances and the trailing gap of
        /// a category add up exactly to categoryWidth.
        /// </summary>
        private double barWidth; // width of a single bar
        /// <summary>
        /// Holds the configured overlap percentage divided by 100. Each series inside a category
        /// moves the position right by (1 - overlap) bar widths, so 0.5 starts each bar half a bar
        /// width after the previous one.
        /// </summary>
        private double overlap; // Overlap of bars in series

        /// <summary>
        /// Set only by the presence of the trend node. The stacked and percent-stacked layouts read
        /// it; the clustered layout ignores it.
        /// </summary>
        private bool showTrend;   // Do draw a trend line or not
        /// <summary>
        /// Default trend color, black in sRGB, kept when the config has no trend color node.
        /// </summary>
        private Dalronia.Drawing.Colors.ColorValue trendColor = new Dalronia.Drawing.Colors.ColorValue( Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { 0, 0, 0 } );
        /// <summary>
        /// Holds a percentage of the bar width until the constructor divides it by 200, which gives
        /// the gap on each side of a category in bar widths. The default 150 becomes 0.75.
        /// </summary>
        private double gapWidth = 150.0d;

        /// <summary>
        /// Initializes a new instance of <see cref="ColumnRenderer"/> class.
        /// </summary>
        /// <param name="rows">Values to show in bar chart</param>
        /// <param name="owner">Chart area</param>
        /// <param name="canvas">Form context</param>
        /// <param name="config">Underlying node that defines this control</param>
        public ColumnRenderer( List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style )
            : base( rows, owner, canvas, config, style )
        {
            var gapNode = config.FindChild( 318769424 ); // chart sizing value holder
            var overlapNode = config.FindChild( 318770971 ); // chart relative sizing value holder
            var trendNode = config.FindChild( 318771811 ); // trendline plot
            var trendColorNode = config.SelectSingleNode( new int[] { 318771811, 318772163, 620760123, 620761939 } ); // trendline plot line color

            if ( trendNode != null )
                this.showTrend = true;

            // The color is parsed through the first series' style, so a trend color node needs
            // Rows to hold at least one series.
            if ( trendColorNode != null )
                this.trendColor = this.Rows[0].Style.ParseColor( trendColorNode );

            // A failed TryParse writes 0 into gapWidth, so the default 150 is put back. With no
            // gap node, the field initializer's 150 stands.
            if ( gapNode != null && !Double.TryParse( gapNode.Attributes[5856].ToString(), out gapWidth ) )
                gapWidth = 150.0;

            // Same fallback for the overlap: unparsable text and a missing node both leave it at
            // 0.
            if ( overlapNode != null && !Double.TryParse( overlapNode.Attributes[5856].ToString(), out overlap ) )
                overlap = 0.0;
            // For example, a configured overlap of 50 becomes 0.5.
            overlap /= 100.0;

            // overlaps from 0% to 100% (let 100% to refer to neighbors overlap and 0% to none overlap)
            gapWidth /= 200.0;
        }

        /// <summary>
        /// Sets the canvas fill color only when the series has a fill for this point, and reports
        /// through filled whether it did. Otherwise the canvas fill is left unchanged.
        /// </summary>
        private void ApplyFill( int row, int column, out bool filled )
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
        /// Stroke counterpart of ApplyFill: it changes the canvas stroke color only when the series
        /// has one for this point.
        /// </summary>
        private void ApplyStroke( int row, int column, out bool stroked )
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
        /// Draws vertical bars
        /// </summary>
        /// <param name="topLeft">Top left positions</param>
        /// <param name="bottomRight">Bottom right positions</param>
        private void DrawVerticalBars(
            Dictionary<KeyValuePair<int, int>, Vector> topLeft,
            Dictionary<KeyValuePair<int, int>, Vector> bottomRight )
        {
            // The outer loop is categories and the inner loop is series, so within a category a
            // later series paints over an earlier one where their bars overlap.
            for ( int a = 0; a < this.ColumnCount; a++ )
                for ( int r = 0; r < this.RowCount; r++ )
                {
                    // The dictionaries hold entries only for points the layout pass stored. Points
                    // without an entry are skipped here.
                    if ( topLeft.ContainsKey( new KeyValuePair<int, int>( r, a ) ) )
                    {
                        bool filled;
                        this.ApplyFill( r, a, out filled );

                        bool stroked;
                        this.ApplyStroke( r, a, out stroked );

                        var key = new KeyValuePair<int, int>( r, a );

                        // A point with neither a fill nor a stroke adds no rectangle and paints
                        // nothing.
                        if ( filled || stroked )
                        {
                            this.Canvas.LineTo(
                                topLeft[key].X, topLeft[key].Y,
                                bottomRight[key].X, bottomRight[key].Y );
                        }

                        if ( filled && stroked )
                            this.Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                        else if ( filled )
                            this.Canvas.FillPath();
                        else if ( stroked )
                            Canvas.StrokePath();
                    }
                }
        }

        /// <summary>
        /// Draws trend line
        /// </summary>
        /// <param name="topLeft">Top left positions</param>
        /// <param name="bottomRight">Bottom right positions</param>
        private void DrawTrend(
            Dictionary<KeyValuePair<int, int>, Vector> topLeft,
            Dictionary<KeyValuePair<int, int>, Vector> bottomRight )
        {
            // The current stroke color is kept so that the trend color applies only to the trend
            // segments; it is put back at the end.
            Dalronia.Drawing.Colors.ColorValue previousColor = Canvas.State.StrokeColor;
            Canvas.SetStrokeColor( this.trendColor );

            // each series
            for ( int r = 0; r < this.RowCount; r++ )
            {
                // nothing was drawn so far
                var previous = new KeyValuePair<int, int>( -1, -1 );
                // each column
                for ( int column = 0; column >= 0 && column < this.ColumnCount; column++ )
                {
                    if ( topLeft.ContainsKey( new KeyValuePair<int, int>( r, column ) ) )
                    {
                        var key = new KeyValuePair<int, int>( r, column );

                        // Segments join consecutive stored points of one series, passing over
                        // categories that have no entry. The (-1, -1) start value means the first
                        // stored point draws no segment.
                        if ( previous.Key != -1 )
                        {
                            // Each segment runs from the right edge of the previous bar to the
                            // left edge of the current one.
                            double x1 = bottomRight[previous].X;
                            double x2 = topLeft[key].X;
                            // Negative values use the topLeft Y and others the bottomRight Y. In
                            // the stacked layouts this is the end of the bar the stack grew
                            // toward.
                            double y1 = this.Rows[previous.Key][previous.Value] < 0.0 ? topLeft[previous].Y : bottomRight[previous].Y;
                            double y2 = this.Rows[key.Key][key.Value] < 0.0 ? topLeft[key].Y : bottomRight[key].Y;

                            Canvas.SetOrigin( x1, y1 );
                            Canvas.MoveTo( x2, y2 );
                        }

                        Canvas.StrokePath();

                        previous = key;
                    }
                }
            }

            Canvas.SetStrokeColor( previousColor );
        }

        /// <summary>
        /// Places and paints each visible point at once and stores no rectangles, so this layout
        /// draws no trend line.
        /// </summary>
        private void DrawVerticalClusteredBars()
        {
            double position = 0d;
            var zero =
            Scale.ValueToY( 0.0 );

            // The baseline is held within 0 to Owner.Height, so when the axis zero lies outside
            // the area, bars start at the nearer edge.
            zero = Math.Min( zero, Owner.Height );
            zero = Math.Max( zero, 0.0 );

            for ( int r = 0; r < this.ColumnCount; r++ )
            {
                // * SPACE
                //   before each item stored in each vertical row
                position += this.barWidth * this.gapWidth;

                for ( int row = 0; row < this.RowCount; row++ )
                {
                    double value = this.Rows[row][r];

                    // NaN and hidden points paint nothing but still advance the position below, so
                    // each series keeps its own slot.
                    if ( Double.IsNaN( value ) == false && !this.Rows[row].IsHidden( r ) )
                    {
                        bool filled;
                        this.ApplyFill( row, r, out filled );

                        bool stroked;
                        this.ApplyStroke( row, r, out stroked );

                        double top = Scale.ValueToY( value );

                        // Min and Max order the two edges so the left one is smaller whatever the
                        // sign of barWidth.
                        double X = Math.Min( position + this.barWidth, position );
                        double right = Math.Max( position, position + this.barWidth );

                        // The rectangle spans from the clamped baseline to the Y of the value.
                        if ( filled || stroked )
                            this.Canvas.LineTo( X, zero, right, top );

                        if ( filled && stroked )
                            this.Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                        else if ( filled )
                            this.Canvas.FillPath();
                        else if ( stroked )
                            this.Canvas.StrokePath();
                    }

                    position += ( 1.0d - this.overlap ) * this.barWidth;
                }

                // The overlap term makes up for the last series' (1 - overlap) advance. With gap
                // 0.75, overlap 0 and two series, a category takes 0.75 + 2 + 0.75 = 3.5 bar
                // widths.
                position += this.barWidth * ( this.gapWidth + this.overlap );
            }
        }

        /// <summary>
        /// Stacked figures
        /// </summary>
        private void DrawVerticalStackedBars()
        {
            // Builds the rectangles first so that the trend line, when enabled, can read them
            // before the bars are painted.
            double position = 0d;
            var topLeft =
            new Dictionary<KeyValuePair<int, int>, Vector>();
            var bottomRight =
            new Dictionary<KeyValuePair<int, int>, Vector>();
            var zero =
            Scale.ValueToY( 0.0 );

            zero = Math.Min( zero, Owner.Height );
            zero = Math.Max( zero, 0.0 );

            for ( int r = 0; r < this.ColumnCount; r++ )
            {
                // Negative and positive values keep separate running ends, both starting at the
                // baseline, so each sign stacks on its own side.
                double negative = zero;
                double positive = zero;

                // * SPACE
                //   before each item stored in each vertical row
                position += this.barWidth * this.gapWidth;

                for ( int row = 0; row < this.RowCount; row++ )
                {
                    double value = this.Rows[row][r];

                    if ( Double.IsNaN( value ) == false && !this.Rows[row].IsHidden( r ) )
                    {
                        var key = new KeyValuePair<int, int>( row, r );
                        double top = Scale.ValueToY( value );

                        double X = Math.Min( position + this.barWidth, position );
                        double right = Math.Max( position, position + this.barWidth );

                        Vector first, second;

                        if ( value < 0.0d )
                        {
                            // With zero 50 and top 30, the height is 20. If negative is still 50,
                            // the bar spans Y 30 to 50 and negative becomes 30 for the next
                            // negative value.
                            first = new Vector( X, negative - ( zero - top ) );
                            second = new Vector( right, negative );
                            negative -= zero - top;
                        }
                        else
                        {
                            // A positive value spans from the current positive end to that end
                            // plus (top - zero), and the end then moves by the same amount.
                            first = new Vector( X, positive );
                            second = new Vector( right, positive + ( top - zero ) );
                            positive += top - zero;
                        }

                        topLeft[key] = first;
                        bottomRight[key] = second;
                    }

                    // * INNER SPACE
                    //   between each item stored in single vertical row
                    position += ( 1.0 - this.overlap ) * this.barWidth;
                }

                // * INNER SPACE
                //   after each item stored in each vertical row
                position += this.barWidth * ( this.gapWidth + this.overlap );
            }

            // The trend is drawn before the bars, so the bars are painted over it.
            if ( this.showTrend )
                DrawTrend( topLeft, bottomRight );

            DrawVerticalBars( topLeft, bottomRight );
        }

        /// <summary>
        /// Percent stacked
        /// </summary>
        private void DrawVuerticalFixedStackedBars()
        {
            // Scales each category's visible values to shares of the sum of their absolute values,
            // and stacks the shares over the span between 0 and 100 on the scale.
            double position = 0.0;
            Dictionary<KeyValuePair<int, int>, Vector> topLeft =
            new Dictionary<KeyValuePair<int, int>, Vector>();
            Dictionary<KeyValuePair<int, int>, Vector> bottomRight =
            new Dictionary<KeyValuePair<int, int>, Vector>();
            double zero =
            Scale.ValueToY( 0.0 );

            zero = Math.Min( zero, Owner.Height );
            zero = Math.Max( zero, 0.0 );

            double limit =
            Owner.Height;

            for ( int r = 0; r < this.ColumnCount; r++ )
            {
                double negative = zero;
                double positive = zero;

                // * SPACE
                //   before each item stored in each vertical row
                position += this.barWidth * this.gapWidth;

                // Absolute values are summed so negative values count toward the whole. Values 30,
                // -10 and 60 give a total of 100 and shares of 0.3, 0.1 and 0.6.
                double total = 0.0;
                for ( int row = 0; row < this.RowCount; row++ )
                {
                    double value = this.Rows[row][r];

                    if ( Double.IsNaN( value ) == false && !this.Rows[row].IsHidden( r ) )
                        total += Math.Abs( value );
                }

                // When no visible value is non-zero, the whole category is passed over and no
                // entries are stored. The advance matches what the loop below would make.
                if ( total == 0.0 )
                {
                    position += this.RowCount * ( 1.0 - this.overlap ) * this.barWidth;
                    position += this.barWidth * ( this.gapWidth + this.overlap );
                }
                else
                {
                    // The height of 100 on the scale in canvas units; each bar's height is this
                    // span times its share.
                    double span = this.Scale.ValueToY( 100.0d ) -
                    this.Scale.ValueToY( 0.0 );

                    for ( int row = 0; row < this.RowCount; row++ )
                    {
                        double value = this.Rows[row][r];

                        if ( Double.IsNaN( value ) == false && !this.Rows[row].IsHidden( r ) )
                        {
                            double share = Math.Abs( value ) / total;

                            var key = new KeyValuePair<int, int>( row, r );

                            double X = Math.Min( position + this.barWidth, position );
                            double right = Math.Max( position, position + this.barWidth );

                            Vector first, second;

                            double height = span * share;

                            // Zero values take the negative branch with zero height.
                            if ( value > 0.0d )
                            {
                                // Positive bars are clipped so that neither end passes limit
                                // (Owner.Height).
                                first = new Vector( X, Math.Min( positive, limit ) );
                                second = new Vector( right, Math.Min( height + positive, limit ) );
                                positive += height;
                            }
                            else
                            {
                                // Negative bars are clipped so that neither end goes below 0.
                                first = new Vector( X, Math.Max( 0.0, negative - height ) );
                                second = new Vector( right, Math.Max( 0.0, negative ) );
                                negative -= height;
                            }

                            topLeft[key] = first;
                            bottomRight[key] = second;
                        }

                        // * INNER SPACE
                        //   between each item stored in single vertical row
                        position += ( 1.0 - this.overlap ) * this.barWidth;
                    }

                    // * INNER SPACE
                    //   after each item stored in each vertical row
                    position += this.barWidth * ( this.gapWidth + this.overlap );
                }
            }

            if ( this.showTrend )
                DrawTrend( topLeft, bottomRight );

            DrawVerticalBars( topLeft, bottomRight );
        }

        /// <summary>
        /// Renders the form
        /// </summary>
        public override void Render()
        {
            // The saved state is restored at the end, which undoes the fill, stroke and mode
            // changes made by the layouts.
            int state = Canvas.SaveState();

            // calculate step between values
            categoryWidth = Owner.Width / ColumnCount;
            // Owner.Width 400 with 4 categories gives categoryWidth 100. With gap 0.75, overlap 0
            // and 2 series the divisor is 3.5, so barWidth is about 28.57.
            barWidth = categoryWidth / ( 2.0 * gapWidth + ( 1.0 - overlap ) * RowCount + overlap );

            // vertical bar chart
            switch ( this.Spec.Shading )
            {
                // Shading values not listed in this switch fall through and draw nothing.
                case DefaultMode.Default:
                case DefaultMode.Standard:
                case DefaultMode.Lines:
                    this.DrawVerticalClusteredBars();
                    break;

                case DefaultMode.PercentArea:
                    this.DrawVuerticalFixedStackedBars();
                    break;

                case DefaultMode.StackedArea:
                    this.DrawVerticalStackedBars();
                    break;
            }

            Canvas.RestoreTo( state );
        }
    }
}

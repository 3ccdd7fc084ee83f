using Dalronia.Diagrams.Shapes;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using System;
using System.Collections.Generic;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    /// <summary>
    /// Abstract form class that serves as base class for charts
    /// </summary>
    internal abstract class ElementRenderer
    {
        protected List<Series> Rows;
        protected int ColumnCount;
        protected int RowCount;
        protected GraphicsContext Canvas;
        protected ChartArea Owner;
        protected StyledElement Config;
        protected ElementStyle Spec;
        protected bool UsesSharedScale;
        protected ChartPart FirstSeries;
        protected ChartPart SecondSeries;

        /// <summary>
        /// Initializes the ElementRenderer class
        /// </summary>
        /// <param name="rows">Data series collections</param>
        /// <param name="owner">Chart area</param>
        /// <param name="canvas">Form context</param>
        /// <param name="config">Chart settings</param>
        /// <param name="style">Field to store the style parameters</param>
        protected ElementRenderer( List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style )
        {
            this.Spec = style;
            this.Rows = rows;
            this.Canvas = canvas;
            this.Owner = owner;
            this.Config = config;

            // count series and categories
            for ( int a = 0; a < rows.Count; a++ )
                this.ColumnCount = Math.Max( this.ColumnCount, rows[a].LastIndex + 1 );
            this.RowCount = rows.Count;

            // chart area
            this.UsesSharedScale = config != null && config.FindChild( 318772994 ) != null && PresentationHelpers.ReadToggle( config.FindChild( 318772994 ) );

            // chart axes
            if ( config != null )
                foreach ( IXmlNode item in config.Children )
                    if ( item.Name.LocalName.Code == 355 )
                    {
                        var id = PresentationHelpers.ReadAttributeText( item, 5856 );

                        if ( id != "0" )
                        {
                            if ( FirstSeries == null )
                            {
                                // GetRenderer may return null for an unknown id, which leaves the
                                // slot empty so the next axis node can fill it.
                                FirstSeries = owner.GetRenderer( id );
                                if ( FirstSeries != null )
                                    FirstSeries.OnDataChanged( this );
                            }
                            else if ( SecondSeries == null )
                            {
                                SecondSeries = owner.GetRenderer( id );
                                if ( SecondSeries != null )
                                    SecondSeries.OnDataChanged( this );
                            }
                        }
                    }
        }

        /// <summary>
        /// Draw the chart
        /// </summary>
        public abstract void Render();

        /// <summary>
        /// Fill alone, stroke alone or both; with neither flag set, the current path is left as it
        /// is.
        /// </summary>
        private void DrawMarker( bool fill, bool stroke )
        {
            if ( fill )
            {
                if ( stroke != false )
                    Canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
                else
                    Canvas.FillPath();
            }
            else if ( stroke )
                Canvas.StrokePath();
        }

        /// <summary>
        /// Creates a form chart based on chart type
        /// </summary>
        /// <param name="spec">Style provider</param>
        /// <param name="rows">Values to store in each form</param>
        /// <param name="owner">Chart area</param>
        /// <param name="canvas">Form context</param>
        /// <param name="config">Chart settings</param>
        /// <returns>Returns created form</returns>
        public static ElementRenderer Create( ElementStyle spec, List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config )
        {
            switch ( spec.Kind )
            {
                case AxisKind.Column: return new ColumnRenderer( rows, owner, canvas, config, spec );
                case AxisKind.Bar: return new ChartSeriesRenderer( rows, owner, canvas, config, spec );
                case AxisKind.Area: return new PolarSeriesRenderer( rows, owner, canvas, config, spec );
                case AxisKind.BarOutlined: return new LineSeriesRenderer( rows, owner, canvas, config, spec );
                case AxisKind.Line: return new LineChartRenderer( rows, owner, canvas, config, spec );
                case AxisKind.LineMarked: return new MarkedLineRenderer( rows, owner, canvas, config, spec );
                case AxisKind.Marker: return new PointRenderer( rows, owner, canvas, config, spec );
                // Any kind not listed, including None2, falls through to an empty renderer, so
                // Create never returns null.
                default:
                case AxisKind.None2: return new EmptySeriesRenderer( rows, owner, canvas, config, spec );
            }
        }

        /// <summary>
        /// Gets the chart width
        /// </summary>
        public double Width
        { get { return Canvas.Bounds.Width; } }

        /// <summary>
        /// Gets the chart height
        /// </summary>
        public double Height
        { get { return Canvas.Bounds.Height; } }

        public ChartPart First
        { get { return FirstSeries; } }
        public ChartPart Second
        { get { return SecondSeries; } }

        /// <summary>
        /// Gets an AxisRenderer
        /// </summary>
        public AxisRenderer Scale
        { get { return FirstSeries as AxisRenderer ?? SecondSeries as AxisRenderer; } }

        /// <summary>
        /// Gets the form context
        /// </summary>
        public GraphicsContext Form
        { get { return Canvas; } }

        /// <summary>
        /// Gets the style associated with this form
        /// </summary>
        public ElementStyle Style
        { get { return Spec; } }

        public List<Series> Data
        { get { return Rows; } }
    }
}

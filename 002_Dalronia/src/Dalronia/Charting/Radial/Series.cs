using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;

    /// <summary>
    /// One series of a chart group (ser): its index, name, values (val or yVal), categories (cat),
    /// x values (xVal), bubble sizes, the colours of its fill and line, the data point overrides
    /// (dPt), its marker, its explosion and its trendline. Written from its callers (the renderers,
    /// LegendPainter, AxisRenderer, Trendline, PresentationHelpers). Elements are found by their
    /// local names, as ChartPart does; idx is code 2627 (ElementStyle reads the series' idx child as
    /// 318769731), val is attribute 5856.
    /// </summary>
    internal class Series
    {
        private const int IdxAttribute = 2627;
        private const int ValAttribute = 5856;

        private readonly ChartHost host;
        private readonly ElementStyle appearance;
        private readonly Dictionary<int, double> values = new Dictionary<int, double>();
        private readonly Dictionary<int, double> xValues = new Dictionary<int, double>();
        private readonly Dictionary<int, double> sizes = new Dictionary<int, double>();
        private readonly Dictionary<int, string> labels = new Dictionary<int, string>();
        private readonly Dictionary<int, string> levelTexts = new Dictionary<int, string>();
        private readonly Dictionary<int, StyledElement> points = new Dictionary<int, StyledElement>();
        private int count;
        private int index;
        private int explosion;
        private string text;
        private ColorValue color;
        private ColorValue lineColor;
        private bool fillHidden;
        private bool lineHidden;
        private SeriesMarker marker;
        private Trendline decorator;

        public Series( StyledElement node, ChartHost host, ElementStyle style )
        {
            this.host = host;
            this.appearance = style;
            this.index = PresentationHelpers.ReadIntAttribute( Child( node, "idx" ), 0 );

            StyledElement valueNode = Child( node, "val" ) ?? Child( node, "yVal" );
            count = ReadPoints( valueNode, values, null );
            count = Math.Max( count, ReadPoints( Child( node, "xVal" ), xValues, null ) );
            count = Math.Max( count, ReadPoints( Child( node, "bubbleSize" ), sizes, null ) );
            ReadPoints( Child( node, "cat" ) ?? Child( node, "xVal" ), null, labels );
            ReadLevels( Child( node, "cat" ) );

            // The name: tx holds a cached string reference or the text itself.
            StyledElement name = Child( node, "tx" );
            if ( name != null )
            {
                Dictionary<int, string> names = new Dictionary<int, string>();
                ReadPoints( name, null, names );
                if ( names.Count > 0 )
                    foreach ( string value in names.Values ) { text = value; break; }
                else
                    text = TextOf( Child( name, "v" ) );
            }
            if ( text == null )
                text = "Series " + ( index + 1 ).ToString( CultureInfo.InvariantCulture );

            StyledElement shape = Child( node, "spPr" );
            color = ReadFill( shape, out fillHidden );
            lineColor = ReadLine( shape, out lineHidden );
            explosion = PresentationHelpers.ReadIntAttribute( Child( node, "explosion" ), 0 );

            foreach ( IXmlNode child in node.Children )
            {
                StyledElement point = child as StyledElement;
                if ( point != null && point.Name.LocalName.Name == "dPt" )
                    points[PresentationHelpers.ReadIntAttribute( Child( point, "idx" ), 0 )] = point;
            }

            marker = new SeriesMarker( this, Child( node, "marker" ) );

            StyledElement trend = Child( node, "trendline" );
            if ( trend != null )
                decorator = new Trendline( trend, this );
        }

        #region Reading

        internal static StyledElement Child( IXmlNode node, string localName )
        {
            if ( node == null )
                return null;
            foreach ( IXmlNode child in node.Children )
                if ( child is StyledElement && child.Name.LocalName.Name == localName )
                    return (StyledElement)child;
            return null;
        }

        internal static string TextOf( IXmlNode node )
        {
            if ( node == null )
                return null;
            StringBuilder result = new StringBuilder();
            foreach ( IXmlNode child in node.Children )
            {
                if ( child is Dalronia.Components.TextNode )
                    result.Append( ( (Dalronia.Components.TextNode)child ).Text );
                else if ( child is Dalronia.Charting.XmlText )
                    result.Append( ( (Dalronia.Charting.XmlText)child ).Text );
                else
                    result.Append( TextOf( child ) );
            }
            return result.ToString();
        }

        /// <summary>
        /// Reads the cached points (pt, with an idx attribute and a v child) below a data reference
        /// (numRef/strRef/numLit/strLit and their caches) into numbers or texts, and returns the
        /// point count (ptCount, or one past the largest idx).
        /// </summary>
        private static int ReadPoints( IXmlNode node, Dictionary<int, double> numbers, Dictionary<int, string> texts )
        {
            if ( node == null )
                return 0;
            int result = 0;
            foreach ( IXmlNode child in node.Children )
            {
                StyledElement element = child as StyledElement;
                if ( element == null )
                    continue;
                switch ( element.Name.LocalName.Name )
                {
                    case "ptCount":
                        result = Math.Max( result, PresentationHelpers.ReadIntAttribute( element, 0 ) );
                        break;
                    case "pt":
                        int at;
                        if ( !Int32.TryParse( PresentationHelpers.ReadAttributeText( element, IdxAttribute ), NumberStyles.Integer, CultureInfo.InvariantCulture, out at ) )
                            break;
                        string value = TextOf( Child( element, "v" ) );
                        double number;
                        if ( numbers != null && value != null && Double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
                            numbers[at] = number;
                        if ( texts != null && value != null )
                            texts[at] = value;
                        result = Math.Max( result, at + 1 );
                        break;
                    case "lvl":
                    case "multiLvlStrCache":
                        // the levels of a multi-level category are read by ReadLevels; the first
                        // level gives the point labels.
                        if ( texts != null && texts.Count == 0 )
                            result = Math.Max( result, ReadPoints( element, numbers, texts ) );
                        break;
                    default:
                        result = Math.Max( result, ReadPoints( element, numbers, texts ) );
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// The texts of the outer category level of a multi-level category (the last lvl).
        /// </summary>
        private void ReadLevels( IXmlNode node )
        {
            if ( node == null )
                return;
            StyledElement last = null;
            foreach ( IXmlNode child in node.Children )
            {
                StyledElement element = child as StyledElement;
                if ( element == null )
                    continue;
                if ( element.Name.LocalName.Name == "lvl" )
                    last = element;
                else
                    ReadLevels( element );
            }
            if ( last != null )
            {
                levelTexts.Clear();
                ReadPoints( last, null, levelTexts );
            }
        }

        /// <summary>
        /// Colour of the fill of a shape properties node: solidFill resolved through the host,
        /// null with noFill (hidden set) or when no fill is named.
        /// </summary>
        private ColorValue ReadFill( StyledElement shape, out bool hidden )
        {
            hidden = Child( shape, "noFill" ) != null;
            if ( shape == null || hidden || host == null )
                return null;
            return host.ResolveColor( Child( shape, "solidFill" ) );
        }

        private ColorValue ReadLine( StyledElement shape, out bool hidden )
        {
            StyledElement line = Child( shape, "ln" );
            return ReadFill( line, out hidden );
        }

        #endregion

        #region Series

        public ChartHost Style
        { get { return host; } }

        public ElementStyle Appearance
        { get { return appearance; } }

        /// <summary>The style of the chart group (ChartArea's name for Appearance).</summary>
        public ElementStyle ChartStyle
        { get { return appearance; } }

        public int Index
        { get { return index; } }

        public string Text
        { get { return text; } }

        /// <summary>Index of the last point (count - 1; -1 for a series without points).</summary>
        public int LastIndex
        { get { return count - 1; } }

        /// <summary>Largest point index (the axes visit 0 through it inclusive).</summary>
        public int VerticesCount
        { get { return count - 1; } }

        /// <summary>The value of a point; NaN where the point has none.</summary>
        public double this[int column]
        {
            get
            {
                double value;
                return values.TryGetValue( column, out value ) ? value : Double.NaN;
            }
        }

        /// <summary>Smallest value (double.MaxValue when the series has none).</summary>
        public double MinValue
        {
            get
            {
                double result = Double.MaxValue;
                foreach ( double value in values.Values )
                    if ( !Double.IsNaN( value ) )
                        result = Math.Min( result, value );
                return result;
            }
        }

        /// <summary>Largest value (double.MinValue when the series has none).</summary>
        public double MaxValue
        {
            get
            {
                double result = Double.MinValue;
                foreach ( double value in values.Values )
                    if ( !Double.IsNaN( value ) )
                        result = Math.Max( result, value );
                return result;
            }
        }

        /// <summary>X of a point: its xVal, or its 1-based position when the series has no x values.</summary>
        public double GetX( int column )
        {
            if ( xValues.Count == 0 )
                return column < count ? column + 1 : Double.NaN;
            double value;
            return xValues.TryGetValue( column, out value ) ? value : Double.NaN;
        }

        public double GetY( int column )
        {
            return this[column];
        }

        /// <summary>The axes' names for GetX/GetY.</summary>
        public double GetXValue( int column )
        {
            return GetX( column );
        }

        public double GetYValue( int column )
        {
            return GetY( column );
        }

        public double MinX
        {
            get
            {
                double result = Double.NaN;
                for ( int i = 0; i < count; i++ )
                    if ( !Double.IsNaN( GetX( i ) ) )
                        result = Double.IsNaN( result ) ? GetX( i ) : Math.Min( result, GetX( i ) );
                return result;
            }
        }

        public double MaxX
        {
            get
            {
                double result = Double.NaN;
                for ( int i = 0; i < count; i++ )
                    if ( !Double.IsNaN( GetX( i ) ) )
                        result = Double.IsNaN( result ) ? GetX( i ) : Math.Max( result, GetX( i ) );
                return result;
            }
        }

        /// <summary>Size of a point: its bubble size, or the marker size when the series has none.</summary>
        public double GetSize( int column )
        {
            if ( sizes.Count == 0 )
                return column < count ? marker.Size : Double.NaN;
            double value;
            return sizes.TryGetValue( column, out value ) ? value : Double.NaN;
        }

        /// <summary>Category label of a point; null where it has none.</summary>
        public string GetPointLabel( int column )
        {
            string value;
            return labels.TryGetValue( column, out value ) ? value : null;
        }

        public bool HasLevelTexts
        { get { return levelTexts.Count > 0; } }

        public int MaxLevelIndex
        {
            get
            {
                int result = 0;
                foreach ( int key in levelTexts.Keys )
                    result = Math.Max( result, key );
                return result;
            }
        }

        public string GetLevelText( int level )
        {
            string value;
            return levelTexts.TryGetValue( level, out value ) ? value : null;
        }

        /// <summary>The series' own fill colour (spPr/solidFill); null when it names none.</summary>
        public ColorValue Color
        { get { return color; } }

        /// <summary>The series' own line colour (spPr/ln/solidFill); null when it names none.</summary>
        public ColorValue LineColor
        { get { return lineColor; } }

        /// <summary>Whether the series line is switched off (spPr/ln/noFill).</summary>
        public bool LineHidden
        { get { return lineHidden; } }

        public SeriesMarker Marker
        { get { return marker; } }

        public Trendline Decorator
        { get { return decorator; } }

        /// <summary>The series' explosion in percent (0 when not set).</summary>
        public int Explosion
        { get { return explosion; } }

        #endregion

        #region Data points

        internal StyledElement GetPoint( int column )
        {
            StyledElement point;
            return points.TryGetValue( column, out point ) ? point : null;
        }

        /// <summary>The explosion of a data point; -1 when the point sets none.</summary>
        public int GetPointExplosion( int column )
        {
            StyledElement point = GetPoint( column );
            StyledElement node = Child( point, "explosion" );
            return node == null ? -1 : PresentationHelpers.ReadIntAttribute( node, -1 );
        }

        /// <summary>The fill colour a data point names; null when it names none.</summary>
        public ColorValue GetColor( int column )
        {
            bool hidden;
            return ReadFill( Child( GetPoint( column ), "spPr" ), out hidden );
        }

        /// <summary>The line colour a data point names; null when it names none.</summary>
        public ColorValue GetSegmentColor( int column )
        {
            bool hidden;
            return ReadLine( Child( GetPoint( column ), "spPr" ), out hidden );
        }

        /// <summary>Whether the line into this point is switched off by the point (a break).</summary>
        public bool IsBreak( int column )
        {
            bool hidden;
            ReadLine( Child( GetPoint( column ), "spPr" ), out hidden );
            return hidden;
        }

        public bool StartsNewSegment( int column )
        {
            return IsBreak( column );
        }

        /// <summary>Whether the point draws nothing: neither its fill nor its line shows.</summary>
        public bool IsHidden( int column )
        {
            StyledElement shape = Child( GetPoint( column ), "spPr" );
            bool fill, line;
            ReadFill( shape, out fill );
            ReadLine( shape, out line );
            if ( shape == null )
            {
                fill = fillHidden;
                line = lineHidden;
            }
            return fill && line;
        }

        /// <summary>
        /// Fill of a point: the point's own, the series', else the default colour of the series
        /// (each point its own default colour in a pie); null when the fill is switched off.
        /// </summary>
        public ColorValue GetFillColor( int column )
        {
            bool hidden;
            ColorValue result = ReadFill( Child( GetPoint( column ), "spPr" ), out hidden );
            if ( result != null )
                return result;
            if ( hidden || fillHidden )
                return null;
            return color ?? DefaultColor( index );
        }

        /// <summary>Outline of a point: the point's own line colour, else the series'; null when none is named.</summary>
        public ColorValue GetStrokeColor( int column )
        {
            bool hidden;
            ColorValue result = ReadLine( Child( GetPoint( column ), "spPr" ), out hidden );
            if ( result != null || hidden )
                return result;
            return lineHidden ? null : lineColor;
        }

        /// <summary>Line of a line chart at a point: the point's, the series', else the default colour; null when hidden.</summary>
        public ColorValue GetLineColor( int column )
        {
            bool hidden;
            ColorValue result = ReadLine( Child( GetPoint( column ), "spPr" ), out hidden );
            if ( result != null )
                return result;
            if ( hidden || lineHidden )
                return null;
            return lineColor ?? DefaultColor( index );
        }

        /// <summary>Fill of a pie slice: the point's own, else the series', else the default colour of the slice.</summary>
        public ColorValue GetPointFill( int column )
        {
            bool hidden;
            ColorValue result = ReadFill( Child( GetPoint( column ), "spPr" ), out hidden );
            if ( result != null || hidden )
                return result;
            if ( fillHidden )
                return null;
            return color ?? DefaultColor( column );
        }

        public ColorValue GetPointStroke( int column )
        {
            return GetStrokeColor( column );
        }

        internal ColorValue DefaultColor( int position )
        {
            return host != null ? host.GetColor( position, Math.Max( count, position + 1 ) ) : null;
        }

        #endregion
    }

    /// <summary>
    /// The marker of a series (marker: symbol, size, spPr) and the markers its data points name;
    /// draws one symbol centred on a point. The caller saves and restores the canvas state.
    /// </summary>
    internal class SeriesMarker
    {
        private const double DefaultSize = 5;
        private static readonly string[] AutoSymbols = { "diamond", "square", "triangle", "x", "star", "circle", "plus", "dot", "dash" };

        private readonly Series series;
        private readonly string symbol;
        private readonly double size;
        private readonly StyledElement shape;

        public SeriesMarker( Series series, StyledElement node )
        {
            this.series = series;
            this.symbol = PresentationHelpers.ReadAttributeText( Series.Child( node, "symbol" ), 5856 );
            this.size = PresentationHelpers.ReadDoubleAttribute( Series.Child( node, "size" ), DefaultSize );
            this.shape = Series.Child( node, "spPr" );
        }

        public double Size
        { get { return size; } }

        /// <summary>
        /// Line charts (unstacked), radar and scatter charts mark their points unless a series says
        /// otherwise; the other kinds draw no marker by default.
        /// </summary>
        private static bool HasAutoSymbols( ElementStyle style )
        {
            if ( style == null )
                return false;
            switch ( style.Kind )
            {
                case AxisKind.Bar:
                    return style.Fill != FillMode2.Stacked;
                case AxisKind.Line:
                case AxisKind.LineMarked:
                    return true;
                default:
                    return false;
            }
        }

        public void Draw( double x, double y, int column, int row, GraphicsContext canvas, int count )
        {
            StyledElement own = Series.Child( series.GetPoint( column ), "marker" );
            Draw( x, y, column, row, canvas, count, PresentationHelpers.ReadDoubleAttribute( Series.Child( own, "size" ), size ) );
        }

        /// <summary>
        /// Draws the symbol of the point (its own marker, else the series'); an unnamed or "auto"
        /// symbol cycles through the symbols by row where the chart kind marks its points
        /// (HasAutoSymbols) and is none elsewhere.
        /// </summary>
        public void Draw( double x, double y, int column, int row, GraphicsContext canvas, int count, double size )
        {
            StyledElement own = Series.Child( series.GetPoint( column ), "marker" );
            string kind = PresentationHelpers.ReadAttributeText( Series.Child( own, "symbol" ), 5856 ) ?? symbol;
            if ( kind == null || kind == "auto" )
                kind = HasAutoSymbols( series.Appearance ) ? AutoSymbols[Math.Abs( row ) % AutoSymbols.Length] : "none";
            if ( kind == "none" || kind == "picture" )
                return;

            StyledElement properties = Series.Child( own, "spPr" ) ?? shape;
            ColorValue fallback = series.Style != null ? series.Style.GetColor( series.Index, count ) : null;
            ColorValue fill = null, line = null;
            if ( properties != null && series.Style != null )
            {
                fill = series.Style.ResolveColor( Series.Child( properties, "solidFill" ) );
                line = series.Style.ResolveColor( Series.Child( Series.Child( properties, "ln" ), "solidFill" ) );
            }
            bool filled = Series.Child( properties, "noFill" ) == null;
            bool stroked = Series.Child( Series.Child( properties, "ln" ), "noFill" ) == null;
            if ( fill == null ) fill = fallback;
            if ( line == null ) line = fallback;
            if ( fill != null ) canvas.SetFillColor( fill );
            if ( line != null ) canvas.SetStrokeColor( line );
            canvas.SetLineWidth( 0.75 );

            double h = size / 2;
            switch ( kind )
            {
                case "circle":
                    canvas.AddCircle( x, y, h );
                    break;
                case "dot":
                    canvas.AddCircle( x, y, h / 2 );
                    break;
                case "diamond":
                    canvas.SetOrigin( x, y - h );
                    canvas.MoveTo( x + h, y );
                    canvas.MoveTo( x, y + h );
                    canvas.MoveTo( x - h, y );
                    canvas.ClosePath();
                    break;
                case "triangle":
                    canvas.SetOrigin( x, y - h );
                    canvas.MoveTo( x + h, y + h );
                    canvas.MoveTo( x - h, y + h );
                    canvas.ClosePath();
                    break;
                case "dash":
                    canvas.LineTo( x - h, y - h / 4, x + h, y + h / 4 );
                    break;
                case "x":
                case "star":
                    canvas.SetOrigin( x - h, y - h );
                    canvas.MoveTo( x + h, y + h );
                    canvas.SetOrigin( x - h, y + h );
                    canvas.MoveTo( x + h, y - h );
                    if ( kind == "star" )
                    {
                        canvas.SetOrigin( x, y - h );
                        canvas.MoveTo( x, y + h );
                    }
                    filled = false;
                    break;
                case "plus":
                    canvas.SetOrigin( x, y - h );
                    canvas.MoveTo( x, y + h );
                    canvas.SetOrigin( x - h, y );
                    canvas.MoveTo( x + h, y );
                    filled = false;
                    break;
                default:
                    canvas.LineTo( x - h, y - h, x + h, y + h );
                    break;
            }

            if ( filled && stroked )
                canvas.SetFillMode(Dalronia.Drawing.PenStyle.FillStroke);
            else if ( filled )
                canvas.FillPath();
            else if ( stroked )
                canvas.StrokePath();
            else
                canvas.SetFillMode( Dalronia.Drawing.PenStyle.None );
        }
    }
}

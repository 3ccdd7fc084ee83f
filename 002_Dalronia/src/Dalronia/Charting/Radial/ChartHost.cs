using System.Collections.Generic;
using Dalronia.Drawing.Colors;
using Dalronia.Numbering;
using Dalronia.Xml;

namespace Dalronia.Charting.Radial
{
    using StyledElement = Dalronia.Numbering.StyledElement;

    /// <summary>
    /// Style sheet of one chart: the number of decimals its values are shown with, the theme of
    /// the part that holds the chart and the theme's colour map, through which the colour nodes
    /// of the chart XML are resolved.
    /// </summary>
    internal class ChartHost
    {
        private int decimals;
        private ThemeColors theme;
        private Dictionary<string, ColorValue> colors;

        public ChartHost( int decimals, ThemeColors theme, Dictionary<string, ColorValue> colors )
        {
            this.decimals = decimals;
            this.theme = theme;
            this.colors = colors;
        }

        public ThemeColors Theme
        { get { return theme; } }

        /// <summary>
        /// Fill of an up bar that names no fill of its own: the theme's light 1 colour.
        /// </summary>
        public ColorValue UpColor
        { get { return FromTheme( "lt1", 1.0 ); } }

        /// <summary>
        /// Fill of a down bar that names no fill of its own: the theme's dark 1 colour.
        /// </summary>
        public ColorValue DownColor
        { get { return FromTheme( "dk1", 0.0 ); } }

        private ColorValue FromTheme( string name, double grey )
        {
            ColorValue color;
            if ( colors != null && colors.TryGetValue( name, out color ) )
                return color;
            return new ColorValue( SRgbColorSpace.Instance, new double[] { grey, grey, grey } );
        }

        /// <summary>
        /// Colour of a fill node (solidFill): the first of its children that names a colour, with
        /// that child's colour effects applied; null when none does.
        /// </summary>
        public ColorValue ResolveColor( StyledElement fill )
        {
            if ( fill == null )
                return null;
            foreach ( IXmlNode child in fill.Children )
            {
                StyledElement element = child as StyledElement;
                if ( element == null )
                    continue;
                ColorValue color = Dalronia.Layout.Formatting.ContentFormatter.GetColor( element, colors );
                if ( color != null )
                    return color;
            }
            return null;
        }

        /// <summary>
        /// Default colour of series (or point) index among count: the theme's accent colours in
        /// turn (accent1..accent6); grey when the map names none.
        /// </summary>
        public ColorValue GetColor( int index, int count )
        {
            return FromTheme( "accent" + ( ( index % 6 + 6 ) % 6 + 1 ).ToString( System.Globalization.CultureInfo.InvariantCulture ), 0.5 );
        }

        public ColorValue GetSeriesColor( int index, int count )
        {
            return GetColor( index, count );
        }

        public ColorValue ParseColor( StyledElement fill )
        {
            return ResolveColor( fill );
        }

        public ColorValue ExtractColor( StyledElement fill )
        {
            return ResolveColor( fill );
        }
    }
}

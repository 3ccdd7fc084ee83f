using Dalronia.Diagrams.Shapes;
using Dalronia.Drawing.Colors;
using Dalronia.Numbering;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;
using Dalronia.Xml;
using System;
using System.Collections.Generic;

namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    /// <summary>
    /// Provides methods to process chart metamarks from the 'setting' XML.
    /// </summary>
    internal static partial class LayoutBuilder
    {
        /// <summary>
        /// Processes the setting XML of a chart
        /// </summary>
        /// <param name="settings">Setting XML of the chart.</param>
        /// <param name="theme">A <see cref="ThemeColors"/> instance associated with <paramref name="target"/>.</param>
        /// <param name="colors">The collection of colors to use</param>
        /// <param name="target">Contains the form context to process the form.</param>
        public static void Process( StyledElement settings, ThemeColors theme, Dictionary<string, Dalronia.Drawing.Colors.ColorValue> colors, GraphicsContext target )
        {
            int decimals = 2; // total number of decimal numbers to render with

            // at first we set any number of decimal numbers to render
            StyledElement r = settings.SelectSingleNode( new int[] { 838860945, 838862769, 318772307 } );
            if ( r != null && r.Attributes.Get( 5856 ) != null &&
                 !Int32.TryParse( r.Attributes.Get( 5856 ).ToString(), out decimals ) )
                decimals = 2;

            // if chart defines if to use any number of decimal numbers to render with
            // overrite the prior one
            r = settings.FindChild( 318772307 );
            if ( r != null && r.Attributes.Get( 5856 ) != null &&
                 !Int32.TryParse( r.Attributes.Get( 5856 ).ToString(), out decimals ) )
                decimals = 2;

            ChartHost host = new ChartHost( decimals, theme, colors );

            // create chart background
            PresentationHelpers.DrawFillAndStroke( target, target.Bounds, settings, host, new Dalronia.Drawing.Colors.ColorValue( Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 1.0 } ),
                         new Dalronia.Drawing.Colors.ColorValue( Dalronia.Drawing.Colors.SRgbColorSpace.Instance, new double[] { 0.5, 0.5, 0.5 } ) );

            // get metamark for the values
            StyledElement plotArea = settings.FindChild( 318767927 );

            // trying to access the series groups
            StyledElement groups = ( plotArea != null ) ? plotArea.FindChild( 318771175 ) : null;

            if ( groups != null )
            {
                List<Series> series = new List<Series>();

                // add the series of each group that holds series
                foreach ( IXmlNode item in groups.Children )
                    foreach ( IXmlNode child in item.Children )
                        if ( child.Name.LocalName.Code == 4702 )
                        {
                            series.AddRange( ReadSeries( item, host ) );
                            break;
                        }

                // holds the legend data
                StyledElement legendNode = plotArea.FindChild( 318770104 );

                // create the legend and the chart area
                LegendPainter legend = new LegendPainter( legendNode, target, series );

                // The area is built from every series, including groups with no renderer, so its
                // layout covers the whole data set.
                ChartArea area = new ChartArea( groups, target, series, legend, host );

                List<ElementRenderer> renderers = new List<ElementRenderer>();

                foreach ( IXmlNode item in groups.Children )
                {
                    ElementStyle style = new ElementStyle( item as StyledElement, host );

                    if ( style.Kind != AxisKind.None2 )
                    {
                        var rows = ReadSeries( item as StyledElement, host );
                        var bounds = new BoundingBox( 0, 0, area.Width, area.Height );

                        // Each renderer gets its own canvas over the plot area and a clone of the
                        // target state, so settings do not leak between chart groups.
                        var canvas = new GraphicsContext( target.Host, bounds, target.State.Clone() );

                        // if the chart is rotated, rotate it's content prior to output
                        if ( style.Flow == AxisOrientation.Rotated )
                        {
                            // rotate by 90 degrees
                            canvas.ConcatMatrix( Dalronia.Drawing.Matrix2.CreateRotation( Math.PI / 2, 0, 0 ) );

                            // center chart content
                            canvas.ConcatMatrix( Dalronia.Drawing.Matrix2.FromRectangles( new BoundingBox( 0, 0, area.Width, area.Height ),
                                                                               new BoundingBox( 0, 0, area.Height, area.Width ) ) );

                            // flip chart content horizontally
                            canvas.ConcatMatrix(
                                new Dalronia.Drawing.Matrix2( -1, 0, 0, 1, canvas.Bounds.Left + canvas.Bounds.Right, 0 ) );

                            // move chart content by the chart width
                            canvas.ConcatMatrix( Dalronia.Drawing.Matrix2.Translation( canvas.Bounds.Width, 0 ) );
                        }

                        ElementRenderer renderer = ElementRenderer.Create( style, rows, area, canvas, item as StyledElement );

                        renderers.Add( renderer );
                    }
                }

                // Renderers must be attached before DrawContent so the area can lay out axes from
                // them.
                area.Renderers = renderers;

                // calculate it
                area.DrawContent();

                foreach ( ElementRenderer renderer in renderers )
                {
                    renderer.Render();

                    // draw the decorations of each series
                    foreach ( Series item in renderer.Data )
                        if ( item.Decorator != null )
                            item.Decorator.Draw( renderer, renderer.Form );

                    // Stretches each layer's box to the whole target, offset by the area origin,
                    // before it is drawn into the target.
                    renderer.Form.Bounds.Include( new Vector( -area.Bounds.Left, -area.Bounds.Bottom ) );
                    renderer.Form.Bounds.Include( new Vector( target.Bounds.Width - area.Bounds.Left, target.Bounds.Height - area.Bounds.Bottom ) );
                    target.DrawSubContext( renderer.Form, target.Bounds );
                }

                // The overlay and legend are drawn last, on top of every series layer.
                area.DrawOverlay();

                // draw the legend
                legend.Draw();
            }
        }

        /// <summary>
        /// Gets all data items (as some nodes may be skipped for wrong series)
        /// </summary>
        /// <param name="node">Data holder</param>
        /// <param name="host">Style sheet</param>
        /// <returns>Returns all data items that are not null</returns>
        private static List<Series> ReadSeries( IXmlNode node, ChartHost host )
        {
            List<Series> items =
            new List<Series>();

            if ( node == null )
                return items;

            // at first build the style, so we can create an event handler
            // for each data item before the item collection has been built
            ElementStyle style = new ElementStyle( node as StyledElement, host );

            // Only series child nodes are read; every series in a group shares one style object.
            foreach ( IXmlNode item in node.Children )
                if ( item.Name.LocalName.Code == 4702 )
                    items.Add( new Series( item as StyledElement, host, style ) );

            return items;
        }
    }
}

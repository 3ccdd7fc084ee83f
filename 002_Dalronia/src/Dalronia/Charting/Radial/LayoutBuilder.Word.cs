namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    // The chart entry of the Word page layouts (their ContentFormatter), moved unchanged from LayoutBuilder.cs into a part
    // of its own so that the chart renderers do not need the Word layout ring (DECISION 2's technique); it stays out with that ring.
    internal static partial class LayoutBuilder
    {
        /// <summary>
        /// Process the setting XML of a data-bind chart.
        /// </summary>
        /// <param name="settings">Setting XML of the chart.</param>
        /// <param name="formatter">A formatter whose template is associated with <paramref name="canvas"/>.</param>
        /// <param name="canvas">Contains the form context to process the form.</param>
        public static void Process( StyledElement settings, Dalronia.Layout.Formatting.ContentFormatter formatter, GraphicsContext canvas )
        {
            Process( settings, formatter.Template, formatter.Template.colors, canvas );
        }
    }
}

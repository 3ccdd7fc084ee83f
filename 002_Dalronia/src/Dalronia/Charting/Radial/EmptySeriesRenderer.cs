/*
 * Series renderer that passes all its constructor arguments to the base renderer and draws
 * nothing.
 */
namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using Dalronia.Charting;
    using Dalronia.Publisher.Rendering;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Dalronia.Xml;

    internal class EmptySeriesRenderer : ElementRenderer
    {
        public EmptySeriesRenderer(List<Series> rows, ChartArea owner, GraphicsContext canvas, StyledElement config, ElementStyle style) : base(rows, owner, canvas, config, style)
        {
        }

        /// <summary>
        /// Render leaves the canvas untouched and saves or restores no state.
        /// </summary>
        public override void Render()
        {
        }
    }
}

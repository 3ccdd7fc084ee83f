/*
 * Lays out a chart's plot area inside its canvas and paints the area's own background, grids and
 * labels. Construction runs in a fixed order. First, axis-like parts are built from the area
 * node's children. Next, default fractional bounds are derived from the chart style, the legend
 * and those parts, and the layout child is read. Last, the result is scaled from fractions of the
 * canvas to canvas units. The scaled offsets and sizes back Width, Height, Origin and Bounds,
 * which series renderers read through their owner, and GetRenderer looks up a part by its Id.
 */
namespace Dalronia.Charting.Radial
{
    using GraphicsContext = Dalronia.Publisher.Rendering.GraphicsContext;
    using StyledElement = Dalronia.Numbering.StyledElement;
    using PlotPoint = Dalronia.Vector;
    using NodeHelper = Dalronia.Diagrams.Shapes.PresentationHelpers;
    using Bounds = Dalronia.BoundingBox;
    using CategoryAxisRenderer = ConnectionAdapter;
    using SeriesAxisRenderer = ConnectionWrapper;
    using Dalronia.Charting;
    using Dalronia.Diagrams.Shapes;
    using Dalronia.Publisher.Rendering;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Dalronia.Xml;
    using Dalronia.Drawing.Colors;

    internal class ChartArea
    {
        /// <summary>
        /// Series handed in by the caller; this class only reads the first one, to pick the style.
        /// </summary>
        private List<Series> rows;
        private GraphicsContext canvas;
        private ChartHost host;
        /// <summary>
        /// Style of the first series, or ElementStyle.Default when there are no series; it drives
        /// the default layout.
        /// </summary>
        private ElementStyle style;
        /// <summary>
        /// The default fields hold the fallback layout as fractions of the canvas, from 0 to 1.
        /// </summary>
        private double defaultTop;
        private double defaultLeft;
        private double defaultHeight;
        private double defaultWidth;
        /// <summary>
        /// Offsets and sizes are fractions after ReadLayout and canvas units after ScaleToCanvas;
        /// offsetY is measured down from the top edge of the canvas.
        /// </summary>
        private double offsetY;
        private double offsetX;
        private double height;
        private double width;
        /// <summary>
        /// Parts are keyed by a copy of their Id, so a later child with the same Id replaces the
        /// earlier one.
        /// </summary>
        private Dictionary<string, ChartPart> parts = new Dictionary<string, ChartPart>();
        private StyledElement node;

        public ChartArea(StyledElement areaNode, GraphicsContext canvas, List<Series> rows, LegendPainter legend, ChartHost host)
        {
            // Starts empty; nothing in this class adds to it.
            this.Renderers = new List<ElementRenderer>();
            this.node = areaNode;
            this.rows = rows;
            this.canvas = canvas;
            this.host = host;
            this.style = (rows.Count != 0) ? rows[0].ChartStyle : ElementStyle.Default;
            // Parts must exist before ComputeDefaultLayout, which trims the defaults for each
            // positioned part. The defaults must exist before ReadLayout, which passes them to
            // OffsetCalculator.
            this.CreateParts();
            this.ComputeDefaultLayout(legend);
            StyledElement layoutNode = areaNode.FindChild(0x13000b81);
            this.ReadLayout(layoutNode);
            // Scaling comes last, because every step before it works in fractions of the canvas.
            this.ScaleToCanvas();
        }

        private void CreateParts()
        {
            foreach (IXmlNode child in this.node.Children)
            {
                ChartPart part = null;
                // Children are matched on their name id; any id not listed here yields no part and
                // is skipped.
                switch (child.Name.LocalName.Id)
                {
                    case 740:
                    case 0x557:
                        part = new CategoryAxisRenderer(child as StyledElement, this);
                        break;

                    case 0x16e2:
                        part = new AxisRenderer(child as StyledElement, this);
                        break;

                    case 0x125f:
                        part = new SeriesAxisRenderer(child as StyledElement, this);
                        break;
                }
                if (part != null)
                {
                    this.parts[(string) part.Id.Clone()] = part;
                }
            }
        }

        private void ReadLayout(StyledElement layoutNode)
        {
            // OffsetCalculator fills all four fractional values from the layout node and is given
            // the default fractions as its last four arguments.
            OffsetCalculator.ComputeOffsets(layoutNode, out this.offsetX, out this.offsetY, out this.width, out this.height, this.defaultLeft, this.defaultTop, this.defaultWidth, this.defaultHeight);
        }

        private void ScaleToCanvas()
        {
            // Negative offsets are clamped to 0 before scaling, but sizes are not clamped. For
            // example, a width of 0.75 on a 400-wide canvas becomes 300, and offsetX 0.05 becomes
            // 20.
            this.offsetX = Math.Max(this.offsetX, 0.0);
            this.offsetY = Math.Max(this.offsetY, 0.0);
            this.width *= this.canvas.Bounds.Width;
            this.height *= this.canvas.Bounds.Height;
            this.offsetX *= this.canvas.Bounds.Width;
            this.offsetY *= this.canvas.Bounds.Height;
        }

        private void ComputeDefaultLayout(LegendPainter legend)
        {
            // The defaults start as the whole canvas with a 0.05 margin.
            this.defaultTop = 0.0;
            this.defaultLeft = 0.0;
            this.defaultHeight = 1.0;
            this.defaultWidth = 1.0;
            double margin = 0.05;
            // Area charts with default alignment get a fixed box: 0.45 wide, 0.8 high, 0.166666
            // from the top, with a 0.005 margin. A visible legend centres the box at (1 - 0.45) /
            // 2 = 0.275; otherwise it sits at 0.2.
            if ((this.style.Kind == AxisKind.Area) && (this.style.Align == Alignment2.Default))
            {
                margin = 0.005;
                this.defaultHeight = 0.8;
                this.defaultWidth = 0.45;
                this.defaultTop = 0.166666;
                if (!legend.IsVisible)
                {
                    this.defaultLeft = 0.2;
                }
                else
                {
                    this.defaultLeft = (1.0 - this.defaultWidth) / 2.0;
                }
            }
            else if (legend.IsVisible)
            {
                // Outside that case, a visible legend leaves the defaults at the full canvas.
                this.defaultTop = 0.0;
                this.defaultLeft = 0.0;
                this.defaultWidth = 1.0;
                this.defaultHeight = 1.0;
            }
            else
            {
                // Otherwise legend.Position takes the legend's size, as a fraction of the canvas,
                // off the matching side. For example, Right with a 100-wide legend on a 500-wide
                // canvas gives a width of 1 - 0.2 = 0.8.
                switch (legend.Position)
                {
                    // TopRight takes the legend height off the top and the legend width off the
                    // right.
                    case Edge.TopRight:
                        this.defaultTop = legend.Height / this.canvas.Bounds.Height;
                        this.defaultHeight -= legend.Height / this.canvas.Bounds.Height;
                        this.defaultWidth -= legend.Width / this.canvas.Bounds.Width;
                        break;

                    case Edge.Bottom:
                        this.defaultHeight -= legend.Height / this.canvas.Bounds.Height;
                        break;

                    case Edge.Left:
                        this.defaultLeft = legend.Width / this.canvas.Bounds.Width;
                        this.defaultWidth -= legend.Width / this.canvas.Bounds.Width;
                        break;

                    case Edge.Top:
                        this.defaultTop = legend.Height / this.canvas.Bounds.Height;
                        this.defaultHeight -= legend.Height / this.canvas.Bounds.Height;
                        break;

                    case Edge.Right:
                    default:
                        this.defaultWidth -= legend.Width / this.canvas.Bounds.Width;
                        break;
                }
            }
            // The margin is added to left and top, taken once from the width and twice from the
            // height. Continuing the Right example gives left 0.05, top 0.05, width 0.75 and
            // height 0.9.
            this.defaultLeft += margin;
            this.defaultTop += margin;
            this.defaultWidth -= margin;
            this.defaultHeight -= 2.0 * margin;
            // Any non-default alignment replaces the height with 0.8, whatever the legend did.
            if (this.style.Align != Alignment2.Default)
            {
                this.defaultHeight = 0.8;
            }
            // PercentArea shading adds a second left margin, giving left 0.1 and width 0.7 in the
            // example.
            if (this.style.Shading == DefaultMode.PercentArea)
            {
                this.defaultLeft += margin;
                this.defaultWidth -= margin;
            }
            // Each part that is not deleted and reports a side takes one more margin: t or b off
            // the height, l or r off the width. Other values and null positions change nothing.
            foreach (KeyValuePair<string, ChartPart> pair in this.parts)
            {
                if (!pair.Value.IsDeleted)
                {
                    string position;
                    if ((position = pair.Value.Position) != null)
                    {
                        if (!(position == "t") && !(position == "b"))
                        {
                            if ((position != "l") && (position != "r"))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            this.defaultHeight -= margin;
                            continue;
                        }
                        this.defaultWidth -= margin;
                    }
                }
            }
        }

        public void DrawContent()
        {
            // Canvas state is saved and restored around the drawing, so settings made by the node
            // and the parts do not carry over to later drawing.
            int state = this.canvas.SaveState();
            // The node's fill and stroke are drawn over Bounds, with white passed as the colour
            // argument, before any grid, so the grids paint over this background.
            NodeHelper.DrawFillAndStroke(this.canvas, this.Bounds, this.node, this.host, new ColorValue(SRgbColorSpace.Instance, new double[] { 1.0, 1.0, 1.0 }), null);
            foreach (KeyValuePair<string, ChartPart> pair in this.parts)
            {
                pair.Value.PaintGrid(this.canvas);
            }
            this.canvas.RestoreTo(state);
        }

        public void DrawOverlay()
        {
            int state = this.canvas.SaveState();
            foreach (KeyValuePair<string, ChartPart> pair in this.parts)
            {
                // Each part paints its labels in dictionary order, inside the same save and
                // restore as DrawContent.
                pair.Value.PaintLabels(this.canvas);
            }
            this.canvas.RestoreTo(state);
        }

        public ChartPart GetRenderer(string name)
        {
            ChartPart part;
            // Returns null rather than throwing when no part has that Id.
            if (this.parts.TryGetValue(name, out part))
            {
                return part;
            }
            return null;
        }

        public double Width
        {
            get
            {
                return this.width;
            }
        }

        public double Height
        {
            get
            {
                return this.height;
            }
        }

        public PlotPoint Origin
        {
            get
            {
                // Because offsetY counts from the top, the lower y of the area is canvas height
                // minus offsetY minus height. For example, canvas height 600, offsetY 60 and
                // height 300 give y 240.
                return new PlotPoint(this.offsetX, (this.canvas.Bounds.Height - this.offsetY) - this.height);
            }
        }

        public Bounds Bounds
        {
            get
            {
                // Uses the same conversion as Origin: in that example y spans 240 to 540, and x
                // runs from offsetX to offsetX + width.
                return new Bounds(this.offsetX, (this.canvas.Bounds.Height - this.offsetY) - this.height, this.offsetX + this.width, this.canvas.Bounds.Height - this.offsetY);
            }
        }

        public List<ElementRenderer> Renderers
        {
            get;
            set;
        }

        public ChartHost Host
        {
            get
            {
                return this.host;
            }
        }
    }
}

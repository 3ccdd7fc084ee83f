/*
 * Renders a MathML formula as a one-page embedded image and reports font-like metrics for it so it
 * can be placed like a glyph. The constructor parses the source, builds a RowBox from the parser,
 * formats it with the font provider and registers a single page. InitializePage later sizes that
 * page to the formatted box and paints the box into it through PagePainter, which only points
 * output at that page. The metric methods derive their values from the root box's ascent and
 * descent, while most others return zero or NaN.
 */
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document;
using Dalronia.Core;

namespace Dalronia.MathML
{
	using RgbColor = Dalronia.Drawing.Colors.RgbColor;
using Rectangle2 = Dalronia.Core.Rectangle2;
    internal class EmbeddedImage : Dalronia.Drawing.Document.Image, Dalronia.Drawing.Fonts.IFontMetrics
    {
        /// <summary>
        /// Root of the formatted layout; its Width, Height, Ascent and Descent are only meaningful
        /// after Format has run in the constructor.
        /// </summary>
        private RowBox root;

        public EmbeddedImage(Source source, Dalronia.Drawing.Document.DocumentContext context, FontProvider fontProvider)
            : base(context, source)
        {
            MathMlParser parser = new MathMlParser(source, fontProvider.Config, context.Tracker);
            root = new RowBox(parser);
            // Format must run before the page is registered, because InitializePage and the metric
            // methods read the root's size and ascent.
            root.Format(fontProvider);
            pages.Add(new Page(this, 0));
        }

        protected override void InitializePage(out Dalronia.Drawing.Document.Page2 destination, out Rectangle2 bounds, out Dalronia.Drawing.AffineMatrix transform, out Dalronia.Drawing.Document.OutlineLevel level,
            out Dalronia.Drawing.Document.Content.IVisibilityRule visibility, Page page)
        {
            // The page is exactly as large as the formatted box, with its origin at 0,0.
            destination = Document.CreatePage(new Dalronia.Core.Rectangle2(0, 0, root.Width, root.Height));
            bounds = destination.Bounds;
            transform = new Dalronia.Drawing.AffineMatrix();
            visibility = null;
            level = new OutlineLevel();
            // The paint calls sit between PushState and PopState of the same page. Black is set before
            // painting, so parts without their own colour draw in black.
            destination.PushState(page);
            destination.Writer.SetFillColor((RgbColor)System.Drawing.Color.Black);
            PagePainter Graph = new PagePainter(destination, bounds);
            Graph.BeginPage(bounds);
            root.Paint(Graph);
            destination.PopState(page);
        }

        public double GetTop(bool vertical)
        {
            // Worked example: with a root ascent of 10, the top is 18 and GetBaseline gives 5, so
            // the top sits 13 units above the baseline.
            return GetAscent() * 1.8;
        }

        public double GetBottom(bool vertical)
        {
            // Fixed small negative bottom that does not depend on the formula's size.
            return -0.1;
        }

        public double GetBaseline(bool vertical)
        {
            return GetAscent() / 2;
        }

        public double GetLineGap()
        {
            return 0;
        }

        public double GetCapHeight()
        {
            return 0;
        }

        public Dalronia.Drawing.Fonts.GlyphBox this[int position]
        {
            get
            {
                // Every index yields the NaN glyph box; no per-glyph data is kept.
                return Dalronia.Drawing.Fonts.GlyphBox.NaN;
            }
        }

        public Dalronia.Drawing.Fonts.MetricKey GetBox(Dalronia.Core.BaselineMode mode, bool vertical)
        {
            // Vertical requests map to the CapHeight key, horizontal ones to None; the mode
            // argument is not consulted.
            if (vertical)
                return Dalronia.Drawing.Fonts.MetricKey.CapHeight;
            return Dalronia.Drawing.Fonts.MetricKey.None;
        }

        public Dalronia.Drawing.Fonts.GlyphMetrics GetPosition(Dalronia.Drawing.Fonts.MetricKey key, bool vertical)
        {
            // Only StemV and StemH carry values, the root's descent and its negated ascent, and
            // None is 0; the other metrics are NaN and the key and vertical arguments are ignored.
            Dalronia.Drawing.Fonts.GlyphMetrics settings = new Dalronia.Drawing.Fonts.GlyphMetrics();
            settings.StemV = root.Descent;
            settings.StemH = -root.Ascent;
            settings.LineGap = double.NaN;
            settings.None = 0;
            settings.XHeight = double.NaN;
            settings.Ascender = double.NaN;
            settings.CapHeight = double.NaN;
            settings.Descender = double.NaN;
            return settings;
        }

        public double GetDistance(Dalronia.Drawing.Fonts.MetricKey key, Dalronia.Core.BaselineMode mode, bool vertical)
        {
            return 0;
        }

        public double GetKerning(int first, int second)
        {
            return 0;
        }

        public double GetAscent()
        {
            return root.Ascent;
        }

        public double GetDescent()
        {
            return 0;
        }

        public double GetXHeight()
        {
            return 0;
        }

        public double GetStemV()
        {
            return 0;
        }

        public double GetStemH()
        {
            return 0;
        }

        public double GetItalicAngle()
        {
            return 0;
        }

        public Rectangle2 Bounds
        {
            get
            {
                return new Rectangle2();
            }
        }

        /// <summary>
        /// Page output that writes into one page created beforehand instead of opening new pages.
        /// </summary>
        internal class PagePainter : Dalronia.Drawing.Document.Faces.PageOutput
        {
            private Dalronia.Core.Rectangle2 position;
            private Dalronia.Drawing.Document.Page2 target;

            public PagePainter(Dalronia.Drawing.Document.Page2 page, Dalronia.Core.Rectangle2 area)
            {
                target = page;
                position = area;
            }

            /// <summary>
            /// Ignores its argument and makes the page and bounds given to the constructor current,
            /// returning no state; ResumePage and EndPage do nothing.
            /// </summary>
            public override object BeginPage(Dalronia.Core.Rectangle2 area)
            {
                currentPage = target;
                currentBounds = position;
                return null;
            }

            public override void ResumePage(object state)
            {
            }

            public override void EndPage(object state)
            {
            }
        }
    }
}

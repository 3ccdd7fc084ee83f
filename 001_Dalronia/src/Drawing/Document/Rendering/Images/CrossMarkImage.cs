/*
 * Produces a one-page image holding a framed cross. InitializePage fixes 100 by 100 bounds with a
 * default matrix and no destination or visibility rule. DrawPage writes a thin outline of the
 * target rectangle and then two thick diagonal strokes. All of it sits inside a
 * SaveState/RestoreState pair, so the changed stroke colour and width do not carry over to later
 * drawing.
 */
using Dalronia.Drawing.Colors;
using Dalronia.Core;

namespace Dalronia.Drawing.Document.Rendering.Images
{
using Rectangle2 = Dalronia.Core.Rectangle2;
        internal class CrossMarkImage : Dalronia.Drawing.Document.Image
        {
                public CrossMarkImage(Dalronia.Drawing.Document.DocumentContext document, Dalronia.Core.Source source)
                        : base(document, source)
                {
                        // The single page has index 0.
                        pages.Add(new Page(this, 0));
                }

                protected override void InitializePage(out Dalronia.Drawing.Document.Page2 destination, out Dalronia.Core.Rectangle2 bounds, out AffineMatrix matrix, out Dalronia.Drawing.Document.OutlineLevel level, out Dalronia.Drawing.Document.Content.IVisibilityRule visibilityRule, Dalronia.Drawing.Document.Image.Page page)
                {
                        destination = null;
                        bounds = new Rectangle2(0d, 0d, 100d, 100d);
                        matrix = new AffineMatrix();
                        level = new Dalronia.Drawing.Document.OutlineLevel();
                        visibilityRule = null;
                }

                protected override bool DrawPage(Dalronia.Drawing.Document.Image.Page page, Dalronia.Drawing.Document.Page2 destination, Dalronia.Core.Rectangle2 position, Dalronia.Drawing.Document.ContentWriter writer, Dalronia.Core.ProgressTracker progress)
                {
                        // The sizes scale with the target, which is split into a 5 by 5 grid. For
                        // a 100 by 100 position a cell is 20, the diagonals are inset 24 from each
                        // edge, and they are stroked 10 wide.
                        double cellWidth = position.Width / 5.0;
                        double cellHeight = position.Height / 5.0;
                        // The inset is added to Bottom and subtracted from Top, so the strokes
                        // assume Top lies above Bottom.
                        writer
                                .SaveState()
                                        .SetStrokeColor(new RgbColor(0, 0, 0))
                                        .SetLineWidth(1.0)
                                        .AddRectangle(position)
                                        .PaintPath(Dalronia.Drawing.Document.PageFlags.Left)
                                        .SetStrokeColor(new Dalronia.Drawing.Colors.RgbColor(1, 0, 0))
                                        .SetLineWidth(cellWidth / 2.0)
                                        .MoveTo(position.Left + 1.2 * cellWidth, position.Bottom + 1.2 * cellHeight)
                                        .LineTo(position.Right - 1.2 * cellWidth, position.Top - 1.2 * cellHeight)
                                        .PaintPath(Dalronia.Drawing.Document.PageFlags.Left)
                                        .MoveTo(position.Left + 1.2 * cellWidth, position.Top - 1.2 * cellHeight)
                                        .LineTo(position.Right - 1.2 * cellWidth, position.Bottom + 1.2 * cellHeight)
                                        .PaintPath(Dalronia.Drawing.Document.PageFlags.Left)
                                .RestoreState();
                        // Always reports the page as drawn.
                        return true;
                }
        }
}

/*
 * Turns recorded page content into GDI+ drawing. PathElement fills, strokes or clips with a
 * GraphicsPath, and TextElement draws strings by fitting each run to the advance that its glyph
 * metrics give. Both choose what to do from PageFlags bits and take their Paint and StrokeStyle
 * from a PathStyle when built from one. Both create GDI+ brushes and pens anew on each Render from
 * the Graphics and AffineMatrix passed in. StrokeStyle holds a template Pen and a Paint, and hands
 * out a per-call Pen whose brush it keeps alive.
 */
namespace Dalronia.Drawing.Document.Rendering
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Document.Content;
    using Dalronia.Drawing.Fonts;

    /// <summary>
    /// One path plus the flags that decide, at render time, which of fill, stroke and clip are
    /// applied to it.
    /// </summary>
    internal class PathElement : ElementBase
    {
        protected GraphicsPath path;
        protected StrokeStyle pen;
        protected Paint brush;
        /// <summary>
        /// Bits read in Render: Right and Center fill with the winding and alternate rule, Left
        /// strokes, and Bordered and Shaded clip with the winding and alternate rule. Any mix may
        /// be set, and they run in that order.
        /// </summary>
        protected PageFlags options;

        #region PathElement(GraphicsPath path, StrokeStyle stroke)

        /// <summary>
        /// options is Left alone, so Render only strokes and the brush, left null, is never
        /// touched.
        /// </summary>
        public PathElement(GraphicsPath path, StrokeStyle stroke)
        {
            ShowFlag = PrintFlag = true;
            options = PageFlags.Left;
            pen = stroke;
            this.path = path;
        }
        #endregion

        #region PathElement(GraphicsPath path, PageFlags flags, StrokeStyle stroke, Paint fill, IVisibilityRule rule)

        /// <summary>
        /// Parts are taken as given, so a caller must pair flags with non-null parts: a fill bit
        /// needs fill and Left needs stroke, because Render uses them without null checks.
        /// </summary>
        public PathElement(GraphicsPath path, PageFlags flags, StrokeStyle stroke, Paint fill, IVisibilityRule rule)
        {
            ShowFlag = PrintFlag = true;
            ParentFilter = rule;
            options = flags;
            this.path = path;
            pen = stroke;
            brush = fill;
        }
        #endregion

        #region PathElement(PathStyle style, PageFlags flags)

        public PathElement(PathStyle style, PageFlags flags)
        {
            ShowFlag = PrintFlag = true;
            options = flags;
            ParentFilter = style.Owner;
            path = style.Path;
            // Clearing style.Path hands the path over to this element, whose Dispose disposes it
            // without a null check, so a style passed here must hold a path.
            style.Path = null;
            if ((flags & PageFlags.Left) != 0)
            {
                // The pen is cloned, so later changes to style.Pen do not reach this element;
                // StrokeStyle.Dispose disposes both the clone and style.strokeBrush.
                pen = new StrokeStyle(style.Pen.Clone() as Pen, style.strokeBrush);
            }
            if ((flags & PageFlags.Horizontal) != 0)
            {
                // The style's own Paint is kept, and this element's Dispose disposes it.
                brush = style.Brush;
            }
        }
        #endregion

        #region Path

        public GraphicsPath Path
        {
            get
            {
                return path;
            }
        }
        #endregion

        #region Pen
        public StrokeStyle Pen
        {
            get
            {
                return pen;
            }
        }
        #endregion

        #region Brush
        public Paint Brush
        {
            get
            {
                return brush;
            }
        }
        #endregion

        #region Options
        public PageFlags Options
        {
            get
            {
                return options;
            }
        }
        #endregion

        #region void Dispose(bool disposing)
        /// <summary>
        /// The path is always Disposed; pen and brush may be null when their flag bit was not set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    path.Dispose();
                    if (brush != null)
                    {
                        brush.Dispose();
                    }
                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                }
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Render
        public override void Render(Graphics graphics, Stack stack, AffineMatrix matrix, VisibilityOptions visibility)
        {
            // Nothing is drawn and no clip changes unless Visible passes for these options.
            if (Visible(visibility))
            {
                // Fills come before the stroke so the stroke lands on top. FillMode is set on the
                // path before each use because one path serves both fill rules.
                if ((options & PageFlags.Right) != 0)
                {
                    path.FillMode = FillMode.Winding;
                    // A brush is made from the Paint for this Graphics and matrix, and it is
                    // disposed as soon as the fill is done.
                    using (Brush fill = brush.CreateBrush(graphics, matrix))
                    {
                        graphics.FillPath(fill, path);
                    }
                }

                if ((options & PageFlags.Center) != 0)
                {
                    path.FillMode = FillMode.Alternate;
                    using (Brush fill = brush.CreateBrush(graphics, matrix))
                    {
                        graphics.FillPath(fill, path);
                    }
                }

                if ((options & PageFlags.Left) != 0)
                {
                    using (Pen stroke = pen.CreatePen(graphics, matrix))
                    {
                        graphics.DrawPath(stroke, path);
                    }
                }

                // Clips come after the drawing so the path's own fill and stroke are not cut by
                // them; the narrowed clip stays on the Graphics after Render returns, for whatever
                // is drawn next.
                if ((options & PageFlags.Bordered) != 0)
                {
                    path.FillMode = FillMode.Winding;
                    // The region is built from the path with the FillMode just set. IntersectClip
                    // combines it into the clip, so the region can be disposed at once.
                    using (Region clip = new Region(path))
                    {
                        graphics.IntersectClip(clip);
                    }
                }

                if ((options & PageFlags.Shaded) != 0)
                {
                    path.FillMode = FillMode.Alternate;
                    using (Region clip = new Region(path))
                    {
                        graphics.IntersectClip(clip);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// A template pen plus the Paint that supplies its brush. Dispose releases both, together with
    /// the last pen brush made.
    /// </summary>
    internal class StrokeStyle : IDisposable
    {
        private System.Drawing.Pen pen;
        private Paint brush;
        /// <summary>
        /// Brush of the most recent pen handed out, kept alive for as long as that pen may draw.
        /// </summary>
        private Brush penBrush;

        #region StrokeStyle(Pen pen, Paint brush)

        public StrokeStyle(System.Drawing.Pen pen, Paint brush)
        {
            this.pen = pen;
            this.brush = brush;
        }
        #endregion

        #region CreatePen
        public System.Drawing.Pen CreatePen(Graphics graphics, AffineMatrix matrix)
        {
            // The template is cloned, so the caller owns and disposes the returned pen while the
            // template keeps its page-unit dashes.
            Pen result = pen.Clone() as Pen;
            // The style keeps dashes in page units, as they are set; GDI+ measures them in pen
            // widths, so a pen 8 wide would draw the dashes 8 times too long.
            if (result.DashStyle == DashStyle.Custom && result.Width > 0)
            {
                // Example: width 2 with dashes {6, 4} gives {3, 2} pen widths, which GDI+ draws as
                // 6 and 4 page units again; the offset is scaled the same way. Width 0 is skipped,
                // which also avoids dividing by zero.
                float[] dashes = result.DashPattern;
                for (int i = 0; i < dashes.Length; i++)
                {
                    dashes[i] /= result.Width;
                }
                // The edited array has to be assigned back to DashPattern before the pen uses it.
                result.DashPattern = dashes;
                result.DashOffset /= result.Width;
            }
            // GDI+ on Windows copies the brush into the pen, but libgdiplus (Mono) keeps the brush
            // itself, so it must outlive the pen: it is kept until the next pen or Dispose.
            if (penBrush != null)
            {
                // Disposing the previous brush here means a pen from an earlier call must not draw
                // after the next CreatePen.
                penBrush.Dispose();
            }
            penBrush = brush.CreateBrush(graphics, matrix);
            result.Brush = penBrush;

            return result;
        }
        #endregion

        #region Dispose()
        public void Dispose()
        {
            // Pens already handed out are not disposed here; the callers that received them
            // dispose them.
            brush.Dispose();
            pen.Dispose();
            if (penBrush != null)
            {
                penBrush.Dispose();
            }
        }
        #endregion
    }

    /// <summary>
    /// One string drawn with a text state captured when it was recorded.
    /// </summary>
    internal class TextElement : ElementBase
    {
        protected ContentRecorder format;
        protected TextState textState;
        protected string content;
        protected Paint brush;
        protected StrokeStyle pen;
        /// <summary>
        /// A private clone of the typographic format, so the flags the constructor sets change only
        /// this element's copy.
        /// </summary>
        private System.Drawing.StringFormat stringFormat = System.Drawing.StringFormat.GenericTypographic.Clone () as System.Drawing.StringFormat;

        #region TextElement(PathStyle style, string text, ContentRecorder recorder)

        public TextElement(PathStyle style, string text, ContentRecorder recorder)
        {
            ShowFlag = PrintFlag = true;
            content = text;
            format = recorder;
            ParentFilter = style.Owner;
            // The text state is cloned and the style's transform is appended to its matrix, so
            // later changes to the style's text state do not move this element.
            textState = style.Text.Clone();
            textState.Matrix.Multiply(style.Transform, AffineMatrix.MatrixOrder2.Append);
            if ((textState.RenderMode & PageFlags.Horizontal) != 0)
            {
                brush = style.Brush;
            }
            if ((textState.RenderMode & PageFlags.Left) != 0)
            {
                pen = new StrokeStyle(style.Pen, style.strokeBrush);
            }
            // Spaces at the end of a segment then count in its measured width, as they do in the
            // summed glyph advances.
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            if (textState.Font.IsFixedPitch)
            {
                // When the font's IsFixedPitch is set, the text is laid out top to bottom, and the
                // rendering below uses glyph heights and the Y axis where it would otherwise use
                // widths and X.
                stringFormat.FormatFlags |= StringFormatFlags.DirectionVertical;
            }
        }
        #endregion

        #region CreateFont
        /// <summary>
        /// Maps the font to GDI+: Italic when Style is Italic or Bold, and Bold added when
        /// UnitsPerEm is at least 700. The font is built in world units with charset 0, and a GDI
        /// vertical font is requested when IsFixedPitch is set.
        /// </summary>
        private static System.Drawing.Font CreateFont(IFont font, float size)
        {
            System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
            if (font.Style == Dalronia.Drawing.Fonts.FontStyle.Italic || font.Style == Dalronia.Drawing.Fonts.FontStyle.Bold)
            {
                style = System.Drawing.FontStyle.Italic;
            }
            if (font.UnitsPerEm >= 700)
            {
                style |= System.Drawing.FontStyle.Bold;
            }
            System.Drawing.Font f = null;
            try
            {
                if (font.IsFixedPitch)
                {
                    f = new System.Drawing.Font(font.FamilyName, size, style, System.Drawing.GraphicsUnit.World, 0, true);
                }
                else
                {
                    f = new System.Drawing.Font(font.FamilyName, size, style, System.Drawing.GraphicsUnit.World, 0, false);
                }
            }
            catch (ArgumentException ex)
            {
                // When GDI+ rejects the family for lacking the Regular style, the shared IFont is
                // switched to Italic and the font is built again, so the change holds for later
                // calls too. The text checked starts 23 characters after the match, past the
                // 21-character phrase and two more. Any other ArgumentException leaves f null, and
                // null is returned.
                if (ex.Message.IndexOf("doesn't support style") >= 0)
                {
                    string st = ex.Message.Substring(ex.Message.IndexOf("doesn't support style") + 23);
                    if (st.StartsWith("Regular"))
                    {
                        font.Style = Dalronia.Drawing.Fonts.FontStyle.Italic;
                        f = CreateFont(font, size);
                    }
                }
            }

            return f;
        }
        #endregion

        #region State
        public TextState State
        {
            get
            {
                return textState;
            }
        }
        #endregion

        #region Text
        public string Text
        {
            get
            {
                return content;
            }
        }
        #endregion

        #region void Dispose(bool disposing)
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    if (brush != null)
                    {
                        brush.Dispose();
                    }
                    if (pen != null)
                    {
                        pen.Dispose();
                    }
                    // stringFormat is this element's own clone, so it is disposed here.
                    stringFormat.Dispose();
                }
                base.Dispose(disposing);
            }
        }
        #endregion

        #region void DrawSegment(string text, double width, System.Drawing.Font font, Graphics graphics, AffineMatrix matrix, double x, double y)

        /// <summary>
        /// Stretches the measured string to the given width along the text's direction only, so the
        /// font keeps its size across it: with width 12 and measured 10, scale is 1.2 and the
        /// position along the text is divided by 1.2 so it lands at the right place after scaling.
        /// </summary>
        private void DrawSegment(string text, double width, System.Drawing.Font font, Graphics graphics, AffineMatrix matrix, double x, double y)
        {
            // Measured with the size-1 font that Render creates.
            SizeF size = graphics.MeasureString(text, font, text.Length, stringFormat);
            // Extent along the text direction: height for vertical layout, width otherwise.
            float measured = textState.Font.IsFixedPitch ? size.Height : size.Width;
            // A zero extent draws nothing, which also keeps the division below from dividing by
            // zero.
            if (measured > 0)
            {
                using (Brush fill = brush.CreateBrush(graphics, matrix))
                {
                    Single scale = (float)(width / measured);
                    AffineMatrix stretch = textState.GetScaledMatrix(1);
                    // The stretch goes on X for horizontal text and on Y for vertical text, inside
                    // the text state's matrix, which is then combined with the page matrix.
                    AffineMatrix transform = AffineMatrix.Multiply(textState.Font.IsFixedPitch ? stretch.Scale(1, scale) : stretch.Scale(scale, 1), matrix);
                    System.Drawing.Drawing2D.Matrix saved = graphics.Transform;
                    System.Drawing.Drawing2D.Matrix scaled = (System.Drawing.Drawing2D.Matrix)transform;
                    // Assigning Transform copies the matrix, so the temporary can be Disposed
                    // right away; the saved matrix is restored afterwards.
                    graphics.Transform = scaled;
                    scaled.Dispose();

                    // Example for the baseline shift: a cell ascent of 1600 in an em of 2048 at
                    // size 1 gives 0.78125, so a baseline y of 0 draws with its top at -0.78125.
                    if (!textState.Font.IsFixedPitch)
                    {
                        // y is a baseline, while DrawString expects the top of the line, so the
                        // ascent of the drawn font (its cell ascent in the em of the 1-unit font)
                        // is subtracted.
                        graphics.DrawString(text, font, fill, (float)x / scale, (float)(y - font.FontFamily.GetCellAscent(font.Style) * font.Size / font.FontFamily.GetEmHeight(font.Style)), stringFormat);
                    }
                    else
                    {
                        // The column is centred on x by subtracting half its measured width, and y
                        // is divided by scale because the stretch runs along Y here.
                        graphics.DrawString(text, font, fill, (float)x - size.Width / 2, (float)y / scale, stringFormat);
                    }
                    // Restoring the saved transform means the next drawing starts from the
                    // caller's transform; the Transform getter returned a copy, which is disposed.
                    graphics.Transform = saved;
                    saved.Dispose();
                }
            }
        }
        #endregion

        #region Render
        public override void Render(Graphics graphics, Stack stack, AffineMatrix matrix, VisibilityOptions visibility)
        {
            if (Visible(visibility))
            {
                // The font is made at size 1, and DrawSegment places it through the text state's
                // matrix.
                using (System.Drawing.Font font = CreateFont(textState.Font, 1.0f))
                {
                    // Text is drawn only when the Right bit of RenderMode is set, filled with
                    // brush in DrawSegment.
                    if ((textState.RenderMode & PageFlags.Right) != 0)
                    {
                        // With no spacing the whole string is one segment; word spacing splits it
                        // at spaces; character spacing draws each character alone.
                        if (textState.CharSpacing == 0)
                        {
                            if (textState.WordSpacing == 0)
                            {
                                // Example: advances 0.5, 0.6 and 0.4 sum to 1.5, so a string
                                // measuring 1.2 is stretched by 1.25.
                                double width = 0;
                                foreach (char ch in content)
                                {
                                    // The char code indexes Glyphs for a glyph id, which indexes
                                    // Metrics for that glyph's box.
                                    GlyphBox glyph = textState.Font.Metrics[(int)textState.Font.Glyphs[(int)ch]];
                                    width += textState.Font.IsFixedPitch ? glyph.Height : glyph.Width;
                                }
                                DrawSegment(content, width, font, graphics, matrix, 0, 0);
                            }
                            else
                            {
                                Dalronia.Core.Point2D position = new Dalronia.Core.Point2D(), start = new Dalronia.Core.Point2D();
                                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                                for (int i = 0; i < content.Length; i++)
                                {
                                    char c = content[i];
                                    GlyphBox glyph = textState.Font.Metrics[(int)textState.Font.Glyphs[(int)c]];
                                    if (c == ' ')
                                    {
                                        if (sb.Length > 0)
                                        {
                                            // Only one of X and Y ever changes, so this sum is the
                                            // advance along the text direction since start.
                                            DrawSegment(sb.ToString(), position.X - start.X + position.Y - start.Y, 
                                                font, graphics, matrix, start.X, start.Y);
                                            sb.Remove(0, sb.Length);
                                        }
                                        // Word spacing is divided by FontSize to match the glyph
                                        // advances: WordSpacing 2 at FontSize 10 adds 0.2.
                                        // Consecutive spaces draw nothing, but each one adds its
                                        // gap.
                                        if (textState.Font.IsFixedPitch)
                                        {
                                            position.Y += glyph.Height + textState.WordSpacing / textState.FontSize;
                                        }
                                        else
                                        {
                                            position.X += glyph.Width + textState.WordSpacing / textState.FontSize;
                                        }
                                        start = position;
                                    }
                                    else
                                    {
                                        sb.Append(c);
                                        if (textState.Font.IsFixedPitch)
                                        {
                                            position.Y += glyph.Height;
                                        }
                                        else
                                        {
                                            position.X += glyph.Width;
                                        }
                                    }
                                }
                                // The last word has no space after it, so it is drawn here.
                                if (sb.Length > 0)
                                {
                                    DrawSegment(sb.ToString(), position.X - start.X + position.Y - start.Y, 
                                        font, graphics, matrix, start.X, start.Y);
                                }
                            }
                        }
                        else
                        {
                            Dalronia.Core.Point2D position = new Dalronia.Core.Point2D(), start = new Dalronia.Core.Point2D();
                            for (int i = 0; i < content.Length; i++)
                            {
                                char c = content[i];
                                GlyphBox glyph = textState.Font.Metrics[(int)textState.Font.Glyphs[(int)c]];
                                if (c == ' ')
                                {
                                    if (textState.Font.IsFixedPitch)
                                    {
                                        // A space draws nothing; it adds its glyph advance plus
                                        // both word and character spacing.
                                        position.Y += glyph.Height + (textState.WordSpacing + textState.CharSpacing) / textState.FontSize;
                                    }
                                    else
                                    {
                                        position.X += glyph.Width + (textState.WordSpacing + textState.CharSpacing) / textState.FontSize;
                                    }
                                    start = position;
                                }
                                else
                                {
                                    if (textState.Font.IsFixedPitch)
                                    {
                                        position.Y += glyph.Height + textState.CharSpacing / textState.FontSize;
                                    }
                                    else
                                    {
                                        position.X += glyph.Width + textState.CharSpacing / textState.FontSize;
                                    }
                                    // The width passed includes the character spacing, so each
                                    // glyph is stretched over its advance plus its gap.
                                    DrawSegment(c.ToString(), position.X - start.X + position.Y - start.Y, 
                                        font, graphics, matrix, start.X, start.Y);
                                    start = position;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}

/*
 * Renders a document's recorded graphics through GDI+, either onto a caller's Graphics, into a
 * bitmap, or into a WMF/EMF metafile written to a stream. Drawing walks each page's recorders down
 * through groups and dispatches paths, text, nested forms and images; groups may clip and
 * retransform the canvas and restore both afterwards. Path geometry reaches the canvas through the
 * PathBuilder overrides, which map points by CurrentMatrix and append them to the shared path
 * field, so path must be set before any segment visitor runs. Text goes through TextRunRenderer,
 * which calls back once per run into the glyph drawer, using the brush and pen prepared
 * beforehand.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using Dalronia.Configuration;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Rendering;
using Dalronia.Drawing.Text;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Graphics;
using Dalronia.Publisher.Rendering;
using Dalronia.Text;

namespace Dalronia.Drawing.Gradients
{
    using Matrix2 = Dalronia.Drawing.Matrix2;
    using VisibilityContext = Dalronia.Drawing.OptionalContent.VisibilityContext;
    using LineCapStyle = Dalronia.Drawing.LineCap2;
    using PageSettings = System.Drawing.Printing.PageSettings;
    using Vector = Dalronia.Vector;
    using IBoxGeometry = Dalronia.IBoxGeometry;
    using Rect2D = Dalronia.BoundingBox;
    using StringFormat = System.Drawing.StringFormat;
    using IImageResource = Dalronia.Drawing.IImageResource;
    public class GdiPageRenderer : PathBuilder, IDisposable
    {
		/// <summary>
		/// Decides which optionally visible groups are drawn; it is built from the document's
		/// default selection.
		/// </summary>
		protected VisibilityContext Options; 
		/// <summary>
		/// Supplies Dpi and the downsampling switch; it is read from the document configuration
		/// under RenderSettingKey.
		/// </summary>
		protected FormattingContext ImageSettings;
		/// <summary>
		/// The surface every draw call targets; it is swapped out temporarily while a tile brush is
		/// rendered.
		/// </summary>
		protected System.Drawing.Graphics Canvas;
		protected Stream OutputStream;
		protected readonly PublishingContext Document;
		/// <summary>
		/// Maps recorded coordinates to canvas coordinates in the path callbacks; each entry point
		/// sets it before drawing, and nested forms, glyph runs and tiles save and restore it.
		/// </summary>
		protected Matrix2 CurrentMatrix;
		private Pen outlinePen;
		/// <summary>
		/// True only while a stroked text graphic is being drawn, so the run callback strokes the
		/// glyph outlines with outlinePen.
		/// </summary>
		private bool isOutlining = false;
		protected ImageFormat Format;
        /// <summary>
        /// Target of the PathBuilder callbacks; if it is null, those callbacks throw.
        /// </summary>
        private GraphicsPath path;

		/// <summary>
		/// Multiplies bitmap and tile sizes in pixels; 1 leaves them at the size the resolution
		/// gives.
		/// </summary>
		protected double Scale = 1;
        private readonly ColorMapper colorResolver = new ColorMapper();
        private readonly TextRunRenderer textRenderer = new TextRunRenderer(false);
        private readonly FontCache fontCache = new FontCache();
		/// <summary>
		/// Fill used by the text run callback; null skips filling the glyphs.
		/// </summary>
		private Brush fillBrush = Brushes.Black;
		
		public GdiPageRenderer(PublishingContext document)
		{
            // The cast assumes the setting stored under RenderSettingKey is a FormattingContext;
            // any other type throws InvalidCastException.
            this.ImageSettings = (FormattingContext)document.configuration[PageSetting.RenderSettingKey];
			this.Document = document;
			// Each text run the renderer produces comes back through the RunState overload of
			// DrawText.
			this.textRenderer.RunDrawn += new TextRunRenderer.RunDrawHandler(this.DrawText);
			this.Options = new VisibilityContext(document.Selections.Default);
		}

		private void DrawText(TextGraphic text)
		{
			if (text.Text.IsEmpty)
				return;
			FilteredCursor enumerator = new FilteredCursor(text.Text.Start);
			int length = 65535;
			// Returns without drawing when the cursor cannot advance from the start toward
			// text.Text.end within a limit of 65535.
			if (!enumerator.MoveNext(text.Text.end, length))
				return;
			length = 250;
			// The text's origin on the canvas; together with text.Width it forms a zero-height box
			// used as gradient bounds for both fill and stroke.
			Vector matrixLeftOffset = this.CurrentMatrix.Transform(0, 0);

            if (text.Fill != null)
                this.fillBrush = this.GetBrush(text.Fill.Color, new Rect2D(matrixLeftOffset.X, matrixLeftOffset.Y, text.Width, 0));
            else
                this.fillBrush = null;
            // The pen and flag stay set only while textRenderer.DrawText runs, and the run
            // callback reads them during that call.
            if (text.Stroke != null)
            {
                this.outlinePen = GetPen(text.Stroke, new Rect2D(matrixLeftOffset.X, matrixLeftOffset.Y, text.Width, 0));
                isOutlining = true;
            }
            this.textRenderer.DrawText(text, length);
            if (text.Stroke != null)
            {
                this.outlinePen.Dispose();
                isOutlining = false;
            }
            // Both the brush and the pen are created per text graphic and released here, after the
            // renderer has finished calling back. The shared Brushes.Black is never disposed.
            if (text.Fill != null && this.fillBrush != Brushes.Black)
            {
				this.fillBrush.Dispose();
            }
		}

        private void DrawText(Matrix2 ctm, TextRunRenderer.RunState decor)
        {
			// Applies the run's matrix to the canvas and keeps the previous transform, which is
			// restored at the end; null means nothing was changed.
			Matrix backward = this.GetConvertForward(ctm, this.CurrentMatrix, this.CurrentMatrix);
            // The glyphs are drawn from the engine's own outlines (font units, y up, the baseline
            // on the run's origin), each one its advance after the last.
            Matrix2 runMatrix = this.CurrentMatrix;
            // The caller's path is set aside so the glyph outlines collect in a fresh
            // winding-filled path and are filled and stroked together.
            GraphicsPath runPath = this.path;
            this.path = new GraphicsPath(FillMode.Winding);
            double advance = 0;
            foreach (var glyph in decor.Glyphs)
            {
                // Maps font units to text size: size 12 with 1000 units per em gives 0.012, and
                // the advance shifts each glyph along x in run space.
                double scale = decor.Sizes[0] / glyph.Font.UnitsPerEm;
                this.CurrentMatrix = runMatrix.Multiply(scale, 0, 0, scale, advance, 0);
                glyph.Font.DrawGlyph(glyph.GlyphIndex, this);
                // Only the first entry of Sizes is used; a glyph width of 0.5 at size 12 moves the
                // next glyph 6 units to the right.
                advance += decor.Sizes[0] * glyph.Width(Dalronia.Formatting.Layout.Direction.Default);
            }
            if (this.fillBrush != null)
                this.Canvas.FillPath(this.fillBrush, this.path);
            if (this.isOutlining)
                this.Canvas.DrawPath(this.outlinePen, this.path);
            // Restoring path and matrix lets a caller that is partway through its own path
            // continue after the run.
            this.path.Dispose();
            this.path = runPath;
            this.CurrentMatrix = runMatrix;
            if (backward != null)
                this.Canvas.Transform = backward;
        }

        private Brush GetBrush(Colors.ColorValue fill, Rect2D bounds)
        {
            // The shared stock brush is returned here, so callers must tell it apart before
            // disposing.
            if (fill == null)
                return Brushes.Black;

            if (fill.ColorSpace is GradientBrush)
            {
                // Gradient brushes are built from the bounds passed in and the canvas transform at
                // this moment, copied element by element into a Matrix2.
                GradientBrushBuilder helper = new GradientBrushBuilder((ColorGradient)fill, Matrix2.Identity, bounds);
                Matrix matrix = Canvas.Transform;
                return helper.CreateBrush(this.Canvas, new Matrix2(matrix.Elements[0], matrix.Elements[1], matrix.Elements[2], matrix.Elements[3], matrix.Elements[4], matrix.Elements[5]));
            }
            else if (fill.ColorSpace is TileBrushColor)
            {
                TileBrushColor tileBrush = (TileBrushColor)fill.ColorSpace;
                // Tile content is drawn into an offscreen bitmap; Canvas, CurrentMatrix and path
                // are swapped out and put back afterwards so the outer drawing resumes unchanged.
                GraphicsPath _oldPath = this.path;
                this.path = null;
                // Bitmap size is the tile bounds times Scale: a 10 by 5 tile at Scale 2 gives 20
                // by 10 pixels.
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)(tileBrush.Bounds.Width * Scale), (int)(tileBrush.Bounds.Height * Scale));
                System.Drawing.Graphics oldGraph = this.Canvas;
                this.Canvas = System.Drawing.Graphics.FromImage(bitmap);
                Matrix2 oldCTM = this.CurrentMatrix;
                // Flips y about the tile height, so a y equal to the height maps to zero.
                this.CurrentMatrix = new Matrix2(1, 0, 0, -1, 0, tileBrush.Bounds.Height);
                Canvas.MultiplyTransform((Matrix)new Matrix2(Scale, 0, 0, Scale, 0, 0));
                Canvas.TranslateTransform((float)tileBrush.Resource.Bounds.Left, (float)tileBrush.Resource.Bounds.Bottom);
                ProcessTemplate(tileBrush.Resource.Current);
                Canvas = oldGraph;
                CurrentMatrix = oldCTM;
                // TileX, TileY and TileXY select the mirrored GDI+ modes; any other mode gets
                // plain tiling.
                System.Drawing.Drawing2D.WrapMode mode = System.Drawing.Drawing2D.WrapMode.Tile;
                if (tileBrush.Mode == TileBrushColor.TileMode.TileX)
                    mode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
                else if (tileBrush.Mode == TileBrushColor.TileMode.TileY)
                    mode = System.Drawing.Drawing2D.WrapMode.TileFlipY;
                else if (tileBrush.Mode == TileBrushColor.TileMode.TileXY)
                    mode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                TextureBrush textureBrush = new TextureBrush(bitmap, mode);
                // Scales the bitmap back by 1 / Scale so that one tile covers its bounds in canvas
                // units rather than its pixel count.
                textureBrush.Transform = (Matrix)new Matrix2(1.0 / Scale, 0, 0, 1.0 / Scale, 0, 0);
                // Releases whatever path the tile drawing left in the field before the caller's
                // path is put back.
                if (path != null)
                    path.Dispose();
                this.path = _oldPath;
                return textureBrush;
            }
            else
                return new SolidBrush(colorResolver.GetColor(fill));
        }

        private Pen GetPen(StrokeOptions stroke, Rect2D bounds)
		{
			if (stroke == null)
				return null;
			// The brush comes from GetBrush with the same bounds, so gradient and tile strokes
			// work the same way as fills.
			Pen pen = new Pen(this.GetBrush(stroke.color, bounds), (float)stroke.Width);
			pen.MiterLimit = (float)stroke.MiterLimit;
			SetPenDashStyle(stroke, pen);
			// Join and cap values outside these cases leave the Pen defaults in place.
			switch (stroke.Join2)
			{
				case LineJoin2.Bevel:
					pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
					break;
				case LineJoin2.Miter:
					pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
					break;
				case LineJoin2.Round:
					pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
					break;
			}
			switch (stroke.Cap2)
			{
				case LineCapStyle.Butt:
					pen.EndCap = pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
					break;
				case LineCapStyle.Round:
					pen.EndCap = pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
					break;
				case LineCapStyle.Square:
					pen.EndCap = pen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
					break;
			}
			return pen;
		}

        private static void SetPenDashStyle(StrokeOptions stroke, Pen pen)
		{
            // Starts solid, and stays solid when the dash array is null, has fewer than two
            // entries, or has a zero length in its pattern.
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			switch (stroke.Cap2)
			{
				case LineCapStyle.Butt:
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					break;
				case LineCapStyle.Round:
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
					break;
				case LineCapStyle.Square:
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					break;
			}
            // The last entry is the dash offset and the rest form the on/off pattern.
            double[] dashes = stroke.DashStyle.Dashes;
			if (dashes == null || dashes.Length <= 1)
				return;
			for (int idx = 0; idx < dashes.Length - 1; ++idx)
			{
				if (dashes[idx] == 0.0)
					return;
			}
			float[] converted = new float[dashes.Length - 1];
			// GDI+ measures dash lengths in pen widths, so each length is divided by the width:
			// dashes {6, 3, 2} with width 2 give the pattern {3, 1.5} and an offset of 1.
			pen.DashOffset = (float)dashes[dashes.Length - 1] / pen.Width;
			for (int idx = 0; idx < dashes.Length - 1; ++idx)
				converted[idx] = (float)dashes[idx] / pen.Width;
			pen.DashPattern = converted;
		}

        private void DrawPath(PathItem path)
        {
            StrokeOptions stroke = path.Stroke;
            FillOptions fill = path.Fill;
            // Items with neither fill nor stroke produce no geometry at all.
            if (fill == null && stroke == null)
                return;
            Rect2D rect;
            Brush brush;
            Pen pen;
            GraphicsPath _path;
            // The segment visitors call back into the PathBuilder overrides, which append to
            // this.path in canvas coordinates.
            this.path = _path = new GraphicsPath();
            try
            {
                this.path.StartFigure();
                this.path.FillMode = FillMode.Winding;
                foreach (IPathVisitor<double> path1 in path.Path.Segments)
                    path1.Apply(this);
                rect = Rect2D.Empty();
                // Bounds are collected only when a gradient fill or stroke colour is present;
                // otherwise the empty box is passed, and only the gradient branch of GetBrush
                // reads it.
                if((fill != null && fill.FillColor is ColorGradient) || (stroke != null && stroke.color is ColorGradient))
                    foreach (System.Drawing.PointF point in this.path.PathPoints)
                        rect.Include(new Vector(point.X, point.Y));

                // Fill is painted before the stroke so the outline sits on top.
                if (fill != null)
                    using (brush = this.GetBrush(fill.Color, rect))
                    {
                        this.Canvas.FillPath(brush, this.path);
                    }

                if (stroke != null)
                    using (pen = this.GetPen(stroke, rect))
                    {
                        this.Canvas.DrawPath(pen, this.path);
                    }
            }
            finally
            {
                if (_path != null) _path.Dispose();
            }
        }

		private void DrawImage(BitmapDrawOp image)
		{
            // The target is the bounding box of the image position mapped by CurrentMatrix, so the
            // image always lands in an axis-aligned rectangle.
            Rect2D target = this.CurrentMatrix.Transform((IBoxGeometry)image.Position).BBox;
			IImageResource bitmap = image.Bitmap as IImageResource;
			// Bitmaps that are not IImageResource are skipped.
			if (bitmap != null)
			{
                System.Drawing.Image drawImage = image.Bitmap.ToImage();
                double resolutionXinDots = 0;
                double resolutionYinDots = 0;
                bool flag = false;
                // Downsampling applies only to raster images, and only when the setting is
                // enabled.
                if (drawImage is System.Drawing.Bitmap && ImageSettings.DownsampleImages)
				{
                    // Effective resolution is pixels per 72 points: 600 pixels over 144 points is
                    // 300 dpi; with Dpi 150 the value clamps to 150, and the flag requests a
                    // resample to 150 * 144 / 72 = 300 pixels.
                    resolutionXinDots = image.Bitmap.Width * 72 / image.Position.Width;
                    resolutionYinDots = image.Bitmap.Height * 72 / image.Position.Height;
                    double acceptResolutionX = Math.Min((double)ImageSettings.Dpi, resolutionXinDots);
                    double acceptResolutionY = Math.Min((double)ImageSettings.Dpi, resolutionYinDots);
                    flag = acceptResolutionX != resolutionXinDots ||
                        acceptResolutionY != resolutionYinDots;
                    resolutionXinDots = acceptResolutionX;
                    resolutionYinDots = acceptResolutionY;
                }
                if (flag)
				{
                    System.Drawing.Bitmap bitmap2 = new System.Drawing.Bitmap(drawImage, (int)(resolutionXinDots * image.Position.Width / 72), (int)(resolutionYinDots * image.Position.Height / 72));
                    this.Canvas.DrawImage(bitmap2, new RectangleF((float)target.Left, (float)target.Bottom, (float)target.Width, (float)target.Height));
					// The resampled copy is drawn and then disposed right away.
					bitmap2.Dispose();
				}
				else
                    this.Canvas.DrawImage(drawImage, new RectangleF((float)target.Left, (float)target.Bottom, (float)target.Width, (float)target.Height));
			}
		}

		private void DrawForm(GraphicsGroup node)
		{
			// Groups that the visibility context marks as hidden are skipped along with all their
			// children.
			if (node.Clip != null && !node.Clip.Visible(Options))
				return;
            Matrix convertForward = GetConvertForward(node.Transform, CurrentMatrix, CurrentMatrix);
            Region _oldClip = null;
            if (node.Region != null)
            {
                // Each clip path is intersected into the current clip in turn, so the visible area
                // is the intersection of all of them and of any clip already in effect.
                _oldClip = this.Canvas.Clip;
				foreach (ClipPath<double> clip in node.Region.Items)
				{
                    GraphicsPath _path;
					this.path = _path = new GraphicsPath();
                    try
                    {
                        this.path.StartFigure();
				        this.path.FillMode = FillMode.Winding;
                        foreach (IPathVisitor<double> path1 in clip.Segments)
                            path1.Apply(this);
                        Region region = new Region(this.path);
                        try
                        {
                            this.Canvas.IntersectClip(region);
                        }
                        finally
                        {
                            if (region != null) ((IDisposable)region).Dispose();
                        }
                    }
                    finally
                    {
                        if (_path != null) _path.Dispose();
                    }
				}
			}

            // Children are drawn in list order; a GraphicsGroup recurses, and item types other
            // than the five listed are ignored.
            foreach (IGraphicsItem item in node.Items)
            {
                if (item is GraphicsGroup)
                    DrawForm((item as GraphicsGroup));
                else if (item is PathItem)
                    DrawPath((item as PathItem));
                else if (item is TextGraphic)
                    DrawText((item as TextGraphic));
                else if (item is FormGraphic)
                    DrawTemplate((item as FormGraphic));
                else if (item is BitmapDrawOp)
                    DrawImage((item as BitmapDrawOp));
            }
            // Clip and transform are restored in the reverse order they were set, so sibling items
            // after this group see the outer state.
            if (_oldClip != null)
            {
                this.Canvas.Clip = _oldClip;
                _oldClip.Dispose();
            }
            if (convertForward != null)
                this.Canvas.Transform = convertForward;
		}

        private Matrix GetConvertForward(Matrix2 oldCTM, Matrix2 oldTemplateCtm, Matrix2 nodeCTM)
		{
            // An identity matrix changes nothing, so no transform is saved and callers skip the
            // restore.
            if (Matrix2.IsIdentity(oldCTM))
                return null;
            // The returned matrix is the transform from before the multiply; callers assign it
            // back to Canvas.Transform when done.
            Matrix matrix = this.Canvas.Transform.Clone();
            Matrix2 ctm1 = oldTemplateCtm.Multiply(oldCTM.Multiply(nodeCTM.Invert()));
            Canvas.MultiplyTransform((Matrix)ctm1);
            return matrix;
		}

        private void DrawTemplate(FormGraphic temp)
		{
            // Flips y about the parent bounds: with Bottom 0 and Top 800, y 100 maps to 700.
            Matrix2 ctm2 = new Matrix2(1, 0, 0, -1, 0, temp.Form.parent.Bounds.Bottom + temp.Form.parent.Bounds.Top);
			Matrix2 oldCTM = this.CurrentMatrix;
            // Maps the form's parent bounds onto its placement rectangle on the canvas before the
            // form's content is drawn.
            Matrix convertForward = GetConvertForward(Matrix2.FromRectangles(temp.Form.Parent.Bounds, temp.Position), this.CurrentMatrix, ctm2);
            this.CurrentMatrix = ctm2;
            ProcessTemplate(temp.Form);
            if (convertForward != null)
                this.Canvas.Transform = convertForward;
			this.CurrentMatrix = oldCTM;
		}

        private void ProcessTemplate(GraphicsRecorder form)
        {
            // Only the recorder's CurrentPage is drawn.
            DrawForm(form.CurrentPage);
        }

		protected void DrawChildren(GraphicsContext page)
		{
            // Every element must be a GraphicsRecorder; the typed foreach cast throws on anything
            // else.
            foreach (GraphicsRecorder item in page.Elements)
            {
                ProcessTemplate(item);
            }
		}

        protected System.Drawing.Bitmap RenderBitmap(Page page, ImageFormat format)
		{
            System.Drawing.Bitmap bm = null;
			try
			{
                // Pixel size is points times resolution / 72 times Scale: 612 points at 150 dpi
                // and Scale 1 give 1275 pixels.
                double resolution = (double)this.ImageSettings.Dpi;
				// GIF output is always rendered at 72 dpi, whatever Dpi is configured.
				if (format == ImageFormat.Gif)
                    resolution = 72;
				// Scale is applied to both the width and the height.
				bm = new System.Drawing.Bitmap((int)((double)page.Bounds.Width * resolution / 72 * this.Scale),
					(int)((double)page.Bounds.Height * resolution / 72 * this.Scale));
				bm.SetResolution((float)resolution, (float)resolution);
                using (this.Canvas = System.Drawing.Graphics.FromImage(bm))
				{
                    GraphicsUnit unit = GraphicsUnit.Point;
                    // Point units let drawing coordinates be given in points, while the bitmap
                    // resolution sets how many pixels each point covers.
                    this.Canvas.PageUnit = unit;
					this.CurrentMatrix = new Matrix2(1, 0, 0, -1, page.Bounds.Left, page.Bounds.Top);
                    // The new bitmap is filled white before anything is drawn on it.
                    this.Canvas.FillRectangle(Brushes.White, bm.GetBounds(ref unit));
                    Canvas.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    DrawChildren(page);
				}
			}
			catch
			{
				// On failure the bitmap is released and the error rethrown; on success the caller
				// owns the bitmap and must dispose it.
				if (bm != null)
					bm.Dispose();
                throw;
			}
            return bm;
		}

        private void SaveBitmap(ImageFormat format)
        {
            this.Format = format;
            // Metafile formats record drawing commands instead of pixels; both branches draw only
            // the first page.
            if (format == ImageFormat.Wmf || format == ImageFormat.Emf)
            {
                PrinterSettings printerSettings = new PrinterSettings();
                PageSettings pageSettings = new PageSettings();
                // The reference device context is created at the configured Dpi and serves as the
                // metafile's reference device.
                pageSettings.PrinterResolution = new PrinterResolution
                {
                    Kind = PrinterResolutionKind.Custom,
                    X = (int)ImageSettings.Dpi,
                    Y = (int)ImageSettings.Dpi
                };
                using (System.Drawing.Graphics reference = printerSettings.CreateMeasurementGraphics(pageSettings))
                {
                    Metafile metafile = new Metafile(this.OutputStream, reference.GetHdc());
                    using (this.Canvas = System.Drawing.Graphics.FromImage(metafile))
                    {
                        this.Canvas.PageUnit = GraphicsUnit.Point;
                        Page page = Document.Pages[0];
                        this.CurrentMatrix = new Matrix2(1, 0, 0, -1, page.Bounds.Left, page.Bounds.Top);
                        this.Canvas.FillRectangle(Brushes.White, 0f, 0f, (float)page.Bounds.Width, (float)page.Bounds.Height);
                        Canvas.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        DrawChildren(page);
                    }
                    metafile.Dispose();
                }
            }
            else
            {
                // The rendered bitmap is encoded into the output stream in the requested format
                // and disposed afterwards.
                using (System.Drawing.Bitmap bm = RenderBitmap(Document.Pages[0], format))
                {
                    bm.Save(this.OutputStream, format);
                }
            }
        }

		public void Save(Stream storage, ImageFormat format, Log log, double stepWeight)
		{
            // OutputStream must be set before SaveBitmap runs, because SaveBitmap writes to it.
            this.OutputStream = storage;
            int stepIndex = log.BeginTask("Saving GDI", stepWeight);
            try
            {
                SaveBitmap(format);
            }
            catch (Exception ex)
            {
                // A failure is reported to the log task and rethrown; EndTask runs only on
                // success.
                log.FailTask(ex, stepIndex);
                throw;
            }
            log.EndTask(stepIndex);
		}

		public void RenderPage(System.Drawing.Graphics grap, System.Drawing.RectangleF clip, int pageIndex)
		{
			// Draws one page onto a Graphics supplied by the caller, who keeps ownership of it.
			var newPage = Document.Pages[pageIndex];
            this.Canvas = grap;
            this.Canvas.PageUnit = GraphicsUnit.Point;
            this.CurrentMatrix = new Matrix2(1, 0, 0, -1, 0, newPage.Bounds.Bottom + newPage.Bounds.Top);
            double doubleMultiplayer = 0.75;
			
			// The canvas transform maps the page bounds onto the clip rectangle, with every clip
			// coordinate multiplied by 0.75; for example, a right edge of 800 becomes 600.
			this.Canvas.Transform = (Matrix)Matrix2.FromRectangles(newPage.Bounds,
				new Rect2D(clip.Left * doubleMultiplayer, clip.Bottom * doubleMultiplayer, clip.Right * doubleMultiplayer, clip.Top * doubleMultiplayer));
            Canvas.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			this.DrawChildren(newPage);
		}

        public override void SetOrigin(double x, double y)
        {
            // Starting a new figure keeps the next segments from joining the previous subpath.
            path.StartFigure();
            base.SetOrigin(x, y);
        }

        public override void MoveTo(double x, double y)
        {
            // The previous point is read before base.MoveTo receives the new one, and a straight
            // segment from it to the new point is then added in canvas coordinates.
            Vector oldPoint = CurrentMatrix.Transform(lastX, lastY);
            base.MoveTo(x, y);
            CurrentMatrix.Transform(ref x, ref y);
            path.AddLine((float)oldPoint.X, (float)oldPoint.Y, (float)x, (float)y);

        }

        public override void SetLastPoint(double ctrlx1, double ctrly1, double ctrlx2, double ctrly2, double x, double y)
        {
            // All four Bézier points are mapped by CurrentMatrix; the start is the previous point,
            // read before the base call.
            Vector oldPoint = CurrentMatrix.Transform(lastX, lastY);
            base.SetLastPoint(ctrlx1, ctrly1, ctrlx2, ctrly2, x, y);
            CurrentMatrix.Transform(ref ctrlx1, ref ctrly1);
            CurrentMatrix.Transform(ref ctrlx2, ref ctrly2);
            CurrentMatrix.Transform(ref x, ref y);
            path.AddBezier((float)oldPoint.X, (float)oldPoint.Y,
                (float)ctrlx1, (float)ctrly1,
                (float)ctrlx2, (float)ctrly2,
                (float)x, (float)y);
        }

        public override void ResetToOrigin()
        {
            // Closes the current subpath back to its start and opens a new one.
            path.CloseFigure();
            path.StartFigure();
        }

        public override void ClosePath()
        {
            // Switches the whole path, not just the current figure, to even-odd filling.
            path.FillMode = FillMode.Alternate;
        }


        public void Dispose()
        {
            // Releases the last text fill brush still held, if there is one.
            if (fillBrush != null && fillBrush != Brushes.Black)
                fillBrush.Dispose();
        }
    }
}

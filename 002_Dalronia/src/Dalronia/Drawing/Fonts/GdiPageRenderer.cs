/*
 * Draws a document's pages with System.Drawing, either into a bitmap saved in a raster format,
 * into a WMF/EMF metafile written to the output stream, or onto a Graphics the caller supplies.
 * Every entry point sets Canvas and CurrentTransform and then walks the page's layers; RenderGroup
 * calls DrawPath, RenderText, StackPattern and DrawBitmap, and nested groups recurse. Path
 * segments call back into the MoveTo/LineTo/CurveTo/ClosePath overrides, which add points mapped
 * by CurrentTransform to the shared gp field, so gp must hold a live path before segments are
 * applied. Text is split by textDrawer, whose TextDrawing event calls DrawText. Pattern and form
 * rendering swap Canvas, CurrentTransform and gp out and back in.
 */
using BoundsSpace = Dalronia.IBoxGeometry;
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.OptionalContent;
using Dalronia.Drawing.Text;
using Dalronia.Text;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Drawing.Fonts
{
	using Matrix2 = Dalronia.Drawing.Matrix2;
	using Bounds = Dalronia.BoundingBox;
	using PageSettings = System.Drawing.Printing.PageSettings;
	using Vector = Dalronia.Vector;
	internal class GdiPageRenderer : PathBuilder, IDisposable
	{
		private readonly ColorSpaceConverter colorSpace = new ColorSpaceConverter();
		private readonly TextRenderer2 textDrawer = new TextRenderer2(false);
		private readonly FontCache fontCreator = new FontCache();
		/// <summary>
		/// Fill brush for the text being drawn, or null when the text has no fill; it starts as the
		/// shared Brushes.Black, which this class never disposes.
		/// </summary>
		private Brush blackBrush = Brushes.Black;
		protected VisibilityContext optionalContent;

		protected readonly Document2 Document;
		protected Matrix2 CurrentTransform;
		protected System.Drawing.Graphics Canvas;
		private Pen tempPen;
		/// <summary>
		/// True only between creating and disposing tempPen in RenderText; it tells DrawText to
		/// draw glyph outlines through a GraphicsPath so they can be stroked.
		/// </summary>
		private bool tempPenInPathGraphics = false;
		protected Stream OutputStream;
		protected GeneralOutputOptions settings;
		protected ImageFormat OutputFormat;
		/// <summary>
		/// Path being built by the path builder overrides; DrawPath and RenderGroup assign it
		/// before applying segments.
		/// </summary>
		private GraphicsPath gp;
		/// <summary>
		/// Multiplies bitmap pixel sizes; pattern texture brushes apply 1/Scale to bring tiles back
		/// to page units.
		/// </summary>
		protected double Scale = 1d;

		public GdiPageRenderer(Document2 document)
		{
			this.settings = (GeneralOutputOptions)document.settings[Dalronia.Configuration.PageSetting.Resolution];
			this.Document = document;
			this.textDrawer.TextDrawing += new TextRenderer2.DrawTextHandler(DrawText);
			// Visibility state built from the document's default optional content configuration;
			// RenderGroup checks each group against it.
			this.optionalContent = new VisibilityContext(document.OptionalContent.Default);
		}

		private void RenderText(TextElement text)
		{
			TextRange range = text.Text;
			// Nothing is drawn for an empty range or when the enumerator cannot move within the
			// range.
			if (range.IsEmpty)
				return;
			TextEnumerator enumerator = new TextEnumerator(text.Text.StartCursor);
			int limit = 0xFFFF;
			if (!enumerator.MoveNext(text.Text.endCursor, limit))
				return;

			int mode = 250;
			// Canvas position of the text origin; it and the text width give a zero-height bounds
			// that gradient brushes are fitted to.
			Vector origin = CurrentTransform.Transform(0, 0);
			if (text.Fill != null)
				blackBrush = CreateBrush(text.Fill.Color, new Bounds(origin.X, origin.Y, text.Width, 0));
			else
				blackBrush = null;

			if (text.Stroke != null)
			{
				tempPen = CreatePen(text.Stroke, new Bounds(origin.X, origin.Y, text.Width, 0));
				tempPenInPathGraphics = true;
			}

			textDrawer.DrawText(text, mode);

			if (text.Stroke != null)
			{
				tempPen.Dispose();
				tempPenInPathGraphics = false;
			}
			// Only a brush made by CreateBrush is disposed; the shared Brushes.Black is left
			// alone.
			if (text.Fill != null && blackBrush != Brushes.Black)
				blackBrush.Dispose();
		}

		private void DrawText(Matrix2 transform, TextRenderer2.TextDrawStyle style)
		{
			Font font = fontCreator.GetFont(style);

			// Passing CurrentTransform as both the current and the inverted global matrix
			// expresses the run's transform in canvas space; null comes back when the run
			// transform is identity.
			Matrix state = SetTransform(transform, CurrentTransform, CurrentTransform);

			Vector leftBottom = CurrentTransform.Transform(0, 0);
			// Ascent in canvas units, found as font height times cell ascent over line spacing.
			// For example, height 20 with ascent 1638 and spacing 2048 gives 16. It is subtracted
			// from Y because GDI+ positions text by its top, not its baseline.
			float height = font.GetHeight(Canvas)
				*
				font.FontFamily.GetCellAscent(font.Style)
				/
				font.FontFamily.GetLineSpacing(font.Style)
				;


			// The font size for the outline comes from FontMatrix[0]; the fill is drawn before the
			// stroke so the stroke stays on top.
			if (tempPenInPathGraphics)
			{
				GraphicsPath gp = new GraphicsPath();
				gp.AddString(style.Text.ToString(), font.FontFamily, (int)font.Style, (float)style.FontMatrix[0], new PointF((float)leftBottom.X, (float)leftBottom.Y - height), StringFormat.GenericTypographic);
				if (blackBrush != null)
					Canvas.FillPath(blackBrush, gp);
				Canvas.DrawPath(tempPen, gp);
			}
			else if (blackBrush != null)
				Canvas.DrawString(style.Text.ToString(), font, blackBrush, (float)leftBottom.X, (float)leftBottom.Y - height, StringFormat.GenericTypographic);

			if (state != null)
				Canvas.Transform = state;
		}


		private Brush CreateBrush(ColorValue color, Bounds bounds)
		{
			// A null color gives the shared black brush instead of a new one.
			if (color == null)
				return Brushes.Black;
			Brush brush;
			// Gradient colors get a brush fitted to the given bounds, built with the canvas's
			// current transform elements.
			if (color.ColorSpace is StitchingFunction)
			{
				var pattern = new GradientBrushBuilder((ColorValue2)color, Matrix2.Identity, bounds);
				Matrix matrix = Canvas.Transform;
				brush = pattern.CreateBrush(Canvas, new Matrix2(matrix.Elements[0], matrix.Elements[1], matrix.Elements[2], matrix.Elements[3], matrix.Elements[4], matrix.Elements[5]));
			}
			else if (color.ColorSpace is PatternColorSpace)
			{
				var shadingPattern = (PatternColorSpace)color.ColorSpace;
				// The caller's path is held aside because rendering the pattern content runs
				// DrawPath, which reassigns gp.
				GraphicsPath tempGP = gp;
				gp = null;

				// Pattern cell size times Scale in pixels; a 10×8 cell at Scale 2 gives a 20×16
				// bitmap.
				System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)(shadingPattern.Matrix.Width * Scale), (int)(shadingPattern.Matrix.Height * Scale));
				System.Drawing.Graphics tempGraphics = Canvas;
				// Canvas and CurrentTransform are redirected to the bitmap, with Y flipped within
				// the cell height, and put back after the cell is rendered.
				Canvas = System.Drawing.Graphics.FromImage(bitmap);
				Matrix2 t = CurrentTransform;
				CurrentTransform = new Matrix2(1, 0, 0, -1, 0, shadingPattern.Matrix.Height);
				Canvas.MultiplyTransform((Matrix)new Matrix2(Scale, 0, 0, Scale, 0, 0));
				Canvas.TranslateTransform((float)shadingPattern.Pattern.BBox.Left, (float)shadingPattern.Pattern.BBox.Bottom);
				RenderLayer(shadingPattern.Pattern.CurrentLayer);
				Canvas = tempGraphics;
				CurrentTransform = t;
				WrapMode wm = WrapMode.Tile;
				// Values not listed keep the Tile wrap mode.
				switch (shadingPattern.Tiling)
				{
					case PatternColorSpace.PatternTiling.Tile:
						wm = WrapMode.Tile;
						break;
					case PatternColorSpace.PatternTiling.TileX:
						wm = WrapMode.TileFlipX;
						break;
					case PatternColorSpace.PatternTiling.TileY:
						wm = WrapMode.TileFlipY;
						break;
					case PatternColorSpace.PatternTiling.TileXY:
						wm = WrapMode.TileFlipXY;
						break;
				}
				brush = new TextureBrush(bitmap, wm);
				((TextureBrush)brush).Transform = (Matrix)new Matrix2(1d / Scale, 0, 0, 1d / Scale, 0, 0);
				// Pattern rendering can leave its own path in gp; it is disposed before the
				// caller's path is restored.
				if (gp != null)
					gp.Dispose();
				gp = tempGP;
			}
			else
			{
				brush = new SolidBrush(colorSpace.ToSystemColor(color));
			}

			return brush;
		}

		private System.Drawing.Pen CreatePen(StrokeOptions stroke, Bounds bounds)
		{
			if (stroke == null)
				return null;
			Pen pen;
			// The pen's brush comes from CreateBrush, so gradient and pattern strokes work the
			// same way as fills.
			pen = new Pen(CreateBrush(stroke.color, bounds), (float)stroke.Width);
			pen.MiterLimit = (float)stroke.MiterLimit;
			SetDash(stroke, pen);

			// Join and cap values not listed here keep the Pen defaults.
			switch (stroke.LineJoin)
			{
				case LineJoin2.Bevel:
					pen.LineJoin = LineJoin.Bevel;
					break;
				case LineJoin2.Miter:
					pen.LineJoin = LineJoin.Miter;
					break;
				case LineJoin2.Round:
					pen.LineJoin = LineJoin.Round;
					break;
			}

			switch (stroke.LineCap)
			{
				case LineCap2.Butt:
					pen.EndCap = pen.StartCap = LineCap.Flat;
					break;
				case LineCap2.Round:
					pen.EndCap = pen.StartCap = LineCap.Round;
					break;
				case LineCap2.Square:
					pen.EndCap = pen.StartCap = LineCap.Square;
					break;
			}

			return pen;
		}

		/// <summary>
		/// Treats the last pattern entry as the dash offset and the entries before it as dash and
		/// gap lengths. Each is divided by the pen width because GDI+ measures dashes in pen
		/// widths: {6, 3, 0} at width 2 gives pattern {3, 1.5} and offset 0. Patterns with fewer
		/// than two entries stay solid.
		/// </summary>
		private static void SetDash(StrokeOptions stroke, Pen pen)
		{
			pen.DashStyle = DashStyle.Solid;

			switch (stroke.LineCap)
			{
				case LineCap2.Butt:
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					break;
				case LineCap2.Round:
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
					break;
				case LineCap2.Square:
					// GDI+ DashCap has no square value, so square caps fall back to flat dash
					// ends.
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					break;
			}

			double[] pattern = stroke.DashStyle.Pattern;
			if (pattern != null && pattern.Length > 1)
			{
				// Any zero length among the dash entries leaves the line solid.
				for (int i = 0; i < pattern.Length - 1; ++i)
					if (pattern[i] == 0.0)
						return;
				float[] tmpDashPattern = new float[pattern.Length - 1];
				pen.DashOffset = (float)pattern[pattern.Length - 1] / pen.Width;
				for (int i = 0; i < pattern.Length - 1; ++i)
					tmpDashPattern[i] = (float)pattern[i] / pen.Width;
				pen.DashPattern = tmpDashPattern;
			}
		}

		private void DrawPath(PathElement element)
		{
			StrokeOptions stroke = element.Stroke;
			FillOptions fill = element.Fill;
			// Elements with neither fill nor stroke draw nothing.
			if (fill != null || stroke != null)
			{
				var bounds = Bounds.Empty();
				// gp must be set here because each segment's Apply writes into it through the
				// overrides; it is disposed when the element is finished.
				using (gp = new GraphicsPath())
				{
					gp.StartFigure();
					// Winding is the default; an EndPath segment switches this path to Alternate.
					gp.FillMode = FillMode.Winding;
					foreach (IPathEffect<double> s in element.Path.Segments)
						s.Apply(this);

					// Bounds are collected only for ColorValue2 colors, the only colors whose
					// brushes use them; otherwise they stay empty.
					if (fill != null && fill.color is ColorValue2 || stroke != null && stroke.color is ColorValue2)
						foreach (var pp in gp.PathPoints)
							bounds.Include(new Vector(pp.X, pp.Y));

					if (fill != null)
					{
						using (Brush bbrush = CreateBrush(fill.Color, bounds))
							Canvas.FillPath(bbrush, gp);
					}
					if (stroke != null)
					{
						using (Pen pen = CreatePen(stroke, bounds))
							Canvas.DrawPath(pen, gp);
					}
				}
			}
		}

		private void StackPattern(FormElement pi)
		{
			// Canvas bounds of the form's page box; cs flips Y about its top edge (bottom plus
			// height).
			var nShift = CurrentTransform.Transform((BoundsSpace)pi.Form.page.BBox).BBox;
			Matrix2 cs = new Matrix2(1, 0, 0, -1, 0, nShift.Bottom + nShift.Height);
			Matrix2 gl = CurrentTransform;
			// Span maps the form's parent box onto the element's position before the form layer is
			// rendered.
			Matrix state = SetTransform(Matrix2.Span(pi.Form.Parent.BBox, pi.Position), CurrentTransform, cs);
			CurrentTransform = cs;
			RenderLayer(pi.Form);
			if (state != null)
				Canvas.Transform = state;
			CurrentTransform = gl;
		}

		private void DrawBitmap(BitmapElement image)
		{
			// Image rectangle in canvas coordinates.
			var r = CurrentTransform.Transform((BoundsSpace)image.Position).BBox;
			if (image.Bitmap is LazyImage)
			{
				var bmp = image.Bitmap.GetImage();
				double dpiX = 0;
				double dpiY = 0;
				bool fScaled = false;

				// Effective resolution is pixels × 72 / size in points. For example, 3000 pixels
				// across 300 points is 720 dpi; with Dpi 300 the image is resampled to 300 × 300 /
				// 72 = 1250 pixels wide before drawing.
				if (bmp is System.Drawing.Bitmap && settings.DownsampleImages)
				{
					dpiX = image.Bitmap.WidthPixels * 72d / image.Position.Width;
					dpiY = image.Bitmap.HeightPixels * 72d / image.Position.Height;
					double dpi = Math.Min(settings.Dpi, dpiX);
					double dpi1 = Math.Min(settings.Dpi, dpiY);
					fScaled = dpi != dpiX || dpi1 != dpiY;
					dpiX = dpi;
					dpiY = dpi1;
				}
				if (fScaled)
				{
					using (System.Drawing.Bitmap bmp_scaled = new System.Drawing.Bitmap(bmp, (int)(dpiX * image.Position.Width / 72), (int)(dpiY * image.Position.Height / 72)))
						Canvas.DrawImage(bmp_scaled, new System.Drawing.RectangleF((float)r.Left, (float)r.Bottom, (float)r.Width, (float)r.Height));
				}
				else
					Canvas.DrawImage(bmp, new System.Drawing.RectangleF((float)r.Left, (float)r.Bottom, (float)r.Width, (float)r.Height));

			}
			else
				throw new NotImplementedException();
		}

		private void RenderGroup(GraphicsGroup group)
		{
			// Groups hidden under the current optional content state are skipped along with all
			// their children.
			if (group.OptionalContent != null && !group.OptionalContent.Visible(optionalContent))
				return;

			Matrix state = this.SetTransform(group.Transform, this.CurrentTransform, this.CurrentTransform);
			Region clipState = null;

			if (group.Clip != null)
			{
				// The previous clip is saved, and each clip path is intersected in turn, so
				// content shows only where every path covers.
				clipState = Canvas.Clip;

				foreach (ClipPath<double> path in group.Clip.Items)
				{
					using (gp = new GraphicsPath())
					{
						gp.StartFigure();
						gp.FillMode = FillMode.Winding;
						foreach (IPathEffect<double> s in path.Segments)
							s.Apply(this);
						using (Region sb = new Region(gp))
							Canvas.IntersectClip(sb);
					}
				}
			}

			// Nested groups recurse; any other element type throws.
			foreach (IGraphicsGroup g in group.Items)
			{
				if (g is GraphicsGroup)
					RenderGroup(g as GraphicsGroup);
				else if (g is PathElement)
					DrawPath(g as PathElement);
				else if (g is TextElement)
					RenderText(g as TextElement);
				else if (g is FormElement)
				{
					StackPattern(g as FormElement);
				}
				else if (g is BitmapElement)
					DrawBitmap(g as BitmapElement);
				else
					throw new NotImplementedException();
			}

			// Restores the clip saved before clipping, then disposes the saved region.
			if (clipState != null)
			{
				Canvas.Clip = clipState;
				clipState.Dispose();
			}

			if (state != null)
				Canvas.Transform = state;
		}


		/// <summary>
		/// Sets transformation for graphics.
		/// </summary>
		/// <param name="l">Local transformation matrix</param>
		/// <param name="g0">Current global transformation matrix</param>
		/// <param name="g1">Global transformation matrix whose inverse is applied</param>
		/// <returns>Returns the previous transformation if the transformation matrix was changed, otherwise null</returns>
		private Matrix SetTransform(Matrix2 l, Matrix2 g0, Matrix2 g1)
		{
			// An identity local transform leaves the canvas untouched and returns null, so callers
			// skip restoring.
			if (!Matrix2.IsIdentity(l))
			{
				Matrix state = Canvas.Transform.Clone();
				Matrix2 combined = g0.Multiply(l.Multiply(g1.Invert()));
				Canvas.MultiplyTransform((Matrix)combined);

				return state;
			}
			return null;
		}

		private void RenderLayer(GraphicsLayer layer)
		{
			RenderGroup(layer.ResolvedGroup);
		}

		protected void RenderContent(StateTrackingCanvas content)
		{
			foreach (GraphicsLayer layer in content.Layers)
				RenderLayer(layer);
		}

		/// <summary>
		/// Size is page points × dpi / 72 × Scale; a 612×792 page at 150 dpi and Scale 1 gives
		/// 1275×1650 pixels. GIF is forced to 72 dpi. On any failure the bitmap is disposed and the
		/// exception rethrown.
		/// </summary>
		protected System.Drawing.Bitmap CreateBitmap(PublishedPage page, ImageFormat format)
		{
			System.Drawing.Bitmap bitmap = null;
			try
			{
				double dpi = settings.Dpi;
				if (format == ImageFormat.Gif)
					dpi = 72;
				bitmap = new System.Drawing.Bitmap((int)(page.BBox.Width * dpi / 72 * Scale), (int)(page.BBox.Height * dpi / 72 * Scale));
				bitmap.SetResolution((float)dpi, (float)dpi);
				using (Canvas = System.Drawing.Graphics.FromImage(bitmap))
				{
					GraphicsUnit unit = GraphicsUnit.Point;
					Canvas.PageUnit = unit;
					// Maps page coordinates, whose Y grows upward, to canvas coordinates, whose Y
					// grows downward, with the page's top-left at the canvas origin.
					CurrentTransform = new Matrix2(1, 0, 0, -1, page.BBox.Left, page.BBox.Top);
					// These formats get a white background; other formats keep the bitmap's
					// transparent pixels.
					if (format == ImageFormat.Jpeg || format == ImageFormat.Gif || format == ImageFormat.Tiff)
						Canvas.FillRectangle(Brushes.White, bitmap.GetBounds(ref unit));
					Canvas.CompositingQuality = CompositingQuality.HighQuality;
					if (settings.AntiAliasing)
						Canvas.SmoothingMode = SmoothingMode.HighQuality;
					RenderContent((StateTrackingCanvas)page);
				}
			}
			catch
			{
				if (bitmap != null)
					bitmap.Dispose();
				throw;
			}
			return bitmap;
		}

		private void SaveImage(ImageFormat format)
		{
			OutputFormat = format;
			// Metafiles use a reference device context from printer measurement graphics set to
			// the configured dpi. Both branches render only the first page.
			if (format == ImageFormat.Wmf || format == ImageFormat.Emf)
			{
				PrinterSettings printerSettings = new PrinterSettings();
				PageSettings pageSettings = new PageSettings();
				pageSettings.PrinterResolution = new PrinterResolution { Kind = PrinterResolutionKind.Custom, X = (int)settings.Dpi, Y = (int)settings.Dpi };
				using (System.Drawing.Graphics measurement = printerSettings.CreateMeasurementGraphics(pageSettings))
				{
					Metafile metafile = new Metafile(OutputStream, measurement.GetHdc());
					using (Canvas = System.Drawing.Graphics.FromImage(metafile))
					{
						Canvas.PageUnit = GraphicsUnit.Point;
						CurrentTransform = new Matrix2(1, 0, 0, -1, Document.Pages[0].BBox.Left, Document.Pages[0].BBox.Top);
						Canvas.CompositingQuality = CompositingQuality.HighQuality;
						if (settings.AntiAliasing)
							Canvas.SmoothingMode = SmoothingMode.HighQuality;
						RenderContent((StateTrackingCanvas)Document.Pages[0]);
					}
					metafile.Dispose();
				}
			}
			else
			{
				using (System.Drawing.Bitmap bitmap = CreateBitmap(Document.Pages[0], format))
					bitmap.Save(OutputStream, format);
			}
		}

		/// <summary>
		/// Out-of-memory errors pass through without FailTask; other errors are logged and
		/// rethrown, and EndTask runs only on success.
		/// </summary>
		public void Save(Stream stream, ImageFormat format, Log log, double weight)
		{
			this.OutputStream = stream;
			int task = log.BeginTask("Saving GDI", weight);
			try
			{
				SaveImage(format);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				log.FailTask(ex, task);
				throw;
			}
			log.EndTask(task);
		}

		public void RenderContent(System.Drawing.Graphics graphics, RectangleF rect, int pageIndex)
		{
			PublishedPage page = Document.Pages[pageIndex];
			Canvas = graphics;
			Canvas.PageUnit = GraphicsUnit.Point;
			CurrentTransform = new Matrix2(1, 0, 0, -1, 0, page.BBox.Bottom + page.BBox.Top);
			double ratio = 0.75;
			// The target rectangle is scaled by 0.75 before the page box is spanned onto it, so a
			// rectangle 800 units wide maps to 600. The canvas transform is replaced, not
			// multiplied.
			Canvas.Transform = (Matrix)Matrix2.Span(page.BBox, new Bounds(rect.Left * ratio, rect.Bottom * ratio, rect.Right * ratio, rect.Top * ratio));
			Canvas.CompositingQuality = CompositingQuality.HighQuality;
			RenderContent((StateTrackingCanvas)page);
		}

		public override void MoveTo(double x, double y)
		{
			// A new figure keeps GDI+ from joining this subpath to the previous one.
			gp.StartFigure();
			base.MoveTo(x, y);
		}

		public override void LineTo(double x, double y)
		{
			// The start point must be read before base.LineTo updates currentX and currentY.
			Vector start = CurrentTransform.Transform(currentX, currentY);
			base.LineTo(x, y);
			CurrentTransform.Transform(ref x, ref y);
			gp.AddLine((float)start.X, (float)start.Y, (float)x, (float)y);
		}

		public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			// As in LineTo, the start is captured before the base call moves the current point.
			Vector start = CurrentTransform.Transform(currentX, currentY);
			base.CurveTo(x1, y1, x2, y2, x3, y3);
			CurrentTransform.Transform(ref x1, ref y1);
			CurrentTransform.Transform(ref x2, ref y2);
			CurrentTransform.Transform(ref x3, ref y3);
			gp.AddBezier((float)start.X, (float)start.Y, (float)x1, (float)y1, (float)x2, (float)y2, (float)x3, (float)y3);
		}

		public override void ClosePath()
		{
			// After closing, a new figure is started so the next segment does not extend the
			// closed one.
			gp.CloseFigure();
			gp.StartFigure();
		}

		public override void EndPath()
		{
			// Switches the current path to the alternate (even-odd) fill rule instead of the
			// winding default.
			gp.FillMode = FillMode.Alternate;
		}

		/// <summary>
		/// Only a non-shared leftover text brush is released; pens and paths are disposed where
		/// they are used.
		/// </summary>
		public void Dispose()
		{
			if (blackBrush != null && blackBrush != Brushes.Black)
				blackBrush.Dispose();
		}
	}
}

/*
 * Turns a page's recorded drawing into XAML markup by filling in the hooks of SvgExporterBase.
 * Element names come from a shared static table. Colors become hex, sc# or ContextColor strings,
 * or StaticResource references to gradient, tile and form brushes, which are written as keyed
 * entries in a resource dictionary. Coordinates pass through base.CurrentMatrix, and
 * GetDocumentMatrix supplies a 96/72 scale with the y axis flipped. Initialize must run first,
 * because it creates the XmlTextWriter that WritePage and Finish use; only pages numbered zero or
 * below are written.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Dalronia;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Text;
using Dalronia.Fonts;
using Dalronia.Publisher.Graphics;
using Dalronia.Text;
using Dalronia.Xml;

namespace Dalronia.Publisher.Rendering.Xaml
{
	using ProcessOptions = Dalronia.BoundingBox;
	using IDrawingSurface = Dalronia.Drawing.IImageResource;
	using Graphics = Dalronia.Publisher.Graphics;
	using StreamWriter = System.IO.StreamWriter;
	public class XamlRenderer : SvgExporterBase
	{
		protected String DocumentsPath = "/Documents/1/";

		protected Dictionary<Font, Guid> FontIds = new Dictionary<Font, Guid>();

		/// <summary>
		/// Set by WritePath when the current path has any curve segment; OnBeginPathData then puts
		/// the fill-rule marker in front of the path data.
		/// </summary>
		protected bool ContainsCurves;
		/// <summary>
		/// Only the protected constructor sets this, and it makes WriteDocumentBody use
		/// FixedPage.Resources instead of Canvas.Resources as the resource container.
		/// </summary>
		bool useFixedPageResources;

		/// <summary>
		/// Fill of the text graphic being written, stored by WriteText before the base text output
		/// runs.
		/// </summary>
		protected Graphics.FillOptions CurrentFill;

		/// <summary>
		/// Shared table of XAML element and property names for each drawing command. The static
		/// constructor fills it once, and the public constructor hands it to the base class.
		/// </summary>
		protected static Dictionary<DrawingCommand, String> ElementNames;

		private XmlTextWriter xmlWriter;

		/// <summary>
		/// Lets a subclass supply its own element-name table, and also switches resources to
		/// FixedPage.Resources.
		/// </summary>
		protected XamlRenderer(PublishingContext context, Dictionary <DrawingCommand, String> elementNames) : base(context, elementNames)
		{
			useFixedPageResources = true;
		}
		public XamlRenderer(PublishingContext context) : base(context, ElementNames)
		{
		}

		/// <summary>
		/// Root, Group and ClipGroup all map to Canvas, and Path and Form both map to Path, so
		/// groups and forms each share one XAML element type.
		/// </summary>
		private static void InitializeElementNames()
		{
			ElementNames[DrawingCommand.Root] = "Canvas";
			ElementNames[DrawingCommand.ZIndex] = "%z-index";
			ElementNames[DrawingCommand.Group] = "Canvas";
			ElementNames[DrawingCommand.ClipGroup] = "Canvas";
			ElementNames[DrawingCommand.Transform] = "RenderTransform";
			ElementNames[DrawingCommand.Path] = "Path";
			ElementNames[DrawingCommand.PathData] = "Data";
			ElementNames[DrawingCommand.Form] = "Path";
			ElementNames[DrawingCommand.Fill] = "Fill";
			ElementNames[DrawingCommand.FormData] = "Data";

			ElementNames[DrawingCommand.FormTransform] = "RenderTransform";

			ElementNames[DrawingCommand.Clip] = "Clip";
			ElementNames[DrawingCommand.Stroke] = "Stroke";
			ElementNames[DrawingCommand.StrokeStartLineCap] = "StrokeStartLineCap";
			ElementNames[DrawingCommand.StrokeEndLineCap] = "StrokeEndLineCap";
			ElementNames[DrawingCommand.StrokeLineJoin] = "StrokeLineJoin";
			ElementNames[DrawingCommand.StrokeMiterLimit] = "StrokeMiterLimit";
			ElementNames[DrawingCommand.StrokeThickness] = "StrokeThickness";
			ElementNames[DrawingCommand.StrokeDashArray] = "StrokeDashArray";
			ElementNames[DrawingCommand.StrokeDashOffset] = "StrokeDashOffset";
			ElementNames[DrawingCommand.StrokeDashCap] = "StrokeDashCap";
		}


		/// <summary>
		/// Builds the rectangle's outline as path markup: move to the left/bottom corner, draw a
		/// horizontal line to the right edge, a vertical line to the top, a horizontal line back to
		/// the left, then close. For Left 0, Bottom 0, Right 10 and Top 5 this gives roughly "M 0,0
		/// H 10 V 5 H 0 Z ".
		/// </summary>
		protected String BuildPathData(ProcessOptions rect)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append("M ");
			Utils.AppendDouble(rect.Left, builder, Precision);
			builder.Append(',');
			Utils.AppendDouble(rect.Bottom, builder, Precision);
			builder.Append(" H ");
			Utils.AppendDouble(rect.Right, builder, Precision);

			builder.Append(" V ");
			Utils.AppendDouble(rect.Top, builder, Precision);
			builder.Append(" H ");
			Utils.AppendDouble(rect.Left, builder, Precision);

			builder.Append(" Z ");

			return builder.ToString();
		}

		/// <summary>
		/// Gives a XAML Rect string in x,y,width,height order, with Left and Bottom as the x and y.
		/// </summary>
		protected String FormatRect(ProcessOptions rect)
		{
			return Utils.FormatDoubleArray(new Double[] { rect.Left, rect.Bottom, rect.Width, rect.Height }, ",", Precision);

		}

		protected String FormatPoint(PointD point)
		{
			return Utils.FormatDoubleArray(new Double[] { point.X, point.Y }, ",", Precision);
		}





		protected override bool UseBaseUri { get { return false; }	
		}

		protected override bool DashUsesCommas { get { return false; }	
		}

		protected override bool ScaleDashByWidth { get { return true; }	
		}


		/// <summary>
		/// Re-encodes the image into stream and returns the extension of what was written. BMP and
		/// TIFF become TIFF, JPEG stays JPEG, and GIF, icon, PNG and any other format become PNG.
		/// </summary>
		protected override string GetImageExtension(ImageFormat format, System.Drawing.Image image, Stream stream, bool shoriUseDisabled)
		{
			if (format == ImageFormat.Bmp)
			{
				WriteImageData(image, ImageFormat.Tiff, stream, shoriUseDisabled);
				return "tif";
			}
			else if (format == ImageFormat.Gif)
			{
				WriteImageData(image, ImageFormat.Png, stream, shoriUseDisabled);
				return "png";
			}
			else if (format == ImageFormat.Jpeg)
			{
				WriteImageData(image, ImageFormat.Jpeg, stream, shoriUseDisabled);
				return "jpg";
			}
			else if (format == ImageFormat.Icon)
			{
				WriteImageData(image, ImageFormat.Png, stream, shoriUseDisabled);
				return "png";
			}
			else if (format == ImageFormat.Png)
			{
				WriteImageData(image, ImageFormat.Png, stream, shoriUseDisabled);
				return "png";
			}
			else if (format == ImageFormat.Tiff)
			{
				WriteImageData(image, ImageFormat.Tiff, stream, shoriUseDisabled);
				return "tif";
			}
			WriteImageData(image, ImageFormat.Png, stream, shoriUseDisabled);
			return "png";
		}

		protected override String GetFontFamily(Fonts.Font filter)
		{
			return filter.FontFamily;
		}

		protected override String GetBaseUri(IDrawingSurface disable)
		{
			return disable.BaseURI;
		}



		/// <summary>
		/// Builds the XAML text for a color, chosen by its color-space type. Separation, Indexed,
		/// Lab and any type not handled here give an empty string.
		/// </summary>
		protected override String ColorName(ColorValue color)
		{
			StringBuilder builder = new StringBuilder();
			switch (color.ColorSpace.Type)
			{
			case NamedColor.Icc:
			case NamedColor.DeviceN:
				// Icc and DeviceN colors use the ContextColor form: alpha first, then every
				// component, with four decimals and commas between them.
				builder.Append("ContextColor ");
				Utils.AppendDouble(color.Alpha, builder, 4);
				builder.Append(',');
				Utils.AppendDoubleArray(color.Components, builder, ",", 4);
				break;
			case NamedColor.Rgb:
			case NamedColor.Srgb:
				// Writes # followed by two hex digits for alpha and then two for each component,
				// so alpha comes first.
				builder.Append("#");
				builder.Append(FormatHexByte(color.Alpha));
				foreach (Double value in color.Components)
				{
					Double component = value;
					builder.Append(FormatHexByte(component));
				}
				break;
			case NamedColor.ScRgb:
				// Components are written with the invariant culture, so the decimal separator is a
				// dot on any machine locale.
				builder.Append("sc#");
				Utils.AppendDouble(color.Alpha, builder, 4);
				foreach (Double value in color.Components)
				{
					Double component = value;
					builder.Append("," + component.ToString(CultureInfo.InvariantCulture));
				}
				break;
			case NamedColor.Gradient:
			case NamedColor.Tile:
				// Gradients and tiles are not inline colors. They are referenced by the key their
				// brush is given in the resource dictionary.
				builder.Append("{StaticResource " + this[color.ColorSpace] + "}");
				break;
			case NamedColor.Separation:
				break;
			case NamedColor.Indexed:
				break;
			case NamedColor.Lab:
				break;
			}
			return builder.ToString();
		}

		protected override String ColorSpaceName(NamedColor type)
		{
			return null;
		}

		/// <summary>
		/// Writes a VisualBrush resource for a tiled pattern, with the pattern's form drawn inside
		/// a Canvas as the brush's visual.
		/// </summary>
		protected void WriteTiledBrush(XmlWriter writer, TileBrushColor background)
		{
			writer.WriteStartElement("VisualBrush");
			// Modes not matched below keep None.
			String TileMode = "None";
			switch (background.Mode)
			{
				case TileBrushColor.TileMode.Tile:
					TileMode = "Tile"; break;
				case TileBrushColor.TileMode.TileX:
					TileMode = "FlipX"; break;
				case TileBrushColor.TileMode.TileXY:
					TileMode = "FlipXY"; break;
				case TileBrushColor.TileMode.TileY:
					TileMode = "FlipY"; break;
			}
			writer.WriteAttributeString("TileMode", TileMode);

			// Viewbox and Viewport are the same rectangle: the pattern bounds mapped through the
			// current matrix, in absolute units.
			var clip0 = base.CurrentMatrix.Transform(background.Bounds).BBox;
			writer.WriteAttributeString("Viewbox", FormatRect(clip0));
			writer.WriteAttributeString("Viewport", FormatRect(clip0));
			writer.WriteAttributeString("ViewboxUnits", "Absolute");
			writer.WriteAttributeString("ViewportUnits", "Absolute");
			writer.WriteAttributeString("x:Key", ColorNames[background]);
			base.CurrentMatrix.Invert().Multiply(background.Transform).Multiply(base.CurrentMatrix);

			writer.WriteStartElement("VisualBrush.Visual");


			writer.WriteStartElement("Canvas");

			// The form is drawn with the untransformed bounds. The three WriteEndElement calls
			// that follow close Canvas, VisualBrush.Visual and VisualBrush, in that order.
			WriteForm(writer, background.Resource.Current, background.Bounds);
			writer.WriteEndElement();


			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes a radial or linear gradient brush keyed by its ColorNames entry. Points are
		/// mapped through the current matrix, and MappingMode is Absolute so they are read as
		/// output coordinates.
		/// </summary>
		protected void WriteGradientBrush(XmlWriter writer, GradientBrush gradient)
		{
			if (gradient.IsRadial)
			{
				writer.WriteStartElement("RadialGradientBrush");

				PointD point = base.CurrentMatrix.Transform(gradient.StartPoint.X, gradient.StartPoint.Y);

				writer.WriteAttributeString("GradientOrigin", FormatPoint(point));

				point = base.CurrentMatrix.Transform(gradient.EndPoint.X, gradient.EndPoint.Y);

				writer.WriteAttributeString("Center", FormatPoint(point));

				// The radius is scaled by the square root of the absolute determinant of the
				// current matrix's linear part. With the 96/72 document matrix that factor is
				// 96/72, so a radius of 30 becomes 40.
				Double r = gradient.EndPoint.R * Math.Sqrt(Math.Abs(base.CurrentMatrix.M11 * base.CurrentMatrix.M22 - base.CurrentMatrix.M12 * base.CurrentMatrix.M21));
				writer.WriteAttributeString("RadiusX", Utils.FormatDouble(r, Precision));
				writer.WriteAttributeString("RadiusY", Utils.FormatDouble(r, Precision));

			}
			else
			{
				writer.WriteStartElement("LinearGradientBrush");

				PointD point = base.CurrentMatrix.Transform(gradient.StartPoint.X, gradient.StartPoint.Y);

				writer.WriteAttributeString("StartPoint", FormatPoint(point));

				point = base.CurrentMatrix.Transform(gradient.EndPoint.X, gradient.EndPoint.Y);

				writer.WriteAttributeString("EndPoint", FormatPoint(point));

			}

			writer.WriteAttributeString("x:Key", ColorNames[gradient]);

			writer.WriteAttributeString("MappingMode", "Absolute");
			// Other spread modes write no SpreadMethod, leaving XAML's default, Pad.
			switch (gradient.Spread)
			{
				case ColorGradient.WrapMode2.Mirror:
					writer.WriteAttributeString("SpreadMethod", "Reflect");
					break;
				case ColorGradient.WrapMode2.Repeat:
					writer.WriteAttributeString("SpreadMethod", "Repeat");
					break;
			}

			Matrix2 ret = gradient.Transform;
			// The gradient transform is surrounded by the current matrix and its inverse, so it
			// acts in the same output coordinates as the brush points above.
			ret = base.CurrentMatrix.Multiply(ret).Multiply(base.CurrentMatrix.Invert());
			writer.WriteAttributeString("Transform", FormatTransform(ret));

			if (gradient.IsRadial)
			{
				writer.WriteStartElement("RadialGradientBrush.GradientStops");
			}
			else
			{
				writer.WriteStartElement("LinearGradientBrush.GradientStops");
			}
			foreach (ColorStop stop in gradient.Stops)
			{
				writer.WriteStartElement("GradientStop");
				ColorValue color = stop.StartColor;
				// A stop with no start color falls back to its end color.
				if (color == null)
				{
					color = stop.EndColor;
				}
				writer.WriteAttributeString("Color", ColorName(color));
				writer.WriteAttributeString("Offset", Utils.FormatDouble(stop.Offset, Precision));
				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes a recorded form as a keyed VisualBrush. The current matrix is swapped for one
		/// that moves the form's parent bounds to the origin, and it is restored at the end so
		/// later output uses the caller's matrix again.
		/// </summary>
		protected void WriteVisualResource(XmlWriter writer, GraphicsRecorder reflectObj)
		{
			Matrix2 matrix = base.CurrentMatrix.Clone();
			// Scales by 96/72, flips y and shifts, so the corner (Left, Top) of the bounds lands
			// at 0,0: x = Left*96/72 - Left*96/72 = 0 and y = -Top*96/72 + Top*96/72 = 0.
			base.CurrentMatrix = new Matrix2(96d / 72, 0, 0.0, -96d / 72, -reflectObj.parent.Bounds.Left * 96d / 72, reflectObj.parent.Bounds.Top * 96d / 72);
			var rect = base.CurrentMatrix.Transform(reflectObj.parent.Bounds).BBox;
			writer.WriteStartElement("VisualBrush");
			writer.WriteAttributeString("TileMode", "None");
			// The Viewbox starts at the origin because the matrix above has already moved the form
			// there; only its size is taken from rect.
			writer.WriteAttributeString("Viewbox", Utils.FormatDoubleArray(new Double[] { 0, 0, rect.Width, rect.Height }, ",", Precision));
			writer.WriteAttributeString("Viewport", FormatRect(rect));
			writer.WriteAttributeString("ViewboxUnits", "Absolute");
			writer.WriteAttributeString("ViewportUnits", "Absolute");
			writer.WriteAttributeString("x:Key", FormNames[reflectObj]);

			writer.WriteStartElement("VisualBrush.Visual");


			writer.WriteStartElement("Canvas");


			WriteFormEntry(writer, reflectObj);
			writer.WriteEndElement();


			writer.WriteEndElement();

			writer.WriteEndElement();

			base.CurrentMatrix = matrix;
		}

		/// <summary>
		/// Writes the page's resource dictionary, or nothing at all when both FormNames and
		/// ColorNames are empty.
		/// </summary>
		protected override void WriteDocumentBody(XmlWriter writer, Page context)
		{
			if (FormNames.Count == 0 && ColorNames.Count == 0)
			{
				return;
			}
			if (useFixedPageResources)
			{
				writer.WriteStartElement("FixedPage.Resources");
			}
			else
			{
				writer.WriteStartElement("Canvas.Resources");
			}
			writer.WriteStartElement("ResourceDictionary");
			// Recorders become visual brushes and color spaces become gradient or tile brushes by
			// type; any other resource is passed over.
			foreach (Object resource in PendingResources)
			{
				if (resource is GraphicsRecorder)
				{
					WriteVisualResource(writer, (GraphicsRecorder)resource);
				}
				else if (resource is ColorSpace)
				{
					ColorSpace space = (ColorSpace)resource;
					if (space.Type == NamedColor.Gradient)
					{
						WriteGradientBrush(writer, (GradientBrush)(Object)space);
					}
					else if (space.Type == NamedColor.Tile)
					{
						WriteTiledBrush(writer, (TileBrushColor)(Object)space);
					}
				}
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}


		protected override String FormatMatrix(Double[] matrix)
		{
			return Utils.FormatDoubleArray(matrix, ",", Precision);
		}
		/// <summary>
		/// Orders the matrix as M11, M12, M21, M22, OffsetX, OffsetY, the six-value form of a XAML
		/// matrix string.
		/// </summary>
		protected String FormatTransform(Matrix2 matrix)
		{
			return FormatMatrix(new Double[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY});
		}

		/// <summary>
		/// Writes nothing when fill is null.
		/// </summary>
		protected override void WritePaintFill(XmlWriter writer, Graphics.FillOptions fill)
		{
			if (fill != null)
			{
				writer.WriteAttributeString("Fill", this[fill.Color]);
			}
		}

		/// <summary>
		/// Writes a TextBlock for one text run. The run matrix is surrounded by the current matrix
		/// and its inverse, then translated by the current matrix's offset.
		/// </summary>
		protected override void DrawText(Matrix2 matrix, TextRunRenderer.RunState segment)
		{
			OutputWriter.WriteStartElement("TextBlock");

			Matrix2 matrix0 = base.CurrentMatrix.Multiply(matrix).Multiply(base.CurrentMatrix.Invert());
			matrix0 = matrix0.Multiply(new Matrix2(1, 0, 0, 1, base.CurrentMatrix.OffsetX, base.CurrentMatrix.OffsetY));
			
			OutputWriter.WriteAttributeString("RenderTransform", this.FormatTransform(matrix0));
			
			Font font = segment.CurrentFont;
			OutputWriter.WriteAttributeString("FontFamily", this[font]);
			String style = Utils.FontStyleToString(font.Style);

			if (style == "italic" && style != "oblique")
			{
				OutputWriter.WriteAttributeString("FontStyle", style);
			}
			// Weight 400 is left out as the default; any other weight is written as a number.
			if (font.Weight != 400)
			{
				OutputWriter.WriteAttributeString("FontWeight", Utils.FormatDouble(font.Weight, Precision));
			}
			if (font.Size != 100d)
			{
				OutputWriter.WriteAttributeString("FontStretch", FontStretch.ToString(font.Size));
			}
			// Only the first entry of segment.Sizes is used for FontSize.
			OutputWriter.WriteAttributeString("FontSize", Utils.FormatDouble(segment.Sizes[0], Precision));
			OutputWriter.WriteString(segment.Text.ToString());
			OutputWriter.WriteEndElement();
		}

		protected override Int32 GetTextStyleIndex(TextBuffer text)
		{
			return 254;
		}





		public override void ClosePath()
		{
		}

		/// <summary>
		/// In XAML path markup, F 0 selects the even-odd fill rule; it is added only for paths
		/// flagged as containing curves.
		/// </summary>
		protected override void OnBeginPathData(StringBuilder matrix)
		{
			if (ContainsCurves)
			{
				matrix.Append("F 0 ");
			}
		}

		protected override void WritePath(XmlWriter writer, PathItem filter)
		{
			// Reset for every path, so a curve flag from an earlier path does not carry over.
			ContainsCurves = false;
			foreach (Drawing.IPathVisitor<Double> item in filter.Path.Segments)
			{
				if (item is Drawing.Graphics.ClipPath<double>.CurveSegment)
				{
					ContainsCurves = true;
				}
			}
			base.WritePath(writer, filter);
		}

		protected override void WriteText(XmlWriter writer, TextGraphic filter)
		{
			this.CurrentFill = filter.Fill;
			base.WriteText(writer, filter);
		}

		/// <summary>
		/// Draws a bitmap as a Path shaped like its placed rectangle and filled by an ImageBrush.
		/// The Viewbox spans the bitmap's full pixel size and the Viewport is the rectangle, so the
		/// whole image is stretched onto it.
		/// </summary>
		protected override void WriteImage(XmlWriter writer, BitmapDrawOp image)
		{
			var clip0 = base.CurrentMatrix.Transform(image.Position).BBox;
			writer.WriteStartElement("Path");
			writer.WriteAttributeString("Data", BuildPathData(clip0));

			writer.WriteStartElement("Path.Fill");
			writer.WriteStartElement("ImageBrush");

			
			writer.WriteAttributeString("ImageSource", this[image.Bitmap]);
			writer.WriteAttributeString("TileMode", "None");
			writer.WriteAttributeString("Viewbox", Utils.FormatDoubleArray(new Double[] { 0, 0, image.Bitmap.PixelWidth, image.Bitmap.PixelHeight }, ",", Precision));
			writer.WriteAttributeString("Viewport", FormatRect(clip0));
			writer.WriteAttributeString("ViewportUnits", "Absolute");
			writer.WriteAttributeString("ViewboxUnits", "Absolute");
			writer.WriteEndElement();
			writer.WriteEndElement();


			writer.WriteEndElement();
		}

		/// <summary>
		/// Refers to the form's VisualBrush resource by its key.
		/// </summary>
		protected override String FormatFormName(GraphicsRecorder form)
		{
			return "{StaticResource " + this[form] + "}";
		}
		/// <summary>
		/// Returns a rectangle of the transformed size at the origin; GetFormExtra supplies the
		/// translation to the real position.
		/// </summary>
		protected override String FormatFormPosition(ProcessOptions clip)
		{
			var clip0 = base.CurrentMatrix.Transform(clip).BBox;
			return BuildPathData(new ProcessOptions(0, 0, clip0.Width, clip0.Height));
		}

		/// <summary>
		/// A pure translation to the transformed rectangle's Left and Bottom, for example
		/// 1,0,0,1,100,50 for a box at 100,50.
		/// </summary>
		protected override String GetFormExtra(ProcessOptions position)
		{
			var position0 = base.CurrentMatrix.Transform(position).BBox;
			return this.FormatMatrix(new Double[] { 1, 0, 0, 1, position0.Left, position0.Bottom });
		}

		/// <summary>
		/// Joins each clip path's data with single spaces; an empty region gives an empty string.
		/// </summary>
		protected override string FormatClipPath(Drawing.Graphics.ClipRegion gp)
		{
			String ret = String.Empty;
			Boolean first = true;
			foreach (Drawing.Graphics.ClipPath<double> item in gp.Items) {
				if (!first) ret += " ";
				ret += ToPathData(item);
				first = false;
			}
			return ret;
		}


		/// <summary>
		/// Page size is scaled by 96/72, so a 612 by 792 page gets Width 816 and Height 1056.
		/// </summary>
		protected override void WriteDocumentPrologue(XmlWriter writer, Page context)
		{
			Double width = context.Bounds.Width*96/72;
			Double height = context.Bounds.Height*96/72;
			writer.WriteAttributeString("Width", Utils.FormatDouble(width, Precision));
			writer.WriteAttributeString("Height", Utils.FormatDouble(height, Precision));
			writer.WriteAttributeString("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			writer.WriteAttributeString("xmlns:x", "http://schemas.microsoft.com/winfx/2006/xaml");
			writer.WriteAttributeString("xml:lang", "und");
		}

		/// <summary>
		/// Same mapping as in WriteVisualResource, built from the page bounds: the page's (Left,
		/// Top) corner maps to the origin and y grows downward.
		/// </summary>
		protected override Matrix2 GetDocumentMatrix(Page context)
		{
			return new Matrix2(96d/72, 0, 0.0, -96d / 72, -context.Bounds.Left * 96 / 72, context.Bounds.Top * 96 / 72);
		}





		/// <summary>
		/// Closes any open elements and flushes the output. Initialize must have run, since
		/// xmlWriter is only created there.
		/// </summary>
		public override void Finish()
		{
			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
		}

		public override void WritePage(Page context)
		{
			// Pages numbered above zero are skipped, so only pages numbered zero or below reach
			// the single output document.
			if (context.Number > 0)
			{
				return;
			}
			WritePage(xmlWriter, context);
		}
		/// <summary>
		/// Wraps stream in a StreamWriter and then an XmlTextWriter indented by three spaces, and
		/// starts the document that Finish ends.
		/// </summary>
		public override void Initialize(Stream stream, Log log, Double dpi)
		{
			base.Initialize(stream, log, dpi);
			StreamWriter writer = new StreamWriter(stream);
			xmlWriter = new XmlTextWriter(writer);
			xmlWriter.Formatting = System.Xml.Formatting.Indented;
			xmlWriter.Indentation = 3;
			xmlWriter.IndentChar = ' ';
			xmlWriter.WriteStartDocument();
		}

		/// <summary>
		/// Fills ElementNames before any constructor runs, so the public constructor always hands
		/// the base class a populated table.
		/// </summary>
		static XamlRenderer()
		{
			ElementNames = new Dictionary<DrawingCommand, string>();
			InitializeElementNames();
		}
	}
}

/*
 * Writes published pages as XAML markup (Canvas or FixedPage content, Path, TextBlock and brush
 * resources) by overriding the hooks of MarkupWriter. Page geometry is mapped through
 * pageTransform, which GetPageTransform builds as a 96/72 scale with the y axis flipped so that
 * the page's top-left corner becomes the origin. While a page is written, resources are collected
 * in layerNames, shadingNames and resourceList, and WriteResources later emits them as a
 * ResourceDictionary, with pattern and layer brushes ordered so that each one follows the brushes
 * it references. Output runs either through BeginDocument, then WritePage, then FinishDocument on
 * the shared outputWriter, or in a single WriteDocument call.
 */
namespace Dalronia.Publisher.Rendering.Xaml
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Xml;
	using System.Drawing.Imaging;
	using Dalronia.Drawing;
	using Dalronia.Fonts;
	using Dalronia.Drawing.Graphics;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Text;
	using Dalronia.Text;
	using Dalronia.Publisher.Configuration;
	using Dalronia.Publisher.Rendering.Graphics;

	internal class XamlWriter : MarkupWriter
	{
		/// <summary>
		/// Maps each render item kind to the XAML element or attribute name that the base writer
		/// emits. Several kinds share a name, for example Transform and TextTransform.
		/// </summary>
		protected static Dictionary<RenderItemKind, string> elementNames;

		/// <summary>
		/// Set by WritePath from the path's effects and read by AppendFillRule while the base class
		/// builds the same path's data, so it is only meaningful during one WritePath call.
		/// </summary>
		protected bool evenOddFill;

		/// <summary>
		/// Created by BeginDocument or WriteDocument; WritePage(PublishedPage) and FinishDocument
		/// use it, so one of those two must run first.
		/// </summary>
		private XmlTextWriter outputWriter;

		static XamlWriter()
		{
			elementNames = new Dictionary<RenderItemKind, string>();
			// The static constructor fills the map before the first instance exists, so the public
			// constructor hands the base class a complete table.
			InitializeElementNames();
		}

		protected string documentPath = "/Documents/1/";

		protected Dictionary<Fonts.Font, Guid> fontKeys = new Dictionary<Fonts.Font, Guid>();

		protected XamlWriter(Document2 document, Dictionary<RenderItemKind, string> elementNames):base(document,elementNames)
		{
			// Only writers built through this constructor wrap their resources in
			// FixedPage.Resources; the public constructor leaves isFixedPage false, which gives
			// Canvas.Resources.
			isFixedPage = true;
		}

		public XamlWriter(Document2 document):base(document,elementNames)
		{
		}

		/// <summary>
		/// These capability flags tell the base writer what this output handles: no group opacity
		/// and no shadings, but text transforms are supported.
		/// </summary>
		protected override bool RequiresGroupOpacity
		{
			get
			{
				return false;
			}
		}

		protected override bool SupportsShadings
		{
			get
			{
				return false;
			}
		}

		protected override bool SupportsTextTransform
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Builds a closed rectangle in path markup: move to the left-bottom corner, go
		/// horizontally to the right, vertically to the top, horizontally back to the left, then
		/// close. A box with Left 0, Bottom 10, Right 20 and Top 0 gives "M 0,10 H 20 V 0 H 0 Z".
		/// Callers pass boxes that are already in output units.
		/// </summary>
		protected string BuildRectPath(BoundingBox box)
		{
			StringBuilder builder = new StringBuilder();
			
			builder.Append("M ");
			Utils.FormatNumber(box.Left,builder,precision);
			builder.Append(',');
			Utils.FormatNumber(box.Bottom, builder, precision);

			builder.Append(" H ");
			Utils.FormatNumber(box.Right, builder, precision);

			builder.Append(" V ");
			Utils.FormatNumber(box.Top,builder,precision);

			builder.Append(" H ");
			Utils.FormatNumber(box.Left,builder,precision);

			builder.Append(" Z ");

			return builder.ToString();
		}

		/// <summary>
		/// Produces the "x,y,width,height" form used for Viewbox and Viewport attributes, with
		/// Bottom as the y value.
		/// </summary>
		protected string FormatRect(BoundingBox box)
		{
			return Utils.FormatNumbers(	new double[]{box.Left,box.Bottom,box.Width,box.Height}
							  ,	",", precision);
		}

		protected string FormatPoint(Vector point)
		{
			return Utils.FormatNumbers(	new double[]{point.X,point.Y}, ",", precision);
		}

		/// <summary>
		/// Chooses the format that is actually written: BMP and TIFF become TIFF, JPEG stays JPEG,
		/// and GIF, icon, PNG and any other format become PNG. The return value is the extension
		/// that matches the written data, not the source format.
		/// </summary>
		protected override string SaveImage(System.Drawing.Imaging.ImageFormat format, System.Drawing.Image image, Stream output, bool compress)
		{
			if (format==ImageFormat.Bmp)
			{
				WriteImageData(image,ImageFormat.Tiff,output,compress);
				return "tif";
			}
			if (format==ImageFormat.Gif)
			{
				WriteImageData(image,ImageFormat.Png,output,compress);
				return "png";
			}
			if (format==ImageFormat.Jpeg)
			{
				WriteImageData(image,ImageFormat.Jpeg,output,compress);
				return "jpg";
			}
			if (format==ImageFormat.Icon)
			{
				WriteImageData(image,ImageFormat.Png,output,compress);
				return "png";
			}
			else if (format==ImageFormat.Png)
			{
				WriteImageData(image,ImageFormat.Png,output,compress);
				return "png";	
			}
			else if (format==ImageFormat.Tiff)
			{
				WriteImageData(image,ImageFormat.Tiff,output,compress);
				return "tif";	
			}

			WriteImageData(image, ImageFormat.Png, output, compress);
			return "png";
		}

		protected override string GetFontFamily(Fonts.Font font)
		{
			return font.FontFamily;
		}

		protected override string GetImageUri(IImageResource image)
		{
			return image.BaseURI;
		}

		/// <summary>
		/// Picks the text form from the colour space type. DeviceGray and Stencil give
		/// "ContextColor " followed by alpha and the components at 4 decimals. Gradient gives "#"
		/// followed by two hex digits each for alpha and then every component. Mask gives "sc#"
		/// with alpha and the components as decimals. Indexed and Pattern give a StaticResource
		/// reference to the name registered for the colour space. Separation, DeviceN and Image
		/// give an empty string.
		/// </summary>
		protected override string FormatColor(ColorValue color)
		{
			StringBuilder builder = new StringBuilder();
			switch (color.ColorSpace.Type)
			{
				case ColorSpace3.DeviceGray:
				case ColorSpace3.Stencil:
                    builder.Append("ContextColor ");
                    Utils.FormatNumber(color.Alpha, builder, 4);
                    builder.Append(',');
					Utils.FormatNumbers(color.Components,builder,",",4);
					break;

				case ColorSpace3.Gradient:
					builder.Append("#");
                    builder.Append(ToHexByte(color.Alpha));
					foreach (Double component in color.Components)
					{
						Double value = (Double)component;
                        builder.Append(ToHexByte(value));
					}
					break;

				case ColorSpace3.Mask:
					builder.Append("sc#");
                    Utils.FormatNumber(color.Alpha, builder, 4);
					foreach (Double component in color.Components)
					{
						
						Double value = (Double)component;
						builder.Append(',');
						Utils.FormatNumber(value, builder, 4);
					}
					break;

				case ColorSpace3.Indexed:
				case ColorSpace3.Pattern:
					builder.Append("{StaticResource " + this[color.ColorSpace] + "}");
					break;

				case ColorSpace3.Separation:
					break;

				case ColorSpace3.DeviceN:
					break;

				case ColorSpace3.Image:
					break;
			}
			return builder.ToString();
		}

		protected override string GetColorSpaceResource(ColorSpace3 side)
		{
			// This writer never supplies a separate colour space resource.
			return null;
		}

		protected void WriteTilingBrush(XmlWriter writer, PatternColorSpace pattern)
		{
			writer.WriteStartElement("VisualBrush");

			// Tiling values that are not listed below keep the "None" tile mode.
			string tileMode = "None";
			switch (pattern.Tiling)
			{
				case PatternColorSpace.PatternTiling.Tile:
					tileMode = "Tile";
					break;

				case PatternColorSpace.PatternTiling.TileX:
					tileMode = "FlipX";
					break;

				case PatternColorSpace.PatternTiling.TileXY:
					tileMode = "FlipXY";
					break;

				case PatternColorSpace.PatternTiling.TileY:
					tileMode = "FlipY";
					break;
			}
			writer.WriteAttributeString("TileMode", tileMode);


			// The pattern cell is mapped into output units and used as both Viewbox and Viewport
			// with absolute units, so the pattern content is drawn 1:1 at its page position.
			BoundingBox bounds = pageTransform.Transform((IBoxGeometry)pattern.Matrix) as BoundingBox;

			writer.WriteAttributeString("Viewbox", FormatRect(bounds));
			writer.WriteAttributeString("Viewport", FormatRect(bounds));
			writer.WriteAttributeString("ViewboxUnits", "Absolute");
			writer.WriteAttributeString("ViewportUnits", "Absolute");

			// The key comes from shadingNames; the StaticResource references produced elsewhere
			// only resolve if this entry was registered there.
			writer.WriteAttributeString("x:Key", shadingNames[pattern]);

			pageTransform.Invert().Multiply(pattern.Transform).Multiply(pageTransform);

			writer.WriteStartElement("VisualBrush.Visual");
			writer.WriteStartElement("Canvas");

			// The pattern's current layer is rendered inside the brush's Canvas, using the pattern
			// matrix.
			WriteLayer(writer, pattern.Pattern.CurrentLayer,pattern.Matrix);

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// HasSeparation selects a radial brush, which uses the lower bound as the gradient origin
		/// and the upper bound as the centre; otherwise a linear brush runs from the lower bound to
		/// the upper bound. All points pass through pageTransform, and MappingMode is Absolute so
		/// the points are read as output coordinates.
		/// </summary>
		protected void WriteGradientBrush(XmlWriter writer, StitchingFunction gradient)
		{
			Vector point;
			if (gradient.HasSeparation)
			{
				writer.WriteStartElement("RadialGradientBrush");

				point = pageTransform.Transform(gradient.LowerBound.X, gradient.LowerBound.Y);
				writer.WriteAttributeString("GradientOrigin", FormatPoint(point));

				point = pageTransform.Transform(gradient.UpperBound.X, gradient.UpperBound.Y);
				writer.WriteAttributeString("Center", FormatPoint(point));

				// The radius is scaled by the square root of the absolute determinant of the page
				// transform. With the usual 96/72 page scale the determinant is -16/9, giving a
				// factor of 4/3, so a radius of 30 points becomes 40.
				Double radius = gradient.UpperBound.R * Math.Sqrt(Math.Abs(pageTransform.M11 * pageTransform.M22 - pageTransform.M12 * pageTransform.M21));
				writer.WriteAttributeString("RadiusX", Utils.FormatNumber(radius, precision));
				writer.WriteAttributeString("RadiusY", Utils.FormatNumber(radius, precision));

				writer.WriteAttributeString("x:Key", shadingNames[gradient]);
				writer.WriteAttributeString("MappingMode", "Absolute");
			}
			else
			{
				writer.WriteStartElement("LinearGradientBrush");

				point = pageTransform.Transform(gradient.LowerBound.X, gradient.LowerBound.Y);
				writer.WriteAttributeString("StartPoint", FormatPoint(point));

				point = pageTransform.Transform(gradient.UpperBound.X, gradient.UpperBound.Y);
				writer.WriteAttributeString("EndPoint", FormatPoint(point));

				writer.WriteAttributeString("x:Key", shadingNames[gradient]);
				writer.WriteAttributeString("MappingMode", "Absolute");
			}

			// Only Reflect and Repeat write a SpreadMethod attribute; any other function leaves
			// the attribute off.
			switch (gradient.Function)
			{
				case ColorValue2.ShadingKind.Reflect:
					writer.WriteAttributeString("SpreadMethod", "Reflect");
					break;

				case ColorValue2.ShadingKind.Repeat:
					writer.WriteAttributeString("SpreadMethod", "Repeat");
					break;
			}

			// The gradient's own transform is placed between the page transform and its inverse so
			// that it applies to the output coordinates used above.
			AffineMatrix matrix = pageTransform.Multiply(gradient.Transform).Multiply(pageTransform.Invert());
			writer.WriteAttributeString("Transform", FormatMatrix(matrix));
			
			if (gradient.HasSeparation)
			{
				writer.WriteStartElement("RadialGradientBrush.GradientStops");
			}
			else
			{
				writer.WriteStartElement("LinearGradientBrush.GradientStops");
			}

			foreach(ColorStop stop in gradient.Stops)
			{
				writer.WriteStartElement("GradientStop");

				// Each stop uses StartColor and falls back to Out when StartColor is null;
				// Position becomes the stop offset.
				ColorValue stopColor = stop.StartColor;
				if (stopColor==null)
				{
					stopColor = stop.Out;
				}
				writer.WriteAttributeString("Color", FormatColor(stopColor));
				writer.WriteAttributeString("Offset", Utils.FormatNumber(stop.Position, precision));

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		protected void WritePatternBrush(XmlWriter writer, GraphicsLayer layer)
		{
			// The page transform is swapped for one built from the layer's own page box, so the
			// layer content is positioned relative to that box. The saved transform is restored at
			// the end.
			AffineMatrix savedTransform = pageTransform.Clone();
			pageTransform = new AffineMatrix(96d / 72d, 0, 0, -96d / 72d, -layer.page.BBox.Left * 96d / 72d, layer.page.BBox.Top * 96d / 72d);

			BoundingBox bounds = pageTransform.Transform((IBoxGeometry)layer.page.BBox) as BoundingBox;

			writer.WriteStartElement("VisualBrush");

			writer.WriteAttributeString("TileMode", "None");
			// The Viewbox starts at 0,0 and uses the layer page size in output units, so a 72 by
			// 36 point box gives 96 by 48. The Viewport is the same box at its transformed
			// position.
			writer.WriteAttributeString("Viewbox", Utils.FormatNumbers(new double[] { 0, 0, bounds.Width, bounds.Height }, ",", precision));
			writer.WriteAttributeString("Viewport", FormatRect(bounds));
			writer.WriteAttributeString("ViewboxUnits", "Absolute");
			writer.WriteAttributeString("ViewportUnits", "Absolute");

			writer.WriteAttributeString("x:Key", layerNames[layer]);

			writer.WriteStartElement("VisualBrush.Visual");
			writer.WriteStartElement("Canvas");

			WriteLayerContent(writer, layer);

			writer.WriteEndElement();
			writer.WriteEndElement();

			writer.WriteEndElement();

			pageTransform = savedTransform;
		}

		protected override void WriteResources(XmlWriter writer, PublishedPage page)
		{
			// With no layers and no shadings registered, no resources element is written at all.
			if (layerNames.Count == 0 && shadingNames.Count == 0)
			{
				return;
			}

			if (isFixedPage)
			{
				writer.WriteStartElement("FixedPage.Resources");
			}
			else
			{
				writer.WriteStartElement("Canvas.Resources");
			}

			writer.WriteStartElement("ResourceDictionary");

			List<object> brushes = new List<object>();

			foreach (object item in resourceList)
			{
				if (item is ColorSpace2)
				{
					ColorSpace2 colorSpace = item as ColorSpace2;
					// Indexed colour spaces are written as gradient brushes straight away. Pattern
					// colour spaces are collected together with the layers because those two kinds
					// can reference each other.
					if (colorSpace.Type == ColorSpace3.Indexed)
					{
						WriteGradientBrush(writer, colorSpace as StitchingFunction);
					}
					else if (colorSpace.Type == ColorSpace3.Pattern)
					{
						brushes.Add(colorSpace as PatternColorSpace);
					}
				}
			}

			foreach (GraphicsLayer item in layerNames.Keys)
			{
				brushes.Add(item);
			}

			// A StaticResource must be defined before it is referenced, so brushes are written in
			// dependency order: a pattern is written after the layer it draws, and a layer after
			// the patterns and forms it uses.
			List<object> ordered = SortByDependencies(brushes);
			for (int index=0; index < ordered.Count; ++index)
			{
				if (ordered[index] is PatternColorSpace)
				{
					WriteTilingBrush(writer, ordered[index] as PatternColorSpace);
				}
				else
				{
					WritePatternBrush(writer, ordered[index] as GraphicsLayer);
				}
			}
			
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		/// <summary>
		/// Performs a depth-first post-order sort: each item is added only after everything it
		/// depends on. For items [P, L], where pattern P draws layer L, the result is [L, P]. Items
		/// are marked before their dependencies are visited, so a cycle ends instead of recursing
		/// forever.
		/// </summary>
		private List<object> SortByDependencies(List<object> items)
		{
			bool[] visited = new bool[items.Count];

			List<object> result = new List<object>();
			
			for (int index=0; index < items.Count; ++index)
			{
				if (visited[index])
				{
					continue;
				}
				Visit(index, ref visited, ref items, ref result);
			}

			return result;
		}

		/// <summary>
		/// Returns list indexes found with IndexOf. A layer depends on the forms and pattern-filled
		/// paths found anywhere in its resolved group tree. A pattern depends on its pattern's
		/// current layer.
		/// </summary>
		private List<int> GetDependencies(int index, ref List<object> items)
		{
			List<int> dependencies = new List<int>();
			if (items[index] is GraphicsLayer)
			{
				GraphicsLayer layer = items[index] as GraphicsLayer;
				foreach (IGraphicsGroup element in layer.ResolvedGroup.Items)
				{
					CollectDependencies(element, ref dependencies, ref items);
				}
			}
			else if (items[index] is PatternColorSpace)
			{
					PatternColorSpace pattern = items[index] as PatternColorSpace;
					dependencies.Add(items.IndexOf(pattern.Pattern.CurrentLayer));
			}
			return dependencies;
		}

		/// <summary>
		/// Recurses into nested groups. Only form elements and paths whose fill uses a pattern
		/// colour space add a dependency.
		/// </summary>
		private void CollectDependencies(IGraphicsGroup element, ref List<int> dependencies, ref List<object> items)
		{
			if (element is FormElement)
			{
				FormElement form = element as FormElement;
				dependencies.Add(items.IndexOf(form.Form));
			}
			else if (element is PathElement)
			{
				PathElement path = element as PathElement;
				if (path.Fill != null && path.Fill.Color.ColorSpace.Type == ColorSpace3.Pattern)
				{
					dependencies.Add(items.IndexOf(path.Fill.Color.ColorSpace));
				}
			}
			else if (element is GraphicsGroup)
			{
				GraphicsGroup group = element as GraphicsGroup;
				foreach (IGraphicsGroup child in group.Items)
				{
					CollectDependencies(child, ref dependencies, ref items);
				}
			}
		}

		private void Visit(int index, ref bool[] visited, ref List<object> items, ref List<object> result)
		{
			if (visited[index])
			{
				return;
			}

			// The item is marked visited before its dependencies are visited, which stops a cycle
			// from recursing back into it.
			visited[index] = true;
			List<int> dependencies = GetDependencies(index, ref items);
			for (int position = 0; position < dependencies.Count; ++position)
			{
				Visit(dependencies[position], ref visited, ref items, ref result);
			}

			result.Add(items[index]);
		}

		protected override string FormatMatrix(Double[] values)
		{
			return Utils.FormatNumbers(values, ",", precision);
		}

		protected string FormatMatrix(AffineMatrix matrix)
		{
			// Values follow the XAML matrix order M11, M12, M21, M22, OffsetX, OffsetY.
			return FormatMatrix(new Double[] { matrix.M11, matrix.M12,matrix.M21,matrix.M22,matrix.OffsetX,matrix.OffsetY});
		}

		protected override void WriteFill(XmlWriter writer, FillOptions fill)
		{
			// A null fill writes no Fill attribute; otherwise the attribute holds the name that
			// this writer's indexer returns for the colour.
			if (fill != null)
			{
				writer.WriteAttributeString("Fill", this[fill.Color]);
			}
		}

		protected FillOptions currentFill;

		protected override void DrawText(AffineMatrix matrix, TextRenderer2.TextDrawStyle style)
		{
			// The text transform is the matrix placed between the page transform and its inverse,
			// followed by a translation by the page offset. Style attributes are written only when
			// they differ from the normal case: italic or oblique style, a weight other than 400,
			// a stretch other than 100. Only the first size is used.
			contentWriter.WriteStartElement("TextBlock");

			AffineMatrix textTransform = pageTransform.Multiply(matrix).Multiply(pageTransform.Invert());
			textTransform = textTransform.Multiply(new AffineMatrix(1.0, 0, 0, 1.0, pageTransform.OffsetX, pageTransform.OffsetY));
			contentWriter.WriteAttributeString("RenderTransform", FormatMatrix(textTransform));

			Fonts.Font font = style.Font;
			contentWriter.WriteAttributeString("FontFamily", this[font]);

			string fontStyle = Utils.GetStyleName(font.Style);
			if (fontStyle == "italic" || fontStyle == "oblique")
			{
				contentWriter.WriteAttributeString("FontStyle", fontStyle);
			}

			if (font.Weight != 400)
			{
				contentWriter.WriteAttributeString("FontWeight", Utils.FormatNumber(font.Weight, precision));
			}

			if (font.Stretch != 100.0)
			{
				contentWriter.WriteAttributeString("FontStretch", Fonts.FontStretch.ToString(font.Stretch));
			}

			contentWriter.WriteAttributeString("FontSize", Utils.FormatNumber(style.Sizes[0], precision));

			contentWriter.WriteString(style.Text.ToString());

			contentWriter.WriteEndElement();
		}

		protected override int GetCharacterSet(TextLine line)
		{
			return 254;
		}

		bool isFixedPage;

		public override void EndPage()
		{
		}

		protected override void AppendFillRule(StringBuilder builder)
		{
			// "F 0" at the start of path markup selects the even-odd fill rule; nothing is added
			// when the flag is clear.
			if (evenOddFill)
			{
				builder.Append("F 0 ");
			}
		}

		protected override void WritePath(XmlWriter writer, PathElement element)
		{
			// The flag is reset for every path, and any even-odd clip effect in the path's effect
			// list sets it before the base class writes the data.
			evenOddFill = false;
			foreach (IPathEffect<double> effect in element.Path.Effects)
			{
				if (effect is ClipPath<double>.EvenOdd)
				{
					evenOddFill = true;
				}
			}
			
			base.WritePath(writer,element);
		}

		protected override void WriteFilledShape(XmlWriter writer, TextElement element)
		{
			// The text element's fill is kept in currentFill before the base class draws the
			// shape.
			currentFill = element.Fill;
			base.WriteFilledShape(writer, element);
			return;
		}

		protected override void WriteImage(XmlWriter writer, BitmapElement image)
		{
			// An image becomes a rectangular Path filled with an ImageBrush. The Viewbox is the
			// bitmap size scaled by 96/72, so 300 by 150 gives 400 by 200, and the Viewport is the
			// image position mapped to output units, which stretches the bitmap over that
			// rectangle.
			BoundingBox position = pageTransform.Transform((IBoxGeometry)image.Position) as BoundingBox;

			writer.WriteStartElement("Path");

			BoundingBox imageBox = new BoundingBox(0,0,image.Bitmap.Width*96.0/72.0, image.Bitmap.Height*96.0/72.0);

			String viewbox = FormatRect(imageBox);
			BoundingBox placement = position;
			writer.WriteAttributeString("Data", BuildRectPath(placement));
			writer.WriteStartElement("Path.Fill");

			writer.WriteStartElement("ImageBrush");
			writer.WriteAttributeString("ImageSource", this[image.Bitmap]);
			writer.WriteAttributeString("TileMode", "None");
			writer.WriteAttributeString("Viewbox", viewbox);
			writer.WriteAttributeString("Viewport", FormatRect(placement));
			writer.WriteAttributeString("ViewportUnits", "Absolute");
			writer.WriteAttributeString("ViewboxUnits", "Absolute");
			writer.WriteEndElement();

			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		protected override string GetPatternReference(GraphicsLayer layer)
		{
			return "{StaticResource " + this[layer] + "}";
		}

		protected override string GetPatternClipData(GraphicsLayer layer, BoundingBox bounds)
		{
			// The clip is the layer's page box in output units, starting at 0,0 to match the
			// Viewbox of the pattern brush.
			BoundingBox transformed = pageTransform.Transform((IBoxGeometry)layer.page.BBox) as BoundingBox;
			return BuildRectPath(new BoundingBox(0, 0, transformed.Width, transformed.Height));
		}

		protected override string GetPatternTransform(GraphicsLayer layer, BoundingBox bounds)
		{
			// The scale is the ratio of the target bounds to the layer's page box, so bounds 144
			// points wide over a 72-point page give 2. The offset is the transformed left-bottom
			// corner of the bounds.
			BoundingBox transformed = pageTransform.Transform((IBoxGeometry)bounds) as BoundingBox;

			return FormatMatrix(new Double[]{	bounds.Width/layer.page.BBox.Width 
							    ,	0
							    , 	0
							    ,	bounds.Height/layer.page.BBox.Height
							    ,	transformed.Left
							    , 	transformed.Bottom });
		}

		protected override string FormatSegments(Brush2 brush)
		{
			// Segments are joined by single spaces; a brush with no items gives an empty string.
			string result = string.Empty;
			bool first = true;
			foreach (ClipPath<double> segment in brush.Items)
			{
				if (!first)
				{
					result += " ";
				}
				result += FormatSegment(segment);
				first = false;
			}
			return result;
		}

		protected override void WriteRootAttributes(XmlWriter writer, PublishedPage page)
		{
			// Sizes are converted from points to 1/96 inch, so a 612 by 792 page becomes 816 by
			// 1056. The namespaces are the WPF presentation and XAML ones, and "und" is the
			// undetermined language tag.
			double width = page.BBox.Width * 96.0 / 72.0;
			double height = page.BBox.Height * 96.0 / 72.0;
			writer.WriteAttributeString("Width", Utils.FormatNumber(width,precision));
			writer.WriteAttributeString("Height", Utils.FormatNumber(height, precision));

			writer.WriteAttributeString("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			writer.WriteAttributeString("xmlns:x", "http://schemas.microsoft.com/winfx/2006/xaml");
			writer.WriteAttributeString("xml:lang", "und");

		}

		protected override AffineMatrix GetPageTransform(PublishedPage page)
		{
			// Maps point (x, y) to ((x - Left) * 4/3, (Top - y) * 4/3). With Left 0 and Top 792,
			// the point (0, 792) goes to (0, 0) and the point (72, 720) goes to (96, 96).
			return new AffineMatrix(96d/72d,0,0,-96d/72d,-page.BBox.Left*96.0/72.0,page.BBox.Top*96.0/72.0);
		}

		public override void FinishDocument()
		{
			// Ends and flushes the XML but does not close the stream, which stays with the caller.
			outputWriter.WriteEndDocument();
			outputWriter.Flush();
		}

		public void WriteDocument(Stream stream, Log log, double scale, PublishedPage page)
		{
			// Writes a standalone document holding one page, with the same writer setup as
			// BeginDocument; it is complete on return and needs no FinishDocument.
			base.BeginDocument(stream, log, scale);
			StreamWriter streamWriter = new StreamWriter(stream);
			outputWriter = new XmlTextWriter(streamWriter);

			outputWriter.Formatting = Formatting.Indented;
			outputWriter.Indentation = 3;
			outputWriter.IndentChar = ' ';

			outputWriter.WriteStartDocument();
			WritePage(outputWriter, page);
			outputWriter.WriteEndDocument();
			outputWriter.Flush();
		}

		public override void WritePage(PublishedPage page)
		{
			// Pages whose NumberValue is greater than zero are ignored, so only pages numbered
			// zero or below reach the output.
			if (page.NumberValue > 0)
			{
				return;
			}
			WritePage(outputWriter, page);
		}

		/// <summary>
		/// Wraps the stream in a StreamWriter and an indented XmlTextWriter using 3 spaces, and
		/// writes the XML declaration. WritePage and FinishDocument depend on the writer created
		/// here.
		/// </summary>
		public override void BeginDocument(Stream stream, Log log, double scale)
		{
			base.BeginDocument(stream, log, scale);
			StreamWriter streamWriter = new StreamWriter(stream);
			outputWriter = new XmlTextWriter(streamWriter);

			outputWriter.Formatting = Formatting.Indented;
			outputWriter.Indentation = 3;
			outputWriter.IndentChar = ' ';

			outputWriter.WriteStartDocument();
		}

		private static void InitializeElementNames()
		{
			elementNames[RenderItemKind.Page] = "Canvas";
			elementNames[RenderItemKind.ZIndex] = "%z-index";
			elementNames[RenderItemKind.Group] = "Canvas";
			elementNames[RenderItemKind.Layer] = "Canvas";
			elementNames[RenderItemKind.Transform] = "RenderTransform";
			elementNames[RenderItemKind.Path] = "Path";
			elementNames[RenderItemKind.PathData] = "Data";
			elementNames[RenderItemKind.Form] = "Path";
			elementNames[RenderItemKind.Fill] = "Fill";
			elementNames[RenderItemKind.ClipData] = "Data";
			elementNames[RenderItemKind.TextTransform] = "RenderTransform";
			elementNames[RenderItemKind.Clip] = "Clip";
			elementNames[RenderItemKind.Stroke] = "Stroke";
			elementNames[RenderItemKind.StartLineCap] = "StrokeStartLineCap";
			elementNames[RenderItemKind.EndLineCap] = "StrokeEndLineCap";
			elementNames[RenderItemKind.LineJoin] = "StrokeLineJoin";
			elementNames[RenderItemKind.MiterLimit] = "StrokeMiterLimit";
			elementNames[RenderItemKind.Thickness] = "StrokeThickness";
			elementNames[RenderItemKind.DashArray] = "StrokeDashArray";
			elementNames[RenderItemKind.DashOffset] = "StrokeDashOffset";
			elementNames[RenderItemKind.DashCap] = "StrokeDashCap";
		}
	}
}

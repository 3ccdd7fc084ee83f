/*
 * Writes a page as an SVG document through the SvgExporterBase pipeline and supplies the
 * SVG-specific pieces: attribute and element names, fills, text spans, images, colors and the defs
 * section. Initialize opens the XmlTextWriter and the root svg element on the stream. WritePage
 * writes only pages numbered zero or less, and Finish closes the root element and flushes.
 * Coordinates are flipped vertically about the page top by GetDocumentMatrix, and forms in defs
 * use the same flip about their own top. FormatFormName records the form being placed so that
 * GetFormExtra, called afterwards, can build the matrix that maps the form's box onto its
 * position.
 */
using System;

using Dalronia;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Text;
using Dalronia.Publisher.Graphics;
using Dalronia.Text;
using Dalronia.Fonts;

using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;

namespace Dalronia.Publisher.Rendering.Svg
{
	using FillOptions = Dalronia.Publisher.Graphics.FillOptions;
	using IDrawingSurface = Dalronia.Drawing.IImageResource;
	using PageBounds = Dalronia.BoundingBox;
	using StreamWriter = System.IO.StreamWriter;
	using Formatting = System.Xml.Formatting;
	/// <summary>
	///     Экспортер страниц в SVG формат.
	/// </summary>
	public class SvgWriter: SvgExporterBase
	{
		/// <summary>
		/// Filled once by the static constructor and handed to the base class by every instance, so
		/// all writers share one name table.
		/// </summary>
		private static Dictionary<DrawingCommand, string> attributeNames;
		/// <summary>
		/// Created in Initialize; WritePage and Finish use it, so Initialize must run first.
		/// </summary>
		private XmlTextWriter xmlWriter;
		/// <summary>
		/// Holds the last form named by FormatFormName. GetFormExtra reads its bounds.
		/// </summary>
		private GraphicsRecorder placedForm;

		/// <summary>
		///     Инициализация статического члена класса <see cref="SvgWriter" />.
		/// </summary>
		static SvgWriter()
		{
			attributeNames = new Dictionary<DrawingCommand, string>();
			InitializeAttributeNames();
		}

		/// <summary>
		/// Used by ColorName to turn non-pattern colors into three components for hex output.
		/// </summary>
		private Dalronia.Drawing.Colors.ColorMapper colorMapper = new Dalronia.Drawing.Colors.ColorMapper();

		/// <summary>
		///     Создать экспортер.
		/// </summary>
		/// <param name="context"></param>
		public SvgWriter(PublishingContext context) 
			: base(context, attributeNames)
		{
		}
		protected override string FormatMatrix(double[] matrix)
		{
			// Joins the six values with commas at the writer's precision inside matrix(...).
			return "matrix(" + Utils.FormatDoubleArray(matrix, ",", Precision) + ")";
		}
		protected override void WritePaintFill(XmlWriter writer, FillOptions fill)
		{
			if (fill == null)
			{
				writer.WriteAttributeString("fill", "none");
				return;
			}

			// For the four device and Lab spaces, a color whose components are all zero writes no
			// fill attribute at all. Separation and other spaces always write one.
			var isTransparent = false;
			switch (fill.FillColor.ColorSpace.Type)
			{
				case NamedColor.Gray:
				case NamedColor.Rgb:
				case NamedColor.Cmyk:
				case NamedColor.Lab:
					isTransparent = true;
					foreach (var component in fill.Color.Components)
					{
						var itemValue = component;
						if (itemValue != 0)
							isTransparent = false;
					}
					break;
				case NamedColor.Separation:
					break;
			}

			if (isTransparent)
				return;

			writer.WriteAttributeString("fill", this[fill.Color]);
			// Opacity is written only for partial alpha, so opaque fills carry just the color
			// name.
			if (fill.Color.Alpha < 1)
				writer.WriteAttributeString("fill-opacity", Utils.FormatDouble(fill.Color.Alpha, Precision));
		}
		public override void ClosePath()
		{
			UseEvenOddFill = true;
		}



		protected override int GetTextStyleIndex(TextBuffer buffer)
		{
			// Returns the same index for every buffer.
			return 178;
		}
		protected override void DrawText(Matrix2 matrix, TextRunRenderer.RunState state)
		{
			OutputWriter.WriteStartElement("tspan");
			// The span's position comes from CurrentMatrix's offset.
			OutputWriter.WriteAttributeString("x", Utils.FormatDouble(CurrentMatrix.OffsetX, Precision));
			OutputWriter.WriteAttributeString("y", Utils.FormatDouble(CurrentMatrix.OffsetY, Precision));

			var font = state.CurrentFont;

			OutputWriter.WriteAttributeString("font-family", this[font]);

			var fontStyle = Utils.FontStyleToString(font.Style);
			// Only italic and oblique are written; other styles leave font-style at its SVG
			// default.
			if (fontStyle == "italic" || fontStyle == "oblique")
				OutputWriter.WriteAttributeString("font-style", fontStyle);

			// Weight 400 and size 100 are left out, so only fonts that differ from these get
			// font-weight or font-stretch.
			if (font.Weight != 400)
				OutputWriter.WriteAttributeString("font-weight", Utils.FormatDouble(font.Weight, Precision));

			if (font.Size != 100)
				OutputWriter.WriteAttributeString("font-stretch", Dalronia.Fonts.FontStretch.ToString(font.Size));

			// Only the first entry of each RunState list is written, so Sizes, Scales,
			// WordSpacings and LetterSpacings must each hold at least one entry.
			OutputWriter.WriteAttributeString("font-size", Utils.FormatDouble(state.Sizes[0], Precision));
			if (state.Scales[0] != 0)
				OutputWriter.WriteAttributeString("transform", "scale (" + Utils.FormatDouble(state.Scales[0], Precision) + ",1)");
			if (state.WordSpacings[0] != 0)
				OutputWriter.WriteAttributeString("word-spacing", Utils.FormatDouble(state.WordSpacings[0], Precision));
			if (state.LetterSpacings[0] != 0)
				OutputWriter.WriteAttributeString("letter-spacing", Utils.FormatDouble(state.LetterSpacings[0], Precision));
			// textLength carries the width the renderer summed, and lengthAdjust spacing lets a
			// viewer fit the glyph spacing to it.
			OutputWriter.WriteAttributeString("textLength", Utils.FormatDouble(state.width, Precision));
			OutputWriter.WriteAttributeString("lengthAdjust", "spacing");
			OutputWriter.WriteString(state.Text.ToString());
			OutputWriter.WriteEndElement();
		}

		protected override string FormatClipPath(ClipRegion clip)
		{
			return "url(#" + this[clip] + ")";
		}
		protected override string FormatFormPosition(PageBounds bounds)
		{
			return null;
		}
		protected override string FormatFormName(GraphicsRecorder recorder)
		{
			// WriteForm names the form before it places it: GetFormExtra maps this form's bounds.
			placedForm = recorder;
			return '#' + this[recorder];
		}
		protected override string GetFormExtra(PageBounds position)
		{
			// The form stands in defs at its bounds flipped about their top (WriteDocumentBody). As
			// the PDF writer maps the form's bounds onto its position, this maps that box onto the
			// position in the page's flipped space.
			var loc = placedForm.parent.Bounds;
			// Flips the form's bounds about their top. For bounds with bottom 10 and top 50, y 50
			// maps to 0 and y 10 maps to 40, giving a box from 0 to 40.
			var form = new Matrix2(1, 0, 0, -1, 0, loc.Top).Transform(loc).BBox;
			var matrix = Matrix2.FromRectangles(form, CurrentMatrix.Transform(position).BBox);
			return FormatMatrix(new double[] { matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.OffsetX, matrix.OffsetY });
		}
		protected override void WriteImage(XmlWriter writer, BitmapDrawOp image)
		{
			// With a base URI the image refers to its defs entry by name; otherwise it is written
			// in place with the bitmap's own URI.
			if (UseBaseUri)
			{
				writer.WriteStartElement("use");
				writer.WriteAttributeString("xlink:href", '#' + this[image.Bitmap]);
			}
			else
			{
				writer.WriteStartElement("image");
				writer.WriteAttributeString("height", Utils.FormatDouble(image.Position.Height, Precision));
				writer.WriteAttributeString("width", Utils.FormatDouble(image.Position.Width, Precision));
				writer.WriteAttributeString("xlink:href", image.Bitmap.BaseURI);
			}

			writer.WriteAttributeString("x", Utils.FormatDouble(image.Position.Left, Precision));
			// The image's y comes from the bottom of its position.
			writer.WriteAttributeString("y", Utils.FormatDouble(image.Position.Bottom, Precision));
			writer.WriteEndElement();
		}
		protected override void WriteDocumentPrologue(XmlWriter writer, Page page)
		{
			// The xlink namespace is declared only if its prefix is not already bound, so the href
			// attributes written elsewhere resolve.
			if (writer.LookupPrefix("http://www.w3.org/1999/xlink") != "xlink")
				writer.WriteAttributeString("xmlns:xlink", "http://www.w3.org/1999/xlink");
			var widthText = Utils.FormatDouble(page.Bounds.Width, Precision);
			var heightText = Utils.FormatDouble(page.Bounds.Height, Precision);

			// Width and height are in points while viewBox uses the same bare numbers, so one user
			// unit is one point. For example, 595 by 842 gives width 595pt and viewBox 0 0 595
			// 842.
			writer.WriteAttributeString("width", widthText + "pt");
			writer.WriteAttributeString("height", heightText + "pt");
			writer.WriteAttributeString("viewBox", "0 0 " + widthText + " " + heightText);
		}
		protected override Matrix2 GetDocumentMatrix(Page page)
		{
			// Maps y to Top − y. With a top of 842, y 0 becomes 842 and y 842 becomes 0, turning
			// the page's upward y into SVG's downward y.
			return new Matrix2(1, 0, 0, -1, 0, page.Bounds.Top);
		}
		public override void Finish()
		{
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
		}
		public override void WritePage(Page page)
		{
			// Pages numbered above zero return without writing, so one document holds only the
			// pages numbered zero or less.
			if (page.Number > 0)
				return;
			WritePage(xmlWriter, page);
		}
		public override void Initialize(Stream stream, Log log, double resolution)
		{
			base.Initialize(stream, log, resolution);
			// Инициализация
			var streamWriter = new StreamWriter(stream);
			xmlWriter = new XmlTextWriter(streamWriter);
			// Indents nested elements by three spaces each.
			xmlWriter.Formatting = Formatting.Indented;
			xmlWriter.IndentChar = '\x0020';
			xmlWriter.Indentation = 3;
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("svg", "http://www.w3.org/2000/svg");
		}
		protected override string GetFontFamily(Dalronia.Fonts.Font font)
		{
			return font.FontFamily;
		}
		protected override string GetBaseUri(IDrawingSurface image)
		{
			if (UseBaseUri)
				return base.GetBaseUri(image);
			return image.BaseURI;
		}
		protected override string ColorName(ColorValue color)
		{
			var stringBuilder = new StringBuilder();
			switch (color.ColorSpace.Type)
			{
				// Patterns are referenced by their defs name as url(#name). Every other color is
				// converted and written as # followed by FormatHexByte of its first three
				// components.
				case NamedColor.Pattern:
					stringBuilder.Append("url(#");
					stringBuilder.Append(this[color.ColorSpace]);
					stringBuilder.Append(")");
					break;
				default:
					var converted = colorMapper.Convert(color);
					stringBuilder.Append('#');
					for (var i = 0; i < 3; i++)
						stringBuilder.Append(FormatHexByte(converted.Components[i]));
					break;
			}
			return stringBuilder.ToString();
		}
		protected override string ColorSpaceName(NamedColor colorSpace)
		{
			return Utils.GetColorSpaceName(colorSpace);
		}
		protected override void WriteDocumentBody(XmlWriter writer, Page page)
		{
			// With no images, forms, clip paths or colors registered, no defs element is written.
			if (ImageNames.Count <= 0 && FormNames.Count <= 0 && ClipPathNames.Count <= 0 && ColorNames.Count <= 0)
				return;
			writer.WriteStartElement("defs");

			// The page matrix is in force while the clip paths are written; each form then
			// replaces it with its own flip.
			CurrentMatrix = GetDocumentMatrix(page);

			foreach (var element in ClipPathNames)
			{
				writer.WriteStartElement("clipPath");
				writer.WriteAttributeString("id", element.Value);
				foreach (var points in element.Key.Items)
				{
					writer.WriteStartElement("path");
					writer.WriteAttributeString("d", ToPathData(points));
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			foreach (var element in ImageNames)
			{
				writer.WriteStartElement("image");
				writer.WriteAttributeString("id", element.Value);
				writer.WriteAttributeString("x", "0");
				writer.WriteAttributeString("y", "0");
				writer.WriteAttributeString("height", Utils.FormatDouble(element.Key.Height, Precision));
				writer.WriteAttributeString("width", Utils.FormatDouble(element.Key.Width, Precision));

				writer.WriteStartAttribute("xlink:href");
				{
					// The bytes that GetImageExtension writes into the memory stream are
					// base64-encoded after a data:image/<extension>;base64, prefix, so the image
					// is embedded in the document.
					var memoryStream = new MemoryStream();
					var str = GetImageExtension(element.Key, memoryStream);
					writer.WriteString("data:image/" + str + ";base64,");
					var bytes = memoryStream.ToArray();
					writer.WriteBase64(bytes, 0, bytes.Length);
				}
				writer.WriteEndAttribute();

				writer.WriteEndElement();
			}

			foreach (var element in FormNames)
			{
				var loc = element.Key.parent.Bounds;
				writer.WriteStartElement("svg");
				writer.WriteAttributeString("id", element.Value);
				writer.WriteAttributeString("height", Utils.FormatDouble(loc.Height, Precision));
				writer.WriteAttributeString("width", Utils.FormatDouble(loc.Width, Precision));

				// Each form gets the flip about its own top. Mapping (Left, Top) through it gives
				// x = Left and y = 0; for example, Left 20 and Top 50 give x 20 and y 0.
				CurrentMatrix = new Matrix2(1, 0, 0, -1, 0, loc.Top);
				double x = loc.Left;
				double y = loc.Top;
				CurrentMatrix.Transform(ref x, ref y);
				writer.WriteAttributeString("x", Utils.FormatDouble(x, Precision));
				writer.WriteAttributeString("y", Utils.FormatDouble(y, Precision));

				WriteFormEntry(writer, element.Key);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Maps each drawing command to its SVG element or attribute name. Some commands share a
		/// name: Group and ClipGroup both use g, and Transform and FormTransform both use
		/// transform.
		/// </summary>
		private static void InitializeAttributeNames()
		{
			attributeNames[DrawingCommand.ClipPath] = "clip-path";
			attributeNames[DrawingCommand.FillRule] = "fill-rule";
			attributeNames[DrawingCommand.Href] = "xlink:href";
			attributeNames[DrawingCommand.Form] = "use";
			attributeNames[DrawingCommand.FormTransform] = "transform";
			attributeNames[DrawingCommand.Group] = "g";
			attributeNames[DrawingCommand.ClipGroup] = "g";
			attributeNames[DrawingCommand.Path] = "path";
			attributeNames[DrawingCommand.Text] = "text";
			attributeNames[DrawingCommand.PathData] = "d";
			attributeNames[DrawingCommand.Transform] = "transform";
			attributeNames[DrawingCommand.ZIndex] = "%z-index";
			attributeNames[DrawingCommand.Stroke] = "stroke";
			attributeNames[DrawingCommand.StrokeOpacity] = "stroke-opacity";
			attributeNames[DrawingCommand.StrokeLineCap] = "stroke-linecap";
			attributeNames[DrawingCommand.StrokeLineJoin] = "stroke-linejoin";
			attributeNames[DrawingCommand.StrokeMiterLimit] = "stroke-miterlimit";
			attributeNames[DrawingCommand.StrokeWidth] = "stroke-width";
			attributeNames[DrawingCommand.StrokeDashArray] = "stroke-dasharray";
			attributeNames[DrawingCommand.StrokeDashOffset] = "stroke-dashoffset";
		}
	}

}

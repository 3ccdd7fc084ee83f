/*
 * Turns each page of a publishing context into XML drawing markup, with element and attribute
 * names taken from a command-to-name map that the subclass supplies. Save drives a run by calling
 * Initialize, then the abstract WritePage(Page) for each page, then Finish, and reports progress
 * to the log. The protected WritePage first runs a resource pass over every group, path, text,
 * form and bitmap. That pass gives ids to fonts, forms, images, colour spaces and clip paths and
 * queues new ones, and only then are the body and form definitions written. Path geometry reaches
 * the output through the PathBuilder overrides, which map each point through CurrentMatrix and
 * append SVG path commands to OutputBuilder. Subclasses supply the abstract formatting pieces and
 * can override virtual switches to tune text, dash and fill output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Rendering;
using Dalronia.Fonts;
using Dalronia.Configuration;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Graphics;
using Dalronia.Publisher.Collections;
using Dalronia.Collections;
using Dalronia.Drawing.Text;
using Dalronia.Drawing.Graphics;
using Dalronia.Text;
using Dalronia.Drawing;

namespace Dalronia.Publisher.Rendering
{
	using ProcessOptions = Dalronia.BoundingBox;
	using FillOptions = Dalronia.Publisher.Graphics.FillOptions;
	using DrawingOptions = Dalronia.Drawing.OptionalContent.VisibilityContext;
	using IDrawingSurface = Dalronia.Drawing.IImageResource;
	using PathBuilder = Dalronia.Drawing.PathBuilder;
	public abstract class SvgExporterBase : PathBuilder, IDocumentWriter
	{
		protected ConfigSection Configuration;

		/// <summary>
		/// Writer for the current text item. WriteText sets it just before TextRenderer runs, so
		/// the DrawText override can write runs into the same element.
		/// </summary>
		protected XmlWriter OutputWriter;
		/// <summary>
		/// ClosePath sets this while a path is built and ToPathData resets it at the start;
		/// WritePath reads it afterwards to add the even-odd fill rule.
		/// </summary>
		protected bool UseEvenOddFill;
		protected PublishingContext Context;
		/// <summary>
		/// The PathBuilder overrides append path text here. ToPathData replaces the builder for
		/// each path, so those overrides depend on ToPathData having run first.
		/// </summary>
		protected StringBuilder OutputBuilder;

		/// <summary>
		/// Maps every path point into output coordinates. It starts as the identity and WritePage
		/// sets it from GetDocumentMatrix.
		/// </summary>
		protected Matrix2 CurrentMatrix = new Matrix2(1, 0, 0, 1, 0, 0);
		/// <summary>
		/// Number of digits passed to Utils whenever numbers are appended or formatted.
		/// </summary>
		protected int Precision = 4;

		/// <summary>
		/// Maps each drawing command to an element or attribute name. A command missing from the
		/// map produces no output, and a name starting with '%' turns an attribute into an XML
		/// comment.
		/// </summary>
		Dictionary<DrawingCommand, string> elementNames = new Dictionary<DrawingCommand, string>();

		protected TextRunRenderer TextRenderer;
		readonly DrawingOptions visibilityOptions;
		protected bool ScaleImages;
		/// <summary>
		/// Each resource kind has two maps. The IdMap keeps ids for the writer's whole life, so a
		/// resource keeps one id across pages. The Names map is cleared for each page and lists
		/// only the resources used on the current page.
		/// </summary>
		protected ChainedDictionary<Dalronia.Fonts.Font, string> FontNames = new ChainedDictionary<Dalronia.Fonts.Font, string>();
		protected ChainedDictionary<Dalronia.Fonts.Font, string> FontIdMap = new ChainedDictionary<Dalronia.Fonts.Font, string>();
		protected ChainedDictionary<GraphicsRecorder, string> FormNames = new ChainedDictionary<GraphicsRecorder, string>();
		protected ChainedDictionary<GraphicsRecorder, string> FormIdMap = new ChainedDictionary<GraphicsRecorder, string>();
		protected ChainedDictionary<IDrawingSurface, string> ImageNames = new ChainedDictionary<IDrawingSurface, string>();
		protected ChainedDictionary<IDrawingSurface, string> ImageIdMap = new ChainedDictionary<IDrawingSurface, string>();
		protected ChainedDictionary<ColorSpace, string> ColorNames = new ChainedDictionary<ColorSpace, string>();
		protected ChainedDictionary<ColorSpace, string> ColorIdMap = new ChainedDictionary<ColorSpace, string>();
		protected ChainedDictionary<ClipRegion, string> ClipPathNames = new ChainedDictionary<ClipRegion, string>();
		protected ChainedDictionary<ClipRegion, string> ClipPathIdMap = new ChainedDictionary<ClipRegion, string>();
		protected double MaxResolution;
		/// <summary>
		/// The indexers push each resource here when it gets a new id. CollectResources(Page)
		/// clears the stack, and ids already in the IdMaps are not pushed again on later pages.
		/// </summary>
		protected Stack<object> PendingResources = new Stack<object>();
		protected Log LogSink;

		protected abstract string ColorSpaceName(NamedColor type);

		protected abstract string ColorName(ColorValue color);

		protected abstract void WriteDocumentBody(XmlWriter writer, Page page);

		protected abstract string FormatMatrix(double[] values);

		protected abstract void WritePaintFill(XmlWriter writer, FillOptions fill);

		protected abstract int GetTextStyleIndex(TextBuffer buffer);

		protected abstract void DrawText(Matrix2 matrix, TextRunRenderer.RunState state);

		protected abstract string FormatFormName(GraphicsRecorder form);

		protected abstract string FormatFormPosition(ProcessOptions position);

		protected abstract void WriteImage(XmlWriter writer, BitmapDrawOp image);

		protected abstract void WriteDocumentPrologue(XmlWriter writer, Page page);

		protected abstract Matrix2 GetDocumentMatrix(Page page);

		/// <summary>
		/// The supplied map replaces the one from the field initializer. The render settings under
		/// PageSetting.RenderSettingKey are cast to FormattingContext, so an entry of another type
		/// throws here; they decide whether images are downsampled and to what resolution.
		/// </summary>
		public SvgExporterBase(PublishingContext context, Dictionary<DrawingCommand, string> elementNames)
		{
			this.Context = context;
			this.elementNames = elementNames;
			// Built from the default selection; WriteGroup uses it to drop groups whose clip is
			// not visible.
			visibilityOptions = new DrawingOptions(context.Selections.Default);

			FormattingContext settings = (FormattingContext)context.Configuration[PageSetting.RenderSettingKey];
			ScaleImages = settings.DownsampleImages;
			MaxResolution = settings.Dpi;
		}

		/// <summary>
		/// These switches are fixed in this base and can be overridden. SkipEmptyText skips
		/// resource collection for empty text, UseBaseUri picks generated image ids over the
		/// image's own BaseURI, and SplitTextRuns is passed to the text renderer when it is
		/// created.
		/// </summary>
		protected virtual bool SkipEmptyText
		{
			get
			{
				return false;
			}
		}

		protected virtual bool UseBaseUri
		{
			get
			{
				return true;
			}
		}

		protected virtual bool SplitTextRuns
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// DashUsesCommas puts ',' rather than ' ' between dash values and is also passed to the
		/// cap and join formatters. ScaleDashByWidth divides dash lengths by the stroke width, and
		/// AlwaysWriteFill writes the stroke colour even when it is all zero.
		/// </summary>
		protected virtual bool DashUsesCommas
		{
			get
			{
				return true;
			}
		}

		protected virtual bool ScaleDashByWidth
		{
			get
			{
				return false;
			}
		}

		protected virtual bool AlwaysWriteFill
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Writes value under the mapped attribute name. A mapped name "%dash" with value "2"
		/// writes the comment "dash : 2" instead, and an unmapped command writes nothing.
		/// </summary>
		void WriteAttribute(XmlWriter writer, DrawingCommand command, string value)
		{
			string s;
			if (elementNames.TryGetValue(command, out s))
			{
				if (!s.StartsWith("%"))
				{
					writer.WriteAttributeString(s, value);
				}
				else
				{
					writer.WriteComment(s.Substring(1) + " : " + value);
				}
			}
		}

		/// <summary>
		/// Start and end check the same map, so a command with no name skips both and nesting stays
		/// balanced; the children then go into the enclosing element.
		/// </summary>
		void WriteStartElement(XmlWriter writer, DrawingCommand command)
		{
			string s;
			if (elementNames.TryGetValue(command, out s))
			{
				writer.WriteStartElement(s);
			}
		}

		void WriteEndElement(XmlWriter writer, DrawingCommand command)
		{
			if (elementNames.ContainsKey(command))
			{
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// The indexer calls this before inserting, so the id count is the count before this font.
		/// The first font becomes "Font1" and the second "Font2"; the form, image, colour space and
		/// clip path defaults below count the same way.
		/// </summary>
		protected virtual string GetFontFamily(Dalronia.Fonts.Font font)
		{
			return "Font" + (FontIdMap.Count + 1);
		}

		protected virtual string GetFormName(GraphicsRecorder form)
		{
			return "Form" + (FormIdMap.Count + 1);
		}

		protected virtual string GetBaseUri(IDrawingSurface image)
		{
			return "Image" + (ImageIdMap.Count + 1);
		}

		protected virtual string GetColorSpaceId(ColorSpace space)
		{
			return "CS" + (ColorIdMap.Count + 1);
		}

		protected virtual string GetClipPathName(ClipRegion clip)
		{
			return "ClipPath" + (ClipPathIdMap.Count + 1);
		}

		/// <summary>
		/// Returns the clip's id, recorded in ClipPathNames for the current page. The first time a
		/// clip is seen it gets an id and is queued on PendingResources. The font, form and image
		/// indexers follow the same steps.
		/// </summary>
		protected string this[ClipRegion clip]
		{
			get
			{
				string s;
				if (!ClipPathIdMap.TryGetValue(clip, out s))
				{
					ClipPathIdMap[clip] = s = GetClipPathName(clip);
					PendingResources.Push(clip);
				}
				if (!ClipPathNames.ContainsKey(clip))
				{
					ClipPathNames[clip] = s;
				}
				return s;
			}
		}

		protected string this[Dalronia.Fonts.Font font]
		{
			get
			{
				string s;
				if (!FontIdMap.TryGetValue(font, out s))
				{
					FontIdMap[font] = s = GetFontFamily(font);
					PendingResources.Push(font);
				}
				if (!FontNames.ContainsKey(font))
				{
					FontNames[font] = s;
				}
				return s;
			}
		}

		protected string this[GraphicsRecorder form]
		{
			get
			{
				string s;
				if (!FormIdMap.TryGetValue(form, out s))
				{
					FormIdMap[form] = s = GetFormName(form);
					PendingResources.Push(form);
				}
				if (!FormNames.ContainsKey(form))
				{
					FormNames[form] = s;
				}
				return s;
			}
		}

		protected string this[IDrawingSurface image]
		{
			get
			{
				// With UseBaseUri false, the image's own BaseURI is returned and the image is
				// neither given an id nor queued.
				if (!UseBaseUri)
				{
					return image.BaseURI;
				}
				string s;
				if (!ImageIdMap.TryGetValue(image, out s))
				{
					ImageIdMap[image] = s = GetBaseUri(image);
					PendingResources.Push(image);
				}
				if (!ImageNames.ContainsKey(image))
				{
					ImageNames[image] = s;
				}
				return s;
			}
		}

		/// <summary>
		/// Colour values get no id; the subclass supplies the name directly.
		/// </summary>
		protected string this[ColorValue color]
		{
			get
			{
				return ColorName(color);
			}
		}

		protected string this[ColorSpace space]
		{
			get
			{
				// Parametric, pattern, indexed, separation and DeviceN spaces need a definition,
				// so they get an id like other resources. Device and plain spaces map to a fixed
				// name from ColorSpaceName and are not queued. Any other type throws.
				switch (space.Type)
				{
					case NamedColor.CalGray:
					case NamedColor.CalRgb:
					case NamedColor.Pattern:
					case NamedColor.Lab:
					case NamedColor.IccBased:
					case NamedColor.Indexed:
					case NamedColor.Gradient:
					case NamedColor.TilingPattern:
					case NamedColor.Separation:
					case NamedColor.DeviceN:
						string s;
						if (!ColorIdMap.TryGetValue(space, out s))
						{
							ColorIdMap[space] = s = GetColorSpaceId(space);
							PendingResources.Push(space);
						}
						if (!ColorNames.ContainsKey(space))
						{
							ColorNames[space] = s;
						}
						return s;
					case NamedColor.DeviceGray:
					case NamedColor.DeviceRgb:
					case NamedColor.DeviceCmyk:
					case NamedColor.Gray:
					case NamedColor.Rgb:
					case NamedColor.Cmyk:
					case NamedColor.Srgb:
					case NamedColor.Named:
						return ColorSpaceName(space.Type);
					default:
						throw new Exception("Incorrect or unknown ColorSpace");
				}
			}
		}

		/// <summary>
		/// Only pattern colours carry resources. Both kinds register their colour space, and a
		/// tiling pattern also walks its Resource so that items used inside the tile get ids. A
		/// null colour or any other space adds nothing.
		/// </summary>
		void CollectResources(ColorValue color)
		{
			if (color == null)
				return;
			switch (color.ColorSpace.Type)
			{
				case NamedColor.TilingPattern:
					var name = this[color.ColorSpace];
					CollectResources((color.ColorSpace as TileBrushColor).Resource);
					break;
				case NamedColor.Pattern:
					name = this[color.ColorSpace];
					break;
			}
		}

		void CollectResources(FillOptions fill)
		{
			if (fill != null)
			{
				CollectResources(fill.Color);
			}
		}

		void CollectResources(StrokeOptions stroke)
		{
			if (stroke != null)
			{
				CollectResources(stroke.Color);
			}
		}

		void CollectResources(ClipRegion clip)
		{
			if (clip == null)
			{
				return;
			}
			var name = this[clip];
		}

		/// <summary>
		/// Every recorder in the context gets a form id, and its current page is walked for the
		/// resources it uses.
		/// </summary>
		void CollectResources(GraphicsContext context)
		{
			if (context != null)
			{
				foreach (GraphicsRecorder recorder in context.Elements)
				{
					var name = this[recorder];
					CollectResources(recorder.CurrentPage);
				}
			}
		}

		void CollectResources(PathItem path)
		{
			CollectResources(path.Fill);
			CollectResources(path.Stroke);
		}

		void CollectResources(TextGraphic text)
		{
			// Fonts, fill and stroke are collected here unless SkipEmptyText is true and the
			// range is empty. In that case this item contributes no resources.
			if (SkipEmptyText && text.Text.IsEmpty)
			{
				return;
			}
			TextRange range = text.Text;
			var cursor = new FilteredCursor(range.StartCursor);

			const int limit = 65535;
			Dalronia.Fonts.Font lastFont = null;
			// MoveNext stops at the range end and is also given the limit of 65535. Only visible
			// characters count, and the indexer runs only when the font differs from the previous
			// visible one. Fonts F1, F1, F2, F1 call it three times, and the indexer still keeps
			// F1 to one id.
			while (cursor.MoveNext(text.Text.EndCursor, limit))
			{
				if (cursor.Character.IsVisible && cursor.Style.Font != lastFont)
				{
					lastFont = cursor.Style.Font;
					var name = this[lastFont];
				}
			}
			CollectResources(text.Fill);
			CollectResources(text.Stroke);
		}

		/// <summary>
		/// A form used on the page gets an id and its content is walked, so resources used only
		/// inside the form are collected too.
		/// </summary>
		void CollectResources(FormGraphic form)
		{
			var name = this[form.Form];
			CollectResources(form.Form.CurrentPage);
		}

		void CollectResources(BitmapDrawOp image)
		{
			var name = this[image.Bitmap];
		}

		/// <summary>
		/// Walks the context, the clip region and then the items, recursing into nested groups.
		/// Items of other types are passed over here, whereas WriteGroup throws on them.
		/// </summary>
		void CollectResources(GraphicsGroup group)
		{
			CollectResources(group.Context);
			CollectResources(group.Region);
			foreach (IGraphicsItem item in group.Items)
			{
				if (item is GraphicsGroup)
				{
					CollectResources(item as GraphicsGroup);
					continue;
				}
				if (item is PathItem)
				{
					CollectResources(item as PathItem);
					continue;
				}
				if (item is TextGraphic)
				{
					CollectResources(item as TextGraphic);
					continue;
				}
				if (item is FormGraphic)
				{
					CollectResources(item as FormGraphic);
					continue;
				}
				if (item is BitmapDrawOp)
				{
					CollectResources(item as BitmapDrawOp);
					continue;
				}
			}
		}

		/// <summary>
		/// Starts the per-page pass. The queue and the per-page Names maps are cleared while the
		/// IdMaps keep earlier ids, then the current page of each page element is walked.
		/// </summary>
		protected void CollectResources(Page page)
		{
			PendingResources.Clear();
			FontNames.Clear();
			FormNames.Clear();
			ImageNames.Clear();
			ColorNames.Clear();
			ClipPathNames.Clear();

			foreach (GraphicsRecorder form in page.Elements)
			{
				CollectResources(form.CurrentPage);
			}
		}

		/// <summary>
		/// Scales a 0–1 component to a byte by truncating and writes two uppercase hex digits: 0.5
		/// gives 127, written "7F", and 1.0 gives "FF".
		/// </summary>
		protected string FormatHexByte(double value)
		{
			int byteValue = (int)(value * 255);
			return byteValue.ToString("X2");
		}

		protected void WriteImageData(System.Drawing.Image image, ImageFormat format, Stream output, bool write)
		{
			if (write)
			{
				image.Save(output, format);
			}
		}

		/// <summary>
		/// Maps a format to its file extension. When write is true it also saves the image to
		/// output in that format; any other format is saved as PNG and reported as "png".
		/// </summary>
		protected virtual string GetImageExtension(ImageFormat format, System.Drawing.Image image, Stream output, bool write)
		{
			if (format == ImageFormat.Bmp)
			{
				WriteImageData(image, ImageFormat.Bmp, output, write);
				return "bmp";
			}
			if (format == ImageFormat.Gif)
			{
				WriteImageData(image, ImageFormat.Gif, output, write);
				return "gif";
			}
			if (format == ImageFormat.Jpeg)
			{
				WriteImageData(image, ImageFormat.Jpeg, output, write);
				return "jpg";
			}
			if (format == ImageFormat.Icon)
			{
				WriteImageData(image, ImageFormat.Icon, output, write);
				return "ico";
			}
			if (format == ImageFormat.Png)
			{
				WriteImageData(image, ImageFormat.Png, output, write);
				return "png";
			}
			if (format == ImageFormat.Tiff)
			{
				WriteImageData(image, ImageFormat.Tiff, output, write);
				return "tiff";
			}
			WriteImageData(image, ImageFormat.Png, output, write);
			return "png";
		}

		/// <summary>
		/// Returns the extension only, though the surface is still converted with ToImage.
		/// </summary>
		protected string GetImageExtension(IDrawingSurface source)
		{
			return GetImageExtension(source.Format, source.ToImage(), null, false);
		}

		protected string GetImageExtension(IDrawingSurface source, Stream output)
		{
			return GetImageExtension(source.Format, source.ToImage(), output, true);
		}

		/// <summary>
		/// Doubles and ints go through Utils with Precision, and chars and strings are appended as
		/// they are. Values of any other type are dropped without output.
		/// </summary>
		protected void AppendValues(params object[] values)
		{
			foreach (var value in values)
			{
				if (value is double)
				{
					Utils.AppendDouble((double)value, OutputBuilder, Precision);
				}
				else if (value is int)
				{
					Utils.AppendDouble((int)value, OutputBuilder, Precision);
				}
				else if (value is char)
				{
					OutputBuilder.Append((char)value);
				}
				else if (value is string)
				{
					OutputBuilder.Append((string)value);
				}
			}
		}

		/// <summary>
		/// Emits an SVG move command to the point mapped through CurrentMatrix. Every path method
		/// ends its text with a space, which ToPathData later trims.
		/// </summary>
		public override void SetOrigin(double x, double y)
		{
			CurrentMatrix.Transform(ref x, ref y);
			AppendValues('M', ' ', x, ',', y, ' ');
		}

		/// <summary>
		/// Emits an SVG line command to the mapped point.
		/// </summary>
		public override void MoveTo(double x, double y)
		{
			CurrentMatrix.Transform(ref x, ref y);
			AppendValues('L', ' ', x, ',', y, ' ');
		}

		/// <summary>
		/// The radius is scaled by M11 alone. The circle is written as two half arcs, from the left
		/// point to the right and back. Centre (10,10) and radius 5 under the identity give "M 5,10
		/// A 5,5 0 1 0 15,10 A 5,5 0 1 0 5,10 Z".
		/// </summary>
		public override void AddCircle(double x, double y, double radius)
		{
			radius *= CurrentMatrix.M11;
			CurrentMatrix.Transform(ref x, ref y);
			AppendValues("M ", x - radius, ',', y, " A ", radius, ',', radius, " 0 1 0 ", x + radius, ',', y, ' ');
			AppendValues("A ", radius, ',', radius, " 0 1 0 ", x - radius, ',', y, " Z ");
		}

		/// <summary>
		/// Writes an ellipse centred on (x, y) with both radii scaled by M11. It is drawn as two
		/// half arcs from the top point to the bottom and back, then closed with Z.
		/// </summary>
		public override void AddRectangle(double x, double y, double radiusX, double radiusY)
		{
			radiusX *= CurrentMatrix.M11;
			radiusY *= CurrentMatrix.M11;
			CurrentMatrix.Transform(ref x, ref y);
			AppendValues("M ", x, ',', y - radiusY, " A ", radiusX, ',', radiusY, " 0 1 0 ", x, ',', y + radiusY, ' ');
			AppendValues("A ", radiusX, ',', radiusY, " 0 1 0 ", x, ',', y - radiusY, " Z ");
		}

		public override void AddRoundedRectangle(double x, double y, double radiusX, double radiusY, double startAngle, double endAngle, bool clockwise)
		{
			// The end point is taken around the centre and passed through CurrentMatrix, like the
			// start point.
			double endX = x + radiusX * Math.Cos(endAngle);
			double endY = y + radiusY * Math.Sin(endAngle);
			CurrentMatrix.Transform(ref endX, ref endY);
			radiusX *= CurrentMatrix.M11;
			radiusY *= CurrentMatrix.M11;
			CurrentMatrix.Transform(ref x, ref y);
			// The move goes to the mapped centre, so the arc is drawn from there to the end point.
			AppendValues('M', ' ', x, ',', y, ' ');
			double sweep = endAngle - startAngle;
			int sweepFlag = 0;
			// A negative sweep sets the sweep flag, and a sweep over pi selects the large arc.
			// From 0 to pi/2 both flags are 0 and the end is (x, y + radiusY) before the matrix.
			if (sweep < 0)
			{
				sweepFlag = 1;
			}
			int largeArc = 0;
			if (Math.Abs(sweep) > Math.PI)
			{
				largeArc = 1;
			}
			AppendValues("A ", radiusX, ' ', radiusY, " 0 ", largeArc, ' ', sweepFlag, ' ', endX, ' ', endY, ' ');
		}

		/// <summary>
		/// Emits a cubic Bézier made of two control points and the end point, each mapped.
		/// </summary>
		public override void SetLastPoint(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			CurrentMatrix.Transform(ref x1, ref y1);
			CurrentMatrix.Transform(ref x2, ref y2);
			CurrentMatrix.Transform(ref x3, ref y3);
			AppendValues('C', ' ', x1, ',', y1, ' ', x2, ',', y2, ' ', x3, ',', y3, ' ');
		}

		/// <summary>
		/// Emits a quadratic Bézier made of one control point and the end point, both mapped.
		/// </summary>
		public override void QuadraticCurveTo(double x1, double y1, double x2, double y2)
		{
			CurrentMatrix.Transform(ref x1, ref y1);
			CurrentMatrix.Transform(ref x2, ref y2);
			AppendValues('Q', ' ', x1, ',', y1, ' ', x2, ',', y2, ' ');
		}

		/// <summary>
		/// Closes the current subpath with Z.
		/// </summary>
		public override void ResetToOrigin()
		{
			AppendValues('Z', ' ');
		}

		/// <summary>
		/// Sets UseEvenOddFill, which WritePath turns into fill-rule="evenodd", and appends "F 0 "
		/// to the path data.
		/// </summary>
		public override void ClosePath()
		{
			UseEvenOddFill = true;
			AppendValues('F', ' ', '0', ' ');
		}

		/// <summary>
		/// Splits a pattern into the dash array and the offset it returns. Three entries [4, 2, 1]
		/// with scale 1 give dashes [4, 2] and offset 1. Two entries give the first entry twice,
		/// with the second as the offset. Longer patterns keep an even number of leading entries,
		/// so five entries keep four, and use the last entry unscaled as the offset.
		/// </summary>
		double SplitDashPattern(double[] pattern, double scale, out double[] dashes)
		{
			int count = pattern.Length;
			switch (count)
			{
				case 2:
					dashes = new double[] { pattern[0] / scale, pattern[0] / scale };
					return pattern[1] / scale;
				case 3:
					dashes = new double[] { pattern[0] / scale, pattern[1] / scale };
					return pattern[2] / scale;
				default:
					dashes = new double[(pattern.Length - 1) / 2 * 2];
					for (int i = 0; i < dashes.Length; i++)
					{
						dashes[i] = pattern[i] / scale;
					}
					return pattern[pattern.Length - 1];
			}
		}

		/// <summary>
		/// Nothing is written without a stroke colour. Other attributes are written only when they
		/// differ from their defaults: alpha below 1, miter limit other than 10, width other than
		/// 1. The width is scaled by M11, like path radii.
		/// </summary>
		protected void WriteStrokeAttributes(XmlWriter writer, StrokeOptions stroke)
		{
			if (stroke == null || stroke.Color == null)
			{
				return;
			}

			// The stroke color is written when it is not the default (all components zero), or always when
			// AlwaysWriteFill is true.
			if (!stroke.Color.IsZero || AlwaysWriteFill)
			{
				WriteAttribute(writer, DrawingCommand.Stroke, this[stroke.Color]);
			}

			if (stroke.Color.Alpha < 1)
			{
				WriteAttribute(writer, DrawingCommand.StrokeOpacity, Utils.FormatDouble(stroke.Color.Alpha, Precision));
			}

			bool useCommas = DashUsesCommas;
			string value = Utils.LineCapToStringOptionalLower(stroke.Cap2, useCommas);
			if (value != null)
			{
				WriteAttribute(writer, DrawingCommand.StrokeStartLineCap, value);
			}
			value = Utils.LineCapToStringOptionalLower(stroke.Cap2, useCommas);
			if (value != null)
			{
				WriteAttribute(writer, DrawingCommand.StrokeEndLineCap, value);
			}
			value = Utils.LineJoinToStringOptionalLower(stroke.Join2, useCommas);
			if (value != null)
			{
				WriteAttribute(writer, DrawingCommand.StrokeLineJoin, value);
			}
			if (stroke.MiterLimit != 10)
			{
				WriteAttribute(writer, DrawingCommand.StrokeMiterLimit, Utils.FormatDouble(stroke.MiterLimit, Precision));
			}
			if (stroke.Width != 1)
			{
				WriteAttribute(writer, DrawingCommand.StrokeThickness, Utils.FormatDouble(stroke.Width * CurrentMatrix.M11, Precision));
			}
			var dashes = stroke.DashStyle.Dashes;
			// Dashes need at least two entries and a positive width. With ScaleDashByWidth, a
			// stroke of width 2 turns [4, 2, 1] into dashes [2, 1] and offset 0.5.
			if (dashes != null && dashes.Length > 1 && stroke.Width > 0)
			{
				value = Utils.LineCapToStringOptionalLower(stroke.Cap2, useCommas);
				if (value != null)
				{
					WriteAttribute(writer, DrawingCommand.StrokeDashCap, value);
				}

				double scale = 1;
				if (ScaleDashByWidth)
				{
					scale = stroke.Width;
				}

				double offset = SplitDashPattern(stroke.DashStyle.Dashes, scale, out dashes);

				string separator = " ";
				if (useCommas)
				{
					separator = ",";
				}
				WriteAttribute(writer, DrawingCommand.StrokeDashArray, Utils.FormatDoubleArray(dashes, separator, Precision));

				if (offset != 0)
				{
					WriteAttribute(writer, DrawingCommand.StrokeDashOffset, Utils.FormatDouble(offset, Precision));
				}
			}
		}

		/// <summary>
		/// Lets a subclass write a prefix into the fresh builder before any segment is appended.
		/// </summary>
		protected virtual void OnBeginPathData(StringBuilder builder)
		{
		}

		/// <summary>
		/// Each segment calls back into this object's PathBuilder overrides, which append to
		/// OutputBuilder. Resetting UseEvenOddFill first means the flag reflects only this path.
		/// </summary>
		protected string ToPathData(IPathVisitable<double> path)
		{
			UseEvenOddFill = false;
			OutputBuilder = new StringBuilder();

			OnBeginPathData(OutputBuilder);

			foreach (IPathVisitor<double> item in path.Segments)
			{
				item.Apply(this);
			}

			// ToString drops the last character, the trailing space every segment appends, so "M
			// 1,2 L 3,4 " becomes "M 1,2 L 3,4". A path that appends nothing leaves the builder
			// empty, and an empty string is returned.
			return OutputBuilder.Length == 0 ? string.Empty : OutputBuilder.ToString(0, OutputBuilder.Length - 1);
		}

		/// <summary>
		/// The path data is built before fill and stroke are written, so UseEvenOddFill is already
		/// settled when the fill rule is written.
		/// </summary>
		protected virtual void WritePath(XmlWriter writer, PathItem path)
		{
			if (path == null || path.Path == null)
			{
				return;
			}
			WriteStartElement(writer, DrawingCommand.Path);
			WriteAttribute(writer, DrawingCommand.PathData, ToPathData(path.Path));
			WritePaintFill(writer, path.Fill);
			WriteStrokeAttributes(writer, path.Stroke);
			if (UseEvenOddFill)
			{
				WriteAttribute(writer, DrawingCommand.FillRule, "evenodd");
			}
			WriteEndElement(writer, DrawingCommand.Path);
		}

		protected virtual void WriteText(XmlWriter writer, TextGraphic text)
		{
			var range = text.Text;

			if (range.IsEmpty)
				return;

			// The renderer is created once and reused, so SplitTextRuns is read only for the first
			// text item; DrawText receives each run it draws.
			if (TextRenderer == null)
			{
				TextRenderer = new TextRunRenderer(SplitTextRuns);
				TextRenderer.RunDrawn += new TextRunRenderer.RunDrawHandler(DrawText);
			}

			string s;
			// Without a Text element name, the transform, fill and stroke are skipped and the runs
			// are written straight into the enclosing element.
			var hasElement = elementNames.TryGetValue(DrawingCommand.Text, out s);
			if (hasElement)
			{
				WriteStartElement(writer, DrawingCommand.Text);
				if (!Matrix2.IsIdentity(text.Transform))
				{
					// The item transform is conjugated by CurrentMatrix, so it acts on coordinates
					// that have already been mapped into output space.
					var matrix = CurrentMatrix.Multiply(text.Transform).Multiply(CurrentMatrix.Invert());
					var values = new double[] {
						matrix.M11,
						matrix.M12,
						matrix.M21,
						matrix.M22,
						matrix.OffsetX,
						matrix.OffsetY
					};

					WriteAttribute(writer, DrawingCommand.Transform, FormatMatrix(values));
				}
				WritePaintFill(writer, text.Fill);
				WriteStrokeAttributes(writer, text.Stroke);
			}

			// DrawText writes through OutputWriter, so it must point at this writer before the
			// renderer runs.
			OutputWriter = writer;
			TextRenderer.DrawText(text, GetTextStyleIndex(text.Text.StartCursor.Buffer));
			WriteEndElement(writer, DrawingCommand.Text);
		}

		protected virtual string GetFormExtra(ProcessOptions position)
		{
			return null;
		}

		/// <summary>
		/// Writes a reference to a form with its name, position and extra text. Each attribute
		/// appears only if its command is in the map.
		/// </summary>
		protected void WriteForm(XmlWriter writer, GraphicsRecorder form, ProcessOptions position)
		{
			WriteStartElement(writer, DrawingCommand.Form);
			WriteAttribute(writer, DrawingCommand.FormName, FormatFormName(form));
			WriteAttribute(writer, DrawingCommand.FormPosition, FormatFormPosition(position));
			WriteAttribute(writer, DrawingCommand.FormExtra, GetFormExtra(position));
			WriteEndElement(writer, DrawingCommand.Form);
		}

		/// <summary>
		/// Resolution is pixels over the placed size in points, at 72 points per inch. A
		/// 600-pixel-wide image placed 144 points wide has 600 * 72 / 144 = 300. With MaxResolution
		/// 150 the bitmap itself is resized to 150 * 144 / 72 = 300 pixels, and an axis already
		/// under the limit keeps its own resolution.
		/// </summary>
		void ScaleImage(BitmapDrawOp image)
		{
			if (!ScaleImages)
			{
				return;
			}
			double resolutionX = image.Bitmap.PixelWidth * 72 / image.Position.Width;
			double resolutionY = image.Bitmap.PixelHeight * 72 / image.Position.Height;

			if (resolutionX <= MaxResolution && resolutionY <= MaxResolution)
			{
				return;
			}

			resolutionX = Math.Min(MaxResolution, resolutionX);
			resolutionY = Math.Min(MaxResolution, resolutionY);
			image.Bitmap.Resize(
					(int)(resolutionX * image.Position.Width / 72),
					(int)(resolutionY * image.Position.Height / 72)
				);
		}

		protected virtual string GetGroupId(GraphicsContext context)
		{
			return string.Empty;
		}

		/// <summary>
		/// Joins the path data of the clip items with ';'. Each ToPathData call replaces
		/// OutputBuilder and resets UseEvenOddFill.
		/// </summary>
		protected virtual string FormatClipPath(ClipRegion clip)
		{
			string result = string.Empty;
			bool first = true;
			foreach (ClipPath<double> path in clip.Items)
			{
				if (!first)
				{
					result += ";";
				}
				result += ToPathData(path);
				first = false;
			}
			return result;
		}

		/// <summary>
		/// A clip that is not visible under the default selection drops the whole group along with
		/// its children.
		/// </summary>
		void WriteGroup(XmlWriter writer, GraphicsGroup group)
		{
			if (group.Clip != null)
			{
				if (!group.Clip.Visible(visibilityOptions))
				{
					return;
				}
			}

			// A group with a non-identity transform uses the TransformedGroup name and carries the
			// conjugated matrix; other groups use Group.
			bool transformed = !Matrix2.IsIdentity(group.Transform);
			if (transformed)
			{
				WriteStartElement(writer, DrawingCommand.TransformedGroup);
			}
			else
			{
				WriteStartElement(writer, DrawingCommand.Group);
			}
			if (!Matrix2.IsIdentity(group.Transform))
			{
				var matrix = CurrentMatrix.Multiply(group.Transform).Multiply(CurrentMatrix.Invert());
				var values = new double[] {
					matrix.M11,
					matrix.M12,
					matrix.M21,
					matrix.M22,
					matrix.OffsetX,
					matrix.OffsetY
				};
				WriteAttribute(writer, DrawingCommand.Transform, FormatMatrix(values));
			}
			if (group.Context != null)
			{
				WriteAttribute(writer, DrawingCommand.GroupId, GetGroupId(group.Context));
			}
			WriteClipPathAttribute(group.Region, writer);
			// Items are written in order, and bitmaps are downsampled in place before being
			// written. Any item type not handled here throws NotSupportedException.
			foreach (IGraphicsItem item in group.Items)
			{
				if (item is GraphicsGroup)
				{
					WriteGroup(writer, item as GraphicsGroup);
				}
				else if (item is PathItem)
				{
					WritePath(writer, item as PathItem);
				}
				else
				{
					if (item is TextGraphic)
					{
						WriteText(writer, item as TextGraphic);
					}
					else
					{
						if (item is FormGraphic)
						{
							var form = item as FormGraphic;
							WriteForm(writer, form.Form, form.Position);
						}
						else
						{
							if (item is BitmapDrawOp)
							{
								ScaleImage(item as BitmapDrawOp);
								WriteImage(writer, item as BitmapDrawOp);
							}
							else
							{
								throw new NotSupportedException();
							}
						}
					}
				}
			}
			if (transformed)
			{
				WriteEndElement(writer, DrawingCommand.TransformedGroup);
			}
			else
			{
				WriteEndElement(writer, DrawingCommand.Group);
			}
		}

		protected virtual void WriteClipPathAttribute(ClipRegion clip, XmlWriter writer)
		{
			if (clip != null)
			{
				WriteAttribute(writer, DrawingCommand.Clip, FormatClipPath(clip));
			}
		}

		/// <summary>
		/// A form definition holds its resource text and its current page, written as a group.
		/// </summary>
		protected void WriteFormEntry(XmlWriter writer, GraphicsRecorder form)
		{
			WriteStartElement(writer, DrawingCommand.FormDefinition);
			WriteAttribute(writer, DrawingCommand.FormResources, form.Resources.ToString());
			WriteGroup(writer, form.CurrentPage);
			WriteEndElement(writer, DrawingCommand.FormDefinition);
		}

		void WriteForms(XmlWriter writer, ZIndexCollection forms)
		{
			WriteStartElement(writer, DrawingCommand.FormDefinitions);
			foreach (GraphicsRecorder form in forms)
			{
				WriteFormEntry(writer, form);
			}
			WriteEndElement(writer, DrawingCommand.FormDefinitions);
		}

		/// <summary>
		/// The prologue is written before resources are collected, so only the body sees this
		/// page's Names maps and queue. CurrentMatrix is set again after the body, so form
		/// definitions start from the document matrix whatever the body left in it.
		/// </summary>
		protected void WritePage(XmlWriter writer, Page page)
		{
			WriteStartElement(writer, DrawingCommand.Document);
			WriteDocumentPrologue(writer, page);
			CollectResources(page);
			CurrentMatrix = GetDocumentMatrix(page);
			WriteDocumentBody(writer, page);
			CurrentMatrix = GetDocumentMatrix(page);
			WriteForms(writer, page.Elements);
			WriteDocumentEpilogue(writer, page);
			WriteEndElement(writer, DrawingCommand.Document);
		}

		public virtual void WriteDocumentEpilogue(XmlWriter writer, Page page)
		{
		}

		public virtual bool IsBusy
		{
			get
			{
				return true;
			}
		}

		public abstract void Finish();

		public abstract void WritePage(Page page);

		/// <summary>
		/// Only the log is kept here; handling the stream is left to overrides.
		/// </summary>
		public virtual void Initialize(Stream stream, Log log, double weight)
		{
			this.LogSink = log;
		}

		/// <summary>
		/// A failure in any step marks the task failed and is rethrown, so EndTask runs only on
		/// success.
		/// </summary>
		public void Save(Stream stream, Log log, double weight)
		{
			int index = log.BeginTask("Saving", weight);

			try
			{
				Initialize(stream, log, weight);

				// Each page advances progress by an equal share. With no pages the step is
				// infinite, but the loop never uses it.
				double step = 1.0 / Context.Pages.Count;

				foreach (Page page in Context.Pages)
				{
					WritePage(page);
					log.AdvanceProgress(step);
				}

				Finish();
			}
			catch (Exception e)
			{
				log.FailTask(e, index);
				throw;
			}
			log.EndTask(index);
		}
	}
}

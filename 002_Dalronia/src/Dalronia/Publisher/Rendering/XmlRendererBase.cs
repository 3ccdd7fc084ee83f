/*
 * Turns a published document into XML output, one page element at a time, leaving format-specific
 * details to subclasses through the abstract members at the end. For each page, the resources it
 * uses (fonts, forms, images, colour spaces, clip regions) are first gathered into paired maps: a
 * document-wide map that keeps one stable name per object, and a per-page map plus stack that
 * record first use on the current page. The layers are then walked group by group, and each
 * element becomes an XML element or attribute. Geometry is sent back through the path-builder
 * overrides, which transform points by the page matrix and add text to a shared buffer. The
 * element and attribute names come from a lookup table, so an output format can rename or drop any
 * kind of item.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;

using Dalronia.Collections;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.Text;
using Dalronia.Fonts;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Rendering.Collections;
using Dalronia.Publisher.Rendering.Graphics;
using Dalronia.Text;
using Image = System.Drawing.Image;
using Dalronia.Configuration;

namespace Dalronia.Publisher.Rendering
{
	using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
	abstract partial class XmlRendererBase : PathBuilder, IRenderer
	{
		/// <summary>
		/// Identity until WritePage replaces it with the current page's matrix; every path-building
		/// override maps its points through it.
		/// </summary>
		protected Dalronia.Drawing.AffineMatrix PageTransform = new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 0, 0);
		/// <summary>
		/// Number of digits used when path numbers and most attribute values are formatted.
		/// </summary>
		protected int Precision = 4;

		/// <summary>
		/// Maps each kind of render item to its XML name; a kind missing here is skipped without
		/// error, and a name starting with "%" is written as a comment.
		/// </summary>
		Dictionary<RenderItemKind, string> ElementNames = new Dictionary<RenderItemKind, string>();

		protected ConfigurableBase Settings;
		/// <summary>
		/// Set by WriteText just before drawing, so that the DrawText callback knows which writer
		/// to write to.
		/// </summary>
		protected XmlWriter CurrentWriter;
		/// <summary>
		/// Reset by GetPathData and set by EndPath; WritePath reads it to decide whether to add an
		/// even-odd fill rule.
		/// </summary>
		protected bool EvenOddFill = false;

		protected Document2 Document;
		/// <summary>
		/// Each Page* map is cleared at the start of every page, while its document-wide partner
		/// keeps growing, so a name stays the same across pages.
		/// </summary>
		protected TagMap<Dalronia.Fonts.Font, string> PageFontNames = new TagMap<Font, string>();
		protected TagMap<Dalronia.Fonts.Font, string> FontNames = new TagMap<Font, string>();
		protected TagMap<GraphicsLayer, string> PageFormNames = new TagMap<GraphicsLayer, string>();
		protected TagMap<GraphicsLayer, string> FormNames = new TagMap<GraphicsLayer, string>();
		protected TagMap<IImageResource, string> PageImageNames = new TagMap<IImageResource, string>();
		protected TagMap<IImageResource, string> ImageNames = new TagMap<IImageResource, string>();
		protected TagMap<Dalronia.Drawing.Colors.ColorSpace2, string> PageColorSpaceNames = new TagMap<ColorSpace2, string>();
		protected TagMap<Dalronia.Drawing.Colors.ColorSpace2, string> ColorSpaceNames = new TagMap<ColorSpace2, string>();
		protected TagMap<Brush2, string> PageClipNames = new TagMap<Brush2, string>();
		protected TagMap<Brush2, string> ClipNames = new TagMap<Brush2, string>();
		/// <summary>
		/// Each resource is pushed once per page, the first time the page uses it;
		/// WritePageResources can read the page's set from here.
		/// </summary>
		protected Stack<object> PageResources = new Stack<object>();
		readonly Dalronia.Drawing.OptionalContent.VisibilityContext Visibility;

		protected System.Text.StringBuilder PathBuffer;
		
		public XmlRendererBase(Document2 document, Dictionary<RenderItemKind, string> elementNames)
		{
			this.Document = document;
			this.ElementNames = elementNames;

			// Built once from the document's default optional-content configuration; WriteGroup
			// tests groups against it.
			Visibility = new Dalronia.Drawing.OptionalContent.VisibilityContext(document.OptionalContent.Default);

			// Direct cast, so a configuration entry of any other type throws InvalidCastException
			// here.
			GeneralOutputOptions Options = (GeneralOutputOptions) document.Configuration[PageSetting.Resolution];
			DownsampleImages = Options.DownsampleImages;
			MaxDpi = Options.Dpi;
		}

		protected Dalronia.Drawing.Text.TextRenderer2 TextRenderer;

		protected bool DownsampleImages = false;
		protected double MaxDpi = 0.0;

		protected Log CurrentLog;

		/// <summary>
		/// When false, text elements add no fonts during resource collection.
		/// </summary>
		protected virtual bool EmbedFonts
		{
			get { return false; }
		}

		/// <summary>
		/// When false, the image indexer returns the image's BaseURI and never registers the image
		/// as a resource.
		/// </summary>
		protected virtual bool EmbedImages
		{
			get { return true; }
		}

		protected virtual bool RenderTextAsGlyphs
		{
			get { return false; }
		}

		/// <summary>
		/// Picks comma rather than space separators for dash arrays, and is also passed to the
		/// line-cap and line-join formatting.
		/// </summary>
		protected virtual bool UseCommaSeparators
		{
			get { return true; }
		}
		
		/// <summary>
		/// When true, dash lengths are divided by the stroke width.
		/// </summary>
		protected virtual bool ScaleDashesByWidth
		{
			get { return false; }
		}

		/// <summary>
		/// When false, a stroke colour marked as default is left out of the output.
		/// </summary>
		protected virtual bool WriteDefaultStrokeColor
		{
			get { return true; }
		}

		#region Write

		/// <summary>
		/// Writes nothing when the kind has no mapped name; a name such as "%Tag" produces the
		/// comment "Tag : value" instead of an attribute.
		/// </summary>
		void WriteAttribute(XmlWriter writer, RenderItemKind kind, string value)
		{
			string Name;
			if (ElementNames.TryGetValue(kind, out Name))
			{
				if (Name.StartsWith("%"))
					writer.WriteComment(Name.Substring(1) + " : " + value);
				else
					writer.WriteAttributeString(Name, value);
			}
		}

		/// <summary>
		/// Paired with WriteEndElement, which checks the same mapping, so the start and end tags
		/// stay balanced even when a kind is unmapped.
		/// </summary>
		void WriteStartElement(XmlWriter writer, RenderItemKind kind)
		{
			string Name;
			if (ElementNames.TryGetValue(kind, out Name))
			{
				writer.WriteStartElement(Name);
			}
		}

		void WriteEndElement(XmlWriter writer, RenderItemKind kind)
		{
			if (ElementNames.ContainsKey(kind))
			{
				writer.WriteEndElement();
			}
		}

		#endregion

		#region Names

		/// <summary>
		/// Counts are read before the new entry is added, so names run Font1, Font2 and so on; the
		/// same pattern holds for forms, images, colour spaces and clips.
		/// </summary>
		protected virtual string CreateFontName(Dalronia.Fonts.Font font)
		{
			return "Font" + (FontNames.Count + 1);
		}

		protected virtual string CreateFormName(GraphicsLayer form)
		{
			return "Form" + (FormNames.Count + 1);
		}

		protected virtual string CreateImageName(IImageResource image)
		{
			return "Image" + (ImageNames.Count + 1);
		}

		protected virtual string CreateColorSpaceName(ColorSpace2 colorSpace)
		{
			return "CS" + (ColorSpaceNames.Count + 1);
		}

		protected virtual string CreateClipName(Brush2 clip)
		{
			return "ClipPath" + (ClipNames.Count + 1);
		}

		#endregion

		/// <summary>
		/// Returns the clip's document-wide name, creating one on first use, and records the clip
		/// as a page resource the first time the current page asks for it; the font, form, image
		/// and colour-space indexers below work the same way.
		/// </summary>
		protected string this[Brush2 clip]
		{
			get
			{
				string Result;

				if (!ClipNames.TryGetValue(clip, out Result))
				{
					ClipNames[clip] = Result = CreateClipName(clip);
				}

				if (!PageClipNames.ContainsKey(clip))
				{
					PageClipNames[clip] = Result;
					PageResources.Push(clip);
				}

				return Result;
			}
		}

		protected string this[Dalronia.Fonts.Font font]
		{
			get
			{
				string Result;

				if (!FontNames.TryGetValue(font, out Result))
				{
					Result = CreateFontName(font);
					FontNames[font] = Result;
				}

				if (!PageFontNames.ContainsKey(font))
				{
					PageFontNames[font] = Result;
					PageResources.Push(font);
				}

				return Result;
			}
		}

		protected string this[GraphicsLayer form]
		{
			get
			{
				string Result;

				if (!FormNames.TryGetValue(form, out Result))
				{
					FormNames[form] = Result = CreateFormName(form);
				}

				if (!PageFormNames.ContainsKey(form))
				{
					PageFormNames[form] = Result;
					PageResources.Push(form);
				}

				return Result;
			}
		}

		protected string this[IImageResource image]
		{
			get
			{
				// Without embedding, the image is only referenced by its URI and never counted
				// among the page's resources.
				if (!EmbedImages)
					return image.BaseURI;

				string Name;
				if (!ImageNames.TryGetValue(image, out Name))
				{
					ImageNames[image] = Name = CreateImageName(image);
				}
				if (!PageImageNames.ContainsKey(image))
				{
					PageImageNames[image] = Name;
					PageResources.Push(image);
				}
				return Name;
			}
		}

		protected string this[ColorValue color]
		{
			get
			{
				return GetColor(color);
			}
		}

		protected string this[ColorSpace2 colorSpace]
		{
			get
			{
				// Colour spaces that need their own resource definition get a registered name,
				// while device and built-in spaces are named by the subclass through
				// GetColorSpaceName; any other type throws.
				switch (colorSpace.Type)
				{
					case ColorSpace3.CalGray:
					case ColorSpace3.CalRGB:
					case ColorSpace3.Indexed:
					case ColorSpace3.Lab:
					case ColorSpace3.ICCBased:
					case ColorSpace3.Shading:
					case ColorSpace3.Pattern:
					case ColorSpace3.Separation:
					case ColorSpace3.DeviceN:
						string Name;
						if (!ColorSpaceNames.TryGetValue(colorSpace, out Name))
						{
							ColorSpaceNames[colorSpace] = Name = CreateColorSpaceName(colorSpace);
						}
						if (!PageColorSpaceNames.ContainsKey(colorSpace))
						{
							PageColorSpaceNames[colorSpace] = Name;
							PageResources.Push(colorSpace);
						}
						return Name;
					case ColorSpace3.DeviceGray:
					case ColorSpace3.DeviceRGB:
					case ColorSpace3.DeviceCMYK:
					case ColorSpace3.Image:
					case ColorSpace3.Mask:
					case ColorSpace3.Stencil:
					case ColorSpace3.Gradient:
						return GetColorSpaceName(colorSpace.Type);
					default:
						throw new Exception("Incorrect or unknown ColorSpace");
				}
			}
		}

		/// <summary>
		/// The names read here are thrown away; the calls matter only because the indexers register
		/// each resource for the current page.
		/// </summary>
		void CollectResources(ColorValue color)
		{
			if (color == null)
				return;
			switch (color.ColorSpace.Type)
			{
				// A pattern colour registers its colour space and then gathers whatever the
				// pattern's own content uses.
				case ColorSpace3.Pattern:
					string Name = this[color.ColorSpace];
					CollectResources(((PatternColorSpace)color.ColorSpace).Pattern);
					break;
				case ColorSpace3.Indexed:
					Name = this[color.ColorSpace];
					break;
				default:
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

		void CollectResources(Brush2 clip)
		{
			if (clip == null)
				return;

			string Name = this[clip];
		}

		void CollectResources(StateTrackingCanvas canvas)
		{
			if (canvas == null)
				return;
			// Registers each layer of the canvas as a form and walks into its resolved group.
			foreach (GraphicsLayer Item in canvas.Layers)
			{
				string Name = this[Item];
				CollectResources(Item.ResolvedGroup);
			}
		}

		void CollectResources(PathElement path)
		{
			CollectResources(path.Fill);
			CollectResources(path.Stroke);
		}

		void CollectResources(TextElement text)
		{
			// Fonts are only collected when they will be embedded, and an empty text element adds
			// nothing.
			if (!EmbedFonts)
				return;

			{
				var lr = text.Text;
				if (lr.IsEmpty)
					return;
			}

			{
				var lr = text.Text;
				TextEnumerator en = new TextEnumerator(lr.StartCursor);
				// Count passed to every MoveNext call of the enumerator while walking the runs
				// from start cursor to end cursor.
				int count = 0xFFFF;
				Font Font = null;
				while (en.MoveNext(text.Text.EndCursor, count))
				{
					// The font is compared by reference, so a sequence of runs in the same font
					// asks the indexer only once; repeats further on are still harmless because
					// the indexer does not add duplicates.
					if (en.CurrentItem.IsText && ((object)en.CurrentFormat.Font != Font))
					{
						Font = en.CurrentFormat.Font;
						string Name = this[Font];
					}
				}
			}

			CollectResources(text.Fill);
			CollectResources(text.Stroke);
		}

		void CollectResources(FormElement form)
		{
			string formName = this[form.Form];
			CollectResources(form.Form.ResolvedGroup);
		}

		void CollectResources(BitmapElement bitmap)
		{
			string imageName = this[bitmap.Bitmap];
		}

		void CollectResources(GraphicsGroup group)
		{
			CollectResources(group.Mask);
			CollectResources(group.Clip);
			// Item kinds not listed here are ignored during collection, while WriteGroup throws
			// NotSupportedException for them.
			foreach (IGraphicsGroup Item in group.Items)
			{
				if (Item is GraphicsGroup)
				{
					CollectResources((GraphicsGroup) Item);
				}
				else if (Item is PathElement)
				{
					CollectResources((PathElement) Item);
				}
				else if (Item is TextElement)
				{
					CollectResources((TextElement) Item);
				}
				else if (Item is FormElement)
				{
					CollectResources((FormElement) Item);
				}
				else if (Item is BitmapElement)
				{
					CollectResources((BitmapElement) Item);
				}
			}
		}

		/// <summary>
		/// Must run before WritePageResources for the same page, because it clears the page maps
		/// and the stack and then fills them again from this page's layers.
		/// </summary>
		protected void CollectResources(PublishedPage page)
		{
			PageResources.Clear();
			PageFontNames.Clear();
			PageFormNames.Clear();
			PageImageNames.Clear();
			PageColorSpaceNames.Clear();
			PageClipNames.Clear();
			foreach (GraphicsLayer Child in page.Layers)
			{
				CollectResources(Child.ResolvedGroup);
			}
		}
		protected string ToHexByte(double value)
		{
			// Scales a 0..1 component to a byte and truncates it: 0.5 gives 127, which is written
			// "7F", and 1.0 gives "FF".
			return ((int) (value * 255.0)).ToString("X2");
		}

		protected void SaveImage(Image Image, ImageFormat format, Stream output, bool save)
		{
			if (save)
			{
				Image.Save(output, format);
			}
		}

		/// <summary>
		/// Maps the format to a file extension and, only when save is true, writes the image to the
		/// stream; any unlisted format is written as PNG with extension "png".
		/// </summary>
		protected virtual string GetImageExtension(ImageFormat format, Image Image, Stream output, bool save)
		{
			if (format == ImageFormat.Bmp)
			{
				SaveImage(Image, ImageFormat.Bmp, output, save);
				return "bmp";
			}

			if (format == ImageFormat.Gif)
			{
				SaveImage(Image, ImageFormat.Gif, output, save);
				return "gif";
			}

			if (format == ImageFormat.Jpeg)
			{
				SaveImage(Image, ImageFormat.Jpeg, output, save);
				return "jpg";
			}

			if (format == ImageFormat.Icon)
			{
				SaveImage(Image, ImageFormat.Icon, output, save);
				return "ico";
			}

			if (format == ImageFormat.Png)
			{
				SaveImage(Image, ImageFormat.Png, output, save);
				return "png";
			}

			if (format == ImageFormat.Tiff)
			{
				SaveImage(Image, ImageFormat.Tiff, output, save);
				return "tiff";
			}

			SaveImage(Image, ImageFormat.Png, output, save);
			return "png";
		}

		/// <summary>
		/// Only asks for the extension; nothing is written because save is false.
		/// </summary>
		protected string GetImageExtension(LazyImage lazyImage)
		{
			return GetImageExtension(lazyImage.Format, lazyImage.image, null, false);
		}

		protected string GetImageExtension(LazyImage lazyImage, Stream output)
		{
			return GetImageExtension(lazyImage.Format, lazyImage.image, output, true);
		}

		/// <summary>
		/// Doubles and ints are formatted with Precision, chars and strings are added as they are,
		/// and values of any other type are dropped silently.
		/// </summary>
		protected void AppendPath(params object[] Params)
		{
			foreach (var Param in Params)
			{
				if (Param is Double)
				{
					Utils.FormatNumber((double)Param, PathBuffer, Precision);
				}
				else if (Param is Int32)
				{
					Utils.FormatNumber((double)(int)Param, PathBuffer, Precision);
				}
				else if (Param is Char)
				{
					PathBuffer.Append((char)Param);
				}
				else if (Param is string)
				{
					PathBuffer.Append((string)Param);
				}
			}
		}

		public override void MoveTo(double x, double y)
		{
			PageTransform.Transform(ref x, ref y);
			AppendPath("M ", x, ",", y, " ");
		}

		public override void LineTo(double x, double y)
		{
			PageTransform.Transform(ref x, ref y);
			AppendPath("L ", x, ",", y, " ");
		}

		public override void Circle(double x, double y, double r)
		{
			// Only M11 scales the radius, so under a matrix with different x and y scales the
			// circle stays round.
			r *= PageTransform.M11;
			PageTransform.Transform(ref x, ref y);
			// Drawn as two half arcs, from left to right and back: for centre (10,10) and radius 5
			// on an identity matrix this gives "M 5,10 A 5,5 0 1 0 15,10 A 5,5 0 1 0 5,10 Z". A
			// single arc that ends where it starts would draw nothing.
			AppendPath("M ", x - r, ",", y, " A ", r, ",", r, " 0 1 0 ", x + r, ",", y, " ");
			AppendPath("A ", r, ",", r, " 0 1 0 ", x - r, ",", y, " Z ");
		}

		public override void Ellipse(double x, double y, double radiusX, double radiusY)
		{
			radiusX *= PageTransform.M11;
			radiusY *= PageTransform.M11;
			PageTransform.Transform(ref x, ref y);
			// Goes from the top of the ellipse to the bottom and back, again as two arcs; both
			// radii are scaled by M11.
			AppendPath("M ", x, ",", y - radiusY, " A ", radiusX, ",", radiusY, " 0 1 0 ", x, ",", y + radiusY, " ");
			AppendPath("A ", radiusX, ",", radiusY, " 0 1 0 ", x, ",", y - radiusY, " Z ");
		}

		public override void EllipticArc(double x, double y, double radiusX, double radiusY, double startAngle, double endAngle, bool clockwise)
		{
			double endX = x + radiusX * Math.Cos(endAngle);
			double endY = y + radiusY * Math.Sin(endAngle);
			PageTransform.Transform(ref endX, ref endY);

			radiusX *= PageTransform.M11;
			radiusY *= PageTransform.M11;

			PageTransform.Transform(ref x, ref y);

			AppendPath("M ", x, ",", y, " ");
			// The end point is taken around the centre and transformed by the page matrix,
			// like the start point.

			var dA = endAngle - startAngle;
			int sd = 0;
			if (dA < 0)
				sd = 1;

			int large = 0;
			if (Math.Abs(dA) > Math.PI)
				large = 1;

			AppendPath("A ", radiusX, " ", radiusY, " 0 ", large, " ", sd, " ", endX, " ", endY, " ");
		}

		public override void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			PageTransform.Transform(ref x1, ref y1);
			PageTransform.Transform(ref x2, ref y2);
			PageTransform.Transform(ref x3, ref y3);
			AppendPath("C ", x1, ",", y1, " ", x2, ",", y2, " ", x3, ",", y3, " ");
		}

		public override void QuadTo(double x1, double y1, double x2, double y2)
		{
			PageTransform.Transform(ref x1, ref y1);
			PageTransform.Transform(ref x2, ref y2);
			AppendPath("Q ", x1, ",", y1, " ", x2, ",", y2, " ");
		}

		public override void ClosePath()
		{
			AppendPath("Z ");
		}

		public override void EndPath()
		{
			// Any path that reaches EndPath is marked for the even-odd fill rule.
			EvenOddFill = true;
			AppendPath("F 0 ");
		}

		/// <summary>
		/// The last entry of the pattern is returned as the dash offset and the ones before it
		/// become the dash array. For example, five entries give four dashes (each divided by
		/// scale) and entry [4] as the offset, and three entries give [p0, p1]/scale with p2/scale
		/// as the offset.
		/// </summary>
		double GetDashes(double[] pattern, double scale, out double[] dashes)
		{
			int i;
			switch (pattern.Length)
			{
				case 2:
					dashes = new double[] {pattern[0] / scale, pattern[0] / scale};
					return pattern[1] / scale;
				case 3:
					dashes = new double[] {pattern[0] / scale, pattern[1] / scale};
					return pattern[2] / scale;
				default:
					dashes = new double[((pattern.Length - 1) / 2) * 2];
					for (i = 0; i < dashes.Length; i++)
					{
						dashes[i] = pattern[i] / scale;
					}
					return pattern[pattern.Length - 1];
			}
		}

		protected void WriteStroke(XmlWriter writer, StrokeOptions stroke)
		{
			if (stroke != null && stroke.Color != null)
			{
				string Result;
				bool flag;

				// The colour is written when it is not the default, or always when the subclass
				// asks for the default colour.
				if ((!stroke.Color.IsDefault) || WriteDefaultStrokeColor)
					WriteAttribute(writer, RenderItemKind.Stroke, this[stroke.Color]);

				if (stroke.Color.Alpha < 1)
					WriteAttribute(writer, RenderItemKind.StrokeOpacity, Utils.FormatNumber(stroke.Color.Alpha, Precision));

				flag = UseCommaSeparators;

				Result = Utils.FormatLineCap(stroke.LineCap, flag);
				if (Result != null)
					WriteAttribute(writer, RenderItemKind.StrokeStartLineCap, Result);

				Result = Utils.FormatLineCap(stroke.LineCap, flag);
				if (Result != null)
					WriteAttribute(writer, RenderItemKind.StrokeEndLineCap, Result);

				Result = Utils.FormatLineJoin(stroke.LineJoin, flag);
				if (Result != null)
					WriteAttribute(writer, RenderItemKind.StrokeLineJoin, Result);

				// A miter limit of 10 and a width of 1 are left out; the values written differ
				// from these.
				if (stroke.MiterLimit != 10.0)
					WriteAttribute(writer, RenderItemKind.StrokeMiterLimit, Utils.FormatNumber(stroke.MiterLimit, Precision));

				if (stroke.Width != 1.0)
				{
					// Widths greater than 0 but under 0.01 are raised to 0.01, and a width of 0 is
					// written as it is; the width always uses 4 digits whatever Precision is.
					if (0 < stroke.Width && stroke.Width < 0.01)
					{
						WriteAttribute(writer, RenderItemKind.StrokeThickness, Utils.FormatNumber(0.01, 4));
					}
					else
					{
						WriteAttribute(writer, RenderItemKind.StrokeThickness, Utils.FormatNumber(stroke.Width, 4));
					}
				}

				double[] dashes;

				double[] pattern = stroke.DashStyle.Dashes;
				// Dashes are written only for a pattern with at least two entries and a positive
				// width.
				if (pattern != null && pattern.Length > 1 && stroke.Width > 0)
				{
					Result = Utils.FormatLineCap(stroke.LineCap, flag);

					if (Result != null)
					{
						WriteAttribute(writer, RenderItemKind.StrokeDashCap, Result);
					}

					double Scale = 1.0;
					if (ScaleDashesByWidth)
						Scale = stroke.Width;

					var dashOffset = GetDashes(stroke.DashStyle.Dashes, Scale, out dashes);

					string Separator = " ";
					if (flag)
					{
						Separator = ",";
					}

					WriteAttribute(writer, RenderItemKind.StrokeDashArray, Utils.FormatArray(dashes, Separator, Precision));

					if (dashOffset != 0)
					{
						WriteAttribute(writer, RenderItemKind.StrokeDashOffset, Utils.FormatNumber(dashOffset, Precision));
					}
				}
			}
		}

		/// <summary>
		/// Hook that lets a subclass add a prefix to the path text before any segments are added.
		/// </summary>
		protected virtual void BeginPathData(StringBuilder pathBuffer)
		{
		}

		/// <summary>
		/// Starts a new buffer and clears the even-odd flag, then lets each path effect call back
		/// into the path-building overrides. The last character, the trailing space every segment
		/// adds, is cut off, so at least one character must be in the buffer or ToString throws.
		/// </summary>
		protected string GetPathData(IEffectHost<double> path)
		{
			this.EvenOddFill = false;
			this.PathBuffer = new StringBuilder();
			BeginPathData(PathBuffer);
			foreach (IPathEffect<double> Element in path.Effects)
			{
				Element.Apply(this);
			}
			return this.PathBuffer.ToString(0, this.PathBuffer.Length - 1);
		}

		#region Layers

		protected virtual void WritePath(XmlWriter writer, PathElement path)
		{
			if (path == null || path.Path == null)
				return;

			WriteStartElement(writer, RenderItemKind.Path);

			// The path data is built first, so EvenOddFill reflects this path; fill and stroke
			// writing must not build another path before the flag is read below.
			WriteAttribute(writer, RenderItemKind.PathData, GetPathData(path.Path));
			WriteFill(writer, path.Fill);
			WriteStroke(writer, path.Stroke);

			if (EvenOddFill)
			{
				WriteAttribute(writer, RenderItemKind.FillRule, "evenodd");
			}

			WriteEndElement(writer, RenderItemKind.Path);
		}

		#region Text

		protected virtual void WriteText(XmlWriter writer, TextElement text)
		{
			var ca = text.Text;
			if (ca.IsEmpty)
				return;

			// Created on first use and subscribed once, so DrawText is called back for every piece
			// of text that is drawn.
			if (TextRenderer == null)
			{
				TextRenderer = new TextRenderer2(RenderTextAsGlyphs);
				TextRenderer.TextDrawn += DrawText;
			}

			string Separator;
			// The output reference is unused; only whether a Text element name exists matters.
			// Without one, no wrapping element, transform, fill or stroke is written for the text.
			bool IsTaggedPdf = ElementNames.TryGetValue(RenderItemKind.Text, out Separator);
			if (IsTaggedPdf)
			{
				WriteStartElement(writer, RenderItemKind.Text);

				if (!AffineMatrix.IsIdentity(text.Transform))
				{
					// Wraps the text transform between the page matrix and its inverse, so the
					// transform works in the output page's coordinates.
					var Matrix = PageTransform.Multiply(text.Transform).Multiply(PageTransform.Invert());
					double[] Values = new double[] {Matrix.M11, Matrix.M12, Matrix.M21, Matrix.M22, Matrix.OffsetX, Matrix.OffsetY};
					WriteAttribute(writer, RenderItemKind.Transform, FormatMatrix(Values));
				}
				
				WriteFill(writer, text.Fill);
				WriteStroke(writer, text.Stroke);
			}

			this.CurrentWriter = writer;

			TextRenderer.DrawText(text, GetLineMode(text.Text.StartCursor.Line));

			WriteEndElement(writer, RenderItemKind.Text);
		}

		#endregion

		protected virtual string GetFormContent(GraphicsLayer form, BoundingBox bounds)
		{
			return null;
		}

		protected virtual void WriteForm(XmlWriter writer, GraphicsLayer form, BoundingBox bounds)
		{
			WriteStartElement(writer, RenderItemKind.Form);

			WriteAttribute(writer, RenderItemKind.FormReference, GetFormReference(form));

			WriteAttribute(writer, RenderItemKind.FormBounds, GetFormBounds(form, bounds));

			WriteAttribute(writer, RenderItemKind.FormContent, GetFormContent(form, bounds));

			WriteEndElement(writer, RenderItemKind.Form);
		}

		#region Image

		void DownsampleBitmap(BitmapElement bitmap)
		{
			if (!DownsampleImages)
				return;

			// Works out the effective resolution over the placed size in points. With DpiX 600, a
			// width of 144 and MaxDpi 150, dpiX is 300, so the new width is 150 × 144 / 72 = 300.
			double dpiX = bitmap.Bitmap.DpiX * 72 / bitmap.Position.Width;
			double dpiY = bitmap.Bitmap.DpiY * 72 / bitmap.Position.Height;

			// Resizes when either axis exceeds the limit, and clamps each axis on its own; the
			// bitmap itself is changed in place, before it is written.
			if (dpiX <= MaxDpi && dpiY <= MaxDpi)
				return;

			dpiX = Math.Min(MaxDpi, dpiX);
			dpiY = Math.Min(MaxDpi, dpiY);

			bitmap.Bitmap.Resize((int) (dpiX * bitmap.Position.Width / 72), (int) (dpiY * bitmap.Position.Height / 72));
		}

		protected virtual string GetMaskData(StateTrackingCanvas mask)
		{
			return string.Empty;
		}

		protected virtual string GetClipData(Brush2 clip)
		{
			// Joins the path data of each clip geometry with ";"; an empty clip gives an empty
			// string.
			string Result = string.Empty;
			bool First = true;
			foreach (ClipPath<double> Geometry in clip.Items)
			{
				if (!First)
				{
					Result += ";";
				}
				Result += GetPathData(Geometry);
				First = false;
			}
			return Result;
		}

		void WriteGroup(XmlWriter writer, GraphicsGroup group)
		{
			// A group whose optional content is hidden is skipped along with everything inside it.
			if (group.OptionalContent != null)
			{
				if (!group.OptionalContent.Visible(Visibility))
				return;
			}

			// A group with its own transform gets the TransformedGroup element so the output can
			// treat it differently from a plain group.
			bool RepresentsPage = !AffineMatrix.IsIdentity(group.Transform);

			if (RepresentsPage)
			{
				WriteStartElement(writer, RenderItemKind.TransformedGroup);
			}
			else
			{
				WriteStartElement(writer, RenderItemKind.Group);
			}

			if (!AffineMatrix.IsIdentity(group.Transform))
			{
				var Matrix = PageTransform.Multiply(group.Transform).Multiply(PageTransform.Invert());
				double[] Values = new double[] {Matrix.M11, Matrix.M12, Matrix.M21, Matrix.M22, Matrix.OffsetX, Matrix.OffsetY};
				WriteAttribute(writer, RenderItemKind.Transform, FormatMatrix(Values));
			}

			if (group.Mask != null)
			{
				WriteAttribute(writer, RenderItemKind.Mask, GetMaskData(group.Mask));
			}

			WriteClip(group.Clip, writer);

			foreach (IGraphicsGroup Item in group.Items)
			{
				if (Item is GraphicsGroup)
				{
					WriteGroup(writer, (GraphicsGroup) Item);
				}
				else if (Item is PathElement)
				{
					WritePath(writer, (PathElement) Item);
				}
				else if (Item is TextElement)
				{
					WriteText(writer, (TextElement) Item);
				}
				else if (Item is FormElement)
				{
					FormElement Item1 = (FormElement) Item;
					WriteForm(writer, Item1.Form, Item1.Position);
				}
				else if (Item is BitmapElement)
				{
					DownsampleBitmap((BitmapElement) Item);
					WriteBitmap(writer, (BitmapElement) Item);
				}
				else
				{
					throw new NotSupportedException();
				}
			}

			if (RepresentsPage)
			{
				WriteEndElement(writer, RenderItemKind.TransformedGroup);
			}
			else
			{
				WriteEndElement(writer, RenderItemKind.Group);
			}
		}

		protected virtual void WriteClip(Brush2 clip, XmlWriter writer)
		{
			if (clip != null)
			{
				WriteAttribute(writer, RenderItemKind.Clip, GetClipData(clip));
			}
		}

		/// <summary>
		/// The z-index is written with ToString, so it follows the current culture's number format.
		/// </summary>
		protected void WriteLayer(XmlWriter writer, GraphicsLayer layer)
		{
			WriteStartElement(writer, RenderItemKind.Layer);
			WriteAttribute(writer, RenderItemKind.ZIndex, layer.ZIndex.ToString());
			WriteGroup(writer, layer.ResolvedGroup);
			WriteEndElement(writer, RenderItemKind.Layer);
		}

		void WriteLayers(XmlWriter writer, LayerCollection layers)
		{
			WriteStartElement(writer, RenderItemKind.Layers);
			foreach (GraphicsLayer Item in layers)
			{
				WriteLayer(writer, Item);
			}
			WriteEndElement(writer, RenderItemKind.Layers);
		}

		#endregion

		#endregion

		protected void WritePage(XmlWriter writer, PublishedPage page)
		{
			// The order matters: resources are collected before WritePageResources reads the page
			// maps, and the page matrix is set before the layers use it in the path-building
			// calls.
			WriteStartElement(writer, RenderItemKind.Page);
			WritePageAttributes(writer, page);
			CollectResources(page);
			PageTransform = GetPageTransform(page);
			WritePageResources(writer, page);
			PageTransform = GetPageTransform(page);
			WriteLayers(writer, page.Layers);

			WritePageExtras(writer, page);

			WriteEndElement(writer, RenderItemKind.Page);
		}

		public virtual void WritePageExtras(XmlWriter writer, PublishedPage page)
		{
		}

		public virtual bool IsBusy
		{
			get { return true; }
		}

		public virtual void RenderToStream(Stream stream, Log log, double progress)
		{
			this.CurrentLog = log;
		}

		/// <summary>
		/// RenderToStream runs once, then ApplySource runs for each page while the log advances by
		/// an equal share for each. OutOfMemoryException is rethrown without being recorded, other
		/// exceptions are recorded against the task before being rethrown, and EndTask runs only on
		/// success.
		/// </summary>
		public void Save(Stream stream, Log log, double progress)
		{
			var Handle = log.BeginTask("Saving", progress);
			try
			{
				RenderToStream(stream, log, progress);
				var ProgressStep = 1.0 / Document.Pages.Count;

				foreach (PublishedPage Page in Document.Pages)
				{
					ApplySource(Page);

					log.Advance(ProgressStep);
				}

				Reset();
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception ex)
			{
				log.Fail(ex, Handle);
				throw;
			}

			log.EndTask(Handle);
		}

		protected abstract string GetColorSpaceName(ColorSpace3 colorSpace);

		protected abstract string GetColor(ColorValue color);

		protected abstract void WritePageResources(XmlWriter writer, PublishedPage page);

		protected abstract string FormatMatrix(double[] values);

		protected abstract void WriteFill(XmlWriter writer, FillOptions fill);

		protected abstract int GetLineMode(Dalronia.Text.TextLine line);

		/// <summary>
		/// Callback from the text renderer for each piece of text drawn; it writes through
		/// CurrentWriter.
		/// </summary>
		protected abstract void DrawText(AffineMatrix transform, TextRenderer2.TextDrawStyle style);

		protected abstract string GetFormReference(GraphicsLayer form);

		protected abstract string GetFormBounds(GraphicsLayer form, BoundingBox bounds);

		protected abstract void WriteBitmap(XmlWriter writer, BitmapElement bitmap);

		protected abstract void WritePageAttributes(XmlWriter writer, PublishedPage page);

		protected abstract AffineMatrix GetPageTransform(PublishedPage page);
	}
}

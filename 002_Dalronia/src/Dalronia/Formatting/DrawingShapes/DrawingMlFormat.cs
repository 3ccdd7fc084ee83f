/*
 * Renders a single DrawingML graphic or picture onto a publisher canvas as one page, and applies
 * picture effects to bitmaps. The constructor parses an embedded preset-shape resource once into a
 * lookup keyed by an attribute of each top-level element. Process then sizes the canvas either
 * from the graphic's extent, converted from EMU to points, or from the picture's own width and
 * height. It hands the shape tree or the picture to a ShapeRecord that carries that lookup. The
 * nested DrawingImageEffects runs each effect child of an element as a pixel filter, in document
 * order, and may replace the caller's image along the way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Documents;
using Dalronia.Publisher.Formats;
using Dalronia.Rendering.Formatting;
using Dalronia.Styling;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Formatting;

namespace Dalronia.Formatting.DrawingShapes
{
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	internal class DrawingMlFormat : IXmlFormat, IPackageFormat
	{
		/// <summary>
		/// Name of the manifest resource read by the constructor; it is also passed on as the input
		/// file's name.
		/// </summary>
		private const string PresetShapesResource = @"presetShapeDefinitions.xml";
		readonly PackageContext packageContext;
		readonly PublishContext2 context;

		readonly ResourceResolver loader;
		readonly SchemaNode[] relationships;

		/// <summary>
		/// Points per EMU: the points in one centimetre divided by the 360000 EMU that make up a
		/// centimetre, so 914400 EMU (2.54 cm) multiplies out to 72 points.
		/// </summary>
		public static readonly double EmuScale = UnitConverter.Convert(LengthUnit.Cm, LengthUnit.Point) / 360000d;
		public static readonly double RadiansPerUnit = 2.9088820866572157e-07;

		/// <summary>
		/// Preset shape definitions keyed by the string value of one attribute of each top-level
		/// element of the resource; filled only in the constructor and shared with every
		/// ShapeRecord this instance creates.
		/// </summary>
		readonly Dictionary<string, ElementNode> presetShapes = 
			new Dictionary<string, ElementNode>();
		/// <summary>
		/// Starts empty and nothing in this class adds to it.
		/// </summary>
		readonly KeyValueMap<Tag, Tag> namespaceMap = new KeyValueMap<Tag, Tag>();

		public DrawingMlFormat(PackageContext packageContext, PublishContext2 context)
		{
			this.packageContext = packageContext;
			this.context = context;
			relationships = packageContext.DrawingSchemas;
			this.loader = context.Resolver;
			// The parser gets its own empty namespace map, separate from namespaceMap, and a fresh
			// Log, so messages from parsing the resource are kept apart from the document's log.
			XmlParser f = new XmlParser(packageContext.PresetSchemas, context.Names, context, new KeyValueMap<Tag, Tag>());
			ParseContext doc =
				f.Parse(InputFile.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(PresetShapesResource), PresetShapesResource, null, null, null, false, loader), new Log());
			
			// Dictionary.Add throws if two definitions share the same key, and a child that is not
			// an ElementNode is stored as a null value.
			foreach (XmlNode node in doc.Root.Children)
			{
				presetShapes.Add(node.Attributes[4472].ToString(), node as ElementNode);
			}
		}
		
		public string Name
		{
			get { return "DrawingML"; }
		}

		public bool SupportsStreaming
		{
			get { return false; }
		}

		public string[] AdditionalContentTypes
		{
			get
			{
				return null;
			}
		}

		public KeyValueMap<Tag, Tag> NamespaceMap
		{
			get { return namespaceMap; }
		}

		public SchemaNode[] Relationships
		{
			get { return relationships; }
		}

		/// <summary>
		/// Always returns a result holding exactly one page; the page is begun before any drawing
		/// and ended afterwards even when nothing is drawn.
		/// </summary>
		public RenderOptions Process(XmlNode root, FormattingContext formatting, IPublisherCanvas canvas, Log log, ExportOptions options)
		{
			RenderOptions result = new RenderOptions(root.Document.Source);
			PageResult page = new PageResult(result, options);
			result.Pages.Add(page);
			int state = canvas.BeginPage(options, page);
			ElementNode element = (ElementNode)root;
			// With no destination nothing is measured or drawn, and the page keeps whatever
			// bounding box it already had.
			if (canvas.Dest != null)
			{
				// Either of two child elements may hold the graphic; the first is preferred when
				// both are present.
				ElementNode graphic = element.SelectChild(268437578) ?? element.SelectChild(268435596);
				ElementNode child;
				if (graphic != null && (child = graphic.SelectChild(268436967)) != null)
				{
					// Extent width and height are raw EMU lengths, scaled to points before they
					// become the destination's bounding box with its origin at 0,0.
					double width = ((MeasureAttribute)child.Attributes.Get(1057)).GetLength(LengthUnit.None, null, null);
					width *= EmuScale;
					double height = ((MeasureAttribute)child.Attributes.Get(1063)).GetLength(LengthUnit.None, null, null);
					height *= EmuScale;
					canvas.Dest.BBox = new ExportOptions(0d, 0d, width, height);

					ElementNode shapes;
					// Shapes are drawn only when both nested elements exist; otherwise the canvas
					// is sized but left empty.
					if ((child = graphic.SelectChild(620758832)) != null && (shapes = child.SelectChild(620758833)) != null)
					{
						ShapeRecord record = new ShapeRecord(canvas, log, loader, root.Document.Source, packageContext) { PresetShapes = presetShapes };
						record.Process(shapes);
					}
				}
				else
				{
					// Reached when there is no graphic or it has no extent child; this path uses
					// the element's own numeric width and height with no EMU scaling.
					ElementNode picture = element.SelectSingleNode(new int[] { 620757401 });
					if (picture != null)
					{
						double width = ((NumberAttribute)element.Attributes[486543936]).Number;
						double height = ((NumberAttribute)element.Attributes[486541156]).Number;
						canvas.Dest.BBox = new ExportOptions(0d, 0d, width, height);
						ShapeRecord record = new ShapeRecord(canvas, log, loader, root.Document.Source, packageContext) { PresetShapes = presetShapes };
						// Owner gives the picture step access to the enclosing element, so it is
						// set before ProcessPicture runs.
						record.Owner = element;
						record.ProcessPicture(picture);
					}
				}

				// Pages[0] is the page created above, so its bounding box is copied from the
				// destination only when drawing left it unset.
				if (result.Pages[0].BBox == null)
				{
					page.BBox = canvas.Dest.BBox;
				}
			}
			canvas.EndPage(state);
			return result;
		}
		
		/// <summary>
		/// Applies the effect children of one element to an image in document order, so each later
		/// effect works on the output of the earlier ones.
		/// </summary>
		public class DrawingImageEffects
		{
			readonly ElementNode effects;
			readonly PackageContext context;
			readonly ColorScheme styleSheet;
            readonly FormattedContentRenderer renderer;
			
			/// <summary>
			/// Colours found inside the effects are parsed through this renderer.
			/// </summary>
			public DrawingImageEffects(ElementNode effects, PackageContext context, FormattedContentRenderer renderer)
			{
				this.effects = effects;
				this.context = context;
				this.styleSheet = renderer.DefaultStyleSheet;
                this.renderer = renderer;
			}

            /// <summary>
            /// The image is passed by reference because it may be replaced by a new Bitmap; a
            /// replaced image is disposed here, so the caller must drop any other reference to it.
            /// </summary>
            public void Process(ref Image image)
			{

				// Every filter works on a Bitmap, so a non-bitmap image is first copied into one;
				// with no effect children the image is left as it is.
				if (effects.Children.Count > 0 && !(image is Bitmap))
				{
					Image original = image;
					image = new Bitmap(image);
					original.Dispose();
				}
				
				// apply effects
				foreach (ElementNode node in effects.Children)
				{
					switch (node.NameId)
					{
						// Collects every child that parses as a colour; the filter runs only when
						// exactly two did, and their alpha is ignored.
						case 1372:
							var duotoneColors = new List<ColorValue>();

							foreach (ElementNode color in node.Children)
							{
								var colorObj = renderer.ParseColor(color);
								if (colorObj != null)
									duotoneColors.Add(colorObj);
							}

							if (duotoneColors.Count == 2)
							{
								// Colour components are read as 0 to 1 and scaled to 0 to 255 with
								// truncation, so 0.5 becomes 127.
								var firstColor = Color.FromArgb((int)(duotoneColors[0].Components[0]*255), (int)(duotoneColors[0].Components[1]*255), (int)(duotoneColors[0].Components[2]*255));
								var secondColor = Color.FromArgb((int)(duotoneColors[1].Components[0]*255), (int)(duotoneColors[1].Components[1]*255), (int)(duotoneColors[1].Components[2]*255));

								// The filter receives the second colour first and the first colour
								// second; source and destination are the same bitmap, so it works
								// in place.
								new FilterProcessor().Process((Bitmap) image, (Bitmap) image, new TwoColorFilter(secondColor, firstColor));
							}
							
							break;
							
						case 1847: //grayscl
							new FilterProcessor().Process((Bitmap) image, (Bitmap) image, new GrayscaleFilter());
							
							break;
							
						case 385: //alphaModFix
							NodeAttribute a = node.Attributes[4374];
							// Only an attribute of type -1 is read as a measure; a missing
							// attribute or any other type skips the effect.
							if (a != null && a.Type == -1)
							{
								// The length is cast to int and then divided by 1000 with integer
								// division, so 50000 gives 50 and 49999 gives 49; results outside
								// 0 to 100 are ignored.
								int amount = (int)((MeasureAttribute)a).GetLength(LengthUnit.None, null, null)/1000;
								if (amount >= 0 && amount <= 100)
								{
									new FilterProcessor().Process((Bitmap) image, (Bitmap) image, new AlphaFilter(amount));
								}
							}
							
							break;
							
						case 2464: //lum
							// Two attributes are read in turn, and each one that is present and in
							// range runs its own filter, with brightness before contrast.
							NodeAttribute lb = node.Attributes[532];
							if (lb != null && lb.Type == -1)
							{
								// Same scaling as above, but the accepted range is -100 to 100,
								// and integer division truncates toward zero, so -25500 gives -25.
								int amount2 = (int)((MeasureAttribute)lb).GetLength(LengthUnit.None, null, null)/1000;
								if (amount2 >= -100 && amount2 <= 100)
								{
									new FilterProcessor().Process((Bitmap) image, (Bitmap) image, new BrightnessFilter(amount2));
								}
							}

							lb = node.Attributes[914];
							if (lb != null && lb.Type == -1)
							{
								int amount2 = (int)((MeasureAttribute)lb).GetLength(LengthUnit.None, null, null)/1000;
								if (amount2 >= -100 && amount2 <= 100)
								{
									new FilterProcessor().Process((Bitmap) image, (Bitmap) image, new ContrastFilter(amount2));
								}
							}

							break;
							
						// Looks for one colour under each of two child elements, taking the first
						// child that parses; if either colour is missing the image is left
						// unchanged.
						case 738: //duotone
	                    	ColorValue color1 = null, color2 = null;
							
							foreach (ElementNode cNode in node.Children)
							{
								switch (cNode.Name.Id)
								{
									case 740:
										foreach (ElementNode cNode1 in cNode.Children)
										{
											if ((color1 = renderer.ParseColor(cNode1)) != null)
												break;
										}
										break;
										
									case 750:
										foreach (ElementNode cNode1 in cNode.Children)
										{
											if ((color2 = renderer.ParseColor(cNode1)) != null)
												break;
										}
										break;
								}
							}

							if (color1 != null && color2 != null)
							{
								// Unlike the two-colour case above, these colours keep their
								// alpha, scaled the same way.
								Color c1 = Color.FromArgb((int)(color1.Alpha*255), (int)(color1.Components[0]*255), (int)(color1.Components[1]*255), (int)(color1.Components[2]*255));
								Color c2 = Color.FromArgb((int)(color2.Alpha*255), (int)(color2.Components[0]*255), (int)(color2.Components[1]*255), (int)(color2.Components[2]*255));
								// A 32-bit ARGB image is filtered in place. Any other format is
								// filtered into a new 32-bit ARGB bitmap of the same size and
								// resolution, which replaces the caller's image, and the old
								// bitmap is disposed after the filter has read it.
								if (image.PixelFormat == PixelFormat.Format32bppArgb)
								{
									new FilterProcessor().Process((Bitmap) image, (Bitmap) image, new DuotoneFilter(c1, c2));
								}
								else
								{									
									Bitmap source = (Bitmap) image;
									image = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
									((Bitmap) image).SetResolution(source.HorizontalResolution, source.VerticalResolution);
									new FilterProcessor().Process(source, (Bitmap) image, new DuotoneFilter(c1, c2));
									source.Dispose();
								}
							}
							break;
					}
				}
			}
		}
	}
}

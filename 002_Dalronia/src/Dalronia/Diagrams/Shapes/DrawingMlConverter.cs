/*
 * Turns a drawing node into a page set by finding its shape element and handing it to a
 * ShapeRenderer, and adjusts bitmaps through a list of image effects. The constructor parses the
 * preset shape definitions embedded in the assembly once and keeps them by name. Process gives
 * that map to every renderer it creates, so shapes can be resolved by type. Process brackets its
 * drawing between renderContext.Open and Close, and sizes the render source either from an anchor
 * element or from the node's own width and height attributes. ImageEffects first notes which
 * effects are present; its Process then rewrites the image with one bitmap blend per effect, in
 * list order.
 */
using System.Collections.Generic;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using System.Drawing.Imaging;
using BitmapConversion;
using Dalronia.Drawing.Imaging.Blending;
using Format = System.Drawing.Imaging.PixelFormat;
using Dalronia.Layout.Formatting;
using System;
using System.Drawing;
using Dalronia.Xml.Css;
using System.Reflection;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;

namespace Dalronia.Diagrams.Shapes {
	using IRenderContext = Dalronia.Publisher.Rendering.IProcessingContext;
	using IProcessor = Dalronia.Publisher.ITransformStep;
	using INamedItem = Dalronia.Publisher.INamed;
	using PageSet = Dalronia.Publisher.Layout.PageBuilder;
	using PageContext = Dalronia.Publisher.Layout.PropertyBinding;
	using StyledElement = Dalronia.Numbering.StyledElement;
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using ConverterContext = Dalronia.Components.ComponentGroup;
	using StyleSheet = Dalronia.Xml.Styles.StyleSheet;
	using AttributeKind = Dalronia.Xml.Attributes.AttributeKind;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	internal class DrawingMlConverter : IProcessor,INamedItem {
		private const string PresetShapesResource = "presetShapeDefinitions.xml";

		/// <summary>
		/// Converts a length counted in 360000ths of a centimetre into Scale units. The
		/// centimetre-to-Scale factor is divided by 360000, so 360000 input units equal one
		/// centimetre's worth of Scale.
		/// </summary>
		public static readonly double AngleScale = UnitMath.GetFactor(AttributeKind.Centimeter,AttributeKind.Scale) / 360000d;
		public static readonly double ArcScale = 2.9088820866572157e-07;

		private readonly ConverterContext context;
		private readonly Publisher.DocumentPublisher publisherContext;
		private readonly Dalronia.IO.FileProvider resolver;

		private readonly ElementDefinition[] attachments;

		/// <summary>
		/// Preset shape definitions keyed by the string value of their attribute 5695. Filled once
		/// in the constructor and handed by reference to each ShapeRenderer that Process creates.
		/// </summary>
		private readonly Dictionary<string, StyledElement> presetShapeNodes = new Dictionary<string, StyledElement>();
		private readonly TagMap<Tag, Tag> mappings = new TagMap<Tag, Tag>();

		public DrawingMlConverter(ConverterContext context, Publisher.DocumentPublisher publisherContext) {
			this.context = context;
			this.publisherContext = publisherContext;

			attachments = context.DrawingSchemas;

			resolver = publisherContext.InputOptions;

			var parser = new XmlTreeParser(context.PresetSchemas, publisherContext.NodeCache, new TagMap<Tag, Tag>());
			// The definitions come from a manifest resource of this assembly and are parsed with a
			// fresh, empty tag map rather than this converter's mappings.
			var presetShapes = parser.Parse(Dalronia.IO.DataSource.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(PresetShapesResource), PresetShapesResource, null, null, null, false, resolver),new Log());
			foreach (IXmlNode element in presetShapes.Element.Children) {
			
				// Dictionary.Add throws on a repeated key, so two definitions with the same name
				// stop construction. Children that are not StyledElement are stored as null by the
				// as cast.
				presetShapeNodes.Add(element.Attributes[5695].ToString(), element as StyledElement);
			}
		}

		#region IProcessor Members

		public string Name {
			get { return "DrawingML"; }
		}

		public bool CanExport {
			get { return false; }
		}

		public string[] Aliases {
			get { return null; }
		}

		public ChainedDictionary<Tag, Tag> TagMap2 {
			get { return mappings; }
		}

		public ElementDefinition[] Handlers {
			get { return attachments; }
		}

		/// <summary>
		/// The page is added as the first block before anything is drawn. When renderContext.Source
		/// is null, no shape is processed and the page set is returned without content.
		/// </summary>
		public PageSet Process(IXmlNode node, StyleSheet styleSheet, IRenderContext renderContext, Log log, BoundingBox bounds) {
			var dest = new PageSet(node.Content.Source);

			var page = new PageContext(dest, bounds);
			dest.Blocks.Add(page);

			var id = renderContext.Open(bounds, page);

			var sourceXML = (StyledElement)node;

			if (renderContext.Source != null) {

				// Either of two wrapper keys is accepted, and the first is tried first.
				var drawingElement = sourceXML.FindChildByKey(268438181) ?? sourceXML.FindChildByKey(268435618);

				var anchorEl = drawingElement != null ? drawingElement.FindChildByKey(268437376) : null;

				if (anchorEl != null) {

					// Width and height are read from the anchor and scaled by AngleScale, so
					// 3600000 becomes ten times the centimetre factor. Both attributes must be
					// present and be LengthAttribute, since the cast is unchecked.
					var w = ((LengthAttribute)anchorEl.Attributes.Get(1278)).GetLength(AttributeKind.None,null,null);
					w *= AngleScale;

					var h = ((LengthAttribute)anchorEl.Attributes.Get(1284)).GetLength(AttributeKind.None,null,null);
					h *= AngleScale;

					var bbox = new BoundingBox(0, 0, w, h);
					// The source bounds start at the origin and are set before any shape is
					// processed.
					renderContext.Source.Bounds = bbox;

					var graphicEl = drawingElement.FindChildByKey(620759355);

					if (graphicEl != null) {

						var shapeEl = graphicEl.FindChildByKey(620759356);

						if (shapeEl != null) {

							// The renderer runs only when both the graphic child and the shape
							// child exist; otherwise the bounds are set but nothing is drawn.
							var drawingML = new ShapeRenderer(renderContext, log, resolver, node.Content.Source, context)
								{NodeMap = presetShapeNodes};

							drawingML.Process(shapeEl);
						}
					}
				} else {

					// Without an anchor, the node itself counts as the picture only when its local
					// name code is 4023. Otherwise a shape found along the two-key path beneath it
					// can be used.
					var pictEl = sourceXML.Name.LocalName.Code == 4023 ? sourceXML : null;

					var vmlEl = sourceXML.SelectSingleNode(new int[] {620759355,620759356});

					if (pictEl != null || vmlEl != null) {

						// Here width and height are taken as plain numbers, without AngleScale.
						var width = ((NumberAttribute)sourceXML.Attributes[486545234]).Number;
						var height = ((NumberAttribute)sourceXML.Attributes[486541687]).Number;

						var bbox = new BoundingBox(0,0,width,height);
						renderContext.Source.Bounds = bbox;

						var drawingML = new ShapeRenderer(renderContext, log, resolver, node.Content.Source, context) {NodeMap = presetShapeNodes };
						// CurrentNode is the outer node. Process receives the nested shape if one
						// was found, and the node itself otherwise.
						drawingML.CurrentNode = sourceXML;
						drawingML.Process(vmlEl ?? pictEl);
					}
				}

				// If rendering left no default value on the first block, the page defaults to the
				// source bounds set above.
				if (dest.Blocks[0].DefaultValue == null) {
					page.DefaultValue = renderContext.Source.Bounds;
				}
			}

			renderContext.Close(id);
			return dest;
		}

		#endregion

		/// <summary>
		/// IsPassThrough is true unless the effect list contains at least one of the five token ids
		/// checked in the constructor.
		/// </summary>
		public class ImageEffects {
			private readonly StyledElement effectList;
			private ConverterContext context;
			private Dalronia.Numbering.ThemeColors themeColors;
			private readonly Dalronia.Layout.Formatting.ContentFormatter formatter;

			public bool IsPassThrough {
				get { return passThrough; }
			}
			private bool passThrough= true;

			public ImageEffects(StyledElement effectList, ConverterContext context, ContentFormatter formatter) {
				this.effectList = effectList;
				this.context = context;
				themeColors = formatter.Template;
				this.formatter = formatter;

				// Tokens other than these five, including 0x885 handled in Process, leave
				// IsPassThrough true.
				foreach (StyledElement effect in effectList.Children) {
					switch (effect.TokenId) {
						case 0x1D2:
						case 0x375:
						case 0x6BB:
						case 0x943:
						case 0xC74:
							passThrough = false;
							break;
					}
				}
			}

			public void Process(ref Image image) {

				// Every effect casts the image to Bitmap, so any other Image is first copied into
				// a new Bitmap and the original is disposed; the caller's reference is replaced
				// through ref. An empty list leaves the image as it is, apart from its Tag.
				if (effectList.Children.Count > 0 && !(image is Bitmap)) {
					var original = image;
					image = new Bitmap(image);
					original.Dispose();
				}

				image.Tag = this;

				// Effects run in list order and each writes back into the same bitmap, so each one
				// sees the output of the one before.
				foreach (StyledElement effect in effectList.Children) {

					switch (effect.TokenId) {
						case 0x6BB: {
								var gray = effect as StyledElement;
								var colors = new List<ColorValue>();
								foreach (StyledElement colorEl in gray.Children) {

									ColorValue color = formatter.GetColor(colorEl);

									if (color != null) {
										colors.Add(color);
									}
								}

								// The blend runs only when exactly two colours resolve. Components
								// in 0..1 are scaled to bytes and truncated, so 0.5 gives 127. The
								// second colour is passed to ColorRangeBlend first.
								if (colors.Count == 2) {

									var color1 = Color.FromArgb((int)(colors[0].Components[0] * 255d), (int)(colors[0].Components[1] * 255d), (int)(colors[0].Components[2] * 255d));
									var color2 = Color.FromArgb((int)(colors[1].Components[0] * 255d), (int)(colors[1].Components[1] * 255d), (int)(colors[1].Components[2] * 255d));

									new BitmapConverter().Process((Bitmap)image, (Bitmap)image, new ColorRangeBlend(color2, color1));
								}
							}
							break;
						case 0x943: {
								new BitmapConverter().Process((Bitmap)image, (Bitmap)image, new SimpleBlend());
							}
							break;
						case 0x1D2: {// amt
								var alphaModFixEl = effect as StyledElement;

								var amtAttr = alphaModFixEl.Attributes[5569];
								if (amtAttr != null && amtAttr.Type == -1) {

									// The amount is divided by 1000 with integer truncation, so
									// 50000 becomes 50. Values outside 0..100 skip the blend.
									var opacity = (int)((LengthAttribute)amtAttr).GetLength(AttributeKind.None,null,null) / 1000;

									if (opacity >= 0 && opacity <= 100) {

										new BitmapConverter().Process(
											(Bitmap)image, (Bitmap)image, new PercentBlend(opacity));
									}
								}
							}
							break;
						case 0xC74:
							var clrBarEl = effect as StyledElement;

							var hueAttr = clrBarEl.Attributes[631];
							if (hueAttr != null && hueAttr.Type == -1) {

								// Same scaling as above, but the accepted range is -100..100, so
								// -25000 gives -25.
								var lum = (int)((LengthAttribute)hueAttr).GetLength(AttributeKind.None,null,null) / 1000;

								if (lum >= -100 && lum <= 100) {

									new BitmapConverter().Process(
										(Bitmap)image, (Bitmap)image, new PercentAlphaBlend(lum));
								}
							}

							// The two attributes are checked independently, so either blend, both
							// or neither may run on the same image.
							var satAttr = clrBarEl.Attributes[1103];
							if (satAttr != null && satAttr.Type == -1) {

								var lum = (int)((LengthAttribute)satAttr).GetLength(AttributeKind.None,null,null) / 1000;

								if (lum >= -100 && lum <= 100) {
									new BitmapConverter().Process(
										(Bitmap)image, (Bitmap)image, new PercentOpacityBlend(lum));
								}

							}
							break;
						case 0x885: {

								ColorValue color1 = null;
								ColorValue color2 = null;

								foreach (StyledElement colorElement in effect.Children) {

									var index = colorElement.Name.Code;

									switch (index) {
										case 0x37B:

											foreach (StyledElement childElement in colorElement.Children) {

												// The first child that resolves to a colour wins:
												// the assignment inside the condition keeps it, and
												// the loop stops.
												if ((color1 = formatter.GetColor(childElement)) != null) break;
											}

											break;

										case 0x381:

											foreach (StyledElement childElement in colorElement.Children) {

												if ((color2 = formatter.GetColor(childElement)) != null) break;
											}

											break;
									}


								}

								// Both colours must resolve. Alpha is scaled to a byte in the same
								// way as the other components.
								if (color1 != null && color2 != null) {

									var c1 = Color.FromArgb((int)(color1.Alpha * 255d), (int)(color1.Components[0] * 255d), (int)(color1.Components[1] * 255d), (int)(color1.Components[2] * 255d));
									var c2 = Color.FromArgb((int)(color2.Alpha * 255d), (int)(color2.Components[0] * 255d), (int)(color2.Components[1] * 255d), (int)(color2.Components[2] * 255d));


									// TwoColorBlend writes into a 32bpp ARGB bitmap here. Such
									// images are blended in place. Any other format is drawn into
									// a new ARGB bitmap of the same size and resolution; the old
									// bitmap is then disposed and replaced through ref.
									if (image.PixelFormat == Format.Format32bppArgb) {
										new BitmapConverter().Process(
											(Bitmap)image, (Bitmap)image, new TwoColorBlend(c1, c2));

									} else {

										var bmp = (Bitmap)image;

										image = new Bitmap(bmp.Width, bmp.Height, Format.Format32bppArgb);

										((Bitmap)image).SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

										new BitmapConverter().Process(bmp, (Bitmap)image, new TwoColorBlend(c1, c2));

										bmp.Dispose();
									}
								}
							}
							break;
					}
				}
			}
		}
	}
}

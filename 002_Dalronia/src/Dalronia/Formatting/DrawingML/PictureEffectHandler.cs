/*
 * Draws an embedded picture from a drawing element into a page block and applies the picture's
 * effects to the image as it is loaded. Process descends from the drawing element through the
 * placement, extent, graphic data, picture and fill children to the blip. It resolves the blip's
 * relationship id to a package part and loads the part through the document resources with a
 * BitmapEffectApplier as image filter. The image is then fitted into the extent frame under a
 * saved, clipped graphics state.
 */
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Components;
using Dalronia.Formatting.Presets;
using Dalronia.Packaging;
using Dalronia.Document.Styling;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Publisher.Layout;
using Dalronia.Xml.Styles;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Imaging.Effects;
using Dalronia.IO;

namespace Dalronia.Formatting.DrawingML
{
	using PageBounds = Dalronia.BoundingBox;
	public class PictureEffectHandler : ITransformStep, INamed
	{
		private readonly ComponentGroup components;
		private readonly DocumentPublisher publisher;
		private readonly QualifiedName[] handledNames;
		private readonly ChainedDictionary<Tag, Tag> tagMap = new ChainedDictionary<Tag, Tag>();

		public PictureEffectHandler(ComponentGroup components, DocumentPublisher publisher)
		{
			this.components = components;
			this.publisher = publisher;
			handledNames = new[] { components.DrawingName };
		}

		/// <summary>
		/// Getst namespace name
		/// </summary>
		public string Name
		{
			get { return "DrawingML"; }
		}

		public bool CanExport
		{
			get { return false; }
		}

		public ChainedDictionary<Tag, Tag> TagMap2
		{
			get { return tagMap; }
		}

		public QualifiedName[] Handlers
		{
			get { return handledNames; }
		}

		/// <summary>
		/// Adds a PropertyBinding over the given bounds to a new PageBuilder and draws into
		/// context.Source when one is set. A missing child anywhere on the descent ends it early,
		/// leaving no picture and only the fallback default value.
		/// </summary>
		public PageBuilder Process(IXmlNode node, StyleSheet styleSheet,
																		 IProcessingContext context, Log log, PageBounds bounds)
		{
			var result = new PageBuilder(node.Content.Source);
			var binding = new PropertyBinding(result, bounds);
			result.Blocks.Add(binding);

			// The state returned here is passed to EndBlock, which runs whether or not a source
			// exists.
			int state = context.BeginBlock(bounds, binding);

			var element = (ElementNode)node;

			if (context.Source != null)
			{
				// Extent lengths are scaled by this factor over 360000; for example an extent of
				// 3600000 becomes 10 times the conversion factor.
				double emuScale = CssFunctions.GetConversionFactor(AttributeKind.Relative, AttributeKind.Absolute2)/360000.0;

				// An inline placement child is preferred; the anchor child is tried only when
				// there is no inline child.
				ElementNode placement = element.FindChild(components.InlineName) ?? element.FindChild(components.AnchorName);
				if (placement != null)
				{
					ElementNode current;
					if ((current = placement.FindChild(components.ExtentName)) != null)
					{
						var width = ((LengthAttribute)current.Attributes.Get(components.ExtentWidth)).GetLength(AttributeKind.None);
						width *= emuScale;
						var height = ((LengthAttribute)current.Attributes.Get(components.ExtentHeight)).GetLength(AttributeKind.None);
						height *= emuScale;

						var frame = new PageBounds(0, 0, width, height);
						// The frame becomes the source's default value, which the fallback at the
						// end can copy into the binding.
						context.Source.DefaultValue = frame;

						if ((current = placement.FindChild(components.GraphicName)) != null)
						{
							ElementNode graphicData;
							if ((graphicData = current.FindChild(components.GraphicDataName)) != null)
							{
								// Without a direct picture child, the picture is sought under the
								// alternate element's child; each step passes null along, so any
								// gap leaves current null.
								if ((current = graphicData.FindChild(components.PictureName)) == null)
								{
									current = graphicData.FindChild(components.AlternateName);
									current = current != null ? current.FindChild(components.AlternateChildName) : current;
									current = current != null ? current.FindChild(components.AlternatePictureName) : current;
								}
								if (current != null)
									current = current.FindChild(components.BlipFillName) ?? current.FindChild(components.DrawingBlipFillName);
								if (current != null)
								{
									if ((current = current.FindChild(components.BlipName)) != null)
									{
										var relationshipId = current.Attributes.Get(components.EmbedAttribute) != null ? current.Attributes.Get(components.EmbedAttribute).ToString() : null;
										if (relationshipId != null)
										{
											PackagePart part = null;
											Stream partStream = null;
											// The content annotation is cast to PackagePart, and
											// the target part is fetched only when a relationship
											// with this id exists.
											if (node.Content.Annotation != null && ((PackagePart) node.Content.Annotation).Relationships[relationshipId] != null)
												part = ((PackagePart) node.Content.Annotation).Relationships[relationshipId].GetTargetPart();
											if (part != null)
												partStream = part.ContentStream;
											DataSource dataSource = null;
											if (partStream != null)
												dataSource = DataSource.Create(partStream, part.Uri.AbsoluteUri, part.Type.MediaType, null, relationshipId, false, publisher.InputOptions);
											if (dataSource != null)
											{
												var applier = new BitmapEffectApplier(current, components, context.Parent as ReportFormatter);
												// The filter is set before LoadImage is called, so
												// it is in place for that load.
												dataSource.ImageFilter = applier.Process;
												var image = context.Source.Document.Resources.LoadImage(dataSource, log, null);

												// The part gets its content stream back from
												// dataSource.TakeStream, and OwnsStream is cleared
												// so the data source is not left marked as its
												// owner.
												part.ContentStream = dataSource.TakeStream();
												dataSource.OwnsStream = false;

												// The first block's default value serves as the
												// image bounds, and CreateFit builds the matrix that
												// maps those bounds onto the frame.
												var imageBounds = image.Blocks[0].DefaultValue;
												var matrix = Matrix2.CreateFit(imageBounds, frame);
												// The clip, includes and transform below are undone
												// by RestoreState with this saved state.
												int savedState = context.Source.SaveState();
												Dalronia.Drawing.Graphics.ClipPath<double> clip = new Dalronia.Drawing.Graphics.ClipPath<double>();
												clip.AddRectangle(frame.Left, frame.Bottom, frame.Right,
												                                                         frame.Top);
												// The frame corners are included before the
												// transform, so they stay in frame coordinates
												// rather than fitted image coordinates.
												context.Source.Include(frame.Left, frame.Top, 0);
												context.Source.Include(frame.Right, frame.Bottom, 0);
												context.Source.IntersectClip(clip);
												context.Source.Transform(matrix);
												context.Source.DrawContent(image.Blocks[0].Source, image.Blocks[0].DefaultValue);
												context.Source.RestoreState(savedState);
											}
										}
									}
								}
							}
						}
					}
				}
				// When the first block has no default value, the binding takes the source's
				// default, which is the frame if an extent was read.
				if (result.Blocks[0].DefaultValue == null)
					binding.DefaultValue = context.Source.DefaultValue;
			}
			context.EndBlock(state);

			return result;
		}


		/// <summary>
		/// Applies each effect child of one blip element, in document order, to a System.Drawing
		/// image; every effect works on the same bitmap except duotone on a non-ARGB image.
		/// </summary>
		class BitmapEffectApplier
		{
			public BitmapEffectApplier(ElementNode element, ComponentGroup components, ReportFormatter formatter)
			{
				this.element = element;
				this.components = components;
				theme = formatter.styleResolver.Theme;
				this.formatter = formatter;
			}

			/// <summary>
			/// The image comes by reference so a conversion can replace it; each replaced image is
			/// disposed here, and the caller gets the final bitmap.
			/// </summary>
			public void Process(ref System.Drawing.Image image)
			{
				// Effects cast the image to Bitmap, so any other Image type is first copied into a
				// new Bitmap; with no children the image is left unchanged.
				if (element.Children.Count > 0 && !(image is Bitmap))
				{
					var original = image;
					image = new Bitmap(image);
					original.Dispose();
				}

				foreach (ElementNode effect in element.Children)
				{
					switch (effect.NameId)
					{
						// Collects the children that parse as colors; the effect runs only when
						// exactly two parse, and the second color is passed first. Alpha is
						// ignored and each component is multiplied by 255 and truncated, so 0.5
						// gives 127.
						case 3602:
							var colors = new List<ColorValue>();
							foreach (ElementNode colorNode in effect.Children)
							{
								var color = formatter.ParseColor(colorNode);
								if (color != null)
									colors.Add(color);
							}
							if (colors.Count == 2)
							{
								var firstColor = Color.FromArgb((int)(colors[0].Components[0]*255.0),
									(int)(colors[0].Components[1]*255.0), (int)(colors[0].Components[2]*255.0));
								var secondColor = Color.FromArgb((int)(colors[1].Components[0]*255.0),
									(int)(colors[1].Components[1]*255.0), (int)(colors[1].Components[2]*255.0));
								new BitmapPixelConverter().Process((Bitmap)image, (Bitmap)image, new TwoToneEffect(secondColor, firstColor));
							}
							break;
						case 3675:
							new BitmapPixelConverter().Process((Bitmap)image, (Bitmap)image, new GrayscaleEffect());
							break;
						case 3462:
							// Runs only when the attribute is a length; the int cast happens
							// before dividing by 1000, so 50000 gives level 50 and so does 50999.
							// Levels outside 0 to 100 are skipped.
							var threshold = components.ThresholdAttribute.GetAttribute(effect);
							if (threshold != null && threshold.Type == TypeResult.Length)
							{
								var level = (int)((LengthAttribute)threshold).GetLength(AttributeKind.None)/1000;
								if (level >= 0 && level <= 100)
									new BitmapPixelConverter().Process((Bitmap)image, (Bitmap)image, new ThresholdEffect(level));
							}
							break;
						case 3745:
							// Brightness and contrast come from the same effect element and are
							// applied independently, brightness first; each uses the same
							// divide-by-1000 rule and is skipped outside -100 to 100, e.g. -25000
							// gives -25.
							var adjustment = components.BrightnessAttribute.GetAttribute(effect);
							if (adjustment != null && adjustment.Type == TypeResult.Length)
							{
								var brightness = (int)((LengthAttribute)adjustment).GetLength(AttributeKind.None)/1000;
								if (brightness >= -100 && brightness <= 100)
									new BitmapPixelConverter().Process((Bitmap)image, (Bitmap)image, new PercentEffect(brightness));
							}
							adjustment = components.ContrastAttribute.GetAttribute(effect);
							if (adjustment != null && adjustment.Type == TypeResult.Length)
							{
								var contrast = (int)((LengthAttribute)adjustment).GetLength(AttributeKind.None)/1000;
								if (contrast >= -100 && contrast <= 100)
									new BitmapPixelConverter().Process((Bitmap)image, (Bitmap)image, new ContrastEffect(contrast));
							}
							break;
						case 3513:
							// Takes the first child of the from part and of the to part that
							// parses as a color, keeping alpha; the inner break only leaves the
							// child loop. The effect runs only if both colors are found.
							ColorValue clrFrom = null;
							ColorValue clrTo = null;
							foreach (ElementNode part in effect.Children)
							{
								switch (part.Name.Id)
								{
									case 3514:
										foreach (ElementNode fromNode in part.Children)
										{
											if ((clrFrom = formatter.ParseColor(fromNode)) != null)
												break;
										}
										break;
									case 3516:
										foreach (ElementNode toNode in part.Children)
										{
											if ((clrTo = formatter.ParseColor(toNode)) != null)
												break;
										}
										break;
								}
							}
							
							if (clrFrom != null && clrTo != null)
							{
								var fromColor = Color.FromArgb((int)(clrFrom.Alpha*255.0),
									(int)(clrFrom.Components[0]*255.0), (int)(clrFrom.Components[1]*255.0),
									(int)(clrFrom.Components[2]*255.0));
								var toColor = Color.FromArgb((int)(clrTo.Alpha*255.0),
									(int)(clrTo.Components[0]*255.0), (int)(clrTo.Components[1]*255.0),
									(int)(clrTo.Components[2]*255.0));

								// A 32bpp ARGB bitmap is changed in place; any other format is
								// converted into a new ARGB bitmap of the same size and
								// resolution, the old one is disposed and the ref parameter then
								// refers to the new one.
								if (image.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
									new BitmapPixelConverter().Process((Bitmap)image, (Bitmap)image, new DuotoneEffect(fromColor, toColor));
								else
								{
									var source = (Bitmap)image;
									image = new Bitmap(source.Width, source.Height,
										System.Drawing.Imaging.PixelFormat.Format32bppArgb);
									((Bitmap)image).SetResolution(source.HorizontalResolution,
										source.VerticalResolution);
									new BitmapPixelConverter().Process(source, (Bitmap)image, new DuotoneEffect(fromColor, toColor));
									source.Dispose();
								}
							}
							break;
					}
				}
			}

			private ElementNode element;
			private ComponentGroup components;
			private ThemeData theme;
			private ReportFormatter formatter;
		}
	}
}

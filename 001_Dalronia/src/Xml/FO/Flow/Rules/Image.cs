/*
 * Lays out and paints one graphic as a single area in the formatting tree. The graphic is either
 * an external graphic loaded from its src attribute or an embedded image element. Construction
 * resolves the image and calls Init to build the placement and edge helpers. Format runs
 * GetDefaultSize, which turns the size, range, content-size and scaling attributes and the image's
 * intrinsic bounds into resolved dimensions, and then arranges the placement from them. Format
 * also fixes ImageOffset, which Layout, Process, ToOuter, ToInner and ApplyDecorations read, and
 * Align stores currentAlignment for Process and GetLines.
 */
using DebugArea = Dalronia.Xml.FO.Debug.Painting.DebugEntry;
using PropertyAttribute = Dalronia.Xml.FO.IAttributeValue;
using RgbColor = Dalronia.Drawing.Colors.RgbColor;
using ImageMarker = Dalronia.Xml.INamedAttribute;
using ISplittableArea = Dalronia.Xml.FO.Flow.Iterators.AreaBase;
using IArea = Dalronia.Xml.FO.Flow.Iterators.AlignmentContext;
using Area = Dalronia.Xml.PropertyName;
using System;
using System.Collections;
using Dalronia.Core;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Document.Rendering.Images;
using Dalronia.Drawing.Fonts;
using Dalronia.Unicode;
using Dalronia.Xml.FO.Attributes;
using Dalronia.Xml.FO.Borders;
using Dalronia.Xml.FO.Core.Formatting.Backgrounds;
using Dalronia.Xml.FO.Core.PageMasters;
using Dalronia.Xml.FO.Debug.Painting;
using Dalronia.Xml.FO.Flow.Iterators;
using Dalronia.Xml.FO.Formatting;
using Dalronia.Xml.FO.Formatting.Elements;
using Dalronia.Xml.ElementTree;

namespace Dalronia.Xml.FO.Flow.Rules
{
    using Alignment = Dalronia.Xml.FO.Flow.Iterators.Alignment;
	/// <summary>
	/// This class represents FO Image class.
	/// </summary>	
	internal class Image : FormattingObject, ISplittableArea, IArea
	{
		/// <summary>
		/// Breaker taken from the layout context on each Format call and exposed through Shaper; it
		/// stays null until Format has run.
		/// </summary>
		private TextShaper textShaper;
		/// <summary>
		/// Contains image object to paint.
		/// </summary>
		protected Dalronia.Drawing.Document.Image ImageSource;

		/// <summary>
		/// Contains parent FO node.
		/// </summary>
		protected IArea ParentNode;

		/// <summary>
		/// Copied from the parent's block progression in both constructors; it decides whether the
		/// inline and block axes trade places when sizes are resolved.
		/// </summary>
		protected Orientation BlockProgressionMode;

		/// <summary>
		/// Edge helper built in Init; its start and end space feed the space specifiers in Format,
		/// Layout and ApplyDecorations.
		/// </summary>
		protected BoxEdges ImageContext;

		/// <summary>
		/// Placement created in Init and arranged in Format; its outer, final, border and padded
		/// areas drive rendering, alignment and borders.
		/// </summary>
		protected Placement ImageAreaHolder;

		protected BlockProperties ImageLayoutState;

		/// <summary>
		/// Contains atributes of the current FO element.
		/// </summary>
		protected FoElement ImageElement;

		/// <summary>
		/// Reported as the clip range; Init creates it with NaN for both extents because no size is
		/// known then.
		/// </summary>
		protected FlowBox ImageContentArea;

		/// <summary>
		/// Start offset set by Format from the combined leading space, and also writable through
		/// the splittable Offset property; the render position, coordinate shifts and decoration
		/// tracks all add it.
		/// </summary>
		protected double ImageOffset;

		/// <summary>
		/// Set by GetDefaultSize; its Optimum is the first size passed to FlowBox.Create in Format,
		/// and which axis it holds depends on the progression mode.
		/// </summary>
		protected LengthSpec ConstraintsMinimum;

		/// <summary>
		/// Counterpart of ConstraintsMinimum; its Optimum is the last size passed to FlowBox.Create
		/// in Format.
		/// </summary>
		protected LengthSpec ConstraintsMaximum;

		/// <summary>
		/// Scale factor times intrinsic size along the main axis; ContentArea places the painted
		/// image with it.
		/// </summary>
		protected double ResolvedHeight;

		/// <summary>
		/// Cross-axis counterpart of ResolvedHeight, read by the display-align cases in
		/// ContentArea.
		/// </summary>
		protected double ResolvedWidth;

		/// <summary>
		/// Intrinsic image size, with axes swapped when the progression is not vertical, floored at
		/// 0.001.
		/// </summary>
		protected double ScaledHeight;

		protected double ScaledWidth;

		/// <summary>
		/// End-edge space cached from ImageContext in Init and reused for the trailing space in
		/// Format and Layout.
		/// </summary>
		private FuzzyNumber endBorderWidth;

		/// <summary>
		/// Set by Align; Process, GetLines, SetIndents and Justify read it, so the render offset
		/// depends on Align having run.
		/// </summary>
		private Alignment currentAlignment;

		/// <summary>
		/// Saving all values in property.
		/// </summary>
		/// <param name="parent">Parent node.</param>
		/// <param name="element">Attributes of the current FO element.</param>
		/// <param name="renderer">Document renderer of this FO element.</param>
		/// <param name="image">Image from FO section of document</param>
		public Image(IArea parent, FoElement element, FoDocumentRenderer renderer, Dalronia.Drawing.Document.Image image)
		{
			ParentNode = parent;
			ImageElement = element;
			ImageLayoutState = new BlockProperties(this, renderer);
			ImageSource = image;
			// BlockProgressionMode must be set before Init, which passes it to FlowBox.Create.
			BlockProgressionMode = ParentNode.BlockProgression;
			Init();
		}

		/// <summary>
		/// Saving all values in property.
		/// </summary>
		/// <param name="parent">Parent node.</param>
		/// <param name="element">Attributes of the current FO element.</param>
		/// <param name="renderer">Document renderer of this FO element.</param>
		public Image(IArea parent, FoElement element, FoDocumentRenderer renderer)
		{
			ParentNode = parent;
			ImageElement = element;
			ImageLayoutState = new BlockProperties(this, renderer);
			// A new element built from this one's name and the element itself; it receives an
			// explicit point font size below and becomes the owner of the image source.
			FoElement fontElement = new FoElement(ImageElement.Name, ImageElement, null, null);
			if (fontElement.Attributes == null)
			{
				fontElement.Attributes = new AttributeCollection2(XslFoSchema.AttributeTable);
			}
			// The font size is resolved through this element from the configured default, then
			// through the new element, and stored as a point length on it.
			fontElement.Attributes[XslFoSchema.FontSize] = new LengthValue(fontElement.ComputeFontSize(ImageElement.ComputeFontSize(ImageLayoutState.Configuration.Fonts.FontSize)), LengthValue.LengthUnit.Point);
			Source source = null;
			// External graphics read the source from the src attribute and end with null when it
			// is absent or of another attribute type; any other element is cast to the image
			// element type and its Source read directly.
			if (ImageElement.Name == XslFoSchema.ExternalGraphicElement)
			{
				UrlSourceAttribute src = ImageElement[XslFoSchema.SrcAttribute] as UrlSourceAttribute;
				if (src != null)
				{
					source = src.Source;
				}
			}
			else
			{
				source = ((Dalronia.Xml.FO.Formatting.Elements.ImageElement)ImageElement).Source;
			}
			// With no source a CrossMarkImage is used, so the sizing and painting steps that index
			// the image have one to work with.
			if (source != null)
			{
				source.Owner = fontElement;
				ImageSource = ImageLayoutState.Context.Resources.GetImage(source, ImageLayoutState.Context.Document);
			}
			else
			{
				ImageSource = new CrossMarkImage(ImageLayoutState.Context.Document, null);
			}
			BlockProgressionMode = ParentNode.BlockProgression;
			Init();
		}

		/// <summary>
		/// Creates the image for the FO element.
		/// </summary>
		/// <param name="element">Image FO element</param>
		/// <param name="parent">Parent node </param>
		/// <param name="state">Layout state</param>
		/// <returns>the formatting object corresponding to declaration of the FO element</returns>
		public static IArea CreateImage(FoElement element, IArea parent, LayoutState state)
		{
			// Factory that takes the renderer from the layout state and goes through the
			// constructor that resolves the image from the element.
			return new Image(parent, element, state.State);
		}

		/// <summary>
		/// Init image.
		/// Method is called from this class constructor
		/// </summary>
		protected virtual void Init()
		{
			// Each helper reads ImageElement, so both constructors assign it before calling Init.
			ImageAreaHolder = Placement.Create(this, ImageElement);
			ImageContext = new BoxEdges(this, ImageElement);
			endBorderWidth = ImageContext.End.Space;
			ImageContentArea = FlowBox.Create(BlockProgressionMode, 0, double.NaN, 0, double.NaN);
		}

		/// <summary>
		/// The image resolved at construction.
		/// </summary>
		public Dalronia.Drawing.Document.Image Picture
		{
			get => ImageSource;
		}

		public FlowBox ContentArea
		{
			get
			{
				// Places the painted image inside the outer area: the main axis follows the
				// text-align code mapped for the progression and page parity, the cross axis
				// follows the display-align type. PaintBackground passes the result to the image's
				// Paint call.
				FlowBox used = FlowBox.Create(BlockProgressionMode);
				int Align = AlignmentParser2.MapAlignmentCode(ImageElement[XslFoSchema.TextAlign], BlockProgressionMode, ImageLayoutState.Context.IsOddPage);
				switch (Align)
				{
					// Case 4 keeps both main edges of the outer area unchanged.
					case 4:
						{
							used.Start = ImageAreaHolder.OuterArea.Start;
							used.End = ImageAreaHolder.OuterArea.End;
							break;
						}
					// Case 1 and the default keep the start edge and set the end to ResolvedHeight
					// minus that start.
					case 1:
						{
							used.Start = ImageAreaHolder.OuterArea.Start;
							used.End = ResolvedHeight - ImageAreaHolder.OuterArea.Start;
							break;
						}
					// Case 3 mirrors case 1 from the end edge.
					case 3:
						{
							used.End = ImageAreaHolder.OuterArea.End;
							used.Start = ResolvedHeight - ImageAreaHolder.OuterArea.End;
							break;
						}
					case 2:
						{
							// Both edges shift by half the gap between ResolvedHeight and the
							// outer main extent; ResolvedHeight 120 and extent 100 add 10 to start
							// and end.
							used.Start = ImageAreaHolder.OuterArea.Start + 0.5 * (ResolvedHeight - ImageAreaHolder.OuterArea.MainExtent);
							used.End = ImageAreaHolder.OuterArea.End + 0.5 * (ResolvedHeight - ImageAreaHolder.OuterArea.MainExtent);
							break;
						}
					default:
						{
							used.Start = ImageAreaHolder.OuterArea.Start;
							used.End = ResolvedHeight - ImageAreaHolder.OuterArea.Start;
							break;
						}
				}
				// The cross axis follows the same pattern with ResolvedWidth; every case derives
				// one cross edge from the other so CrossStart plus CrossEnd equals ResolvedWidth.
				switch (ImageElement[XslFoSchema.DisplayAlignAttribute].Type)
				{
					case 2:
						{
							used.CrossStart = ImageAreaHolder.OuterArea.CrossStart;
							used.CrossEnd = ResolvedWidth - used.CrossStart;
							break;
						}
					case 4:
						{
							used.CrossEnd = ImageAreaHolder.OuterArea.CrossEnd;
							used.CrossStart = ResolvedWidth - used.CrossEnd;
							break;
						}
					case 3:
						{
							// Example: ResolvedWidth 80, CrossExtent 60 and outer CrossStart 5
							// give CrossStart 15 and CrossEnd 65.
							used.CrossStart = ImageAreaHolder.OuterArea.CrossStart + 0.5 * (ResolvedWidth - ImageAreaHolder.OuterArea.CrossExtent);
							used.CrossEnd = ResolvedWidth - used.CrossStart;
							break;
						}
					default:
						{
							used.CrossStart = ImageAreaHolder.OuterArea.CrossStart;
							used.CrossEnd = ResolvedWidth - used.CrossStart;
							break;
						}
				}
				return used;
			}
		}

		/// <summary>
		/// Resolves the scaled size and the constraint specs Format arranges with; position and
		/// blockPosition are the parent dimension and region cross dimension from Format and serve
		/// as length bases. Attribute ranges are collected, checked, turned into scale ranges,
		/// optionally unified and resolved to optimums. With no attributes, or a range that fails
		/// its check, the intrinsic size is used instead.
		/// </summary>
		private void GetDefaultSize(double position, double blockPosition)
		{
			IAttributeCollection group = ImageElement.Attributes;
			// The body runs at most once: every path through it ends in a return or a break, and a
			// break falls through to the intrinsic-size fallback below.
			while (group != null)
			{
				double value;
				// Each range starts unbounded with an unknown optimum; only lengths that resolve
				// to a number overwrite a component.
				LengthSpec m_i = new LengthSpec(double.NegativeInfinity, double.NaN, double.PositiveInfinity);
				LengthRangeAttribute contentWidth = (ImageElement[XslFoSchema.InlineProgressionDimensionAttribute] as LengthRangeAttribute);
				if (contentWidth != null)
				{
					if (contentWidth.Minimum != null)
					{
						LengthValue lengthRange = contentWidth.Minimum.ToLength(ImageLayoutState, position);
						if (!double.IsNaN(value = lengthRange.GetPoints()))
						{
							m_i.Minimum = value;
						}
					}
					if (contentWidth.Optimum != null)
					{
						LengthValue lengthRange = contentWidth.Optimum.ToLength(ImageLayoutState, position);
						if (!double.IsNaN(value = lengthRange.GetPoints()))
						{
							m_i.Optimum = value;
						}
					}
					if (contentWidth.Maximum != null)
					{
						LengthValue lengthRange = contentWidth.Maximum.ToLength(ImageLayoutState, position);
						if (!double.IsNaN(value = lengthRange.GetPoints()))
						{
							m_i.Maximum = value;
						}
					}
				}
				LengthSpec m_b = new LengthSpec(double.NegativeInfinity, double.NaN, double.PositiveInfinity);
				LengthRangeAttribute contentHeight = (ImageElement[XslFoSchema.BlockProgressionDimensionAttribute] as LengthRangeAttribute);
				if (contentHeight != null)
				{
					if (contentHeight.Minimum != null)
					{
						LengthValue lengthRange = contentHeight.Minimum.ToLength(ImageLayoutState, blockPosition);
						if (!double.IsNaN(value = lengthRange.GetPoints()))
						{
							m_b.Minimum = value;
						}
					}
					if (contentHeight.Optimum != null)
					{
						LengthValue lengthRange = contentHeight.Optimum.ToLength(ImageLayoutState, blockPosition);
						if (!double.IsNaN(value = lengthRange.GetPoints()))
						{
							m_b.Optimum = value;
						}
					}
					if (contentHeight.Maximum != null)
					{
						LengthValue lengthRange = contentHeight.Maximum.ToLength(ImageLayoutState, blockPosition);
						if (!double.IsNaN(value = lengthRange.GetPoints()))
						{
							m_b.Maximum = value;
						}
					}
				}
				LengthSpec ipd;
				LengthSpec bpd;
				double inlinePosition;
				double blockPos;
				// In vertical mode m_b becomes ipd and m_i becomes bpd with the two bases passed
				// on unchanged; otherwise the pairing is direct and the bases trade places.
				if (BlockProgressionMode.IsVertical)
				{
					ipd = m_b;
					bpd = m_i;
					inlinePosition = position;
					blockPos = blockPosition;
				}
				else
				{
					ipd = m_i;
					bpd = m_b;
					blockPos = position;
					inlinePosition = blockPosition;
				}
				// min-width and max-width only tighten ipd, taking the larger minimum and the
				// smaller maximum; a range minimum of 50 with min-width 80 gives 80.
				PropertyAttribute minimum = ImageElement[XslFoSchema.MinWidthAttribute];
				if (minimum != null)
				{
					LengthValue length = minimum.ToLength(ImageLayoutState, blockPos);
					if (!double.IsNaN(value = length.GetPoints()))
					{
						ipd.Minimum = Math.Max(ipd.Minimum, value);
					}
				}

				PropertyAttribute width = ImageElement[XslFoSchema.Width];
				// Width of type 1 is skipped; a numeric width of any other type becomes the
				// optimum unless the dimension attribute already set one, in which case it is
				// dropped with a warning.
				if (width.Type != 1)
				{
					LengthValue length = width.ToLength(ImageLayoutState, blockPos);
					if (!double.IsNaN(value = length.GetPoints()))
					{
						if (!double.IsNaN(ipd.Optimum))
						{
							ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Both width and " + (BlockProgressionMode.IsVertical ? "block" : "inline")
								+ "-progression-dimension.optimum specify same image dimension - discarding width value.", "FO", ErrorLocation.Create(ImageElement)));
						}
						else
						{
							LengthValue length0 = width.ToLength(ImageLayoutState, blockPos);
							ipd.Optimum = length0.GetPoints();
						}
					}
				}

				PropertyAttribute maximum = ImageElement[XslFoSchema.MaxWidthAttribute];
				if (maximum != null)
				{
					LengthValue length = maximum.ToLength(ImageLayoutState, blockPos);
					if (!double.IsNaN(value = length.GetPoints()))
					{
						ipd.Maximum = Math.Min(ipd.Maximum, value);
					}
				}

				PropertyAttribute minimum0 = ImageElement[XslFoSchema.MinHeightAttribute];
				if (minimum0 != null)
				{
					LengthValue length = minimum0.ToLength(ImageLayoutState, inlinePosition);
					if (!double.IsNaN(value = length.GetPoints()))
					{
						bpd.Minimum = Math.Max(bpd.Minimum, value);
					}
				}

				PropertyAttribute height = ImageElement[XslFoSchema.Height];
				if (height.Type != 1)
				{
					LengthValue length = height.ToLength(ImageLayoutState, inlinePosition);
					if (!double.IsNaN(value = length.GetPoints()))
					{
						if (!double.IsNaN(bpd.Optimum))
						{
							ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Both height and " + (BlockProgressionMode.IsVertical ? "inline" : "block") +
									"-progression-dimension.optimum specify same image dimension - discarding height value.", "FO", ErrorLocation.Create(ImageElement)));

						}
						else
						{
							LengthValue length0 = height.ToLength(ImageLayoutState, inlinePosition);
							bpd.Optimum = length0.GetPoints();
						}
					}
				}

				PropertyAttribute maximum0 = ImageElement[XslFoSchema.MaxHeightAttribute];
				if (maximum0 != null)
				{
					LengthValue length = maximum0.ToLength(ImageLayoutState, inlinePosition);
					if (!double.IsNaN(value = length.GetPoints()))
					{
						bpd.Maximum = Math.Min(bpd.Maximum, value);
					}
				}

				//Check and correction of width and height component
				if (!CheckAndCorrectComponent(ref ipd, "width"))
				{
					break;
				}
				if (!CheckAndCorrectComponent(ref bpd, "height"))
				{
					break;
				}

				//Scaling region
				LengthSpec si = new LengthSpec(0.000001, double.NaN, 1000000);

				//Get scaling
				PropertyAttribute scaling = ImageElement[XslFoSchema.ContentWidthAttribute];
				// Intrinsic width of the first image frame, floored at 0.001 so the divisions
				// below never divide by zero.
				double defaultWidth = Math.Max(ImageSource[0].Bounds.Width, 0.001);
				bool fitWidth = false;
				// Type 1 fixes a unit scale, types 2 to 4 fit to ipd with 3 capping and 4 flooring
				// the scale at 1, and any other type is a length over the intrinsic width: 50pt on
				// a 100pt image fixes the scale at exactly 0.5.
				switch (scaling.Type)
				{
					case 1:
						{
							si.Optimum = 1;
						}
						break;
					case 3:
						{
							si.Maximum = 1;
							fitWidth = true;
						}
						break;
					case 4:
						{
							si.Minimum = 1;
							fitWidth = true;
						}
						break;
					case 2:
						{
							fitWidth = true;
						}
						break;
					default:
						{
							LengthValue length = scaling.ToLength(ImageLayoutState, defaultWidth);
							value = length.GetPoints();
							if (double.IsNaN(value))
							{
								si.Optimum = 1;
							}
							else
							{
								si.Maximum = si.Optimum = si.Minimum = value / defaultWidth;
							}
						}
						break;
				}
				// A known ipd optimum gives the scale directly, clamped into range: 200 on a 100pt
				// image gives 2, cut to 1 under the cap. Otherwise ipd's range becomes a scale
				// range and is intersected, and an empty intersection only warns.
				if (fitWidth)
				{
					//Get scaling from ipd
					if (!double.IsNaN(ipd.Optimum))
					{
						si.Optimum = ipd.Optimum / defaultWidth;
						if (si.Optimum < si.Minimum)
						{
							si.Optimum = si.Minimum;
						}
						if (si.Optimum > si.Maximum)
						{
							si.Optimum = si.Maximum;
						}
					}
					else
					{
						double scale1 = Math.Max(si.Minimum, ipd.Minimum / defaultWidth);
						double scale2 = Math.Min(si.Maximum, ipd.Maximum / defaultWidth);
						if (scale1 > scale2)
						{
							ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Invalid width scaling options.", "FO", ErrorLocation.Create(ImageElement)));
						}
						else
						{
							si.Minimum = scale1;
							si.Maximum = scale2;
						}
					}
				}

				//Get scaling
				LengthSpec sb = new LengthSpec(0.000001, double.NaN, 1000000);
				scaling = ImageElement[XslFoSchema.ContentHeightAttribute];
				// Same procedure along the height, using the intrinsic height and bpd.
				double defaultHeight = Math.Max(ImageSource[0].Bounds.Height, 0.001);
				bool fitHeight = false;
				switch (scaling.Type)
				{
					case 1:
						{
							sb.Optimum = 1;
						}
						break;
					case 3:
						{
							sb.Maximum = 1;
							fitHeight = true;
						}
						break;
					case 4:
						{
							sb.Minimum = 1;
							fitHeight = true;
						}
						break;
					case 2:
						{
							fitHeight = true;
						}
						break;
					default:
						{
							LengthValue length = scaling.ToLength(ImageLayoutState, defaultHeight);
							value = length.GetPoints();
							if (double.IsNaN(value))
							{
								sb.Optimum = 1;
							}
							else
							{
								sb.Maximum = sb.Optimum = sb.Minimum = value / defaultHeight;
							}
						}
						break;
				}
				if (fitHeight)
				{
					//Get scaling from bpd
					if (!double.IsNaN(bpd.Optimum))
					{
						sb.Optimum = bpd.Optimum / defaultHeight;
						if (sb.Optimum > sb.Maximum)
						{
							sb.Optimum = sb.Maximum;
						}
						if (sb.Optimum < sb.Minimum)
						{
							sb.Optimum = sb.Minimum;
						}
					}
					else
					{
						double scale1 = Math.Max(sb.Minimum, bpd.Minimum / defaultHeight);
						double scale2 = Math.Min(sb.Maximum, bpd.Maximum / defaultHeight);
						if (scale1 > scale2)
						{
							ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Invalid height scaling options.", "FO", ErrorLocation.Create(ImageElement)));
						}
						else
						{
							sb.Minimum = scale1;
							sb.Maximum = scale2;
						}
					}
				}

				PropertyAttribute scaling0 = ImageElement[XslFoSchema.ScalingAttribute];
				bool UniformScalingIsApplicable = false;
				// With type 1 both scale ranges are intersected and known optimums take the
				// smaller: si 0.5..2 at 1.5 with sb at 0.8 gives a shared range 0.5..2 and optimum
				// 0.8. A disjoint pair only warns and leaves both independent.
				switch (scaling0.Type)
				{
					case 1:
						{
							if (Math.Max(si.Minimum, sb.Minimum) > Math.Min(si.Maximum, sb.Maximum))
							{
								ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Can not apply uniform scaling", "FO", ErrorLocation.Create(ImageElement)));
							}
							else
							{
								si.Minimum = sb.Minimum = Math.Max(si.Minimum, sb.Minimum);
								si.Maximum = sb.Maximum = Math.Min(si.Maximum, sb.Maximum);
								if (!double.IsNaN(si.Optimum) && !double.IsNaN(sb.Optimum))
								{
									si.Optimum = sb.Optimum = Math.Min(si.Optimum, sb.Optimum);
								}
								UniformScalingIsApplicable = true;
							}
						}
						break;
				}

				// Missing optimums are filled in order: width scale, height scale, then the two
				// lengths, each clamped into its range; under uniform scaling each scale borrows
				// the other's optimum, otherwise both default to 1.
				if (double.IsNaN(si.Optimum))
				{
					si.Optimum = Math.Min(Math.Max(((UniformScalingIsApplicable && !double.IsNaN(sb.Optimum)) ? (sb.Optimum) : 1), si.Minimum), si.Maximum);
				}
				if (double.IsNaN(sb.Optimum))
				{
					sb.Optimum = Math.Min(Math.Max((UniformScalingIsApplicable ? si.Optimum : 1), sb.Minimum), sb.Maximum);
				}
				if (double.IsNaN(ipd.Optimum))
				{
					ipd.Optimum = Math.Min(Math.Max(si.Optimum * defaultWidth, ipd.Minimum), ipd.Maximum);
				}
				if (double.IsNaN(bpd.Optimum))
				{
					bpd.Optimum = Math.Min(Math.Max(sb.Optimum * defaultHeight, bpd.Minimum), bpd.Maximum);
				}
				// In vertical mode the width scale sets ResolvedWidth; otherwise results are
				// written with axes swapped, so ResolvedHeight comes from the width scale and
				// ScaledWidth holds the intrinsic height.
				if (BlockProgressionMode.IsVertical)
				{
					ConstraintsMaximum = bpd;
					ConstraintsMinimum = ipd;
					ResolvedWidth = si.Optimum * defaultWidth;
					ResolvedHeight = sb.Optimum * defaultHeight;
					ScaledHeight = defaultHeight;
					ScaledWidth = defaultWidth;
					return;
				}
				else
				{
					ConstraintsMinimum = bpd;
					ConstraintsMaximum = ipd;
					ResolvedHeight = si.Optimum * defaultWidth;
					ResolvedWidth = sb.Optimum * defaultHeight;
					ScaledWidth = defaultHeight;
					ScaledHeight = defaultWidth;
					return;
				}
			}
			// Fallback: intrinsic size at scale 1, with axes swapped outside vertical mode.
			if (BlockProgressionMode.IsVertical)
			{
				ScaledWidth = Math.Max(ImageSource[0].Bounds.Width, 0.001);
				ScaledHeight = Math.Max(ImageSource[0].Bounds.Height, 0.001);
			}
			else
			{
				ScaledHeight = Math.Max(ImageSource[0].Bounds.Width, 0.001);
				ScaledWidth = Math.Max(ImageSource[0].Bounds.Height, 0.001);
			}
			ResolvedWidth = ScaledWidth;
			ResolvedHeight = ScaledHeight;
			// The negated comparisons also catch NaN, so a NaN or too-large base becomes the
			// scaled size and the constraint optimums below never exceed the intrinsic size.
			if (!(blockPosition < ScaledWidth))
			{
				blockPosition = ScaledWidth;
			}
			if (!(position < ScaledHeight))
			{
				position = ScaledHeight;
			}
			ConstraintsMinimum = new LengthSpec(0, blockPosition, double.PositiveInfinity);
			ConstraintsMaximum = new LengthSpec(0, position, double.PositiveInfinity);
		}

		/// <summary>
		/// Normalises one range in place and reports whether it is usable. An unbounded minimum
		/// becomes 0 silently, a negative one with a warning. An optimum below 0.00001 rejects the
		/// range, while NaN passes every comparison and is filled in later. A minimum above the
		/// maximum resets the range to 0..infinity: min 50, max 30, optimum 40 ends as 0..infinity
		/// at 40.
		/// </summary>
		private bool CheckAndCorrectComponent(ref LengthSpec md, string FieldName)
		{
			if (double.IsNegativeInfinity(md.Minimum))
			{
				md.Minimum = 0;
			}
			else
				if (md.Minimum < 0)
			{
				md.Minimum = 0;
				ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Calculated value for .minimum component of " + FieldName + " is negative - " +
					"discarding .minimum component.", "FO", ErrorLocation.Create(ImageElement)));
			}

			if (md.Optimum < 0.00001)
			{
				ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Calculated value for .optimum component of " + FieldName + " is negative - " +
					"discarding all components.", "FO", ErrorLocation.Create(ImageElement)));
				return false;
			}

			if (md.Minimum > md.Maximum)
			{
				ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Calculated value for .minimum component of " + FieldName + " is greater than value for " +
					".maximum component - discarding both values.", "FO", ErrorLocation.Create(ImageElement)));
				md.Minimum = 0;
				md.Maximum = Double.PositiveInfinity;
			}
			if (md.Optimum < md.Minimum)
			{
				ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Calculated value for .optimum component of " + FieldName + " is less than value for " +
					".minimum component - updating .optimum component.", "FO", ErrorLocation.Create(ImageElement)));
				md.Optimum = md.Minimum;
			}
			if (md.Optimum > md.Maximum)
			{
				ImageLayoutState.Diagnostics.Warnings.Add(new Warning("Calculated value for .optimum component of " + FieldName + " is greater than value for " +
					".maximum component - updating .optimum component.", "FO", ErrorLocation.Create(ImageElement)));
				md.Optimum = md.Maximum;
			}
			return true;
		}

		/// <summary>
		/// Reads as 0 and ignores assignments.
		/// </summary>
		public virtual double Clear
		{
			get => 0;
			set 
			{ 

			}
		}

		IArea IArea.Parent
		{
			get => ParentNode;
			set => ParentNode = value;
		}
		/// <summary>
		/// Fixed traits: normal behaviour, image display class, never floating or positioned,
		/// relative, able to break and stretch.
		/// </summary>
		IAreaBehavior IArea.Behavior => BreakKind.Normal;
		Area IArea.Display => AreaClasses.Image;
		Orientation IArea.BlockProgression => BlockProgressionMode;
		bool IArea.IsFloating => false;
		bool IArea.IsRelative => true;
		bool IArea.IsPositioned => false;
		bool IArea.CanBreak => true;
		bool IArea.CanStretch => true;
		BoxEdges IArea.Edges => ImageContext;
		FlowBox IArea.ContentArea => ImageAreaHolder.FinalArea;
		FlowBox IArea.FlowRange => ImageAreaHolder.OuterArea;
		FoElement IArea.Element => ImageElement;
		FlowBox IArea.ClipRange => ImageContentArea;
		BlockProperties IArea.Properties => ImageLayoutState;

		ContentCursor IArea.CreateCursor(LayoutState state, ContentCursor parent)
		{
			// Each call returns a new cursor over the element; Format marks it consumed once the
			// image is placed.
			return new LayoutCursor(ImageElement);
		}

		Placement IArea.Placement => ImageAreaHolder;

		BreakFlag IArea.Format(LayoutState context, ContentCursor whereFrom)
		{
			// Sizing must come first: the box arranged below is built from the constraint optimums
			// GetDefaultSize sets.
			GetDefaultSize(BlockProperties.GetParentAreaDimension(this, ImageLayoutState.Configuration), BlockProperties.GetRegionCrossDimension(this, ImageLayoutState.Configuration));

			textShaper = context.Breaker;

			// The leading space combines the placement start spacing, start lengths and start edge
			// space; the offset is the accumulated addition plus the resolved minimum.
			SpaceSpecifier InlineProperty = new SpaceSpecifier(context.Current);
			InlineProperty.Add += InlineProperty.Combine(ImageAreaHolder.Spacing.Start, ImageAreaHolder.Lengths.Start, ImageContext.Start.Space, false);
			ImageOffset = InlineProperty.Add + InlineProperty.Value.Minimum;
			// A new specifier built from context.Initial replaces it, and its addition grows by
			// the offset less its own combination of the same start components.
			context.Initial = new SpaceSpecifier(context.Initial);
			context.Initial.Add += ImageOffset - context.Initial.Combine(ImageAreaHolder.Spacing.Start, ImageAreaHolder.Lengths.Start, ImageContext.Start.Space, false);
			// Makes the last float entry point at this image as Destination: an empty list gets a
			// new entry and an entry without one is claimed; an entry pointing elsewhere keeps it
			// and only its MaximumLength changes.
			if (context.Floats.Last == null)
			{
				context.Floats.Add(context.Run, null, this);
			}
			else
				if (context.Floats.Last.Destination == null)
			{
				context.Floats.Last.Destination = this;
			}
			context.Floats.Last.MaximumLength = context.Initial.Add - context.Initial.Value.Minimum;
			FlowBox box = FlowBox.Create(BlockProgressionMode, ConstraintsMinimum.Optimum, 0, 0, ConstraintsMaximum.Optimum);
			ImageAreaHolder.Arrange(box, this);

			// The trailing space adds the outer end edge and end spacing to the offset; a second
			// entry, created with this image as its second argument, records the resulting length.
			SpaceSpecifier EndP = new SpaceSpecifier(context.Final);
			EndP.Add += ImageOffset + ImageAreaHolder.OuterArea.End + EndP.Combine(ImageAreaHolder.Spacing.End, ImageAreaHolder.Lengths.End, endBorderWidth, false);
			context.Floats.Add(context.Run, this, null);
			context.Floats.Last.ResolvedLength = EndP.Add + EndP.Value.Minimum;

			// A stopped float list holding more than two entries reports overflow and returns
			// before the cursor is marked consumed; otherwise the image completes.
			if (context.Floats.Stop && context.Floats.Count > 2)
			{
				return BreakFlag.Create(false, FormatResultType.Overflow);
			}
			LayoutCursor cursor = whereFrom as LayoutCursor;
			if (cursor != null)
			{
				cursor.Consumed = true;
			}
			return BreakFlag.Create(true, FormatResultType.Completed);
		}

		bool IArea.Complete(LayoutState context, bool repeated)
		{
			// An id marks two page-info slots for that id on the first completion only; index
			// entries are registered on every call with the repeated flag passed along.
			ImageMarker anchor = ImageElement[XslFoSchema.IdAttribute] as ImageMarker;
			if (anchor != null && !repeated)
			{
				context.State.PageInfo[anchor.ToString(), 3] = 1;
				context.State.PageInfo[anchor.ToString(), 4] = 1;
			}
			return LayoutHelper.RegisterIndexEntries(this, context, repeated);
		}

		bool IArea.Width(LayoutState context, ContentCursor whereFrom, bool spaceBreakHere)
		{
			// Runs a full Format, with the same side effects on the context and cursor, and
			// returns only the enabled flag.
			return ((IArea)this).Format(context, whereFrom).Enabled;
		}

		void ISplittableArea.FillLevels(LevelTable levels)
		{
			// The image contributes its final main extent as a fixed length to level 0 only.
			levels[0] = levels[0] + new LengthSpec(ImageAreaHolder.FinalArea.MainExtent);
		}

		void ISplittableArea.Layout(SpaceSpecifier space, ref FloatBounds bounds, bool keepWithNext, ref double position, bool skip, LayoutState context)
		{
			// A skipped image leaves position unchanged; otherwise position becomes the image's
			// end, computed as in Format from the offset, outer end and trailing space.
			if (skip)
			{
				return;
			}
			space = new SpaceSpecifier(space);
			space.Add += ImageOffset + ImageAreaHolder.OuterArea.End + space.Combine(ImageAreaHolder.Spacing.End, ImageAreaHolder.Lengths.End, endBorderWidth, false);
			if (keepWithNext)
			{
				ImageLayoutState.ApplyKeepWithNext(ref bounds);
			}
			position = space.Add + space.Value.Minimum;
		}

		double ISplittableArea.GetLevelHeight(double position, LevelTable levels, int level)
		{
			// No level reports height; the extent enters through FillLevels.
			return 0;
		}

		void ISplittableArea.ApplySpace(SpaceSpecifier space, bool conditional)
		{
		}

		ISplittableArea ISplittableArea.Split(IArea first, IArea second, int level)
		{
			// Split has no partial form here and throws whenever called.
			throw new Exception("Split was called in Image.");
		}

		void IArea.Process(AreaRenderer renderer, Point2D origin)
		{
			// After the relative offset, the origin moves along the parent's start direction by
			// the offset from the parent's flow start, and back along this area's end direction by
			// the alignment shift plus font size stored by Align.
			LayoutHelper.ApplyPositionOffset(ref origin, ImageElement, this);
			renderer.Render(this, origin + (ImageOffset - ParentNode.FlowRange.Start) * ParentNode.BlockProgression.StartVector - (currentAlignment.Shift + currentAlignment.FontSize) * BlockProgressionMode.EndVector);
		}

		void IArea.PaintBackground(BackgroundPainter painter, Point2D origin)
		{
			// Background covers the border area; when Overlap is not 1 the outer rectangle is
			// painted with the Bordered flag inside a saved state, restored after the image under
			// the same condition so save and restore stay paired.
			painter.PaintBackground(origin, ImageAreaHolder.BorderArea, ImageElement);
			if (ImageLayoutState.Overlap != 1)
			{
				painter.Output.CurrentDocument.SaveState().AddRectangle(ImageAreaHolder.OuterArea.GetBoundsAt(origin)).PaintPath(Dalronia.Drawing.Document.PageFlags.Bordered);
			}
			// Fill is set to black before the first frame paints into the ContentArea bounds.
			painter.Output.CurrentDocument.SetFillColor(new RgbColor(0, 0, 0));
			ImageSource[0].Paint(painter.Output.CurrentDocument.Parent, ContentArea.GetBoundsAt(origin), painter.Output.CurrentDocument, ImageLayoutState.Diagnostics);
			if (ImageLayoutState.Overlap != 1)
			{
				painter.Output.CurrentDocument.RestoreState();
			}
		}

		void IArea.DrawCellBorder(BorderRenderer renderer, Point2D origin)
		{
			renderer.DrawCellBorder(origin, ImageAreaHolder.BorderArea, ImageAreaHolder.PaddedArea, ImageAreaHolder.Lengths);
		}

		bool ISplittableArea.Adjust(bool first, FuzzyNumber available, bool skip)
		{
			return false;
		}

		bool ISplittableArea.IsDirty
		{
			get => false;
			set
			{
			}
		}

		double ISplittableArea.Offset
		{
			get => ImageOffset;
			set => ImageOffset = value;
		}

		ICollection IArea.Children => null;
		double IArea.FontSize => ImageElement.ComputeFontSize(ImageLayoutState.Configuration.Fonts.FontSize);
		IFont IArea.Font => ImageElement.Font2;
		int IArea.ChildCount => 0;
		Offset IArea.RelativeOffset => null;

		FlowBox IArea.ToOuter(FlowBox box)
		{
			// Start gains and End loses the offset measured from the parent's flow start: offset
			// 30 with parent start 10 adds 20 to Start and takes 20 from End.
			double shift = ImageOffset - ParentNode.FlowRange.Start;
			box = box.Clone();
			box.Start += shift;
			box.End -= shift;
			return box;
		}

		FlowBox IArea.ToInner(FlowBox box)
		{
			// Exact inverse of ToOuter, subtracting from Start and adding to End.
			double shift = ImageOffset - ParentNode.FlowRange.Start;
			box = box.Clone();
			box.Start -= shift;
			box.End += shift;
			return box;
		}

		void FormattingObject.SetIndents(ScaledLength length, double before, double after)
		{
			// Only before and after move the stored alignment shift; length is unused.
			currentAlignment.AdjustShift(before, after);
		}

		void FormattingObject.AddBreaks(BreakChain chain)
		{
		}

		void FormattingObject.Justify(ScaledLength length, ref double before, ref double after, int first, int last, double shift)
		{
			// Line extents are updated from the stored alignment, so Align must have set it.
			LayoutHelper.UpdateVerticalExtents(this, shift, currentAlignment, first, last, ref before, ref after);
		}

		void FormattingObject.Align(Alignment parentAlignment, ref double before, ref double after, ref double lineBefore, ref double lineAfter, ref double reserved, double fontSize, double shift, int mode)
		{
			// Ascent stays NaN unless the image exposes font metrics; it is passed to
			// alignment-adjust with the final cross extents and the line-height minimum.
			double ascent = double.NaN;
			IFontMetrics metrics = ImageSource as IFontMetrics;
			if (metrics != null)
			{
				ascent = metrics.GetAscent();
			}
			currentAlignment = Alignment.ResolveInlineAlignment(this, fontSize, parentAlignment);
			currentAlignment = Alignment.ApplyAlignmentAdjust(currentAlignment, this, parentAlignment, ImageAreaHolder.FinalArea.CrossStart, ImageAreaHolder.FinalArea.CrossEnd, ImageLayoutState.LineHeight.Minimum, ascent, true);
			// The shift is font size plus alignment shift, or 0 in mode 2. ItalicAngle and
			// Underline baselines grow the line extents, others grow before and after: CrossStart
			// 12 with shift 3 raises a before of 10 to 15.
			shift = currentAlignment.FontSize + currentAlignment.Shift;
			if (mode == 2)
			{
				shift = 0;
			}
			switch (currentAlignment.DominantBaseline)
			{
				case MetricKey.ItalicAngle:
				case MetricKey.Underline:
					lineBefore = Math.Max(lineBefore, ImageAreaHolder.FinalArea.CrossStart + shift);
					lineAfter = Math.Max(lineAfter, ImageAreaHolder.FinalArea.CrossEnd - shift);
					return;
				default:
					before = Math.Max(before, ImageAreaHolder.FinalArea.CrossStart + shift);
					after = Math.Max(after, ImageAreaHolder.FinalArea.CrossEnd - shift);
					return;
			}
		}

		TextShaper FormattingObject.Shaper => textShaper;

		ArrayList FormattingObject.GetLines(bool detailed)
		{
			// One debug entry covering the outer area, with its length set to the stored baseline.
			ArrayList arrayList = new ArrayList();
			DebugArea item;
			item = default(DebugArea);
			item.Box = ImageAreaHolder.OuterArea;
			item.Y = 0;
			item.Length = currentAlignment.Baseline;
			arrayList.Add(item);
			return arrayList;
		}

		void FormattingObject.ApplyDecorations(DecorationBuilder builder, double position, double direction, double width)
		{
			// Only an active builder is touched; tracks split around the image span. For a
			// positive direction, position 100, offset 20, final Start 5 and End 40 give 115 to
			// 160; a negative direction mirrors this with start and end edges swapped.
			if (!builder.IsIdle)
			{
				if (direction > 0)
				{
					builder.SplitTracks(ImageElement, position + ImageOffset - ImageAreaHolder.FinalArea.Start, ImageContext.Start.Space, position + ImageOffset + ImageAreaHolder.FinalArea.End, ImageContext.End.Space);
				}
				else
				{
					builder.SplitTracks(ImageElement, position - ImageOffset - ImageAreaHolder.FinalArea.End, ImageContext.End.Space, position - ImageOffset + ImageAreaHolder.FinalArea.Start, ImageContext.Start.Space);
				}
				builder.EndElement(ImageElement);
			}
		}
	}
}

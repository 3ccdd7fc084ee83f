/*
 * Turns XSL-FO attribute values into the inputs a generic layout engine works with, for each
 * laid-out box: alignment codes, leader rules, clip regions, keep and break specs, size intervals,
 * floats, offsets, colours, table and list column setup, and image scaling. The base engine drives
 * it through overridden hooks, and almost every hook casts Options to XslFoFormatter and reads
 * attributes through that formatter's Names2 vocabulary. Several hooks walk up the Parent chain to
 * find the box that owns content, the nearest Inline, Page, Frame, Container or embedded box, or
 * the first box with a known size. Inline line alignment runs in two passes: OnEndRender builds
 * and stores Align, and OnBeginRender reads it back. Process wraps base rendering with id
 * bookkeeping, optional-content groups and link annotations. TextAlignConverter reduces text-align
 * to three anchor codes for external graphics.
 */
namespace Dalronia.Xml.Layout.Formatting
{
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	using Sides = Dalronia.SideHelper;
	using KeepTogetherAttribute = Dalronia.Xml.Formatting.Attributes.KeepTogetherAttribute;
	using LayoutContext = Dalronia.Formatting.Layout.Direction;
	using ColorAttribute = Dalronia.Xml.Attributes.ColorAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using IntegerAttribute = Dalronia.Xml.Attributes.IntegerAttribute;
	using NumberAttribute = Dalronia.Xml.Attributes.NumberAttribute;
	using AttributeKey = Dalronia.Xml.AttributeFactory;
	using FoElement = Dalronia.Xml.IXmlNode;
	using ElementHandler = Dalronia.Xml.QualifiedName;
	using DeviceCMYK = Dalronia.Drawing.Colors.DeviceCmykColorSpace;
	using Bounds = Dalronia.Text.CharacterGroup;
	using AttributeValue = Dalronia.Xml.IAttribute;
	using AttributeNames2 = Dalronia.Xml.Fo.XslFoSchema;
	using Geometry = Dalronia.TextData;
	using TextSpan = Dalronia.Text.TextSpan;
	using Measurement = Dalronia.Publisher.Rendering.LayerKey;
	using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
	using ContentPosition = Dalronia.Formatting.Contents.Positions.Fo.ContentPosition;
	using PositionInfo = Dalronia.Formatting.Contents.Positions.Fo.PositionInfo;
	using PageSet = Dalronia.Publisher.Layout.PageBuilder;
	using PublishedPage = Dalronia.Publisher.Rendering.Page;
	using LayoutResult = Dalronia.Formatting.Layout.ArrangeResult;
	using NamedColorAttribute = Dalronia.Xml.Css.Attributes.FunctionAttribute;
	using TableContent = Dalronia.Formatting.Contents.Fo.TableContent;
	using AlignMode = Dalronia.Formatting.ContentAlignment2;
	using BorderMode = Dalronia.Formatting.ScaleMode;
	using AlignmentMode = Dalronia.Formatting.ContentDirection;
	using MetricKind = Dalronia.Fonts.FontLocale;
	using System.Collections.Generic;
	using Dalronia;
	using Dalronia.Collections;
	using Dalronia.Drawing.Colors;
	using Dalronia.Drawing.Destinations;
	using Dalronia.Drawing.Graphics;
	using Dalronia.Drawing.OptionalContent;
	using Dalronia.Fonts;
	using Dalronia.Formatting;
	using Dalronia.Formatting.Contents;
	using Dalronia.Formatting.Contents.Positions;
	using Dalronia.Formatting.Layout;
	using Dalronia.Formatting.Layout.Nodes;
	using Dalronia.Publisher.Paging;
	using Dalronia.Publisher.Rendering;
	using Dalronia.Text;
	using Dalronia.Xml.Attributes;
	using Dalronia.Xml.Css.Attributes;
	using Dalronia.Xml.Formatting.Attributes;
	using Dalronia.Xml.PageLayout.Elements;

	/// <summary>
	/// A box bound to FO content (Content2) or an FO source node. Where it has neither, most
	/// members look upward through OwningContent and ContentElement to find the nearest ancestor
	/// that does.
	/// </summary>
	internal class LayoutBox : AttributeNode
	{
		/// <summary>
		/// Cache of ICC colour spaces keyed by profile URL, created lazily by ResolveColor on the
		/// first successful load. The cache belongs to each instance, so every box loads its own
		/// profiles, and a load that fails is not stored and is tried again on the next call.
		/// </summary>
		private Dictionary<string, ICCBased> iccProfiles;

		/// <summary>
		/// Copy constructor used by Clone. It assigns nothing itself, so the copy's iccProfiles
		/// starts null and the copy rebuilds its own profile cache.
		/// </summary>
		protected internal LayoutBox(LayoutBox source)
			: base(source)
		{
		}

		protected internal LayoutBox(XslFoFormatter formatter, ElementDescriptor style, LayoutBox parent, ContentElement content, IXmlNode source, LayoutContext edges, ContextState state)
			: base(formatter, style, parent, content, source, edges, state)
		{
		}

		/// <summary>
		/// Returns this derived type, so every override in this class stays in effect on the copy
		/// the engine makes.
		/// </summary>
		protected override Dalronia.Formatting.Layout.LayoutBox Clone()
		{
			return new LayoutBox(this);
		}

		/// <summary>
		/// Only Container boxes can skip spacing, and only when their after edge equals the
		/// parent's start edge or the parent's before edge. In that case the configuration flag
		/// AlignRlContainers decides, and every other box returns false.
		/// </summary>
		protected override bool ShouldSkipSpacing()
		{
			if (this.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Container)
			{
				if (this.Edges.After == this.Parent.Edges.Start || this.Edges.After == this.Parent.Edges.Before)
				{
					return ((XslFoFormatter)this.Options).Configuration2.AlignRlContainers;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns this box's Content2, or else the Content2 of the nearest ancestor that has one.
		/// The loop does not stop at the root, so the precondition is that some ancestor carries
		/// content.
		/// </summary>
		public ContentElement OwningContent
		{
			get
			{
				ContentElement content = this.Content2;
				if (content == null)
				{
					LayoutBox box = this;
					do
					{
						box = (LayoutBox)box.Parent;
						content = box.Content2;
					}
					while (content == null);
				}

				return content;
			}
		}

		/// <summary>
		/// When the source FO element has linked elements, each one is registered with the
		/// formatter's resolver before placement. Registration passes the parent box and whether
		/// the before and after edges may grow. The nearest Placeholder ancestor, if any, is then
		/// flagged. Base placement runs in every case, after this bookkeeping.
		/// </summary>
		public override void Place(double position, double start, double end, Side side, double extent)
		{
			if (this.Content2 != null && this.Content2.SourceNode != null && ((Dalronia.Xml.Document.Elements.FoElement)this.Content2.SourceNode).LinkedElements != null)
			{
				XslFoFormatter formatter = (XslFoFormatter)this.Options;
				foreach (FoElement linked in ((Dalronia.Xml.Document.Elements.FoElement)this.Content2.SourceNode).LinkedElements)
				{
					formatter.Resolver.RegisterReference(linked, formatter, this.Vocabulary, (LayoutBox)this.Parent, this.CanExpand(this.Edges.Before), this.CanExpand(this.Edges.After));
				}

				Dalronia.Formatting.Layout.LayoutBox placeholder = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Placeholder);
				if (placeholder != null)
				{
					this.MarkFlagged(placeholder);
				}
			}

			base.Place(position, start, end, side, extent);
		}

		/// <summary>
		/// Builds fill-type alignment info only for leader elements (name id 421); every other
		/// element gets null. The info gathers the leader pattern decoration, the rule style,
		/// thickness and colour for pattern type 2, the pattern width ratio, and a min/optimum/max
		/// length interval.
		/// </summary>
		protected override AlignmentInfo CreateAlignmentInfo(ContextState state)
		{
			FoElement element = this.ContentElement;
			if (element != null && element.Name.Id == 421) // leader
			{
				XslFoFormatter formatter = (XslFoFormatter)this.Options;
				AlignmentInfo info = new AlignmentInfo()
				{
					Placement = Dalronia.Formatting.Layout.LayoutBox.Alignment2.Fill
				};

				AttributeValue attribute = formatter.Names2.LeaderPattern.GetEffectiveValue(this.Content2);
				// Pattern types 3 and 4 both map to Content decoration, and type 2 maps to Nested
				// with rule details. Any other type leaves Decoration at its default, while the
				// width and length below are still filled in.
				switch (attribute.Type)
				{
					case 2:
						info.Decoration = Dalronia.Formatting.Layout.LayoutBox.ContentKind.Nested;
						attribute = formatter.Names2.RuleStyle.GetEffectiveValue(this.Content2);
						// Rule-style type codes 1 to 7 map in order to None, Dotted, Dashed,
						// Solid, Double, Groove and Ridge. An unrecognised code falls back to
						// Solid.
						switch (attribute.Type)
						{
							case 1:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.None;
								break;
							case 2:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Dotted;
								break;
							case 3:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Dashed;
								break;
							case 4:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Solid;
								break;
							case 5:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Double;
								break;
							case 6:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Groove;
								break;
							case 7:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Ridge;
								break;
							default:
								info.EdgeStyle = Dalronia.Formatting.BorderStyle.Solid;
								break;
						}

						attribute = formatter.Names2.RuleThickness.GetEffectiveValue(this.Content2);
						double thickness = ((LengthAttribute)attribute).GetLength(AttributeKind.Scale, null, null);
						// A negative or NaN thickness becomes 1, because the comparison is false
						// for NaN. For example, -2 gives 1, while 0 stays 0.
						info.Offset = thickness >= 0 ? thickness : 1;
						ColorValue color = this.ResolveColor(formatter.Names2.Color.GetEffectiveValue(this.Content2));
						// When no colour resolves, an sRGB value with three zero components is
						// used, so Tint is never null for a rule leader.
						info.Tint = color ?? new ColorValue(SRgbColorSpace.Instance, new double[3]);
						break;
					case 3:
						info.Decoration = Dalronia.Formatting.Layout.LayoutBox.ContentKind.Content;
						break;
					case 4:
						info.Decoration = Dalronia.Formatting.Layout.LayoutBox.ContentKind.Content;
						break;
				}

				// A length (type -1) is resolved with the same flags as leader-length, type 1
				// gives NaN, and any other type throws InvalidOperationException. A missing
				// attribute also gives NaN.
				attribute = formatter.Names2.LeaderPatternWidth.GetEffectiveValue(this.Content2);
				if (attribute != null)
				{
					switch (attribute.Type)
					{
						case -1:
							info.Ratio = ((LengthAttribute)attribute).GetLength(AttributeKind.Scale, this, 2816);
							break;
						case 1:
							info.Ratio = double.NaN;
							break;
						default:
							throw new System.InvalidOperationException();
					}
				}
				else
				{
					info.Ratio = double.NaN;
				}

				// Defaults are min 0 and optimum 12, with max set to the content size of the
				// nearest Inline ancestor along this box's end edge. That ancestor must exist, or
				// the property access fails.
				Interval.PrioritizedInterval range = new Interval.PrioritizedInterval(0)
				{
					min = 0,
					Value = 12,
					max = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Inline).Offsets.content.GetSize(this.Edges.End)
				};

				// Walks only the attributes held by the element itself, resolving each one through
				// its key's GetEffectiveValue. Keys other than the four leader-length codes are
				// ignored.
				foreach (KeyValuePair<AttributeKey, AttributeValue> item in element.Attributes)
				{
					AttributeValue value;
					double length;
					switch (item.Key.Id)
					{
						case 423: // leader-length
							value = item.Key.GetEffectiveValue(this.Content2, item.Value);
							if (value != null)
							{
								length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, 2816);
								// length == length is false only for NaN, so a length that cannot
								// be resolved leaves the range untouched.
								if (length == length)
								{
									// leader-length fixes min, optimum and max together,
									// while the other three codes each set a single bound.
									// Attributes apply in enumeration order, so a later entry
									// overrides an earlier one.
									range.min = length;
									range.Value = length;
									range.max = length;
								}
							}

							break;
						case 425: // leader-length.minimum
							value = item.Key.GetEffectiveValue(this.Content2, item.Value);
							if (value != null)
							{
								length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, 2816);
								if (length == length)
								{
									range.min = length;
								}
							}

							break;
						case 426: // leader-length.optimum
							value = item.Key.GetEffectiveValue(this.Content2, item.Value);
							if (value != null)
							{
								length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, 2816);
								if (length == length)
								{
									range.Value = length;
								}
							}

							break;
						case 424: // leader-length.maximum
							value = item.Key.GetEffectiveValue(this.Content2, item.Value);
							if (value != null)
							{
								length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, 2816);
								if (length == length)
								{
									range.max = length;
								}
							}

							break;
					}
				}

				// Create turns the mutable prioritised interval into the interval stored as
				// Rounding. For example, with only leader-length.maximum = 50 set, the result is
				// min 0, optimum 12, max 50.
				info.Rounding = range.Create();

				return info;
			}

			return null;
		}

		/// <summary>
		/// Visible only when the owning content's visibility value has type 1. Every other type is
		/// treated as hidden.
		/// </summary>
		protected override bool IsVisible
		{
			get
			{
				return this.OwningContent[this.Vocabulary.Visibility].Type == 1;
			}
		}

		/// <summary>
		/// Builds the clip region from overflow and clip. Source may be the FO element itself or a
		/// ContentElement, and in the second case its SourceNode is used. With no element, or with
		/// neither property active, the result is null.
		/// </summary>
		protected override Brush2 CreateGraphic(Vector origin)
		{
			Brush2 clip = null;
			FoElement element = this.Source as FoElement;
			if (element == null && this.Source != null)
			{
				element = (FoElement)((ContentElement)this.Source).SourceNode;
			}

			if (element == null)
			{
				return null;
			}

			int type = this.Vocabulary.Overflow.GetEffectiveValue(element).Type;
			// Overflow types 2 and 3 clip to the content box. LayoutContext.Create(0, mode) maps
			// the edge offsets onto page bounds from origin.
			switch (type)
			{
				case 2:
				case 3:
					ClipPath<double> overflowPath = new ClipPath<double>();
					BoundingBox bounds = this.Offsets.ContentBox.ToBounds(origin, LayoutContext.Create(0, this.Edges.Mode));
					overflowPath.Rect(bounds.Left, bounds.Bottom, bounds.Right, bounds.Top);
					clip = new Brush2();
					clip.Items.Add(overflowPath);
					break;
			}

			AttributeValue attribute = this.Vocabulary.Clip.GetEffectiveValue(element);
			// Type -5 is the list form of clip. Its rectangle is added even when every entry is
			// auto, and when overflow already clipped, the region ends up holding both rectangles.
			switch (attribute.Type)
			{
				case -5:
					EdgeValues box = this.Offsets.ContentBox;
					Side side = Side.Top;
					// Clip lengths are applied side by side, starting at the top and advancing
					// with Sides.NextClockwise; auto entries and negative lengths leave that side
					// unchanged.
					foreach (AttributeValue item in ((ListAttribute)attribute).Items)
					{
						switch (item.Type)
						{
							case 1:
								break;
							default:
								double length = ((LengthAttribute)item).GetLength(AttributeKind.Scale, null, null);
								if (length >= 0)
								{
									box[side] += length;
								}

								break;
						}

						side = Sides.NextClockwise(side);
					}

					ClipPath<double> clipPath = new ClipPath<double>();
					BoundingBox clipBounds = box.ToBounds(origin, LayoutContext.Create(0, this.Edges.Mode));
					clipPath.Rect(clipBounds.Left, clipBounds.Bottom, clipBounds.Right, clipBounds.Top);
					if (clip == null)
					{
						clip = new Brush2();
					}

					clip.Items.Add(clipPath);

					break;
			}

			return clip;
		}

		/// <summary>
		/// Starts from the owning content and climbs Parent3 until a content with a SourceNode is
		/// found. Some ancestor content must have one.
		/// </summary>
		public FoElement ContentElement
		{
			get
			{
				ContentElement content = this.OwningContent;
				while (content.SourceNode == null)
				{
					content = content.Parent3;
				}

				return (FoElement)content.SourceNode;
			}
		}

		/// <summary>
		/// Shortcut to the formatter's attribute vocabulary. The cast requires Options to be an
		/// XslFoFormatter.
		/// </summary>
		internal AttributeNames2 Vocabulary
		{
			get
			{
				return ((XslFoFormatter)this.Options).Names2;
			}
		}

		/// <summary>
		/// Maps text-align-last and text-align to the alignment codes 0 to 3. text-align-last is
		/// read only on the last line of the last block. Its type 1 defers to text-align but marks
		/// the line as relative, so justify (text-align type 4) gives 0 instead of 3. For example,
		/// on such a line with text-align type 4 the result is 0, and on any other line it is 3.
		/// </summary>
		internal override int CountRows(bool lastLine, bool lastInBlock, bool forced)
		{
			bool relativeLast = false;
			if (lastLine && lastInBlock)
			{
				int type = this.Vocabulary.TextAlignLast.GetEffectiveValue(this.ContentElement).Type;
				switch (type)
				{
					case 1:
						relativeLast = true;
						break;
					case 2:
						return 0;
					case 3:
						return 1;
					case 4:
						return 2;
					case 5:
						return 3;
					// Types 6 and 7 depend on whether the container can break, and types 8 and 9
					// on whether the writing mode reverses the box orientation. The two halves of
					// each pair give opposite codes.
					case 6:
						if (this.Container.CanBreak)
						{
							return 0;
						}
						else
						{
							return 2;
						}

					case 7:
						if (this.Container.CanBreak)
						{
							return 2;
						}
						else
						{
							return 0;
						}

					case 8:
						if (this.Writing.IsReversed(this.Edges.Orientation))
						{
							return 2;
						}
						else
						{
							return 0;
						}

					case 9:
						if (this.Writing.IsReversed(this.Edges.Orientation))
						{
							return 0;
						}
						else
						{
							return 2;
						}
				}
			}

			// Codes not listed, including a text-align-last type that falls outside the switch
			// above, end here, and unknown text-align types give 0.
			switch (this.Vocabulary.TextAlign.GetEffectiveValue(this.ContentElement).Type)
			{
				case 1:
					return 0;
				case 2:
					return 1;
				case 3:
					return 2;
				case 4:
					if (relativeLast)
					{
						return 0;
					}
					else
					{
						return 3;
					}

				case 5:
					if (this.Container.CanBreak)
					{
						return 0;
					}
					else
					{
						return 2;
					}

				case 6:
					if (this.Container.CanBreak)
					{
						return 2;
					}
					else
					{
						return 0;
					}

				case 7:
					if (this.Writing.IsReversed(this.Edges.Orientation))
					{
						return 2;
					}
					else
					{
						return 0;
					}

				case 8:
					if (this.Writing.IsReversed(this.Edges.Orientation))
					{
						return 0;
					}
					else
					{
						return 2;
					}

				default:
					return 0;
			}
		}

		/// <summary>
		/// Adds extra ascent and descent in proportion to the font's line-gap ratio times the
		/// parent content's length. It runs only when the two factors sum above zero and the font
		/// is known. For example, ratio 0.2, length 10 and DepthFactor 0.5 add 1 to ScaledDescent,
		/// EndExtent and BelowMax. Each factor is applied only when it is itself positive.
		/// </summary>
		protected override void ApplyAlignment(Dalronia.Formatting.Alignment alignment)
		{
			XslFoFormatter formatter = (XslFoFormatter)this.Options;
			if (formatter.AltitudeFactor + formatter.DepthFactor > 0 && alignment.Metrics.SourceFont != null)
			{
				double gap = formatter.GetLineGapRatio(alignment.Metrics.SourceFont) * this.Parent.Content2.Length;

				if (formatter.DepthFactor > 0)
				{
					alignment.ScaledDescent += (formatter.DepthFactor * gap);
					alignment.EndExtent += (formatter.DepthFactor * gap);
					alignment.BelowMax += (formatter.DepthFactor * gap);
				}

				if (formatter.AltitudeFactor > 0)
				{
					alignment.ScaledAscent += (formatter.AltitudeFactor * gap);
					alignment.StartExtent += (formatter.AltitudeFactor * gap);
					alignment.AboveMax += (formatter.AltitudeFactor * gap);
				}
			}
		}

		/// <summary>
		/// Each of min, mode and max becomes (value - extent) / 2, clamped at 0, while rank and
		/// negation are copied. For example, mode 20 with extent 8 gives 6. The builder comes from
		/// Options.Style and is filled and consumed by Create within this call.
		/// </summary>
		protected override Geometry.SimpleFuzzy OffsetBorder(Geometry.SimpleFuzzy frame, double extent)
		{
			Geometry.SimpleFuzzy.SimpleBuilder builder = this.Options.Style;

			builder.Data.UpdateLow(System.Math.Max((frame.Data.Min - extent) / 2, 0), 1);
			builder.Data.UpdateMode(System.Math.Max((frame.Data.Mode - extent) / 2, 0), 1);
			builder.Data.UpdateHigh(System.Math.Max((frame.Data.Max - extent) / 2, 0), 1);
			builder.Data.UpdateRank(frame.Data.Rank, 1);

			builder.UpdateNegated(frame.IsNegated, 1);

			return builder.Create();
		}

		/// <summary>
		/// Same as OffsetBorder but without halving, so mode 20 with extent 8 gives 12. Results
		/// below zero are clamped to 0.
		/// </summary>
		protected override Geometry.SimpleFuzzy OffsetBorderFull(Geometry.SimpleFuzzy frame, double extent)
		{
			Geometry.SimpleFuzzy.SimpleBuilder builder = this.Options.Style;

			builder.Data.UpdateLow(System.Math.Max(frame.Data.Min - extent, 0), 1);
			builder.Data.UpdateMode(System.Math.Max(frame.Data.Mode - extent, 0), 1);
			builder.Data.UpdateHigh(System.Math.Max(frame.Data.Max - extent, 0), 1);
			builder.Data.UpdateRank(frame.Data.Rank, 1);

			builder.UpdateNegated(frame.IsNegated, 1);

			return builder.Create();
		}

		/// <summary>
		/// Builds the line-level alignment from the owning content's font at this line. The
		/// formatter's descent and ascent are each written into three fields, so the extents start
		/// equal to the scaled metrics.
		/// </summary>
		protected internal override Dalronia.Formatting.Alignment CreateAlignment(TextLine line)
		{
			Dalronia.Formatting.Alignment alignment = new Dalronia.Formatting.Alignment();
			ContentElement content = this.OwningContent;
			XslFoFormatter formatter = (XslFoFormatter)content.Context;
			Font font = content.FindFont(line);
			LayoutContext context = LayoutContext.Create(0, this.Edges.Mode);

			alignment.Anchor = font.Hints.MetricKindFor(content.Extents.Kind, context.IsHorizontal);
			alignment.Metrics = new StyleMetrics(alignment.Anchor, content.Length, context, font);

			alignment.EndExtent = alignment.BelowMax = alignment.ScaledDescent = formatter.ComputeDescentLength(content, font, content.Length);
			alignment.StartExtent = alignment.AboveMax = alignment.ScaledAscent = formatter.ComputeAscentLength(content, font, content.Length);

			alignment.Source = content.Layout.LayoutData;
			// Line-stacking-strategy type 1 uses LineHeight with no sizing, type 3 uses MaxHeight,
			// and every other type uses FontHeight. The default label sits between the cases, but
			// C# switch order does not affect which branch matches.
			switch (content[formatter.Names2.LineStackingStrategy].Type)
			{
				case 1:
					alignment.Placement = AlignMode.LineHeight;
					alignment.Sizing = BorderMode.None;
					break;
				default:
					alignment.Placement = AlignMode.FontHeight;
					// Configuration2.LineSpace places extra space "before", "after", or, for any
					// other string including null, centred.
					switch (((XslFoFormatter)this.Options).Configuration2.LineSpace)
					{
						case "before":
							alignment.Sizing = BorderMode.Before;
							break;
						case "after":
							alignment.Sizing = BorderMode.After;
							break;
						default:
							alignment.Sizing = BorderMode.Center;
							break;
					}

					break;
				case 3:
					alignment.Placement = AlignMode.MaxHeight;
					switch (((XslFoFormatter)this.Options).Configuration2.LineSpace)
					{
						case "before":
							alignment.Sizing = BorderMode.Before;
							break;
						case "after":
							alignment.Sizing = BorderMode.After;
							break;
						default:
							alignment.Sizing = BorderMode.Center;
							break;
					}

					break;
			}

			switch (content[formatter.Names2.LineHeightShiftAdjustment].Type)
			{
				case 1:
					alignment.Mode = AlignmentMode.Consider;
					break;
				default:
					alignment.Mode = AlignmentMode.Disregard;
					break;
			}

			// Both offsets start at the negated alphabetic metric. OnEndRender later adds a
			// child's own Offset to its parent's TrailingOffset, so nested boxes carry the running
			// total.
			alignment.TrailingOffset = alignment.Offset = -alignment.Metrics[MetricKind.Alphabetic];
			return alignment;
		}

		/// <summary>
		/// Widows and orphans must resolve to IntegerAttribute values, or the casts throw.
		/// </summary>
		protected override KeepOptions CreateWrapState()
		{
			KeepOptions options = new KeepOptions()
			{
				WidowLines = ((IntegerAttribute)this.OwningContent[this.Vocabulary.Widows]).Value,
				OrphanLines = ((IntegerAttribute)this.OwningContent[this.Vocabulary.Orphans]).Value
			};

			return options;
		}

		/// <summary>
		/// First pass of inline alignment for a line. Any box whose Align is already set returns at
		/// once, so Align is assigned before children are visited. Text boxes never set Align, so
		/// they are measured again on every call.
		/// </summary>
		public override void OnEndRender(Dalronia.Formatting.Alignment parentAlignment, TextLine line)
		{
			if (this.Align != null)
			{
				return;
			}

			Dalronia.Formatting.Alignment alignment = null;
			XslFoFormatter formatter = (XslFoFormatter)this.Options;

			switch (this.Style.Type)
			{
				case Dalronia.Formatting.Layout.ContentKind.Container:
					// Container: above is the border-box offset on the parent's before side, below
					// is the offset on its after side, and height is the before offset less
					// MeasureSide.
					this.Align = alignment = Dalronia.Formatting.Alignment.CreateStacked(this, parentAlignment, formatter.Options.DocumentReader, line);
					double height = this.Offsets.BorderBox[this.Parent.Edges.Before] - this.MeasureSide(this.Parent.Edges.Before);

					alignment.AboveMax = alignment.StartExtent = this.Offsets.BorderBox[this.Parent.Edges.Before];
					alignment.BelowMax = alignment.EndExtent = this.Offsets.BorderBox[this.Parent.Edges.After];
					Dalronia.Formatting.Alignment.ApplyAttributeOffset(this, this.Content2, alignment, parentAlignment, alignment.AboveMax, alignment.BelowMax, height, true, formatter.Options.DocumentReader);

					parentAlignment.ExtendFromAnchor(alignment, alignment.AboveMax, alignment.BelowMax);

					break;
				case Dalronia.Formatting.Layout.ContentKind.Image:
					// Image: the same extents as a container, each widened by the line gap times
					// the altitude or depth factor, matching ApplyAlignment. No height is passed
					// (NaN).
					this.Align = alignment = Dalronia.Formatting.Alignment.CreateAligned(this, parentAlignment, formatter.Options.DocumentReader, line);
					double gap = formatter.GetLineGapRatio(this.Content2.FindFont(line)) * this.Content2.Length;

					alignment.AboveMax = alignment.StartExtent = (this.Offsets.BorderBox[this.Parent.Edges.Before]) + (gap * formatter.AltitudeFactor);
					alignment.BelowMax = alignment.EndExtent = (this.Offsets.BorderBox[this.Parent.Edges.After]) + (gap * formatter.DepthFactor);

					Dalronia.Formatting.Alignment.ApplyAttributeOffset(this, this.Content2, alignment, parentAlignment, alignment.AboveMax, alignment.BelowMax, System.Double.NaN, true, formatter.Options.DocumentReader);
					parentAlignment.ExtendFromAnchor(alignment, alignment.AboveMax, alignment.BelowMax);

					break;
				case Dalronia.Formatting.Layout.ContentKind.Group:
				case Dalronia.Formatting.Layout.ContentKind.Tab:
					// Group or Tab: children are measured into this alignment, extents are merged,
					// and children then take their second pass before this box's own attribute
					// offset is applied and the parent is extended.
					this.Align = alignment = Dalronia.Formatting.Alignment.CreateFromContent(this, parentAlignment, formatter.Options.DocumentReader, line);

					if (this.Content2.SourceNode != null)
					{
						// When the layout data differs from the parent's, or the source node has
						// depth bit 4096 set, the source becomes a fixed length. That length
						// starts from the layout data, is replaced by the constraint value if it
						// is not NaN, and is clamped to [min, max]. For example, data 14, value
						// NaN and min 16 give 16.
						if (!this.Content2.Layout.LayoutData.Equals(parentAlignment.Source) || (this.Content2.SourceNode.Depth & 4096) != 0)
						{
							double length = this.Content2.Layout.LayoutData.Data.GetLength(0);

							if (!double.IsNaN(this.Constraints[this.Edges.Before].Value))
							{
								length = this.Constraints[this.Edges.Before].Value;
							}

							if (length < this.Constraints[this.Edges.Before].min)
							{
								length = this.Constraints[this.Edges.Before].min;
							}

							if (length > this.Constraints[this.Edges.Before].max)
							{
								length = this.Constraints[this.Edges.Before].max;
							}

							alignment.Source = (Geometry.SimpleFuzzy)Geometry.Create(length, System.Int32.MaxValue, false);
						}
					}

					foreach (Dalronia.Formatting.Layout.LayoutBox child in this.Children)
					{
						child.OnEndRender(alignment, line);
					}

					alignment.MergeExtents();
					foreach (Dalronia.Formatting.Layout.LayoutBox child in this.Children)
					{
						child.OnBeginRender(alignment, line);
					}

					Dalronia.Formatting.Alignment.ApplyAttributeOffset(this, this.Content2, alignment, parentAlignment, alignment.AboveMax, alignment.BelowMax, System.Double.NaN, false, formatter.Options.DocumentReader);

					parentAlignment.ExtendFromAnchor(alignment, alignment.AboveMax, alignment.BelowMax);

					break;
				case Dalronia.Formatting.Layout.ContentKind.Text:
					// Starts at negative infinity so that a segment with no measurable runs ends
					// at 0 rather than a stale value.
					double descent = System.Double.NegativeInfinity;
					double ascent = System.Double.NegativeInfinity;

					TextCursor end = this.CurrentSegment.End;
					TextEnumerator enumerator = new TextEnumerator(this.CurrentSegment.Start);

					double descentRatio = 0;
					double ascentRatio = 0;

					Font font = null;
					double scale = 0;

					// Skips break and removed runs. The maxima are taken over ratio times font
					// size for each font or size change, so a 12-point run with ascent ratio 0.8
					// contributes 9.6.
					while (enumerator.MoveNext(end, 66))
					{
						TextLine.TextRun run = enumerator.CurrentRun;

						if (!run.IsBreak && !run.IsRemoved)
						{
							// Font ratios are looked up again only when the font changes, while
							// the extents are updated whenever the font or its size changes.
							if (font != run.Format.Font || scale != enumerator.FontSize)
							{
								scale = enumerator.FontSize;
								if (font != run.Format.Font)
								{
									font = run.Format.Font;
									descentRatio = formatter.GetDescentRatio(font);
									ascentRatio = formatter.GetAscentRatio(font);
								}

								descent = System.Math.Max(descent, descentRatio * scale);
								ascent = System.Math.Max(ascent, ascentRatio * scale);
							}
						}
					}

					if (System.Double.IsNegativeInfinity(descent))
					{
						descent = 0;
					}

					if (System.Double.IsNegativeInfinity(ascent))
					{
						ascent = 0;
					}

					// Text raises the parent's four extents and records its own before and after
					// offsets, but builds no alignment of its own.
					parentAlignment.ScaledDescent = System.Math.Max(descent, parentAlignment.ScaledDescent);
					parentAlignment.ScaledAscent = System.Math.Max(ascent, parentAlignment.ScaledAscent);
					parentAlignment.StartExtent = System.Math.Max(ascent, parentAlignment.StartExtent);
					parentAlignment.EndExtent = System.Math.Max(descent, parentAlignment.EndExtent);
					this.Offsets[this.Edges.Before] = ascent;
					this.Offsets[this.Edges.After] = descent;
					parentAlignment.Extend(ascent, descent);
					break;
				case Dalronia.Formatting.Layout.ContentKind.Inline:
					break;
				case Dalronia.Formatting.Layout.ContentKind.Block2:
					break;
			}

			// Inline, Block2 and Text leave alignment null, so only boxes that built an alignment
			// get a running trailing offset.
			if (alignment != null)
			{
				alignment.TrailingOffset = parentAlignment.TrailingOffset + alignment.Offset;
			}
		}

		/// <summary>
		/// With border conditionality type 1, three of the settings flags are cleared. A null
		/// result from the base class is passed through unchanged.
		/// </summary>
		public override BorderSettings CreateRenderer()
		{
			BorderSettings settings = base.CreateRenderer();
			if (settings != null)
			{
				switch (this.Vocabulary.BorderConditionality.GetEffectiveValue(this.OwningContent).Type)
				{
					case 1:
						settings.TopFlexible = false;
						settings.BottomHidden = false;
						settings.RightFlexible = false;

						break;
				}
			}

			return settings;
		}

		/// <summary>
		/// Second pass, run only for boxes whose Align was set in OnEndRender. It shifts each
		/// alignment onto the parent's anchor and grows the parent's extents according to the
		/// parent's Placement.
		/// </summary>
		public override void OnBeginRender(Dalronia.Formatting.Alignment parentAlignment, TextLine line)
		{
			Dalronia.Formatting.Alignment alignment = this.Align;
			if (alignment == null)
			{
				return;
			}

			switch (this.Style.Type)
			{
				case Dalronia.Formatting.Layout.ContentKind.Image:
				case Dalronia.Formatting.Layout.ContentKind.Container:

					// For LineHeight placement, the shift is the mode of OffsetBorder on this
					// box's source. For example, source mode 20 with start plus end extents of 12
					// gives 4, so both extents grow by 4. FontHeight adds nothing.
					alignment.ApplyAnchorShift(parentAlignment);
					switch (parentAlignment.Placement)
					{
						case AlignMode.FontHeight:
							break;
						case AlignMode.MaxHeight:
							parentAlignment.ExtendStart(alignment, alignment.StartExtent, alignment.EndExtent);
							break;
						case AlignMode.LineHeight:
							double shift = this.OffsetBorder(alignment.Source, alignment.StartExtent + alignment.EndExtent).Data.Mode;

							parentAlignment.ExtendStart(alignment, alignment.StartExtent + shift, alignment.EndExtent + shift);
							break;
					}

					break;
				case Dalronia.Formatting.Layout.ContentKind.Group:
				case Dalronia.Formatting.Layout.ContentKind.Tab:
					foreach (LayoutBox child in this.Children)
					{
						child.OnBeginRender(alignment, line);
					}

					alignment.ApplyAnchorShift(parentAlignment);
					// A sum of negative infinity means nothing raised the extents, so all four are
					// reset to 0.
					if (double.IsNegativeInfinity(alignment.AboveMax + alignment.BelowMax))
					{
						alignment.AboveMax = alignment.BelowMax = alignment.EndExtent = alignment.StartExtent = 0;
					}

					// When this box's source differs from its parent's, it spreads any shortfall
					// between the source length and its content size. The shortfall goes into the
					// room the parent has beyond this box, in proportion above and below. For
					// example, a size of 12 against content 10, with spare 3 above and 1 below,
					// gives the before side 1.5 and the after side 0.5. Whatever still remains is
					// split in half.
					if (!object.ReferenceEquals(alignment.Source, parentAlignment.Source))
					{
						double size = alignment.Source.Data.GetLength(0);
						this.Offsets[this.Edges.Before] = alignment.AboveMax;
						this.Offsets[this.Edges.After] = alignment.BelowMax;
						if (size > this.Offsets.content.GetSize(this.Edges.Before))
						{
							double spare = System.Math.Max(parentAlignment.AboveMax - alignment.AboveMax, 0) + System.Math.Max(parentAlignment.BelowMax - alignment.BelowMax, 0);
							if (spare > 0)
							{
								if (size <= this.Offsets.content.GetSize(this.Edges.Before) + spare)
								{
									double excess = size - this.Offsets.content.GetSize(this.Edges.Before);
									this.Offsets[this.Edges.Before] += excess * System.Math.Max(parentAlignment.AboveMax - alignment.AboveMax, 0) / spare;
									this.Offsets[this.Edges.After] += excess * System.Math.Max(parentAlignment.BelowMax - alignment.BelowMax, 0) / spare;
								}
								else
								{
									this.Offsets[this.Edges.Before] = System.Math.Max(alignment.AboveMax, parentAlignment.AboveMax);
									this.Offsets[this.Edges.After] = System.Math.Max(alignment.BelowMax, parentAlignment.BelowMax);
								}
							}
						}

						double half = (size - this.Offsets.content.GetSize(this.Edges.Before)) / 2;
						if (half > 0)
						{
							this.Offsets[this.Edges.Before] += half;
							this.Offsets[this.Edges.After] += half;
						}
					}
					else
					{
						this.Offsets[this.Edges.Before] = alignment.AboveMax;
						this.Offsets[this.Edges.After] = alignment.BelowMax;
					}

					// MaxHeight grows the parent by this box's offsets, and LineHeight grows it by
					// the border box. FontHeight leaves the parent unchanged.
					switch (parentAlignment.Placement)
					{
						case AlignMode.FontHeight:
							break;
						case AlignMode.MaxHeight:
							parentAlignment.ExtendStart(alignment, this.Offsets[this.Edges.Before], this.Offsets[this.Edges.After]);
							break;
						case AlignMode.LineHeight:
							parentAlignment.ExtendStart(alignment, this.Offsets.BorderBox[this.Edges.Before], this.Offsets.BorderBox[this.Edges.After]);
							break;
					}

					break;
				case Dalronia.Formatting.Layout.ContentKind.LineBreak:
					alignment.ApplyAnchorShift(parentAlignment);
					break;
				case Dalronia.Formatting.Layout.ContentKind.Inline:
					break;
				case Dalronia.Formatting.Layout.ContentKind.Block2:
					break;
			}
		}

		/// <summary>
		/// Splitting is refused while Options.needsResolve is set.
		/// </summary>
		protected override bool CanSplit()
		{
			return !this.Options.needsResolve;
		}

		/// <summary>
		/// Clearance: how far this box must move down past terminal boxes in the current stage.
		/// Inline boxes, boxes without content, and a missing current stage give 0. For each
		/// cleared box, the distance is its after bound less the current path length. The largest
		/// distance wins, and results below 0 give 0 because max starts at 0.
		/// </summary>
		protected override double GetLeadingSpace(ContextState state)
		{
			if (this.Content2 == null || state.document.currentStage == null || this.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Inline)
			{
				return 0;
			}

			double max = 0;
			Dalronia.Formatting.Layout.LayoutBox box = state.document.currentStage.Owner as Dalronia.Formatting.Layout.LayoutBox;
			if (box != null && box.Boxes != null)
			{
				int type = this.Vocabulary.Clear.GetEffectiveValue(this.Content2).Type;
				foreach (Dalronia.Formatting.Layout.LayoutBox child in box.Boxes)
				{
					if (child.Style.IsTerminal)
					{
						bool clear;
						// Clear type 7 clears everything, and types 1 to 4 test the terminal box's
						// ActiveLayer bits against the end, start, right or left edge. Types 5 and
						// 6 pick a page edge by CanBreak when the page runs parallel to the box,
						// and otherwise clear everything. Other types clear nothing.
						switch (type)
						{
							case 7:
								clear = true;
								break;
							case 1:
								clear = ((int)child.Constraint.ActiveLayer & (int)this.Edges.End) != 0;
								break;
							case 2:
								clear = ((int)child.Constraint.ActiveLayer & (int)this.Edges.Start) != 0;
								break;
							case 3:
								clear = ((int)child.Constraint.ActiveLayer & (int)this.Edges.Right) != 0;
								break;
							case 4:
								clear = ((int)child.Constraint.ActiveLayer & (int)this.Edges.Left) != 0;
								break;
							case 5:
								Dalronia.Formatting.Layout.LayoutBox innerPage = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Page);
								if (Sides.IsParallel(box.Edges.End, innerPage.Edges.End))
								{
									clear = ((int)child.Constraint.ActiveLayer & (int)(innerPage.CanBreak ? innerPage.Edges.Start : innerPage.Edges.End)) != 0;
								}
								else
								{
									clear = true;
								}

								break;
							case 6:
								Dalronia.Formatting.Layout.LayoutBox outerPage = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Page);
								if (Sides.IsParallel(box.Edges.End, outerPage.Edges.End))
								{
									clear = ((int)child.Constraint.ActiveLayer & (int)(outerPage.CanBreak ? outerPage.Edges.End : outerPage.Edges.Start)) != 0;
								}
								else
								{
									clear = true;
								}

								break;
							default:
								clear = false;
								break;
						}

						if (clear)
						{
							max = System.Math.Max(max, child.Constraint.Bounds[box.Edges.After] - state.document.GetPathLength(0));
						}
					}
				}
			}

			return max;
		}

		/// <summary>
		/// Builds the float constraint. The owner is the nearest Container or Ancestor box, and its
		/// absence throws InvalidOperationException.
		/// </summary>
		protected override BoxConstraint CreateOptions(ContextState state)
		{
			BoxConstraint constraint = new BoxConstraint();
			Dalronia.Formatting.Layout.LayoutBox owner = this.Parent;
			while (owner != null && (owner.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Container && owner.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Ancestor))
			{
				owner = owner.Parent;
			}

			if (owner == null)
			{
				throw new System.InvalidOperationException();
			}

			constraint.Owner = owner;
			if (this.Options.IsSpecial(this.Content2))
			{
				constraint.ActiveLayer = Dalronia.Alignment2.Vertical;
			}
			else
			{
				AttributeValue attribute = this.Vocabulary.Float.GetEffectiveValue(this.Content2);
				// ActiveLayer is 15 XOR the chosen side's flag, so it holds the four side flags
				// with that side removed. For example, a side flag of 4 gives 11. GetLeadingSpace
				// tests these same bits. Float types 2 and 4 use the start side, types 3 and 5 the
				// end side, types 6 and 7 a page side chosen by CanBreak, and any other type
				// throws.
				switch (attribute.Type)
				{
					case 2:
					case 4:
						constraint.ActiveLayer = (Dalronia.Alignment2)(15 ^ (int)owner.Edges.Start);
						break;
					case 3:
					case 5:
						constraint.ActiveLayer = (Dalronia.Alignment2)(15 ^ (int)owner.Edges.End);
						break;
					case 6:
						Dalronia.Formatting.Layout.LayoutBox innerPage = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Page);
						if (Sides.IsParallel(innerPage.Edges.Start, owner.Edges.Start))
						{
							constraint.ActiveLayer = (Dalronia.Alignment2)(15 ^ (int)(innerPage.CanBreak ? innerPage.Edges.Start : innerPage.Edges.End));
						}
						else
						{
							constraint.ActiveLayer = (Dalronia.Alignment2)(15 ^ (int)owner.Edges.Start);
						}

						break;
					case 7:
						Dalronia.Formatting.Layout.LayoutBox outerPage = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Page);
						if (Sides.IsParallel(outerPage.Edges.Start, owner.Edges.Start))
						{
							constraint.ActiveLayer = (Dalronia.Alignment2)(15 ^ (int)(outerPage.CanBreak ? outerPage.Edges.End : outerPage.Edges.Start));
						}
						else
						{
							constraint.ActiveLayer = (Dalronia.Alignment2)(15 ^ (int)owner.Edges.End);
						}

						break;
					default:
						throw new System.InvalidOperationException();
				}
			}

			return constraint;
		}

		/// <summary>
		/// Fills the keep-together spec. Page-number and citation elements are marked infinitely
		/// kept within both column and page, so they never split.
		/// </summary>
		public override void Prepare(ref LengthSpec spec)
		{
			if (this.Content2 != null && this.Content2.SourceNode != null)
			{
				switch (this.Content2.SourceNode.Name.Code)
				{
					case 587: // page-number
					case 588: // page-number-citation
					case 589: // page-number-citation-last
					case 686: // scaling-value-citation
						spec.ComputedColumn = float.PositiveInfinity;
						spec.ComputedPage = float.PositiveInfinity;
						break;
				}
			}

			if (this.Content2 != null)
			{
				AttributeNames2 names = this.Vocabulary;
				// Keep-together rules come first. A page-break-inside of type 2 then forces
				// infinite column and page keeps, whatever those rules set.
				KeepTogetherAttribute.ApplyKeepRules(this.Content2, null, null, names.KeepTogetherWithinLine, names.KeepTogetherWithinColumn, names.KeepTogetherWithinPage, names.KeepTogether, ref spec);

				AttributeValue attribute = this.Options.Options.DocumentReader.PageBreakInside.GetEffectiveValue(this.Content2);

				if (attribute != null)
				{
					switch (attribute.Type)
					{
						case 2:
							spec.ComputedColumn = float.PositiveInfinity;
							spec.ComputedPage = float.PositiveInfinity;
							break;
					}
				}

				// Positioned boxes take part in keeps only when their layout is fixed.
				if (this.Style.IsPositioned)
				{
					spec.Disabled = !this.Content2.Layout.IsFixed;
				}
			}
		}

		/// <summary>
		/// Renders the box with bookkeeping around base.Process. In the preliminary pass, it
		/// records which page each id lands on. In the final pass, it records each id's destination
		/// rectangle and emits link annotations. An optional-content clip opened before rendering
		/// is closed at the very end.
		/// </summary>
		public override void Process(Vector origin, LayoutContext context)
		{
			string name = null;

			AttributeValue attribute;
			if (this.Content2 != null)
			{
				attribute = this.Vocabulary.Id.GetEffectiveValue(this.Content2);
				if (attribute != null)
				{
					name = attribute.ToString();
				}
			}

			// pageMap keeps the first page an id appears on, while namedPages is overwritten each
			// time, so it ends with the last page.
			if (!string.IsNullOrEmpty(name) && this.Options.IsPreliminary)
			{
				if (!this.Options.pageMap.ContainsKey(name))
				{
					this.Options.pageMap.Add(name, this.Options.CurrentPage);
				}

				this.Options.namedPages[name] = this.Options.CurrentPage;
			}

			Measurement layer = this.CreateBackground();
			int depth = -1;
			int index;
			// A content layer matching a page-sequence key registers an optional-content group
			// named after that sequence. It also overwrites the default BaseState with that
			// sequence's flag and opens a clip whose depth is restored after everything below.
			if (this.TryFindContentGroup(layer, out index))
			{
				string groupName = ((XslFoFormatter)this.Options).PageSequenceNames[index];
				bool visible = ((XslFoFormatter)this.Options).PageSequenceFlags[index];

				OptionalContentGroup group = this.Options.Renderer.Factory.Selections.Add(groupName, groupName);
				this.Options.Renderer.Factory.Selections.Default.BaseState = visible;
				this.Options.Renderer.Factory.Selections.Default.Order.Add(group, groupName);

				depth = this.Options.Renderer.Source.AddClip(group);
			}

			base.Process(origin, context);

			// The destination rectangle is the border box mapped through the page's EndArrow
			// matrix and reduced to its bounding box. It is recorded only when the renderer source
			// is a Page.
			if (!string.IsNullOrEmpty(name) && !this.Options.IsPreliminary)
			{
				PublishedPage page = this.Options.Renderer.Source as PublishedPage;

				if (page != null)
				{
					this.Options.Renderer.Factory.Styles[name, this.Options].AddPosition(page, Dalronia.Drawing.Matrix2Geometry.Transform(page.State.EndArrow, (IBoxGeometry)this.Offsets.BorderBox.ToRectangle(this.Origin, context)).BBox);
				}
			}

			if (!this.Options.IsPreliminary && this.Content2 != null && this.Content2.SourceNode != null && this.Content2.SourceNode.Name.Code == 58) // basic-link
			{
				PublishedPage page = this.Options.Renderer.Source as PublishedPage;
				if (page != null)
				{
					Dalronia.Drawing.Layout.IStyled target = null;
					AttributeValue destination = this.Vocabulary.ExternalDestination.GetEffectiveValue(this.Content2);
					// External-destination wins over internal-destination. With neither present,
					// the link is still added with a null target.
					if (destination != null)
					{
						target = this.Options.Renderer.Source.Host.Fonts.CreateFont(this.StripBraces(destination.ToString()), null, true, this.Options);
					}
					else if ((destination = this.Vocabulary.InternalDestination.GetEffectiveValue(this.Content2)) != null)
					{
						target = this.Options.Renderer.Source.Host.Fonts.CreateImage(destination.ToString(), (PageSet)this.Options);
					}

					var link = new Dalronia.Drawing.Layout.PlacedElement(Dalronia.Drawing.Matrix2Geometry.Transform(page.State.EndArrow, (IBoxGeometry)this.Offsets.BorderBox.ToRectangle(this.Origin, context)).BBox, null, target, null);
					this.Options.Renderer.Source.PendingOps.Add(link);
				}
			}

			if (depth != -1)
			{
				this.Options.Renderer.Source.RestoreDepth(depth);
			}
		}

		/// <summary>
		/// Removes one surrounding pair of braces, so "{x}" becomes "x", while a value with only
		/// one brace is returned unchanged. An empty string throws at value[0].
		/// </summary>
		private string StripBraces(string value)
		{
			if (value[0] == '{' && value[value.Length - 1] == '}')
			{
				return value.Substring(1, value.Length - 2);
			}
			else
			{
				return value;
			}
		}

		/// <summary>
		/// Linear scan of PageSequenceNames. The dictionary key is returned as the index, and
		/// Process uses it to read both PageSequenceNames and PageSequenceFlags.
		/// </summary>
		private bool TryFindContentGroup(Measurement layer, out int index)
		{
			index = -1;

			if (layer == null)
			{
				return false;
			}

			foreach (KeyValuePair<int, string> entry in ((XslFoFormatter)this.Options).PageSequenceNames)
			{
				if (layer.CompareTo(new Measurement(entry.Key)) == 0)
				{
					index = entry.Key;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Applies before-side rules: break-before, page-break-before and keep-with-previous at
		/// line, column and page level.
		/// </summary>
		public override void Finish(ref LengthSpec spec)
		{
			if (this.Content2 != null)
			{
				AttributeNames2 names = this.Vocabulary;
				KeepTogetherAttribute.ApplyKeepRules(this.Content2, names.BreakBefore, names.PageBreakBefore, names.KeepWithPreviousWithinLine, names.KeepWithPreviousWithinColumn, names.KeepWithPreviousWithinPage, names.KeepWithPrevious, ref spec);
			}
		}

		/// <summary>
		/// Applies after-side rules: break-after, page-break-after and keep-with-next at line,
		/// column and page level.
		/// </summary>
		public override void ApplyFixedSize(ref LengthSpec spec)
		{
			if (this.Content2 != null)
			{
				AttributeNames2 names = this.Vocabulary;
				KeepTogetherAttribute.ApplyKeepRules(this.Content2, names.BreakAfter, names.PageBreakAfter, names.KeepWithNextWithinLine, names.KeepWithNextWithinColumn, names.KeepWithNextWithinPage, names.KeepWithNext, ref spec);
			}
		}

		protected internal override Geometry CreateSpacing()
		{
			return ((XslFoFormatter)this.Options).ComputeInlineConstraints(this.Content2, this);
		}

		protected internal override Geometry.Data CreateSpacingData(double value)
		{
			return ((XslFoFormatter)this.Options).ComputeLengthRange(this.Content2, this, value);
		}

		/// <summary>
		/// List-block (local name 454) is arranged as a two-part list table, and every other
		/// element as a real table. Both paths require Content2.Children3 to be a TableContent.
		/// </summary>
		protected override void OnArrangeContent(EdgeValues bounds)
		{
			if (this.Content2.SourceNode.Name.LocalName.Code == 454) // list-block
			{
				this.ArrangeListItem();
				return;
			}

			this.ArrangeTable();
		}

		/// <summary>
		/// Fills the table model from the FO tree: borders, width, layout mode and spacing first,
		/// then column slots and row groups from the children, then column entries with keeps, and
		/// finally vertical alignment and borders for each cell.
		/// </summary>
		private void ArrangeTable()
		{
			TableContent table = (TableContent)this.Content2.Children3;
			IXmlNode node = this.Content2.SourceNode;
			AttributeNames2 names = ((XslFoFormatter)this.Options).Names2;

			Dalronia.Formatting.Border.BorderParser borders = ((XslFoFormatter)this.Options).Borders;

			double horizontalSpacing = double.NaN;
			double verticalSpacing = double.NaN;
			AttributeValue attribute = node.Attributes[names.BorderCollapse];
			// Border-collapse type 3 reads the separation. A single border-separation value sets
			// both directions, otherwise the two direction components are read separately. A
			// negative or missing value becomes 0. Under any other type both spacings stay NaN.
			if (attribute.Type == 3)
			{
				LengthAttribute spacing = node.Attributes[names.BorderSeparation] as LengthAttribute;

				if (spacing != null)
				{
					verticalSpacing = spacing.GetLength(AttributeKind.Scale, null, null);

					if (verticalSpacing < 0)
					{
						verticalSpacing = double.NaN;
					}

					horizontalSpacing = verticalSpacing;
				}
				else
				{
					spacing = node.Attributes[names.BorderSeparationBlockProgressionDirection] as LengthAttribute;
					if (spacing != null)
					{
						verticalSpacing = spacing.GetLength(AttributeKind.Scale, null, null);

						if (verticalSpacing < 0)
						{
							verticalSpacing = double.NaN;
						}
					}

					spacing = node.Attributes[names.BorderSeparationInlineProgressionDirection] as LengthAttribute;
					if (spacing != null)
					{
						horizontalSpacing = spacing.GetLength(AttributeKind.Scale, null, null);

						if (horizontalSpacing < 0)
						{
							horizontalSpacing = double.NaN;
						}
					}
				}

				if (double.IsNaN(horizontalSpacing))
				{
					horizontalSpacing = 0;
				}

				if (double.IsNaN(verticalSpacing))
				{
					verticalSpacing = 0;
				}
			}

			table.Borders = borders.Parse(node, this, false);

			table.TableWidth = node.Attributes[names.Width] as LengthAttribute;
			if (table.TableWidth != null)
			{
				table.TableWidth = table.TableWidth.DistributeLength(this, null, false);
			}

			// Table-layout type 2 selects Fixed, and every other value selects Auto.
			table.LayoutMode = names.TableLayout.GetEffectiveValue(node).Type == 2 ? TableLayoutMode.Fixed : TableLayoutMode.Auto;

			table.Spacing = node.Attributes[names.BorderSeparation] as LengthAttribute;
			if (table.Spacing != null)
			{
				table.Spacing = table.Spacing.DistributeLength(this, null, false);
			}

			table.HorizontalMode = TableContent.ColumnWidthMode.Default;
			table.VerticalMode = TableContent.ColumnWidthMode.Default;

			// row is the first row index of the next row group, column is the next free column
			// slot, and group counts the header and body groups assigned so far.
			int row = 0, column = 0, group = 0;

			IXmlNode trailingGroup = null;
			foreach (IXmlNode child in node.Children)
			{
				switch (child.Name.LocalName.Code)
				{
					case 785: // table-column
						IMutableSideValues<Dalronia.Formatting.Border> columnBorders = borders.Parse(child, this, false);
						AttributeValue value;
						int span, repeat;
						switch ((value = child.Attributes[names.NumberColumnsSpanned]).Type)
						{
							case -1:
								// Spans and repeats are rounded and raised to at least 1. For
								// example, 2.6 gives 3 and 0 gives 1.
								span = (int)System.Math.Round(((LengthAttribute)value).GetLength(AttributeKind.None, null, null));
								if (span < 1)
								{
									span = 1;
								}
								break;
							default:
								span = 1;
								break;
						}
						switch ((value = child.Attributes[names.NumberColumnsRepeated]).Type)
						{
							case -1:
								repeat = (int)System.Math.Round(((LengthAttribute)value).GetLength(AttributeKind.None, null, null));
								if (repeat < 1)
								{
									repeat = 1;
								}
								break;
							default:
								repeat = 1;
								break;
						}
						int previous = column;
						if ((value = child.Attributes[names.ColumnNumber]) != null)
						{
							switch (value.Type)
							{
								case -1:
									// column-number is 1-based and becomes 0-based here. A result
									// below 1 keeps the previous position, so column-number 3
									// gives 2, while 1 gives 0 and is replaced by the previous
									// column.
									column = (int)System.Math.Round(((LengthAttribute)value).GetLength(AttributeKind.None, null, null)) - 1;
									if (column < 1)
									{
										column = previous;
									}
									break;
							}
						}
						LengthAttribute width = child.Attributes[names.ColumnWidth] as LengthAttribute;
						// When attribute key 5935 is present with type 3, the column width is
						// dropped and left unset.
						if (child.Attributes[5935] != null && child.Attributes[5935].Type == 3)
						{
							width = null;
						}
						if (width != null)
						{
							width = width.DistributeLength(this, null, true);
						}
						for (int i = 0; i < repeat; i++)
						{
							// Each repetition clamps the span to the remaining columns, and the
							// same slot object fills every index it covers. For example, with 4
							// columns, column 3 and span 2, the span becomes 1. If column already
							// reaches Columns, the span is zero or negative and nothing is stored.
							if (column + span > table.Columns)
							{
								span = table.Columns - column;
							}
							TableContent.CellSlot slot = new TableContent.CellSlot(column, span, width, columnBorders, child);
							int slotColumn = column;
							column += span;
							while (slotColumn < column)
							{
								table.ColumnSlots[slotColumn] = slot;
								slotColumn++;
							}
						}
						break;
					case 787: // table-header
						this.AssignRowGroup(borders, child, table, group, row);
						row += table.GroupRowCounts[group];
						group++;
						break;
					case 782: // table-body
						this.AssignRowGroup(borders, child, table, group, row);
						row += table.GroupRowCounts[group];
						group++;
						break;
					// The footer is held back and assigned after all headers and bodies, so its
					// rows follow theirs. Only the last footer child is kept.
					case 786: // table-footer
						trailingGroup = child;
						break;
					case 5333:
						break;
				}
			}

			// In a two-column table where exactly one column has a percentage width under 100, the
			// other column receives the remainder. For example, 30% gives the other column 70%.
			// The checks start with column 0.
			if (table.ColumnSlots.Length == 2)
			{
				if (table.ColumnSlots[0] != null)
				{
					NumberAttribute first = table.ColumnSlots[0].Width as NumberAttribute;
					if (first != null && (first.Unit == AttributeKind.Percent && first.Number < 100))
					{
						if (table.ColumnSlots[1] == null)
						{
							table.ColumnSlots[1] = new TableContent.CellSlot(1, 1, new NumberAttribute(100 - first.Number, AttributeKind.Percent), borders.Parse(null, this, false), null);
						}
						else
						{
							table.ColumnSlots[1] = new TableContent.CellSlot(1, 1, new NumberAttribute(100 - first.Number, AttributeKind.Percent), table.ColumnSlots[1].Border, table.ColumnSlots[1].Element);
						}
					}
				}
				else if (table.ColumnSlots[1] != null)
				{
					NumberAttribute second = table.ColumnSlots[1].Width as NumberAttribute;
					if (second != null && (second.Unit == AttributeKind.Percent && second.Number < 100))
					{
						if (table.ColumnSlots[0] == null)
						{
							table.ColumnSlots[0] = new TableContent.CellSlot(0, 1, new NumberAttribute(100 - second.Number, AttributeKind.Percent), borders.Parse(null, this, false), null);
						}
						else
						{
							table.ColumnSlots[0] = new TableContent.CellSlot(0, 1, new NumberAttribute(100 - second.Number, AttributeKind.Percent), table.ColumnSlots[1].Border, table.ColumnSlots[1].Element);
						}
					}
				}
			}

			if (trailingGroup != null)
			{
				this.AssignRowGroup(borders, trailingGroup, table, group, row);
			}

			// Builds an entry for each column element, with spacing and keeps. Keep-together here
			// reads only line and column level, unlike ArrangeListItem, which also reads page and
			// generic keeps.
			for (int i = 0; i < table.ColumnElements.Count; i++)
			{
				table.ColumnEntries[i] = new TableContent.ColumnEntry(borders.Parse(table.ColumnElements[i], this, false), horizontalSpacing, verticalSpacing, table.ColumnElements[i]);

				LengthSpec keepBefore = LengthSpec.Auto;
				KeepTogetherAttribute.ApplyKeepRules(table.ColumnElements[i], null, null, names.KeepWithPreviousWithinLine, names.KeepWithPreviousWithinColumn, names.KeepWithPreviousWithinPage, names.KeepWithPrevious, ref keepBefore);
				table.ColumnEntries[i].KeepBefore = keepBefore;

				LengthSpec keepAfter = LengthSpec.Auto;
				KeepTogetherAttribute.ApplyKeepRules(table.ColumnElements[i], null, null, names.KeepWithNextWithinLine, names.KeepWithNextWithinColumn, names.KeepWithNextWithinPage, names.KeepWithNext, ref keepAfter);
				table.ColumnEntries[i].KeepAfter = keepAfter;

				LengthSpec keepTogether = LengthSpec.Auto;
				KeepTogetherAttribute.ApplyKeepRules(table.ColumnElements[i], null, null, names.KeepTogetherWithinLine, names.KeepTogetherWithinColumn, null, null, ref keepTogether);
				table.ColumnEntries[i].KeepTogether = keepTogether;
			}

			for (int i = 0; i < table.HeaderRows + table.BodyRows + table.FooterRows; i++)
			{
				for (int j = 0; j < table.Columns; j++)
				{
					int offset;
					TableContent.TableCell cell = table.GetCell(i, j, out offset);
					if (cell != null)
					{
						// A spanned cell is visited from every slot it covers. These two checks
						// run its setup only at its top-left slot, so each cell is handled once.
						if (cell.Row + offset == i)
						{
							if (cell.Column == j)
							{
								cell.MinWidth = double.NaN;
								cell.MaxWidth = double.NaN;
								cell.Width = null;
								ContentElement cellContent = cell.Content;

								// Display-align type 1 becomes Baseline only when relative-align
								// is type 2, and Top otherwise. Types 2, 3 and 4 give Top, Middle
								// and Bottom, and unknown types give Top.
								switch (names.DisplayAlign.GetEffectiveValue(cellContent.SourceNode).Type)
								{
									case 1:
										switch (names.RelativeAlign.GetEffectiveValue(cellContent.SourceNode).Type)
										{
											case 2:
												cell.VerticalAlign = CellVerticalAlign.Baseline;
												break;
											default:
												cell.VerticalAlign = CellVerticalAlign.Top;
												break;
										}

										break;
									case 2:
										cell.VerticalAlign = CellVerticalAlign.Top;
										break;
									case 4:
										cell.VerticalAlign = CellVerticalAlign.Bottom;
										break;
									case 3:
										cell.VerticalAlign = CellVerticalAlign.Middle;
										break;
									default:
										cell.VerticalAlign = CellVerticalAlign.Top;
										break;
								}

								TableContent.CellBorder cellBorder = new TableContent.CellBorder(borders.Parse(cellContent.SourceNode, this, false));
								// One border object is shared by every slot in the cell's row and
								// column span.
								for (int r = cell.Row + offset; r < cell.Row + offset + cell.RowSpan; r++)
								{
									for (int c = cell.Column; c < cell.Column + cell.ColSpan; c++)
									{
										table.CellBorders[r, c] = cellBorder;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Empty groups are skipped. Otherwise every row of the group, starting at firstRow, points
		/// at the same RowSpan carrying the group's borders. The row count comes from
		/// table.GroupRowCounts for this group index.
		/// </summary>
		private void AssignRowGroup(Dalronia.Formatting.Border.BorderParser parser, IXmlNode groupNode, TableContent table, int groupIndex, int firstRow)
		{
			if (groupNode.Children != null && groupNode.Children.Count > 0)
			{
				IMutableSideValues<Dalronia.Formatting.Border> groupBorders = parser.Parse(groupNode, this, false);
				int count = table.GroupRowCounts[groupIndex];
				TableContent.RowSpan span = new TableContent.RowSpan(firstRow, count, groupBorders, groupNode);
				for (int i = 0; i < count; i++)
				{
					table.RowGroups[firstRow + i] = span;
				}
			}
		}

		/// <summary>
		/// Lays out a list block as a full-width (100%) auto-layout table with no cell borders. The
		/// first column gets the label width and every other column gets the remaining width.
		/// </summary>
		private void ArrangeListItem()
		{
			TableContent table = (TableContent)this.Content2.Children3;
			Dalronia.Formatting.Border.BorderParser borders = ((XslFoFormatter)this.Options).Borders;
			table.LayoutMode = TableLayoutMode.Auto;
			table.HorizontalMode = TableContent.ColumnWidthMode.Default;
			table.VerticalMode = TableContent.ColumnWidthMode.Default;
			table.TableWidth = new NumberAttribute(100, AttributeKind.Percent);

			XslFoFormatter formatter = (XslFoFormatter)this.Options;
			// Text preparation runs before the borders and paddings are parsed from the list
			// content.
			formatter.PrepareText();

			table.Borders = formatter.Borders.Parse(this.Content2, this, false);
			IMutableSideValues<Padding> paddings = ((XslFoFormatter)this.Options).Paddings.Read(this.Content2, this, false);
			// Label width is provisional-distance-between-starts plus the start padding. For
			// example, 24 + 6 gives 30, so the other columns get 100% - 30.
			double labelWidth = ((LengthAttribute)formatter.Names2.ProvisionalDistanceBetweenStarts.GetEffectiveValue(this.Content2)).GetLength(AttributeKind.Scale, this, 2560 | (int)this.Edges.End) + paddings[this.Edges.Start].Length;
			AttributeNames2 names = ((XslFoFormatter)this.Options).Names2;

			for (int i = 0; i < table.ColumnElements.Count; i++)
			{
				table.ColumnEntries[i] = new TableContent.ColumnEntry(borders.Parse(table.ColumnElements[i], this, false), double.NaN, double.NaN, table.ColumnElements[i]);

				LengthSpec keepBefore = LengthSpec.Auto;
				KeepTogetherAttribute.ApplyKeepRules(table.ColumnElements[i], null, null, names.KeepWithPreviousWithinLine, names.KeepWithPreviousWithinColumn, names.KeepWithPreviousWithinPage, names.KeepWithPrevious, ref keepBefore);
				table.ColumnEntries[i].KeepBefore = keepBefore;

				LengthSpec keepAfter = LengthSpec.Auto;
				KeepTogetherAttribute.ApplyKeepRules(table.ColumnElements[i], null, null, names.KeepWithNextWithinLine, names.KeepWithNextWithinColumn, names.KeepWithNextWithinPage, names.KeepWithNext, ref keepAfter);
				table.ColumnEntries[i].KeepAfter = keepAfter;

				LengthSpec keepTogether = LengthSpec.Auto;
				KeepTogetherAttribute.ApplyKeepRules(table.ColumnElements[i], null, null, names.KeepTogetherWithinLine, names.KeepTogetherWithinColumn, names.KeepTogetherWithinPage, names.KeepTogether, ref keepTogether);
				table.ColumnEntries[i].KeepTogether = keepTogether;
			}

			// cells
			for (int i = 0; i < table.BodyRows; i++)
			{
				for (int j = 0; j < table.Columns; j++)
				{
					TableContent.TableCell cell = table[i, j];
					if (cell != null)
					{
						cell.MinWidth = double.NaN;
						cell.MaxWidth = double.NaN;
						if (j == 0)
						{
							cell.Width = new NumberAttribute(labelWidth, AttributeKind.Scale);
						}
						else
						{
							cell.Width = (LengthAttribute)new NumberAttribute(100, AttributeKind.Percent) - (LengthAttribute)new NumberAttribute(labelWidth, AttributeKind.Scale);
						}

						table.CellBorders[i, j] = EmptyCellBorder;
					}
				}
			}
		}

		/// <summary>
		/// A list-item-label or list-item-body takes its style from the parent node (the list
		/// item). A null result means there is no content or source node, or the style builder
		/// rejected the node.
		/// </summary>
		protected override Dalronia.Xml.Styles.Style CreateXmlContent()
		{
			if (this.Content2 == null)
			{
				return null;
			}

			if (this.Content2.SourceNode == null)
			{
				return null;
			}

			IXmlNode node = this.Source;
			switch (this.Content2.SourceNode.Name.Code)
			{
				case 457: // list-item-label
				case 456: // list-item-body
					node = this.Source.Parent;
					break;
			}

			XslFoFormatter formatter = (XslFoFormatter)this.Options;
			if (formatter.StyleBuilder.Apply(node))
			{
				return formatter.StyleBuilder.Create();
			}
			else
			{
				return null;
			}
		}

		public override Vector ComputeLocation(Vector origin, LayoutContext context, LayoutContext range)
		{
			Vector location = base.ComputeLocation(origin, context, range);

			// Deferred boxes are relocated by axis orientation. Orientation 4 uses the container's
			// origin and 3 uses the nearest embedded ancestor, with no null check on the way up.
			// Other orientations keep the base location.
			if (this.Style.IsDeferred)
			{
				switch (((XslFoFormatter)this.Options).GetAxisOrientation(this.ContentElement))
				{
					case 4:
						Dalronia.Formatting.Layout.LayoutBox container = this.Container;
						location = container.Origin;

						break;
					case 3:
						Dalronia.Formatting.Layout.LayoutBox embedding = this.Parent;
						while (!((ElementFormatter)embedding.Style).IsEmbedded)
						{
							embedding = embedding.Parent;
						}

						location = embedding.Origin;
						break;
				}
			}

			if (this.Content2 != null)
			{
				FoElement element = (FoElement)this.Content2.SourceNode;
				if (element != null)
				{
					bool relative = false;
					// relative-position, when present, decides alone. position is consulted only
					// when relative-position is absent, and in both cases type 2 means relative.
					AttributeValue position = element.Attributes[this.Vocabulary.RelativePosition];

					if (position == null)
					{
						AttributeValue fallback = element.Attributes[this.Vocabulary.Position];
						if (fallback != null && fallback.Type == 2)
						{
							relative = true;
						}
					}
					else
					{
						relative = position.Type == 2;
					}

					if (relative)
					{
						EdgeValues offsets = new EdgeValues(double.NaN, double.NaN, double.NaN, double.NaN);
						AttributeValue offset = this.Vocabulary.Left.GetEffectiveValue(this.Content2);
						if (offset.Type == -1)
						{
							offsets[context.Left] = ((LengthAttribute)offset).GetLength(AttributeKind.Scale, this, 1793);
						}

						offset = this.Vocabulary.Bottom.GetEffectiveValue(this.Content2);
						if (offset.Type == -1)
						{
							offsets[context.Bottom] = ((LengthAttribute)offset).GetLength(AttributeKind.Scale, this, 1794);
						}

						offset = this.Vocabulary.Right.GetEffectiveValue(this.Content2);
						if (offset.Type == -1)
						{
							offsets[context.Right] = ((LengthAttribute)offset).GetLength(AttributeKind.Scale, this, 1796);
						}

						offset = this.Vocabulary.Top.GetEffectiveValue(this.Content2);
						if (offset.Type == -1)
						{
							offsets[context.Top] = ((LengthAttribute)offset).GetLength(AttributeKind.Scale, this, 1800);
						}

						// Left takes precedence over right and top over bottom, and sides whose
						// lengths resolved to NaN are skipped. Each applied offset is subtracted
						// as a vector along its side.
						if (!double.IsNaN(offsets[context.Left]))
						{
							location = location - Sides.ToVector(context.Left, offsets[context.Left]);
						}
						else if (!double.IsNaN(offsets[context.Right]))
						{
							location = location - Sides.ToVector(context.Right, offsets[context.Right]);
						}

						if (!double.IsNaN(offsets[context.Top]))
						{
							location = location - Sides.ToVector(context.Top, offsets[context.Top]);
						}
						else if (!double.IsNaN(offsets[context.Bottom]))
						{
							location = location - Sides.ToVector(context.Bottom, offsets[context.Bottom]);
						}
					}
				}
			}
			return location;
		}

		/// <summary>
		/// Reads the colour from the source node's own attribute collection rather than through
		/// GetEffectiveValue. Any case that yields no colour falls back to the base behaviour.
		/// </summary>
		protected internal override void ApplyColorStyle()
		{
			ContentElement content = this.Content2;
			if (content == null || content.SourceNode == null)
			{
				base.ApplyColorStyle();
				return;
			}

			ColorValue color = this.ResolveColor(content.SourceNode.Attributes[this.Vocabulary.Color]);
			if (color == null)
			{
				base.ApplyColorStyle();
				return;
			}

			this.Publisher.Source.SetFillColor(color);
		}

		/// <summary>
		/// Same colour lookup as ApplyColorStyle, returning the colour's components. It falls back
		/// to the base class when no colour resolves.
		/// </summary>
		protected internal override double[] GetColorComponents()
		{
			ContentElement content = this.Content2;
			if (content == null || content.SourceNode == null)
			{
				return base.GetColorComponents();
			}

			ColorValue color = this.ResolveColor(content.SourceNode.Attributes[this.Vocabulary.Color]);
			if (color == null)
			{
				return base.GetColorComponents();
			}

			return color.Components;
		}

		/// <summary>
		/// Type -4 is a plain colour. Type -5 is a list holding a fallback colour at index 0 and a
		/// named colour function at index 1. Other types give null.
		/// </summary>
		private ColorValue ResolveColor(AttributeValue attribute)
		{
			if (attribute == null)
			{
				return null;
			}

			switch (attribute.Type)
			{
				case -4:
					return ((attribute as ColorAttribute).Color);
				case -5:
					NamedColorAttribute named = ((ListAttribute)attribute).Items[1] as NamedColorAttribute;

					if (named != null)
					{
						string profileUrl;
						// The function name is looked up in NamedValues to find a profile URL. The
						// profile is built with one channel per function component and is cached
						// only after it builds successfully.
						if (((XslFoFormatter)this.Options).NamedValues != null
							&& ((XslFoFormatter)this.Options).NamedValues.TryGetValue(named.Name.ToString(), out profileUrl))
						{
							ICCBased profile = null;
							if (this.iccProfiles == null || !this.iccProfiles.TryGetValue(profileUrl, out profile))
							{
								try
								{
									profile = new ICCBased(Dalronia.IO.DataSource.Create(profileUrl, null, this.Options.Stream, profileUrl, this.Vocabulary.Publisher.InputOptions), named.Components.Count);
									if (this.iccProfiles == null)
									{
										this.iccProfiles = new Dictionary<string, ICCBased>();
									}

									this.iccProfiles[profileUrl] = profile;
								}
								catch (System.Net.WebException e)
								{
									string error = e.Message;
								}
							}

							if (profile != null)
							{
								return (new ColorValue(profile, named.Components.ToArray()));
							}
						}

						// Without a usable profile, the names "CMYK" and "Grayscale" select the
						// device colour spaces. Any other name uses the list's first item.
						if (named.Name.Value == "CMYK")
						{
							return (new ColorValue(DeviceCMYK.Instance, named.Components.ToArray()));
						}
						else if (named.Name.Value == "Grayscale")
						{
							return (new ColorValue(DeviceGray.Instance, named.Components.ToArray()));
						}
					}

					return (((ListAttribute)attribute).Items[0] as ColorAttribute).Color;
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns the nearest ancestor whose style has Embedded set, or null when the root is
		/// reached first.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal LayoutBox FindEmbeddedAncestor()
		{
			LayoutBox box = (LayoutBox)this.Parent;
			while (box != null && !((ElementFormatter)box.Style).Embedded)
			{
				box = (LayoutBox)box.Parent;
			}

			return box;
		}

		public override AttributeValue SelectAttribute(AttributeValue[] arguments, Tag tag, object context)
		{
			return UnitMath.EvaluateFunction(arguments, tag, this, context);
		}

		/// <summary>
		/// Supplies the reference lengths that relative lengths resolve against, choosing the
		/// source by kind. Indent and BlockWidth give NaN when there is no reference box. Kinds not
		/// handled here go to the base class.
		/// </summary>
		protected override double ResolveLengthValue(Dalronia.Xml.Css.AttributeKind kind, Dalronia.Alignment2 side)
		{
			switch (kind)
			{
				case Dalronia.Xml.Css.AttributeKind.Indent:
					LayoutBox embedded = this.FindEmbeddedAncestor();
					if (embedded != null)
					{
						return embedded.Offsets.content.GetSize((Side)side);
					}
					else
					{
						return double.NaN;
					}

				case Dalronia.Xml.Css.AttributeKind.ParentSize:
					Dalronia.Formatting.Layout.LayoutBox box = this.Parent;
					// ParentSize climbs to the first ancestor whose inline size is known, and
					// throws if none has one.
					while (box != null && double.IsNaN(box.Offsets.content.GetSize(this.Edges.End)))
					{
						box = box.Parent;
					}

					if (box == null)
					{
						throw new System.InvalidOperationException();
					}

					return box.Offsets.content.GetSize(this.Edges.End);
				// Both block kinds measure the nearest block's content box along the Left side,
				// whatever side is requested.
				case Dalronia.Xml.Css.AttributeKind.BlockWidth:
				case Dalronia.Xml.Css.AttributeKind.BlockInlineSize:
					AttributeNode block = this.FindNearestBlock();
					if (block != null)
					{
						return block.Offsets.ContentBox.GetSize(this.Edges.Left);
					}
					else
					{
						return double.NaN;
					}

				case Dalronia.Xml.Css.AttributeKind.FontSize:
					return this.OwningContent.Length;
				// BlockSize answers only when the requested side runs parallel to the block's
				// start edge, and gives NaN otherwise.
				case Dalronia.Xml.Css.AttributeKind.BlockSize:
					AttributeNode container = this.FindNearestBlock();
					if (container != null && Sides.IsParallel((Side)side, container.Edges.Start))
					{
						return container.Offsets.ContentBox.GetSize((Side)side);
					}
					else
					{
						return double.NaN;
					}

				default:
					return base.ResolveLengthValue(kind, side);
			}
		}

		/// <summary>
		/// Image layout state is computed once and cached under DataKeys.ImageState, so later calls
		/// ignore the extents passed in.
		/// </summary>
		protected override LayoutState CreateLayoutState(IMutableSideValues<Interval> extents)
		{
			LayoutState state = this.GetData<LayoutState>(DataKeys.ImageState, null);
			if (state != null)
			{
				return state;
			}

			this.SetData(DataKeys.ImageState, state = new LayoutState());
			FoElement element = this.ContentElement;
			state.IsCollapsed = element.Attributes[this.Vocabulary.Collapse].Type == 2;
			state.IsLocked = element.Attributes[this.Vocabulary.Lock].Type == 1;

			if (element.Name == (ElementHandler)this.Vocabulary.ExternalGraphic)
			{
				AttributeValue source = element.Attributes[this.Vocabulary.Source];
				if (source != null)
				{
					AttributeValue contentType = element.Attributes[this.Vocabulary.ContentType];
					// The content-type is passed on only when it is not type 1. The line and
					// position string "line,position" identifies the element in log messages.
					Dalronia.IO.DataSource resource = Dalronia.IO.DataSource.TryCreate(source.ToString(), contentType.Type == 1 ? null : contentType.ToString(), this.Options.Stream, System.String.Format("{0},{1}", element.LineNumber, element.LinePosition), this.Options.Options.InputOptions, this.Publisher.Log);

					if (resource != null)
					{
						PageSet pages = this.Publisher.Factory.Resources.GetOrAppend(resource, this.Publisher.Log, null);
						state.Outline = pages.Blocks[0];
					}
				}
			}
			else
			{
				// Instream content is used only when the element has exactly one child.
				if (element.Children.Count == 1)
				{
					PageSet pages = this.Publisher.Factory.Resources.GetOrAppend(element.Children[0], element.Content.Owner, this.Publisher.Log, null, (PageSet)this.Options);

					if (pages != null && pages.Blocks.Count > 0)
					{
						state.Outline = pages.Blocks[0];
					}
				}
			}

			// When no image resolved, the state gets the first block of a resource built from a
			// null data source.
			if (state.Outline == null)
			{
				state.Outline = this.Publisher.Factory.Resources.GetOrAppend((Dalronia.IO.DataSource)null, this.Publisher.Log, (BoundingBox)null).Blocks[0];
			}

			state.Segments = new SideMap<LayoutState.RowPlan>(new LayoutState.RowPlan(), new LayoutState.RowPlan());
			// MinHeight holds the intrinsic size for each axis: width on the Left entry, height on
			// the Top entry. It must be set before ComputeScale, which divides by it.
			state.Segments[this.Edges.Left].MinHeight = state.Outline.DefaultValue.Width;
			this.ComputeScale(state, element, extents, this.Vocabulary.ContentWidth, this.Edges.Left);
			this.CollectScaleSteps(state, element, this.Vocabulary.AllowedWidthScale, this.Edges.Left);
			state.Segments[this.Edges.Top].MinHeight = state.Outline.DefaultValue.Height;
			this.ComputeScale(state, element, extents, this.Vocabulary.ContentHeight, this.Edges.Top);
			this.CollectScaleSteps(state, element, this.Vocabulary.AllowedHeightScale, this.Edges.Top);
			// The self-comparison is false only for NaN. An axis with no scale copies the other
			// axis's scale when that one is a number and uses 1 otherwise, so width scale 0.5 with
			// no height scale gives height 0.5.
			if (state.Segments[this.Edges.Top].Rounding.IsNaN)
			{
				state.Segments[this.Edges.Top].Rounding.Value = state.Segments[this.Edges.Right].Rounding.Value == state.Segments[this.Edges.Right].Rounding.Value ? state.Segments[this.Edges.Right].Rounding.Value : 1;
			}

			if (state.Segments[this.Edges.Right].Rounding.IsNaN)
			{
				state.Segments[this.Edges.Right].Rounding.Value = state.Segments[this.Edges.Top].Rounding.Value == state.Segments[this.Edges.Top].Rounding.Value ? state.Segments[this.Edges.Top].Rounding.Value : 1;
			}

			this.ApplyHorizontalAnchor(state, element);
			this.ApplyVerticalAnchor(state, element);

			return state;
		}

		/// <summary>
		/// Display-align type 2 anchors at 0%, type 4 at 100%, and types 1 and 3 at 50%. Other
		/// types leave the rule unset.
		/// </summary>
		private void ApplyVerticalAnchor(LayoutState state, FoElement element)
		{
			switch (element.Attributes[this.Vocabulary.DisplayAlign].Type)
			{
				case 2:
					state.Segments[this.Edges.Before].LengthRule = new NumberAttribute(0, AttributeKind.Percent);
					break;
				case 4:
					state.Segments[this.Edges.Before].LengthRule = new NumberAttribute(100, AttributeKind.Percent);
					break;
				case 1:
				case 3:
					state.Segments[this.Edges.Before].LengthRule = new NumberAttribute(50, AttributeKind.Percent);
					break;
			}
		}

		/// <summary>
		/// Start anchors at 0%, end at 100% and center at 50%. Code -1 from the converter leaves
		/// the rule unset.
		/// </summary>
		private void ApplyHorizontalAnchor(LayoutState state, FoElement element)
		{
			switch (TextAlignConverter.Resolve(element.Attributes[this.Vocabulary.TextAlign], this))
			{
				case 1:
					state.Segments[this.Edges.Start].LengthRule = new NumberAttribute(0, AttributeKind.Percent);
					break;
				case 3:
					state.Segments[this.Edges.Start].LengthRule = new NumberAttribute(100, AttributeKind.Percent);
					break;
				case 2:
					state.Segments[this.Edges.Start].LengthRule = new NumberAttribute(50, AttributeKind.Percent);
					break;
			}
		}

		/// <summary>
		/// Turns content-width or content-height into a scale factor relative to the intrinsic
		/// size. Types 3 and 4 fall through to type 2 after capping the maximum or flooring the
		/// minimum at 1.
		/// </summary>
		private void ComputeScale(LayoutState state, FoElement element, IMutableSideValues<Interval> extents, CssAttributeParser attribute, Side side)
		{
			AttributeValue value = element.Attributes[attribute];

			Interval scale = new Interval(double.NaN);

			switch (value.Type)
			{
				case 3:
					scale.max = 1d;
					goto case 2;
				case 4:
					scale.min = 1d;
					goto case 2;
				// A known extent divides directly. Otherwise the available size is the Ancestor's
				// content size minus the margins on the way up. For example, 300 available over an
				// intrinsic 200 gives 1.5, or 1 with the type 3 cap. On the vertical axis a
				// percentage height scales it further, and NaN falls back to 1.
				case 2:
					if (!double.IsNaN(extents[side].Value))
					{
						scale.Value = extents[side].Value / state.Segments[side].MinHeight;
					}
					else
					{
						Dalronia.Formatting.Layout.LayoutBox ancestor = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Ancestor);
						double available = ancestor.Offsets.content.GetSize(side) - this.SumMargins(side);
						scale.Value = available / state.Segments[side].MinHeight;

						if (side == this.Edges.Top || side == this.Edges.Bottom)
						{
							if (this.Content2 != null && this.Content2.Attributes.Get(this.Vocabulary.Height) != null)
							{
								NumberAttribute height = this.Content2.Attributes[this.Vocabulary.Height] as NumberAttribute;
								if (height != null && height.Unit == AttributeKind.Percent)
								{
									scale.Value *= height.Number / 100;
								}
							}
						}

						if (scale.Value != scale.Value)
						{
							scale.Value = 1;
						}
					}

					break;
				case -1:
					// An explicit length divides by the intrinsic size, so 72 over 144 gives 0.5,
					// and an unresolved length gives 1. Other types leave the scale NaN.
					double length = ((LengthAttribute)value).GetLength(AttributeKind.Scale, this, state.Segments[side].MinHeight);

					if (length == length)
					{
						scale.Value = length / state.Segments[side].MinHeight;
					}
					else
					{
						scale.Value = 1;
					}

					break;
			}

			state.Segments[side].Rounding = scale;
		}

		/// <summary>
		/// Sums the margins on both sides of the axis for this box and each ancestor, stopping
		/// before the first Cell box or at the root. Stacked margins are measured with
		/// GetLength(false, false, 1), and all others must be LengthMargin.
		/// </summary>
		private double SumMargins(Side side)
		{
			Side opposite = Sides.Opposite(side);

			Dalronia.Formatting.Layout.LayoutBox box = this;
			double sum = 0;
			while (box != null && (box.Style.Kind != Dalronia.Formatting.Layout.ContentKind.Cell))
			{
				if (box.Offsets.Margins[side] is StackedMargin)
				{
					sum += box.Offsets.Margins[side].Content.GetLength(false, false, 1d);
				}
				else
				{
					sum += ((LengthMargin)box.Offsets.Margins[side]).Length;
				}

				if (box.Offsets.Margins[opposite] is StackedMargin)
				{
					sum += box.Offsets.Margins[opposite].Content.GetLength(false, false, 1d);
				}
				else
				{
					sum += ((LengthMargin)box.Offsets.Margins[opposite]).Length;
				}

				box = box.Parent;
			}

			return sum;
		}

		/// <summary>
		/// For a list value, percentage entries become sorted fractions, so 50% gives 0.5, and a
		/// type 1 entry marks the axis stretchable. Other numbers are ignored. A single type 1
		/// value only marks it stretchable.
		/// </summary>
		private void CollectScaleSteps(LayoutState state, FoElement element, CssAttributeParser attribute, Side side)
		{
			AttributeValue value = element.Attributes[attribute];

			if (value.Type == -5)
			{
				List<double> steps = new List<double>();

				foreach (AttributeValue item in ((ListAttribute)value).Items)
				{
					switch (item.Type)
					{
						case 1:
							state.Segments[side].IsStretchable = true;
							break;
						case -1:
							NumberAttribute number = (NumberAttribute)item;

							if (number.Unit == AttributeKind.Percent)
							{
								steps.Add(number.Number / 100);
							}

							break;
					}
				}

				steps.Sort();

				state.Segments[side].Candidates = steps.ToArray();
			}
			else if (value.Type == 1)
			{
				state.Segments[side].IsStretchable = true;
			}
		}

		/// <summary>
		/// Frame boxes read their own source element. Other boxes use only block, block-container,
		/// inline-container and table-cell elements. The result is 0 for display-align types 1 and
		/// 2, 1 for type 3 and 2 for type 4, and -1 otherwise.
		/// </summary>
		protected internal override int GetDisplayAlign()
		{
			FoElement element;
			if (this.Style.Kind == Dalronia.Formatting.Layout.ContentKind.Frame)
			{
				element = (FoElement)this.Source;
			}
			else
			{
				element = this.Content2 == null ? null : (FoElement)this.Content2.SourceNode;
				if (element != null)
				{
					switch (element.Name.Id)
					{
						case 67: // block
						case 68: // block-container
						case 378: // inline-container
						case 784: // table-cell
							break;
						default:
							element = null;
							break;
					}
				}
			}

			if (element == null)
			{
				return -1;
			}

			switch (this.Vocabulary.DisplayAlign.GetEffectiveValue(element).Type)
			{
				case 1:
				case 2:
					return 0;
				case 3:
					return 1;
				case 4:
					return 2;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Built once and cached in TextLayout. Unless hyphenate is type 2, the defaults of 2, 2,
		/// '-' and a null owner are used.
		/// </summary>
		protected internal override TextSpan GetTextLayout()
		{
			TextSpan span = this.TextLayout;
			if (span == null)
			{
				Bounds owner = null;
				int remainCount = 2;
				int pushCount = 2;
				char separator = '-';
				if (this.Vocabulary.Hyphenate.GetEffectiveValue(this.Content2).Type == 2)
				{
					owner = this.Content2.Layout.Paint;
					remainCount = ((IntegerAttribute)this.Vocabulary.HyphenationRemainCharacterCount.GetEffectiveValue(this.Content2)).Value;
					pushCount = ((IntegerAttribute)this.Vocabulary.HyphenationPushCharacterCount.GetEffectiveValue(this.Content2)).Value;
					AttributeValue character = this.Vocabulary.HyphenationCharacter.GetEffectiveValue(this.Content2);
					// Only a character value (type -2) replaces the separator, taking its first
					// character.
					if (character != null && character.Type == -2)
					{
						separator = character.ToString()[0];
					}
				}

				this.TextLayout = span = new TextSpan(remainCount, pushCount, owner);
				span.Filler = separator;
			}

			return span;
		}

		/// <summary>
		/// Returns 0 for the inline-level elements listed below and -1 for everything else,
		/// including boxes without content or source.
		/// </summary>
		protected override int GetDisplayAlign2()
		{
			if (this.Content2 == null)
			{
				return -1;
			}

			FoElement element = (FoElement)this.Content2.SourceNode;

			if (element == null)
			{
				return -1;
			}

			switch (element.Name.Id)
			{
				case 58: // basic-link
				case 64: // bidi-override
				case 151: // character
				case 377: // inline
				case 877: // wrapper
					break;
				default:
					return -1;
			}

			return 0;
		}

		/// <summary>
		/// Builds the inline and block size intervals from FO sizing attributes. Left and Top use
		/// the parent's edges (or this box's at the root), while Start and Before use this box's
		/// edges. An interval is returned only when some rule applied, otherwise both are NaN.
		/// </summary>
		public override IMutableSideValues<Interval> CreateMeasures()
		{
			FoElement element = this.Content2 == null ? null : (FoElement)this.Content2.SourceNode;

			IMutableSideValues<Interval.PrioritizedInterval> measures = new SideMap<Interval.PrioritizedInterval>(
				new Interval.PrioritizedInterval(double.NaN),
				new Interval.PrioritizedInterval(double.NaN));

			LayoutContext edges = (this.Parent ?? this).Edges;

			bool changed = false;

			if (element != null && element.Name.Id == 784) // table-cell
			{
				FoElement parent = (FoElement)element.Parent;
				if (parent.Name.Id == 791) // table-row
				{
					// A table cell inside a table row whose depth bit 4096 is set takes
					// height-related attributes from that row.
					if ((parent.Depth & 4096) != 0)
					{
						foreach (KeyValuePair<AttributeKey, AttributeValue> entry in parent.Attributes)
						{
							switch (entry.Key.Id)
							{
								case 339:
									this.ApplyExtent(entry, element, measures[edges.Top], true, true, true, 3, edges.Top);
									changed = true;
									break;
								case 497:
									this.ApplyExtent(entry, element, measures[edges.Top], true, false, false, 4, edges.Top);
									changed = true;
									break;
								case 483:
									this.ApplyExtent(entry, element, measures[edges.Top], false, false, true, 4, edges.Top);
									changed = true;
									break;
								case 69:
									this.ApplyExtent(entry, element, measures[this.Edges.Before], true, true, true, 1, this.Edges.Before);
									changed = true;
									break;
								case 71:
									this.ApplyExtent(entry, element, measures[this.Edges.Before], true, false, false, 2, this.Edges.Before);
									changed = true;
									break;
								case 72:
									this.ApplyExtent(entry, element, measures[this.Edges.Before], false, true, false, 2, this.Edges.Before);
									changed = true;
									break;
								case 70:
									this.ApplyExtent(entry, element, measures[this.Edges.Before], false, false, true, 2, this.Edges.Before);
									changed = true;
									break;
							}
						}
					}
				}
			}

			if (element != null && element.Name.Id == 457) // list-item-label
			{
				foreach (KeyValuePair<AttributeKey, AttributeValue> entry in element.Attributes)
				{
					switch (entry.Key.Id)
					{
						case 1822:
							this.ApplyExtent(entry, element, measures[edges.Left], true, true, true, 3, edges.Left);
							changed = true;
							break;
					}
				}
			}

			// Elements with depth bit 4096 and one of the listed ids are sized. Block (67)
			// qualifies only in StrictMode. Once an element qualifies, the result counts as
			// changed even if no attribute below matches.
			if (element != null && (element.Depth & 4096) != 0)
			{
				bool sized = false;
				int typeCode = element.Name.Id;
				switch (typeCode)
				{
					case 67:
						sized = ((XslFoFormatter)this.Options).StrictMode;
						break;
					case 68:
					case 241:
					case 377:
					case 378:
					case 385:
					case 780:
					case 5315:
					case 784:
						sized = true;
						break;
				}

				if (sized)
				{
					changed = true;

					foreach (KeyValuePair<AttributeKey, AttributeValue> entry in element.Attributes)
					{
						// Each key sets all three bounds or a single bound, at its own priority.
						// The three booleans passed to ApplyExtent choose which of min, optimum
						// and max are written.
						switch (entry.Key.Id)
						{
							case 868:
								this.ApplyExtent(entry, element, measures[edges.Left], true, true, true, 3, edges.Left);
								break;
							case 498:
								this.ApplyExtent(entry, element, measures[edges.Left], true, false, false, 4, edges.Left);
								break;
							case 484:
								this.ApplyExtent(entry, element, measures[edges.Left], false, false, true, 4, edges.Left);
								break;
							case 339:
								this.ApplyExtent(entry, element, measures[edges.Top], true, true, true, 3, edges.Top);
								break;
							case 497:
								this.ApplyExtent(entry, element, measures[edges.Top], true, false, false, 4, edges.Top);
								break;
							case 483:
								this.ApplyExtent(entry, element, measures[edges.Top], false, false, true, 4, edges.Top);
								break;
							case 379:
								this.ApplyExtent(entry, element, measures[this.Edges.Start], true, true, true, 1, this.Edges.Start);
								break;
							case 381:
								this.ApplyExtent(entry, element, measures[this.Edges.Start], true, false, false, 2, this.Edges.Start);
								break;
							case 382:
								this.ApplyExtent(entry, element, measures[this.Edges.Start], false, true, false, 2, this.Edges.Start);
								break;
							case 380:
								this.ApplyExtent(entry, element, measures[this.Edges.Start], false, false, true, 2, this.Edges.Start);
								break;
							case 69:
								this.ApplyExtent(entry, element, measures[this.Edges.Before], true, true, true, 1, this.Edges.Before);
								break;
							case 71:
								this.ApplyExtent(entry, element, measures[this.Edges.Before], true, false, false, 2, this.Edges.Before);
								break;
							case 72:
								this.ApplyExtent(entry, element, measures[this.Edges.Before], false, true, false, 2, this.Edges.Before);
								break;
							case 70:
								this.ApplyExtent(entry, element, measures[this.Edges.Before], false, false, true, 2, this.Edges.Before);
								break;
						}
					}
				}
			}

			if (!changed)
			{
				return new SideMap<Interval>(new Interval(double.NaN), new Interval(double.NaN));
			}

			// Intervals are taken from the Left and Top entries, which hold the inline and block
			// axes.
			Interval x = measures[Side.Left].Create();
			Interval y = measures[Side.Top].Create();
			return new SideMap<Interval>(x, y);
		}

		/// <summary>
		/// Types 0 and 1 leave the interval as it is, type 2 writes NaN into the chosen bounds at
		/// the given priority, and a length is resolved against this box for the given side. Which
		/// priority prevails is settled inside Set.
		/// </summary>
		public void ApplyExtent(KeyValuePair<AttributeKey, AttributeValue> entry, FoElement element, Interval.PrioritizedInterval interval, bool min, bool value, bool max, int priority, Side side)
		{
			AttributeValue attribute = entry.Key.GetEffectiveValue(element, entry.Value);
			if (attribute != null)
			{
				switch (attribute.Type)
				{
					case 0:
					case 1:
						break;
					case 2:
						interval.Set(System.Double.NaN, priority, min, value, max);

						break;
					case -1:
						double length = ((LengthAttribute)attribute).GetLength(AttributeKind.Scale, this, 3072 | (int)side);
						interval.Set(length, priority, min, value, max);

						break;
				}
			}
		}

		/// <summary>
		/// Only an integer content-layer (type -3) yields a layer key. Process compares it with the
		/// page-sequence keys to pick an optional-content group.
		/// </summary>
		protected override Measurement CreateBackground()
		{
			FoElement element = this.Content2 == null ? null : this.Content2.SourceNode as FoElement;
			if (element != null)
			{
				AttributeValue layer = this.Vocabulary.ContentLayer.GetEffectiveValue(element);
				switch (layer.Type)
				{
					case -3:
						return Measurement.Create((layer as IntegerAttribute).Value);
					case 1:
						break;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the reference rectangle for absolute positioning and outputs the offsets and
		/// origin. Offsets stay NaN on any side without a length.
		/// </summary>
		internal override EdgeValues GetPositionBase(out EdgeValues offsets, out Vector origin, ContextState state)
		{
			// Special content uses the Frame ancestor's content box with a zero origin. Only its
			// bottom and left offsets are fixed.
			if (this.Options.IsSpecial(this.Content2))
			{
				EdgeValues bounds = new EdgeValues(double.NaN);
				offsets = new EdgeValues(double.NaN);
				origin = new Vector();

				Dalronia.Formatting.Layout.LayoutBox verticalFrame = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Frame);
				Dalronia.Formatting.Layout.LayoutBox horizontalFrame = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Frame);

				bounds[Side.Top] = verticalFrame.Offsets.ContentBox[Side.Top];
				bounds[Side.Bottom] = verticalFrame.Offsets.ContentBox[Side.Bottom];
				bounds[Side.Left] = horizontalFrame.Offsets.ContentBox[Side.Left];
				bounds[Side.Right] = horizontalFrame.Offsets.ContentBox[Side.Right];

				origin.X = 0;
				origin.Y = 0;

				// The body stands on the frame's bottom: with only its bottom offset fixed,
				// ArrangeContent keeps that edge in place once the body's height is known.
				offsets[Side.Bottom] = 0;
				offsets[Side.Left] = 0;

				BoundsMap<EdgeValues> shifts = this.GetParent(Dalronia.Formatting.Layout.ContentKind.Ancestor).GetData<BoundsMap<EdgeValues>>(DataKeys.Shifts, null);
				if (shifts != null)
				{
					foreach (KeyValuePair<int, EdgeValues> entry in shifts)
					{
						// Shifts recorded for content with a higher id raise the bottom offset.
						if (entry.Key > this.Content2.Id)
						{
							offsets[Side.Bottom] += entry.Value.GetSize(Side.Top);
						}
					}
				}

				return bounds;
			}

			IXmlNode element = this.ContentElement;
			Dalronia.Formatting.Layout.LayoutBox reference = null;
			// Orientation 3 refers to the nearest embedded ancestor and 4 to the container. Any
			// other orientation, or a null reference, throws.
			switch (((XslFoFormatter)this.Options).GetAxisOrientation(element))
			{
				case 3:
					reference = this.Parent;
					while (reference != null && !((ElementFormatter)reference.Style).IsEmbedded)
					{
						reference = reference.Parent;
					}

					break;
				case 4:
					reference = this.Container;
					break;
			}

			if (reference == null)
			{
				throw new System.InvalidOperationException("Invalid position state");
			}

			LayoutContext edges = reference.Edges;
			EdgeValues content = reference.Offsets.content;
			origin = reference.Origin;
			offsets = new EdgeValues(double.NaN);

			// With no reference content box, no offsets are read and null is returned.
			if (content != null)
			{
				foreach (KeyValuePair<AttributeKey, AttributeValue> entry in element.Attributes)
				{
					switch (entry.Key.Id)
					{
						case 429: // left
							ApplyPosition(element, content, entry, offsets, edges.Left);
							break;
						case 669: // right
							ApplyPosition(element, content, entry, offsets, edges.Right);
							break;
						case 820: // top
							ApplyPosition(element, content, entry, offsets, edges.Top);
							break;
						case 127: // bottom
							ApplyPosition(element, content, entry, offsets, edges.Bottom);
							break;
						default:
							break;
					}
				}
			}

			return content;
		}

		/// <summary>
		/// Only lengths (type -1) are applied, resolved against the reference size on that side, so
		/// 50% of a 400-wide side gives 200. Auto and other types leave the side NaN.
		/// </summary>
		private static void ApplyPosition(IXmlNode node, EdgeValues reference, KeyValuePair<AttributeKey, AttributeValue> entry, EdgeValues offsets, Side side)
		{
			AttributeValue value = entry.Key.GetEffectiveValue(node, entry.Value);
			if (value.Type == -1)
			{
				offsets[side] = ((LengthAttribute)value).GetLength(AttributeKind.Scale, null, reference.GetSize(side));
			}
		}

		/// <summary>
		/// Text indent resolved against this box. A missing or NaN indent gives 0.
		/// </summary>
		protected override double LeadingOffset()
		{
			AttributeValue indent = this.Vocabulary.TextIndent.GetEffectiveValue(this.ContentElement);

			if (indent != null)
			{
				double length = ((LengthAttribute)indent).GetLength(AttributeKind.Scale, this, 2048);

				if (length == length)
				{
					return length;
				}
			}

			return 0;
		}

		/// <summary>
		/// A non-null end throws. Before the last item, only one item is laid out, by cloning start
		/// with Index + 1 and no cursor, and a result without Fits becomes Overflow | Split. The
		/// last item passes a null end through.
		/// </summary>
		protected override LayoutResult CreateLayoutInfo(PositionInfo start, PositionInfo end)
		{
			if (end != null)
			{
				throw new System.InvalidOperationException();
			}

			if (start.Index < start.Items.Count - 1)
			{
				end = (PositionInfo)start.Clone();
				end.Index = start.Index + 1;
				end.Cursor = null;
				LayoutResult result = base.CreateLayoutInfo(start, end);
				if ((result & LayoutResult.Fits) == 0)
				{
					return LayoutResult.Overflow | LayoutResult.Split;
				}
				return result;
			}

			return base.CreateLayoutInfo(start, end);
		}

		/// <summary>
		/// One shared instance is assigned to every cell slot of every list table.
		/// </summary>
		private static readonly TableContent.CellBorder EmptyCellBorder = new TableContent.CellBorder(new SingleValue<Dalronia.Formatting.Border>(Dalronia.Formatting.Border.Empty));
	}

	/// <summary>
	/// text-align reduced to the side an external graphic is anchored to (the FO block's
	/// ApplyHorizontalAnchor): its gen-B twin is ParagraphAlignAttribute.GetEffectiveAlignment, on the
	/// box layout's names (inside and outside follow whether the container breaks, as CountRows reads them).
	/// </summary>
	internal static class TextAlignConverter
	{
		/// <summary>
		/// Left and start both give Start, right and end give End, and center gives Center. Inside
		/// gives End and outside gives Start when the container cannot break, and the reverse when
		/// it can. Other values give -1.
		/// </summary>
		public static int Resolve(AttributeValue attribute, Dalronia.Formatting.Layout.LayoutBox box)
		{
			switch (attribute.Type)
			{
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Start:
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Left:
					return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Start;
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.End:
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Right:
					return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.End;
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Center:
					return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Center;
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Inside:
					if (!box.Container.CanBreak)
						return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.End;
					return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Start;
				case Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Outside:
					if (!box.Container.CanBreak)
						return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.Start;
					return Dalronia.Xml.Layout.Attributes.ParagraphAlignAttribute.End;
			}
			return -1;
		}
	}
}

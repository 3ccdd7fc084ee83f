/*
 * Builds the Alignment of an XSL-FO box from its parent's. CreateFromContent first takes the
 * baseline-shift offset from ComputeShift. It then uses dominant-baseline to choose the metrics
 * and a baseline, and alignment-baseline to set Anchor and add the parent's position of that
 * baseline to Offset. CreateAligned and CreateStacked wrap it and swap in block or line metrics
 * for the chosen baseline. Each attribute's Type code picks its switch case. Forward and Backward
 * anchors are measured with the start and end extents rather than with a metric.
 */
using System;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Formatting.Layout.Nodes;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Css;


namespace Dalronia.Formatting
{
	using AttributeNameTable = Dalronia.Xml.Styles.PropertyRegistry;
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using KeywordAttribute = Dalronia.Xml.IAttribute;
	using LengthAttribute = Dalronia.Xml.Attributes.LengthAttribute;
	using ContentElement = Dalronia.Formatting.Contents.Fo.ContentElement;
	/// <summary>
	/// The gen-A (XSL-FO) factories of Alignment: they build from LayoutBox and StyleMetrics, so they stay out
	/// with gen A; the XHTML path's twins stand in the class's main file.
	/// </summary>
	public partial class Alignment
	{
		/// <summary>
		/// Keeps the Offset and Anchor from CreateFromContent but replaces its metrics with
		/// BlockMetrics over the box, on the same baseline.
		/// </summary>
		internal static Alignment CreateAligned(LayoutBox box, Alignment parent, AttributeNameTable names, TextLine line)
		{
            Alignment alignment = CreateFromContent(box, parent, names, line);
            alignment.Metrics = new StyleMetrics.BlockMetrics(box, alignment.Metrics.Metric);
		    return alignment;
		}

		/// <summary>
		/// As CreateAligned, but with LineMetrics over the box.
		/// </summary>
		internal static Alignment CreateStacked(LayoutBox box, Alignment parent, AttributeNameTable names, TextLine line)
		{
			Alignment alignment = CreateFromContent(box, parent, names, line);
            alignment.Metrics = new StyleMetrics.LineMetrics(box, alignment.Metrics.Metric);
			return alignment;
		}

		/// <summary>
		/// Adds the alignment-adjust keyword's shift to alignment.Offset, so it runs after
		/// CreateFromContent has set the base offset. A NaN baselineOffset makes type 2 fall back
		/// to the anchor rule. A length that resolves to NaN leaves Offset unchanged.
		/// </summary>
		internal static void ApplyAttributeOffset(AttributeNode node, ContentElement content, Alignment alignment, Alignment parent, double startExtent, double endExtent, double baselineOffset, bool isFinal, AttributeNameTable names)
		{
			// Type -1 marks an explicit length; the other codes name keywords.
			KeywordAttribute attribute = content[names.AlignmentAdjust];

			switch (attribute.Type)
			{
                // Types 1 and 2 take off the anchor's own position. For example, with Offset 2,
                // anchor Forward and startExtent 10, Offset becomes -8.
                case 1:
                case 2:
					if (attribute.Type == 2 && !double.IsNaN(baselineOffset))
					{
						alignment.Offset -= baselineOffset;
						break;
					}

					switch (alignment.Anchor)
					{
                        case Fonts.FontLocale.Forward:
							alignment.Offset -= startExtent;
							break;
                        case Fonts.FontLocale.Backward:
							alignment.Offset += endExtent;
							break;
						default:
							alignment.Offset -= alignment.Metrics[alignment.Anchor];
							break;
					}
					break;
                // The cases below read this alignment's own metrics, whereas CreateFromContent
                // reads the parent's.
                case 3:
                case 13:
					alignment.Offset -= startExtent;
					break;
                case 4:
                case 15:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.TextBeforeEdge];
					break;
                case 5:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Central];
					break;
                case 6:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Middle];
					break;
                case 7:
                case 14:
					alignment.Offset += endExtent;
					break;
                case 8:
                case 16:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.TextAfterEdge];
					break;
                case 9:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Alphabetic];
					break;
                case 10:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Ideographic];
					break;
                case 11:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Hanging];
					break;
                case 12:
                    alignment.Offset -= alignment.Metrics[Fonts.FontLocale.Mathematical];
					break;
                // An explicit length is added, while every keyword case subtracts a position or
                // adds the end extent.
                case -1:
					double value = ((LengthAttribute)(object)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, node, Dalronia.Xml.Css.AttributeKind.Default);
					if (!double.IsNaN(value))
					{
						alignment.Offset += value;
					}
					break;
			}
		}

		internal static Alignment CreateFromContent(LayoutBox box, Alignment parent, AttributeNameTable names, TextLine line)
		{
			ContentElement tag = box.Content2;
            // A new Direction at 0 in the box's writing mode; its IsHorizontal and Orientation
            // feed the font's baseline lookup and the reuse test further down.
            CellRange area = CellRange.Create(0, box.Edges.WritingMode);
			Alignment alignment = new Alignment();
			alignment.Source = parent.Source;
			// The shift is measured at the box's own size, tag.Length; the parent's Optimum is
			// only the fallback size when no font is found and the base for lengths.
			alignment.Offset = ComputeShift(tag, area, parent.Source.Data.Optimum, tag.Length, names, line);
            Fonts.FontLocale anchor = parent.Metrics.Metric;
			int baseline = tag[names.DominantBaseline].Type;
			switch (baseline)
			{
                // The parent's metrics are rescaled to tag.Length only when the box is both
                // shifted and of a different size than the parent's Scale; otherwise they are
                // shared.
                case 1:
					if (alignment.Offset != 0)
					{
						if (tag.Length != parent.Metrics.Scale)
						{
							alignment.Metrics = new LineMetrics(parent.Metrics, tag.Length);
						}
						else
						{
							alignment.Metrics = parent.Metrics;
						}
					}
					else
					{
						alignment.Metrics = parent.Metrics;
					}
					break;
                // Keeps the parent's metrics and recomputes the shift at the parent's Scale
                // instead of the box's size.
                case 3:
					alignment.Metrics = parent.Metrics;
					alignment.Offset = ComputeShift(tag, area, parent.Source.Data.Optimum, parent.Metrics.Scale, names, line);
					break;
                // Rescales whenever the size differs, whether or not the box is shifted.
                case 4:
					if (tag.Length != parent.Metrics.Scale)
					{
						alignment.Metrics = new LineMetrics(parent.Metrics, tag.Length);
					}
					else
					{
						alignment.Metrics = parent.Metrics;
					}
					break;
                case 2:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
					// Type 2 asks the box's font for the baseline matching the glyph code of the
					// extents, and keeps the parent's baseline if no font is found or the code is
					// Default2. Types 5 to 12 name a baseline, and type 13 keeps the parent's.
					Fonts.Font font = tag.FindFont(line);
					switch (baseline)
					{
						case 2:
							GlyphCode code = tag.Extents.Kind;
							if (font != null && code != GlyphCode.Default2)
							{
								anchor = font.Hints.MetricKindFor(code, area.IsHorizontal);
							}
							break;
						case 5:
							anchor = Fonts.FontLocale.Alphabetic;
							break;
						case 6:
							anchor = Fonts.FontLocale.Ideographic;
							break;
						case 7:
							anchor = Fonts.FontLocale.Hanging;
							break;
						case 8:
							anchor = Fonts.FontLocale.Mathematical;
							break;
						case 9:
							anchor = Fonts.FontLocale.Central;
							break;
						case 10:
							anchor = Fonts.FontLocale.Middle;
							break;
						case 11:
							anchor = Fonts.FontLocale.TextAfterEdge;
							break;
						case 12:
							anchor = Fonts.FontLocale.TextBeforeEdge;
							break;
					}

					// The parent's metrics are shared only if the baseline, the font object (or no
					// font found), the size and the orientation all match. New StyleMetrics fall
					// back to the parent's font when the box has none.
					if (anchor == parent.Metrics.Metric
						&& (font == null || ReferenceEquals(font, parent.Metrics.SourceFont))
						&& tag.Length == parent.Metrics.Scale && area.Orientation == parent.Metrics.Area.Orientation)
					{
						alignment.Metrics = parent.Metrics;
					}
					else
					{
						alignment.Metrics = new StyleMetrics(anchor, tag.Length, area, font ?? parent.Metrics.SourceFont);
					}
					break;
				// Any other type, including an unset one, shares the parent's metrics.
				default:
					alignment.Metrics = parent.Metrics;
					break;
			}

            alignment.Anchor = anchor;
			switch (tag[names.AlignmentBaseline].Type)
			{
                // Uses the font's baseline for the glyph code and adds the parent's position of
                // it. Without a font, or with Default2, it takes the parent's baseline and adds no
                // offset.
                case 1:
					Fonts.Font ffont = tag.FindFont(line);
                    if (tag.Extents.Kind != GlyphCode.Default2 && ffont != null)
                    {
                        alignment.Anchor = ffont.Hints.MetricKindFor(tag.Extents.Kind, area.IsHorizontal);
                        alignment.Offset += parent.Metrics[alignment.Anchor];
                    }
					else
					{
						alignment.Anchor = parent.Metrics.Metric;
					}
					break;
                case 2:
					alignment.Anchor = parent.Metrics.Metric;
					break;
                // Forward and Backward add nothing here; only ApplyAttributeOffset measures them,
                // through the extents.
                case 3:
				case 13:
                    alignment.Anchor = Fonts.FontLocale.Forward;
					break;
                // Each named baseline sets Anchor and adds the parent's position of that baseline,
                // taken from parent.Metrics.
                case 4:
				case 15:
                    alignment.Anchor = Fonts.FontLocale.TextBeforeEdge;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.TextBeforeEdge];
					break;
                case 5:
                    alignment.Anchor = Fonts.FontLocale.Central;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.Central];
					break;
                case 6:
                    alignment.Anchor = Fonts.FontLocale.Middle;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.Middle];
					break;
                case 7:
				case 14:
                    alignment.Anchor = Fonts.FontLocale.Backward;
					break;
                case 8:
				case 16:
                    alignment.Anchor = Fonts.FontLocale.TextAfterEdge;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.TextAfterEdge];
					break;
                case 9:
                    alignment.Anchor = Fonts.FontLocale.Alphabetic;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.Alphabetic];
					break;
                case 10:
                    alignment.Anchor = Fonts.FontLocale.Ideographic;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.Ideographic];
					break;
                case 11:
                    alignment.Anchor = Fonts.FontLocale.Hanging;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.Hanging];
					break;
                case 12:
                    alignment.Anchor = Fonts.FontLocale.Mathematical;
                    alignment.Offset += parent.Metrics[Fonts.FontLocale.Mathematical];
					break;
                // Unset or unknown: the parent's baseline, with no offset added.
                default:
					alignment.Anchor = parent.Metrics.Metric;
					break;
			}

			return alignment;
		}

		/// <summary>
		/// Gives 0 for no tag or for type 1. Types 2 and 3 give the font's sub- or superscript Y
		/// offset, scaled from font units to size. Any other type is read as a length.
		/// </summary>
		private static double ComputeShift(ContentElement tag, CellRange area, double fontSize, double size, AttributeNameTable names, TextLine line)
		{
			if (tag == null)
			{
				return 0;
			}

			KeywordAttribute attribute = names.BaselineShift.GetEffectiveValue(tag);
			switch (attribute.Type)
			{
                case 1:
					return 0;
                case 2:
					Fonts.Font ffont = tag.FindFont(line);
					if (ffont != null)
					{
						// Negated font-unit offset times size per em. For example, size 12,
						// UnitsPerEm 2048 and SubscriptYOffset 1024 give -6.
						return -size / ffont.UnitsPerEm * ffont.ScriptMetrics.SubscriptYOffset;
					}
					else
					{
						// With no font found, the shift is a fixed fraction of fontSize rather
						// than size, so fontSize 10 gives -3.
						return -fontSize * 0.3;
					}
                case 3:
					Fonts.Font font = tag.FindFont(line);
					if (font != null)
					{
						// For example, size 10, UnitsPerEm 1000 and SuperscriptYOffset 350 give
						// 3.5.
						return size / font.UnitsPerEm * font.ScriptMetrics.SuperscriptYOffset;
					}
					else
					{
						// fontSize 10 gives 7.
						return fontSize * 0.7;
					}
				default:
					// Resolved with fontSize as its base; a NaN result gives no shift.
					double shift = ((LengthAttribute)(object)attribute).GetLength(Dalronia.Xml.Attributes.AttributeKind.Scale, null, fontSize);
					if (!double.IsNaN(shift))
					{
						return shift;
					}
					return 0;
			}
		}
	}
}

/*
 * Supplies metric values by kind for line layout. The base form reads the font's hint table for
 * the area's orientation and multiplies by a scale; a copy constructor re-scales an existing
 * instance. The nested LineMetrics and BlockMetrics ignore the font and derive each value from a
 * layout box's border and content box along its parent's Before and After edges. As a result, an
 * inline box and a block box report different baselines for the same box.
 */
using System;
using Dalronia.Fonts;
using Dalronia.Formatting.Layout;
namespace Dalronia.Formatting
{
	using CellRange = Dalronia.Formatting.Layout.Direction;
	using MetricKind = Dalronia.Fonts.FontLocale;
    /// <summary>
    /// Font metrics scaled for one font, writing mode and metric kind; equality covers every field,
    /// including the scale. The box layout's (gen A's) name of LineMetrics, which it extends so that
    /// Alignment.Metrics takes it; its metric kinds are FontLocale's baselines and edges.
    /// </summary>
    internal class StyleMetrics : Dalronia.Formatting.LineMetrics, IEquatable<StyleMetrics>
    {
        /// <summary>
        /// Copies every field from source but replaces the scale, and the base class receives the
        /// same pair.
        /// </summary>
        public StyleMetrics(StyleMetrics source, Double newScale) : base(source, newScale)
        {
            font = source.font;
            area = source.area;
            metric = source.metric;
            fontMetrics = source.fontMetrics;
            scale = newScale;
        }

        public StyleMetrics(MetricKind metric, Double scale, CellRange area, Dalronia.Fonts.Font font) : base(metric, scale, area, font)
        {
            this.metric = metric;
            this.scale = scale;
            this.area = area;
            this.font = font;
            // Without a font the hint table stays null. The nested box classes, which pass null,
            // override the indexer and so never read it.
            if (font != null)
            {
                fontMetrics = font.Hints;
            }
        }

        /// <summary>
        /// For example, a hint of 0.8 for the kind in the area's orientation with scale 12 yields
        /// 9.6.
        /// </summary>
        public override Double this[MetricKind kind]
        {
            get
            {
                return (fontMetrics[kind, area.IsHorizontal] * scale);
            }
        }

        public MetricKind Metric
        {
            get { return metric; }
        }

        public Double Scale
        {
            get { return scale; }
        }

        public Dalronia.Fonts.Font SourceFont
        {
            get { return font; }
        }

        public CellRange Area
        {
            get { return area; }
        }

        #region Equality members


        /// <summary>
        /// Compares font, area, metric kind, hint table and scale in turn and stops at the first
        /// difference; scale is compared exactly.
        /// </summary>
        public bool Equals(StyleMetrics other)
        {
            if (other == null)
            {
                return false;
            }
            if (!Object.Equals(font, other.font))
            {
                return false;
            }
            if (!Object.Equals(area, other.area))
            {
                return false;
            }
            if (!Object.Equals(metric, other.metric))
            {
                return false;
            }
            if (!Object.Equals(fontMetrics, other.fontMetrics))
            {
                return false;
            }
            if (scale != other.scale)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Anything that is not a StyleMetrics becomes null after the cast and so compares unequal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }
            return Equals(obj as StyleMetrics);
        }

        /// <summary>
        /// Mixes the same five fields that Equals checks, using 29 as the multiplier and 0 for a
        /// null font or hint table.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = font != null ? font.GetHashCode() : 0;
            hash = 29 * hash + area.GetHashCode();
            hash = 29 * hash + metric.GetHashCode();
            hash = 29 * hash + (fontMetrics != null ? fontMetrics.GetHashCode() : 0);
            hash = 29 * hash + scale.GetHashCode();
            return hash;
        }

        #endregion

        private readonly Double scale;
        private readonly Dalronia.Fonts.FontMetrics2 fontMetrics;
        private readonly MetricKind metric;
        private readonly CellRange area;
        private readonly Font font;

        #region Sublassing...
        #region LineMetrics
        /// <summary>
        /// Inline-box metrics: the base gets scale 0, the default area and no font, and the box
        /// alone drives the values.
        /// </summary>
        public class LineMetrics : StyleMetrics
        {
            private readonly LayoutBox box;

            public LineMetrics(LayoutBox box, MetricKind metric)
                : base(metric, 0, CellRange.Default, null)
            {
                this.box = box;
            }

            public override double this[MetricKind kind]
            {
                get
                {
                    // The edge indexes come from the parent's directions, so the box must have a
                    // parent.
                    var borderBox = box.Offsets.BorderBox;
                    CellRange edges = box.Parent.Edges;

                    // Values on the Before side come out positive and values on the After side
                    // negative. With a border box of 10 before and 4 after: Forward 10, Backward
                    // -4, Central 3, Alphabetic 0.2, Ideographic 1.6 and Hanging 7.2. Kinds
                    // without a case, Middle among them, fall to the After edge like Backward.
                    switch (kind)
                    {
                        case MetricKind.Forward: return borderBox[edges.Before];
                        case MetricKind.TextBeforeEdge: return box.Offsets.ContentBox[edges.Before];
                        case MetricKind.Central: return 0.5 * borderBox[edges.Before] - 0.5 * borderBox[edges.After];
                        case MetricKind.Backward: return -borderBox[edges.After];
                        case MetricKind.TextAfterEdge:
                            return -box.Offsets.ContentBox[edges.After];
                        case MetricKind.Alphabetic: return 0.3 * borderBox[edges.Before] - 0.7 * borderBox[edges.After];
                        case MetricKind.Ideographic: return 0.4 * borderBox[edges.Before] - 0.6 * borderBox[edges.After];
                        case MetricKind.Hanging: return 0.8 * borderBox[edges.Before] - 0.2 * borderBox[edges.After];
                        case MetricKind.Mathematical: return 0.5 * borderBox[edges.Before] - 0.5 * borderBox[edges.After];
                        default: return -borderBox[edges.After];
                    }
                }
            }
        }
        #endregion
        #region BlockMetrics
        /// <summary>
        /// Block-box metrics, built like LineMetrics but with a different table for the baseline
        /// kinds.
        /// </summary>
        public class BlockMetrics : StyleMetrics
        {
            private readonly LayoutBox box;

            public BlockMetrics(LayoutBox box, MetricKind metric) :
                base(metric, 0, CellRange.Default, null)
            {
                this.box = box;
            }

            public override double this[MetricKind kind]
            {
                get
                {
                    var borderBox = box.Offsets.BorderBox;
                    CellRange edges = box.Parent.Edges;
                    // Alphabetic, ideographic and hanging all sit on the After edge of the border
                    // box, and Middle shares Mathematical's midpoint. With 10 before and 4 after,
                    // those give -4 and 3. LineMetrics gives 0.2, 1.6 and 7.2 for the first three,
                    // and -4 for Middle.
                    switch (kind)
                    {
                        case MetricKind.Forward: return borderBox[edges.Before];
                        case MetricKind.TextBeforeEdge: return box.Offsets.ContentBox[edges.Before];
                        case MetricKind.Central: return 0.5 * borderBox[edges.Before] - 0.5 * borderBox[edges.After];
                        case MetricKind.Backward: return -borderBox[edges.After];
                        case MetricKind.TextAfterEdge:
                            return -box.Offsets.ContentBox[edges.After];
                        case MetricKind.Alphabetic:
                        case MetricKind.Ideographic:
                        case MetricKind.Hanging:
                            return -borderBox[edges.After];
                        case MetricKind.Middle:
                        case MetricKind.Mathematical:
                            return 0.5 * borderBox[edges.Before] - 0.5 * borderBox[edges.After];
                        default: return -borderBox[edges.After];
                    }
                }
            }
        }

        #endregion
        #endregion
    }
}

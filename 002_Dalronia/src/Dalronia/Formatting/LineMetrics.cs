/*
 * Answers metric queries for a line, keyed by FontLocale. The base class scales a value read from
 * the font's FontMetrics2 hints, choosing by whether the GridContext is horizontal. The two nested
 * subclasses ignore font, hints and scale and instead derive each value from a cell's Layout and
 * Bounds, read along the parent's Span. All fields are readonly, and equality and hashing cover
 * all five of them.
 */
using System;

namespace Dalronia.Formatting
{
	using GridContext = Dalronia.Formatting.Layout.Direction;
	using TextLayout = Dalronia.Formatting.IColorSource;
    public class LineMetrics : IEquatable<LineMetrics>
    {
        private readonly Dalronia.Fonts.Font font;
        private readonly GridContext context;
        private readonly Dalronia.Fonts.FontLocale edge;
        private readonly Dalronia.Fonts.FontMetrics2 hints;
        private readonly double scale;

        /// <summary>
        /// Copies every field of decorator, including its hints, and replaces only the scale;
        /// decorator must not be null.
        /// </summary>
        public LineMetrics(LineMetrics decorator, double tabstopWidth)
        {
            font = decorator.font;
            context = decorator.context;
            edge = decorator.edge;
            hints = decorator.hints;
            scale = tabstopWidth;
        }

        public LineMetrics(Dalronia.Fonts.FontLocale direction, double tabstopWidth, GridContext pctBase, Dalronia.Fonts.Font font)
        {
            edge = direction;
            scale = tabstopWidth;
            context = pctBase;
            this.font = font;
            // A null font leaves hints null, so this base indexer needs a font. The nested
            // subclasses pass null and override the indexer.
            if(this.font != null)
                hints = this.font.Hints;
        }

        public virtual double this[Dalronia.Fonts.FontLocale property]
        {
            get
            {
                // Example: a hint of 0.8 with scale 12 gives 9.6, while scale 0 gives 0 whatever
                // the hint.
                return hints[property, context.IsHorizontal] * scale;
            }
        }

        public Dalronia.Fonts.FontLocale Edge
        {
            get { return edge; }
        }

        public double Scale
        {
            get { return scale; }
        }

        public Dalronia.Fonts.Font Font
        {
            get { return font; }
        }

        public GridContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Edge, Font and Context under the names the XSL-FO box layout (Alignment.Fo.cs, the FO
        /// LayoutBox) reads them by.
        /// </summary>
        public Dalronia.Fonts.FontLocale Metric
        {
            get { return edge; }
        }

        public Dalronia.Fonts.Font SourceFont
        {
            get { return font; }
        }

        public GridContext Area
        {
            get { return context; }
        }

        #region Equality

        public bool Equals(LineMetrics rhs)
        {
            if (rhs == null) return false;
            if (!Object.Equals(font, rhs.font)) return false;
            if (!Object.Equals(context, rhs.context)) return false;
            if (!Object.Equals(edge, rhs.edge)) return false;
            if (!Object.Equals(hints, rhs.hints)) return false;
            // This is an exact double comparison, so a NaN scale never matches here.
            // Equals(Object) still reports an instance equal to itself through its reference
            // check.
            if (scale != rhs.scale) return false;

            return true;
        }

        public override bool Equals(Object o)
        {
            if (Object.ReferenceEquals(this, o)) return true;

            return Equals(o as LineMetrics);
        }

        public override int GetHashCode()
        {
            // Null font and null hints each contribute 0. With both null, the result is
            // 24389·context hash + 841·edge hash + scale hash, wrapping around in an unchecked
            // context.
            int result = font != null ? font.GetHashCode() : 0;
            result = 29 * result + context.GetHashCode();
            result = 29 * result + edge.GetHashCode();
            result = 29 * result + (hints != null ? hints.GetHashCode() : 0);
            result = 29 * result + scale.GetHashCode();

            return result;
        }

        #endregion

        /// <summary>
        /// The base is given scale 0 and a null font, so neither the hint lookup nor scaling plays
        /// any part. The cell field is not included in Equals or GetHashCode, so two instances with
        /// the same edge compare equal.
        /// </summary>
        public class DiagonalLineMetrics : LineMetrics
        {
            private readonly Dalronia.Formatting.Layout.CellLayout cell;
            public DiagonalLineMetrics(Dalronia.Formatting.Layout.CellLayout cell, Dalronia.Fonts.FontLocale edge)
                : base(edge, 0.0, GridContext.Default, null)
            {
                this.cell = cell;
            }

            public override double this[Dalronia.Fonts.FontLocale property]
            {
                get
                {
                    // Every case reads A = layout[span.Ascent] and/or D = layout[span.Descent],
                    // except TextBefore and TextAfter, which read the cell's Bounds instead.
                    TextLayout layout = cell.Extents.Layout;
                    GridContext span = cell.Parent.Span;

                    switch (property)
                    {
                        case Dalronia.Fonts.FontLocale.Forward:
                            return layout[span.Ascent];

                        case Dalronia.Fonts.FontLocale.TextBefore:
                            return cell.Extents.Bounds[span.Ascent];

                        case Dalronia.Fonts.FontLocale.Central:
                            // Central is the midpoint of A and -D; for example, A = 10 and D = 4
                            // give 3.
                            return 0.5 * layout[span.Ascent] - 0.5 * layout[span.Descent];

                        case Dalronia.Fonts.FontLocale.Backward:
                            return -layout[span.Descent];

                        case Dalronia.Fonts.FontLocale.TextAfter:
                            return -cell.Extents.Bounds[span.Descent];

                        case Dalronia.Fonts.FontLocale.Ideographic:
                            // These three are weighted mixes between A and -D, w·A + (1−w)·(−D),
                            // with w = 0.3, 0.4 and 0.8. For example, A = 10 and D = 4 give 0.2,
                            // 1.6 and 7.2.
                            return 0.3 * layout[span.Ascent] - 0.7 * layout[span.Descent];
                        case Dalronia.Fonts.FontLocale.Alphabetic:
                            return 0.4 * layout[span.Ascent] - 0.6 * layout[span.Descent];
                        case Dalronia.Fonts.FontLocale.Hanging:
                            return 0.8 * layout[span.Ascent] - 0.2 * layout[span.Descent];

                        case Dalronia.Fonts.FontLocale.Middle:
                            return 0.5 * layout[span.Ascent] - 0.5 * layout[span.Descent];
                        // Any other locale, Mathematical included, falls back to the same -D as
                        // Backward.
                        default:
                            return -layout[span.Descent];
                    }
                }
            }
        }

        /// <summary>
        /// Built the same way as DiagonalLineMetrics; only the baseline cases differ.
        /// </summary>
        public class VerticalLineMetrics : LineMetrics
        {
            private readonly Dalronia.Formatting.Layout.CellLayout cell;
            public VerticalLineMetrics(Dalronia.Formatting.Layout.CellLayout cell, Dalronia.Fonts.FontLocale edge)
                : base(edge, 0.0, GridContext.Default, null)
            {
                this.cell = cell;
            }

            public override double this[Dalronia.Fonts.FontLocale property]
            {
                get
                {
                    TextLayout layout = cell.Extents.Layout;
                    GridContext span = cell.Parent.Span;

                    switch (property)
                    {
                        case Dalronia.Fonts.FontLocale.Forward:
                            return layout[span.Ascent];

                        case Dalronia.Fonts.FontLocale.TextBefore:
                            return cell.Extents.Bounds[span.Ascent];

                        case Dalronia.Fonts.FontLocale.Central:
                            return 0.5 * layout[span.Ascent] - 0.5 * layout[span.Descent];

                        case Dalronia.Fonts.FontLocale.Backward:
                            return -layout[span.Descent];

                        case Dalronia.Fonts.FontLocale.TextAfter:
                            return -cell.Extents.Bounds[span.Descent];

                        // Here Alphabetic, Ideographic and Hanging all collapse to -D, unlike the
                        // weighted values in DiagonalLineMetrics.
                        case Dalronia.Fonts.FontLocale.Alphabetic:
                        case Dalronia.Fonts.FontLocale.Ideographic:
                        case Dalronia.Fonts.FontLocale.Hanging:
                            return -layout[span.Descent];

                        // Middle and Mathematical both give the midpoint of A and -D.
                        case Dalronia.Fonts.FontLocale.Middle:
                        case Dalronia.Fonts.FontLocale.Mathematical:
                            return 0.5 * layout[span.Ascent] - 0.5 * layout[span.Descent];
                        default:
                            return -layout[span.Descent];
                    }
                }
            }
        }        
    }
}

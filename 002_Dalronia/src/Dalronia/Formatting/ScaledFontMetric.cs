/*
 * Supplies font measurements for an edge kind in one of two ways. The base class scales a font's
 * glyph metrics; the two nested subclasses derive the values from a layout area's edge offsets and
 * extents. The base indexer looks up the glyph value for the requested edge and the origin frame's
 * style, then multiplies it by scale. ExtendedMetric and StandardMetric pass a zero scale and a
 * null font to the base and override the indexer, so the base lookup is not reached through them.
 * They differ only in how a few edge kinds map to offset formulas. Equality and hashing cover the
 * same five fields, so equal instances hash alike.
 */
namespace Dalronia.Formatting {
    using System;
    using Font = Dalronia.Fonts.Font;
    using EdgeKind = Dalronia.Fonts.EdgeKind;
    using IFontGlyphs = Dalronia.Fonts.IFontGlyphs;
    using Dalronia.Formatting.Layout;
    using LayoutFrame = Dalronia.Formatting.Layout.Direction;

    /// <summary>
    /// Font metrics data scaled by a size.
    /// </summary>
    internal class ScaledFontMetric : IEquatable<ScaledFontMetric> 
    {
        private readonly Font font;
        private readonly LayoutFrame origin;
        private readonly EdgeKind edge;
        private readonly IFontGlyphs glyphs;
        /// <summary>
        /// Multiplier applied to every glyph value in the base indexer.
        /// </summary>
        private readonly double scale;

        /// <summary>
        /// Keeps font, origin, edge and glyph source from other and substitutes only the scale.
        /// </summary>
        public ScaledFontMetric( ScaledFontMetric other, double scale ) {
            this.font = other.font;
            origin = other.origin;
            edge = other.edge;
            glyphs = other.glyphs;
            this.scale = scale;
        }

        /// <summary>
        /// Initializes a new instance of the ScaledFontMetric class.
        /// </summary>
        /// <param name="edge">Edge kind.</param>
        /// <param name="scale">Scale to measure with.</param>
        /// <param name="origin">Origin frame.</param>
        /// <param name="font">Font to measure.</param>
        public ScaledFontMetric( EdgeKind edge, double scale, LayoutFrame origin, Font font ) {
            this.edge = edge;
            this.scale = scale;
            this.origin = origin;
            this.font = font;
            // With a null font, glyphs stays null; the nested subclasses construct this way.
            if( font != null )
                glyphs = font.Metrics;
        }

        /// <summary>
        /// Indexer for measuring by edge kind.
        /// </summary>
        /// <param name="option">Edge kind</param>
        /// <returns>Measured value.</returns>
        public virtual double this[EdgeKind option] {
            get {
                // Example: a glyph value of 0.75 for the option at scale 12 yields 9.
                return ( glyphs[ option, origin.Style ]*scale );
            }
        }

        /// <summary>
        /// Gets the edge kind.
        /// </summary>
        /// <value>Edge kind.</value>
        public EdgeKind Edge {
            get {
                return edge;
            }
        }

        /// <summary>
        /// Gets the scale.
        /// </summary>
        /// <value>Scale.</value>
        public double Scale {
            get {
                return scale;
            }
        }

        /// <summary>
        /// Gets the font.
        /// </summary>
        /// <value>Font.</value>
        public Font FontInfo {
            get {
                return font;
            }
        }

        /// <summary>
        /// Gets the origin frame.
        /// </summary>
        /// <value>Origin frame.</value>
        public LayoutFrame Origin {
            get {
                return origin;
            }
        }

        public bool Equals( ScaledFontMetric other ) {
            if( other == null )
                return false;

            // Fields are compared in order and the first mismatch returns false; object.Equals
            // handles a null font or glyph source on either side.
            if( !object.Equals( font, other.font ) )
                return false;
            if( !object.Equals( origin, other.origin ) )
                return false;
            if( !object.Equals( edge, other.edge ) )
                return false;
            if( !object.Equals( glyphs, other.glyphs ) )
                return false;
            // Exact comparison: a scale of NaN never equals itself, so such an instance is unequal
            // even to a copy of itself.
            if( scale != other.scale )
                return false;

            return true;
        }

        public override bool Equals( object o ) {
            if( object.ReferenceEquals( this, o ) )
                return true;

            // The as cast turns any other type into null, which the typed overload rejects.
            return Equals( o as ScaledFontMetric );
        }

        public override int GetHashCode() {
            // Each step multiplies the running value by 29 before adding the next field's hash, so
            // field order matters; a null font or null glyph source contributes 0.
            int res = font != null ? font.GetHashCode() : 0;
            res = 29 * res + origin.GetHashCode();
            res = 29 * res + edge.GetHashCode();
            res = 29 * res + ( glyphs != null ? glyphs.GetHashCode() : 0 );
            res = 29 * res + scale.GetHashCode();

            return res;
        }

        /// <summary>
        /// Metric measured from the edges of a layout area.
        /// </summary>
        public class ExtendedMetric : ScaledFontMetric 
        {
            /// <summary>
            /// Layout area whose edges supply every measurement; its Parent must be non-null when
            /// the indexer runs, since the bounds frame is read from it.
            /// </summary>
            private readonly LayoutArea area;

            /// <summary>
            /// Initializes a new instance of the ExtendedMetric class.
            /// </summary>
            /// <param name="area">Layout area to measure.</param>
            /// <param name="edge">Edge kind.</param>
            public ExtendedMetric(LayoutArea area, EdgeKind edge)
                : base(edge, 0, LayoutFrame.Default, null) {
                // Zero scale and null font: measurements come only from the overriding indexer
                // below.
                this.area = area;
            }

            /// <summary>
            /// Indexer for measuring by edge kind.
            /// </summary>
            /// <param name="option">Edge kind</param>
            /// <returns>Measured value.</returns>
            public override double this[EdgeKind option] {
                get {
                    // Offsets are indexed by the sides that the parent's bounds frame reports as
                    // Before and After.
                    SideLengths lengths = area.Edges.Offsets;
                    LayoutFrame frame = area.Parent.Bounds;
                    switch( option ) {
                        case EdgeKind.CapHeight: {
                                return lengths[ frame.Before ];
                            }
                        case EdgeKind.Ascent: {
                                // Ascent reads Extents, not Offsets, for the Before side;
                                // Descender does the same for After, negated.
                                return area.Edges.Extents[ frame.Before ];
                            }
                        case EdgeKind.StrikeoutPosition: {
                                // Example: a Before offset of 10 and an After offset of 4 give
                                // 0.5*10 - 0.5*4 = 3.
                                return 0.5 *lengths[ frame.Before ] - 0.5 *lengths[ frame.After ];
                            }
                        case EdgeKind.Descent: {
                                return -lengths[ frame.After ];
                            }
                        case EdgeKind.Descender: {
                                return -area.Edges.Extents[ frame.After ];
                            }
                        case EdgeKind.CapHeight2: {
                                // With the same offsets, 0.3*10 - 0.7*4 = 0.2, and CapHeightTypo
                                // below gives 4 - 2.4 = 1.6.
                                return 0.3*lengths[ frame.Before ] - 0.7*lengths[ frame.After ];
                            }
                        case EdgeKind.CapHeightTypo: {
                                return 0.4*lengths[ frame.Before ] - 0.6*lengths[ frame.After ];
                            }
                        case EdgeKind.AscenderCapHeight: {
                                return 0.8*lengths[ frame.Before ] - 0.2*lengths[ frame.After ];
                            }
                        case EdgeKind.XHeight: {
                                return 0.5 * lengths[ frame.Before ] - 0.5 * lengths[ frame.After ];
                            }
                        // Any other kind, including UnderlinePosition, returns the negated After
                        // offset, the same as Descent.
                        default:
                            return -lengths[ frame.After ];
                    }
                }
            }
        }

        /// <summary>
        /// Metric measured from the edges of a layout area.
        /// </summary>
        public class StandardMetric : ScaledFontMetric {
            /// <summary>
            /// Same layout-area source as ExtendedMetric; the two indexers differ only for the
            /// cap-height variants and UnderlinePosition.
            /// </summary>
            private readonly LayoutArea area;

            /// <summary>
            /// Initializes a new instance of the StandardMetric class.
            /// </summary>
            /// <param name="area">Layout area to measure.</param>
            /// <param name="edge">Edge kind.</param>
            public StandardMetric( LayoutArea area, EdgeKind edge )
                : base( edge, 0, LayoutFrame.Default, null ) {
                this.area = area;
            }

            /// <summary>
            /// Indexer for measuring by edge kind.
            /// </summary>
            /// <param name="option">Edge kind</param>
            /// <returns>Measured value.</returns>
            public override double this[EdgeKind option] {
                get {
                    SideLengths lengths = area.Edges.Offsets;
                    LayoutFrame frame = area.Parent.Bounds;
                    switch( option ) {
                        case EdgeKind.CapHeight: {
                                return lengths[ frame.Before ];
                            }
                        case EdgeKind.Ascent: {
                                return area.Edges.Extents[ frame.Before ];
                            }
                        case EdgeKind.StrikeoutPosition: {
                                return 0.5 * lengths[ frame.Before ] - 0.5 * lengths[ frame.After ];
                            }
                        case EdgeKind.Descent: {
                                return -lengths[ frame.After ];
                            }
                        case EdgeKind.Descender: {
                                return -area.Edges.Extents[ frame.After ];
                            }
                        // Unlike ExtendedMetric, these three kinds return the negated After offset
                        // rather than a weighted mix, so with offsets 10 and 4 each gives -4.
                        case EdgeKind.CapHeightTypo:
                        case EdgeKind.CapHeight2:
                        case EdgeKind.AscenderCapHeight: {
                                return -lengths[ frame.After ];
                            }
                        case EdgeKind.XHeight:
                        // UnderlinePosition here takes the midpoint formula, 3 for offsets 10 and
                        // 4, where ExtendedMetric returns -4.
                        case EdgeKind.UnderlinePosition: {
                                return 0.5 * lengths[ frame.Before ] - 0.5 * lengths[ frame.After ];
                            }
                        default:
                            return -lengths[ frame.After ];
                    }
                }
            }
        }
    }
}

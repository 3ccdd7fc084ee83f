/*
 * Holds the current drawing settings that PathElement and TextElement pick up when they are built:
 * fill and stroke options, a mask canvas, transform matrices, patterns and visibility filters.
 * Fill and stroke live in reference-counted FillOptions and StrokeOptions objects that elements
 * may hold. For that reason each setter works copy-on-write. If the value really changes and the
 * options object has any holders, the setter clones it first and edits the clone, which leaves
 * what earlier elements hold untouched. A setter that finds the value unchanged does nothing.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using Dalronia.Drawing.Graphics;
using Dalronia.Drawing.OptionalContent;

namespace Dalronia.Publisher.Rendering.Graphics
{
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using Brush2 = Dalronia.Drawing.Graphics.ClipRegion;
    using DashArray = Dalronia.Drawing.DashPattern;
    internal class GraphicsState : ICloneable<GraphicsState>, ICloneable
    {
        /// <summary>
        /// Change its fields only through the setters below, which clone it first when its RefCount
        /// is not zero.
        /// </summary>
        internal FillOptions fill;
        internal StrokeOptions stroke;

        internal GraphicsState()
        {
            // Fresh default options have no holders yet, so the first setter calls edit them in
            // place.
            this.fill = new FillOptions();
            this.stroke = new StrokeOptions();
        }

        /// <summary>
        /// Stores the given options as they are and takes no reference on them.
        /// </summary>
        internal GraphicsState(FillOptions fill, StrokeOptions stroke)
        {
            this.fill = fill;
            this.stroke = stroke;
        }

        public StateTrackingCanvas Mask
        {
            get
            {
                return mask;
            }
            set
            {
                if (ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("value");
                }
                // A new canvas is stored and given a reference only when it differs from the
                // current one; setting the same canvas again changes nothing.
                if (!ReferenceEquals(mask, value))
                {
                    Utils.AddRef<StateTrackingCanvas>(mask = value);
                }
            }
        }

        public ColorValue FillColor
        {
            get
            {
                return fill.color;
            }
            set
            {
                if (ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("value");
                }
                // Example: an element built from this state holds the fill, so its RefCount is 1.
                // Setting a new color then clones the options, sets the color on the clone and
                // leaves the element's fill as it was. With a RefCount of 0 the color is changed
                // in place.
                if (!Utils.Equals<ColorValue>(fill.color, value))
                {
                    if (fill.RefCount != 0)
                    {
                        fill = fill.Clone();
                    }
                    // The options object takes a reference on the new color it now holds.
                    Utils.AddRef<ColorValue>(fill.color = value);
                }
            }
        }

        public ColorValue StrokeColor
        {
            get
            {
                return stroke.color;
            }
            set
            {
                if (ReferenceEquals(value, null))
                {
                    throw new ArgumentNullException("value");
                }
                if (!Utils.Equals<ColorValue>(stroke.color, value))
                {
                    if (stroke.RefCount != 0)
                    {
                        stroke = stroke.Clone();
                    }
                    Utils.AddRef<ColorValue>(stroke.color = value);
                }
            }
        }

        public DashArray DashPattern
        {
            get
            {
                return stroke.dashStyle;
            }
            set
            {
                // Unlike the color setters, this one does not reject null; Utils.Equals decides
                // whether anything changed.
                if (!Utils.Equals<DashArray>(stroke.dashStyle, value))
                {
                    if (stroke.RefCount != 0)
                    {
                        stroke = stroke.Clone();
                    }
                    stroke.dashStyle = value;
                }
            }
        }

        public LineCap2 LineCap
        {
            get
            {
                return stroke.lineCap;
            }
            set
            {
                if (value != stroke.lineCap)
                {
                    if (stroke.RefCount != 0)
                    {
                        stroke = stroke.Clone();
                    }
                    stroke.lineCap = value;
                }
            }
        }

        public LineJoin2 LineJoin
        {
            get
            {
                return stroke.lineJoin;
            }
            set
            {
                if (value != stroke.lineJoin)
                {
                    if (stroke.RefCount != 0)
                    {
                        stroke = stroke.Clone();
                    }
                    stroke.lineJoin = value;
                }
            }
        }

        public double StrokeWidth
        {
            get
            {
                return stroke.width;
            }
            set
            {
                // Written as !(value >= 0) so that NaN is rejected along with negative values;
                // zero is allowed.
                if (!(value >= 0))
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                if (value != stroke.width)
                {
                    if (stroke.RefCount != 0)
                    {
                        stroke = stroke.Clone();
                    }
                    stroke.width = value;
                }
            }
        }

        public double MiterLimit
        {
            get
            {
                return stroke.miterLimit;
            }
            set
            {
                // Values outside 1 to 20, and NaN, are ignored without an error, unlike
                // StrokeWidth, which throws. For example, setting 25 leaves the limit unchanged.
                if (!(value >= 1 && value <= 20))
                {
                    return;
                }
                if (value != stroke.miterLimit)
                {
                    if (stroke.RefCount != 0)
                    {
                        stroke = stroke.Clone();
                    }
                    stroke.miterLimit = value;
                }
            }
        }

        public AffineMatrix Matrix
        {
            get
            {
                return matrix;
            }
        }

        public AffineMatrix InverseMatrix
        {
            get
            {
                return inverseMatrix;
            }
        }

        public Brush2 FillPattern
        {
            get
            {
                return fillPattern;
            }
        }

        public Brush2 StrokePattern
        {
            get
            {
                return strokePattern;
            }
        }

        public IVisibilityFilter FillContent
        {
            get
            {
                return fillContent;
            }
        }

        public IVisibilityFilter StrokeContent
        {
            get
            {
                return strokeContent;
            }
        }

        /// <summary>
        /// The copy does not reproduce every field. The matrix becomes identity, the fill pattern
        /// becomes the null region, fill content becomes null, and the mask is not copied.
        /// </summary>
        public GraphicsState Clone()
        {
            return new GraphicsState()
            {
                fill = Utils.Clone<FillOptions>(fill),
                stroke = Utils.Clone<StrokeOptions>(stroke),
                matrix = AffineMatrix.Identity,
                inverseMatrix = inverseMatrix,
                fillPattern = Brush2.NullRegion(),
                strokePattern = Utils.Clone<Brush2>(strokePattern),
                fillContent = null,
                strokeContent = strokeContent
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Matrix, patterns and visibility filters have only getters in this class, so they are
        /// assigned through these internal fields.
        /// </summary>
        internal StateTrackingCanvas mask;
        internal AffineMatrix matrix;
        internal AffineMatrix inverseMatrix;
        internal Brush2 fillPattern;
        internal Brush2 strokePattern;
        internal IVisibilityFilter fillContent;
        internal IVisibilityFilter strokeContent;
    }
}

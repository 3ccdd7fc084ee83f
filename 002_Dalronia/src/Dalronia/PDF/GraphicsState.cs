using System;

using Dalronia.Drawing;
using Dalronia.Drawing.Colors;
using AffineTransform = Dalronia.Drawing.Matrix2;

namespace Dalronia.PDF {
    /// <summary>
    /// An options structure used to represent the properties and
    /// attributes of a graphic element.
    /// </summary>
    /// <remarks>
    /// This structure holds information on various attributes which indirectly belong to an element like
    /// the line width used for the element etc. This structure can hold information about all attributes
    /// that can be specified and is mainly used while saving and restoring the graphic state.
    /// </remarks>
    internal class GraphicsState : ICloneable<GraphicsState>, ICloneable {
        /// <summary>
        /// Gets or sets the transparency options.
        /// </summary>
        /// <value>The transparency options.</value>
        public TransparencyState Transform {
            get { return transform; }
            set { transform = value; }
        }

        /// <summary>
        /// The text options to be imbibed while drawing text on the document.
        /// </summary>
        public TextState Text {
            get {
                // Created on first read, so Text never returns null, even after null was assigned
                // through the setter.
                if (text == null) {
                    text = new TextState();
                }
                return text;
            }
            set { text = value; }
        }


        /// <summary>
        /// The paint options to be imbibed while drawing on the document.
        /// </summary>
        public PaintState Paint {
            get {
                // Created on first read, like Text, so Paint never returns null.
                if (paint == null) {
                    paint = new PaintState();
                }
                return paint;
            }
            set { paint = value; }
        }

        /// <summary>
        /// Intializes a new instance of the <see cref="GraphicsState"/> class.
        /// </summary>
        public GraphicsState() {
            ;
        }

        /// <summary>
        /// Returns a new GraphicsState which is a copy
        /// of this GraphicsState.
        /// </summary>
        /// <returns>A copy of this GraphicsState</returns>
        public GraphicsState Clone() {
            // Reads Text and Paint through their getters, so the copy always gets its own
            // TextState and PaintState, even when this state had none yet. The transform
            // initializer sets the three values on the new state's own TransparencyState instead
            // of sharing this one.
            return new GraphicsState() {
                Text = (Text.Clone() as TextState),
                Paint = (Paint.Clone() as PaintState),
                transform = {
                    StrokeAlpha = transform.StrokeAlpha,
                    FillAlpha = transform.FillAlpha,
                    Mask = transform.Mask
                }
            };
        }

        object ICloneable.Clone() {
            return Clone();
        }

        #region Internal

        private TextState text;
        private PaintState paint;
        /// <summary>
        /// Both alphas start at 1, fully opaque, with no mask.
        /// </summary>
        private TransparencyState transform = new TransparencyState(1, 1, null);

        /// <summary>
        /// Option structure that is used to hold all possible options with regard to text while
        /// drawing strings.
        /// </summary>
        public class TextState : ICloneable {

            /// <summary>
            /// Creates a new instance of <see cref="TextState"/>
            /// </summary>
            public TextState() { Reset(); }

            /// <summary>
            /// Resets the text options to their default values.
            /// </summary>
            public void Reset() {
                charSpacing = 0;
                // 1 means unscaled glyph width. The matrix below is the identity, so text starts
                // untransformed.
                horizontalScale = 1;
                fontName = "";
                rise = 0;
                leading = 0;
                wordSpacing = 0;
                renderMode = TextRenderMode.Fill;
                matrix = new AffineTransform(1, 0, 0, 1, 0, 0);
            }

            #region ICloneable Members

            public object Clone() {
                // Copies every field that Reset sets. The matrix is assigned, not rebuilt.
                return new TextState() {
                    leading = leading,
                    renderMode = renderMode,
                    horizontalScale = horizontalScale,
                    rise = rise,
                    fontName = fontName,
                    matrix = matrix,
                    wordSpacing = wordSpacing,
                    charSpacing = charSpacing
                };
            }
            #endregion

            public double charSpacing;
            public double wordSpacing;
            public AffineTransform matrix;
            public string fontName;
            public double rise;
            public double horizontalScale;
            public double leading;
            public TextRenderMode renderMode;
        }

        /// <summary>
        /// Option structure that is used to hold all possible options with regard to painting while
        /// drawing.
        /// </summary>
        public class PaintState : ICloneable {
            public ColorValue strokeColor;
            public ColorValue fillColor;
            public double alpha;
            public LineCap lineCap;
            public BlendMode blendMode;
            public double miterLimit;
            public DashPattern dash;

            /// <summary>
            /// Creates a new instance with default values.
            /// </summary>
            public PaintState() { Reset(); }

            /// <summary>
            /// Resets the settings to their default values.
            /// </summary>
            public void Reset() {
                // Reset restores only dash, miter limit and alpha. Colors, line cap and blend mode
                // keep their current values, which on a new instance are the type defaults.
                dash = new DashPattern();
                miterLimit = 10;
                alpha = 1;
            }

            #region ICloneable Members

            public object Clone() {
                // The constructor's fresh DashPattern is replaced by this instance's dash.
                return new PaintState() {
                    strokeColor = strokeColor,
                    fillColor = fillColor,
                    miterLimit = miterLimit,
                    alpha = alpha,
                    blendMode = blendMode,
                    dash = dash,
                    lineCap = lineCap
                };
            }
            #endregion
        }
        #endregion
    }
}

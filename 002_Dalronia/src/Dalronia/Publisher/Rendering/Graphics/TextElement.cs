/*
 * Holds one run of text to be painted: the text range, the fill and stroke options in force, a
 * transform, the paint flags and a style value. It reports itself as GraphicsKind.Text. Like
 * PathElement, it takes references on the options it picks from the graphics state, and it also
 * takes one on the text line where the range starts; Dispose releases all three. Width starts at 0
 * and is set separately after construction.
 */
using Dalronia.Drawing;
using Dalronia.Drawing.Colors;

using Text = Dalronia.Text;

namespace Dalronia.Publisher.Rendering.Graphics
{
    using AffineMatrix = Dalronia.Drawing.Matrix2;
    using TextStyle = Dalronia.PathCommandKind;
    internal class TextElement : GraphicsElement
    {
        private readonly TextStyle style;
        private Text::TextRange text;
        private FillOptions fill;
        private StrokeOptions stroke;
        private readonly AffineMatrix transform;
        private PaintMode flags;
        private double width;

        public TextElement(Text::TextRange text, PaintMode flags, GraphicsState state, TextStyle style, AffineMatrix transform)
        {
            // Create returns null when the flags lack the matching paint mode, which leaves that
            // side unset.
            Utils.AddRef<FillOptions>(fill = FillOptions.Create(flags, state));
            Utils.AddRef<StrokeOptions>(stroke = StrokeOptions.Create(flags, state));
            // The reference is taken on the line of the range's start cursor, and Dispose gives it
            // back by calling Release on that line directly.
            Utils.AddRef<Text::TextLine>(text.startCursor.line);
            this.text = text;
            this.style = style;
            this.transform = transform;
            this.flags = flags;
        }

        public double Width
        {
            get
            {
                return width;
            }
            set
            {
                // A negative width throws; zero is allowed.
                if (value < 0)
                {
                    throw new System.ArgumentException("Width less then zero.", "value");
                }
                width = value;
            }
        }

        public TextStyle Style
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrText");
                }
                return style;
            }
        }

        public PaintMode Flags
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrText");
                }
                return flags;
            }
        }

        public Text::TextRange Text
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrText");
                }
                return text;
            }
            set
            {
                text = value;
            }
        }

        public FillOptions Fill
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrText");
                }
                return fill;
            }
        }

        public StrokeOptions Stroke
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrText");
                }
                return stroke;
            }
        }

        /// <summary>
        /// Unlike the other getters, Transform and Width stay readable after disposal.
        /// </summary>
        public AffineMatrix Transform
        {
            get
            {
                return transform;
            }
        }

        public override GraphicsKind Kind
        {
            get
            {
                return GraphicsKind.Text;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                Utils.Release<FillOptions>(ref fill);
                Utils.Release<StrokeOptions>(ref stroke);
                text.startCursor.line.Release();
            }
            base.Dispose(disposing);
        }
    }
}

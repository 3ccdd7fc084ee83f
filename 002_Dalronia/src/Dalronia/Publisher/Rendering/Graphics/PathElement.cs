/*
 * Holds one path to be painted, together with the fill and stroke options in force when it was
 * added, and reports itself as GraphicsKind.Path. It takes a reference on the path and on each
 * options object and releases all three in Dispose. Holding those references is what lets
 * GraphicsState see that an options object is shared and clone it before a later change. The
 * getters throw ObjectDisposedException after disposal.
 */
using Dalronia.Drawing;

namespace Dalronia.Publisher.Rendering.Graphics
{
    internal class PathElement : GraphicsElement
    {
        private FillOptions fill;
        private StrokeOptions stroke;
        private IEffectHost<double> path;

        internal PathElement(IEffectHost<double> path, PaintMode mode, GraphicsState state)
        {
            Utils.AddRef<IEffectHost<double>>(this.path = path);
            // Create returns null when the mode lacks the matching paint flag, so a fill-only path
            // has a null Stroke and a stroke-only path a null Fill.
            Utils.AddRef<FillOptions>(fill = FillOptions.Create(mode, state));
            Utils.AddRef<StrokeOptions>(stroke = StrokeOptions.Create(mode, state));
        }

        internal PathElement(IEffectHost<double> path, FillOptions fill, StrokeOptions stroke)
        {
            Utils.AddRef<IEffectHost<double>>(this.path = path);
            Utils.AddRef<FillOptions>(this.fill = fill);
            Utils.AddRef<StrokeOptions>(this.stroke = stroke);
        }

        public FillOptions Fill
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrPath");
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
                    throw new System.ObjectDisposedException("GrPath");
                }
                return stroke;
            }
        }

        public IEffectHost<double> Path
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrPath");
                }
                return path;
            }
        }

        public override GraphicsKind Kind
        {
            get
            {
                return GraphicsKind.Path;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                Utils.Release<IEffectHost<double>>(ref path);
                Utils.Release<FillOptions>(ref fill);
                Utils.Release<StrokeOptions>(ref stroke);
            }
            base.Dispose(disposing);
        }
    }
}

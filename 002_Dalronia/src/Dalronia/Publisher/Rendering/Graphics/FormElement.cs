/*
 * Holds one placed form, a graphics layer drawn inside a bounding box, and reports itself as
 * GraphicsKind.Form. The constructor takes a reference on the layer's page canvas. Dispose drops
 * the element's link to the layer, and the getters throw ObjectDisposedException once the element
 * is disposed.
 */
using Dalronia.Drawing;

namespace Dalronia.Publisher.Rendering.Graphics
{
    internal class FormElement : GraphicsElement
    {
        private GraphicsLayer form;
        private readonly BoundingBox position;

        internal FormElement(GraphicsLayer form, BoundingBox position)
        {
            this.form = form;
            // Reads form.page, so passing a null form throws here.
            Utils.AddRef<StateTrackingCanvas>(form.page);
            this.position = position;
        }

        public GraphicsLayer Form
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrForm");
                }
                return form;
            }
        }

        public BoundingBox Position
        {
            get
            {
                if (disposed)
                {
                    throw new System.ObjectDisposedException("GrForm");
                }
                return position;
            }
        }

        public override GraphicsKind Kind
        {
            get
            {
                return GraphicsKind.Form;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed && form != null)
            {
                form = null;
            }
            base.Dispose(disposing);
        }
    }
}

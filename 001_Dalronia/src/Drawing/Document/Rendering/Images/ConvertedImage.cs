/*
 * Turns a document that a streaming format can load into an Image by capturing every page the
 * format writes. The constructor runs the format's Load2 with a CanvasCollector, which adds one
 * canvas to canvases per BeginPage. It then makes one Image.Page per view in the loaded node, each
 * drawing the canvas whose index equals the view's ZOrder. Attributes, children and context are
 * taken from the loaded node.
 */
using Canvas = Dalronia.Drawing.Document.Page2;
using System.Collections;

using Dalronia;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;

namespace Dalronia.Drawing.Document.Rendering.Images
{
    internal class ConvertedImage : Image, System.IDisposable
    {
        protected IDocumentNode content;

        protected System.Collections.ArrayList canvases = new System.Collections.ArrayList();
        /// <summary>
        /// Constructor for the converted image
        /// </summary>
        /// <param name="document">The document</param>
        /// <param name="source">The source to convert</param>
        /// <param name="format">The format to convert the source with</param>
        /// <param name="pageBounds">The default bounds of the pages</param>
        public ConvertedImage(DocumentContext document, Dalronia.Core.Source source, IDocumentFormat format, Dalronia.Core.Rectangle2 pageBounds) : base(document, source)
        {
            // If Load2 returns null, reading content.Items throws, so the constructor fails;
            // Import catches that failure and moves on.
            content = format.Load2(source, document, document.Tracker, document.Config, new CanvasCollector(pageBounds, this));
            foreach (IDocumentView view in content.Items)
            {
                pages.Add(new Page(this, view.ZOrder));
            }
        }

        #region Image Members

        protected override void InitializePage(out Canvas destination, out Dalronia.Core.Rectangle2 bounds, out AffineMatrix layout, out OutlineLevel level, out Dalronia.Drawing.Document.Content.IVisibilityRule visibility, Image.Page page)
        {
            // The view's ZOrder is used as an index into canvases, so the third page written maps
            // to canvas 2; a ZOrder with no matching canvas throws.
            destination = canvases[page.ZOrder] as Canvas;
            bounds = destination.Bounds;
            layout = new AffineMatrix();
            visibility = null;
            level = new OutlineLevel();
        }

        #endregion

        #region IDocumentNode Members

        public override System.Collections.Hashtable Attributes
        {
            get
            {
                return content.Attributes;
            }
        }

        public override System.Collections.ArrayList Children
        {
            get
            {
                return content.Children;
            }
        }

        public override Bookmark Context
        {
            get
            {
                return content.Context;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Calls made through IDisposable reach this method and dispose only the loaded content;
        /// the source is disposed only when the base Dispose is called directly.
        /// </summary>
        void System.IDisposable.Dispose()
        {
            if (content is System.IDisposable)
            {
                (content as System.IDisposable).Dispose();
            }
        }

        #endregion

        #region Nested type: CanvasCollector

        protected class CanvasCollector : PageOutput
        {
            public CanvasCollector(Dalronia.Core.Rectangle2 defaultBounds, ConvertedImage owner)
            {
                this.defaultBounds = defaultBounds;
                this.owner = owner;
            }

            private Dalronia.Core.Rectangle2 defaultBounds;
            private ConvertedImage owner;

            public override object BeginPage(Dalronia.Core.Rectangle2 bounds)
            {
                layout = null;

                // Missing bounds fall back to the page size given to the constructor.
                if (bounds == (Dalronia.Core.Rectangle2) null) bounds = defaultBounds;
                if (pageStyle == null) pageStyle = new OutlineLevel();
                if (currentContext == null) currentContext = new AffineMatrix();

                currentBounds = bounds;
                // The handle is the new canvas's index in canvases, which ResumePage casts back to
                // int.
                owner.canvases.Add(currentPage = owner.Document.CreatePage(bounds));
                return owner.canvases.Count - 1;
            }

            public override void ResumePage(object handle)
            {
                layout = null;
                currentPage = owner.canvases[(int) handle] as Canvas;
            }

            public override void EndPage(object handle)
            {
                currentPage = null;
                layout = null;
            }
        }

        #endregion
    }
}

/*
 * Writes pages straight into the document context's page list. BeginPage adds a page sized from
 * the transformed bounds, and ResumePage reopens a page by its Handle. Both set up drawing state
 * that EndPage unwinds, so each call must be paired with one EndPage.
 */
using System;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Content;

namespace Dalronia.Drawing.Document.Faces
{
using Quadrilateral = Dalronia.Core.Quadrilateral;
	internal class PageWriter: PageOutput
    {
		protected DocumentContext document;
        protected Dalronia.Core.Rectangle2 pageBounds;
        protected Dalronia.Core.Rectangle2 margins;
        public PageWriter(DocumentContext context, Dalronia.Core.Rectangle2 bounds)
        {
            this.document = context;
            pageBounds = bounds;
            // Margins start at zero, so the page rectangle equals the transformed bounds unless a
            // subclass sets them.
            margins = new Dalronia.Core.Rectangle2(0.0, 0.0, 0.0, 0.0);
            pageStyle = new OutlineLevel();
            currentCanvas = null;
            currentContext = new AffineMatrix();
        }

        /// <summary>
        /// Handle for the created panel
        /// </summary>
        protected class Handle {
            public Handle(int pageNr, Dalronia.Core.Rectangle2 bounds)
            {
                Bounds = bounds;
                PageIndex = pageNr;
            }

            public Dalronia.Core.Rectangle2 Bounds;
			public int PageIndex;
        }

        public override object BeginPage(Dalronia.Core.Rectangle2 bounds)
        {
            if (bounds==null) bounds = pageBounds;
            // Maps the bounds through currentContext and takes the bounding box of the resulting
            // quadrilateral, so a rotated or scaled context still gives an axis-aligned page
            // rectangle.
            Dalronia.Core.Rectangle2 rect = currentContext.Transform(new Dalronia.Core.Quadrilateral(bounds)).GetBounds();
            rect.Left -= margins.Left;
            rect.Right += margins.Right;
            rect.Top += margins.Top;
            rect.Bottom -= margins.Bottom;
            currentPage = document.Pages.Add(rect);
            currentBounds = bounds;

            currentPage[pageStyle].Begin();
            CurrentDocument.SaveState();
            // Concatenating the inverse of the transform already in effect cancels it, so
            // currentContext, applied next, alone sets the drawing space.
            CurrentDocument.ConcatMatrix(CurrentDocument.State.Transform.Invert());
            CurrentDocument.ConcatMatrix(currentContext);
            if (currentCanvas != null)
                CurrentDocument.BeginOptionalContent(currentCanvas);

            // The handle records the index of the page just added, the last in the list, together
            // with the untransformed bounds, which ResumePage restores.
            return new Handle(document.Pages.Count - 1, bounds);
        }

        public override void ResumePage(Object handle)
        {
            layout = null;
            currentPage = document.Pages[((Handle) handle).PageIndex];
            currentBounds = ((Handle) handle).Bounds;

            currentPage[pageStyle].Begin();
            CurrentDocument.SaveState();
            CurrentDocument.ConcatMatrix(CurrentDocument.State.Transform.Invert());
            CurrentDocument.ConcatMatrix(currentContext);
            if (currentCanvas != null)
                CurrentDocument.BeginOptionalContent(currentCanvas);
        }
        
        public override void EndPage(Object handle)
        {
            if (currentCanvas != null)
                CurrentDocument.EndOptionalContent(currentCanvas);

            // Restores the state saved by BeginPage or ResumePage; the handle is not used.
            CurrentDocument.RestoreState();
            CurrentDocument.End();
        }
    }
}

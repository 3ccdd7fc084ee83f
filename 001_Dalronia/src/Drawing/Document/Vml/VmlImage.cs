/*
 * Presents a parsed VML element as a one-page image that is drawn when its page is initialized.
 * The constructor keeps the element and registers page 0. InitializePage takes the element's
 * owning shape container, initializes it and arranges it against a bounds rectangle. It then
 * creates a document page of those bounds, renders the container between PushState and PopState,
 * and resets the container afterwards.
 */
using DocumentBase = Dalronia.Drawing.Document.DocumentContext;
using Canvas = Dalronia.Drawing.Document.Page2;
using System;
using Dalronia.Xml;
using Dalronia.XML;

namespace Dalronia.Drawing.Document.Vml {
internal class VmlImage : Image {
		private Dalronia.XML.ElementInfo element;

		public VmlImage(Dalronia.XML.ElementInfo element, DocumentBase context, Dalronia.Core.Source source) : base(context, source)
		 {
			this.element = element;
			Image.Page page = new Image.Page(this, 0);
			pages.Add(page);
		}

		protected override void InitializePage(out Canvas destination, out Dalronia.Core.Rectangle2 bounds, out AffineMatrix matrix, out OutlineLevel level, out Dalronia.Drawing.Document.Content.IVisibilityRule visibility, Image.Page page)
		 {
			matrix = new AffineMatrix();
			level = new OutlineLevel();
			visibility = null;

			bounds = new Dalronia.Core.Rectangle2(0, 0, 0, 0);
			// The owner is cast to a shape container; a null owner throws instead of producing an
			// empty page.
			Dalronia.XML.Shapes.ShapeContainer root = (Dalronia.XML.Shapes.ShapeContainer) element.Owner;
			if (root == null) {
				throw new System.Exception("Vml group is empty.");
			} else {
				root.Init();
				root.Arrange(bounds);

				// A non-positive width or height is replaced by a 100-unit extent so the page
				// always has some size.
				if (bounds.Width <= 0) {
					bounds.Right = bounds.Left + 100;
				}
				if (bounds.Height <= 0) {
					bounds.Top = bounds.Bottom + 100;
				}

				destination = Document.CreatePage(bounds);
				destination.PushState(page);

				root.Bounds = bounds;
				root.Resources = Document.Resources;
				root.Render(destination.Writer);

				root.Reset();
				destination.PopState(page);
			}
		}
	}
}

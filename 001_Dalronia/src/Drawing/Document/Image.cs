/*
 * Abstract document node for an image made of pages, each an Image.Page view. A subclass fills in
 * each page's renderer, bounds, layout, style and visibility through InitializePage, which the
 * Page constructor calls. Painting a page asks the owning image's DrawPage to place that renderer
 * on a destination canvas. Disposing the image disposes its source.
 */
using Canvas = Dalronia.Drawing.Document.Page2;
using System.Collections;

using Dalronia;
using Dalronia.Drawing.Document;
using Dalronia.Drawing.Document.Faces;

namespace Dalronia.Drawing.Document
{
    internal abstract class Image : IDocumentNode, System.IDisposable
    {
        /// <summary>
        /// Holds the Image.Page views exposed by the indexer and by Items; subclasses add to it.
        /// </summary>
        protected System.Collections.ArrayList pages;

        private Dalronia.Core.Source source;

        public Dalronia.Core.Source Source
        {
            get
            {
                return source;
            }
        }
        private Hashtable properties = new Hashtable();
        private DocumentContext document;
        private string name;
        private Hashtable attributes;
        private System.Collections.ArrayList children;
        protected Bookmark context;

        protected Image(DocumentContext documentContext, Dalronia.Core.Source source)
        {
            this.document = documentContext;
            this.source = source;
            this.pages = new System.Collections.ArrayList();
        }

        /// <summary>
        /// An entry that is not an Image.Page comes back as null, and an index outside the list
        /// throws.
        /// </summary>
        public Image.Page this[int index]
        {
            get
            {
                return this.pages[index] as Image.Page;
            }
        }

        public class Page : IDocumentView
        {
            public Page(Image owner, int zOrder)
            {
                this.image = owner;
                this.zOrder = zOrder;
                elements = new System.Collections.ArrayList();
                // owner and zOrder are stored before InitializePage runs, so an override may read
                // page.ZOrder; the page is not yet in the owner's pages list at that point.
                owner.InitializePage(out renderer, out bounds, out layout, out style, out visibility, this);
            }
            private Image image;

            public IDocumentNode Node
            {
                get
                {
                    return image;
                }
            }
            private Canvas renderer;

            public Canvas Renderer
            {
                get
                {
                    return renderer;
                }

                set
                {
                    renderer = value;
                }
            }
            private Dalronia.Core.Rectangle2 bounds;

            public Dalronia.Core.Rectangle2 Bounds
            {
                get
                {
                    return bounds;
                }
                set
                {
                    bounds = value;
                }
            }
            /// <summary>
            /// Starts empty, and the page itself never adds to it; callers fill it through
            /// Elements.
            /// </summary>
            private System.Collections.ArrayList elements;

            public IList Elements
            {
                get
                {
                    return elements;
                }
            }
            private AffineMatrix layout;

            public AffineMatrix Layout
            {
                get
                {
                    return layout;
                }
            }
            private OutlineLevel style;

            public OutlineLevel Style
            {
                get
                {
                    return style;
                }
            }
            private Dalronia.Drawing.Document.Content.IVisibilityRule visibility;

            public Dalronia.Drawing.Document.Content.IVisibilityRule Visibility
            {
                get
                {
                    return visibility;
                }
            }
            private int zOrder;

            public int ZOrder
            {
                get
                {
                    return zOrder;
                }
            }

            /// <summary>
            /// Method to paint the page/panel
            /// </summary>
            /// <param name="state">The graphics state for this element</param>
            /// <param name="properties">Properties of drawing element</param>
            /// <returns>The page/panel was painted</returns>
            virtual public bool Paint(Canvas destination, Dalronia.Core.Rectangle2 position, ContentWriter state, Dalronia.Core.ProgressTracker properties)
            {
                // Delegates to the owner, so a subclass changes how all of its pages are drawn by
                // overriding DrawPage.
                return image.DrawPage(this, destination, position, state, properties);
            }

            virtual public bool ApplyChange(bool changed)
            {
                // Always reports success and ignores its argument.
                return true;
            }
        }

        /// <summary>
        /// Method to paint the page/panel
        /// </summary>
        /// <param name="page">The page/panel to paint</param>
        /// <param name="destination">The destination stream to paint page/panel on</param>
        /// <param name="state">The graphics state for this element</param>
        /// <param name="properties">Properties of drawing element</param>
        /// <returns>The page/panel was painted</returns>
        virtual protected bool DrawPage(Page page, Canvas destination, Dalronia.Core.Rectangle2 position, ContentWriter state, Dalronia.Core.ProgressTracker properties)
        {
            // By default the page's renderer is placed on the destination at the given position
            // with the writer's Level, and the call always reports success.
            destination.AddPosition(page.Renderer, position, state.Level);
            return true;
        }


        /// <summary>
        /// Called once per page from the Page constructor, and every out value is stored on the
        /// page as given. Afterwards layout, style and visibility have no setters, while renderer
        /// and bounds do.
        /// </summary>
        protected abstract void InitializePage(out Canvas destination, out Dalronia.Core.Rectangle2 bounds, out AffineMatrix layout, out OutlineLevel level, out Dalronia.Drawing.Document.Content.IVisibilityRule visibility, Image.Page page);

        #region IDocumentNode Members

        public DocumentContext Document
        {
            get
            {
                return document;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public System.Collections.IList Items
        {
            get
            {
                // Returns the same list that backs the indexer, so changes made through Items show
                // up there.
                return pages;
            }
        }

        public System.Collections.IDictionary Properties
        {
            get
            {
                return properties;
            }
        }

        public virtual Hashtable Attributes
        {
            get
            {
                // The table is created on the first read, so this property never returns null even
                // when no attributes were set.
                if (attributes != null) return attributes;
                return attributes = new Hashtable();
            }
        }

        public virtual System.Collections.ArrayList Children
        {
            get
            {
                if (children != null) return children;
                return children = new System.Collections.ArrayList();
            }
        }

        public virtual Bookmark Context
        {
            get
            {
                return context;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Method to dispose the image
        /// </summary>
        virtual public void Dispose()
        {
            // Only the source is released; the pages and their renderers are left alone.
            if (source != null)
            {
                source.Dispose();
            }
        }

        #endregion
    }
}

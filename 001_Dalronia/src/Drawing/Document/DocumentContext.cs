/*
 * Holds the state of one drawing document: its resource provider, merge settings, pages, the
 * placed documents converted from sources, and a queue of deferred view changes. Place passes a
 * source and its output to the resource provider's image builder and registers any resulting node
 * in PlacedDocs, which gives each entry a unique name. Save marks each recorded output's physical
 * page count and then force-flushes the deferred queue. Page creation goes through
 * PageCollection.Add to the virtual AddPage, which this class answers with null. Most members
 * first check the disposed flag, and Dispose releases fonts, pages, resources, placed documents,
 * attachments and outputs, in that order.
 */
using DocumentResources = Dalronia.Drawing.FontProvider;
namespace Dalronia.Drawing.Document
{
    using Rectangle2 = Dalronia.Core.Rectangle2;
    using Dalronia;
    using Dalronia.Core;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Drawing.Document;
    using Dalronia.Drawing.Document.Content;
    using Dalronia.Drawing.Document.Faces;
    using Dalronia.Drawing.Fonts;
    using Dalronia.Drawing.Fonts2;
    using System;
    using System.Collections;
    using System.Drawing.Drawing2D;
    using System.IO;

    internal class DocumentContext : IDisposable
    {
        protected PageCollection pages;
        protected PlacedDocumentCollection placedDocs;
        protected DocumentMerger options;
        protected DocumentResources resources;
        protected IDocumentNode defaultPlacedDoc;
        protected LayerOrder colorContext;
        protected bool isDisposed;
        /// <summary>
        /// Every PageOutput passed to Place is kept here, even when conversion yields no node, so
        /// that Save can mark its page count and Dispose can release it.
        /// </summary>
        protected ArrayList sources = new ArrayList();
        /// <summary>
        /// This one list is handed to every conversion; whatever it holds at disposal is disposed
        /// if it implements IDisposable.
        /// </summary>
        protected ArrayList attachments = new ArrayList();
        /// <summary>
        /// Defaults to 4; the Precision setter keeps it in the range 2 to 8.
        /// </summary>
        protected int precision = 4;
        /// <summary>
        /// Backs the Pages collection; on Dispose each entry is disposed and the list is cleared.
        /// </summary>
        protected ArrayList pageList = new ArrayList();
        protected ArrayList pageObjects = new ArrayList();
        /// <summary>
        /// Holds views queued by AddDeferred whose changes are not yet applied; FlushDeferred keeps
        /// only the views that still report failure.
        /// </summary>
        protected ArrayList pendingItems = new ArrayList();

        /// <summary>
        /// Both collections and the default section receive this context as their owner; resources
        /// and options are stored as passed, without null checks.
        /// </summary>
        public DocumentContext(DocumentResources resources, DocumentMerger options)
        {
            this.pages = new PageCollection(this);
            this.resources = resources;
            this.options = options;
            this.placedDocs = new PlacedDocumentCollection(this);
            this.colorContext = new LayerOrder();
            this.defaultPlacedDoc = new DocumentSection(this);
        }

        /// <summary>
        /// The output is recorded before conversion, so it stays tracked even when the image
        /// builder returns null. Only a non-null node goes into PlacedDocs, which may rename it and
        /// throws if the node reports a different Document.
        /// </summary>
        public IDocumentNode Place(Source source, PageOutput output)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            this.sources.Add(output);
            IDocumentNode item = this.resources.ImageBuilder.Convert(source, this, output, this.attachments);
            if (item != null)
            {
                this.placedDocs.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Works like the two-argument overload but passes name to the converter; PlacedDocs can
        /// still replace that name when it is empty or already taken.
        /// </summary>
        public IDocumentNode Place(Source source, PageOutput output, string name)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            this.sources.Add(output);
            IDocumentNode item = this.resources.ImageBuilder.Convert(source, this, output, this.attachments, name);
            if (item != null)
            {
                this.placedDocs.Add(item);
            }
            return item;
        }

        public IDocumentNode DefaultPlacedDoc
        {
            get
            {
                return this.defaultPlacedDoc;
            }
        }

        /// <summary>
        /// At this level the work is marking each recorded output's physical page count and then
        /// flushing the deferred queue with force set; overrides can add to it.
        /// </summary>
        public virtual void Save(Stream stream, string path, DocumentEncryption config, bool flag)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            foreach (PageOutput output in this.sources)
            {
                output.MarkPhysicalPageCount();
            }
            this.FlushDeferred(true);
        }

        public virtual void Save(string path)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // FileMode.Create truncates an existing file, and the stream is closed whether Save
            // returns or throws.
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                this.Save(stream, path, null, false);
            }
        }

        public virtual void Save(string path, DocumentEncryption config, bool flag)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // A null path opens no file and passes a null stream to the core Save; a using block
            // accepts the null.
            using (FileStream stream = (path == null) ? null : new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                this.Save(stream, path, config, flag);
            }
        }

        public virtual Page2 CreatePage(Rectangle2 bounds)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // This class creates no page, so the caller gets null after the disposed check.
            return null;
        }

        public DocumentMerger Settings
        {
            get
            {
                return this.options;
            }
        }

        public PageCollection Pages
        {
            get
            {
                return this.pages;
            }
        }

        public virtual bool IsSupported(IFont font)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // In this class every font is reported as unsupported.
            return false;
        }

        public PlacedDocumentCollection PlacedDocs
        {
            get
            {
                return this.placedDocs;
            }
        }

        public virtual PageBase AddPage(Rectangle2 bounds)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // PageCollection.Add relays here, so in this class adding a page returns null and
            // stores nothing.
            return null;
        }

        public int Precision
        {
            get
            {
                return this.precision;
            }
            set
            {
                // Values 2 through 8 are accepted. For example, 1 or 9 throws and leaves the
                // previous value in place.
                if ((value > 1) && (value <= 8))
                {
                    this.precision = value;
                }
                else
                {
                    throw new Exception("Invalid precision specified.");
                }
            }
        }

        public DocumentResources Resources
        {
            get
            {
                return this.resources;
            }
            protected set
            {
                this.resources = value;
            }
        }

        public Dalronia.Core.ConfigNode Config
        {
            get
            {
                return this.resources.Config;
            }
        }

        public virtual ProgressTracker Tracker
        {
            get
            {
                return this.resources.Resolver;
            }
        }

        public LayerOrder Layers
        {
            get
            {
                return this.colorContext;
            }
        }

        public void AddDeferred(ICollection items)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // Each element is cast to IDocumentView, so a collection holding anything else throws
            // InvalidCastException partway through, and the earlier items stay queued.
            foreach (IDocumentView item in items)
            {
                this.pendingItems.Add(item);
            }
        }

        public void FlushDeferred(bool force)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // Building a new list, rather than removing items in place, avoids changing
            // pendingItems while it is being enumerated and keeps the order of the views that
            // remain. Example: with A, B and C queued and only B's ApplyChange returning false,
            // afterwards only B is queued.
            ArrayList list = new ArrayList();
            foreach (IDocumentView view in this.pendingItems)
            {
                if (!view.ApplyChange(force))
                {
                    list.Add(view);
                }
            }
            this.pendingItems = list;
        }

        public virtual PenStyle CreateStrokeStyle(bool flag)
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException("ArtDoc");
            }
            // Sets the default graphics state: black stroke and fill, width 1, identity transform,
            // no cap anchor, and miter joins with limit 10. It also sets a one-element dash array
            // holding 0, unit horizontal text scale and an identity text matrix.
            PenStyle style = new PenStyle{
                Stroke = new RgbColor(0.0, 0.0, 0.0),
                Fill = new RgbColor(0.0, 0.0, 0.0),
                Width = 1.0,
                Transform = new AffineMatrix(),
                LineCap = LineCap.NoAnchor,
                LineJoin = LineJoin.Miter
            };
            style.DashArray = new double[1];
            style.MiterLimit = 10.0;
            style.Text.HorizontalScale = 1.0;
            style.Text.RenderMode = PageFlags.Right;
            style.Text.Matrix = new AffineMatrix();
            return style;
        }

        public void Close()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                // The flag is set first, so a second Dispose or Close does nothing; with disposing
                // false, nothing else is released.
                this.isDisposed = true;
                if (disposing)
                {
                    // Fonts are disposed before the resources object that holds them. Pages and
                    // page objects are cast straight to IDisposable, so each of them must
                    // implement it, while placed documents, attachments and outputs are disposed
                    // only if they do.
                    foreach (FontInfo font in this.resources.Fonts.Values)
                    {
                        font.Dispose();
                    }
                    this.resources.Fonts.Clear();
                    foreach (PageBase page in this.pageList)
                    {
                        ((IDisposable) page).Dispose();
                    }
                    this.pageList.Clear();
                    foreach (Page2 canvas in this.pageObjects)
                    {
                        ((IDisposable) canvas).Dispose();
                    }
                    this.pageObjects.Clear();
                    this.resources.Dispose();
                    foreach (IDocumentNode placedDoc in this.placedDocs)
                    {
                        if (placedDoc is IDisposable)
                        {
                            (placedDoc as IDisposable).Dispose();
                        }
                    }
                    this.placedDocs.Clear();
                    foreach (IDocumentFormat format in this.attachments)
                    {
                        if (format is IDisposable)
                        {
                            (format as IDisposable).Dispose();
                        }
                    }
                    this.attachments.Clear();
                    foreach (PageOutput output in this.sources)
                    {
                        if (output is IDisposable)
                        {
                            (output as IDisposable).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A read-only view over the owner's pageList. Add relays to the owner's AddPage, so what
        /// gets stored depends on that method, and every member throws once the owner is disposed.
        /// </summary>
        public class PageCollection : IEnumerable
        {
            private readonly DocumentContext owner;

            public PageCollection(DocumentContext owner)
            {
                this.owner = owner;
            }

            public PageBase this[int index]
            {
                get
                {
                    if (this.owner.isDisposed)
                    {
                        throw new ObjectDisposedException("ArtDoc");
                    }
                    // The as cast yields null for an element that is not a PageBase; an
                    // out-of-range index throws ArgumentOutOfRangeException from ArrayList.
                    return (this.owner.pageList[index] as PageBase);
                }
            }

            public PageBase Add(Rectangle2 bounds)
            {
                if (this.owner.isDisposed)
                {
                    throw new ObjectDisposedException("ArtDoc");
                }
                return this.owner.AddPage(bounds);
            }

            public PageBase Add(double x, double y, double width, double height)
            {
                if (this.owner.isDisposed)
                {
                    throw new ObjectDisposedException("ArtDoc");
                }
                return this.owner.AddPage(new Rectangle2(x, y, width, height));
            }

            public int Count
            {
                get
                {
                    if (this.owner.isDisposed)
                    {
                        throw new ObjectDisposedException("ArtDoc");
                    }
                    return this.owner.pageList.Count;
                }
            }

            public IEnumerator GetEnumerator()
            {
                if (this.owner.isDisposed)
                {
                    throw new ObjectDisposedException("ArtDoc");
                }
                return this.owner.pageList.GetEnumerator();
            }
        }

        /// <summary>
        /// Holds the placed documents of one context, each with a name that is unique within the
        /// collection. Clear is internal, so only the context empties the collection, during
        /// Dispose.
        /// </summary>
        public class PlacedDocumentCollection : ICollection, IEnumerable
        {
            private readonly DocumentContext document;
            private readonly ArrayList items = new ArrayList();

            internal PlacedDocumentCollection(DocumentContext document)
            {
                this.document = document;
            }

            internal void Clear()
            {
                this.items.Clear();
            }

            void ICollection.CopyTo(Array array, int index)
            {
                this.items.CopyTo(array, index);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.items.GetEnumerator();
            }

            public void Add(IDocumentNode placedDoc)
            {
                if (placedDoc == null)
                {
                    throw new ArgumentNullException("placedDoc");
                }
                // The check is by reference, so a node converted for another context is rejected.
                if ((object) placedDoc.Document != (object) this.document)
                {
                    throw new ArgumentException("Trying to add placed document from different art document.", "placedDoc");
                }
                // A node already present (by Equals) is ignored and keeps its current name.
                if (this.items.IndexOf(placedDoc) < 0)
                {
                    this.AssignUniqueName(placedDoc);
                    this.items.Add(placedDoc);
                }
            }

            /// <summary>
            /// A null or empty name becomes doc plus the current count. On any clash the counter
            /// rises and the scan restarts. Example: with doc0, doc1 and doc3 present, an unnamed
            /// node starts as doc3, clashes, becomes doc4 and keeps that. A supplied name that
            /// clashes is replaced rather than suffixed: with two items present, one of them named
            /// title, a new title becomes doc3.
            /// </summary>
            private void AssignUniqueName(IDocumentNode placedDoc)
            {
                int count = this.items.Count;
                string name = placedDoc.Name;
                if ((name == null) || (name.Length == 0))
                {
                    name = "doc" + count;
                }
                bool flag = true;
                while (flag)
                {
                    flag = false;
                    foreach (IDocumentNode existing in this.items)
                    {
                        // string.Equals is ordinal and case-sensitive, so Doc3 and doc3 do not
                        // clash.
                        if (string.Equals(existing.Name, name))
                        {
                            count++;
                            name = "doc" + count;
                            flag = true;
                            break;
                        }
                    }
                }
                placedDoc.Name = name;
            }

            public int Count
            {
                get
                {
                    if (this.document.isDisposed)
                    {
                        throw new ObjectDisposedException("ArtDoc");
                    }
                    return this.items.Count;
                }
            }

            public IDocumentNode this[int index]
            {
                get
                {
                    if (this.document.isDisposed)
                    {
                        throw new ObjectDisposedException("ArtDoc");
                    }
                    return (this.items[index] as IDocumentNode);
                }
            }

            bool ICollection.IsSynchronized
            {
                get
                {
                    return this.items.IsSynchronized;
                }
            }

            object ICollection.SyncRoot
            {
                get
                {
                    return this.items.SyncRoot;
                }
            }
        }
    }
}

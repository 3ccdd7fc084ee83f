/*
 * Models one page of a drawing document: its bounds, content writers keyed by outline level and
 * built on demand, a stack of document views marking the current nesting, and a list of visit
 * records. The constructor records a visit for the page itself and one for its default layer taken
 * while that layer is pushed, then pops the layer. AddPosition places another page onto this one
 * by mapping the other page's bounds onto a rectangle through the current level's transform, and
 * saves the resulting visit on both pages. CreateLevel is virtual and returns null here, and
 * Dispose disposes each cached level writer.
 */
namespace Dalronia.Drawing.Document
{
    using Dalronia;
    using Dalronia.Drawing;
    using Dalronia.Drawing.Colors;
    using Dalronia.Drawing.Document;
    using Dalronia.Drawing.Document.Content;
    using System;
    using System.Collections;

    internal class Page2 : IDisposable
    {
        protected IDocumentView defaultLayer;
        protected ArrayList entries;
        protected DocumentContext document;
        protected SortedList levels;
        protected ContentWriter currentLevel;
        protected ContentWriter writer;
        protected Dalronia.Core.Rectangle2 bounds;
        protected bool disposed;
        /// <summary>
        /// Holds the views entered so far, with the current one on top. Visits store clones, so
        /// later pushes and pops do not change visits already recorded.
        /// </summary>
        protected internal Stack stateStack = new Stack();
        /// <summary>
        /// Holds the visits recorded when other pages' AddPosition calls place this page onto them.
        /// </summary>
        protected ArrayList positions = new ArrayList();

        protected Page2(DocumentContext document, Dalronia.Core.Rectangle2 bounds)
        {
            this.document = document;
            this.bounds = bounds;
            this.levels = new SortedList();
            this.entries = new ArrayList();
            this.defaultLayer = new DocumentSection.DocumentPage(this);
            // The first entry is a visit of the page itself. The second is taken with the default
            // layer pushed, an identity transform and level -1. The layer is popped afterwards, so
            // the stack starts out empty.
            PageVisit item = new PageVisit(this);
            this.entries.Add(item);
            this.PushState(this.defaultLayer);
            item = new PageVisit(this, new AffineMatrix(), new OutlineLevel(-1.0), this.stateStack.Clone() as Stack);
            this.entries.Add(item);
            this.PopState(this.defaultLayer);
        }

        public IList LevelValues
        {
            get
            {
                // SortedList keeps its keys sorted, so the writers come back in level order.
                return this.levels.GetValueList();
            }
        }

        public void PushState(IDocumentView view)
        {
            this.stateStack.Push(view);
        }

        public void PopState(IDocumentView view)
        {
            // Pops only when view is on top; a mismatched pop leaves the stack unchanged, and on
            // an empty stack Peek throws InvalidOperationException.
            if (this.stateStack.Peek() == view)
            {
                this.stateStack.Pop();
            }
        }

        public IDocumentView DefaultLayer
        {
            get
            {
                return this.defaultLayer;
            }
        }

        public DocumentContext Document
        {
            get
            {
                return this.document;
            }
        }

        public ContentWriter CurrentLevel
        {
            get
            {
                return this.currentLevel;
            }
        }

        /// <summary>
        /// The writer of the page's default level; a page sets it when it is built.
        /// </summary>
        public ContentWriter Writer
        {
            get
            {
                return this.writer;
            }
            protected set
            {
                this.writer = value;
            }
        }

        internal void SetCurrentLevel(ContentWriter writer)
        {
            this.currentLevel = writer;
        }

        public virtual ContentWriter this[double level]
        {
            get
            {
                OutlineLevel key = new OutlineLevel(level);
                // SortedList returns null for a missing key, which triggers creation. The new
                // writer is cached, so later lookups for an equal level reuse it.
                ContentWriter writer = this.levels[key] as ContentWriter;
                if (writer == null)
                {
                    this.levels.Add(key, (writer = this.CreateLevel(key)));
                }
                return writer;
            }
        }

        public virtual ContentWriter this[OutlineLevel level]
        {
            get
            {
                ContentWriter writer = this.levels[level] as ContentWriter;
                if (writer == null)
                {
                    this.levels.Add(level, (writer = this.CreateLevel(level)));
                }
                return writer;
            }
        }

        public Dalronia.Core.Rectangle2 Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        protected static OutlineLevel ResolveLevel(ContentWriter writer, OutlineLevel level)
        {
            // A null level means the writer's own level; otherwise a new level is built from both.
            if (object.ReferenceEquals(level, null))
            {
                return writer.Level;
            }
            return new OutlineLevel(level, writer.Level);
        }

        public virtual void AddPosition(Page2 page, Dalronia.Core.Rectangle2 position, OutlineLevel level)
        {
            // A placed page with zero width or height is skipped, and nothing is recorded for it.
            if ((page.Bounds.Width != 0.0) && (page.Bounds.Height != 0.0))
            {
                // The mapping from the placed page's bounds to position is combined with the
                // current level's transform, so currentLevel must already be set through
                // SetCurrentLevel. The visit then captures the combined transform, that level and
                // a copy of the view stack, and is added to the placed page's Positions and to
                // this page's Entries.
                this.currentLevel.ConcatMatrix(AffineMatrix.FromRectangles(page.Bounds, position));
                AffineMatrix matrix = this.currentLevel.State.Transform;
                PageVisit item = new PageVisit(this, matrix, this.currentLevel.Level, this.stateStack.Clone() as Stack);
                page.Positions.Add(item);
                this.entries.Add(item);
            }
        }

        public virtual int PageNumber
        {
            get
            {
                return -1;
            }
        }

        public IDocumentView CurrentState
        {
            get
            {
                return (this.stateStack.Peek() as IDocumentView);
            }
        }

        public Stack StateSnapshot
        {
            get
            {
                // The result is a copy, so changing it leaves the page's own stack alone.
                return (this.stateStack.Clone() as Stack);
            }
        }

        public ArrayList Entries
        {
            get
            {
                return this.entries;
            }
        }

        public IEnumerator GetPositionEnumerator()
        {
            // The walk starts at this page with an identity transform, an empty item stack and no
            // visit.
            PageVisit.PageVisitEnumerator enumerator = new PageVisit.PageVisitEnumerator();
            enumerator.state.Current = this;
            enumerator.state.Transform = new AffineMatrix();
            enumerator.state.Items = new Stack();
            enumerator.state.Visit = null;
            enumerator.state.Page = this;
            return enumerator;
        }

        public ArrayList Positions
        {
            get
            {
                return this.positions;
            }
        }

        protected virtual ContentWriter CreateLevel(OutlineLevel level)
        {
            return null;
        }

        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
                if (disposing)
                {
                    // Each cached writer is cast to IDisposable and disposed, then the cache is
                    // emptied; the disposed flag makes repeat calls do nothing.
                    foreach (ContentWriter writer in this.levels.Values)
                    {
                        ((IDisposable) writer).Dispose();
                    }
                    this.levels.Clear();
                }
            }
        }
    }
}

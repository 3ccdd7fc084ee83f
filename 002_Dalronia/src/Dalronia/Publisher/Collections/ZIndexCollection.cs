/*
 * Keeps one GraphicsRecorder per layer key for a GraphicsContext and creates a recorder the first
 * time its key is requested. The SortedList keeps recorders ordered by key, so enumeration returns
 * them in key order, not creation order. Once IsReadOnly is set, existing recorders can still be
 * fetched, but an unseen key throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Collections
{
    using Token = Dalronia.Publisher.Rendering.LayerKey;
    public class ZIndexCollection : IEnumerable<GraphicsRecorder>
    {
        private readonly GraphicsContext context;
        private readonly SortedList<Token, GraphicsRecorder> items = new SortedList<Token, GraphicsRecorder>();
        internal bool IsReadOnly;
        internal ZIndexCollection(GraphicsContext context)
        {
            this.context = context;
        }
        public GraphicsRecorder this[Token zIndex]
        {
            get
            {
                if (ReferenceEquals(zIndex, null)) throw new ArgumentNullException("zIndex");
                GraphicsRecorder recorder;
                if (!items.TryGetValue(zIndex, out recorder))
                {
                    if (IsReadOnly) throw new InvalidOperationException("Collection is read only.");
                    recorder = new GraphicsRecorder(context, zIndex);
                    items.Add(zIndex, recorder);
                }
                return recorder;
            }
        }
        public IEnumerator<GraphicsRecorder> GetEnumerator()
        {
            // The Values of a SortedList come back in ascending key order, using the key type's
            // comparison.
            return items.Values.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }
    }
}

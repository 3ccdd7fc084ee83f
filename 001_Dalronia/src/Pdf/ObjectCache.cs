/*
 * Keeps an ordered list of IStreamHandler objects behind the ICollection interface. Handlers can
 * be reached by position or by runtime type. Lookup and removal by type compare exact types, so a
 * subclass never matches its base type.
 */
using System; using System.Collections;
namespace Dalronia.Pdf {
    internal class ObjectCache: ICollection, IEnumerable {
        private ArrayList items = new ArrayList();
        internal ObjectCache() {}
        public IStreamHandler this[int index] {
            get { return (IStreamHandler) items[index]; }
            set { items[index] = value; }
        }
        /// <summary>
        /// Scans in insertion order and returns the first handler of exactly this type, or null if
        /// none matches.
        /// </summary>
        public IStreamHandler this[Type type] {
            get {
                foreach (IStreamHandler handler in items)
                    if (handler.GetType().Equals(type)) return handler;
                return null;
            }
        }

        public void Add(IStreamHandler handler)                        { items.Add(handler); }
        public void Insert(int index, IStreamHandler handler)          { items.Insert(index, handler); }
        public void RemoveAt(int index)                                { items.RemoveAt(index); }
        /// <summary>
        /// Removes only the first match and returns, so later handlers of the same type stay in the
        /// list.
        /// </summary>
        public void RemoveByType(Type type) {
            for (int i = 0; i < items.Count; i++)
                if (items[i].GetType().Equals(type)) { items.RemoveAt(i); return; }
        }
        public void Clear()                                 { items.Clear(); }

        public int Count                                    { get { return items.Count; } }

        public bool IsSynchronized                          { get { return items.IsSynchronized; } }
        public object SyncRoot                              { get { return items.SyncRoot; } }
        /// <summary>
        /// Writes each handler into array from offset i onward, so array must hold Count slots
        /// after i or SetValue throws.
        /// </summary>
        public void CopyTo(Array array, int i) {
            for (int j = 0; j < Count; j++)
                array.SetValue(this[j], i + j);
        }
        public IEnumerator GetEnumerator()                  { return items.GetEnumerator(); }
    }
}

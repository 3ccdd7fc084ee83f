namespace Dalronia.Formatting.Layout {
    
    
    /// <summary>
    ///  Represents a collection of layout areas keyed by tag.
    /// </summary>
    internal class TagValueCollection : ValueCollectionBase {
        
        [Dalronia.n24AE.InputMarkAttribute]
        private Dalronia.Collections.KeyValueMap<Tag, LayoutArea> map;
        
        /// <summary>
        ///  Creates a new instance of the <see cref='TagValueCollection'/> class.
        /// </summary>
        public TagValueCollection() {
            this.map = new Dalronia.Collections.KeyValueMap<Tag, LayoutArea>();
        }
        
        /// <summary>
        ///  Returns an enumerator which iterates the collection.
        /// </summary>
        [Dalronia.n24AE.InputMarkAttribute]
        public override System.Collections.Generic.IEnumerator<LayoutArea> GetEnumerator() {
            // Enumerates the values only; the tags are not exposed.
            return this.map.Values.GetEnumerator();
        }
        
        /// <summary>
        ///  Adds a value with the specified tag to the collection.
        /// </summary>
        public void Add(Tag tag, LayoutArea value) {
            // Duplicate tag handling follows the map's Add.
            this.map.Add(tag, value);
        }
        
        /// <summary>
        ///  Tries to get the value stored under the specified tag.
        /// </summary>
        public bool TryGetValue(Tag tag, out LayoutArea value) {
            // Returns false when the tag is absent.
            return this.map.TryGetValue(tag, out value);
        }
    }
}

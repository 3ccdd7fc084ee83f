/*
 * Stores XML nodes in insertion order in an ArrayList and offers appending, indexed access,
 * counting, lookup and enumeration. The nested Empty subclass overrides the virtual Add so a list
 * can be handed out that stays empty.
 */
namespace Dalronia.XML {
    using System;
    using System.Collections;

    /// <summary>
    /// List of XML nodes.
    /// </summary>
    internal class NodeList : IEnumerable {
        #region Variables

        /// <summary>
        /// Nodes of the list.
        /// </summary>
        private ArrayList items = new ArrayList();

        #endregion
        #region Methods

        /// <summary>
        /// Appends a node to the list.
        /// </summary>
        /// <param name="node">Node to append.</param>
        public virtual void Add(IXmlNode node) {
            // There is no check for null or duplicates, so the same node may be added more than
            // once.
            this.items.Add(node);
        }

        /// <summary>
        /// Gets the node at the given index.
        /// </summary>
        public IXmlNode this[int index] {
            // An index outside 0 to Count minus 1 throws from the ArrayList.
            get { return (IXmlNode) this.items[index]; }
        }

        /// <summary>
        /// Number of nodes in the list.
        /// </summary>
        public int Count {
            get { return this.items.Count; }
        }

        /// <summary>
        /// Returns the index of the given node.
        /// </summary>
        /// <param name="node">Node to look for.</param>
        /// <returns>Index of the node or -1.</returns>
        public int IndexOf(IXmlNode node) {
            // Matching uses Equals, so for a node added twice the first index is returned.
            return this.items.IndexOf(node);
        }

        /// <summary>
        /// Returns an enumerator over the nodes.
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator GetEnumerator() {
            return this.items.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Node list that does not accept any nodes.
        /// </summary>
        internal class Empty : NodeList {
            /// <summary>
            /// Always fails, the list stays empty.
            /// </summary>
            /// <param name="node">Ignored.</param>
            public override void Add(IXmlNode node) {
                // Add is the only way into the inner list, so throwing here keeps Count at 0 and
                // enumeration empty.
                throw new InvalidOperationException();
            }
        }
    }
}

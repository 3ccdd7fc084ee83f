namespace Dalronia.Drawing.Document.Content {
    using System.Collections;

    /// <summary>
    /// A named layer (optional content group). Show is its state on screen, Print its state on
    /// paper; a VisibilityOptions may override either per group.
    /// </summary>
    internal class OptionalContentGroup : IVisibilityRule {
        private string name;
        private bool show;
        private bool print;
        private bool locked;
        private IList groups;

        public OptionalContentGroup(string name, bool show, bool print) {
            this.name = name;
            this.show = show;
            this.print = print;
        }

        public string Name {
            get { return name; }
        }

        public bool Show {
            get { return show; }
        }

        public bool Print {
            get { return print; }
        }

        public bool Locked {
            get { return locked; }
            set { locked = value; }
        }

        /// <summary>
        /// The radio-button sets this group belongs to, or null when it belongs to none.
        /// </summary>
        public IList Groups {
            get { return groups; }
            set { groups = value; }
        }

        public bool Visible(VisibilityOptions options) {
            return options[this];
        }
    }

    /// <summary>
    /// Layers of which at most one is on at a time (a radio-button group).
    /// </summary>
    internal class OptionalContentGroupSet : CollectionBase {
        public void Add(OptionalContentGroup group) {
            List.Add(group);
        }
    }

    /// <summary>
    /// A visibility expression over other rules.
    /// </summary>
    internal class ClipGroup : IVisibilityRule {
        public enum ClipGroupKind {
            And,
            Or,
            Not,
            NotAnd,
            NotOr
        }

        private ClipGroupKind kind;
        private IVisibilityRule[] items;

        public ClipGroup(ClipGroupKind kind, IVisibilityRule[] items) {
            this.kind = kind;
            this.items = items;
        }

        public ClipGroupKind Kind {
            get { return kind; }
        }

        public IVisibilityRule[] Items {
            get { return items; }
        }

        public bool Show {
            get {
                bool[] values = new bool[items.Length];
                for (int i = 0; i < items.Length; i++) values[i] = items[i].Show;
                return Combine(values);
            }
        }

        public bool Print {
            get {
                bool[] values = new bool[items.Length];
                for (int i = 0; i < items.Length; i++) values[i] = items[i].Print;
                return Combine(values);
            }
        }

        public bool Visible(VisibilityOptions options) {
            bool[] values = new bool[items.Length];
            for (int i = 0; i < items.Length; i++) values[i] = items[i].Visible(options);
            return Combine(values);
        }

        /// <summary>
        /// Not with several operands negates their Or, as the PDF visibility expression written
        /// for it does.
        /// </summary>
        private bool Combine(bool[] values) {
            bool all = true, any = false;
            foreach (bool value in values) {
                all &= value;
                any |= value;
            }
            switch (kind) {
                case ClipGroupKind.And: return all;
                case ClipGroupKind.Or: return any;
                case ClipGroupKind.NotAnd: return !all;
                default: return !any;
            }
        }
    }

    /// <summary>
    /// The order in which a viewer lists the layers: a tree of entries, each a layer, a named
    /// heading, or both, with its sub-entries.
    /// </summary>
    internal class LayerOrder {
        private DocumentModel entries = new DocumentModel();

        public DocumentModel Entries {
            get { return entries; }
        }

        internal class Entry {
            private string name;
            private OptionalContentGroup layer;
            private DocumentModel subItems = new DocumentModel();

            public Entry(string name, OptionalContentGroup layer) {
                this.name = name;
                this.layer = layer;
            }

            public string Name {
                get { return name; }
            }

            public OptionalContentGroup Layer {
                get { return layer; }
            }

            public DocumentModel SubItems {
                get { return subItems; }
            }
        }

        /// <summary>
        /// One level of the tree, in insertion order; names are looked up case-sensitively.
        /// </summary>
        internal class DocumentModel : IEnumerable {
            private ArrayList items = new ArrayList();

            public int Count {
                get { return items.Count; }
            }

            /// <summary>
            /// The first entry of this level with the name, or null.
            /// </summary>
            public Entry this[string name] {
                get {
                    foreach (Entry entry in items) {
                        if (entry.Name == name) return entry;
                    }
                    return null;
                }
            }

            public Entry Add(OptionalContentGroup layer) {
                Entry entry = new Entry(layer.Name, layer);
                items.Add(entry);
                return entry;
            }

            /// <summary>
            /// A heading with no layer of its own; the flag is not kept.
            /// </summary>
            public Entry Add(string name, bool locked) {
                Entry entry = new Entry(name, null);
                items.Add(entry);
                return entry;
            }

            public IEnumerator GetEnumerator() {
                return items.GetEnumerator();
            }
        }
    }
}

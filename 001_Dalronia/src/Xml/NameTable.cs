/*
 * Interns names: each string lookup returns the single PropertyName stored for it, created on
 * first use with the next sequential index. The plain indexers create PropertyName entries, and
 * the two-operand indexers create FunctionSymbol entries. A name already present is returned as it
 * is, whatever kind the request asked for. The IDictionary view reads through to the store, but
 * its mutating members throw.
 */
namespace Dalronia.Xml {
	using System;

	using Dalronia.XML;
	using System.Collections;

	internal class NameTable: IDictionary {

		/// <summary>
		/// Maps strings to PropertyName; the protected constructor lets a subclass supply a
		/// different dictionary.
		/// </summary>
		protected readonly IDictionary Entries;
		/// <summary>
		/// Advances only when an entry is created: three distinct names get 0, 1 and 2, and
		/// repeating a name leaves it unchanged.
		/// </summary>
		protected int NextIndex = 0;

		protected NameTable(IDictionary entries) {
			this.Entries = entries;
		}
		
		public NameTable () {
			this.Entries = new Hashtable ();
		}
		
		
		public PropertyName Find (string name) {
			// Does not create an entry; an unknown name gives null.
			return Entries[name] as PropertyName;
		}
		public virtual PropertyName this[string name, Object data] {
			get {
				PropertyName value = Entries[name] as PropertyName;
				if (Object.ReferenceEquals(null, value)) {
					// data is used only at creation, so a later call with other data returns the
					// entry made first.
					Entries[name] = value = new PropertyName (name, NextIndex++, data);
				}
				return value;
			}
		}
		public virtual PropertyName this[string name] {
			get {
				return this[name, null];
			}
		}

		public virtual PropertyName this[string name, PropertyName first, PropertyName second, object data] {
			get {
				PropertyName value = Entries[name] as PropertyName;
				if (Object.ReferenceEquals (null, value)) {
						// If the name was first registered through the plain indexer, that
						// PropertyName comes back, not a FunctionSymbol.
						Entries [name] = value = new FunctionSymbol (name, NextIndex++, first, second, data);
				}
				return value;
			}
		}

		public virtual PropertyName this[string name, PropertyName first, PropertyName second] {
			get {
				return this[name, first, second, null];
			}
		}
		
		bool IDictionary.IsReadOnly {
			get {
				return Entries.IsReadOnly;
			}
		}

		IDictionaryEnumerator IDictionary.GetEnumerator () {
			return Entries.GetEnumerator();
		}

		Object IDictionary.this[Object key] {
			get {
				return Entries[key];
			}
			set {
				// Writing through IDictionary throws, so entries can be added only through the
				// indexers, which keeps the indexes sequential.
				throw new Exception ("Can not modify XmlTagsTable through IDictionary interface");
			}
		}

		void IDictionary.Remove (Object key) {
			throw new Exception ("Can not modify XmlTagsTable through IDictionary interface");
		}

		bool IDictionary.Contains (Object key) {
			return Entries.Contains(key);
		}
		
		public bool Contains (string key) {
			return Entries.Contains(key);
		}

		void IDictionary.Clear () {
			throw new Exception ("Can not modify XmlTagsTable through IDictionary interface");
		}

		ICollection IDictionary.Values {
			get {
				return Entries.Values;
			}
		}

		void IDictionary.Add (Object key, Object value) {
			throw new Exception ("Can not modify XmlTagsTable through IDictionary interface");
		}

		ICollection IDictionary.Keys {
			get {
				return Entries.Keys;
			}
		}

		bool IDictionary.IsFixedSize {
			get {
				return Entries.IsFixedSize;
			}
		}

		bool ICollection.IsSynchronized {
			get {
				return Entries.IsSynchronized;
			}
		}

		public int Count {
			get {
				return Entries.Count;
			} 
		}

		void ICollection.CopyTo (System.Array array, int index) {
			Entries.CopyTo(array, index);
		}

		object ICollection.SyncRoot {
			get {
				return Entries.SyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator () {
			return Entries.GetEnumerator();
		}
	}
}

namespace Dalronia.Collections {
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// Maps names to Tag objects, so that a name seen twice yields the same Tag. Names added with
	/// Add carry a fixed numeric id; a name first met through a lookup gets id 0, or is not added
	/// at all when AddOnLookup is off. As an XmlNameTable it hands XML readers the Tag's string, so
	/// the names they report are the ones the table holds.
	/// </summary>
	internal class NameTable : System.Xml.XmlNameTable {
		public static readonly StringComparer Default = StringComparer.Ordinal;
		public static readonly StringComparer IgnoreCaseComparer = StringComparer.OrdinalIgnoreCase;

		private Dictionary<string, Tag> entries;
		private bool addOnLookup = true;

		public NameTable() : this(16, Default) {
		}

		public NameTable(int capacity) : this(capacity, Default) {
		}

		public NameTable(int capacity, StringComparer comparer) {
			entries = new Dictionary<string, Tag>(Math.Max(capacity, 0), comparer);
		}

		/// <summary>
		/// Switches the table to case-insensitive (or back to ordinal) matching. The names already
		/// in the table are kept; when two of them differ only by case, the first stays.
		/// </summary>
		public bool IgnoreCase {
			get { return object.ReferenceEquals(entries.Comparer, IgnoreCaseComparer); }
			set {
				if (value == IgnoreCase) {
					return;
				}
				Dictionary<string, Tag> old = entries;
				entries = new Dictionary<string, Tag>(old.Count, value ? IgnoreCaseComparer : Default);
				foreach (KeyValuePair<string, Tag> entry in old) {
					if (!entries.ContainsKey(entry.Key)) {
						entries.Add(entry.Key, entry.Value);
					}
				}
			}
		}

		/// <summary>
		/// When false, a lookup of an unknown name returns null instead of adding the name.
		/// </summary>
		public bool AddOnLookup {
			get { return addOnLookup; }
			set { addOnLookup = value; }
		}

		/// <summary>
		/// A read-only table hands out only the names it holds; a lookup of any other name gives
		/// null. The other side of AddOnLookup.
		/// </summary>
		public bool IsReadOnly {
			get { return !addOnLookup; }
			set { addOnLookup = !value; }
		}

		public int Count {
			get { return entries.Count; }
		}

		/// <summary>
		/// Adds a name with a fixed id, or returns the Tag already held for it when the ids agree.
		/// Adding a known name with another id throws ArgumentException.
		/// </summary>
		public Tag Add(string name, int id) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			Tag tag;
			if (entries.TryGetValue(name, out tag)) {
				if (tag.numericId != id) {
					throw new ArgumentException("Given name is already registered with a different id", "name");
				}
				return tag;
			}
			tag = new Tag(id, name);
			entries.Add(name, tag);
			return tag;
		}

		public Tag Insert(string name, int id) {
			return Add(name, id);
		}

		public Tag this[string name] {
			get { return Lookup(name); }
		}

		public Tag GetName(string text, int start, int length) {
			return Lookup(text.Substring(start, length));
		}

		public Tag GetName(StringBuilder text, int start, int length) {
			return Lookup(text.ToString(start, length));
		}

		public Tag GetName(char[] text, int start, int length) {
			return Lookup(new string(text, start, length));
		}

		public Tag Capture(StringBuilder text, int start, int length) {
			return GetName(text, start, length);
		}

		public Tag Lookup(StringBuilder text, int start, int length) {
			return GetName(text, start, length);
		}

		public override string Add(string key) {
			if (key == null) {
				throw new ArgumentNullException("key");
			}
			Tag tag;
			if (!entries.TryGetValue(key, out tag)) {
				tag = new Tag(0, key);
				entries.Add(key, tag);
			}
			return tag.name;
		}

		public override string Add(char[] key, int start, int length) {
			return Add(new string(key, start, length));
		}

		public override string Get(string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			Tag tag;
			return entries.TryGetValue(value, out tag) ? tag.name : null;
		}

		public override string Get(char[] key, int start, int length) {
			return Get(new string(key, start, length));
		}

		private Tag Lookup(string name) {
			if (name == null) {
				return null;
			}
			Tag tag;
			if (entries.TryGetValue(name, out tag)) {
				return tag;
			}
			if (!addOnLookup) {
				return null;
			}
			tag = new Tag(0, name);
			entries.Add(name, tag);
			return tag;
		}
	}
}

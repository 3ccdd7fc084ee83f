namespace Dalronia.Css {
	using System;
	using System.Collections;
	using System.Xml;

	/// <summary>
	/// One compound part of a complex selector such as "div.note#a[title]": a tag (or none), the
	/// class and id tokens with their leading '.' and '#', and attribute tests. The tokens are kept
	/// as the selector scanner collects them.
	/// </summary>
	internal class SelectorPart {
		public string Tag;
		public string ClassName;
		public string Id;
		private ArrayList attributes;

		/// <summary>
		/// Adds an attribute test. The name comes with its leading '['; the condition is null (the
		/// attribute must be present), "=value", "~=value" (one of the space separated words) or
		/// "|=value" (the value or the value followed by '-').
		/// </summary>
		public void AddAttribute(string name, string condition) {
			if (attributes == null) {
				attributes = new ArrayList();
			}
			attributes.Add(new string[] { name.TrimStart('['), condition });
		}

		/// <summary>
		/// Whether the reader's current element matches this part.
		/// </summary>
		public bool Equals(XmlReader reader) {
			return Matches(new SelectorIndex.Entry(reader, false));
		}

		internal bool Matches(SelectorIndex.Entry element) {
			if (element == null) {
				return false;
			}
			if (Tag != null && Tag.Length != 0 && Tag != "*" && Tag != element.Tag) {
				return false;
			}
			if (ClassName != null && !element.HasClass(ClassName.TrimStart('.'))) {
				return false;
			}
			if (Id != null && Id.TrimStart('#') != element.Id) {
				return false;
			}
			if (attributes != null) {
				foreach (string[] test in attributes) {
					string value = element.GetAttribute(test[0]);
					if (value == null) {
						return false;
					}
					string condition = test[1];
					if (condition == null) {
						continue;
					}
					if (condition.StartsWith("~=")) {
						if (Array.IndexOf(value.Split(' '), Unquote(condition.Substring(2))) < 0) {
							return false;
						}
					} else if (condition.StartsWith("|=")) {
						string expected = Unquote(condition.Substring(2));
						if (value != expected && !value.StartsWith(expected + "-")) {
							return false;
						}
					} else if (value != Unquote(condition.Substring(1))) {
						return false;
					}
				}
			}
			return true;
		}

		private static string Unquote(string text) {
			return text.Trim().Trim('"', '\'');
		}
	}

	/// <summary>
	/// The elements a complex selector is matched against: the current element and its ancestors,
	/// one entry per depth of the reader, each knowing its place among its siblings and the
	/// sibling before it. Load and Extend record the reader's current element at its depth and
	/// drop what was recorded deeper.
	/// </summary>
	internal class SelectorIndex {
		internal class Entry {
			public readonly string Tag;
			public readonly string Id;
			public int Position;
			public Entry PreviousSibling;
			private readonly string[] classes;
			private readonly Hashtable attributes = new Hashtable();

			public Entry(XmlReader reader, bool lowerCase) {
				Tag = Fold(reader.LocalName, lowerCase);
				if (reader.MoveToFirstAttribute()) {
					do {
						attributes[reader.Name] = reader.Value;
					} while (reader.MoveToNextAttribute());
					reader.MoveToElement();
				}
				Id = Fold(attributes["id"] as string, lowerCase);
				string classList = Fold(attributes["class"] as string, lowerCase);
				classes = classList == null ? new string[0] : classList.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			}

			public bool HasClass(string name) {
				return Array.IndexOf(classes, name) >= 0;
			}

			public string GetAttribute(string name) {
				return attributes[name] as string;
			}

			private static string Fold(string text, bool lowerCase) {
				return text != null && lowerCase ? text.ToLower() : text;
			}
		}

		private readonly ArrayList entries = new ArrayList();

		public void Reset() {
			entries.Clear();
		}

		public void Load(XmlReader reader) {
			Load(reader, false);
		}

		public void Load(XmlReader reader, bool lowerCase) {
			Record(reader, lowerCase);
		}

		public void Extend(XmlReader reader) {
			Extend(reader, false);
		}

		public void Extend(XmlReader reader, bool lowerCase) {
			Record(reader, lowerCase);
		}

		private void Record(XmlReader reader, bool lowerCase) {
			int depth = reader.Depth;
			Entry previous = depth < entries.Count ? (Entry)entries[depth] : null;
			while (entries.Count > depth) {
				entries.RemoveAt(entries.Count - 1);
			}
			while (entries.Count < depth) {
				entries.Add(null);
			}
			Entry entry = new Entry(reader, lowerCase);
			if (previous != null) {
				entry.PreviousSibling = previous;
				entry.Position = previous.Position + 1;
			}
			entries.Add(entry);
		}

		/// <summary>
		/// The level of the current element, or -1 when nothing is recorded.
		/// </summary>
		public int Level {
			get { return entries.Count - 1; }
		}

		/// <summary>
		/// Whether the element at the level is the first child of its parent.
		/// </summary>
		public bool IsFirstChild(SelectorPart part, int level) {
			Entry entry = level >= 0 && level < entries.Count ? (Entry)entries[level] : null;
			return entry != null && entry.Position == 0;
		}

		/// <summary>
		/// Finds the element that the part must match, seen from the element at the level through
		/// the combinator: ' ' any ancestor, '>' the parent, '+' the sibling just before. Gives the
		/// level of the matching element (a sibling shares the level of the element it precedes),
		/// or -2 when there is none.
		/// </summary>
		public int FindMatch(SelectorPart part, char separator, int level, SelectorPart previous) {
			if (level < 0 || level >= entries.Count) {
				return -2;
			}
			switch (separator) {
				case '>':
					if (level > 0 && part.Matches((Entry)entries[level - 1])) {
						return level - 1;
					}
					return -2;
				case '+':
					Entry entry = (Entry)entries[level];
					if (entry != null && part.Matches(entry.PreviousSibling)) {
						return level;
					}
					return -2;
				default:
					for (int i = level - 1; i >= 0; i--) {
						if (part.Matches((Entry)entries[i])) {
							return i;
						}
					}
					return -2;
			}
		}
	}

	/// <summary>
	/// The weight of a matched selector: id, class and tag counts, then the order of the rule in
	/// the style sheets. Sorting puts the weaker first, so styles merged in that order let the more
	/// specific selector win. NoMatch marks a selector that does not apply.
	/// </summary>
	internal class SelectorSpecificity : IComparable {
		private readonly int ids;
		private readonly int classes;
		private readonly int tags;
		private readonly int sequence;
		public readonly bool NoMatch;

		public SelectorSpecificity(bool noMatch) {
			NoMatch = noMatch;
		}

		public SelectorSpecificity(int ids, int classes, int tags, int sequence) {
			this.ids = ids;
			this.classes = classes;
			this.tags = tags;
			this.sequence = sequence;
		}

		public int CompareTo(object obj) {
			SelectorSpecificity other = (SelectorSpecificity)obj;
			if (ids != other.ids) {
				return ids.CompareTo(other.ids);
			}
			if (classes != other.classes) {
				return classes.CompareTo(other.classes);
			}
			if (tags != other.tags) {
				return tags.CompareTo(other.tags);
			}
			return sequence.CompareTo(other.sequence);
		}
	}
}

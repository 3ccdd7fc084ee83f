/*
 * Stores key/value pairs in a hash table that chains entries through parallel arrays instead of
 * node objects. Buckets holds the first slot of each chain, and each Entry holds its key, value,
 * cached hash and the next slot of its chain. Removal leaves a hole marked by a hash of -1.
 * EnsureCapacity, called before every insert, either compacts those holes in place or grows both
 * arrays. StringKeyDictionary adds case-insensitive matching and lookups by a slice of a string,
 * char array or StringBuilder. The other classes are thin subclasses, enumerators and views over
 * the same arrays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Dalronia.Collections
{
	/// <summary>
	/// String-keyed dictionary with optional case-insensitive lookup.
	/// </summary>
	public class StringKeyDictionary<T> : ChainedDictionary<string, T>
	{
		/// <summary>
		/// Set once per instance. Every hash and equality overload branches on it, so a key is
		/// always hashed and matched under the same rule. A stored key can then be found by any
		/// spelling that rule treats as equal.
		/// </summary>
		readonly bool _caseSensitive;

		public StringKeyDictionary(int initialCapacity, bool caseSensitive)
			: base(initialCapacity)
		{
			_caseSensitive = caseSensitive;
		}

		/// <summary>
		/// Defaults to case-sensitive matching and a requested capacity of 7.
		/// </summary>
		public StringKeyDictionary()
			: base(7)
		{
			_caseSensitive = true;
		}

		/// <summary>
		/// The base table is sized to the item count. Add throws on a second item whose key matches
		/// an earlier one under the chosen case rule.
		/// </summary>
		public StringKeyDictionary(bool caseSensitive, params CacheSegment<T>[] items)
			: base(items.Length)
		{
			// Must be assigned before the Add calls below, because Add hashes through GetHashCode,
			// which reads this field.
			_caseSensitive = caseSensitive;
			foreach (CacheSegment<T> i in items)
			{
				Add(i.Key, i.value);
			}
		}

		/// <summary>
		/// Always case-sensitive, whatever comparer the source dictionary used.
		/// </summary>
		public StringKeyDictionary(IDictionary<string, T> d)
			: base(d.Count)
		{
			_caseSensitive = true;
			foreach (KeyValuePair<string, T> pair in d)
			{
				Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Multiplies the running hash by 359 and adds each char, uppercased when case-insensitive.
		/// For example, "ab" gives 359*97+98 = 34921. An empty key hashes to 0.
		/// </summary>
		public override int GetHashCode(string key)
		{
			int hashcode = 0;
			if (_caseSensitive)
				foreach (char c in key)
					hashcode = (359 * hashcode) + c;
			else
				foreach (char c in key)
					hashcode = (359 * hashcode) + char.ToUpper(c);
			// Clearing the sign bit keeps the hash non-negative. That makes hashcode %
			// Buckets.Length a valid bucket, and it keeps every live hash apart from the -1 that
			// marks a removed slot.
			return hashcode & 0x7FFFFFFF;
		}

		/// <summary>
		/// Overrides the base test used by FindEntry, Remove and the other lookups. The
		/// case-insensitive branch rejects differing lengths before comparing uppercased chars one
		/// by one.
		/// </summary>
		internal override bool Equals(string key, string storedKey)
		{
			if (_caseSensitive)
				return storedKey.Equals(key);
			if (key.Length != storedKey.Length)
				return false;
			for (int i = 0; i < storedKey.Length; i++)
				if (char.ToUpper(storedKey[i]) != char.ToUpper(key[i]))
					return false;
			return true;
		}

		/// <summary>
		/// Hashes key[start] through key[start+length-1] with the same formula as
		/// GetHashCode(string). A slice therefore lands in the same bucket as a stored string made
		/// of those chars. The string and StringBuilder overloads below repeat it, and a range past
		/// the end throws from the indexer.
		/// </summary>
		protected virtual int GetHashCode(char[] key, int start, int length)
		{
			int hashcode = 0;
			if (_caseSensitive)
				for (int i = 0; i < length; i++)
					hashcode = (hashcode * 359) + key[start + i];
			else
				for (int i = 0; i < length; i++)
					hashcode = (hashcode * 359) + char.ToUpper(key[start + i]);
			return hashcode & 0x7FFFFFFF;
		}

		protected internal virtual int GetHashCode(string key, int start, int length)
		{
			int hashcode = 0;
			if (_caseSensitive)
				for (int i = 0; i < length; i++)
					hashcode = (hashcode * 359) + key[start + i];
			else
				for (int i = 0; i < length; i++)
					hashcode = (hashcode * 359) + char.ToUpper(key[start + i]);
			return hashcode & 0x7FFFFFFF;
		}

		protected internal virtual int GetHashCode(System.Text.StringBuilder key, int start, int length)
		{
			int hashcode = 0;
			if (_caseSensitive)
				for (int i = 0; i < length; i++)
					hashcode = (hashcode * 359) + key[start + i];
			else
				for (int i = 0; i < length; i++)
					hashcode = (hashcode * 359) + char.ToUpper(key[start + i]);
			return hashcode & 0x7FFFFFFF;
		}

		/// <summary>
		/// Matches a slice against a stored key without building a string. Comparing lengths first
		/// keeps the loop inside the slice, since it reads exactly storedKey.Length chars from
		/// key[start] on.
		/// </summary>
		protected virtual bool Equals(char[] key, int start, int length, string storedKey)
		{
			if (length != storedKey.Length)
				return false;
			if (_caseSensitive)
			{
				for (int i = 0; i < storedKey.Length; i++)
					if (storedKey[i] != key[i + start])
						return false;
			}
			else
			{
				for (int i = 0; i < storedKey.Length; i++)
					if (char.ToUpper(storedKey[i]) != char.ToUpper(key[i + start]))
						return false;
			}
			return true;
		}

		protected internal virtual bool Equals(string key, int start, int length, string storedKey)
		{
			if (length != storedKey.Length)
				return false;
			if (_caseSensitive)
			{
				// Lengths are already equal here, so an ordinal comparison of length chars from
				// each side decides equality.
				return string.CompareOrdinal(key, start, storedKey, 0, length) == 0;
			}
			else
			{
				for (int i = 0; i < storedKey.Length; i++)
					if (char.ToUpper(storedKey[i]) != char.ToUpper(key[i + start]))
						return false;
				return true;
			}
		}

		/// <summary>
		/// Looks up a slice of a larger string. For example, key "xaby" with start 1 and len 2
		/// hashes as "ab" and finds an entry stored under "ab". On a miss it returns false with
		/// value set to default(T).
		/// </summary>
		public bool TryGetValue(string key, int start, int len, out T value)
		{
			int index = FindEntry(key, start, len, GetHashCode(key, start, len));
			if (index == -1)
			{
				value = default(T);
				return false;
			}
			value = Entries[index].value;
			return true;
		}

		public bool TryGetValue(char[] key, int start, int len, out T value)
		{
			int index = FindEntry(key, start, len, GetHashCode(key, start, len));
			if (index == -1)
			{
				value = default(T);
				return false;
			}
			value = Entries[index].value;
			return true;
		}

		protected internal virtual bool Equals(StringBuilder key, int start, int length, string storedKey)
		{
			if (length != storedKey.Length)
				return false;

			if (_caseSensitive)
			{
				for (int i = 0; i < storedKey.Length; i++)
					if (storedKey[i] != key[i + start])
						return false;
			}
			else
			{
				for (int i = 0; i < storedKey.Length; i++)
					if (char.ToUpper(storedKey[i]) != char.ToUpper(key[i + start]))
						return false;
			}
			return true;
		}

		public bool TryGetValue(StringBuilder key, int start, int len, out T value)
		{
			int index = FindEntry(key, start, len, GetHashCode(key, start, len));
			if (index == -1)
			{
				value = default(T);
				return false;
			}
			value = Entries[index].value;
			return true;
		}

		/// <summary>
		/// Walks the chain for a char-array slice, comparing in place. The string and StringBuilder
		/// overloads below instead copy the slice into a new string and use Equals(string, string).
		/// </summary>
		internal int FindEntry(char[] key, int start, int length, int hashcode)
		{
			int cnt;
			for (cnt = Buckets[hashcode % Buckets.Length]; cnt >= 0; cnt = Entries[cnt].Next)
			{
				if (hashcode == Entries[cnt].HashCode && Equals(key, start, length, Entries[cnt].Key))
				{
					break;
				}
			}
			return cnt;
		}

		internal int FindEntry(string key, int start, int length, int hashcode)
		{
			int cnt;
			int index = hashcode % Buckets.Length;
			string id = key.Substring(start, length);
			for (cnt = Buckets[index]; cnt >= 0; cnt = Entries[cnt].Next)
			{
				if (hashcode == Entries[cnt].HashCode && Equals(id, Entries[cnt].Key))
				{
					break;
				}
			}
			return cnt;
		}

		internal int FindEntry(System.Text.StringBuilder key, int start, int length, int hashcode)
		{
			int cnt;
			int index = hashcode % Buckets.Length;
			string id = key.ToString(start, length);

			for (cnt = Buckets[index]; cnt >= 0; cnt = Entries[cnt].Next)
			{
				if (hashcode == Entries[cnt].HashCode && Equals(id, Entries[cnt].Key))
				{
					break;
				}
			}
			return cnt;
		}
	}

	/// <summary>
	/// The debugger shows the count and, through ChainedDictionaryDebugView, the live pairs instead
	/// of the raw arrays.
	/// </summary>
	[DebuggerDisplay("Count = {Count}")]
	[DebuggerTypeProxy(typeof(ChainedDictionaryDebugView<,>))]
	public class ChainedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// One read-only instance per closed generic type, shared by every caller of Empty.
		/// </summary>
		private static readonly EmptyDictionary emptyDictionary = new EmptyDictionary();

		/// <summary>
		/// Buckets[h % Buckets.Length] is the slot of the first entry in that chain. A negative
		/// value ends the chain walk, so -1 means the bucket is empty.
		/// </summary>
		internal int[] Buckets;
		int count;
		/// <summary>
		/// Same length as Buckets. Slots below UsedEntries are either live (HashCode &gt;= 0) or
		/// holes left by Remove (HashCode -1). Enumerators, CopyTo and Refresh all skip holes by
		/// that test.
		/// </summary>
		public Entry[] Entries;
		/// <summary>
		/// High-water mark of used slots. New entries always go at this index, so count &lt;=
		/// UsedEntries &lt;= Entries.Length.
		/// </summary>
		internal int UsedEntries;
		/// <summary>
		/// Incremented by Add, the indexer setter and a successful Remove. Enumerators compare it
		/// with the value they captured when created.
		/// </summary>
		internal int Version;

		/// <summary>
		/// Both arrays get the capacity returned by HashHelper.FindCapacity. Each entry starts with
		/// HashCode -1 and Next -1, the same marking Remove gives a hole.
		/// </summary>
		public ChainedDictionary(int initialCapacity)
		{
			initialCapacity = HashHelper.FindCapacity(initialCapacity);
			Buckets = Utils.CreateFilledArray<int>(initialCapacity, -1);
			Entries = Utils.CreateFilledArray<Entry>(initialCapacity, new Entry(-1, -1));
		}

		public ChainedDictionary()
			: this(7)
		{
		}

		public ChainedDictionary(IDictionary<TKey, TValue> d)
			: this(d.Count)
		{
			foreach (KeyValuePair<TKey, TValue> pair in d)
			{
				this.Add(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Virtual so StringKeyDictionary can replace default equality with its case rule. The
		/// argument order puts the stored key on the left.
		/// </summary>
		internal virtual bool Equals(TKey key, TKey storedKey)
		{
			return storedKey.Equals(key);
		}

		/// <summary>
		/// Masks off the sign bit for the same reason as in StringKeyDictionary: bucket indexes
		/// must be non-negative and -1 must stay free to mark holes.
		/// </summary>
		public virtual int GetHashCode(TKey key)
		{
			return key.GetHashCode() & 0x7FFFFFFF;
		}

		/// <summary>
		/// Follows the chain from the key's bucket and returns the matching slot, or -1 when the
		/// walk runs off the end. The cached HashCode is compared first so Equals runs only on
		/// likely matches.
		/// </summary>
		public int FindEntry(TKey key, int hashcode)
		{
			int cnt;
			for (cnt = Buckets[hashcode % Buckets.Length]; cnt >= 0; cnt = Entries[cnt].Next)
			{
				if (hashcode == Entries[cnt].HashCode && Equals(key, Entries[cnt].Key))
				{
					break;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Only acts when the new entries would pass the array length. It compacts holes when they
		/// exceed a third of the live count and the arrays still have room; otherwise it grows.
		/// Example: length 7, UsedEntries 7, count 3, count arg 1 gives 4 holes &gt; 1 and 4 free
		/// &gt; 1, so it compacts.
		/// </summary>
		internal void EnsureCapacity(int count)
		{
			if (UsedEntries + count > Buckets.Length)
			{
				if (UsedEntries - this.count > this.count / 3 && Buckets.Length - this.count > count)
				{
					Refresh();
				}
				else
				{
					// Grows to FindCapacity of double the live count, or of live count plus the
					// request if that is larger.
					Expand(HashHelper.FindCapacity(Math.Max(this.count * 2, this.count + count)));
				}
			}
		}

		/// <summary>
		/// Prepends the entry to its bucket's chain without checking for duplicates. Add, the
		/// indexer setter and Set.Add call FindEntry first.
		/// </summary>
		public void AddEntry(int hashcode, TKey key, TValue value)
		{
			EnsureCapacity(1);
			int i = hashcode % Buckets.Length;
			// The bucket index is taken after EnsureCapacity because a grow changes Buckets.Length
			// and so the bucket of this hash.
			Entries[UsedEntries].Next = Buckets[i];
			Entries[UsedEntries].Key = key;
			Entries[UsedEntries].value = value;
			Entries[UsedEntries].HashCode = hashcode;
			Buckets[i] = UsedEntries;
			UsedEntries++;
			this.count++;
		}

		/// <summary>
		/// Array.Resize keeps the existing entries in their slots. The chains are then rebuilt
		/// because each bucket index depends on the new length.
		/// </summary>
		void Expand(int capacity)
		{
			Buckets = Utils.CreateFilledArray<int>(capacity, -1);
			Array.Resize<Entry>(ref Entries, capacity);
			Refresh();
		}

		/// <summary>
		/// Rebuilds every chain from the stored hashes and slides live entries down over holes,
		/// keeping their order. Example: slots [A, hole, B, C] with UsedEntries 4 become [A, B, C]
		/// with UsedEntries 3.
		/// </summary>
		void Refresh()
		{
			int capacity = Buckets.Length;
			Utils.FillArray<int>(Buckets, -1);
			// Index of the first hole found so far. Once set, every later live entry is copied
			// down to it and the index moves up by one.
			int empty = -1;
			for (int i = 0; i < UsedEntries; i++)
			{
				int hashcode = Entries[i].HashCode;
				// Only live entries have a non-negative hash, so holes are neither relinked nor
				// copied.
				if (hashcode >= 0)
				{
					int j = i;
					if (empty != -1)
					{
						j = empty;
						Entries[empty] = Entries[i];
						empty++;
					}
					// The stored HashCode is left unchanged; only this local is reduced to a
					// bucket index.
					hashcode %= capacity;
					Entries[j].Next = Buckets[hashcode];
					Buckets[hashcode] = j;
				}
				else if (empty == -1)
				{
					empty = i;
				}
			}
			// With no holes, UsedEntries already equals the number of live entries and stays as it
			// is.
			if (empty != -1)
			{
				UsedEntries = empty;
			}
		}

		/// <summary>
		/// Throws on a null key rather than returning false.
		/// </summary>
		public bool ContainsKey(TKey key)
		{
			if (object.ReferenceEquals(key, null))
				throw new ArgumentNullException("key");
			return !(this.FindEntry(key, GetHashCode(key)) == -1);
		}

		/// <summary>
		/// Null keys and read-only dictionaries throw before any change. A key that already matches
		/// under the dictionary's own Equals throws ArgumentException.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			if (object.ReferenceEquals(key, null))
			{
				throw new ArgumentNullException("key");
			}
			if (this.IsReadOnly)
			{
				throw new NotSupportedException("The dictionary is read-only.");
			}

			// Version is raised before the duplicate check, so any enumerator open at the time
			// stops working after this call even if Add throws.
			this.Version++;
			int hashcode = GetHashCode(key);
			int index = this.FindEntry(key, hashcode);
			if (index == -1)
			{
				AddEntry(hashcode, key, value);
			}
			else
			{
				throw new ArgumentException("An element with the same key already exists in the dictionary.", "key");
			}
		}

		/// <summary>
		/// Walks the key's chain keeping the previous slot in next, so a match can be unlinked
		/// either from the bucket head or from its predecessor.
		/// </summary>
		public bool Remove(TKey key)
		{
			if (object.ReferenceEquals(key, null))
			{
				throw new ArgumentNullException("key");
			}
			if (this.IsReadOnly)
			{
				throw new NotSupportedException("The dictionary is read-only.");
			}

			int hashcode = GetHashCode(key);
			int index = hashcode % Buckets.Length;
			int next = -1;
			int cnt = Buckets[index];
			while (cnt >= 0)
			{
				if (hashcode == Entries[cnt].HashCode && Equals(key, Entries[cnt].Key))
				{
					this.Version++;
					if (next == -1)
					{
						Buckets[index] = Entries[cnt].Next;
					}
					else
					{
						Entries[next].Next = Entries[cnt].Next;
					}
					// Clearing key and value drops references held by the emptied slot.
					Entries[cnt].Key = default(TKey);
					Entries[cnt].value = default(TValue);
					// Marks the slot as a hole that enumerators, CopyTo and Refresh skip.
					Entries[cnt].HashCode = -1;
					this.count--;
					// Only removing the last used slot lowers UsedEntries. Holes lower down wait
					// for Refresh to reclaim them.
					if (cnt == UsedEntries - 1)
					{
						UsedEntries--;
					}
					return true;
				}
				next = cnt;
				cnt = Entries[cnt].Next;
			}
			return false;
		}

		/// <summary>
		/// A missing key gives false and default(TValue); a null key throws.
		/// </summary>
		public bool TryGetValue(TKey key, out TValue value)
		{
			if (object.ReferenceEquals(key, null))
				throw new ArgumentNullException("key");
			int hashcode = GetHashCode(key);
			int index = this.FindEntry(key, hashcode);
			if (index == -1)
			{
				value = default(TValue);
				return false;
			}
			value = Entries[index].value;
			return true;
		}

		/// <summary>
		/// Returns default(TValue) for a missing key instead of throwing, so a miss looks the same
		/// as a stored default value.
		/// </summary>
		public TValue Get(TKey key)
		{
			if (object.ReferenceEquals(key, null))
				throw new ArgumentNullException("key");
			int hashcode = GetHashCode(key);
			int index = this.FindEntry(key, hashcode);
			if (index == -1)
			{
				return default(TValue);
			}
			return Entries[index].value;
		}

		/// <summary>
		/// Returns the key object as it was stored. In a case-insensitive StringKeyDictionary
		/// holding "abc", a lookup with "ABC" returns "abc".
		/// </summary>
		public TKey GetStoredKey(TKey key)
		{
			if (object.ReferenceEquals(key, null))
				throw new ArgumentNullException("key");
			int hashcode = GetHashCode(key);
			int index = this.FindEntry(key, hashcode);
			if (index == -1)
			{
				return default(TKey);
			}
			return Entries[index].Key;
		}

		/// <summary>
		/// Get throws KeyNotFoundException on a miss. Set adds the pair when the key is missing, or
		/// else overwrites the value in its existing slot, so the entry keeps its position.
		/// </summary>
		public TValue this[TKey key]
		{
			get
			{
				if (object.ReferenceEquals(key, null))
				{
					throw new ArgumentNullException("key");
				}
				int hashcode = GetHashCode(key);
				int index = this.FindEntry(key, hashcode);
				if (index == -1)
				{
					throw new KeyNotFoundException();
				}
				return Entries[index].value;
			}
			set
			{
				if (object.ReferenceEquals(key, null))
				{
					throw new ArgumentNullException("key");
				}
				if (this.IsReadOnly)
				{
					throw new NotSupportedException("The dictionary is read-only.");
				}

				this.Version++;
				int hashcode = GetHashCode(key);
				int index = this.FindEntry(key, hashcode);
				if (index == -1)
				{
					AddEntry(hashcode, key, value);
				}
				else
				{
					Entries[index].value = value;
				}
			}
		}

		/// <summary>
		/// Each call returns a new read-only view over this dictionary's arrays, so later changes
		/// show through.
		/// </summary>
		public ICollection<TKey> Keys
		{
			get
			{
				return new KeyCollection(this);
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				return new ValueCollection(this);
			}
		}

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
		{
			this.Add(item.Key, item.Value);
		}

		/// <summary>
		/// The entry array is refilled with the same empty marking the constructor uses. When
		/// UsedEntries is 0 nothing is touched.
		/// </summary>
		public void Clear()
		{
			if (this.IsReadOnly)
			{
				throw new NotSupportedException("The dictionary is read-only.");
			}

			if (UsedEntries > 0)
			{
				UsedEntries = 0;
				Utils.FillArray<int>(Buckets, -1);
				Utils.FillArray<Entry>(Entries, new Entry(-1, -1));
				this.count = 0;
			}
		}

		/// <summary>
		/// The pair counts as present only if the key is found and the stored value matches by
		/// object.Equals.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
		{
			TValue value;
			return this.TryGetValue(item.Key, out value) && object.Equals(value, item.Value);
		}

		/// <summary>
		/// Checks null, negative index, rank and room for count items, then copies live pairs in
		/// slot order.
		/// </summary>
		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			if (object.ReferenceEquals(array, null))
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "arrayIndex is less than 0.");
			}
			if (array.Rank > 1)
			{
				throw new ArgumentException("array is multidimensional.", "array");
			}
			if (arrayIndex + this.count > array.Length)
			{
				throw new ArgumentException("The number of elements in the source collection is greater than the available space from arrayIndex to the end of the destination array.");
			}
			for (int cnt = 0; cnt < UsedEntries; cnt++)
			{
				if (Entries[cnt].HashCode >= 0)
				{
					array[arrayIndex++] = new KeyValuePair<TKey, TValue>(Entries[cnt].Key, Entries[cnt].value);
				}
			}
		}

		/// <summary>
		/// Removes only when the stored value also matches, so a pair with the right key but
		/// another value is left alone.
		/// </summary>
		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			TValue value;
			if (!this.TryGetValue(item.Key, out value) || !object.Equals(value, item.Value))
				return false;
			return this.Remove(item.Key);
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}

		/// <summary>
		/// Checked by Add, Remove, Clear and the indexer setter. In this file only EmptyDictionary
		/// overrides it, to return true.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region IEnumerable<KeyValuePair<TKey,TValue>> Members

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return new Enumerator(this);
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}

		#endregion

		/// <summary>
		/// Every mutating call on this instance throws NotSupportedException, so it can be shared
		/// freely as an empty result.
		/// </summary>
		public static ChainedDictionary<TKey, TValue> Empty { get { return emptyDictionary; } }

		/// <summary>
		/// Uses the parameterless base constructor, so it still has a small table that never gets
		/// an entry.
		/// </summary>
		class EmptyDictionary : ChainedDictionary<TKey, TValue>
		{
			public EmptyDictionary()
			{
			}

			public override bool IsReadOnly
			{
				get
				{
					return true;
				}
			}
		}

		/// <summary>
		/// One slot of the table. Key and value are meaningful only while HashCode is non-negative.
		/// </summary>
		public struct Entry
		{
			public TKey Key;
			public TValue value;
			/// <summary>
			/// The masked hash of Key, cached so chain walks and Refresh need not call GetHashCode
			/// again; -1 marks an empty or removed slot.
			/// </summary>
			public int HashCode;
			/// <summary>
			/// Slot of the next entry in the same chain, or -1 at the chain's end.
			/// </summary>
			public int Next;

			public Entry(int hashcode, int next)
			{
				this.Key = default(TKey);
				this.value = default(TValue);
				this.HashCode = hashcode;
				this.Next = next;
			}

			/// <summary>
			/// Shows "#Empty" for a hole, which helps when looking at the raw array in a debugger.
			/// </summary>
			public override string ToString()
			{
				if (HashCode == -1)
				{
					return "#Empty";
				}
				return string.Format("Key={0}; Value={1}", Key, value);
			}
		}

		/// <summary>
		/// Read-only view of the keys. Its Contains goes through the dictionary's own hash and
		/// Equals, so a case-insensitive StringKeyDictionary matches keys by that rule.
		/// </summary>
		class KeyCollection : ICollection<TKey>
		{
			private readonly ChainedDictionary<TKey, TValue> collection;

			public KeyCollection(ChainedDictionary<TKey, TValue> collection)
			{
				this.collection = collection;
			}

			#region ICollection<TKey> Members

			void ICollection<TKey>.Add(TKey item)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			void ICollection<TKey>.Clear()
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			bool ICollection<TKey>.Contains(TKey item)
			{
				return !(collection.FindEntry(item, collection.GetHashCode(item)) == -1);
			}

			void ICollection<TKey>.CopyTo(TKey[] array, int arrayIndex)
			{
				if (object.ReferenceEquals(array, null))
				{
					throw new ArgumentNullException("array");
				}
				if (arrayIndex < 0)
				{
					throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "arrayIndex is less than 0.");
				}
				if (array.Rank > 1)
				{
					throw new ArgumentException("array is multidimensional.", "array");
				}
				if (arrayIndex + collection.count > array.Length)
				{
					throw new ArgumentException("The number of elements in the source collection is greater than the available space from arrayIndex to the end of the destination array.");
				}
				for (int cnt = 0; cnt < collection.UsedEntries; cnt++)
				{
					if (collection.Entries[cnt].HashCode >= 0)
					{
						array[arrayIndex++] = collection.Entries[cnt].Key;
					}
				}
			}

			bool ICollection<TKey>.Remove(TKey item)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			int ICollection<TKey>.Count
			{
				get
				{
					return collection.count;
				}
			}

			bool ICollection<TKey>.IsReadOnly
			{
				get
				{
					return true;
				}
			}

			#endregion

			#region IEnumerable<TKey> Members

			System.Collections.Generic.IEnumerator<TKey> System.Collections.Generic.IEnumerable<TKey>.GetEnumerator()
			{
				return new KeyEnumerator(collection);
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new KeyEnumerator(collection);
			}

			#endregion

			/// <summary>
			/// Walks Entries from slot -1 upward, skipping holes. It captures Version at creation,
			/// and every member throws once the dictionary has changed since then.
			/// </summary>
			class KeyEnumerator : IEnumerator<TKey>
			{
				int index;
				private readonly int version;
				private readonly ChainedDictionary<TKey, TValue> collection;

				public KeyEnumerator(ChainedDictionary<TKey, TValue> collection)
				{
					this.collection = collection;
					this.index = -1;
					this.version = collection.Version;
				}

				#region IEnumerator<TKey> Members

				TKey IEnumerator<TKey>.Current
				{
					get
					{
						if (version != collection.Version)
							throw new InvalidOperationException("The collection was modified after the enumerator was created.");
						return collection.Entries[index].Key;
					}
				}

				#endregion

				#region IDisposable Members

				void IDisposable.Dispose()
				{
				}

				#endregion

				#region IEnumerator Members

				object System.Collections.IEnumerator.Current
				{
					get
					{
						if (version != collection.Version)
							throw new InvalidOperationException("The collection was modified after the enumerator was created.");
						return collection.Entries[index].Key;
					}
				}

				bool System.Collections.IEnumerator.MoveNext()
				{
					if (version != collection.Version)
						throw new InvalidOperationException("The collection was modified after the enumerator was created.");
					// Once the index has passed the used slots, further calls keep returning false
					// without moving.
					if (index >= collection.UsedEntries)
					{
						return false;
					}
					// Advances at least once and then past any holes, stopping on the next live
					// slot or at UsedEntries.
					do
					{
						index++;
					} while (index < collection.UsedEntries && collection.Entries[index].HashCode < 0);
					return index < collection.UsedEntries;
				}

				void System.Collections.IEnumerator.Reset()
				{
					if (version != collection.Version)
						throw new InvalidOperationException("The collection was modified after the enumerator was created.");
					this.index = -1;
				}

				#endregion
			}
		}

		/// <summary>
		/// Read-only view of the values, walking the same slots in the same order as KeyCollection.
		/// </summary>
		class ValueCollection : ICollection<TValue>
		{
			private readonly ChainedDictionary<TKey, TValue> collection;

			public ValueCollection(ChainedDictionary<TKey, TValue> collection)
			{
				this.collection = collection;
			}

			#region ICollection<TValue> Members

			void ICollection<TValue>.Add(TValue item)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			void ICollection<TValue>.Clear()
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			/// <summary>
			/// Values have no index, so this scans every used slot, comparing with
			/// EqualityComparer&lt;TValue&gt;.Default.
			/// </summary>
			bool ICollection<TValue>.Contains(TValue item)
			{
				for (int cnt = 0; cnt < collection.UsedEntries; cnt++)
				{
					if (collection.Entries[cnt].HashCode >= 0 && EqualityComparer<TValue>.Default.Equals(collection.Entries[cnt].value, item))
					{
						return true;
					}
				}
				return false;
			}

			void ICollection<TValue>.CopyTo(TValue[] array, int arrayIndex)
			{
				if (object.ReferenceEquals(array, null))
				{
					throw new ArgumentNullException("array");
				}
				if (arrayIndex < 0)
				{
					throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "arrayIndex is less than 0.");
				}
				if (array.Rank > 1)
				{
					throw new ArgumentException("array is multidimensional.", "array");
				}
				if (arrayIndex + collection.count > array.Length)
				{
					throw new ArgumentException("The number of elements in the source collection is greater than the available space from arrayIndex to the end of the destination array.");
				}
				for (int cnt = 0; cnt < collection.UsedEntries; cnt++)
				{
					if (collection.Entries[cnt].HashCode >= 0)
					{
						array[arrayIndex++] = collection.Entries[cnt].value;
					}
				}
			}

			bool ICollection<TValue>.Remove(TValue item)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			int ICollection<TValue>.Count
			{
				get
				{
					return collection.count;
				}
			}

			bool ICollection<TValue>.IsReadOnly
			{
				get
				{
					return true;
				}
			}

			#endregion

			#region IEnumerable<TValue> Members

			System.Collections.Generic.IEnumerator<TValue> System.Collections.Generic.IEnumerable<TValue>.GetEnumerator()
			{
				return new ValueEnumerator(collection);
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return new ValueEnumerator(collection);
			}

			#endregion

			/// <summary>
			/// Same scheme as KeyEnumerator, yielding values instead of keys.
			/// </summary>
			class ValueEnumerator : IEnumerator<TValue>
			{
				int index;
				private readonly int version;
				private readonly ChainedDictionary<TKey, TValue> collection;

				public ValueEnumerator(ChainedDictionary<TKey, TValue> collection)
				{
					this.collection = collection;
					this.index = -1;
					this.version = collection.Version;
				}

				#region IEnumerator<TValue> Members

				TValue IEnumerator<TValue>.Current
				{
					get
					{
						if (version != collection.Version)
							throw new InvalidOperationException("The collection was modified after the enumerator was created.");
						return collection.Entries[index].value;
					}
				}

				#endregion

				#region IDisposable Members

				void IDisposable.Dispose()
				{
				}

				#endregion

				#region IEnumerator Members

				object System.Collections.IEnumerator.Current
				{
					get
					{
						if (version != collection.Version)
							throw new InvalidOperationException("The collection was modified after the enumerator was created.");
						return collection.Entries[index].value;
					}
				}

				bool System.Collections.IEnumerator.MoveNext()
				{
					if (version != collection.Version)
						throw new InvalidOperationException("The collection was modified after the enumerator was created.");
					if (index >= collection.UsedEntries)
					{
						return false;
					}
					do
					{
						index++;
					} while (index < collection.UsedEntries && collection.Entries[index].HashCode < 0);
					return index < collection.UsedEntries;
				}

				void System.Collections.IEnumerator.Reset()
				{
					if (version != collection.Version)
						throw new InvalidOperationException("The collection was modified after the enumerator was created.");
					this.index = -1;
				}

				#endregion
			}
		}

		/// <summary>
		/// Same scheme as KeyEnumerator, yielding key/value pairs built from each live slot.
		/// </summary>
		class Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>
		{
			int index;
			private readonly int version;
			private readonly ChainedDictionary<TKey, TValue> collection;

			public Enumerator(ChainedDictionary<TKey, TValue> collection)
			{
				this.collection = collection;
				this.index = -1;
				this.version = collection.Version;
			}

			#region IEnumerator<KeyValuePair<TKey,TValue>> Members

			KeyValuePair<TKey, TValue> IEnumerator<KeyValuePair<TKey, TValue>>.Current
			{
				get
				{
					if (version != collection.Version)
						throw new InvalidOperationException("The collection was modified after the enumerator was created.");
					return new KeyValuePair<TKey, TValue>(collection.Entries[index].Key, collection.Entries[index].value);
				}
			}

			#endregion

			#region IDisposable Members

			void IDisposable.Dispose()
			{
			}

			#endregion

			#region IEnumerator Members

			object System.Collections.IEnumerator.Current
			{
				get
				{
					if (version != collection.Version)
						throw new InvalidOperationException("The collection was modified after the enumerator was created.");
					return new KeyValuePair<TKey, TValue>(collection.Entries[index].Key, collection.Entries[index].value);
				}
			}

			/// <summary>
			/// Enumeration follows slot order. New keys always take the next slot and Refresh keeps
			/// relative order, so live pairs come out in the order their keys were first added.
			/// </summary>
			bool System.Collections.IEnumerator.MoveNext()
			{
				if (version != collection.Version)
					throw new InvalidOperationException("The collection was modified after the enumerator was created.");
				if (index >= collection.UsedEntries)
				{
					return false;
				}
				do
				{
					index++;
				} while (index < collection.UsedEntries && collection.Entries[index].HashCode < 0);
				return index < collection.UsedEntries;
			}

			void System.Collections.IEnumerator.Reset()
			{
				if (version != collection.Version)
					throw new InvalidOperationException("The collection was modified after the enumerator was created.");
				this.index = -1;
			}

			#endregion
		}
	}

	/// <summary>
	/// A set that counts how often each item was added; Entries[i].value holds the count.
	/// </summary>
	public class Set<T> : ChainedDictionary<T, int>
	{
		public Set()
		{
		}

		public Set(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// Adds the item with a count of 1, or raises the count of an item already held. Returns
		/// the item the set holds: the one given, or the equal one held before.
		/// </summary>
		public T Add(T item)
		{
			// Hashes once and reuses the result for both the lookup and the insert.
			int hash = GetHashCode(item);
			int index = FindEntry(item, hash);
			if (index != -1)
			{
				// The count lives in the value field; a new item starts at 1 in AddEntry below.
				++Entries[index].value;
				return Entries[index].Key;
			}
			AddEntry(hash, item, 1);
			return item;
		}

		/// <summary>
		/// Enumerates the items held (not their counts), so a set reads as a collection of its
		/// items: foreach (T item in set).
		/// </summary>
		public new IEnumerator<T> GetEnumerator()
		{
			// The new modifier hides the base method only when the static type is Set<T>. Through
			// IEnumerable<KeyValuePair<T, int>> the base enumerator still yields item/count pairs.
			return Keys.GetEnumerator();
		}
	}

	/// <summary>
	/// A string key and its value, for filling a StringKeyDictionary in one call.
	/// </summary>
	public struct CacheSegment<T>
	{
		/// <summary>
		/// Matched under the case rule of the dictionary being filled, where duplicates throw.
		/// </summary>
		public string Key;
		public T value;

		public CacheSegment(string key, T value)
		{
			this.Key = key;
			this.value = value;
		}
	}

	/// <summary>
	/// What the debugger shows for a ChainedDictionary: its pairs.
	/// </summary>
	internal sealed class ChainedDictionaryDebugView<TKey, TValue>
	{
		private readonly ChainedDictionary<TKey, TValue> dictionary;

		public ChainedDictionaryDebugView(ChainedDictionary<TKey, TValue> dictionary)
		{
			this.dictionary = dictionary;
		}

		/// <summary>
		/// RootHidden makes the debugger list the pairs directly under the dictionary instead of
		/// under an Items node.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public KeyValuePair<TKey, TValue>[] Items
		{
			get
			{
				// Sized to Count, which CopyTo requires as free room from index 0.
				KeyValuePair<TKey, TValue>[] items = new KeyValuePair<TKey, TValue>[dictionary.Count];
				((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(items, 0);
				return items;
			}
		}
	}

	/// <summary>
	/// ChainedDictionary under the names its callers give it: a map keyed by tags or other values.
	/// </summary>
	public class TagMap<TKey, TValue> : ChainedDictionary<TKey, TValue>
	{
		public TagMap()
		{
		}

		public TagMap(int initialCapacity)
			: base(initialCapacity)
		{
		}
	}

	/// <summary>
	/// Adds no behavior; both constructors forward to ChainedDictionary.
	/// </summary>
	public class KeyValueMap<TKey, TValue> : ChainedDictionary<TKey, TValue>
	{
		public KeyValueMap()
		{
		}

		public KeyValueMap(int initialCapacity)
			: base(initialCapacity)
		{
		}
	}

	/// <summary>
	/// Adds no behavior. The ordering it gets is ChainedDictionary's slot order, in which keys keep
	/// the order they were first added.
	/// </summary>
	public class OrderedMap<TKey, TValue> : ChainedDictionary<TKey, TValue>
	{
		public OrderedMap()
		{
		}

		public OrderedMap(int initialCapacity)
			: base(initialCapacity)
		{
		}
	}

	/// <summary>
	/// Cache (a ChainedDictionary keyed by int) under the name its callers give it.
	/// </summary>
	public class BoundsMap<TValue> : Cache<TValue>
	{
		/// <summary>
		/// Both constructors forward to Cache&lt;TValue&gt; unchanged.
		/// </summary>
		public BoundsMap()
		{
		}

		public BoundsMap(int initialCapacity)
			: base(initialCapacity)
		{
		}
	}

	/// <summary>
	/// StringKeyDictionary under the names its callers give it: keyword tables of attribute values.
	/// </summary>
	public class KeywordMap<T> : StringKeyDictionary<T>
	{
		public KeywordMap()
		{
		}

		public KeywordMap(int initialCapacity, bool caseSensitive)
			: base(initialCapacity, caseSensitive)
		{
		}

		public KeywordMap(bool caseSensitive, params CacheSegment<T>[] items)
			: base(caseSensitive, items)
		{
		}
	}

	/// <summary>
	/// Adds no behavior; each constructor forwards to the matching StringKeyDictionary constructor,
	/// including its case rule.
	/// </summary>
	public class ChoiceCollection<T> : StringKeyDictionary<T>
	{
		public ChoiceCollection()
		{
		}

		public ChoiceCollection(int initialCapacity, bool caseSensitive)
			: base(initialCapacity, caseSensitive)
		{
		}

		public ChoiceCollection(bool caseSensitive, params CacheSegment<T>[] items)
			: base(caseSensitive, items)
		{
		}
	}
}

/*
 * Groups named resource objects in a two-level hashtable. The outer table maps a resource type, as
 * chosen by ActionBase.GetResourceType, to an inner table that maps names to objects.
 * ResourceEnumerator flattens the inner tables and yields the DictionaryEntry of every name and
 * object across all types. FilterByType, ContainsValue and CopyTo are all built on that
 * enumeration. Count is kept in _count, raised by Add and lowered by Delete, instead of being
 * summed from the inner tables. GenerateUniqueName works with Add by choosing a name that is not
 * yet used within one type.
 */
#pragma warning disable 1591

namespace Dalronia.Pdf
{
	using System;
	using System.Collections;
	using System.ComponentModel.Design;
	using System.Security.Cryptography.X509Certificates;
	using Dalronia.Core;

	/// <summary>
	/// Represents a collection of named resource objects, grouped by
	/// their resource type.
	/// </summary>
	internal class ResourceTable2 : ICollection, IEnumerable
	{
		/// <summary>
		/// Walks the outer table and, for each value that is a Hashtable, the entries of that inner
		/// table. _current stays null until the first inner table is opened.
		/// </summary>
		private class ResourceEnumerator : IEnumerator
		{
			private IDictionaryEnumerator _tables;
			private IEnumerator _current;

			internal ResourceEnumerator(Hashtable table)
			{
				_tables = table.GetEnumerator();
				_current = null;
			}

			public void Reset()
			{
				_tables.Reset();
				_current = null;
			}

			private bool NextTable()
			{
				Hashtable n = null;
				// Skips outer values that are not Hashtable instances until one is found or the
				// outer table ends.
				while (n == null)
				{
					if (!_tables.MoveNext())
						return false;
					n = _tables.Value as Hashtable;
				}
				_current = n.GetEnumerator();
				return true;
			}

			public bool MoveNext()
			{
				// On the first call, opens the first inner table. A false result means there is
				// none.
				if (_current == null && !NextTable())
					return false;

				if (_current.MoveNext())
					return true;

				// When the current inner table runs out, moves on and skips empty tables. For
				// example, tables of sizes 2, 0 and 1 yield three entries.
				while (NextTable())
				{
					if (_current.MoveNext())
						return true;
				}
				return false;
			}

			public object Current
			{
				get
				{
					// Before the first MoveNext or after Reset, this returns null instead of
					// throwing.
					if (_current == null)
						return null;
					return _current.Current;
				}
			}
		}

		private int _count;
		private Hashtable _items = new Hashtable();

		/// <summary>
		/// Initializes a new instance of the collection that is empty.
		/// </summary>
		public ResourceTable2()
		{
		}

		/// <summary>
		/// Gets the number of elements in the collection.
		/// </summary>
		public int Count
		{
			get { return _count; }
		}

		/// <summary>
		/// Return true if this collection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to
		/// the <see cref="ResourceTable2"/>.
		/// </summary>
		public object SyncRoot
		{
			get { return null; }
		}

		/// <summary>
		/// Copies the entire <see cref="ResourceTable2"/> to a compatible
		/// one-dimensional <see cref="Array"/>, starting at the specified
		/// index of the target array.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is
		/// the destination of the DictionaryEntry objects copied from
		/// <see cref="ResourceTable2"/>.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/>
		/// at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			// Writes DictionaryEntry values in enumeration order. The array needs room for Count
			// entries starting at index.
			int n = index;
			foreach (object item in this)
			{
				array.SetValue(item, n++);
			}
		}

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new ResourceEnumerator(_items);
		}

		/// <summary>
		/// Returns a resource collection containing the objects of this
		/// collection, with their names, whose type is one of the specified
		/// types or derives from one of them.
		/// </summary>
		/// <param name="types">The types of the objects to take over.</param>
		/// <returns>Resource collection containing the matching objects.</returns>
		public ResourceTable2 FilterByType(params Type[] types)
		{
			ResourceTable2 _rc = new ResourceTable2();
			foreach (DictionaryEntry de in this)
			{
				Type type = de.Value.GetType();
				foreach (Type t in types)
				{
					// Matches the exact type or any subclass. The break stops an object from being
					// added twice when it matches several of the types.
					if (type.Equals(t) || type.IsSubclassOf(t))
					{
						_rc.Add((string)de.Key, (ActionBase)de.Value);
						break;
					}
				}
			}
			return _rc;
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public virtual void Clear()
		{
			_items.Clear();
			_count = 0;
		}

		/// <summary>
		/// Gets the resource object for the specified type and name.
		/// </summary>
		public ActionBase this[Type type, string name]
		{
			get
			{
				// An unknown type and an unknown name both give null.
				Hashtable ht = (Hashtable)_items[type];
				if (ht == null)
					return null;
				return (ActionBase)ht[name];
			}
		}

		/// <summary>
		/// Determines whether the collection contains a specific key.
		/// </summary>
		/// <param name="type">The resource type to locate in the
		/// collection.</param>
		/// <param name="name">The resource name to locate in the
		/// collection.</param>
		public bool ContainsKey(Type type, string name)
		{
			// A name that maps to a null object counts as absent.
			return this[type, name] != null;
		}

		/// <summary>
		/// Determines whether the collection contains a specific value.
		/// </summary>
		/// <param name="rci">The resource object to locate in the
		/// collection.</param>
		public bool ContainsValue(ActionBase rci)
		{
			foreach (DictionaryEntry de in this)
			{
				// Linear search over every entry of every type, compared with object.Equals.
				if (object.Equals(de.Value, rci))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds resource object and assigns the specified name.
		/// </summary>
		/// <param name="name">The name for the specified object. The names must
		/// be unique in the type of associated object.</param>
		/// <param name="rci">The object to add in this collection.</param>
		public virtual void Add(string name, ActionBase rci)
		{
			Type type = ActionBase.GetResourceType(rci);

			// The inner table is created the first time a type is used. An existing name in it is
			// overwritten.
			Hashtable ht = (Hashtable)_items[type];
			if (ht == null)
				_items[type] = ht = new Hashtable();

			ht[name] = rci;
			_count++;
		}

		/// <summary>
		/// Gets the resource name generated from specified prefix string and
		/// and an unused number.
		/// </summary>
		public virtual string GenerateUniqueName(Type type, string prefix)
		{
			// An empty prefix becomes RES. A null prefix throws from Equals.
			if (prefix.Equals(""))
				prefix = "RES";

			int num = 0;
			Hashtable ht = (Hashtable)_items[type];
			if (ht != null)
			{
				// The search starts at the number of entries in the type. For example, with F0 and
				// F1 stored and prefix F, F2 is tried and returned. If F2 were taken, F3 would be
				// tried next.
				num = ht.Count;
				while (true)
				{
					string str = prefix + num.ToString();
					if (!ContainsKey(type, str))
						return str;
					num++;
				}
			}

			// No table for the type means no names yet, so number 0 is used.
			return prefix + '0';
		}

		/// <summary>
		/// Deletes the specified resource object.
		/// </summary>
		public virtual void Delete(Type type, string name)
		{
			Hashtable ht = (Hashtable)_items[type];
			// Count drops only when a non-null entry is actually removed. Missing types or names
			// are ignored.
			if (ht != null && ht[name] != null)
			{
				ht.Remove(name);
				_count--;
			}
		}

		public PdfDictionary CreateDictionary(Document doc)
		{
			return null;
		}
	}
}
